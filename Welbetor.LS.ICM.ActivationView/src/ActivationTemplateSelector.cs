/*
 * Picks the removal or unlock data template for an activation item from the resources reachable
 * from the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.ActivationView
{
    public class ActivationTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var activation = item as ActivationModeViewModel;
            // Items of any other type get no template. TryFindResource also yields null when the
            // key isn't found.
            if (activation == null) return null;

            if (activation.HasRemovalData)
                return (container as FrameworkElement).TryFindResource("removetemplate") as DataTemplate;
            return (container as FrameworkElement).TryFindResource("unlocktemplate") as DataTemplate;
        }
    }
}
