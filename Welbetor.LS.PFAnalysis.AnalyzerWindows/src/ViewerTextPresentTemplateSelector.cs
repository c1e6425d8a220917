/*
 * Chooses the data template for each item from the container's resource scope. A read-only
 * ViewerTextBoxViewModel gets "textBlockTemplate"; every other case falls back to
 * "textBoxTemplate".
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ViewerTextPresentTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    // Any other item type makes this cast throw. The empty catch swallows the
                    // exception, so such items fall through to the editable template.
                    var model = (ViewerTextBoxViewModel)item;
                    
                    if (model.IsReadOnly)
                    {
                        // The result is null if the resource is missing or is not a DataTemplate.
                        return (container as System.Windows.FrameworkElement).TryFindResource("textBlockTemplate") as System.Windows.DataTemplate;
                    }
                    else
                    {
                        return (container as System.Windows.FrameworkElement).TryFindResource("textBoxTemplate") as System.Windows.DataTemplate;
                    }
                }
                catch {
                }
            }
            // This fallback also covers a null item.
            return (container as System.Windows.FrameworkElement).TryFindResource("textBoxTemplate") as System.Windows.DataTemplate;
        }
    }
}
