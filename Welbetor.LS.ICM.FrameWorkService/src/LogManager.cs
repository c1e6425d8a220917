/*
 * Owns the system log and an optional measurement log, each an AppLogger with encoders registered
 * per entry type. OpenSystemLog must run first, since WriteObj, SuppressesTraceLog, Close and
 * DeleteOldLog all use SystemLog. WriteObj sends each object to both logs. Trace and communication
 * entries go only to the system log and can be switched off at run time.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.FrameWorkService
{
    class LogManager
    {
        AlarmEncorder alarmEncorder = new AlarmEncorder();
        LogObjectEncorder logObjectEncorder = new LogObjectEncorder();

        object syncObj = new object();

        bool suppressesTraceLog = false;

        public event Action<Exception> OccurredWriteSystemLogError;
        public event Action<Exception> OccurredWriteMeasurementLogError;

        public void OpenSystemLog(string outputFolder)
        {
            SystemLog = new AppLogger()
            {
                OutputFolder = outputFolder,
            };
            // Adds the handlers subscribed to OccurredWriteSystemLogError at this moment; handlers
            // added to that event later are not passed on to this logger.
            SystemLog.OccurredWriteError += this.OccurredWriteSystemLogError;

            SystemLog.XmlEncorders[typeof(Alarm)] = alarmEncorder.EncordAlarm;
            SystemLog.XmlEncorders[typeof(Caution)] = alarmEncorder.EncordCaution;
            SystemLog.XmlEncorders[typeof(Error)] = alarmEncorder.EncordError;
            SystemLog.XmlEncorders[typeof(OperationLog)] = this.logObjectEncorder.EncordOperationLog;
            SystemLog.XmlEncorders[typeof(HandledException)] = this.logObjectEncorder.EncordHandledException;

            // When suppression is already on, trace and communication objects get no encoder, so
            // WriteObject drops them.
            if (!suppressesTraceLog)
            {
                SystemLog.XmlEncorders[typeof(TraceLog)] = this.logObjectEncorder.EncordTraceLog;
                SystemLog.XmlEncorders[typeof(ComLog)] = this.logObjectEncorder.EncordCommunicationLog;
            }
            
            SystemLog.Open();
        }

        public bool SuppressesTraceLog
        {
            get { return suppressesTraceLog; }
            set
            {
                suppressesTraceLog = value;

                // The lock keeps encoder changes from overlapping WriteObj's system-log call,
                // which reads the same dictionary.
                lock (syncObj)
                {
                    if (suppressesTraceLog)
                    {
                        // This check makes the note below appear only when suppression actually
                        // changes. The trace and communication encoders are removed together.
                        if (SystemLog.XmlEncorders.ContainsKey(typeof(TraceLog)))
                        {
                            SystemLog.XmlEncorders.Remove(typeof(TraceLog));
                            SystemLog.XmlEncorders.Remove(typeof(ComLog));
                            SystemLog.WriteObject(new OperationLog() { Information = "Suppresses trace log." });
                        }
                    }
                    else
                    {
                        SystemLog.XmlEncorders[typeof(TraceLog)] = this.logObjectEncorder.EncordTraceLog;
                        SystemLog.XmlEncorders[typeof(ComLog)] = this.logObjectEncorder.EncordCommunicationLog;
                    }
                }
            }
        }

        public void Close()
        {
            SystemLog.Close();
            SystemLog.OccurredWriteError -= this.OccurredWriteSystemLogError;

            // The measurement log closes too; the null check means nothing happens for it when
            // none is open.
            CloseMeasurementLog();
        }

        public AppLogger SystemLog { get; private set; }
        public AppLogger MeasurementLog { get; private set; }

        public void OpenMeasurementLog(string outputFolder)
        {
            MeasurementLog = new AppLogger()
            {
                OutputFolder = outputFolder,
            };
            MeasurementLog.OccurredWriteError += this.OccurredWriteMeasurementLogError;

            MeasurementLog.FnPrefix = "MeasurementLog_";
            // Measurement file names carry the date and time to the second, and a null
            // MaxLogFileCount turns pruning off for them.
            MeasurementLog.DateTimeFormatToFile = CV1000DateFormat.FileNameFormat;
            MeasurementLog.MaxLogFileCount = null;
            MeasurementLog.XmlEncorders[typeof(Alarm)] = this.alarmEncorder.EncordAlarm;
            MeasurementLog.XmlEncorders[typeof(Caution)] = this.alarmEncorder.EncordCaution;
            MeasurementLog.XmlEncorders[typeof(Error)] = this.alarmEncorder.EncordError;
            MeasurementLog.XmlEncorders[typeof(OperationLog)] = this.logObjectEncorder.EncordOperationLog;
            MeasurementLog.XmlEncorders[typeof(HandledException)] = this.logObjectEncorder.EncordHandledException;

            MeasurementLog.Open();
        }

        public void CloseMeasurementLog()
        {
            if (MeasurementLog != null)
            {
                MeasurementLog.Close();
                MeasurementLog.OccurredWriteError -= this.OccurredWriteMeasurementLogError;
                MeasurementLog = null;
            }
        }

        internal void WriteObj(object logObject)
        {
            lock (syncObj)
            {
                SystemLog.WriteObject(logObject);
            }

            // The measurement log is written outside the lock and only when open. It has no trace
            // encoders, so trace objects reach the system log alone.
            MeasurementLog?.WriteObject(logObject);
        }

        internal void DeleteOldLog(int LogMaxCount)
        {
            // The setter turns values of zero or less into 1 and prunes once; DeleteOldLog then
            // prunes again.
            SystemLog.MaxLogFileCount = LogMaxCount;
            SystemLog.DeleteOldLog();
        }
    }
}
