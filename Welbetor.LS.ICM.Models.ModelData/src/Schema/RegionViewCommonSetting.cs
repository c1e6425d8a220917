/*
 * Holds the one common display setting that AnalysisViewSetting keeps beside its region list:
 * whether text is shown and the maximum text count. It converts these to and from a single XML
 * element with two attributes.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 領域表示共通設定
    /// </summary>
    [Serializable]
    public class RegionViewCommonSetting
    {
        public const string Element_Name = "RegionViewCommonSetting";

        /// <summary>
        /// 文字列表示フラグ
        /// </summary>
        private bool showText = false;

        /// <summary>
        /// 最大文字列表示数
        /// </summary>
        private int maxShowTextCount = 300;

        /// <summary>
        /// 文字列表示フラグ
        /// </summary>
        public bool ShowText
        {
            get { return this.showText; }
            set { this.showText = value; }
        }

        /// <summary>
        /// 最大文字列表示数
        /// </summary>
        public int MaxShowTextCount
        {
            get { return this.maxShowTextCount; }
            set { this.maxShowTextCount = value; }
        }

        /// <summary>
        /// XMLのXElement型にシリアライズされた領域表示共通設定から領域表示共通設定オブジェクトを取得する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされた領域表示共通設定</param>
        /// <returns>領域表示共通設定オブジェクト</returns>
        public static RegionViewCommonSetting GetInstance(XElement element)
        {
            // The new instance starts from the field defaults, and SetValuesFromXElement then
            // overwrites both fields.
            RegionViewCommonSetting output = new RegionViewCommonSetting();

            output.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return output;
        }

        /// <summary>
        /// 領域表示共通設定のXMLのXElement型の入れ物を取得する
        /// </summary>
        /// <returns>領域表示共通設定のXMLのXElement型の入れ物</returns>
        public XElement GetElement()
        {
            ColorConverter colorConverter = new ColorConverter();

            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);

            // The boolean is written as "true" or "false" and the count as an invariant integer
            // string.
            element.SetAttributeValue(ns + "ShowText", this.ShowText);
            element.SetAttributeValue(ns + "MaxShowTextCount", this.MaxShowTextCount);

            return element;
        }

        /// <summary>
        /// XMLのXElement型から領域表示共通設定オブジェクトへの変換処理
        /// </summary>
        /// <param name="element">領域表示共通設定の入っているXMLのXElement型</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required. The bool and int conversions throw on a missing
            // attribute, and non-numeric count text throws a FormatException.
            this.ShowText = (bool)element.Attribute(ns + "ShowText");
            this.MaxShowTextCount = (int)element.Attribute(ns + "MaxShowTextCount");
        }
    }
}
