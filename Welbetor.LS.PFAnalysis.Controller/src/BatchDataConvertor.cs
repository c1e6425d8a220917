/*
 * Runs a list of measurement-data conversions one after another on a BackgroundWorker and reports
 * per-job progress, logs and a final result through caller-supplied callbacks. Exec packs its
 * arguments into an object array, and worker_DoWork unpacks them and runs the batch ConvertData.
 * That calls the single-job ConvertData for each parameter, which asks CheckMeasurementMetaData
 * whether to convert and then calls MeasurementDataAccesor.CreateMetadata. The stop flag is shared
 * by Exec, Stop and both ConvertData overloads; it is read between jobs and inside the convertor's
 * progress handler. The AutoResetEvent lets a second Exec wait until the running batch has
 * completed before it starts the next.
 */
using System;
using System.Threading;
using Welbetor.LS.PF.Model;
using Welbetor.LS.PF.Reporter;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.Utility.SQLite;
using System.ComponentModel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class BatchDataConvertor : IDisposable
    {
        public const string version = "001";
        public const string skip_message = "Skip";

        private BackgroundWorker worker;
        private bool isRunning;
        private bool isStop;
        // スタートとストップ信号を同期するための仕様
        private System.Threading.AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private object isRunningLockObj = new object();
        private object stopLockObj = new object();
        /// <summary>
        /// Each property wraps its flag in its own lock; the ConvertData methods read the isStop
        /// field directly.
        /// </summary>
        internal bool IsRunning { get { lock (isRunningLockObj) { return isRunning; } } set { lock (isRunningLockObj) { isRunning = value; } } }
        internal bool IsStop { get { lock (stopLockObj) { return isStop; } } set { lock (stopLockObj) { isStop = value; } } }

        /// <summary>
        /// Starts as a no-op so SendLogAct can be called before Exec supplies a logger.
        /// </summary>
        private Action<object, ILogObject> sendLoggerAct = new Action<object, ILogObject>((obj, log) => { });
        internal Action<object, ILogObject> SendLogAct => sendLoggerAct;

        public BatchDataConvertor()
        {
            worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        /// <summary>
        /// While a previous batch is running, this blocks the caller: it asks that batch to stop
        /// and waits for its completed handler to signal. The progress callback receives the
        /// message, the current job number counted from 1, the job count, the step, the step count,
        /// an error, and a flag that is true for convertor progress and false for Start and Skip
        /// messages.
        /// </summary>
        public void Exec(string user, List<ConvertDataParameter> paramList, Action<string, int, int, int, int, Exception, bool> progressCallBack, Action<bool, Dictionary<string, List<Exception>>> exitCallBack, Action<object, ILogObject> sendLoggerAct)
        {
            this.sendLoggerAct = sendLoggerAct;

            if (IsRunning)
            {
                IsStop = true;
                autoResetEvent.WaitOne();
            }

            IsRunning = true;
            // Clears a signal left by an earlier completion that no one waited for, so a later
            // Exec waits for this batch instead of passing at once.
            autoResetEvent.Reset();
            IsStop = false;
            var param = new object[] { user, paramList, progressCallBack, exitCallBack };
            // Because RunWorkerAsync is called on a pool thread, no UI synchronization context is
            // captured, so RunWorkerCompleted also runs on a pool thread and can set the event
            // while an Exec on the UI thread is blocked in WaitOne.
            ThreadPool.QueueUserWorkItem(context => worker.RunWorkerAsync(param));
        }

        /// <summary>
        /// Only raises the flag; the batch ends between jobs or when the running convertor next
        /// reports progress.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning) return;
            IsStop = true;
        }

        #region バックグラウンド処理

        /// <summary>
        /// 非同期処理を実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var values = e.Argument as object[];
            var user = (string)values[0];
            var paramList = (List<ConvertDataParameter>)values[1];
            var progressCallBack = (Action<string, int, int, int, int, Exception, bool>)values[2];
            var exitCallBack = (Action<bool, Dictionary<string, List<Exception>>>)values[3];
            Tuple<bool, Dictionary<string, List<Exception>>> cboDic;
            try
            {
                cboDic = ConvertData(user, paramList, progressCallBack);
            }
            catch (Exception ex)
            {
                SendLogAct(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_METADATA_ERROR, ex));
                cboDic = new Tuple<bool, Dictionary<string, List<Exception>>>(false, new Dictionary<string, List<Exception>>());
            }
            // The exit callback travels through e.Result so the completed handler can call it with
            // the batch result.
            e.Result = new object[] { exitCallBack, cboDic };
        }

        /// <summary>
        /// 非同期処理の完了時に実行される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears IsRunning, then signals, before the exit callback runs.
            IsRunning = false;
            autoResetEvent.Set();

            // A failure in ConvertData is returned as a failed result, so the exit callback
            // is still called.
            var obj = e.Result as object[];
            var exitCallBack = (Action<bool, Dictionary<string, List<Exception>>>)obj[0];
            var item = (Tuple<bool, Dictionary<string, List<Exception>>>)obj[1];
            exitCallBack(item.Item1, item.Item2);
        }

        /// <summary>
        /// 測定データ変換処理
        /// </summary>
        /// <param name="param"></param>
        /// <param name="progressCallBack">進捗率報告</param>
        private Tuple<bool, Dictionary<string, List<Exception>>> ConvertData(string userName, List<ConvertDataParameter> paramList, Action<string, int, int, int, int, Exception, bool> progressCallBack)
        {
            // Starts false, so the batch result is true only if at least one job returns true; a
            // skipped job still returns true.
            bool res = false;
            var errList = new Dictionary<string, List<Exception>>();
            int jobCount = 1;
            // Wraps the caller's callback so convertor progress carries the job position; the
            // lambda captures jobCount, so during the second of three jobs it reports 2 and 3.
            var subProgressCallBack = new Action<string, int, int, Exception, bool>((message, count, maxCount, ex, skipLog) =>
            {
                progressCallBack(message, jobCount, paramList.Count, count, maxCount, ex, skipLog);
            });

            foreach (var param in paramList)
            {
                // Checked before each job; jobs that were not started appear neither in the result
                // nor in the error map.
                if(isStop) break;
                progressCallBack($"Start:{param.Path}.", jobCount, paramList.Count, 0, 1, null, false);
                var item = ConvertData(userName, param, subProgressCallBack);
                res = res || item.Item1;
                if (item.Item2 != null && 0 < item.Item2.Count)
                {
                    // Keyed by path: a path that appears twice with errors both times makes Add
                    // throw, and worker_DoWork turns that into a false result with an empty map.
                    errList.Add(param.Path, item.Item2);
                }
                jobCount++;
            }


            // Whenever the stop flag is set at this point, the result is false even if earlier
            // jobs succeeded.
            if (isStop)
            {
                res = false;
            }

            return new Tuple<bool, Dictionary<string, List<Exception>>>(res, errList);
        }

        /// <summary>
        /// res stays true when CreateMetadata reports an error or the job is skipped; only a stop
        /// or a thrown exception makes it false. A cancel adds no error to the list.
        /// </summary>
        private Tuple<bool, List<Exception>> ConvertData(string userName, ConvertDataParameter param, Action<string, int, int, Exception, bool> progressCallBack)
        {
            string msrPath = param.Path;
            IMetaDataConvertor metadataConvertor = param.Convertor;
            bool res = true;
            var errList = new List<Exception>();
            try
            {
                // A true result from the check leads to conversion; false, including the case of a
                // null convertor, takes the Skip branch.
                bool isSkip = CheckMeasurementMetaData(msrPath, param.Convertor, (object[])param.ConvParam);
                if (isSkip)
                {
                    // Forwards convertor progress with the skip-log flag set and passes a stop
                    // request on to the convertor, so a stop takes effect during a long conversion
                    // and not only between jobs.
                    Action<int, int, string> convProgress =
                        (int count, int maxCount, string message) =>
                        {
                            progressCallBack(message, count, maxCount, null, true);
                            if (isStop)
                            {
                                metadataConvertor.Stop();
                            }
                        };
                    var address = NetworkUtil.GetRepIPAddress();
                    // An empty string is passed when no representative address is found.
                    string clientIP = address != null ? address.ToString() : "";
                    metadataConvertor.ProgressChanged += convProgress;
                    var ret = MeasurementDataAccesor.CreateMetadata(msrPath, metadataConvertor, userName, clientIP, (object[])param.ConvParam, false);
                    // A cancel is logged only; its StopException is not added to the error list.
                    if (ret.Exception is StopException)
                    {
                        ILogObject logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_METADATA_CANCELED);
                        SendLogAct(this, logObj);
                    }
                    else if (ret.Exception != null)
                    {
                        ILogObject logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_METADATA_ERROR, ret.Exception);
                        SendLogAct(this, logObj);
                        errList.Add(ret.Exception);
                    }
                    else
                    {
                        SendLogAct(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXIT_CONVERT_MEASUREMENT));
                    }

                    // Detached after the call so this job's handler, which captures this job's
                    // callback, does not keep firing if the same convertor object is used again.
                    metadataConvertor.ProgressChanged -= convProgress;

                    if (isStop)
                    {
                        res = false;
                    }
                }
                else
                {
                    progressCallBack($"Skip:{msrPath}", 1, 1, null, false);
                    // The exception carrying skip_message lets the caller tell skipped paths from
                    // failed ones in the error map.
                    errList.Add(new Exception(skip_message));
                }
            }
            catch (Exception ex)
            {
                res = false;
                errList.Add(ex);
            }
            return new Tuple<bool, List<Exception>>(res, errList);
        }

        private bool CheckMeasurementMetaData(string path, IMetaDataConvertor convertor, object[] convParam)
        {
            // Without a convertor nothing can be converted, so the job is skipped.
            if (convertor == null) return false;
            string metadataName = MeasurementDataAccesor.GetMetaDataName(path);
            // filepath is null when no metadata name is found, and CheckReConvert receives that
            // null.
            string filepath = metadataName != null ? Path.Combine(MeasurementFolderUtil.GetMetadataFolder(path), metadataName) : null;
            return convertor.CheckReConvert(path, filepath, convParam);
        }

        /// <summary>
        /// Unhooks the worker handlers before disposing the worker and the event; it does not raise
        /// the stop flag.
        /// </summary>
        public void Dispose()
        {
            worker.DoWork -= worker_DoWork;
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            worker.Dispose();
            worker = null;
            autoResetEvent.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
