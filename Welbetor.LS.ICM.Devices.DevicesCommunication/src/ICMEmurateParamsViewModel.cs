/*
 * Wraps an ICMEmurateParams object so a window can bind to an emulated device's state. Most
 * properties read and write straight through to Source and then raise a change notice. Notices and
 * every change to the AF result list run on the dispatcher given through BindingWindowsDispatcher,
 * with a blocking Invoke, and are skipped when no dispatcher is set. Changing an attachment type
 * or the revolver position empties the AF results. Opening or closing the door also updates the
 * SS2k incubator cover door and the XY stage. MachineName accepts a null Source, while the other
 * pass-through members read Source directly.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.Devices.DevicesCommunication.CQV;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class ICMEmurateParamsViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged, IEmurateParamsViewModelAccessable
    {
        /// <summary>
        /// Holds all the device state this view model exposes. The constructor sets it, and the
        /// pass-through properties read and write it.
        /// </summary>
        private ICMEmurateParams source;
        /// <summary>
        /// When null, OnPropertyChanged and the AF list methods do nothing.
        /// </summary>
        private Dispatcher bindingWindowsDispatcher;

        /// <summary>
        /// When BindingWindowsDispatcher is set, this object gets the same dispatcher. The
        /// IsDoorOpened setter writes to its incubator cover door.
        /// </summary>
        public SS2kEmulateParams SS2kEmuParams { get; set; } = new SS2kEmulateParams();
        public CQVEmulateParams CQVEnumParams { get; set; } = new CQVEmulateParams();


        /// <summary>
        /// Starts unsignaled. An AutoResetEvent lets one waiter through for each Set and then
        /// resets itself.
        /// </summary>
        private AutoResetEvent are = new AutoResetEvent(false);
        private ObservableCollection<AFRes> afRess = new ObservableCollection<AFRes>();
        private Dictionary<string, ICmdResAct> commandDictionary = new Dictionary<string, ICmdResAct>();

        /// <summary>
        /// Starts with a no-op handler, so the event begins non-null even before anything
        /// subscribes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged =
            new System.ComponentModel.PropertyChangedEventHandler((sender, args) => { return; });

        /// <summary>
        /// By default these return a fixed value whatever peak number is asked for. Callers swap
        /// them through GetAFPeakPosition and GetAFPeakIntensity.
        /// </summary>
        private Func<int, int> getAFPeakPosition = (peakNum) => 210000;
        private Func<int, int> getAFPeakIntensity = (peakNum) => 10000;

        public ICMEmurateParamsViewModel(ICMEmurateParams emurateParams)
        {
            this.Source = emurateParams;
        }

        public ICMEmurateParams Source
        {
            get { return this.source; }
            set { this.source = value; }
        }
        public string MachineName
        {
            get
            {
                if (source == null)
                {
                    return "";
                }
                return this.source.MachineName;
            }
            set
            {
                if (this.source != null)
                {
                    this.source.MachineName = value;
                }
            }
        }
        public bool IsInterlocked
        {
            get { return Source.IsInterlocked; }
            set { Source.IsInterlocked = value; OnPropertyChanged("IsInterlocked"); }
        }

        public bool IsAttachmentUnloaded
        {
            get { return Source.IsAttachmentUnloaded; }
            set { Source.IsAttachmentUnloaded = value; OnPropertyChanged("IsAttachmentUnloaded"); }
        }

        public bool IsAdditionalAttachmentUnloaded
        {
            get { return Source.IsAdditionalAttachmentUnloaded; }
            set { Source.IsAdditionalAttachmentUnloaded = value; OnPropertyChanged("IsAdditionalAttachmentUnloaded"); }
        }
        public bool IsDoorOpened
        {
            get { return Source.IsDoorOpened; }
            set
            {
                Source.IsDoorOpened = value;
                OnPropertyChanged("IsDoorOpened");

                // Open maps to Position 2 and closed to 1. SS2kEmulateParams' door getters use the
                // same rule, Position == 2 meaning open.
                this.SS2kEmuParams.CoverDoor[CoverDoorCh.Incubator].Position = Source.IsDoorOpened ? 2 : 1;
                // The same value goes to both stage arguments, so opening passes (2, 2) and
                // closing passes (1, 1).
                int w = Source.IsDoorOpened ? 2 : 1;
                ICMEmuCommandsMaker.UpdateXYStagePostion(this, w, w);
            }
        }
        public bool IsDisConnected
        {
            get { return Source.IsDisConnected; }
            set
            {
                Source.IsDisConnected = value;
                // Only clearing the disconnection signals the event. If nobody is waiting, the
                // event stays signaled until the next waiter passes, and that waiter returns at
                // once.
                if (!value)
                {
                    DisConnectionClearEvent.Set();
                }
                OnPropertyChanged("IsDisConnected");
            }
        }

        /// <summary>
        /// If the event is replaced, threads already waiting on the old instance are not released
        /// by a later Set.
        /// </summary>
        public AutoResetEvent DisConnectionClearEvent
        {
            get { return are; }
            set
            {
                are = value;
            }
        }
        public Dispatcher BindingWindowsDispatcher
        {
            get { return this.bindingWindowsDispatcher; }
            set
            {
                this.bindingWindowsDispatcher = value;
                // The instance current at this moment gets the dispatcher. If SS2kEmuParams is
                // replaced later, the new instance has none until this setter runs again.
                if (SS2kEmuParams != null)
                {
                    this.SS2kEmuParams.BindingWindowsDispatcher = this.bindingWindowsDispatcher;
                }
            }
        }
        public List<SiType> AttachmentTypes
        {
            get { return Source.AttachmentTypes; }
            set { Source.AttachmentTypes = value; }
        }
        public SiType AttachmentType
        {
            get
            {
                int typeNum = Source.AttachmentTypeNum;
                // Returns null when no entry has this Num. SingleOrDefault throws
                // InvalidOperationException when two entries share it.
                return AttachmentTypes.SingleOrDefault(t => t.Num == typeNum);
            }
            set
            {
                // A null selection is ignored: Source is unchanged, no notice is raised and the AF
                // results are kept.
                if (null != value)
                {
                    Source.AttachmentTypeNum = value.Num;
                    OnPropertyChanged("AttachmentType");
                    AFResultClear();
                }
            }
        }
        /// <summary>
        /// Raises AttachmentType as well, so anything bound to the selected object refreshes.
        /// Unlike the AttachmentType setter, this one does not clear AF results.
        /// </summary>
        public int AttachmentTypeNum
        {
            get { return Source.AttachmentTypeNum; }
            set
            {
                Source.AttachmentTypeNum = value;
                OnPropertyChanged("AttachmentTypeNum");
                OnPropertyChanged("AttachmentType");
            }
        }
        public List<SiType> AdditionalAttachmentTypes
        {
            get { return Source.AdditionalAttachmentTypes; }
            set { Source.AdditionalAttachmentTypes = value; }
        }
        public SiType AdditionalAttachmentType
        {
            get
            {
                int typeNum = Source.AdditionalAttachmentTypeNum;
                return AdditionalAttachmentTypes.SingleOrDefault(t => t.Num == typeNum);
            }
            set
            {
                if (null != value)
                {
                    Source.AdditionalAttachmentTypeNum = value.Num;
                    OnPropertyChanged("AdditionalAttachmentType");
                    AFResultClear();
                }
            }
        }
        public double SIOffset
        {
            get { return Source.SIOffset; }
            set
            {
                Source.SIOffset = value;
                OnPropertyChanged("SIOffset");
            }
        }
        public int SITblType
        {
            get { return Source.SITblType; }
            set
            {
                Source.SITblType = value;
                OnPropertyChanged("SITblType");
            }
        }
        public List<LaserState> LaserState
        {
            get { return Source.LaserStates; }
            set { Source.LaserStates = value; }
        }
        /// <summary>
        /// Like AttachmentTypeNum, it notifies both names and keeps the AF results.
        /// </summary>
        public int AdditionalAttachmentTypeNum
        {
            get { return Source.AdditionalAttachmentTypeNum; }
            set
            {
                Source.AdditionalAttachmentTypeNum = value;
                OnPropertyChanged("AdditionalAttachmentTypeNum");
                OnPropertyChanged("AdditionalAttachmentType");
            }
        }
        public string StagePositionStrX
        {
            get { return Source.StagePositionStrX; }
            set
            {
                Source.StagePositionStrX = value;
                OnPropertyChanged("StagePositionStrX");
            }
        }
        public string StagePositionStrY
        {
            get { return Source.StagePositionStrY; }
            set
            {
                Source.StagePositionStrY = value;
                OnPropertyChanged("StagePositionStrY");
            }
        }
        /// <summary>
        /// The setter is private, so the value changes only through ZMMove and ZMMoveRel, and each
        /// change raises one notice.
        /// </summary>
        public int ZPosition_pulse
        {
            get { return Source.ZPosition_pulse; }
            private set { Source.ZPosition_pulse = value; OnPropertyChanged("ZPosition_pulse"); }
        }
        public void ZMMove(string prm)
        {
            // Int32.Parse throws FormatException or OverflowException on bad text, and the
            // position is then left unchanged.
            int n = Int32.Parse(prm);
            ZPosition_pulse = n;
        }
        public void ZMMoveRel(string prm)
        {
            int n = Int32.Parse(prm);
            // This is a relative move: at 100, the text "-30" gives 70. The getter and setter each
            // run once.
            ZPosition_pulse += n;
        }

        /// <summary>
        /// The stage and Z setters below, along with ReturnsError and ErrorCode, raise no change
        /// notice.
        /// </summary>
        public int StagePositionXPos
        {
            get { return Source.StagePositionXPos; }
            set
            {
                Source.StagePositionXPos = value;
            }
        }
        public int StagePositionYPos
        {
            get { return Source.StagePositionYPos; }
            set
            {
                Source.StagePositionYPos = value;
            }
        }
        public int ZPosition
        {
            get { return Source.ZPosition; }
            set
            {
                Source.ZPosition = value;
            }
        }
        public int MSRevolverPos
        {
            get { return Source.MSRevolverPos; }
            set
            {
                Source.MSRevolverPos = value;
                OnPropertyChanged("MSRevolverPos");
                AFResultClear();
            }
        }
        public bool ReturnsError
        {
            get { return Source.ReturnsError; }
            set
            {
                Source.ReturnsError = value;
            }
        }
        public int ErrorCode
        {
            get { return Source.ErrorCode; }
            set
            {
                Source.ErrorCode = value;
            }
        }
        /// <summary>
        /// The setter replaces the collection. The AddAF methods and AFResultClear work on
        /// whichever collection is current.
        /// </summary>
        public ObservableCollection<AFRes> AfResults
        {
            get { return afRess; }
            set { afRess = value; OnPropertyChanged("AfResults"); }
        }
        public void AddAFPos(int peakNum, int pos)
        {
            Action<int, int> a = AddAFPos_;
            // Invoke is synchronous, so the caller waits until the UI thread has updated the
            // collection. As with OnPropertyChanged, a port with no editor window (no dispatcher)
            // records nothing, and the AF query is still answered.
            BindingWindowsDispatcher?.Invoke(a, peakNum, pos);
        }
        /// <summary>
        /// Runs on the dispatcher thread. IndexOf finds an entry through AFRes equality (Equals).
        /// On a match, only Pulse is overwritten and the stored Intensity stays. Otherwise a new
        /// entry is added whose Intensity is the default.
        /// </summary>
        public void AddAFPos_(int peakNum, int pos)
        {
            AFRes result = new AFRes()
            {
                PeakNum = peakNum,
                Pulse = pos,
            };
            int index = afRess.IndexOf(result);
            if (index >= 0)
            {
                afRess[index].Pulse = result.Pulse;
                return;
            }
            afRess.Add(result);
        }
        public void AddAFInt(int peakNum, int intensity)
        {
            Action<int, int> a = AddAFInt_;
            BindingWindowsDispatcher?.Invoke(a, peakNum, intensity);
        }
        /// <summary>
        /// Same lookup as AddAFPos_. A match gets only its Intensity updated, and a new entry keeps
        /// the default Pulse.
        /// </summary>
        public void AddAFInt_(int peakNum, int intensity)
        {
            AFRes result = new AFRes()
            {
                PeakNum = peakNum,
                Intensity = intensity
            };
            int index = afRess.IndexOf(result);
            if (index >= 0)
            {
                afRess[index].Intensity = result.Intensity;
                return;
            }
            afRess.Add(result);
        }
        public void AddAFPeak(int peakNum, int pos, int intensity)
        {
            Action<int, int, int> a = AddAFPeak_;
            BindingWindowsDispatcher?.Invoke(a, peakNum, pos, intensity);
        }
        /// <summary>
        /// Same lookup again, but both Pulse and Intensity are written to a matching entry.
        /// </summary>
        public void AddAFPeak_(int peaknum, int pos, int intensity)
        {
            AFRes result = new AFRes()
            {
                PeakNum = peaknum,
                Pulse = pos,
                Intensity = intensity
            };
            int index = afRess.IndexOf(result);
            if (index >= 0)
            {
                afRess[index].Pulse = result.Pulse;
                afRess[index].Intensity = result.Intensity;
                return;
            }
            afRess.Add(result);
        }
        /// <summary>
        /// Called after AttachmentType, AdditionalAttachmentType or MSRevolverPos changes.
        /// </summary>
        private void AFResultClear()
        {
            Action a = () =>
            {
                afRess.Clear();
                // Clear already raises the collection's own reset event. The AfResults notice also
                // refreshes bindings to the property itself.
                this.OnPropertyChanged("AfResults");
                return;
            };
            // As with the AF results it clears, a port with no editor window (no dispatcher) has
            // none to clear, and the AttachmentType, AdditionalAttachmentType and MSRevolverPos
            // writes are still answered.
            BindingWindowsDispatcher?.Invoke(a);
        }
        public decimal Co2Concentration_pct
        {
            get { return Source.Co2Concentration_pct; }
            set
            {
                Source.Co2Concentration_pct = value;
                this.OnPropertyChanged("Co2Concentration_pct");
            }
        }
        public IndicatorColor IndicatorColor
        {
            get { return Source.IndicatorColor; }
            set
            {
                Source.IndicatorColor = value;
                OnPropertyChanged("IndicatorColor");
            }
        }

        public IndicatorPattern IndicatorPattern
        {
            get { return Source.IndicatorPattern; }
            set
            {
                Source.IndicatorPattern = value;
                OnPropertyChanged("IndicatorPattern");
            }
        }
        public List<CmdResAct> Commands
        {
            get { return Source.Commands; }
            set
            {
                Source.Commands = value;
                OnPropertyChanged("Commands");
            }
        }
        /// <summary>
        /// Reads and writes the dictionary held by Source.
        /// </summary>
        public Dictionary<string, ICmdResAct> CommandDictionary
        {
            get { return Source.CommandDictionary; }
            private set { Source.CommandDictionary = value; }
        }
        /// <summary>
        /// Invoke blocks the caller until the handlers have run on the dispatcher thread. When no
        /// dispatcher is set, nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string prmName)
        {
            Action<string> shootPropChanged = (name) =>
            {
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            };
            this.BindingWindowsDispatcher?.Invoke(shootPropChanged, prmName);
        }
        /// <summary>
        /// Passes the list to Source.RegisterCommands unchanged.
        /// </summary>
        internal void RegisterCommands(List<CmdResAct> cmdResActList)
        {
            Source.RegisterCommands(cmdResActList);
        }

        /// <summary>
        /// Replacing these changes the peak values handed out from then on. Results already in
        /// AfResults are untouched.
        /// </summary>
        public Func<int, int> GetAFPeakPosition { get => getAFPeakPosition; set => getAFPeakPosition = value; }
        public Func<int, int> GetAFPeakIntensity { get => getAFPeakIntensity; set => getAFPeakIntensity = value; }
    }
}
