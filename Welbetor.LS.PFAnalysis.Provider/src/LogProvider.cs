/*
 * Writes log objects to a file logger and passes each written entry on to OccurredLog subscribers,
 * filling in a default user name and optionally dropping trace entries. OpenSystemLog has to run
 * first: Write quietly does nothing while logger is null, but DeleteOldLog and the login, logout
 * and setting handlers use logger directly. The login and logout handlers switch the file-name
 * suffix and search filter between the logged-in user's name and the Windows account name in
 * parentheses. A short list of the most recent screen captures is also kept here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Controller;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.PFUtility;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class LogProvider
    {
        /// <summary>
        /// Stays null until OpenSystemLog runs and goes back to null after CloseSystemLog, and
        /// Write checks this to decide whether to record anything.
        /// </summary>
        public FileLogger logger { get; internal set; } = null;

        /// <summary>
        /// Starting with an empty handler means the event can be raised without a null check.
        /// </summary>
        public event Action<object, ILogObject> OccurredLog = (object sender, ILogObject obj) => { };

        public event Action<object> ScreenCapture = (obj) => { };

        /// <summary>
        /// Holds at most maxScreenCaptureCount bitmaps, and the oldest ones are dropped first.
        /// </summary>
        List<BitmapSource> screenCaptureList = new List<BitmapSource>();

        int maxScreenCaptureCount = 5;

        bool suppressesTraceLog;
        public virtual bool SuppressesTraceLog
        {
            get
            {
                return this.suppressesTraceLog;
            }
            set
            {
                // An entry is written only when the value actually flips, so setting the same
                // value again adds nothing to the log.
                bool changed = this.suppressesTraceLog != value;
                this.suppressesTraceLog = value;
                if (changed)
                {
                    var info = AlarmInfoDictionary.GetLogObject(LogDefineEnum.SUPPRESSES_TRACELOG);
                    var log = (OperationLog)info;
                    // The object returned by the dictionary is changed in place, and the new state
                    // is appended as text, such as " = True".
                    log.Information += " = " + value.ToString();
                    this.Write(this, info);
                }
            }
        }

        string defaultUserName;
        public string DefaultUserName
        {
            get
            {
                return this.defaultUserName;
            }
            set
            {
                this.defaultUserName = value;
            }
        }

        public List<BitmapSource> ScreenCaptureList
        {
            get
            {
                return this.screenCaptureList;
            }
        }

        public int MaxScreenCaptureCount
        {
            get
            {
                return this.maxScreenCaptureCount;
            }
            set
            {
                this.maxScreenCaptureCount = value;
            }
        }


        public void OpenSystemLog(string outputFolder)
        {
            var account = AccountInfo.GetWindowsUserAccount();
            var user = account.UserName;
            // The parenthesised Windows user marks files written before any login, and the filter
            // matches only those files.
            this.logger = new FileLogger
            {
                OutputFolder = outputFolder,
                FnSuffix = "(" + user + ")" + "_" + System.Environment.MachineName,
                LogSearchFilter = "*Log_*_(" + user + ")_*"
            };
            logger.Open();
        }

        public void CloseSystemLog()
        {
            // The closing entry is written while logger is still set, because after the null
            // assignment every later Write is ignored.
            this.Write(this, new TraceLog("CloseSystemLog."));
            this.logger.Close();
            this.logger = null;
        }


        public void Write(object sender, ILogObject logObject)
        {
            if (this.logger != null)
            {
                // Only TraceLog entries are dropped while suppression is on, and every other kind
                // is still written.
                if (!(this.suppressesTraceLog && logObject is TraceLog))
                {
                    // Fills in the user only when none is given, and this changes the caller's log
                    // object.
                    if (logObject.User == null) logObject.User = this.defaultUserName;
                    this.logger.WriteObject(logObject);

                    // Subscribers hear only about entries that were actually written to the file.
                    this.OccurredLog(sender, logObject);
                }
            }
        }

        public void DeleteOldLog(int LogMaxCount)
        {
            // The limit has to be set before DeleteOldLog runs.
            this.logger.MaxLogFileCount = LogMaxCount;
            this.logger.DeleteOldLog();
        }


        public void AddScreenCapture(BitmapSource bitmap)
        {
            if (bitmap != null)
            {
                this.screenCaptureList.Add(bitmap);
            }
            // With a limit of 5, adding a sixth bitmap removes index 0 once. If the limit is
            // lowered to 2 while 5 are held, the next call removes three, even when the bitmap
            // passed in is null.
            while (this.maxScreenCaptureCount < this.screenCaptureList.Count)
            {
                this.screenCaptureList.Remove(this.screenCaptureList[0]);
            }
        }

        public void AccountProvider_LoginEvent(AccountInfo obj)
        {
            this.DefaultUserName = obj.UserName;
            // No parentheses here, so the files of a logged-in user are told apart from files
            // written under the Windows account.
            this.logger.FnSuffix = obj.UserName + "_" + System.Environment.MachineName;
            this.logger.LogSearchFilter = "*Log_*_" + obj.UserName + "_*";
        }

        public void AccountProvider_LogoutEvent()
        {
            var account = AccountInfo.GetWindowsUserAccount();
            var user = account.UserName;
            // Entries written after logout keep a null user unless the caller sets one.
            this.DefaultUserName = null;
            this.logger.FnSuffix = "(" + user + ")" + "_" + System.Environment.MachineName;
            this.logger.LogSearchFilter = "*Log_*_(" + user + ")_*";
        }

        public void SettingProvider_ChangeSystemSetting(SystemSetting obj)
        {
            if(obj == null)
            {
                return;
            }

            this.logger.MaxLogFileCount = obj.LogSetting.SystemLogFileSavingCount;
            // Goes through the property so that a change in suppression is itself logged.
            this.SuppressesTraceLog = obj.LogSetting.SuppressesTraceLog;
        }




    }
}
