/*
 * Coordinates four per-cell information view models for an analysis window and turns one selection
 * into rules for two groups of check options. Initialize clears each sub view model, checks login,
 * idle status and loaded measurement data, and then gives all four the object-data tables of the
 * feature database. Jump requests go to whichever sub view model is current, and gate colours and
 * bar visibility go to all of them. A snapshot command captures a view-supplied element into a
 * bitmap while the shared status is switched, then restored. Histogram keeps bin counts and their
 * largest value, and ChannelImagePresentationParam pairs a channel with its view setting.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Color;
using Welbetor.LS.PFAnalysis.Model.ImageViewMode;
using Welbetor.LS.PFAnalysis.Model.Task;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Provider.PreAnalysis;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class CellImformationViewModel : ViewModelBase, IDisposable
    {
        #region [Fields]

        /// <summary>
        /// Number of sub view models built in the constructor; Initialize indexes CellInfoVMs from
        /// 0 to this count minus one, so the collection must keep at least this many items.
        /// </summary>
        private const int imageVM_MaxCount = 4;
        private ObservableCollection<CellInfoBaseViewModel> cellInfoVMs = new ObservableCollection<CellInfoBaseViewModel>();
        public ObservableCollection<CellInfoBaseViewModel> CellInfoVMs
        {
            get { return cellInfoVMs; }
            // The setter raises no PropertyChanged, so bindings are not told about a replaced
            // collection.
            set { cellInfoVMs = value; }
        }

        private int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // TabSelectionChanged runs only on a real change, and it must already be assigned
                // by then or the call throws NullReferenceException.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    this.TabSelectionChanged();
                }
                // Raised on every assignment, even an unchanged one, so the option state is
                // re-read whenever the tab is set.
                RaisePropertyChanged("IsEnabledOption");
            }
        }

        public bool IsEnabledOption
        {
            // Options are enabled only for tab indices 4 and 5; every other index, including the
            // initial 0, disables them.
            get { return selectedIndex == 4 || selectedIndex == 5; }
        }

        private Thickness margin = new Thickness(0, 0, 0, 0);
        public Thickness Margin
        {
            get { return margin; }
            set
            {
                margin = value;
                RaisePropertyChanged("Margin");
            }
        }

        /// <summary>
        /// Checking option 1x disables the same-numbered option 2x and enables the other three in
        /// group 2, so one number cannot be picked in both groups; unchecking leaves group 2 alone.
        /// For example, IsCheck13 = true leaves IsEnabled21, 22 and 24 true and IsEnabled23 false.
        /// </summary>
        private bool isCheck11 = true; 
        public bool IsCheck11
        {
            get { return isCheck11; }
            set
            {
                isCheck11 = value;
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

        private bool isCheck12;  
        public bool IsCheck12
        {
            get { return isCheck12; }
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
        
        private bool isCheck13; 
        public bool IsCheck13
        {
            get { return isCheck13; }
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

        private bool isCheck14; 
        public bool IsCheck14
        {
            get { return isCheck14; }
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

        /// <summary>
        /// Mirror of the group 1 rule: checking option 2x disables IsEnabled1x and enables the
        /// other three in group 1.
        /// </summary>
        private bool isCheck21;
        public bool IsCheck21
        {
            get { return isCheck21; }
            set
            {
                isCheck21 = value;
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

        /// <summary>
        /// Defaults to checked, paired with IsCheck11, so the initial enable flags below already
        /// follow the cross-group rule.
        /// </summary>
        private bool isCheck22 = true; 
        public bool IsCheck22
        {
            get { return isCheck22; }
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

        private bool isCheck23;
        public bool IsCheck23
        {
            get { return isCheck23; }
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

        private bool isCheck24;
        public bool IsCheck24
        {
            get { return isCheck24; }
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

        /// <summary>
        /// Initial enable values match the default checks: IsEnabled12 starts false because
        /// IsCheck22 is true, and IsEnabled21 starts false because IsCheck11 is true.
        /// </summary>
        private bool isEnabled11 = true;
        public bool IsEnabled11
        {
            get { return isEnabled11; }
            set
            {
                isEnabled11 = value;
                RaisePropertyChanged("IsEnabled11");
            }
        }

        private bool isEnabled12;

        public bool IsEnabled12
        {
            get { return isEnabled12; }
            set
            {
                isEnabled12 = value;
                RaisePropertyChanged("IsEnabled12");
            }
        }

        private bool isEnabled13 = true;
        public bool IsEnabled13
        {
            get { return isEnabled13; }
            set
            {
                isEnabled13 = value;
                RaisePropertyChanged("IsEnabled13");
            }
        }

        private bool isEnabled14 = true;
        public bool IsEnabled14
        {
            get { return isEnabled14; }
            set
            {
                isEnabled14 = value;
                RaisePropertyChanged("IsEnabled14");
            }
        }

        private bool isEnabled21;
        public bool IsEnabled21
        {
            get { return isEnabled21; }
            set
            {
                isEnabled21 = value;
                RaisePropertyChanged("IsEnabled21");
            }
        }

        private bool isEnabled22 = true;
        public bool IsEnabled22
        {
            get { return isEnabled22; }
            set
            {
                isEnabled22 = value;
                RaisePropertyChanged("IsEnabled22");
            }
        }

        private bool isEnabled23 = true;
        public bool IsEnabled23
        {
            get { return isEnabled23; }
            set
            {
                isEnabled23 = value;
                RaisePropertyChanged("IsEnabled23");
            }
        }

        private bool isEnabled24 = true;
        public bool IsEnabled24
        {
            get { return isEnabled24; }
            set
            {
                isEnabled24 = value;
                RaisePropertyChanged("IsEnabled24");
            }
        }


        /// <summary>
        /// Each provider property reads AppProvider.Current on every access and caches nothing.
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
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        private bool isControlEnable;
        public bool IsControlEnable
        {
            get { return isControlEnable; }
            set
            {
                isControlEnable = value;
                RaisePropertyChanged("IsControlEnable");
            }
        }

        /// <summary>
        /// Shared by GetImage, which writes the captured element's size into it, and by the
        /// snapshot command, which passes it to the export.
        /// </summary>
        ImageExportSetting imageExportSetting = new ImageExportSetting();
        ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();

        public void CheckControlEnable()
        {
            // The && chain stops at the first false term, so AnalysisData is reached only once a
            // login, idle status and a non-null Source are confirmed.
            bool enable = AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB != null ? true : false;

            IsControlEnable = enable;
        }


        #endregion

        #region [Constructor]

        public CellImformationViewModel()
        {
            for (int i = 0; i < imageVM_MaxCount; i++)
            {
                // Each sub view model gets this instance's InitializeIsCurrent as a callback,
                // which clears IsCurrent on all four.
                var vm = new CellInfoBaseViewModel
                {
                    InitializeIsCurrent = new Action(InitializeIsCurrent)
                };
                // Numbers run from 1 to 4 and follow collection order.
                vm.Number = i + 1;
                CellInfoVMs.Add(vm);
            }
        }

        public void Initialize()
        {
            // Clearing happens before the enable check, so the sub view models stay empty when the
            // controls are disabled.
            for (int i = 0; i < imageVM_MaxCount; i++)
            {
                CellInfoVMs[i].Initialize(null);
                CellInfoVMs[i].TableInfos = null;
            }

            CheckControlEnable();

            if (!IsControlEnable)
                return;

            var featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            List<TableInfo> tableInfos = null;
            // Only tables of the ObjectData original type are kept; Count() and ToList() each
            // enumerate this deferred query.
            var selectedItems = from table in featureDB.GetTableInfo()
                                where table.OriginalType == EOriginalTableType.ObjectData
                                select table;

            if (selectedItems != null && selectedItems.Count() > 0)
            {
                tableInfos = selectedItems.ToList();
                // All four sub view models share one list instance; when no table matches, their
                // TableInfos stays null.
                for (int i = 0; i < imageVM_MaxCount; i++)
                {
                    CellInfoVMs[i].TableInfos = tableInfos;
                }
            }
        }
        #endregion

        #region [Methods]

        /// <summary>
        /// Clears IsCurrent on each sub view model; sub view models reach it through the callback
        /// assigned in the constructor.
        /// </summary>
        public void InitializeIsCurrent()
        {
            foreach (CellInfoBaseViewModel item in CellInfoVMs)
            {
                item.SetIsCurrentFalse();
            }
        }
        public void JumpFromImageAndChart(List<JumpInfoItem> jumpImfoItems)
        {
            // SingleOrDefault throws InvalidOperationException if more than one sub view model is
            // current, so at most one may be marked; with none current, the jump is dropped.
            CellInfoBaseViewModel cellInfoBaseVM = CellInfoVMs.SingleOrDefault(item => item.IsCurrent);
            // An empty jump list is ignored even when a sub view model is current.
            if (cellInfoBaseVM != null && jumpImfoItems.Count > 0)
            {
                cellInfoBaseVM.UpdateCellInfo(jumpImfoItems);
            }
        }


        

       

        public void UpdateGateColor(AnalysisViewSetting viewSetting)
        {
            // Passes the same view setting to every sub view model.
            foreach (CellInfoBaseViewModel item in CellInfoVMs)
            {
                item.UpdateGateColor(viewSetting);
            }
        }
        #endregion

        #region [Public Properties]

        private bool isHideBar;
        public bool IsHideBar
        {
            get { return isHideBar; }
            set
            {
                // Unlike BarClosing and BarOpening, this setter leaves Margin unchanged.
                isHideBar = value;

                foreach (var vm in CellInfoVMs)
                {
                    vm.BarVisibility = isHideBar ? Visibility.Collapsed : Visibility.Visible;
                }

                RaisePropertyChanged("IsHideBar");
            }
        }

        #endregion

        #region Report Commands

        private RelayCommand reportSnapShotCommand;
        /// <summary>
        /// Captures the element from GetFrameworkElement at its current rendered size and restores
        /// the previous status afterwards.
        /// </summary>
        private BitmapSource GetImage()
        {
            var status = StatusProvider.Status;
            // Status is set to Snap, and DoEvents then lets the UI process pending work under that
            // status before the element is measured and drawn.
            StatusProvider.Status = SoftwareStatus.Snap;

            UIThreadUtil.DoEvents();

            var frameworkElement = GetFrameworkElement();
            // ActualWidth and ActualHeight are cast to int, which drops the fraction; for example,
            // 812.6 × 400.9 becomes a 812 × 400 bitmap.
            imageExportSetting.ImageWidth = (int)frameworkElement.ActualWidth;
            imageExportSetting.ImageHeight = (int)frameworkElement.ActualHeight;

            var bmpSource = new RenderTargetBitmap(
                imageExportSetting.ImageWidth,
                imageExportSetting.ImageHeight,
                imageExportSetting.DpiX,
                imageExportSetting.DpiY,
                imageExportSetting.Format
            );
            bmpSource.Render(frameworkElement);

            // Restores whatever status was active on entry, which is Report when the call comes
            // from the snapshot command.
            StatusProvider.Status = status;
            return bmpSource;
        }

        public void BarClosing()
        {
            // Moves the content up by 30 units while the bars are hidden; BarOpening resets it to
            // zero.
            Margin = new Thickness(0, -30, 0, 0);

            foreach (var vm in CellInfoVMs)
            {
                vm.BarVisibility = Visibility.Collapsed;
            }

            // The field is set directly and the change raised by hand, so the IsHideBar setter's
            // loop does not repeat the visibility update.
            isHideBar = true;
            RaisePropertyChanged("IsHideBar");
        }

        public void BarOpening()
        {
            Margin = new Thickness(0, 0, 0, 0);

            foreach (var vm in CellInfoVMs)
            {
                vm.BarVisibility = Visibility.Visible;
            }

            // Same direct update as in BarClosing, here marking the bars as shown.
            isHideBar = false;
            RaisePropertyChanged("IsHideBar");
        }

        public ICommand ReportSnapShotCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned after
                // that.
                if (reportSnapShotCommand == null)
                    reportSnapShotCommand = new RelayCommand(() =>
                    {
                        var tempStatus = StatusProvider.Status; 
                        // Status stays Report for the whole export, and GetImage switches it to
                        // Snap and back to Report only while it captures.
                        StatusProvider.Status = SoftwareStatus.Report;


                        // GetImage is passed as a delegate, so the capture happens inside the
                        // export call; snapshots are offered the measurement's Reports folder.
                        var result = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                        // The report folder is refreshed only when the export succeeded and the
                        // user chose the target.
                        if (result.Item1 && result.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                        {
                            //report写真はReportフォルダ以下に生成するので更新
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }
                        // Puts back the status that was active before the command ran.
                        StatusProvider.Status = tempStatus;
                    }, () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null);

                return reportSnapShotCommand;
            }
        }


        #endregion

        #region Func/Action

        /// <summary>
        /// Set by the view; GetImage calls it without a null check, so it must be assigned before
        /// any snapshot.
        /// </summary>
        public Func<FrameworkElement> GetFrameworkElement { get; set; }

        /// <summary>
        /// Set by the view and called from the SelectedIndex setter when the index changes.
        /// </summary>
        public Action TabSelectionChanged { get; set; }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes every sub view model in CellInfoVMs.
        /// </summary>
        public void Dispose()
        {
            foreach (CellInfoBaseViewModel item in CellInfoVMs)
            {
                item.Dispose();
            }
        }

        #endregion
    }

    /// <summary>
    /// ヒストグラム生成クラス
    /// </summary>
    public class Histogram
    {
        /// <summary>
        /// Bin counts of the histogram, one count per bin.
        /// </summary>
        public uint[] Data;
        private double min;
        private double max;
        private int minσ;
        private int maxσ;
        /// <summary>
        /// 最小値
        /// </summary>
        public double Min
        {
            get { return min; }
            set { min = value; }
        }
        /// <summary>
        /// 最大値
        /// </summary>
        public double Max
        {
            get { return max; }
            set { max = value; }
        }
        /// <summary>
        /// 最小値
        /// </summary>
        public int Minσ
        {
            get { return minσ; }
            set { minσ = value; }
        }
        /// <summary>
        /// 最大値
        /// </summary>
        public int Maxσ
        {
            get { return maxσ; }
            set { maxσ = value; }
        }
        /// <summary>
        /// データビング分割数
        /// </summary>
        public double DataBining { get; set; }
        /// <summary>
        /// サンプル数
        /// </summary>
        public int SamplesCount { get; set; }
        /// <summary>
        /// 最大度数
        /// </summary>
        public uint MaxFrequency { get; private set; }
        /// <summary>
        /// 原点
        /// </summary>
        public int Origin { get; set; }

        /// <summary>
        /// Scans the given array, which need not be Data, and keeps the largest count: {3, 9, 4}
        /// gives 9, and an empty array gives 0.
        /// </summary>
        public void SetMaxFrequency(uint[] data)
        {
            uint maxFrequency = 0U;
            for (int i = 0; i < data.Length; i++)
            {
                uint value = data[i];
                // Counts are unsigned, so the search starting from 0 finds the true maximum.
                maxFrequency = value > maxFrequency ? value : maxFrequency;
            }
            MaxFrequency = maxFrequency;
        }
    }
    /// <summary>
    /// チャンネル画像表示に必要なパラメータ
    /// </summary>
    public class ChannelImagePresentationParam
    {

        private ViewSetting viewSetting;
        private Channel channel;
        /// <summary>
        /// Leaves Channel and ViewSetting null until they are assigned.
        /// </summary>
        public ChannelImagePresentationParam()
        {

        }

        public ChannelImagePresentationParam(Channel ch)
        {
            Channel = ch;
        }

        public ViewSetting ViewSetting
        {
            get { return viewSetting; }
            set { viewSetting = value; }
        }
        public Channel Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        /// <summary>
        /// Typed as object; only code in the same assembly can set it.
        /// </summary>
        public object ImageViewModeType
        {
            get;
            internal set;
        }
    }
}
