/*
 * Shows a modal-style progress window while a supplied action runs on a BackgroundWorker that
 * starts as soon as the window is constructed. When the source is initialized, the title-bar
 * system menu is removed, so the window offers no close box and the progress bar is colored blue.
 * When the work finishes, the completion handler disposes the worker and closes the window. Any
 * exception thrown by the action is then rethrown on the thread that started the worker.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Interop;
using System.Windows.Media;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// FWWriteProgress.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class FWWriteProgress : Window
    {
        private const int GWL_STYLE = -16;       //ウィンドウのスタイル設定
        /// <summary>
        /// Clearing this style bit hides the system menu along with its close box.
        /// </summary>
        private const int WS_SYSMENU = 0x00080000;  //システムメニューが表示されているウィンドウのスタイル値

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// One worker is created per window and is disposed in the completion handler.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        private Action action;

        public FWWriteProgress(object context, Action action)
        {
            InitializeComponent();

            // コンテキストをセット
            this.DataContext = context;

            this.action = action;
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += RunWorkerCompleted;
            // The work starts before the window is shown, and the completed handler runs on the UI
            // thread because the worker is started from it.
            worker.RunWorkerAsync();

            this.Owner = System.Windows.Application.Current.MainWindow;
        }
        /// <summary>
        /// The native handle exists only from this point on, so the style change cannot be made in
        /// the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            //システムメニューを無効にする
            var hWnd = new WindowInteropHelper(this).Handle;
            var style = GetWindowLong(hWnd, GWL_STYLE);
            // Only bit 0x00080000 is cleared; all other style bits keep their current values.
            style &= (~WS_SYSMENU);
            SetWindowLong(hWnd, GWL_STYLE, style);

            PBARProcess.Foreground = Brushes.Blue;
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // With a null action the work ends at once and the window closes.
            if (action == null) return;
            action();
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker.Dispose();
            // The window is closed before any rethrow so it does not stay open after a failure.
            this.Close();
            if (e.Error != null)
            {
                // Capture keeps the exception's original stack trace when it is rethrown here on
                // the UI thread.
                ExceptionDispatchInfo.Capture(e.Error).Throw();
            }
        }

    }
}
