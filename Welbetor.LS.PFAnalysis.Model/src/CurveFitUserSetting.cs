/*
 * Holds the list of network nodes for a curve-fit user setting and maps it to and from an XML
 * element in the PFSchemaUtil.NS namespace. GetInstance creates an empty object and fills PortList
 * from the CommunicationList child, with one NetworkNode per child element. GetElement writes the
 * nodes back in list order under that same child name. GenDefault seeds the list from a
 * CurveFitSetting, and Clone gives the copy a list of its own, filled with each node's Clone
 * result.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [System.Serializable]
    public class CurveFitUserSetting : System.ICloneable
    {
        public const string Element_Name = "CurveFitUserSetting";

        public const string CommunicationList_Element_Name = "CommunicationList";

        List<NetworkNode> portList;

        private const int DefaultBasePortNum = 51001;

        public List<NetworkNode> PortList
        {
            get { return portList; }
            set { portList = value; }
        }
        public static CurveFitUserSetting GetInstance(XElement element)
        {
            CurveFitUserSetting setting = new CurveFitUserSetting();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name,
                                                                    GetElementCommunicationList(ns, CommunicationList_Element_Name, PortList)
                                                                    );
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The CommunicationList child must be present: if it is missing, Element returns null
            // and GetInstanceCommunicationList throws when it enumerates it.
            PortList = GetInstanceCommunicationList(element.Element(ns + CommunicationList_Element_Name));
        }

        private XElement GetElementCommunicationList(XNamespace ns, string targetElementName, List<NetworkNode> outputList)
        {
            XElement element = new XElement(ns + targetElementName);
            // PortList must be non-null here; an empty list yields an empty CommunicationList
            // element.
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
        public static CurveFitUserSetting GenDefault(CurveFitSetting curveFitSetting)
        {
            // A null source yields a null setting rather than an empty one.
            if (curveFitSetting == null)
            {
                return null;
            }

            var setting = new CurveFitUserSetting
            {
                PortList = new List<NetworkNode>()
            };

            foreach (var p in curveFitSetting.PortList)
            {
                setting.portList.Add(p.Clone() as NetworkNode);
            }

            return setting;
        }

        public object Clone()
        {
            var clone = this.MemberwiseClone() as CurveFitUserSetting;

            // MemberwiseClone copies only the list reference, so a new list is assigned before the
            // nodes are copied; otherwise both objects would share and mutate one list.
            clone.PortList = new List<NetworkNode>();
            foreach (var deepSetting in this.PortList)
            {
                clone.PortList.Add(deepSetting.Clone() as NetworkNode);
            }

            return clone;
        }
    }
}
