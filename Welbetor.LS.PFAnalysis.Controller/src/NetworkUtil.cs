using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// Network helpers. Written from its callers (BatchDataConvertor, MeasurementDataProvider),
    /// which record the representative address of this PC as the client IP of a converted
    /// measurement.
    /// </summary>
    public static class NetworkUtil
    {
        /// <summary>
        /// The first IPv4 address of a network interface that is up and not a loopback, or null
        /// when there is none.
        /// </summary>
        public static IPAddress GetRepIPAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Select(item => item.Address)
                .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address));
        }
    }
}
