/*
 * Holds which features of one detected object are chosen for output, and turns those choices back
 * into model lists. Initialize fills the shape, intensity and texture groups from
 * ProtocolProvider.CalculateFeatureDic, adds per-channel rows for intensity and texture, and adds
 * one row per group function. Each row's starting check state is restored from
 * selectedOutputInfoList by matching name, group function and channel. Every row's ChangeOutput is
 * subscribed to a handler that raises ChangeCheckItem with this view model, and the Clear methods
 * and Dispose remove those subscriptions. GetFeatureInfo, GetOutputFeatureInfo and
 * GetExpressionFeatureInfo read the current check states back out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class OutputFeatureLinkObjectViewModel : ViewModelBase, IDisposable
    {
        #region 扱うデータ
        private string detectName;
        /// <summary>
        /// Setting this pushes the value into every enabled row through SetOutputFeatureFlag. The
        /// setter itself raises no PropertyChanged.
        /// </summary>
        public bool IsObjectAllChecked
        {
            get { return isObjectAllChecked; }
            set
            {
                isObjectAllChecked = value;
                SetOutputFeatureFlag(isObjectAllChecked);
            }
        }

        /// <summary>
        /// Starts true. Assigning the field directly does not change any row.
        /// </summary>
        private bool isObjectAllChecked = true;
        private string detectCaption;
        public string DetectName {
            get { return detectName; }
            set { detectName = value; RaisePropertyChanged("DetectName"); }
        }
        public string DetectCaption {
            get { return detectCaption; }
            set { detectCaption = value; RaisePropertyChanged("DetectCaption"); }
        }

        private List<ITargetNode> linkList;
        public List<ITargetNode> LinkList {
            get { return linkList; }
            set { linkList = value; RaisePropertyChanged("LinkList"); }
        }

        private List<OutputFeatureInfo> selectedOutputInfoList;
        public List<OutputFeatureInfo> SelectedOutputInfoList
        {
            get { return selectedOutputInfoList; }
            set { selectedOutputInfoList = value; RaisePropertyChanged("SelectedOutputInfoList"); }
        }

        /// <summary>
        /// The dictionary is typed by the shape view model, yet it also stores the intensity and
        /// texture view models under their own static keys. ShapeFeatureList, IntensityFeatureList
        /// and TextureFeatureList read them back by these keys. Every Item1 key in
        /// CalculateFeatureDic must be one of these three, or the indexer in Initialize throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, SelectFeatureViewModel_Shape> featureGroupList =
            new Dictionary<string, SelectFeatureViewModel_Shape>()
            {
                { SelectFeatureViewModel_Shape.key, new SelectFeatureViewModel_Shape() },
                { SelectFeatureViewModel_Intensity.key, new SelectFeatureViewModel_Intensity() },
                { SelectFeatureViewModel_Texture.key, new SelectFeatureViewModel_Texture() }
            };
        /// <summary>
        /// The three typed properties read from this dictionary, so the setter also raises change
        /// notifications for them. A replacement must hold all three keys with the matching
        /// subtypes, or the lookups and casts below throw.
        /// </summary>
        public Dictionary<string, SelectFeatureViewModel_Shape> FeatureGroupList
        {
            get { return featureGroupList; }
            set
            {
                featureGroupList = value; RaisePropertyChanged("FeatureGroupList");
                RaisePropertyChanged("ShapeFeatureList");
                RaisePropertyChanged("IntensityFeatureList");
                RaisePropertyChanged("TextureFeatureList");
            }
        }
        public SelectFeatureViewModel_Shape ShapeFeatureList { get { return featureGroupList[SelectFeatureViewModel_Shape.key]; } }
        public SelectFeatureViewModel_Intensity IntensityFeatureList { get { return (SelectFeatureViewModel_Intensity)featureGroupList[SelectFeatureViewModel_Intensity.key]; } }
        public SelectFeatureViewModel_Texture TextureFeatureList { get { return (SelectFeatureViewModel_Texture)featureGroupList[SelectFeatureViewModel_Texture.key]; } }

        /// <summary>
        /// Stays false until Initialize sets it from the first link's relationship. While it is
        /// false, the getters below ignore every group-function row.
        /// </summary>
        private bool isEnableGroupFunction = false; 
        public virtual bool IsEnableGroupFunction
        {
            get { return isEnableGroupFunction; }
            set { isEnableGroupFunction = value; RaisePropertyChanged("IsEnableGroupFunction"); }
        }

        /// <summary>
        /// One row of the group-function list. It carries the function, its check state, and
        /// whether it can be checked.
        /// </summary>
        public class SelectGroupFuncItem : ViewModelBase
        {
            private GroupFunctionType func;
            private bool isOutput;
            private bool isEnableOutput;

            public GroupFunctionType Func
            {
                get { return func; }
                set { func = value; RaisePropertyChanged("Func"); }
            }
            public bool IsOutput
            {
                get { return isOutput; }
                // ChangeOutput fires on every set, even when the value does not change. During the
                // object initializer in InitializeGroupFuncList nothing is subscribed yet, so the
                // restored starting state raises no ChangeCheckItem.
                set { isOutput = value; RaisePropertyChanged("IsOutput"); ChangeOutput(this); } //チェック状態変更イベント
            }
            public bool IsEnableOutput
            {
                get { return isEnableOutput; }
                set { isEnableOutput = value; RaisePropertyChanged("IsEnableOutput"); }
            }

            /// <summary>
            /// The default empty handler means the event can always be invoked without a null
            /// check.
            /// </summary>
            public event Action<SelectGroupFuncItem> ChangeOutput = item => { };
        }

        private ObservableCollection<SelectGroupFuncItem> groupFuncAndOutputList = new ObservableCollection<SelectGroupFuncItem>();
        public ObservableCollection<SelectGroupFuncItem> GroupFuncAndOutputList
        {
            get { return groupFuncAndOutputList; }
            set { groupFuncAndOutputList = value; RaisePropertyChanged("GroupFuncAndOutputList"); }
        }

        //チェック状態変更イベント
        public event Action<OutputFeatureLinkObjectViewModel> ChangeCheckItem = item => { };
        #endregion

        #region 初期化
        /// <summary>
        /// リストを初期化する
        /// </summary>
        public void Initialize(string detectName, string detectCaption, List<ITargetNode> linkList, ChannelSetting chSetting, List<FeatureInfo> selectedFeatureList, List<OutputFeatureInfo> selectedOutputInfoList)
        {
            this.DetectName = detectName;
            this.DetectCaption = detectCaption;
            // The backing fields are set directly, so LinkList and SelectedOutputInfoList raise no
            // change notification here. selectedOutputInfoList must be assigned before the loops
            // below, because GetOutputFeatureInfo reads it.
            this.linkList = linkList;
            this.selectedOutputInfoList = selectedOutputInfoList;

            // Each key is a tuple. Item1 selects the target group, and Item2 controls how
            // InitializeFeatureList resolves several matching channels.
            foreach (var featureData in ProtocolProvider.CalculateFeatureDic)
            {
                InitializeFeatureList(featureGroupList[featureData.Key.Item1], featureData, selectedFeatureList);
            }

            // RAW,POLAR,SHAPE,INTの場合、チャンネル数分表示
            InitializeChList(IntensityFeatureList, chSetting, selectedFeatureList);
            // RAW,POLAR,TEXの場合、チャンネル数+GLCM xドメイン
            InitializeChList(TextureFeatureList, chSetting, selectedFeatureList);

            // リンク先の条件がAnd以外、グループ化の定義の設定
            bool isManyNode = linkList.Count > 0 && linkList.First().Relationship == RelationshipType.OneToMany;
            // Group functions become selectable only when the first link is OneToMany, and an
            // empty linkList gives false. linkList must not be null, because Count is read above.
            InitializeGroupFuncList(isManyNode, ProtocolProvider.CalculateGroupFunctionOfFeatureList, selectedFeatureList);
            // Runs after InitializeChList has rebuilt the texture channel rows.
            TextureFeatureList.InitializeParameter(selectedFeatureList);
        }

        /// <summary>
        /// 選択項目を初期化する
        /// </summary>
        private void InitializeFeatureList(SelectFeatureViewModel_Shape featureListVM, KeyValuePair<Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>> list, List<FeatureInfo> selectedFeatureList)
        {
            // Removing the old rows' handlers before clearing means a second Initialize call does
            // not leave duplicate subscriptions.
            ClearFeatureList(featureListVM);

            foreach (var item in list.Value)
            {
                // Stays false when there is no stored output list or no stored entry matches.
                var IsOutput = false;
                if (selectedOutputInfoList != null && selectedOutputInfoList.Count > 0)
                {
                    // 出力項目一覧を設定
                    foreach (var selectedInfo in selectedFeatureList.Where(f => f.Name == item.Key.ToString()))
                    {
                        // Only selected features with the same name and the same group function as
                        // this template are looked up. The channel comes from each selected entry.
                        if (item.Value.GroupFunction == selectedInfo.GroupFunction)
                        {
                            // チャンネルを取得
                            var ch = selectedInfo.TargetChannel;

                            // 出力項目一覧から現在の特性情報と合致するものを探し
                            var outputInfo = GetOutputFeatureInfo(item.Key.ToString(), item.Value.GroupFunction, ch);
                            if (outputInfo != null)
                            {
                                IsOutput = outputInfo.IsOutput;
                                // When Item2 is false, the first stored match decides the state.
                                // When Item2 is true, scanning continues until some channel is
                                // output. Example: the stored entries are ch1 not output and ch2
                                // output. Item2 false gives false from ch1, while Item2 true goes
                                // on and ends true at ch2.
                                if (!list.Key.Item2 || IsOutput) break;
                            }
                        }
                    }
                }

                // IsEnableOutput is true when any selected feature has this name, whatever its
                // group function or channel. Both flags are set before the subscription below.
                var viewModel = new SelectFeatureItemViewModel
                {
                    Parent = featureListVM,
                    TemplateFeatureInfo = item.Value,
                    IsEnableOutput = selectedFeatureList.Any(val => val.Name != null && val.Name == item.Key.ToString()),
                    IsOutput = IsOutput
                };
                viewModel.ChangeOutput += SelectFeatureItemViewModel_ChangeOutput; //選択状態変更イベント登録

                featureListVM.FeatureList.Add(viewModel);
            }
        }


        /// <summary>
        /// 選択項目をクリアする
        /// </summary>
        private void ClearFeatureList(SelectFeatureViewModel_Shape featureListVM)
        {
            //選択状態変更イベントを解除
            foreach (var VM in featureListVM.FeatureList)
            {
                VM.ChangeOutput -= SelectFeatureItemViewModel_ChangeOutput;
            }

            featureListVM.FeatureList.Clear();
        }


        //個々の出力特性の選択状態が変更されたときのイベント
        private void SelectFeatureItemViewModel_ChangeOutput(SelectFeatureItemViewModel obj)
        {
            ChangeCheckItem(this);
        }

        /// <summary>
        /// Maps each selected feature to its stored output entry and drops features that have no
        /// match, so the result can be shorter than the input.
        /// </summary>
        private List<OutputFeatureInfo> GetOutputFeatureInfoList(List<FeatureInfo> selectedFeatureList)
        {
            List<OutputFeatureInfo> outputList = new List<OutputFeatureInfo>();
            foreach (FeatureInfo featureInfo in selectedFeatureList)
            {
                OutputFeatureInfo outputInfo = new OutputFeatureInfo();
                outputInfo = GetOutputFeatureInfo(featureInfo.Name, featureInfo.GroupFunction, featureInfo.TargetChannel);
                if (outputInfo != null)
                {
                    outputList.Add(outputInfo);
                }
            }

            return outputList;
        }

        /// <summary>
        /// Returns null when there is no stored list or nothing matches. A null name and an empty
        /// name count as equal. A null group function or channel matches only null. SingleOrDefault
        /// throws InvalidOperationException if two stored entries share the same name, group
        /// function and channel.
        /// </summary>
        private OutputFeatureInfo GetOutputFeatureInfo(string name, GroupFunctionType? groupFunc, int? targetCh)
        {
            OutputFeatureInfo outputInfo = null;
            if (selectedOutputInfoList != null && selectedOutputInfoList.Count > 0)
            {
                outputInfo = selectedOutputInfoList.Where(val =>
                {
                    if (val.Name == name
                        || ((val.Name == null || val.Name == "") && (name == null || name == ""))
                    )
                    {
                        if (val.GroupFunction == groupFunc) return val.TargetChannel == targetCh;
                    }
                    return false;
                }).SingleOrDefault();
            }

            return outputInfo;
        }

        /// <summary>
        /// チャンネル一覧を初期化する
        /// </summary>
        private void InitializeChList(SelectFeatureViewModel_Intensity featureListVM, ChannelSetting chSetting,
            List<FeatureInfo> selectedFeatureList)
        {
            ClearChannelList(featureListVM);

            // Only the features returned by the group's GetContainsFeatureList drive this group's
            // channel rows.
            var selectedForContains = featureListVM.GetContainsFeatureList(selectedFeatureList);
            var tempOutputInfoList = GetOutputFeatureInfoList(selectedForContains);

            var containsList = new Dictionary<int, bool>();
            foreach (var info in tempOutputInfoList)
            {
                // Value throws if a matched stored entry has no channel, so entries for these
                // groups must carry a TargetChannel.
                int ch = info.TargetChannel.Value;
                if (!containsList.ContainsKey(ch))
                {
                    containsList.Add(ch, false);
                }

                // A channel counts as output if any matched entry on it is output. Example: two
                // entries on channel 2, one false and one true, give true.
                containsList[ch] = containsList[ch] || info.IsOutput;
            }

            // チャンネル情報を基に「CH1」～を追加
            foreach (var ch in chSetting)
            {
                var chViewModel = new SelectFeatureViewModel_Intensity.SelectChItem
                {
                    Ch = ch.Number,
                    IsOutput = containsList.ContainsKey(ch.Number) ? containsList[ch.Number] : false,
                    IsEnableOutput = selectedForContains.Any(val => val.TargetChannel.HasValue && val.TargetChannel.Value == ch.Number)
                };
                // Subscribing after the initializer keeps the restored state from raising
                // ChangeCheckItem.
                chViewModel.ChangeOutput += SelectChItem_ChangeOutput; //選択状態変更イベント

                featureListVM.ChAndOutputList.Add(chViewModel);
            }
        }


        /// <summary>
        /// チャンネル一覧をクリアする
        /// </summary>
        private void ClearChannelList(SelectFeatureViewModel_Intensity featureListVM)
        {
            //選択状態変更イベントを解除
            foreach (var VM in featureListVM.ChAndOutputList)
            {
                VM.ChangeOutput -= SelectChItem_ChangeOutput;
            }

            featureListVM.ChAndOutputList.Clear();
        }


        //個々のチャンネルの選択状態が変更されたときのイベント
        private void SelectChItem_ChangeOutput(SelectFeatureViewModel_Intensity.SelectChItem obj)
        {
            ChangeCheckItem(this);
        }

        /// <summary>
        /// グループ化の項目を初期化する
        /// </summary>
        private void InitializeGroupFuncList(bool isManyNode, List<GroupFunctionType> funcList, List<FeatureInfo> selectedFeatureList)
        {
            ClearGroupFuncList();
            // Set before the rows are built. The getters read this flag to decide whether these
            // rows count at all.
            IsEnableGroupFunction = isManyNode;

            List<OutputFeatureInfo> tempOutputInfoList = GetOutputFeatureInfoList(selectedFeatureList);
            var containsList = new Dictionary<GroupFunctionType, bool>();
            foreach (var info in tempOutputInfoList)
            {
                // Entries without a group function have no row to affect, so they are skipped.
                if (info.GroupFunction == null) continue;

                GroupFunctionType group = (GroupFunctionType)info.GroupFunction;
                if (!containsList.ContainsKey(group)) {
                    containsList.Add(group, false);
                }

                // As with channels, a function counts as output if any stored entry using it is
                // output.
                containsList[group] = containsList[group] || info.IsOutput;
            }

            //特性一覧を基に追加
            foreach (var func in funcList)
            {
                // Adds one row per function in funcList. A function is enabled only if some
                // selected feature uses it, and it starts checked only if a stored entry for it is
                // output.
                SelectGroupFuncItem viewModel = new SelectGroupFuncItem
                {
                    Func = func,
                    IsOutput = containsList.ContainsKey(func) ? containsList[func] : false,
                    IsEnableOutput = selectedFeatureList.Any(val => val.GroupFunction != null && val.GroupFunction == func)
                };
                viewModel.ChangeOutput += SelectGroupFuncItem_ChangeOutput;

                GroupFuncAndOutputList.Add(viewModel);
            }
        }

        /// <summary>
        /// グループ化項目をクリアする
        /// </summary>
        private void ClearGroupFuncList()
        {
            //選択状態変更イベントを解除
            foreach (var viewModel in GroupFuncAndOutputList)
            {
                viewModel.ChangeOutput -= SelectGroupFuncItem_ChangeOutput;
            }

            GroupFuncAndOutputList.Clear();
        }

        //グループ化の定義の選択状態が変更されたときのイベント
        private void SelectGroupFuncItem_ChangeOutput(SelectGroupFuncItem obj)
        {
            ChangeCheckItem(this);
        }
        #endregion

        #region 出力情報設定
        /// <summary>
        /// 出力フラグを設定する
        /// </summary>
        public void SetOutputFeatureFlag(bool isOutput)
        {
            // Only enabled rows change. Intensity and texture feature rows are reached through
            // FeatureGroupList, and their channel rows are handled separately below. Each change
            // to a group-function row raises ChangeCheckItem through its subscription, so one call
            // can raise it many times.
            foreach (var featureGroup in FeatureGroupList)
            {
                foreach (var item in featureGroup.Value.FeatureList)
                {
                    if (item.IsEnableOutput) item.IsOutput = isOutput;
                }
            }
            foreach (var item in IntensityFeatureList.ChAndOutputList)
            {
                if (item.IsEnableOutput) item.IsOutput = isOutput;
            }
            foreach (var item in TextureFeatureList.ChAndOutputList)
            {
                if (item.IsEnableOutput) item.IsOutput = isOutput;
            }
            // Group-function rows are set here even while IsEnableGroupFunction is false, as long
            // as the row itself is enabled.
            foreach (var item in GroupFuncAndOutputList)
            {
                if (item.IsEnableOutput) item.IsOutput = isOutput;
            }
        }

        /// <summary>
        /// Builds the feature list to compute. It uses only the checked group functions, and none
        /// at all when grouping is disabled.
        /// </summary>
        public List<FeatureInfo> GetFeatureInfo()
        {
            List<FeatureInfo> featureInfo = new List<FeatureInfo>();

            var funcList = isEnableGroupFunction
                ? groupFuncAndOutputList.Where(func => func.IsOutput).Select(func => func.Func).ToList()
                : new List<GroupFunctionType>();

            // Count is not tied to any feature, so it is added first as a stand-alone Int32 entry
            // with an empty caption.
            if (funcList.Contains(GroupFunctionType.Count))
            {
                var outputCount = new FeatureInfo()
                {
                    TargetObjectName = DetectName,
                    GroupFunction = GroupFunctionType.Count, // 個数固定なのでDictionaryのkeyにはない
                    DataType = typeof(Int32).FullName,
                    Caption = ""
                };
                featureInfo.Add(outputCount);
            }

            foreach (KeyValuePair<string, SelectFeatureViewModel_Shape> group in featureGroupList)
            {
                featureInfo.AddRange(group.Value.GetFeatureInfo(DetectName, funcList, true, false));
            }

            return featureInfo;
        }
        /// <summary>
        /// Unlike GetFeatureInfo, this uses every enabled group function, checked or not. That way
        /// an output entry is written for every available function, carrying its current state.
        /// </summary>
        public List<OutputFeatureInfo> GetOutputFeatureInfo()
        {
            List<OutputFeatureInfo> outputList = new List<OutputFeatureInfo>();

            var funcList = isEnableGroupFunction
                                     ? groupFuncAndOutputList.Where(func => func.IsEnableOutput).ToList()
                                     : new List<SelectGroupFuncItem>();
            var funcTypeList = funcList.Select(item => item.Func).ToList();

            if (funcTypeList.Contains(GroupFunctionType.Count))
            {
                // Contains was checked first, so Single finds the Count row. It throws if two rows
                // are both Count.
                SelectGroupFuncItem countItem = funcList.Single(item => item.Func == GroupFunctionType.Count);
                var outputCount = new OutputFeatureInfo()
                {
                    TargetObjectName = DetectName,
                    GroupFunction = GroupFunctionType.Count, // 個数固定なのでDictionaryのkeyにはない
                    IsOutput = countItem.IsOutput
                };
                outputList.Add(outputCount);
            }

            foreach (KeyValuePair<string, SelectFeatureViewModel_Shape> group in featureGroupList)
            {
                // featureList and outputGroup come from the same group with different flags. An
                // entry counts as output only if it also appears in outputGroup.
                var featureList = group.Value.GetFeatureInfo(DetectName, funcTypeList, false, true);
                var outputGroup = group.Value.GetFeatureInfo(DetectName, funcTypeList, true, true);
                foreach (FeatureInfo info in featureList)
                {
                    // SingleOrDefault returns null when no row has this function, for example for
                    // an ungrouped feature. It throws if two rows share the function.
                    SelectGroupFuncItem viewModel = funcList.SingleOrDefault(func => {
                        return func.Func == info.GroupFunction;
                    });
                    FeatureInfo outputInfo = outputGroup.Find(output =>
                        output.FeatureType == info.FeatureType && output.Name == info.Name &&
                        output.GroupFunction == info.GroupFunction && output.TargetChannel == info.TargetChannel);
                    // When the entry is in outputGroup, IsOutput follows the matching function row
                    // and falls back to true when there is no row. Example: a checked feature
                    // under an unchecked function row gives false, while the same feature with no
                    // function gives true.
                    OutputFeatureInfo outputFeatureInfo = new OutputFeatureInfo
                    {
                        TargetObjectName = info.TargetObjectName,
                        Name = info.Name,
                        GroupFunction = info.GroupFunction,
                        TargetChannel = info.TargetChannel,
                        IsOutput = outputInfo != null ? viewModel?.IsOutput ?? true : false,
                    };
                    outputList.Add(outputFeatureInfo);
                }
            }

            return outputList;
        }
        #endregion

        /// <summary>
        /// The first element is an unchanged clone of baseInfo. One more clone is added per checked
        /// function other than Count. Example: with Count and two other functions checked, the
        /// result has three entries.
        /// </summary>
        public List<ExpressionFeatureInfo> GetExpressionFeatureInfo(ExpressionFeatureInfo baseInfo)
        {
            List<ExpressionFeatureInfo> expList = new List<ExpressionFeatureInfo> { baseInfo.Clone() as ExpressionFeatureInfo };

            // The checked rows are read lazily, when the foreach below runs.
            var funcList = isEnableGroupFunction
                ? groupFuncAndOutputList.Where(func => func.IsOutput && func.Func != GroupFunctionType.Count) // Count以外
                                         .Select(func => func.Func)
                : new List<GroupFunctionType>();

            foreach (var func in funcList)
            {
                // Each function gets its own clone, so changing GroupFunction leaves baseInfo and
                // the other entries alone.
                ExpressionFeatureInfo info = baseInfo.Clone() as ExpressionFeatureInfo;
                info.GroupFunction = func;
                expList.Add(info);
            }

            return expList;
        }

        public void ChangeGroupFuncCheck(bool value)
        {
            // Does nothing while grouping is disabled. Otherwise every row is set, and each set
            // raises ChangeCheckItem.
            if (isEnableGroupFunction)
            {
                foreach (var viewModel in groupFuncAndOutputList)
                {
                    viewModel.IsOutput = value;
                }
            }
        }

        /// <summary>
        /// Unsubscribes this view model's handlers from every row and empties all row lists.
        /// Subscribers to ChangeCheckItem are left in place.
        /// </summary>
        public void Dispose()
        {
            //イベントの登録を解除

            foreach (var featureGroup in featureGroupList)
            {
                ClearFeatureList(featureGroup.Value);
            }

            ClearChannelList(IntensityFeatureList);
            ClearChannelList(TextureFeatureList);
            ClearGroupFuncList();
        }
    }
}
