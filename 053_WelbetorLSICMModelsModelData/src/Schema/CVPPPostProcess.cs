using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定後処理 (CVPPPostProcess)
    /// </summary>
    [Serializable]
    public class CVPPPostProcess : PostProcess
    {
        public new const string Element_Name = "CVPPPostProcess";

        private bool toAnalysis;
        /// <summary>解析へ渡すか</summary>
        public bool ToAnalysis { get { return toAnalysis; } set { toAnalysis = value; } }

        public override bool IsCloseMeasurementData()
        {
            return false;
        }

        public override string ToJobStartMessage()
        {
            return Element_Name;
        }

        public override void UpdateOfPastMode()
        {
        }

        public override XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            SetValuesToXElement(element, ns);
            return element;
        }

        protected override void SetValuesToXElement(XElement element, XNamespace ns)
        {
            base.SetValuesToXElement(element, ns);
            element.SetAttributeValue(ns + "ToAnalysis", ToAnalysis);
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);
            var toAnalysisAttribute = element.Attribute(ns + "ToAnalysis");
            ToAnalysis = toAnalysisAttribute != null && (bool)toAnalysisAttribute;
        }

        public static CVPPPostProcess GetInstance(XElement element)
        {
            var result = new CVPPPostProcess();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static CVPPPostProcess GenDefault()
        {
            return new CVPPPostProcess();
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
