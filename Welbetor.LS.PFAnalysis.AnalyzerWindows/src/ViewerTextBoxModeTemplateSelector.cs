/*
 * Chooses the data template for a text box overlay item: in Move mode a read-only item gets
 * "moveModeTemplate" and an editable one "moveModeEditTemplate", while Static mode gets
 * "viewerTextBoxTemplate". A null item, a failed cast (the exception is swallowed) or any other
 * mode falls back to "moveModeTemplate".
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ViewerTextBoxModeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    var viewModel = (ViewerTextBoxViewModel)item;
                    if (viewModel.ViewMode == ViewerTextBoxControlView.EMode.Move)
                    {
                        // IsReadOnly matters only in Move mode; Static uses one template for both
                        // cases.
                        if (viewModel.IsReadOnly)
                        {
                            return ((FrameworkElement)container).TryFindResource("moveModeTemplate") as DataTemplate;
                        }
                        else
                        {
                            return ((FrameworkElement)container).TryFindResource("moveModeEditTemplate") as DataTemplate;
                        }
                    }

                    if (viewModel.ViewMode == ViewerTextBoxControlView.EMode.Static)
                    {
                        return ((FrameworkElement)container).TryFindResource("viewerTextBoxTemplate") as DataTemplate;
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
