/*
 * Copies a list of source folders, with all their files and subfolders, to their destination
 * folders on a background worker. It reports before and after each pair and finishes with an exit
 * callback that receives the failures and whether the list was processed to the end. Export asks
 * any run still going to stop, waits for it and then queues a new one. worker_DoWork runs
 * Export_Main, which copies each pair through the recursive CopyFolder. worker_RunWorkerCompleted
 * clears the running flag, releases any waiting caller and passes the result to the exit callback.
 * The stop flag is read by the list loop and by CopyFolder at each file and subfolder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class FileExporter : IDisposable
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

        public FileExporter()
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
        /// Each tuple holds the source folder, then the destination folder. A busy BackgroundWorker
        /// refuses another RunWorkerAsync, so a running export is asked to stop and is waited out
        /// first.
        /// </summary>
        public void Export(List<Tuple<string, string>> list, Action<string, string, int, int, Exception, bool> progressCallBack, Action<bool, List<Tuple<string, Exception>>> exitCallBack)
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

            // Queued on a pool thread with no synchronization context, so the completion handler
            // is raised on a pool thread and not posted back to the calling thread, where a later
            // Export may be blocked in WaitOne.
            ThreadPool.QueueUserWorkItem(context =>
            {
                this.worker.RunWorkerAsync(param);
            });
        }
        /// <summary>
        /// Only raises the flag; the folder being copied is left partly copied, and the loop ends
        /// after that folder's finishing report.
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
        /// The result keeps the order exit callback, error list, completion flag, which the
        /// completion handler reads back.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] param = e.Argument as object[];
            var targetFolderSourceAndTargetPathList = param[0] as List<Tuple<string, string>>;
            var progressCallBack = param[1] as Action<string, string, int, int, Exception, bool>;
            var exitCallBack = param[2] as Action<bool, List<Tuple<string, Exception>>>;

            bool isComplete;
            List<Tuple<string, Exception>> errorMessageList =  Export_Main(targetFolderSourceAndTargetPathList, progressCallBack, out isComplete);
            e.Result = new object[] { exitCallBack, errorMessageList, isComplete };
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared and released together, so an Export that finds this run ended finds its
            // release done too, and clears it with its own Reset.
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
        /// Reports each pair twice, first with index i and false, then with i + 1, the outcome and
        /// true; the message shows the source, a line break and the destination.
        /// </summary>
        private List<Tuple<string, Exception>> Export_Main(List<Tuple<string, string>> list, Action<string, string, int, int, Exception, bool> progressCallBack, out bool isComplete)
        {
            List<Tuple<string, Exception>> errorMessageList = new List<Tuple<string, Exception>>();
            isComplete = true;
            for (int i = 0; i < list.Count; i++)
            {
                Exception exception = null;
                string targetFolderName = "[" + list[i].Item1 + "]";
                string destinationFolderName = "[" + list[i].Item2 + "]";
                string processingFileName = targetFolderName + Environment.NewLine + " >>> " + destinationFolderName;
                try
                {
                    progressCallBack(list[i].Item1, "Exporting " + processingFileName, i, list.Count, null, false);


                    // A destination whose path text starts with the source's would be copied into
                    // the folder being read, e.g. source C:\a with destination C:\a\out, so the
                    // pair is recorded as an error and not copied.
                    if (list[i].Item2.StartsWith(list[i].Item1))
                    {
                        errorMessageList.Add(new Tuple<string, Exception>(list[i].Item1, new Exception("It can not copy to the sub folder of select folder.")));
                    }
                    else
                    {
                        CopyFolder(list[i].Item1, list[i].Item2, errorMessageList);
                    }
                    
                }
                catch (Exception e)
                {
                    // Exceptions from creating the destination or from listing folders end this
                    // pair; a failed copy of a single file is caught inside CopyFolder and does
                    // not reach here.
                    exception = e;
                    errorMessageList.Add(new Tuple<string, Exception>(list[i].Item1, e));
                }
                finally
                {
                    string result = exception == null ? "Exported" : "Failed";

                    progressCallBack(list[i].Item1, result + " " + processingFileName, i + 1, list.Count, exception, true);
                }

                // Checked after the finishing report, so the pair in progress when Stop is called
                // is still reported before the loop ends with isComplete false.
                if (IsStop)
                {
                    isComplete = false;
                    break;
                }
            }

            return errorMessageList;
        }

        /// <summary>
        /// Creates the destination when it is missing and gives it the source folder's attributes,
        /// then copies each file with overwrite and recurses into each subfolder under the same
        /// name. A destination that already exists keeps its own attributes. A failed file copy is
        /// added to errorList with the source folder, and the copy goes on.
        /// </summary>
        public void CopyFolder(string src, string dst, List<Tuple<string, Exception>> errorList)
        {
            if (!Directory.Exists(dst))
            {
                Directory.CreateDirectory(dst);
                File.SetAttributes(dst, File.GetAttributes(src));
            }

            // Ends dst with a separator so a file name can be appended directly: dst C:\out
            // becomes C:\out\, and a file a.txt is copied to C:\out\a.txt.
            if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                dst += Path.DirectorySeparatorChar;

            foreach (var item in Directory.EnumerateFiles(src).AsParallel())
            {
                // A stop breaks out between files and leaves the remaining files of this folder,
                // and its subfolders, uncopied.
                if (this.IsStop)
                {
                    break;
                }

                try
                {
                    File.Copy(item, dst + Path.GetFileName(item), true);
                }
                catch (Exception e)
                {
                    errorList.Add(new Tuple<string, Exception>(src, e));
                }
            }

            var directoryInfo = new DirectoryInfo(src);
            foreach (var directory in directoryInfo.GetDirectories()) 
            {
                CopyFolder(directory.FullName, dst + directory.Name, errorList);
                // Checked after each subfolder returns, so a stop raised deep in the tree also
                // ends each parent's loop on the way up.
                if (IsStop)
                {
                    break;
                }
            }
        }

        #endregion

        #region [ IDisposable Method ]

        /// <summary>
        /// Unhooks the handlers and disposes the worker and the wait handle; no export can start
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
