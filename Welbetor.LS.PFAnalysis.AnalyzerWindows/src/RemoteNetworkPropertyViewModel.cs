/*
 * Holds one remote network entry for a list: its address, address type and port, whether the port
 * may be edited, and a notifying selection flag. The constructor allows port edits only when the
 * address type exactly equals the Dynamic marker, compared case-sensitively with ==. Any other
 * type, including Static, disables them. The auto-properties raise no change notifications, so
 * only IsSelected updates bindings after construction.
 */
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RemoteNetworkPropertyViewModel : ViewModelBase
    {
        /// <summary>
        /// Only Dynamic is tested by the constructor; Static has no branch of its own and disables
        /// port edits like any unrecognised type.
        /// </summary>
        public static string TypeDynamic = "Dynamic";

        public static string TypeStatic = "Static";

        /// <summary>
        /// リモートネットワークのApapterIP
        /// </summary>
        public string RemoteAddress { get; set; }

        /// <summary>
        /// リモートネットワークのApapterIPタイプ
        /// </summary>
        public string RemoteAddressType { get; set; }

        /// <summary>
        /// リモートネットワークのApapterポート
        /// </summary>
        public string RemotePortNumber { get; set; }

        /// <summary>
        /// リモートネットワークのApapterポート変更可否
        /// </summary>
        public bool PortChangeEnable { get; set; }

        /// <summary>
        /// リモートネットワークリストのデータ選択
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// リモートネットワークリストのデータ選択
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
                // Notifies so that a selection toggled from code shows in the bound list.
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteAddress">リモートネットワークのIPアドレス</param>
        /// <param name="remoteAddressType">リモートネットワークのアドレスタイプ</param>
        /// <param name="portNumber">リモートのポート番号</param>
        public RemoteNetworkPropertyViewModel(string remoteAddress, string remoteAddressType, string portNumber)
        {
            this.RemoteAddress = remoteAddress;
            this.RemoteAddressType = remoteAddressType;
            this.RemotePortNumber = portNumber;

            if (remoteAddressType == TypeDynamic)
            {
                this.PortChangeEnable = true;
            }
            else
            {
                this.PortChangeEnable = false;
            }
        }
    }
}
