/*
 * Represents one class of a deep-image gate and converts it to a GateInfo for storage. It can be
 * built from a stored GateInfo, from explicit values when a new class is added, or empty, and
 * Dispose undoes the subscription the constructors make.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.ExportImageParameter;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// One class of a deep-image gate. SampleCount is kept equal to SampleViews.Count through the
    /// collection-change handler.
    /// </summary>
    public class MLGateDeepImageClassViewModel : MLGateCommonClassViewModel, IDisposable
    {
        /// <summary>
        /// Label and UpdateCaptionAction are not set here; the edit view model assigns both after
        /// finding this class in GateList.
        /// </summary>
        public MLGateDeepImageClassViewModel(GateInfo gateInfo, List<GateInfo> gateInfos, string targetNode)
        {
            Caption = gateInfo.Caption;
            Name = gateInfo.Name;
            Color = gateInfo.Color;
            TargetNode = targetNode;
            ParentNode = gateInfo.ParentNode;
            GraphName = gateInfo.GraphName;
            Source = gateInfo.GateParamter;
            // Every constructor subscribes this handler so that SampleCount tracks the views.
            SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }


        /// <summary>
        /// New classes come through here with a null parameter, so Source stays null until
        /// relabelling assigns it.
        /// </summary>
        public MLGateDeepImageClassViewModel(string caption, string name, string targetNode, string parentNode, string graphName, System.Windows.Media.Color color, IGateParameter gateParamter, Action validateCaption)
        {
            Caption = caption;
            Name = name;
            Color = color;
            TargetNode = targetNode;
            ParentNode = parentNode;
            GraphName = graphName;
            Source = gateParamter;
            UpdateCaptionAction = validateCaption;
            SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }


        public MLGateDeepImageClassViewModel()
        {
            SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }

        public override GateInfo GetGateInfo()
        {
            // The caption is trimmed as in UpdateParameter. Source may be null for any class other
            // than the first.
            var info = new GateInfo()
            {
                Name = Name,
                Caption = Caption.Trim(),
                Color = Color,
                ParentNode = ParentNode,
                GraphName = GraphName,
                GateAnalysis = GateAnalysisType.DeepImage,
                GateParamter = Source
            };

            return info;
        }

        private void sampleViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recounting instead of applying each change keeps Clear correct too: clearing and
            // re-adding two views ends at 2.
            SampleCount = SampleViews.Count;
        }

        public void Dispose()
        {
            // Detaches the handler that the constructors attached.
            SampleViews.CollectionChanged -= sampleViews_CollectionChanged;
        }
    }
}
