/*
 * Abstract base view model for editing machine-learning gate classes on one graph of one display
 * node. InitializeBase must run first: it stores the protocol, the node and graph names, the
 * shared gate list and the delegate that turns that list into a gate setting list. It also records
 * every gate name and caption already in the protocol, and picks or creates the gate parameter of
 * the requested type. AddClass uses that stored state to generate a name, caption and color for
 * each new class, then adds the class to both ClassesVM and GateList. ValidateCaption and
 * ValidateCaption_GateList flag duplicate captions and set CanCommit from the result.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.View;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
#endregion

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// [抽象クラス] ビューア画面 - マシンレジストレーション解析モード ゲートビューモデル。
    /// </summary>
    public abstract class EditMLGateCommonClassViewModel : EditMLCommonClassViewModel, IDisposable
    {
        /// <summary>
        /// Filled by InitializeBase with the name of every gate in every setting of the protocol,
        /// and handed to ProtocolProvider.GetGateName each time a class is added.
        /// </summary>
        protected List<string> startedUsedGateName;
        protected List<string> startedUsedGateCaption;
        /// <summary>
        /// The protocol given to InitializeBase; AddClass overwrites its GateSettingList before
        /// generating names, and ValidateCaption reads its caption set.
        /// </summary>
        protected AnalysisProtocol nameCheckingAnalysisProtocol;
        /// <summary>
        /// Shared by ClassesVM bookkeeping: AddClass appends each new class here and RemoveAllClass
        /// takes the classes out again.
        /// </summary>
        private List<AssembleGateInfoViewModelBase> gateList = new List<AssembleGateInfoViewModelBase>();
        private bool canCommit = true;
        private string errorMessage = "";

        /// <summary>
        /// ゲートのパラメータ。
        /// </summary>
        private IGateParameter gateParameter;

        /// <summary>
        /// ゲートリスト。
        /// </summary>
        private GateSettingList gateSettingList;

        /// <summary>
        /// チャネル別画像表現属性情報。
        /// </summary>
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;

        /// <summary>
        /// 表示ノード名。
        /// </summary>
        private string targetNode;

        /// <summary>
        /// 親の表示ノード名。
        /// </summary>
        private string parentNode;

        /// <summary>
        /// グラフ名。
        /// </summary>
        private string graphName;
        /// <summary>
        /// パラメータのインスタンスを作る。
        /// </summary>
        /// <returns>パラメータのインスタンス</returns>
        protected abstract IGateParameter CreateParameterInstance();
        /// <summary>
        /// Builds the class view model for a new gate; AddClass passes the generated caption and
        /// name and a color taken cyclically from BrushList.
        /// </summary>
        protected abstract MLGateCommonClassViewModel GetClassViewModel(string caption, string name, System.Windows.Media.Color color);
        public abstract void UpdateSource();

        /// <summary>
        /// WindowItemProviderのGetter。
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// アカウント情報Get。
        /// </summary>
        internal static AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// ゲートのパラメータのGetterとSetter。
        /// </summary>
        public IGateParameter GateParameter
        {
            get { return gateParameter; }
            set { gateParameter = value; }
        }

        /// <summary>
        /// ゲートリストのGetterとSetter。
        /// </summary>
        public GateSettingList GateSettingList
        {
            get { return gateSettingList; }
            set { gateSettingList = value; }
        }

        /// <summary>
        /// Unlike GateParameter and GateSettingList, replacing this list raises a change
        /// notification.
        /// </summary>
        public List<AssembleGateInfoViewModelBase> GateList
        {
            get { return gateList; }
            set { gateList = value; RaisePropertyChanged("GateList"); }
        }

        /// <summary>
        /// チャネル別画像表現属性情報のGetterとSetter。
        /// </summary>
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
            set { channelImagePresentationParams = value; }
        }

        /// <summary>
        /// 保存ボタンの有効を取得／設定する
        /// </summary>
        public bool CanCommit
        {
            get { return canCommit; }
            // Written by ValidateCaption_GateList: false while any class has a caption error or
            // there are no classes.
            set { canCommit = value; RaisePropertyChanged("CanCommit"); }
        }

        /// <summary>
        /// 表示ノード名のGetterとSetter。
        /// </summary>
        public string TargetNode
        {
            get { return targetNode; }
            set { targetNode = value; RaisePropertyChanged("Source"); }
        }

        /// <summary>
        /// 親の表示ノード名のGetterとSetter。
        /// </summary>
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; RaisePropertyChanged("ParentNode"); }
        }

        /// <summary>
        /// グラフ名のGetterとSetter。
        /// </summary>
        public string GraphName
        {
            get { return graphName; }
            set { graphName = value; RaisePropertyChanged("GraphName"); }
        }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// 簡易的な初期化処理。
        /// </summary>
        /// <typeparam name="T">パラメータの型</typeparam>
        /// <param name="protocol">解析プロトコル設定情報</param>
        /// <param name="targetNode">表示ノード名</param>
        /// <param name="parentNode">親の表示ノード名</param>
        /// <param name="graphName">グラフ名</param>
        /// <param name="gateList">ゲートのViewModelのリスト</param>
        /// <param name="getGateSettingList">ゲート設定リスト取得処理</param>
        protected void InitializeBase<T>(AnalysisProtocol protocol, string targetNode, string parentNode, string graphName, List<AssembleGateInfoViewModelBase> gateList,
            Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList)
        {
            this.GateList = gateList;
            this.GateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
            this.TargetNode = targetNode;
            this.ParentNode = parentNode;
            this.GraphName = graphName;

            this.GetGateSettingList = getGateSettingList;

            this.nameCheckingAnalysisProtocol = protocol;
            this.startedUsedGateName = new List<string>();
            this.startedUsedGateCaption = new List<string>();

            // Collects names and captions from every setting in the protocol, not only the target
            // node, and keeps duplicates.
            foreach (var item in this.GateSettingList)
            {
                foreach (var gate in item.GateInfoList)
                {
                    this.startedUsedGateName.Add(gate.Name);
                    this.startedUsedGateCaption.Add(gate.Caption);
                }
            }

            // Single throws unless exactly one setting has this TargetNode; only gates drawn on
            // this graph are searched.
            var gateInfoes = this.GateSettingList.Single(setting => setting.TargetNode == this.TargetNode).GateInfoList.Where(item => item.GraphName == this.GraphName);
            IGateParameter gateParameter = null;
            foreach (var gate in gateInfoes)
            {
                // The type must equal T exactly, so a subclass of T does not match; the first
                // matching gate wins.
                if (gate.GateParamter != null && gate.GateParamter.GetType() == typeof(T))
                {
                    gateParameter = gate.GateParamter;
                    break;
                }
            }

            //指定の型のゲートパラメータが見つからなかった時
            if (gateParameter == null)
            {
                // No gate of type T exists yet on this graph, so a fresh parameter from the
                // subclass is used.
                gateParameter = this.CreateParameterInstance();
            }

            this.GateParameter = gateParameter;
        }

        /// <summary>
        /// クラスを追加処理。
        /// </summary>
        public override void AddClass()
        {
            // Refreshes the protocol's gate settings from the current GateList so that names and
            // captions added in this session are taken into account when generating the next ones.
            this.nameCheckingAnalysisProtocol.ImagingAnalysisProtocol.GateSettingList = this.GetGateSettingList(this.GateList);
            string gateName = ProtocolProvider.GetGateName(this.nameCheckingAnalysisProtocol, this.startedUsedGateName);
            string caption = ProtocolProvider.GetGateCaption(this.nameCheckingAnalysisProtocol,startedUsedGateCaption);

            // Colors cycle through BrushList: with 8 brushes and 10 gates already listed, index is
            // 10 % 8 = 2.
            int index = this.GateList.Count % AssembleGateInfoViewModelBase.BrushList.Count;
            var color = AssembleGateInfoViewModelBase.BrushList[index].Color;
            var mvm = GetClassViewModel(caption, gateName, color);

            // Only the first class added receives the shared gate parameter as its Source.
            if (this.ClassesVM.Count == 0)
            {
                mvm.Source = this.GateParameter;
            }

            this.ClassesVM.Add(mvm);
            this.GateList.Add(mvm);
            this.SelectedClassVM = mvm;

            // Runs after the add so the new caption is checked and CanCommit reflects the new
            // class count.
            this.ValidateCaption();
        }

        /// <summary>
        /// クラスを全削除処理。
        /// </summary>
        public override void RemoveAllClass()
        {
            // Takes each class out of the shared GateList before the base method clears the
            // classes themselves.
            foreach (var item in this.ClassesVM)
            {
                this.GateList.Remove(item as AssembleGateInfoViewModelBase);
            }
            base.RemoveAllClass();
        }

        /// <summary>
        /// ゲートリスト取得のデリゲート。
        /// </summary>
        public Func<List<AssembleGateInfoViewModelBase>, GateSettingList> GetGateSettingList { get; set; }

        #region 名前重複チェック
        protected void ValidateCaption()
        {
            // Captions collected from the protocol; each class checks its own caption against this
            // set first.
            HashSet<string> captionSet = ProtocolProvider.GetCaptionList(nameCheckingAnalysisProtocol, false, false, false, false, true);
            foreach (var item in ClassesVM)
            {
                ((MLGateCommonClassViewModel)item).ValidateCaption(captionSet);
            }
            // Then checks captions between the gates in GateList.
            ValidateCaption_GateList();
        }

        protected void ValidateCaption_GateList()
        {
            foreach (var item in ClassesVM)
            {
                var mvm = item as MLGateCommonClassViewModel;

                // Classes already flagged by their own check are skipped, so their error and
                // message stay as set.
                if (!mvm.IsCaptionError)
                {
                    bool isCaptionError = false;
                    string errorMessage = null;

                    // Exact match after trimming on both sides, so " A" and "A " on gates with
                    // different names count as equal; this path sets the flag with a null message.
                    if (this.GateList.Where(gate => gate.Name != mvm.Name).Select(item => item.Caption.Trim()).ToList().Contains(mvm.Caption.Trim()))
                    {
                        isCaptionError = true;
                    }
                    else
                    {
                        foreach (var gate in this.GateList)
                        {
                            if (mvm.Name != gate.Name)
                            {
                                // Case-insensitive in the current culture: "Cell" and "cell" give
                                // Error_SameName_Message.
                                if (mvm.Caption.Trim().Equals(gate.Caption.Trim(),StringComparison.CurrentCultureIgnoreCase))
                                {
                                    isCaptionError = true;
                                    errorMessage = ProtocolProvider.Error_SameName_Message;
                                    break;
                                }
                            }
                        }
                    }

                    mvm.IsCaptionError = isCaptionError;
                    mvm.CaptionErrorMessage = errorMessage;
                }
            }
            var commitAllowed = true;
            foreach (var item in ClassesVM)
            {
                if ((item as MLGateCommonClassViewModel).IsCaptionError)
                {
                    commitAllowed = false;
                    break;
                }
            }

            // An empty class list also disables saving.
            if (ClassesVM.Count == 0)
            {
                commitAllowed = false;
            }

            CanCommit = commitAllowed;
        }
        #endregion

        /// <summary>
        /// Disposes each class view model that implements IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var item in this.ClassesVM)
            {
                if (item is IDisposable)
                {
                    ((IDisposable)item).Dispose();
                }
            }
        }

        public abstract IGateParameter GetParamterForPreview();
    }
}
