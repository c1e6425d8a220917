/*
 * Dialog for editing SVM segmentation parameters through its view model. OK calls ViewModel.OK
 * before setting DialogResult to true and closing. Cancel sets it to false without calling OK.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MLFilterSVMSegParameterWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MLFilterSVMSegParameterWindow : Window
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public MLFilterSVMSegParameterViewModel ViewModel
        {
            // Null while the DataContext is not an MLFilterSVMSegParameterViewModel.
            get { return DataContext as MLFilterSVMSegParameterViewModel; }
            set { DataContext = value; }
        }
        /// <summary>
        ///　構築子
        /// </summary>
        public MLFilterSVMSegParameterWindow()
        {
            InitializeComponent();
            Closed += Window_Closed;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            //イベント削除
            Closed -= Window_Closed;
        }

        /// <summary>
        /// OK-Button
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OK();
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// CANCEL-Button
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
