/*
 * Modal window for entering a short text, with its main panel bound to the window itself. Every
 * Text assignment reruns ValidateText and then raises the notifications for the error flag,
 * CanCommit and the message, so the bindings refresh together. The text is limited to 10 Shift_JIS
 * bytes and to ASCII characters. Pressing Enter in the text box commits only while the text is
 * valid.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// テキストエディター
    /// </summary>
    /// <remarks>短い文章を入力するウィンドウ</remarks>
    public partial class ShortTextEditorWindow : Window, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        ///  PropertyChangedEventHandler
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        /// <summary>
        /// 追加文字数制限
        /// </summary>
        private const int Max_Text_Count = 10;

        /// <summary>
        /// 編集対象文字列
        /// </summary>
        private string text;

        /// <summary>
        /// true:コマンド許可、false:コマンド不許可
        /// </summary>
        private bool canCommit = true;

        /// <summary>
        /// エラーメッセージの表示をするか
        /// </summary>
        private bool isTextError;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        private string textErrorMessage = string.Empty;
        #endregion

        /// <summary>
        /// ShortTextEditorWindow Constructor
        /// </summary>
        public ShortTextEditorWindow()
        {
            this.InitializeComponent();
            // Bindings inside mainPanel resolve against this window's own properties.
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
                this.OnPropertyChanged("Text");

                this.ValidateText(this.text);
                // ValidateText writes the isTextError field rather than the property, so these
                // notifications are raised here after it runs.
                this.OnPropertyChanged("IsTextError");
                this.OnPropertyChanged("CanCommit");
                this.OnPropertyChanged("TextErrorMessage");

            }
        }

        /// <summary>
        /// エラーである場合にメッセージを表示するかどうか
        /// </summary>
        public bool IsTextError
        {
            get
            {
                return this.isTextError;
            }

            set
            {
                this.isTextError = value;
                this.OnPropertyChanged("IsTextError");
            }
        }

        /// <summary>
        /// このダイアログボックスからOKボタンを押せるかどうか
        /// </summary>
        public bool CanCommit
        {
            // エラーがあると結果を返さないのでOKボタンが使えなくなる。
            // OKボタンのCommandにバインドしたときは正しくEnable/Disableが切り替わるのに、
            // OKボタンの[Click]イベント内ではこのパブリックプロパティの値が0になって正しく取得できないため、
            // OKボタンのCommandにバインドしている。
            get
            {
                // Derived from isTextError alone, so it changes each time Text is revalidated.
                return !this.isTextError;
            }

            set
            {
                this.canCommit = value;
                this.OnPropertyChanged("CanCommit");
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string TextErrorMessage
        {
            get
            {
                return this.textErrorMessage;
            }

            set
            {
                this.textErrorMessage = value;
                this.OnPropertyChanged("TextErrorMessage");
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
        /// 文字数チェック
        /// </summary>
        /// <param name="text">名前を格納している文字列</param>
        public void ValidateText(string text)
        {
            // Clears the flag first but keeps the old message, so only isTextError tells whether
            // the message applies. text must not be null, because GetByteCount throws on null.
            this.isTextError = false;

            // 最大文字数を超えているのかをチェック。
            int byteCount = System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(text);
            // Matches only strings made of characters 0x01 to 0x7F, so any non-ASCII character
            // fails. An empty string matches and passes both checks.
            var isFullHalf = Regex.IsMatch(text, "^[\x01-\x7F]*$");

            // Length is measured in Shift_JIS bytes; for ASCII-only text, 10 bytes means 10
            // characters, so 11 letters fail here. This check runs first, so text that is both too
            // long and non-ASCII reports only the length.
            if (byteCount > Max_Text_Count)
            {
                this.isTextError = true;
                this.TextErrorMessage = "Name is too long. Max length is" + Max_Text_Count + " .";
            }
            else if (!isFullHalf)
            {
                this.isTextError = true;
                this.TextErrorMessage = "Please type using half-width alphanumeric characters.";
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits through the same handler as the OK button, but only when CanCommit is
            // true.
            if(e.Key == Key.Return && this.CanCommit)
            {
                this.OKButton_Click(sender, e);
            }
        }

        /// <summary>
        /// プロパティのChangedイベント処理
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        public void OnPropertyChanged(string name)
        {
            // Raised from a thread marked as background, the event is posted to the UI dispatcher
            // without waiting; from any other thread it fires directly.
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
