/*
 * Models a rectangular stage obstacle with a Z top and X/Y edge positions as decimals, and
 * converts it to and from an XML element named Obstacle. GetElement and the virtual
 * SetValuesToXElement and SetValuesFromXElement are shared with StageObstacle, which only changes
 * the element name. Clone is a memberwise copy, which is complete because every field is a
 * decimal.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ステージ上の障害物
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(StageObstacle))]
    public class Obstacle
    {
        /// <summary>XMLエレメント名</summary>
        public const string Element_Name = "Obstacle";
        
        /// <summary>
        /// 0位置
        /// </summary>
        public static Obstacle Zero
        {
            // A new instance is created on every access, so a caller can change the result without
            // affecting other callers.
            get
            {
                return new Obstacle() { Z = 0, Left = 0, Right = 0, Top = 0, Bottom = 0 };
            }
        }

        /// <summary>
        /// Z上端位置
        /// </summary>
        private decimal z;
        public decimal Z
        {
            get => z;
            set => z = value;
        }

        /// <summary>
        /// X左端位置
        /// </summary>
        private decimal left;
        public decimal Left
        {
            get => left;
            set => left = value;
        }

        /// <summary>
        /// Y上端位置
        /// </summary>
        private decimal top;
        /// <summary>
        /// Top and Bottom are Y positions, and Left and Right are X positions.
        /// </summary>
        public decimal Top
        {
            get => top;
            set => top = value;
        }

        /// <summary>
        /// X右端位置
        /// </summary>
        private decimal right;
        public decimal Right
        {
            get => right;
            set => right = value;
        }

        /// <summary>
        /// Y下端位置
        /// </summary>
        private decimal bottom;
        public decimal Bottom
        {
            get => bottom;
            set => bottom = value;
        }

        /// <summary>
        /// XMLエレメントからModelData.Schema.Obstacleインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public static Obstacle GetInstance(XElement element)
        {
            // This always builds a plain Obstacle, even for a StageObstacle element.
            // StageObstacle.GetInstance must be called to get that subtype.
            var instance = new Obstacle();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// ModelData.Schema.Obstacleインスタンスからすべてのプロパティを持つXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public virtual XElement GetElement()
        {
            // Uses the "Obstacle" element name. StageObstacle overrides this method only to use
            // its own name.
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
        protected virtual void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // Decimals are written culture-invariantly through XmlConvert, in the order Z, Left,
            // Top, Right, Bottom.
            element.SetAttributeValue(ns + "Z", Z);
            element.SetAttributeValue(ns + "Left", Left);
            element.SetAttributeValue(ns + "Top", Top);
            element.SetAttributeValue(ns + "Right", Right);
            element.SetAttributeValue(ns + "Bottom", Bottom);
        }

        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        protected virtual void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All five attributes are required: a missing one throws ArgumentNullException, and
            // malformed text throws FormatException.
            Z = (decimal)element.Attribute(ns + "Z");
            Left = (decimal)element.Attribute(ns + "Left");
            Top = (decimal)element.Attribute(ns + "Top");
            Right = (decimal)element.Attribute(ns + "Right");
            Bottom = (decimal)element.Attribute(ns + "Bottom");
        }

        /// <summary>
        /// インスタンスのディープコピーを生成する
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type, so a StageObstacle stays a StageObstacle
            // even through this base method.
            return (Obstacle)MemberwiseClone();
        }
}
}
