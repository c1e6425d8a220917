/*
 * Defines two small serializable value holders. ZPosition is a named Z offset whose value is kept
 * as a Position and exposed in micrometres. RectangleInt is an integer rectangle that converts to
 * and from an XML element with X, Y, Width and Height attributes in ICMSchemaUtil.NS. Both clone
 * by member-wise copy, which is complete because their fields are value types or strings.
 */
using System;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// Z軸のオフセット情報
    /// </summary>
    [Serializable]
    public struct ZPosition : ICloneable
    {
        /// <summary>
        /// The zero
        /// </summary>
        public static readonly ZPosition Zero;

        /// <summary>
        /// Backing field for Name; the Z value itself is kept in millimetres inside the Position.
        /// </summary>
        private string cg;
        private Position value;

        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get { return this.cg; }
            set { this.cg = value; }
        }

        /// <summary>
        /// 値
        /// </summary>
        [XmlIgnore]
        public decimal Value_um
        {
            get { return this.value.Micron; }
            // Goes through Position.Micron, which multiplies the millimetre value by 1000 on read
            // and divides by 1000 on write, so setting 1500 stores 1.5 mm and reads back as 1500.
            // Because Value_um is XmlIgnore and the field is private, XmlSerializer writes only
            // Name for a ZPosition.
            set { this.value.Micron = value; }
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // On a struct, MemberwiseClone returns a boxed copy, equal to what plain assignment of
            // a ZPosition already produces.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// All four coordinates are integers and are documented in micrometres.
    /// </summary>
    [Serializable]
    public class RectangleInt : ICloneable
    {
        #region Properties

        private int x;
        /// <summary>
        /// 左上頂点のX座標[um]の設定
        /// </summary>
        public int X
        {
            get { return this.x; }
            set { x = value; }
        }

        private int y;
        /// <summary>
        /// 左上頂点のY座標[um]の設定
        /// </summary>
        public int Y
        {
            get { return this.y; }
            set { this.y = value; }
        }

        private int width;
        /// <summary>
        /// 領域の横幅[um]の設定
        /// </summary>
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        private int height;
        /// <summary>
        /// 領域の縦幅[um]の設定
        /// </summary>
        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }
        #endregion

        #region public method

        /// <summary>
        /// XMLElementを指定してRectangleInt構造体のインスタンスを作成
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <returns>XMLElementを指定してRectangleInt構造体</returns>
        public static RectangleInt GetInstance(System.Xml.Linq.XElement element)
        {
            RectangleInt instance = new RectangleInt();
            instance.SetValuesFromXElement(element, Util.ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// RectangleInt用XMLElementを取得
        /// </summary>
        /// <param name="name">要素の名前</param>
        /// <returns>RectangleInt用XMLElement</returns>
        public System.Xml.Linq.XElement GetElement(string name)
        {
            System.Xml.Linq.XNamespace ns = Util.ICMSchemaUtil.NS;
            System.Xml.Linq.XElement element = new System.Xml.Linq.XElement(ns + name);
            // All four attributes are always written, matching what SetValuesFromXElement requires
            // when reading.
            element.SetAttributeValue(ns + "X", this.X);
            element.SetAttributeValue(ns + "Y", this.Y);
            element.SetAttributeValue(ns + "Width", this.Width);
            element.SetAttributeValue(ns + "Height", this.Height);
            return element;
        }

        /// <summary>
        /// XMLElement、名前空間からRectangleInt構造体に値を設定
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
        {
            // Each attribute is required. The explicit int conversion of XAttribute throws
            // ArgumentNullException when the attribute is missing, and FormatException when its
            // text is not an integer.
            this.X = (int)element.Attribute(ns + "X");
            this.Y = (int)element.Attribute(ns + "Y");
            this.Width = (int)element.Attribute(ns + "Width");
            this.Height = (int)element.Attribute(ns + "Height");

        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy is complete because every field is an int.
            return MemberwiseClone() as RectangleInt;
        }

        #endregion
    }
}
