/*
 * Picks the button row for an ErrorMessageDialog by mapping its ButtonType value to a DataTemplate
 * resource key. The key is looked up from the container upward through the element and application
 * resources.
 */
using System.Windows.Controls;
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class ButtonTypeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The unboxing cast throws for a null item or any item that is not a ButtonType. A key
            // that is not found, or an unlisted value, yields null.
            var type = (ErrorMessageDialog.ButtonType)item;
            if (type == ErrorMessageDialog.ButtonType.CotinueAndAbort)
             return (container as FrameworkElement).TryFindResource("cotinueAndAbortDataTemplate") as DataTemplate;
                else if (type == ErrorMessageDialog.ButtonType.OK)
             return (container as FrameworkElement).TryFindResource("okDataTemplate") as DataTemplate;
                else if (type == ErrorMessageDialog.ButtonType.OKAndCancel)
             return (container as FrameworkElement).TryFindResource("okAndCancelDataTemplate") as DataTemplate;
            else
                return null;
        }
    }
}
