/*
 * Backs a tabbed property viewer covering data, protocol, algorithm and report, and owns the child
 * view models for metadata, analysis result, protocol, detection algorithms and report folder.
 * Initialize subscribes to events of the shared ViewMeasurement provider and the analyzer, and
 * Dispose removes the same handlers, so Initialize must run before any updates arrive. The
 * handlers reinitialize child view models when the source, block, protocol or analysis data
 * change, and they rebuild the report folder view model. The snapshot command renders an element
 * supplied by the view through GetFrameworkElementFunc into a bitmap and passes it to the image
 * export settings for saving.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Controls;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class PropertyViewerViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The values equal tab indexes: SelectTab casts a member straight to SelectedTabIndex, and
        /// the snapshot command compares the index against Report.
        /// </summary>
        public enum TabName
        {
            None = -1,
            Data = 0,
            Protocol = 1,
            Algorithm = 2,
            Report = 3
        }

        /// <summary>
        /// スナップショット書き出し時のエクスポート設定
        /// </summary>
        readonly ImageExportSetting imageExportSetting = new ImageExportSetting();
        readonly ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();

        // 選択中のタブ
        private int selectedTabIndex = 1;
        /// <summary>
        /// Starts at 1, which is TabName.Protocol.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        // 測定データを選択されています。判定用
        private bool isOpenMeasurementData = false;
        public bool IsOpenMeasurementData
        {
            get { return isOpenMeasurementData; }
            set
            {
                isOpenMeasurementData = value;
                RaisePropertyChanged("IsOpenMeasurementData");
            }
        }

        // アカウント共通設定/アプリケーション共通設定
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        // ソフトウェアのステータス情報
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        // ログ
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        // WindowItemProvider
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        // 解析制御
        public SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }

        // 測定情報画面の情報
        private MeasurementMetaDataViewModel metaDataViewModel = new MeasurementMetaDataViewModel();
        public MeasurementMetaDataViewModel MetaDataViewModel
        {
            get { return metaDataViewModel; }
            set
            {
                metaDataViewModel = value;
                RaisePropertyChanged("MetaDataViewModel");
            }
        }


        // 解析結果
        private AnalysisResultViewModel analysisViewModel = new AnalysisResultViewModel();
        public AnalysisResultViewModel AnalysisViewModel
        {
            get { return analysisViewModel; }
            set
            {
                analysisViewModel = value;
                RaisePropertyChanged("AnalysisViewModel");
            }
        }


        // 解析設定            
        private AnalysisProtocolViewControlViewModel protocolViewModel = new AnalysisProtocolViewControlViewModel();
        public AnalysisProtocolViewControlViewModel ProtocolViewModel
        {
            get { return protocolViewModel; }
            set
            {
                protocolViewModel = value;
                RaisePropertyChanged("ProtocolViewModel");
            }
        }


        // 解析アルゴリズム
        private DetectAlgorithmListViewModel detectListViewModel = new DetectAlgorithmListViewModel();
        public DetectAlgorithmListViewModel DetectListViewModel
        {
            get { return detectListViewModel; }
            set
            {
                detectListViewModel = value;
                RaisePropertyChanged("DetectListViewModel");
            }
        }

        //解析結果
        private ReportFolderControlViewModel reportFolderViewModel;
        public ReportFolderControlViewModel ReportFolderViewModel
        {
            get
            {
                return this.reportFolderViewModel;
            }
            set
            {
                this.reportFolderViewModel = value;
                RaisePropertyChanged(nameof(ReportFolderViewModel));
            }
        }

        /// <summary>
        /// 選択中のタブを取得する
        /// </summary>
        private Func<String> getSelectTabNameFunc = () => { return ""; };
        public Func<String> GetSelectTabNameFunc
        {
            get { return getSelectTabNameFunc; }
            set
            {
                getSelectTabNameFunc = value;
                RaisePropertyChanged("GetSelectTabNameFunc");
            }
        }

        /// <summary>
        /// スナップショットする要素を取得する
        /// </summary>
        private Func<FrameworkElement> getFrameworkElementFunc = () => { return null; };
        /// <summary>
        /// The default returns null, which makes GetImage return null until the view assigns a real
        /// function.
        /// </summary>
        public Func<FrameworkElement> GetFrameworkElementFunc
        {
            get { return this.getFrameworkElementFunc; }
            set
            {
                this.getFrameworkElementFunc = value;
                RaisePropertyChanged("GetFrameworkElementFunc");
            }
        }

        private RelayCommand<TabName> changeTabCommand;
        public ICommand ChangeTabCommand
        {
            get
            {
                if (changeTabCommand == null)
                {
                    // Always executable; any TabName, including None (-1), is written to
                    // SelectedTabIndex as is.
                    changeTabCommand = new RelayCommand<TabName>(SelectTab, (val) => true);
                }

                return changeTabCommand;
            }
        }



        private RelayCommand snapShotCommand;
        public ICommand SnapShotCommand
        {
            get
            {
                if (snapShotCommand == null)
                {
                    snapShotCommand = new RelayCommand(SaveSnapshot, () =>
                    {
                        // Enabled only when logged in, idle, with a measurement source loaded, and
                        // with the Report tab not selected.
                        return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && SelectedTabIndex != (int)TabName.Report;
                    });
                }
                return snapShotCommand;
            }
        }



        /// <summary>
        /// Each call adds another subscription to every event, so it should run once and be paired
        /// with Dispose.
        /// </summary>
        public void Initialize()
        {
            WindowItemProvider.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSourceAndChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock += ViewMeasurement_ChangeSourceAndChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol += Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;
            WindowItemProvider.ViewMeasurement.UpdateReportFolder += ViewMeasurement_UpdateReportFolder;
            WindowItemProvider.ViewMeasurement.UpdateMeasurementDescription += ViewMeasurement_UpdateMeasurementDescription;
            Analyzer.Complete += Analyzer_Complete;
        }

        private void ViewMeasurement_ChangeSourceAndChangeMeasurementBlock(MeasurementDataProvider obj)
        {
            // Shared by the ChangeSource and ChangeMeasurementBlock events. It acts only when
            // source and block are both null or both set, and ignores a source without a block or
            // a block without a source. A null source reaches MetaDataViewModel.Initialize, which
            // then resets the metadata.
            var emptySource = obj.Source == null && obj.MeasurementBlock == null;
            var typicalSource = obj.Source != null && obj.MeasurementBlock != null;
            if (emptySource || typicalSource)
            {
                MetaDataViewModel.Initialize(obj.Source, obj.Folders.Description);
                MetaDataViewModel.ChangeSelectedBlock(obj.MeasurementBlock, true);
                this.UpdateReportFolder();
                this.IsOpenMeasurementData = obj.Source != null && obj.MeasurementBlock != null;
            }
        }

        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider provider)
        {
            if (MetaDataViewModel.BlockViewModelList != null)
            {
                // Well lists are cleared on every block first, so at most the block chosen below
                // ends up with one.
                MetaDataViewModel.BlockViewModelList.ForEach(item => item.AnalysisWellList = null);
            }

            // While a main or one-and-multi run is in progress, the result view is initialized
            // with null instead of the provider's result.
            if (StatusProvider.Status == SoftwareStatus.RunningMain || StatusProvider.Status == SoftwareStatus.RunningOneAndMulti)
            {
                AnalysisViewModel.Initialize(null);
            }
            else
            {
                AnalysisViewModel.Initialize(provider.Result);
                if (provider.HasAnalysisData)
                {
                    // The block to select comes from the protocol's analysis range setting. The
                    // same index is used to select the block and to store its well list, so it
                    // must be valid for BlockViewModelList.
                    var index = provider.Parent.Protocol.Source.AnalysisRangeSetting.MeasurementBlockIndex;
                    MetaDataViewModel.ChangeSelectedBlock(index, true);
                    MetaDataViewModel.BlockViewModelList[index].AnalysisWellList = provider.RegionDB.GetAnalysisWellList();
                    this.UpdateReportFolder();
                }
            }
        }

        private void Analyzer_Complete(AnalysisJobProvider sender, bool arg1, AnalysisJobProvider.Mode mode, string arg2)
        {
            // A train-only job (the protocol's pre-process step) leaves the analysis as it was;
            // every other completion reaches the refresh below.
            if (mode == AnalysisJobProvider.Mode.DeepLearningTrainOnly)
            {
                // 倍率・前処理ジョブの場合、解析画面の更新は不要
                return;
            }

            // Re-runs the analysis-data handler on the current analysis data, then rebuilds the
            // report folder view model.
            AnalysisData_ChangeAnalysisData(WindowItemProvider.ViewMeasurement.AnalysisData);
            UpdateReportFolder();
        }

        /// <summary>
        /// Looks up the block in the current source by the protocol's MeasurementBlockIndex, so a
        /// source must be loaded. The protocol view gets that block, and the detection list gets
        /// that block's channels.
        /// </summary>
        private void Protocol_ChangeProtocol(ProtocolProvider obj)
        {
            var source = WindowItemProvider.ViewMeasurement.Source;
            var index = obj.Source.AnalysisRangeSetting.MeasurementBlockIndex;
            var block = source.MeasurementBlockList[index];
            ProtocolViewModel.Initialize(obj.Source, block);
            DetectListViewModel.Initialize(obj.Source, block.ChannelList);
        }

        /// <summary>
        /// Creates a new view model on each call rather than updating the old one. The property
        /// setter raises a change so the view rebinds to the current reports folder.
        /// </summary>
        private void UpdateReportFolder()
        {
            //解析結果レポート
            this.ReportFolderViewModel = new ReportFolderControlViewModel()
            {
                SelectedFolder = WindowItemProvider.ViewMeasurement.Folders.Reports,
            };

        }

        private void ViewMeasurement_UpdateReportFolder(string obj)
        {
            // The folder string from the event is not used; only the existing
            // ReportFolderViewModel is told to rescan.
            ExecInSTAThread(new Action(() => ReportFolderViewModel.ResearchFolder()));
        }

        //メジャメントdescription更新
        private void ViewMeasurement_UpdateMeasurementDescription(string obj)
        {
            // The error message returned by UpdateDescription is dropped here; the failure is
            // still logged inside that method.
            ExecInSTAThread(new Action(() => MetaDataViewModel.UpdateDescription()));
        }

        private void SelectTab(TabName target)
        {
            SelectedTabIndex = (int)target;
        }

        /// <summary>
        /// The status is AnalysisEdit for the whole export and is restored afterwards. GetImage is
        /// passed as the callback that produces the bitmap, with "Report" and the reports folder as
        /// defaults.
        /// </summary>
        private void SaveSnapshot()
        {
            var status = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.AnalysisEdit;

            var result = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
            // Only a successful save to the User target type raises OnUpdateReportFolder, which
            // reaches ViewMeasurement_UpdateReportFolder and rescans the report list.
            if (result.Item1 && result.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
            {
                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
            }

            StatusProvider.Status = status;
        }

        /// <summary>
        /// Returns null when the view supplies no element. Otherwise the nearest ScrollViewer
        /// ancestor is temporarily set to auto horizontal scrollbar and scrolled to the top-left,
        /// the element is rendered at its actual size, and then the scrollbar setting and both
        /// offsets are restored.
        /// </summary>
        private BitmapSource GetImage()
        {
            var element = GetFrameworkElementFunc();
            if (element == null) return null;

            // ウィンドウサイズ調整対象用
            var target = SearchParentItem(element, typeof(System.Windows.Controls.ScrollViewer)) as System.Windows.Controls.ScrollViewer;

            //画像読み込み
            var hsb = System.Windows.Controls.ScrollBarVisibility.Auto;
            // The saved offsets stay 0 when no ScrollViewer is found; they are only used to
            // restore the viewer.
            double vof = 0;
            double hof = 0;
            if (target != null)
            {
                //横スクロールバーの表示状態を一時的に保存する
                hsb = target.HorizontalScrollBarVisibility;
                //再度、横スクロールバーを表示する
                target.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;

                // 縦方向のスクロールをトップにして読み込み
                vof = target.VerticalOffset;
                //TOPへスクロールし一旦UIを更新する(NaviりRulerを表示できない事がある為、縦スクロールのみ別で分離する)
                target.ScrollToVerticalOffset(0);

                // 横方向のスクロールをトップにして読み込み
                hof = target.HorizontalOffset;

                //LeftへスクロールしてUIを更新する(Chart上のScroolが存在する時に無限ループが発生する事がある為ここで移動しておく)
                target.ScrollToHorizontalOffset(0);
            }

            var status = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;
            // Placed after the scroll changes and the Busy status, and before the size is read and
            // the element rendered, so the render follows those changes.
            UIThreadUtil.DoEvents();

            // Actual sizes are truncated to whole pixels, so a width of 812.6 becomes 812.
            imageExportSetting.ImageWidth = (int)element.ActualWidth;
            imageExportSetting.ImageHeight = (int)element.ActualHeight;

            //画像の読み込み
            var image = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight, imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            image.Render(element);

            StatusProvider.Status = status;

            if (target != null)
            {
                //横スクロールの表示状態を戻す
                target.HorizontalScrollBarVisibility = hsb;

                //読み込み前の位置へ戻す
                target.ScrollToVerticalOffset(vof);
                // Returns the viewer to the position it had before the capture.
                target.ScrollToHorizontalOffset(hof);
            }

            return image;
        }

        /// <summary>
        /// Removes exactly the handlers Initialize added. Without this, the provider and analyzer
        /// events keep references to this view model and keep invoking it.
        /// </summary>
        public void Dispose()
        {
            WindowItemProvider.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSourceAndChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock -= ViewMeasurement_ChangeSourceAndChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol -= Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;
            WindowItemProvider.ViewMeasurement.UpdateReportFolder -= ViewMeasurement_UpdateReportFolder;
            WindowItemProvider.ViewMeasurement.UpdateMeasurementDescription -= ViewMeasurement_UpdateMeasurementDescription;
            Analyzer.Complete -= Analyzer_Complete;
        }
    }
}
