/*
 * Holds one local network adapter row for a list: its address, address type and port as strings,
 * whether the port may be edited, and whether the row is selected. The constructor works out port
 * editability from the address type, and only the IPv4 marker enables it. Only IsSelected raises a
 * change notification, so changing the other properties after construction does not update
 * bindings.
 */
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Provider;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class NetworkPropertyViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor compares the address type against these markers with string ==, which is
        /// an exact, case-sensitive match.
        /// </summary>
        public static string IPv4 = "IPv4";

        public static string IPv6 = "IPv6";

        /// <summary>
        /// ネットワークのApapterIP
        /// </summary>
        private string hostAddress;

        /// <summary>
        /// ネットワークのApapterIPタイプ
        /// </summary>
        public string hostAddressType;

        /// <summary>
        /// ネットワークのApapterポート
        /// </summary>
        private string hostPortNumber;

        /// <summary>
        /// ネットワークのApapterポート変更可否
        /// </summary>
        private bool portChangeEnable;

        /// <summary>
        /// ネットワークリストのデータ選択
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// ネットワークのApapterIP
        /// </summary>
        public string HostAddress
        {
            get
            {
                return hostAddress;
            }
            set
            {
                hostAddress = value;
            }
        }

        /// <summary>
        /// ネットワークのApapterIPタイプ
        /// </summary>
        public string HostAddressType
        {
            get
            {
                return hostAddressType;
            }
            set
            {
                hostAddressType = value;
            }
        }

        /// <summary>
        /// ネットワークのApapterポート
        /// </summary>
        public string HostPortNumber
        {
            get
            {
                return hostPortNumber;
            }
            set
            {
                hostPortNumber = value;
            }
        }

        /// <summary>
        /// ネットワークのApapterポート変更可否
        /// </summary>
        public bool PortChangeEnable
        {
            get
            {
                return portChangeEnable;
            }
            set
            {
                portChangeEnable = value;
            }
        }

        /// <summary>
        /// ネットワークリストのデータ選択
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // This is the only setter here that notifies, so a selection toggled from code is
                // reflected in the bound list.
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="hostAddress"></param>
        /// <param name="hostAddressType"></param>
        /// <param name="portNumber"></param>
        public NetworkPropertyViewModel(string hostAddress, string hostAddressType, string portNumber)
        {
            this.HostAddress = hostAddress;
            this.HostAddressType = hostAddressType;
            this.HostPortNumber = portNumber;

            // IPv4 and IPv6 both enter the first branch, but the inner test yields true only for
            // IPv4. For example, "IPv6" gives false, and any unrecognised type, including null,
            // falls to the else branch and also gives false.
            if (hostAddressType == IPv4 || hostAddressType == IPv6)
            {
                this.PortChangeEnable = hostAddressType == IPv4 ? true : false;
            }
            else
            {
                this.PortChangeEnable = false;
            }
        }
    }
}
