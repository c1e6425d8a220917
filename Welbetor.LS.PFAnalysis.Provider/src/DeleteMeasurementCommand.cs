/*
 * Deletes a list of paths through FileDeleter and passes its progress and exit notices on to the
 * caller. Exec saves the status, sets DeleteFile, logs a start entry and passes ProgressChange and
 * Exit to the engine. Exit logs Completed or Cancelled, restores the status and calls the caller's
 * exit callback with the list of failed items.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DeleteMeasurementCommand : IDisposable
    {
        protected string commandName = "DeleteMeasurementCommand";
        /// <summary>
        /// Placed into the start and exit log texts; a subclass setting it to "Analysis" gets
        /// "Delete Analysis Starting" and "Delete Analysis Completed".
        /// </summary>
        protected string targetStr = "Measurement";

        private FileDeleter engine = new FileDeleter();
        internal FileDeleter Engine { get { return this.engine; } set { this.engine = value; } }

        Action<String, String, int, int, Exception> progressCallBack;
        Action<bool, List<Tuple<string, Exception>>> exitCallBack;

        /// <summary>
        /// Kept from Exec to Exit, so a second Exec before Exit would save DeleteFile as the status
        /// to restore.
        /// </summary>
        SoftwareStatus tempStatus;

        public void Exec(List<string> list, Action<String, String, int, int, Exception> progressCallBack, Action<bool, List<Tuple<string, Exception>>> exitCallBack)
        {
            // Read before the status is set to DeleteFile, which is the only way the earlier value
            // survives.
            this.tempStatus = PFCommands.StatusProvider.Status;
            this.progressCallBack = progressCallBack;
            this.exitCallBack = exitCallBack;
            PFCommands.StatusProvider.Status = SoftwareStatus.DeleteFile;

            // Throws InvalidCastException unless MEASUREMENT_DELETE_START yields an OperationLog;
            // this happens after the status has changed.
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_DELETE_START);
            ((OperationLog)log).Information = "Delete " + this.targetStr + " Starting";
            PFCommands.Logger.Write(this, log);

            // Status restore and caller notification happen only when the engine calls the Exit
            // passed here.
            this.Engine.Delete(list, ProgressChange, this.Exit);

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
            // With skipLog true, nothing is logged, not even a passed exception, yet the caller
            // still receives target, message, counts and exception.
            if (skipLog == false)
            {
                var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_DELETING);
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
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_DELETE_EXIT);
            ((OperationLog)log).Information = "Delete " + this.targetStr + " " + (isComplete ? "Completed" : "Cancelled");
            PFCommands.Logger.Write(this, log);

            // Restored ahead of the exit callback, so that callback observes the earlier status.
            PFCommands.StatusProvider.Status = this.tempStatus;

            if (this.exitCallBack != null)
            {
                this.exitCallBack(isComplete, errorList);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// A repeated Dispose is harmless, but Stop afterwards throws NullReferenceException on the
        /// cleared field.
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
