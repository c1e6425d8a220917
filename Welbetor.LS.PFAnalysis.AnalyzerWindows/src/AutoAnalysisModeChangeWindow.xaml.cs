using System;
using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Asks whether the auto-analysis mode switch goes on. OK or the end of the countdown (the seconds given)
    /// answers true, Cancel false; the end of the countdown also raises TimeOutMessageNotice.
    /// </summary>
    public partial class AutoAnalysisModeChangeWindow : Window
    {
        public delegate void TimeOutMessageNoticeHandler();

        /// <summary>
        /// Raised when the countdown ends before the user answered.
        /// </summary>
        public event TimeOutMessageNoticeHandler TimeOutMessageNotice;

        private readonly DispatcherTimer countdownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int remainingSeconds;

        public AutoAnalysisModeChangeWindow(int timer)
        {
            InitializeComponent();
            this.remainingSeconds = timer;
            this.countdownTimer.Tick += CountdownTimer_Tick;
            ShowRemaining();
        }

        private void ShowRemaining()
        {
            this.textBlockRemaining.Text = this.remainingSeconds.ToString() + " s";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.countdownTimer.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.countdownTimer.Stop();
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            this.remainingSeconds--;
            ShowRemaining();
            if (this.remainingSeconds > 0) return;

            this.countdownTimer.Stop();
            TimeOutMessageNotice?.Invoke();
            DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
