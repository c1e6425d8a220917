/*
 * Holds a container's outer width, height and depth as decimals, plus a unit string. It converts
 * to and from XML attributes under a caller-chosen element name. ToString builds a compact text
 * form, and GetHashCode derives from that text, so the hash follows the current field values.
 * Clone is a memberwise copy, which is a full copy because every field is a decimal or a string.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 容器の外寸(直径)
    /// </summary>
    [Serializable()]
    public class ContentSize : ICloneable
    {

        /// <summary>横幅[物理座標系]</summary>
        private decimal width;
        public decimal Width
        {
            get => width;
            set => width = value;
        }

        /// <summary>高さ[物理座標系]</summary>
        private decimal height;
        public decimal Height
        {
            get => height;
            set => height = value;
        }

        /// <summary>深さ[物理座標系]</summary>
        private decimal depth;
        public decimal Depth
        {
            get => depth;
            set => depth = value;
        }

        /// <summary>
        /// 単位
        /// </summary>
        private string unit;
        public string Unit
        {
            get => unit;
            set => unit = value;
        }

        /// <summary>
        /// 文字列の表現
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, 10, 20, 5 and "mm" gives "Width10Height20Depth5[mm]", and a null Unit
            // gives "[]". decimal.ToString uses the current culture, so the decimal separator can
            // vary.
            return "Width" + Width.ToString() + "Height" + Height.ToString() + "Depth" + Depth.ToString() + "[" + Unit + "]";
        }
        /// <summary>
        /// ハッシュコードの取得
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Instances with the same values and unit share a hash, but Equals is not overridden
            // here, so equality stays by reference. Decimal scale matters: a width of 1.0 and one
            // of 1.00 print differently and hash differently. The hash changes when any property
            // changes, so an instance mutated after being used as a hash key is no longer found.
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// XMLエレメントからModelData.Schema.ContentSizeインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public static ContentSize GetInstance(XElement element)
        {
            var instance = new ContentSize();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// ModelData.Schema.ContentSizeインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + elementName);
            // Decimals go through XmlConvert and are culture-invariant. A null Unit makes
            // SetAttributeValue leave the Unit attribute out.
            element.SetAttributeValue(ns + "Width", Width);
            element.SetAttributeValue(ns + "Height", Height);
            element.SetAttributeValue(ns + "Depth", Depth);
            element.SetAttributeValue(ns + "Unit", Unit);
            return element;
        }
        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Width, Height and Depth are required: a missing attribute throws
            // ArgumentNullException. Unit is optional and reads as null when absent.
            Width = (decimal)element.Attribute(ns + "Width");
            Height = (decimal)element.Attribute(ns + "Height");
            Depth = (decimal)element.Attribute(ns + "Depth");
            Unit = (string)element.Attribute(ns + "Unit");
        }
        /// <summary>
        /// インスタンスのディープコピーを生成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is a decimal or an immutable string, so the memberwise copy leaves
            // nothing shared that could be changed through the original.
            return (ContentSize)MemberwiseClone();
        }


}
}
