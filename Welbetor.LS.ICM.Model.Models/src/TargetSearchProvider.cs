/*
 * Wraps a TargetSearchController and a TargetSearchProtocolProvider, relays the controller's
 * sequential-measurement events to its own subscribers, and exposes the controller's state flags.
 * Start begins a run with the current protocol provider when idle, or resumes when paused. The
 * pause relay can block the thread that raises it, polling every 100 ms until measurement and
 * post-processing have finished, and only then announces the pause. Attachment lookup and the last
 * measurement folders are passed through to the controller.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Threading;
    using global::System.Windows.Input;

    using Welbetor.LS.ICM.FrameWorkService;
    using Welbetor.LS.ICM.Models.ModelData.Primitive;
    using Welbetor.LS.ICM.Util;

    public class TargetSearchProvider
    {
        /// <summary>
        /// Each event starts with an empty handler so the relays below can raise it without a null
        /// check.
        /// </summary>
        public event Action<string> BeginSequentialMeasurementEvent = status => { };

        public event Action EndSequentialMeasurementEvent = () => { };

        public event Action PausedSequentialMeasurementEvent = () => { };

        public event Action<bool, int, int, string, string, bool?> ProgressChangeEvent = (isForceUpdate, completedJob, maxJobCount, status, subStatus, jobMessageVisibility) => { };

        private TargetSearchController controller = new TargetSearchController();
        /// <summary>
        /// The ProtocolProvider setter can replace this instance; Start passes whichever instance
        /// is current at that moment.
        /// </summary>
        private TargetSearchProtocolProvider protocolProvider = new TargetSearchProtocolProvider();

        public TargetSearchProvider()
        {
            controller.BeginSequentialMeasurementEvent += OnBeginSequentialMeasurementEvent;
            controller.EndSequentialMeasurementEvent += OnEndSequentialMeasurementEvent;
            controller.PausedSequentialMeasurementEvent += OnPausedSequentialMeasurementEvent;
            controller.ProgressChangeEvent += OnProgressChangeEvent;
        }

        ~TargetSearchProvider()
        {
            controller.BeginSequentialMeasurementEvent -= OnBeginSequentialMeasurementEvent;
            controller.EndSequentialMeasurementEvent -= OnEndSequentialMeasurementEvent;
            controller.PausedSequentialMeasurementEvent -= OnPausedSequentialMeasurementEvent;
            controller.ProgressChangeEvent -= OnProgressChangeEvent;
        }

        public TargetSearchProtocolProvider ProtocolProvider
        {
            get { return this.protocolProvider; }
            set { this.protocolProvider = value; }
        }

        /// <summary>
        /// These flags read the controller on every access and are not cached.
        /// </summary>
        public bool IsIdle { get { return this.controller.IsIdle; } }

        public bool IsRunning { get { return this.controller.IsRunning; } }

        public bool IsWaitingForPause { get { return this.controller.IsWaitingForPause; } }

        public bool IsPaused { get { return this.controller.IsPaused; } }

        public bool IsWaitingForStop { get { return this.controller.IsWaitingForStop; } }

        public TargetSearchCommandResult ResultAtLast { get { return this.controller.ResultAtLast; } }

        public void Initialize(ILoadMeasurementProtocol loadCommand, Action<string, string, string> updateSaveFolde, IStartRecordingCommand startCommand, ICommand pauseCommand, ICommand stopCommand)
        {
            this.controller.Initialize(loadCommand, updateSaveFolde, startCommand, pauseCommand, stopCommand);
        }

        /// <summary>
        /// A call made while running or waiting for a pause or stop does nothing.
        /// </summary>
        public void Start()
        {
            if (this.IsIdle)
            {
                Provider.Current.WriteTraceLog("Start Sequential Measurement");
                this.controller.Start(this.protocolProvider);
            }
            else if (this.IsPaused)
            {
                Provider.Current.WriteLog(new TraceLog { ClassName = this.GetType().ToString(), MethodName = "Resume", Information = "" });
                this.controller.Resume();
            }
        }

        /// <summary>
        /// Pause and Stop are forwarded regardless of state; the controller decides whether they
        /// apply.
        /// </summary>
        public void Pause()
        {
            Provider.Current.WriteTraceLog("Pause Sequential Measurement");
            this.controller.Pause();
        }

        public void Stop()
        {
            Provider.Current.WriteTraceLog("Stop Sequential Measurement");
            this.controller.Stop();
        }

        private void OnBeginSequentialMeasurementEvent(string status)
        {
            this.BeginSequentialMeasurementEvent(status);
        }

        private void OnEndSequentialMeasurementEvent()
        {
            this.EndSequentialMeasurementEvent();
        }

        /// <summary>
        /// When isCheckMeasurement is true, this sleeps in 100 ms steps on the raising thread, with
        /// no time limit, until the status is Paused, RecordingIdle or Idle and no post-process is
        /// running; only then is the pause raised.
        /// </summary>
        private void OnPausedSequentialMeasurementEvent(bool isCheckMeasurement)
        {
            if (isCheckMeasurement == true)
            {
                bool isMeasuring;
                do
                {
                    Thread.Sleep(100);
                    EMeasurementStatus measurementStatus = this.controller.MeasurementStatus;
                    isMeasuring = measurementStatus != EMeasurementStatus.Paused &&
                                  measurementStatus != EMeasurementStatus.RecordingIdle &&
                                  measurementStatus != EMeasurementStatus.Idle;
                }
                while (isMeasuring || this.controller.IsRunningPostprocess == true);
            }

            this.PausedSequentialMeasurementEvent();
        }

        private void OnProgressChangeEvent(bool isForceUpdate, int completedJob, int maxJobCount, string status, string subStatus, bool? jobMessageVisibility)
        {
            this.ProgressChangeEvent(isForceUpdate, completedJob, maxJobCount, status, subStatus, jobMessageVisibility);
        }

        /// <summary>
        /// Returns null with a null container when the job has no measurement protocol or the
        /// controller throws; the exception is logged, not rethrown, and a null jobItems ends the
        /// same way because the access sits inside the try.
        /// </summary>
        public AttachmentProvider GetAttachmentProvider(MeasurementJobItems jobItems, out Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer container)
        {
            AttachmentProvider attachmentProvider = null;
            container = null;

            try
            {
                if (jobItems.MeasurementProtocol != null)
                {
                    attachmentProvider = this.controller.GetAttachmentProvider(jobItems, out container);
                }
            }
            catch (Exception e)
            {
                Provider.Current.WriteTraceLog(string.Format("Load SampleContainer Error: {0}", e));
            }

            return attachmentProvider;
        }

        /// <summary>
        /// Folders "A" and "B" with the default separator give "A;B"; an empty list gives an empty
        /// string.
        /// </summary>
        public string GetLastMeasurementFolderPath(string separator = ";")
        {
            return string.Join(separator, this.controller.LastMeasurementFolderList);
        }
    }
}
