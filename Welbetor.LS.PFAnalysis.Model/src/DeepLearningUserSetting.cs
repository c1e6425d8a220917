/*
 * Holds a deep-learning user setting made of an IsOverwriteGPUInfo flag, an optional GPU list and
 * a list of network nodes, and maps it to and from XML in the PFSchemaUtil.NS namespace.
 * GetInstance reads the flag attribute, then the GPUList child if it exists, then the required
 * CommunicationList child, with each child element becoming one GPUInfo or NetworkNode. GetElement
 * writes the same parts in that order, leaving out GPUList when TargetGPUList is null. GenDefault
 * seeds the node list from a DeepLearningEngineSetting, and Clone gives the copy its own lists
 * filled with each item's Clone result.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [System.Serializable]
    public class DeepLearningUserSetting : System.ICloneable
    {
        public const string Element_Name = "DeepLearningUserSetting";

        public const string GPUList_Element_Name = "GPUList";
        public const string CommunicationList_Element_Name = "CommunicationList";

        private bool isOverwriteGPUInfo;
        private List<GPUInfo> targetGPUList;

        List<NetworkNode> portList;

        public bool IsOverwriteGPUInfo
        {
            get { return isOverwriteGPUInfo; }
            set { isOverwriteGPUInfo = value; }
        }

        public List<GPUInfo> TargetGPUList
        {
            get { return targetGPUList; }
            set { targetGPUList = value; }
        }

        public List<NetworkNode> PortList
        {
            get { return portList; }
            set { portList = value; }
        }

        public static DeepLearningUserSetting GetInstance(XElement element)
        {
            DeepLearningUserSetting setting = new DeepLearningUserSetting();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name,
                                            new XAttribute(ns + "IsOverwriteGPUInfo", IsOverwriteGPUInfo) 
                                           );
            // A null TargetGPUList omits the GPUList element entirely, whereas an empty list
            // writes an empty GPUList; on reading, the first comes back null and the second as an
            // empty list.
            if (TargetGPUList != null)
            {
                element.Add(GetElementGPUList(ns, GPUList_Element_Name, TargetGPUList));
            }

            // PortList is written unconditionally, so it must be non-null, because
            // GetElementCommunicationList reads its Count.
            element.Add(GetElementCommunicationList(ns, CommunicationList_Element_Name, PortList));

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is required: the bool conversion throws if it is missing.
            IsOverwriteGPUInfo = (bool)element.Attribute(ns + "IsOverwriteGPUInfo");

            XElement gpuListElement = element.Element(ns + GPUList_Element_Name);
            if (gpuListElement != null)
            {
                TargetGPUList = GetInstanceGPUList(gpuListElement);
            }

            // Unlike GPUList, this child is not null-checked, so XML without a CommunicationList
            // element throws during enumeration.
            PortList = GetInstanceCommunicationList(element.Element(ns + CommunicationList_Element_Name));
        }

        private XElement GetElementGPUList(XNamespace ns, string targetElementName, List<GPUInfo> outputList)
        {
            XElement element = new XElement(ns + targetElementName);
            for (int i = 0; i < outputList.Count; i++)
            {
                element.Add(outputList[i].GetElement());
            }
            return element;
        }

        private static List<GPUInfo> GetInstanceGPUList(XElement element)
        {
            List<GPUInfo> sL = new List<GPUInfo>();
            foreach (XElement e in element.Elements())
            {
                sL.Add(GPUInfo.GetInstance(e));
            }
            return sL;
        }

        private XElement GetElementCommunicationList(XNamespace ns, string targetElementName, List<NetworkNode> outputList)
        {
            XElement element = new XElement(ns + targetElementName);
            for (int i = 0; i < outputList.Count; i++)
            {
                element.Add(outputList[i].GetElement());
            }
            return element;
        }

        private static List<NetworkNode> GetInstanceCommunicationList(XElement element)
        {
            List<NetworkNode> sL = new List<NetworkNode>();
            foreach (XElement e in element.Elements())
            {
                sL.Add(NetworkNode.GetInstance(e));
            }
            return sL;
        }

        public static DeepLearningUserSetting GenDefault(DeepLearningEngineSetting deepSetting)
        {
            if (deepSetting == null)
            {
                return null;
            }

            // TargetGPUList starts null, so a default setting serializes without a GPUList
            // element.
            var setting = new DeepLearningUserSetting
                                            {
                                                IsOverwriteGPUInfo = false,
                                                TargetGPUList = null,
                                                PortList = new List<NetworkNode>()
                                        };

            foreach (var p in deepSetting.PortList)
            {
                setting.portList.Add(p.Clone() as NetworkNode);
            }

            return setting;
        }

        public object Clone()
        {
            var clone = this.MemberwiseClone() as DeepLearningUserSetting;

            // A null GPU list needs no handling because MemberwiseClone already copied the null; a
            // non-null one is replaced so the clone does not share it.
            if (this.targetGPUList != null)
            {
                clone.TargetGPUList = new List<GPUInfo>();
                foreach (var gpu in this.targetGPUList)
                {
                    clone.TargetGPUList.Add(gpu.Clone() as GPUInfo);
                }
            }

            // PortList is always replaced, so the source PortList must be non-null or the loop
            // throws.
            clone.PortList = new List<NetworkNode>();
            foreach (var deepSetting in this.PortList)
            {
                clone.PortList.Add(deepSetting.Clone() as NetworkNode);
            }

            return clone;
        }
    }
}
