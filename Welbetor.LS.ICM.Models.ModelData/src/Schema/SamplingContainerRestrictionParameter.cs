/*
 * Holds limits for sample containers: a minimum and a maximum bottom thickness and a list of
 * target well counts. GetElement writes the thicknesses as attributes and the counts as Value
 * children of a TargetWellCountList element. SetValuesFromXElement reads them back into the
 * existing list after clearing it. GenDefault gives a thickness range of 0.0 to 0.3 and the counts
 * 6, 12, 24, 48 and 96.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 標本と容器の制限値情報
    /// </summary>
    [Serializable]
    public class SamplingContainerRestrictionParameter
    {
        /// <summary>標本と容器の制限値情報 要素名</summary>
        public const string Element_Name = "SamplingContainerRestrictionParameter";
        /// <summary>
        /// The container element for the well counts; reading requires it to be present.
        /// </summary>
        public const string Target_Well_Count_List_Element_Name = "TargetWellCountList";
        /// <summary>
        /// Each well count is written as one child element with this name, although reading does
        /// not check child names.
        /// </summary>
        public const string Sub_Element_Name = "Value";

        /// <summary>ターゲットのウェル数のリスト</summary>
        private List<int> targetWellCountList = new List<int>();
        private decimal minBottomThickness;
        private decimal maxBottomThickness;

        /// <summary>
        /// ターゲットのウェル数のリスト の取得、設定を行います。
        /// </summary>
        /// <value>TargetWellCountList</value>
        public List<int> TargetWellCountList
        {
            get { return this.targetWellCountList; }
            set { this.targetWellCountList = value; }
        }

        /// <summary>最小底部の厚さ の取得、設定を行います。</summary>
        public decimal MinBottomThickness
        {
            get { return minBottomThickness; }
            set { minBottomThickness = value; }
        }

        /// <summary>最大底部の厚さ の取得、設定を行います。</summary>
        public decimal MaxBottomThickness
        {
            get { return maxBottomThickness; }
            set { maxBottomThickness = value; }
        }

        public static SamplingContainerRestrictionParameter GetInstance(XElement element)
        {
            SamplingContainerRestrictionParameter result = new SamplingContainerRestrictionParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // Decimals are written in XML form, independent of culture, so 0.3m becomes "0.3".
            element.SetAttributeValue(ns + "MinBottomThickness", this.MinBottomThickness);
            element.SetAttributeValue(ns + "MaxBottomThickness", this.MaxBottomThickness);

            XElement xeTargetWellCountList = new XElement(ns + Target_Well_Count_List_Element_Name);

            foreach (int i in this.TargetWellCountList)
            {
                // Each count becomes its own element, for example a Value element with content 6,
                // and the list order is kept.
                xeTargetWellCountList.Add(new XElement(ns + Sub_Element_Name, i));
            }

            element.Add(xeTargetWellCountList);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both thicknesses are required; the explicit decimal conversion throws
            // ArgumentNullException when an attribute is missing.
            this.MinBottomThickness = (decimal)element.Attribute(ns + "MinBottomThickness");
            this.MaxBottomThickness = (decimal)element.Attribute(ns + "MaxBottomThickness");

            // The existing list object is cleared and refilled rather than replaced, so any code
            // holding the same list reference sees the loaded values.
            TargetWellCountList.Clear();

            // A missing TargetWellCountList element makes Elements() throw NullReferenceException.
            // Every child is converted to int whatever its name, and non-integer text throws
            // FormatException.
            foreach (XElement el in element.Element(ns + Target_Well_Count_List_Element_Name).Elements())
            {
                TargetWellCountList.Add(((int)el));
            }
        }

        /// <summary>初期値を生成する</summary>
        public static SamplingContainerRestrictionParameter GenDefault()
        {
            SamplingContainerRestrictionParameter result = new SamplingContainerRestrictionParameter();
            result.MinBottomThickness = 0.0m;
            result.MaxBottomThickness = 0.3m;
            // The well counts are kept in ascending order here, and GetElement preserves that
            // order.
            result.TargetWellCountList = new List<int> { 6, 12, 24, 48, 96 };
            return result;
        }
    }
}
