/*
 * Exports a list of string pairs through FileExporter and passes its progress and exit notices on
 * to the caller. Exec saves the status, sets it to SoftwareStatus.Import for the run, logs a start
 * entry and passes ProgressChange and Exit to the engine. Exit logs the outcome, restores the
 * status and then calls the caller's exit callback with the failure list.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class ExportMeasurementCommand : IDisposable
    {
        protected string commandName = "ExportMeasurementCommand";
        /// <summary>
        /// Inserted into log text, giving for example "Export Measurement Starting" and "Export
        /// Measurement Cancelled".
        /// </summary>
        protected string targetStr = "Measurement";

        FileExporter engine = new FileExporter();
        internal FileExporter Engine { get { return this.engine; } set { this.engine = value; } }

        Action<String, String, int, int, Exception> progressCallBack;
        Action<bool, List<Tuple<string, Exception>>> exitCallBack;

        /// <summary>
        /// Lives from Exec until Exit. One run per instance at a time keeps it from being
        /// overwritten with Import.
        /// </summary>
        SoftwareStatus tempStatus;

        public void Exec(List<Tuple<string, string>> list, Action<String, String, int, int, Exception> progressCallBack, Action<bool, List<Tuple<string, Exception>>> exitCallBack)
        {
            // Saved before the status is set to Import, so Exit can return to the earlier value.
            this.tempStatus = PFCommands.StatusProvider.Status;
            this.progressCallBack = progressCallBack;
            this.exitCallBack = exitCallBack;
            PFCommands.StatusProvider.Status = SoftwareStatus.Import;

            // The cast requires MEASUREMENT_EXPORT_START to give an OperationLog; otherwise
            // InvalidCastException is thrown after the status has already changed.
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_EXPORT_START);
            ((OperationLog)log).Information = "Export " + this.targetStr + " Starting";
            PFCommands.Logger.Write(this, log);

            // Export receives the private ProgressChange and Exit, which are the only routes to
            // the caller's callbacks and to the status restore.
            this.Engine.Export(list, ProgressChange, this.Exit);

            PFCommands.Logger.Write(this, new TraceLog(commandName + "::"));
        }

        public void Stop()
        {
            this.engine.Stop();
        }

        /// <summary>
        /// 進捗を通知するOperationログを保存する場合ここに記述
        /// </summary>
        /// <param name="message"></param>
        /// <param name="count"></param>
        /// <param name="maxCount"></param>
        private void ProgressChange(String target, String message, int count, int maxCount, Exception ex, bool skipLog)
        {
            // skipLog true drops both log entries, while the progress callback still fires with
            // all its values.
            if (skipLog == false)
            {
                var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_EXPORTING);
                ((OperationLog)log).Information = message;
                PFCommands.Logger.Write(this, log);

                if (ex != null)
                {
                    PFCommands.Logger.Write(this, new TraceLog()
                    {
                        Information = ex.ToString()
                    });
                }
            }

            if (this.progressCallBack != null)
            {
                this.progressCallBack(target, message, count, maxCount, ex);
            }
        }

        private void Exit(bool isComplete, List<Tuple<string, Exception>> errorList)
        {
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_EXPORT_EXIT);
            ((OperationLog)log).Information = "Export " + this.targetStr + " " + (isComplete ? "Completed" : "Cancelled");
            PFCommands.Logger.Write(this, log);

            // Done before the exit callback, so the caller sees the restored status inside it.
            PFCommands.StatusProvider.Status = this.tempStatus;

            if (this.exitCallBack != null)
            {
                this.exitCallBack(isComplete, errorList);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// A second Dispose does nothing, but Stop after Dispose throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (this.engine != null)
            {
                this.engine.Dispose();
                this.engine = null;
            }
        }

        #endregion
    }
}
