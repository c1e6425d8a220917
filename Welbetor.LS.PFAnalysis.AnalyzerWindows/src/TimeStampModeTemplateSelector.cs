/*
 * Chooses the data template for a timestamp overlay item from its ViewMode: Move gives
 * "moveModeTemplate" and Static gives "timeStampTemplate", both looked up from the container
 * through TryFindResource. A null item, an item that fails the cast (the exception is swallowed)
 * or any other mode falls back to "moveModeTemplate".
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TimeStampModeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    var viewModel = (TimeStampControlViewModel)item;
                    if (viewModel.ViewMode == TimeStampControlView.EMode.Move)
                    {
                        return ((FrameworkElement)container).TryFindResource("moveModeTemplate") as DataTemplate;
                    }

                    if (viewModel.ViewMode == TimeStampControlView.EMode.Static)
                    {
                        return ((FrameworkElement)container).TryFindResource("timeStampTemplate") as DataTemplate;
                    }

                }
                catch
                {
                }
            }
            return ((FrameworkElement)container).TryFindResource("moveModeTemplate") as DataTemplate;
        }
    }
}
