/*
 * Shows a view model in a modal dialog and can also run background work behind a modal window. As
 * the export settings dialog its DataContext is an ImageExportSettingViewModel: OK asks the
 * model's PreviewOKFunc and uses the answer as DialogResult, and Cancel sets false. The ShowDialog
 * overloads start a BackgroundWorker with the given delegate before showing the window. When the
 * work completes, the handler unhooks and disposes the worker and keeps any non-null result, which
 * the Func overload returns after the modal call ends.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ムービー設定画面
    /// </summary>
    public partial class MovieSettingWindow : Window, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Holds the last non-null result of a Func run; it is left unchanged when the work throws
        /// or returns null.
        /// </summary>
        private object resultTemp;

        /// <summary>
        ///  PropertyChangedEventHandler
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };
        #endregion

        #region Constractor

        public MovieSettingWindow(ImageExportSettingViewModel setting)
        {
            this.InitializeComponent();
            this.DataContext = setting;
            this.Title = setting.Header;                // キャプションの設定
            this.Owner = Application.Current.MainWindow; // オーナーの設定
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null when DataContext holds anything other than an ImageExportSettingViewModel.
        /// </summary>
        public ImageExportSettingViewModel VM
        {
            get
            {
                return this.DataContext as ImageExportSettingViewModel;
            }
        }
        #endregion

        #region Method
        
        public void ShowDialog(Action act)
        {
            // BackgroundWorkerクラスを初期化します
            var worker = GetWoker();

            // RunWorkerAsync returns at once, so the work is already started when the modal loop
            // of ShowDialog begins.
            worker.RunWorkerAsync(act);

            this.ShowDialog();
        }

        public object ShowDialog(Func<object> act)
        {
            // BackgroundWorkerクラスを初期化します
            var worker = GetWoker();

            // Windowが表示されたらBackgroundWorkerを開始します
            worker.RunWorkerAsync(act);

            this.ShowDialog();

            return this.resultTemp;
        }

        private BackgroundWorker GetWoker()
        {
            var worker = new BackgroundWorker();

            // DoWorkイベントハンドラを指定します
            worker.DoWork += this.worker_DoWork;

            // RunWorkerCompletedイベントハンドラを指定します
            worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;

            return worker;
        }

        /// <summary>
        /// DoWork
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The delegate type picks the path: an Action only runs, while a Func<object> also
            // stores its return value as the worker's result.
            if (e.Argument is Action)
            {
                (e.Argument as Action).Invoke();
            }
            else if (e.Argument is Func<object>)
            {
                // If the work throws, BackgroundWorker passes the exception to RunWorkerCompleted,
                // which then leaves e.Result unread.
                e.Result = (e.Argument as Func<object>).Invoke();
            }
        }

        /// <summary>
        /// RunWorkerCompleted
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            (sender as BackgroundWorker).DoWork -= this.worker_DoWork;
            (sender as BackgroundWorker).RunWorkerCompleted -= this.worker_RunWorkerCompleted;
            (sender as BackgroundWorker).Dispose();
            this.Close();

            // BackgroundWorker raises this through the context that started it, normally the UI
            // thread. A result is kept only when the work finished without an error.
            if (e.Error == null && e.Result != null)
            {
                this.resultTemp = e.Result;
            }
        }

        /// <summary>
        /// ウィンドウのクローズ
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// ウィンドウ表示時
        /// </summary>
        /// <param name="sender">ボタンの発生源</param>
        /// <param name="e">イベント引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// プロパティ更新時
        /// </summary>
        /// <param name="name">プロパティ名</param>
        public void OnPropertyChanged(string name)
        {
            // On a thread marked as background, such as a BackgroundWorker's pool thread, the
            // event is posted to the UI dispatcher without waiting; on other threads it fires
            // directly. The event starts with an empty handler, so the direct call always has a
            // target.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action act = () => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                Application.Current.Dispatcher.BeginInvoke(act, null);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// OK ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window whatever its value, so a cancelled
            // folder pick or a declined overwrite closes the dialog with false.
            var result = this.VM.PreviewOKFunc(this.VM);
            this.DialogResult = result;
        }

        /// <summary>
        /// Cancel ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
