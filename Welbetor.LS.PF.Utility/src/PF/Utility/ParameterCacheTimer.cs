/*
 * Debounces parameter updates on a WPF dispatcher. Each SetCache call stores the latest parameters
 * and restarts a countdown of waitCount timer ticks. Only when that many ticks pass with no new
 * call is the stored array handed to UpdateParameter. The tick handler is attached when a
 * countdown begins and detached once it fires.
 */
using System;
using System.Windows.Threading;

namespace Welbetor.LS.PF.Utility
{
    public class ParameterCacheTimer
    {
        private DispatcherTimer timer;
        private object[] paramCache;
        private int waitCounter;

        private object lock_object = new object();

        /// <summary>
        /// Ticks per wait; WaitTime is split across them, so the default 50 ms gives a tick about
        /// every 16.7 ms.
        /// </summary>
        private int waitCount = 3;
        private int waitTime = 50;
        public int WaitTime
        {
            get
            {
                return waitTime;
            }
            set
            {
                waitTime = value;
                // For example, setting 150 makes the timer tick every 50 ms, for about 150 ms of
                // quiet before the update runs.
                timer.Interval = TimeSpan.FromMilliseconds((double)waitTime / waitCount);
            }
        }
        //commitメソッドを入れる
        private Action<object[]> updateParameter = (param) => { };

        public Action<object[]> UpdateParameter
        {
            get
            {
                return updateParameter;
            }
            set
            {
                this.updateParameter = value;
            }
        }

        public  ParameterCacheTimer( Action<object[]> updateParameter)
        {
            this.updateParameter = updateParameter;
            // Bound to the calling thread's dispatcher, so ticks and the update callback run on
            // that thread.
            this.timer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            this.timer.Interval = TimeSpan.FromMilliseconds((double)waitTime / waitCount);
        }
        public void SetCache(object[] param)
        {
            lock (lock_object)
            {
                // Must run before the cache is assigned: a null cache is the sign that no
                // countdown is running, so the handler is attached only once per countdown.
                this.RunUpdateTimer();
                this.paramCache = param;
                // Resetting the counter restarts the wait, so calls arriving 10 ms apart keep
                // postponing the update.
                this.waitCounter = 0;
            }
        }

        private void RunUpdateTimer()
        {
            if (this.paramCache == null)
            {
                this.timer.Tick += updateTimer_Tick;
                this.timer.Start();
            }
        }
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            lock (lock_object)
            {
                this.waitCounter++;
                if (waitCounter == waitCount)
                {
                    this.timer.Stop();
                    this.timer.Tick -= updateTimer_Tick;
                    this.waitCounter = 0;

                    var param = this.paramCache;
                    // Cleared before the callback so that the next SetCache starts a fresh
                    // countdown; the callback still runs inside the lock.
                    this.paramCache = null;
                    UpdateParameter(param);
                }
            }
        }


    }
}
