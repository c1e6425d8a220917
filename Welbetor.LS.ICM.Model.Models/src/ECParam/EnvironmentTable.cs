/*
 * Reads and writes an environment-control table as XML, and supplies equality comparers for
 * EnvironmentControlParameter. CreateInstance builds a table from one element: plain values come
 * from attributes, nested parts come from child elements passed to each part's own CreateInstance,
 * and named settings are picked from lists of NumericSetting and BoolSetting children by their
 * Name. GetXElement writes the same shape back, so the names used by the two methods must stay
 * matched. Lazy getters give each named setting a default whose Name is the key CreateInstance
 * matches against. The comparers decide equality from cover, attachment and table type, and the
 * full comparer also compares the selected table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Linq.Expressions;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    ///<summary>環境制御テーブル</summary>
    public class EnvironmentTable
    {
        /// <summary>
        /// Creates a throwaway instance only to read its type name. The result is the element name
        /// GetXElement writes, so renaming the class changes the saved format.
        /// </summary>
        public static string ClassName { get { Type type = new EnvironmentTable().GetType(); return type.Name; } }
        public string Description { get; set; }
        public int? StageIncubatorFanON { get; set; }
        /// <summary>
        /// The getter lazily creates a BoolSetting whose Name comes from this property through
        /// XMLUtil.GetName. CreateInstance reads that Name from a fresh instance to pick the
        /// matching loaded entry, so this default supplies the lookup key.
        /// </summary>
        public BoolSetting IsTemperatureControlEnabled { get { if (isTemperatureControlEnabled == null) { isTemperatureControlEnabled = new BoolSetting() { Name = XMLUtil.GetName(() => IsTemperatureControlEnabled) }; } return isTemperatureControlEnabled; } set { isTemperatureControlEnabled = value; } }
        /// <summary>
        /// Same lazy-default pattern as above; its Name is the key used to select the loaded
        /// NumericSetting.
        /// </summary>
        public NumericSetting SettingChamberTemperature_degree { get { if (settingChamberTemperature_degree == null) { settingChamberTemperature_degree = new NumericSetting() { Name = XMLUtil.GetName(() => SettingChamberTemperature_degree) }; } return settingChamberTemperature_degree; } set { settingChamberTemperature_degree = value; } }
        public ETubePumpType? TubePumpType { get; set; }
        public bool? IsWaterSupplySelectionEnabled { get; set; }
        public bool? IsStageIncubationEnabled { get; set; }
        public bool IsVariableTemperatureSettingEnabled { get; set; }
        public bool IsChamberMounted { get; set; }
        public bool IsTubePumpMounted { get; set; }
        public BoolSetting IsWaterSupplyEnabled { get { if (isWaterSupplyEnabled == null) { isWaterSupplyEnabled = new BoolSetting() { Name = XMLUtil.GetName(() => IsWaterSupplyEnabled) }; } return isWaterSupplyEnabled; } set { isWaterSupplyEnabled = value; } }
        public BoolSetting IsCO2ControlEnabled { get { if (isCO2ControlEnabled == null) { isCO2ControlEnabled = new BoolSetting() { Name = XMLUtil.GetName(() => IsCO2ControlEnabled) }; } return isCO2ControlEnabled; } set { isCO2ControlEnabled = value; } }
        public BoolSetting IsFlowControlEnabled { get { if (isFlowControlEnabled == null) { isFlowControlEnabled = new BoolSetting() { Name = XMLUtil.GetName(() => IsFlowControlEnabled) }; } return isFlowControlEnabled; } set { isFlowControlEnabled = value; } }
        /// <summary>
        /// Unlike the other BoolSetting properties, this one has no lazy default. It stays null
        /// when the loaded element has no matching entry, and GetXElement then leaves it out.
        /// </summary>
        public BoolSetting IsCO2FlowControlVisible { get; set; }
        public NumericSetting SettingCO2Concentration_percent { get { if (settingCO2Concentration_percent == null) { settingCO2Concentration_percent = new NumericSetting() { Name = XMLUtil.GetName(() => SettingCO2Concentration_percent) }; } return settingCO2Concentration_percent; } set { settingCO2Concentration_percent = value; } }
        public NumericSetting SettingCO2Gasflow_mlPerMin { get { if (settingCO2Gasflow_mlPerMin == null) { settingCO2Gasflow_mlPerMin = new NumericSetting() { Name = XMLUtil.GetName(() => SettingCO2Gasflow_mlPerMin) }; } return settingCO2Gasflow_mlPerMin; } set { settingCO2Gasflow_mlPerMin = value; } }
        public CO2ConcentrationFormula CO2ConcentrationFormula { get { if (cO2ConcentrationFormula == null) { cO2ConcentrationFormula = new CO2ConcentrationFormula(); } return cO2ConcentrationFormula; } set { cO2ConcentrationFormula = value; } }

        /// <summary>
        /// The lazily created default is replaced by CreateInstance with the part parsed from the
        /// child element.
        /// </summary>
        public TemperatureControlBoard TemperatureControllerBoard { get { if (temperatureControllerBoard == null) { temperatureControllerBoard = new TemperatureControlBoard(); } return temperatureControllerBoard; } set { temperatureControllerBoard = value; } }
        /// <summary>
        /// The getter never returns null. Setting null only makes the next read create a new empty
        /// list.
        /// </summary>
        public List<TargetTemperatureCalculator> TargetTemperatureCalculatorList { get { if (targetTemperatureCalculatorList == null) { targetTemperatureCalculatorList = new List<TargetTemperatureCalculator>(); } return targetTemperatureCalculatorList; } set { targetTemperatureCalculatorList = value; } }
        public List<SampleTemperatureEstimator> SampleTemperatureEstimatorList { get { if (sampleTemperatureEstimatorList == null) { sampleTemperatureEstimatorList = new List<SampleTemperatureEstimator>(); } return sampleTemperatureEstimatorList; } set { sampleTemperatureEstimatorList = value; } }

        /// <summary>
        /// ファイルからの読み込み用
        /// </summary>
        public static List<EnvironmentTable> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            // ToList parses every element here instead of deferring. An exception from any one
            // element propagates, and no list is returned.
            return elements.Select(p => CreateInstance(p, ns)).ToList();
        }

        /// <summary>
        /// ファイルからの読み込み用
        /// </summary>
        public static EnvironmentTable CreateInstance(XElement element, XNamespace ns)
        {
            // The fresh instance's lazy getters provide the Name keys for the setting lookups
            // further down.
            EnvironmentTable obj = new EnvironmentTable();

            // Casting a missing attribute to string yields null, so Description is optional. The
            // three bool casts that follow throw when their attribute is absent, which makes those
            // attributes required.
            obj.Description = (string)element.Attribute(ns + XMLUtil.GetName(() => obj.Description));
            obj.IsChamberMounted = (bool)element.Attribute(ns + XMLUtil.GetName(() => obj.IsChamberMounted));
            obj.IsVariableTemperatureSettingEnabled = (bool)element.Attribute(ns + XMLUtil.GetName(() => obj.IsVariableTemperatureSettingEnabled));
            obj.IsTubePumpMounted = (bool)element.Attribute(ns + XMLUtil.GetName(() => obj.IsTubePumpMounted));

            // One variable serves all the optional attributes. Each is assigned inside its
            // condition and read only when present, so a missing attribute leaves the nullable
            // property null.
            XAttribute stageValue;
            if ((stageValue = element.Attribute(ns + XMLUtil.GetName(() => obj.StageIncubatorFanON))) != null) { obj.StageIncubatorFanON = (int)stageValue; }
            if ((stageValue = element.Attribute(ns + XMLUtil.GetName(() => obj.IsStageIncubationEnabled))) != null) { obj.IsStageIncubationEnabled = (bool)stageValue; }
            if ((stageValue = element.Attribute(ns + XMLUtil.GetName(() => obj.IsWaterSupplySelectionEnabled))) != null) { obj.IsWaterSupplySelectionEnabled = (bool)stageValue; }
            // Enum.Parse throws when the text is not an ETubePumpType member name or number.
            // GetXElement writes the enum through its string form, so a saved value loads back.
            if ((stageValue = element.Attribute(ns + XMLUtil.GetName(() => obj.TubePumpType))) != null) { obj.TubePumpType = (ETubePumpType)Enum.Parse(typeof(ETubePumpType), stageValue.Value); }


            //温度調節盤
            XElement temperatureControlElement = element.Element(ns + TemperatureControlBoard.ClassName);
            // Only the first child carrying the board's class name is read.
            obj.TemperatureControllerBoard = TemperatureControlBoard.CreateInstance(temperatureControlElement, ns);

            //ターゲット温度演算
            IEnumerable<XElement> targetTemperatureCalculatorElements = element.Elements(ns + TargetTemperatureCalculator.ClassName);
            // All children with the calculator's class name are passed on, in document order.
            obj.TargetTemperatureCalculatorList = TargetTemperatureCalculator.CreateInstances(targetTemperatureCalculatorElements, ns);

            //サンプル温度演算
            IEnumerable<XElement> sampleTemperatureEstimatorElements = element.Elements(ns + SampleTemperatureEstimator.ClassName);
            // Assigning the backing field directly has the same effect as the property setter.
            obj.sampleTemperatureEstimatorList = SampleTemperatureEstimator.CreateInstances(sampleTemperatureEstimatorElements, ns);

            //CO2濃度演算
            XElement co2element = element.Element(ns + CO2ConcentrationFormula.ClassName);
            obj.CO2ConcentrationFormula = CO2ConcentrationFormula.CreateInstance(co2element, ns);


            //固定測定条件の設定値
            List<NumericSetting> numericSettingList = NumericSetting.CreateInstances(element.Elements(ns + NumericSetting.ClassName), ns);
            // Single throws when no entry, or more than one entry, has this Name. The element must
            // therefore hold exactly one NumericSetting for each of these three names.
            obj.SettingChamberTemperature_degree = numericSettingList.Single(m => m.Name == obj.SettingChamberTemperature_degree.Name);
            obj.SettingCO2Concentration_percent = numericSettingList.Single(m => m.Name == obj.SettingCO2Concentration_percent.Name);
            obj.SettingCO2Gasflow_mlPerMin = numericSettingList.Single(m => m.Name == obj.SettingCO2Gasflow_mlPerMin.Name);


            // The same exactly-one rule applies to each required BoolSetting name below.
            List<BoolSetting> boolSettingList = BoolSetting.CreateInstances(element.Elements(ns + BoolSetting.ClassName), ns);
            obj.IsCO2ControlEnabled = boolSettingList.Single(m => m.Name == obj.IsCO2ControlEnabled.Name);
            obj.IsFlowControlEnabled = boolSettingList.Single(m => m.Name == obj.IsFlowControlEnabled.Name);
            // SingleOrDefault makes this entry optional: it returns null when absent but still
            // throws on duplicates. The name is a literal because this property has no lazy
            // default to read it from.
            obj.IsCO2FlowControlVisible = boolSettingList.SingleOrDefault(m => m.Name == "IsCO2FlowControlVisible");
            obj.IsTemperatureControlEnabled = boolSettingList.Single(m => m.Name == obj.IsTemperatureControlEnabled.Name);
            obj.IsWaterSupplyEnabled = boolSettingList.Single(m => m.Name == obj.IsWaterSupplyEnabled.Name);
            return obj;
        }

        /// <summary>
        /// ファイル保存用 XElement
        /// </summary>
        public XElement GetXElement(XNamespace ns)
        {
            // CreateInstance looks attributes and children up by name, so the order written here
            // does not affect loading, but the names must match.
            XElement element = new XElement(ns + ClassName);

            // SetAttributeValue removes the attribute when the value is null. A null Description
            // is therefore not written and loads back as null.
            element.SetAttributeValue(ns + XMLUtil.GetName(() => Description), Description);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => IsChamberMounted), IsChamberMounted);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => IsVariableTemperatureSettingEnabled), IsVariableTemperatureSettingEnabled);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => IsTubePumpMounted), IsTubePumpMounted);

            // The nullable values are written only when set, which matches the optional reads in
            // CreateInstance.
            if (StageIncubatorFanON != null) { element.SetAttributeValue(ns + XMLUtil.GetName(() => StageIncubatorFanON), StageIncubatorFanON); }
            if (IsStageIncubationEnabled != null) { element.SetAttributeValue(ns + XMLUtil.GetName(() => IsStageIncubationEnabled), IsStageIncubationEnabled); }
            if (IsWaterSupplySelectionEnabled != null) { element.SetAttributeValue(ns + XMLUtil.GetName(() => IsWaterSupplySelectionEnabled), IsWaterSupplySelectionEnabled); }
            if (TubePumpType != null) { element.SetAttributeValue(ns + XMLUtil.GetName(() => TubePumpType), TubePumpType); }

            // Reading through the property means that a table whose board was never loaded or set
            // still writes its lazily created default.
            XElement temperatureControllerBoardElement = TemperatureControllerBoard.GetXElement(ns);
            element.Add(temperatureControllerBoardElement);

            // Each calculator becomes one child element, in list order. An empty list writes none.
            foreach (TargetTemperatureCalculator calc in TargetTemperatureCalculatorList)
            {
                XElement calcElement = calc.GetXElement(ns);
                element.Add(calcElement);
            }

            foreach (SampleTemperatureEstimator est in SampleTemperatureEstimatorList)
            {
                XElement estimatorElement = est.GetXElement(ns);
                element.Add(estimatorElement);
            }

            XElement co2Element = CO2ConcentrationFormula.GetXElement(ns);
            element.Add(co2Element);


            //固定測定条件の設定値
            element.Add(SettingChamberTemperature_degree.GetXElement(ns));
            // The settings are written in a different order from the lookups in CreateInstance.
            // This is harmless because the lookups go by Name.
            element.Add(SettingCO2Gasflow_mlPerMin.GetXElement(ns));
            element.Add(SettingCO2Concentration_percent.GetXElement(ns));

            element.Add(IsCO2ControlEnabled.GetXElement(ns));
            element.Add(IsFlowControlEnabled.GetXElement(ns));
            // Writing this entry only when present lets a table loaded without it save without it
            // and load back with null again.
            if (IsCO2FlowControlVisible != null)
            {
                element.Add(IsCO2FlowControlVisible.GetXElement(ns));
            }

            element.Add(IsTemperatureControlEnabled.GetXElement(ns));
            element.Add(IsWaterSupplyEnabled.GetXElement(ns));

            return element;
        }
        /// <summary>
        /// These are the backing fields for the lazily initialised properties above. Each stays
        /// null until its property is first read or set.
        /// </summary>
        private BoolSetting isTemperatureControlEnabled;
        private NumericSetting settingChamberTemperature_degree;
        private BoolSetting isWaterSupplyEnabled;
        private BoolSetting isCO2ControlEnabled;
        private BoolSetting isFlowControlEnabled;
        private NumericSetting settingCO2Concentration_percent;
        private NumericSetting settingCO2Gasflow_mlPerMin;
        private CO2ConcentrationFormula cO2ConcentrationFormula;
        private TemperatureControlBoard temperatureControllerBoard;
        private List<TargetTemperatureCalculator> targetTemperatureCalculatorList;
        private List<SampleTemperatureEstimator> sampleTemperatureEstimatorList;

        /// <summary>
        /// Flattens the calculators into one query per formula, each carrying its calculator's
        /// DeviceType and Ch. For example, two calculators with 3 and 2 formulas give 5 queries, in
        /// list order. A new list is built on every read, so changing it does not affect the table.
        /// </summary>
        public List<TemperatureFormulaSelectionQuery> TemperatureFormulaQuerys
        {
            get
            {
                List<TemperatureFormulaSelectionQuery> querys = new List<TemperatureFormulaSelectionQuery>();
                this.TargetTemperatureCalculatorList
                    .ForEach(
                        calc => calc.TemperatureFormulaList
                            .ForEach(formula =>
                            {querys.Add(new TemperatureFormulaSelectionQuery() { DeviceType = calc.DeviceType, Ch = calc.Ch, Formula = formula }); }));
                return querys;
            }
        }

        /// <summary>
        /// Wraps each estimator in its own query, one per estimator in list order. A new list is
        /// built on every read.
        /// </summary>
        public List<SampleTemperatureEstimatorSelectionQuery> SampleTemperatureEstimatorQuerys
        {
            get
            {
                List<SampleTemperatureEstimatorSelectionQuery> querys = new List<SampleTemperatureEstimatorSelectionQuery>();
                this.SampleTemperatureEstimatorList.ForEach(estimator => { querys.Add(new SampleTemperatureEstimatorSelectionQuery() { Estimator = estimator }); });
                return querys;
            }
        }
    }
    /// <summary>
    /// Two parameters count as equal when CoverType and AttachmentType match; every other member is
    /// ignored. Both arguments must be non-null, because their members are read directly.
    /// </summary>
    public class EnvironmentControlParameterAbstractComparer1 : IEqualityComparer<EnvironmentControlParameter>
    {
        public bool Equals(EnvironmentControlParameter x, EnvironmentControlParameter y)
        {
            if (x.CoverType != y.CoverType) { return false; }
            if (x.AttachmentType != y.AttachmentType) { return false; }
            return true;
        }

        public int GetHashCode(EnvironmentControlParameter obj)
        {
            return this.GetHashCode();
        }
    }

    /// <summary>
    /// Adds the table type to the cover and attachment checks, except that AutoSelect and Customize
    /// count as equal to each other.
    /// </summary>
    public class EnvironmentControlParameterAbstractComparer2 : IEqualityComparer<EnvironmentControlParameter>
    {
        public bool Equals(EnvironmentControlParameter x, EnvironmentControlParameter y)
        {
            if (x.CoverType != y.CoverType) { return false; }
            if (x.AttachmentType != y.AttachmentType) { return false; }
            if (x.EnvironmentControlTableType == EEnvironmentControlTableType.AutoSelect && y.EnvironmentControlTableType == EEnvironmentControlTableType.Customize)
            {
                //UIでの一致判定でカスタムと自動選択が一致した場合、環境テーブルを比較して一致しなければ再計算させるため、UIでの比較の際にはカスタムと自動選択を同じものとする
                return true;
            }
            // This mirrors the previous case so that the result does not depend on argument order.
            if (x.EnvironmentControlTableType == EEnvironmentControlTableType.Customize && y.EnvironmentControlTableType == EEnvironmentControlTableType.AutoSelect)
            {
                return true;
            }
            // Every other combination needs identical table types. For example, AutoSelect against
            // AutoSelect is equal, while Customize against any other type except AutoSelect is
            // not.
            if (x.EnvironmentControlTableType != y.EnvironmentControlTableType) { return false; }
            return true;
        }

        public int GetHashCode(EnvironmentControlParameter obj)
        {
            return this.GetHashCode();
        }
    }

    /// <summary>
    /// Format, cover, attachment and table type must all match before the selected tables are
    /// compared. The cheap field checks return early, so the table comparison runs only when they
    /// all pass.
    /// </summary>
    public class EnvironmentControlParameterComparer : IEqualityComparer<EnvironmentControlParameter>
    {
        public bool Equals(EnvironmentControlParameter x, EnvironmentControlParameter y)
        {
            if (x.FormatType != y.FormatType) { return false; }
            if (x.CoverType != y.CoverType) { return false; }
            if (x.AttachmentType != y.AttachmentType) { return false; }
            if (x.EnvironmentControlTableType != y.EnvironmentControlTableType) { return false; }
            // A new comparer is created on each call. EnvironmentTableComparer alone decides
            // whether the two selected tables count as equal.
            EnvironmentTableComparer comparer = new EnvironmentTableComparer();
            if (!comparer.Equals(x.SelectedTemperatureTable, y.SelectedTemperatureTable))
            { return false; }

            return true;
        }

        public int GetHashCode(EnvironmentControlParameter obj)
        {
            return this.GetHashCode();
        }
    }
}
