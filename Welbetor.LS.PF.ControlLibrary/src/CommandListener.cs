/*
 * Runs actions on the WPF UI thread at the request of any thread, through one BackgroundWorker
 * that waits on an AutoResetEvent. SetCommand stores a single pending action under the lock and
 * signals the event. The worker loop takes the action, clears the slot and hands it to the
 * application dispatcher synchronously. EndThread sets the stop flag and signals so the loop
 * exits; the completion handler then releases the worker and event, and starts a new worker if the
 * stop flag was not set. Dispose only requests the stop.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ActionをUIスレッドで処理させるためのリスナー
    /// </summary>
    public class CommandListener : IDisposable
    {
        /// <summary>
        /// メインループを流して良いかどうかのフラグ
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// スレッド間の排他に使うオブジェクト
        /// </summary>
        private object threadLockObj = new object();

        /// <summary>
        /// 実行するバックグラウンドワーカー
        /// </summary>
        private BackgroundWorker worker = null;

        /// <summary>
        /// トリガーとなるイベント
        /// </summary>
        private AutoResetEvent threadStartEvent;

        /// <summary>
        /// UIスレッドで行うアクション
        /// </summary>
        private Action commandAction = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandListener()
        {
            this.StartThread();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CommandListener()
        {
            try
            {
                // リソース開放
                this.threadStartEvent.Dispose();
            }
            catch
            {
            }

            try
            {
                // リソース開放
                this.worker.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// コマンドを待つスレッドを開始する
        /// </summary>
        private void StartThread()
        {
            // Prevents a second worker while one exists; the completion handler sets worker to
            // null before calling back here, which lets a restart through.
            if (this.worker != null)
            {
                return;
            }

            lock (this.threadLockObj)
            {
                this.isStop = false;

                // スレッドを作ってイベント監視
                this.threadStartEvent = new AutoResetEvent(false);
                this.worker = new BackgroundWorker();
                this.worker.DoWork += new DoWorkEventHandler(this.Worker_DoWork);
                this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
                this.worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// コマンド実行の指示を出す
        /// </summary>
        /// <param name="command">Action</param>
        public void SetCommand(Action command)
        {
            lock (this.threadLockObj)
            {
                // Only one action is held. A second SetCommand before the loop takes the first
                // replaces it, and the already signaled auto-reset event wakes the loop just once.
                this.commandAction = command;
                this.threadStartEvent.Set();
            }
        }

        /// <summary>
        /// ワーカーの処理
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.RunCommandLoop();
        }

        /// <summary>
        /// ワーカー処理終了後
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (this.threadLockObj)
            {
                // リソース開放
                this.threadStartEvent.Dispose();
                this.worker.DoWork -= new DoWorkEventHandler(this.Worker_DoWork);
                this.worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
                this.worker.Dispose();
                this.worker = null;

                // 異常終了時は受付を再開
                if (!this.isStop)
                {
                    this.StartThread();
                }
            }
        }

        /// <summary>
        /// コマンドリスナーのループ処理
        /// </summary>
        private void RunCommandLoop()
        {
            while (!this.isStop)
            {
                // Blocks until SetCommand or EndThread signals; the auto-reset event clears itself
                // as this wait returns.
                this.threadStartEvent.WaitOne();

                // EndThread signals the same event, so the flag is checked again after waking;
                // continue returns to the loop condition, which then exits.
                if (this.isStop)
                {
                    continue;
                }

                Action a;
                lock (this.threadLockObj)
                {
                    // 変数にコピー
                    a = this.commandAction;
                    this.commandAction = null;
                }

                // 実行
                if (a != null && Application.Current != null && Application.Current.Dispatcher != null)
                {
                    // Invoke blocks this worker until the UI thread has run the action, so actions
                    // never overlap. When no application or dispatcher exists, the action already
                    // taken is dropped.
                    Application.Current.Dispatcher.Invoke(a);
                }
            }
        }

        /// <summary>
        /// コマンドの受付を終了させる
        /// </summary>
        public void EndThread()
        {
            if (this.worker == null)
            {
                return;
            }

            lock (this.threadLockObj)
            {
                // The flag is set under the same lock SetCommand uses and before the signal, so
                // the woken loop sees it.
                this.isStop = true;
                this.threadStartEvent.Set();
            }
        }

        /// <summary>
        /// リソースの開放
        /// </summary>
        public void Dispose()
        {
            this.EndThread();

            // ファイナライゼーションを抑制
            GC.SuppressFinalize(this);
        }
    }
}
