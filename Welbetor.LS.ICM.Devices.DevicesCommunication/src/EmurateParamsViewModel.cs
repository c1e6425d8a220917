using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// View model over an EmurateParams instance for the emulator of the "Emulater" port. Members
    /// read and write Source directly; change notifications are marshalled to
    /// BindingWindowsDispatcher and dropped while no editor window is bound.
    /// </summary>
    public class EmurateParamsViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged, IEmurateParamsViewModelAccessable
    {
        /// <summary>
        /// Starts unsignalled. Because it is auto-reset, each Set releases one waiting thread and
        /// then resets itself. If no thread is waiting, the signal stays until the next wait
        /// consumes it.
        /// </summary>
        private AutoResetEvent are = new AutoResetEvent(false);
        private ObservableCollection<AFRes> afRess = new ObservableCollection<AFRes>();

        /// <summary>
        /// Starting with a no-op handler keeps the event from being null. Listing
        /// INotifyPropertyChanged again maps the interface to this event rather than the hidden
        /// base event, so bindings subscribe here.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged =
            new System.ComponentModel.PropertyChangedEventHandler((sender, args) => { return; });

        /// <summary>
        /// Default autofocus callbacks return the result pulse and intensity set in Source.
        /// </summary>
        private Func<int, int> getAFPeakPosition;
        private Func<int, int> getAFPeakIntensity;

        /// <summary>
        /// emurateParams must not be null, because every wrapper property and both default
        /// callbacks read through Source.
        /// </summary>
        public EmurateParamsViewModel(EmurateParams emurateParams)
        {
            this.Source = emurateParams;
            // The lambdas read Source when they are called, so assigning a new Source later
            // changes the values they return.
            getAFPeakPosition = (peakNum) => this.Source.AFResultPulse;
            getAFPeakIntensity = (peakNum) => this.Source.AFResultIntensity;
        }

        public EmurateParams Source { get; set; }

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

        public bool IsDoorOpened
        {
            get { return Source.IsDoorOpened; }
            set { Source.IsDoorOpened = value; OnPropertyChanged("IsDoorOpened"); }
        }

        public bool IsDisConnected
        {
            get { return Source.IsDisConnected; }
            set
            {
                Source.IsDisConnected = value;
                // Only a transition to connected releases a reply held back by the port.
                if (!value)
                {
                    DisConnectionClearEvent.Set();
                }
                OnPropertyChanged("IsDisConnected");
            }
        }

        /// <summary>
        /// If this event is replaced, threads already waiting on the old instance are not released
        /// by later Sets, since Set then signals the new instance.
        /// </summary>
        public AutoResetEvent DisConnectionClearEvent
        {
            get { return are; }
            set { are = value; }
        }

        /// <summary>
        /// Stays null until an editor window assigns it. While it is null, property notifications
        /// are dropped and AF result updates run on the calling thread.
        /// </summary>
        public Dispatcher BindingWindowsDispatcher { get; set; }

        public int SITypeNum
        {
            get { return Source.SITypeNum; }
            set { Source.SITypeNum = value; OnPropertyChanged("SITypeNum"); }
        }

        public List<SiType> SiTypes
        {
            get { return Source.SiTypes; }
            set { Source.SiTypes = value; OnPropertyChanged("SiTypes"); }
        }

        public double SIOffset
        {
            get { return Source.SIOffset; }
            set { Source.SIOffset = value; OnPropertyChanged("SIOffset"); }
        }

        public int SITblType
        {
            get { return Source.SITblType; }
            set { Source.SITblType = value; OnPropertyChanged("SITblType"); }
        }

        public string StagePositionStrX
        {
            get { return Source.StagePositionStrX; }
            set { Source.StagePositionStrX = value; OnPropertyChanged("StagePositionStrX"); }
        }

        public string StagePositionStrY
        {
            get { return Source.StagePositionStrY; }
            set { Source.StagePositionStrY = value; OnPropertyChanged("StagePositionStrY"); }
        }

        public int ZPosition_pulse
        {
            get { return Source.ZPosition_pulse; }
            set { Source.ZPosition_pulse = value; OnPropertyChanged("ZPosition_pulse"); }
        }

        public void ZMMove(string prm)
        {
            Source.ZMMove(prm);
            // The move changes the pulse inside Source, so the notification for the bound Z value
            // is raised here by hand.
            OnPropertyChanged("ZPosition_pulse");
        }

        public void ZMMoveRel(string prm)
        {
            Source.ZMMoveRel(prm);
            OnPropertyChanged("ZPosition_pulse");
        }

        public int MSRevolverPos
        {
            get { return Source.MSRevolverPos; }
            set { Source.MSRevolverPos = value; OnPropertyChanged("MSRevolverPos"); }
        }

        public float WaterLevel_mv
        {
            get { return Source.WaterLevel_mv; }
            set { Source.WaterLevel_mv = value; OnPropertyChanged("WaterLevel_mv"); }
        }

        public decimal Co2Concentration_pct
        {
            get { return Source.Co2Concentration_pct; }
            set { Source.Co2Concentration_pct = value; OnPropertyChanged("Co2Concentration_pct"); }
        }

        /// <summary>
        /// Returns the same instance every time. This class changes its contents only in AddAFPos
        /// and AddAFInt.
        /// </summary>
        public ObservableCollection<AFRes> AfResults
        {
            get { return afRess; }
        }

        /// <summary>
        /// Records the pulse of an autofocus peak; an existing entry of the same peak keeps its
        /// intensity.
        /// </summary>
        public void AddAFPos(int peakNum, int pos)
        {
            RunOnDispatcher(() =>
            {
                var result = new AFRes() { PeakNum = peakNum, Pulse = pos };
                // IndexOf uses AFRes equality to find an existing entry. The probe object carries
                // only PeakNum and one of the two values.
                int index = afRess.IndexOf(result);
                if (index >= 0)
                {
                    afRess[index].Pulse = pos;
                    return;
                }
                afRess.Add(result);
            });
        }

        /// <summary>
        /// Records the intensity of an autofocus peak; an existing entry of the same peak keeps its
        /// pulse.
        /// </summary>
        public void AddAFInt(int peakNum, int intensity)
        {
            RunOnDispatcher(() =>
            {
                var result = new AFRes() { PeakNum = peakNum, Intensity = intensity };
                int index = afRess.IndexOf(result);
                if (index >= 0)
                {
                    afRess[index].Intensity = intensity;
                    return;
                }
                afRess.Add(result);
            });
        }

        /// <summary>
        /// Assigning either callback replaces the default set in the constructor, which reads the
        /// result values from Source.
        /// </summary>
        public Func<int, int> GetAFPeakPosition { get => getAFPeakPosition; set => getAFPeakPosition = value; }
        public Func<int, int> GetAFPeakIntensity { get => getAFPeakIntensity; set => getAFPeakIntensity = value; }

        public List<CmdResAct> Commands
        {
            get { return Source.Commands; }
            set { Source.Commands = value; OnPropertyChanged("Commands"); }
        }

        public Dictionary<string, ICmdResAct> CommandDictionary
        {
            get { return Source.CommandDictionary; }
        }

        /// <summary>
        /// Registration goes straight to Source, and no change notification is raised for Commands.
        /// </summary>
        internal void RegisterCommands(List<CmdResAct> cmdResActList)
        {
            Source.RegisterCommands(cmdResActList);
        }

        /// <summary>
        /// Runs on the editor's dispatcher; without an editor window the action runs at once.
        /// </summary>
        private void RunOnDispatcher(Action action)
        {
            if (this.BindingWindowsDispatcher == null)
            {
                action();
                return;
            }
            // Invoke is synchronous, so the caller blocks until the dispatcher thread has run the
            // action. Called from that thread, it runs at once.
            this.BindingWindowsDispatcher.Invoke(action);
        }

        private void OnPropertyChanged(string prmName)
        {
            // The handler is wrapped in a delegate so it runs on the dispatcher thread that owns
            // the bound controls.
            Action<string> shootPropChanged = (name) =>
            {
                // Since the event starts with a no-op handler, the null check matters only if
                // every handler has been removed.
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            };
            // With no dispatcher the null-conditional skips the call. The change is then lost
            // rather than raised on a worker thread.
            this.BindingWindowsDispatcher?.Invoke(shootPropChanged, prmName);
        }
    }
}
