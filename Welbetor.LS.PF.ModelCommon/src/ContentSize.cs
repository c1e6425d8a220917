/*
 * Holds one size record (width, height, depth as decimals plus a unit string) and converts it to
 * and from a namespaced XML element. GetInstance builds an empty object and fills it from the
 * element's attributes. GetElement writes the same four attributes back under a caller-chosen
 * element name, so both directions use the same attribute names. ToString produces a compact text
 * form, and GetHashCode is computed from that text. Clone returns an independent copy, because
 * every field is a value type or an immutable string.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PF.ModelCommon
{
    /// <summary>
    /// ImageInfoで使用する、画像サイズ情報を保持するクラス
    /// </summary>
    [Serializable]
    public class ContentSize : ICloneable
    {
        /// <summary>
        /// コンテンツの横幅(GCHIA2Rでは、1ピクセルの横幅)
        /// </summary>
        private decimal width;
        /// <summary>
        /// コンテンツの縦幅(GCHIA2Rでは、1ピクセルの縦幅)
        /// </summary>
        private decimal height;
        /// <summary>
        /// コンテンツの高さ(GCHIA2Rでは、1ピクセルの高さ)
        /// </summary>
        private decimal depth;
        /// <summary>
        /// 寸法単位
        /// </summary>
        private string unit;

        /// <summary>
        /// コンテンツの横幅
        /// GCHIA2Rでは、1ピクセルの横幅
        /// </summary>
        public decimal Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// コンテンツの縦幅
        /// GCHIA2Rでは、1ピクセルの縦幅
        /// </summary>
        public decimal Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// コンテンツの高さ
        /// GCHIA2Rでは、1ピクセルの高さ
        /// </summary>
        public decimal Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        /// <summary>
        /// 寸法単位
        /// </summary>
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// 文字列化する。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Names and values are joined with no separators. For example, Width 1.5, Height 2,
            // Depth 0 and Unit "um" give "Width1.5Height2Depth0[um]". A null Unit gives "[]". The
            // decimals use the current culture, so the separator can vary by locale.
            return ("Width" + Width.ToString() + 
                    "Height" + Height.ToString() + 
                    "Depth" + Depth.ToString() + "[" + Unit + "]");
        }

        /// <summary>
        /// Tupleでのソートに備え
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the ToString text. Two instances with the same printed values
            // and unit therefore hash alike, and the hash changes whenever any property is
            // changed.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ContentSize GetInstance(XElement element)
        {
            var instance = new ContentSize();
            // The element's attributes are expected in the namespace given by PFSchemaUtil.NS.
            // Unqualified attributes are not matched.
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XML要素生成
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + elementName);
            // SetAttributeValue with a null value removes the attribute. A null Unit is therefore
            // omitted, and it reads back as null.
            element.SetAttributeValue(ns + "Width", Width);
            element.SetAttributeValue(ns + "Height", Height);
            element.SetAttributeValue(ns + "Depth", Depth);
            element.SetAttributeValue(ns + "Unit", Unit);

            return element;
        }

        /// <summary>
        /// XMLデータから値の取得
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The decimal casts throw if Width, Height or Depth is missing or is not a valid
            // number. Only Unit may be absent, in which case it becomes null.
            Width = (decimal)element.Attribute(ns + "Width");
            Height = (decimal)element.Attribute(ns + "Height");
            Depth = (decimal)element.Attribute(ns + "Depth");
            Unit = (string)element.Attribute(ns + "Unit");
        }

        public object Clone()
        {
            // A shallow copy is enough here because all fields are decimals or a string.
            return (ContentSize)this.MemberwiseClone();
        }
    }
}
