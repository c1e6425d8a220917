/*
 * Chooses a well's data template from its shape: rectangular wells get the rectangle template and
 * every other shape gets the ellipse template. The item must be a WellData, because it is cast
 * without a check.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class WellPlateTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (((MeasurementContainerControl.WellData)item).Shape == ShapeType.Rectangle)
                return (container as FrameworkElement).TryFindResource("dataTemplateRect") as DataTemplate;
            else
                return (container as FrameworkElement).TryFindResource("dataTemplateEllipse") as DataTemplate;
        }
    }
}
