/*
 * Lets the user pick features for one object-link setting and manage user expression features,
 * while keeping a live preview of the output tables those choices produce. Initialize must run
 * first: it groups the link settings into one feature tree per target object, loads the stored
 * ungrouped expressions, then builds the preview tables and the error state. Each later change
 * goes through the same path: a feature check changed in a tree, or an expression added, edited or
 * removed. It builds a fresh FeatureSetting from the trees and expressions and writes it into the
 * shared templateProtocol. It then refreshes the preview tables and recomputes HasError, which is
 * also passed to the owner through CheckErrorAct. Dispose detaches from the trees that Initialize
 * subscribed to.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FeatureTreeViewModel : ViewModelBase, IDisposable
    {
        //テクスチャに関しては何式までという制限がないためここでは使わないようにする
        private const int Max_User_Expression_Count = 50;
        public const int Max_Feature_Count = 1000;

        /// <summary>
        /// Shared scratch protocol. Every table rebuild replaces its FeatureSettingList with the
        /// current composed setting, so it must be set before InitResultTable runs.
        /// </summary>
        private AnalysisProtocol templateProtocol;
        private ObservableCollection<FeatureLinkObjectViewModel> linkObjectList = new ObservableCollection<FeatureLinkObjectViewModel>();
        private ObservableCollection<ExpressionFeatureInfoViewModel> expressionList = new ObservableCollection<ExpressionFeatureInfoViewModel>();
        private ObservableCollection<PreviewFeatureTableViewModel> resultTableList = new ObservableCollection<PreviewFeatureTableViewModel>();
        /// <summary>
        /// Built once in Initialize from the link setting and handed to every preview table view
        /// model.
        /// </summary>
        private Dictionary<string, string> linkNameToCaptionDic;
        private FeatureSetting source;
        private ObjectLinkSetting linkSetting;
        private bool hasError;
        private FeatureLinkObjectViewModel selectedLinkObject;
        private ExpressionFeatureInfoViewModel selectedExpression;
        private Func<Tuple<string, string>> getNewExpressionNameAndCaptionFunc;
        private Func<ExpressionFeatureInfo, Tuple<bool, string>> validateUserExpressionCaptionFunc;
        /// <summary>
        /// Invoked with no null check by CheckError, which Initialize reaches, so it must be
        /// non-null by then.
        /// </summary>
        private Action checkErrorAct;
        private PreviewFeatureTableViewModel selectedResultTable;


        public FeatureSetting Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }
        public ObjectLinkSetting LinkSetting
        {
            get
            {
                return this.linkSetting;
            }
            set
            {
                this.linkSetting = value;
                this.RaisePropertyChanged("LinkSetting");
                // TreeName is derived from linkSetting, so it must be re-announced whenever the
                // link setting changes.
                this.RaisePropertyChanged("TreeName");
            }
        }
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
            set
            {
                this.hasError = value;
                this.RaisePropertyChanged("HasError");
                // HasError is set from IsEnableFeatureAdd in CheckError, so both bindings are
                // refreshed together.
                this.RaisePropertyChanged("IsEnableFeatureAdd");
            }
        }

        public string TreeName
        {
            get
            {
                // Returns null instead of throwing while no link setting has been assigned.
                if (this.linkSetting == null)
                {
                    return null;
                }
                return this.linkSetting.Caption;
            }
        }
        public ObservableCollection<FeatureLinkObjectViewModel> LinkObjectList
        {
            get
            {
                return this.linkObjectList;
            }
            set
            {
                this.linkObjectList = value;
                this.RaisePropertyChanged("LinkObjectList");
            }
        }
        public FeatureLinkObjectViewModel SelectedLinkObject
        {
            get
            {
                return this.selectedLinkObject;
            }
            set
            {
                this.selectedLinkObject = value;
                this.RaisePropertyChanged("SelectedLinkObject");
            }
        }
        public ObservableCollection<ExpressionFeatureInfoViewModel> ExpressionList
        {
            get
            {
                return this.expressionList;
            }
            set
            {
                this.expressionList = value;
                this.RaisePropertyChanged("ExpressionList");
                // The add limit depends on the list's count, so replacing the list refreshes that
                // state too.
                this.RaisePropertyChanged("IsEnableExpressionAdd");
            }
        }
        public ExpressionFeatureInfoViewModel SelectedExpression
        {
            get
            {
                return this.selectedExpression;
            }
            set
            {
                this.selectedExpression = value;
                this.RaisePropertyChanged("SelectedExpression");
                // Edit and remove depend only on whether an expression is selected.
                this.RaisePropertyChanged("IsEnableExpressionEdit");
                this.RaisePropertyChanged("IsEnableExpressionRemove");
            }
        }
        public Func<Tuple<string, string>> GetNewExpressionNameAndCaptionFunc
        {
            get
            {
                return this.getNewExpressionNameAndCaptionFunc;
            }
            set
            {
                this.getNewExpressionNameAndCaptionFunc = value;
                this.RaisePropertyChanged("GetNewExpressionNameAndCaptionFunc");
            }
        }
        public Func<ExpressionFeatureInfo, Tuple<bool, string>> ValidateUserExpressionCaptionFunc
        {
            get
            {
                return this.validateUserExpressionCaptionFunc;
            }
            set
            {
                this.validateUserExpressionCaptionFunc = value;
                this.RaisePropertyChanged("ValidateUserExpressionCaptionFunc");
            }
        }
        public Action CheckErrorAct
        {
            get
            {
                return this.checkErrorAct;
            }
            set
            {
                this.checkErrorAct = value;
                this.RaisePropertyChanged("CheckErrorAct");
            }
        }
        public ObservableCollection<PreviewFeatureTableViewModel> ResultTableList
        {
            get
            {
                return this.resultTableList;
            }
            set
            {
                this.resultTableList = value;
                this.RaisePropertyChanged("ResultTableList");
            }
        }
        public PreviewFeatureTableViewModel SelectedResultTable
        {
            get
            {
                return this.selectedResultTable;
            }
            set
            {
                this.selectedResultTable = value;
                this.RaisePropertyChanged("SelectedResultTable");
            }
        }


        public bool IsEnableExpressionAdd
        {
            get
            {
                if (this.ExpressionList == null)
                {
                    return false;
                }
                // Example: with 49 expressions this is 50 > 49, which is true; at 50 it becomes
                // false.
                return Max_User_Expression_Count > this.ExpressionList.Count;
            }
        }
        public bool IsEnableExpressionEdit
        {
            get
            {
                return this.selectedExpression != null;
            }
        }
        public bool IsEnableExpressionRemove
        {
            get
            {
                return this.selectedExpression != null;
            }
        }
        public bool IsEnableFeatureAdd
        {
            get
            {
                if (this.ResultTableList == null) return false;
                // An empty table list also yields true; only a table reporting HasError disables
                // adding.
                return !this.ResultTableList.Any(item => item.HasError);
            }
        }


        /// <summary>
        /// The callbacks are stored before anything runs, because the later CheckError calls invoke
        /// checkErrorAct.
        /// </summary>
        public void Initialize(FeatureSetting setting, ObjectLinkSetting linkSetting, AnalysisProtocol template, ChannelSetting chSetting, Dictionary<string, string> detectNameToCaptionDic, Func<Tuple<string, string>> getNewExpressionNameAndCaptionFunc, Func<ExpressionFeatureInfo, Tuple<bool, string>> validateUserExpressionCaptionFunc, Action checkErrorAct)
        {
            this.Source = setting;
            this.LinkSetting = linkSetting;
            this.GetNewExpressionNameAndCaptionFunc = getNewExpressionNameAndCaptionFunc;
            this.ValidateUserExpressionCaptionFunc = validateUserExpressionCaptionFunc;
            this.CheckErrorAct = checkErrorAct;
            this.templateProtocol = template;
            this.linkNameToCaptionDic = ProtocolProvider.GetLinkNameToCaptionDic(linkSetting);

            // Groups the root and sub link settings by target node. For example, a root on A with
            // subs on A and B gives A mapped to [root, sub1] and B mapped to [sub2]; each key
            // becomes one tree.
            var linkNameToRegion = new Dictionary<string, List<ITargetNode>>();
            linkNameToRegion.Add(linkSetting.RootLinkSetting.TrgetNode, new List<ITargetNode>() { linkSetting.RootLinkSetting });
            foreach (var subLinkSetting in linkSetting.SubLinkSettingList)
            {
                if (!linkNameToRegion.ContainsKey(subLinkSetting.TrgetNode))
                {
                    linkNameToRegion.Add(subLinkSetting.TrgetNode, new List<ITargetNode>());
                }
                linkNameToRegion[subLinkSetting.TrgetNode].Add(subLinkSetting);
            }
            foreach (var keyVal in linkNameToRegion)
            {
                // Each tree receives only the stored features whose TargetObjectName equals its
                // node key.
                var featureInfoList = setting.FeatureInfoList.Where(item => item.TargetObjectName == keyVal.Key).ToList();
                var tree = new FeatureLinkObjectViewModel();
                // Every target node must be a key in detectNameToCaptionDic, or the indexer throws
                // KeyNotFoundException.
                tree.Initialize(keyVal.Key, detectNameToCaptionDic[keyVal.Key], keyVal.Value, chSetting, featureInfoList);
                // Detached in Dispose. Each check change in a tree rebuilds the preview tables.
                tree.ChangeCheckItem += this.SelectFeatureChange_ChangeCheckItem;
                this.linkObjectList.Add(tree);
            }
            this.SelectedLinkObject = this.linkObjectList.FirstOrDefault();

            var tableList = ProtocolProvider.GetObjectTables(linkSetting, template.ImagingAnalysisProtocol.ObjectDetectSettingList);
            // The link setting's own table is the fallback for expressions whose target has no
            // table. SingleOrDefault throws if two tables share that source name.
            var defaultTable = tableList.SingleOrDefault(item => item.SourceName == linkSetting.Name);
            foreach (var expression in setting.ExpressionFeatureInfoList)
            {
                // Only expressions without a group function are listed for editing; the others are
                // not loaded into ExpressionList.
                if (expression.GroupFunction == null)
                {
                    var source = tableList.SingleOrDefault(item => item.SourceName == expression.TargetObjectName);
                    var table = source != null ? source : defaultTable;
                    var vm = new ExpressionFeatureInfoViewModel { Source = expression, TableIndex = tableList.IndexOf(table), Table = table };
                    // Stored expressions are appended in their saved order rather than through
                    // InsertSelectedExpression.
                    this.ExpressionList.Add(vm);
                }
            }
            // The tables are built only after the trees and expressions exist, because
            // InitResultTable composes its setting from both.
            this.InitResultTable();
            this.UpdateIsEnableOutput();
            this.CheckError();
            this.RaisePropertyChanged("IsEnableFeatureAdd");
        }

        /// <summary>
        /// Discards all preview tables and builds new ones from the current composed setting, then
        /// selects the first table, or null when none exist.
        /// </summary>
        private void InitResultTable()
        {
            // テーブル一覧を取得する関係でprotocolを作っている
            var featureSetting = this.GetFeatureSetting();
            // Replacing the template's feature list lets GetObjectTables see the current
            // selections instead of the stored ones.
            this.templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Clear();
            this.templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Add(featureSetting);
            this.ResultTableList.Clear();
            foreach (var keyVal in ProtocolProvider.GetObjectTables(this.templateProtocol))
            {
                var vm = new PreviewFeatureTableViewModel();
                vm.Initialize(keyVal.Key, keyVal.Value, this.linkNameToCaptionDic);
                this.ResultTableList.Add(vm);
            }
            this.SelectedResultTable = this.ResultTableList.FirstOrDefault();
            this.CheckError();
            this.RaisePropertyChanged("IsEnableFeatureAdd");
        }

        /// <summary>
        /// Unlike InitResultTable, keeps the existing table view models and their selection and
        /// only refreshes their feature lists. A generated table with no view model of the same
        /// name is not added.
        /// </summary>
        private void UpdateResultTable()
        {
            // テーブル一覧を取得する関係でprotocolを作っている
            var featureSetting = this.GetFeatureSetting();
            this.templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Clear();
            this.templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Add(featureSetting);
            foreach (var item in ProtocolProvider.GetObjectTables(this.templateProtocol))
            {
                // Tables are matched by Table.Name; SingleOrDefault throws if two view models
                // share a name.
                var vm = this.ResultTableList.SingleOrDefault(val => val.Table.Name == item.Key.Name);
                if (vm != null)
                {
                    vm.InitializeFeatureList(item.Key, item.Value, this.linkNameToCaptionDic);
                }
            }
            this.CheckError();
            this.RaisePropertyChanged("IsEnableFeatureAdd");
        }

        /// <summary>
        /// Requires SelectedLinkObject and GetNewExpressionNameAndCaptionFunc to be set. Item1 of
        /// the returned tuple becomes the name and Item2 the caption.
        /// </summary>
        public void ShowAddExpressionWindow(Window owner, ExpressionEditorWindowViewModel.FeatureSelectMode mode)
        {
            var nameAndCaption = this.getNewExpressionNameAndCaptionFunc.Invoke();
            // The new expression targets the selected object when that object allows group
            // functions, and the root link otherwise.
            var targetName = this.selectedLinkObject.IsEnableGroupFunction
                ? this.selectedLinkObject.DetectName
                : this.linkSetting.RootLinkSetting.Name;
            var newExpression = new ExpressionFeatureInfo()
            {
                Name = nameAndCaption.Item1,
                Caption = nameAndCaption.Item2,
                TargetObjectName = targetName,
                Expression = "",
                ExpressionCaption = "",
            };
            var vm = new ExpressionEditorWindowViewModel();
            // The live resultTableList is passed in. The false argument here and true in
            // ShowEditExpressionWindow is the only difference between add and edit setup.
            vm.Initialize(newExpression, this.linkSetting, this.resultTableList, this.validateUserExpressionCaptionFunc, false, mode);
            var window = new ExpressionEditor()
            {
                Owner = owner,
                DataContext = vm,
            };
            var result = window.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true commits; false or null
            // leaves the list unchanged.
            if (result == true)
            {
                var tabile = this.GetTableIndex(vm);
                var expressionVm = new ExpressionFeatureInfoViewModel()
                {
                    Source = vm.Source,
                    TableIndex = tabile,
                    Table = vm.SelectedTable.Source
                };
                // The new entry is placed by table position rather than appended at the end.
                this.InsertSelectedExpression(expressionVm);
                this.UpdateResultTable();
                this.UpdateIsEnableOutput();
            }
            // Raised even on cancel; the list count decides the value.
            this.RaisePropertyChanged("IsEnableExpressionAdd");
        }

        public void ShowEditExpressionWindow(Window owner, ExpressionEditorWindowViewModel.FeatureSelectMode mode)
        {
            if (this.SelectedExpression == null) return;
            var vm = new ExpressionEditorWindowViewModel();
            // The editor works on a clone, so cancelling leaves the selected expression untouched.
            var source = this.SelectedExpression.Source.Clone() as ExpressionFeatureInfo;
            vm.Initialize(source, this.linkSetting, this.resultTableList, this.validateUserExpressionCaptionFunc, true, mode);
            var window = new ExpressionEditor()
            {
                Owner = owner,
                DataContext = vm,
            };
            var result = window.ShowDialog();
            if (result == true)
            {
                var newIndex = this.GetTableIndex(vm);
                var isChangeIndex = this.SelectedExpression.TableIndex != newIndex;
                this.SelectedExpression.Source = vm.Source;
                this.SelectedExpression.TableIndex = newIndex;
                this.SelectedExpression.Table = vm.SelectedTable.Source;
                // A changed table position breaks the list's ordering by TableIndex. The entry is
                // therefore removed, re-inserted at its new place, and selected again.
                if (isChangeIndex)
                {
                    var item = this.SelectedExpression;
                    this.ExpressionList.Remove(this.SelectedExpression);
                    this.InsertSelectedExpression(item);
                    this.SelectedExpression = item;
                }
                this.UpdateResultTable();
                this.UpdateIsEnableOutput();
            }
        }

        public void RemoveExpression()
        {
            // The next selection is the item that moves into the removed slot, or the new last
            // item. For example, removing index 2 of three selects index 1.
            var index = this.ExpressionList.IndexOf(this.SelectedExpression);
            this.ExpressionList.Remove(this.SelectedExpression);
            if (this.expressionList.Count > 0)
            {
                this.SelectedExpression = index < this.expressionList.Count ? this.expressionList[index] : this.expressionList[this.expressionList.Count - 1];
            }
            this.UpdateResultTable();
            this.UpdateIsEnableOutput();
            this.RaisePropertyChanged("IsEnableExpressionAdd");
        }

        /// <summary>
        /// Returns the position of the preview table equal to the editor's chosen table, or 0 when
        /// none matches, so an unmatched expression sorts with the first table.
        /// </summary>
        private int GetTableIndex(ExpressionEditorWindowViewModel vm)
        {
            var tableIndex = 0;
            for (var i = 0; i < this.resultTableList.Count; i++)
            {
                if (this.resultTableList[i].Table.Equals(vm.SelectedTable.Source))
                {
                    tableIndex = i;
                    break;
                }
            }
            return tableIndex;
        }

        /// <summary>
        /// Inserts before the first entry with a larger TableIndex, so equal indices keep insertion
        /// order. Example: indices [0,1,1,3] plus a new 1 puts it at position 3, ahead of the 3.
        /// </summary>
        private void InsertSelectedExpression(ExpressionFeatureInfoViewModel vm)
        {
            var isAdd = false;
            var index = 0;
            for (var i = 0; i < this.expressionList.Count; i++)
            {
                if (this.expressionList[i].TableIndex > vm.TableIndex)
                {
                    isAdd = true;
                    this.expressionList.Insert(index, vm);
                    break;
                }
                index++;
            }
            if (!isAdd)
            {
                this.expressionList.Add(vm);
            }
        }

        /// <summary>
        /// Collects, for each tree, the features that the expressions reference and passes that set
        /// to the tree so it can update its output state.
        /// </summary>
        private void UpdateIsEnableOutput()
        {
            var linkNameToDetectNameDic = this.linkSetting.GetLinkNameToDetectNameDic();
            var detectNameToFeatureDic = new Dictionary<string, HashSet<FeatureInfo>>();
            foreach (var item in this.linkObjectList)
            {
                detectNameToFeatureDic.Add(item.DetectName, new HashSet<FeatureInfo>());
            }
            foreach (var expressionFeature in this.ExpressionList)
            {
                foreach (var featureInfo in expressionFeature.Source.FeatureInfoList)
                {
                    // Entries with neither a feature type nor a group function are skipped and
                    // never counted as referenced.
                    if (featureInfo.FeatureType == null && featureInfo.GroupFunction == null)
                    {
                        continue;
                    }
                    // Link names are translated to their detect name; any other name is assumed to
                    // already be a detect name.
                    var detectName = linkNameToDetectNameDic.ContainsKey(featureInfo.TargetObjectName)
                        ? linkNameToDetectNameDic[featureInfo.TargetObjectName]
                        : featureInfo.TargetObjectName;
                    // Throws KeyNotFoundException if the resolved name matches no tree's
                    // DetectName.
                    detectNameToFeatureDic[detectName].Add(featureInfo);
                }
            }
            foreach (var item in this.linkObjectList)
            {
                item.UpdateIsEnableOutput(detectNameToFeatureDic[item.DetectName]);
            }
        }

        public FeatureSetting GetFeatureSetting()
        {
            // Works on a clone, so the stored source setting is never modified by previews.
            var setting = this.source.Clone() as FeatureSetting;
            this.SetFeatureSetting(setting);
            return setting;
        }
        /// <summary>
        /// Overwrites both lists of the given setting from the current trees and expressions.
        /// </summary>
        public void SetFeatureSetting(FeatureSetting setting)
        {
            setting.FeatureInfoList.Clear();
            foreach (var item in this.linkObjectList)
            {
                setting.FeatureInfoList.AddRange(item.GetFeatureInfo());
            }
            setting.ExpressionFeatureInfoList.Clear();
            foreach (var item in this.linkObjectList)
            {
                // Expressions are written tree by tree in list order. An expression whose
                // TargetObjectName equals no tree's DetectName is not written.
                foreach (var expressionSource in this.ExpressionList.Where(exVM => exVM.Source.TargetObjectName == item.DetectName))
                {
                    // AddRange is used because the tree may turn a single expression into several
                    // entries.
                    setting.ExpressionFeatureInfoList.AddRange(item.GetExpressionFeatureInfo(expressionSource.Source));
                }
            }
        }

        /// <summary>
        /// Any feature check change in a tree rebuilds the preview feature lists.
        /// </summary>
        private void SelectFeatureChange_ChangeCheckItem(FeatureLinkObjectViewModel obj)
        {
            this.UpdateResultTable();
        }

        public void ShowTexturePreviewWindow(Window owner)
        {
            var vm = new TexturePreviewWindowViewModel();
            // Requires a selected link object; its current mask size seeds the preview.
            vm.Initialize(this.linkSetting, this.selectedLinkObject.DetectName, this.selectedLinkObject.TextureFeatureList.MaskSize);
            var window = new TexturePreviewWindow()
            {
                Owner = owner,
                DataContext = vm
            };
            var result = window.ShowDialog();
            var isOk = result == true;
            // Called whether the dialog was accepted or cancelled, before the outcome is applied.
            vm.ResetFeatureSettingList();
            if (isOk)
            {
                var tree = this.LinkObjectList.SingleOrDefault(item => item.DetectName == vm.SelectedRegion.Key);
                // Falls back to the selected tree when the chosen region's key matches no tree.
                if (tree == null) tree = this.selectedLinkObject;
                tree.TextureFeatureList.MaskSize = vm.MaskSize;
            }
            // The preview view model is disposed on both paths once its values have been read.
            vm.Dispose();
        }
        /// <summary>
        /// Setting HasError raises its own notification and refreshes IsEnableFeatureAdd before the
        /// owner callback runs.
        /// </summary>
        private void CheckError()
        {
            this.HasError = !this.IsEnableFeatureAdd;
            this.CheckErrorAct();
        }

        /// <summary>
        /// Unsubscribes and disposes every tree, but leaves LinkObjectList populated.
        /// </summary>
        public void Dispose()
        {
            foreach (var treeVM in this.linkObjectList)
            {
                treeVM.ChangeCheckItem -= this.SelectFeatureChange_ChangeCheckItem;
                treeVM.Dispose();
            }
        }
    }
}
