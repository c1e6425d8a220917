using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker;
using Xunit;

namespace Welbetor.Tests
{
    public class TimeLapseWorkerTests
    {
        static Job MakeJob(Func<bool> execNext, List<string> trace)
        {
            var job = new Job { JobName = "T0001", ActCount = 2, ExecNext = execNext };
            job.Preprocess = () => trace.Add("pre");
            job.OnJobBegin.Add(() => trace.Add("begin"));
            job.AfterActs.Add(j => trace.Add("after " + j.JobName));
            return job;
        }

        static void Run(TimeLapseWorker worker, Job job)
        {
            var done = new ManualResetEventSlim();
            worker.Completed += (s, e) => done.Set();
            worker.TimelapsJobs = new List<Job> { job };
            worker.Interval = TimeSpan.FromHours(1);
            worker.StartMeasurement();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "Completed was not raised");
        }

        [Fact]
        public void OneTimePointRunsItsActsThenCompletesAt100()
        {
            var trace = new List<string>();
            int acts = 0;
            var worker = new TimeLapseWorker();
            var progress = new List<int>();
            worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };

            Run(worker, MakeJob(() => { trace.Add("act"); return ++acts <= 2; }, trace));

            Assert.Equal(new[] { "pre", "begin", "act", "act", "act", "after T0001" }, trace);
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
            Assert.Equal(new[] { "pre", "begin" }, trace);
        }
    }
}
