/*
 * Holds the values shown and edited in the auto-analysis network setting dialog. Initialize must
 * run before display: it copies the current node's local and remote address and port from
 * BatchJobProvider's network settings into the labels, fills the local list with IPv4 entries and
 * the remote list with "Dynamic" entries only, and copies the mode-switch cancel timer.
 * ApplyCommand is enabled only while CheckOK passes, and CheckOK leaves the reason for a failure
 * in ErrorMessage. A port passes if it parses as an integer from 0 to 65535 and does not match a
 * port already listed in the deep-learning or curve-fit user settings.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AutoAnalysisNetworkSettingWindowViewModel : PF.ControlLibrary.ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event System.Action ValueChanged = () => { };

        public AutoAnalysisNetworkSettingWindowViewModel()
        {
        }

        /// <summary>
        /// Both providers are read from AppProvider.Current on each access rather than cached here.
        /// </summary>
        public BatchJobProvider BatchJobProvider
            => AppProvider.Current.BatchJobProvider;

        public SettingProvider SettingProvider
            => AppProvider.Current.SettingProvider;

        private string labelCurrentIpAddress;
        public string LabelCurrentIpAddress
        {
            get { return labelCurrentIpAddress; }
            set
            {
                labelCurrentIpAddress = value;
                RaisePropertyChanged("LabelCurrentIpAddress");
            }
        }

        private int labelCurrentPort;
        public int LabelCurrentPort
        {
            get { return labelCurrentPort; }
            set
            {
                labelCurrentPort = value;
                RaisePropertyChanged("LabelCurrentPort");
            }
        }

        private string labelCurrentRemoteIpAddress;
        public string LabelCurrentRemoteIpAddress
        {
            get { return labelCurrentRemoteIpAddress; }
            set
            {
                labelCurrentRemoteIpAddress = value;
                RaisePropertyChanged("LabelCurrentRemoteIpAddress");
            }
        }

        private int labelCurrentRemotePort;
        public int LabelCurrentRemotePort
        {
            get { return labelCurrentRemotePort; }
            set
            {
                labelCurrentRemotePort = value;
                RaisePropertyChanged("LabelCurrentRemotePort");
            }
        }


        private List<NetworkPropertyViewModel> networkPropertyList = new List<NetworkPropertyViewModel>();
        public List<NetworkPropertyViewModel> NetworkPropertyList
        {
            get { return networkPropertyList; }
            set
            {
                networkPropertyList = value;
                RaisePropertyChanged("NetworkPropertyList");
            }
        }

        private List<RemoteNetworkPropertyViewModel> remoteNetworkPropertyList = new List<RemoteNetworkPropertyViewModel>();
        public List<RemoteNetworkPropertyViewModel> RemoteNetworkPropertyList
        {
            get { return remoteNetworkPropertyList; }
            set
            {
                remoteNetworkPropertyList = value;
                RaisePropertyChanged("RemoteNetworkPropertyList");
            }
        }

        private int autoAnalysisModeSwitchCancelTimer;
        public int AutoAnalysisModeSwitchCancelTimer
        {
            get { return autoAnalysisModeSwitchCancelTimer; }
            set
            {
                autoAnalysisModeSwitchCancelTimer = value;
            }
        }


        private string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public void Initialize()
        {
            // Labels show the current node: LocalIP and LocalPort for the local side, IP and Port
            // for the remote side.
            NetworkingSetting networkSettings = BatchJobProvider.GetNetworkSettings();
            LabelCurrentIpAddress = networkSettings.CurrentNetworkNode.LocalIP;
            LabelCurrentPort = networkSettings.CurrentNetworkNode.LocalPort;
            LabelCurrentRemoteIpAddress = networkSettings.CurrentNetworkNode.IP;
            LabelCurrentRemotePort = networkSettings.CurrentNetworkNode.Port;

            // Initialize appends to the existing lists, so calling it twice would list every entry
            // twice.
            foreach (NetworkProperty properties in networkSettings.NetworkPropertyList.FindAll(x => x.HostAddressType == "IPv4"))
            {
                NetworkPropertyViewModel portItem = new NetworkPropertyViewModel(properties.HostAddress, properties.HostAddressType, properties.HostPortNumber);
                NetworkPropertyList.Add(portItem);
            }
            foreach (RemoteNetworkProperty properties in networkSettings.RemoteNetworkProperty.FindAll(y => y.RemoteAddressType == "Dynamic"))
            {
                RemoteNetworkPropertyViewModel portItem = new RemoteNetworkPropertyViewModel(properties.RemoteAddress, properties.RemoteAddressType, properties.RemotePortNumber);
                RemoteNetworkPropertyList.Add(portItem);
            }
            AutoAnalysisModeSwitchCancelTimer = BatchJobProvider.BatchAnalysisSetting.AutoAnalysisParameter.AutoAnalysisModeSwitchCancelTimer;
        }

        private bool CheckOK()
        {
            // Cleared first, so a check that now passes also removes the old message.
            ErrorMessage = "";
            var deepLearningPort = SettingProvider.UserSetting.DeepLearningUserSetting.PortList;
            var curveFitPort = SettingProvider.UserSetting.CurveFitUserSetting.PortList;
            // Ports already in use are gathered from the deep-learning and curve-fit settings;
            // each node's LocalPort and Port are both compared below.
            List<NetworkNode> usingPort = new List<NetworkNode>();
            usingPort.AddRange(deepLearningPort);
            usingPort.AddRange(curveFitPort);


            // SingleOrDefault expects at most one selected item per list and throws
            // InvalidOperationException if more than one is selected; no selection gives null and
            // skips that side.
            NetworkPropertyViewModel localHostPort = networkPropertyList.SingleOrDefault(portItem => portItem.IsSelected);
            RemoteNetworkPropertyViewModel remotePort = remoteNetworkPropertyList.SingleOrDefault(portItem => portItem.IsSelected);

            bool localPortIsOK = true;
            bool remotePortIsOK = true;
            bool checkPortOK = true;
            // Stays int.MaxValue when nothing is selected, a value outside the 0–65535 range that
            // portCheck accepts.
            int localHostPortInt = int.MaxValue;
            int remotePortInt = int.MaxValue;
            if (localHostPort != null)
            {
                localPortIsOK = portCheck(localHostPort.HostPortNumber, "Local host", out localHostPortInt);
            }

            if (remotePort != null)
            {
                remotePortIsOK = portCheck(remotePort.RemotePortNumber, "Remote host", out remotePortInt);
            }

            // Every used port is checked with no early exit; any match sets the same message,
            // which replaces a message from portCheck.
            foreach (var port in usingPort)
            {
                if (localHostPortInt == port.LocalPort ||
                    localHostPortInt == port.Port ||
                    remotePortInt == port.LocalPort ||
                    remotePortInt == port.Port)
                {
                    ErrorMessage = "The Port Number is duplicated\nwith the port being used.";
                    checkPortOK = false;
                }
            }

            // Example: local "5000" with a curve-fit node whose Port is 5000 parses fine but fails
            // the duplicate check, so Apply is disabled.
            return localPortIsOK && remotePortIsOK && checkPortOK;
        }

        private bool portCheck(string portNumber, string host, out int port)
        {
            // TryParse accepts a sign, so "-1" parses and is rejected by the range check. "70000"
            // gets the range message; "abc" gets the numeric message and leaves port at 0, which
            // is still compared with used ports.
            if (int.TryParse(portNumber, out port))
            {
                if (port < 0 || 65535 < port)
                {
                    ErrorMessage = host + ":" + "\nThis Port Number can't be used."
                    + "\nPlease enter a from 0 to 65535 value.";

                    return false;
                }
            }
            else
            {
                ErrorMessage = host + ":" + "\nThis Port Number can't be used."
                    + "\nPlease enter a numerical value.";

                return false;
            }
            return true;
        }

        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand != null) return this.cancelCommand;
                return this.cancelCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = false; },
                    window => true);
            }
        }

        private void ExecuteCloseCommand(object x)
        {
            if (x != null)
            {
                SystemCommands.CloseWindow((Window)x);
            }
        }
        private RelayCommand<Window> applyCommand;
        public ICommand ApplyCommand
        {
            get
            {
                if (this.applyCommand != null) return this.applyCommand;
                // CheckOK runs whenever WPF re-queries CanExecute, so ErrorMessage follows the
                // current input while the dialog is open.
                return this.applyCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = true; },
                    winodow => CheckOK());
            }
        }

        private void CloseWindow(Window window)
        {
            if (!window.DialogResult.HasValue)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        public void Dispose()
        {
        }
    }
}
