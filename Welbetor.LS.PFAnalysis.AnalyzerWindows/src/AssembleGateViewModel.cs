/*
 * Runs the gate assembly dialog. It copies the edited protocol's gate setting list into Source and
 * turns each target node into an EditGateViewModel tab. Users add, edit or remove chart, logic, ML
 * feature and deep image gates through child dialogs. Each child dialog gets a fresh protocol
 * clone that holds a copy of Source, and returns its flat gate list through GetGateSettingList;
 * Source is then replaced and Initialize rebuilds the tabs. Before a child dialog opens,
 * PreviewGate writes gated data for new or changed gates into the shared featureDBChartManager,
 * measuring change against PreviousPreviewGateSource.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using GateInfo = Welbetor.LS.PFAnalysis.Model.GateInfo;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ゲートアンサンブル画面で use するビューモデル
    /// </summary>
    public class AssembleGateViewModel : ViewModelBase
    {
        /// <summary>
        /// 待避処理再開用の前ゲート定義リスト
        /// </summary>
        private GateSettingList previousSource;

        /// <summary>
        /// 前回プレビューしたゲート定義リスト
        /// </summary>
        private GateSettingList previousPreviewGateSource;

        /// <summary>
        /// ゲート定義リスト
        /// </summary>
        private GateSettingList source;

        /// <summary>
        /// ゲート編集ビューモデルリスト
        /// </summary>
        private List<EditGateViewModel> editGateViewModels;

        /// <summary>
        /// 選択したゲート編集ビューモデル
        /// </summary>
        private EditGateViewModel selectedEditGateViewModel;

        /// <summary>ディープイメージ学習と検知用
        /// コントラスト設定ビューモデル
        /// </summary>
        private ContrastSettingViewModel contrastSettingViewModel;

        /// <summary>
        /// ゲートコードの重複チェック用の AnalysisProtocol(アサンブルゲート開いた後に編集されていないので不変)
        /// </summary>
        private AnalysisProtocol nameCheckingAnalysisProtocol;

        /// <summary>
        /// ゲートコードの重複チェック用に使用済みのグラフ名称(ゲートの追加のたびに使われた名称が追加されるため可変)
        /// </summary>
        private List<string> startedUsedGraphName;

        /// <summary>
        /// ディープラーニング学習画面を再オープンする際の再解析処理
        /// </summary>
        private Action<Tuple<bool, TrainSetting, string>> reOpenAnalysisForDeepLearningTrainWindow;


        /// <summary>RangeSettingWindowCommand</summary>
        private RelayCommand rangeSettingWindowCommand;

        /// <summary>AddChartGateWindowCommand</summary>
        private RelayCommand addChartGateWindowCommand;

        /// <summary>AddChartGateHistogramWindowCommand</summary>
        private RelayCommand addChartGateHistogramWindowCommand;

        /// <summary>AddMLFeatureGateWindowCommand</summary>
        private RelayCommand addMLFeatureGateWindowCommand;

        /// <summary>AddMLImageGateWindowCommand</summary>
        private RelayCommand addMLImageGateWindowCommand;

        /// <summary>AddLogicGateWindowCommand</summary>
        private RelayCommand addLogicGateWindowCommand;

        /// <summary>EditGateWindowCommand</summary>
        private RelayCommand editGateWindowCommand;

        /// <summary>RemoveCommand</summary>
        private RelayCommand removeCommand;

        /// <summary>OkCommand</summary>
        private RelayCommand<Window> okCommand;

        /// <summary>CancelCommand</summary>
        private RelayCommand<Window> cancelCommand;

        /// <summary>
        /// アカウントプロバイダ
        /// </summary>
        public AccountProvider AccountProvider
        {
            // Each provider property reads AppProvider.Current on every access, so the view model
            // keeps no copy and sees whatever instance the application holds at that moment.
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// 設定プロバイダ
        /// </summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>
        /// ステータスプロバイダ
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>
        /// ロガー
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// 単一測定解析プロバイダ
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>
        /// バッチジョブプロバイダ
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// オートジョブプロバイダ
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>
        /// 三画面プロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 機械学習フィーチャ使用フラグゲッター
        /// </summary>
        public bool UseMLFeature
        {
            get
            {
                // Read from the activation option settings on each get; nothing here raises a
                // change notification, so a binding sees a new value only when it reads the
                // property again.
                return SettingProvider.ActivateOptionSetting.EnableMachineLearning;
            }
        }

        /// <summary>
        /// ディープイメージ表示フラグゲッター
        /// </summary>
        public bool VisibleDeepImageGate
        {
            get
            {
                return SettingProvider.ActivateOptionSetting.EnableDeepImageGate;
            }
        }


        /// <summary>
        /// 待避処理再開用の前ゲート定義リスト
        /// </summary>
        public GateSettingList PreviousSource
        {
            get { return this.previousSource; }
            set
            {
                this.previousSource = value;
                // Notifies on every assignment, including when the same reference is assigned
                // again.
                RaisePropertyChanged("PreviousSource");
            }
        }

        /// <summary>
        /// 待避処理再開用のプレビューゲート前ゲート定義リスト
        /// </summary>
        public GateSettingList PreviousPreviewGateSource
        {
            get { return this.previousPreviewGateSource; }
            set
            {
                this.previousPreviewGateSource = value;
                RaisePropertyChanged("PreviousPreviewGateSource");
            }
        }

        /// <summary>
        /// ゲート定義リスト
        /// </summary>
        public GateSettingList Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// ゲート編集ビューモデルリスト
        /// タブコントロールでデータをバインド
        /// </summary>
        public List<EditGateViewModel> EditGateViewModels
        {
            get { return this.editGateViewModels; }
            set
            {
                this.editGateViewModels = value;
                RaisePropertyChanged("EditGateViewModels");
            }
        }

        /// <summary>
        /// 選択したゲート編集ビューモデル
        /// </summary>
        public EditGateViewModel SelectedEditGateViewModel
        {
            get { return this.selectedEditGateViewModel; }
            set
            {
                this.selectedEditGateViewModel = value;
                RaisePropertyChanged("SelectedEditGateViewModel");
            }
        }

        /// <summary>
        /// ディープイメージ学習と検知用
        /// コントラスト設定ビューモデル
        /// </summary>
        public ContrastSettingViewModel ContrastSettingViewModel
        {
            get { return this.contrastSettingViewModel; }
            // Unlike the other settable properties, this setter raises no PropertyChanged; the
            // value is handed on to the ML feature and deep image dialogs when they are
            // initialized.
            set { this.contrastSettingViewModel = value; }
        }


        /// <summary>
        /// ウィンドウ初期化メソッド
        /// </summary>
        public void InitializeOpenWindow(string selectedName,
            ContrastSettingViewModel contrastSettingViewModel,
            Action<Tuple<bool, TrainSetting, string>> reOpenAnalysisForDeepLearningTrainWindow)
        {
            // Keeps the re-open callback for DeepImageGateWindowCommand_Exec. Source starts as a
            // clone of the edited protocol's gate list, so edits in this window do not touch that
            // protocol's own list.
            this.ContrastSettingViewModel = contrastSettingViewModel;
            this.reOpenAnalysisForDeepLearningTrainWindow = reOpenAnalysisForDeepLearningTrainWindow;
            var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            Source = clone.ImagingAnalysisProtocol.GateSettingList.Clone() as GateSettingList;
            // With no preview baseline, the next PreviewGate sees an empty previousGateNames, so
            // every current gate, for example A and B, counts as new and is recomputed;
            // ClearGateData(true) first removes any preview data left from before.
            PreviousPreviewGateSource = null;
            ClearGateData(true);

            Initialize(selectedName);
        }

        /// <summary>
        /// ゲートデータを消すメソッド
        /// </summary>
        /// <param name="isGatePreviewFlag">ゲートプレビュー用のデータかどうか</param>
        public void ClearGateData(bool isGatePreviewFlag)
        {
            // Clears data for every target node in Source; the flag is passed straight to the
            // chart manager, true around previews and false when the dialog closes.
            foreach (var gateSetting in Source as List<GateSetting>)
            {
                ChartViewModelBase.featureDBChartManager.ClearGateData(gateSetting.TargetNode, isGatePreviewFlag);
            }
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public void Initialize(string selectedName = null)
        {
            // Rebuilds all tabs from Source. The clone's gate list is replaced by Source itself,
            // and imaging points to the same object, so the gateItem lookup below finds the Source
            // entry of each target node; Single throws if two settings share a target node.
            var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            ImagingAnalysisProtocol imaging = clone.ImagingAnalysisProtocol;
            FeatureDB featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            clone.ImagingAnalysisProtocol.GateSettingList = Source;

            // 編集データへの変換
            List<EditGateViewModel> mEditGateViewModels = new List<EditGateViewModel>();
            foreach (var setting in Source as List<GateSetting>)
            {
                // linkItem is null when no object link setting has the target node's name, and it
                // is passed on as it is.
                var linkItem = imaging.ObjectLinkSettingList.SingleOrDefault<ObjectLinkSetting>(item => item.Name == setting.TargetNode);
                var gateItem = imaging.GateSettingList.SingleOrDefault<GateSetting>(item => item.TargetNode == setting.TargetNode);

                // 前に選択していたタブ
                var prevEditGateViewModel = EditGateViewModels == null ? null :
                    EditGateViewModels.SingleOrDefault<EditGateViewModel>(item => item.LinkSetting.Name == setting.TargetNode);
                var editGateViewModel = new EditGateViewModel();
                // When a tab for the same target node existed before this rebuild, its
                // ChartSetting is handed to the new tab so chart settings survive adding or
                // removing gates; otherwise null is passed.
                if (prevEditGateViewModel != null)
                {
                    editGateViewModel.Initialize(clone, gateItem, linkItem, featureDB, prevEditGateViewModel.ChartSetting);
                }
                else
                {
                    editGateViewModel.Initialize(clone, gateItem, linkItem, featureDB, null);
                }

                mEditGateViewModels.Add(editGateViewModel);
            }

            //--- 待避処理
            var prevSelectedEditGateViewModel = SelectedEditGateViewModel;
            // The old selection is read before the list is replaced. Its target node wins over
            // selectedName, which is used only when nothing was selected, as on the first open.
            EditGateViewModels = mEditGateViewModels;
            string previousTabName = prevSelectedEditGateViewModel != null ?
                prevSelectedEditGateViewModel.Source.TargetNode : selectedName;
            SelectTab(previousTabName);

            // ゲートコード重複チェック用の AnalysisProtocol を作成しておく
            this.nameCheckingAnalysisProtocol = clone.Clone() as AnalysisProtocol;
            // The name-checking snapshot is retaken on every rebuild from a separate clone of
            // Source, so the Add commands ask for graph names against the gate list as it stands
            // after the last accepted change.
            this.nameCheckingAnalysisProtocol.ImagingAnalysisProtocol.GateSettingList = Source.Clone() as GateSettingList;

            // 使用済みのグラフ名称を収納するリストを初期化しておく
            this.startedUsedGraphName = new List<string>();
            // The used-name list is rebuilt from scratch with the Name of every gate across all
            // target nodes; a name that appears under two nodes is added twice.
            foreach (var gateSetting in Source as List<GateSetting>)
            {
                foreach (var gateInfo in gateSetting.GateInfoList)
                {
                    this.startedUsedGraphName.Add(gateInfo.Name);
                }
            }
        }

        /// <summary>
        /// TabControlで対象タブを選択する
        /// </summary>
        private void SelectTab(string selectedName)
        {
            // Picks the tab whose target node equals selectedName. A null name or no match falls
            // back to the first tab, and an empty tab list leaves the selection null, which
            // disables every command that tests it.
            var query = from n in this.EditGateViewModels
                        where selectedName != null && n.Source.TargetNode == selectedName
                        select n;

            if (query.Count() > 0)
            {
                this.SelectedEditGateViewModel = query.First<EditGateViewModel>();
            }
            else
            {
                this.SelectedEditGateViewModel = this.EditGateViewModels.FirstOrDefault<EditGateViewModel>();
            }
        }


        #region コマンド定義

        /// <summary>
        /// RangeSettingdWindowCommand
        /// </summary>
        public ICommand RangeSettingWindowCommand
        {
            get
            {
                if (this.rangeSettingWindowCommand == null)
                {
                    // Each command is created on first access and cached in its field; this one is
                    // enabled only while a tab with a chart setting is selected.
                    this.rangeSettingWindowCommand = new RelayCommand(() => this.RangeSettingWindowCommand_Exec(),
                        () => this.SelectedEditGateViewModel != null && this.SelectedEditGateViewModel.ChartSetting != null);
                }
                return this.rangeSettingWindowCommand;
            }
        }

        /// <summary>
        /// OpenChartGateWindowCommand
        /// </summary>
        public ICommand AddChartGateWindowCommand
        {
            get
            {
                if (this.addChartGateWindowCommand == null)
                {
                    // Scatter and histogram gates share AddChartGateWindowCommand_Exec and the
                    // same enable rule, differing only in the chart mode passed.
                    this.addChartGateWindowCommand = new RelayCommand(() =>
                        AddChartGateWindowCommand_Exec(ECellChartMode.Scatter),
                        () => CanExcuteAddGateBase());
                }
                return this.addChartGateWindowCommand;
            }
        }

        /// <summary>
        /// OpenHistogramGateWindowCommand
        /// </summary>
        public ICommand AddChartGateHistogramWindowCommand
        {
            get
            {
                if (this.addChartGateHistogramWindowCommand == null)
                {
                    this.addChartGateHistogramWindowCommand = new RelayCommand(() =>
                        AddChartGateWindowCommand_Exec(ECellChartMode.Histogram),
                        () => CanExcuteAddGateBase());
                }
                return this.addChartGateHistogramWindowCommand;
            }
        }

        /// <summary>
        /// AddMLFeatureGateWindowCommand
        /// </summary>
        public ICommand AddMLFeatureGateWindowCommand
        {
            get
            {
                if (this.addMLFeatureGateWindowCommand == null)
                {
                    this.addMLFeatureGateWindowCommand = new RelayCommand(() =>
                        AddFeatureGateWindowCommand_Exec(),
                        () => CanExcuteAddGateBase());
                }
                return this.addMLFeatureGateWindowCommand;
            }
        }

        /// <summary>
        /// AddMLImageGateWindowCommand
        /// </summary>
        public ICommand AddMLImageGateWindowCommand
        {
            get
            {
                if (this.addMLImageGateWindowCommand == null)
                {
                    this.addMLImageGateWindowCommand = new RelayCommand(() =>
                        AddDeepImageWindowCommand_Exec(),
                        () => CanExcuteAddGateBase());
                }
                return this.addMLImageGateWindowCommand;
            }
        }

        /// <summary>
        /// AddLogicGateWindowCommand
        /// </summary>
        public ICommand AddLogicGateWindowCommand
        {
            get
            {
                if (this.addLogicGateWindowCommand == null)
                {
                    this.addLogicGateWindowCommand = new RelayCommand(() =>
                        AddLogicGateWindowCommand_Exec(),
                        () => CanExcuteAddGateBase());
                }
                return this.addLogicGateWindowCommand;
            }
        }

        /// <summary>
        /// EditGateWindowCommand
        /// </summary>
        public ICommand EditGateWindowCommand
        {
            get
            {
                if (this.editGateWindowCommand == null)
                {
                    this.editGateWindowCommand = new RelayCommand(() => this.EditGateWindowCommand_Exec(),
                        () =>
                        {
                            // Editing needs a selected row in the gate table of the selected tab.
                            var canExce = SelectedEditGateViewModel != null &&
                                SelectedEditGateViewModel.GateTableSettingViewModel != null &&
                                SelectedEditGateViewModel.GateTableSettingViewModel.SelectedItem != null;
                            if (!canExce)
                            {
                                return false;
                            }

                            // The gate's type is read from the first child of the row's node, so a
                            // node without children throws here. Deep image gates are editable
                            // only when deep learning is enabled; any other type is editable
                            // whenever a row is selected.
                            var isMLGate = SelectedEditGateViewModel.GateTableSettingViewModel.SelectedItem.GateNodeViewModel.Children.First().GateAnalysis == GateAnalysisType.DeepImage;
                            return canExce && (!isMLGate || (isMLGate && SettingProvider.ActivateOptionSetting.EnableDeepLearning));
                        });
                }
                return this.editGateWindowCommand;
            }
        }

        /// <summary>
        /// RemoveCommand
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    // Removal uses the same selection test as editing but has no deep learning
                    // condition.
                    this.removeCommand = new RelayCommand(() => this.RemoveGate(),
                        () => SelectedEditGateViewModel != null
                        && SelectedEditGateViewModel.GateTableSettingViewModel != null
                        && SelectedEditGateViewModel.GateTableSettingViewModel.SelectedItem != null);
                }
                return this.removeCommand;
            }
        }

        /// <summary>
        /// OkCommand
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand<Window>(
                        window =>
                        {
                            // OK and Cancel both call ClearGateData(false) for every target node
                            // before closing; only the DialogResult differs.
                            ClearGateData(false);
                            window.DialogResult = true;
                            window.Close();
                        },
                        window => true);
                }
                return this.okCommand;
            }
        }

        /// <summary>
        /// CancelCommand
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    this.cancelCommand = new RelayCommand<Window>(
                        window =>
                        {
                            ClearGateData(false);
                            window.DialogResult = false;
                            window.Close();
                        },
                        window => true);
                }
                return this.cancelCommand;
            }
        }

        /// <summary>
        /// Opens the range dialog on a clone of the tab's chart setting, so cancelling leaves the
        /// tab unchanged.
        /// </summary>
        private void RangeSettingWindowCommand_Exec()
        {
            // チャートビューモデルはクローンな事に注意
            var chartSetting = (SelectedEditGateViewModel.ChartSetting as ChartSettingViewModelBase).Clone() as ChartSettingViewModelBase;

            // ゲート範囲設定モード
            chartSetting.IsGateRangeSettingMode = true;
            var view = new CellChartViewSettingWindow()
            {
                DataContext = chartSetting,
                Owner = GetTargetWindow(this)
            };

            // 変更した場合は OK
            if (view.ShowDialog().Value)
            {
                // PreviewGate gates data over the wells and time points of the chart key, so after
                // a range change the baseline is dropped and preview data cleared, and the next
                // preview recomputes every gate.
                PreviousPreviewGateSource = null;
                ClearGateData(true);
                SelectedEditGateViewModel.ChartSetting = chartSetting as CellChartSettingViewModel;
            }
            // Resets the flag on the clone, which after OK is the same object the tab now holds.
            chartSetting.IsGateRangeSettingMode = false;
        }

        /// <summary>
        /// Every add command follows the same order: PreviewGate first so the chart manager holds
        /// gated data for the current Source, then the selected tree node becomes the new gate's
        /// parent, then a graph name is requested using the snapshot and used names built in
        /// Initialize.
        /// </summary>
        private void AddChartGateWindowCommand_Exec(ECellChartMode mode)
        {
            // プレビューでゲート描写
            PreviewGate();
            var parentNodeVM = SelectedEditGateViewModel.GateSettingViewModel.SelectedItem;

            // 名称チェックで渡す、使用済み AnalysisProtocol と使用済み Gate 名称は、この時点で揃っていなければならない。
            var graphName = ProtocolProvider.GetGraphName(this.nameCheckingAnalysisProtocol, this.startedUsedGraphName);
            ChartGateWindowCommand_Exec(parentNodeVM.Name, graphName, mode);
        }

        /// <summary>
        /// Same order as the chart add, then opens the ML feature dialog.
        /// </summary>
        private void AddFeatureGateWindowCommand_Exec()
        {
            // プレビューでゲート描写
            PreviewGate();
            var parentNodeViewModel = SelectedEditGateViewModel.GateSettingViewModel.SelectedItem;

            // 名称チェックで渡す、使用済み AnalysisProtocol と使用済み Gate 名称は、この時点で揃っていなければならない。
            var graphName = ProtocolProvider.GetGraphName(this.nameCheckingAnalysisProtocol, this.startedUsedGraphName);
            FeatureGateWindowCommand_Exec(parentNodeViewModel.Name, graphName);
        }


        /// <summary>
        /// Same order as the chart add, then opens the deep image dialog.
        /// </summary>
        private void AddDeepImageWindowCommand_Exec()
        {
            // プレビューでゲート描写
            PreviewGate();
            var parentNodeViewModel = SelectedEditGateViewModel.GateSettingViewModel.SelectedItem;

            // 名称チェックで渡す、使用済み AnalysisProtocol と使用済み Gate 名称は、この時点で揃っていなければならない。
            var graphName = ProtocolProvider.GetGraphName(this.nameCheckingAnalysisProtocol, this.startedUsedGraphName);
            DeepImageGateWindowCommand_Exec(parentNodeViewModel.Name, graphName);
        }

        /// <summary>
        /// Same order as the chart add; the logic dialog gets a null pair node because the gate is
        /// new.
        /// </summary>
        private void AddLogicGateWindowCommand_Exec()
        {
            // プレビューでゲート描写
            PreviewGate();
            var parentNodeViewModel = SelectedEditGateViewModel.GateSettingViewModel.SelectedItem;

            // 名称チェックで渡す、使用済み AnalysisProtocol と使用済み Gate 名称は、この時点で揃っていなければならない。
            var graphName = ProtocolProvider.GetGraphName(this.nameCheckingAnalysisProtocol, this.startedUsedGraphName);
            LogicGateWindowCommand_Exec(parentNodeViewModel.Name, null, graphName);
        }

        /// <summary>
        /// Dispatches on the first child's analysis type. Logic gates reopen the logic dialog with
        /// that child as pair node; ML feature and deep image gates open their own dialogs, and any
        /// other type opens the chart dialog. The parent passed is the row node's name, and the
        /// graph name is the child's existing one.
        /// </summary>
        private void EditGateWindowCommand_Exec()
        {
            // プレビューでゲート描写
            PreviewGate();
            var gateNodeViewModel = SelectedEditGateViewModel.GateTableSettingViewModel.SelectedItem.GateNodeViewModel;
            var gateAnalysisType = gateNodeViewModel.Children.First().GateAnalysis;
            if (gateAnalysisType == GateAnalysisType.LogicGate)
            {
                var pairNode = gateNodeViewModel.Children.First().Source.Name;
                LogicGateWindowCommand_Exec(gateNodeViewModel.Name, pairNode, gateNodeViewModel.Children.First().Source.GraphName);
                return;
            }
            if (gateAnalysisType == GateAnalysisType.MLFeature)
            {
                FeatureGateWindowCommand_Exec(gateNodeViewModel.Name, gateNodeViewModel.Children.First().Source.GraphName);
                return;
            }
            
            if (gateAnalysisType == GateAnalysisType.DeepImage)
            {
                DeepImageGateWindowCommand_Exec(gateNodeViewModel.Name, gateNodeViewModel.Children.First().Source.GraphName);
                return;
            }

            // Only Linear maps to a histogram; every other remaining type opens as a scatter
            // chart.
            ECellChartMode mode = gateAnalysisType == GateAnalysisType.Linear ? ECellChartMode.Histogram : ECellChartMode.Scatter;
            ChartGateWindowCommand_Exec(gateNodeViewModel.Name, gateNodeViewModel.Children.First().Source.GraphName, mode);
        }

        /// <summary>
        /// The dialog works on clones of the chart setting and the protocol and gets
        /// GetGateSettingList as a callback, so Source changes only if the dialog returns true.
        /// </summary>
        private void ChartGateWindowCommand_Exec(string parentNode, string graphName, ECellChartMode mode)
        {
            // チャートビューモデルはクローンな事に注意
            var chartSetting = (SelectedEditGateViewModel.ChartSetting as ChartSettingViewModelBase).Clone() as CellChartSettingViewModel;
            // ChartType holds the integer value of the chart mode.
            chartSetting.ChartType = (int)mode;

            // 現在のゲートリストのクローンを作る
            var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            clone.ImagingAnalysisProtocol.GateSettingList = Source.Clone() as GateSettingList;
            // The dialog's gate view models are built from the cloned gate list rather than from
            // Source.
            var assembleGateInfoViewModels = GetAssembleGateInfoViewModels(clone);
            var window = new AssembleGateChartWindow()
            {
                DataContext = new AssembleGateCharViewModel(
                    SelectedEditGateViewModel.Source.TargetNode,
                    clone,
                    WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB,
                    mode,
                    chartSetting,
                    parentNode,
                    graphName,
                    assembleGateInfoViewModels,
                    GetGateSettingList),
                Owner = GetTargetWindow(this)
            };

            // On OK the current list is kept as PreviousSource, the dialog's flat gate list is
            // rebuilt into a per-target GateSettingList, and Initialize recreates the tabs. The
            // preview baseline is kept, so the next PreviewGate recomputes only what differs from
            // it.
            if (window.ShowDialog().Value)
            {
                this.PreviousSource = Source;
                Source = GetGateSettingList((window.DataContext as AssembleGateCharViewModel).GateList);
                Initialize();
            }
        }

        /// <summary>
        /// Same clone-and-callback pattern as the chart dialog, with the contrast settings passed
        /// on.
        /// </summary>
        private void FeatureGateWindowCommand_Exec(string parentNode, string graphName)
        {
            // 現在のゲートリストのクローンを作る
            var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            clone.ImagingAnalysisProtocol.GateSettingList = Source.Clone() as GateSettingList;
            var assembleGateInfoViewModels = GetAssembleGateInfoViewModels(clone);
            var viewModel = new AssembleMLGateSVMFeatureViewModel();
            viewModel.Initialize(clone, SelectedEditGateViewModel.Source.TargetNode, parentNode, graphName, assembleGateInfoViewModels,
                this.ContrastSettingViewModel, GetGateSettingList);
            var window = new AssembleMLGateSVMFeatureWindow()
            {
                DataContext = viewModel,
                Owner = GetTargetWindow(this)
            };

            if (window.ShowDialog().Value)
            {
                this.PreviousSource = Source;
                Source = GetGateSettingList(viewModel.EditMLGateSVMFeatureClassViewModel.GateList);
                Initialize();
            }
            // Disposed after the dialog closes whether it returned OK or not, and after its gate
            // list has been read.
            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the deep image dialog in a loop. After each close, the view model's ReOpenObj says
        /// whether a re-open was asked for. If so, the re-analysis callback runs, and the returned
        /// train setting and name are handed to the next dialog.
        /// </summary>
        private void DeepImageGateWindowCommand_Exec(string parentNode, string graphName)
        {
            bool isDeepLearningTrainMLGateWindowReOpen = true;
            Tuple<TrainSetting, string> reOpenInfo = null;

            // 現在のゲートリストのクローンを作る
            bool? result = false;
            AssembleMLGateDeepImageViewModel vm = null;
            while (isDeepLearningTrainMLGateWindowReOpen)
            {
                var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
                clone.ImagingAnalysisProtocol.GateSettingList = Source.Clone() as GateSettingList;
                var assembleGateInfoViewModels = GetAssembleGateInfoViewModels(clone);
                var window = new AssembleMLGateDeepImageWindow();
                vm = new AssembleMLGateDeepImageViewModel();
                // window.Close is handed to the view model so it can close the dialog itself;
                // reOpenInfo is null on the first pass.
                vm.Initialize(clone, SelectedEditGateViewModel.Source.TargetNode, parentNode, graphName, assembleGateInfoViewModels,
                    this.ContrastSettingViewModel, GetGateSettingList, window.Close, reOpenInfo);
                window.DataContext = vm;
                window.Owner = GetTargetWindow(this);
                result = window.ShowDialog();

                // ReOpenObj is read without a null check, so the dialog must set it before it
                // closes.
                var reOpenObj = vm.ReOpenObj;
                isDeepLearningTrainMLGateWindowReOpen = reOpenObj.Item1;
                if (isDeepLearningTrainMLGateWindowReOpen)
                {
                    var prevStatus = StatusProvider.Status;
                    // Status is set to waiting only while the re-analysis callback runs, then
                    // restored to its prior value.
                    StatusProvider.Status = SoftwareStatus.IsWaiting;
                    reOpenAnalysisForDeepLearningTrainWindow(reOpenObj);
                    StatusProvider.Status = prevStatus;
                    reOpenInfo = new Tuple<TrainSetting, string>(reOpenObj.Item2, reOpenObj.Item3);
                    // The reset's result replaces the re-open flag, so the loop repeats only when
                    // the re-selected tab had no gates and the parent and graph name were
                    // replaced; otherwise the last dialog's result decides.
                    isDeepLearningTrainMLGateWindowReOpen = ResetGateForDeepLearningTrainReOpen(reOpenObj, ref parentNode, ref graphName);
                }
            }

            // result and vm come from the last pass, so only that dialog's OK applies its gate
            // list to Source.
            if (result.Value)
            {
                this.PreviousSource = Source;
                Source = GetGateSettingList(vm.EditMLGateDeepImageClassViewModel.GateList);
                Initialize();
            }
            vm.Dispose();
        }

        /// <summary>
        /// Re-runs InitializeOpenWindow, which reloads Source from the edited protocol, clears
        /// preview data and rebuilds the tabs, so edits made in this window before re-analysis give
        /// way to the protocol's gate list.
        /// </summary>
        private bool ResetGateForDeepLearningTrainReOpen(Tuple<bool, TrainSetting, string> reOpenObj, ref string parentNode, ref string graphName)
        {
            InitializeOpenWindow(reOpenObj.Item2.TrainClipSetting.TreeName, contrastSettingViewModel, reOpenAnalysisForDeepLearningTrainWindow);

            // Initialize keeps the previous selection and ignores the tree name, so the tab for
            // the train setting's tree name is chosen here; Single throws if no tab has that
            // target node.
            if (SelectedEditGateViewModel.TreeName != reOpenObj.Item2.TrainClipSetting.TreeName)
            {
                SelectedEditGateViewModel = (from editGateViewModel in EditGateViewModels
                                           where editGateViewModel.Source.TargetNode == reOpenObj.Item2.TrainClipSetting.TreeName
                                           select editGateViewModel).Single();
            }

            var changeTreeNode = false;
            // If the tab has no gates yet, the tree root is selected, the preview refreshed, and a
            // new parent and graph name written back through the ref parameters. True is then
            // returned so the caller shows the dialog again. Otherwise both parameters stay
            // unchanged and false ends the loop.
            if (SelectedEditGateViewModel.GateTableSettingViewModel.TableList.Count == 0)
            {
                changeTreeNode = true;
                SelectedEditGateViewModel.GateSettingViewModel.SelectedItem = SelectedEditGateViewModel.GateSettingViewModel.TreeRoot;
                PreviewGate();
                var parentNodeViewModel = SelectedEditGateViewModel.GateSettingViewModel.SelectedItem;
                var graphName2 = ProtocolProvider.GetGraphName(this.nameCheckingAnalysisProtocol, this.startedUsedGraphName);
                parentNode = parentNodeViewModel.Name;
                graphName = graphName2;
            }

            return changeTreeNode;
        }

        /// <summary>
        /// Same clone pattern as the chart dialog, but the logic dialog receives the pair node and
        /// no GetGateSettingList callback.
        /// </summary>
        private void LogicGateWindowCommand_Exec(string parentNode, string pairNode, string graphName)
        {
            // 現在のゲートリストのクローンを作る
            var clone = WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
            clone.ImagingAnalysisProtocol.GateSettingList = Source.Clone() as GateSettingList;
            var assembleGateInfoViewModels = GetAssembleGateInfoViewModels(clone);
            var window = new AssembleGateLogicWindow()
            {
                DataContext = new AssembleGateLogicViewModel(
                    clone,
                    SelectedEditGateViewModel.Source.TargetNode,
                    parentNode,
                    pairNode,
                    graphName,

                    //補足：チャートウィンドウとの違いは、MLゲートも配置できる点。
                    assembleGateInfoViewModels),
                Owner = GetTargetWindow(this)
            };
            if (window.ShowDialog().Value)
            {
                this.PreviousSource = Source;
                Source = GetGateSettingList((window.DataContext as AssembleGateLogicViewModel).GateList);
                Initialize();
            }
        }

        /// <summary>
        /// Removes the gates under the selected row's node and everything depending on them. Child
        /// names are widened to their descendants and to logic gates that reference any of them.
        /// Each name is then removed from the target node's list in place, and Initialize rebuilds
        /// the tabs.
        /// </summary>
        private void RemoveGate()
        {
            var item = SelectedEditGateViewModel.GateTableSettingViewModel.SelectedItem;
            this.PreviousSource = Source;
            GateSetting targetGateSetting = Source.Single<GateSetting>(target => target.TargetNode == SelectedEditGateViewModel.Source.TargetNode);

            //--- 先に子となるゲート名称を検索しておく。
            List<string> initialTargetGateNames = item.GateNodeViewModel.Children.Select<GateNodeViewModel, string>(item2 => item2.Name).ToList<string>();
            initialTargetGateNames = MakeGateNameListForChildrenAndRelatedLogicGate(initialTargetGateNames, targetGateSetting);

            //--- 子となるゲート名称を全て削除する。
            foreach (var removeTargetgateName in initialTargetGateNames)
            {
                // Single throws if a collected name is missing from the target node's list.
                targetGateSetting.GateInfoList.Remove(targetGateSetting.GateInfoList.Single<GateInfo>(item2 => item2.Name == removeTargetgateName));
            }

            Initialize();
        }

        /// <summary>
        /// Widens a set of gate names within one target node. Example: start {A}, where C has
        /// parent A and D has parent C, so both join; a logic gate L whose CalcNode is D then joins
        /// with its own children. The HashSet drops duplicates, and the list comes back in the
        /// set's enumeration order.
        /// </summary>
        private List<string> MakeGateNameListForChildrenAndRelatedLogicGate(List<string> initialRemoveTargetGateNames, GateSetting setting)
        {
            HashSet<string> removeTargetGateNamesHashSet = new HashSet<string>();

            //--- まずは初期のゲート名を HashSet に入れる。「入れる」関連の処理共通化でこうなる。
            foreach (var removeTargetName in initialRemoveTargetGateNames)
            {
                removeTargetGateNamesHashSet.Add(removeTargetName);
            }

            //--- イテレートでこの配下のゲートを全て加える。
            FindChildren(removeTargetGateNamesHashSet, initialRemoveTargetGateNames, setting);

            //--- ロジックゲートには、同じ親を指定しているものが、削除対象のゲートを参照しているかを調べ、参照している場合は
            //--- その同じ親を指定しているロジックゲートとその子も加える処理が必要。
            var logicGates = setting.GateInfoList.Where<GateInfo>(target => target.GateParamter is LogicGateParameter);
            if (logicGates != null)
            {
                foreach (var logicGate in logicGates)
                {
                    // A logic gate is pulled in when its CalcNode, the node whose data
                    // GetGatedDatas uses as its second input, is already marked, even if its own
                    // parent is not.
                    string calcNode = (logicGate.GateParamter as LogicGateParameter).CalcNode;
                    if (removeTargetGateNamesHashSet.Contains(calcNode))
                    {
                        removeTargetGateNamesHashSet.Add(logicGate.Name);
                        FindChildren(removeTargetGateNamesHashSet, new List<string>() { logicGate.Name }, setting);
                    }
                }
            }
            return (removeTargetGateNamesHashSet as IEnumerable<string>).ToList<string>();
        }

        /// <summary>
        /// 指定のキーを参照するゲートがあれば再帰的にそのゲートを、名前を引数のハッシュセットの値として加える。
        /// </summary>
        private void FindChildren(HashSet<string> targets, List<string> keys, GateSetting setting)
        {
            // Depth-first walk over ParentNode links: every gate whose parent is one of keys is
            // added, then that gate's own children are searched.
            foreach (var key in keys)
            {
                IEnumerable<GateInfo> gateInfos = setting.GateInfoList.Where<GateInfo>(item => item.ParentNode == key);
                if (gateInfos != null && gateInfos.Count() > 0)
                {
                    List<string> newKeys = gateInfos.Select<GateInfo, string>(item => item.Name).ToList<string>();
                    newKeys.ForEach(newkey =>
                    {
                        targets.Add(newkey);
                    });
                    FindChildren(targets, newKeys, setting);
                }
            }
        }

        /// <summary>
        /// Flattens the gate infos of all target nodes into one list of dialog view models. The
        /// type is chosen by analysis type, with the chart view model as the default. Each carries
        /// its target node and its node's gate list, which lets GetGateSettingList split them back
        /// by node.
        /// </summary>
        private static List<AssembleGateInfoViewModelBase> GetAssembleGateInfoViewModels(AnalysisProtocol protocol)
        {
            var result = new List<AssembleGateInfoViewModelBase>();
            foreach (var gateSetting in protocol.ImagingAnalysisProtocol.GateSettingList as List<GateSetting>)
            {
                foreach (var gateInfo in gateSetting.GateInfoList)
                {
                    if (gateInfo.GateAnalysis == GateAnalysisType.LogicGate)
                    {
                        result.Add(new AssembleGateLogicInfoViewModel(gateInfo, gateSetting.GateInfoList, gateSetting.TargetNode));
                    }
                    else if (gateInfo.GateAnalysis == GateAnalysisType.MLFeature)
                    {
                        result.Add(new MLGateSVMFeatureClassViewModel(gateInfo, gateSetting.GateInfoList, gateSetting.TargetNode));
                    }
                    else if (gateInfo.GateAnalysis == GateAnalysisType.DeepImage)
                    {
                        result.Add(new MLGateDeepImageClassViewModel(gateInfo, gateSetting.GateInfoList, gateSetting.TargetNode));
                    }
                    else
                    {
                        result.Add(new AssembleGateChartInfoViewModel(gateInfo, gateSetting.GateInfoList, gateSetting.TargetNode));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ゲートアサンブルウィンドウからゲートリストへの変換
        /// </summary>
        /// <param name="gateList">ゲートアサンブルウィンドウのゲートリスト</param>
        /// <returns>ゲート設定リスト</returns>
        public GateSettingList GetGateSettingList(List<AssembleGateInfoViewModelBase> gateList)
        {
            // Rebuilds a GateSettingList shaped like Source from a dialog's flat gate list. Each
            // target node of Source gets a new GateSetting with the same node and node type. Gates
            // are matched by TargetNode, so a node with no entries gets no gates, and entries for
            // nodes not in Source are ignored.
            var result = new GateSettingList();
            foreach (var setting in Source as List<GateSetting>)
            {
                var next = new GateSetting
                {
                    TargetNode = setting.TargetNode,
                    TargetNodeType = setting.TargetNodeType
                };

                var item = gateList.Where<AssembleGateInfoViewModelBase>(item2 => item2.TargetNode == setting.TargetNode);
                if (item != null && item.Count() > 0)
                {
                    //--- gateList に含まれていない（削除された）ゲート名称を調べておく。
                    var currentGateNames = item.Select<AssembleGateInfoViewModelBase, string>(item2 => item2.Name).ToList<string>();
                    var previousGateNames = setting.GateInfoList.Select<GateInfo, string>(item3 => item3.Name).ToList<string>();
                    // Names in the old setting but absent from the dialog list count as deleted.
                    // Widening them over the old setting also drops their descendants and
                    // dependent logic gates, even when the dialog still lists those.
                    var removeTargets = previousGateNames.Where<string>(removeItem => !currentGateNames.Contains(removeItem)).ToList<string>();

                    //--- 上記で検索したゲートの子供や、関わりのあるロジックゲートの名称も
                    //--- 除外対象にする必要がある、そのための処理。
                    removeTargets = MakeGateNameListForChildrenAndRelatedLogicGate(removeTargets, setting);

                    var replaceGateInfos = new List<AssembleGateInfoViewModelBase>();

                    //--- 除外対象でないゲートのみ残す
                    foreach (var aGateInfo in item)
                    {
                        if (!removeTargets.Contains(aGateInfo.Name))
                        {
                            replaceGateInfos.Add(aGateInfo);
                        }
                    }

                    //--- ゲートはグラフ名毎に分けておく
                    var groups = replaceGateInfos.GroupBy<AssembleGateInfoViewModelBase, string>(item2 => item2.GraphName);
                    Dictionary<string, List<GateInfo>> gateInfoDictionary = new Dictionary<string, List<GateInfo>>();
                    foreach (var group in groups)
                    {
                        //--- ParameterのnullはMLFeatureかどうかで判断
                        //--- 復帰のみの場合はnullが来てしまったので
                        //--- 復帰で現在のプロトコルが持っている森で上書き
                        if (group.First() is MLGateSVMFeatureClassViewModel && group.First().Source == null)
                        {
                            // In an ML feature graph group whose first item has no Source, exactly
                            // one item must carry one, or Single throws. That parameter moves to
                            // the first item and is cleared from the rest, so only the first gate
                            // of the graph keeps it.
                            var resumeParameter = group.Single(item2 => item2.Source != null).Source;
                            foreach (var aItem in group)
                            {
                                aItem.Source = null;
                            }
                            group.First().Source = resumeParameter;
                        }

                        foreach (var aItem in group)
                        {
                            // Gate infos are bucketed by parent node, keeping group order and then
                            // dialog order within each bucket.
                            if (!gateInfoDictionary.ContainsKey(aItem.ParentNode))
                            {
                                gateInfoDictionary.Add(aItem.ParentNode, new List<GateInfo>());
                            }
                            gateInfoDictionary[aItem.ParentNode].Add(aItem.GetGateInfo());
                        }
                    }

                    // Walks down from the target node: buckets {T: [A, B], A: [C]} give the order
                    // A, C, B. Gates whose parent chain never reaches the target node are not
                    // added.
                    FindChildrenInsertGateInfo(next, setting.TargetNode, gateInfoDictionary);
                }

                result.Add(next);
            }

            return result;
        }

        /// <summary>
        /// 指定のキーを参照するゲートがあれば再帰的にそのゲートを、ゲートインフォオブジェクトとして加える。
        /// </summary>
        private void FindChildrenInsertGateInfo(GateSetting setting, string parentNode, Dictionary<string, List<GateInfo>> dic)
        {
            // Adds each gate, then its own children before its next sibling; a parent name that is
            // not in the dictionary ends that branch.
            if (dic.ContainsKey(parentNode))
            {
                foreach (var item in dic[parentNode])
                {
                    setting.GateInfoList.Add(item);
                    FindChildrenInsertGateInfo(setting, item.Name, dic);
                }
            }
        }

        /// <summary>
        /// 設定をプレビューする
        /// </summary>
        private void PreviewGate()
        {
            // ターゲットノードごとに作成
            foreach (var setting in Source as List<GateSetting>)
            {
                // Computes preview data for each target node of Source against the last previewed
                // list. With a baseline present, Single requires exactly one setting for this
                // target node in it, or it throws.
                var previousGateInfo = PreviousPreviewGateSource == null
                    ? new List<GateInfo>()
                    : PreviousPreviewGateSource.Single(item => item.TargetNode == setting.TargetNode).GateInfoList;
                var currentGateInfo = setting.GateInfoList;
                var previousGateNames = previousGateInfo.Select(item => item.Name).ToList();
                var currentGateNames = setting.GateInfoList.Select(item => item.Name).ToList();

                // previousGateNames の ノード名のうち、setting に含まれていないノード名を抽出して検査
                // ゲートが削除されていたら、ノードツリー上のゲートの子供のデータもクリアする必要がある。
                PreviewRemovoGate(setting, previousGateNames, currentGateNames);

                // 扱いやすくするようにオブジェクト化
                // データの新旧は previousGateNames で、編集の新旧は setting.GateInfoList で判断
                var newGateInfos = MakeGateInfoForPreview(setting, previousGateInfo, currentGateInfo, previousGateNames, currentGateNames);

                // 新しく追加されたか、値が変更されたゲートを抽出
                // それらのゲートはグラフ名でグループ化する
                var changeGateAndAddGates = newGateInfos.GroupBy(gateInfo => gateInfo.GraphName);
                // The chart key of this node's tab supplies the wells and time points to gate;
                // EditGateViewModels must hold exactly one tab for the node.
                var commonCellChartKey = (EditGateViewModels.Single(item => item.Source.TargetNode == setting.TargetNode).ChartSetting as ChartSettingViewModelBase).GetCommonKey();

                // グラフ名でゲート描写
                foreach (var groupIten in changeGateAndAddGates)
                {
                    // Each group is handled by its first gate's analysis type. An ML feature graph
                    // is classified in one call, with each class stored under its class name. Deep
                    // image groups are skipped. Every other gate is computed on its own and stored
                    // under its gate name.
                    var gateAnalysis = groupIten.First().GateAnalysis;
                    if (gateAnalysis == GateAnalysisType.MLFeature)
                    {
                        var calcedTreeNodeDataDict = GetMLFeatureGatedDatas(commonCellChartKey, groupIten.ToList(), setting);
                        foreach (var calcedTreeNodeData in calcedTreeNodeDataDict)
                        {
                            ChartViewModelBase.featureDBChartManager.InsertGateData(setting.TargetNode, calcedTreeNodeData.Key, calcedTreeNodeData.Value);
                        }
                        continue;
                    }
                    else if (gateAnalysis == GateAnalysisType.DeepImage)
                    {
                        //--- ディープイメージのゲートで保持するデータは解析実行時に保持する。
                        continue;
                    }
                    // ゲート描写
                    foreach (var gateInfo in groupIten)
                    {
                        var calcedTreeNodeDatas = GetGatedDatas(commonCellChartKey, gateInfo, setting);
                        // Stores the gated result under the gate's name for this target node,
                        // where MakeGateInfoForPreview cleared the old data.
                        ChartViewModelBase.featureDBChartManager.InsertGateData(setting.TargetNode, gateInfo.Name, calcedTreeNodeDatas);
                    }
                }
            }

            // プレビューやゲートリストを保存して、直前のゲートリストから差分チェックを続けられるようにしておく
            PreviousPreviewGateSource = Source.Clone() as GateSettingList;
        }

        /// <summary>
        /// ゲートを処理するのに必要な GateInfo リストを作る
        /// ロジックゲートやMLゲートで使用するゲートを含めて返す
        /// </summary>
        private List<GateInfo> MakeGateInfoForPreview(GateSetting setting, List<GateInfo> previousGateInfos,
            List<GateInfo> newGateInfos, List<string> previousGateNames, List<string> currentGateNames)
        {
            //--- 新たに追加されたゲート
            List<string> newGateNames = currentGateNames.Where<string>(item => !previousGateNames.Contains(item)).ToList<string>();
            //--- 既に存在したゲートの名称でプロパティに変更があったかどうか。
            List<string> changeGates = newGateInfos.Where<GateInfo>(gate => previousGateNames.Contains(gate.Name)).
                Where<GateInfo>(gate => !previousGateInfos.Single<GateInfo>(item => item.Name == gate.Name).Equals(gate)).
                Select(item => item.Name).ToList<string>();

            //--- 上記で調べた関わりのあるゲート、下記で調べるゲートのデータを削除する必要がある
            //--- ので、グラフ名を調べておく
            HashSet<string> changeGateAndAddGateNamesHashSet = new HashSet<string>();
            // Marks gates that are new or whose GateInfo no longer Equals the baseline one.
            // Example: baseline {A, B} and now {A, B', C} mark B' and C. ML feature gates sharing
            // a graph name with a marked gate join, since a graph is classified as a whole.
            // Descendants and dependent logic gates follow.
            changeGates.ForEach(name => changeGateAndAddGateNamesHashSet.Add(name));
            newGateNames.ForEach(name => changeGateAndAddGateNamesHashSet.Add(name));
            //--- 上記で使用したゲート名の GraphName で調べておく。
            IEnumerable<string> changeGateAndAddGateGraphNames = newGateInfos.Where<GateInfo>(gate => changeGateAndAddGateNamesHashSet.Contains(gate.Name)).
                Select<GateInfo, string>(item => item.GraphName);
            //--- 上記動作では一致するゲートグラフ名称を持つMLゲートまで削除対象にするために、上記で調べたグラフ名から
            //--- 削除対象になるMLゲートを先に調べてから削除する必要がある。
            var mlGateNames = newGateInfos.Where<GateInfo>(gate => gate.GateAnalysis == GateAnalysisType.MLFeature && changeGateAndAddGateGraphNames.Contains(gate.GraphName)).
                Select<GateInfo, string>(gate => gate.Name).ToList<string>();
            //--- 上記調べたゲート名を加える。
            mlGateNames.ForEach(name => changeGateAndAddGateNamesHashSet.Add(name));

            //--- 今回ゲートから除外されたゲートを区別するために変更があったゲートと新しく追加されたゲートの名称はハッシュセットから List に戻しておく
            List<string> changeGateAndAddGateNames = changeGateAndAddGateNamesHashSet.ToList<string>();
            //--- 子供も
            changeGateAndAddGateNames = MakeGateNameListForChildrenAndRelatedLogicGate(changeGateAndAddGateNames, setting);

            // The result keeps the order of the current gate list, and every gate in it has its
            // preview data cleared before it is recomputed.
            var result = newGateInfos.Where(gate => changeGateAndAddGateNames.Contains(gate.Name) || mlGateNames.Contains(gate.Name)).ToList();
            result.ForEach(gateInfo => {
                ChartViewModelBase.featureDBChartManager.ClearGateData(setting.TargetNode, gateInfo.Name);
            });
            return result;
        }

        /// <summary>
        /// プレビューでゲートを削除する
        /// </summary>
        private void PreviewRemovoGate(GateSetting setting, List<string> previousGateNames, List<string> currentGateNames)
        {
            // Baseline names missing from the current list count as removed. Their preview data is
            // cleared together with that of their descendants and dependent logic gates found in
            // the current setting; with baseline {A, B} and now {A}, B is cleared.
            var removeTargets = previousGateNames.Where(item => !currentGateNames.Contains(item)).ToList();
            removeTargets = MakeGateNameListForChildrenAndRelatedLogicGate(removeTargets, setting);
            removeTargets.ForEach(name => {
                ChartViewModelBase.featureDBChartManager.ClearGateData(setting.TargetNode, name);
            });
        }

        /// <summary>
        /// Gathers the gate's input objects over every well and time point of the chart key, then
        /// applies the gate through GatePreviewer. Null is passed as the parent when the gate hangs
        /// directly from the target node; otherwise the parent gate's name is passed.
        /// </summary>
        private List<IFeatureData> GetGatedDatas(CellChartKey chartKey, GateInfo gateInfo, GateSetting setting)
        {
            var items = new List<IFeatureData>();
            foreach (var well in chartKey.WellInfos)
            {
                foreach (var timePoint in chartKey.TimePoints)
                {
                    string parentNode = setting.TargetNode == gateInfo.ParentNode ? null : gateInfo.ParentNode;
                    var inputData = ChartViewModelBase.featureDBChartManager.GetObjectDataInWell(setting.TargetNode, well.ID, parentNode, timePoint);
                    if (inputData != null && inputData.Count > 0)
                    {
                        items.AddRange(inputData.ToList<IFeatureData>());
                    }
                }
            }

            var param = new List<IFeatureData>();
            // Logic gates also collect the CalcNode's data over the same wells and time points as
            // a second input for GetGatedLogictData; other gates pass only the input list and
            // their parameter.
            if (gateInfo.GateParamter is LogicGateParameter)
            {
                var calcParam = gateInfo.GateParamter as LogicGateParameter;
                var calcParentNode = calcParam.CalcNode;
                //--- calcNode から結果を取得する
                foreach (var well in chartKey.WellInfos)
                {
                    foreach (var timePoint in chartKey.TimePoints)
                    {
                        var informationData = ChartViewModelBase.featureDBChartManager.GetObjectDataInWell(setting.TargetNode, well.ID, calcParentNode, timePoint);
                        if (informationData != null && informationData.Count > 0)
                        {
                            param.AddRange(informationData.ToList<IFeatureData>());
                        }
                    }
                }
            }

            // ゲートした結果が配列中のデータ(FeatureData or InformationData)になる
            List<IFeatureData> gatedResult = gateInfo.GateParamter is LogicGateParameter ? WindowItemProvider.GatePreviewer.GetGatedLogictData(items, param, gateInfo.GateParamter) :
                WindowItemProvider.GatePreviewer.GetGatedChartData(items, gateInfo.GateParamter);
            return gatedResult;
        }

        /// <summary>
        /// Classifies a whole ML feature graph in one pass. Input is gathered from the first gate's
        /// parent, on the rule that every gate of the group shares it.
        /// </summary>
        private Dictionary<string, List<IFeatureData>> GetMLFeatureGatedDatas(CellChartKey chartKey, List<GateInfo> items, GateSetting setting)
        {
            var templateGateInfo = items.First();

            //--- 対象の GateInfo は、全てセットになっている前提
            var allDatas = new List<IFeatureData>();
            foreach (var well in chartKey.WellInfos)
            {
                foreach (var timePoint in chartKey.TimePoints)
                {
                    string parentNode = setting.TargetNode == templateGateInfo.ParentNode ? null : templateGateInfo.ParentNode;
                    var inputData = ChartViewModelBase.featureDBChartManager.GetObjectDataInWell(setting.TargetNode, well.ID, parentNode, timePoint);
                    if (inputData != null && inputData.Count > 0)
                    {
                        allDatas.AddRange(inputData.ToList<IFeatureData>());
                    }
                }
            }

            // MLフィーチャで分類された Label 番号の配列が戻る
            var currGateInfo = setting.GateInfoList.Single(item => item.GraphName == items.First().GraphName && item.MLFeatureParameter != null);
            var parameter = currGateInfo.MLFeatureParameter;
            // The parameter comes from the one gate in the current setting with this graph name
            // and a non-null MLFeatureParameter; Single throws if there are none or several.
            List<int> labels = WindowItemProvider.GatePreviewer.GetGatedMLFeatureData(allDatas, parameter);

            var labelNameDictionary = new Dictionary<int, string>();
            var result = new Dictionary<string, List<IFeatureData>>();
            foreach (var aClass in parameter.MLFeatureClassList as List<MLFeatureClass>)
            {
                labelNameDictionary.Add(aClass.Label, aClass.Name);
                result.Add(aClass.Name, new List<IFeatureData>());
            }

            // Labels line up with allDatas by index, so there must be one label per object, each
            // present in the class list. Example: classes 1 "P" and 2 "N" with labels [2, 1, 2]
            // put objects 0 and 2 under N and object 1 under P. Duplicate labels or names in the
            // class list make Add throw.
            for (int i = 0; i < allDatas.Count; i++)
            {
                int label = labels[i];
                var name = labelNameDictionary[label];
                result[name].Add(allDatas[i]);
            }

            return result;
        }

        /// <summary>
        /// グラフ追加ゲートがクリックできる条件
        /// </summary>
        /// <returns></returns>
        private bool CanExcuteAddGateBase()
        {
            // Adding is allowed under the tree root, or under a gate node that is not a deep image
            // gate, and only while the selected node's depth is below 3. Because && binds before
            // ||, the deep image test applies only to gate nodes.
            return SelectedEditGateViewModel != null &&
                        SelectedEditGateViewModel.GateSettingViewModel != null &&
                        SelectedEditGateViewModel.GateSettingViewModel.SelectedItem != null &&
                        SelectedEditGateViewModel.GateSettingViewModel.CalcTreeDepthValue(SelectedEditGateViewModel.GateSettingViewModel.SelectedItem) < 3 &&
                        (SelectedEditGateViewModel.GateSettingViewModel.SelectedItem is GateRootNodeViewModel ||
                        SelectedEditGateViewModel.GateSettingViewModel.SelectedItem is GateNodeViewModel &&
                        !((SelectedEditGateViewModel.GateSettingViewModel.SelectedItem as GateNodeViewModel).Source.GateAnalysis == GateAnalysisType.DeepImage));
        }

        #endregion コマンド定義
    }
}
