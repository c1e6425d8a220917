using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// <para>クラス名  ：ViewData表示画像マルチラベルSVMを管理する画像ViewModel</para>
    /// <para>概  要</para>
    /// <para>ViewData表示画像の操作を管理する画像ViewModel</para>
    /// <para>説明</para>
    /// <para>ViewData表示画像の操作を管理する画像ViewModel。</para>
    /// <para>機能:ViewData表示画像の操作</para>
    /// </summary>
    public class ImageViewMLGateSVMFeatureViewModel : ImageViewMLGateCommonViewModel
    {
        /// <summary>
        /// This clears the cached parent objects so the next preview loads them again.
        /// </summary>
        public override void ResetResult()
        {
            this.parentFeatureDataList.Clear();
            this.parentFeatureDataIDs.Clear();
        }

        public override void PreviewGate(int count, IGateParameter paramter, Dictionary<int, Brush> brushLabelDic, Dictionary<string, Brush> brushGateNameDic)
        {
            this.BrushLabelDic = brushLabelDic;
            this.BrushGateNameDic = brushGateNameDic;

            var labels = WindowItemProvider.GatePreviewer.GetGatedMLFeatureData(parentFeatureDataList, paramter as MLFeatureParameter);

            // labels[index] is taken to belong to parentFeatureDataList[index], so the classifier
            // must return labels in input order, one per object.
            for (int index = 0; index < labels.Count; index++)
            {
                // This throws if a predicted label has no brush, so brushLabelDic must cover every
                // class label.
                var outlineBrush = this.BrushLabelDic[labels[index]];
                var objectID = Convert.ToInt64(this.parentFeatureDataList[index].DataDic[ObjectData.GetIDColumnName()]);

                // This throws if an object has no regions registered in RegionsDic.
                foreach (var regionViewModel in this.RegionsDic[objectID])
                {
                    regionViewModel.OutlineBrush = outlineBrush;
                }
            }
            Action action = new Action(Regions.UpdateRegionView);
            // Region views are refreshed synchronously on the UI thread because this method may
            // run off it.
            Application.Current.Dispatcher.Invoke(action, null);
        }

        /// <summary>
        /// Abstract in the base: this gate shows its preview in PreviewGate, which
        /// computes the labels itself; no single-preview analysis reports to it, so there is nothing to show here.
        /// </summary>
        public override void ShowSinglePreviewResult(object sender, EventArgs e)
        {
        }
    }
}
