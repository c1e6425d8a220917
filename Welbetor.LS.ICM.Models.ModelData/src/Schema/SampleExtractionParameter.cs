/*
 * Holds the maximum extraction count and converts it to and from a SampleExtractionParameter
 * element that carries it as a single attribute.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>細胞抽出パラメータ</summary>
    [System.Serializable]
    public class SampleExtractionParameter
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "SampleExtractionParameter";
        /// <summary>最大抽出数</summary>
        public int MaxExtractionOfNumberMode { get; set; } = 1000;
        /// <summary>XElementインスタンスを取得</summary>
        public static SampleExtractionParameter GetInstance(XElement element)
        {
            // The initializer's 1000 is overwritten from the element. The
            // MaxExtractionOfNumberMode attribute is required: a missing one makes the int cast
            // throw ArgumentNullException.
            SampleExtractionParameter retobj = new SampleExtractionParameter();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + SampleExtractionParameter.Element_Name);
            retelem.SetAttributeValue(ns + "MaxExtractionOfNumberMode", this.MaxExtractionOfNumberMode);
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.MaxExtractionOfNumberMode = (int)element.Attribute(ns + "MaxExtractionOfNumberMode");
        }
        /// <summary>デフォルトパラメータ生成</summary>
        public static SampleExtractionParameter GenDefault()
        {
            // GenDefault sets the same 1000 as the property initializer, so it equals a freshly
            // constructed object.
            return new SampleExtractionParameter()
            {
                MaxExtractionOfNumberMode = 1000
            };
        }
    }
}
