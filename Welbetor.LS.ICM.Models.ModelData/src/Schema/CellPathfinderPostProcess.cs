using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定後処理 (CellPathfinderPostProcess)
    /// </summary>
    [Serializable]
    public class CellPathfinderPostProcess : PostProcess
    {
        /// <summary>
        /// Constants are not virtual, so this hides the base name, and each subclass must override
        /// GetElement and ToJobStartMessage to emit its own name.
        /// </summary>
        public new const string Element_Name = "CellPathfinderPostProcess";

        /// <summary>解析プロトコルの格納先</summary>
        public PathData ProtocolPath { get; set; }

        /// <summary>
        /// This post process never asks for the measurement data to be closed.
        /// </summary>
        public override bool IsCloseMeasurementData()
        {
            return false;
        }

        public override string ToJobStartMessage()
        {
            return Element_Name;
        }

        /// <summary>
        /// There are no older settings to migrate.
        /// </summary>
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
            // A null path writes no child, and that reads back as null.
            if (ProtocolPath != null)
            {
                element.Add(ProtocolPath.GetElement("ProtocolPath"));
            }
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);
            var protocolPathElement = element.Element(ns + "ProtocolPath");
            // Unlike ElementsConvertible, a missing child resets the path to null instead of
            // keeping the current value.
            ProtocolPath = protocolPathElement != null ? PathData.GetInstance(protocolPathElement) : null;
        }

        public static CellPathfinderPostProcess GetInstance(XElement element)
        {
            var result = new CellPathfinderPostProcess();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static CellPathfinderPostProcess GenDefault()
        {
            return new CellPathfinderPostProcess();
        }

        public override object Clone()
        {
            // The memberwise copy keeps the runtime type, so subclasses can cast base.Clone(). The
            // path is then copied so clones do not share it.
            var result = (CellPathfinderPostProcess)this.MemberwiseClone();
            result.ProtocolPath = ProtocolPath?.Clone() as PathData;
            return result;
        }
    }
}
