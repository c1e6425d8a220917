/*
 * Models auto-focus retry settings and converts them to and from XML. The settings are four
 * integers, four decimals and a per-lens list of neighbor differences. GetInstance parses a root
 * element, and each list entry is parsed by AutoFocusNeighborDifference.GetInstance. GetElement
 * writes the scalars as child elements and then the list wrapper. GetNeighborDifference looks up a
 * list entry by lens name. GenDefault supplies a fixed set of starting values, including five
 * named list entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// AF再試行パラメータ
    /// </summary>
    [Serializable]
    public class AutoFocusRetryParameter
    {
        /// <summary>要素名</summary>
        public const string Element_Name = "AutoFocusRetryParameter";
        /// <summary>羅列要素名</summary>
        public const string AutoFocusNeighborDifferenceList_Element_Name = "AutoFocusNeighborDifferenceList";

        /// <summary>再試行距離</summary>
        private int retryDistance;
        /// <summary>再試行距離</summary>
        public int RetryDistance
        {
            get { return this.retryDistance; }
            set { this.retryDistance = value; }
        }


        /// <summary>移動前時間合焦位置差</summary>
        private int beforeTimeAutoFocusDifference;
        /// <summary>移動前時間合焦位置差</summary>
        public int BeforeTimeAutoFocusDifference
        {
            get { return this.beforeTimeAutoFocusDifference; }
            set { this.beforeTimeAutoFocusDifference = value; }
        }

        /// <summary>最大隣接間合焦位置差</summary>
        private int maxAutoFocusNeighborDifference;
        /// <summary>最大隣接間合焦位置差</summary>
        public int MaxAutoFocusNeighborDifference
        {
            get { return this.maxAutoFocusNeighborDifference; }
            set { this.maxAutoFocusNeighborDifference = value; }
        }

        /// <summary>最小隣接間合焦位置差</summary>
        private int minAutoFocusNeighborDifference;
        /// <summary>最小隣接間合焦位置差</summary>
        public int MinAutoFocusNeighborDifference
        {
            get { return this.minAutoFocusNeighborDifference; }
            set { this.minAutoFocusNeighborDifference = value; }
        }

        /// <summary>
        /// 隣接間合焦位置差リスト
        /// </summary>
        private List<AutoFocusNeighborDifference> autoFocusNeighborDifferenceList = new List<AutoFocusNeighborDifference>();
        /// <summary>
        /// 隣接間合焦位置差リスト
        /// </summary>
        public List<AutoFocusNeighborDifference> AutoFocusNeighborDifferenceList
        {
            get { return this.autoFocusNeighborDifferenceList; }
            set { this.autoFocusNeighborDifferenceList = value; }
        }


        /// <summary>最大隣接距離</summary>
        private decimal maxNeighborDistance;
        /// <summary>最大隣接距離</summary>
        public decimal MaxNeighborDistance
        {
            get { return this.maxNeighborDistance; }
            set { this.maxNeighborDistance = value; }
        }

        /// <summary>最小隣接距離</summary>
        private decimal minNeighborDistance;
        /// <summary>最小隣接距離</summary>
        public decimal MinNeighborDistance
        {
            get { return this.minNeighborDistance; }
            set { this.minNeighborDistance = value; }
        }

        /// <summary>内部移動時用距離</summary>
        private decimal moveInnerDistance;
        /// <summary>内部移動時用距離</summary>
        public decimal MoveInnerDistance
        {
            get { return this.moveInnerDistance; }
            set { this.moveInnerDistance = value; }
        }

        /// <summary>オーバー距離</summary>
        private decimal overDistance;
        /// <summary>オーバー距離</summary>
        public decimal OverDistance
        {
            get { return this.overDistance; }
            set { this.overDistance = value; }
        }


        /// <summary>
        /// 隣接間の合焦位置の差異情報を返します
        /// </summary>
        /// <param name="objectiveLensProductName">対象対物</param>
        /// <returns>隣接間の合焦位置の差異情報</returns>
        public AutoFocusNeighborDifference GetNeighborDifference(
            string objectiveLensProductName)
        {
            // Matching is exact and case-sensitive on Name. The result is null when no entry
            // matches, and SingleOrDefault throws InvalidOperationException if two entries share
            // the name, so names in the list must be unique.
            return this.AutoFocusNeighborDifferenceList.Where(item => item.Name == objectiveLensProductName).SingleOrDefault();
        }


        /// <summary>
        /// XElement情報から、AutoFocusRetryParameter型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>AutoFocusRetryParameter型のオブジェクト</returns>
        public static AutoFocusRetryParameter GetInstance(XElement element)
        {
            var ret = new AutoFocusRetryParameter();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            // Each scalar is written as its own child element rather than an attribute. The
            // matching reads in SetValuesFromXElement use element lookups.
            XElement element = new XElement(ns + AutoFocusRetryParameter.Element_Name);

            element.Add(new XElement(ns + "RetryDistance", this.RetryDistance));                                                                   // xml:再試行距離
            element.Add(new XElement(ns + "BeforeTimeAutoFocusDifference", this.BeforeTimeAutoFocusDifference));                                   // xml:移動前時間合焦位置差
            element.Add(new XElement(ns + "MaxAutoFocusNeighborDifference", this.MaxAutoFocusNeighborDifference));                                 // xml:最大隣接間合焦位置差
            element.Add(new XElement(ns + "MinAutoFocusNeighborDifference", this.MinAutoFocusNeighborDifference));                                 // xml:最小隣接間合焦位置差

            // Decimals are written in invariant form without trailing scale padding beyond the
            // stored value. The default 0.5M is written as 0.5, and 10 is written as 10.
            element.Add(new XElement(ns + "MaxNeighborDistance", this.MaxNeighborDistance));
            element.Add(new XElement(ns + "MinNeighborDistance", this.MinNeighborDistance));
            element.Add(new XElement(ns + "MoveInnerDistance", this.MoveInnerDistance));
            element.Add(new XElement(ns + "OverDistance", this.OverDistance));
            // The list wrapper is always written, even when empty, because the reader requires it
            // to exist.
            element.Add(this.GetElementAutoFocusNeighborDifferenceList());

            return element;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every scalar child is required: the explicit cast throws when the element is missing
            // or its text does not parse as the target type.
            this.RetryDistance = (int)element.Element(ns + "RetryDistance");
            this.BeforeTimeAutoFocusDifference = (int)element.Element(ns + "BeforeTimeAutoFocusDifference");
            this.MaxAutoFocusNeighborDifference = (int)element.Element(ns + "MaxAutoFocusNeighborDifference");
            this.MinAutoFocusNeighborDifference = (int)element.Element(ns + "MinAutoFocusNeighborDifference");
            this.MaxNeighborDistance = (decimal)element.Element(ns + "MaxNeighborDistance");
            this.MinNeighborDistance = (decimal)element.Element(ns + "MinNeighborDistance");
            this.MoveInnerDistance = (decimal)element.Element(ns + "MoveInnerDistance");
            this.OverDistance = (decimal)element.Element(ns + "OverDistance");

            // The wrapper is looked up by name. Inside it,
            // GetInstanceAutoFocusNeighborDifferenceList reads every child regardless of name.
            this.AutoFocusNeighborDifferenceList = GetInstanceAutoFocusNeighborDifferenceList(element.Element(ns + AutoFocusRetryParameter.AutoFocusNeighborDifferenceList_Element_Name));
        }

        /// <summary>
        /// 隣接間の合焦位置の差異情報リストからXElementを生成する。
        /// </summary>
        /// <returns>XElement</returns>
        private XElement GetElementAutoFocusNeighborDifferenceList()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement parentElement = new XElement(ns + AutoFocusRetryParameter.AutoFocusNeighborDifferenceList_Element_Name);
            for (int i = 0; i < this.AutoFocusNeighborDifferenceList.Count; ++i)
            {
                parentElement.Add(this.AutoFocusNeighborDifferenceList[i].GetElement());
            }

            return parentElement;
        }

        /// <summary>
        /// 隣接間の合焦位置の差異情報リストからインスタンスを生成する。
        /// </summary>
        /// <returns>インスタンス</returns>
        private static List<AutoFocusNeighborDifference> GetInstanceAutoFocusNeighborDifferenceList(XElement element)
        {
            List<AutoFocusNeighborDifference> instance = new List<AutoFocusNeighborDifference>();

            // Each child is parsed as one difference entry in document order, so entries keep
            // their order over a save and load.
            foreach (XElement itemElement in element.Elements())
            {
                instance.Add(AutoFocusNeighborDifference.GetInstance(itemElement));
            }
            return instance;
        }

        /// <summary>
        /// デフォルトのAutoFocusRetryParameter型のオブジェクトを生成する
        /// </summary>
        public static AutoFocusRetryParameter GenDefault()
        {
            // The four entries of the default list each pair a lens name with a difference value.
            // GetNeighborDifference returns null for any lens not listed here.
            AutoFocusRetryParameter ret = new AutoFocusRetryParameter()
            {
                RetryDistance = 20,
                BeforeTimeAutoFocusDifference = 5,
                MaxAutoFocusNeighborDifference = 25,
                MinAutoFocusNeighborDifference = 10,
                AutoFocusNeighborDifferenceList = new List<AutoFocusNeighborDifference>
                {
                    new AutoFocusNeighborDifference() { Name = "PLAPON2X", Difference = 90 },
                    new AutoFocusNeighborDifference() { Name = "UPLSAPO4X", Difference = 20 },
                    new AutoFocusNeighborDifference() { Name = "UPLSAPO60XO", Difference = 1 },
                    new AutoFocusNeighborDifference() { Name = "UPLSAPO100XO", Difference = 1 },
                    new AutoFocusNeighborDifference() { Name = "UPLSAPO60XS", Difference = 1 },
                },
                MaxNeighborDistance = 10,
                MinNeighborDistance = 0.5M,
                MoveInnerDistance = 0.2M,
                OverDistance = 0.3M
            };
            return ret;
        }
    }


    /// <summary>
    /// 隣接間の合焦位置の差異情報
    /// </summary>
    [Serializable]
    public class AutoFocusNeighborDifference : ICloneable
    {
        /// <summary>要素名</summary>
        public const string Element_Name = "AutoFocusNeighborDifference";

        /// <summary>差異</summary>
        private decimal difference;
        /// <summary>差異</summary>
        public decimal Difference
        {
            get { return this.difference; }
            set { this.difference = value; }
        }

        /// <summary>名称</summary>
        private string name;
        /// <summary>名称</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }


        /// <summary>
        /// XElement情報から、AutoFocusNeighborDifference型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>AutoFocusNeighborDifference型のオブジェクト</returns>
        public static AutoFocusNeighborDifference GetInstance(XElement element)
        {
            var ret = new AutoFocusNeighborDifference();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + AutoFocusNeighborDifference.Element_Name);

            // SetAttributeValue removes or omits the attribute when the value is null, so a null
            // Name writes no Name attribute. On reading, the string cast then gives null again.
            element.SetAttributeValue(ns + "Name", this.Name);                           // 属性:名称
            element.SetAttributeValue(ns + "Difference", this.Difference);               // 属性:差異

            return element;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            // Difference is required: a missing attribute or non-numeric text makes the decimal
            // cast throw.
            this.Difference = (decimal)element.Attribute(ns + "Difference");
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy. Both fields are a decimal and an immutable
            // string, so the clone can be changed without affecting the source.
            return this.MemberwiseClone() as AutoFocusNeighborDifference;
        }
    }
}
