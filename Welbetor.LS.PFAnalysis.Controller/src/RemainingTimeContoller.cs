/*
 * Estimates how long a batch of image jobs has left to run. Start records the start time and an
 * assumed number of seconds per job, then starts a once-per-second DispatcherTimer. Each tick
 * recomputes ElapsedTime and RemainingTime from the current time. UpdateJob reports progress and,
 * under lockObject, turns the jobs done so far into a projected completion time, which later ticks
 * subtract from now. Start must come before UpdateJob because both read startDateTime.Value, and
 * Stop detaches the timer so that a later Start builds a new one.
 */
using System;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 残り時間の制御するクラス
    /// </summary>
    public class RemainingTimeContoller
    {
        /// <summary>
        /// 開始日時
        /// </summary>
        public DateTime? StartDateTime
        {
            get { return startDateTime; }
            private set { startDateTime = value; }
        }

        /// <summary>
        /// 処理完了日時
        /// </summary>
        public DateTime? CompletedTime
        {
            get { return completedTime; }
            private set { completedTime = value; }
        }

        /// <summary>
        /// 作業の所用時間。画像1つ当たりにかかる時間
        /// </summary>
        public double? WorkTime
        {
            get
            {
                // Until UpdateJob has measured a real per-job time, the assumed seconds passed to
                // Start are returned instead, widened to double.
                if (!workTime.HasValue)
                    return this.defaultWorkSeconds;

                return workTime;
            }
        }

        /// <summary>
        /// 経過時間を取得する。
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return elapsedTime; }
            private set { elapsedTime = value; }
        }

        /// <summary>
        /// 残り時間を取得する。
        /// </summary>
        public TimeSpan RemainingTime
        {
            get { return remainingTime; }
            private set 
            {
                remainingTime = value; 
            }
        }


        /// <summary>
        /// 必要な作業個数
        /// </summary>
        public int MaxJobCount
        {
            get { return maxJobCount; }
            private set { maxJobCount = value; }
        }

        /// <summary>
        /// 完了した作業個数
        /// </summary>
        public int CompletedJobCount
        {
            get { return completedJobCount; }
            private set { completedJobCount = value; }
        }

        /// <summary>
        /// 開始日時の設定。処理開始時に呼ぶ
        /// </summary>
        /// <param name="workSeconds">作業にかかる想定時間[sec]</param>
        public void Start(int workSeconds = 5)
        {
            Start(DateTime.Now, workSeconds);
        }

        /// <summary>
        /// 開始日時の設定。処理開始時に呼ぶ
        /// </summary>
        /// <param name="startTime">処理開始時間[sec]</param>
        /// <param name="workSeconds">作業にかかる想定時間</param>
        public void Start(DateTime startTime, int workSeconds = 5)
        {
            // The timer is built once per Start/Stop cycle; calling Start again while it runs
            // reuses it and only resets the estimate state.
            if (this.timer == null)
            {
                this.timer = new DispatcherTimer(DispatcherPriority.Normal);
                // timerTickSecond is 1, so the interval is 1000 ms and the times refresh once a
                // second.
                this.timer.Interval = TimeSpan.FromMilliseconds(timerTickSecond * 1000);
                this.timer.Tick += new EventHandler(timer_Tick);
            }

            this.StartDateTime = startTime;
            this.defaultWorkSeconds = workSeconds;
            // Clearing workTime and completedTime discards the previous run's estimate. With
            // completedTime null, updateRemainingTime below returns at once, and RemainingTime
            // keeps its old value until UpdateJob supplies a new estimate.
            this.workTime = null;
            this.completedTime = null;
            updateElapsedTime(startTime);
            updateRemainingTime(startTime);

            this.timer.Start();
        }

        /// <summary>
        /// count is the number of finished jobs and maxJobCount the total. The counts are stored
        /// outside the lock, while the estimate is rebuilt inside it so it does not interleave with
        /// the locked part of a timer tick.
        /// </summary>
        public void UpdateJob(int count, int maxJobCount)
        {
            CompletedJobCount = count;
            MaxJobCount = maxJobCount;


            lock (lockObject)
            {
                SetRemainingTimeToJob(count, maxJobCount);
            }
        }

        public void Stop()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                // A new delegate over the same method compares equal to the one added in Start, so
                // this removes that handler.
                this.timer.Tick -= new EventHandler(timer_Tick);
                this.timer = null;
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // After Stop has cleared the field, any tick that still reaches this handler is
            // ignored.
            if (this.timer == null)
                return;

            var now = DateTime.Now;

            updateElapsedTime(now);
            updateRemainingTime(now);
        }

        /// <summary>
        /// 経過時間を更新する
        /// </summary>
        /// <param name="targetTime">対象時間</param>
        private void updateElapsedTime(DateTime targetTime)
        {
            // Reads startDateTime.Value, so StartDateTime must already be set; Start sets it
            // before its first call here.
            this.ElapsedTime = targetTime - startDateTime.Value;
        }

        /// <summary>
        /// 残時間を更新する
        /// </summary>
        /// <param name="nowDateTime">現在時刻</param>
        private void updateRemainingTime(DateTime nowDateTime)
        {
            // No completion estimate exists before the first UpdateJob, so RemainingTime is left
            // unchanged.
            if (!this.completedTime.HasValue)
                return;

            lock (lockObject)
            {
                //処理予定時刻がSetRemainingTimeToJobで決められていない場合は
                //現在処理中の画像から終了時間を推定する
                if (!workTime.HasValue)
                {
                    // Only the jobIndex 0 guess is in place. Once the elapsed time passes the
                    // assumed per-job seconds, the whole elapsed time is treated as the time of
                    // one job and multiplied by MaxJobCount. Example: 5 s assumed, 8 s elapsed and
                    // 10 jobs give completion at start + 80 s, and the estimate keeps moving later
                    // while the first job runs.
                    if ((nowDateTime - startDateTime.Value).TotalSeconds > this.defaultWorkSeconds)
                    {
                        //１個あたりの処理時間: 現在時刻-開始時刻で計算する
                        var totalSeconds = (nowDateTime - startDateTime.Value).TotalSeconds;

                        this.completedTime = this.startDateTime.Value.AddSeconds(totalSeconds * MaxJobCount);
                    }
                }

                //処理中の場合　終了予定時間 - 現在時刻を計算する
                if (this.completedTime.Value > nowDateTime)
                {
                    // Example: completion at start + 100 s and now at start + 40 s leaves 60 s.
                    this.RemainingTime = this.completedTime.Value - nowDateTime;
                    return;
                }

                //完了している場合はTimeSpan.ZeroをRemainingTimeに
                this.RemainingTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// jobIndex is the number of completed jobs and jobCount the total. The last two branches
        /// measure from startDateTime.Value.
        /// </summary>
        private void SetRemainingTimeToJob(int jobIndex, int jobCount)
        {
            var now = DateTime.Now;

            //全て終了している場合はTimeSpan.ZeroをRemainingTimeに、残り時間は0
            if (jobCount == jobIndex)
            {
                // When every job is done the remaining time is set to zero directly, without
                // touching completedTime or workTime.
                this.RemainingTime = TimeSpan.Zero;
                return;
            }

            //開始時で処理個数を取得できていない場合は想定値使用
            if (jobIndex == 0)
            {
                // Nothing has finished yet, so the assumed seconds per job are used: 5 s each for
                // 20 jobs puts completion at start + 100 s.
                this.completedTime = this.startDateTime.Value.AddSeconds(this.defaultWorkSeconds * jobCount);
                // This re-enters lockObject, which UpdateJob already holds; C# lock is reentrant
                // on the same thread, so this does not block.
                updateRemainingTime(now);
                return;
            }

            //処理したい画像との時間を計算する場合、想定値使用せず、現在時刻から取得する
            var span = now - this.startDateTime.Value;
            // Average time per finished job. Example: 30 s since start with 3 jobs done gives 10
            // s, and 10 jobs in total put completion at start + 100 s. RemainingTime itself is
            // refreshed on the next tick.
            this.workTime = span.TotalSeconds / jobIndex;
            var totalTime = this.workTime.Value * jobCount;
            this.completedTime = this.startDateTime.Value.AddSeconds(totalTime);
        }

        /// <summary>
        /// 単位を取得する
        /// </summary>
        /// <param name="span">時間（秒）</param>
        /// <returns>1以上になるような単位を返す</returns>
        public Tuple<decimal, string> GetSecondToTimeStrAndUnit(TimeSpan span)
        {
            // The largest unit whose value exceeds 1 is chosen, checking days first. Example: 90 s
            // gives (1.5, "m"), while exactly 60 s has TotalMinutes of 1, which is not above 1, so
            // it gives (60, "s"). No instance state is used.
            var value = (decimal)span.TotalSeconds;
            var unit = "s";

            if (span.TotalDays > 1)
            {
                value = (decimal)span.TotalDays;
                unit = "day";
            }
            else if (span.TotalHours > 1)
            {
                value = (decimal)span.TotalHours;
                unit = "h";
            }
            else if (span.TotalMinutes > 1)
            {
                value = (decimal)span.TotalMinutes;
                unit = "m";
            }

            return new Tuple<decimal, string>(value, unit);
        }

        #region フィールド

        /// <summary>
        /// 同時アクセス制御用オブジェクト
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// タイマーの更新間隔[s]
        /// </summary>
        private int timerTickSecond = 1;

        /// <summary>
        /// タイマー
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// デフォルト処理時間
        /// </summary>
        private int defaultWorkSeconds;

        /// <summary>
        /// 開始日時
        /// </summary>
        private DateTime? startDateTime = null;

        /// <summary>
        /// 処理完了予定日時
        /// </summary>
        private DateTime? completedTime = null;
        
        /// <summary>
        /// 画像１個当たりの処理にかかる時間[s]
        /// </summary>
        private double? workTime = null;

        /// <summary>
        /// 経過時間
        /// </summary>
        private TimeSpan elapsedTime = TimeSpan.Zero;

        /// <summary>
        /// 残り時間
        /// </summary>
        private TimeSpan remainingTime = TimeSpan.Zero;

        /// <summary>
        /// 最大のジョブ（処理画像）の数
        /// </summary>
        private int maxJobCount = 0;

        /// <summary>
        /// 完了したジョブ（処理済み画像）の数
        /// </summary>
        private int completedJobCount = 0;

        #endregion フィールド
    }
}
