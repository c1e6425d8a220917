/*
 * Holds the network configuration: a list of network properties, a list of remote network
 * properties and the node currently selected.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFUtility;
using Welbetor.LS.PFAnalysis.ModelCommon.Utility;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFAnalysis.Model.XMLReadWrite;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ネットワーク設定のクラスです
    /// </summary>
    public class NetworkingSetting
    {
        /// <summary>
        /// NetworkNodeリスト
        /// </summary>
        private List<NetworkProperty> networkPropertyList = new List<NetworkProperty>();
        public List<NetworkProperty> NetworkPropertyList
        {
            // Both lists start empty rather than null. The setters replace the whole list, and
            // null is accepted as a value.
            get { return networkPropertyList; }
            set { networkPropertyList = value; }
        }

        /// <summary>
        /// RemoteNetworkPropertyリスト
        /// </summary>
        private List<RemoteNetworkProperty> remoteNetworkProperty = new List<RemoteNetworkProperty>();
        public List<RemoteNetworkProperty> RemoteNetworkProperty
        {
            get { return remoteNetworkProperty; }
            set { remoteNetworkProperty = value; }
        }

        /// <summary>
        /// 選択中のネットワークノード名
        /// </summary>
        private NetworkNode currentNetworkNode;
        public NetworkNode CurrentNetworkNode
        {
            // Stays null until a node is assigned.
            get { return currentNetworkNode; }
            set { currentNetworkNode = value; }
        }
    }
}
