/*
 * Shows analysis progress and lets the user stop the run. While the view model's
 * SuspendCloseWindow is true, Window_Closing cancels every close request, including the title-bar
 * close box. The Close method here clears that flag before closing, so closing from code goes
 * through. The Cancel button asks for confirmation when the view model requires it and then calls
 * Stop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Welbetor.LS.PFAnalysis.Provider;
using System.Timers;
using System.ComponentModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AnalyzeSingleWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AnalyzeSingleWindow : Window
    {
        public AnalyzeSingleWindow()
        {
            InitializeComponent();
        }

        public AnalyzeProgressViewModel ViewModel
        {
            get
            {
                return this.DataContext as AnalyzeProgressViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Because new hides Window.Close rather than overriding it, the flag is cleared only when
        /// the call is made through an AnalyzeSingleWindow-typed reference; a call through a Window
        /// reference goes to base.Close and Window_Closing still cancels it.
        /// </summary>
        public new void Close()
        {
            ViewModel.SuspendCloseWindow = false;
            base.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = ViewModel.SuspendCloseWindow;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Defaults to true, so Stop runs without a prompt when IsShowCheckStopWindow is false.
            bool isOK = true;
            if (ViewModel.IsShowCheckStopWindow)
            {
                isOK = MessageBox.Show(this, "Would you like to stop the analysis ?", AppProvider.Current.SoftwareName,
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            }
            if (isOK)
            {
                ViewModel.Stop();
            }
        }
    }
}
