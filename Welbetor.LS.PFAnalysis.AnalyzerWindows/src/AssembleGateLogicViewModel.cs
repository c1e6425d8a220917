/*
 * Dialog view model for setting the logic operator of a gate under a chosen parent gate in one
 * object tree. It either edits the entry in a shared gate list whose GraphName matches, or creates
 * a new entry and appends it to that list. The constructor finds the GateSetting for the target
 * node, builds the window title, then calls Initialize. Initialize builds a node list from the
 * tree root and its gates, removes the parent and its ancestors, and keeps the rest as candidate
 * calculation nodes. It also collects the names and captions of all gates to seed defaults for a
 * new gate. Selection changes and the gate's caption callback both run ValidateCaption, which
 * checks the caption and sets CanCommit, the condition for the OK command.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PF;
using Welbetor.LS.PFAnalysis;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 各Gate間の演算設定用ViewModel
    /// </summary>
    public class AssembleGateLogicViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase , IDisposable
    {
        #region Propertys

        #region 未変更プロパティ群
        /// <summary>
        /// Each of these provider properties reads AppProvider.Current on every access and caches
        /// nothing, so each one returns whatever that shared instance holds at the time.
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
        #endregion

        #region アプリケーション固有プロパティ群
        /// <summary>
        /// Set once in the constructor from the protocol's GateSettingList. The constructor and
        /// Initialize look up the entry for TargetNode in it with Single, so exactly one entry must
        /// match.
        /// </summary>
        private GateSettingList source;

        /// <summary>
        /// ソースプロパティ
        /// </summary>
        public GateSettingList Source
        {
            get { return source; }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// GateNodeのタイプで絞った後の全てのGateNodeリスト
        /// </summary>
        private List<IGateNodeViewModel> gateNodeViewModes = new List<IGateNodeViewModel>();
        /// <summary>
        /// Filled in place by Initialize with Add, so it holds only the candidates left after the
        /// parent and its ancestors are removed. It is the list that SelectedGateNodeViewMode is
        /// chosen from.
        /// </summary>
        public List<IGateNodeViewModel> GateNodeViewModes
        {
            get { return gateNodeViewModes; }
            set
            {
                this.gateNodeViewModes = value;
                this.RaisePropertyChanged("GateNodeViewModes");
            }
        }

        /// <summary>
        /// 計算対象として選択されたGateNode
        /// </summary>
        private IGateNodeViewModel selectedGateNodeViewMode;
        public IGateNodeViewModel SelectedGateNodeViewMode
        {
            get { return selectedGateNodeViewMode; }
            set
            {
                // The setter reads value.Name, so value must not be null. It writes that name into
                // CalcNode of the edited gate, so EditGateInfoViewModel must already be set. It
                // then revalidates, because CanCommit depends on having a selection.
                this.selectedGateNodeViewMode = value;
                this.RaisePropertyChanged("SelectedGateNodeViewMode");

                //計算対象のGate(Node)が変更されたら名称を更新する
                EditGateInfoViewModel.CalcNode = value.Name;

                ValidateCaption();
            }
        }

        /// <summary>
        /// GateTreeで選択チェックされたパランドGateNode
        /// </summary>
        private IGateNodeViewModel parentGateNodeViewMode = new GateNodeViewModel();
        /// <summary>
        /// Starts as an empty GateNodeViewModel. Initialize replaces it with the node whose Name
        /// equals ParentNode, and that node and its ancestors are kept out of the candidates.
        /// </summary>
        public IGateNodeViewModel ParentGateNodeViewMode
        {
            get { return parentGateNodeViewMode; }
            set
            {
                this.parentGateNodeViewMode = value;
                this.RaisePropertyChanged("ParentGateNodeViewMode");
            }
        }

        /// <summary>
        /// Gateのリスト
        /// </summary>
        private List<AssembleGateInfoViewModelBase> gateList = new List<AssembleGateInfoViewModelBase>();
        /// <summary>
        /// This is the caller's list. Initialize may append a new gate to it, and
        /// ValidateCaption_GateList compares captions across all of its entries.
        /// </summary>
        public List<AssembleGateInfoViewModelBase> GateList
        {
            get { return gateList; }
            set
            {
                this.gateList = value;
                this.RaisePropertyChanged("GateList");
            }
        }

        /// <summary>
        /// 編集対象になるゲート（編集する場合は候補から選択されたものを、新規作成の場合は新規作成されたものが代入される）
        /// </summary>
        private AssembleGateLogicInfoViewModel editGateInfoViewModel;
        public AssembleGateLogicInfoViewModel EditGateInfoViewModel
        {
            get { return editGateInfoViewModel; }
            set
            {
                this.editGateInfoViewModel = value;
                this.RaisePropertyChanged("EditGateInfoViewModel");
            }
        }

        /// <summary>
        /// 編集対象、もしくは新規作成されたゲートの演算子（EditGateInfoViewModelのLogicOperatorへのバインディング用）
        /// </summary>
        public LogicOperator SelectedLogicOperator
        {
            // This property passes straight through to the edited gate, so it only works once
            // Initialize has set EditGateInfoViewModel.
            get { return EditGateInfoViewModel.LogicOperator; }
            set
            {
                EditGateInfoViewModel.LogicOperator = value;
                this.RaisePropertyChanged("SelectedLogicOperator");
            }
        }

        /// <summary>
        /// Like SelectedLogicOperator, this stores directly on the edited gate and raises only its
        /// own notification.
        /// </summary>
        public Color Color
        {
            get { return EditGateInfoViewModel.Color; }
            set
            {
                EditGateInfoViewModel.Color = value;
                this.RaisePropertyChanged("Color");
            }
        }

        private string targetNode;
        public string TargetNode
        {
            get { return targetNode; }
            set
            {
                targetNode = value;
                this.RaisePropertyChanged("Source");
            }
        }

        private string parentNode;
        public string ParentNode
        {
            get { return parentNode; }
            set
            {
                parentNode = value;
                this.RaisePropertyChanged("ParentNode");
            }
        }

        private string pairNode;
        public string PairNode
        {
            get { return pairNode; }
            set
            {
                pairNode = value;
                this.RaisePropertyChanged("PairNode");
            }
        }

        private string graphName;
        public string GraphName
        {
            get { return graphName; }
            set
            {
                graphName = value;
                this.RaisePropertyChanged("GraphName");
            }
        }

        private List<string> startedUsedGateName; //終了後に使用するゲート名称
        private List<string> startedUsedGateCaption; //終了後に使用するゲートキャプション
        private AnalysisProtocol nameCheckingAnalysisProtocol; //終了後に使用するゲーティングリストを持つAP

        /// <summary>
        /// Initialize ends with ValidateCaption, which recomputes this value. For a new gate no
        /// calculation node is selected yet, so it turns false until the user picks one.
        /// </summary>
        private bool canCommit = true;
        public bool CanCommit
        {
            get { return canCommit; }
            set
            {
                canCommit = value;
                this.RaisePropertyChanged("CanCommit");
            }
        }

        private string windowTitle;
        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                this.RaisePropertyChanged("WindowTitle");
            }
        }

        private ObjectLinkSetting linkSetting;
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set
            {
                this.linkSetting = value;
                this.RaisePropertyChanged("LinkSetting");
                this.RaisePropertyChanged("TreeName");
            }
        }

        /// <summary>
        /// Caption of the object link whose Name equals TargetNode, or null when none matched. In
        /// the window title, a null is concatenated as an empty string.
        /// </summary>
        public string TreeName
        {
            get
            {
                if (linkSetting == null)
                    return null;
                return linkSetting.Caption;
            }
        }

        #endregion

        #endregion

        #region Constructors

        public AssembleGateLogicViewModel(AnalysisProtocol protocol, string targetNode, string parentNode, string pairNode, string graphName, List<AssembleGateInfoViewModelBase> gateList)
        {
            this.Source = protocol.ImagingAnalysisProtocol.GateSettingList;
            this.TargetNode = targetNode;
            this.ParentNode = parentNode;
            this.PairNode = pairNode;
            this.GraphName = graphName;
            this.GateList = gateList;

            // SingleOrDefault gives null when no link setting has this name and throws when more
            // than one does.
            var linkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == TargetNode);
            this.LinkSetting = linkSetting;

            // Single throws unless exactly one GateSetting targets this node. A ParentNode that
            // names no gate in that setting is shown as ALL in the title.
            var parentGate = source.Single(item => item.TargetNode == targetNode).GateInfoList.SingleOrDefault(item => item.Name == ParentNode);
            string parentGateCaption = parentGate == null ? "ALL" : parentGate.Caption;

            WindowTitle = "Assemble Gate Logic Setting (" + TreeName + ")(Parent Gate = " + parentGateCaption + ")";

            // Initialize reads Source, TargetNode, ParentNode, PairNode, GraphName and GateList,
            // so it must run after all of them are set.
            Initialize(protocol);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called once from the constructor. A second call would append the candidates again,
        /// because GateNodeViewModes is added to rather than replaced.
        /// </summary>
        public void Initialize(AnalysisProtocol protocol)
        {
            var gateSetting = source.Single(item => item.TargetNode == TargetNode);

            Dictionary<string, string> linkNameDic = null;
            linkNameDic = ProtocolProvider.GetLinkNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == gateSetting.TargetNode));

            var gateNodeViewModes = MakeGataNodeViewModelFromTreeToSelft(gateSetting, linkNameDic);
            // Single requires ParentNode to match exactly one built node: either the root, which
            // carries TargetNode's name, or one of the included gates.
            this.ParentGateNodeViewMode = gateNodeViewModes.Single(vm => vm.Name == ParentNode);

            // The parent and each of its ancestors are excluded, so the calculation node cannot be
            // the parent or anything above it. FindParent returns the instances from this same
            // list, which lets the Contains check below match them.
            List<IGateNodeViewModel> excludedGateNodeViewModel = new List<IGateNodeViewModel>();
            excludedGateNodeViewModel.Add(ParentGateNodeViewMode);
            FindParent(gateNodeViewModes, excludedGateNodeViewModel, ParentGateNodeViewMode.Parent);
            foreach (var gateNode in gateNodeViewModes)
            {
                if (!excludedGateNodeViewModel.Contains(gateNode))
                    this.GateNodeViewModes.Add(gateNode);
            }

            //同じ名称、キャプションのゲートが作れないようにするため、選択可能なゲートの名称とキャプションを取得しておく
            nameCheckingAnalysisProtocol = protocol.Clone() as AnalysisProtocol;
            // Gathers the names and captions of every gate in every GateSetting before any new
            // gate is created. These lists feed the default name and caption generation below.
            startedUsedGateName = new List<string>();
            startedUsedGateCaption = new List<string>();
            foreach(GateSetting gs in Source)
            {
                foreach(GateInfo gi in gs.GateInfoList)
                {
                    startedUsedGateName.Add(gi.Name);
                    startedUsedGateCaption.Add(gi.Caption);
                }
            }

            // A matching GraphName means an existing gate is being edited. Single throws if
            // several entries share that name, and the cast throws if the entry is not an
            // AssembleGateLogicInfoViewModel.
            if (GateList.Any(item => item.GraphName == GraphName))
            {
                var gate = GateList.Single(item => item.GraphName == GraphName);
                // Hooking UpdateCaptionAction lets the gate call back into ValidateCaption.
                gate.UpdateCaptionAction = ValidateCaption;
                EditGateInfoViewModel = (AssembleGateLogicInfoViewModel)gate;

                // The field is set directly, skipping the setter, so CalcNode is not rewritten and
                // validation waits for the single call at the end. Single requires the saved
                // CalcNode to be one of the candidate nodes.
                this.selectedGateNodeViewMode = GateNodeViewModes.Single(item => item.Name == EditGateInfoViewModel.CalcNode);
            }
            else
            {
                //同じ名称、キャプションのゲートが作れないようにするため、終了後に使用するゲートに包含されるゲート名称とキャプションを取得する
                var name = ProtocolProvider.GetGateName(nameCheckingAnalysisProtocol, startedUsedGateName);
                var caption = ProtocolProvider.GetGateCaption(nameCheckingAnalysisProtocol, startedUsedGateCaption);
                var param = new LogicGateParameter() { LogicalFormula = LogicOperator.And };
                // Colors cycle through BrushList by count. With 8 brushes, the fourth gate (Count
                // 3) gets index 3 and the tenth gate (Count 9) gets index 1.
                int index = GateList.Count % AssembleGateInfoViewModelBase.BrushList.Count;
                var brush = AssembleGateInfoViewModelBase.BrushList[index].Color;
                var logicGateInfo = new AssembleGateLogicInfoViewModel(caption, name, targetNode, parentNode, graphName, brush, param, ValidateCaption);
                GateList.Add(logicGateInfo);
                EditGateInfoViewModel = logicGateInfo;

                //選択対象ゲートリストを更新（画面に入るまでは新規作成ゲートはGateListに入っていないため）
                this.RaisePropertyChanged("GateList");
            }
            
            // Runs in both branches, so the caption error state and CanCommit reflect the starting
            // state.
            ValidateCaption();
        }

        /// <summary>
        /// 親Gateを選んだら、それより先のGateは選べないようにゲートリストを絞る
        /// </summary>
        private List<IGateNodeViewModel> MakeGataNodeViewModelFromTreeToSelft(GateSetting gateSetting, Dictionary<string, string> linkNameToCaptioDic)
        {
            List<IGateNodeViewModel> gateNodeViewModels = new List<IGateNodeViewModel>();

            // The root node carries the target node's name, so gates whose ParentNode is the
            // target node link to it as their parent.
            var self = new GateRootNodeViewModel() { Name = gateSetting.TargetNode };
            gateNodeViewModels.Add(self);

            //親が存在しなくなるものは選択できないようにする
            if (PairNode == null)
            {
                //親までのGateを抽出する
                int nextIndex = 0;
                // A gate gets a parent link only if its parent was added earlier in this loop.
                // nextIndex ends one past the parent gate, or at Count when ParentNode names no
                // gate, in which case the next loop does nothing.
                foreach (var gate in gateSetting.GateInfoList)
                {
                    AddGateNodeViewModels(gateNodeViewModels, gate, linkNameToCaptioDic);
                    nextIndex++;
                    if (gate.Name == ParentNode)
                    {
                        break;
                    }
                }

                //親ノードより先にあるゲートのうち、親の子供もしくはその子孫となるGateを選択肢に加える
                for (int i = nextIndex; i < gateSetting.GateInfoList.Count; i++)
                {
                    // Example with gates A(parent root), B(parent A), C(parent root), D(parent B)
                    // and ParentNode B. The first loop adds A and B, leaving nextIndex at 2. C's
                    // chain is [root], so C is skipped; D's chain is [B, A, root], so D is added.
                    var gate = gateSetting.GateInfoList[i];

                    var temp = new List<IGateNodeViewModel>();
                    // A gate whose parent was never added stays out, so a skipped branch drops all
                    // of its later gates as well.
                    var parent = gateNodeViewModels.SingleOrDefault(vm => vm.Name == gate.ParentNode);

                    //親を辿ってParentに行き着いていれば、選択可能にする
                    if (parent != null)
                    {
                        // temp starts with the direct parent, so direct children of ParentNode
                        // qualify as well as deeper descendants.
                        FindParent(gateNodeViewModels, temp, parent);
                        if (temp.Any(item => item.Name == ParentNode))
                        {
                            AddGateNodeViewModels(gateNodeViewModels, gate, linkNameToCaptioDic);
                        }
                    }
                }
            }
            else
            {
                //自分がペアと被っているAND/ORゲートであれば、ペアまでにある子ノードの中から選択可能にする
                foreach (var gate in gateSetting.GateInfoList)
                {
                    // Gates from the pair onward are never offered, and the pair gate itself is
                    // excluded too.
                    if (gate.Name == pairNode)
                    {
                        break;
                    }
                    AddGateNodeViewModels(gateNodeViewModels, gate, linkNameToCaptioDic);
                }
            }

            return gateNodeViewModels;
        }

        /// <summary>
        /// SingleOrDefault yields null when the parent is not in the list yet, and throws if two
        /// nodes share the name.
        /// </summary>
        private void AddGateNodeViewModels(List<IGateNodeViewModel> gateNodeViewModels, GateInfo gate, Dictionary<string, string> linkNameToCaptioDic)
        {
            var gateVM = new GateNodeViewModel();
            var parent = gateNodeViewModels.SingleOrDefault(item => item.Name == gate.ParentNode);
            gateVM.Initialize(gate, parent, linkNameToCaptioDic);
            gateNodeViewModels.Add(gateVM);
        }

        /// <summary>
        /// Walks upward recursively, nearest ancestor first, adding the instance from data that
        /// matches each name, and stops at a node with no Parent. Single throws if an ancestor's
        /// name is missing from data.
        /// </summary>
        private void FindParent(List<IGateNodeViewModel> data, List<IGateNodeViewModel> answer, IGateNodeViewModel parent)
        {
            if(parent != null)
            {
                var parentViewModel = data.Single(item => item.Name == parent.Name);
                answer.Add(parentViewModel);
                FindParent(data, answer, parentViewModel.Parent);
            }
        }

        private void ValidateCaption()
        {
            // The caption list comes from nameCheckingAnalysisProtocol, which Initialize sets, so
            // this method must not run before Initialize.
            var otherCaptionList = ProtocolProvider.GetCaptionList(nameCheckingAnalysisProtocol, false, false, false, false, true);
            this.EditGateInfoViewModel.ValidateCaption(otherCaptionList);

            //他の編集用ゲートに自分と同じ名称のGateが存在していないかバリデーションする
            ValidateCaption_GateList();
        }

        private void ValidateCaption_GateList()
        {
            // Skipped when the protocol check has already flagged the caption, so that error and
            // its message are kept.
            if (!this.EditGateInfoViewModel.IsCaptionError)
            {
                var cleanString = this.EditGateInfoViewModel.Caption.Trim();

                bool isGateInfoError = false;
                string gateInfoErrorMessage = null;

                // Captions are compared after trimming, and the edited gate is left out by
                // reference, so "Gate1 " clashes with another entry's "Gate1". List Contains uses
                // the default string equality, which is case-sensitive.
                var otherCaptions = gateList.Where(item => item != EditGateInfoViewModel).Select(item => item.Caption.Trim()).ToList();
                if (otherCaptions.Contains(cleanString))
                {
                    isGateInfoError = true;
                }

                //状態を更新
                EditGateInfoViewModel.IsCaptionError = isGateInfoError;
                EditGateInfoViewModel.CaptionErrorMessage = gateInfoErrorMessage;
            }

            // Committing needs both a valid caption and a selected calculation node; failing
            // either one disables OK.
            var canCommit = true;
            if (EditGateInfoViewModel.IsCaptionError)
            {
                //修正すべきGate名称が1つでもある場合は再計算禁止
                canCommit = false;
            }
            if (SelectedGateNodeViewMode == null)
            {
                //計算対象のGate名称が空は禁止
                canCommit = false;
            }
            this.CanCommit = canCommit;
        }

        #endregion

        #region Command
        /// <summary>
        /// OKコマンド
        /// </summary>
        private ICommand okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // The parameter must be the dialog's Window. WPF allows setting DialogResult
                    // only on a window opened with ShowDialog. The command can run only while
                    // CanCommit is true.
                    this.okCommand = new RelayCommand<System.Windows.Window>(
                        (window) =>
                        {
                            window.DialogResult = true;
                            window.Close();
                        },
                        (window) =>
                        {
                            return CanCommit;
                        });
                }
                return this.okCommand;
            }
        }

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    // Always executable. It reports false through DialogResult only and does not
                    // undo changes already written into the shared GateList or the edited gate.
                    this.cancelCommand = new RelayCommand<System.Windows.Window>(
                        (window) =>
                        {
                            window.DialogResult = false;
                            window.Close();
                        },
                        (window) =>
                        {
                            return true;
                        });
                }
                return this.cancelCommand;
            }
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
