/*
 * Holds the shared state of one device-control run: cancel and timeout flags, a counter-based
 * stopwatch, and the current timed period. CheckCanceling and CheckTimedout, which
 * DeviceControlBase.CheckInterrupt calls together, throw when a flag is set. Cancel or the
 * background timeout observer set those flags and raise the internal Interrupt event, which
 * notifies the subscribed controller. In time-predictable mode, cancels and timeouts are ignored
 * and BeginPeriod only adds each period's time to PredictableTime; otherwise periods are measured
 * and, with EnsurePeriod, padded out to their full length. The cancel, timeout and started flags
 * are read and written under lock(this).
 */
using System;
using System.Threading;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class DeviceControlStatus : ICloneable
    {
        /// <summary>
        /// Runs one timeout at a time: SetTimeout starts ObserveTimeout on a thread-pool thread
        /// through BeginInvoke, which waits on the event for msec and calls the callback only if
        /// the wait runs out; ClearTimeout signals the event to end the wait early and then joins
        /// the observer.
        /// </summary>
        private class TimeoutStatus
        {
            private int msec;

            private IAsyncResult asyncResult;

            private Action timer;
            private Action callback;

            internal bool SetTimeout(int msec, Action callback)
            {
                // A negative time means no timeout: it reports success without starting anything.
                if (msec < 0)
                {
                    return true;
                }
                lock (this)
                {
                    // While a timer is still registered, the request is refused with false rather
                    // than restarting it; ClearTimeout must run first.
                    if (asyncResult != null)
                    {
                        return false;
                    }

                    this.msec = msec;
                    this.callback = callback;
                    // Reset drops a signal left by an earlier ClearTimeout whose wait had already
                    // run out; that signal would otherwise end the new wait at once.
                    are.Reset();

                    timer = new Action(ObserveTimeout);
                    asyncResult = timer.BeginInvoke(null, null);
                    return true;
                }
            }

            internal void ClearTimeout()
            {
                lock (this)
                {
                    if (asyncResult == null)
                    {
                        return;
                    }
                    are.Set();
                    // EndInvoke blocks until ObserveTimeout returns, including a callback already
                    // in progress, so the fields can then be cleared for the next SetTimeout.
                    timer.EndInvoke(asyncResult);
                    msec = 0;
                    asyncResult = null;
                    timer = null;
                    callback = null;
                }
            }

            private void ObserveTimeout()
            {
                // WaitOne returns false only when msec passes with no signal, which means the
                // timeout has fired.
                if (!are.WaitOne(msec))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }

            private AutoResetEvent are = new AutoResetEvent(false);
        }

        private bool isTimePredictable;
        private bool ensurePeriod;
        private bool isCanceling;
        private bool ignoreCanceling;
        private bool timedOut;
        private string description;
        private object cookie;
        private long period_time;
        private long period_lapse;
        private long predictableTime;

        private long counter;
        private long freq;

        private long elapsedTime;

        private bool isDeviceControlStarted;

        private bool isLogging;

        private TimeoutStatus timer = new TimeoutStatus();

        private event DeviceControlInterruption interrupt;

        public DeviceControlStatus(bool isTimePredictable)
        {
            this.isTimePredictable = isTimePredictable;
            ensurePeriod = false;
            isCanceling = false;
            ignoreCanceling = false;
            timedOut = false;

            freq = Util.QueryPerformanceFrequency();

            isLogging = !isTimePredictable;
        }

        #region プロパティ

        public bool IsTimePredictable
        {
            get
            {
                return isTimePredictable;
            }
        }

        public bool IsLogging
        {
            get
            {
                return isLogging;
            }
            set
            {
                isLogging = value;
            }
        }

        public bool EnsurePeriod
        {
            get
            {
                return ensurePeriod;
            }
            set
            {
                ensurePeriod = value;
            }
        }

        #region キャンセルタイムアウト

        public bool IsCanceling
        {
            get
            {
                lock (this)
                {
                    return isCanceling;
                }
            }
        }

        public bool TimedOut
        {
            get
            {
                lock (this)
                {
                    return timedOut;
                }
            }
        }

        #endregion キャンセルタイムアウト

        public string Description
        {
            get
            {
                return description;
            }
        }

        public object Cookie
        {
            get
            {
                return cookie;
            }
        }

        public long PredictableTime
        {
            get
            {
                return predictableTime;
            }
        }

        public long ElapsedTime
        {
            get
            {
                return elapsedTime;
            }
        }

        public bool IsDeviceControlStarted
        {
            get
            {
                lock (this)
                {
                    return isDeviceControlStarted;
                }
            }
        }

        #endregion プロパティ

        #region プロパティ

        internal event DeviceControlInterruption Interrupt
        {
            add
            {
                interrupt += value;
            }
            remove
            {
                interrupt -= value;
            }
        }

        #endregion プロパティ

        #region キャンセルタイムアウト

        /// <summary>
        /// Has no effect in time-predictable mode. Only the first call after a ResetCanceling
        /// raises Interrupt, and the event is raised after the lock is released.
        /// </summary>
        public void Cancel()
        {
            if (isTimePredictable)
            {
                return;
            }
            lock (this)
            {
                if (isCanceling)
                {
                    return;
                }
                isCanceling = true;
            }
            if (interrupt != null)
            {
                interrupt();
            }
        }

        public void CheckCanceling()
        {
            lock (this)
            {
                // ignoreCanceling suppresses the throw but leaves isCanceling set, so checks throw
                // again once IgnoreCanceling(false) is called.
                if (isCanceling && !ignoreCanceling)
                {
                    throw new DeviceControlInterruptException(this);
                }
            }
        }

        public void CheckCanceling(string description)
        {
            lock (this)
            {
                if (isCanceling && !ignoreCanceling)
                {
                    throw new DeviceControlInterruptException(this, description);
                }
            }
        }

        public void ResetCanceling()
        {
            lock (this)
            {
                isCanceling = false;
            }
        }

        public void IgnoreCanceling(bool ignore)
        {
            lock (this)
            {
                ignoreCanceling = ignore;
            }
        }

        /// <summary>
        /// Returns false in time-predictable mode or when a timeout is already pending; on expiry,
        /// TimeoutHandler sets TimedOut and raises Interrupt.
        /// </summary>
        public bool SetTimeout(int msec)
        {
            if (isTimePredictable)
            {
                return false;
            }
            return timer.SetTimeout(msec, TimeoutHandler);
        }

        public void ClearTimeout()
        {
            if (isTimePredictable)
            {
                return;
            }
            timer.ClearTimeout();
        }

        public void CheckTimedout()
        {
            lock (this)
            {
                if (timedOut)
                {
                    throw new DeviceControlTimeoutException(this);
                }
            }
        }

        public void ResetTimedout()
        {
            lock (this)
            {
                timedOut = false;
            }
        }

        #endregion キャンセルタイムアウト

        #region デバイスコントロール

        /// <summary>
        /// A second call while started does nothing and keeps the original start counter. Starting
        /// zeroes PredictableTime and ElapsedTime.
        /// </summary>
        public void StartDeviceControl()
        {
            lock (this)
            {
                if (isDeviceControlStarted)
                {
                    return;
                }
                isDeviceControlStarted = true;
                predictableTime = 0;
                elapsedTime = 0;

                counter = Util.QueryPerformanceCounter();
            }
        }

        public void StopDeviceControl()
        {
            lock (this)
            {
                if (!isDeviceControlStarted)
                {
                    return;
                }
                isDeviceControlStarted = false;

                elapsedTime = GetLapseTime();
            }
        }

        /// <summary>
        /// Computes (now - counter) * 1000 / freq rounded up, by adding freq - 1 before the integer
        /// divide. For example, a difference of 1 count with freq 3 gives (1000 + 2) / 3 = 334, not
        /// 333.
        /// </summary>
        public long GetLapseTime()
        {
            return ((Util.QueryPerformanceCounter() - counter) * 1000 + freq - 1) / freq;
        }

        /// <summary>
        /// Stores the cookie first, so the compute delegate receives it and Cookie returns it until
        /// EndPeriod; the delegate's result becomes the period's time.
        /// </summary>
        public void BeginPeriod(
            string description, object cookie, DeviceControlTimeCompute compute)
        {
            this.cookie = cookie;
            BeginPeriod(description, compute(description, cookie));
        }

        public void BeginPeriod(string description, long time)
        {
            this.description = description;
            period_time = time;
            // In time-predictable mode the period time is only summed; otherwise the current lapse
            // is recorded as the period's start for EndPeriod.
            if (isTimePredictable)
            {
                predictableTime += time;
            }
            else
            {
                period_lapse = GetLapseTime();
            }
        }

        public void EndPeriod()
        {
            if (!isTimePredictable)
            {
                if (ensurePeriod)
                {
                    // Waits in 1 ms sleeps until the period has lasted period_time. For example, a
                    // period begun at lapse 120 with time 50 holds here until GetLapseTime reaches
                    // 170.
                    while (GetLapseTime() - period_lapse < period_time)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
            // With the period fields cleared, a later EndPeriod without a BeginPeriod waits for
            // nothing, because period_time is 0.
            description = null;
            cookie = null;
            period_time = 0;
            period_lapse = 0;
        }

        public void AddPredictableTime(long time)
        {
            if (isTimePredictable)
            {
                predictableTime += time;
            }
        }

        #endregion デバイスコントロール

        #region ICloneable メンバ

        public object Clone()
        {
            // MemberwiseClone copies every field, so the clone shares the TimeoutStatus and the
            // Interrupt subscribers with this object; only an ICloneable cookie is copied, through
            // its own Clone.
            DeviceControlStatus status = (DeviceControlStatus)MemberwiseClone();

            if (cookie is ICloneable)
            {
                status.cookie = ((ICloneable)cookie).Clone();
            }

            return status;
        }

        #endregion ICloneable メンバ

        #region プライベートメソッド

        /// <summary>
        /// Runs on the observer thread when a timeout expires.
        /// </summary>
        private void TimeoutHandler()
        {
            lock (this)
            {
                timedOut = true;
            }
            if (interrupt != null)
            {
                interrupt();
            }
        }

        #endregion プライベートメソッド
    }
}
