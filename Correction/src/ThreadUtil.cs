/*
 * Splits an index range into at most one chunk per processor and runs a caller's action on each
 * chunk on the thread pool. It then waits for every chunk to finish and rethrows the first
 * exception recorded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace Correction
{
    public class ThreadUtil
    {
        /// <summary>
        /// Length(要素数) から、スレッド数に応じたパーティション (X座標の0番目から、 { y1, y2, .........yN }) を算出する
        /// </summary>
        public static int[] GetThreadPartition(int dataLength)
        {
            // The chunk count is the smaller of the length and the processor count. Each chunk
            // gets length/count items and the remainder goes to the last chunk. Example: 10 items
            // on 4 processors give unit 2 and boundaries 0,2,4,6,10. A length of 0 makes the
            // division throw DivideByZeroException.
            int chankNum = dataLength > Environment.ProcessorCount ? Environment.ProcessorCount : dataLength;
            int unit = (int)(dataLength / chankNum);
            int[] partition = new int[chankNum + 1];
            partition[0] = 0;
            for (int i = 1; i < partition.Length; i++)
            {
                partition[i] = unit * i;
            }
            if (dataLength % chankNum != 0) partition[partition.Length - 1] += dataLength % chankNum;
            return partition;
        }

        public static void ParallelFor(int dataLenght, Action<int, int> action)
        {
            int[] partition = GetThreadPartition(dataLenght);
            int loopNumber = partition.Length - 1;
            ManualResetEvent[] doneEvents = new ManualResetEvent[loopNumber];
            List<Exception> exceptionList = new List<Exception>();
            object lockObj = new object();

            Action<object> act = delegate(object threadContext)
            {
                int threadIndex = (int)threadContext;
                try
                {
                    // Neighbouring chunks share a boundary value, so the action must treat to as
                    // exclusive to cover each index exactly once.
                    int from = partition[threadIndex];
                    int to = partition[threadIndex + 1];
                    action(from, to);
                }
                catch (Exception e)
                {
                    lock (lockObj)
                    {
                        exceptionList.Add(e);
                    }
                }
                finally
                {
                    // Signalled in finally, so the wait below completes even when the action
                    // throws.
                    doneEvents[threadIndex].Set();
                }
            };
            for (int i = 0; i < loopNumber; i++)
            {
                // The event is created before its work item is queued, so the worker always finds
                // its event in place.
                doneEvents[i] = new ManualResetEvent(false);
                WaitCallback wc = new WaitCallback(act);
                ThreadPool.QueueUserWorkItem(wc, i);
            }
            foreach (var doneEvent in doneEvents)
            {
                doneEvent.WaitOne();
            }
            // Only the first exception added to the list is rethrown; any others are dropped.
            if(exceptionList.Count>0)throw exceptionList.First();
        }
    }
}
