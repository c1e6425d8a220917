/*
 * A modal wait window that plays a repeating storyboard while a caller's delegate runs on a
 * BackgroundWorker. It closes itself when the work completes and returns the work's result.
 * Messages and SuspendCloseWindow are dependency properties whose change handlers re-raise
 * PropertyChanged for bindings rooted at mainPanel. Window_Closing cancels every close while
 * SuspendCloseWindow is true, which is the default. So the dialog is ended by the Close override,
 * which the completion handler calls.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// WaitTimeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitTimeWindow : Window,INotifyPropertyChanged
    {
        #region Event

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region DependencyProperty Definition

        /// <summary>
        /// Each registration binds two-way by default and forwards changes to an instance handler
        /// that raises PropertyChanged under the same name.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message",
            typeof(string),
            typeof(WaitTimeWindow),
            new FrameworkPropertyMetadata("Please wait...", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMessageChanged));

        public static readonly DependencyProperty SubMessageProperty = DependencyProperty.Register("SubMessage",
            typeof(string),
            typeof(WaitTimeWindow),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSubMessageChanged));

        /// <summary>
        /// Defaults to true, so the window refuses to close until the Close override lowers it.
        /// </summary>
        public static readonly DependencyProperty SuspendCloseWindowProperty = DependencyProperty.Register("SuspendCloseWindow",
            typeof(bool),
            typeof(WaitTimeWindow),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSuspendCloseWindowChanged));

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
            (obj as WaitTimeWindow).OnMessageChanged(args);
        }

        private void OnMessageChanged(DependencyPropertyChangedEventArgs args)
        {
            // 値が変更されていない場合は処理しない
            if (args.NewValue == args.OldValue)
            {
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
            (obj as WaitTimeWindow).OnSubMessageChanged(args);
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
            (obj as WaitTimeWindow).OnSuspendCloseWindowChanged(args);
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

        #endregion

        /// <summary>
        /// Bindings inside mainPanel resolve against this window.
        /// </summary>
        public WaitTimeWindow()
        {
            InitializeComponent();

            this.mainPanel.DataContext = this;
        }

        public void ShowDialog(Action act)
        {
            // The delegate itself is the worker argument, and worker_DoWork tells Action from
            // Func<object> by its runtime type. The worker starts before the blocking ShowDialog,
            // and its completion handler closes the window.
            this.GetWoker().RunWorkerAsync(act);
            this.ShowDialog();
        }

        /// <summary>
        /// Holds the last non-null result. It is never reset, so a run returning null lets
        /// ShowDialog return an earlier run's value.
        /// </summary>
        private object resultTemp;
        public object ShowDialog(Func<object> act)
        {
            this.GetWoker().RunWorkerAsync(act);
            this.ShowDialog();

            return this.resultTemp;
        }

        private BackgroundWorker GetWoker()
        {
            // A new worker for each call, held only by this local and its running operation.
            // WorkerSupportsCancellation is left at false.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            return worker;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread. An Action leaves e.Result null, and an argument of any
            // other type runs nothing, so the window closes straight away.
            if (e.Argument is Action)
            {
                (e.Argument as Action).Invoke();
            }
            else if (e.Argument is Func<object>)
            {
                e.Result = (e.Argument as Func<object>).Invoke();
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            (sender as BackgroundWorker).DoWork -= new DoWorkEventHandler(worker_DoWork);
            (sender as BackgroundWorker).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            (sender as BackgroundWorker).Dispose();

            // The window closes before the result is stored. ShowDialog's message loop exits only
            // after this handler returns, so the value is already in resultTemp when ShowDialog
            // returns to its caller.
            this.Close();

            if (e.Result != null)
            {
                this.resultTemp = e.Result;
            }
        }

        new public void Close()
        {
            // Lowers the flag so Window_Closing, raised synchronously inside base.Close, lets the
            // close through, then restores the previous value. new hides Window.Close, so this
            // applies only to calls through a WaitTimeWindow reference.
            var suspendCloseWindow = this.SuspendCloseWindow;
            this.SuspendCloseWindow = false;
            base.Close();
            this.SuspendCloseWindow = suspendCloseWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true makes the started storyboard controllable through this window. The cast
            // throws if the resource holds anything but a Storyboard.
            var anim = (Storyboard)this.Resources["animationRepeat"];
            anim.Begin(this, true);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

            // Cancels every close while SuspendCloseWindow is true, including one started by the
            // user.
            e.Cancel = this.SuspendCloseWindow;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            var anim = (Storyboard)this.Resources["animationRepeat"];
        }

        public void OnPropertyChanged(string name)
        {
            // Posts the event through the application dispatcher only when called on a background
            // thread; otherwise it raises the event synchronously.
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
