/*
 * Scans the immediate subfolders of one folder on a background worker, reports each one that holds
 * an analysis result file through a progress callback, and then calls an exit callback. SearchData
 * asks any run still going to stop, waits for it to end, and then queues a new run. worker_DoWork
 * unpacks the arguments and runs the scan. worker_RunWorkerCompleted clears the running flag,
 * releases any waiting caller and invokes the exit callback. Stop only raises a flag that the scan
 * reads before each folder, so a stopped run still ends through the completion handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.Utility;
using System.Runtime.CompilerServices;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class AnalysisFolderSearcher : IDisposable
    {
        #region [ Private Member ]

        private BackgroundWorker worker;
        /// <summary>
        /// Set by the completion handler at the end of every run; a SearchData call that finds a
        /// run still going blocks on it until that run has ended.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// isRunning and isStop are read and written from the caller's thread and from the worker,
        /// so they are reached through the locked properties below, each with its own lock object.
        /// </summary>
        private bool isRunning = false;
        private bool isStop = false;

        private object isRunningLockObj = new object();
        private object stopLockObj = new object();

        #endregion

        #region [ Public Constructor ]

        public AnalysisFolderSearcher()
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

        public void SearchData(string path, Action<string, int, string> progressCallBack, Action exitCallBack)
        {
            // A BackgroundWorker that is still busy refuses another RunWorkerAsync, so a running
            // scan is asked to stop and is waited out before the flags are reset for the new run.
            if (this.IsRunning)
            {
                this.IsStop = true;
                this.autoResetEvent.WaitOne();
            }

            this.IsRunning = true;
            this.autoResetEvent.Reset();
            this.IsStop = false;

            object[] param = new object[3] { path, progressCallBack, exitCallBack };

            // RunWorkerAsync is called from a pool thread, which has no synchronization context,
            // so RunWorkerCompleted is raised on a pool thread rather than posted back to the
            // calling thread, and it can still release a caller blocked in WaitOne.
            ThreadPool.QueueUserWorkItem(context =>
            {
                this.worker.RunWorkerAsync(param);
            });
        }

        /// <summary>
        /// Only sets the flag; the scan notices it before its next folder, and the exit callback
        /// still runs when the worker completes.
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
        /// Runs on the worker thread. A null path skips the scan, and any exception from opening or
        /// listing the folder is swallowed, so the run ends quietly with whatever was already
        /// reported.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] param = e.Argument as object[];
            string path = param[0] as string;
            Action<string, int, string> progressCallBack = param[1] as Action<string, int, string>;
            Action exitCallBack = param[2] as Action;
            if (path != null)
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(path);
                    SearchData_Main(info, progressCallBack);
                }
                catch
                { }
            }

            // Passed through Result so the completion handler can invoke the exit callback after
            // the flags are cleared, whether or not the scan ran.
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
        /// A missing folder reports nothing. Subfolders whose names start with fourteen digits and
        /// an underscore are checked before all others, and one running count numbers the reported
        /// folders across both groups.
        /// </summary>
        private void SearchData_Main(DirectoryInfo info, Action<string, int, string> callBack)
        {
            if (!info.Exists) return;

            Regex regex = new Regex("^[0-9]{14}_", RegexOptions.IgnoreCase);

            List<DirectoryInfo> hasMetaNameList = new List<DirectoryInfo>();
            List<DirectoryInfo> noMetaNameList = new List<DirectoryInfo>();
            foreach (var dir in info.GetDirectories())
            {
                if (regex.IsMatch(dir.Name))
                {
                    hasMetaNameList.Add(dir);
                }
                else
                {
                    noMetaNameList.Add(dir);
                }
            }

            // Starts at 1 and is shared by reference, so numbering continues from the first group
            // into the second: if three matching folders were reported, the first reported other
            // folder gets 4.
            int count = 1;
            CheckAnalysisFolder(hasMetaNameList, callBack, ref count);
            CheckAnalysisFolder(noMetaNameList, callBack, ref count);
        }

        private void CheckAnalysisFolder(List<DirectoryInfo> dirList, Action<string, int, string> callBack, ref int count)
        {
            // Sorted by descending name; for the digit-prefixed group, prefixes of equal length
            // put the largest number first, e.g. 00000000000002_a before 00000000000001_b.
            foreach (var dir in dirList.OrderByDescending(dir => dir.Name))
            {
                // Checked once per folder, so a stop takes effect between folders and leaves the
                // rest of this list, and the second list through its own check, unreported.
                if (this.IsStop) { return; }

                string filePath = Path.Combine(dir.FullName, "AnalysisResultBegin.arf");
                // A folder with both files is reported once, as AnalysisResultEnd.arf; a folder
                // with neither file is skipped and takes no number.
                if (File.Exists(Path.Combine(dir.FullName, "AnalysisResultEnd.arf")))
                {
                    callBack(dir.FullName, count, "AnalysisResultEnd.arf");
                    count += 1;
                }
                else if (File.Exists(filePath))
                {
                    callBack(dir.FullName, count, "AnalysisResultBegin.arf");
                    count += 1;
                }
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
