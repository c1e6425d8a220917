/*
 * Holds one class of a feature-based machine learning gate: its caption, name, color, node and
 * graph names and parameter Source, plus its sample images. Every constructor subscribes to
 * SampleViews changes, so SampleCount and NewSampleCount are recounted after each change. Dispose
 * removes that handler. GetGateInfo turns the class into a GateInfo whose analysis type is
 * MLFeature.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// <para>クラス名  ：マルチラベルSVMにおける分類クラスViewModel</para>
    /// <para>概  要      </para>
    /// <para>マルチラベルSVMにおける分類クラスViewModel</para>
    /// <para>説明</para>
    /// <para>分類クラスViewModel</para>
    /// </summary>
    public class MLGateSVMFeatureClassViewModel : MLGateCommonClassViewModel, IDisposable
    {
        /// <summary>
        /// Counts the samples whose ObjectID is not -1, which excludes those restored from a saved
        /// parameter. The setter notifies bindings.
        /// </summary>
        int newSampleCount;
        /// <summary>
        /// 新たに登録されたサンプル数
        /// </summary>
        public int NewSampleCount
        {
            get { return newSampleCount; }
            set { newSampleCount = value; RaisePropertyChanged("NewSampleCount"); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MLGateSVMFeatureClassViewModel(GateInfo gateInfo, List<GateInfo> gateInfos, string targetNode)
            : base()
        {
            this.Caption = gateInfo.Caption;
            this.Name = gateInfo.Name;
            this.Color = gateInfo.Color;

            this.TargetNode = targetNode;
            this.ParentNode = gateInfo.ParentNode;
            this.GraphName = gateInfo.GraphName;

            // Keeps the gate parameter as Source so that GetGateInfo can hand it back.
            this.Source = gateInfo.GateParamter;

            this.SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MLGateSVMFeatureClassViewModel(string caption, string name, string targetNode, string parentNode, string graphName, Color color, IGateParameter gateParamter, Action validateCaption)
            : base()
        {
            this.Caption = caption;
            this.Name = name;
            this.Color = color;

            this.TargetNode = targetNode;
            this.ParentNode = parentNode;
            this.GraphName = graphName;

            this.Source = gateParamter;
            this.UpdateCaptionAction = validateCaption;

            this.SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MLGateSVMFeatureClassViewModel()
            : base()
        {
            this.SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }

        /// <summary>
        /// クラスインスタンス生成
        /// </summary>
        public override GateInfo GetGateInfo()
        {
            // The caption is trimmed, so leading and trailing spaces are not saved. Source is
            // passed on as it is and may be null for a class that holds no parameter.
            GateInfo gateInfo = new GateInfo()
            {
                Name = this.Name,
                Caption = this.Caption.Trim(),
                Color = this.Color,
                ParentNode = this.ParentNode,
                GraphName = this.GraphName,
                GateAnalysis = GateAnalysisType.MLFeature,
                GateParamter = this.Source
            };

            return gateInfo;
        }

        /// <summary>
        /// Recounts on every change rather than tracking each change, so a Clear followed by
        /// several Adds still leaves correct totals. Example: two restored images and one
        /// registered image give SampleCount 3 and NewSampleCount 1.
        /// </summary>
        private void sampleViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SampleCount = this.SampleViews.Count;
            this.NewSampleCount = this.SampleViews.Count(item => item.ObjectID != -1);
        }

        /// <summary>
        /// Removes the handler added by the constructor, so the collection no longer calls into
        /// this object.
        /// </summary>
        public void Dispose()
        {
            this.SampleViews.CollectionChanged -= sampleViews_CollectionChanged;
        }
    }
}
