/*
 * Holds the bindable progress state for an analysis window: counts, a percentage, a message,
 * elapsed and remaining time, and the final result. Every property setter raises PropertyChanged,
 * so a WPF view can bind to it directly. Elapsed and remaining time come from the GetElapsedTime
 * and GetRemainingTime delegates, and cancelling calls the StopAnalyzer delegate; a subclass or
 * caller replaces these defaults. A DispatcherTimer must be created with TimerInitialize before
 * TimerStart is called. While it runs, it refreshes the two time values once per second through
 * UpdateAnalysisTimes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    // <summary> 解析進捗状況
    /// </summary>
    public class AnalyzeProgressViewModel : ViewModelBase, IDisposable
    {

        /// <summary>
        /// Each property stores its value in a field from the Variables region and raises
        /// PropertyChanged under its own name; only MaxCount and CompletedCount also raise it for
        /// Progress.
        /// </summary>
        public bool IsShowCheckStopWindow
        {
            get { return isShowCheckStopWindow; }
            set
            {
                isShowCheckStopWindow = value;
                RaisePropertyChanged("IsShowCheckStopWindow");
            }
        }
        public bool IsCancelBottonEnable
        {
            get { return isCancelBottonEnable; }
            set
            {
                isCancelBottonEnable = value;
                RaisePropertyChanged("IsCancelBottonEnable");
            }
        }
        public bool SuspendCloseWindow
        {
            get { return suspendCloseWindow; }
            set { suspendCloseWindow = value; RaisePropertyChanged("SuspendCloseWindow"); }
        }
        public bool ProgressVisibility
        {
            get { return progressVisibility; }
            set
            {
                progressVisibility = value;
                RaisePropertyChanged("ProgressVisibility");
            }
        }
        public int MaxCount
        {
            get { return maxCount; }
            set
            {
                maxCount = value;
                RaisePropertyChanged("MaxCount");
                // Progress has no setter and no field, so it is announced here whenever one of its
                // two inputs changes.
                RaisePropertyChanged("Progress");
            }
        }
        public int CompletedCount
        {
            get { return completedCount; }
            set
            {
                completedCount = value;
                RaisePropertyChanged("CompletedCount");
                RaisePropertyChanged("Progress");

                //残り時間を表示させるか
                if (!showRemainingTime && completedCount > Environment.ProcessorCount * 1.1)
                {
                    // The remaining-time display is switched on once the count passes 1.1 times
                    // the processor count; with 8 processors the threshold is 8.8, so it turns on
                    // at the 9th completion. Nothing in this class switches it back off.
                    ShowRemainingTime = true;
                }
            }
        }
        public decimal Progress
        {
            get
            {
                // The percentage is completed over max times 100, and 0 when max is zero or
                // negative; for example 30 of 120 gives 25.
                decimal p = maxCount > 0 ? (decimal)completedCount / (decimal)maxCount * 100 : 0;
                // The result is capped at 100, so a completed count above MaxCount still shows a
                // full bar.
                return p > 100 ? 100 : p;
            }
        }
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }
        public bool MessageVisibility
        {
            get { return messageVisibility; }
            set
            {
                messageVisibility = value;
                RaisePropertyChanged("MessageVisibility");
            }
        }
        public decimal ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value; RaisePropertyChanged("ElapsedTime"); }
        }
        public string ElapsedUnit
        {
            get { return elapsedUnit; }
            set
            {
                elapsedUnit = value;
                RaisePropertyChanged("ElapsedUnit");
            }
        }
        public decimal RemainingTime
        {
            get { return remainingTime; }
            set { remainingTime = value; RaisePropertyChanged("RemainingTime"); }
        }
        public string RemainingUnit
        {
            get { return remainingUnit; }
            set
            {
                remainingUnit = value;
                RaisePropertyChanged("RemainingUnit");
            }
        }
        public bool RemainingTimeVisibility
        {
            get { return remainingTimeVisibility; }
            set { remainingTimeVisibility = value; RaisePropertyChanged("RemainingTimeVisibility"); }
        }
        public bool ShowRemainingTime
        {
            get { return showRemainingTime; }
            set { showRemainingTime = value; RaisePropertyChanged("ShowRemainingTime"); }
        }
        public bool? Result
        {
            get { return result; }
            set { result = value; RaisePropertyChanged("Result"); }
        }
        public bool IsFastAnalysisMode
        {
            get
            {
                return isFastAnalysisMode;
            }
            set
            {
                isFastAnalysisMode = value;
                RaisePropertyChanged("IsFastAnalysisMode");
            }
        }

        public void TimerInitialize()
        {
            // The timer is created only once, so repeated calls keep the same instance and the
            // Tick handler is attached a single time.
            if (timer == null)
            {
                timer = new DispatcherTimer(DispatcherPriority.Normal);
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += timer_Tick;
            }
        }

        public void TimerStart()
        {
            // There is no null check here, so TimerInitialize must run first or this call throws.
            timer.Start();
        }

        public void TimerStop()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            UpdateAnalysisTimes();
        }

        /// <summary>
        /// 解析経過時間と残り時間を更新
        /// </summary>
        public void UpdateAnalysisTimes()
        {
            // Both tuples are read without a null check, so the default delegates, which return
            // null, must be replaced before the timer ticks or this method is called.
            var et = GetElapsedTime();
            ElapsedTime = et.Item1;
            ElapsedUnit = et.Item2;

            var rt = GetRemainingTime();
            RemainingTime = rt.Item1;
            RemainingUnit = rt.Item2;
        }

        public void Stop()
        {
            // The cancel button is disabled before the stop request is sent.
            IsCancelBottonEnable = false;
            StopAnalyzer();
        }
        /// <summary>
        /// These defaults do nothing: the two time delegates return null and StopAnalyzer is empty.
        /// </summary>
        public Func<Tuple<decimal, string>> GetElapsedTime = new Func<Tuple<decimal, string>>(() => { return null; });
        public Func<Tuple<decimal, string>> GetRemainingTime = new Func<Tuple<decimal, string>>(() => { return null; });
        public Action StopAnalyzer = new Action(() => { });       // 解析停止することができます

        #region Variables
        bool isCancelBottonEnable = true;                                        //キャンセルボタンの有効化
        bool suspendCloseWindow = true;
        bool progressVisibility = true;
        int completedCount;
        /// <summary>
        /// Starting at 1 rather than 0 gives a Progress of 0 before the first total arrives.
        /// </summary>
        int maxCount = 1;
        string message;
        bool messageVisibility = true;
        decimal elapsedTime;
        string elapsedUnit = "s";
        decimal remainingTime;
        string remainingUnit = "s";
        bool remainingTimeVisibility = true;
        bool showRemainingTime = false;
        bool? result = null;
        bool isFastAnalysisMode = true;
        DispatcherTimer timer;
        private bool isShowCheckStopWindow;
        #endregion

        /// <summary>
        /// Detaches the Tick handler and drops the timer reference; a later TimerInitialize then
        /// creates a new timer.
        /// </summary>
        public virtual void Dispose()
        {
            if (timer != null)
            {
                timer.Tick -= timer_Tick;
                timer = null;
            }
        }
    }
}
