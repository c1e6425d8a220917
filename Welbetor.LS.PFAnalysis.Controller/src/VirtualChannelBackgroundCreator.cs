/*
 * Runs VirtualChannelCreator.GetImageDic on a BackgroundWorker and reports the resulting
 * dictionary through PreviewLoaded and then Loaded. The running and stop flags live on the wrapped
 * creator. A new request sets the stop flag and waits on autoResetEvent until the running job's
 * completion handler signals, then queues the next job to the thread pool. There, runLock lets one
 * queued request at a time wait for the worker to go idle and start it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 仮想チャンネル作成クラス
    /// </summary>
    public class VirtualChannelBackgroundCreator : IDisposable
    {
        /// <summary>
        /// Does the image work and holds the IsRunning and IsStop flags this class exposes.
        /// </summary>
        private VirtualChannelCreator creator;
        private BackgroundWorker worker;

        /// <summary>
        /// Set by the completion handler so a caller blocked in GetImageDic or StopJoin can
        /// continue.
        /// </summary>
        AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Serializes the thread-pool callbacks so two queued requests never both start the worker.
        /// </summary>
        private readonly object runLock = new object();

        /// <summary>
        /// プレビューの準備完了時に発生するイベント
        /// </summary>
        public event Action<VirtualChannelBackgroundCreator, Dictionary<int, ImageData>> PreviewLoaded = delegate { };

        /// <summary>
        /// サムネイルの完成時に発生するイベント
        /// </summary>
        public event Action<VirtualChannelBackgroundCreator, Dictionary<int, ImageData>> Loaded = delegate { };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VirtualChannelBackgroundCreator()
        {
            InitializeWorker();

            creator = new VirtualChannelCreator();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="imageBuffer"></param>
        public VirtualChannelBackgroundCreator(ImageBuffer imageBuffer)
        {
            InitializeWorker();

            creator = new VirtualChannelCreator(imageBuffer);
        }

        # region プロパティ

        /// <summary>
        /// サムネイルを作成中かどうか
        /// </summary>
        public bool IsRunning
        {
            get { return creator.IsRunning; }
            internal set { creator.IsRunning = value; }
        }

        /// <summary>
        /// 作成の中断が要求されているかどうか
        /// </summary>
        public bool IsStop
        {
            get { return creator.IsStop; }
            internal set { creator.IsStop = value; }
        }

        /// <summary>
        /// ログ発生時に出力される
        /// </summary>
        public Action<object, ILogObject> OccurredLog
        {
            get { return creator.OccurredLog; }
            set { creator.OccurredLog = value; }
        }

        # endregion

        /// <summary>
        /// 引数のタイミングでサムネイルを作成し、サムネイル作成完了のイベントを発生させる
        /// </summary>
        /// <param name="block"></param>
        /// <param name="chSetting"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="targetSize"></param>
        /// <param name="resetROI"></param>
        public void GetImageDic(MeasurementBlock block, ChannelSetting chSetting, int col, int row,
            int field, int time, int z, int? targetSize, bool resetROI)
        {
            // サムネイル作成中なら中断
            if (IsRunning)
            {
                // Asks the running job to stop, then blocks until its completion handler sets the
                // event.
                IsStop = true;

                // 中断済みになっていたら続行する
                autoResetEvent.WaitOne();
            }

            // Clears any leftover signal so a later wait blocks until this new job completes.
            autoResetEvent.Reset();

            // Cleared before queuing so the new job isn't stopped by the flag set for the previous
            // one.
            IsStop = false;

            // The order of these values must match the indexes worker_DoWork unpacks; targetSize
            // is boxed as int? and unboxed the same way.
            var param = new object[] { block, chSetting, col, row, field, time, z, targetSize, resetROI };

            // サムネイルの作成は時間がかかるため、スレッドで開始する
            ThreadPool.QueueUserWorkItem((context) =>
            {
                // 別スレッドでサムネイルを作成する
                lock (runLock)
                {
                    // RunWorkerAsync throws InvalidOperationException while the worker is busy, so
                    // this polls every millisecond until the previous run has finished.
                    while (worker.IsBusy)
                    {
                        Thread.Sleep(1);
                    }
                    worker.RunWorkerAsync(param);
                }
            });
        }

        /// <summary>
        /// 作成中の処理にpauseを送る
        /// </summary>
        public void Stop()
        {
            IsStop = true;
        }

        public void StopJoin()
        {
            // Unlike Stop, this blocks until the running job's completion handler signals; if
            // nothing is running it returns at once.
            IsStop = true;

            if (IsRunning)
            {
                autoResetEvent.WaitOne();
            }
        }

        #region 内部処理

        /// <summary>
        /// 画像変換用のバックグラウンドワーカーを初期化する
        /// </summary>
        private void InitializeWorker()
        {
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// 別スレッドでサムネイル画像の作成を開始する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var array = e.Argument as object[];

            var block = (MeasurementBlock)array[0];
            var chSetting = (ChannelSetting)array[1];
            var col = (int)array[2];
            var row = (int)array[3];
            var field = (int)array[4];
            var time = (int)array[5];
            var z = (int)array[6];
            var targetSize = (int?)array[7];
            var resetROI = (bool)array[8];

            // サムネイル作成
            var dic = creator.GetImageDic(block, chSetting, col, row, field, time, z, targetSize, resetROI);

            e.Result = dic;
        }

        /// <summary>
        /// サムネイル作成後に実行するコード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handlers get null when the work threw or returned nothing, so they must accept a
            // null dictionary.
            var dic = (e.Error == null && e.Result != null) ? e.Result as Dictionary<int, ImageData> : null;

            // 変換前のプレビュー準備完了を通知
            PreviewLoaded(this, dic);

            // Signalled between the two events, so a caller waiting in GetImageDic or StopJoin
            // resumes after the PreviewLoaded handlers return, possibly while the Loaded handlers
            // still run.
            autoResetEvent.Set();

            // サムネイル生成完了を通知
            Loaded(this, dic);
        }

        #endregion

        #region IDisposableメンバ

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Detaches both handlers before disposing the worker and the event, then disposes the
            // wrapped creator.
            worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                        
            worker.Dispose();
            worker = null;

            autoResetEvent.Dispose();

            creator.Dispose();
        }

        #endregion
    }
}
