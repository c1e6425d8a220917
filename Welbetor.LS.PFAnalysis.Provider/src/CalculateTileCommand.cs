/*
 * Runs a tile calculation over a list of parameter sets by handing them to a TileCalculator and
 * passing its progress and exit notices on to the caller. Exec saves the current software status,
 * switches it to Convert and logs a start entry. It then gives the private ProgressChange and Exit
 * methods to the engine. Exit later restores the saved status and calls the caller's exit
 * callback. The callbacks and the saved status live in fields between Exec and Exit, so one
 * instance serves one run at a time.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class CalculateTileCommand : IDisposable
    {
        protected string commandName = "MultiCalculateTileCommand";
        public static String skip_message = "Skip";//speacil message

        /// <summary>
        /// The engine is built around this same VirtualChannelCreator, so both work on one creator.
        /// The creator's own log output goes to AppProvider.Current.Logger, while this command's
        /// entries go to PFCommands.Logger.
        /// </summary>
        public CalculateTileCommand()
        {
            this.imageCreator = new VirtualChannelCreator();
            this.imageCreator.OccurredLog = AppProvider.Current.Logger.Write;
            this.engine = new TileCalculator(this.imageCreator);
        }

        VirtualChannelCreator imageCreator;

        TileCalculator engine;
        /// <summary>
        /// The internal setter lets code in this assembly replace the engine. Exec reads it through
        /// this property, while Stop and Dispose read the backing field, which holds the same
        /// value.
        /// </summary>
        internal TileCalculator Engine { get { return this.engine; } set { this.engine = value; } }

        Action<String, int, int, int, int, Exception> progressCallBack;
        Action<bool, Dictionary<string, List<Exception>>> exitCallBack;

        /// <summary>
        /// Captured in Exec and put back in Exit. Exec must not be called again until Exit has run,
        /// or this field would capture Convert and the earlier status would be lost.
        /// </summary>
        SoftwareStatus tempStatus;

        /// <summary>
        /// 進捗状況_通知する場合は【PFAnalysis.Model】CalculateTileParameter_AddProgressChangeEvent を使用します
        /// </summary>
        public void Exec(string userName, List<CalculateTileParameter> paramList, Action<String, int, int, int, int, Exception> progressCallBack, Action<bool, Dictionary<string, List<Exception>>> exitCallBack)
        {
            // Saved before the status is switched to Convert; doing the two steps the other way
            // round would save Convert as the status to restore.
            this.tempStatus = PFCommands.StatusProvider.Status;
            this.progressCallBack = progressCallBack;
            this.exitCallBack = exitCallBack;
            PFCommands.StatusProvider.Status = SoftwareStatus.Convert;

            // The cast requires the log object for TILE_CALCULATE_START to be an OperationLog, or
            // it throws InvalidCastException. A null paramList throws on Count. Both happen before
            // the engine is called.
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.TILE_CALCULATE_START);
            ((OperationLog)log).Information = "Image Alignment:" + paramList.Count + " measurement data";
            PFCommands.Logger.Write(this, log);

            this.Engine.Exec(userName, paramList, ProgressChange, this.Exit, PFCommands.Logger.Write);

            // Written when the engine call returns, which need not be when the run ends; the end
            // of the run is reported only through Exit.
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
            // When skipLog is true, both the operation entry and the exception trace are
            // suppressed, but the caller's progress callback still runs; skipLog itself is not
            // passed on.
            if (skipLog == false)
            {
                var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.TILE_CALCULATING);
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
            var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.TILE_CALCULATE_EXIT);
            ((OperationLog)log).Information = "Image Alignment " + (isComplete ? "Completed" : "Cancelled");
            PFCommands.Logger.Write(this, log);

            // Restored before the caller's exit callback runs, so that callback already sees the
            // status from before the run.
            PFCommands.StatusProvider.Status = this.tempStatus;

            if (this.exitCallBack != null)
            {
                this.exitCallBack(isComplete, errorList);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// Nulling each field makes a second Dispose do nothing. Stop after Dispose throws
        /// NullReferenceException, because it uses the engine field without a check.
        /// </summary>
        public void Dispose()
        {
            if (this.imageCreator != null)
            {
                this.imageCreator.Dispose();
                this.imageCreator = null;
            }
            if (this.engine != null)
            {
                this.engine.Dispose();
                this.engine = null;
            }
        }
        #endregion
    }
}
