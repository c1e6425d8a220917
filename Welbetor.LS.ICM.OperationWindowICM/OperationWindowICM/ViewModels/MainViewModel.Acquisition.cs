using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker.R104;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The imaging jobs of the main window: snap and live view of the selected channel, the
    /// measurement of the current protocol time point by time point, and its on-line analysis.
    /// </summary>
    public partial class MainViewModel
    {
        private RelayCommand snapCommand;
        private RelayCommand liveCommand;
        private RelayCommand startMeasurementCommand;
        private RelayCommand stopMeasurementCommand;
        private readonly MeasurementResultsWriter resultsWriter = new MeasurementResultsWriter();
        private bool isLive;

        private ImageAcquisition ImageAcquisition
        {
            get { return this.MainCommands.ImageAcquisition; }
        }

        public bool IsLive
        {
            get { return this.isLive; }
            private set { this.isLive = value; this.RaisePropertyChanged(nameof(IsLive)); }
        }

        /// <summary>The live acquisition running in the background, until the live command stops it.</summary>
        public Task LiveTask { get; private set; }

        /// <summary>The worker of the running measurement (TimeLapseWorker; LiveRecordingWorker for the fast time-lapse).</summary>
        public IRecordable Recorder { get; private set; }

        private bool CanAcquire()
        {
            return this.IsConnected && !this.IsLive && this.Recorder == null;
        }

        /// <summary>One image of the selected channel at the centre of the Z range, at the current field.</summary>
        public RelayCommand SnapCommand
        {
            get
            {
                return this.snapCommand ?? (this.snapCommand = new RelayCommand(() =>
                {
                    this.ChangeToProtocolLens();
                    this.ImageAcquisition.ResetSequentialAcquisitionSetting();
                    this.MakeSnapList().Exec();
                    this.ImageAcquisition.WaitTaskCompletion();
                }, this.CanAcquire));
            }
        }

        /// <summary>
        /// Starts the live acquisition of the selected channel, or stops the running one: the camera
        /// runs on while the next acquisition is allowed.
        /// </summary>
        public RelayCommand LiveCommand
        {
            get
            {
                return this.liveCommand ?? (this.liveCommand = new RelayCommand(() =>
                {
                    if (this.IsLive)
                    {
                        this.IsLive = false;
                        return;
                    }
                    this.ChangeToProtocolLens();
                    var acquisition = this.ImageAcquisition;
                    acquisition.ResetSequentialAcquisitionSetting();
                    acquisition.AcquisitionMode = EAcquisitionMode.Live;
                    acquisition.CanNextAcquisitionExecuteFunc = beforeAcquisition => this.IsLive;
                    var list = this.MakeSnapList();
                    this.IsLive = true;
                    this.LiveTask = Task.Run(() =>
                    {
                        try
                        {
                            list.Exec();
                            acquisition.WaitTaskCompletion();
                        }
                        finally
                        {
                            acquisition.ResetSequentialAcquisitionSetting();
                            this.IsLive = false;
                        }
                    });
                }, () => this.IsLive || this.CanAcquire()));
            }
        }

        private ActionComponent MakeSnapList()
        {
            return this.ActionListMaker.MakeSequenceZFirstPriority(ERecordingMode.Snap, false, true, SnapMode.Center, () => false);
        }

        /// <summary>
        /// Records the current protocol: its wells and channels in the order its imaging option says,
        /// at each time point of its time-lapse setting, with the result files at start and end and,
        /// when the protocol asks for it, its analysis.
        /// </summary>
        public RelayCommand StartMeasurementCommand
        {
            get { return this.startMeasurementCommand ?? (this.startMeasurementCommand = new RelayCommand(this.StartMeasurement, this.CanAcquire)); }
        }

        /// <summary>Stops the running measurement after the action in progress.</summary>
        public RelayCommand StopMeasurementCommand
        {
            get
            {
                return this.stopMeasurementCommand ?? (this.stopMeasurementCommand = new RelayCommand(this.StopRecording, () => this.Recorder != null));
            }
        }

        /// <summary>
        /// The time-lapse worker ends at its stop (at once between time points); the immediate stop
        /// cancels the action in progress. The live recording worker's camera runs on until the
        /// acquisition's exit, which its PauseForced reads.
        /// </summary>
        private void StopRecording()
        {
            if (this.Recorder is TimeLapseWorker)
            {
                this.Recorder.StopMeasurement();
            }
            else
            {
                this.ImageAcquisition.AcquisitionExit();
            }
            this.Recorder.StopMeasurementImmediately();
        }

        private void StartMeasurement()
        {
            this.ChangeToProtocolLens();
            var experiment = this.AppModel.Experiment;
            var context = this.MeasurementContextViewModel;
            var imaging = this.ProtocolProvider.Imaging.Protocol;
            var acquisition = this.ImageAcquisition;
            var timelapse = imaging.TimelapsSetting;

            experiment.MakeRecordingItems(ERecordingMode.Rec);
            var measurement = experiment.CurrentMeasurement;
            var record = measurement.MeasurementContext;
            record.TotalTimePoint = timelapse.SelectedIteration;
            record.HasCompleted = record.HasStopedRecording = record.HasForcedRecordingExit = record.HasExceptionExit = false;
            context.RecordingMode.Status = ERecordingMode.Rec;
            context.MeasurementStatus.Status = EMeasurementStatus.Recording;
            this.resultsWriter.SaveFilesOfMeasurementStart(context, experiment, measurement, this.AppModel.EquipmentProvider, this.AppModel.SettingProvider,
                this.GetEnvironmentController(), acquisition, this.AppModel.TargetSearchMeasurementProvider);

            acquisition.ResetSequentialAcquisitionSetting();
            var analysis = this.StartOnlineAnalysis(measurement);
            this.StartRecording(imaging, (completed, failed) => this.EndMeasurement(completed, failed, analysis));
        }

        /// <summary>
        /// Runs the protocol's time points on the worker of its time-lapse type; the end is told
        /// whether the run completed and whether it failed.
        /// </summary>
        public void StartRecording(ImagingProtocol imaging, Action<bool, bool> end)
        {
            var acquisition = this.ImageAcquisition;
            var timelapse = imaging.TimelapsSetting;
            IRecordable recorder;
            if (timelapse.TimelapseSelectType == ETimelapseSelectType.Fast)
            {
                // The camera runs live; each frame moves the recording on to the next time point.
                var live = new LiveRecordingWorker { TimelapseSelectType = ETimelapseSelectType.Fast };
                // A stop (the acquisition's exit) ends the frames and the actions left.
                live.PauseForced = live.CancelRequestEnabled = () => acquisition.IsAcquisitionExit;
                acquisition.AcquisitionMode = EAcquisitionMode.Live;
                acquisition.CanNextAcquisitionExecuteFunc = live.CanNextTimeLapExecute;
                acquisition.IsEnoughToAcquireed = live.IsEnoughToAcquireed;
                acquisition.ExecuteNextAcquisition = live.RunNextTimeLap;
                recorder = live;
            }
            else
            {
                recorder = new TimeLapseWorker();
            }
            var list = imaging.ImagingOption.PriorityMode == EPriorityMode.ChannelPriority
                ? this.ActionListMaker.MakeSequenceCHFirstPriority(ERecordingMode.Rec, recorder.IsStopActionCompositeFunc)
                : this.ActionListMaker.MakeSequenceZFirstPriority(ERecordingMode.Rec, true, false, null, recorder.IsStopActionCompositeFunc);

            recorder.Interval = timelapse.Interval;
            recorder.TimelapsJobs = this.MakeTimePointJobs(list, timelapse.SelectedIteration);

            bool failed = false;
            recorder.JobFailed += (sender, e) =>
            {
                failed = true;
                Provider.Current.WriteLog(new HandledException { Information = "The measurement failed.", InnerException = e.InternalException });
                this.StopRecording();
            };
            // The live recording worker ends a stopped run with Completed too.
            recorder.Completed += (sender, e) => end(!failed && !acquisition.IsAcquisitionExit, failed);
            recorder.StopCompleted += (sender, e) => end(false, failed);
            this.Recorder = recorder;
            recorder.StartMeasurement();
        }

        /// <summary>
        /// One job per time point: it counts the time point on the foot print cursor and in the
        /// measurement context, runs the list from its first well, one well at a time, and waits for
        /// the images to be handed on.
        /// </summary>
        public List<Job> MakeTimePointJobs(ActionComposite list, int timePoints)
        {
            var cursor = this.MeasurementContextViewModel.FootPrintCursor;
            var record = this.AppModel.Experiment.CurrentMeasurement.MeasurementContext;
            var acquisition = this.ImageAcquisition;
            cursor.InitToFirst();
            cursor.T_Count = timePoints;
            return Enumerable.Range(1, timePoints).Select(t =>
            {
                var job = new Job
                {
                    JobName = "T" + t.ToString("0000"),
                    ActCount = Math.Max(list.IndexCount, 1),
                    ExecNext = list.ExecNext,
                    Preprocess = () =>
                    {
                        cursor.IncT();
                        record.LastTimePoint = t;
                        list.ResetIterator();
                    },
                };
                job.AfterActs.Add(j => acquisition.WaitTaskCompletion());
                return job;
            }).ToList();
        }

        private void EndMeasurement(bool completed, bool failed, Action<Action> analysis)
        {
            var experiment = this.AppModel.Experiment;
            var measurement = experiment.CurrentMeasurement;
            var record = measurement.MeasurementContext;
            var acquisition = this.ImageAcquisition;
            acquisition.WaitTaskCompletion();
            // The result files (the OME measurement result) read the image index the writer closes.
            acquisition.Deliverer.ExitImageWriter();
            record.MeasurementEndTime = DateTime.Now;
            record.HasCompleted = completed;
            record.HasStopedRecording = !completed;
            record.HasForcedRecordingExit = !completed && !failed;
            record.HasExceptionExit = failed;
            this.resultsWriter.SaveFilesOfMeasurementEnd(experiment, measurement, this.AppModel.EquipmentProvider, this.AppModel.SettingProvider, acquisition);
            acquisition.ResetSequentialAcquisitionSetting();
            analysis(() =>
            {
                // The next images (live, snap) go to the preview again.
                experiment.ChangeCurrentMeasurementRecordingItems(ERecordingMode.Undetermined);
                this.Recorder = null;
                this.MeasurementContextViewModel.RecordingMode.Status = ERecordingMode.Undetermined;
                this.AppModel.PostprocessProvider.CloseMeasurementAct?.Invoke(null);
            });
        }

        /// <summary>
        /// When the protocol asks for analysis, the fields the measurement writes are collected, and
        /// at its end the analysis worker runs the protocol's analysis on each of them, then the
        /// analysis files are saved. The returned action runs the analysis (if any), then its argument.
        /// </summary>
        private Action<Action> StartOnlineAnalysis(Measurement measurement)
        {
            var analysisProtocol = measurement.Protocol.MeasurementProtocol.AnalysisProtocol;
            if (analysisProtocol == null || !analysisProtocol.DoAnalyze)
            {
                return then => then();
            }
            return this.AnalyzeWrittenFields(measurement);
        }

        private Action<Action> AnalyzeWrittenFields(Measurement measurement)
        {
            var experimentFolder = this.AppModel.Experiment.ExperimentFolderPath;
            var settings = this.AppModel.SettingProvider;
            this.resultsWriter.SaveFilesOfAnalysisStart(experimentFolder, measurement, settings, EMeasurementStatus.Recording);
            var fields = new List<JobAnalysisOneField>();
            Action<ImageDescription> collect = description =>
            {
                lock (fields)
                {
                    if (!fields.Any(f => f.TIndex == description.T && f.WellIndex == description.W && f.FieldIndex == description.F))
                    {
                        fields.Add(new JobAnalysisOneField { TIndex = description.T, WellIndex = description.W, WellNumber = description.WellNumber, FieldIndex = description.F });
                    }
                }
            };
            var deliverer = this.ImageAcquisition.Deliverer;
            deliverer.AddImageIndexForImageWriterRec += collect;
            return then =>
            {
                deliverer.AddImageIndexForImageWriterRec -= collect;
                // The analysis reads the written files through the image index, which finds them by
                // the protocol's wells, channels and Z slices, as a past measurement's index does.
                var index = measurement.RecordingItems.ImageDatabase.ImageIndex;
                var imaging = measurement.Protocol.Imaging;
                index.SetDimensionsRange(imaging.Protocol.EnabledWells.Count, imaging.Protocol.TimelapsSetting.SelectedIteration, imaging.Protocol.ZSetting.Slices,
                    imaging.Protocol.EnabledChannelsCount, measurement.RecordingItems.ImageFileNameCreator.FolderDividingMethod);
                index.GetZSlicesCountFromChannelIndexDelegate = imaging.GetChannelsZIndexes;
                index.GetChannelIndexMaxFromSubItemDelegate = imaging.GetChannelIndexMaxFromSubItem;
                index.GetWellNumberDelegate = imaging.GetWellNumber;
                var worker = new AnalysisWorker
                {
                    AnalysisField = this.AnalysisListMaker.MakeSequenceAnalysisField(false, EAnalysisMode.PastAnalyze),
                    JobsAnalysisOneField = fields,
                    ActCount = Math.Max(fields.Count, 1),
                };
                // The analysis result file takes the context's end time and result: completed, or an
                // unexpected abort when the worker ends on an error.
                var record = measurement.MeasurementContext;
                record.AnalysisResult = EMeasurementResult.UnexpectedAbort;
                worker.Completed += (sender, e) => record.AnalysisResult = EMeasurementResult.Completed;
                worker.CompletedWork = () =>
                {
                    record.AnalysisEndTime = DateTime.Now;
                    this.resultsWriter.SaveFilesOfAnalysisEnd(experimentFolder, measurement, settings, EMeasurementStatus.Recording);
                    then();
                };
                worker.StartAnalysisOneField();
            };
        }
    }
}
