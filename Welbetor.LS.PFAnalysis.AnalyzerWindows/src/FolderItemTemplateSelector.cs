/*
 * Chooses the item template for report files. Image items get the imageDataTemplate resource and
 * media items get mediaDataTemplate, both looked up from the container element. Any other item or
 * DataType gets null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FolderItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            var viewmodel = item as ReportFolderControl.ReportItemViewModel;
            if (viewmodel == null) { return null; }
            if (viewmodel.DataType == ReportFolderControl.DataType.Image)
            {
                // TryFindResource searches from the container up through its resources and returns
                // null instead of throwing when the key is absent.
                return (container as FrameworkElement).TryFindResource("imageDataTemplate") as DataTemplate;
            }
            else if (viewmodel.DataType == ReportFolderControl.DataType.Media)
            {
                return (container as FrameworkElement).TryFindResource("mediaDataTemplate") as DataTemplate;
            }
            return null;
        }
    }
}
