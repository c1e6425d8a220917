/*
 * Runs delegates on one dedicated worker task and lets callers wait for them with a timeout.
 * Invoke holds a lock, so only one request is in flight, stores the work in fields and signals
 * areIn. The Run loop then wakes, hands CanExecute, Func and areOut to DoWork, and Invoke returns
 * true once areOut is signalled. Start must be called and DoWork assigned before Invoke, otherwise
 * nothing signals areOut and Invoke returns false after its timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common
{
    internal class FunctionExecutor<T>
    {
        public string Name { get; private set; }

        /// <summary>
        /// Autoresetイベント
        /// </summary>
        private AutoResetEvent areIn;
        /// <summary>
        /// Autoresetイベント
        /// </summary>
        private AutoResetEvent areOut;
        /// <summary>
        /// 実行する処理
        /// </summary>
        private Func<T> Func;
        /// <summary>
        /// Taskクラス用のメソッドの終了命令を送るためのキャンセラー
        /// </summary>
        private CancellationTokenSource ExecutorTaskCanceller;
        /// <summary>
        /// Taskクラス
        /// </summary>
        private Task ExecutorTask;

        /// <summary>
        /// Condition used by the single-argument Invoke; CanExecute itself is overwritten on every
        /// Invoke.
        /// </summary>
        public Func<bool> DefaultCanExecute =
            () => true;

        public Func<bool> CanExecute =
            () => true;

        private object syncObj = new object();

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public FunctionExecutor(string name)
        {
            this.areIn = new AutoResetEvent(false);
            this.areOut = new AutoResetEvent(false);
            this.Name = name;
        }

        /// <summary>
        /// Both short overloads wait 30 seconds.
        /// </summary>
        public bool Invoke(Func<T> func)
        {
            return this.Invoke(DefaultCanExecute, func, TimeSpan.FromSeconds(30));
        }
        public bool Invoke(Func<bool> canExecute, Func<T> func)
        {
            return this.Invoke(canExecute, func, TimeSpan.FromSeconds(30));
        }
        public bool Invoke(Func<bool> canExecute, Func<T> func, TimeSpan timeout)
        {
            lock (syncObj)
            {
                // areIn is reset and a fresh areOut is used so a late completion signal from an
                // earlier timed-out call does not satisfy this wait.
                this.areIn.Reset();
                this.areOut = new AutoResetEvent(false);

                this.CanExecute = canExecute;
                this.Func = func;
                this.areIn.Set();
                // areOut is signalled by DoWork, not by this class; a false return only means the
                // wait ended, and the work may still run afterwards.
                if (this.areOut.WaitOne(timeout))
                {
                    return true;
                }
                else
                {
                    Provider.Current.WriteLog(new TraceLog() { Information = "Error: " + this.Name + "ApiExecutor timeout" });
                    return false;
                }
            }
        }

        /// <summary>
        /// Receives the condition, the work and the completion event, and must set that event for
        /// Invoke to return true.
        /// </summary>
        public Action<Func<bool>, Func<T>, AutoResetEvent> DoWork { get; set; }

        /// <summary>
        /// 実行要求を待ち受けて処理を実行します。
        /// </summary>
        private void Run()
        {
            Thread.CurrentThread.Name = "Function Executor: name = " + this.Name;
            // Each areIn signal runs DoWork at most once, and only when all three delegates are
            // set.
            while (this.areIn.WaitOne())
            {
                if (this.DoWork != null && this.Func != null && this.CanExecute != null)
                {
                    this.DoWork(this.CanExecute, this.Func, this.areOut);
                }
            }
        }
        /// <summary>
        /// スレッドを開始します。
        /// </summary>
        public void Start()
        {
            this.ExecutorTaskCanceller = new CancellationTokenSource();
            this.ExecutorTask = Task.Factory.StartNew(Run, this.ExecutorTaskCanceller.Token);
        }
        /// <summary>
        /// スレッドを終了します。
        /// </summary>
        public void Abort()
        {
            // Cancels and disposes the source created by Start.
            this.ExecutorTaskCanceller.Cancel();
            this.ExecutorTaskCanceller.Dispose();
        }
    }
}
