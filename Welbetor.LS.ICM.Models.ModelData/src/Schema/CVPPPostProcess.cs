using System;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>
        /// Hides the base class Element_Name, so GetElement and ToJobStartMessage use this name.
        /// </summary>
        public new const string Element_Name = "CVPPPostProcess";

        private bool toAnalysis;
        /// <summary>解析へ渡すか</summary>
        public bool ToAnalysis { get { return toAnalysis; } set { toAnalysis = value; } }

        /// <summary>計測データのファイル操作</summary>
        public CVPPFileMoveAction FileMoveAction { get; set; } = CVPPFileMoveAction.Nothing;

        /// <summary>移動・コピー先フォルダ</summary>
        public string DestFolder { get; set; }

        /// <summary>移動・コピー後に元データを削除するか</summary>
        public bool RemoveSource { get; set; }

        /// <summary>解析へ渡すプロトコル</summary>
        public List<string> SendProtocolList { get; set; } = new List<string>();

        /// <summary>移動・コピーの操作があるか</summary>
        public bool HasMoveAction
        {
            get { return FileMoveAction == CVPPFileMoveAction.Move || FileMoveAction == CVPPFileMoveAction.Copy; }
        }

        public override bool IsCloseMeasurementData()
        {
            // This post-process never closes the measurement data.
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
            // Written as the enum name, which Enum.Parse below reads back. A null DestFolder
            // removes its attribute, so it reads back as null.
            element.SetAttributeValue(ns + "FileMoveAction", FileMoveAction);
            element.SetAttributeValue(ns + "DestFolder", DestFolder);
            element.SetAttributeValue(ns + "RemoveSource", RemoveSource);
            // Always written, even when empty.
            element.Add(new XElement(ns + "SendProtocolList", SendProtocolList.Select(protocol => new XElement(ns + "Protocol", protocol))));
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);
            var toAnalysisAttribute = element.Attribute(ns + "ToAnalysis");
            // A missing attribute reads as false; a value that is not a boolean throws.
            ToAnalysis = toAnalysisAttribute != null && (bool)toAnalysisAttribute;
            var fileMoveActionAttribute = element.Attribute(ns + "FileMoveAction");
            // Enum.Parse is case-sensitive and throws on an unknown name.
            FileMoveAction = fileMoveActionAttribute != null
                ? (CVPPFileMoveAction)Enum.Parse(typeof(CVPPFileMoveAction), fileMoveActionAttribute.Value)
                : CVPPFileMoveAction.Nothing;
            DestFolder = (string)element.Attribute(ns + "DestFolder");
            var removeSourceAttribute = element.Attribute(ns + "RemoveSource");
            RemoveSource = removeSourceAttribute != null && (bool)removeSourceAttribute;
            var sendProtocolListElement = element.Element(ns + "SendProtocolList");
            // A missing element gives an empty list and never null.
            SendProtocolList = sendProtocolListElement != null
                ? sendProtocolListElement.Elements(ns + "Protocol").Select(protocol => protocol.Value).ToList()
                : new List<string>();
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
            var result = (CVPPPostProcess)this.MemberwiseClone();
            // MemberwiseClone would share the list, so the clone gets its own copy.
            result.SendProtocolList = new List<string>(SendProtocolList);
            return result;
        }
    }
}
