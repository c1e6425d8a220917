/*
 * Fills the log list with the entries stored in the measurement data source on screen. Each
 * ChangeSource event stops any load in progress (setting isStop, then waiting on autoResetEvent)
 * and clears the list. When the new Source is non-null, it then runs LoadMeasurementDataLog on a
 * BackgroundWorker started from a thread-pool item. The loader sorts the entries by time, maps
 * each LogType to a LogKindEnum and adds them one at a time through ExecInSTAThread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementDataLogListControlViewModel : LogListControlViewModel
    {
        #region ログタイプ関連
        /// <summary>
        /// Dispense and Information both show as Message. A LogType missing from this table makes
        /// the indexer throw inside the loader's try, so that entry is dropped.
        /// </summary>
        private static Dictionary<LogType, LogKindEnum> logTypeToLogKindEnumDic = new Dictionary<LogType, LogKindEnum>()
        {
            {LogType.Dispense, LogKindEnum.Message},
            {LogType.Information, LogKindEnum.Message},
            {LogType.Warning, LogKindEnum.Caution},
            {LogType.Error, LogKindEnum.Error},
        };
        #endregion

        #region Provider

        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// The worker must exist before the subscription, because the handler starts it.
        /// </summary>
        public override void Initialize()
        {
            InitializeWorker();
            WindowItemProvider.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSource;
        }

        BackgroundWorker worker;
        void InitializeWorker()
        {

            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

        }
        

        bool isStop = false;
        volatile bool isWorkerActive = false;

        /// <summary>
        /// Waits for any running load, clears isStop and empties the list. A new load is queued
        /// only for a non-null Source and while not disposing.
        /// </summary>
        private void ViewMeasurement_ChangeSource(MeasurementDataProvider obj)
        {
            if (isWorkerActive)
            {
                isStop = true;
                autoResetEvent.WaitOne();
            }

            isStop = false;

            ClearLog();
            if (obj.Source != null && !isDisposing)
            {
                // Clears a completion signal nobody waited for, so a later WaitOne blocks until
                // this load really finishes.
                autoResetEvent.Reset();
                isWorkerActive = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context =>
                {
                    worker.RunWorkerAsync();

                }));
            }

        }


        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadMeasurementDataLog();
        }

        /// <summary>
        /// Runs even if DoWork threw, so isWorkerActive is always cleared and any waiter released.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            isWorkerActive = false;
            autoResetEvent.Set();
        }

        private void LoadMeasurementDataLog()
        {
            // The source is read again from WindowItemProvider rather than from the event
            // argument. OrderBy sorts by ascending Time and keeps equal times in list order.
            var logs = WindowItemProvider.ViewMeasurement.Source.GetMeasurementLogList().OrderBy(log => log.Time);

            foreach (var metalog in logs)
            {

                // Stopping returns mid-list, and the entries already added stay.
                if (isStop) return;

                // Any failure building or posting an entry only skips that entry; the loop
                // continues with the next one.
                try
                {
                    var log = new LogItemViewModel
                    {
                        Level = logTypeToLogKindEnumDic[metalog.Type],
                        TimeStamp = metalog.Time,
                        Title = metalog.Message,
                        Message = metalog.DetailMessage

                    };

                    // Each entry is posted separately, so the list grows while loading continues.
                    ViewModelBase.ExecInSTAThread(new Action(() =>
                {
                    AddLog(log);
                }));
                }
                catch
                {
                   
                }
            }
        }

        #endregion

        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        bool isDisposing = false;
        /// <summary>
        /// Sets isDisposing before waiting, so no new load is queued. It then waits for the active
        /// load, then detaches and disposes the worker and the event, then unsubscribes from
        /// ChangeSource.
        /// </summary>
        public override void Dispose()
        {
            isDisposing = true;
            if (isWorkerActive)
            {
                isStop = true;
                autoResetEvent.WaitOne();
            }


            worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            worker.Dispose();
            worker = null;

            autoResetEvent.Dispose();

            WindowItemProvider.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSource;
        }
    }

}
