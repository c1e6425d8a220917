/*
 * Runs a batch data conversion over a list of parameter sets through BatchDataConvertor and passes
 * its progress and exit notices on to the caller. Exec saves the current status, sets Convert,
 * logs the count of items and hands ProgressChange and Exit to the engine. Exit logs the outcome,
 * restores the status and then calls the caller's exit callback, so the fields set in Exec must
 * survive until then.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class ConvertDataCommand : IDisposable
    {
        protected string commandName = "ConvertDataCommand";
        public static String skip_message = "Skip";//speacil message

        BatchDataConvertor engine = new BatchDataConvertor();
        /// <summary>
        /// Exec goes through this property, while Stop and Dispose use the field directly; the
        /// internal setter lets code in this assembly substitute the convertor.
        /// </summary>
        internal BatchDataConvertor Engine { get { return this.engine; } set { this.engine = value; } }

        Action<String, int, int, int, int, Exception> progressCallBack;
        Action<bool, Dictionary<string, List<Exception>>> exitCallBack;

        /// <summary>
        /// Holds the status from before Exec until Exit puts it back. Calling Exec twice before
        /// Exit would overwrite it with Convert.
        /// </summary>
        SoftwareStatus tempStatus;

        /// <summary>
        /// データ変換,進捗状況_通知する場合は【PFAnalysis.Model】ConvertDataParameter_AddProgressChangeEvent を使用します
        /// </summary>
        public void Exec(string userName, List<ConvertDataParameter> paramList, Action<String, int, int, int, int, Exception> progressCallBack, Action<bool, Dictionary<string, List<Exception>>> exitCallBack)
        {
            // Must be read before the status is changed, or Exit would restore Convert.
            this.tempStatus = PFCommands.StatusProvider.Status;
            this.progressCallBack = progressCallBack;
            this.exitCallBack = exitCallBack;
            PFCommands.StatusProvider.Status = SoftwareStatus.Convert;

            // The cast throws InvalidCastException unless CONVERT_DATA_START maps to an
            // OperationLog, and a null paramList fails on Count. In both cases the status has
            // already been switched.
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_DATA_START);
            ((OperationLog)log).Information = "Convert:" + paramList.Count + " measurement data";
            PFCommands.Logger.Write(this, log);

            this.Engine.Exec(userName, paramList, ProgressChange, this.Exit, PFCommands.Logger.Write);

            // This trace marks only the return from the engine call; the outcome comes later
            // through Exit.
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
        private void ProgressChange(String message, int count, int maxCount, int subCount, int subMaxCount, Exception ex, bool skipLog)
        {
            // Only the log writes depend on skipLog; the caller's progress callback is called
            // either way, with the same message and exception.
            if (skipLog == false)
            {
                var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.DATA_CONVERTING);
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
                this.progressCallBack(message, count, maxCount, subCount, subMaxCount, ex);
            }
        }

        private void Exit(bool isComplete, Dictionary<string, List<Exception>> errorList)
        {
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_DATA_EXIT);
            ((OperationLog)log).Information = "Convert Data " + (isComplete ? "Completed" : "Cancelled");
            PFCommands.Logger.Write(this, log);

            // Set back before the exit callback, so code in that callback sees the restored
            // status.
            PFCommands.StatusProvider.Status = this.tempStatus;

            if (this.exitCallBack != null)
            {
                this.exitCallBack(isComplete, errorList);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// Clearing the field lets Dispose run twice safely, but Stop then throws
        /// NullReferenceException.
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
