/*
 * Backs the window that chooses an analysis preprocess mode: Normal, or one of two deep-image
 * modes that each carry their own PreProcess setting. Initalize reads an existing PreProcessList
 * to pick the mode, and it keeps any entries and a copy of the analysis range. The edit commands
 * open a settings dialog for the chosen deep mode, and an accepted dialog replaces that mode's
 * entry and the range. GetPreprocessList then returns a single-entry list and the range, or nulls
 * for Normal. Initalize is expected to run first, since the dialogs are seeded from the range copy
 * it makes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 前処理種類
    /// </summary>
    public enum InfomationPreprocessType
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal,

        /// <summary>
        /// ディープ前列
        /// </summary>
        DeepImageResponse,

        /// <summary>
        /// ディープ正常細胞のみ
        /// </summary>
        DeepImageThreshold,
    }

    /// <summary>
    /// 解析設定の前処理ウィンドウのクラス
    /// </summary>
    public class InformationPreprocessViewModel : ViewModelBase
    {
        /// <summary>
        /// ディープ解析向け解析範囲
        /// </summary>
        private AnalysisRangeSetting deepImageAnalysisRangeSetting;

        /// <summary>
        /// ディープ前列向け前処理
        /// </summary>
        private PreProcess preProcessForDeepImageResponse = null;

        /// <summary>
        /// ディープ正常細胞判定向け前処理
        /// </summary>
        private PreProcess preProcessForDeepImageThreshold = null;

        /// <summary>
        /// 前処理種類
        /// </summary>
        private InfomationPreprocessType infomationPreprocessType;

        #region コマンド

        /// <summary>
        /// 前列設定変更コマンド
        /// </summary>
        private RelayCommand editResponseCommand;

        /// <summary>
        /// 正常細胞判定変更コマンド
        /// </summary>
        private RelayCommand editThresholdCommand;

        /// <summary>
        /// OKコマンド
        /// </summary>
        private RelayCommand<System.Windows.Window> okCommand;

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        private RelayCommand<System.Windows.Window> cancelCommand;
        #endregion

        #region プロパティ

        /// <summary>
        /// PFAWindowProviderを取得する
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                // Reads the application-wide provider on every access, so the edit dialogs use
                // whatever protocol and measurement are current when they open.
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// 前処理種類を取得する
        /// </summary>
        public InfomationPreprocessType InfomationPreprocessType
        {
            get
            {
                return this.infomationPreprocessType;
            }
            set
            {
                // A change is raised even for the same value; the edit commands' availability
                // follows this value.
                this.infomationPreprocessType = value;
                RaisePropertyChanged("InfomationPreprocessType");
            }
        }

        #endregion

        #region 静的メソッド
        /// <summary>
        /// 前処理リスト情報を解釈して対応付けられる前処理タイプを特定する
        /// </summary>
        /// <param name="preProcessList">前処理リスト情報</param>
        /// <returns>対応付けられる前処理タイプ</returns>
        public static InfomationPreprocessType GetInfomationPreprocessType(PreProcessList preProcessList)
        {
            if (preProcessList == null || preProcessList.Count == 0)
            {
                // 前処理設定情報にnullか空が渡されたら初期値とする
                return InfomationPreprocessType.Normal;
            }

            // Deep response is checked before deep threshold, so a list with valid entries of both
            // types reports DeepImageResponse; entries with IsValid false are ignored here.
            if (preProcessList.Any(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepImageResponse))
            {
                // 前処理リストをForEachで回して有効なディープ前列メタデータ生成前処理が見つかったならディープ前列メタデータ生成と識別する
                return InfomationPreprocessType.DeepImageResponse;
            }

            if (preProcessList.Any(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepImageThreshold))
            {
                // 前処理リストをForEachで回して有効なディープ正常細胞判定の前処理が見つかったならディープ正常細胞判定と識別する
                return InfomationPreprocessType.DeepImageThreshold;
            }

            // Also reached when the list has entries but none that is a valid deep type, e.g. a
            // list holding only an invalid response entry.
            return InfomationPreprocessType.Normal;
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 前処理の情報を解釈し、プロパティに展開する
        /// </summary>
        /// <param name="preProcessList">前処理リスト</param>
        /// <param name="analysisRangeSetting">解析範囲セッティング</param>
        public void Initalize(PreProcessList preProcessList, AnalysisRangeSetting analysisRangeSetting)
        {
            // 解析範囲設定は参照で渡してくる
            deepImageAnalysisRangeSetting = analysisRangeSetting.Clone() as AnalysisRangeSetting;

            // 前処理種類判別
            this.InfomationPreprocessType = GetInfomationPreprocessType(preProcessList);

            // Entries are kept whether or not they are valid, so a disabled setting still seeds
            // its dialog; CanOKCommand checks IsValid separately.
            if (preProcessList != null)
            {
                // SingleOrDefault throws when the list holds more than one entry of this type, so
                // at most one of each is expected.
                PreProcess preDeepImageResponse = preProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageResponse);
                // A missing entry leaves any earlier value in place rather than clearing it.
                if (preDeepImageResponse != null)
                {
                    // ディープ前列
                    this.preProcessForDeepImageResponse = preDeepImageResponse;
                }

                PreProcess preDeepImageThreshold = preProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageThreshold);
                if (preDeepImageThreshold != null)
                {
                    // ディープ正常細胞判定
                    this.preProcessForDeepImageThreshold = preDeepImageThreshold;
                }
            }
        }

        /// <summary>
        /// ディープ前列設定変更ウィンドウを表示する
        /// </summary>
        private void ShowEditDeepImageResponseWindow()
        {
            var window = new DeepImageResponseSettingWindow();
            DeepImageResponseSettingViewModel viewModel = new DeepImageResponseSettingViewModel();

            // ※値がない場合は現在のViewMeasurementから持ってくる
            ChannelSetting channelSetting = this.WindowItemProvider.EditProtocol.Source.ChannelSetting;
            // The channel setting and measurement block are taken from the provider at the moment
            // the dialog opens.
            MeasurementBlock measurementBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // A stored entry seeds the dialog with its own setting; with none, the dialog is
            // seeded from the current measurement's experiment info instead.
            if (preProcessForDeepImageResponse != null)
            {
                viewModel.Initialize(measurementBlock, channelSetting, preProcessForDeepImageResponse.DeepImageResponseSetting, deepImageAnalysisRangeSetting);
            }
            else
            {
                ExperimentInfo experimentInfo = this.WindowItemProvider.ViewMeasurement.GetExperimentInfo();
                viewModel.Initialize(measurementBlock, channelSetting, deepImageAnalysisRangeSetting, experimentInfo);
            }

            window.DataContext = viewModel;
            // 親ウィンドウにFormWindowを指定
            window.Owner = ViewModelBase.GetTargetWindow(this);

            // ShowDialog blocks until the window closes; null or false counts as cancel and leaves
            // the stored entry and range unchanged.
            bool? dialogResult = window.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value)
            {
                var result = viewModel.GetDeepImageResponseSetting();
                // On accept the stored entry is replaced by a new one marked valid, so OK becomes
                // possible even if the loaded entry was invalid. The range the dialog returns
                // replaces the copy shared by both deep modes.
                this.preProcessForDeepImageResponse = new PreProcess() {IsValid = true, ProcessType = PreProcessType.DeepImageResponse, DeepImageResponseSetting = result.Item1 };
                this.deepImageAnalysisRangeSetting = result.Item2;
            }

            // The dialog's view model is disposed whether the dialog was accepted or cancelled.
            viewModel.Dispose();
        }

        /// <summary>
        /// ディープ正常細胞判定設定変更ウィンドウを表示する
        /// </summary>
        private void ShowEditDeepImageThresholdWindow()
        {
            var window = new DeepImageThresholdSettingWindow();
            DeepImageThresholdSettingViewModel viewModel = new DeepImageThresholdSettingViewModel();

            // ※値がない場合は現在のViewMeasurementから持ってくる
            ChannelSetting channelSetting = this.WindowItemProvider.EditProtocol.Source.ChannelSetting;
            MeasurementBlock measurementBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Unlike the response dialog, the fallback here takes no experiment info.
            if (preProcessForDeepImageThreshold != null)
            {
                viewModel.Initialize(measurementBlock, channelSetting, preProcessForDeepImageThreshold.DeepImageThresholdSetting, deepImageAnalysisRangeSetting);
            }
            else
            {
                viewModel.Initialize(measurementBlock, channelSetting, deepImageAnalysisRangeSetting);
            }

            window.DataContext = viewModel;
            // 親ウィンドウにFormWindowを指定
            window.Owner = ViewModelBase.GetTargetWindow(this);

            bool? dialogResult = window.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var result = viewModel.GetDeepImageThresholdSetting();
                // Same replacement as for the response dialog, built from the threshold setting.
                this.preProcessForDeepImageThreshold = new PreProcess() {IsValid = true, ProcessType = PreProcessType.DeepImageThreshold, DeepImageThresholdSetting = result.Item1 };
                // Both dialogs write the same range copy, so the last accepted dialog of either
                // kind decides the range.
                this.deepImageAnalysisRangeSetting = result.Item2;
            }

            viewModel.Dispose();
        }

        #endregion

        #region コマンド
        /// <summary>
        /// ディープ前列設定変更コマンドを取得する
        /// </summary>
        public ICommand EditResponseCommand
        {
            get
            {
                // Commands are created on first read and then reused, so bindings see the same
                // instance each time.
                if (this.editResponseCommand == null)
                {
                    this.editResponseCommand = new RelayCommand(
                        () =>
                        {
                            ShowEditDeepImageResponseWindow();
                            return;
                        },
                        () =>
                        {
                            // Editing the response setting is possible only while the response
                            // mode is selected; the threshold command below mirrors this.
                            return this.InfomationPreprocessType == InfomationPreprocessType.DeepImageResponse;
                        });
                }
                return this.editResponseCommand;
            }
        }

        /// <summary>
        /// ディープ正常細胞設定変更コマンドを取得する
        /// </summary>
        public ICommand EditThresholdCommand
        {
            get
            {
                if (this.editThresholdCommand == null)
                {
                    this.editThresholdCommand = new RelayCommand(
                        () =>
                        {
                            ShowEditDeepImageThresholdWindow();
                            return;
                        },
                        () =>
                        {
                            return this.InfomationPreprocessType == InfomationPreprocessType.DeepImageThreshold;
                        });
                }
                return this.editThresholdCommand;
            }
        }

        /// <summary>
        /// OKコマンドを取得する
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand<System.Windows.Window>(
                        // 実行処理
                        (System.Windows.Window window) =>
                        {
                            // The window to close arrives as the command parameter, so the view
                            // must pass it; DialogResult true is what the caller of ShowDialog
                            // sees as OK.
                            window.DialogResult = true;
                            window.Close();
                        },
                        // 実行可能判定
                        (System.Windows.Window window) =>
                        {
                            // OK follows CanOKCommand, while cancel below is always executable.
                            return CanOKCommand();
                        });
                }
                return this.okCommand;
            }
        }
        /// <summary>
        /// キャンセルコマンドを取得する
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    this.cancelCommand = new RelayCommand<System.Windows.Window>(
                        (System.Windows.Window window) =>
                        {
                            // Cancel reports false to ShowDialog; edits stay in this view model
                            // and the caller decides whether to read them.
                            window.DialogResult = false;
                            window.Close();
                        },
                        (System.Windows.Window window) =>
                        {
                            return true;
                        });
                }
                return this.cancelCommand;
            }
        }

        /// <summary>
        /// OKが押下可能な状態かを判定します。
        /// </summary>
        /// <returns>押下可能:true、押下不可能:false</returns>
        private bool CanOKCommand()
        {
            // OK needs a valid setting for the selected deep type, from the loaded list or from an
            // accepted dialog; Normal needs nothing.
            if (this.InfomationPreprocessType == InfomationPreprocessType.DeepImageResponse)
            {
                // E.g. after Initalize with an invalid response entry, switching to
                // DeepImageResponse keeps OK disabled until the response dialog is accepted.
                return this.preProcessForDeepImageResponse != null && this.preProcessForDeepImageResponse.IsValid;
            }
            else if (this.InfomationPreprocessType == InfomationPreprocessType.DeepImageThreshold)
            {
                return this.preProcessForDeepImageThreshold != null && this.preProcessForDeepImageThreshold.IsValid;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 解析設定の前処理をウィンドウから取得する
        /// </summary>
        /// <returns>前処理情報リストof解析範囲情報設定のタプル</returns>
        public Tuple<PreProcessList, AnalysisRangeSetting> GetPreprocessList()
        {
            // Only the entry for the selected mode is returned, so the other deep mode's entry is
            // dropped from the result.
            if (this.InfomationPreprocessType == InfomationPreprocessType.DeepImageResponse)
            {
                // ディープ前列
                PreProcessList preProcessList = new PreProcessList();
                // When OK was enabled this entry is non-null and valid; the list is new on each
                // call, while the entry object is the one held here.
                preProcessList.Add(this.preProcessForDeepImageResponse);
                return new Tuple<PreProcessList, AnalysisRangeSetting>(preProcessList, this.deepImageAnalysisRangeSetting);
            }
            else if (this.InfomationPreprocessType == InfomationPreprocessType.DeepImageThreshold)
            {
                // ディープ正常細胞判定
                PreProcessList preProcessList = new PreProcessList();
                preProcessList.Add(this.preProcessForDeepImageThreshold);
                // The range is the copy shared by both dialogs. For Normal, the code below returns
                // nulls rather than an empty list, so callers must check for null.
                return new Tuple<PreProcessList, AnalysisRangeSetting>(preProcessList, this.deepImageAnalysisRangeSetting);
            }

            // 通常の場合は空を返す
            return new Tuple<PreProcessList, AnalysisRangeSetting>(null, null);
        }
    }
}
