/*
 * Two plain data classes, each serialized as attributes of one element in ICMSchemaUtil.NS.
 * Obstacle holds a Z value and Left, Top, Right and Bottom edges; GetElement writes them under the
 * fixed name Obstacle, and GetInstance reads them back, requiring all five attributes. ContentSize
 * holds Width, Height, Depth and a Unit string; the caller chooses its element name, and its
 * ToString text is also the source of its hash code. Both clone with MemberwiseClone, which covers
 * everything because every field is a decimal or a string.
 */
using System;

using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 障害物情報
    /// 
    /// [左上の原点に合せたXYZ情報]
    /// 
    ///             Top
    ///      ┏--------------┓
    ///      ｜    ┃         ｜
    /// Left ｜    ▼         ｜ Right
    ///      ｜Height       ｜
    ///      ｜  ▲          ｜
    ///      ｜--┻--Depth   ｜
    ///      ┗--------------┛
    ///            Bottom       
    /// 
    ///  Top==Bottom　の場合、平面となる（X∪Y = 0)
    ///  
    /// </summary>
    [System.Serializable]
    public class Obstacle
    {
        /// <summary>
        /// Element名
        /// </summary>
        public const string Element_Name = "Obstacle";

        /// <summary>
        /// Z and the four edges all start at zero, so a new Obstacle describes a zero-size region
        /// until they are set.
        /// </summary>
        public decimal Z
        {
            get { return this.z; }
            set { this.z = value; }
        }
        private decimal z = 0;

        public decimal Left
        {
            get { return this.left; }
            set { this.left = value; }
        }
        private decimal left = 0;

        public decimal Top
        {
            get { return this.top; }
            set { this.top = value; }
        }
        private decimal top = 0;

        public decimal Right
        {
            get { return this.right; }
            set { this.right = value; }
        }
        private decimal right = 0;

        public decimal Bottom
        {
            get { return this.bottom; }
            set { this.bottom = value; }
        }
        private decimal bottom = 0;

        #region XML　Element変換
        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Obstacle GetInstance(XElement element)
        {
            Obstacle obstacle = new Obstacle();
            obstacle.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return obstacle;
        }

        /// <summary>
        /// XLinq XElementの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // XLinq writes decimals in invariant format, so the file reads back the same under any
            // culture.
            element.SetAttributeValue(ns + "Z", this.Z);
            element.SetAttributeValue(ns + "Left", this.Left);
            element.SetAttributeValue(ns + "Top", this.Top);
            element.SetAttributeValue(ns + "Right", this.Right);
            element.SetAttributeValue(ns + "Bottom", this.Bottom);                      


            return element;
        }

        /// <summary>
        /// XLinq XElementから情報を設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {            
            // Each decimal cast throws when its attribute is missing, so a partial element cannot
            // be read.
            this.Z = (decimal)element.Attribute(ns + "Z");
            this.Left = (decimal)element.Attribute(ns + "Left");
            this.Top = (decimal)element.Attribute(ns + "Top");
            this.Right = (decimal)element.Attribute(ns + "Right");
            this.Bottom = (decimal)element.Attribute(ns + "Bottom");
        }

        #endregion XML　Element変換

        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy is complete here because every field is a decimal.
            return this.MemberwiseClone();
        }
    }


    /// <summary>
    /// コンテンツのサイズ
    /// 用途：自動搬送で障害物情報取得時に使用
    /// </summary>
    [System.Serializable]
    public class ContentSize : ICloneable
    {
        public decimal Width
        {
            get { return this.width; }
            set { this.width = value; }
        }
        private decimal width = 0;

        public decimal Height
        {
            get { return this.height; }
            set { this.height = value; }
        }
        private decimal height = 0;

        public decimal Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }
        private decimal depth = 0;

        /// <summary>
        /// Free text that may be null. A null Unit is left out of the XML, since SetAttributeValue
        /// with null removes the attribute, and it reads back as null.
        /// </summary>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }
        private string unit;

        #region コンストラクタ、　オーバーライド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentSize()
        {
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: Width 10, Height 2.5, Depth 3 and Unit "mm" give
            // "Width10Height2.5Depth3[mm]" in a culture that uses a dot. The numbers follow the
            // current culture and keep trailing zeros, so 2.50 prints as "2.50".
            return @"Width" + Width.ToString() + "Height" + Height.ToString() + "Depth" + Depth.ToString() + "[" + Unit + "]";
        }

        /// <summary>
        /// ハッシュコード
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Taken from ToString, so it varies with culture and decimal scale: 1m and 1.0m print
            // differently and so usually hash differently.
            return ToString().GetHashCode();
        }
        #endregion  コンストラクタ、　オーバーライド
        #region XML　Element変換
        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ContentSize GetInstance(XElement element)
        {
            ContentSize contentSize = new ContentSize();
            contentSize.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return contentSize;
        }

        /// <summary>
        /// XLinq XElementの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            // Unlike Obstacle, the caller picks the element name, so one parent can hold several
            // ContentSize elements under different names.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "Width", this.Width);
            element.SetAttributeValue(ns + "Height", this.Height);
            element.SetAttributeValue(ns + "Depth", this.Depth);
            element.SetAttributeValue(ns + "Unit", this.Unit);
            return element;
        }

        /// <summary>
        /// XLinq XElementから情報を設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Width, Height and Depth are required; Unit is optional and becomes null when absent.
            this.Width = (decimal)element.Attribute(ns + "Width");
            this.Height = (decimal)element.Attribute(ns + "Height");
            this.Depth = (decimal)element.Attribute(ns + "Depth");
            this.Unit = (string)element.Attribute(ns + "Unit");
        }

        #endregion XML　Element変換

        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy; Unit is an immutable string, so the copies share nothing that can
            // change.
            return this.MemberwiseClone();
        }
    }
}
