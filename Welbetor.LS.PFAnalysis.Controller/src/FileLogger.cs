using Welbetor.LS.PFAnalysis.Model;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>	Logger. </summary>
    public class FileLogger
    {
        /// <summary>
        /// The lock below guards the queue, the wait handle, the worker thread reference and the
        /// running flag, which the caller and the worker thread share.
        /// </summary>
        private object syncObj = new object();
        /// <summary>	Gets or sets the output folder. </summary>
        public string OutputFolder { get { return outputFolder; } set { outputFolder = value; } }
        /// <summary>	Gets or sets the maximal log file count. </summary>
        public int? MaxLogFileCount
        {
            get
            {
                return maxLogFileCount;
            }
            set
            {
                if (value.HasValue)
                {
                    // Zero or a negative count is raised to 1, so at least one log file is kept;
                    // setting a value prunes right away when the output folder exists.
                    maxLogFileCount = value > 0? value : 1;

                    DeleteOlderFiles();
                }
                else
                {
                    // Null turns pruning off, and DeleteOlderFiles then returns without touching
                    // the folder.
                    maxLogFileCount = null;
                }
            }
        }

        /// <summary>	Gets or sets the fn prefix. </summary>
        public string FnPrefix { get { return fnPrefix; } set { fnPrefix = value; } }

        /// <summary>	Gets or sets the fn suffix. </summary>
        public string FnSuffix { get { return fnSuffix; } set { fnSuffix = value; } }

        /// <summary>	Gets or sets the date time format. </summary>
        public string DateTimeFormatToFile { get { return dateTimeFormatToFile; } set { dateTimeFormatToFile = value; } }

        /// <summary>	Gets or sets a value indicating whether the log search filter. </summary>
        public string LogSearchFilter { get { return logSearchFilter; } set { logSearchFilter = value; } }

        /// <summary>	Opens. </summary>
        public void Open()
        {
            StartLog();
        }

        /// <summary>	Closes this Logger. </summary>
        public void Close()
        {
            StopLog();
        }

        /// <summary>	Writes an object. </summary>
        /// <param name="logObject">	The log object. </param>
        public void WriteObject(ILogObject logObject)
        {
            string msg = logObject.EncordXMLString(StringFormat.DateTimeFormat_ISO8601);

            WriteN(msg);
        }

        /// <summary>	Deletes the old log. </summary>
        public void DeleteOldLog()
        {
            DeleteOlderFiles();
        }

        /// <summary>	Writes a n. </summary>
        /// <param name="text">	The text. </param>
        private void WriteN(string text)
        {
            Queue<string> q;
            AutoResetEvent are;

            // The queue and event are read under the lock, so a write racing with Close sees
            // either both or neither; messages written before Open or after Close are dropped
            // quietly.
            lock(syncObj)
            {
                q = this.q;
                are = this.are;
            }

            if(q != null && are != null)
            {
                lock(syncObj)
                {
                    q.Enqueue(text);
                    // Set wakes the worker once even when several messages are queued; it drains
                    // the whole queue per wake-up.
                    are.Set();
                }
            }
        }

        /// <summary>	Starts a log. </summary>
        /// <returns>	True if it succeeds, false if it fails. </returns>
        private bool StartLog()
        {
            lock(syncObj)
            {
                // A second Open while running returns false and leaves the existing worker thread
                // alone.
                if(q != null)
                {
                    return false;
                }
                q = new Queue<string>();
                isRunning = true;
                are = new AutoResetEvent(false);
                ThreadStart threadStart = new ThreadStart(LogWorkerThread);
                th = new Thread(threadStart);
                th.IsBackground = true;
                // The thread is named after the worker method, so it shows up as LogWorkerThread
                // in a debugger.
                th.Name = threadStart.Method.Name;
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            return true;
        }

        /// <summary>	Stop log. </summary>
        private void StopLog()
        {
            Thread t;
            AutoResetEvent are;

            lock(syncObj)
            {
                t = th;

                th = null;
                are = this.are;
                // Clearing the flag before signalling lets the worker leave its loop after it
                // drains what is queued.
                this.isRunning = false;
            }
            if(are != null)
            {
                are.Set();
            }
            // This waits up to 60 seconds, and then the event, queue and stream are released even
            // if the worker has not finished. Without an earlier Open, t is null and nothing waits.
            if(t != null)
            {
                t.Join(60000);
            }

            lock(syncObj)
            {
                // The event is disposed only after the join, so a worker still blocked in WaitOne
                // is not left waiting on a closed handle.
                if(this.are != null)
                {
                    this.are.Close();
                    this.are.Dispose();
                    this.are = null;
                }

                this.q = null;

                if(this.stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
        }

        /// <summary>	Logs a worker thread. </summary>
        private void LogWorkerThread()
        {
            while(isRunning)
            {
                Queue<string> q;
                string text;
                AutoResetEvent are;

                lock(syncObj)
                {
                    are = this.are;
                }

                // The event is null once StopLog has finished, so a worker that outlives the join
                // ends here.
                if(are == null)
                {
                    return;
                }
                
                are.WaitOne();

                lock(syncObj)
                {
                    q = this.q;
                }

                if(q == null)
                {
                    return;
                }

                try
                {
                    // Count is read outside the lock; Dequeue under the lock can throw
                    // InvalidOperationException if the queue changes, and that is swallowed.
                    while(q.Count > 0)
                    {
                        lock(syncObj)
                        {
                            text = q.Dequeue();
                        }
                        // Any exception from writing, such as a failed file open, is swallowed
                        // too, and the message being written is lost.
                        WriteNThread(text);
                    }
                }
                catch(InvalidOperationException)
                {
                }
                catch(Exception)
                {
                }
            }
        }
        #region private method

        /// <summary>	Writes a n. </summary>
        /// <param name="text">	The text. </param>
        private void WriteNThread(string text)
        {
            if(stream == null)
            {
                currentLogCreatedDate = DateTime.Today;
                currentLogSuffix = this.fnSuffix;
                stream = OpenLogStream();
            }
            else if(DateTime.Today > currentLogCreatedDate || this.fnSuffix != this.currentLogSuffix)
            {
                stream.Close();

                currentLogCreatedDate = DateTime.Today;
                currentLogSuffix = this.fnSuffix;
                stream = OpenLogStream();
            }
            // This counts characters, not bytes, and nothing shown reads it.
            this.fileSize += text.Length;
            this.stream.WriteLine(text);
            // Flushing after each line keeps the file complete if the process stops without Close.
            this.stream.Flush();
        }

        /// <summary>	Opens a log stream. </summary>
        /// <returns>	The log stream. </returns>
        private StreamWriter OpenLogStream()
        {
            // The name comes from DateTimeFormatToFile, which by default is the date only, so
            // restarts on the same day append to the same file. For example, prefix SystemLog_,
            // date 2024-05-01 and suffix A give SystemLog_2024-05-01_A.txt.
            string dateTime = DateTime.Now.ToString(DateTimeFormatToFile);
            String pathBase = Path.Combine(OutputFolder, this.fnPrefix + dateTime + "_" + fnSuffix);
            String path = pathBase + ".txt";

            if(!Directory.Exists(OutputFolder))
            {
                Directory.CreateDirectory(OutputFolder);
            }

            Exception ex = null;
            StreamWriter r = null;
            bool isNewCreate = false;
            int i = 0;
            const int iMax = 9;

            // A failed open retries with a numbered name, _1.txt up to _9.txt; the ninth failure
            // leaves ex set, and it is rethrown after pruning.
            while(i < iMax)
            {
                try
                {
                    // The date is reset on every attempt, so rollover is measured from when the
                    // file opened.
                    this.currentLogCreatedDate = DateTime.Today;
                    ex = null;

                    if(File.Exists(path))
                    {
                        FileInfo f = new FileInfo(path);
                        this.fileSize = f.Length;
                        r = f.AppendText();
                        isNewCreate = false;
                    }
                    else
                    {
                        this.fileSize = 0;
                        r = new StreamWriter(path, true, Encoding.UTF8);
                        isNewCreate = true;
                    }
                    break;
                }
                catch(Exception ex1)
                {
                    i++;
                    path = pathBase + "_" + i.ToString() + ".txt";
                    ex = ex1;
                }
            }

            // Pruning runs only when a new file is created, so appending to an existing file never
            // deletes anything.
            if(isNewCreate)
            {
                DeleteOlderFiles();
            }

            if(ex != null)
            {
                throw ex;
            }
            return r;
        }

        /// <summary>	Deletes the older files. </summary>
        private void DeleteOlderFiles()
        {
            if(!this.MaxLogFileCount.HasValue)
            {
                return;
            }

            if(string.IsNullOrEmpty(this.OutputFolder) || !Directory.Exists(this.OutputFolder))
            {
                return;
            }

            DirectoryInfo folder = new DirectoryInfo(this.OutputFolder);
            // Files are ordered by name, so the oldest come first only while the name puts the
            // date right after a fixed prefix. The default filter *Log_* also matches files with
            // other prefixes.
            var files = folder.GetFiles(this.logSearchFilter).ToList().OrderBy(f => f.Name);
            FileInfo[] fs = files.ToArray();

            // When the number of files is at or below the limit, cnt is zero or negative and the
            // loop does not run.
            int cnt = files.Count() - this.MaxLogFileCount.Value;

            for(int i = 0; i < cnt; i++)
            {
                try
                {
                    // The count includes the file just created, so the limit covers it.
                    fs[i].Delete();
                }
                catch(Exception)
                {
                    // 消せなければ消せないままで。
                    // ログが消えないのが問題というより
                    // 例外で落ちるほうが問題だし。
                }
            }
        }
        #endregion private method

        #region private field
        private string fnPrefix = "SystemLog_";
        private string dateTimeFormatToFile = StringFormat.DateFormat;
        private string logSearchFilter = "*Log_*";
        #endregion private field
        #region private StreamWriter close

        private DateTime currentLogCreatedDate;
        private string currentLogSuffix;

        private long fileSize;
        private StreamWriter stream;
        private bool isRunning;
        private Queue<string> q;
        private AutoResetEvent are;
        private Thread th;
        private string outputFolder;
        private int? maxLogFileCount;
        private string fnSuffix;
       
        #endregion private StreamWriter close
        #region Public Class

        /// <summary>	A string format. </summary>
        public class StringFormat
        {
            /// <summary>	The date format. </summary>
            public static readonly string DateFormat = @"yyyy'-'MM'-'dd";

            /// <summary>	The time format. </summary>
            public static readonly string TimeFormat = @"HH':'mm':'ss'.'fffzzz";

            /// <summary>	The time format short. </summary>
            public static readonly string TimeFormatShort = @"HH':'mm':'ss";

            /// <summary>	(Immutable) the date time format iso 8601. </summary>
            public static readonly string DateTimeFormat_ISO8601 = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";

            /// <summary>	The date time format. </summary>
            public static readonly string DateTimeFormat = DateFormat + @"'T'" + TimeFormat;

            /// <summary>	The date time format short. </summary>
            public static readonly string DateTimeFormatShort = DateFormat + @"'T'" + TimeFormatShort;

            /// <summary>	The name of the file format. </summary>
            public static readonly string FileNameFormat = @"yyyyMMdd'T'HHmmss";
        }
        #endregion Public Function
    }
}
