/*
 * Runs a dialog that collects a file-name suffix and a protocol name, checks both as the user
 * types, and asks before replacing an existing protocol file. Setting SuffixText or ProtocolText
 * runs its check function, sets IsSuffixError or IsErrorProtocol, and those setters recompute the
 * combined IsError flag. UserProtocol and File_Extension must be set before OK is pressed, because
 * OK builds the target path from them. OK returns DialogResult true only when no file exists at
 * that path or the user confirms the overwrite. Closing the window any other way leaves
 * DialogResult false.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Text;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AnalyzeBatchWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AnalyzeBatchWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Captured once at construction, so every protocol name built by InitialProtocolSuffix
        /// uses the same timestamp.
        /// </summary>
        private DateTime sampleDateTime = DateTime.Now;
        private string suffixText = "";
        /// <summary>
        /// Limit in UTF-8 bytes, not characters, checked by CheckError.
        /// </summary>
        private int maxSuffixByteCount = 30;
        private int maxProtocolByteCount = 50;
        private string exampleText = "";
        private string description = "";
        private string protocolText = "Protocol";
        private string initialProtocolSuffix;

        /// <summary>
        /// Starts with an empty delegate, so OnPropertyChanged can invoke it directly even when
        /// nothing has subscribed.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private Func<string, string> exampleTextFunc;
        private Func<string, bool> errorCheckFunc = new Func<string, bool>(_ => { return false; });
        private Func<string, bool> protocolEerrorCheckFunc = new Func<string, bool>(_ => { return false; });

        private bool isSuffixError;
        private bool isErrorProtocol;
        private bool isError;

        private string userProtocol;
        private string file_Extension;

        public AnalyzeBatchWindow()
        {
            InitializeComponent();
            // Makes the window its own binding source, so XAML bindings resolve against the
            // properties below.
            this.DataContext = this;

            this.exampleTextFunc = (CreateDefaultExampleText);
            this.errorCheckFunc = (CheckError);
            this.ProtocolEerrorCheckFunc = (ProtocolCheckError);
        }
        public string SuffixText
        {
            get { return this.suffixText; }
            set
            {
                this.suffixText = value;
                OnPropertyChanged("SuffixText");

                // An empty suffix is allowed and clears the suffix error without calling the
                // check.
                if (suffixText == null || suffixText == "")
                {
                    this.IsSuffixError = false;
                }
                else
                {
                    this.IsSuffixError = this.ErrorCheckFunc(suffixText);
                }
                // The example is built by CreateDefaultExampleText directly. For example, suffix
                // "A" gives "<Date and Time>_A".
                this.ExampleText = this.CreateDefaultExampleText(this.suffixText);
            }
        }
        public int MaxSuffixByteCount
        {
            get { return this.maxSuffixByteCount; }
            set
            {
                this.maxSuffixByteCount = value;
                OnPropertyChanged("MaxSuffixByteCount");
            }
        }

        public int MaxProtocolByteCount
        {
            get { return this.maxProtocolByteCount; }
            set
            {
                this.maxProtocolByteCount = value;
                OnPropertyChanged("MaxProtocolByteCount");
            }
        }

        public string ExampleText
        {
            get { return this.exampleText; }
            set
            {
                this.exampleText = value;
                OnPropertyChanged("ExampleText");
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                OnPropertyChanged("Description");
            }
        }

        public string InitialProtocolSuffix
        {
            set
            {
                this.initialProtocolSuffix = value;
                // Appends to the current ProtocolText, so with the default "Protocol" and suffix
                // "X" the result is "Protocol_<yyyyMMddHHmmss>_X". Setting this property again
                // appends another timestamp and suffix.
                this.ProtocolText = this.ProtocolText + "_" + this.sampleDateTime.ToString("yyyyMMddHHmmss") + "_" + this.initialProtocolSuffix;
            }
        }

        public string ProtocolText
        {
            get { return this.protocolText; }
            set
            {
                this.protocolText = value;
                OnPropertyChanged("ProtocolText");
                // Assigning IsErrorProtocol also updates IsError through its setter.
                IsErrorProtocol = ProtocolCheckError(this.protocolText);
            }
        }

        public Func<string, string> ExampleTextFunc
        {
            get
            {
                return this.exampleTextFunc;
            }
            set
            {
                this.exampleTextFunc = value;
                OnPropertyChanged("ExampleTextFunc");
            }
        }
        public bool IsSuffixError {
            get
            {
                return isSuffixError;
            }
            set {
                isSuffixError = value;
                // IsError is recomputed and notified before IsSuffixError's own notification is
                // raised.
                IsError = (isErrorProtocol || isSuffixError);
                OnPropertyChanged("IsSuffixError");
            }
        }
        public bool IsErrorProtocol {
            get
            {
                return isErrorProtocol;
            }
            set
            {
                isErrorProtocol = value;
                IsError = (isErrorProtocol||isSuffixError);
                OnPropertyChanged("IsErrorProtocol");
            }
        }
        public bool IsError {
            get
            {
                return isError;
            }
            set
            {
                isError = value;
                OnPropertyChanged("IsError");
            }
        }

        public string UserProtocol {
            set {
                this.userProtocol = value;
            }
        }

        public string File_Extension {
            set {
                this.file_Extension = value;
            }
        }

        public Func<string, bool> ErrorCheckFunc
        {
            get
            {
                return errorCheckFunc;
            }

            set
            {
                errorCheckFunc = value;
                OnPropertyChanged("ErrorCheckFunc");
            }
        }

        public Func<string, bool> ProtocolEerrorCheckFunc
        {
            get { return this.protocolEerrorCheckFunc; }

            set
            {
                this.protocolEerrorCheckFunc = value;
                OnPropertyChanged("ProtocolEerrorCheckFunc");
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DefaulPreviewOK())
            {
                this.DialogResult = true;
                this.Close();
            }
        }
        private bool DefaulPreviewOK()
        {
            Boolean result = true;
            // Path.Combine throws on a null part, so userProtocol and file_Extension must be set
            // before OK is pressed.
            if (File.Exists(Path.Combine(this.userProtocol, this.protocolText + this.file_Extension)))
            {
                // Cancel returns false, so the dialog stays open and the user can edit the name.
                result = (MessageBox.Show(this, "This protocol name (" + this.ProtocolText + ") already exists. The existing file will be replaced.", AppProvider.Current.SoftwareName,
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK);
            }
            return result;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Covers closing through the title bar, where neither button has set a result.
            if (!this.DialogResult.HasValue)
            {
                this.DialogResult = false;
            }
        }
        private string CreateDefaultExampleText(string suffix)
        {
            return "<Date and Time>_" + suffix;
        }
        private bool CheckError(string str)
        {
            // result is true when FileUtil.CheckInvalidCharInFileName returns false, and that
            // counts as an error.
            Boolean result = FileUtil.CheckInvalidCharInFileName(str) ? false : true;
            int len_Suffix = System.Text.Encoding.UTF8.GetByteCount(str);
            // For example, with the limit of 30, eleven characters of three UTF-8 bytes each make
            // 33 bytes and are flagged as an error.
            if (result || (len_Suffix) > maxSuffixByteCount)
            {
                return true;
            }

            return false;
        }

        private bool ProtocolCheckError(string str)
        {
            // Length counts UTF-16 characters against a fixed 50. It does not use
            // MaxProtocolByteCount.
            if (str.Length == 0 || str.Length > 50)
            {
                // The out-of-range branch sets IsErrorProtocol itself and then returns true. The
                // ProtocolText setter assigns the same value again.
                this.IsErrorProtocol = true;
                return this.IsErrorProtocol;
            }
            else
            {
                return !FileUtil.CheckInvalidCharInFileName(str);
            }

        }

        public void OnPropertyChanged(string name)
        {
            // On a background thread, the event is queued to the application dispatcher and raised
            // later. Otherwise it is raised synchronously on the calling thread.
            if (System.Windows.Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action action = () => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
