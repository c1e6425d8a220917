/*
 * Picks the data template for a protocol tab item from its view mode, looking up a keyed template
 * in the resources reachable from the container element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisProtocolListViewModeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var obj = item as ProtocolSelectorTabItemViewModel;
            if (obj == null)
            {
                // Items of any other type get no template, which leaves WPF's default template
                // choice in place.
                return null;
            }
            if (obj.ViewMode == ProtocolSelectorTabItemViewModel.ViewModeType.Image)
            {
                var res = container as FrameworkElement;
                // TryFindResource returns null instead of throwing when the key is not found, so a
                // missing template also falls back to null.
                return res.TryFindResource("dataTemplateImage") as DataTemplate;
            }
            else if (obj.ViewMode == ProtocolSelectorTabItemViewModel.ViewModeType.List)
            {
                var res = container as FrameworkElement;
                return res.TryFindResource("dataTemplateList") as DataTemplate;
            }
            return null;
        }
    }
}
