/*
 * Describes where the origin microplate sits: a Coord for the origin and a DirectionType for its
 * placement, defaulting to RightTop. GetInstance and GetElement convert to and from a
 * ContainerSite XML element. The coordinate is stored as an "Origine" child and the direction as
 * an attribute. Clone copies the object and gives the copy the result of Coord.Clone instead of
 * the original's Coord reference.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// サンプル容器サイト
    /// </summary>
    [Serializable()]
    public class ContainerSite : ICloneable
    {
        /// <summary>XMLエレメント名</summary>
        public const string Element_Name = "ContainerSite";
        /// <summary>
        /// 原点マイクロプレート座標 [mm]
        /// </summary>
        private Coord origine;
        public Coord Origine
        {
            get { return origine; }
            set { origine = value; }
        }
        /// <summary>
        /// 原点マイクロプレートを置く方向
        /// </summary>
        DirectionType origineDirection = ModelData.Schema.DirectionType.RightTop;
        /// <summary>
        /// Defaults to RightTop until it is set or loaded.
        /// </summary>
        public DirectionType OrigineDirection
        {
            get { return origineDirection; }
            set { origineDirection = value; }
        }

        /// <summary>
        /// XMLエレメントからModelData.Schema.ContainerSiteインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public static ContainerSite GetInstance(XElement element)
        {
            var instance = new ContainerSite();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// ModelData.Schema.ContainerSiteインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            SetValuesToXElement(element, ns);
            return element;
        }
        /// <summary>
        /// メンバーからXMLエレメントに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // A null Origine throws here, so it must be set before GetElement is called.
            element.Add(Origine.GetElement("Origine"));
            // SetAttributeValue writes an enum through ToString, so the member name is stored, and
            // Enum.Parse in SetValuesFromXElement reads that name back.
            element.SetAttributeValue(ns + "OrigineDirection", OrigineDirection);
        }
        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Origine = ModelData.Primitive.Coord.GetInstance(element.Element(ns + "Origine"));
            // Enum.Parse is case-sensitive and also accepts a numeric string. A missing attribute
            // throws NullReferenceException on .Value, and an unknown name throws
            // ArgumentException.
            OrigineDirection = (DirectionType)Enum.Parse(typeof(DirectionType), element.Attribute(ns + "OrigineDirection").Value);
        }
        /// <summary>
        /// インスタンスのディープコピーを生成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone already copies the enum by value. Only the Coord reference is
            // replaced, with Coord.Clone's result, and a null origine stays null.
            var clone = (ContainerSite)MemberwiseClone();
            clone.origine = (origine == null) ? null : (Coord)origine.Clone();
            return clone;
        }
}
}
