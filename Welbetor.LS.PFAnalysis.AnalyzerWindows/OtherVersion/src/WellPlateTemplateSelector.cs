/*
 * Picks a well's data template by shape: rectangular wells get the resource keyed dataTemplateRect
 * and all other shapes get dataTemplateEllipse, searched from the container element upward.
 */
using System.Windows;
using System.Windows.Controls;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MeasurementContainerControl;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class WellPlateTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items must be WellData, since any other type makes the cast throw.
            if (((WellData)item).Shape == ShapeType.Rect)
            {
                return (container as FrameworkElement).TryFindResource("dataTemplateRect") as DataTemplate;
            }
            else
            {
                return (container as FrameworkElement).TryFindResource("dataTemplateEllipse") as DataTemplate;
            }
        }
    }
}
