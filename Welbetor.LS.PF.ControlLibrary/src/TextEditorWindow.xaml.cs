/*
 * Modal window for editing free text with no validation. Its main panel binds to the window's own
 * Text property, which raises a change notification. OK and Cancel set DialogResult to true or
 * false and close the window, and a close through the title bar leaves DialogResult false.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// テキストエディター
    /// </summary>
    public partial class TextEditorWindow : Window, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        ///  PropertyChangedEventHandler
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        /// <summary>
        /// 編集対象文字列
        /// </summary>
        private string text;

        #endregion

        /// <summary>
        /// TextEditorWindow Constructor
        /// </summary>
        public TextEditorWindow()
        {
            this.InitializeComponent();
            // Bindings inside mainPanel resolve against this window, so the XAML reads and writes
            // Text directly.
            this.mainPanel.DataContext = this;
        }

        #region Properties

        /// <summary>
        /// 編集対象文字列
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
                // Raised on every assignment, even when the value is unchanged.
                this.OnPropertyChanged("Text");
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// OKボタン押下
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;         // ウィンドウを閉じるかタイトルバーの［閉じる］ボタンを押す
            this.Close();                     // ウィンドウを閉じる
        }

        /// <summary>
        /// Cancelボタン押下
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;    // Cancelボタをクリック
            this.Close();                 // ウィンドウを閉じる
        }

        /// <summary>
        /// ウィンドウクローズ時の処理
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生状態</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.DialogResult.HasValue)
            {
                // タイトル バーの[閉じる] ボタンをクリックしウィンドウを閉じる
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// プロパティのChangedイベント処理
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        public void OnPropertyChanged(string name)
        {
            // On a thread flagged as background, such as a pool thread, the event is posted to the
            // UI dispatcher with BeginInvoke and the call returns at once. Any other thread raises
            // it directly, relying on the empty default handler so that the invocation has a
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
        #endregion
    }
}
