/*
 * Chooses a WPF data template for a shape value, looking resources up from the container element.
 * A RECTANGLE item gets "rectDataTemplate". Every other case falls back to "circleDataTemplate": a
 * null item, another shape kind, or an item that is not a ShapeType.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FieldBackgroundTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    // Throws if the item is not a boxed ShapeType. The empty catch swallows that,
                    // so control reaches the fallback below.
                    ShapeType currentType = (ShapeType)item;

                    if (currentType == ShapeType.RECTANGLE)
                    {
                        return (container as FrameworkElement).TryFindResource("rectDataTemplate") as DataTemplate;
                    }
                    else if(currentType == ShapeType.CIRCLE)
                    {
                        return (container as FrameworkElement).TryFindResource("circleDataTemplate") as DataTemplate;
                    }
                }
                catch
                {
                }
            }
            return (container as FrameworkElement).TryFindResource("circleDataTemplate") as DataTemplate;
        }
    }
}
