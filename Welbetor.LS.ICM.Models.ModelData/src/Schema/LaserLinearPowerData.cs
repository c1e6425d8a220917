/*
 * Holds a linearity value and three list strings for a laser's linear power check. It converts
 * them to and from a LaserLinearPowerData element, with Linearity as an attribute and each list as
 * a child element whose text is the string. GenDefault builds a placeholder instance, and
 * GetInstance and GetElement form the round trip. Clone copies all four fields, which are a double
 * and immutable strings.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Linear Power Inspectionに関する自己診断結果(個別データ)
    /// </summary>
    [Serializable]
    public class LaserLinearPowerData : ICloneable
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "LaserLinearPowerData";

        #endregion ** 定数 **

        #region ** Field **

        private double linearity;
        /// <summary>
        /// The three list strings are stored and written as they are; nothing in this class parses
        /// them.
        /// </summary>
        private string xList;
        private string yList;
        private string yIdealList;

        #endregion ** Field **

        #region ** Property **

        public double Linearity
        {
            get { return this.linearity; }
            set { this.linearity = value; }
        }

        public string XList
        {
            get { return this.xList; }
            set { this.xList = value; }
        }

        public string YList
        {
            get { return this.yList; }
            set { this.yList = value; }
        }

        public string YIdealList
        {
            get { return this.yIdealList; }
            set { this.yIdealList = value; }
        }

        /// <summary>
        /// デフォルト設定を取得するメソッド
        /// </summary>
        /// <returns></returns>
        public static LaserLinearPowerData GenDefault()
        {
            // Linearity is -1 and every list is empty. GetElement on this instance writes three
            // empty child elements, which read back as empty strings.
            return new LaserLinearPowerData()
            {
                Linearity = -1,
                XList = "",
                YList = "",
                YIdealList = ""
            };
        }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static LaserLinearPowerData GetInstance(XElement element)
        {
            LaserLinearPowerData diag = new LaserLinearPowerData();
            diag.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diag;
        }

        /// <summary>
        /// LaserLinearPowerData要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Linearity", this.Linearity);
            // SetElementValue with a null string adds no child, and reading a missing child yields
            // null, so a null list stays null after a round trip.
            element.SetElementValue(ns + "XList", this.XList);
            element.SetElementValue(ns + "YList", this.YList);
            element.SetElementValue(ns + "YIdealList", this.YIdealList);
            return element;
        }

        /// <summary>
        /// LaserLinearPowerData要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Linearity is required: the double conversion throws when the attribute is missing or
            // not numeric, while the list children are optional.
            this.Linearity = (double)element.Attribute(ns + "Linearity");
            this.XList = (string)element.Element(ns + "XList");
            this.YList = (string)element.Element(ns + "YList");
            this.YIdealList = (string)element.Element(ns + "YIdealList");
        }

        /// <summary>
        /// シャローコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return this.MemberwiseClone() as LaserLinearPowerData;
        }

        #endregion ** Property **
    }
}
