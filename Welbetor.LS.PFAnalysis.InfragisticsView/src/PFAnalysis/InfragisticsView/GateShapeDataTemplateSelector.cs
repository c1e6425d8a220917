/*
 * Chooses the data template for a gate shape by its GateAnalysisType, looking up a keyed
 * DataTemplate resource from the container upward through the element tree. A null item, an item
 * that is not a GateShapeViewModelBase, or a container that is not a FrameworkElement gets null,
 * which leaves the choice to WPF's default behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// ゲート図形のテンプレート選択処理クラス
    /// </summary>
    public class GateShapeDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// テンプレートセレクタ
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement currentElement = container as FrameworkElement;

            if (currentElement != null && item != null && item is GateShapeViewModelBase)
            {
                GateShapeViewModelBase selectItem = item as GateShapeViewModelBase;

                // Linear uses the key "LinearXTemplate", and the other types use their own name
                // plus "Template". FindResource throws if a key is not found, so every key must be
                // defined where the container can reach it.
                if (selectItem.GateAnalysisType == GateAnalysisType.Linear)
                {
                    return currentElement.FindResource("LinearXTemplate") as DataTemplate;
                }
                else if (selectItem.GateAnalysisType == GateAnalysisType.Quadtree)
                {
                    return currentElement.FindResource("QuadtreeTemplate") as DataTemplate;
                }
                else if (selectItem.GateAnalysisType == GateAnalysisType.QuadtreeWithHinge)
                {
                    return currentElement.FindResource("QuadtreeWithHingeTemplate") as DataTemplate;
                }
                else if (selectItem.GateAnalysisType == GateAnalysisType.Rectangle)
                {
                    return currentElement.FindResource("RectangleTemplate") as DataTemplate;
                }
                else if (selectItem.GateAnalysisType == GateAnalysisType.Polygon)
                {
                    return currentElement.FindResource("PolygonTemplate") as DataTemplate;
                }
            }

            // A GateAnalysisType not matched above also falls through to null.
            return null;
        }
    }
}
