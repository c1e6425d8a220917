/*
 * Groups the gates that apply to one target node and carries them to and from XML. GetElement
 * writes the target attributes and then one child per GateInfo in list order. Reading rebuilds the
 * list from the GateInfo children in the same order. Clone gives a copy whose list and gates are
 * separate from the original's.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class GateSetting : ICloneable
    {
        public const string Element_Name = "GateSetting";

        private string targetNode;
        public string TargetNode
        {
            get { return targetNode; }
            set { targetNode = value; }
        }

        private NodeType targetNodeType;
        public NodeType TargetNodeType
        {
            get { return targetNodeType; }
            set { targetNodeType = value; }
        }

        /// <summary>
        /// Starts empty so the reader and callers can Add without a null check; the setter can
        /// still replace the whole list.
        /// </summary>
        private List<GateInfo> gateInfoList = new List<GateInfo>();
        public List<GateInfo> GateInfoList
        {
            get { return gateInfoList; }
            set { gateInfoList = value; }
        }

        public static GateSetting GetInstance(XElement element, bool lightDataMode = false)
        {
            GateSetting instance = new GateSetting();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "TargetNode", this.TargetNode);
            element.SetAttributeValue(ns + "TargetNodeType", this.TargetNodeType);
            foreach (var gateInfo in gateInfoList)
            {
                element.Add(gateInfo.GetElement(lightDataMode));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            this.TargetNode = (string)element.Attribute(ns + "TargetNode");
            // TargetNodeType is required and its text must name a NodeType member.
            this.TargetNodeType = (NodeType)Enum.Parse(typeof(NodeType), element.Attribute(ns + "TargetNodeType").Value);
            // Only children named GateInfo in the schema namespace are read and other children are
            // skipped; lightDataMode passes through to each gate.
            foreach (var gateInfoElement in element.Elements(ns + "GateInfo"))
            {
                this.GateInfoList.Add(GateInfo.GetInstance(gateInfoElement, lightDataMode));
            }
        }

        public object Clone()
        {
            var obj = (MemberwiseClone() as GateSetting);
            // MemberwiseClone copies the list reference, so a new list is made and filled with
            // cloned gates.
            obj.GateInfoList = new List<GateInfo>();
            foreach (GateInfo gate in this.GateInfoList)
            {
                obj.GateInfoList.Add((GateInfo)gate.Clone());
            }
            return obj;
        }
    }
}
