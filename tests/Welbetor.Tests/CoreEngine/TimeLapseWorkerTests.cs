using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker;
using Xunit;

namespace Welbetor.Tests
{
    public class TimeLapseWorkerTests
    {
        static Job MakeJob(Func<bool> execNext, List<string> trace, string name = "T0001")
        {
            var job = new Job { JobName = name, ActCount = 2, ExecNext = execNext };
            job.Preprocess = () => trace.Add("pre");
            job.OnJobBegin.Add(() => trace.Add("begin"));
            job.AfterActs.Add(j => trace.Add("after " + j.JobName));
            return job;
        }

        internal static void Run(TimeLapseWorker worker, params Job[] jobs)
        {
            // With several jobs, a zero interval lets each time point follow at once. A single job
            // must complete without waiting out its hour.
            worker.Interval = jobs.Length > 1 ? TimeSpan.Zero : TimeSpan.FromHours(1);
            Assert.True(RunUntil(worker, ended => worker.Completed += ended, jobs), "Completed was not raised");
        }

        /// <summary>
        /// As on the program's window thread, the worker's timer ticks and its job completions
        /// run on the thread that started it, which runs a dispatcher loop until the worker
        /// raises the event that until subscribes (Mono's DispatcherSynchronizationContext cannot
        /// be made). Says whether the event was raised within 20 s.
        /// </summary>
        static bool RunUntil(TimeLapseWorker worker, Action<EventHandler> until, params Job[] jobs)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            var frame = new DispatcherFrame();
            // end posts to the dispatcher, so the frame is stopped from its own thread even when
            // the timer's pool thread calls it.
            Action end = () => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
            bool done = false;
            // Subscribed before StartMeasurement so an early event is not missed.
            until((s, e) => { done = true; end(); });
            worker.TimelapsJobs = new List<Job>(jobs);
            var previous = SynchronizationContext.Current;
            // Installed so the worker captures a context that posts back to this thread's
            // dispatcher.
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext(dispatcher));
            try
            {
                // Fires once after 20000 ms with no period and ends the frame, so a hung worker
                // returns false instead of blocking. Disposing the timer stops a pending fire.
                using (new Timer(_ => end(), null, 20000, Timeout.Infinite))
                {
                    worker.StartMeasurement();
                    // Runs the dispatcher loop on this thread until frame.Continue is set false.
                    Dispatcher.PushFrame(frame);
                }
            }
            finally
            {
                // Restored so other tests on this thread keep their own context.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return done;
        }

        /// <summary>
        /// Only Post is overridden; Send keeps the base behaviour of running the callback on the
        /// caller.
        /// </summary>
        class DispatcherContext : SynchronizationContext
        {
            readonly Dispatcher dispatcher;
            public DispatcherContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
            public override void Post(SendOrPostCallback d, object state)
            {
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => d(state)));
            }
        }

        [Fact]
        public void TwoTimePointsRunTheirActsInTurnThenCompleteAt100()
        {
            var trace = new List<string>();
            int acts = 0;
            var worker = new TimeLapseWorker();
            var progress = new List<int>();
            worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };

            // Each time point runs two acts (the third call ends it).
            Func<bool> execNext = () => { trace.Add("act"); return ++acts % 3 != 0; };
            // The counter is shared. Calls 3 and 6 return false, ending T0001 and then T0002 after
            // three acts each.
            Run(worker, MakeJob(execNext, trace, "T0001"), MakeJob(execNext, trace, "T0002"));

            var one = new[] { "pre", "begin", "act", "act", "act" };
            Assert.Equal(one.Concat(new[] { "after T0001" }).Concat(one).Concat(new[] { "after T0002" }), trace);
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Equal(EProcessingStatus.Idle, worker.ProcessingStatus);
        }

        [Fact]
        public void AFailingActRaisesJobFailedAndSkipsTheAfterActs()
        {
            var trace = new List<string>();
            var worker = new TimeLapseWorker();
            Exception failed = null;
            worker.JobFailed += (s, e) => failed = e.InternalException;

            Run(worker, MakeJob(() => { throw new InvalidOperationException("act broke"); }, trace));

            Assert.Equal("act broke", failed.Message);
            // The act throws, so preprocess and begin are traced but no "after" is.
            Assert.Equal(new[] { "pre", "begin" }, trace);
        }

        [Fact]
        public void AnImmediateStopInTheFirstOfTwoTimePointsEndsWithStopCompleted()
        {
            var trace = new List<string>();
            var worker = new TimeLapseWorker();
            var dispatcher = Dispatcher.CurrentDispatcher;
            // With an hour between time points, T0002 cannot start within the 20 s wait, so only
            // the stop can end the run.
            worker.Interval = TimeSpan.FromHours(1);
            // The act posts the stop to the dispatcher thread and spins up to 5 s for it to take
            // effect, then asks for more acts.
            bool stopped = RunUntil(worker, ended => worker.StopCompleted += ended,
                MakeJob(() => { dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(worker.StopMeasurementImmediately)); SpinWait.SpinUntil(worker.IsStopActionCompositeFunc, 5000); return true; }, trace), MakeJob(() => false, trace, "T0002"));

            Assert.True(stopped, "StopCompleted was not raised");
            Assert.Equal(EProcessingStatus.Idle, worker.ProcessingStatus);
        }
    }
}
