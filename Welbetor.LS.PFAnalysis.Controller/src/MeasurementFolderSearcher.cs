/*
 * Walks a folder tree on a background worker and reports, with its depth, each folder for which a
 * metadata convertor or a metadata name is found; it then calls an exit callback. SearchData asks
 * any run still going to stop and waits for it, runs the clear action on the calling thread, and
 * then queues a new run. worker_DoWork unpacks the arguments and starts the walk at depth 1.
 * worker_RunWorkerCompleted clears the running flag, releases any waiting caller and runs the exit
 * callback. A reported folder is not descended into; other folders are, down to a depth limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class MeasurementFolderSearcher : IDisposable
    {
        #region [ Private Member ]

        private BackgroundWorker worker;
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private bool isRunning = false;
        private bool isStop = false;

        private object isRunningLockObj = new object();
        private object stopLockObj = new object();

        #endregion

        #region [ Public Constructor ]

        public MeasurementFolderSearcher()
        {
            this.worker = new BackgroundWorker();

            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
        }

        #endregion


        #region [ Internal Property ]

        internal bool IsRunning
        {
            get
            {
                lock (this.isRunningLockObj)
                {
                    return this.isRunning;
                }
            }
            set
            {
                lock (this.isRunningLockObj)
                {
                    this.isRunning = value;
                }
            }
        }

        internal bool IsStop
        {
            get
            {
                lock (this.stopLockObj)
                {
                    return this.isStop;
                }
            }
            set
            {
                lock (this.stopLockObj)
                {
                    this.isStop = value;
                }
            }
        }

        #endregion

        #region [ Public Method ]

        /// <summary>
        /// BackgroundWorker refuses a second RunWorkerAsync while busy, so a running search is
        /// asked to stop and is waited out first. clearAct then runs after the old run has ended
        /// and before the new one is queued, so the old run can't report into what it clears.
        /// </summary>
        public void SearchData(string path, int maxDepth,
                               HashSet<string> exclusionFolderList,
                               Action<string, int, IMetaDataConvertor, string> progressCallBack,
                               Action clearAct,
                               Action exitCallBack)
        {
            if (this.IsRunning)
            {
                this.IsStop = true;
                this.autoResetEvent.WaitOne();
            }

            this.IsRunning = true;
            this.autoResetEvent.Reset();
            this.IsStop = false;

            clearAct();

            object[] param = new object[5] { path, maxDepth, exclusionFolderList, progressCallBack, exitCallBack };

            // Queued on a pool thread with no synchronization context, so the completion handler
            // is raised on a pool thread rather than posted to the calling thread, and it can
            // release a SearchData caller blocked in WaitOne.
            ThreadPool.QueueUserWorkItem(context =>
            {
                this.worker.RunWorkerAsync(param);
            });
        }

        /// <summary>
        /// Only raises the flag; the walk checks it before each subfolder at every level, so it
        /// unwinds without reporting further folders, and the exit callback still runs.
        /// </summary>
        public void Stop()
        {
            if (this.IsRunning)
            {
                this.IsStop = true;
            }
        }

        #endregion

        #region [ Private Method ]

        #region [ Event Method ]

        /// <summary>
        /// A null or empty path skips the walk; an exception from the top folder itself is
        /// swallowed, and the exit callback still runs.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] param = e.Argument as object[];
            string path = param[0] as string;
            // The indexes match the order of the array built in SearchData; maxDepth is unboxed as
            // an int.
            int maxDepth = (int)param[1];
            HashSet<string> exclusionFolderList = param[2] as HashSet<string>;
            Action<string, int, IMetaDataConvertor, string> progressCallBack = param[3] as Action<string, int, IMetaDataConvertor, string>;
            Action exitCallBack = param[4] as Action;
            if (!string.IsNullOrEmpty(path) && path != "")
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(path);
                    SearchData_Main(info, 1, maxDepth, exclusionFolderList, progressCallBack);
                }
                catch
                { }
            }

            e.Result = exitCallBack;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared and released together under the flag's lock, so a waiting SearchData that
            // resumes marks its own run as running, and one that finds this run ended finds its
            // release done too, and clears it with its own Reset.
            lock (this.isRunningLockObj)
            {
                this.isRunning = false;
                this.autoResetEvent.Set();
            }

            var action = e.Result as Action;
            action();
        }

        #endregion


        /// <summary>
        /// depth is the level of info's subfolders being checked, starting at 1 for the top
        /// folder's own subfolders.
        /// </summary>
        private void SearchData_Main(DirectoryInfo info, int depth, int maxDepth,
                                     HashSet<string> exclusionFolderList,
                                     Action<string, int, IMetaDataConvertor, string> callBack)
        {
            if (!info.Exists) return;
            foreach (var dir in info.GetDirectories())
            {
                if (this.IsStop) { break; }

                try
                {
                    // Matched against the folder's name alone, not its full path.
                    if (exclusionFolderList.Contains(dir.Name)) { continue; }
                    if (DirectoryInfoEnhancer.InRecycleBin(dir)) continue;

                    // A folder counts as found if either lookup returns non-null; both values are
                    // passed to the callback, and either may be null.
                    var md = MetaDataManager.GetConvertor(dir.FullName);
                    var fdn = MeasurementDataAccesor.GetMetaDataName(dir.FullName);

                    // The stop flag is read again after the lookups, so a stop raised during them
                    // keeps this folder from being reported.
                    if (!isStop && (md != null || fdn != null))
                    {
                        callBack(dir.FullName, depth, md, fdn);                        
                    }
                    else
                    {
                        // With maxDepth 2, a depth-2 folder is still searched, so its subfolders
                        // are checked at depth 3, but nothing below them is opened.
                        if (depth <= maxDepth)
                        {
                            SearchData_Main(dir, depth + 1, maxDepth, exclusionFolderList, callBack);
                        }
                    }
                }
                catch { continue; }
            }
        }

        #endregion

        #region [ IDisposable Method ]

        /// <summary>
        /// Unhooks the handlers and disposes the worker and the wait handle; no search can start
        /// afterwards, since worker is set to null.
        /// </summary>
        public void Dispose()
        {
            this.worker.DoWork -= new DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.worker.Dispose();
            this.worker = null;

            this.autoResetEvent.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
