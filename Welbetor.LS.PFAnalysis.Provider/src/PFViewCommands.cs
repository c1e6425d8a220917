/*
 * Holds a set of WPF commands for the view, one settable ICommand per action, each stored in its
 * own private field. The class creates none of them: every property is null until some other code
 * assigns it, and reading a property returns exactly what was stored. It raises no change
 * notification, so a binding that reads a property before it is assigned will not pick up a later
 * assignment. Commands should therefore be set before the view binds to this object. A button
 * bound to a null command stays enabled and does nothing when clicked.
 */
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// The class has no constructor, so all fields start as null. Any property can be set to null
    /// again to clear it.
    /// </summary>
    public class PFViewCommands
    {
        private ICommand _manualOpenCommand;
        /// <summary>
        /// The setter stores the new command as it is; the old command is neither disposed nor
        /// unhooked, so any handlers it holds stay with it.
        /// </summary>
        public ICommand ManualOpenCommand
        {
            get { return _manualOpenCommand; }
            set { _manualOpenCommand = value; }
        }

        private ICommand _aboutWindowCommand;
        public ICommand AboutWindowCommand
        {
            get { return _aboutWindowCommand; }
            set { _aboutWindowCommand = value; }
        }

        private ICommand _activationSettingWindowCommand;
        public ICommand ActivationSettingWindowCommand
        {
            get { return _activationSettingWindowCommand; }
            set { _activationSettingWindowCommand = value; }
        }

        private ICommand _gpuSettingWindowCommand;
        public ICommand GpuSettingWindowCommand
        {
            get { return _gpuSettingWindowCommand; }
            set { _gpuSettingWindowCommand = value; }
        }

		/// <summary>
		/// Like the rest, this getter and setter only read and write the field; no check or side
		/// effect runs.
		/// </summary>
		private ICommand _makeSystemAnalysisReportCommand;
		public ICommand MakeSystemAnalysisReportCommand
		{
			get { return _makeSystemAnalysisReportCommand; }
			set { _makeSystemAnalysisReportCommand = value; }
		}

		/// <summary>
		/// Reading this before assignment yields null, the same as for every other slot here.
		/// </summary>
		private ICommand _exitCommand;
        public ICommand ExitCommand
        {
            get { return _exitCommand; }
            set { _exitCommand = value; }
        }

        /// <summary>
        /// Each property reads and writes only its own field, so assigning one slot leaves all the
        /// others unchanged.
        /// </summary>
        private ICommand _analyzeAnalyzeCommand;
        public ICommand AnalyzeAnalyzeCommand
        {
            get { return _analyzeAnalyzeCommand; }
            set { _analyzeAnalyzeCommand = value; }
        }

        private ICommand _analyzeBatchCommand;
        public ICommand AnalyzeBatchCommand
        {
            get { return _analyzeBatchCommand; }
            set { _analyzeBatchCommand = value; }
        }

        private ICommand _setProtocolToViewerCommand;
        public ICommand SetProtocolToViewerCommand
        {
            get { return _setProtocolToViewerCommand; }
            set { _setProtocolToViewerCommand = value; }
        }

        private ICommand _rangeWellsCommand;
        public ICommand RangeWellsCommand
        {
            get { return _rangeWellsCommand; }
            set { _rangeWellsCommand = value; }
        }

        private ICommand _rangeTimeCommand;
        public ICommand RangeTimeCommand
        {
            get { return _rangeTimeCommand; }
            set { _rangeTimeCommand = value; }
        }

        private ICommand _rangeFieldsCommand;
        public ICommand RangeFieldsCommand
        {
            get { return _rangeFieldsCommand; }
            set { _rangeFieldsCommand = value; }
        }

        /// <summary>
        /// Like every slot here, this one accepts any ICommand implementation, including null.
        /// </summary>
        private ICommand _rangeZCommand;
        public ICommand RangeZCommand
        {
            get { return _rangeZCommand; }
            set { _rangeZCommand = value; }
        }

        private ICommand _templateLoadCommand;
        public ICommand TemplateLoadCommand
        {
            get { return _templateLoadCommand; }
            set { _templateLoadCommand = value; }
        }

        private ICommand _templateSaveCommand;
        public ICommand TemplateSaveCommand
        {
            get { return _templateSaveCommand; }
            set { _templateSaveCommand = value; }
        }

        private ICommand _assembleChannelCommand;
        public ICommand AssembleChannelCommand
        {
            get { return _assembleChannelCommand; }
            set { _assembleChannelCommand = value; }
        }

        private ICommand _assembleObjectCommand;
        public ICommand AssembleObjectCommand
        {
            get { return _assembleObjectCommand; }
            set { _assembleObjectCommand = value; }
        }

        private ICommand _assembleAlgorithmCommand;
        public ICommand AssembleAlgorithmCommand
        {
            get { return _assembleAlgorithmCommand; }
            set { _assembleAlgorithmCommand = value; }
        }

        private ICommand _assembleLinkCommand;
        public ICommand AssembleLinkCommand
        {
            get { return _assembleLinkCommand; }
            set { _assembleLinkCommand = value; }
        }

        private ICommand _assembleTrackingCommand;
        public ICommand AssembleTrackingCommand
        {
            get { return _assembleTrackingCommand; }
            set { _assembleTrackingCommand = value; }
        }

        private ICommand _assembleFeatureCommand;
        public ICommand AssembleFeatureCommand
        {
            get { return _assembleFeatureCommand; }
            set { _assembleFeatureCommand = value; }
        }

        private ICommand _recognizeCommand;
        public ICommand RecognizeCommand
        {
            get { return _recognizeCommand; }
            set { _recognizeCommand = value; }
        }

        private ICommand _previewAnalyzeCommand;
        public ICommand PreviewAnalyzeCommand
        {
            get { return _previewAnalyzeCommand; }
            set { _previewAnalyzeCommand = value; }
        }

        /// <summary>
        /// Assigning a new command here replaces the old one for later reads; code that already
        /// holds the old reference keeps using it.
        /// </summary>
        private ICommand _assembleGateCommand;
        public ICommand AssembleGateCommand
        {
            get { return _assembleGateCommand; }
            set { _assembleGateCommand = value; }
        }

        private ICommand _assemblePostCommand;
        public ICommand AssemblePostCommand
        {
            get { return _assemblePostCommand; }
            set { _assemblePostCommand = value; }
        }

        private ICommand _informationExperimentCommand;
        public ICommand InformationExperimentCommand
        {
            get { return _informationExperimentCommand; }
            set { _informationExperimentCommand = value; }
        }

        private ICommand _informationPreprocessCommand;
        public ICommand InformationPreprocessCommand
        {
            get { return _informationPreprocessCommand; }
            set { _informationPreprocessCommand = value; }
        }

        private ICommand _makeDeepDetectionDataCommand;
        public ICommand MakeDeepDetectionDataCommand
        {
            get { return _makeDeepDetectionDataCommand; }
            set { _makeDeepDetectionDataCommand = value; }
        }

        private ICommand _makeDeepSegmentationDataCommand;
        public ICommand MakeDeepSegmentationDataCommand
        {
            get { return _makeDeepSegmentationDataCommand; }
            set { _makeDeepSegmentationDataCommand = value; }
        }

        private ICommand _startDeepTrainingCommand;
        public ICommand StartDeepTrainingCommand
        {
            get { return _startDeepTrainingCommand; }
            set { _startDeepTrainingCommand = value; }
        }

        private ICommand _reportSnapShotCommand;
        public ICommand ReportSnapShotCommand
        {
            get { return _reportSnapShotCommand; }
            set { _reportSnapShotCommand = value; }
        }

        private ICommand _reportMovieCommand;
        public ICommand ReportMovieCommand
        {
            get { return _reportMovieCommand; }
            set { _reportMovieCommand = value; }
        }

        private ICommand _reportMultiSnapCommand;
        public ICommand ReportMultiSnapCommand
        {
            get { return _reportMultiSnapCommand; }
            set { _reportMultiSnapCommand = value; }
        }

        /// <summary>
        /// Because the getter never builds a default, a binding that reads this before assignment
        /// sees null until it is read again.
        /// </summary>
        private ICommand _reportCSVCommand;
        public ICommand ReportCSVCommand
        {
            get { return _reportCSVCommand; }
            set { _reportCSVCommand = value; }
        }

        private ICommand _saveViewSettingCommand;
        public ICommand SaveViewSettingCommand
        {
            get { return _saveViewSettingCommand; }
            set { _saveViewSettingCommand = value; }
        }

        private ICommand _addBatchCommand;
        public ICommand AddBatchCommand
        {
            get { return _addBatchCommand; }
            set { _addBatchCommand = value; }
        }

        private ICommand _networkSettingCommand;
        public ICommand NetworkSettingCommand
        {
            get { return _networkSettingCommand; }
            set { _networkSettingCommand = value; }
        }

        private ICommand _startBatchCommand;
        public ICommand StartBatchCommand
        {
            get { return _startBatchCommand; }
            set { _startBatchCommand = value; }
        }

        /// <summary>
        /// StopNextCommand, StopAvortCommand and StopEndCommand are three separate fields, and
        /// setting one does not set the others.
        /// </summary>
        private ICommand _stopNextCommand;
        public ICommand StopNextCommand
        {
            get { return _stopNextCommand; }
            set { _stopNextCommand = value; }
        }

        private ICommand _stopAvortCommand;
        public ICommand StopAvortCommand
        {
            get { return _stopAvortCommand; }
            set { _stopAvortCommand = value; }
        }

        private ICommand _stopEndCommand;
        public ICommand StopEndCommand
        {
            get { return _stopEndCommand; }
            set { _stopEndCommand = value; }
        }
        /// <summary>
        /// Like the others, this slot has no validation, so any value assigned is returned
        /// unchanged.
        /// </summary>
        private ICommand _changeTabOfPropertyViewerCommand;
        public ICommand ChangeTabOfPropertyViewerCommand
        {
            get { return _changeTabOfPropertyViewerCommand; }
            set { _changeTabOfPropertyViewerCommand = value; }
        }

        private ICommand _openDataFromCacheCommand;
        public ICommand OpenDataFromCacheCommand
        {
            get { return _openDataFromCacheCommand; }
            set { _openDataFromCacheCommand = value; }
        }

        /// <summary>
        /// The last slot follows the same pattern: a private field with a plain getter and setter
        /// and no notification.
        /// </summary>
        private ICommand _manualConvertCommand;
        public ICommand ManualConvertCommand
        {
            get { return _manualConvertCommand; }
            set { _manualConvertCommand = value; }
        }
    }
}
