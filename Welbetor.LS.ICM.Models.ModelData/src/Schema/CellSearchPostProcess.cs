using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定後処理 (CellSearchPostProcess)
    /// CellPathfinderで解析し、解析結果からサンプリング対象を探す
    /// </summary>
    [Serializable]
    public class CellSearchPostProcess : CellPathfinderPostProcess
    {
        /// <summary>
        /// This hides the base name. The overrides below exist so this class writes and reports its
        /// own name.
        /// </summary>
        public new const string Element_Name = "CellSearchPostProcess";

        /// <summary>セルサーチ用の計測条件</summary>
        public CellSearchMeasureParameter MeasureParameter { get; set; } = CellSearchMeasureParameter.GenDefault();

        /// <summary>対象とするリンク（オブジェクトリンク設定名）</summary>
        public string LinkName { get; set; }

        public override string ToJobStartMessage()
        {
            return Element_Name;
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
            // A null LinkName removes the attribute, so it reads back as null.
            element.SetAttributeValue(ns + "LinkName", LinkName);
            // MeasureParameter must not be null here. It is written after the base children.
            element.Add(MeasureParameter.GetElement());
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);
            LinkName = (string)element.Attribute(ns + "LinkName");
            var measureParameterElement = element.Element(ns + CellSearchMeasureParameter.Element_Name);
            // A missing element falls back to the default, so MeasureParameter is never null after
            // reading.
            MeasureParameter = measureParameterElement != null
                ? CellSearchMeasureParameter.GetInstance(measureParameterElement)
                : CellSearchMeasureParameter.GenDefault();
        }

        /// <summary>
        /// This hides the base factory. The base one would build a CellPathfinderPostProcess and
        /// drop LinkName and MeasureParameter.
        /// </summary>
        public static new CellSearchPostProcess GetInstance(XElement element)
        {
            var result = new CellSearchPostProcess();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static new CellSearchPostProcess GenDefault()
        {
            return new CellSearchPostProcess();
        }

        public override object Clone()
        {
            // base.Clone already copies the path and returns this runtime type, so only the
            // measure parameter still needs its own copy.
            var result = (CellSearchPostProcess)base.Clone();
            result.MeasureParameter = MeasureParameter.Clone() as CellSearchMeasureParameter;
            return result;
        }
    }
}
