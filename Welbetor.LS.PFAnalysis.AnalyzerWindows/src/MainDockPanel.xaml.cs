/*
 * Hosts a dock manager, myDockManager, that holds a fixed set of viewer controls and exposes its
 * docking and layout operations to the main window view model. The viewers are created once as
 * fields and handed to the dock manager before its Initialize call. When the DataContext changes,
 * the control gives MainDockPanelViewModel delegates to its own public methods and gives each
 * viewer its matching view model from MainWindowViewModel. The remaining methods mostly forward to
 * the dock manager. Activating or closing the 3D pane also stops that view's view model, which
 * needs the DataContext to already be a MainWindowViewModel.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Common;
using Welbetor.LS.PFAnalysis.Common.Constant;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Provider;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class MainDockPanel : UserControl
    {
        /// <summary>
        /// Read from AppProvider.Current on every access; nothing is cached.
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Each view is created once, and its Name, taken from DockManagerContent, is the key
        /// passed to the dock manager and compared against pane header names.
        /// </summary>
        private MultiImageViewControl MultiImageViewControl = new MultiImageViewControl() { Name = DockManagerContent.Image.ToString() };
        private MultiThumbnailImageViewControl MultiThumbnailImageViewControl = new MultiThumbnailImageViewControl() { Name = DockManagerContent.ThumbnailImage.ToString() };
        private MultiImage3DViewControl MultiImage3DViewControl = new MultiImage3DViewControl() { Name = DockManagerContent.Image3D.ToString() };
        private CellImformationControl CellImformationControl = new CellImformationControl() { Name = DockManagerContent.CellInformation.ToString() };
        /// <summary>
        /// The four chart fields share one class, MultiChartViewControl; only their Name and the
        /// DataContext assigned later tell them apart.
        /// </summary>
        private MultiChartViewControl MultiCellChartControl = new MultiChartViewControl() { Name = DockManagerContent.CellChart.ToString() };
        private MultiChartViewControl MultiStatsChartControl = new MultiChartViewControl() { Name = DockManagerContent.StatsChart.ToString() };
        private MultiChartViewControl MultiTrackingChartControl = new MultiChartViewControl() { Name = DockManagerContent.TrackingChart.ToString() };
        private MultiChartViewControl MultiTrackingStatsChartControl = new MultiChartViewControl() { Name = DockManagerContent.TrackingStatsChart.ToString() };
        private LogViewer LogViewerControl = new LogViewer() { Name = DockManagerContent.Log.ToString() };
        private PropertyViewer PropertyViewerControl = new PropertyViewer() { Name = DockManagerContent.Property.ToString() };
        private NavigationViewer NavigationViewerControl = new NavigationViewer() { Name = DockManagerContent.Navigation.ToString() };

        public MainDockPanel()
        {
            // InitializeComponent has to run first, because it creates myDockManager from the XAML
            // before the element properties below are assigned.
            InitializeComponent();
            // Each of the eleven viewer fields goes to its own element property on the dock
            // manager, so each pane shows the same control instance for the life of this panel.
            this.myDockManager.ImageElement = this.MultiImageViewControl;
            this.myDockManager.ThumbnailImageElement = this.MultiThumbnailImageViewControl;
            this.myDockManager.Image3DElement = this.MultiImage3DViewControl;
            this.myDockManager.CellChartElement = this.MultiCellChartControl;
            this.myDockManager.StatsChartElement = this.MultiStatsChartControl;
            this.myDockManager.TrackingChartElement = this.MultiTrackingChartControl;
            this.myDockManager.TrackingStatsChartElement = this.MultiTrackingStatsChartControl;
            this.myDockManager.CellInformationElement = this.CellImformationControl;
            this.myDockManager.LogElement = LogViewerControl;
            this.myDockManager.PropertyElement = PropertyViewerControl;
            this.myDockManager.NavigationElement = this.NavigationViewerControl;
            // Called only after every element property above is set.
            this.myDockManager.Initialize();
        }

        /// <summary>
        /// Assumes the new DataContext is a MainWindowViewModel; any other value, including null,
        /// throws here.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as MainWindowViewModel;
            {
                // The view model gets these methods as delegates, so it can drive docking and
                // layouts without referencing this control.
                viewModel.MainDockPanelViewModel.ActiveFrameworkElement_Execute = this.ActiveFrameworkElement_Execute;
                // These delegates point at this instance, so the view model keeps the control
                // reachable while it holds them. A later DataContext change overwrites them on the
                // new view model only.
                viewModel.MainDockPanelViewModel.AddFrameworkElement_Execute = this.AddFrameworkElement_Execute;
                viewModel.MainDockPanelViewModel.LayoutSave = this.LayoutSave;
                viewModel.MainDockPanelViewModel.LayoutRead = this.LayoutRead;
                viewModel.MainDockPanelViewModel.LayoutFileExit = this.LayoutFileExist;
                viewModel.MainDockPanelViewModel.LayoutNameRead = this.LayoutNameRead;
            }
            // Each viewer gets the view model of the matching property. A viewer whose property
            // returns null is left with a null DataContext rather than failing here.
            this.MultiImageViewControl.DataContext = viewModel.MultiImageViewModel;
            this.MultiThumbnailImageViewControl.DataContext = viewModel.MultiThumbnailImageViewModel;
            this.MultiImage3DViewControl.DataContext = viewModel.MultiImage3DViewModel;
            this.MultiCellChartControl.DataContext = viewModel.MultiCellChartViewModel;
            this.MultiStatsChartControl.DataContext = viewModel.MultiStatsChartViewModel;
            this.MultiTrackingChartControl.DataContext = viewModel.MultiTrackingChartViewModel;
            this.MultiTrackingStatsChartControl.DataContext = viewModel.MultiTrackingStatsChartViewModel;
            this.CellImformationControl.DataContext = viewModel.CellImformationViewModel;
            this.LogViewerControl.DataContext = viewModel.LogViewerViewModel;
            this.PropertyViewerControl.DataContext = viewModel.PropertyViewerViewModel;
            this.NavigationViewerControl.DataContext = viewModel.NavigationViewerViewModel;
        }

        /// <summary>
        /// The element's Name serves as its viewer type.
        /// </summary>
        public void AddFrameworkElement_Execute(FrameworkElement frameworkElement)
        {
            // Only Name is read here; the element itself is passed to the dock manager unchanged
            // along with that type.
            string type = frameworkElement.Name;
            MakeViewer(type, frameworkElement);

        }
        public void ActiveFrameworkElement_Execute(string headerName)
        {
            // Every header goes to the dock manager first; only the 3D header then gets the extra
            // handling below.
            HasViewr(headerName);

            // Activating the 3D view stops and resets its view model.
            if (headerName == this.MultiImage3DViewControl.Name)
            {
                var viewModel = this.DataContext as MainWindowViewModel;
                // Stop runs before Reset, so playback is already halted when the view model is
                // reset.
                viewModel.MultiImage3DViewModel.Stop();
                viewModel.MultiImage3DViewModel.Reset();
            }
        }

        /// <summary>
        /// Wired to ClosedPane in the XAML; closing the 3D pane stops auto play and then playback.
        /// </summary>
        public void CloseExecute(string headerName)
        {
            if (headerName == this.MultiImage3DViewControl.Name)
            {
                // As in ActiveFrameworkElement_Execute, a DataContext that is not a
                // MainWindowViewModel gives null here, and the next line throws.
                var viewModel = this.DataContext as MainWindowViewModel;
                // Auto play is turned off first, so it is already stopped when Stop runs.
                viewModel.MultiImage3DViewModel.StopAutoPlay();
                viewModel.MultiImage3DViewModel.Stop();
            }
        }

        private bool HasViewr(string type)
        {
            // The result comes entirely from the dock manager; this wrapper adds nothing.
            return this.myDockManager.HasViewr(type);
        }

        private void MakeViewer(string type, FrameworkElement element)
        {
            myDockManager.MakeViewer(type, element);
        }

        public void LayoutSave(string parameter, string username)
        {
            // The parameter and username are passed through unchanged; reading, existence checks
            // and name lookup take only the parameter.
            this.myDockManager.LayoutSave(parameter, username);
        }

        public void LayoutRead(string parameter)
        {
            this.myDockManager.LayoutRead(parameter);
            // Runs after the layout is restored, so it checks the restored panes.
            this.myDockManager.CheckActivateOption();
        }

        public bool LayoutFileExist(string parameter)
        {
            // Returns the dock manager's answer directly, with no check of its own on the
            // parameter.
            return this.myDockManager.LayoutFileExist(parameter);
        }

        public string LayoutNameRead(string parameter)
        {
            return this.myDockManager.LayoutNameRead(parameter);
        }

    }
}
