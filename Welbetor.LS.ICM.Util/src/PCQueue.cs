/*
 * Runs queued actions on a fixed set of worker tasks and reports each result through a Task.
 * EnqueueTask pairs the action with a TaskCompletionSource in a WorkItem and adds it to the shared
 * BlockingCollection. Each worker started by the constructor takes items from it until Dispose
 * completes adding and the queue drains. When startWorkerCount is given, workers at or above that
 * index first wait on their own ManualResetEvent until ForceAllEventTrue or Dispose signals it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.ICM.Util
{
  public class PCQueue : IDisposable
  {
    /// <summary>
    /// Pairs an action with the source that completes its returned Task and with an optional token
    /// checked before the action runs.
    /// </summary>
    private class WorkItem
    {
      public readonly TaskCompletionSource<object> TaskSource;
      public readonly Action Action;
      public readonly CancellationToken? CancelToken;

      public WorkItem(TaskCompletionSource<object> taskSource, Action action, CancellationToken? cancelToken)
      {
        TaskSource = taskSource;
        Action = action;
        CancelToken = cancelToken;
      }
    }
    BlockingCollection<WorkItem> _taskQ = new BlockingCollection<WorkItem>();
    /// <summary>
    /// One gate per worker, created only when startWorkerCount is given; null means every worker
    /// consumes from the start.
    /// </summary>
    private ManualResetEvent[] eventArray;
    /// <summary>
    /// Makes ForceAllEventTrue act only once.
    /// </summary>
    private bool isAlreadyTrue = false;

    /// <summary>
    /// タスクの実行を開始させる
    /// </summary>
    public void ForceAllEventTrue()
    {
      if (eventArray != null && !isAlreadyTrue)
      {
        foreach (var ev in eventArray)
          ev.Set();
        isAlreadyTrue = true;
      }
    }
    /// <summary>
    /// Example: PCQueue(4, 1) starts four workers, but only worker 0 consumes until
    /// ForceAllEventTrue releases the other three.
    /// </summary>
    public PCQueue(int workerCount, int? startWorkerCount = null)
    {
      if (startWorkerCount != null)
      {
        eventArray = new ManualResetEvent[workerCount];

        for (int i = 0; i < workerCount; i++)
        {
          if (i < startWorkerCount)
          {
            eventArray[i] = new ManualResetEvent(true);
          }
          else
          {
            eventArray[i] = new ManualResetEvent(false);
          }
        }
      }

      // Create and start new message loop for each worker
      for (int i = 0; i < workerCount; i++)
      {
        int index = i;
        // Copying i into index gives each lambda its own worker number instead of the loop
        // variable's final value.
        Task.Factory.StartNew(() => Consume(index));
      }
    }

    /// <summary>
    /// Counts items still waiting; items a worker has already taken are not included.
    /// </summary>
    public int Count { get => _taskQ.Count(); }

    public void Dispose() 
    { 
      // Blocks new additions, so later EnqueueTask calls throw InvalidOperationException from Add;
      // workers finish queued items and leave their loops once the queue is empty.
      _taskQ.CompleteAdding(); 
      if(eventArray != null)
      {
        // ダミータスクを終了させる
        ForceAllEventTrue();

        foreach (var ev in eventArray)
          using (ev)
          { }

        eventArray = null;
      }
    }

    public Task EnqueueTask(Action action)
    {
      return EnqueueTask(action, null);
    }

    /// <summary>
    /// The returned Task completes, faults or is canceled when a worker reaches the item; a token
    /// already canceled by then skips the action.
    /// </summary>
    public Task EnqueueTask(Action action, CancellationToken? cancelToken)
    {
      var tcs = new TaskCompletionSource<object>();
      _taskQ.Add(new WorkItem(tcs, action, cancelToken));
      return tcs.Task;
    }

    void Consume(int workerindex)
    {
      // ダミータスクの場合はシグナル状態になるまで、待機させる
      if (eventArray != null)
      {
        // Gated workers block here before touching the queue.
        eventArray[workerindex].WaitOne();
      }


      // GetConsumingEnumerable removes each item as it is handed out, so each item goes to exactly
      // one worker, and it blocks while the queue is empty until adding is completed.
      foreach (WorkItem workItem in _taskQ.GetConsumingEnumerable())
      {
        if (workItem.CancelToken != null && workItem.CancelToken.Value.IsCancellationRequested)
        {
          workItem.TaskSource.SetCanceled();
          continue;
        }
        try
        {
          workItem.Action();
          workItem.TaskSource.SetResult(null); // Indicate completion
        }
        catch (OperationCanceledException e)
        {
          // Counts as canceled only when the exception carries the item's own token; an item
          // enqueued without a token, or one stopped by another token, ends faulted.
          if (e.CancellationToken == workItem.CancelToken) // キャンセルされていたらキャンセルリターンにする
          {
            workItem.TaskSource.SetCanceled();
          }
          else // そうじゃなかったらとりあえず例外リターンにしてしまう
          {
            workItem.TaskSource.SetException(e);
          }
        }
        catch (Exception ex)
        {
          workItem.TaskSource.SetException(ex);
        }
      }

      // If a WPF Dispatcher was created on this worker's thread while it ran items, it is shut
      // down as the worker exits.
      var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
      if(dispatcher != null && !dispatcher.HasShutdownStarted)
        dispatcher.InvokeShutdown();
    }

  }

}
