using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Progress of a WaitTaskCompletion: how many queued tasks are still unfinished, and the
    /// worker's message for it, e.g. "Writing: Remaining 3 images.".
    /// </summary>
    public class BlockingTaskWorkerCompletionEventArg : EventArgs
    {
        public int RemainingTaskCount { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Runs queued actions on a fixed set of worker threads (a PCQueue). EnqueueTask blocks while
    /// MaxReadyQueueCount tasks already wait; WaitTaskCompletion blocks until every queued task
    /// has run. A task's exception is kept for PopException instead of stopping the worker.
    /// Written from its users (ImageObjectWriter, ImageAcquisition, ImageAnalyzer, the live
    /// recording worker).
    /// </summary>
    public class BlockingTaskWorker : IDisposable
    {
        private const int POLLING_INTERVAL_MS = 10;
        private const int PROGRESS_INTERVAL_MS = 100;

        private readonly int workerCount;
        private readonly int? startWorkerCount;
        private readonly object sync = new object();
        private readonly List<Task> pendingTasks = new List<Task>();
        private readonly ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();
        private PCQueue queue;

        /// <param name="workerCount">Threads that run the tasks.</param>
        /// <param name="startWorkerCount">
        /// When set, only this many threads start at once; the others wait for ForceAllEventTrue.
        /// </param>
        public BlockingTaskWorker(int workerCount, int? startWorkerCount = null)
        {
            this.workerCount = workerCount;
            this.startWorkerCount = startWorkerCount;
            this.queue = new PCQueue(workerCount, startWorkerCount);
        }

        public string Name { get; set; }

        public string WaitTaskCompletionTopMessage { get; set; }

        public string WaitTaskCompletionLastMessage { get; set; }

        public string WaitTaskCompletionRemainingOneLastMessage { get; set; }

        /// <summary>
        /// Set by the writers that want their work timed; no caller reads a timing back yet.
        /// </summary>
        public bool IsWatchWorkTimeEnabled { get; set; }

        /// <summary>
        /// Tasks that may wait to run before EnqueueTask blocks; 0 or less means no limit.
        /// </summary>
        public int MaxReadyQueueCount { get; set; }

        /// <summary>Called with the time WaitTaskCompletion waited.</summary>
        public Action<TimeSpan> WaitCompleted { get; set; }

        /// <summary>Called with the time EnqueueTask waited for room in the queue.</summary>
        public Action<TimeSpan> EnqueueCompleted { get; set; }

        /// <summary>Tasks queued and not yet started.</summary>
        public int ReadyQueueCount
        {
            get { return this.queue.Count; }
        }

        public void EnqueueTask(Action action)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (this.MaxReadyQueueCount > 0 && this.ReadyQueueCount >= this.MaxReadyQueueCount)
            {
                Thread.Sleep(POLLING_INTERVAL_MS);
            }
            watch.Stop();
            this.EnqueueCompleted?.Invoke(watch.Elapsed);

            Task task = this.queue.EnqueueTask(() => this.Run(action));
            lock (this.sync)
            {
                this.pendingTasks.RemoveAll(t => t.IsCompleted);
                this.pendingTasks.Add(task);
            }
        }

        public void WaitTaskCompletion()
        {
            this.WaitTaskCompletion(null);
        }

        /// <summary>
        /// Waits until every task queued so far has run; while waiting, postProcess gets the
        /// remaining count about every 100 ms.
        /// </summary>
        public void WaitTaskCompletion(Action<BlockingTaskWorkerCompletionEventArg> postProcess)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Task[] tasks;
            lock (this.sync)
            {
                tasks = this.pendingTasks.ToArray();
            }

            while (true)
            {
                int remaining = tasks.Count(t => !t.IsCompleted);
                if (remaining == 0)
                {
                    break;
                }
                postProcess?.Invoke(new BlockingTaskWorkerCompletionEventArg
                {
                    RemainingTaskCount = remaining,
                    Message = this.WaitTaskCompletionTopMessage + remaining
                        + (remaining == 1 ? this.WaitTaskCompletionRemainingOneLastMessage : this.WaitTaskCompletionLastMessage),
                });
                Task.WaitAny(tasks.Where(t => !t.IsCompleted).ToArray(), PROGRESS_INTERVAL_MS);
            }

            lock (this.sync)
            {
                this.pendingTasks.RemoveAll(t => t.IsCompleted);
            }
            watch.Stop();
            this.WaitCompleted?.Invoke(watch.Elapsed);
        }

        /// <summary>
        /// One step of waiting on the running tasks: while isWaiting holds, waits until one
        /// queued task finishes (or about 100 ms pass) and returns whether isWaiting still holds,
        /// so callers loop until it does not. The message and flag of ImageAnalyzer's call are
        /// not used here.
        /// </summary>
        public bool WaitExecutingTask(Func<bool> isWaiting, string message, bool flag)
        {
            if (!isWaiting())
            {
                return false;
            }
            Task[] running;
            lock (this.sync)
            {
                running = this.pendingTasks.Where(t => !t.IsCompleted).ToArray();
            }
            if (running.Length > 0)
            {
                Task.WaitAny(running, PROGRESS_INTERVAL_MS);
            }
            else
            {
                Thread.Sleep(POLLING_INTERVAL_MS);
            }
            return isWaiting();
        }

        /// <summary>
        /// Returns the oldest exception a task threw and forgets it; null when there is none.
        /// </summary>
        public Exception PopException()
        {
            Exception ex;
            return this.exceptions.TryDequeue(out ex) ? ex : null;
        }

        /// <summary>
        /// Starts the threads still held back by startWorkerCount.
        /// </summary>
        public void ForceAllEventTrue()
        {
            this.queue.ForceAllEventTrue();
        }

        /// <summary>
        /// Drops the tasks not yet started and the kept exceptions, and starts over with fresh
        /// threads.
        /// </summary>
        public void Reset()
        {
            PCQueue old;
            lock (this.sync)
            {
                old = this.queue;
                this.queue = new PCQueue(this.workerCount, this.startWorkerCount);
                this.pendingTasks.Clear();
            }
            old.Dispose();
            Exception ex;
            while (this.exceptions.TryDequeue(out ex))
            {
            }
        }

        public void Dispose()
        {
            this.queue.Dispose();
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.exceptions.Enqueue(ex);
            }
        }
    }
}
