/*
 * Chooses a DataTemplate for region shape view models by their RegionAnalysisType. The Polygon,
 * Rectangle or Ellipse template is looked up by resource key from the container.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RegionShapeDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Returns null, choosing no template, for null or non-shape items, for containers that
            // are not a FrameworkElement, and for any other RegionAnalysisType.
            if (container is FrameworkElement element && item != null && item is RegionShapeViewModelBase)
            {
                RegionShapeViewModelBase regionShapeViewModel = item as RegionShapeViewModelBase;

                if (regionShapeViewModel.RegionAnalysisType == RegionAnalysisType.Polygon)
                {
                    // FindResource searches upward from the container and throws if the key is not
                    // found, so these three keys must be in scope.
                    return element.FindResource("PolygonTemplate") as DataTemplate;
                }
                else if (regionShapeViewModel.RegionAnalysisType == RegionAnalysisType.Rectangle)
                {
                    return element.FindResource("RectangleTemplate") as DataTemplate;
                }
                else if (regionShapeViewModel.RegionAnalysisType == RegionAnalysisType.Ellipse)
                {
                    return element.FindResource("EllipseTemplate") as DataTemplate;
                }
            }
            return null;
        }
    }
}
