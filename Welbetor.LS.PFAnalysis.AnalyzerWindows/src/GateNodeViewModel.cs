/*
 * Represents one gate in the gate-setting tree and prepares the text shown for it. Initialize
 * binds a GateInfo and its parent node, copies the gate's graph parameter, and builds the axis
 * captions through UpdateGraphView. Description combines the caption, the gate type and those axis
 * captions into a multi-line tooltip-style string. Parent decides IsRoot, which decides whether
 * Description includes anything beyond the name.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Children are filled by whoever builds the tree; this class never adds to them.
    /// </summary>
    public class GateNodeViewModel : PF.ControlLibrary.ViewModelBase, IGateNodeViewModel
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// 詳細設定情報
        /// </summary>
        public GateInfo Source 
        { 
            get { return source; }
            set
            {
                source = value;
                // Name, Caption and GateAnalysis are all read from source, so each needs a
                // notification when it is replaced.
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");  
                RaisePropertyChanged("Caption");  
                RaisePropertyChanged("GateAnalysis");  
            }
        } 
        private GateInfo source;

        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string Name { get { return source == null ? null : source.Name; } }

        /// <summary>
        /// オブジェクト名(キャプション)
        /// </summary>
        public string Caption { get { return source == null ? null : source.Caption; } }

        /// <summary>
        /// 詳細設定タイプ
        /// </summary>
        public GateAnalysisType? GateAnalysis { get { return source == null ? (GateAnalysisType?)null : source.GateAnalysis; } }

        /// <summary>
        /// グラフパラメータ
        /// </summary>
        public GraphParameter GraphParameter
        {
            get { return graphParameter; }
            set
            {
                graphParameter = value;
                RaisePropertyChanged("GraphParameter");
            }
        }
        private GraphParameter graphParameter;

        /// <summary>
        /// グラフパラメータテキストリスト
        /// </summary>
        public List<Tuple<string, string>> GraphAxisList
        {
            get { return graphAxisList; }
            set
            {
                graphAxisList = value;
                // The notification raised here is "GraphParameterList", not this property's name.
                RaisePropertyChanged("GraphParameterList");
            }
        }
        private List<Tuple<string, string>> graphAxisList;

        /// <summary>
        /// 親ノード
        /// </summary>
        public IGateNodeViewModel Parent
        {
            get { return parent; }
            set
            {
                // Description depends on IsRoot, so both are re-notified whenever the parent
                // changes.
                parent = value;
                RaisePropertyChanged("Parent");
                RaisePropertyChanged("IsRoot");
                RaisePropertyChanged("Description");
            }
        }
        private IGateNodeViewModel parent;

        /// <summary>
        /// ノードがルートかどうか
        /// </summary>
        public bool IsRoot { get { return Parent == null; } }

        /// <summary>
        /// 子ノードリスト
        /// </summary>
        public ObservableCollection<GateNodeViewModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }
        private ObservableCollection<GateNodeViewModel> children = new ObservableCollection<GateNodeViewModel>();

        /// <summary>
        /// 選択されてるかどうか(表示用)
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        private bool isSelected;

        /// <summary>
        /// ノードの展開のフラグ(表示用)
        /// </summary>
        public bool IsExpanded 
        { 
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        private bool isExpanded = true;

        // ノード説明
        public string Description
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("Name\t:" + Caption);
                // Only non-root nodes with a gate type show details. Reaching the loop with a null
                // GraphAxisList would throw, but Initialize always fills it whenever a source is
                // set.
                if (!IsRoot)
                {
                    if (GateAnalysis.HasValue)
                    {
                        builder.AppendLine();
                        builder.Append("Type\t:" + GateAnalysis.Value);
                        // For caption "G1", type T and one axis pair ("a", null), the result is
                        // "Name\t:G1", then "Type\t:T", then "Graph\t", then " X\t:a", each on its
                        // own line.
                        foreach (var item in GraphAxisList)
                        {
                            builder.AppendLine();
                            // AppendLine puts a line break after the "Graph" label itself, so the
                            // X caption starts on its own line.
                            builder.AppendLine("Graph\t");
                            builder.Append(" X\t:" + item.Item1);
                            if (item.Item2 != null)
                            {
                                builder.AppendLine();
                                builder.Append(" Y\t:" + item.Item2);
                            }
                        }
                    }
                }
                return builder.ToString();
            }
        }

        #endregion

        #region メソッド

        public void Initialize(GateInfo info, IGateNodeViewModel paretnt, Dictionary<string, string> linkNameToCaptioDic)
        {
            // Source and Parent are assigned before the null check; for a null info, Reset clears
            // them again.
            Source = info;
            Parent = paretnt;
            if (info == null)
            {
                Reset();
                return;
            }
            // Without gate parameters, GraphParameter keeps whatever value the instance already
            // held.
            if (info.GateParamter != null)
            {
                GraphParameter = info.GateParamter.GraphParameter;
            }
            UpdateGraphView(linkNameToCaptioDic);
        }

        public void Reset()
        {
            Source = null;
            Parent = null;
            GraphParameter = null;
            GraphAxisList = null;
        }

        public void UpdateGraphView(Dictionary<string, string> linkNameToCaptioDic)
        {
            // The list holds one (X, Y) pair when a graph parameter exists and is empty otherwise;
            // either caption may be null.
            var axisList = new List<Tuple<string, string>>();
            if (GraphParameter != null)
            {
                string xAxisStr = null;
                if (GraphParameter.XAxisFeature != null)
                {
                    var xInfo = GraphParameter.XAxisFeature.GateFeatureInfo();
                    if (xInfo != null)
                    {
                        xAxisStr = xInfo.ToCaption(GetCaption(linkNameToCaptioDic, xInfo));
                        if (xInfo is Model.ExpressionFeatureInfo)
                        {
                            // Expression features get their expression text appended after two
                            // spaces, following the formatted caption.
                            xAxisStr += "  " + (xInfo as Model.ExpressionFeatureInfo).ExpressionCaption;
                        }
                    }
                }

                string yAxisStr = null;
                if (GraphParameter.YAxisFeature != null)
                {
                    var yInfo = GraphParameter.YAxisFeature.GateFeatureInfo();
                    if (yInfo != null)
                    {
                        yAxisStr = yInfo.ToCaption(GetCaption(linkNameToCaptioDic, yInfo));
                        if (yInfo is Model.ExpressionFeatureInfo)
                        {
                            yAxisStr += "  " + (yInfo as Model.ExpressionFeatureInfo).ExpressionCaption;
                        }
                    }
                }

                axisList.Add(new Tuple<string, string>(xAxisStr, yAxisStr));
            }
            GraphAxisList = axisList;
        }

        private string GetCaption(Dictionary<string, string> linkNameToCaptioDic, IFeatureInfo info)
        {
            // The result is null when there is no dictionary or when the feature is not a
            // FeatureInfo. Otherwise the indexer throws KeyNotFoundException if the feature's
            // target object has no caption entry.
            return (linkNameToCaptioDic == null || !(info is FeatureInfo)) ? null : linkNameToCaptioDic[(info as FeatureInfo).TargetObjectName];
        }

        #endregion
    }
}
