/*
 * Holds the view settings shared by all regions, namely whether region text is shown and
 * MaxShowTextCount, and converts them to and from a RegionViewCommonSetting element with two
 * attributes in ICMSchemaUtil.NS.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Welbetor.LS.ICM.Util;
using System.Windows.Media;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Regionの共通設定
    /// </summary>
    [Serializable()]
    public class RegionViewCommonSetting
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "RegionViewCommonSetting";

        /// <summary>
        /// Text display is off unless it is set in code or read from XML.
        /// </summary>
        private bool showText = false;
        public bool ShowText
        {
            get { return this.showText; }
            set { this.showText = value; }
        }

        /// <summary>
        /// Default of 300, used for objects built in code and when AnalysisViewSetting finds no
        /// common-setting element.
        /// </summary>
        private int maxShowTextCount = 300;
        public int MaxShowTextCount
        {
            get { return this.maxShowTextCount; }
            set { this.maxShowTextCount = value; }
        }

        /// <summary>
        /// XElementからRegionViewCommonSettingを生成する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns></returns>
        /// <remarks>
        /// SetValuesFromXElementを呼び出して引数XElementの値を
        /// オブジェクトのプロパティに設定。
        /// </remarks>
        public static RegionViewCommonSetting GetInstance(XElement element)
        {
            RegionViewCommonSetting regionViewSetting = new RegionViewCommonSetting();
            // Fills the new object from attributes in ICMSchemaUtil.NS, replacing the defaults.
            regionViewSetting.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return regionViewSetting;
        }

        /// <summary>
        /// RegionViewCommonSettingからXElement要素を生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            ColorConverter converter = new ColorConverter();
            XNamespace ns = ICMSchemaUtil.NS;
            XElement viewSettingElement = new XElement(ns + Element_Name);
            viewSettingElement.SetAttributeValue(ns + "ShowText", this.ShowText);
            viewSettingElement.SetAttributeValue(ns + "MaxShowTextCount", this.MaxShowTextCount);
            return viewSettingElement;
        }

        /// <summary>
        /// XElementの値をオブジェクトに設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required. The bool and int conversions throw
            // ArgumentNullException when an attribute is missing.
            this.ShowText = (bool)element.Attribute(ns + "ShowText");
            this.MaxShowTextCount = (int)element.Attribute(ns + "MaxShowTextCount");
        }
    }
}
