/*
 * Writes text log entries to a daily file from a background thread. Callers pass objects to
 * WriteObject, which picks an encoder by the object's exact type and queues the text. Open creates
 * the file and starts the worker, which waits on an AutoResetEvent, drains the queue and appends
 * each line with retries. The queue, event, thread and running flag are shared with the worker
 * under syncObj, and Close signals the worker, waits for it and releases everything. When pruning
 * runs, the oldest files matching LogSearchFilter are deleted beyond MaxLogFileCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Welbetor.LS.ICM.FrameWorkService
{
    internal class AppLogger
    {
        private string DateTimeFormat = CV1000DateFormat.DateTimeFormat;

        private object syncObj = new object();

        /// <summary>
        /// Day the current file was opened for; once DateTime.Today is later, the next write opens
        /// a new file.
        /// </summary>
        private DateTime currentLogCreatedDate;

        private long fileSize;

        private StreamWriter stream;

        private bool isRunning;
        
        /// <summary>
        /// Pending entries. This is null whenever the logger is not running, which makes WriteN
        /// drop new text.
        /// </summary>
        Queue<string> q;

        AutoResetEvent are;

        Thread th;

        private string fnPrefix = "SystemLog_";

        private Dictionary<Type, Func<object, string>> typeEncorders = new Dictionary<Type, Func<object, string>>();

        private string outputFolder;

        public string OutputFolder
        {
            get { return outputFolder; }
            set { outputFolder = value; }
        }

        public event Action<Exception> OccurredWriteError;

        private int? maxLogFileCount;

        public int? MaxLogFileCount
        {
            get { return maxLogFileCount; }
            // A null count disables pruning. Zero or negative counts become 1, and any non-null
            // value prunes at once.
            set
            {
                if (value == null)
                {
                    maxLogFileCount = null;
                }
                else
                {
                    maxLogFileCount = (value > 0) ? value : 1;
                    DeleteOlderFiles();
                }
            }
        }

        public string FnPrefix
        {
            get { return fnPrefix; }
            set { fnPrefix = value; }
        }

        public Dictionary<Type, Func<object, string>> XmlEncorders { get { return typeEncorders; } set { typeEncorders = value; } }

        private string dateTimeFormatToFile = CV1000DateFormat.DateFormat;

        public string DateTimeFormatToFile
        {
            get { return dateTimeFormatToFile; }
            set { dateTimeFormatToFile = value; }
        }

        /// <summary>
        /// Matched against file names in OutputFolder when pruning, so any file whose name contains
        /// Log_ counts toward MaxLogFileCount.
        /// </summary>
        private string logSearchFilter = "*Log_*";
        public string LogSearchFilter
        {
            get { return logSearchFilter; }
            set { logSearchFilter = value; }
        }

        private string userName = Environment.UserName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public bool IsOpen
        {
            get { return stream != null && stream.BaseStream != null; }
        }

        public void Open()
        {
            // Any failure opening the file or starting the worker is swallowed after StopLog
            // resets state, so callers must check IsOpen afterwards.
            try
            {
                currentLogCreatedDate = DateTime.Today;
                stream = OpenLogStream();
                StartLog();
            }
            catch
            {
                StopLog();
            }            
        }

        public void Close()
        {
            StopLog();
        }

        public void WriteObject(object logObject)
        {
            // Looks up the exact runtime type, so a subclass of a registered type, or any type
            // without an encoder, is silently ignored.
            Type t = logObject.GetType();

            if (XmlEncorders.ContainsKey(t))
            {
                string value = XmlEncorders[t](logObject);
                WriteN(value);
            }
        }

        public void DeleteOldLog()
        {
            DeleteOlderFiles();
        }

        private void WriteN(string text)
        {
            Queue<string> localQ;
            AutoResetEvent localArE;
            // Snapshots the queue and event under the lock; if Close has already cleared them, the
            // text is dropped.
            lock(syncObj)
            {
                localQ = q;
                localArE = are;
            }
            if (localQ != null && localArE != null)
            {
                lock (syncObj)
                {
                    localQ.Enqueue(text);
                    localArE.Set();
                }
            }
        }

        private bool StartLog()
        {
            lock (syncObj)
            {
                // A non-null queue means the worker is already running, so a second start returns
                // false without creating another thread.
                if (q != null)
                    return false;

                q = new Queue<string>();
                isRunning = true;

                are = new AutoResetEvent(false);

                ThreadStart ts = new ThreadStart(LogWorkerThread);
                // IsBackground keeps the worker from holding the process open at exit.
                th = new Thread(ts)
                {
                    IsBackground = true,
                    Name = ts.Method.Name,
                };
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }

            return true;
        }

        private void StopLog()
        {
            Thread localTh;
            AutoResetEvent localArE;
            lock (syncObj)
            {
                localTh = th;
                th = null;

                localArE = are;

                // Clearing isRunning before signalling lets the worker drain what is already
                // queued and then leave its loop.
                isRunning = false;
            }

            if(localArE != null)
                localArE.Set();
            // Waits at most 60000 ms for the worker, then resets the fields whether or not it has
            // finished.
            localTh?.Join(60000);

            // Main thread finish or force finishes.
            ResetFieldItem();
        }

        private void ResetFieldItem()
        {
            lock (syncObj)
            {
                are?.Dispose();

                are = null;
                q = null;

                if (stream != null)
                {
                    CloseLogStream();
                }
            }
        }

        private void LogWorkerThread()
        {
            // Runs at least once, so what was queued before a quick Close is still written.
            do
            {
                AutoResetEvent localArE;
                Queue<string> localQ;
                lock (syncObj)
                {
                    localArE = are;
                }
                // A null event means the fields were already reset, so there is nothing to wait
                // on.
                if (localArE == null)
                {
                    break;
                }
                localArE.WaitOne();
                lock (syncObj)
                {
                    localQ = q;
                }
                // The queue was cleared while waiting, which happens only after a reset, so the
                // worker ends.
                if (localQ == null)
                {
                    return;
                }

                // Drains every queued entry on each wake-up, since one AutoResetEvent signal can
                // stand for several Enqueue calls.
                while (localQ.Count > 0)
                {
                    string text;
                    try
                    {
                        lock (syncObj)
                        {
                            text = localQ.Dequeue();
                        }

                        if (string.IsNullOrEmpty(text))
                        {
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    Exception err = null;
                    // Once all retries fail, the logger stops itself: state is reset and
                    // OccurredWriteError receives the last exception. Later WriteN calls are
                    // dropped until Open runs again.
                    if (!WriteNThread(text, ref err))
                    {
                        lock (syncObj)
                        {
                            isRunning = false;
                            th = null;
                        }

                        ResetFieldItem();
                        var action = OccurredWriteError;
                        if (action == null)
                        {
                            break;
                        }
                        action(err);
                        break;
                    }
                }
            } while (isRunning);
        }

        private bool WriteNThread(string text, ref Exception writeError, int maxRetry = 5, int retryWait = 100)
        {
            int retries = 0;

            do
            {
                try
                {
                    writeError = null;
                    // Opens a fresh file on the first write after a reset, or when the date has
                    // moved past the file's day, giving one file per day.
                    if (stream == null || DateTime.Today > currentLogCreatedDate)
                    {
                        currentLogCreatedDate = DateTime.Today;

                        stream = OpenLogStream();
                    }

                    fileSize += text.Length;
                    stream.WriteLine(text);
                    // Flushing after each line puts entries on disk as they are written rather
                    // than when the stream closes.
                    stream.Flush();

                    return true;
                }
                catch (Exception ex)
                {
                    // Closing the stream on failure makes the next attempt reopen the file. With
                    // the defaults there are 5 attempts, 100 ms apart.
                    CloseLogStream();
                    Thread.Sleep(retryWait);
                    retries++;
                    writeError = ex;
                }
            } while (retries < maxRetry);

            return false;
        }

        private StreamWriter OpenLogStream(int maxRetry = 9)
        {
            if (stream != null)
            {
                CloseLogStream();
            }

            // The file name is FnPrefix, the date text, an underscore and UserName. For example,
            // prefix SystemLog_, date text D and user U give SystemLog_D_U.txt; an empty
            // DateTimeFormatToFile leaves out the date text.
            string dateText = DateTimeFormatToFile != string.Empty ? DateTime.Now.ToString(DateTimeFormatToFile) : string.Empty;

            var baseFileName = Path.Combine(OutputFolder, FnPrefix + dateText + "_" + UserName);
            var fileName = baseFileName + ".txt";

            if (!Directory.Exists(OutputFolder))
            {
                Directory.CreateDirectory(OutputFolder);
            }

            Exception latestExcepton = null;
            StreamWriter stream1 = null;
            bool willWrite = false;
            int i = 0;
            // If the file cannot be opened, numbered names are tried: base.txt, then base_1.txt up
            // to base_8.txt, nine attempts with the default maxRetry of 9. The last exception is
            // rethrown.
            do
            {
                try
                {
                    currentLogCreatedDate = DateTime.Today;
                    latestExcepton = null;
                    // An existing file is appended to; only a newly created file counts as new for
                    // pruning.
                    if (File.Exists(fileName))
                    {
                        var fi = new FileInfo(fileName);
                        stream1 = fi.AppendText();
                        fileSize = fi.Length;
                        willWrite = false;
                    }
                    else
                    {
                        stream1 = new StreamWriter(fileName, true, Encoding.UTF8);
                        fileSize = 0L;
                        willWrite = true;
                    }
                    break;
                }
                catch (Exception ex)
                {
                    i++;
                    fileName = baseFileName + "_" + i + ".txt";
                    latestExcepton = ex;
                    willWrite = false;
                    continue;
                }

            } while (i < maxRetry);
            
            // Pruning runs only when a new file was created, so reopening the same day's file
            // deletes nothing.
            if (willWrite)
            {
                DeleteOlderFiles();
            }
            if (latestExcepton != null)
            {
                throw latestExcepton;
            }
            return stream1;
        }

        private void CloseLogStream()
        {
            try
            {
                stream?.Close();
            }
            catch { }
            finally
            {
                stream = null;
            }
        }
        private void DeleteOlderFiles()
        {
            if (MaxLogFileCount == null)
            {
                return;
            }

            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(this.OutputFolder);
                var files = dirInfo.GetFiles(logSearchFilter).ToList()
                    .OrderBy(f => f.Name);
                var fileInfos = files.ToArray();

                // Files are sorted by name, so with date-named files the oldest come first. With
                // 12 files and a limit of 10, the first 2 are deleted.
                for (int i = 0, count = files.Count() - (int)this.MaxLogFileCount; i < count; i++)
                {
                    try
                    {
                        fileInfos[i].Delete();
                    }
                    catch (Exception) { }
                }
            }
            catch { }
        }
    }
}
