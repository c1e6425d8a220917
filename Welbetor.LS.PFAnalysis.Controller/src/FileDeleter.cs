/*
 * Deletes a list of folders, each with all its contents, on a background worker. It reports before
 * and after each folder and finishes with an exit callback that receives the collected failures
 * and whether the whole list was processed. Delete asks any run still going to stop and waits for
 * it before queuing a new one. worker_DoWork runs the deletions and packs the callback, failures
 * and completion flag into its result. worker_RunWorkerCompleted clears the running flag, releases
 * any waiting caller and then unpacks that result. Stop raises a flag that is read before each
 * folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class FileDeleter : IDisposable
    {
        #region [ Private Member ]

        private BackgroundWorker worker;
        /// <summary>
        /// Set when a run's completion handler runs; blocks a Delete call that must wait for the
        /// previous run to end.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private bool isRunning = false;
        private bool isStop = false;

        private object isRunningLockObj = new object();
        private object stopLockObj = new object();

        #endregion

        #region [ Public Constructor ]

        public FileDeleter()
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
        /// BackgroundWorker refuses a second RunWorkerAsync while busy, so a running deletion is
        /// asked to stop and is waited out before the flags are reset for the new run.
        /// </summary>
        public void Delete(List<string> list, Action<string, string, int,int, Exception, bool> progressCallBack, Action<bool, List<Tuple<string, Exception>>> exitCallBack)
        {
            if (this.IsRunning)
            {
                this.IsStop = true;
                this.autoResetEvent.WaitOne();
            }

            this.IsRunning = true;
            this.autoResetEvent.Reset();
            this.IsStop = false;

            object[] param = new object[3] { list, progressCallBack, exitCallBack };

            // Queued on a pool thread, which has no synchronization context, so the completion
            // handler is raised on a pool thread rather than posted to the calling thread, and it
            // can release a caller blocked in WaitOne.
            ThreadPool.QueueUserWorkItem(context =>
            {
                this.worker.RunWorkerAsync(param);
            });
        }

        /// <summary>
        /// Folders already deleted stay deleted; the run ends before the next folder and reports
        /// isComplete as false.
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
        /// Failures on single folders are caught inside Delete_Main. The result array keeps the
        /// order exit callback, error list, completion flag, which the completion handler reads
        /// back.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] param = e.Argument as object[];
            var list = param[0] as List<string>;
            var progressCallBack = param[1] as Action<string, string, int, int, Exception, bool>;
            var exitCallBack = param[2] as Action<bool, List<Tuple<string, Exception>>>;

            bool isComplete;
            List<Tuple<string, Exception>> errorMessageList = Delete_Main(list, progressCallBack, out isComplete);
            e.Result = new object[] { exitCallBack, errorMessageList, isComplete };
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared and released together, so a waiting Delete resumes as soon as this
            // run ends.
            lock (this.isRunningLockObj)
            {
                this.isRunning = false;
                this.autoResetEvent.Set();
            }

            object[] param = e.Result as object[];
            var exitCallBack = param[0] as Action<bool, List<Tuple<string, Exception>>>;
            var errorMessageList = param[1] as List<Tuple<string, Exception>>;
            var isComplete = (bool)param[2];

            exitCallBack(isComplete, errorMessageList);
        }

        #endregion




        /// <summary>
        /// Reports each folder twice, first with index i and false, then with i + 1, the outcome
        /// and true. For a list of three, the second folder reports 1 of 3 while deleting and 2 of
        /// 3 when done.
        /// </summary>
        private List<Tuple<string, Exception>> Delete_Main(List<string> list, Action<string, string, int ,int, Exception, bool> progressCallBack, out bool isComplete)
        {
            List<Tuple<string, Exception>> errorMessageList = new List<Tuple<string,Exception>>();
            isComplete = true;
            for (int i = 0; i < list.Count; i++)
            {
                // Checked before each folder, so a stop leaves later folders untouched and
                // isComplete false; a list that runs to its end, even with failures, leaves it
                // true.
                if (IsStop) { isComplete = false; break; }

                Exception exception = null;
                try
                {
                    progressCallBack(list[i], "Deleting [" + list[i] + "]", i, list.Count, null, false);

                    DeleteFolder(list[i]);
                }
                catch (Exception e)
                {
                    // The failure is recorded with its folder, and the loop goes on to the next
                    // one.
                    exception = e;
                    errorMessageList.Add(new Tuple<string, Exception>(list[i], e));
                }
                finally
                {
                    // The finally block runs on success and on failure, so every folder that was
                    // started gets its finishing report, carrying the exception when it failed.
                    string result = exception == null ? "Deleted" : "Failed";
                    progressCallBack(list[i], result + " [" + list[i] + "]", i + 1, list.Count, exception, true);
                }

            }

            return errorMessageList;
        }

        /// <summary>
        /// A path that does not exist as a folder is skipped without error; the recursive delete
        /// removes all files and subfolders.
        /// </summary>
        private void DeleteFolder(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }


        #endregion

        #region [ IDisposable Method ]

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
