/*
 * Provides the state shared by the multi-chart panels: four chart view models, a layout index that
 * picks which of them are shown, and two rows of check buttons for the paired layouts. It also
 * drives the report commands that capture the panel as a still image or a movie. Cursor-change
 * handlers and UpdateChart rebuild only the shown charts whose settings follow the current time, Z
 * or field. Subclasses create the charts and call Initialize() once the measurement is loaded. The
 * view must set GetFrameworkElement before either report command runs.
 */
using Welbetor.LS.PFAnalysis.InfragisticsView;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class MultiChartViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The chart count is fixed at four. GetShowedImageViewBaseViewModels and the check-button
        /// logic index slots 0 to 3 directly, so the subclasses must create exactly this many
        /// charts.
        /// </summary>
        public const int ChartVM_MaxCount = 4;

        #region Fields.
        private ObservableCollection<ChartViewModelBase> chartVMs = new ObservableCollection<ChartViewModelBase>();

        private EChartMode chartMode;

        private MeasurementBlock block;

        private Visibility visibility;

        private int selectedIndex;

        private bool isHideBar;

        private Thickness margin = new Thickness(0, 0, 0, 0);

        #region CheckButton
        /// <summary>
        /// Two rows of four check buttons, one per chart. Checking a button in one row disables the
        /// same column in the other row, so the two rows cannot pick the same chart. In the
        /// defaults, 11 and 22 are checked, which is why 12 and 21 start disabled.
        /// </summary>
        private bool isControlEnable;
        private bool isCheck11 = true;
        private bool isCheck12;
        private bool isCheck13;
        private bool isCheck14;
        private bool isCheck21;
        private bool isCheck22 = true;
        private bool isCheck23;
        private bool isCheck24;
        private bool isEnabled11 = true;
        private bool isEnabled12;
        private bool isEnabled13 = true;
        private bool isEnabled14 = true;
        private bool isEnabled21;
        private bool isEnabled22 = true;
        private bool isEnabled23 = true;
        private bool isEnabled24 = true;
        #endregion

        #endregion

        #region Properties
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        public EChartMode ChartMode { get => chartMode; set => chartMode = value; }

        public MeasurementBlock Block
        {
            get { return block; }

            set
            {
                block = value;
                RaisePropertyChanged("Block");
            }
        }

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        public ObservableCollection<ChartViewModelBase> ChartVMs { get => chartVMs; set => chartVMs = value; }

        public int SelectedIndex
        {
            get => selectedIndex;
            // Only IsEnabledChartPositionOption is notified here; no notification is raised for
            // SelectedIndex itself.
            set
            {
                selectedIndex = value;
                RaisePropertyChanged("IsEnabledChartPositionOption");
            }
        }
        /// <summary>
        /// True only for layouts 4 and 5, the two layouts whose shown charts come from the check
        /// buttons.
        /// </summary>
        public bool IsEnabledChartPositionOption => (SelectedIndex == 4 || SelectedIndex == 5);

        public bool IsHideBar
        {
            get => isHideBar;
            // The inverted value is pushed to every chart. Unlike BarClosing and BarOpening, this
            // setter leaves Margin unchanged.
            set
            {
                isHideBar = value;
                RaisePropertyChanged("IsHideBar");

                foreach (var vm in ChartVMs)
                {
                    vm.IsBarShow = !isHideBar;
                }
            }
        }
        public Thickness Margin { get => margin; set { margin = value; RaisePropertyChanged("Margin"); } }

        /// <summary>
        /// This value is computed on each read and no change notification is raised for it, so a
        /// later ChartMode change does not update a binding. It is visible only in Object or Stats
        /// mode.
        /// </summary>
        public Visibility MovieButtonVisibility
        {
            get
            {
                if (ChartMode == EChartMode.Object || ChartMode == EChartMode.Stats)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        #region CheckButton
        public bool IsControlEnable
        {
            get => isControlEnable;
            set
            {
                isControlEnable = value;
                RaisePropertyChanged("IsControlEnable");
            }
        }

        public bool IsCheck11
        {
            get => isCheck11;
            set
            {
                isCheck11 = value;
                // Unchecking leaves all enable flags as they are. Checking enables row 2 except
                // column 1, so earlier row-1 choices no longer block row 2.
                if (value)
                {
                    IsEnabled21 = false;
                    IsEnabled22 = true;
                    IsEnabled23 = true;
                    IsEnabled24 = true;
                }
                RaisePropertyChanged("IsCheck11");
            }
        }

        public bool IsCheck12
        {
            get => isCheck12;
            set
            {
                isCheck12 = value;
                if (value)
                {
                    IsEnabled21 = true;
                    IsEnabled22 = false;
                    IsEnabled23 = true;
                    IsEnabled24 = true;
                }
                RaisePropertyChanged("IsCheck12");
            }
        }

        public bool IsCheck13
        {
            get => isCheck13;
            set
            {
                isCheck13 = value;
                if (value)
                {
                    IsEnabled21 = true;
                    IsEnabled22 = true;
                    IsEnabled23 = false;
                    IsEnabled24 = true;
                }
                RaisePropertyChanged("IsCheck13");
            }
        }

        public bool IsCheck14
        {
            get => isCheck14;
            set
            {
                isCheck14 = value;
                if (value)
                {
                    IsEnabled21 = true;
                    IsEnabled22 = true;
                    IsEnabled23 = true;
                    IsEnabled24 = false;
                }
                RaisePropertyChanged("IsCheck14");
            }
        }
        public bool IsCheck21
        {
            get => isCheck21;
            set
            {
                isCheck21 = value;
                // Mirrors IsCheck11 for the other row: checking re-enables row 1 except column 1.
                if (value)
                {
                    IsEnabled11 = false;
                    IsEnabled12 = true;
                    IsEnabled13 = true;
                    IsEnabled14 = true;
                }
                RaisePropertyChanged("IsCheck21");
            }
        }

        public bool IsCheck22
        {
            get => isCheck22;
            set
            {
                isCheck22 = value;
                if (value)
                {
                    IsEnabled11 = true;
                    IsEnabled12 = false;
                    IsEnabled13 = true;
                    IsEnabled14 = true;
                }
                RaisePropertyChanged("IsCheck22");
            }
        }

        public bool IsCheck23
        {
            get => isCheck23;
            set
            {
                isCheck23 = value;
                if (value)
                {
                    IsEnabled11 = true;
                    IsEnabled12 = true;
                    IsEnabled13 = false;
                    IsEnabled14 = true;
                }
                RaisePropertyChanged("IsCheck23");
            }
        }

        public bool IsCheck24
        {
            get => isCheck24;
            set
            {
                isCheck24 = value;
                if (value)
                {
                    IsEnabled11 = true;
                    IsEnabled12 = true;
                    IsEnabled13 = true;
                    IsEnabled14 = false;
                }
                RaisePropertyChanged("IsCheck24");
            }
        }

        public bool IsEnabled11
        {
            get => isEnabled11;
            set
            {
                isEnabled11 = value;
                RaisePropertyChanged("IsEnabled11");
            }
        }

        public bool IsEnabled12
        {
            get => isEnabled12;
            set
            {
                isEnabled12 = value;
                RaisePropertyChanged("IsEnabled12");
            }
        }

        public bool IsEnabled13
        {
            get => isEnabled13;
            set
            {
                isEnabled13 = value;
                RaisePropertyChanged("IsEnabled13");
            }
        }

        public bool IsEnabled14
        {
            get => isEnabled14;
            set
            {
                isEnabled14 = value;
                RaisePropertyChanged("IsEnabled14");
            }
        }

        public bool IsEnabled21
        {
            get => isEnabled21;
            set
            {
                isEnabled21 = value;
                RaisePropertyChanged("IsEnabled21");
            }
        }

        public bool IsEnabled22
        {
            get => isEnabled22;
            set
            {
                isEnabled22 = value;
                RaisePropertyChanged("IsEnabled22");
            }
        }

        public bool IsEnabled23
        {
            get => isEnabled23;
            set
            {
                isEnabled23 = value;
                RaisePropertyChanged("IsEnabled23");
            }
        }

        public bool IsEnabled24
        {
            get => isEnabled24;
            set
            {
                isEnabled24 = value;
                RaisePropertyChanged("IsEnabled24");
            }
        }
        #endregion

        #region ImageReport関連
        private ImageExportSetting imageExportSetting = new ImageExportSetting();
        private ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();
        private RelayCommand reportSnapShotCommand;

        public ICommand ReportSnapShotCommand
        {
            get
            {
                // The command is created lazily on first read and reused afterwards. Its
                // can-execute check requires a login, an idle status and a loaded measurement
                // source.
                if (reportSnapShotCommand == null)
                {
                    //ReportSnapShotCommand
                    reportSnapShotCommand = new RelayCommand(() =>
                    {
                        var _status = StatusProvider.Status;
                        // Status is switched to MovieReport for the export and restored to its
                        // previous value afterwards. Item1 of the result reports success. The
                        // report folder is refreshed only when Item2 says the file went to the
                        // user target.
                        StatusProvider.Status = SoftwareStatus.MovieReport;
                        var resultSnap = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);

                        if (resultSnap.Item1)
                        {
                            if (resultSnap.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                            {
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }
                        }

                        StatusProvider.Status = _status;


                    }, () =>
                    {
                        return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
                    });
                }
                return reportSnapShotCommand;
            }
        }

        public ICommand ReportMovieCommand
        {
            get
            {
                if (reportMovieCommand == null)
                {
                    reportMovieCommand = new RelayCommand(() =>
                    {
                        var _status = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.MovieReport;

                        // The movie covers the analysis time points that lie between TMin and TMax
                        // of the viewed measurement block. UpdateChart is passed as the per-frame
                        // callback, along with the current cursor time.
                        var timePoints = WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(
                            WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin, WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax);
                        imageExportSetting.AnalysisedTimePoints = timePoints.ToList();

                        int currentTime = WindowItemProvider.MainWindowCursor.T;
                        var resultMovie = ImageExportSettingVM.Execute_Movie(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports, UpdateChart, currentTime);

                        if (resultMovie.Item1)
                        {
                            if (resultMovie.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                            {
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }
                        }

                        StatusProvider.Status = _status;
                    }, () =>
                    {
                        // Unlike the snapshot command, the movie command also requires analysis
                        // data.
                        return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null
                            && WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData;
                    });
                }
                return reportMovieCommand;
            }
        }

        private RelayCommand reportMovieCommand;

        /// <summary>
        /// UpdateChart moves the main cursor to the given time, then rebuilds the shown charts
        /// whose settings follow the current time. IsAutoPlay is true only while CreateChart runs
        /// and is reset afterwards.
        /// </summary>
        public void UpdateChart(int time)
        {
            WindowItemProvider.MainWindowCursor.SetT(time, false);

            foreach (var vm in this.GetShowedImageViewBaseViewModels())
            {
                if (vm.SettingBase != null)
                {
                    if (vm.SettingBase.IsCurrentTime)
                    {
                        vm.IsAutoPlay = true;
                        vm.CreateChart();
                        vm.IsAutoPlay = false;
                    }
                }
            }
        }

        /// <summary>
        /// GetImage switches status to ViewSetting and pumps pending UI events so the view is laid
        /// out before capture. It renders the element from GetFrameworkElement at its actual size,
        /// truncated to whole pixels (a width of 640.7 becomes 640). It then restores the previous
        /// status.
        /// </summary>
        private BitmapSource GetImage()
        {
            var _status = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.ViewSetting;
            UIThreadUtil.DoEvents();

            var viewer = this.GetFrameworkElement();
            imageExportSetting.ImageWidth = (int)viewer.ActualWidth;
            imageExportSetting.ImageHeight = (int)viewer.ActualHeight;

            var bitmap = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight, imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            bitmap.Render(viewer);

            StatusProvider.Status = _status;
            return bitmap;
        }

        #endregion

        /// <summary>
        /// The view supplies this; GetImage calls it without a null check.
        /// </summary>
        public Func<FrameworkElement> GetFrameworkElement { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// 操作可能状態を確認する。
        /// </summary>
        public void CheckControlEnable()
        {
            // Controls are enabled only when all of these hold: a user is logged in, the status is
            // idle, a measurement source is loaded and its feature DB exists.
            bool isEnable = AccountProvider.IsLogin
                && StatusProvider.IsIdle
                && WindowItemProvider.ViewMeasurement.Source != null
                && WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB != null;

            IsControlEnable = isEnable;
        }

        /// <summary>
        /// ChartViewModelの初期化。
        /// </summary>
        public virtual void Initialize()
        {
            CheckControlEnable();
        }

        public void Reset()
        {
            foreach (var vm in ChartVMs)
            {
            }
        }
        #endregion

        #region event

        /// <summary>
        /// The event starts with an empty handler, so invoking it never meets a null delegate.
        /// </summary>
        public event Action<List<JumpInfoItem>> JumpInfoItems_Changed = (item) => { };

        public void JumpInfoItemsChanged(List<JumpInfoItem> jumpInfoItems)
        {
            JumpInfoItems_Changed(jumpInfoItems);
        }

        #endregion
        internal void Analyzer_Complete(bool arg1, bool isSimpleAnalysisMode, string arg2)
        {
        }

        /// <summary>
        /// Layouts 0 to 3 show the single chart at that index; for example, 2 gives [ChartVMs[2]].
        /// Layouts 4 and 5 show the charts picked by the check buttons. Any other value, such as 6
        /// or -1, shows all four. The field is read directly.
        /// </summary>
        public List<ChartViewModelBase> GetShowedImageViewBaseViewModels()
        {
            if (selectedIndex == 0)
            {
                return new List<ChartViewModelBase>() { this.ChartVMs[0] };
            }
            else if (selectedIndex == 1)
            {
                return new List<ChartViewModelBase>() { this.ChartVMs[1] };
            }
            else if (selectedIndex == 2)
            {
                return new List<ChartViewModelBase>() { this.ChartVMs[2] };
            }
            else if (selectedIndex == 3)
            {
                return new List<ChartViewModelBase>() { this.ChartVMs[3] };
            }
            else if (selectedIndex == 4)
            {
                return GetShowedImageViewBaseViewModels_second();
            }
            else if (selectedIndex == 5)
            {
                return GetShowedImageViewBaseViewModels_second();
            }
            else
            {
                return this.ChartVMs.ToList();
            }

        }

        private List<ChartViewModelBase> GetShowedImageViewBaseViewModels_second()
        {
            // A column is included if either row has it checked. With the defaults (11 and 22
            // checked) the result is [ChartVMs[0], ChartVMs[1]]. Because of the OR, a column
            // checked in both rows is added only once.
            List<ChartViewModelBase> _List = new List<ChartViewModelBase>();
            if (IsCheck11 || IsCheck21) _List.Add(this.ChartVMs[0]);
            if (IsCheck12 || IsCheck22) _List.Add(this.ChartVMs[1]);
            if (IsCheck13 || IsCheck23) _List.Add(this.ChartVMs[2]);
            if (IsCheck14 || IsCheck24) _List.Add(this.ChartVMs[3]);
            return _List;
        }

        /// <summary>
        /// Forwards the gate colours to every slot, whether shown or hidden.
        /// </summary>
        public virtual void UpdateGateColor(AnalysisViewSetting viewSetting)
        {
            foreach (var vm in this.ChartVMs)
            {
                vm.UpdateGateColor(viewSetting);
            }
        }

        public void MainWindowCursor_ChangeTime(int time)
        {
            // Same rebuild as UpdateChart without moving the cursor: only shown charts set to
            // follow the current time are redrawn.
            foreach (var vm in this.GetShowedImageViewBaseViewModels())
            {
                if (vm.SettingBase != null)
                {
                    if (vm.SettingBase.IsCurrentTime)
                    {
                        vm.IsAutoPlay = true;
                        vm.CreateChart();
                        vm.IsAutoPlay = false;
                    }
                }
            }
        }

        public void MainWindowCursor_ChangeZ(int z)
        {
            foreach (var vm in this.GetShowedImageViewBaseViewModels())
            {
                if (vm.SettingBase != null)
                {
                    // Only shown charts whose settings follow the current Z are rebuilt.
                    if (vm.SettingBase.IsCurrentZ)
                    {
                        vm.IsAutoPlay = true;
                        vm.CreateChart();
                        vm.IsAutoPlay = false;
                    }
                }
            }
        }

        public void MainWindowCursor_ChangeField(int field)
        {
            foreach (var vm in this.GetShowedImageViewBaseViewModels())
            {
                if (vm.SettingBase != null)
                {
                    // Only shown charts whose settings follow the current field are rebuilt.
                    if (vm.SettingBase.IsCurrentField)
                    {
                        vm.IsAutoPlay = true;
                        vm.CreateChart();
                        vm.IsAutoPlay = false;
                    }
                }
            }
        }

        public void MainWindowCursor_ChangeWell(int wellID)
        {

        }

        public void BarClosing()
        {
            // A negative top margin of 30 pulls the content up into the space the bar used.
            Margin = new Thickness(0, -30, 0, 0);

            foreach (var vm in ChartVMs)
            {
                vm.IsBarShow = false;
            }

            // The field is set instead of the property, so the chart loop in the IsHideBar setter
            // does not run again. The explicit notification keeps bindings in sync.
            this.isHideBar = true;
            RaisePropertyChanged("IsHideBar");
        }

        public void BarOpening()
        {
            // BarOpening reverses BarClosing: zero margin, bars shown on every chart, IsHideBar
            // cleared and notified.
            Margin = new Thickness(0, 0, 0, 0);

            foreach (var vm in ChartVMs)
            {
                vm.IsBarShow = true;
            }

            this.isHideBar = false;
            RaisePropertyChanged("IsHideBar");
        }
    }
}
