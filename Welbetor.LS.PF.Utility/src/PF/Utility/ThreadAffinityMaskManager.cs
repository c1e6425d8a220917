/*
 * Builds a list of processor-affinity bitmasks, each covering a group of logical cores. It hands
 * those masks out to threads in turn through the Win32 SetThreadAffinityMask call. Initialize must
 * run before any SetAffinityMask call, because it creates the mask list and clears the shared
 * counter and both thread dictionaries. A thread can instead take the mask already given to
 * another thread by passing that thread's managed ID, and ReleaseCurrentKey undoes one such
 * assignment count. The ParallelForEach overloads run their bodies one after another on the
 * caller's thread, while ForceParallelForEach splits an integer range across new threads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Welbetor.LS.PF.Utility
{
    public class ThreadAffinityMaskManager
    {
        /// <summary>
        /// SetAffinityMask and ReleaseCurrentKey change getCounter and both dictionaries only while
        /// holding this lock.
        /// </summary>
        static object getCounter_lock_object = new object();
        /// <summary>
        /// Index into maskList of the next mask to hand out; it wraps back to 0 after the last
        /// mask.
        /// </summary>
        static int getCounter = 0;
        /// <summary>
        /// Maps a managed thread ID to the index of the mask it was given; entries are overwritten
        /// but never removed.
        /// </summary>
        static Dictionary<int,int> threadIDFromMaskIndex = new Dictionary<int, int>();
        /// <summary>
        /// Per thread ID, counts SetAffinityMask calls not yet matched by ReleaseCurrentKey; the
        /// entry is removed when it reaches 0.
        /// </summary>
        static Dictionary<int,int> threadIDCounter = new Dictionary<int, int>();

        static List<UIntPtr> maskList;

        /// <summary>
        /// Read by Initialize as the number of cores per mask; null means a group of
        /// LogicalCoreCount cores.
        /// </summary>
        static int? maxGroupCount = null;
        public static int? MaxGroupCount
        {
            get { return maxGroupCount; }
            set { maxGroupCount = value; }
        }

        public static List<UIntPtr> MaskList
        {
            get { return maskList; }
            set { maskList = value; }
        }


        public static void Initialize()
        {
            maskList = new List<UIntPtr>();

            var groupCount = maxGroupCount != null ? maxGroupCount : ProcessorInfo.LogicalCoreCount;

            // bitCount keeps rising across processors, so with 8 logical cores processor 1 uses
            // bits 8 to 15.
            int bitCount = 0;
            for (int c = 0; c < ProcessorInfo.ProcessorCount; c++)
            {
                int count = 0;
                ulong mask = 0;

                for (int i = 0; i < ProcessorInfo.LogicalCoreCount; i++)
                {
                    // Sets bit bitCount. The mask is a ulong, so only bits 0 to 63 can be
                    // represented.
                    mask |= 1UL << bitCount;
                    count++;

                    if (count == groupCount)
                    {
                        maskList.Add(new UIntPtr(mask));
                        count = 0;
                        mask = 0;
                    }

                    bitCount++;
                }

                // Leftover cores after the last full group get a mask only if they exceed three
                // quarters of a group or no mask exists yet; otherwise their bits are in no mask.
                // Example: 8 cores in groups of 3 give 0x7 and 0x38, and the 2 leftover cores (not
                // above 2.25) are left out.
                if (maskList.Count != 0 && !(count > groupCount * 0.75))
                {
                    continue;
                }

                maskList.Add(new UIntPtr(mask));
            }

            // Restarts the round robin and forgets earlier thread assignments, since old indexes
            // may not fit the new list.
            getCounter = 0;
            threadIDFromMaskIndex.Clear();
            threadIDCounter.Clear();
        }

        public static int GetCurrentThreadKey()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        public static void SetAffinityMask()
        {
            // With one mask there is nothing to choose between, so nothing is set or recorded.
            if (maskList.Count == 1)
            {
                return;
            }

            lock (getCounter_lock_object)
            {
                // Throws if maskList is empty, because index 0 does not exist.
                WinAPI.SetThreadAffinityMask(WinAPI.GetCurrentThread(), maskList[getCounter]);

                var threadID = GetCurrentThreadKey();
                threadIDFromMaskIndex[threadID] = getCounter;

                getCounter++;

                if (!threadIDCounter.ContainsKey(threadID))
                {
                    threadIDCounter.Add(threadID, 0);
                }

                threadIDCounter[threadID]++;

                if (getCounter == maskList.Count)
                {
                    getCounter = 0;
                }
            }
        }

        /// <summary>
        /// Gives the current thread the mask recorded for thread ID key, so both threads share a
        /// core group. key must already hold a mask, or the lookup throws KeyNotFoundException. The
        /// round-robin counter does not move.
        /// </summary>
        public static void SetAffinityMask(int key)
        {
            if (maskList.Count == 1)
            {
                return;
            }

            lock (getCounter_lock_object)
            {
                var keyID = threadIDFromMaskIndex[key];

                WinAPI.SetThreadAffinityMask(WinAPI.GetCurrentThread(), maskList[keyID]);

                var threadID = GetCurrentThreadKey();
                threadIDFromMaskIndex[threadID] = keyID;


                if (!threadIDCounter.ContainsKey(threadID))
                {
                    threadIDCounter.Add(threadID, 0);
                }

                threadIDCounter[threadID]++;
            }

        }

        /// <summary>
        /// The early return covers the case where no mask has been recorded, such as the
        /// single-mask case.
        /// </summary>
        public static void ReleaseCurrentKey()
        {
            if (threadIDFromMaskIndex.Count == 0)
            {
                return;
            }

            var threadID = GetCurrentThreadKey();

            lock (getCounter_lock_object)
            {
                // Throws KeyNotFoundException if this thread has no count, for example when it is
                // released more times than it was set.
                threadIDCounter[threadID]--;

                if (threadIDCounter[threadID] == 0)
                {
                    threadIDCounter.Remove(threadID);
                }
            }
        }


        /// <summary>
        /// Runs body in source order on the caller's thread and passes null as the loop state, so
        /// bodies must not call Break or Stop. The result is a default value.
        /// </summary>
        public static ParallelLoopResult ParallelForEach<TSource>(IEnumerable<TSource> source, Action<TSource, ParallelLoopState> body)
        {
            foreach (var item in source)
            {
                body.Invoke(item, null);
            }

            return new ParallelLoopResult();
        }

        public static ParallelLoopResult ParallelForEach(int fromInclusive, int toExclusive, Action<int> body)
        {
            for (int i = fromInclusive; i < toExclusive; i++)
            {
                body.Invoke(i);
            }

            return new ParallelLoopResult();
        }


        public static ParallelLoopResult ParallelForEach(OrderablePartitioner<Tuple<int, int>> partitioner, Action<Tuple<int, int>> act)
        {
            // ToList takes every partition before the first act call runs.
            foreach (var item in partitioner.GetDynamicPartitions().ToList())
            {
                act.Invoke(item);
            }

            return new ParallelLoopResult();
        }

        /// <summary>
        /// option is ignored; partitions still run one at a time.
        /// </summary>
        public static ParallelLoopResult ParallelForEach(OrderablePartitioner<Tuple<int, int>> partitioner, ParallelOptions option, Action<Tuple<int, int>> act)
        {
            foreach (var item in partitioner.GetDynamicPartitions().ToList())
            {
                act.Invoke(item);
            }

            return new ParallelLoopResult();
        }

        public static ParallelLoopResult ParallelForEach(OrderablePartitioner<Tuple<int, int>> partitioner, ParallelOptions option, Action<Tuple<int, int>, ParallelLoopState> act)
        {
            foreach (var item in partitioner.GetDynamicPartitions().ToList())
            {
                act.Invoke(item, null);
            }

            return new ParallelLoopResult();
        }

        public static ParallelLoopResult ParallelForEach(OrderablePartitioner<Tuple<int, int>> partitioner, Action<Tuple<int, int>, ParallelLoopState> act)
        {
            foreach (var item in partitioner.GetDynamicPartitions().ToList())
            {
                act.Invoke(item, null);
            }

            return new ParallelLoopResult();
        }


        public static ParallelLoopResult ParallelForEach<TSource>(IEnumerable<TSource> source, Action<TSource> act)
        {
            foreach (var item in source)
            {
                act.Invoke(item);
            }

            return new ParallelLoopResult();
        }

        public static ParallelLoopResult ParallelForEach<TSource>(IEnumerable<TSource> source, ParallelOptions option, Action<TSource> act)
        {
            foreach (var item in source)
            {
                act.Invoke(item);
            }

            return new ParallelLoopResult();
        }

        /// <summary>
        /// Splits [fromInclusive, toExclusive) into min(maxNumThread, count) contiguous ranges. It
        /// runs act for each range on its own new thread and blocks until all threads finish. An
        /// empty range starts no threads.
        /// </summary>
        public static void ForceParallelForEach(int fromInclusive , int toExclusive , int maxNumThread , Action<Tuple<int,int>> act)
        {
            int numJob = toExclusive - fromInclusive;
            int numThread = numJob > maxNumThread ? maxNumThread : numJob;

            Thread[] threads = new Thread[numThread];
            ParameterizedThreadStart parameterizedThreadStart = new ParameterizedThreadStart(threadContext =>
            {
                int index = (int)threadContext;
                // Integer division spreads the remainder. Example: 0..10 on 3 threads gives [0,3),
                // [3,6) and [6,10), since 10*1/3=3 and 10*2/3=6.
                int from = fromInclusive + numJob * index / numThread;
                int to = fromInclusive + numJob * (index + 1) / numThread;
                act(new Tuple<int, int>(from, to));
            });

            for (int i = 0; i < numThread; i++)
            {
                threads[i] = new Thread(parameterizedThreadStart);
                threads[i].Start(i);
            }
            for (int i = 0; i < numThread; i++)
            {
                threads[i].Join();
            }
        }
    }
}
