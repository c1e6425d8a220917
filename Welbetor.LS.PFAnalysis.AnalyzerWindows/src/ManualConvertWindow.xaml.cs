using System.Windows;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The window DataTabViewModel.ShowManualConvertWindow opens with
    /// the data tab's folder as its start folder; OK closes it with true, which makes the caller rescan the folder.
    /// </summary>
    public partial class ManualConvertWindow : Window
    {
        public ManualConvertWindow()
        {
            InitializeComponent();
            this.DataContext = this.ViewModel;
        }

        public ManualConvertWindowViewModel ViewModel { get; } = new ManualConvertWindowViewModel();

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }

    public class ManualConvertWindowViewModel : ViewModelBase
    {
        private string startFolderPath;

        public string StartFolderPath
        {
            get { return startFolderPath; }
            set { startFolderPath = value; RaisePropertyChanged("StartFolderPath"); }
        }
    }
}
