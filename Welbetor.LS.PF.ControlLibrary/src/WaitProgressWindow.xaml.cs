/*
 * A modal progress window that runs a caller's delegate on a BackgroundWorker while ShowDialog
 * blocks, then closes itself when the work ends and returns the work's result. Display state (two
 * messages, two percentages, visibilities, a view-box flag) lives in dependency properties whose
 * change handlers re-raise PropertyChanged for bindings rooted at mainPanel. Each worker-based
 * ShowDialog overload starts a fresh worker before opening the window. The completion handler
 * stores the result, disposes the worker and calls the Close override, which lowers
 * SuspendCloseWindow around base.Close so Window_Closing lets it through. The Cancel button runs
 * the registered cancel action, requests cancellation and raises CanceldClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// WaitProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitProgressWindow : Window, INotifyPropertyChanged
    {
        private BackgroundWorker worker;

        #region Event

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public event Action<WaitProgressWindow> CanceldClick = sender => { }; 

        #endregion

        #region DependencyProperty Definition

        /// <summary>
        /// Every property below follows the same pattern. It binds two-way by default, and a static
        /// callback casts the sender and forwards to an instance handler. That handler raises
        /// PropertyChanged with the property's name, on whatever thread made the change.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message",
            typeof(string),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata("Please wait...", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMessageChanged));

        public static readonly DependencyProperty SubMessageProperty = DependencyProperty.Register("SubMessage",
            typeof(string),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubMessageChanged));

        /// <summary>
        /// Defaults to true, so the window refuses to close until the Close override lowers it.
        /// </summary>
        public static readonly DependencyProperty SuspendCloseWindowProperty = DependencyProperty.Register("SuspendCloseWindow",
            typeof(bool),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSuspendCloseWindowChanged));

        /// <summary>
        /// There is no coercion or range check, so any int is accepted.
        /// UpdatePercentageFromProgress writes it, but it can also be set directly.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register("Percentage",
            typeof(int),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPercentageChanged));

        public static readonly DependencyProperty SubPercentageProperty = DependencyProperty.Register("SubPercentage",
            typeof(int),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubPercentageChanged));

        public static readonly DependencyProperty MessageVisivilityProperty = DependencyProperty.Register("MessageVisivility",
            typeof(Visibility),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMessageVisivilityChanged));

        public static readonly DependencyProperty SubMessageVisivilityProperty = DependencyProperty.Register("SubMessageVisivility",
            typeof(Visibility),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubMessageVisivilityChanged));

        public static readonly DependencyProperty ViewBoxModeProperty = DependencyProperty.Register("ViewBoxMode",
            typeof(bool),
            typeof(WaitProgressWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewBoxModeChanged));

        #endregion

        #region DependencyProperty Getter/Setter

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        private static void OnMessageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnMessageChanged(args);
        }

        private void OnMessageChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                // NewValue and OldValue are typed object, so == compares references. For a string
                // property this return is reached only when both are the same instance. For boxed
                // int, bool or Visibility values, two separate boxes never match even when equal.
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("Message"));
        }
        
        public string SubMessage
        {
            get
            {
                return (string)GetValue(SubMessageProperty);
            }
            set
            {
                SetValue(SubMessageProperty, value);
            }
        }

        private static void OnSubMessageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnSubMessageChanged(args);
        }

        private void OnSubMessageChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("SubMessage"));
        }

        public bool SuspendCloseWindow
        {
            get
            {
                return (bool)GetValue(SuspendCloseWindowProperty);
            }
            set
            {
                SetValue(SuspendCloseWindowProperty, value);
            }
        }

        private static void OnSuspendCloseWindowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnSuspendCloseWindowChanged(args);
        }

        private void OnSuspendCloseWindowChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("SuspendCloseWindow"));
        }

        public int Percentage
        {
            get
            {
                return (int)GetValue(PercentageProperty);
            }
            set
            {
                SetValue(PercentageProperty, value);
            }
        }

        private static void OnPercentageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnPercentageChanged(args);
        }

        private void OnPercentageChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("Percentage"));
        }

        public int SubPercentage
        {
            get
            {
                return (int)GetValue(SubPercentageProperty);
            }
            set
            {
                SetValue(SubPercentageProperty, value);
            }
        }

        private static void OnSubPercentageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnSubPercentageChanged(args);
        }

        private void OnSubPercentageChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("SubPercentage"));
        }

        public Visibility MessageVisivility
        {
            get
            {
                return (Visibility)GetValue(MessageVisivilityProperty);
            }
            set
            {
                SetValue(MessageVisivilityProperty, value);
            }
        }

        private static void OnMessageVisivilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnMessageVisivilityChanged(args);
        }

        private void OnMessageVisivilityChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("MessageVisivility"));
        }

        public Visibility SubMessageVisivility
        {
            get
            {
                return (Visibility)GetValue(SubMessageVisivilityProperty);
            }
            set
            {
                SetValue(SubMessageVisivilityProperty, value);
            }
        }

        private static void OnSubMessageVisivilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnSubMessageVisivilityChanged(args);
        }

        private void OnSubMessageVisivilityChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("SubMessageVisivility"));
        }

        public bool ViewBoxMode
        {
            get
            {
                return (bool)GetValue(ViewBoxModeProperty);
            }
            set
            {
                SetValue(ViewBoxModeProperty, value);
            }
        }

        private static void OnViewBoxModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as WaitProgressWindow).OnViewBoxModeChanged(args);
        }

        private void OnViewBoxModeChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
                return;
            }

            // PropertyChangedイベントを発生させる
            PropertyChanged(this, new PropertyChangedEventArgs("ViewBoxMode"));
        }
        
        #endregion


        /// <summary>
        /// mainPanel is the binding root, so bindings inside it resolve against this window's
        /// properties. The flags set only the starting visibility; HasButton can change the Cancel
        /// button later.
        /// </summary>
        public WaitProgressWindow(bool isShowCancel = true, bool isShowSecondProgress = false)
        {
            InitializeComponent();

            this.mainPanel.DataContext = this;
            this.Button_Cancel.Visibility = isShowCancel ? Visibility.Visible : Visibility.Collapsed;
            this.SubProgress.Visibility = isShowSecondProgress ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Backing counts. Each public setter recomputes Percentage from both, so setting them in
        /// either order ends with the same Percentage.
        /// </summary>
        private int progressValue;
        private int progressMaximum;

        /// <summary>
        /// Count of the work done; with ProgressMaximum it sets Percentage.
        /// </summary>
        public int ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; this.UpdatePercentageFromProgress(); }
        }

        /// <summary>
        /// Count of the whole work; with ProgressValue it sets Percentage.
        /// </summary>
        public int ProgressMaximum
        {
            get { return progressMaximum; }
            set { progressMaximum = value; this.UpdatePercentageFromProgress(); }
        }

        /// <summary>
        /// Set by the caller when it has changed ProgressValue.
        /// </summary>
        public bool ProgressValuechanged { get; set; }

        /// <summary>
        /// The progress bar shows the done share (the opposite of IndeterminateProgress).
        /// </summary>
        public bool DefiniteProgress
        {
            // This property and IndeterminateProgress both read and write the one
            // MainProgress.IsIndeterminate flag.
            get { return !this.MainProgress.IsIndeterminate; }
            set { this.MainProgress.IsIndeterminate = !value; }
        }

        /// <summary>
        /// The progress bar runs without a known share.
        /// </summary>
        public bool IndeterminateProgress
        {
            get { return this.MainProgress.IsIndeterminate; }
            set { this.MainProgress.IsIndeterminate = value; }
        }

        private void UpdatePercentageFromProgress()
        {
            // Multiplying before dividing keeps integer precision: 37 done of 120 gives 3700 / 120
            // = 30, truncated. A maximum of 0 or below gives 0 instead of a division by zero.
            // There is no clamping, so 150 of 100 gives 150. The multiplication overflows int once
            // progressValue exceeds 21,474,836. Percentage is a dependency property, so this write
            // has to happen on the window's UI thread. That also applies to setting ProgressValue
            // or ProgressMaximum, for example through the Dispatcher from inside the work
            // delegate.
            this.Percentage = this.progressMaximum > 0 ? this.progressValue * 100 / this.progressMaximum : 0;
        }

        /// <summary>
        /// Whether the Cancel button is shown (as the constructor's isShowCancel).
        /// </summary>
        public bool HasButton
        {
            get { return this.Button_Cancel.Visibility == Visibility.Visible; }
            set { this.Button_Cancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The worker starts before the blocking ShowDialog. When called on a UI thread, its
        /// completion handler is posted back to that thread and runs only once ShowDialog's message
        /// loop is pumping. So even work that ends at once closes a window that is already shown.
        /// The second array slot is null because an Action takes no parameters.
        /// </summary>
        public void ShowDialog(Action act)
        {
            this.GetWoker().RunWorkerAsync(new object[2] { act, null });
            this.ShowDialog();
        }

        /// <summary>
        /// Last non-null result of a run that ended without error. It is never reset, so after a
        /// run that returns null or throws, the ShowDialog overloads return a value left from an
        /// earlier run on this window.
        /// </summary>
        private object resultTemp;
        public object ShowDialog(Func<object> act)
        {
            this.GetWoker().RunWorkerAsync(new object[2] { act, null });
            this.ShowDialog();

            return this.resultTemp;
        }


        /// <summary>
        /// Runs the work while the dialog is shown (as ShowDialog(Func&lt;object&gt;)); the work's result.
        /// </summary>
        public object Main(Func<object> act)
        {
            return this.ShowDialog(act);
        }

        /// <summary>
        /// Runs on each Cancel click. Only the overloads taking a cancel action replace it, and
        /// nothing restores the empty default. A null action is skipped by Button_Click.
        /// </summary>
        private Action cancelAction = () => { };
        public object ShowDialog(Func<object> act,Action preCancelAct)
        {
            this.cancelAction = preCancelAct;
            this.GetWoker().RunWorkerAsync(new object[2] { act, null });
            this.ShowDialog();

            return this.resultTemp;
        }

        public object ShowDialog(Func<object[], object> act, params object[] param)
        {
            // param travels in the second slot and reaches act unchanged. With no extra arguments,
            // params gives an empty array, not null.
            this.GetWoker().RunWorkerAsync(new object[2] { act,param});
            this.ShowDialog();

            return this.resultTemp;
        }

        /// <summary>
        /// No worker is started, so the window stays open until the caller calls the Close override
        /// on the UI thread; Window_Closing cancels other closes while SuspendCloseWindow is true.
        /// A Cancel click runs cancelAct. It also calls CancelAsync if an earlier ShowDialog on
        /// this window left a worker in the field.
        /// </summary>
        public void ShowDialogForProvider(Action cancelAct)
        {
            this.cancelAction = cancelAct;
            this.ShowDialog();

        }

        private BackgroundWorker GetWoker()
        {
            // A new worker for each call replaces the field, which Button_Click and
            // GetBackgroundWorkerCancellationPending read. WorkerSupportsCancellation must be
            // true, otherwise CancelAsync throws InvalidOperationException.
            this.worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.WorkerSupportsCancellation = true;
            return worker;
        }

        /// <summary>
        /// Runs on a thread-pool thread and unpacks the object[2] built by the ShowDialog
        /// overloads. The delegate's runtime type picks the call: an Action leaves e.Result null,
        /// and any other type runs nothing. Cancellation is only a flag, so the work must poll
        /// GetBackgroundWorkerCancellationPending itself. An exception the work throws is caught by
        /// the worker and reported as e.Error.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as object[];
            var act = args[0];
            var param = args[1] as object[];
            if (act is Action)
            {
                (act as Action).Invoke();
            }
            else if (act is Func<object>)
            {
                e.Result = (act as Func<object>).Invoke();
            }
            else if (act is Func<object[], object>)
            {
                e.Result = (act as Func<object[], object>).Invoke(param);
            }
        }

        /// <summary>
        /// Runs on the thread that called RunWorkerAsync, once the work has returned or thrown.
        /// Both handlers are detached so the disposed worker keeps no reference to this window.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            (sender as BackgroundWorker).DoWork -= new DoWorkEventHandler(worker_DoWork);
            (sender as BackgroundWorker).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            BackgroundWorker senderBackgroundWorker = sender as BackgroundWorker;
            // The && stops before e.Result when the work threw, because reading Result after an
            // error throws. The ShowDialog overload then returns whatever resultTemp already held.
            if (e.Error == null && e.Result != null)
            {
                this.resultTemp = e.Result;
            }
            senderBackgroundWorker.Dispose();
            // Goes through the Close override so the window closes even while SuspendCloseWindow
            // is true.
            this.Close();
        }

        /// <summary>
        /// new hides Window.Close rather than overriding it, so only calls through a
        /// WaitProgressWindow reference take this path. A call through a Window reference runs the
        /// base method and is cancelled while SuspendCloseWindow is true. Window_Closing runs
        /// synchronously inside base.Close and reads the lowered flag, and the old value is
        /// restored afterwards.
        /// </summary>
        new public void Close()
        {
            var suspendCloseWindow = this.SuspendCloseWindow;
            this.SuspendCloseWindow = false;
            base.Close();
            this.SuspendCloseWindow = suspendCloseWindow;
        }

        /// <summary>
        /// Backgroundworkerにキャンセルが要求されているか
        /// </summary>
        /// <returns></returns>
        public bool GetBackgroundWorkerCancellationPending()
        {
            // Polled from the work delegate to notice a Cancel click. It reads the latest worker
            // and throws NullReferenceException if no worker-based ShowDialog has run on this
            // window yet.
            return this.worker.CancellationPending;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The message changes first so the window shows "Canceling" while the work winds down.
            // CancelAsync only sets CancellationPending; the window stays open until the work
            // returns and the completion handler closes it. CanceldClick is raised on every click,
            // with or without a worker.
            this.Message = "Canceling";
            if (this.worker != null)
            {
                //Backgroundworkerへキャンセル要求を出す
                if (this.cancelAction != null) this.cancelAction();
                this.worker.CancelAsync();
            }
            else
            {
                if (this.cancelAction != null)
                {
                    this.cancelAction();
                }
            }
            this.CanceldClick(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close, including the title-bar button, is cancelled while SuspendCloseWindow is
            // true, which is its default.
            e.Cancel = SuspendCloseWindow;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        public void OnPropertyChanged(string name)
        {
            // Only background threads are marshalled, and then asynchronously through BeginInvoke.
            // The dependency-property handlers above do not use this method; they raise
            // PropertyChanged directly on the thread of the change.
            if (System.Windows.Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action callback = () =>
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(callback, null);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
