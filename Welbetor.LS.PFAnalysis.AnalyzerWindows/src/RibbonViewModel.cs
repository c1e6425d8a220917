/*
 * Backs the main window's ribbon: each button binds to a lazily created command whose CanExecute
 * reads login, idle status, the viewed measurement and the edit protocol from the shared
 * AppProvider services, and whose Execute opens a dialog, a docked pane or a batch or server
 * action. Many dialog commands save the software status, set Busy (combined with WindowOpen for
 * editing dialogs), show a modal window and then put the saved status back. The protocol assemble
 * windows form a chain in which each window's Next button queues the following step through the
 * CommandListener, while isDurtyProtocol carries a deferred viewer refresh along the chain until
 * SetProtocolToViewer settles it. The child view models are injected through property setters, and
 * MultiImage3DViewModel must be assigned before any status event reaches the handlers that
 * Initialize subscribes. Dispose removes the same handlers that Initialize adds.
 */
#region using

using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.ViewModel;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.InfragisticsView;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Common.UI;
using Welbetor.LS.PFAnalysis.InfragisticsView.ViewModel;
#endregion using

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RibbonViewModel : ViewModelBase, IDisposable
    {
        #region Field

        /// <summary>
        /// Supplied by the view. GetImage calls it to obtain the panel it renders, so it must be
        /// assigned before a snapshot or movie report runs. A null delegate here makes every
        /// capture fail.
        /// </summary>
        public Func<FrameworkElement> GetMainPannelFrameworkElement;
        /// <summary>
        /// Supplied by the view. GetImage reads its value and uses it as the top margin of the
        /// panel for the duration of a capture, so the rendered image lines up with the ribbon
        /// offset.
        /// </summary>
        public Func<double> GetRibbonTopMargin;

        /// <summary>
        /// Name and command pair for the pre-analysis step. The Feature window uses it as its
        /// default Next target, because Feature is the last entry of editCommandList and has no
        /// successor inside that list.
        /// </summary>
        private Tuple<string, ICommand> previewCommandAndName;
        /// <summary>
        /// Progress window of the AddBatch run in progress. It is replaced on each run, and
        /// WelbetorServerProvider_ProgressChange writes its SubPercentage, so that handler always
        /// updates the window created most recently.
        /// </summary>
        private WaitProgressWindow waitProgressWindow;

        /// <summary>
        /// The child view models below are not created in this class. Owners assign them through
        /// the property setters, and several command bodies and handlers dereference them directly.
        /// </summary>
        private DataTabViewModel dataTabViewModel;
        private MainDockPanelViewModel mainDockPanelViewMode;
        private MultiImageViewModel multiImageViewModel;
        private MultiThumbnailImageViewModel multiThumbnailImageViewModel;
        /// <summary>
        /// Typed as an interface. The tab setter and UpdateViewSettingButtons both read it without
        /// a null test, so it must be assigned early.
        /// </summary>
        private IMultiImage3DViewModel multiImage3DViewModel;
        private CellImformationViewModel cellImformationViewModel;
        private MultiCellChartViewModel multiCellChartViewModel;
        private MultiStatsChartViewModel multiStatsChartViewModel;
        private MultiTrackingChartViewModel multiTrackingChartViewModel;
        private MultiTrackingStatsChartViewModel multiTrackingStatsChartViewModel;
        /// <summary>
        /// Read by the SelectedRibbonIndex setter to stop playback, so it has to exist before the
        /// first tab change.
        /// </summary>
        private AutoPlayViewModel autoPlayViewModel;
        private NavigationViewerViewModel navigationViewerViewModel;
        /// <summary>
        /// Entering the server tab initializes it and leaving the tab stops its timer, so it must
        /// be set before SelectedRibbonIndex changes.
        /// </summary>
        private ServerControlViewModel serverControlViewModel;
        private ContrastSettingViewModel contrastSettingViewModel;
        private bool doContrastSetting;
        private RegionViewSettingControlViewModel regionViewSettingViewModel;
        private bool doRegionViewSetting;
        private DockManagerLayoutSettingViewModel dockManagerLayoutSettingViewModel;

        /// <summary>
        /// Recreated on each run of ActivationSettingWindowCommand. Its ActivationCompleted
        /// callback is attached before Execute, so a shutdown request raised during activation is
        /// handled.
        /// </summary>
        private ActivationSettingCommandModel activationSettingCommandModel;
        /// <summary>
        /// The RelayCommand fields below are filled on the first read of their matching property
        /// and reused afterwards, so each CanExecute lambda is created once for the life of this
        /// view model.
        /// </summary>
        private RelayCommand activationSettingWindowCommand;
        /// <summary>
        /// Recreated on each run of MakeSystemAnalysisReportCommand. The command property and this
        /// field use different names for the same feature.
        /// </summary>
        private MakeSystemAnalysisReportCommand makeSystemAnalysisReportCommandModel;
        private RelayCommand exitCommand;
        private RelayCommand addBatchCommand;
        private RelayCommand networkSettingCommand;
        private RelayCommand startBatchCommand;
        private RelayCommand stopNextCommand;
        private RelayCommand stopAvortCommand;
        private RelayCommand stopEndCommand;
        private RelayCommand downloadServerResultCommand;
        private RelayCommand welbetorServerLoginWindowCommand;
        private RelayCommand updateResultListCommand;
        private RelayCommand analyzeAnalyzeCommand;
        private RelayCommand analyzeBatchCommand;
        /// <summary>
        /// The tuple parameter is (isUpdateImage, isCloseAnalysisData, target tab). The command
        /// forwards the three items to SetProtocolToViewer in that order.
        /// </summary>
        private RelayCommand<Tuple<bool, bool, PropertyViewerViewModel.TabName>> setProtocolToViewerCommand;
        private RelayCommand rangeWellsCommand;
        private RelayCommand rangeTimeCommand;
        private RelayCommand rangeFieldsCommand;
        private RelayCommand rangeZCommand;
        private RelayCommand templateLoadCommand;
        private RelayCommand templateSaveCommand;
        private RelayCommand assembleChannelCommand;
        private RelayCommand assembleObjectCommand;
        private RelayCommand<string> assembleAlgorithmCommand;
        private RelayCommand<string> assembleLinkCommand;
        private RelayCommand<string> assembleTrackingCommand;
        private RelayCommand<string> assembleFeatureCommand;
        private RelayCommand recognizeCommand;
        private RelayCommand<object> previewAnalyzeCommand;
        private RelayCommand<string> assembleGateCommand;
        private RelayCommand assemblePostCommand;
        private RelayCommand informationExperimentCommand;
        private RelayCommand informationPreprocessCommand;
        private RelayCommand makeDeepDetectionDataCommand;
        private RelayCommand makeDeepSegmentationDataCommand;
        private RelayCommand startDeepTrainingCommand;
        private RelayCommand imageViewControlCommand;
        private RelayCommand thumbnaiImageViewerCommand;
        private RelayCommand imageView3DControlCommand;
        private RelayCommand cellImformationControlCommand;
        private RelayCommand imageContrastControlCommand;
        private RelayCommand showRegionViewSettingCommand;
        private RelayCommand cellChartCommand;
        private RelayCommand statsChartCommand;
        private RelayCommand trackingChartCommand;
        private RelayCommand trackingStatsChartCommand;
        private RelayCommand showLogViewerCommand;
        private RelayCommand showNavigationViewerCommand;
        private RelayCommand showPropertyViewerCommand;
        private RelayCommand reportSnapShotCommand;
        private RelayCommand reportMovieCommand;
        private RelayCommand reportMultiSnapCommand;
        private RelayCommand reportMultiMovieCommand;
        private RelayCommand reportCSVCommand;
        private RelayCommand saveViewSettingCommand;

        /// <summary>
        /// Pending viewer refresh. Item1 means a refresh is owed. Item2 and Item3 are the
        /// isUpdateImage and isCloseAnalysisData arguments to pass when it is finally applied.
        /// SetProtocolToViewer resets it to all false.
        /// </summary>
        private Tuple<bool, bool, bool> isDurtyProtocol = new Tuple<bool, bool, bool>(false, false, false);

        /// <summary>
        /// Display names of the edit steps. Each Show method builds its Next list by filtering
        /// editCommandList on these strings, so two steps sharing a name would both be dropped from
        /// that list.
        /// </summary>
        private string templateLoadCommandName = "Load";
        private string assembleChannelCommandName = "Channel";
        private string assembleObjectCommandName = "Object";
        private string assembleAlgorithmCommandName = "Algorithm";
        private string assembleLinkCommandName = "Link";
        private string assembleTrackingCommandName = "Timelapse";
        private string assembleFeatureCommandName = "Feature";
        /// <summary>
        /// Label shown for the pre-analysis choice that the Feature window offers as its default
        /// next step.
        /// </summary>
        private string previewAnalyzeCommandName = "Pre-Analyze";

        /// <summary>
        /// Ordered chain of edit steps. The Show methods read fixed positions from it,
        /// editCommandList[1] through editCommandList[6], so it must keep its seven entries in
        /// constructor order.
        /// </summary>
        private List<Tuple<string, ICommand>> editCommandList = new List<Tuple<string, ICommand>>();
        /// <summary>
        /// The load and assemble buttons pass their work to SetCommand on this listener instead of
        /// calling the Show methods directly. Dispose releases it.
        /// </summary>
        private CommandListener nextCommandEngine = new CommandListener();

        #endregion Field

        /// <summary>
        /// Builds the edit step chain. Reading each command property here creates that
        /// RelayCommand, so the load, the six assemble commands and the pre-analysis command all
        /// exist once construction finishes.
        /// </summary>
        public RibbonViewModel()
        {
            // Order matters. Windows pick their default Next step as editCommandList[i+1]: 0 Load,
            // 1 Channel, 2 Object, 3 Algorithm, 4 Link, 5 Timelapse, 6 Feature.
            editCommandList.Add(new Tuple<string, ICommand>(templateLoadCommandName, this.TemplateLoadCommand));
            // Channel sits at index 1, which is why LoadProtocol offers editCommandList[1] as its
            // default Next step.
            editCommandList.Add(new Tuple<string, ICommand>(assembleChannelCommandName, this.AssembleChannelCommand));
            editCommandList.Add(new Tuple<string, ICommand>(assembleObjectCommandName, this.AssembleObjectCommand));
            editCommandList.Add(new Tuple<string, ICommand>(assembleAlgorithmCommandName, this.AssembleAlgorithmCommand));
            editCommandList.Add(new Tuple<string, ICommand>(assembleLinkCommandName, this.AssembleLinkCommand));
            editCommandList.Add(new Tuple<string, ICommand>(assembleTrackingCommandName, this.AssembleTrackingCommand));
            editCommandList.Add(new Tuple<string, ICommand>(assembleFeatureCommandName, this.AssembleFeatureCommand));
            // Feature is last in the chain, so its Next goes to the pre-analysis instead of
            // another assemble step.
            previewCommandAndName = new Tuple<string, ICommand>(previewAnalyzeCommandName, this.PreviewAnalyzeCommand);
        }

        #region Public Property

        /// <summary>
        /// The provider properties read AppProvider.Current on every access and cache nothing, so
        /// they follow whichever instance the application currently holds.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// Reached through the single-analysis provider rather than from AppProvider.Current
        /// directly.
        /// </summary>
        public WelbetorServerProvider WelbetorServerProvider
        {
            get { return AppProvider.Current.Analyzer.WelbetorServerProvider; }
        }

        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        public PythonToolProvider PythonToolProvider
        {
            get { return AppProvider.Current.PythonToolProvider; }
        }


        /// <summary>
        /// The option flags here are read live from the activation option settings on each access.
        /// </summary>
        public bool UseDeepSegmentationData
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableDeepAreaFinder;
            }
        }

        public bool UseDeepDetectionData
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableDeepDetection;
            }
        }

        /// <summary>
        /// UseGateMenu and UseGatePolyline both return the same EnableGate flag.
        /// </summary>
        public bool UseGateMenu
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableGate;
            }
        }

        public bool UseGatePolyline
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableGate;
            }
        }

        /// <summary>
        /// Stores the range used by the last preview so the next preview dialog starts from it.
        /// Range dialogs and a measurement block change clear it, and StartPreviewAnalyze refills
        /// it. Both accessors treat a missing WindowItemProvider as no stored range.
        /// </summary>
        public AnalysisRangeSetting PreviewAnalysisRangeSetting
        {
            // Returns null when no window item provider exists. The setter silently drops the
            // value in that case.
            get { return WindowItemProvider == null ? null : WindowItemProvider.PreviewAnalysisRangeSetting; }
            set { if (WindowItemProvider != null) { WindowItemProvider.PreviewAnalysisRangeSetting = value; } }
        }

        /// <summary>
        /// Shared by the snapshot and movie reports. GetImage writes the captured width and height
        /// into it and ReportMovieCommand writes the time point list, so those values persist
        /// between exports.
        /// </summary>
        private ImageExportSetting imageExportSetting = new ImageExportSetting();
        /// <summary>
        /// Runs the export dialogs. GetImage is passed to it as the frame source and Update as the
        /// cursor callback for movies.
        /// </summary>
        private ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();
        #endregion Public Property

        #region Event

        #region Bar系イベント
        /// <summary>
        /// Both events start with an empty handler, so BarCloseForReport and BarOpenForReport can
        /// raise them without a null check even when the view has not subscribed.
        /// </summary>
        public event Action BarClosing = () => { };
        public event Action BarOpening = () => { };
        #endregion


        #endregion ボタン等のタブUIのイベントFromViewModelToCodebehind

        #region RibbonTab UI binding Property

        #region Ribbonの開閉状態

        /// <summary>
        /// The ribbon opens on tab index 1. Other code uses index 5 as the server tab, and indices
        /// 2 and 3 as the tabs that show the control bar and allow report capture.
        /// </summary>
        private int selectedRibbonIndex = 1;

        /// <summary>
        /// The setter has side effects and does not compare against the old value, so assigning the
        /// current index again still stops auto-play and again initializes or stops the server
        /// view.
        /// </summary>
        public int SelectedRibbonIndex
        {
            get
            {
                return selectedRibbonIndex;
            }

            set
            {
                // Any tab change stops both auto-play modes, so playback never continues on a
                // hidden tab.
                if (this.AutoPlayViewModel.IsAutoPlaying)
                {
                    this.AutoPlayViewModel.StopAutoPlay();
                }

                if (this.MultiImage3DViewModel.IsAutoPlaying)
                {
                    this.MultiImage3DViewModel.StopAutoPlay();
                }

                // The new index is stored before the server branch, so SelectTabInitialize and
                // TimerStop run with the new tab already current.
                selectedRibbonIndex = value;

                // Index 5 is the Server tab. Entering it initializes its lists, and leaving stops
                // its timer.
                if (selectedRibbonIndex == 5)   // Server
                {
                    this.ServerControlViewModel.SelectTabInitialize();
                }
                else
                {
                    this.ServerControlViewModel.TimerStop();
                }

                // IsShowControlBarOpenClose is derived from the index, so it is raised together
                // with it for the binding to refresh.
                RaisePropertyChanged("SelectedRibbonIndex");
                RaisePropertyChanged("IsShowControlBarOpenClose");
            }
        }

        /// <summary>
        /// Assigned by the owner. The deep learning reopen path uses it to open measurements and
        /// analysis folders.
        /// </summary>
        public DataTabViewModel DataTabViewModel
        {
            get
            {
                return dataTabViewModel;
            }
            set
            {
                dataTabViewModel = value;
            }
        }

        /// <summary>
        /// Used by the view commands to activate docked panes by their DockManagerContent name.
        /// </summary>
        public MainDockPanelViewModel MainDockPanelViewModel
        {
            get
            {
                return mainDockPanelViewMode;
            }

            set
            {
                mainDockPanelViewMode = value;
            }
        }

        /// <summary>
        /// Handed to the algorithm window, and read by StartRecognition to collect the displayed
        /// time points and fields.
        /// </summary>
        public MultiImageViewModel MultiImageViewModel
        {
            get
            {
                return multiImageViewModel;
            }

            set
            {
                multiImageViewModel = value;
            }
        }

        /// <summary>
        /// Only asked to recheck its controls on status changes.
        /// </summary>
        public MultiThumbnailImageViewModel MultiThumbnailImageViewModel
        {
            get
            {
                return multiThumbnailImageViewModel;
            }

            set
            {
                multiThumbnailImageViewModel = value;
            }
        }

        /// <summary>
        /// The tab setter and UpdateViewSettingButtons dereference it without a null test, so it
        /// must be set before the first tab change or status event.
        /// </summary>
        public IMultiImage3DViewModel MultiImage3DViewModel
        {
            get
            {
                return multiImage3DViewModel;
            }

            set
            {
                multiImage3DViewModel = value;
            }
        }

        /// <summary>
        /// Rechecked on status changes; the cell information pane is activated through
        /// MainDockPanelViewModel.
        /// </summary>
        public CellImformationViewModel CellImformationViewModel
        {
            get
            {
                return cellImformationViewModel;
            }

            set
            {
                cellImformationViewModel = value;
            }
        }

        public MultiCellChartViewModel MultiCellChartViewModel
        {
            get
            {
                return multiCellChartViewModel;
            }

            set
            {
                multiCellChartViewModel = value;
            }
        }

        public MultiStatsChartViewModel MultiStatsChartViewModel
        {
            get
            {
                return multiStatsChartViewModel;
            }

            set
            {
                multiStatsChartViewModel = value;
            }
        }

        public MultiTrackingChartViewModel MultiTrackingChartViewModel
        {
            get
            {
                return multiTrackingChartViewModel;
            }

            set
            {
                multiTrackingChartViewModel = value;
            }
        }

        public MultiTrackingStatsChartViewModel MultiTrackingStatsChartViewModel
        {
            get
            {
                return multiTrackingStatsChartViewModel;
            }

            set
            {
                multiTrackingStatsChartViewModel = value;
            }
        }

        /// <summary>
        /// The SelectedRibbonIndex setter reads IsAutoPlaying on it, so it must be assigned before
        /// the first tab change.
        /// </summary>
        public AutoPlayViewModel AutoPlayViewModel
        {
            get
            {
                return autoPlayViewModel;
            }

            set
            {
                autoPlayViewModel = value;
            }
        }

        /// <summary>
        /// The analyze, assemble and preview commands read its range navigator's IsError flags in
        /// CanExecute, so it must be set before commands are requeried.
        /// </summary>
        public NavigationViewerViewModel NavigationViewerViewModel
        {
            get
            {
                return navigationViewerViewModel;
            }

            set
            {
                navigationViewerViewModel = value;
            }
        }

        #region Dataタブの開閉状態

        /// <summary>
        /// Starts true. StatusProvider_SoftwareSatusChanged recomputes it on each status or mode
        /// event, and it gates the network setting and server download commands.
        /// </summary>
        private bool isModeChange = true;

        public bool IsModeChange
        {
            get
            {
                return isModeChange;
            }

            set
            {
                isModeChange = value;
                RaisePropertyChanged("IsModeChange");
            }
        }
        #endregion

        #region 各タブの有効状態

        /// <summary>
        /// The tab enable flags start true. This class only stores them and raises change
        /// notification; it does not set them itself.
        /// </summary>
        private bool isEnableFileTab = true;

        public bool IsEnableFileTab
        {
            get
            {
                return isEnableFileTab;
            }

            set
            {
                isEnableFileTab = value;
                RaisePropertyChanged("IsEnableFileTab");
            }
        }

        private bool isEnableDataTab = true;

        public bool IsEnableDataTab
        {
            get
            {
                return isEnableDataTab;
            }

            set
            {
                isEnableDataTab = value;
                RaisePropertyChanged("IsEnableDataTab");
            }
        }

        private bool isEnableProtocolTab = true;

        public bool IsEnableProtocolTab
        {
            get
            {
                return isEnableProtocolTab;
            }

            set
            {
                isEnableProtocolTab = value;
                RaisePropertyChanged("IsEnableProtocolTab");
            }
        }

        private bool isEnableViewTab = true;

        public bool IsEnableViewTab
        {
            get
            {
                return isEnableViewTab;
            }

            set
            {
                isEnableViewTab = value;
                RaisePropertyChanged("IsEnableViewTab");
            }
        }

        private bool isEnableBatchTab = true;

        public bool IsEnableBatchTab
        {
            get
            {
                return isEnableBatchTab;
            }

            set
            {
                isEnableBatchTab = value;
                RaisePropertyChanged("IsEnableBatchTab");
            }
        }

        /// <summary>
        /// Controls the server tab. Like the other flags it starts true and notifies on every
        /// assignment.
        /// </summary>
        private bool isEnableVisibilityServerTab = true;

        public bool IsEnableVisibilityServerTab
        {
            get { return isEnableVisibilityServerTab; }

            set
            {
                isEnableVisibilityServerTab = value;
                RaisePropertyChanged("IsEnableVisibilityServerTab");
            }
        }

        private bool isEnableVisibilityDownload = true;

        public bool IsEnableVisibilityDownload
        {
            get { return isEnableVisibilityDownload; }

            set
            {
                isEnableVisibilityDownload = value;
                RaisePropertyChanged("IsEnableVisibilityDownload");
            }
        }


        #endregion

        #region Pre-Analyzeボタンの表示属性
        /// <summary>
        /// Written as a side effect of the PreviewAnalyzeCommand CanExecute on each requery. It
        /// becomes true when any gate setting in the edit protocol holds at least one gate.
        /// </summary>
        private bool hasGateProtocol = false;

        public bool HasGateProtocol
        {
            get { return this.hasGateProtocol; }
            set
            {
                this.hasGateProtocol = value;
                RaisePropertyChanged("HasGateProtocol");
            }
        }

        #endregion

        public bool IsShowControlBarOpenClose
        {
            // Tabs 2 and 3 show the control bar. The report capture commands use the same indices.
            get { return SelectedRibbonIndex == 2 || SelectedRibbonIndex == 3; }
        }


        #endregion Ribbonの開閉状態

        #region option

        /// <summary>
        /// ImageView3DControlCommand checks this flag inside Execute rather than in CanExecute, so
        /// the button stays enabled and does nothing when the option is off.
        /// </summary>
        public bool Use3DViewer
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.Enable3DViewer;
            }
        }

        /// <summary>
        /// Also counted by DeepLearningButtonVisibility together with the two deep data options.
        /// </summary>
        public bool UseDeepLearningTrainWindow
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableDeepLearningTool;
            }
        }
        #endregion option

        #region server

        /// <summary>
        /// SelectedRibbonIndex calls SelectTabInitialize or TimerStop on it, and
        /// UpdateResultListCommand refreshes its lists.
        /// </summary>
        public ServerControlViewModel ServerControlViewModel
        {
            get
            {
                return serverControlViewModel;
            }

            set
            {
                serverControlViewModel = value;
            }
        }
        #endregion

        #region contrast
        /// <summary>
        /// One instance is reused: the contrast window re-initializes it on each open, and the
        /// multi snapshot and multi movie report windows receive it too.
        /// </summary>
        public ContrastSettingViewModel ContrastSettingViewModel
        {
            set { contrastSettingViewModel = value; }
            get { return contrastSettingViewModel; }
        }

        /// <summary>
        /// Notifies on each assignment. The flag is stored for binding only.
        /// </summary>
        public bool DoContrastSetting
        {
            get { return doContrastSetting; }
            set
            {
                doContrastSetting = value;
                RaisePropertyChanged("DoContrastSetting");
            }
        }

        /// <summary>
        /// The three popup enable properties use the same login, idle and measurement test.
        /// UpdateViewSettingButtons raises change notification for all three on each status event.
        /// </summary>
        public bool IsEnableContrastSettingPopup
        {
            get
            {
                return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
            }
        }
        #endregion

        #region RegionViewSetting
        /// <summary>
        /// Used as the data context of the non-modal window opened by ShowRegionViewSetting. Its
        /// save button state is set in UpdateViewSettingButtons.
        /// </summary>
        public RegionViewSettingControlViewModel RegionViewSettingViewModel
        {
            set { regionViewSettingViewModel = value; }
            get { return regionViewSettingViewModel; }
        }
        public bool DoRegionViewSetting
        {
            get { return doRegionViewSetting; }
            set
            {
                doRegionViewSetting = value;
                RaisePropertyChanged("DoRegionViewSetting");
            }
        }
        
        /// <summary>
        /// Same test as the contrast popup; the binding refreshes when UpdateViewSettingButtons
        /// raises this name.
        /// </summary>
        public bool IsEnableRegionViewSettingPopup
        {
            get
            {
                return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
            }
        }
        #endregion

        #region DockManagerLayoutSetting

        /// <summary>
        /// Stored for binding; its popup enable property follows the same three conditions as the
        /// other popups.
        /// </summary>
        public DockManagerLayoutSettingViewModel DockManagerLayoutSettingViewModel
        {
            set { dockManagerLayoutSettingViewModel = value; }
            get { return dockManagerLayoutSettingViewModel; }
        }

        /// <summary>
        /// Raised by name in UpdateViewSettingButtons, so the spelling must match the binding.
        /// </summary>
        public bool IsEnableLayoutSettingSettingPopup
        {
            get
            {
                return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
            }
        }

        #endregion

        #region Deep Learningボタンの表示属性
        /// <summary>
        /// Example: detection off, segmentation off and training window on gives a list that is not
        /// all false, so the result falls through to the login, idle and measurement test. With all
        /// three off, the buttons are hidden whatever the status.
        /// </summary>
        public bool DeepLearningButtonVisibility
        {
            get
            {
                List<bool> deepDataList = new List<bool>() { UseDeepDetectionData,
                                                             UseDeepSegmentationData,
                                                             UseDeepLearningTrainWindow };
                // Hidden unless at least one deep-learning option is enabled.
                if (deepDataList.All(b=>b==false))
                {
                    return false;
                }
                return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
            }
        }
        #endregion

        #endregion RibbonTab UI binding Property
        #region Help
        #region ManualOpen

        /// <summary>
        /// Opens the manual folder in the file explorer. CanExecute returns true, so the button is
        /// available even without a login.
        /// </summary>
        public ICommand ManualOpenCommand
        {
            get
            {
                if (this.manualOpenCommand == null)
                {
                    this.manualOpenCommand = new RelayCommand(
                        () =>
                        {
                            // The folder path comes from FolderUtil.Manual and is checked before
                            // opening.
                            string path = FolderUtil.Manual;
                            // Does nothing when the manual folder is absent.
                            if (Directory.Exists(path) == false)
                            {
                                return;
                            }
                            
                            WindowUtil.OpenExplorer(path);
                        },
                        () => { return true; });
                }

                return manualOpenCommand;
            }
        }

        private RelayCommand manualOpenCommand;

        #endregion ManualOpen

        #region AboutWindow

        /// <summary>
        /// Shows the About dialog modally with no owner set and no status change.
        /// </summary>
        public ICommand AboutWindowCommand
        {
            get
            {
                if (this.aboutWindowCommand == null)
                {
                    this.aboutWindowCommand = new RelayCommand(
                        () =>
                        {
                            // The window binds to the view model's VIC property rather than to the
                            // view model itself, and the view model is disposed after the dialog
                            // closes. The dialog result is not used.
                            AboutWindow wnd = new AboutWindow();
                            AboutViewModel vm = new AboutViewModel();
                            wnd.DataContext = vm.VIC;
                            bool? result = wnd.ShowDialog();
                            vm.Dispose();
                        },
                        () => { return true; });
                }

                return aboutWindowCommand;
            }
        }

        private RelayCommand aboutWindowCommand;

        #endregion AboutWindow

        #region ActivationSetting

        /// <summary>
        /// Enabled only while idle. During the run the status is Busy, which disables other
        /// idle-gated commands until the previous status is restored.
        /// </summary>
        public ICommand ActivationSettingWindowCommand
        {
            get
            {
                if (this.activationSettingWindowCommand == null)
                {
                    this.activationSettingWindowCommand = new RelayCommand(
                        () =>
                        {
                            // The previous status is captured so it can be restored after
                            // activation, instead of forcing Idle.
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // A new command model is built per run, with the shared activation
                            // folder from FolderUtil.
                            this.activationSettingCommandModel = new ActivationSettingCommandModel();
                            this.activationSettingCommandModel.ShareActivationPath = FolderUtil.ShareActivation;
                            // The callback ignores the activation result and acts only on the
                            // shutdown flag, calling Application.Current.Shutdown when it is set.
                            this.activationSettingCommandModel.ActivationCompleted = (actires, isShutDown) =>
                            {
                                if (isShutDown)
                                {
                                    Application.Current.Shutdown();
                                }
                            };

                            // The activation command may shut the application down through
                            // ActivationCompleted.
                            if (this.activationSettingCommandModel.CanExecute(true))
                            {
                                this.activationSettingCommandModel.Execute(false, false);
                            }
                            
                            // Reached after Execute returns; if activation shut the application
                            // down, restoring the status no longer matters.
                            StatusProvider.Status = prev;
                        },
                        () => { return StatusProvider.IsIdle; });
                }

                return this.activationSettingWindowCommand;
            }
        }

        #endregion ActivationSetting


        #region GPU_Setting

        /// <summary>
        /// Opens the GPU administration dialog while the status is Busy, and writes its GPU and
        /// port lists into the user setting on OK.
        /// </summary>
        public ICommand GpuSettingWindowCommand
        {
            get
            {
                if (this.gpuSettingWindowCommand == null)
                {
                    this.gpuSettingWindowCommand = new RelayCommand(
                        () =>
                        {
                            // The previous status is captured to restore it after the dialog.
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            GPU_AdministrationWindow sw = new GPU_AdministrationWindow();
                            GpuSettingViewModel vm = new GpuSettingViewModel();
                            // The dialog edits a clone. The user setting changes only on OK.
                            DeepLearningUserSetting deepSetting = (DeepLearningUserSetting)SettingProvider.UserSetting.DeepLearningUserSetting.Clone();


                            // The dialog view model receives the cloned user setting and the
                            // engine setting, so it can show both current values and engine
                            // limits.
                            vm.Initialize(deepSetting, SettingProvider.DeepLearningEngineSetting);
                            sw.DataContext = vm;
                            var result = sw.ShowDialog();

                            // A false or null dialog result skips the update, so the user setting
                            // keeps its previous GPU and port lists.
                            if (result.HasValue && result.Value)
                            {
                                var userGpuSetting = SettingProvider.UserSetting.DeepLearningUserSetting;

                                // A missing GPU list is created before it is cleared. PortList is
                                // cleared without such a check, so it must already exist.
                                if (userGpuSetting.TargetGPUList == null)
                                {
                                    userGpuSetting.TargetGPUList = new List<Model.GPUInfo>();
                                }

                                // The GPU and port lists are rebuilt from the dialog instead of
                                // merged, so removed entries disappear.
                                userGpuSetting.IsOverwriteGPUInfo = true;
                                userGpuSetting.TargetGPUList.Clear();
                                userGpuSetting.PortList.Clear();
                                foreach (var m in vm.GpuList)
                                {
                                    // Only each row's ID and memory size are kept in the saved GPU
                                    // entry.
                                    var info = new Model.GPUInfo { ID = m.ID, MemorySize = m.Memory_size };
                                    userGpuSetting.TargetGPUList.Add(info);
                                }
                                foreach(var m in vm.PortList)
                                {
                                    // Port1 becomes the local port and Port2 the remote port of
                                    // the stored network node, together with the matching IP
                                    // addresses.
                                    var info = new Model.NetworkNode {
                                        LocalPort=  m.Port1,
                                        LocalIP=m.LocalIP,
                                        Port=m.Port2,
                                        IP=m.IP
                                    };
                                    userGpuSetting.PortList.Add(info);

                                }

                                // Applies the rebuilt user setting. The view model is disposed
                                // afterwards on both OK and cancel.
                                SettingProvider.UpdateDeepLearningSetting();
                            }
                            vm.Dispose();

                            StatusProvider.Status = prev;
                        },
                        () => { return StatusProvider.IsIdle; });
                }

                return gpuSettingWindowCommand;
            }
        }

        private RelayCommand gpuSettingWindowCommand;
        #endregion
        #region MakeSystemAnalysisReport

        /// <summary>
        /// Builds and runs the system analysis report command while the status is Busy; enabled
        /// only while idle.
        /// </summary>
        public ICommand MakeSystemAnalysisReportCommand
        {
            get
            {
                if (this.makeSystemAnalysisReportCommand == null)
                {
                    this.makeSystemAnalysisReportCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // A new model is created per run, so no state carries over between
                            // reports.
                            this.makeSystemAnalysisReportCommandModel = new MakeSystemAnalysisReportCommand();
                           
                            if (this.makeSystemAnalysisReportCommandModel.CanExecute(true))
                            {
                                this.makeSystemAnalysisReportCommandModel.Execute(false);
                            }

                            StatusProvider.Status = prev;
                        },
                        () => { return StatusProvider.IsIdle; });
                }

                return makeSystemAnalysisReportCommand;
            }
        }

        private RelayCommand makeSystemAnalysisReportCommand;
        #endregion
        #endregion Help
        #region PFBaseMenuButton

        #region File

        /// <summary>
        /// Exitボタンのコマンド
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                if (this.exitCommand == null)
                {
                    this.exitCommand = new RelayCommand(
                        () =>
                        {
                            // Requests the main window to close; the command is always executable.
                            Application.Current.MainWindow.Close();
                        },
                        () => { return true; });
                }

                return exitCommand;
            }
        }

        #endregion

        #region Batch 

        /// <summary>
        /// Opens the batch add dialog, then submits each selected measurement folder to the server
        /// one after another with the chosen protocol while a progress window shows the share of
        /// finished jobs. Enabled only in Manual analysis mode.
        /// </summary>
        public ICommand AddBatchCommand
        {
            get
            {
                if (this.addBatchCommand == null)
                {
                    this.addBatchCommand = new RelayCommand(
                        () =>
                        {
                            // The dialog is shown with this view model as context. A result other
                            // than true ends the command before any job is sent.
                            var publishVM = new AddBatchControlViewModel();
                            if(publishVM.ShowDialog(this) != true)
                            {
                                return;
                            }
                            // The progress window has no button and is owned by the window that
                            // hosts this view model. It is stored in the field so the per-job
                            // progress handler writes to this run's window.
                            waitProgressWindow = new WaitProgressWindow
                            {
                                HasButton = false,
                                Owner = ViewModelBase.GetTargetWindow(this),
                                Height = 150,
                                MinHeight = 150,
                            };

                            
                            // Runs on the progress window's background worker. Each job blocks
                            // until the server Complete handler sets the event stored in Tag, so
                            // jobs are submitted one at a time.
                            Func<object> mainFunc= () =>
                            {
                                // The counter and total feed the overall percentage. If the list
                                // is empty the loop body never runs, so the division by
                                // totalJobNum is not reached.
                                int counter = 0;
                                int totalJobNum = publishVM.BatchMeasurementDataList.Count;
                                foreach (var m in publishVM.BatchMeasurementDataList)
                                {
                                    var e = new System.Threading.ManualResetEvent(false);
                                    // The event travels through Tag.
                                    // WelbetorServerProvider_Complete finds it there and releases
                                    // the wait.
                                    this.WelbetorServerProvider.Tag = e;
                                    // Starts the server analysis for one folder with the dialog's
                                    // protocol path and that row's output folder suffix.
                                    this.WelbetorServerProvider.ServerAddButtonStartAnalysis(m.SelectedFolder, publishVM.SelectedProtocolPath, false, m.OutputFolderSuffix);
                                    e.WaitOne(); //処理が終わるまで待つ

                                    // Counted after the job's event is set, so the percentage
                                    // reflects completed jobs, not started ones.
                                    counter++;
                                    // Progress is the share of finished jobs. For example, 3 of 4
                                    // gives 75. The update is marshalled to the UI thread.
                                    Application.Current.Dispatcher.Invoke(new Action(() => { waitProgressWindow.Percentage = (int)((double)counter / (double)totalJobNum * 100); }));
                                    // Cancellation is checked only between jobs. A running job is
                                    // always awaited first.
                                    if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                                    {
                                        break;
                                    }

                                 }
                                    
                                return null;
                            };

                            
                            // Main receives the job loop as its work function. The line after it
                            // sets the percentage to 100 whatever number of jobs ran.
                            waitProgressWindow.Main(mainFunc);
                            waitProgressWindow.Percentage = 100;
                        },
                        () => { return BatchJobProvider.AnalysisMode == AnalysisMode.Manual; });
                }

                return (addBatchCommand);

            }

        }
        /// <summary>
        /// Called when a server job completes. arg1 is the job provider whose Tag holds the event
        /// stored by AddBatchCommand, and setting it releases the waiting loop.
        /// </summary>
        private void WelbetorServerProvider_Complete(AnalysisJobProvider arg1, bool arg2, AnalysisJobProvider.Mode arg3, string arg4)
        {
            // Only a ManualResetEvent in Tag is signalled. Other Tag values are ignored.
            var e = arg1.Tag as System.Threading.ManualResetEvent; //キャストチェック
            if (e != null)
            {
                e.Set();
            }
        }

        /// <summary>
        /// Feeds the per-job bar of the progress window. Both values must have a value; a missing
        /// progress or maximum leaves the bar unchanged. The update is marshalled to the UI thread.
        /// </summary>
        private void WelbetorServerProvider_ProgressChange(AnalysisJobProvider arg1, int? progress, int? progressMax, string arg4)
        {
            if (progress.HasValue && progressMax.HasValue)
            {

                // Percentage within the current job. For example, progress 50 of 200 gives 25.
                Application.Current.Dispatcher.Invoke(new Action(() => { waitProgressWindow.SubPercentage = (int)((double)progress / (double)progressMax * 100); }));

            }
        }


        /// <summary>
        /// Opens the auto-analysis network dialog with the status Busy and restores the previous
        /// status after it. Enabled while IsModeChange is true.
        /// </summary>
        public ICommand NetworkSettingCommand
        {
            get
            {
                if (this.networkSettingCommand == null)
                {
                    networkSettingCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            this.ChangeNetworkNodeSetting();

                            StatusProvider.Status = prev;
                        },
                        () => { return this.IsModeChange; });
                }

                return networkSettingCommand;
            }
        }

        /// <summary>
        /// Starts the batch queue after a Yes/No confirmation.
        /// </summary>
        public ICommand StartBatchCommand
        {
            get
            {
                if (this.startBatchCommand == null)
                {
                    this.startBatchCommand = new RelayCommand(
                        () =>
                        {
                            // The confirmation text is built with a StringBuilder and shown with
                            // the application's software name as caption.
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Would you like to start batch analysis?");

                            if (MessageBox.Show(GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                            {
                                this.BatchJobProvider.Start();
                            }
                        },
                        () =>
                        {
                            // Requires a batch that is not running, no pending stop, a mode other
                            // than Auto and an existing batch setting. Example: two manual waiting
                            // jobs whose first has status WaitForStart gives false; a first manual
                            // job in any other status gives true; no manual job gives false.
                            if (!this.BatchJobProvider.IsRunning && !this.BatchJobProvider.IsStopProcessing && this.BatchJobProvider.AnalysisMode != AnalysisMode.Auto && this.BatchJobProvider.BatchAnalysisSetting != null)
                            {
                                // Enabled only when the first waiting manual job is not
                                // already about to start (WaitForStart).
                                if (this.BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(job => job.EntryMode == AnalysisMode.Manual).Count != 0)
                                {
                                    return this.BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(job => job.EntryMode == AnalysisMode.Manual)[0].Status != StatusMember.WaitForStart;
                                }
                            }

                            return false;
                        });
                }

                return startBatchCommand;
            }
        }

        /// <summary>
        /// Skips the current job and moves on after confirmation. Enabled while running and no stop
        /// is in progress.
        /// </summary>
        public ICommand StopNextCommand
        {
            get
            {
                if (this.stopNextCommand == null)
                {
                    this.stopNextCommand = new RelayCommand(
                        () =>
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Would you like to skip this job and start next job?");

                            if (MessageBox.Show(GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                            {
                                this.BatchJobProvider.StopNext();
                            }
                        },
                        () => { return this.BatchJobProvider.IsRunning && !this.BatchJobProvider.IsStopProcessing; });
                }

                return stopNextCommand;
            }
        }

        /// <summary>
        /// Enabled while running, as long as neither a forced stop nor a skip is underway.
        /// </summary>
        public ICommand StopAvortCommand
        {
            get
            {
                if (this.stopAvortCommand == null)
                {
                    this.stopAvortCommand = new RelayCommand(
                        () =>
                        {
                            // One button toggles the deferred stop: it asks to stop after the
                            // current job, or cancels a stop already requested.
                            if (!this.BatchJobProvider.IsStopProcessing)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("Would you like to stop the analysis after this job is finished ?");

                                if (MessageBox.Show(GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                                {
                                    this.BatchJobProvider.StopAvort();
                                }
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("Would you like to cancel the Stop (Deferred) ?");

                                if (MessageBox.Show(GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                                {
                                    this.BatchJobProvider.CancelStopAvort();
                                }
                            }
                        },
                        () => { return this.BatchJobProvider.IsRunning && !this.BatchJobProvider.IsStopForced && !this.BatchJobProvider.IsSkip; });
                }

                return stopAvortCommand;
            }
        }

        /// <summary>
        /// Stops at once after confirmation. It shares the enable rule of the deferred stop button.
        /// </summary>
        public ICommand StopEndCommand
        {
            get
            {
                if (this.stopEndCommand == null)
                {
                    this.stopEndCommand = new RelayCommand(
                        () =>
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Would you like to stop the analysis immediately?");

                            if (MessageBox.Show(GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                            {
                                this.BatchJobProvider.StopEnd();
                            }
                        },
                        () => { return this.BatchJobProvider.IsRunning && !this.BatchJobProvider.IsStopForced && !this.BatchJobProvider.IsSkip; });
                }

                return stopEndCommand;
            }
        }
        #endregion

        #region Server
        /// <summary>
        /// Downloads server results. It collects the finished and running item IDs from the
        /// download list and passes both as arrays to Download while the status is Busy.
        /// </summary>
        public ICommand DownloadServerResultCommand
        {
            get
            {
                if (downloadServerResultCommand == null)
                {
                    downloadServerResultCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // Item1 fills the done list and Item2 the running list.
                            var idLists = AppProvider.Current.Analyzer.WelbetorServerProvider.GetDownloadItemList();
                            var doneIdList = new List<long>();
                            var runningIdList = new List<long>();
                            foreach (var m in idLists.Item1)
                            {
                                // IDs must be numeric strings. Int64.Parse throws otherwise.
                                doneIdList.Add(Int64.Parse(m.ID));
                            }
                            foreach (var m in idLists.Item2)
                            {
                                runningIdList.Add(Int64.Parse(m.ID));
                            }
                            // Both arrays are passed even when empty.
                            AppProvider.Current.Analyzer.WelbetorServerProvider.Download(doneIdList.ToArray(), runningIdList.ToArray());

                            StatusProvider.Status = prev;
                        },
                        () => { return this.IsModeChange; });
                }

                return downloadServerResultCommand;
            }
        }

        /// <summary>
        /// Opens the server login dialog with the status Busy; always executable.
        /// </summary>
        public ICommand WelbetorServerLoginWindowCommand
        {
            get
            {
                if (this.welbetorServerLoginWindowCommand == null)
                {
                    welbetorServerLoginWindowCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            this.ChangeWelbetorServerLoginSetting();

                            StatusProvider.Status = prev;
                        },
                        () => { return true; });
                }

                return welbetorServerLoginWindowCommand;
            }
        }
        #endregion
        #endregion PFBaseMenuButton

        #region Edit


        #region Mode

        /// <summary>
        /// Reads and writes the batch provider's mode directly. Mode changes made elsewhere reach
        /// the binding through BatchJobProvider_AnalysisModeChange, which raises ChangeMode.
        /// </summary>
        public AnalysisMode ChangeMode
        {
            get
            {
                return BatchJobProvider.AnalysisMode;
            }

            set
            {
                BatchJobProvider.AnalysisMode = value;
                RaisePropertyChanged("ChangeMode");
            }
        }

        #endregion edit

        #region server
        /// <summary>
        /// Refreshes every list of the server tab; always executable.
        /// </summary>
        public ICommand UpdateResultListCommand
        {
            get
            {
                if (updateResultListCommand == null)
                {
                    updateResultListCommand = new RelayCommand(
                        () =>
                        {
                            ServerControlViewModel.UpdateAllList();
                        },
                        () => { return true; });
                }

                return updateResultListCommand;
            }
        }
        #endregion

        #region Analyze

        /// <summary>
        /// Single analysis needs a login, idle status, a viewed measurement, an edit protocol, a
        /// selected well and a range navigator without an error.
        /// </summary>
        public ICommand AnalyzeAnalyzeCommand
        {
            get
            {
                if (this.analyzeAnalyzeCommand == null)
                {
                    // StartSingleAnalyze runs directly instead of through the command listener.
                    this.analyzeAnalyzeCommand = new RelayCommand(this.StartSingleAnalyze,
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle &&
           WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null &&
           WindowItemProvider.EditProtocol.IsSelectedWell && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.IsError;
                        });
                }

                return analyzeAnalyzeCommand;
            }
        }

        /// <summary>
        /// Same conditions as single analysis plus Manual mode, because the job is queued into the
        /// batch list rather than run at once.
        /// </summary>
        public ICommand AnalyzeBatchCommand
        {
            get
            {
                if (this.analyzeBatchCommand == null)
                {
                    // SetBatchAnalyze opens the batch naming dialog and queues the job.
                    this.analyzeBatchCommand = new RelayCommand(this.SetBatchAnalyze,
                        () =>
                        {
                            return BatchJobProvider.AnalysisMode == AnalysisMode.Manual &&
            AccountProvider.IsLogin && StatusProvider.IsIdle &&
            WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null &&
            WindowItemProvider.EditProtocol.IsSelectedWell && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.IsError;
                        });
                }

                return analyzeBatchCommand;
            }
        }

        #endregion Analyze

        #region Protocol

        /// <summary>
        /// CanExecute ignores the parameter, while Execute reads its three items, so the binding
        /// must always supply the tuple.
        /// </summary>
        public ICommand SetProtocolToViewerCommand
        {
            get
            {
                if (this.setProtocolToViewerCommand == null)
                {
                    this.setProtocolToViewerCommand = new RelayCommand<Tuple<bool, bool, PropertyViewerViewModel.TabName>>(
                        param => this.SetProtocolToViewer(param.Item1, param.Item2, param.Item3),
                        param => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null);
                }

                return this.setProtocolToViewerCommand;
            }
        }

        #endregion


        #region AnalysisRange

        /// <summary>
        /// Each range command opens a modal range dialog for the edit protocol; all four share the
        /// same enable test.
        /// </summary>
        public ICommand RangeWellsCommand
        {
            get
            {
                if (this.rangeWellsCommand == null)
                {
                    this.rangeWellsCommand = new RelayCommand(
                        this.ShowRangeWellsWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return rangeWellsCommand;
            }
        }

        /// <summary>
        /// 分析対象時間を指定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand RangeTimeCommand
        {
            get
            {
                if (this.rangeTimeCommand == null)
                {
                    this.rangeTimeCommand = new RelayCommand(
                        this.ShowRangeTimepointWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return rangeTimeCommand;
            }
        }

        /// <summary>
        /// 分析対象Fieldを指定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand RangeFieldsCommand
        {
            get
            {
                if (this.rangeFieldsCommand == null)
                {
                    this.rangeFieldsCommand = new RelayCommand(
                        this.ShowRangeFieldsWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return rangeFieldsCommand;
            }
        }

        /// <summary>
        /// Z方向分析位置、方法を指定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand RangeZCommand
        {
            get
            {
                if (this.rangeZCommand == null)
                {
                    this.rangeZCommand = new RelayCommand(
                        this.ShowRangeZWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return rangeZCommand;
            }
        }

        #endregion
        #region AnalysisAssemble

        /// <summary>
        /// 分析条件を呼び出す操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand TemplateLoadCommand
        {
            // Does not require an edit protocol, unlike the assemble commands.
            get
            {
                if (this.templateLoadCommand == null)
                {
                    // The load is queued through nextCommandEngine, the same path the assemble
                    // commands use.
                    this.templateLoadCommand = new RelayCommand(
                        () => { this.nextCommandEngine.SetCommand(this.LoadProtocol); },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null; });
                }

                return templateLoadCommand;
            }
        }

        /// <summary>
        /// 分析条件を保存する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand TemplateSaveCommand
        {
            // Saves the edit protocol, so it needs both a measurement and an edit protocol.
            get
            {
                if (this.templateSaveCommand == null)
                {
                    // SaveProtocol runs directly, not through the listener, because saving does
                    // not take part in the Next chain.
                    this.templateSaveCommand = new RelayCommand(
                        this.SaveProtocol,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return templateSaveCommand;
            }
        }

        /// <summary>
        /// チャンネルを設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleChannelCommand
        {
            // The assemble commands also require the Z range navigator to be free of errors.
            get
            {
                if (this.assembleChannelCommand == null)
                {
                    // The Channel window opens from the listener.
                    this.assembleChannelCommand = new RelayCommand(
                        () => { this.nextCommandEngine.SetCommand(this.ShowAssembleChannelWindow); },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleChannelCommand;
            }
        }

        /// <summary>
        /// オブジェクトを設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleObjectCommand
        {
            get
            {
                if (this.assembleObjectCommand == null)
                {
                    this.assembleObjectCommand = new RelayCommand(
                        () => { this.nextCommandEngine.SetCommand(this.ShowAssembleObjectWindow); },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleObjectCommand;
            }
        }

        /// <summary>
        /// アルゴリズムを設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleAlgorithmCommand
        {
            // The string parameter names the entry to select when the window opens.
            get
            {
                if (this.assembleAlgorithmCommand == null)
                {
                    // The parameter is captured into the queued action, so the value at click time
                    // is the one the window receives.
                    this.assembleAlgorithmCommand = new RelayCommand<string>(
                        name =>
                        {
                            // Passes false for toFixTheErrors: a button click opens the normal
                            // editing mode.
                            Action nextAction = () => { this.ShowAssembleAlgorithmWindow(false, name); };
                            this.nextCommandEngine.SetCommand(nextAction);
                        },
                        name => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleAlgorithmCommand;
            }
        }

        /// <summary>
        /// Channel間のObject連携方法を設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleLinkCommand
        {
            get
            {
                if (this.assembleLinkCommand == null)
                {
                    this.assembleLinkCommand = new RelayCommand<string>(
                        name =>
                        {
                            Action nextAction = () => { this.ShowAssembleLinkWindow(name); };
                            this.nextCommandEngine.SetCommand(nextAction);
                        },
                        name => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleLinkCommand;
            }
        }

        /// <summary>
        /// Z方向に並んだObjectをTrackingする方法を設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleTrackingCommand
        {
            get
            {
                if (this.assembleTrackingCommand == null)
                {
                    this.assembleTrackingCommand = new RelayCommand<string>(
                        name =>
                        {
                            Action nextAction = () => { this.ShowAssembleTrackingWindow(name); };
                            this.nextCommandEngine.SetCommand(nextAction);
                        },
                        name => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleTrackingCommand;
            }
        }

        /// <summary>
        /// Objectの特徴量を設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleFeatureCommand
        {
            get
            {
                if (this.assembleFeatureCommand == null)
                {
                    this.assembleFeatureCommand = new RelayCommand<string>(
                        name =>
                        {
                            Action nextAction = () => { this.ShowAssembleFeatureWindow(name); };
                            this.nextCommandEngine.SetCommand(nextAction);
                        },
                        name => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return assembleFeatureCommand;
            }
        }

        /// <summary>
        /// イベントリスナの破棄
        /// </summary>
        public void Dispose()
        {
            // Removes the handlers added in Initialize, in the same pairs.
            StatusProvider.SoftwareSatusChanged -= this.StatusProvider_SoftwareSatusChanged;
            BatchJobProvider.ChangeListSetting -= this.BatchJobProvider_ChangeListSetting;
            // ChangeProgress was subscribed with the list handler, so it is removed with that same
            // handler.
            BatchJobProvider.ChangeProgress -= this.BatchJobProvider_ChangeListSetting;
            BatchJobProvider.AnalysisModeChange -= this.BatchJobProvider_AnalysisModeChange;
            // The same handler is used for AnalysisModeChange, so a mode switch recomputes
            // IsModeChange.
            BatchJobProvider.AnalysisModeChange -= this.StatusProvider_SoftwareSatusChanged;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock -= this.ViewMeasurement_ChangeMeasurementBlock;
            // The Python tool start handler is removed as well.
            this.PythonToolProvider.Started -= this.PythonToolProvider_Started;
           
            // Disposes the listener that queues the load and assemble steps.
            this.nextCommandEngine.Dispose();
        }

        #endregion AnalysisAssemble

        #region Visualization　Image

        /// <summary>
        /// Runs a recognition-only preview on the images currently displayed; same enable test as
        /// the assemble commands.
        /// </summary>
        public ICommand RecognizeCommand
        {
            get
            {
                if (this.recognizeCommand == null)
                {
                    this.recognizeCommand = new RelayCommand(
                        this.StartRecognition,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return recognizeCommand;
            }
        }

        /// <summary>
        /// The Pre-Analyze button and the Feature window's default Next step both reach this
        /// command.
        /// </summary>
        public ICommand PreviewAnalyzeCommand
        {
            get
            {
                if (this.previewAnalyzeCommand == null)
                {
                    // The parameter decides whether the preview range dialog opens first.
                    this.previewAnalyzeCommand = new RelayCommand<object>(
                        param =>
                        {
                            // A bool parameter selects whether the range dialog is shown. Any
                            // other or null parameter means show it.
                            var showChangeWindow = param != null && param.GetType() == typeof(bool) ? (bool)param : true;
                            this.StartPreviewAnalyze(showChangeWindow);
                        },
                        param =>
                        {
                            // isReady holds the common login, idle and source conditions before
                            // the preview-specific checks.
                            bool isReady = AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null;
                            // Updates HasGateProtocol as a side effect of CanExecute, so the
                            // button state follows the protocol on each requery.
                            this.HasGateProtocol = WindowItemProvider.EditProtocol.Source != null && WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.GateSettingList.Exists(i => i.GateInfoList.Count > 0);
                            // Computed the same way as in Execute, so enabling matches the path
                            // that will run.
                            var showChangeWindow = param != null && param.GetType() == typeof(bool) ? (bool)param : true;
                            // Without the dialog, a selected well is required because no range can
                            // be chosen.
                            return isReady && (showChangeWindow || WindowItemProvider.EditProtocol.IsSelectedWell) && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.IsError;
                        });
                }

                return previewAnalyzeCommand;
            }
        }

        #endregion Visualization

        #region Vizualization　plot

        /// <summary>
        /// Gateを設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssembleGateCommand
        {
            // Gates can only be edited on existing analysis results whose protocol matches the
            // edit protocol up to the feature stage.
            get
            {
                if (this.assembleGateCommand == null)
                {
                    this.assembleGateCommand = new RelayCommand<string>(
                        this.ShowAssembleGateWindow,
                        name => 
                        {
                            // hasReady also requires analysis data with a feature DB, because the
                            // comparison below reads the protocol saved in that DB.
                            bool hasReady = AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData && WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError;
                            bool isProtocol = false;
                            if(hasReady)
                            {
                                // The DB info may be null; the null-conditional read then falls
                                // back to the viewed protocol.
                                var dbInfo = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetFeatureDBInfo();
                                // The protocol saved in the feature DB takes precedence. The
                                // viewed protocol is used only when the DB has none.
                                var srcProtocol = dbInfo?.AnalysisProtocol != null ? dbInfo.AnalysisProtocol : WindowItemProvider.ViewMeasurement.Protocol.Source;
                                // The edit protocol is the right-hand side of every comparison
                                // below.
                                var editProtocol = WindowItemProvider.EditProtocol.Source;

                                // Gates can be edited only when every stage up to features matches
                                // the analyzed data as serialized text. Object settings are
                                // compared with different GetElement flags on each side.
                                bool channelProtocol = srcProtocol.ChannelSetting.GetElement().ToString() == editProtocol.ChannelSetting.GetElement().ToString();
                                bool objectProtocol = srcProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList.GetElement(false).ToString() == editProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList.GetElement(true).ToString();
                                bool linkProtocol = srcProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.GetElement().ToString() == editProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.GetElement().ToString();
                                bool trackingProtocol = srcProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.GetElement().ToString() == editProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.GetElement().ToString();
                                bool featureProtocol = srcProtocol.ImagingAnalysisProtocol.FeatureSettingList.GetElement().ToString() == editProtocol.ImagingAnalysisProtocol.FeatureSettingList.GetElement().ToString();
                                // One differing stage is enough to disable the button. Example:
                                // identical channels and objects but a changed feature list gives
                                // false.
                                isProtocol = channelProtocol && objectProtocol && linkProtocol && trackingProtocol && featureProtocol;
                            }

                            // Without hasReady the comparison is skipped and the result is false.
                            return hasReady && isProtocol;
                        });
                }

                return assembleGateCommand;
            }
        }

        /// <summary>
        /// 後処理を設定する操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand AssemblePostCommand
        {
            get
            {
                if (this.assemblePostCommand == null)
                {
                    this.assemblePostCommand = new RelayCommand(
                        this.ShowAssemblePostWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return assemblePostCommand;
            }
        }

        /// <summary>
        /// Shows the experiment information for the viewed measurement in a modal window owned by
        /// the host window.
        /// </summary>
        public ICommand InformationExperimentCommand
        {
            get
            {
                if (this.informationExperimentCommand == null)
                {
                    this.informationExperimentCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // The window receives the viewed measurement provider itself.
                            var win = new InformationExperimentWindow(WindowItemProvider.ViewMeasurement);
                            win.Owner = GetTargetWindow(this);
                            var result = win.ShowDialog();

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return informationExperimentCommand;
            }
        }

        /// <summary>
        /// Opens the preprocess dialog for the edit protocol.
        /// </summary>
        public ICommand InformationPreprocessCommand
        {
            get
            {
                if (this.informationPreprocessCommand == null)
                {
                    this.informationPreprocessCommand = new RelayCommand(
                        this.ShowInformationPreprocessWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return informationPreprocessCommand;
            }
        }
        #region Deep Learning Windows

        /// <summary>
        /// Runs the detection data window and its reopen loop while the status is Busy.
        /// </summary>
        public ICommand MakeDeepDetectionDataCommand
        {
            get
            {
                if (this.makeDeepDetectionDataCommand == null)
                {
                    this.makeDeepDetectionDataCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // The detection window flow runs inside the Busy status.
                            StartDeepLearningDetectionWindow();

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return makeDeepDetectionDataCommand;
            }
        }
       
        public ICommand MakeDeepSegmentationDataCommand
        {
            get
            {
                if (this.makeDeepSegmentationDataCommand == null)
                {
                    this.makeDeepSegmentationDataCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            StartDeepLearningSegmentationWindow();

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null && !this.NavigationViewerViewModel.AnalysisRangeNavigatorViewModel.ZViewModel.IsError; });
                }

                return makeDeepSegmentationDataCommand;
            }
        }

        /// <summary>
        /// Opens the training window; it only needs a login and idle status, not a measurement.
        /// </summary>
        public ICommand StartDeepTrainingCommand
        {
            get
            {
                if (this.startDeepTrainingCommand == null)
                {
                    this.startDeepTrainingCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // The training window is owned by the host window and receives the
                            // Python setting and the deep learning engine setting.
                            CommonWindowViewModel.OpenTrainWindowBase(true, true, true, false, this.SettingProvider.SystemSetting.PythonSetting, this.SettingProvider.DeepLearningEngineSetting, null, null, null, owner: GetTargetWindow(this));

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle; });
                }

                return startDeepTrainingCommand;
            }
        }

        #endregion


        #endregion Vizualization

        #region View　

        /// <summary>
        /// Each view command activates a docked pane by its DockManagerContent name; these are
        /// always executable.
        /// </summary>
        public ICommand ImageViewControlCommand
        {
            get
            {
                if (this.imageViewControlCommand == null)
                {
                    this.imageViewControlCommand = new RelayCommand(
                        () =>
                        {
                            // The pane name is the enum value as text, so it must match the name
                            // used by the dock panel.
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.Image.ToString());
                        },
                        () => { return true; });
                }

                return imageViewControlCommand;
            }
        }
        public ICommand ThumbnaiImageViewerCommand
        {
            get
            {
                if (this.thumbnaiImageViewerCommand == null)
                {
                    this.thumbnaiImageViewerCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.ThumbnailImage.ToString());
                        },
                        () => { return true; });
                }

                return thumbnaiImageViewerCommand;
            }
        }
        /// <summary>
        /// 画像3Dビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand ImageView3DControlCommand
        {
            get
            {
                if (this.imageView3DControlCommand == null)
                {
                    this.imageView3DControlCommand = new RelayCommand(
                        () =>
                        {
                            // Does nothing unless the 3D viewer option is active.
                            if (Use3DViewer)
                            {
                                // The 3D pane is activated only when the option is on.
                                this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.Image3D.ToString());
                            }
                        },
                        () => { return true; });
                }

                return imageView3DControlCommand;
            }
        }



        /// <summary>
        /// 細胞情報ビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand CellImformationControlCommand
        {
            get
            {
                if (this.cellImformationControlCommand == null)
                {
                    this.cellImformationControlCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.CellInformation.ToString());
                        },
                        () => { return true; });
                }

                return cellImformationControlCommand;
            }
        }
        /// <summary>
        /// 画像コントラスト調整画面を開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand ImageContrastControlCommand
        {
            get
            {
                if (this.imageContrastControlCommand == null)
                {
                    this.imageContrastControlCommand = new RelayCommand(
                        () =>
                        {
                            // Non-modal window. The shared ContrastSettingViewModel is
                            // re-initialized on every open.
                            var contrastSettingWindow = new ContrastSettingWindow();
                            // The window uses the shared view model as its data context.
                            ContrastSettingViewModel contrastSetting = this.ContrastSettingViewModel;
                            contrastSettingWindow.DataContext = contrastSetting;
                            // Initialize is called after the data context is set, on every open.
                            contrastSetting.Initialize(true, false);
                            contrastSettingWindow.Show();
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return imageContrastControlCommand;
            }
        }

        /// <summary>
        /// Opens the region view setting window non-modally with the shared view model.
        /// </summary>
        public ICommand ShowRegionViewSettingCommand
        {
            get
            {
                if (this.showRegionViewSettingCommand == null)
                {
                    this.showRegionViewSettingCommand = new RelayCommand(
                        this.ShowRegionViewSetting,
                        () => { 
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return showRegionViewSettingCommand;
            }
        }

        /// <summary>
        /// Cellビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand CellChartCommand
        {
            get
            {
                if (this.cellChartCommand == null)
                {
                    this.cellChartCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.CellChart.ToString());
                        },
                        () => { return true; });
                }

                return cellChartCommand;
            }
        }

        /// <summary>
        /// Statsビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand StatsChartCommand
        {
            get
            {
                if (this.statsChartCommand == null)
                {
                    this.statsChartCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.StatsChart.ToString());
                        },
                        () => { return true; });
                }

                return statsChartCommand;
            }
        }

        /// <summary>
        /// Trackingビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand TrackingChartCommand
        {
            get
            {
                if (this.trackingChartCommand == null)
                {
                    this.trackingChartCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.TrackingChart.ToString());
                        },
                        () => { return true; });
                }

                return trackingChartCommand;
            }
        }

        /// <summary>
        /// TrackingStatsビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand TrackingStatsChartCommand
        {
            get
            {
                if (this.trackingStatsChartCommand == null)
                {
                    this.trackingStatsChartCommand = new RelayCommand(
                        () =>
                        {
                            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.TrackingStatsChart.ToString());
                        },
                        () => { return true; });
                }

                return trackingStatsChartCommand;
            }
        }

        /// <summary>
        /// Logビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand ShowLogViewerCommand
        {
            get
            {
                if (this.showLogViewerCommand == null)
                {
                    this.showLogViewerCommand = new RelayCommand(
                        this.ShowLogViewer,
                        () => { return true; });
                }

                return showLogViewerCommand;
            }
        }

        /// <summary>
        /// Navigationビューを開く操作でクリックされるボタンのコマンド
        /// </summary>
        public ICommand ShowNavigationViewerCommand
        {
            get
            {
                if (this.showNavigationViewerCommand == null)
                {
                    this.showNavigationViewerCommand = new RelayCommand(
                        this.ShowNavigationViewer,
                        () => { return true; });
                }

                return showNavigationViewerCommand;
            }
        }

        public ICommand ShowPropertyViewerCommand
        {
            get
            {
                if (this.showPropertyViewerCommand == null)
                {
                    this.showPropertyViewerCommand = new RelayCommand(
                        this.ShowPropertyViewer,
                        () => { return true;});
                }

                return showPropertyViewerCommand;
            }
        }

        #endregion View

        #region Report

        #region Image Output

        /// <summary>
        /// ReportSnapShot
        /// </summary>
        public ICommand ReportSnapShotCommand
        {
            get
            {
                if (this.reportSnapShotCommand == null)
                {
                    // Captures the main panel into the measurement's Reports folder with the
                    // status Busy. Enabled only on tabs 2 and 3.
                    this.reportSnapShotCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // GetImage is the frame source, "Report" the default name and the
                            // Reports folder the default target.
                            var result = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                            // The report folder listing is refreshed only when the export
                            // succeeded and the target was the user's own choice.
                            if (result.Item1 && result.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                            {
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && (SelectedRibbonIndex == 2 || SelectedRibbonIndex == 3); });
                }

                return reportSnapShotCommand;
            }
        }

        /// <summary>
        /// ReportMovie
        /// </summary>
        public ICommand ReportMovieCommand
        {
            get
            {
                if (this.reportMovieCommand == null)
                {
                    this.reportMovieCommand = new RelayCommand(
                        () =>
                        {
                            SoftwareStatus prev = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Busy;

                            // The movie uses the viewed protocol's time points clipped to the
                            // block's TMin..TMax. The cursor is moved via Update for each frame.
                            var tpList = WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin, WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax);
                            // Stored in the shared export setting, so the movie export walks these
                            // time points.
                            imageExportSetting.AnalysisedTimePoints = tpList.ToList();
                            // The cursor time before export is passed to Execute_Movie together
                            // with Update, the callback that moves the cursor.
                            var currentTime = WindowItemProvider.MainWindowCursor.T;

                            // Same folder rules as the snapshot, with the movie writer instead of
                            // a single frame.
                            var result = ImageExportSettingVM.Execute_Movie(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports, Update, currentTime);
                            if (result.Item1 && result.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                            {
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }

                            StatusProvider.Status = prev;
                        },
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && (SelectedRibbonIndex == 2 || SelectedRibbonIndex == 3); });
                }

                return reportMovieCommand;
            }
        }

        /// <summary>
        /// Callback for the movie export: moves the main window cursor to the given time point, so
        /// the next captured frame shows it.
        /// </summary>
        public void Update(int time)
        {
            WindowItemProvider.MainWindowCursor.SetT(time);
        }

        /// <summary>
        /// Raise BarClosing and BarOpening for the view around report capture.
        /// </summary>
        public void BarCloseForReport()
        {
            this.BarClosing();
        }

        /// <summary>
        /// Counterpart of BarCloseForReport.
        /// </summary>
        public void BarOpenForReport()
        {
            this.BarOpening();
        }

        /// <summary>
        /// Renders the main panel into a bitmap sized to its laid-out size, using the DPI and pixel
        /// format held in imageExportSetting. Both report exports use it as their frame source.
        /// </summary>
        BitmapSource GetImage()
        {
            // The previous status is captured and restored before returning the bitmap.
            SoftwareStatus prev = StatusProvider.Status;
            // DataTabControlling plus DoEvents lets the UI settle into capture layout before
            // rendering.
            StatusProvider.Status = SoftwareStatus.DataTabControlling;
            UIThreadUtil.DoEvents();

            // Must be assigned by the view before a capture.
            var mainPanel = GetMainPannelFrameworkElement();

            //マージンいったんゼロに
            var orgTime = GetRibbonTopMargin();
            // The panel top margin is set to the ribbon offset and the layout is updated, so
            // ActualWidth and ActualHeight match what is rendered. These sizes set the bitmap
            // size.
            mainPanel.Margin = new Thickness(0, orgTime, 0, 0);
            mainPanel.UpdateLayout();
            // The measured size is also stored in the shared export setting, where the export
            // dialog can read it.
            imageExportSetting.ImageWidth = (int)mainPanel.ActualWidth;
            imageExportSetting.ImageHeight = (int)mainPanel.ActualHeight;

            // Example: a panel laid out at 1200.7 by 800.2 gives a 1200 by 800 bitmap, because the
            // casts truncate.
            var rtb = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight, imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            rtb.Render(mainPanel);

            //元のマージンに戻す
            mainPanel.Margin = new Thickness(10, 10, 10, 10);

            // After rendering, the margin is set to a fixed 10 on every side before the status is
            // restored.
            StatusProvider.Status = prev;
            return rtb;
        }

        #endregion Image Output

        /// <summary>
        /// スナップショットレポートの作成ウインドウを開く
        /// </summary>
        public ICommand ReportMultiSnapCommand
        {
            get
            {
                if (this.reportMultiSnapCommand == null)
                {
                    this.reportMultiSnapCommand = new RelayCommand(
                        this.ShowReportMultiSnapWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return reportMultiSnapCommand;
            }
        }

        /// <summary>
        /// ムービーレポートの作成ウインドウを開く
        /// </summary>
        public ICommand ReportMultiMovieCommand
        {
            get
            {
                if (this.reportMultiMovieCommand == null)
                {
                    this.reportMultiMovieCommand = new RelayCommand(
                        this.ShowReportMultiMovieWindow,
                        () => { return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null; });
                }

                return reportMultiMovieCommand;
            }
        }

        /// <summary>
        /// CSV Output
        /// </summary>
        public ICommand ReportCSVCommand
        {
            get
            {
                if (this.reportCSVCommand == null)
                {
                    // Requires analysis data with a feature DB, because the export reads analysed
                    // features.
                    this.reportCSVCommand = new RelayCommand(
                        ShowCSVReportWindow,
                        () =>{return AccountProvider.IsLogin&& StatusProvider.IsIdle&& WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData && WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB != null && WindowItemProvider.EditProtocol.Source != null;});
                }

                return reportCSVCommand;
            }
        }
        #endregion Report

        #region SaveViewSetting

        /// <summary> Save ViewSetting ToolBarButtonCommand. </summary>
        public ICommand SaveViewSettingCommand
        {
            get
            {
                if (this.saveViewSettingCommand == null)
                {
                    // Enabled only when IsPreview has a value and that value is false; a null
                    // IsPreview disables saving.
                    this.saveViewSettingCommand = new RelayCommand(
                        this.SaveViewSetting,
                        () => 
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle &&
                                WindowItemProvider.ViewMeasurement.Source != null && 
                                (WindowItemProvider.ViewMeasurement.Folders.IsPreview.HasValue && !WindowItemProvider.ViewMeasurement.Folders.IsPreview.Value);
                        });
                }

                return this.saveViewSettingCommand;
            }
        }
        #endregion SaveViewSetting


        #endregion edit

        #region Initialize

        /// <summary>
        /// 初期化
        /// <para> 初期化の呼び出し前はNG </para>
        /// </summary>
        public void Initialize()
        {
            // Each subscription here has a matching removal in Dispose, which must be kept in
            // step.
            this.StatusProvider.SoftwareSatusChanged += this.StatusProvider_SoftwareSatusChanged;
            // Batch list changes only trigger a command requery.
            BatchJobProvider.ChangeListSetting += this.BatchJobProvider_ChangeListSetting;
            // ChangeProgress reuses the list handler, so every progress tick also requeries
            // CanExecute.
            BatchJobProvider.ChangeProgress += this.BatchJobProvider_ChangeListSetting;
            BatchJobProvider.AnalysisModeChange += this.BatchJobProvider_AnalysisModeChange;
            // A mode change triggers two handlers: one raises ChangeMode, the other recomputes
            // IsModeChange and refreshes the buttons.
            BatchJobProvider.AnalysisModeChange += this.StatusProvider_SoftwareSatusChanged;
            // A new measurement block clears the remembered preview range.
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock += this.ViewMeasurement_ChangeMeasurementBlock;
            // Python tool start failures are reported by message box.
            this.PythonToolProvider.Started += this.PythonToolProvider_Started;
        }

        /// <summary>
        /// Adapter for the three-argument status event; only the analysis mode is used.
        /// </summary>
        private void StatusProvider_SoftwareSatusChanged(SoftwareStatus arg1, SoftwareStatus arg2, AnalysisMode analysisMode)
        {
            this.StatusProvider_SoftwareSatusChanged(analysisMode);
        }

        /// <summary>
        /// ソフトウェアの状態が変化したときに呼び出される
        /// </summary>
        /// <param name="analysisMode"></param>
        private void StatusProvider_SoftwareSatusChanged(AnalysisMode analysisMode)
        {
            // UpdateViewSettingButtons runs before IsModeChange is recomputed. Example: Auto mode
            // with status Busy and no waiting auto job gives true, with one waiting auto job gives
            // false; Manual mode with Busy gives false.
            this.UpdateViewSettingButtons();

            // && binds tighter than ||. Manual mode allows an idle program, a waiting automatic
            // analysis or a data-tab capture. Auto mode allows the idle and waiting states, or any
            // state once no auto job is waiting.
            this.IsModeChange = (this.BatchJobProvider.AnalysisMode == AnalysisMode.Manual && 
                                    (this.StatusProvider.IsIdle ||
                                     this.StatusProvider.Status == SoftwareStatus.BatchPreparation ||
                                     this.StatusProvider.Status == SoftwareStatus.DataTabControlling)) || this.BatchJobProvider.AnalysisMode == AnalysisMode.Auto 
                                      && (this.StatusProvider.IsIdle ||
                                          this.StatusProvider.Status == SoftwareStatus.BatchPreparation ||
                                          this.BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count == 0);
            //standby時と追加されたJobが全部どっかに行っちゃった時

            // ChangeForceControlToCallCanExecute
            this.ForceControlToCallCanExecute();
        }

        /// <summary>
        /// Batch list and progress changes only requery CanExecute, so the batch buttons follow job
        /// state.
        /// </summary>
        private void BatchJobProvider_ChangeListSetting(BatchAnalysisSetting arg1, AnalysisJob arg2)
        {
            this.ForceControlToCallCanExecute();
        }

        /// <summary>
        /// Relays the mode change to the ChangeMode binding.
        /// </summary>
        private void BatchJobProvider_AnalysisModeChange(AnalysisMode obj)
        {
            this.RaisePropertyChanged("ChangeMode");
        }

        /// <summary>
        /// MeasurementBlockが変わった際にプレビュー解析範囲をリセットする
        /// </summary>
        /// <param name="obj"></param>
        private void ViewMeasurement_ChangeMeasurementBlock(MeasurementDataProvider obj)
        {
            // A new measurement block makes the old preview range meaningless.
            this.PreviewAnalysisRangeSetting = null;
        }

        /// <summary>
        /// Shows the start message only when the Python tool failed to start.
        /// </summary>
        private void PythonToolProvider_Started(bool result, string msg)
        {
            if (!result)
            {
                MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// ViewSettingButtonのCanExecuteに関わるイベントの更新を発行する
        /// </summary>
        private void UpdateViewSettingButtons()
        {
            this.RaisePropertyChanged("IsEnableContrastSettingPopup"); //Contrastボタンのenable条件更新
            this.RaisePropertyChanged("IsEnableRegionViewSettingPopup"); //ShowRegionViewSettingボタンのenable条件更新
            this.RaisePropertyChanged("IsEnableLayoutSettingSettingPopup"); //ShowDockManagerLayoutボタンのenable条件更新
            this.RaisePropertyChanged("DeepLearningButtonVisibility"); //Deep Learning系ボタンのvisibility条件更新
            // The child view models may still be unset, so each is checked before it is asked to
            // recheck its controls.
            if (this.AutoPlayViewModel != null)
            {
                this.AutoPlayViewModel.CheckControlEnable();
            }

            if (this.MultiImageViewModel != null)
            {
                this.MultiImageViewModel.CheckControlEnable();
            }

            if (this.MultiThumbnailImageViewModel != null)
            {
                this.MultiThumbnailImageViewModel.CheckControlEnable();
            }

            if (this.MultiImage3DViewModel != null)
            {
                this.MultiImage3DViewModel.CheckControlEnable();
            }

            if (this.CellImformationViewModel != null)
            {
                this.CellImformationViewModel.CheckControlEnable();
            }

            if (this.MultiCellChartViewModel != null)
            {
                this.MultiCellChartViewModel.CheckControlEnable();
            }

            if (this.MultiStatsChartViewModel != null)
            {
                this.MultiStatsChartViewModel.CheckControlEnable();
            }

            if (this.MultiTrackingChartViewModel != null)
            {
                this.MultiTrackingChartViewModel.CheckControlEnable();
            }

            if (this.MultiTrackingStatsChartViewModel != null)
            {
                this.MultiTrackingStatsChartViewModel.CheckControlEnable();
            }

            //ContrastSetting
            bool isReady = this.AccountProvider.IsLogin && 
                            this.StatusProvider.IsIdle && 
                            WindowItemProvider.ViewMeasurement.Source != null;
            // Saving needs a stored measurement: IsPreview must have a value and be false.
            // Example: IsPreview null gives false even when idle and logged in.
            bool isEnableSaveButton = isReady && 
                ( WindowItemProvider.ViewMeasurement.Folders.IsPreview.HasValue && 
                !WindowItemProvider.ViewMeasurement.Folders.IsPreview.Value );
            if (this.ContrastSettingViewModel != null)
            {
                // The default button only needs the ready test, so it stays available for a
                // preview measurement.
                this.ContrastSettingViewModel.IsEnableSaveButton = isEnableSaveButton;
                this.ContrastSettingViewModel.IsEnableDefaltButton = isReady;
            }
            // Dereferences MultiImage3DViewModel without a null check, so it must be set before a
            // status change arrives.
            if (this.MultiImage3DViewModel.ContrastSettingViewModel != null)
            {
                this.MultiImage3DViewModel.ContrastSettingViewModel.IsEnableSaveButton = isEnableSaveButton;
                this.MultiImage3DViewModel.ContrastSettingViewModel.IsEnableDefaltButton = isReady;
            }

            //RegionViewSettingControl
            if (this.RegionViewSettingViewModel != null)
            {
                // The region view settings have only a save button here, driven by the same rule.
                this.RegionViewSettingViewModel.IsEnableSaveButton = isEnableSaveButton;
            }
            if (this.MultiImage3DViewModel.RegionViewSettingViewModel != null)
            {
                this.MultiImage3DViewModel.RegionViewSettingViewModel.IsEnableSaveButton = isEnableSaveButton;
            }
        }


        #endregion Initialize

        #region Private メソッド

        #region 解析関連メソッド

        /// <summary>
        /// 単体解析を始める
        /// </summary>
        private void StartSingleAnalyze()
        {
            // The status stays Busy while the naming dialog is open and is put back before the
            // analysis itself starts.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            // The preprocess type decides the reserved folder-name length, the dialog title suffix
            // and which analysis path runs.
            InfomationPreprocessType type = InformationPreprocessViewModel.GetInfomationPreprocessType(WindowItemProvider.EditProtocol.Source.PreProcessList);
            int diffByteCount = this.GetDiffByteCount(type);

            // The naming dialog is owned by the host window.
            AnalyzeSinglePrefixWindow prefixWindow = new AnalyzeSinglePrefixWindow();
            prefixWindow.Owner = GetTargetWindow(this);

            // The prefix limit is reduced by the preprocess-specific extra length, for example 6
            // for DeepImageResponse.
            prefixWindow.MaxSuffixByteCount = prefixWindow.MaxSuffixByteCount - diffByteCount;
            // The default keyword is trimmed by the difference again on top of the already reduced
            // maximum. For example, a maximum of 30 becomes 24, and the text is trimmed to 18.
            prefixWindow.SuffixText = StringUtil.Trimming(this.GetDefaultAnalysisFolderKeyword(), prefixWindow.MaxSuffixByteCount - diffByteCount);
            // Only the two deep types change the title; Normal keeps it as it is.
            if (type == InfomationPreprocessType.DeepImageResponse)
            {
                prefixWindow.Title = prefixWindow.Title + "  DeepImageResponse";
            }
            else if(type == InfomationPreprocessType.DeepImageThreshold)
            {
                prefixWindow.Title = prefixWindow.Title + "  DeepImageThreshold";
            }

            // A false or null result ends the method after the status is restored.
            bool? prefixResult = prefixWindow.ShowDialog();

            // The status is restored before the analysis starts. The analysis windows set their
            // own status.
            StatusProvider.Status = prev;

            if (prefixResult.HasValue && prefixResult.Value)
            {
                // With the Welbetor server enabled, deep preprocess types also take the normal
                // analysis path.
                if(type == InfomationPreprocessType.Normal || this.SettingProvider.ActivateOptionSetting.EnableWelbetorServer)
                {
                    // Normal analysis runs in a modal window with the entered suffix.
                    this.StartSingleAnalyzeBase(prefixWindow);
                }
                else if(type == InfomationPreprocessType.DeepImageResponse)
                {
                    // The deep paths run without their own window here.
                    this.StartSingleDeepImageResponse(prefixWindow);
                }
                else if(type == InfomationPreprocessType.DeepImageThreshold)
                {
                    this.StartSingleDeepImageThreshold(prefixWindow);
                }
                
            }
        }


        /// <summary>
        /// 解析結果のフォルダ名の長さの差を取得する
        /// </summary>
        /// <param name="type">前処理のタイプ</param>
        /// <returns>相対差</returns>
        private int GetDiffByteCount(InfomationPreprocessType type)
        {
            // Extra folder-name length reserved for DeepImageResponse. Other types reserve none.
            if(type == InfomationPreprocessType.DeepImageResponse)
            {
                return 6;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 編集中のプロトコル名からanalysisフォルダ名のキーワードを取得する
        /// </summary>
        /// <returns></returns>
        private string GetDefaultAnalysisFolderKeyword()
        {
            // The user name is the fallback when the edit protocol has no name.
            string suffix = this.AccountProvider.Account.UserName; //暫定的にユーザー名をキーワードとする
            // Each level is checked, so a missing protocol, missing information or missing name
            // falls back to the user name.
            if (this.WindowItemProvider.EditProtocol.Source != null &&
                this.WindowItemProvider.EditProtocol.Source.ProtocolInformation != null &&
                this.WindowItemProvider.EditProtocol.Source.ProtocolInformation.Name != null)
            {
                suffix = this.WindowItemProvider.EditProtocol.Source.ProtocolInformation.Name;
            }
            return suffix;
        }

        /// <summary>
        /// 通常の単体解析を実行する
        /// </summary>
        /// <param name="prefixWindow">解析フォルダ名を入力したウィンドウ</param>
        private void StartSingleAnalyzeBase(AnalyzeSinglePrefixWindow prefixWindow)
        {
            // The fast analysis flag comes from the naming dialog, and the stop confirmation is
            // enabled.
            AnalyzeSingleViewModel vm = new AnalyzeSingleViewModel { IsShowCheckStopWindow = true, IsFastAnalysisMode = prefixWindow.IsFastAnalysisMode };
            AnalyzeSingleWindow window = new AnalyzeSingleWindow();
            window.Owner = GetTargetWindow(this);
            window.DataContext = vm;
            // Start is called with the suffix before the window is shown modally.
            vm.Start(prefixWindow.SuffixText);
            window.ShowDialog();
            vm.Dispose();

            // After the window closes, the viewed measurement's analysis folder is recorded as the
            // last opened one.
            WindowItemProvider.LastOpenMeasurementInfo.Update(WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder);
        }

        /// <summary>
        /// DeepImageResponseの単体解析を実行する
        /// </summary>
        /// <param name="prefixWindow">解析フォルダ名を入力したウィンドウ</param>
        private void StartSingleDeepImageResponse(AnalyzeSinglePrefixWindow prefixWindow)
        {
            // The constructor flag is false, and Start runs before Dispose with the entered
            // suffix.
            DeepImageResponseViewModel vm = new DeepImageResponseViewModel(false);
            vm.Start(prefixWindow.SuffixText);
            vm.Dispose();

            WindowItemProvider.LastOpenMeasurementInfo.Update(WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder);
        }

        /// <summary>
        /// DeepImageThresholdの単体解析を実行する
        /// </summary>
        /// <param name="prefixWindow">解析フォルダ名を入力したウィンドウ</param>
        private void StartSingleDeepImageThreshold(AnalyzeSinglePrefixWindow prefixWindow)
        {
            // Same flow as DeepImageResponse with the threshold view model.
            DeepImageThresholdViewModel vm = new DeepImageThresholdViewModel(false);
            vm.Start(prefixWindow.SuffixText);
            vm.Dispose();

            WindowItemProvider.LastOpenMeasurementInfo.Update(WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder);
        }

        /// <summary>
        /// バッチ解析を開始する
        /// </summary>
        private void SetBatchAnalyze()
        {
            // Uses the same preprocess type and folder-name reservation as single analysis.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            InfomationPreprocessType type = InformationPreprocessViewModel.GetInfomationPreprocessType(WindowItemProvider.EditProtocol.Source.PreProcessList);
            int diffByteCount = this.GetDiffByteCount(type);

            // The protocol suffix defaults to the user name, and protocols are saved under the
            // user protocol folder with the .ptl extension.
            AnalyzeBatchWindow batchPrefixWindow = new AnalyzeBatchWindow
            {
                Owner = GetTargetWindow(this),
                InitialProtocolSuffix = this.AccountProvider.Account.UserName,
                UserProtocol = FolderUtil.UserProtocol,
                File_Extension = ".ptl"
            };

            batchPrefixWindow.MaxSuffixByteCount = batchPrefixWindow.MaxSuffixByteCount - diffByteCount;
            batchPrefixWindow.SuffixText = StringUtil.Trimming(this.GetDefaultAnalysisFolderKeyword(), batchPrefixWindow.MaxSuffixByteCount - diffByteCount);
            // The protocol name defaults to the same trimmed keyword as the folder suffix.
            batchPrefixWindow.ProtocolText = batchPrefixWindow.SuffixText;

            if (type == InfomationPreprocessType.DeepImageResponse)
            {
                batchPrefixWindow.Title = batchPrefixWindow.Title + "  DeepImageResponse";
            }
            else if(type == InfomationPreprocessType.DeepImageThreshold)
            {
                batchPrefixWindow.Title = batchPrefixWindow.Title + "  DeepImageThreshold";
            }

            // The status stays Busy during the dialog and is restored at the end in both outcomes.
            bool? batchPrefixResult = batchPrefixWindow.ShowDialog();

            if (batchPrefixResult.HasValue && batchPrefixResult.Value)
            {
                // The description is written into the edit protocol before the job is queued, so
                // the job carries it.
                WindowItemProvider.EditProtocol.Source.ProtocolInformation.Description = batchPrefixWindow.Description;
                // Queues the job with the edit protocol, the protocol name, the folder suffix and
                // the measurement folder, then calls ChangeListSettingOut.
                BatchJobProvider.AddAnalysisJob(WindowItemProvider.EditProtocol, batchPrefixWindow.ProtocolText, batchPrefixWindow.SuffixText, WindowItemProvider.ViewMeasurement.Folders.MeasurementFolder);
                BatchJobProvider.ChangeListSettingOut();
            }

            // Restored on both OK and cancel.
            StatusProvider.Status = prev;
        }

        /// <summary>
        /// 自動解析のネットワークノードを指定
        /// </summary>
        private void ChangeNetworkNodeSetting()
        {
            // Opens the network node dialog and applies the chosen local and remote node to the
            // auto-analysis setting on OK.
            AutoAnalysisNetworkSettingWindow window = new AutoAnalysisNetworkSettingWindow();
            AutoAnalysisNetworkSettingWindowViewModel vm = new AutoAnalysisNetworkSettingWindowViewModel();
            vm.Initialize();
            window.DataContext = vm;
            // The dialog is topmost and has no owner set.
            window.Topmost = true;

            bool? result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // Track whether a local or remote row was selected, which decides whether the node
                // is stored and the UDP side restarted.
                bool isUpdate = false;
                bool isUpdateRemoteNetwork = false;

                var nettingSetting = BatchJobProvider.GetNetworkSettings();
                var networkSetting = new NetworkNode();

                // The object created above is discarded. Edits go straight into the current
                // network node, which is also stored as CommunicationList[0].
                networkSetting = nettingSetting.CurrentNetworkNode;

                // Selected local rows set the local IP and port.
                foreach (var item in vm.NetworkPropertyList)
                {
                    if (item.IsSelected)
                    {
                        networkSetting.LocalIP = item.HostAddress;
                        // int.Parse throws on a non-numeric port. If several rows are selected,
                        // the last one wins.
                        networkSetting.LocalPort = int.Parse(item.HostPortNumber);
                        isUpdate = true;
                    }
                }

                // Selected remote rows set the remote IP and port; int.Parse throws on a
                // non-numeric port.
                foreach (var item in vm.RemoteNetworkPropertyList)
                {
                    if (item.IsSelected)
                    {
                        networkSetting.IP = item.RemoteAddress;
                        networkSetting.Port = int.Parse(item.RemotePortNumber);
                        isUpdateRemoteNetwork = true;
                    }
                }

                // Without a selected row the communication list and connection are left as they
                // were.
                if (isUpdate || isUpdateRemoteNetwork)
                {
                    // When no auto-analysis setting exists, one is created holding this node.
                    if (SettingProvider.UserSetting.AutoAnalysisSetting != null)
                    {
                        if (SettingProvider.UserSetting.AutoAnalysisSetting.CommunicationList.Count != 0)
                        {
                            // Only the first communication entry is used. It is replaced, or added
                            // when the list is empty.
                            SettingProvider.UserSetting.AutoAnalysisSetting.CommunicationList[0] = networkSetting;
                        }
                        else
                        {
                            SettingProvider.UserSetting.AutoAnalysisSetting.CommunicationList.Add(networkSetting);
                        }
                    }
                    else
                    {
                        // A new setting holds the node as its single entry.
                        AutoAnalysisSetting auto = new AutoAnalysisSetting();
                        auto.CommunicationList.Add(networkSetting);

                        SettingProvider.UserSetting.AutoAnalysisSetting = auto;
                    }

                    // Tears down the current auto-analysis connection before the UDP side restarts
                    // on the new node.
                    this.BatchJobProvider.AutoAnalysisProvider.AccountProvider_LogoutEvent();

                    this.BatchJobProvider.AutoAnalysisProvider.InitializeUdp(networkSetting);
                }

                // The switch-cancel timer and the save happen on any OK, even when no node was
                // selected.
                this.BatchJobProvider.BatchAnalysisSetting.AutoAnalysisParameter.AutoAnalysisModeSwitchCancelTimer = vm.AutoAnalysisModeSwitchCancelTimer;
                this.BatchJobProvider.Save(this.AccountProvider.Account.UserName);
            }

            // Disposed on both OK and cancel.
            vm.Dispose();
        }
        /// <summary>
        /// Opens the server login dialog prefilled from the stored login setting.
        /// </summary>
        private void ChangeWelbetorServerLoginSetting()
        {
            WelbetorServerLoginSetting loginSetting = SettingProvider.UserSetting.WelbetorServerLoginSetting;

            // The stored server name and user ID prefill the dialog.
            ServerLoginWindowViewModel vm = new ServerLoginWindowViewModel(loginSetting.ServerName, loginSetting.UserID);
            ServerLoginWindow window = new ServerLoginWindow();
            window.DataContext = vm;
            window.Owner = GetTargetWindow(this);
            // The dialog result is not read in this method.
            window.ShowDialog();

        }
        #endregion

        #region 設定呼び出し保存系の関数

        /// <summary>
        /// プロトコル呼び出しを開始
        /// </summary>
        private void LoadProtocol()
        {
            // Loads a protocol into the edit protocol through the selector dialog, then either
            // refreshes the viewer or continues with the chosen next edit step.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            // The selector view model comes from GetDefaultViewModel.
            var vm = ProtocolSelectorWindowViewModel.GetDefaultViewModel();

            // With more than three folder tabs, the third tab is selected by default; otherwise
            // the view model's own default stays.
            if (vm.FolderList.Count > 3)
            {
                vm.SelectedTab = vm.FolderList[2];
            }

            // The default Next target is editCommandList[1], the Channel step. The indices depend
            // on the insertion order in the constructor, so reordering that list changes every
            // window's default next step.
            vm.NextCommand = this.editCommandList[1];
            // The choice list excludes this step and the default next step, so neither appears
            // twice.
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.templateLoadCommandName && item.Item1 != this.assembleChannelCommandName; }));

            // The selector is owned by the host window.
            var result = new ProtocolSelectorWindow { Owner = GetTargetWindow(this), DataContext = vm }.ShowDialog();
            // nextAction starts as an empty action, so the final call is harmless when no next
            // step was chosen.
            Action nextAction = () => { };

            if (result.HasValue && result.Value)
            {
                // Load returns a tuple whose Item1 is success and whose Item3 is an error text
                // shown when not empty.
                var loadResult = WindowItemProvider.EditProtocol.Load(vm.SelectedProtocolPath, WindowItemProvider.ViewMeasurement.Source,WindowItemProvider.ViewMeasurement.ExSource, WindowItemProvider.ViewMeasurement.MeasurementBlock);
                if (loadResult.Item1)
                {
                    // IsClickNext tells the Next button apart from plain OK.
                    if (vm.IsClickNext)
                    {
                        // The Next path marks the protocol dirty with both viewer flags set. The
                        // viewer refresh is deferred until a later step's OK or cancel applies it
                        // via SetProtocolToViewer.
                        this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2 || true, this.isDurtyProtocol.Item3 || true);
                        // The chosen next command is captured now, because SelectedNextCommand is
                        // set to null before nextAction runs.
                        Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                        nextAction = () => { selectAct.Invoke(null); };
                    }
                    else
                    {
                        // Plain OK refreshes the viewer at once with image update and allowed data
                        // close, and opens the Protocol tab.
                        this.SetProtocolToViewer(true, true, PropertyViewerViewModel.TabName.Protocol);
                    }
                }
                else
                {
                    // A failed load shows its message only when the text is not empty.
                    if (loadResult.Item3 != null && loadResult.Item3.Length > 0)
                    {
                        MessageBox.Show(GetTargetWindow(this), loadResult.Item3, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else
            {
                // On cancel, a refresh owed by earlier steps is applied now with its stored flags,
                // so the chain does not end with the viewer out of date.
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol);
                }
            }

            // The Next references are cleared before the view model is disposed.
            vm.NextCommand = null;
            vm.NextCommandList = null;
            vm.SelectedNextCommand = null;
            vm.Dispose();
            // The status is restored before nextAction runs.
            StatusProvider.Status = prev;

            // Runs after the dialog's view model is disposed and the status is restored. The next
            // assemble window then opens from the idle state instead of nesting inside this
            // dialog.
            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }

        /// <summary>
        /// プロトコル保存ウインドウを開く
        /// </summary>
        private void SaveProtocol()
        {
            // Saves the edit protocol through the save dialog while the status is Busy.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            ProtocolSaveWindowViewModel vm = new ProtocolSaveWindowViewModel();
            // Initialize fills the dialog's folder and name.
            vm.Initialize();

            ProtocolSaveWindow window = new ProtocolSaveWindow { Owner = GetTargetWindow(this), DataContext = vm };
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The description from the dialog is written into the edit protocol before saving,
                // so it is part of the saved file.
                WindowItemProvider.EditProtocol.Source.ProtocolInformation.Description = vm.Description;
                // Save returns a tuple whose Item2 exception message is shown on failure.
                var saveResult = WindowItemProvider.EditProtocol.Save(vm.FullPath);
                if (!saveResult.Item1)
                {
                    MessageBox.Show(GetTargetWindow(this), saveResult.Item2.Message, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        #endregion

        #region 解析範囲を指定する操作が呼ばれたときに表示するウィンドウ一式のメソッド

        /// <summary>分析対象Wellを指定するウィンドウを開く</summary>
        internal void ShowRangeWellsWindow()
        {
            // Busy combined with WindowOpen marks that a range dialog is open.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new RangeWellsViewModel();
            // The dialog starts from the edit protocol's current wells.
            vm.Initialize(WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.AnalysisWells);

            var window = new RangeWellsWindow { Owner = GetTargetWindow(this), DataContext = vm };
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // Only OK writes the wells back.
                WindowItemProvider.EditProtocol.SetAnalysisWell(vm.Source);
                // Any range change discards the remembered preview range.
                PreviewAnalysisRangeSetting = null;
            }

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        /// <summary>分析対象時間を指定するウィンドウを開く</summary>
        internal void ShowRangeTimepointWindow()
        {
            // Opens the time point range dialog for the edit protocol.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new RangeTimeViewModel();
            vm.Initialize(WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.AnalysisTimePoints);

            var window = new RangeTimeWindow { Owner = GetTargetWindow(this), DataContext = vm };
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var srcInfo = WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // SetAnalysisTimePoints checks the range against the measurement and block and
                // returns a message, shown when not empty.
                var text = WindowItemProvider.EditProtocol.SetAnalysisTimePoints(vm.Source, srcInfo, metaBlock);
                if (text != null && text.Length > 0)
                {
                    MessageBox.Show(GetTargetWindow(this), text, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                PreviewAnalysisRangeSetting = null;
            }
            StatusProvider.Status = prev;
        }

        /// <summary>分析対象Fieldを指定するウィンドウを開く</summary>
        internal void ShowRangeFieldsWindow()
        {
            // Opens the field range dialog for the edit protocol.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new RangeFieldsViewModel();
            var measurement = this.WindowItemProvider.ViewMeasurement;
            var analysisFields = this.WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.AnalysisFields;
            var analysisWells = this.WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.AnalysisWells;
            var channelSetting = this.WindowItemProvider.EditProtocol.Source.ChannelSetting;
            // The dialog also receives the wells and channel setting, so it can show fields per
            // well and channel.
            vm.Initialize(measurement, analysisFields, analysisWells, channelSetting);

            var window = new RangeFieldsWindow { Owner = GetTargetWindow(this), DataContext = vm };
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                WindowItemProvider.EditProtocol.SetAnalysisFields(vm.Source);
                PreviewAnalysisRangeSetting = null;
            }

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        /// <summary>Z方向分析位置、方法を指定するウィンドウを開く</summary>
        internal void ShowRangeZWindow()
        {
            // Opens the Z range dialog for the edit protocol.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new RangeZViewModel();
            // The Z target from the channel setting tells the dialog which Z mode to edit.
            var targetEnum = this.WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;
            vm.Initialize(
                WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.AnalysisZStack,
                targetEnum);

            var window = new RangeZWindow { Owner = GetTargetWindow(this), DataContext = vm };
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                WindowItemProvider.EditProtocol.SetAnalysisZStack(vm.Source);
                PreviewAnalysisRangeSetting = null;
                // A Slice protocol analyses each slice of the range, so the viewer is refreshed
                // without image update and analysis data may be closed.
                if(this.WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.Slice)
                {
                    this.SetProtocolToViewer(false, true, PropertyViewerViewModel.TabName.Protocol);
                }
            }

            StatusProvider.Status = prev;
        }

        #endregion

        #region Assembleシリーズを表示させるメソッド

        /// <summary>
        /// Channel step: the default Next is Object at editCommandList[2], and the Next list omits
        /// Channel and Object.
        /// </summary>
        private void ShowAssembleChannelWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleChannelViewModel();
            vm.Initialize();

            // Index 2 is Object in the constructor order.
            vm.NextCommand = this.editCommandList[2];
            // The current step and the default next step are both removed from the choice list.
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.assembleChannelCommandName && item.Item1 != this.assembleObjectCommandName; }));

            var window = new AssembleChannelWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            Action nextAction = () => { };

            if (result.HasValue && result.Value)
            {
                // The channel setting is read from the view model only after OK.
                var src = vm.GetSource();
                var srcInfo = WindowItemProvider.ViewMeasurement.Source;
                // The measurement block is looked up from the new channel setting, not from the
                // current one.
                var metaBlock = WindowItemProvider.ViewMeasurement.GetMeasurementBlock(src);
                // SetChannel returns a message, shown only on the plain OK path.
                var chText = WindowItemProvider.EditProtocol.SetChannel(src, srcInfo, metaBlock);
                if (vm.IsClickNext)
                {
                    var dirty = this.isDurtyProtocol;
                    // The viewer is refreshed here without switching tabs. Then the dirty state
                    // saved before the call is restored with both flags set, because
                    // SetProtocolToViewer clears it.
                    this.SetProtocolToViewer(null, true, PropertyViewerViewModel.TabName.None);
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, dirty.Item2 || true, dirty.Item3 || true);
                    Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                    nextAction = () => { selectAct.Invoke(null); };
                }
                else
                {
                    // Plain OK refreshes with image update and opens the Protocol tab.
                    this.SetProtocolToViewer(true, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                    if (chText != null && chText.Length > 0) { MessageBox.Show(GetTargetWindow(this), chText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }

                }
            }
            else
            {
                // On cancel, a pending refresh is applied with its stored flags.
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol); // 現状のままで良い
                }
            }

            // The view model is disposed and the status restored before the next step runs.
            vm.Dispose();
            StatusProvider.Status = prev;

            // Running the next step last lets its window open after this one has fully closed.
            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }

        /// <summary>
        /// Object step: the default Next is Algorithm. Example chain: Load via Next leaves
        /// (true,true,true), Channel via Next keeps (true,true,true), then plain OK here calls
        /// SetProtocolToViewer(true, true) and clears the state.
        /// </summary>
        private void ShowAssembleObjectWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleObjectViewModel();
            vm.Initialize();

            // Index 3 is Algorithm in the constructor order.
            vm.NextCommand = this.editCommandList[3];
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.assembleObjectCommandName && item.Item1 != this.assembleAlgorithmCommandName; }));

            var window = new AssembleObjectWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            Action nextAction = () => { };


            if (result.HasValue && result.Value)
            {
                string reason;
                // Validation runs before the settings are applied. A failure still writes them,
                // then routes to the algorithm window.
                bool validationResult = vm.ValidateProtocol(out reason);
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // The object list is written into the edit protocol on every OK.
                var oText = WindowItemProvider.EditProtocol.SetObjectDetectList(vm.Source, srcInfo, metaBlock);
                // A protocol that fails validation is treated like Next. After the message, the
                // algorithm window opens in fix-errors mode rather than applying the protocol to
                // the viewer.
                if (vm.IsClickNext || !validationResult)
                {
                    // プレビューしないでアルゴリズムの設定を見て欲しいので、プレビュー稼働フラグはここではオンにしない
                    // アルゴリズムウィンドウでオーケーを押すとプレビューが走る
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3 || true);
                    // From a clean state this leaves (true,false,true): a refresh is owed, image
                    // update is kept as it was, and data close is requested.
                    if (!validationResult)
                    {
                        MessageBox.Show(GetTargetWindow(this), reason, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // Passes true for toFixTheErrors and no selected name.
                        nextAction = () => { this.ShowAssembleAlgorithmWindow(!validationResult, null); };
                    }
                    else if (vm.IsClickNext)
                    {
                        // The next command is captured before the view model is disposed.
                        Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                        // Passes false as the command parameter. This branch is only reached when
                        // validation succeeded.
                        nextAction = () => { selectAct.Invoke(!validationResult); };
                    }
                }
                else
                {
                    // Images are refreshed only when a refresh was already pending with image
                    // update requested. Otherwise only the protocol is shown.
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item1 && this.isDurtyProtocol.Item2, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                    if (oText != null && oText.Length > 0) { MessageBox.Show(GetTargetWindow(this), oText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
                }
            }
            else
            {
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol); // 現状のままで良い
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;

            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }

        /// <summary>
        /// toFixTheErrors and selectedName go to the view model's Initialize; the shared
        /// MultiImageViewModel is handed to it before that.
        /// </summary>
        private void ShowAssembleAlgorithmWindow(bool toFixTheErrors, string selectedName)
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleAlgorithmViewModel();
            // Set before Initialize, so initialization can use it.
            vm.MultiImageViewModel = this.MultiImageViewModel;
            vm.Initialize(toFixTheErrors, selectedName);

            // Index 4 is Link in the constructor order.
            vm.NextCommand = this.editCommandList[4];
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => {  return item.Item1 != this.assembleAlgorithmCommandName && item.Item1 != this.assembleLinkCommandName; }));

            var window = new AssembleAlgorithmWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            // プロトコル保存のためにオブジェクトの設定は取得しておく
            this.WindowItemProvider.EditProtocol.SetProtocol(vm.WindowItemProvider.EditProtocol.Source);
            Action nextAction = () => { };

            // The edit protocol was already copied back before this point whatever the result, so
            // the branches below only manage the viewer refresh.
            if (result.HasValue && result.Value)
            {
                if (vm.IsClickNext)
                {
                    // Same marking as the Object step: refresh owed, image flag kept, close
                    // requested.
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3 || true);
                    Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                    nextAction = () => { selectAct.Invoke(null); };
                }
                else
                {
                    // Opens the Algorithm tab of the property viewer instead of Protocol.
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item1 && this.isDurtyProtocol.Item2, true, PropertyViewerViewModel.TabName.Algorithm); // プロトコルビューワ向けに毎回設定
                }
            }
            else
            {
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Algorithm);// 現状のままで良い
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;

            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }

        /// <summary>
        /// Link step: the default Next is Timelapse at editCommandList[5].
        /// </summary>
        private void ShowAssembleLinkWindow(string selectedName)
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleLinkViewModel();
            vm.Initialize(selectedName);

            // Index 5 is Timelapse in the constructor order.
            vm.NextCommand = this.editCommandList[5];
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.assembleLinkCommandName && item.Item1 != this.assembleTrackingCommandName; }));
            var window = new AssembleLinkWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            Action nextAction = () => { };

            if (result.HasValue && result.Value)
            {
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // SetLinkSettingList returns a message, shown only on the plain OK path.
                var lText = WindowItemProvider.EditProtocol.SetLinkSettingList(vm.Source, srcInfo, metaBlock);
                if (vm.IsClickNext)
                {
                    // Marks a refresh owed without turning on image update.
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3 || true);
                    Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                    nextAction = () => { selectAct.Invoke(null); };
                }
                else
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item1 && this.isDurtyProtocol.Item2, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                    if (lText != null && lText.Length > 0) { MessageBox.Show(GetTargetWindow(this), lText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
                }
            }
            else
            {
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol); // 現状のままで良い
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;
            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }

        /// <summary>
        /// Timelapse step: the default Next is Feature at editCommandList[6].
        /// </summary>
        private void ShowAssembleTrackingWindow(string selectedName)
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleTrackingViewModel();
            vm.Initialize(selectedName);

            // Index 6 is Feature, the last edit step.
            vm.NextCommand = this.editCommandList[6];
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.assembleTrackingCommandName && item.Item1 != this.assembleFeatureCommandName; }));
            var window = new AssembleTrackingWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            Action nextAction = () => { };

            if (result.HasValue && result.Value)
            {
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // The tracking list is read from the view model only after OK.
                var tText = WindowItemProvider.EditProtocol.SetTrackingSettingList(vm.GetObjectTrackingSettingList(), srcInfo, metaBlock);
                if (vm.IsClickNext)
                {
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3 || true);
                    Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                    nextAction = () => { selectAct.Invoke(null); };
                }
                else
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item1 && this.isDurtyProtocol.Item2, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                    if (tText != null && tText.Length > 0) { MessageBox.Show(GetTargetWindow(this), tText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
                }
            }
            else
            {
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol); // 現状のままで良い
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;
            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行
        }


        /// <summary>
        /// Last step: the default Next is Pre-Analyze, and the choice list holds every edit step
        /// except Feature, including Load.
        /// </summary>
        private void ShowAssembleFeatureWindow(string selectedName)
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssembleFeatureViewModel();

            vm.Initialize(selectedName);
            // Uses the pre-analysis pair because no edit step follows Feature.
            vm.NextCommand = this.previewCommandAndName;

            // Only Feature is removed, so Pre-Analyze appears as the default but not in the list.
            vm.NextCommandList = new List<Tuple<string, ICommand>>(this.editCommandList.Where(item => { return item.Item1 != this.assembleFeatureCommandName; }));



            var window = new AssembleFeatureWindow { Owner = GetTargetWindow(this), DataContext = vm };

            var result = window.ShowDialog();
            Action nextAction = () => { };

            if (result.HasValue && result.Value)
            {
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // SetFeatureSettingList returns a message, shown only on the plain OK path.
                var fText = WindowItemProvider.EditProtocol.SetFeatureSettingList(vm.GetFeatureSettingList(), srcInfo, metaBlock);
                if (vm.IsClickNext)
                {
                    // Same marking as the other steps.
                    this.isDurtyProtocol = new Tuple<bool, bool, bool>(true, this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3 || true);
                    Action<object> selectAct = vm.SelectedNextCommand.Item2.Execute;
                    // If Pre-Analyze is chosen, the null parameter makes it show the range dialog.
                    nextAction = () => { selectAct.Invoke(null); };
                }
                else
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item1 && this.isDurtyProtocol.Item2, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                    if (fText != null && fText.Length > 0) { MessageBox.Show(GetTargetWindow(this), fText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
                }
            }
            else
            {
                if (this.isDurtyProtocol.Item1)
                {
                    this.SetProtocolToViewer(this.isDurtyProtocol.Item2, this.isDurtyProtocol.Item3, PropertyViewerViewModel.TabName.Protocol);// 現状のままで良い
                }
            }

            
            vm.Dispose();
            StatusProvider.Status = prev;
            nextAction(); //オーケーボタンに対する処理が終わったら最後に実行

        }

        #endregion

        /// <summary> 認識処理を開始する </summary>
        private void StartRecognition()
        {
            // Runs a recognition preview on the times and fields currently displayed, by
            // temporarily narrowing and simplifying the edit protocol, then restores it.
            var oldProtocol = this.WindowItemProvider.EditProtocol.Source;
            // The clone serves both as the source of the narrowed range and as the backup restored
            // at the end.
            var oldProtocolStr = oldProtocol.Clone() as AnalysisProtocol;

            // The block's field bounds decide which fields are listed as ignored.
            var block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // The narrowed range starts as a copy of the protocol's range.
            var oldRangeSetting = oldProtocolStr.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;

            var viewingTimes = new HashSet<int>();
            var viewingFields = new Dictionary<int, HashSet<int>>();
            // Collects the displayed time points and, per well number, the displayed field
            // numbers.
            for (int i = 0; i < this.MultiImageViewModel.ImageVMs.Count; i++)
            {
                var im = this.MultiImageViewModel.ImageVMs[i];
                viewingTimes.Add(im.T_Current);
                if (!viewingFields.ContainsKey(im.SelectedWellID))
                {
                    viewingFields[im.SelectedWellID] = new HashSet<int> { im.F_Current };
                }
                else
                {
                    viewingFields[im.SelectedWellID].Add(im.F_Current);
                }

                // Only the first image view is used when SelectedIndex is 0, and only the first
                // two when it is 1. Any other SelectedIndex collects times and fields from every
                // view.
                if ((MultiImageViewModel.SelectedIndex == 0 && i == 0) || (MultiImageViewModel.SelectedIndex == 1 && i == 1)) { break; }
            }

            // First throws when the tracking list is empty, so at least one tracking setting is
            // required.
            var objectTrackingSetting = oldProtocolStr.ImagingAnalysisProtocol.ObjectTrackingSettingList.First();

            // Time points are narrowed to the viewed ones only when tracking is not over all time
            // points. With TTarget All, every time point stays in range so tracking keeps its full
            // sequence.
            if (objectTrackingSetting.TTarget != TimeAnalysisType.All)
            {
                oldRangeSetting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Selection;
                oldRangeSetting.AnalysisTimePoints.Step = 1;
                oldRangeSetting.AnalysisTimePoints.SelectionTimePoint = viewingTimes.ToList();
            }
            //viewingFieldsに含まれてないFieldは非表示にしちゃう、WellもFieldが含まれてないなら除外する
            oldRangeSetting.AnalysisFields.Clear();
            // The fields list now holds fields to ignore: for each shown well, every field from
            // FMin to FMax that is not displayed. Example: FMin 1, FMax 4 and field 2 shown adds
            // ignore entries for 1, 3 and 4.
            oldRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.Selection;
            // Starts with an empty set of same-ignore fields.
            oldRangeSetting.AnalysisFields.SameIgnoreFields = new HashSet<int>();
            // Each well's analysis flag is set from whether any of its fields is displayed.
            foreach (var well in oldRangeSetting.AnalysisWells)
            {
                if (viewingFields.ContainsKey(well.Number))
                {
                    well.IsAnalysis = true;
                    int row = well.Row;
                    int col = well.Column;
                    // The bounds are inclusive on both ends.
                    for (int i = block.FMin; i <= block.FMax; i++)
                    {
                        if (viewingFields[well.Number].Contains(i)) { continue; }
                        oldRangeSetting.AnalysisFields.Add(new IgnoreField { Row = row, Column = col, Number = i });
                    }
                }
                else
                {
                    // Wells with no displayed field are excluded from the analysis.
                    well.IsAnalysis = false;
                }
            }
            // The narrowed range is applied to the edit protocol before the run.
            this.WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(oldRangeSetting);

            // These edits change the live protocol, not the clone; the clone restores them
            // afterwards.
            foreach (var m in oldProtocol.ImagingAnalysisProtocol.ObjectTrackingSettingList)
            {
                // Regions shared over time are switched to independent time points, and gates and
                // features are emptied, so recognition only detects objects.
                if (m.TTarget == TimeAnalysisType.TimeInSameRegion) { m.TTarget = TimeAnalysisType.TimeIndependent; }
            }
            // Gates are emptied for the run.
            foreach (var m in oldProtocol.ImagingAnalysisProtocol.GateSettingList)
            {
                m.GateInfoList.Clear();
            }
            foreach (var m in oldProtocol.ImagingAnalysisProtocol.FeatureSettingList)
            {
                m.FeatureInfoList.Clear();
                m.ExpressionFeatureInfoList.Clear();
            }

            // Progress and remaining time are hidden for this run.
            var vm = new AnalyzeSingleViewModel { ProgressVisibility = false, RemainingTimeVisibility = false};
            var window = new AnalyzeSingleWindow();
            window.Owner = GetTargetWindow(this);
            window.DataContext = vm;
            // The run is labelled "Recognition" when it is started.
            vm.StartPreviewAnalysis("Recognition");
            window.ShowDialog();
            vm.Dispose();

            // Restores the clone taken on entry. Recognition temporarily rewrites tracking, gate,
            // feature and range settings on the live protocol, and this undoes all of them.
            this.WindowItemProvider.EditProtocol.SetProtocol(oldProtocolStr, true);
            // Reapplies the range separately after SetProtocol, so the range saved before the
            // recognition rewrite is the one left in force.
            this.WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(oldProtocolStr.AnalysisRangeSetting);
        }

        /// <summary> プレビュー解析を開始する </summary>
        /// <param name="showChangeWindow">解析設定変更ウィンドウを表示するかどうか</param>
        private void StartPreviewAnalyze(bool showChangeWindow)
        {
            // Runs a preview analysis, optionally after a range dialog, and afterwards puts the
            // edit protocol's own range back.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            // The protocol's own range is cloned on entry and restored at the end.
            var outDatedRange = WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            AnalysisRangeSetting tmpRangeSetting = null;

            // Without the dialog the result counts as OK, so the preview runs directly on the
            // current range.
            var dialogResult = (bool?)true;
            if (showChangeWindow)
            {
                // A remembered preview range is applied first, so the dialog opens with the range
                // used last time rather than the protocol's range.
                if (PreviewAnalysisRangeSetting != null)
                {
                    WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(PreviewAnalysisRangeSetting);
                    tmpRangeSetting = PreviewAnalysisRangeSetting.Clone() as AnalysisRangeSetting;
                }

                PreviewAnalyzeWindowViewModel vm = new PreviewAnalyzeWindowViewModel();
                // The preview dialog view model receives this ribbon view model.
                vm.Initialize(this);
                PreviewAnalyzeWindow window = new PreviewAnalyzeWindow { Owner = GetTargetWindow(this), DataContext = vm };
                dialogResult = window.ShowDialog();
            }

            // The status is restored before the analysis window opens.
            StatusProvider.Status = prev;

            // A cancelled dialog skips the analysis.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                AnalyzeSingleViewModel vm = new AnalyzeSingleViewModel();

                AnalyzeSingleWindow window = new AnalyzeSingleWindow();
                window.Owner = GetTargetWindow(this);
                window.DataContext = vm;
                // The pre-analysis start is logged before the run.
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.PRE_ANALYSIS));
                vm.StartPreviewAnalysis("Preview");
                window.ShowDialog();
                vm.Dispose();
            }

            if (showChangeWindow)
            {
                // Stores the range the preview ran with after OK. On cancel it restores the copy
                // taken before the dialog, so a cancelled dialog does not overwrite the remembered
                // preview range.
                PreviewAnalysisRangeSetting = dialogResult.HasValue && dialogResult.Value ? WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting : tmpRangeSetting;
            }

            // Always puts back the edit protocol's own range, cloned on entry. The preview range
            // only applies while the preview runs and never remains in the protocol.
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(outDatedRange);
        }


        /// <summary>
        /// Gateを設定するビューを開く
        /// </summary>
        /// <param name="selectedName"></param>
        private void ShowAssembleGateWindow(string selectedName)
        {
            // Opens the gate editor and applies its gates to the edit protocol on OK.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;
            var vm = new AssembleGateViewModel();
            // The gate view model receives the shared contrast settings and the deep learning
            // reopen method as a callback.
            vm.InitializeOpenWindow(selectedName, ContrastSettingViewModel,ReOpenAnalysisForDeepLearningTrainWindow);
            var window = new AssembleGateWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            
            if (result.HasValue && result.Value)
            {
                // The gate colour source is set to DisplayProtocol while the gates are applied,
                // then to Update after the viewer refresh.
                WindowItemProvider.ViewMeasurement.ViewSetting.GateColorSourceWithUpdate = ViewSettingProvider.GateColorSourceType.Protocol;
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // The gate list is written into the edit protocol.
                WindowItemProvider.EditProtocol.SetGateSettingList(vm.Source, srcInfo, metaBlock);
                this.SetProtocolToViewer(false, false, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定

                WindowItemProvider.ViewMeasurement.ViewSetting.GateColorSourceWithUpdate = ViewSettingProvider.GateColorSourceType.ViewSetting;
            }

            // Clears the previous source so the window's view model does not keep the old gates.
            vm.PreviousSource = null;

            StatusProvider.Status = prev;
        }

        /// <summary>
        /// 後処理を設定するビューを開く
        /// </summary>
        private void ShowAssemblePostWindow()
        {
            // Opens the post-process editor and stores a single output-feature post process on OK.
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            var vm = new AssemblePostViewModel();
            // Initialize(false) sets it up for editing, while the CSV report path initializes it
            // with true.
            vm.Initialize(false);

            var window = new AssemblePostWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // The post-process list is replaced by one valid output-feature entry.
                var postPro = new PostProcessList
                {
                    new PostProcess(){ 
                        OutputFeatureSettingList = vm.GetOutputFeatureSettingList(), 
                        IsValid = true,
                        ProcessType=PostProcessType.OutputFeature
                    }
                };
                var postText = WindowItemProvider.EditProtocol.SetPostProcessSettingList(postPro, srcInfo, metaBlock);
                // Passing false for both flags refreshes the viewer without image update and
                // without closing analysis data.
                this.SetProtocolToViewer(false, false, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
                if (postText != null && postText.Length > 0) { MessageBox.Show(GetTargetWindow(this), postText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
            }

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        /// <summary>
        /// Opens the preprocess editor for the edit protocol's preprocess list and range.
        /// </summary>
        private void ShowInformationPreprocessWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy | SoftwareStatus.WindowOpen;

            InformationPreProcessWindow window = new InformationPreProcessWindow();
            InformationPreprocessViewModel vm = new InformationPreprocessViewModel();
            var protocol = this.WindowItemProvider.EditProtocol;
            // The dialog starts from the current preprocess list and analysis range.
            vm.Initalize(protocol.Source.PreProcessList, protocol.Source.AnalysisRangeSetting);
            window.DataContext = vm;
            window.Owner = GetTargetWindow(this);

            bool? result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // The result is a pair: the new preprocess list and an optional new range.
                var ret = vm.GetPreprocessList();
                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var metaBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // SetPreProcessSettingList returns a message, shown when not empty.
                string preProcessErrorMsg = protocol.SetPreProcessSettingList(ret.Item1, srcInfo, metaBlock);
                // A preprocess may also return a new analysis range. It replaces the current range
                // only when one is returned.
                if (ret.Item2 != null)
                {
                    protocol.SetAnalysisRangeSetting(ret.Item2);
                }
                if (preProcessErrorMsg != null && preProcessErrorMsg.Length > 0) { MessageBox.Show(GetTargetWindow(this), preProcessErrorMsg, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk); }
            }

            StatusProvider.Status = prev;
        }

        /// <summary>
        /// Opens the multi snapshot report window with the status Busy.
        /// </summary>
        private void ShowReportMultiSnapWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            ReportMultiSnapViewModel vm = new ReportMultiSnapViewModel();
            // Receives the shared contrast view model.
            vm.Initialize(contrastSettingViewModel);
            ReportMultiSnapWindow window = new ReportMultiSnapWindow { Owner = GetTargetWindow(this), DataContext = vm };

            var result = window.ShowDialog();

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        private void ShowReportMultiMovieWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            ReportMultiMovieViewModel vm = new ReportMultiMovieViewModel();
            vm.Initialize(contrastSettingViewModel);
            ReportMultiMovieWindow window = new ReportMultiMovieWindow { Owner = GetTargetWindow(this), DataContext = vm };

            var result = window.ShowDialog();

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        /// <summary>
        /// Opens the CSV export dialog and writes the selected files into the Reports folder.
        /// </summary>
        private void ShowCSVReportWindow()
        {
            SoftwareStatus prev = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;

            var vm = new AssemblePostViewModel();
            // Initialize(true) sets the shared view model up for CSV output.
            vm.Initialize(true);
            var window = new ReportCSVWindow { Owner = GetTargetWindow(this), DataContext = vm };
            var result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The status becomes Exporting for the rest of the method and is restored at the
                // end.
                StatusProvider.Status = SoftwareStatus.Exporting;
                // Works on a clone of the viewed protocol, so the export post-process is not
                // written back.
                var protocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source.Clone() as AnalysisProtocol;

                if (protocol.PostProcessList != null)
                {
                    protocol.PostProcessList.Clear();
                }

                protocol.PostProcessList = new PostProcessList
                {
                    new PostProcess(){ 
                        OutputFeatureSettingList = vm.GetOutputFeatureSettingList(), 
                        IsValid = true,
                        ProcessType=PostProcessType.OutputFeature
                    }
                };

                // Nothing is written unless at least one output file is checked.
                if (vm.OutputSettingViewModel.OutputFileViewModels.Where(item => { return item.IsChecked; }).ToList().Count > 0)
                {
                    // The well range type decides whether wells are filtered below.
                    WellRangeType rangeType = vm.OutputSettingViewModel.WellRangeType;
                    string csvPath = this.WindowItemProvider.ViewMeasurement.Folders.Reports;
                    string resultText = "CSV output complete.";
                    MessageBoxImage icon = MessageBoxImage.Asterisk;

                    // For OnlyValid the wells are not filtered here. Example: selected points
                    // (2,1) and (3,1); a well at column 2 row 1 stays, a well at column 5 row 1
                    // gets (0,0) and is excluded.
                    if (rangeType != WellRangeType.OnlyValid)
                    {
                        foreach (var selectWell in protocol.AnalysisRangeSetting.AnalysisWells)
                        {
                            // SingleOrDefault on the point type yields (0,0) when no selected well
                            // matches, and that value marks the well as excluded. This throws if
                            // more than one entry matches.
                            var point = vm.OutputSettingViewModel.ContainerViewModel.SelectedWellList.SingleOrDefault(item => { return item.X == selectWell.Column && item.Y == selectWell.Row; });
                            // Column and row numbers must start at 1 for the (0,0) test to mean no
                            // match.
                            if (point.X == 0 && point.Y == 0)
                            {
                                selectWell.IsAnalysis = false;
                            }
                        }
                    }

                    // Failures are logged and reported instead of propagating.
                    try
                    {
                        this.WindowItemProvider.ViewMeasurement.AnalysisData.OutputAnalysisData(protocol, rangeType, csvPath);
                        this.WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                    }
                    catch (Exception ex)
                    {
                        resultText = "CSV output error.";
                        icon = MessageBoxImage.Error;

                        // The log object is cast to HandledException to append the CSV path to its
                        // information text.
                        ILogObject log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CSV_OUTPUT_ERROR, ex);

                        ((HandledException)log).Information += csvPath;

                        this.Logger.Write(this, log);
                    }
                    finally
                    {
                        // The result message always appears, whether the export succeeded or
                        // failed.
                        MessageBox.Show(GetTargetWindow(this), resultText, AppProvider.Current.SoftwareName, MessageBoxButton.OK, icon);
                    }
                }
            }

            vm.Dispose();
            StatusProvider.Status = prev;
        }

        /// <summary>
        /// Non-modal; the shared RegionViewSettingViewModel is reused as the data context each
        /// time.
        /// </summary>
        public void ShowRegionViewSetting()
        {
            RegionViewSettingWindow window = new RegionViewSettingWindow { Owner = GetTargetWindow(this), DataContext = this.RegionViewSettingViewModel };
            window.Show();
        }

        /// <summary>
        /// Saves the measurement's view setting and shows the error message on failure.
        /// </summary>
        public void SaveViewSetting()
        {
            Exception ex = null;
            // On failure ex is expected to be set, because its message is shown.
            var result = this.WindowItemProvider.ViewMeasurement.SaveViewSetting(out ex);
            if (!result)
            {
                MessageBox.Show(GetTargetWindow(this), ex.Message, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// The log, navigation and property viewers are docked panes activated by name.
        /// </summary>
        private void ShowLogViewer()
        {
            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.Log.ToString());
        }

        private void ShowNavigationViewer()
        {
            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.Navigation.ToString());
        }

        private void ShowPropertyViewer()
        {
            this.MainDockPanelViewModel.ActiveFrameworkElement_Execute(DockManagerContent.Property.ToString());
        }

        #region common
        /// <summary>
        /// 任意のタブでProtocolを更新したときに呼び出すメソッド
        /// <para>ビューア上の情報更新をする</para>
        /// </summary>
        /// <param name="isUpdateImage"></param>
        private void SetProtocolToViewer(bool? isUpdateImage, bool isCloseAnalysisData, PropertyViewerViewModel.TabName targetTab)
        {
            // Any viewer update settles the pending refresh. The flags are cleared before the
            // update, not after.
            this.isDurtyProtocol = new Tuple<bool, bool, bool>(false, false, false);
            // The edit protocol is cloned before it is handed to the analyzer.
            var src = this.WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            
            // The viewed measurement's protocol is the comparison baseline.
            var srcProtocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
            // Analysis data is closed only if the caller allows it and the serialized protocols
            // actually differ. For example, an unchanged protocol keeps the current results
            // loaded.
            var isDiff = (src.GetElement(true).ToString() != srcProtocol.GetElement(true).ToString()) && isCloseAnalysisData;
            // isUpdateImage may be null, as passed by the Channel Next path; it reaches the
            // analyzer unchanged.
            Analyzer.SetMeasurementProtocolOnly(WindowItemProvider.ViewMeasurement, src, isUpdateImage, isDiff);

            // TabName.None skips switching the property viewer tab.
            if (targetTab != PropertyViewerViewModel.TabName.None)
            {
                var command = WindowItemProvider.ViewCommands.ChangeTabOfPropertyViewerCommand;
                if (command.CanExecute(targetTab))
                {
                    command.Execute(targetTab);
                }
            }
        }

        #region Deep Learning Windows

        /// <summary>
        /// 深層学習(Deep Learning)：位置指定作成
        /// </summary>
        private void StartDeepLearningDetectionWindow()
        {
            // The function shows the detection dialog once and returns its ReOpenObj, which tells
            // the loop whether to reopen and with what setting.
            var manageTrainDialogFunc = new Func<bool, Tuple<TrainSetting,string>, Tuple<bool, TrainSetting,string>>((reOpen, reOpenParam) =>
            {
                var window = new AssembleMLFilterDeepSSDWindow();
                var vm = new AssembleMLFilterDeepSSDViewModel();
                // window.Close is handed to the view model so it can close its own window.
                vm.Initialize(AnalysisMethodName.PlotData, window.Close, reOpenParam);
                window.DataContext = vm;
                window.Owner = GetTargetWindow(this);
                window.ShowDialog();
                // ReOpenObj is read before Dispose.
                var retTuple = vm.ReOpenObj;
                vm.Dispose();
                return retTuple;
            });

            // The common loop repeats the dialog as needed.
            this.StartDeepLearningCommonWindow(manageTrainDialogFunc);
        }

        /// <summary>
        /// 深層学習 (Deep Learning)：領域識別作成
        /// </summary>
        private void StartDeepLearningSegmentationWindow()
        {
            // Same shape as the detection flow with the segmentation window and PlotRegion.
            var manageTrainDialogFunc = new Func<bool, Tuple<TrainSetting,string>, Tuple<bool, TrainSetting,string>>((reOpen, reOpenParam) =>
                {
                    var window = new AssembleMLFilterDeepSegWindow();
                    var vm = new AssembleMLFilterDeepSegViewModel();
                    vm.Initialize(AnalysisMethodName.PlotRegion, window.Close, reOpenParam);
                    window.DataContext = vm;
                    window.Owner = GetTargetWindow(this);
                    window.ShowDialog();
                    var retTuple = vm.ReOpenObj;
                    vm.Dispose();
                    return retTuple;
                });

            this.StartDeepLearningCommonWindow(manageTrainDialogFunc);
        }

        /// <summary>
        /// Shows the given training dialog repeatedly until it no longer asks to reopen.
        /// </summary>
        private void StartDeepLearningCommonWindow(Func<bool, Tuple<TrainSetting,string>, Tuple<bool, TrainSetting,string>> ShowTrainDialog)
        {
            // Starts true so the first dialog always opens.
            var isRunning = true;

            Tuple<TrainSetting,string> outputSetting = null;
            // Keeps reopening the training dialog while it asks to reopen. Between rounds, the
            // measurement it names is opened so the next round sees that data.
            while (isRunning)
            {
                // The first call receives true and null.
                var ret = ShowTrainDialog(isRunning, outputSetting);

                isRunning = ret.Item1;
                if (isRunning)
                {
                    // DataTabControlling is set while the measurement is reopened, then Busy is
                    // set instead of the entry status. The calling command restores the entry
                    // status afterwards.
                    StatusProvider.Status = SoftwareStatus.DataTabControlling;
                    this.ReOpenAnalysisForDeepLearningTrainWindow(ret);
                    StatusProvider.Status = SoftwareStatus.Busy;

                    // The setting and path of this round are passed to the next dialog.
                    outputSetting = new Tuple<TrainSetting,string>(ret.Item2,ret.Item3);
                }
            }
        }

        /// <summary>
        /// Deep Learning用出力で、一度閉じて元に戻った時に再度開いて展開する見る必要のあるデータを開くための処理
        /// </summary>
        /// <param name="reOpenObj"></param>
        private void ReOpenAnalysisForDeepLearningTrainWindow(Tuple<bool, TrainSetting,string> reOpenObj)
        {
            // Example: a returned path M/x/y gives the measurement folder M.
            var startupPath = new DirectoryInfo(reOpenObj.Item3);
            // The measurement folder is two levels above the path returned by the dialog. That
            // path must be at least two levels deep, or Parent is null.
            var measurementFolderPath = startupPath.Parent.Parent.FullName;

            // An empty analysis folder means raw data. The measurement is opened on the training's
            // block (block IDs are the index in the block list plus one) with its default
            // protocol, and only the training channels are set. Otherwise the named folder under
            // PFAnalysis is opened.
            if (reOpenObj.Item2.AnalysisFolder == "")
            {
                // Example: BlockID 1 opens block index 0.
                this.DataTabViewModel.OpenMeasurement(measurementFolderPath, reOpenObj.Item2.BlockID - 1, null, (int)DataTabViewModel.OpenMode.AnalysisData);

                // Channel設定
                this.SetChannelSettingForDeepLearningReOpen(reOpenObj);
            }
            else
            {
                // Example: analysis folder A under measurement M opens M/PFAnalysis/A.
                string path = System.IO.Path.Combine(measurementFolderPath, "PFAnalysis", reOpenObj.Item2.AnalysisFolder);
                this.DataTabViewModel.OpenMeasurement(measurementFolderPath, path);
            }
        }

        /// <summary>
        /// train時に指定されたチャンネルの情報だけを設定して、他で設定したRAWデータを見れるようにする
        /// </summary>
        /// <param name="reOpenObj"></param>
        private void SetChannelSettingForDeepLearningReOpen(Tuple<bool, TrainSetting,string> reOpenObj)
        {
            // The edit protocol and its channel setting are cloned, and the Z, F and T targets of
            // the training list replace those of the clone.
            var newProtocol = this.WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            var newChannelSetting = newProtocol.ChannelSetting.Clone() as Welbetor.LS.PFAnalysis.Model.ChannelSetting;

            // The training channel list carries both the channels and the targets.
            var trainChannelList = reOpenObj.Item2.TrainChannelList;
            newChannelSetting.ZTarget = trainChannelList.ZTarget;
            newChannelSetting.FTarget = trainChannelList.FTarget;
            newChannelSetting.TTarget = trainChannelList.TTarget;

            // The training channel numbers decide which slots are replaced.
            var existChannelIndexList = trainChannelList.Select(item => item.Channel.Number).ToList();
            // Max throws on an empty list, so at least one training channel is required.
            var maxChannelNumber = existChannelIndexList.Max();

            // Channels are filled by number from 1 up to the highest training channel. For
            // example, training channels {1,3} on a two-channel setting replace slots 1 and 3,
            // keep 2, and append 3. A gap beyond the current count is filled with a clone of
            // channel 1.
            for (int i = 1; i <= maxChannelNumber; i++)
            {
                // Numbers missing from the training list keep their current channel.
                if (existChannelIndexList.Contains(i))
                {
                    // Single throws if two training channels share a number.
                    var appendChannel = trainChannelList.Single(item => item.Channel.Number == i).Channel;
                    // An existing slot is replaced, otherwise the channel is appended.
                    if (newChannelSetting.Count >= i)
                    {
                        newChannelSetting[i - 1] = appendChannel;
                    }
                    else
                    {
                        newChannelSetting.Add(appendChannel);
                    }
                }
                else
                {
                    if (newChannelSetting.Count < i)
                    {
                        // Cloning channel 1 requires at least one existing channel.
                        newChannelSetting.Add((newChannelSetting[0].Clone() as Welbetor.LS.PFAnalysis.Model.Channel));
                    }
                }

                // This block sits inside the loop, so conversion and the viewer refresh run once
                // per channel number. Only the last pass leaves the final protocol.
                newProtocol.ChannelSetting = newChannelSetting;

                var srcInfo = this.WindowItemProvider.ViewMeasurement.Source;
                var srcExInfo = this.WindowItemProvider.ViewMeasurement.ExSource;
                // The block is looked up from the new channel setting.
                var metaBlock = this.WindowItemProvider.ViewMeasurement.GetMeasurementBlock(newChannelSetting);

                // The protocol is converted against the measurement and user name.
                var protocolResult = ProtocolProvider.ConvertProtocol(newProtocol, srcInfo, srcExInfo, this.AccountProvider.Account.UserName, true);
                this.WindowItemProvider.EditProtocol.SetProtocol(protocolResult.Item1,false);
                // Refreshes with image update and allowed data close on the Protocol tab.
                this.SetProtocolToViewer(true, true, PropertyViewerViewModel.TabName.Protocol); // プロトコルビューワ向けに毎回設定
            }
        }

        #endregion

        #endregion




        #endregion メソッド
    }
}
