/*
 * Builds and maintains a checkable tree of output features for one object-link setting, plus
 * preview tables of the resulting columns. Initialize groups the link's root and sub nodes by
 * target object, creates one link-object view model per target and one expression view model per
 * expression without a group function, and subscribes to their check changes. Every check change
 * rebuilds a feature setting from the current choices, writes it as the only entry of the template
 * protocol's feature list, and refreshes the preview tables. Initialize must run first, because
 * the other methods read the settings, the template and the caption dictionary it stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class OutputFeatureTreeViewModel : ViewModelBase, IDisposable
    {
        ObservableCollection<OutputFeatureLinkObjectViewModel> linkObjectList = new ObservableCollection<OutputFeatureLinkObjectViewModel>();
        ObservableCollection<OutputExpressionFeatureInfoViewModel> expressionList = new ObservableCollection<OutputExpressionFeatureInfoViewModel>();
        ObservableCollection<PreviewFeatureTableViewModel> resultTableList = new ObservableCollection<PreviewFeatureTableViewModel>();

        /// <summary>
        /// Shared working protocol: each preview refresh clears its FeatureSettingList and puts in
        /// the freshly built setting, so the caller's template is changed in place.
        /// </summary>
        AnalysisProtocol templateProtocol;
        /// <summary>
        /// Derived from the link setting in Initialize and handed to every preview table view model
        /// to label link names.
        /// </summary>
        Dictionary<string, string> linkNameToCaptionDic;

        FeatureSetting source;
        OutputFeatureSetting outputSource;
        ObjectLinkSetting linkSetting;

        OutputFeatureLinkObjectViewModel selectedLinkObject;
        OutputExpressionFeatureInfoViewModel selectedExpression;
        PreviewFeatureTableViewModel selectedResultTable;

        public FeatureSetting Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }

        public OutputFeatureSetting OutputSource
        {
            get { return outputSource; }
            set { outputSource = value; RaisePropertyChanged("OutputSource"); }
        }
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set
            {
                linkSetting = value;
                RaisePropertyChanged("LinkSetting");
                RaisePropertyChanged("TreeName");
            }
        }

        /// <summary>
        /// Null when no link setting is set; the LinkSetting setter raises a change for this name
        /// because it is computed, not stored.
        /// </summary>
        public string TreeName
        {
            get { return linkSetting != null ? linkSetting.Caption : null; }
        }

        public ObservableCollection<OutputFeatureLinkObjectViewModel> LinkObjectList
        {
            get { return linkObjectList; }
            set { linkObjectList = value; RaisePropertyChanged("LinkObjectList"); }
        }

        public OutputFeatureLinkObjectViewModel SelectedLinkObject
        {
            get { return selectedLinkObject; }
            set { selectedLinkObject = value; RaisePropertyChanged("SelectedLinkObject"); }
        }

        public ObservableCollection<OutputExpressionFeatureInfoViewModel> ExpressionList
        {
            get { return expressionList; }
            set { expressionList = value; RaisePropertyChanged("ExpressionList"); }
        }

        public OutputExpressionFeatureInfoViewModel SelectedExpression
        {
            get { return selectedExpression; }
            set { selectedExpression = value; RaisePropertyChanged("SelectedExpression"); }
        }

        public ObservableCollection<PreviewFeatureTableViewModel> ResultTableList
        {
            get { return resultTableList; }
            set { resultTableList = value; RaisePropertyChanged("ResultTableList"); }
        }
        public PreviewFeatureTableViewModel SelectedResultTable
        {
            get { return selectedResultTable; }
            set { selectedResultTable = value; RaisePropertyChanged("SelectedResultTable"); }
        }

        /// <summary>
        /// Requires a non-null linkSetting and template, and detectNameToCaptionDic must hold a
        /// caption for every target node name, or the indexer throws KeyNotFoundException.
        /// </summary>
        public void Initialize(FeatureSetting setting, ObjectLinkSetting linkSetting, OutputFeatureSetting outputFeature, AnalysisProtocol template, ChannelSetting chSetting, Dictionary<string, string> detectNameToCaptionDic)
        {
            Source = setting;
            LinkSetting = linkSetting;
            OutputSource = outputFeature;
            templateProtocol = template;
            linkNameToCaptionDic = ProtocolProvider.GetLinkNameToCaptionDic(linkSetting);

            // Groups link nodes by target object name, e.g. root targeting A and sub links
            // targeting B, B, A give A: [root, third sub] and B: [first sub, second sub].
            Dictionary<string, List<ITargetNode>> targetObjectNameToNodeDic = new Dictionary<string, List<ITargetNode>>();
            // The root is added first, so a sub link with the same target is appended to the
            // root's list instead of causing a duplicate-key error.
            targetObjectNameToNodeDic.Add(linkSetting.RootLinkSetting.TrgetNode, new List<ITargetNode>() { linkSetting.RootLinkSetting });
            foreach (var subLink in linkSetting.SubLinkSettingList)
            {
                if (targetObjectNameToNodeDic.ContainsKey(subLink.TrgetNode) == false)
                {
                    targetObjectNameToNodeDic.Add(subLink.TrgetNode, new List<ITargetNode>());
                }
                targetObjectNameToNodeDic[subLink.TrgetNode].Add(subLink);
            }

            foreach (var keyVal in targetObjectNameToNodeDic)
            {
                List<FeatureInfo> features = setting.FeatureInfoList.Where(item => item.TargetObjectName == keyVal.Key).ToList();
                List<OutputFeatureInfo> outputList = null;
                // With no output setting, outputList stays null and the link-object view model
                // gets null for its saved output choices.
                if (outputFeature != null)
                {
                    outputList = outputFeature.OutputFeatureInfoList.Where(item => item.TargetObjectName == keyVal.Key).ToList();
                }
                OutputFeatureLinkObjectViewModel viewModel = new OutputFeatureLinkObjectViewModel();
                viewModel.Initialize(keyVal.Key, detectNameToCaptionDic[keyVal.Key], keyVal.Value, chSetting, features, outputList);
                viewModel.ChangeCheckItem += SelectFeatureChange_ChangeCheckItem;
                linkObjectList.Add(viewModel);
            }

            // The root entry guarantees at least one link object, so this selects the root's group
            // after a successful Initialize.
            SelectedLinkObject = linkObjectList.FirstOrDefault();

            var tables = ProtocolProvider.GetObjectTables(linkSetting, template.ImagingAnalysisProtocol.ObjectDetectSettingList);
            // SingleOrDefault throws if more than one table has the link's name as source; null if
            // none does.
            var rootTable = tables.SingleOrDefault(item => item.SourceName == linkSetting.Name);
            foreach (var expression in setting.ExpressionFeatureInfoList)
            {
                // Only plain expressions get a row; their grouped variants are resolved later in
                // SetOutputFeatureSetting through each node's group-function choices.
                if (expression.GroupFunction == null)
                {
                    var nodeTable = tables.SingleOrDefault(item => item.SourceName == expression.TargetObjectName);
                    // Matches the saved output entry by name and the same (null) group function; a
                    // duplicate match makes SingleOrDefault throw.
                    var output = outputFeature != null ? outputFeature.OutputFeatureInfoList.SingleOrDefault(item => (item.Name == expression.Name && item.GroupFunction == expression.GroupFunction)) : null;
                    // An expression whose target object has no table of its own is shown against
                    // the root table.
                    var table = nodeTable ?? rootTable;

                    OutputExpressionFeatureInfoViewModel viewModel = new OutputExpressionFeatureInfoViewModel();
                    // Expressions with no saved output entry start checked.
                    viewModel.IsChecked = output != null ? output.IsOutput : true;
                    viewModel.Source = expression;
                    viewModel.TableIndex = tables.IndexOf(table);
                    viewModel.Table = table;
                    viewModel.ChangeCheckItem += SelectExpressionFeatureChange_ChangeCheckItem;
                    ExpressionList.Add(viewModel);
                }
            }
            // Runs last because it reads the link-object and expression lists just filled.
            InitResultTable();
        }

        /// <summary>
        /// Rebuilds the preview table view models from scratch and selects the first, or null when
        /// the template yields no tables.
        /// </summary>
        private void InitResultTable()
        {
            var featureSetting = GetFeatureSetting();

            templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Clear();
            templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Add(featureSetting);

            ResultTableList.Clear();
            foreach (var tableInfo in ProtocolProvider.GetObjectTables(templateProtocol))
            {
                PreviewFeatureTableViewModel viewModel = new PreviewFeatureTableViewModel();
                viewModel.Initialize(tableInfo.Key, tableInfo.Value, linkNameToCaptionDic);
                ResultTableList.Add(viewModel);
            }
            SelectedResultTable = ResultTableList.FirstOrDefault();
        }

        /// <summary>
        /// Unlike InitResultTable, keeps the existing preview view models and only refills those
        /// whose table name matches, so the current selection survives; tables without a match are
        /// neither added nor removed.
        /// </summary>
        private void UpdateResultTable()
        {
            var featureSetting = GetFeatureSetting();
            templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Clear();
            templateProtocol.ImagingAnalysisProtocol.FeatureSettingList.Add(featureSetting);
            var tables = ProtocolProvider.GetObjectTables(templateProtocol);

            foreach (var item in tables)
            {
                // Throws if two preview tables share a name.
                var result = ResultTableList.SingleOrDefault(val => val.Table.Name == item.Key.Name);
                if (result != null)
                {
                    result.InitializeFeatureList(item.Key, item.Value, linkNameToCaptionDic);
                }
            }
        }

        /// <summary>
        /// Fills a clone of the stored source with the current choices; the result is what the
        /// preview and callers see.
        /// </summary>
        public FeatureSetting GetFeatureSetting()
        {
            FeatureSetting setting = source.Clone() as FeatureSetting;
            SetFeatureSetting(setting);
            return setting;
        }

        /// <summary>
        /// Replaces both lists. Features come from every link object; expressions are taken only
        /// when checked and only when their target equals a node's DetectName, and each may expand
        /// into several entries through the node.
        /// </summary>
        public void SetFeatureSetting(FeatureSetting setting)
        {
            setting.FeatureInfoList.Clear();
            foreach (var node in linkObjectList)
            {
                setting.FeatureInfoList.AddRange(node.GetFeatureInfo());
            }

            setting.ExpressionFeatureInfoList.Clear();
            foreach (var node in linkObjectList)
            {
                var getExpList = ExpressionList.Where(exVM => exVM.Source.TargetObjectName == node.DetectName && exVM.IsChecked).ToList();
                foreach (var exItem in getExpList)
                {
                    setting.ExpressionFeatureInfoList.AddRange(node.GetExpressionFeatureInfo(exItem.Source));
                }
            }
        }

        /// <summary>
        /// Returns null when Initialize received no output setting, so callers must handle a
        /// missing result.
        /// </summary>
        public OutputFeatureSetting GetOutputFeatureSetting(FeatureSettingList featureSettingList)
        {
            OutputFeatureSetting setting = null;
            if (outputSource != null)
            {
                setting = outputSource.Clone() as OutputFeatureSetting;
                SetOutputFeatureSetting(featureSettingList, setting);
            }
            return setting;
        }

        /// <summary>
        /// Expects a non-null setting and LinkSetting; the list is cleared and rebuilt per link
        /// object, features first and then expression entries.
        /// </summary>
        public void SetOutputFeatureSetting(FeatureSettingList featureSettingList, OutputFeatureSetting setting)
        {
            setting.OutputFeatureInfoList.Clear();
            // Copies the target node from the feature setting aimed at this link; if none matches,
            // the target fields keep their cloned values.
            var sourceSetting = featureSettingList.SingleOrDefault(featureSetting => featureSetting.TargetNode == LinkSetting.Name);
            if (sourceSetting != null)
            {
                setting.TargetNode = sourceSetting.TargetNode;
                setting.TargetNodeType = sourceSetting.TargetNodeType;
            }

            foreach (var node in linkObjectList)
            {
                setting.OutputFeatureInfoList.AddRange(node.GetOutputFeatureInfo());
                
                // Takes all expressions of the node, checked or not, because unchecked ones must
                // still be written with IsOutput false.
                IEnumerable<OutputExpressionFeatureInfoViewModel> selectExList = ExpressionList.Where(exVM => exVM.Source.TargetObjectName == node.DetectName);
                List<Tuple<bool, List<ExpressionFeatureInfo>>> IsOutputAndexInfoList = new List<Tuple<bool, List<ExpressionFeatureInfo>>>();

                foreach (var expression in selectExList)
                {
                    List<ExpressionFeatureInfo> exList = new List<ExpressionFeatureInfo>();

                    // Collects every entry with this expression's name from all feature settings,
                    // which brings in its grouped variants as well.
                    foreach (var item in featureSettingList)
                    {
                        exList.AddRange(item.ExpressionFeatureInfoList.Where(info => info.Name == expression.Source.Name));
                    }

                    IsOutputAndexInfoList.Add(new Tuple<bool, List<ExpressionFeatureInfo>>(expression.IsChecked, exList));
                }

                foreach (var exListItem in IsOutputAndexInfoList)
                {
                    // The output flag starts from the expression's checkbox and is replaced by the
                    // node's group-function choice wherever one matches the entry's group
                    // function.
                    var isOutput = exListItem.Item1;
                    foreach (var expression in exListItem.Item2)
                    {
                        var funcItem = node.GroupFuncAndOutputList.SingleOrDefault(func => func.Func == expression.GroupFunction);
                        if (funcItem != null)
                        {
                            isOutput = funcItem.IsOutput;
                        }
                        var outputItem = new OutputFeatureInfo();
                        outputItem.TargetObjectName = expression.TargetObjectName;
                        outputItem.Name = expression.Name;
                        outputItem.GroupFunction = expression.GroupFunction;
                        outputItem.IsOutput = isOutput;
                        setting.OutputFeatureInfoList.Add(outputItem);
                    }
                }
            }
        }

        /// <summary>
        /// Any change in a link object's feature checks recomputes all preview tables.
        /// </summary>
        private void SelectFeatureChange_ChangeCheckItem(OutputFeatureLinkObjectViewModel obj)
        {
            UpdateResultTable();
        }

        /// <summary>
        /// Same refresh for expression checks, since they also change the built feature setting.
        /// </summary>
        private void SelectExpressionFeatureChange_ChangeCheckItem(OutputExpressionFeatureInfoViewModel obj)
        {
            UpdateResultTable();
        }

        /// <summary>
        /// Detaches the handlers so child view models no longer trigger preview refreshes; link
        /// objects are disposed as well.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in linkObjectList)
            {
                item.ChangeCheckItem -= SelectFeatureChange_ChangeCheckItem;
                item.Dispose();
            }
            foreach (var item in ExpressionList)
            {
                item.ChangeCheckItem -= SelectExpressionFeatureChange_ChangeCheckItem;
            }
        }

    }
}
