/*
 * Shows a modal window with a message and a progress bar while an action runs on a thread-pool
 * thread, then closes it when the action ends. ShowDialog(Action) raises isWorking, and
 * Window_Closing refuses to close while it is set. The bar is indeterminate until Percentage is
 * first set. The cancel button only raises CanceldClick and does not stop the action.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// 処理中に表示する待機ウィンドウ。ShowDialog に渡した処理が終わると閉じる。
    /// </summary>
    public partial class WaitProgressWindow : Window, INotifyPropertyChanged
    {
        private string message;
        private int percentage;
        private bool viewBoxMode;
        private bool isWorking;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// キャンセルボタンが押されたときに発生する
        /// </summary>
        public event Action<WaitProgressWindow> CanceldClick;

        /// <param name="isCancelable">キャンセルボタンを表示するか</param>
        public WaitProgressWindow(bool isCancelable)
        {
            InitializeComponent();
            // Binding to itself lets the window's bindings follow Message and Percentage through
            // PropertyChanged.
            this.DataContext = this;
            this.cancelButton.Visibility = isCancelable ? Visibility.Visible : Visibility.Collapsed;
            // 進捗を設定しない呼び出し元では進捗不定で表示する
            this.progressBar.IsIndeterminate = true;
        }

        public WaitProgressWindow(Window owner, string message, bool isCancelable, string title)
            : this(isCancelable)
        {
            this.Owner = owner;
            this.Message = message;
            this.Title = title;
        }

        /// <summary>
        /// 表示メッセージ
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// 進捗率(0-100)
        /// </summary>
        public int Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                // Any set value, even 0, switches the bar to determinate, and nothing here
                // switches it back.
                this.progressBar.IsIndeterminate = false;
                OnPropertyChanged(nameof(Percentage));
            }
        }

        /// <summary>
        /// ウィンドウの大きさに合わせて内容を拡大縮小するか
        /// </summary>
        public bool ViewBoxMode
        {
            get { return viewBoxMode; }
            set
            {
                viewBoxMode = value;
                this.viewBox.Stretch = value ? System.Windows.Media.Stretch.Uniform : System.Windows.Media.Stretch.None;
            }
        }

        /// <summary>
        /// action を別スレッドで実行し、終わるまでモーダル表示する
        /// </summary>
        public bool? ShowDialog(Action action)
        {
            // This is set before the window is shown, so a close attempt during loading is
            // refused.
            this.isWorking = true;
            // Starting the work on Loaded means it begins only once the window is on screen, while
            // ShowDialog below blocks the caller until Close.
            this.Loaded += async (s, e) =>
            {
                try
                {
                    await Task.Run(action);
                }
                finally
                {
                    // This must be cleared before Close, otherwise Window_Closing cancels the
                    // close. Being in finally, the window also closes when the action throws.
                    this.isWorking = false;
                    this.Close();
                }
            };
            return this.ShowDialog();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CanceldClick?.Invoke(this);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 処理中は閉じない
            e.Cancel = this.isWorking;
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
