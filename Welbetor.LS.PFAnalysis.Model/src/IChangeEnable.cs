/*
 * Two small holders describe a host endpoint and a remote endpoint, and each constructor decides
 * whether the port may be changed. NetworkProperty maps an address-type name to "IPv4", "IPv6" or
 * "UnKnown" and allows port changes only for IPv4. RemoteNetworkProperty allows them only when the
 * address type is "Dynamic".
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public class NetworkProperty
    {
        public static string IPv4 = "IPv4";
        public static string IPv6 = "IPv6";
        public static string InterNetwork = "InterNetwork";
        public static string InterNetworkV6 = "InterNetworkV6";
        public string HostAddress {get; set;}
        public string HostAddressType {get; set;}
        public string HostPortNumber {get; set;}
        public bool PortChangeEnable {get; set;}

        /// <summary>
        /// Maps the accepted type names to the stored labels: "InterNetwork" becomes "IPv4" and
        /// "InterNetworkV6" becomes "IPv6".
        /// </summary>
        private System.Collections.Generic.Dictionary<string,string> typeDic = new System.Collections.Generic.Dictionary<string, string>()
        {
            {NetworkProperty.InterNetwork,NetworkProperty.IPv4},
            {NetworkProperty.InterNetworkV6,NetworkProperty.IPv6}
        };

        public NetworkProperty(string hostAddress, string hostAddressType, string portNumber){
            this.HostAddress = hostAddress;
            // Any other type name, including "IPv6" itself, is stored as "UnKnown", because the
            // lookup is exact and case-sensitive. A null hostAddressType makes ContainsKey throw
            // ArgumentNullException.
            this.HostAddressType = typeDic.ContainsKey(hostAddressType) ? typeDic[hostAddressType] : "UnKnown";
            this.HostPortNumber = portNumber;
            if(typeDic.ContainsKey(hostAddressType))
            {
                //IPv6以外はポート変更可能
                this.PortChangeEnable = typeDic[hostAddressType] == NetworkProperty.IPv4;
            }
            else
            {
                this.PortChangeEnable = false;
            }
        }
    }

    public class RemoteNetworkProperty
    {
        public static string TypeDynamic = "Dynamic";
        public static string TypeStatic = "Static";
        public string RemoteAddress {get; set;}
        public string RemoteAddressType {get; set;}
        public string RemotePortNumber {get; set;}
        public bool PortChangeEnable {get; set;}

        public RemoteNetworkProperty(string remoteAddress, string remoteAddressType, string portNumber){
            this.RemoteAddress = remoteAddress;
            this.RemoteAddressType = remoteAddressType;
            this.RemotePortNumber = portNumber;
            // The comparison is exact and case-sensitive, so "dynamic", "Static" or null all leave
            // PortChangeEnable false.
            if(remoteAddressType == TypeDynamic){
                this.PortChangeEnable = true;
                return;
            }
            this.PortChangeEnable = false;
        }
    }
}
