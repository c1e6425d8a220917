using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Runs the measurement jobs of a target search protocol one after another on a worker
    /// thread: each job's protocol (for a pre-measured job, updated from the previous job's
    /// analysis by AnalyzedLocationController) is loaded through the load command and recorded
    /// through the start command, whose Execute returns when the recording has ended. Pause and
    /// stop are passed on to the running recording through their commands and take effect between
    /// jobs. Written from its caller (TargetSearchProvider); no part holds it.
    /// </summary>
    public class TargetSearchController
    {
        private const string Status_Sequential_Measurement = "Sequential Measurement";

        /// <summary>
        /// Start moves Idle to Running, and Pause moves Running to WaitingForPause. Run turns
        /// WaitingForPause into Paused between jobs. Resume goes back to Running, Stop moves any
        /// non-idle state to WaitingForStop, and Run's finally always returns to Idle.
        /// </summary>
        private enum EState
        {
            Idle,
            Running,
            WaitingForPause,
            Paused,
            WaitingForStop,
        }

        /// <summary>
        /// Guards state and is also the monitor that a paused run waits on; every change that can
        /// end a wait pulses it.
        /// </summary>
        private readonly object sync = new object();
        private readonly AnalyzedLocationController locationController = new AnalyzedLocationController();
        private EState state = EState.Idle;
        private ILoadMeasurementProtocol loadCommand;
        private Action<string, string, string> updateSaveFolder;
        private IStartRecordingCommand startCommand;
        private ICommand pauseCommand;
        private ICommand stopCommand;

        public event Action<string> BeginSequentialMeasurementEvent = status => { };

        public event Action EndSequentialMeasurementEvent = () => { };

        /// <summary>The argument asks the receiver to wait until the instrument has settled.</summary>
        public event Action<bool> PausedSequentialMeasurementEvent = isCheckMeasurement => { };

        public event Action<bool, int, int, string, string, bool?> ProgressChangeEvent = (isForceUpdate, completedJob, maxJobCount, status, subStatus, jobMessageVisibility) => { };

        public bool IsIdle { get { return this.State == EState.Idle; } }

        public bool IsRunning { get { return this.State == EState.Running; } }

        public bool IsWaitingForPause { get { return this.State == EState.WaitingForPause; } }

        public bool IsPaused { get { return this.State == EState.Paused; } }

        public bool IsWaitingForStop { get { return this.State == EState.WaitingForStop; } }

        /// <summary>Outcome of the last run; IsCompleted when every job was recorded.</summary>
        public TargetSearchCommandResult ResultAtLast { get; } = new TargetSearchCommandResult();

        public EMeasurementStatus MeasurementStatus
        {
            get { return AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status; }
        }

        /// <summary>Set while a job's recording (with its post-processing) runs.</summary>
        public bool IsRunningPostprocess { get; private set; }

        /// <summary>Measurement folders recorded by the last run, in job order.</summary>
        public List<string> LastMeasurementFolderList { get; } = new List<string>();

        private EState State
        {
            get { lock (this.sync) { return this.state; } }
        }

        /// <summary>
        /// updateSaveFolder is kept with the commands; the run itself records into the folders the
        /// loaded protocols give.
        /// </summary>
        public void Initialize(ILoadMeasurementProtocol loadCommand, Action<string, string, string> updateSaveFolder, IStartRecordingCommand startCommand, ICommand pauseCommand, ICommand stopCommand)
        {
            this.loadCommand = loadCommand;
            this.updateSaveFolder = updateSaveFolder;
            this.startCommand = startCommand;
            this.pauseCommand = pauseCommand;
            this.stopCommand = stopCommand;
        }

        /// <summary>Starts a run of the provider's jobs when idle.</summary>
        public void Start(TargetSearchProtocolProvider protocolProvider)
        {
            // Checking and setting the state under one lock lets only one of two concurrent Start
            // calls see Idle and launch a thread.
            lock (this.sync)
            {
                if (this.state != EState.Idle)
                {
                    return;
                }
                this.state = EState.Running;
            }
            // Cleared after the state has left Idle, so another Start cannot clear them while this
            // run is writing them.
            this.ResultAtLast.Reset();
            this.LastMeasurementFolderList.Clear();
            // Keeps the order of the setting list and skips settings with no entry in the
            // dictionary; the list is taken before the thread starts.
            var jobs = protocolProvider.Source.MeasurementJobSettingList
                .Where(setting => protocolProvider.MeasurementJobItemsDic.ContainsKey(setting))
                .Select(setting => protocolProvider.MeasurementJobItemsDic[setting])
                .ToList();
            new Thread(() => this.Run(jobs)) { IsBackground = true, Name = nameof(TargetSearchController) }.Start();
        }

        public void Pause()
        {
            lock (this.sync)
            {
                if (this.state != EState.Running)
                {
                    return;
                }
                // Pause is honoured only while Running. The state changes first and the
                // recording's pause command runs outside the lock.
                this.state = EState.WaitingForPause;
            }
            ExecuteIfPossible(this.pauseCommand);
        }

        public void Resume()
        {
            lock (this.sync)
            {
                // Resuming from WaitingForPause cancels a pause that Run has not yet reached.
                if (this.state == EState.Paused || this.state == EState.WaitingForPause)
                {
                    this.state = EState.Running;
                    Monitor.PulseAll(this.sync);
                }
            }
        }

        public void Stop()
        {
            lock (this.sync)
            {
                if (this.state == EState.Idle)
                {
                    return;
                }
                // Stop also applies while Paused; the pulse wakes WaitWhilePaused, which then
                // returns false.
                this.state = EState.WaitingForStop;
                Monitor.PulseAll(this.sync);
            }
            ExecuteIfPossible(this.stopCommand);
        }

        /// <summary>
        /// Loads the attachment and the sample container that the job's measurement target names.
        /// </summary>
        public AttachmentProvider GetAttachmentProvider(MeasurementJobItems jobItems, out SampleContainer container)
        {
            var target = jobItems.MeasurementProtocol.MeasurementTarget;
            var attachmentProvider = new AttachmentProvider();
            var attachmentPath = MeasurementJobSetting.GetPath(target?.AttachmentPath);
            var additionalAttachmentPath = MeasurementJobSetting.GetPath(target?.AdditionalAttachmentPath);
            attachmentProvider.SetAttachment(
                attachmentPath == null ? null : Attachment.Load(attachmentPath),
                additionalAttachmentPath == null ? null : AdditionalAttachment.Load(additionalAttachmentPath));
            var protocolFolder = jobItems.MeasurementProtocolPath == null ? null : System.IO.Path.GetDirectoryName(jobItems.MeasurementProtocolPath);
            // With no target or no protocol path, null is passed on as the container path or
            // folder.
            container = AppModel.CurrentInstance.EquipmentProvider.ContainersInformation.GetSampleContainer(target?.ContainerPath, protocolFolder);
            return attachmentProvider;
        }

        private void Run(List<MeasurementJobItems> jobs)
        {
            this.BeginSequentialMeasurementEvent(Status_Sequential_Measurement);
            // When the recording reports ExitRecording, the run stops after the current job
            // instead of starting the next one.
            Action exitRecording = () => this.Stop();
            var recordCommand = this.startCommand;
            bool isCompleted = true;
            try
            {
                recordCommand.ExitRecording += exitRecording;
                for (int i = 0; i < jobs.Count; i++)
                {
                    // Pause and stop are checked only here, between jobs, and never inside a
                    // recording.
                    if (!this.WaitWhilePaused())
                    {
                        isCompleted = false;
                        break;
                    }

                    var job = jobs[i];
                    this.ProgressChangeEvent(true, i, jobs.Count, Status_Sequential_Measurement, System.IO.Path.GetFileName(job.MeasurementProtocolPath), true);
                    if (!this.RunJob(job))
                    {
                        isCompleted = false;
                        break;
                    }
                }
                // A stop that arrives during the last job still lets RunJob return true. This
                // state check keeps such a run from counting as completed.
                this.ResultAtLast.IsCompleted = isCompleted && this.State != EState.WaitingForStop;
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException { Information = "Sequential measurement failed.", InnerException = ex });
                this.ResultAtLast.UpdateResult(CommandResultType.Error, ex.Message);
            }
            finally
            {
                // If startCommand is null, the += above throws into the catch, and this check
                // keeps the finally from throwing again.
                if (recordCommand != null)
                {
                    recordCommand.ExitRecording -= exitRecording;
                }
                this.IsRunningPostprocess = false;
                // Returns to Idle before the end events, so a handler can call Start again. This
                // applies after a stop, a failure or completion.
                lock (this.sync)
                {
                    this.state = EState.Idle;
                }
                // Always reports every job as done and hides the job message, even when the run
                // stopped or failed.
                this.ProgressChangeEvent(true, jobs.Count, jobs.Count, Status_Sequential_Measurement, string.Empty, false);
                this.EndSequentialMeasurementEvent();
            }
        }

        /// <summary>Records one job; false ends the run.</summary>
        private bool RunJob(MeasurementJobItems job)
        {
            // Clears the previous run's recording items so a failed job does not keep stale
            // results.
            job.RecordingItems.Reset();
            // The protocol is updated from analysis only when a previous job exists and its mode
            // is AnalyzedArea; otherwise the job's own protocol is used.
            var protocol = job.PreviousMeasurementJobItems != null && job.Setting.UpdateProtocolOption.Mode == ProtocolUpdateMode.AnalyzedArea
                ? this.locationController.UpdateAcquisitionSetting(job)
                : job.MeasurementProtocol;

            this.loadCommand.LoadMeasurementProtocolFromInstance(protocol, true, false);
            var loadResult = this.loadCommand.LoadMeasurementProtocolResultAtLast;
            // A null load result counts as success.
            if (loadResult != null && !loadResult.IsSuccess)
            {
                this.ResultAtLast.UpdateResult(loadResult, false);
                return false;
            }

            this.startCommand.ResetCommandResult();
            this.IsRunningPostprocess = true;
            try
            {
                // Returns only when the recording and its post-processing have ended; the finally
                // clears the flag even if it throws.
                this.startCommand.Execute(null);
            }
            finally
            {
                this.IsRunningPostprocess = false;
            }

            var recordResult = this.startCommand.ResultAtLast;
            var folder = AppModel.CurrentInstance?.Experiment?.CurrentMeasurement?.LastMeasurementFolderPath;
            job.RecordingItems.MeasurementProtocol = protocol;
            job.RecordingItems.MeasurementFolder = folder;
            if (recordResult != null)
            {
                job.RecordingItems.Result.UpdateResult(recordResult);
            }
            // Added even when the folder is null, so the list keeps one entry per recorded job in
            // job order.
            this.LastMeasurementFolderList.Add(folder);

            // A null record result counts as success.
            if (recordResult != null && !recordResult.IsSuccess)
            {
                this.ResultAtLast.UpdateResult(recordResult, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enters Paused when a pause was asked and waits for Resume or Stop; false when the run is
        /// to stop.
        /// </summary>
        private bool WaitWhilePaused()
        {
            bool raisePaused = false;
            lock (this.sync)
            {
                if (this.state == EState.WaitingForPause)
                {
                    this.state = EState.Paused;
                    raisePaused = true;
                }
            }
            // Raised outside the lock, so handlers do not run while the lock is held.
            if (raisePaused)
            {
                this.PausedSequentialMeasurementEvent(true);
            }
            lock (this.sync)
            {
                // The loop re-checks the state after each wake, since a pulse does not guarantee
                // the pause has ended.
                while (this.state == EState.Paused)
                {
                    Monitor.Wait(this.sync);
                }
                return this.state != EState.WaitingForStop;
            }
        }

        private static void ExecuteIfPossible(ICommand command)
        {
            // A command that cannot execute is skipped without notice.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
