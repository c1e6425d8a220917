/*
 * Coordinates the analyzer's main window by owning one view model per panel and linking them to
 * each other and to the shared providers reached through AppProvider.Current. Construction only
 * creates the child view models; Initialize must run once afterwards to hand them references to
 * each other, subscribe handlers to provider and child events, and then call each child's own
 * Initialize. Changes to the measurement, protocol, analysis data or analysis jobs lead to
 * InitializeAllViewModels, which rebuilds every panel while the window is disabled. Batch and
 * status events lock or unlock ribbon tabs and the main panel. Dispose removes the subscriptions
 * Initialize made and disposes several children.
 */
using System.Windows;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiImageView;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiCellChartView;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.ColorSetting;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.AutoPlayer;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Logger;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Ribbons;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiThumbnailImageViewer;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MainDockPanel;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.CellImformationViewer;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.NavigationViewer;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiStatsChartView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiImageView3D;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.MultiImageView3D.DataProvider3D;
using Welbetor.LS.PFAnalysis.InfragisticsView;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Provider events keep references to this object's handlers until Dispose removes them, which
    /// is why the class implements IDisposable and Dispose reverses Initialize.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IDisposable
    {
        #region Properties

        #region Provider

        /// <summary>
        /// Each provider property reads AppProvider.Current on every access instead of caching it,
        /// so it reflects whatever provider instance is current at that moment.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }

        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        public SingleAnalysisProvider Analyzer
        {
            get
            {
                return AppProvider.Current.Analyzer;
            }
        }

        public BatchJobProvider BatchJobProvider
        {
            get
            {
                return AppProvider.Current.BatchJobProvider;
            }
        }

        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get
            {
                return AppProvider.Current.AutoAnalysisProvider;
            }
        }

        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// Initialize and Dispose both wire whichever child instances these properties hold when
        /// they run. Replacing a child through a setter after Initialize leaves the old instance
        /// subscribed and the new one unwired.
        /// </summary>
        StatusBarViewModel statusBarViewModel = new StatusBarViewModel();
        public StatusBarViewModel StatusBarViewModel { get { return statusBarViewModel; } }

        RibbonViewModel ribbonViewModel = new RibbonViewModel();
        public RibbonViewModel RibbonViewModel { get { return ribbonViewModel; } set { ribbonViewModel = value; } }

        FileTabViewModel fileTabViewModel = new FileTabViewModel();
        public FileTabViewModel FileTabViewModel { get { return fileTabViewModel; } set { fileTabViewModel = value; } }

        DataTabViewModel dataTabViewModel = new DataTabViewModel();
        public DataTabViewModel DataTabViewModel { get { return dataTabViewModel; } set { dataTabViewModel = value; } }

        BatchControlViewModel batchControlViewModel = new BatchControlViewModel();
        public BatchControlViewModel BatchControlViewModel { get { return batchControlViewModel; } set { batchControlViewModel = value; } }

        ServerControlViewModel serverControlViewModel = new ServerControlViewModel();
        public ServerControlViewModel ServerControlViewModel { get { return serverControlViewModel; } set { serverControlViewModel = value; } }

        MainDockPanelViewModel mainDockPanelViewModel = new MainDockPanelViewModel();
        public MainDockPanelViewModel MainDockPanelViewModel { get { return mainDockPanelViewModel; } set { mainDockPanelViewModel = value; } }

        MultiImageViewModel multiImageViewModel = new MultiImageViewModel();
        public MultiImageViewModel MultiImageViewModel { get { return multiImageViewModel; } set { multiImageViewModel = value; } }

        /// <summary>
        /// This field has no initializer, unlike its neighbours, and Initialize and Dispose
        /// dereference it, so it must be assigned before Initialize is called.
        /// </summary>
        IMultiImage3DViewModel multiImage3DViewModel;
        public IMultiImage3DViewModel MultiImage3DViewModel { get { return multiImage3DViewModel; } set { multiImage3DViewModel = value; } }

        MultiThumbnailImageViewModel multiThumbnailImageViewModel = new MultiThumbnailImageViewModel();
        public MultiThumbnailImageViewModel MultiThumbnailImageViewModel { get { return multiThumbnailImageViewModel; } set { multiThumbnailImageViewModel = value; } }

        CellImformationViewModel cellImformationViewModel = new CellImformationViewModel();
        public CellImformationViewModel CellImformationViewModel { get { return cellImformationViewModel; } set { cellImformationViewModel = value; } }

        MultiCellChartViewModel multiCellChartViewModel = new MultiCellChartViewModel();
        public MultiCellChartViewModel MultiCellChartViewModel { get { return multiCellChartViewModel; } set { multiCellChartViewModel = value; } }

        MultiStatsChartViewModel multiStatsChartViewModel = new MultiStatsChartViewModel();
        public MultiStatsChartViewModel MultiStatsChartViewModel { get { return multiStatsChartViewModel; } set { multiStatsChartViewModel = value; } }

        MultiTrackingChartViewModel multiTrackingChartViewModel = new MultiTrackingChartViewModel();
        public MultiTrackingChartViewModel MultiTrackingChartViewModel { get { return multiTrackingChartViewModel; } set { multiTrackingChartViewModel = value; } }

        MultiTrackingStatsChartViewModel multiTrackingStatsChartViewModel = new MultiTrackingStatsChartViewModel();
        public MultiTrackingStatsChartViewModel MultiTrackingStatsChartViewModel { get { return multiTrackingStatsChartViewModel; } set { multiTrackingStatsChartViewModel = value; } }

        AutoPlayViewModel autoPlayViewModel = new AutoPlayViewModel();
        public AutoPlayViewModel AutoPlayViewModel { get { return autoPlayViewModel; } set { autoPlayViewModel = value; } }

        LogViewerViewModel logViewerViewModel = new LogViewerViewModel();
        public LogViewerViewModel LogViewerViewModel { get { return logViewerViewModel; } set { logViewerViewModel = value; } }

        PropertyViewerViewModel propertyViewerViewModel = new PropertyViewerViewModel();
        public PropertyViewerViewModel PropertyViewerViewModel { get { return propertyViewerViewModel; } set { propertyViewerViewModel = value; } }

        NavigationViewerViewModel navigationViewerViewModel = new NavigationViewerViewModel();
        public NavigationViewerViewModel NavigationViewerViewModel { get { return navigationViewerViewModel; } set { navigationViewerViewModel = value; } }

        ContrastSettingViewModel contrastSettingViewModel = new ContrastSettingViewModel();
        public ContrastSettingViewModel ContrastSettingViewModel { get { return contrastSettingViewModel; } set { contrastSettingViewModel = value; } }

        RegionViewSettingControlViewModel regionViewSettingViewModel = new RegionViewSettingControlViewModel();
        public RegionViewSettingControlViewModel RegionViewSettingViewModel { get { return regionViewSettingViewModel; } set { regionViewSettingViewModel = value; } }

        DockManagerLayoutSettingViewModel dockManagerLayoutSettingViewModel = new DockManagerLayoutSettingViewModel();
        public DockManagerLayoutSettingViewModel DockManagerLayoutSettingViewModel { get { return dockManagerLayoutSettingViewModel; } set { dockManagerLayoutSettingViewModel = value; } }

        #endregion

        #region desplay control properties
        /// <summary>
        /// Set to false for the duration of InitializeAllViewModels and set back to true in its
        /// finally block, so the window comes back even when a rebuild fails.
        /// </summary>
        private bool isMainWindowEnable = true;
        public bool IsMainWindowEnable
        {
            get
            {
                return isMainWindowEnable;
            }
            set
            {
                isMainWindowEnable = value;
                RaisePropertyChanged("IsMainWindowEnable");
            }
        }

        /// <summary>
        /// Starts false and from the first status change follows StatusProvider.IsIdle, so the main
        /// panel is only enabled while the software is idle.
        /// </summary>
        private bool isMainPanelEnable;
        public bool IsMainPanelEnable
        {
            get
            {
                return isMainPanelEnable;
            }
            set
            {
                isMainPanelEnable = value;
                RaisePropertyChanged("IsMainPanelEnable");
            }
        }
        /// <summary>
        /// Switched to NoResize while the software is busy and back to CanResize when it is idle,
        /// in the status change handler.
        /// </summary>
        private ResizeMode resizeMode = ResizeMode.CanResize;

        public ResizeMode ResizeMode
        {
            get
            {
                return resizeMode;
            }
            set
            {
                resizeMode = value;
                RaisePropertyChanged("ResizeMode");
            }
        }
        #endregion        

        /// <summary>
        /// The setter raises no property change notification, and Initialize links whichever
        /// monitor is assigned at that time to the image view, the cell chart, the tracking chart
        /// and the cell information panel.
        /// </summary>
        JumpMonitor jumpMonitor = new JumpMonitor();
        public JumpMonitor JumpMonitor
        {
            get
            {
                return jumpMonitor;
            }
            set
            {
                jumpMonitor = value;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Must be called once after construction. Cross-references are set first and events
        /// subscribed next, and the children's own Initialize calls come last, so they run with
        /// every reference and handler below already in place.
        /// </summary>
        public void Initialize()
        {
            #region Initialize AutoPlayControlViewModel
            // GetShowWellFunc gives the location parameters a delegate that asks the image view
            // which wells are shown, without handing them the whole image view model.
            AutoPlayViewModel.Source = WindowItemProvider.MainWindowCursor;
            AutoPlayViewModel.ImageLocationParameterViewModel.GetShowWellFunc = MultiImageViewModel.GetShowWellList;
            #endregion

            #region Initialize RibbonViewModel
            // The ribbon receives the same panel instances this class holds, so ribbon commands
            // act on the panels that are actually displayed.
            RibbonViewModel.DataTabViewModel = this.DataTabViewModel;
            RibbonViewModel.MainDockPanelViewModel = this.MainDockPanelViewModel;
            RibbonViewModel.MultiThumbnailImageViewModel = this.MultiThumbnailImageViewModel;
            RibbonViewModel.CellImformationViewModel = this.CellImformationViewModel;
            RibbonViewModel.MultiImageViewModel = this.MultiImageViewModel;
            RibbonViewModel.MultiImage3DViewModel = this.MultiImage3DViewModel;
            RibbonViewModel.MultiCellChartViewModel = this.MultiCellChartViewModel;
            RibbonViewModel.MultiStatsChartViewModel = this.MultiStatsChartViewModel;
            RibbonViewModel.MultiTrackingChartViewModel = this.MultiTrackingChartViewModel;
            RibbonViewModel.MultiTrackingStatsChartViewModel = this.MultiTrackingStatsChartViewModel;
            RibbonViewModel.AutoPlayViewModel = this.AutoPlayViewModel;
            RibbonViewModel.ContrastSettingViewModel = this.ContrastSettingViewModel;
            RibbonViewModel.RegionViewSettingViewModel = this.RegionViewSettingViewModel;
            RibbonViewModel.DockManagerLayoutSettingViewModel = this.DockManagerLayoutSettingViewModel;
            RibbonViewModel.NavigationViewerViewModel = this.NavigationViewerViewModel;
            #endregion

            #region MultiImageViewModel / MultiThumbnailImageViewModel
            MultiImageViewModel.ContrastSettingViewModel = this.ContrastSettingViewModel;
            MultiImageViewModel.RegionViewSettingViewModel = this.RegionViewSettingViewModel;
            // The 2D image view, the 3D view and auto-play share one
            // ImageLocationParameterViewModel instance, so a location set through one is the
            // object the others read.
            MultiImageViewModel.ImageLocationParameterViewModel = AutoPlayViewModel.ImageLocationParameterViewModel;
            MultiImage3DViewModel.ImageLocationParameterViewModel = AutoPlayViewModel.ImageLocationParameterViewModel;

            MultiThumbnailImageViewModel.ContrastSettingViewModel = this.ContrastSettingViewModel;
            MultiThumbnailImageViewModel.MultiImageViewModel = this.MultiImageViewModel;
            #endregion

            #region JumpMonitor
            // The link runs both ways: the monitor is given the panels it drives, and the two
            // charts are then given the monitor so they can report jumps back through it.
            JumpMonitor.Initialize(MultiImageViewModel, MultiCellChartViewModel, MultiTrackingChartViewModel, CellImformationViewModel);
            MultiCellChartViewModel.Initialize(JumpMonitor);
            MultiTrackingChartViewModel.Initialize(JumpMonitor);
            #endregion

            #region dock manager layout setting
            DockManagerLayoutSettingViewModel.MainDockPanelViewModel = this.MainDockPanelViewModel;
            #endregion

            #region IO group
            #region batch
            // Batch and server requests to open a measurement all go through
            // DataTabViewModel.OpenMeasurement, so opening follows one path whatever starts it.
            BatchControlViewModel.OpenMeasurementDataAction = DataTabViewModel.OpenMeasurement;
            BatchControlViewModel.OpenMeasurementDataAndProtocolAction = DataTabViewModel.OpenMeasurement;
            ServerControlViewModel.OpenMeasurementDataAction = DataTabViewModel.OpenMeasurement;
            #endregion

            // Lets the data tab turn off automatic switching to the View tab (see
            // IsRibbonTransition) and select a ribbon tab by index directly.
            DataTabViewModel.ChangeRiboonTransitionFlag = ChangeRiboonTransition;
            DataTabViewModel.SelectRibbonIndex = TransitionRibbon;

            RibbonViewModel.ServerControlViewModel = this.ServerControlViewModel;
            // With the server option off, the server tab and download stay hidden.
            // BatchTabReleaseTransition checks the same flag so that ending a batch does not
            // reveal them.
            if (SettingProvider.ActivateOptionSetting.EnableWelbetorServer == false)
            {
                RibbonViewModel.IsEnableVisibilityServerTab = false;
                RibbonViewModel.IsEnableVisibilityDownload = false;
            }
            #endregion

            #region Link event

            #region ViewMeasurement
            // Closing a measurement stops the 3D view, a cleared source rebuilds everything, a
            // loaded block may switch to the View tab, and protocol or analysis data changes
            // rebuild the panels under the conditions in their handlers.
            WindowItemProvider.ViewMeasurement.ClosingMeasurement += ViewMeasurement_ClosingMeasurement;
            WindowItemProvider.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSource;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock += ViewMeasurement_ChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol += Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;

            // ChangeAnalysisViewSetting has three subscribers here: the 2D image view, the 3D view
            // and this class, which refreshes gate colours in the charts.
            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting += MultiImageViewModel.ViewSetting_ChangeAnalysisViewSetting;
            WindowItemProvider.ViewMeasurement.ViewSetting.UpdateViewSettingParameter += MultiImageViewModel.ViewSetting_UpdateViewSettingParameter;

            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting += MultiImage3DViewModel.ViewSetting_ChangeAnalysisViewSetting;
            // The 3D view takes parameter updates from Update3DViewSettingParameter, while the 2D
            // view and this class use UpdateViewSettingParameter.
            WindowItemProvider.ViewMeasurement.ViewSetting.Update3DViewSettingParameter += MultiImage3DViewModel.ViewSetting_UpdateViewSettingParameter;

            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting += this.ViewSetting_ChangeAnalysisViewSetting;
            WindowItemProvider.ViewMeasurement.ViewSetting.UpdateViewSettingParameter += ViewSetting_UpdateViewSettingParameter;
            #endregion

            #region EditProtocol
            WindowItemProvider.EditProtocol.ChangeProtocol += EditProtocol_ChangeProtocol;
            WindowItemProvider.EditProtocol.ChangeAnalysisRangeSetting += EditProtocol_ChangeAnalysisRangeSetting;
            #endregion

            #region MainWindowCursor
            // Not every panel hears every cursor event. Time goes to the image, cell chart and
            // stats chart. Field and Z go to the image, cell chart and tracking chart. Well goes
            // to all five panels, so the tracking stats chart reacts only to well changes.
            WindowItemProvider.MainWindowCursor.ChangeTime += MultiImageViewModel.MainWindowCursor_ChangeTime;
            WindowItemProvider.MainWindowCursor.ChangeTime += MultiCellChartViewModel.MainWindowCursor_ChangeTime;
            WindowItemProvider.MainWindowCursor.ChangeTime += MultiStatsChartViewModel.MainWindowCursor_ChangeTime;

            WindowItemProvider.MainWindowCursor.ChangeField += MultiImageViewModel.MainWindowCursor_ChangeField;
            WindowItemProvider.MainWindowCursor.ChangeField += MultiCellChartViewModel.MainWindowCursor_ChangeField;
            WindowItemProvider.MainWindowCursor.ChangeField += MultiTrackingChartViewModel.MainWindowCursor_ChangeField;

            WindowItemProvider.MainWindowCursor.ChangeZ += MultiImageViewModel.MainWindowCursor_ChangeZ;
            WindowItemProvider.MainWindowCursor.ChangeZ += MultiCellChartViewModel.MainWindowCursor_ChangeZ;
            WindowItemProvider.MainWindowCursor.ChangeZ += MultiTrackingChartViewModel.MainWindowCursor_ChangeZ;

            WindowItemProvider.MainWindowCursor.ChangeWell += MultiImageViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell += MultiCellChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell += MultiStatsChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell += MultiTrackingChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell += MultiTrackingStatsChartViewModel.MainWindowCursor_ChangeWell;
            #endregion

            #region RibbonViewModel
            // Opening and closing the ribbon bar is forwarded to six panels. Dispose removes the
            // same six pairs, so a panel added here also needs adding there.
            RibbonViewModel.BarClosing += MultiImageViewModel.BarClosing;
            RibbonViewModel.BarOpening += MultiImageViewModel.BarOpening;

            RibbonViewModel.BarClosing += MultiCellChartViewModel.BarClosing;
            RibbonViewModel.BarOpening += MultiCellChartViewModel.BarOpening;

            RibbonViewModel.BarClosing += MultiStatsChartViewModel.BarClosing;
            RibbonViewModel.BarOpening += MultiStatsChartViewModel.BarOpening;

            RibbonViewModel.BarClosing += MultiTrackingChartViewModel.BarClosing;
            RibbonViewModel.BarOpening += MultiTrackingChartViewModel.BarOpening;

            RibbonViewModel.BarClosing += MultiTrackingStatsChartViewModel.BarClosing;
            RibbonViewModel.BarOpening += MultiTrackingStatsChartViewModel.BarOpening;

            RibbonViewModel.BarClosing += CellImformationViewModel.BarClosing;
            RibbonViewModel.BarOpening += CellImformationViewModel.BarOpening;
            #endregion

            #region ContrastSettingViewModel
            // Contrast and region settings do not update the views directly. Their changes are
            // sent into ViewSetting.OnUpdateViewSettingParameter through the handlers further
            // down.
            ContrastSettingViewModel.UpdateAnalysisViewSetting += contrastSettingViewModel_UpdateAnalysisViewSetting;
            #endregion

            #region RegionViewSettingViewModel
            RegionViewSettingViewModel.UpdateAnalysisViewSetting += regionViewSettingViewModel_UpdateAnalysisViewSetting;
            #endregion

            #region ImageView
            // Both 2D and 3D image views report current changes to the same handler. That handler
            // always asks MultiImageViewModel for the current view, whichever view raised the
            // event.
            foreach (var imageView in MultiImageViewModel.ImageVMs)
            {
                imageView.CurrentChanged += ImageView_ChangeCurrent;
            }

            // set up for 3D view
            foreach (var imageView in MultiImage3DViewModel.ImageVMs)
            {
                imageView.CurrentChanged += ImageView_ChangeCurrent;
            }
            #endregion
            #region JumpInfoItem
            // Jump info from the image view goes to the monitor, which holds the chart and cell
            // panels it was given above. Jump menu clicks in the thumbnail viewer go to the main
            // image view.
            MultiImageViewModel.JumpInfoItems_Changed += JumpMonitor.JumpFromImageViewToChartAndCellInfomation;
            #endregion
            #region JumpMenu
            MultiThumbnailImageViewModel.ClickedJumpMenu += this.MultiImageViewModel.JumpFromThumbnailImageView;
            #endregion
            #region Analyzer
            // A completed analysis rebuilds the panels, except after a simple analysis (see
            // Analyzer_Complete).
            Analyzer.Complete += Analyzer_Complete;
            #endregion

            #region BatchJobProvider

            // Three start events lock the ribbon and one release event unlocks it. The lock is a
            // set of plain flags with no counter, so after two starts a single release unlocks
            // everything.
            BatchJobProvider.AutoAnalysisStart += BatchTabLockTransition;
            BatchJobProvider.BatchAnalysisStart += BatchTabLockTransition;
            BatchJobProvider.ReleaseTabTransitionLock += BatchTabReleaseTransition;
            BatchJobProvider.WaitingDataStart += BatchTabLockTransition;
            #endregion

            #region StatusProvider
            // Only the idle state is used. The handler ignores the old and new status it receives
            // and reads StatusProvider.IsIdle instead.
            StatusProvider.SoftwareSatusChanged += StatusProvider_SoftwareSatusChanged;
            #endregion
            #endregion

            // Runs after all the wiring above. The region view setting is the only child here that
            // takes an argument, and it is given false.
            logViewerViewModel.Initialize();
            propertyViewerViewModel.Initialize();
            ribbonViewModel.Initialize();
            fileTabViewModel.Initialize();
            dataTabViewModel.Initialize();
            statusBarViewModel.Initialize();
            regionViewSettingViewModel.Initialize(false);
            batchControlViewModel.Initialize();
            serverControlViewModel.Initialize();
        }

        /// <summary>
        /// Update navigation if image changed
        /// </summary>
        private void ImageView_ChangeCurrent()
        {
            // Reads the current view from the 2D image view model and updates the navigator with
            // it only after assigning it, because UpdateImageViewerNavigator works on the assigned
            // view.
            var imageVM = MultiImageViewModel.GetCurrentImageViewBaseViewModel();
            NavigationViewerViewModel.ImageViewBaseViewModel = imageVM;
            NavigationViewerViewModel.UpdateImageViewerNavigator();
        }

        /// <summary>
        /// Protocol edits rebuild the navigator around the current image view. The false argument
        /// is the isResetCursor position used by InitializeAllViewModels, so the cursor is kept.
        /// </summary>
        private void EditProtocol_ChangeProtocol(ProtocolProvider obj)
        {
            var imageVM = MultiImageViewModel.GetCurrentImageViewBaseViewModel();
            this.NavigationViewerViewModel.Initialize(imageVM, false);
        }

        /// <summary>
        /// Same rebuild as for a protocol change: a change to the analysis range re-initializes the
        /// navigator without resetting the cursor.
        /// </summary>
        private void EditProtocol_ChangeAnalysisRangeSetting(ProtocolProvider obj)
        {
            var imageVM = MultiImageViewModel.GetCurrentImageViewBaseViewModel();
            this.NavigationViewerViewModel.Initialize(imageVM, false);
        }

        #region event
        private void ViewMeasurement_ClosingMeasurement(MeasurementDataProvider obj)
        {
            // Only the 3D view is stopped when a measurement closes; the other panels are rebuilt
            // later through ChangeSource or the data events.
            MultiImage3DViewModel.Stop();
        }

        private void ViewMeasurement_ChangeSource(MeasurementDataProvider obj)
        {
            // A rebuild happens only when the source becomes null. Setting a non-null source does
            // nothing in this handler.
            if (obj.Source == null)
            {
                InitializeAllViewModels();
            }
        }

        private void ViewMeasurement_ChangeMeasurementBlock(MeasurementDataProvider obj)
        {
            // Switches to the View tab only if a block is loaded, the current tab is neither
            // Protocol nor View, and ribbon transitions are allowed. For example, on the Data tab
            // with IsRibbonTransition true the ribbon moves to View, while on the Protocol tab it
            // stays put.
            if (obj.MeasurementBlock != null)
            {
                if ((RibbonViewModel.SelectedRibbonIndex != (int)TabHomeViewEnum.Protocol) &&
                    (RibbonViewModel.SelectedRibbonIndex != (int)TabHomeViewEnum.View))
                {
                    if (IsRibbonTransition)
                    {
                        RibbonViewModel.SelectedRibbonIndex = (int)TabHomeViewEnum.View;
                    }
                }
            }
        }

        private void Protocol_ChangeProtocol(ProtocolProvider obj)
        {
            // This handler and the analysis data one below split the idle case. When there is no
            // analysis data a protocol change rebuilds here; when there is data only an analysis
            // data change rebuilds. While busy, neither does.
            if (!(StatusProvider.IsBusy || WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData))
            {
                InitializeAllViewModels();
            }
        }

        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            // Unlike the protocol handler, the rebuild is wrapped in ExecInSTAThread from the base
            // class rather than called directly.
            if (!StatusProvider.IsBusy && WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData)
            {
                ExecInSTAThread(new Action(() =>
                {
                    InitializeAllViewModels();
                }));
            }
        }

        /// <summary>
        /// Any mode other than SimpleAnalysis rebuilds the panels. The cursor is never reset after
        /// an analysis, because isResetCursor is passed as false.
        /// </summary>
        internal void Analyzer_Complete(AnalysisJobProvider sender, bool arg1, AnalysisJobProvider.Mode mode, string arg2)
        {
            if (mode == AnalysisJobProvider.Mode.SimpleAnalysis)
            {
                return;
            }

            // Only a protocol update that leaves the images (ProtocolChangeOnly) keeps the current
            // image viewers; any other mode that reaches here gives updateImage true.
            var updateImage = (mode != AnalysisJobProvider.Mode.ProtocolChangeOnly) ? true : false;

            ExecInSTAThread(new Action(() =>
            {
                InitializeAllViewModels(false, updateImage);
            }));
        }
        internal void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj)
        {
            UpdateViewSettingWithAllChart(obj);
        }
        /// <summary>
        /// Only region changes matter here. changeCh, changeCommon and chNumber are ignored because
        /// the image views receive them through their own subscriptions.
        /// </summary>
        internal void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeCommon, bool changeRegion, int chNumber)
        {
            if (changeRegion)
            {
                UpdateViewSettingWithAllChart(obj);
            }
        }

        /// <summary>
        /// Pushes the gate colours to the same five panels that InitializeAllViewModels updates at
        /// its end, so the two lists must stay in step.
        /// </summary>
        private void UpdateViewSettingWithAllChart(ViewSettingProvider obj)
        {
            CellImformationViewModel.UpdateGateColor(obj.AnalysisViewSetting);
            MultiCellChartViewModel.UpdateGateColor(obj.AnalysisViewSetting);
            MultiStatsChartViewModel.UpdateGateColor(obj.AnalysisViewSetting);
            MultiTrackingChartViewModel.UpdateGateColor(obj.AnalysisViewSetting);
            MultiTrackingStatsChartViewModel.UpdateGateColor(obj.AnalysisViewSetting);
        }

        /// <summary>
        /// A contrast change only concerns channels, so the common and region flags are sent as
        /// false and the channel number is passed on.
        /// </summary>
        private void contrastSettingViewModel_UpdateAnalysisViewSetting(ContrastSettingViewModel arg1, bool changeCh, int chNumber)
        {
            WindowItemProvider.ViewMeasurement.ViewSetting.OnUpdateViewSettingParameter(changeCh, false, false, chNumber);
        }

        /// <summary>
        /// Region changes carry no channel, so 0 is sent as the channel number together with the
        /// three flags.
        /// </summary>
        private void regionViewSettingViewModel_UpdateAnalysisViewSetting(RegionViewSettingControlViewModel obj, bool changeCh, bool changeCommon, bool changeRegion)
        {
            WindowItemProvider.ViewMeasurement.ViewSetting.OnUpdateViewSettingParameter(changeCh, changeCommon, changeRegion, 0);
        }

        /// <summary>
        /// Selects the Batch tab before disabling the others, so the selected tab is never a
        /// disabled one. The server tab is hidden whatever the server option says.
        /// </summary>
        private void BatchTabLockTransition()
        {
            RibbonViewModel.SelectedRibbonIndex = (int)TabHomeViewEnum.Batch;
            RibbonViewModel.IsEnableFileTab = false;
            RibbonViewModel.IsEnableDataTab = false;
            RibbonViewModel.IsEnableProtocolTab = false;
            RibbonViewModel.IsEnableViewTab = false;
            RibbonViewModel.IsEnableBatchTab = true;
            RibbonViewModel.IsEnableVisibilityServerTab = false;           
        }

        /// <summary>
        /// Enables the tabs again but leaves SelectedRibbonIndex on Batch. The server tab is shown
        /// again only when the server option is enabled.
        /// </summary>
        private void BatchTabReleaseTransition()
        {
            RibbonViewModel.IsEnableFileTab = true;
            RibbonViewModel.IsEnableDataTab = true;
            RibbonViewModel.IsEnableProtocolTab = true;
            RibbonViewModel.IsEnableViewTab = true;
            RibbonViewModel.IsEnableBatchTab = true;
            if (SettingProvider.ActivateOptionSetting.EnableWelbetorServer)
            {
                RibbonViewModel.IsEnableVisibilityServerTab = true;
            }
        }
        #endregion

        #region args
        /// <summary>
        /// Returns false without touching anything when the software is not idle. It returns true
        /// only when args is non-empty and ArgsParameter finds a measurement path. True means the
        /// path was handed to the data tab, not that loading succeeded. args must not be null,
        /// because Count() on null throws ArgumentNullException.
        /// </summary>
        public bool OepnMeasurementDataFromArgs(string[] args)
        {
            if (!(AppProvider.Current.StatusProvider.IsIdle))
            {
                Logger.Write(this, new TraceLog("The receiving process's status is " + AppProvider.Current.StatusProvider.Status.ToString() + ".So, the measurement data can not be opened."));
                return false;
            }

            bool isOpenMeasurementData = false;
            if (args.Count() != 0)
            {
                var parameter = new ArgsParameter();
                parameter.ConvertArgsToParameter(args);

                if (parameter.MeasurementDataPath != null)
                {
                    Logger.Write(this, new TraceLog("Start opent measurement with args."));

                    // Dispatcher.Invoke runs the assignments on the UI thread and waits for them,
                    // so the data tab state is set before this method returns. GetDirectoryName
                    // gives the folder, for example data\run1\plate.xml gives data\run1.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DataTabViewModel.FolderModeViewModel.IsArgsStart = true;
                        DataTabViewModel.MeasurementDataPath = parameter.MeasurementDataPath;
                        DataTabViewModel.FolderModeViewModel.SelectedFolder = System.IO.Path.GetDirectoryName(parameter.MeasurementDataPath);
                    });

                    isOpenMeasurementData = true;
                }
            }
            else
            {
                Logger.Write(this, new TraceLog("The args are not included."));
            }
            return isOpenMeasurementData;
        }

        /// <summary>
        /// Defaults to true. It is changed only through the data tab's ChangeRiboonTransitionFlag
        /// and read only by the ChangeMeasurementBlock handler.
        /// </summary>
        bool IsRibbonTransition = true;
        private void ChangeRiboonTransition(bool isTransition)
        {
            IsRibbonTransition = isTransition;
        }

        /// <summary>
        /// Selects the tab directly, with no check of IsRibbonTransition or of whether that tab is
        /// enabled.
        /// </summary>
        private void TransitionRibbon(int index)
        {
            RibbonViewModel.SelectedRibbonIndex = index;
        }

        #endregion

        /// <summary>
        /// Uses the same idle test as OepnMeasurementDataFromArgs but changes nothing, so a caller
        /// can check first. Message is set only on failure.
        /// </summary>
        public SendArgsResult CheckStatus()
        {
            SendArgsResult result = new SendArgsResult();

            if (!(AppProvider.Current.StatusProvider.IsIdle))
            {
                result.Result = false;
                result.Message = "The receiving process's status is " + AppProvider.Current.StatusProvider.Status.ToString() + ". So, the measurement data can not be opened.";
                return result;
            }

            result.Result = true;
            return result;

        }

        public void OpenMeasurementDatas_callback(IAsyncResult r)
        {
        }

        #region local method

        /// <summary>
        /// Both status arguments and the analysis mode are ignored; whether the software is idle is
        /// read again when the event fires.
        /// </summary>
        private void StatusProvider_SoftwareSatusChanged(SoftwareStatus arg1, SoftwareStatus arg2, AnalysisMode analysisMode)
        {
            var isIdle = StatusProvider.IsIdle;
            IsMainPanelEnable = isIdle;
            ResizeMode = (isIdle == true ? ResizeMode.CanResize : ResizeMode.NoResize);

        }

        /// <summary>
        /// Disables the window, rebuilds every panel in dependency order, then re-enables it in
        /// finally. Handlers that reset use the defaults (reset cursor, update images), while
        /// Analyzer_Complete keeps the cursor. An exception is logged and not rethrown, and any
        /// steps after the failing one are skipped for that rebuild.
        /// </summary>
        private void InitializeAllViewModels(bool isResetCursor = true, bool updateImageViewer = true)
        {
            try
            {
                IsMainWindowEnable = false;

                // featureDBChartManager is reached through the ChartViewModelBase type, so it is
                // shared by the chart view models. It is loaded with the current feature database
                // before any chart below is initialized.
                ChartViewModelBase.featureDBChartManager.Initialize(WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB);

                AutoPlayViewModel.ImageLocationParameterViewModel.Initialize();
                // updateImageViewer is passed to contrast as well as to the image views, so an
                // analysis that only changes the protocol leaves contrast and images alone.
                this.ContrastSettingViewModel.Initialize(updateImageViewer);

                // Clears the navigator's view before the image views are re-initialized. The fresh
                // current view is handed to it further down, once MultiImageViewModel.Initialize
                // has run.
                this.NavigationViewerViewModel.ImageViewBaseViewModel = null;
                this.MultiImageViewModel.Initialize(isResetCursor, updateImageViewer);
                this.MultiImage3DViewModel.Initialize(isResetCursor, updateImageViewer);
                this.MultiThumbnailImageViewModel.Initialize();

                this.CellImformationViewModel.Initialize();
                this.MultiCellChartViewModel.Initialize();
                this.MultiStatsChartViewModel.Initialize();
                this.MultiTrackingChartViewModel.Initialize();
                this.MultiTrackingStatsChartViewModel.Initialize();
                AutoPlayViewModel.Initialize();

                // The navigator is pointed at the image view's location parameters, which are the
                // instance shared with auto-play and the 3D view.
                this.NavigationViewerViewModel.ImageViewerNavigatorViewModel.ImageLocationParameterViewModel = MultiImageViewModel.ImageLocationParameterViewModel;
                var imageVM = MultiImageViewModel.GetCurrentImageViewBaseViewModel();
                this.NavigationViewerViewModel.Initialize(imageVM, isResetCursor);

                // Gate colours are applied last, after every chart has been initialized with the
                // new data.
                var viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting;
                var analysisViewSetting = viewSetting.AnalysisViewSetting;
                this.CellImformationViewModel.UpdateGateColor(analysisViewSetting);
                this.MultiCellChartViewModel.UpdateGateColor(analysisViewSetting);
                this.MultiStatsChartViewModel.UpdateGateColor(analysisViewSetting);
                this.MultiTrackingChartViewModel.UpdateGateColor(analysisViewSetting);
                this.MultiTrackingStatsChartViewModel.UpdateGateColor(analysisViewSetting);
            }
            catch (Exception ex)
            {
                // A failure is logged under VIEW_UPDATE_ERROR and goes no further, so the caller's
                // event handler finishes normally.
                var logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.VIEW_UPDATE_ERROR, ex);
                Logger.Write(this, logObj);
            }
            finally
            {
                IsMainWindowEnable = true;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Reverses the subscriptions made by Initialize on the same provider and child instances,
        /// then disposes several child view models and deletes the user work folder. It should be
        /// called once, after Initialize.
        /// </summary>
        public void Dispose()
        {
            #region MultiImageViewModel
            //control - ViewMeasurement
            WindowItemProvider.ViewMeasurement.ClosingMeasurement -= ViewMeasurement_ClosingMeasurement;
            WindowItemProvider.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSource;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock -= ViewMeasurement_ChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol -= Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;

            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting -= MultiImageViewModel.ViewSetting_ChangeAnalysisViewSetting;
            WindowItemProvider.ViewMeasurement.ViewSetting.UpdateViewSettingParameter -= MultiImageViewModel.ViewSetting_UpdateViewSettingParameter;

            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting -= MultiImage3DViewModel.ViewSetting_ChangeAnalysisViewSetting;
            WindowItemProvider.ViewMeasurement.ViewSetting.Update3DViewSettingParameter -= MultiImage3DViewModel.ViewSetting_UpdateViewSettingParameter;

            WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting -= ViewSetting_ChangeAnalysisViewSetting;
            WindowItemProvider.ViewMeasurement.ViewSetting.UpdateViewSettingParameter -= ViewSetting_UpdateViewSettingParameter;
            //control - Protocol
            WindowItemProvider.EditProtocol.ChangeProtocol -= EditProtocol_ChangeProtocol;
            WindowItemProvider.EditProtocol.ChangeAnalysisRangeSetting -= EditProtocol_ChangeAnalysisRangeSetting;

            WindowItemProvider.MainWindowCursor.ChangeTime -= MultiImageViewModel.MainWindowCursor_ChangeTime;
            WindowItemProvider.MainWindowCursor.ChangeTime -= MultiCellChartViewModel.MainWindowCursor_ChangeTime;
            WindowItemProvider.MainWindowCursor.ChangeTime -= MultiStatsChartViewModel.MainWindowCursor_ChangeTime;

            WindowItemProvider.MainWindowCursor.ChangeField -= MultiImageViewModel.MainWindowCursor_ChangeField;
            WindowItemProvider.MainWindowCursor.ChangeField -= MultiCellChartViewModel.MainWindowCursor_ChangeField;
            WindowItemProvider.MainWindowCursor.ChangeField -= MultiTrackingChartViewModel.MainWindowCursor_ChangeField;

            WindowItemProvider.MainWindowCursor.ChangeZ -= MultiImageViewModel.MainWindowCursor_ChangeZ;
            WindowItemProvider.MainWindowCursor.ChangeZ -= MultiCellChartViewModel.MainWindowCursor_ChangeZ;
            WindowItemProvider.MainWindowCursor.ChangeZ -= MultiTrackingChartViewModel.MainWindowCursor_ChangeZ;

            WindowItemProvider.MainWindowCursor.ChangeWell -= MultiImageViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell -= MultiCellChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell -= MultiStatsChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell -= MultiTrackingChartViewModel.MainWindowCursor_ChangeWell;
            WindowItemProvider.MainWindowCursor.ChangeWell -= MultiTrackingStatsChartViewModel.MainWindowCursor_ChangeWell;

            RibbonViewModel.BarClosing -= MultiImageViewModel.BarClosing;
            RibbonViewModel.BarOpening -= MultiImageViewModel.BarOpening;

            RibbonViewModel.BarClosing -= MultiCellChartViewModel.BarClosing;
            RibbonViewModel.BarOpening -= MultiCellChartViewModel.BarOpening;

            RibbonViewModel.BarClosing -= MultiStatsChartViewModel.BarClosing;
            RibbonViewModel.BarOpening -= MultiStatsChartViewModel.BarOpening;

            RibbonViewModel.BarClosing -= MultiTrackingChartViewModel.BarClosing;
            RibbonViewModel.BarOpening -= MultiTrackingChartViewModel.BarOpening;

            RibbonViewModel.BarClosing -= MultiTrackingStatsChartViewModel.BarClosing;
            RibbonViewModel.BarOpening -= MultiTrackingStatsChartViewModel.BarOpening;

            RibbonViewModel.BarClosing -= CellImformationViewModel.BarClosing;
            RibbonViewModel.BarOpening -= CellImformationViewModel.BarOpening;

            #region ContrastSettingViewModel
            ContrastSettingViewModel.UpdateAnalysisViewSetting -= contrastSettingViewModel_UpdateAnalysisViewSetting;
            #endregion
            #region RegionViewSettingViewModel
            RegionViewSettingViewModel.UpdateAnalysisViewSetting -= regionViewSettingViewModel_UpdateAnalysisViewSetting;
            #endregion

            MultiImageViewModel.JumpInfoItems_Changed -= JumpMonitor.JumpFromImageViewToChartAndCellInfomation;
            MultiThumbnailImageViewModel.ClickedJumpMenu -= MultiImageViewModel.JumpFromThumbnailImageView;
            Analyzer.Complete -= Analyzer_Complete;

            // Removes the handler only from the image views in ImageVMs now; a view added to that
            // collection after Initialize was never subscribed.
            foreach (var imageView in MultiImageViewModel.ImageVMs)
            {
                imageView.CurrentChanged -= ImageView_ChangeCurrent;
            }

            // set up for 3D view
            foreach (var imageView in MultiImage3DViewModel.ImageVMs)
            {
                imageView.CurrentChanged -= ImageView_ChangeCurrent;
            }

            // Unsubscribes all four batch events, so a batch running after Dispose no longer
            // changes the ribbon.
            BatchJobProvider.AutoAnalysisStart -= BatchTabLockTransition;
            BatchJobProvider.BatchAnalysisStart -= BatchTabLockTransition;
            BatchJobProvider.ReleaseTabTransitionLock -= BatchTabReleaseTransition;
            BatchJobProvider.WaitingDataStart -= BatchTabLockTransition;

            StatusProvider.SoftwareSatusChanged -= StatusProvider_SoftwareSatusChanged;

            //image
            statusBarViewModel.Dispose();
            dataTabViewModel.Dispose();
            MultiImageViewModel.Dispose();
            MultiImage3DViewModel.Dispose();

            MultiThumbnailImageViewModel.Dispose();
            RegionViewSettingViewModel.Dispose();

            DockManagerLayoutSettingViewModel.Dispose();
            mainDockPanelViewModel.Dispose();
            CellImformationViewModel.Dispose();

            LogViewerViewModel.Dispose();
            PropertyViewerViewModel.Dispose();
            batchControlViewModel.Dispose();
            Exception exception;
            // DeleteFolder reports a failure through its out parameter instead of the return
            // value, and Dispose does not examine it.
            FolderUtil.DeleteFolder(FolderUtil.UserWork, out exception);
            #endregion
        }

        #endregion

        /// <summary>
        /// The constructor does nothing. The children come from field initializers, and all linking
        /// waits for Initialize.
        /// </summary>
        public MainWindowViewModel()
        {
        }
        #endregion
    }
}
