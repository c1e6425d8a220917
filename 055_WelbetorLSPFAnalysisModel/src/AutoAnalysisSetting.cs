using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Automatic analysis: the network nodes it communicates with, stored as NetworkNode children.
    /// </summary>
    [Serializable]
    public class AutoAnalysisSetting : ICloneable
    {
        public const string Element_Name = "AutoAnalysisSetting";

        private List<NetworkNode> communicationList = new List<NetworkNode>();
        public List<NetworkNode> CommunicationList
        {
            get { return communicationList; }
            set { communicationList = value; }
        }

        public static AutoAnalysisSetting GetInstance(XElement element)
        {
            var setting = new AutoAnalysisSetting();
            foreach (var item in element.Elements(PFSchemaUtil.NS + NetworkNode.Element_Name))
            {
                setting.CommunicationList.Add(NetworkNode.GetInstance(item));
            }
            return setting;
        }

        public XElement GetElement()
        {
            var element = new XElement(PFSchemaUtil.NS + Element_Name);
            foreach (var item in CommunicationList)
            {
                element.Add(item.GetElement());
            }
            return element;
        }

        public static AutoAnalysisSetting GenDefault()
        {
            return new AutoAnalysisSetting();
        }

        public object Clone()
        {
            return new AutoAnalysisSetting { CommunicationList = CommunicationList.Select(item => item.Clone() as NetworkNode).ToList() };
        }
    }
}
