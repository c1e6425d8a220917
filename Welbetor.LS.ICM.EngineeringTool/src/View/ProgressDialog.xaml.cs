using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.EngineeringTool;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    public partial class ProgressDialog : Window
    {
        // Methods for working with the Win32 API
        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true, PreserveSig = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetMenuItemInfo(IntPtr hMenu, uint uItem, bool fByPosition, ref MENUITEMINFO lpmii);

        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// SetClassLong writes the window class, so the style change applies to the class and not
        /// only to this window.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint SetClassLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("User32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetClassLong(IntPtr hWnd, int nIndex);

        // Constants for working with the Win32 API
        private const uint MIIM_STATE = 1;
        private const uint MF_ENABLED = 0;
        private const uint MFS_GRAYED = 0x00000003;
        private const uint MFS_DISABLED = MFS_GRAYED;
        private const uint MFS_ENABLED = MF_ENABLED;
        private const uint SC_CLOSE = 0xf060;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;
        /// <summary>
        /// GCL_STYLE selects the class style value. CS_NOCLOSE is the bit in it that takes Close
        /// off the window menu.
        /// </summary>
        private const int GCL_STYLE = (-26);
        private const uint CS_NOCLOSE = 0x200;
        private const uint CS_DROPSHADOW = 0x00020000;

        private readonly BackgroundWorker worker;

        /// <summary>
        /// The "Text" property that can be used in the user interface.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ProgressDialog),
                new UIPropertyMetadata(""));

        /// <summary>
        /// Gets or sets the "Text" property that can be used in the user interface.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The "Status" dependency property that can be used in the user interface.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(string), typeof(ProgressDialog),
                new UIPropertyMetadata(""));

        /// <summary>
        /// Gets or sets the "Status" dependency property that can be used in the user interface.
        /// </summary>
        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// The "IsProgressEnable" dependency property that can be used in the user interface.
        /// </summary>
        public static readonly DependencyProperty IsProgressEnableProperty =
            DependencyProperty.Register("IsProgressEnable", typeof(bool), typeof(ProgressDialog),
                new UIPropertyMetadata(true, new PropertyChangedCallback(IsProgressEnable_Changed)));

        public bool IsProgressEnable
        {
            get { return (bool)GetValue(IsProgressEnableProperty); }
            set { SetValue(IsProgressEnableProperty, value); }
        }

        /// <summary>
        /// grid1 holds the progress bar. Collapsed frees its space, so with SizeToContent=Height
        /// the window shrinks. The default is true, so this runs only when a caller changes the
        /// value.
        /// </summary>
        public static void IsProgressEnable_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressDialog md = (ProgressDialog)obj;
            Visibility ipeVal = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            md.grid1.Visibility = ipeVal;
        }

        /// <summary>
        /// The "Progress" dependency property that can be used in the user interface.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(int), typeof(ProgressDialog),
                new UIPropertyMetadata(0, null, new CoerceValueCallback(CoerceProgress)));

        /// <summary>
        /// Gets or sets the "Progress" property that can be used in the user interface.
        /// </summary>
        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Restricts the value range of the progress value.
        /// </summary>
        /// <param name="d">caller</param>
        /// <param name="obj">progress value</param>
        /// <returns>restricted progress value</returns>
        public static object CoerceProgress(DependencyObject d, object obj)
        {
            // Clamps to the bar's 0–100 range, e.g. 150 becomes 100 and -5 becomes 0, so callers
            // can pass raw percentages.
            int value = (int)obj;
            if (value > 100)
            {
                value = 100;
            }
            else if (value < 0)
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// The "IsCancelEnable" dependency property that can be used in the user interface.
        /// </summary>
        public static readonly DependencyProperty IsCancelEnableProperty =
            DependencyProperty.Register("IsCancelEnable", typeof(bool), typeof(ProgressDialog),
                new UIPropertyMetadata(true, new PropertyChangedCallback(IsCancelEnable_Changed)));

        /// <summary>
        /// Gets or sets the "IsCancelEnable" dependency property that can be used in the user interface.
        /// </summary>
        public bool IsCancelEnable
        {
            get { return (bool)GetValue(IsCancelEnableProperty); }
            set { SetValue(IsCancelEnableProperty, value); }
        }

        /// <summary>
        /// Called when the "IsCancelEnable" value changes.
        /// </summary>
        /// <param name="obj">caller</param>
        /// <param name="e">property change data</param>
        public static void IsCancelEnable_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressDialog md = (ProgressDialog)obj;
            Visibility ipeVal = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            // With the button hidden, the dialog offers no way to request cancellation, because
            // the title bar Close is disabled as well.
            md.btnStop.Visibility = ipeVal;
        }

        /// <summary>
        /// Occurs when an exception is raised within the DoWork() method.
        /// </summary>
        public Exception Error
        {
            // Set only in RunWorkerCompleted. It stays null unless the work threw.
            get;
            private set;
        }

        /// <summary>
        /// Contains the result from the DoWork() method.
        /// </summary>
        public object Result
        {
            // Null unless the work completed without an error or a cancellation.
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the Cancel button has been pressed.
        /// </summary>
        public bool Cancelled
        {
            // Set only by the Cancel button. It records the request, not whether the work actually
            // stopped.
            get;
            private set;
        }

        /// <summary>
        /// Event IDs.
        /// </summary>
        public static readonly RoutedEvent CancelEvent =
            EventManager.RegisterRoutedEvent("Cancel",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(ProgressDialog));

        /// <summary>
        /// Event raised when the Cancel button is pressed.
        /// </summary>
        public event RoutedEventHandler Cancel
        {
            add { AddHandler(CancelEvent, value); }
            remove { RemoveHandler(CancelEvent, value); }
        }

        /// <summary>
        /// カスタム イベントを発行
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // the button will remain disabled until completion
            this.btnStop.IsEnabled = false;
            // set cancel flag
            this.worker.CancelAsync();

            // 自作イベント
            Cancelled = true;

            // カスタム イベント作成
            RoutedEventArgs customEvent = new RoutedEventArgs(CancelEvent);
            // カスタム イベント発行
            this.RaiseEvent(customEvent);
        }

        /// <summary>
        /// Form constructor.
        /// </summary>
        public ProgressDialog()
        {
            InitializeComponent();

            this.Cancelled = false;
            this.Result = null;
            this.Error = null;
            this.worker = new BackgroundWorker();

            // The dialog is its own DataContext, so the XAML bindings to Text, Status and Progress
            // resolve to these dependency properties.
            this.DataContext = this;

            // The HWND exists only once the window is shown. Before Loaded, EnableCloseButton
            // would find no HwndSource and do nothing.
            this.Loaded += ((s, e) => { EnableCloseButton(this, false); });
        }

        /// <summary>
        /// The constructor that directly receives the status value.
        /// </summary>
        /// <param name="text">state</param>
        public ProgressDialog(string text, bool isShowProgressBar, bool isEnableCancellation)
            : this()
        {
            Text = text;
            IsProgressEnable = isShowProgressBar;
            IsCancelEnable = isEnableCancellation;
        }

        public ProgressDialog(string text)
            : this()
        {
            Text = text;
        }

        /// <summary>
        /// Disables the cancel button on the UI thread.
        /// </summary>
        private void DisableCancelButtonOnException()
        {
            // Called from the worker thread, so the button is changed through the dispatcher.
            // BeginInvoke lets the worker go on to rethrow without waiting.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new SendOrPostCallback((b) => { this.btnStop.IsEnabled = false; }),
                                        null);
        }

        /// <summary>
        /// Start the thread and prepare it for processing.
        /// </summary>
        /// <param name="workHandler">thread processing</param>
        /// <returns>True if the processing completed without error or cancellation</returns>
        public bool RunWorkerThread(DoWorkEventHandler workHandler)
        {
            // The argument is null, so e.Argument in the handler is null.
            return RunWorkerThread(null, workHandler);
        }

        DoWorkEventHandler workCallback = null;

        /// <summary>
        /// Start the thread and prepare it for processing.
        /// </summary>
        /// <param name="argument">Processing argument</param>
        /// <param name="workHandler">thread processing</param>
        /// <returns>True if the processing completed without error or cancellation</returns>
        public bool RunWorkerThread(object argument, DoWorkEventHandler workHandler)
        {
            if (workHandler == null)
            {
                throw new ArgumentNullException("workHandler");
            }
            // The DoWork lambda reads this field when it runs, so it calls the handler stored by
            // the latest call.
            workCallback = workHandler;

            // Register a delegate (only needs to be done once).
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler((s, e) =>
            {
                try
                {
                    workCallback(s, e);
                }
                catch (Exception)
                {
                    // In the event of an exception such as access permissions, the Cancel button for the progress dialog may not return accurate results.
                    DisableCancelButtonOnException();
                    // Rethrowing lets BackgroundWorker pass the exception to RunWorkerCompleted as
                    // e.Error. That sets Error and makes RunWorkerThread return false.
                    throw;
                }
            });
            this.worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            // Both events are raised on the thread that called RunWorkerAsync, here the UI thread,
            // so their handlers may touch controls directly. Setting DialogResult there closes the
            // window and ends ShowDialog, which is allowed only because the window is shown
            // modally.
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // Start execution.
            this.worker.RunWorkerAsync(argument);

            // Display the dialog with the ShowDialog method.
            return this.ShowDialog() == true;
        }

        /// <summary>
        /// Processing when progress is reported during event processing.
        /// </summary>
        /// <param name="sender">caller</param>
        /// <param name="e">event data</param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // progress indicator progress setting
            this.Progress = e.ProgressPercentage;
            // UserState is optional. A null state leaves the status text unchanged.
            if (e.UserState != null)
            {
                this.UpdateStatus(e.UserState.ToString());
            }
        }

        /// <summary>
        /// Processing when event processing is completed.
        /// </summary>
        /// <param name="sender">caller</param>
        /// <param name="e">event data</param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // error has occurred
            if (e.Error != null)
            {
                // On error, Result stays null and Progress is not forced to 100.
                Error = e.Error;
            }
            // The process has not been canceled.
            else if (!e.Cancelled)
            {
                // e.Result is read only when there was neither an error nor a cancellation,
                // because reading it in those cases throws.
                Result = e.Result;
                // Forced to 100 because the work may never report a final percentage.
                Progress = 100;
            }

            // stop button invalidated
            this.btnStop.IsEnabled = false;

            // stops the dialog
            DialogResult = Error == null && !e.Cancelled;
        }

        #region UI関連
        /// <summary>
        /// Update the progress bar value.
        /// </summary>
        /// <param name="progress">progress bar value</param>
        public void UpdateProgress(int progress)
        {
            // Application.Current.Dispatcher belongs to the UI thread. From the worker, the call
            // is queued with BeginInvoke and runs again on the UI thread, where the else branch
            // sets the property. The worker never waits for the update. UpdateStatus and
            // UpdateTitle follow the same pattern.
            System.Windows.Threading.Dispatcher disp = System.Windows.Application.Current.Dispatcher;
            if (disp.CheckAccess() == false)
            {
                disp.BeginInvoke(new SendOrPostCallback((b) => { UpdateProgress(progress); }), progress);
            }
            else
            {
                this.Progress = progress;
            }
        }

        /// <summary>
        /// Update the status.
        /// </summary>
        /// <param name="status">status</param>
        public void UpdateStatus(string status)
        {
            System.Windows.Threading.Dispatcher disp = System.Windows.Application.Current.Dispatcher;
            if (disp.CheckAccess() == false)
            {
                disp.BeginInvoke(new SendOrPostCallback((b) => { UpdateStatus(status); }), status);
            }
            else
            {
                this.Status = status;
            }
        }

        /// <summary>
        /// Rewrite progress dialog title (specified value from other thread).
        /// </summary>
        /// <param name="title">title</param>
        public void UpdateTitle(string title)
        {
            // Text is bound to both the window title and the first line of the dialog, so both
            // change.
            System.Windows.Threading.Dispatcher disp = System.Windows.Application.Current.Dispatcher;
            if (disp.CheckAccess() == false)
            {
                disp.BeginInvoke(new SendOrPostCallback((b) => { UpdateTitle(title); }), title);
            }
            else
            {
                // prints the title string
                this.Text = title;
            }
        }

        /// <summary>
        /// 表示している <see cref="Window"/> のタイトル バーにある [閉じる] ボタンの有効 / 無効を切り替えます
        /// </summary>
        /// <param name="window">[閉じる] ボタンの状態を更新する <see cref="Window"/></param>
        /// <param name="enable">[true] ならボタンを有効化 / [false] ならボタンを無効化</param>
        public static void EnableCloseButton(Window window, bool enable)
        {
            // Returns without effect until the window has an HWND.
            var hwndSource = PresentationSource.FromVisual(window) as System.Windows.Interop.HwndSource;
            if (hwndSource == null)
            {
                return;
            }

            // With bRevert false, the current window menu is returned for editing rather than
            // reset.
            var hMenu = GetSystemMenu(hwndSource.Handle, false);
            if (hMenu != IntPtr.Zero)
            {
                // cbSize must equal the marshalled MENUITEMINFO size. MIIM_STATE means only fState
                // is applied, so the other fields may stay zero.
                var mii = new MENUITEMINFO()
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO)),
                    fMask = MIIM_STATE,
                    fType = 0,
                    fState = (enable ? MFS_ENABLED : MFS_DISABLED)
                };

                // With fByPosition false, SC_CLOSE is treated as a command ID, so the Close item
                // is found wherever it sits in the menu.
                SetMenuItemInfo(hMenu, SC_CLOSE, false, ref mii);
            }

            // Only the CS_NOCLOSE bit is set or cleared. The other class style bits are written
            // back as read.
            var style = GetClassLong(hwndSource.Handle, GCL_STYLE);
            if (enable)
            {
                SetClassLong(hwndSource.Handle, GCL_STYLE, (int)(style & ~CS_NOCLOSE));
            }
            else
            {
                SetClassLong(hwndSource.Handle, GCL_STYLE, (int)(style | CS_NOCLOSE));
            }
            // SWP_FRAMECHANGED makes the frame be recalculated and redrawn, so the title bar shows
            // the new Close state. NOSIZE, NOMOVE and NOZORDER make the zero position, size and
            // insert-after arguments ignored.
            SetWindowPos(hwndSource.Handle,
                                  IntPtr.Zero,
                                  0,
                                  0,
                                  0,
                                  0,
                                  SWP_FRAMECHANGED|SWP_NOZORDER | SWP_NOSIZE | SWP_NOMOVE);
        }
        #endregion

        /// <summary>
        /// A structure for working with the Win32 API.
        /// </summary>
        private struct MENUITEMINFO
        {
            /// <summary>
            /// Field order and types must match the Win32 MENUITEMINFO layout because the struct is
            /// passed by reference. Pointer-sized fields are IntPtr, so the size is correct in both
            /// 32-bit and 64-bit processes.
            /// </summary>
            internal uint cbSize;
            internal uint fMask;
            internal uint fType;
            internal uint fState;
            internal uint wID;
            internal IntPtr hSubMenu;
            internal IntPtr hbmpChecked;
            internal IntPtr hbmpUnchecked;
            internal IntPtr dwItemData;
            internal IntPtr dwTypeData;
            internal uint cch;
            internal IntPtr hbmpItem;
        }
    }
}
