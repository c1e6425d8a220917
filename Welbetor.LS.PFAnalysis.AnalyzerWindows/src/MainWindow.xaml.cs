/*
 * Main window code-behind that reacts to ribbon tab changes and to software status changes.
 * Selecting a ribbon tab shows a set of tab control grids and sets the main panel margin.
 * Window_Loaded captures the window's HwndSource and hands the main panel and ribbon top margin
 * getters to the ribbon view model. Status changes then attach a message hook that blocks moving
 * and restoring the window while the software is not idle, and detach it once a logged-in user is
 * idle. Closing is cancelled while not idle, and Closed undoes the constructor's subscriptions and
 * disposes the view model.
 */
using Welbetor.LS.PF.ControlLibrary;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Interop;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class MainWindow : Window
    {
        #region コンストラクタ

        /// <summary>
        /// MainWindowConstructer
        /// </summary>
        public MainWindow()
        {
            // Each subscription made here is removed in MainWindow_Closed, and a handler added
            // here needs its matching removal there.
            InitializeComponent();

            this.MyRibbon.Ribbon1.SelectionChanged += Ribbon1_SelectionChanged;
            this.MyRibbon.Ribbon1.SizeChanged += Ribbon1_SizeChanged;

            this.StatusProvider.SoftwareSatusChanged += StatusProvider_SoftwareSatusChanged;
            this.Closed += MainWindow_Closed;
        }
        #endregion

        #region Private フィールド

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        /// <summary>
        /// SC_MASK clears the low four bits of wParam, which the system uses internally, so a
        /// wParam of 0xF012 still matches SC_MOVE (0xF012 &amp; 0xFFF0 = 0xF010).
        /// </summary>
        private const int SC_MASK = 0xFFF0;
        private const int SC_RESTORE = 0xF120;
        /// <summary>
        /// The hook delegate and the window source are both set in Window_Loaded, and
        /// StatusProvider_SoftwareSatusChanged adds and removes the hook on this source.
        /// </summary>
        private System.Windows.Interop.HwndSourceHook hwndSourceHook;
        private System.Windows.Interop.HwndSource source;

        /// <summary>
        /// True while the hook is attached, so AddHook and RemoveHook are never called twice in a
        /// row.
        /// </summary>
        private bool isAleadyHocked;

        #endregion

        #region プロパティ

        public MainWindowViewModel ViewModel
        {
            get { return this.DataContext as MainWindowViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// These three properties read AppProvider.Current on every access rather than caching the
        /// providers.
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// メインパネルのフレームエレメントを取得
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetMainPanelFrameworkElement()
        {
            // Handed to the ribbon view model in Window_Loaded as its main panel getter.
            return DockPanelGrid;
        }

        #endregion


        #region イベント

        private void Ribbon1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Ribbon1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tab index decides which grids show: 0 shows only the file grid, while 1, 4 and 5
            // show the file grid plus the data, batch or server grid, all with a margin of 20.
            var index = ((Ribbon)sender).SelectedIndex;

            if (index == 0)
            {
                FileTabControllGrid.Visibility = Visibility.Visible;
                DataTabControllGrid.Visibility = Visibility.Collapsed;
                BatchTabControllGrid.Visibility = Visibility.Collapsed;
                ServerTabControllGrid.Visibility = Visibility.Collapsed;

                DockPanelGrid.Margin = new Thickness(20, 20, 20, 20);
            }
            else if (index == 1)
            {
                DataTabControllGrid.Visibility = Visibility.Visible;
                FileTabControllGrid.Visibility = Visibility.Visible;
                BatchTabControllGrid.Visibility = Visibility.Collapsed;
                ServerTabControllGrid.Visibility = Visibility.Collapsed;

                DockPanelGrid.Margin = new Thickness(20, 20, 20, 20);
            }
            else if (index == 4)
            {
                BatchTabControllGrid.Visibility = Visibility.Visible;
                FileTabControllGrid.Visibility = Visibility.Visible;
                DataTabControllGrid.Visibility = Visibility.Collapsed;
                ServerTabControllGrid.Visibility = Visibility.Collapsed;

                DockPanelGrid.Margin = new Thickness(20, 20, 20, 20);
            }
            else if (index == 5)
            {
                ServerTabControllGrid.Visibility = Visibility.Visible;
                FileTabControllGrid.Visibility = Visibility.Visible;
                DataTabControllGrid.Visibility = Visibility.Collapsed;
                BatchTabControllGrid.Visibility = Visibility.Collapsed;

                DockPanelGrid.Margin = new Thickness(20, 20, 20, 20);
            }
            else
            {
                // Any other index, such as 2, 3 or -1, collapses every grid and narrows the margin
                // to 10.
                FileTabControllGrid.Visibility = Visibility.Collapsed;
                DataTabControllGrid.Visibility = Visibility.Collapsed;
                BatchTabControllGrid.Visibility = Visibility.Collapsed;
                ServerTabControllGrid.Visibility = Visibility.Collapsed;

                DockPanelGrid.Margin = new Thickness(10, 10, 10, 10);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This is done on load, when WindowInteropHelper already has a handle to build the
            // HwndSource from; the hook itself is attached later by status changes.
            this.hwndSourceHook = new HwndSourceHook(WndProc);
            this.source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            //ViewModelにて表示領域のサイズ変更メソッドを作りたいのでここで渡してます(下のイベントにコード記載も可)
            ViewModel.RibbonViewModel.GetMainPannelFrameworkElement = GetMainPanelFrameworkElement;
            ViewModel.RibbonViewModel.GetRibbonTopMargin = MyRibbon.GetRibbonTopMargin;
        }

        //ウィンドウの移動と元のサイズに戻す操作を無効化する
        private static IntPtr WndProc(IntPtr hwnd, int msg, System.IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == WM_SYSCOMMAND)
            {
                if ((wParam.ToInt32() & SC_MASK) == SC_MOVE || (wParam.ToInt32() & SC_MASK) == SC_RESTORE)
                {
                    // Marking move and restore as handled keeps them from default window
                    // processing, so the window cannot be dragged or restored while the hook is
                    // attached.
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }


        private void StatusProvider_SoftwareSatusChanged(SoftwareStatus arg1, SoftwareStatus arg2, AnalysisMode analysisMode)
        {
            // A logged-in idle state removes the hook, a non-idle state adds it, and idle without
            // a login leaves it as it is; source must already have been set by Window_Loaded.
            var isIdle = StatusProvider.IsIdle;
            if (AccountProvider.IsLogin && isIdle)
            {
                if (this.isAleadyHocked)
                {
                    this.source.RemoveHook(this.hwndSourceHook);
                    this.isAleadyHocked = false;
                }
            }
            else if (!isIdle)
            {
                if (!this.isAleadyHocked)
                {
                    this.source.AddHook(this.hwndSourceHook);
                    this.isAleadyHocked = true;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancels every close request while the software is not idle.
            if (!ViewModel.StatusProvider.IsIdle)
            {
                e.Cancel = true;
            }
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Detaching from the app-wide status provider keeps it from calling into this closed
            // window; the view model is disposed last.
            this.Closed -= MainWindow_Closed;
            this.StatusProvider.SoftwareSatusChanged -= StatusProvider_SoftwareSatusChanged;

            MyRibbon.Ribbon1.SelectionChanged -= Ribbon1_SelectionChanged;
            MyRibbon.Ribbon1.SizeChanged -= Ribbon1_SizeChanged;

            ViewModel.Dispose();
        }
        #endregion
    }
}
