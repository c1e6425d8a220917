/*
 * Records which measurement block, wells, fields, time points and z-stack an analysis covers, and
 * converts that selection to and from an XML element. Each of the four selection objects starts as
 * a new empty instance. GetElement writes each as a child element, and reading replaces each with
 * the result of its own GetInstance.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class AnalysisRangeSetting : ICloneable
    {
        //元素名
        public const string Element_Name = "AnalysisRangeSetting";

        //スキーマバージョン
        public const string Struct_Version = "1.0";
        public const string Struct_Version1 = "1.0";

        //ファイルメンバ
        private string structVersion;
        private int measurementBlockIndex;
        /// <summary>
        /// These are initialized here so that GetElement, which dereferences all four without null
        /// checks, works on a freshly constructed setting.
        /// </summary>
        private AnalysisWells analysisWells = new AnalysisWells();
        private AnalysisFields analysisFields = new AnalysisFields();
        private AnalysisTimePoints analysisTimePoints = new AnalysisTimePoints();
        private AnalysisZStack analysisZStack = new AnalysisZStack();

        //プロパティ
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }
        public int MeasurementBlockIndex { get { return measurementBlockIndex; } set { measurementBlockIndex = value; } }

        public AnalysisWells AnalysisWells { get { return analysisWells; } set { analysisWells = value; } }
        public AnalysisFields AnalysisFields { get { return analysisFields; } set { analysisFields = value; } }
        public AnalysisTimePoints AnalysisTimePoints { get { return analysisTimePoints; } set { analysisTimePoints = value; } }
        public AnalysisZStack AnalysisZStack { get { return analysisZStack; } set { analysisZStack = value; } }

        //-----------------------------------------------------
        #region XML変換
        public static AnalysisRangeSetting GetInstance(XElement element)
        {
            AnalysisRangeSetting instance = new AnalysisRangeSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // An int is written as its decimal string, which the int cast in SetValuesFromXElement
            // reads back.
            element.SetAttributeValue(ns + "MeasurementBlockIndex", MeasurementBlockIndex);
            element.Add(AnalysisWells.GetElement());
            element.Add(AnalysisFields.GetElement());
            element.Add(AnalysisTimePoints.GetElement());
            element.Add(AnalysisZStack.GetElement());
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            // MeasurementBlockIndex is required: the int cast throws if the attribute is missing
            // and throws FormatException if the value is not an integer.
            MeasurementBlockIndex = (int)element.Attribute(ns + "MeasurementBlockIndex");
            // Each child element is looked up by a literal name and passed to the child's
            // GetInstance without a presence check. These names must match what each child writes.
            AnalysisWells = AnalysisWells.GetInstance(element.Element(ns + "AnalysisWells"));
            AnalysisFields = AnalysisFields.GetInstance(element.Element(ns + "AnalysisFields"));
            AnalysisTimePoints = AnalysisTimePoints.GetInstance(element.Element(ns + "AnalysisTimePoints"));
            AnalysisZStack = AnalysisZStack.GetInstance(element.Element(ns + "AnalysisZStack"));
        }
        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // After MemberwiseClone copies StructVersion and MeasurementBlockIndex, each selection
            // object is replaced by its own clone, so the copy's selections can change
            // independently of the original.
            AnalysisRangeSetting obj = this.MemberwiseClone() as AnalysisRangeSetting;
            //深いコピーをする処理はここに記載する
            //プロパティ
            obj.AnalysisWells = this.AnalysisWells == null ? null : this.AnalysisWells.Clone() as AnalysisWells;
            obj.AnalysisFields = this.AnalysisFields == null ? null : this.AnalysisFields.Clone() as AnalysisFields;
            obj.AnalysisTimePoints = this.AnalysisTimePoints == null ? null : this.AnalysisTimePoints.Clone() as AnalysisTimePoints;
            obj.AnalysisZStack = this.AnalysisZStack == null ? null : this.AnalysisZStack.Clone() as AnalysisZStack;
            return obj;
        }

        #endregion
    }
}
