/*
 * Chooses the data template for an FTargetEnum value, returning the resource keyed singleTemplate
 * for Single or tileTemplate for Tile, found from the container's resource scope; a null item or
 * any other value gets no template.
 */
using Welbetor.LS.PFAnalysis.Model;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisFieldTypeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null) { return null; }

            FTargetEnum type = (FTargetEnum)item;
            switch (type)
            {
                case FTargetEnum.Single:
                    return (container as FrameworkElement).TryFindResource("singleTemplate") as DataTemplate;
                case FTargetEnum.Tile:
                    return (container as FrameworkElement).TryFindResource("tileTemplate") as DataTemplate;
                default:
                    return null;
            }
        }
    }
}
