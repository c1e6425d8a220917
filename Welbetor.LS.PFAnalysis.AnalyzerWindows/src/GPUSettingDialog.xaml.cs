/*
 * Backs a dialog that edits GPU entries and network port pairs for deep-learning settings, keeping
 * an OK flag and an error message in step with whether the numbers clash. Initialize fills both
 * lists from the given settings and keeps a snapshot for AllResetNum, while GetAutoGPUData fills
 * the GPU list from WMI instead. Each row added here has its ValueChanged wired to Check_OK_Click,
 * which rechecks that GPU IDs are unique and that ports are unique among themselves and against
 * the communication list. The clear methods unsubscribe before clearing, and the add/remove
 * methods keep list sizes within the limit fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class GpuSettingViewModel : ViewModelBase, IDisposable
    {
        #region Properties

        /// <summary>
        /// Size limits: up to 3 GPU rows with none required, and 1 to 16 port rows. The add and
        /// remove methods enforce them, and the Check*Button methods derive the plus/minus flags
        /// from them.
        /// </summary>
        private int maxGpuCount = 3;
        private int minGpuCount;
        private int minPortCount = 1;
        private int maxPortCount = 16;

        /// <summary>
        /// <para>SettingProvider</para>
        /// <para>Get the value of SettingProvider</para>
        /// </summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        private ObservableCollection<GPUInfoViewModel> gpuList = new ObservableCollection<GPUInfoViewModel>();

        public ObservableCollection<GPUInfoViewModel> GpuList
        {
            get { return gpuList; }
            set { gpuList = value; }
        }

        private GPUInfoViewModel selectedGPUInfo;

        public GPUInfoViewModel SelectedGPUInfo
        {
            get { return selectedGPUInfo; }
            set { selectedGPUInfo = value;
                // Selecting a GPU row enables removal whenever the list holds more than
                // minGpuCount rows, and clearing the selection disables it.
                if (SelectedGPUInfo == null) IsClickMemory_minus = false;
                else if (GpuList.Count > minGpuCount) IsClickMemory_minus = true;
                RaisePropertyChanged("SelectedGPUInfo");
            }
        }

        private ObservableCollection<NetworkNodeViewModel> portList = new ObservableCollection<NetworkNodeViewModel>();

        public ObservableCollection<NetworkNodeViewModel> PortList
        {
            get { return portList; }
            set { portList = value; }
        }


        private bool isClickMemory_plus = true;

        public bool IsClickMemory_plus
        {
            get { return isClickMemory_plus; }
            set { isClickMemory_plus = value; RaisePropertyChanged("IsClickMemory_plus"); }
        }

        private bool isClickMemory_minus = true;

        public bool IsClickMemory_minus
        {
            get { return isClickMemory_minus; }
            set { isClickMemory_minus = value; RaisePropertyChanged("IsClickMemory_minus"); }
        }


        private bool isClickPort_plus = true;

        public bool IsClickPort_plus
        {
            get { return isClickPort_plus; }
            set { isClickPort_plus = value; RaisePropertyChanged("IsClickPort_plus"); }
        }

        private bool isClickPort_minus = true;

        public bool IsClickPort_minus
        {
            get { return isClickPort_minus; }
            set { isClickPort_minus = value; RaisePropertyChanged("IsClickPort_minus"); }
        }


        private NetworkNodeViewModel selectedPort;

        public NetworkNodeViewModel SelectedPort
        {
            get { return selectedPort; }
            set { selectedPort = value;
                // Removal is enabled only above minPortCount, so the last remaining port row can
                // never be removed.
                if (SelectedPort == null) IsClickPort_minus = false;
                else if (PortList.Count > minPortCount) IsClickPort_minus = true;
                RaisePropertyChanged("SelectedPort");
            }
        }

        private bool isClickOK = true;

        public bool IsClickOK
        {
            get { return isClickOK; }
            set { isClickOK = value; RaisePropertyChanged("IsClickOK"); }
        }


        private string errorMessage;

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value;RaisePropertyChanged("ErrorMessage");}
        }

        /// <summary>
        /// Falls back to the system-wide auto-analysis setting when the user setting has none.
        /// Check_OK_Click and ErrorMessageText test the dialog's ports against these nodes' local
        /// ports.
        /// </summary>
        public List<NetworkNode> CommunicationList
        {
            get
            {
                List<NetworkNode> _CommunicationList = null;
                if (SettingProvider.UserSetting.AutoAnalysisSetting != null)
                {
                    _CommunicationList = SettingProvider.UserSetting.AutoAnalysisSetting.CommunicationList;

                }
                else
                {
                    _CommunicationList = SettingProvider.SystemSetting.AutoAnalysisSetting.CommunicationList;
                }
                return _CommunicationList;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Snapshot taken by Initialize and replayed by AllResetNum. The GPU setting is stored as a
        /// Clone result, while the engine setting is kept as the object the caller passed.
        /// </summary>
        private DeepLearningUserSetting init_gpuSetting;
        private DeepLearningEngineSetting init_engineSetting;
        #endregion

        #region Methods

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="gpuSetting"></param>
        /// <param name="enginesetting"></param>
        public void Initialize(DeepLearningUserSetting gpuSetting, DeepLearningEngineSetting enginesetting)
        {
            init_gpuSetting = gpuSetting.Clone() as DeepLearningUserSetting;
            init_engineSetting = enginesetting;

            ClearGPUList();
            ClearPortLIst();
            // GPU rows come from the engine setting's targets and port rows from the user setting.
            // Each row's ValueChanged is tied to Check_OK_Click, so any edit rechecks for clashes.
            foreach (GPUInfo item in enginesetting.TargetGPUList)
            {
                GPUInfoViewModel vm = new GPUInfoViewModel(item.ID, item.MemorySize);
                vm.ValueChanged += Check_OK_Click;
                GpuList.Add(vm);
            }
            foreach (NetworkNode item in gpuSetting.PortList)
            {
                // LocalPort maps to Port1 and Port maps to Port2; Check_OK_Click treats both
                // columns as one pool of numbers that must not repeat.
                NetworkNodeViewModel vm = new NetworkNodeViewModel() { Port1 = item.LocalPort, Port2 = item.Port, LocalIP=item.LocalIP, IP=item.IP };
                vm.ValueChanged += Check_OK_Click;
                PortList.Add(vm);
            }
            CheckGPUButton();
            // Port removal starts disabled, because CheckGPUButton only refreshes the GPU flags.
            IsClickPort_minus = false;
        }


        /// <summary>
        /// GPUList Initialize
        /// </summary>
        public void GetAutoGPUData()//automatic
        {
            //Get Computer GPU list
            ManagementClass managementClass = new ManagementClass("Win32_VideoController");
            // Replaces the GPU list with one row per Win32_VideoController instance returned by
            // WMI.
            ManagementObjectCollection gpuInfo = managementClass.GetInstances();
            ClearGPUList();
            foreach (ManagementObject item in gpuInfo)
            {
                // A DeviceID such as "VideoController2" loses its prefix and yields ID 1, so the
                // IDs are zero-based.
                int id = int.Parse(item["DeviceID"].ToString().Replace("VideoController", "")) - 1;
                // AdapterRAM is in bytes, and dividing by 1000000 gives decimal megabytes:
                // 4294967296 bytes becomes 4294.
                long memory_size = long.Parse(item["AdapterRAM"].ToString()) / 1000000;
                GPUInfoViewModel vm = new GPUInfoViewModel(id, (int)memory_size);
                vm.ValueChanged += Check_OK_Click;
                GpuList.Add(vm);
            }
            CheckGPUButton();
        }

        public void AllResetNum()
        {
            // Rebuilds both lists from the Initialize snapshot, then refreshes both sets of button
            // flags and the error message.
            Initialize(init_gpuSetting, init_engineSetting);
            CheckGPUButton();
            CheckPortButton();
            ErrorMessageText();
        }

        public void RemoveSelectedGPUItem() 
        {
            if (GpuList.Count > minGpuCount && GpuList.Count <= maxGpuCount)
            {
                // The handler is unhooked before removal, so the removed row no longer triggers
                // Check_OK_Click if it changes later.
                selectedGPUInfo.ValueChanged -= Check_OK_Click;
                GpuList.Remove(selectedGPUInfo);
                CheckGPUButton();
            }
        }
        public void AddGPUItem() 
        { 
            if (GpuList.Count < maxGpuCount)
            {
                HashSet<int> hashset = new HashSet<int>();
                for (int i = 0; i < GpuList.Count; i++)
                {
                    hashset.Add(GpuList[i].ID);
                }
                // The new ID is one above the highest existing ID, or 0 for an empty list: IDs {0,
                // 1} give 2. Once that would exceed 100, the lowest unused ID counting up from 0
                // is taken instead, so {0, 101} gives 1.
                int nextId = 0;
                if(hashset.Count != 0)
                {
                    nextId = hashset.Max() + 1;
                }
                else
                {
                    nextId = 0;
                }
                if (nextId > 100)
                {
                    nextId = 0;
                    while (hashset.Contains(nextId))
                    {
                        nextId++;
                    }
                }
                GPUInfoViewModel vm = new GPUInfoViewModel(nextId, 4000);
                // This message refresh sees the list before the new row is added; CheckGPUButton
                // below refreshes it again through Check_OK_Click.
                ErrorMessageText();
                vm.ValueChanged += Check_OK_Click;
                GpuList.Add(vm);
            } 
            CheckGPUButton();
        }

        public void AddPort() 
        {
            if (PortList.Count < maxPortCount)
            {
                HashSet<int> hashset_port1 = new HashSet<int>();
                HashSet<int> hashset_port2 = new HashSet<int>();
                for (int i = 0; i < PortList.Count; i++)
                {
                    hashset_port1.Add(PortList[i].Port1);
                    hashset_port2.Add(PortList[i].Port2);
                }
                // Each column continues two above its own maximum, starting from 50002 and 50001,
                // so the pair (50002, 50001) is followed by (50004, 50003).
                int next1 = hashset_port1.Count != 0 ? hashset_port1.Max() + 2 : 50002;
                int next2 = hashset_port2.Count != 0 ? hashset_port2.Max() + 2 : 50001;
                // If either number would pass 50099, both are picked afresh by scanning up from
                // 50002 and 50001 for numbers used in neither column. next1 is added to the Port1
                // set first, so the scan for next2 cannot land on the same number.
                if (next1 > 50099 || next2 > 50099)
                {
                    next1 = 50002;
                    next2 = 50001;
                    while (hashset_port1.Contains(next1) || hashset_port2.Contains(next1))
                    {
                        next1++;
                    }
                    hashset_port1.Add(next1);
                    while (hashset_port1.Contains(next2) || hashset_port2.Contains(next2))
                    {
                        next2++;
                    }
                    hashset_port2.Add(next2);
                }
                // New rows use localhost for both addresses.
                NetworkNodeViewModel vm = new NetworkNodeViewModel() { Port2 = next2, Port1 = next1, LocalIP="localhost", IP="localhost"};
                ErrorMessageText();
                vm.ValueChanged+=Check_OK_Click;
                PortList.Add(vm);
            }
            CheckPortButton();
        }
        public void RemoveSelectedPortItem()
        {
            if (PortList.Count > minPortCount && PortList.Count <= maxPortCount)
            {
                // As with GPU rows, the handler is unhooked before the row is removed.
                selectedPort.ValueChanged -= Check_OK_Click;
                PortList.Remove(SelectedPort);
            } 
            CheckPortButton();
        }

        private void ClearGPUList()
        {
            // Handlers are detached before clearing, so discarded rows stop calling Check_OK_Click
            // if their values change later.
            foreach (GPUInfoViewModel item in GpuList)
            {
                item.ValueChanged -= Check_OK_Click;
            }
            GpuList.Clear();
        }
        private void ClearPortLIst()
        {
            foreach (NetworkNodeViewModel item in PortList)
            {
                item.ValueChanged -= Check_OK_Click;
            }
            PortList.Clear();
        }

        public void CheckGPUButton()
        {
            // Plus stays enabled below the maximum. Minus needs both more rows than the minimum
            // and a selection.
            IsClickMemory_plus = GpuList.Count < maxGpuCount;
            IsClickMemory_minus = GpuList.Count > minGpuCount && selectedGPUInfo!=null;
            // Both button checks end here, so the OK flag and the message follow every list
            // change.
            Check_OK_Click();
        }
        public void CheckPortButton()
        {
            IsClickPort_plus = PortList.Count < maxPortCount;
            IsClickPort_minus = PortList.Count > minPortCount && SelectedPort!=null;
            Check_OK_Click();
        }


        /// <summary>
        /// Builds three sets and compares their sizes with the counts a clash-free setup would
        /// give, so any repeated number shrinks a set and disables OK.
        /// </summary>
        public void Check_OK_Click()
        {

            ObservableCollection<GPUInfoViewModel> GpuList_Source = GpuList;
            HashSet<int> GpuHash = new HashSet<int>();
            foreach (GPUInfoViewModel item in GpuList_Source)
            {
                GpuHash.Add(item.ID);
            }

            ObservableCollection<NetworkNodeViewModel> PortList_Source = PortList;
            HashSet<int> PortHash = new HashSet<int>();
            foreach (NetworkNodeViewModel portitem in PortList_Source)
            {
                // Port1 and Port2 share one set, so a number may not repeat across columns either.
                // Rows (50002, 50001) and (50001, 50004) give 3 numbers where 4 are expected,
                // which disables OK.
                PortHash.Add(portitem.Port1);
                PortHash.Add(portitem.Port2);
            }

            List<NetworkNode> CommunicationList_Source = CommunicationList;
            // Starts from the dialog's ports and adds each communication node's local port. With 2
            // port rows and 1 node, 5 distinct numbers are needed; values added again in the
            // nested loop are ignored by the set.
            HashSet<int> ComHash = new HashSet<int>(PortHash);
            foreach (NetworkNode comitem in CommunicationList_Source)
            {
                foreach (NetworkNodeViewModel portitem in PortList_Source)
                {
                    ComHash.Add(comitem.LocalPort);
                    ComHash.Add(portitem.Port1);
                    ComHash.Add(portitem.Port2);
                }
            }

            ErrorMessageText();
            IsClickOK = GpuHash.Count() == GpuList_Source.Count
                        && PortHash.Count() == PortList_Source.Count * 2
                        && ComHash.Count() == CommunicationList_Source.Count + PortList_Source.Count * 2;
        }

        public void ErrorMessageText()
        {
            // Runs the same communication-port count check as Check_OK_Click but leaves out the
            // GPU ID check, so a duplicate GPU ID disables OK while leaving the message cleared.
            ObservableCollection<NetworkNodeViewModel> PortList_Source = PortList;
            List<NetworkNode> CommunicationList_Source = CommunicationList;
            HashSet<int> ComHash = new HashSet<int>(PortList_Source.SelectMany(p => new[] { p.Port1, p.Port2 }));
            // The set starts with the port list's numbers, so they are checked even when
            // CommunicationList is empty and no loop runs.
            foreach (NetworkNode comitem in CommunicationList_Source)
            {
                foreach (NetworkNodeViewModel portitem in PortList_Source)
                {
                    ComHash.Add(comitem.LocalPort);
                    ComHash.Add(portitem.Port1);
                    ComHash.Add(portitem.Port2);
                }
            }
            if (ComHash.Count() != CommunicationList_Source.Count + PortList_Source.Count * 2)
            {
                ErrorMessage = $"You input same port number! \n Please change GPU or Network port number. ";
            }
            else
            {
                ErrorMessage = "";
            }
        }

        /// <summary>
        /// <para>リソースのクリーンアップ、アンマネージリソースの解放、またはリセットに関連付けられているアプリケーション定義のタスクを実行します。</para>
        /// </summary>
        public void Dispose()
        {
            // Detaches this view model's handler from every row and empties both lists.
            ClearGPUList();
            ClearPortLIst();
        }

        #endregion
        #region GPU ViewProperties
        /// <summary>
        /// GPU Property
        /// </summary>
        public class GPUInfoViewModel : ViewModelBase
        {
            private int id;
            public int ID
            {
                get { return id; }
                // Only ID changes raise ValueChanged, because memory size takes no part in the
                // clash check.
                set { id = value; RaisePropertyChanged("ID"); ValueChanged(); }
            }

            private int memory_size;
            public int Memory_size
            {
                get { return memory_size; }
                set { memory_size = value; RaisePropertyChanged("Memory_size"); }
            }
            /// <summary>
            /// Starts with an empty handler so setters can raise the event with no subscriber. The
            /// constructor's ID assignment fires it before any handler is attached.
            /// </summary>
            public event Action ValueChanged = () => { };
            public GPUInfoViewModel(int id, int memory_size)
            {
                ID = id;
                Memory_size = memory_size;
            }
        }
        #endregion
        #region NetworkNode ViewProperties
        /// <summary>
        /// NetworkNode Property
        /// </summary>
        public class NetworkNodeViewModel : ViewModelBase
        {
            private int port1;
            public int Port1
            {
                get { return port1; }
                set
                {
                    // Both port setters raise ValueChanged, so editing a port rechecks clashes.
                    // The IP setters do not, since addresses are not checked.
                    port1 = value; RaisePropertyChanged("Port1"); ValueChanged();
                }
            }
            private int port2;
            public int Port2
            {
                get { return port2; }
                set
                {
                    port2 = value; RaisePropertyChanged("Port2"); ValueChanged();
                }
            }
            private string localIP;
            public string LocalIP
            {
                get => localIP;
                set { localIP = value; RaisePropertyChanged("LocalIP"); }
            }
            private string iP;
            public string IP
            {
                get => iP;
                set { iP = value; RaisePropertyChanged("IP"); }
            }

            public event Action ValueChanged = () => { };
        }
        #endregion
    }
}
