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

        /// <summary>
        /// Default port of the instrument's end of the link; this program's end takes the next one.
        /// </summary>
        private const int DefaultBasePortNum = 52001;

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
            var setting = new AutoAnalysisSetting();
            // UdpCore's receiver binds to IPAddress.Parse of the node's address (the local one, the
            // remote one on a restart), so the node names the loopback address, not "localhost".
            setting.CommunicationList.Add(new NetworkNode { IP = "127.0.0.1", Port = DefaultBasePortNum, LocalIP = "127.0.0.1", LocalPort = DefaultBasePortNum + 1 });
            return setting;
        }

        public object Clone()
        {
            return new AutoAnalysisSetting { CommunicationList = CommunicationList.Select(item => item.Clone() as NetworkNode).ToList() };
        }
    }
}
