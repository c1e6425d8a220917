using System;

using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Slideの設置できる部分の定義
    /// 足りない場合は追加する
    /// </summary>
    [System.Serializable]
    public class ContainerSite : ICloneable
    {
        /// <summary>
        /// Element名
        /// </summary>
        public const string Element_Name = "ContainerSite";

        /// <summary>
        /// 原点
        /// </summary>
        public Coord Origine
        {
            get { return origine; }
            set { origine = value; }
        }
        /// <summary>
        /// Origine must be set before GetElement is called, since saving dereferences it.
        /// </summary>
        private Coord origine = null;

        public DirectionType OrigineDirection
        {
            get { return this.origineDirection; }
            set { this.origineDirection = value; }
        }
        /// <summary>
        /// RightTop is the default corner. All the presets also use RightTop.
        /// </summary>
        private DirectionType origineDirection = DirectionType.RightTop;

        #region XML　Element変換
        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ContainerSite GetInstance(XElement element)
        {
            ContainerSite containerSite = new ContainerSite();
            containerSite.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return containerSite;
        }

        /// <summary>
        /// XLinq XElementの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            SetValuesToXElement(element, ns);
            return element;
        }

        /// <summary>
        /// 内部情報からXLinq XElementの取得
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.Add(this.Origine.GetElement("Origine"));
            element.SetAttributeValue(ns + "OrigineDirection", this.OrigineDirection);
        }

        /// <summary>
        /// XLinq XElementから情報を設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Origine = Coord.GetInstance(element.Element(ns + "Origine"));
            // OrigineDirection is required when reading. A missing attribute or an unknown name
            // throws.
            this.OrigineDirection = (DirectionType)Enum.Parse(typeof(DirectionType), element.Attribute(ns + "OrigineDirection").Value);
        }

        #endregion XML　Element変換

        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone gets its own Coord instance for Origine.
            // Changing the coordinate's fields through one object does not affect the other.
            ContainerSite clone = (ContainerSite)this.MemberwiseClone();
            if (this.origine != null)
            {
                clone.origine = (Coord)this.origine.Clone();
            }
            return clone;
        }

    }
}
