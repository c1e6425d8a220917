/*
 * Code-behind that exposes the DataContext as an ImageViewerViewModel and forwards context-menu
 * clicks to it, adding a scale bar, a time stamp or a text block, or clearing the tools. The
 * handlers require the DataContext to be an ImageViewerViewModel, because ViewModel returns null
 * for any other type.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewControl
    {

        public ImageViewControl()
        {
            InitializeComponent();
        }

        public ImageViewerViewModel ViewModel
        {
            get { return this.DataContext as ImageViewerViewModel; }
            // Assigning ViewModel is the same as assigning DataContext, so anything bound to the
            // DataContext switches to the new view model.
            set { this.DataContext = value; }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.ViewModel;
        }

        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AddScaleBar();
        }

        private void TimeStampMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AddTimeStamp();
        }

        private void TextboxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AddTextBlock();
        }

        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ClearTool();
        }

        private void ScreenShotMenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MovieMenuItem_Click(object sender, RoutedEventArgs e)
        {

        }
    }


}
