/*
 * Holds one laser self-diagnosis record: identity fields, power and thresholds, their calibrated
 * counterparts, an optional total emission time and optional linear-power data. GetInstance fills
 * a new object through SetValuesFromXElement. GetElement writes the fields back as attributes in
 * the RSSSchemaUtil.NS namespace, with the linear-power data as a nested LaserLinearPowerData
 * element. The two optional parts are written only when set and read back as null when absent.
 * Clone copies the fields and gives the copy its own LaserLinearPowerData.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// レーザーに関する自己診断結果(個別データ)
    /// </summary>
    [Serializable]
    public class LaserDiagnosis : ICloneable
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "LaserDiagnosis";

        #endregion ** 定数 **

        #region ** Field **

        private int number;
        private string name;
        private string caption;
        private double enhancedPower;
        private double power;
        private int thresholdLow;
        private int thresholdHigh;

        private double calibratedPower;
        private int calibratedThresholdLow;
        private int calibratedThresholdHigh;

        /// <summary>
        /// Null means no emission time is recorded. GetElement then writes no attribute, and
        /// loading an element without one leaves it null.
        /// </summary>
        private long? totalEmissionTime = null; // 03.2.9 自己診断にレーザー発光時間の項目を追加

        /// <summary>
        /// Optional nested data. It is null when the element has no LaserLinearPowerData child, and
        /// then no child is written either.
        /// </summary>
        private LaserLinearPowerData laserLinearPowerData;

        #endregion ** Field **

        #region ** Property **

        /// <summary>
        /// レーザー番号
        /// </summary>
        public int Number
        {
            get { return this.number; }
            set { this.number = value; }
        }

        /// <summary>
        /// モード名(ディレクトリ名)
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// モード名(表示用)
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// EnhancedPower
        /// </summary>
        public double EnhancedPower
        {
            get { return this.enhancedPower; }
            set { this.enhancedPower = value; }
        }

        /// <summary>
        /// Power
        /// </summary>
        public double Power
        {
            get { return this.power; }
            set { this.power = value; }
        }

        /// <summary>
        /// ThresholdLow
        /// </summary>
        public int ThresholdLow
        {
            get { return this.thresholdLow; }
            set { this.thresholdLow = value; }
        }

        /// <summary>
        /// ThresholdHigh
        /// </summary>
        public int ThresholdHigh
        {
            get { return this.thresholdHigh; }
            set { this.thresholdHigh = value; }
        }

        /// <summary>
        /// CalibratedPower
        /// </summary>
        public double CalibratedPower
        {
            get { return this.calibratedPower; }
            set { this.calibratedPower = value; }
        }

        /// <summary>
        /// CalibratedThresholdLow
        /// </summary>
        public int CalibratedThresholdLow
        {
            get { return this.calibratedThresholdLow; }
            set { this.calibratedThresholdLow = value; }
        }

        /// <summary>
        /// CalibratedThresholdHigh
        /// </summary>
        public int CalibratedThresholdHigh
        {
            get { return this.calibratedThresholdHigh; }
            set { this.calibratedThresholdHigh = value; }
        }

        /// <summary>
        /// TotalEmissionTime
        /// </summary>
        public long? TotalEmissionTime
        {
            get { return totalEmissionTime; }
            set { totalEmissionTime = value; }
        }

        /// <summary>
        /// LaserLinearPowerData
        /// </summary>
        public LaserLinearPowerData LaserLinearPowerData
        {
            get { return this.laserLinearPowerData; }
            set { this.laserLinearPowerData = value; }
        }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static LaserDiagnosis GetInstance(XElement element)
        {
            LaserDiagnosis diag = new LaserDiagnosis();
            diag.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diag;
        }

        /// <summary>
        /// LaserDiagnosis要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Number", Number);
            // String properties that are null are left out by SetAttributeValue rather than
            // written empty.
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Caption", Caption);
            // Doubles go through XAttribute's invariant XML formatting, so the text reads back
            // with the double conversion whatever the current culture is.
            element.SetAttributeValue(ns + "EnhancedPower", EnhancedPower);
            element.SetAttributeValue(ns + "Power", Power);
            element.SetAttributeValue(ns + "ThresholdLow", ThresholdLow);
            element.SetAttributeValue(ns + "ThresholdHigh", ThresholdHigh);

            element.SetAttributeValue(ns + "CalibratedPower", CalibratedPower);
            element.SetAttributeValue(ns + "CalibratedThresholdLow", CalibratedThresholdLow);
            element.SetAttributeValue(ns + "CalibratedThresholdHigh", CalibratedThresholdHigh);

            // Only a TotalEmissionTime that has a value is written. The boxed long becomes plain
            // integer text; for example, 3600 is written as "3600".
            if (TotalEmissionTime.HasValue)
            {
                element.SetAttributeValue(ns + "TotalEmissionTime", TotalEmissionTime); //03.2.8.4
            }

            if (this.LaserLinearPowerData != null)
            {
                // The nested element's name comes from LaserLinearPowerData.Element_Name, which is
                // also the name SetValuesFromXElement looks for.
                element.Add(this.LaserLinearPowerData.GetElement());
            }
            return element;
        }

        /// <summary>
        /// LaserDiagnosis要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name and Caption become null when their attributes are absent, unlike the numeric
            // fields, which are required.
            this.Number = (int)element.Attribute(ns + "Number");
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            // The (double) conversion throws on a missing attribute or non-numeric text, as do
            // the int casts below.
            this.EnhancedPower = (double)element.Attribute(ns + "EnhancedPower");
            this.Power = (double)element.Attribute(ns + "Power");
            this.ThresholdLow = (int)element.Attribute(ns + "ThresholdLow");
            this.ThresholdHigh = (int)element.Attribute(ns + "ThresholdHigh");

            this.CalibratedPower = (double)element.Attribute(ns + "CalibratedPower");
            this.CalibratedThresholdLow = (int)element.Attribute(ns + "CalibratedThresholdLow");
            this.CalibratedThresholdHigh = (int)element.Attribute(ns + "CalibratedThresholdHigh");

            // The nullable long conversion returns null for a missing attribute instead of
            // throwing, so elements without this attribute still load. Non-numeric text still
            // throws FormatException.
            this.TotalEmissionTime = (long?)element.Attribute(ns + "TotalEmissionTime");//03.2.8.4

            // When the child is absent, the property is set to null instead of passing null to
            // LaserLinearPowerData.GetInstance.
            XElement laserLinearPowerData = element.Element(ns + LaserLinearPowerData.Element_Name);
            this.LaserLinearPowerData = laserLinearPowerData != null ? LaserLinearPowerData.GetInstance(laserLinearPowerData) : null;
        }

        /// <summary>
        /// シャローコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            LaserDiagnosis result = MemberwiseClone() as LaserDiagnosis;
            // The null-conditional call keeps null when there is no linear-power data; otherwise
            // the copy gets its own member-wise copy of it. Every other field is a value type or
            // an immutable string, so MemberwiseClone already separates them.
            result.LaserLinearPowerData = this.LaserLinearPowerData?.Clone() as LaserLinearPowerData;
            return result;
        }

        #endregion ** Property **
    }
}
