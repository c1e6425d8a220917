/*
 * Dialog window whose OK and Cancel buttons set DialogResult to true or false and close it, so
 * that value becomes what ShowDialog returns. It also raises property change notifications and
 * moves them onto the UI thread when they are called from a background thread.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MultiSnapShotSaveWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiSnapShotSaveWindow : Window, INotifyPropertyChanged
    {
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };
        public MultiSnapShotSaveWindow()
        {
            this.InitializeComponent();
        }

        public void OnPropertyChanged(string name)
        {
            // Calls from a background thread are queued on the application dispatcher and return
            // at once. Other calls raise the event synchronously.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                System.Action action = () =>
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                };
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult applies to a window opened with ShowDialog; the caller receives this
            // value as the result.
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
