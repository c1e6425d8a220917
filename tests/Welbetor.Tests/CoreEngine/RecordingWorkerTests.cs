using System;
using System.Collections.Generic;
using System.Threading;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker;
using Welbetor.LS.ICM.CoreEngine.ThreadWorker.R104;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Xunit;

namespace Welbetor.Tests
{
    public class RecordingWorkerTests
    {
        [Fact]
        public void LiveRecordingOfTheIntervalTimelapseRunsOneJobToCompletion()
        {
            var trace = new List<string>();
            // ExecNext returning false ends the time point after its first act, so the trace holds
            // one "act".
            var job = new Job { JobName = "T0001", ExecNext = () => { trace.Add("act"); return false; } };
            job.OnJobBegin.Add(() => trace.Add("begin"));
            job.AfterActs.Add(j => trace.Add("after " + j.JobName));
            // The interval time-lapse as the schema stores it (Normal), which the worker calls Standard.
            var worker = new LiveRecordingWorker
            {
                TimelapseSelectType = ETimelapseSelectType.Normal,
                TimelapsJobs = new List<Job> { job },
                Interval = TimeSpan.FromMinutes(5),
            };
            var progress = new List<int>();
            // ProgressChanged can arrive on another thread, so the list is locked.
            worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
            var done = new ManualResetEventSlim();
            worker.Completed += (s, e) => done.Set();

            worker.StartMeasurement();

            // The 20 s bound makes a hung worker fail the test instead of blocking it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "Completed was not raised");
            Assert.Equal(new[] { "begin", "act", "after T0001" }, trace);
            // The next time point is scheduled one Interval after this one began.
            Assert.Equal(TimeSpan.FromMinutes(5), job.NextBeginTime - job.Begin);
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public void AFieldWhoseAnalysisFailsEndsTheRunStoppedWithAnUnknownErrorAlarm()
        {
            // No AnalysisField is set, so analysing the field throws.
            var worker = new AnalysisWorker
            {
                ActCount = 1,
                JobsAnalysisOneField = new List<JobAnalysisOneField> { new JobAnalysisOneField() },
            };
            var trace = new List<string>();
            var alarms = new List<AlarmBase>();
            // Kept in a variable so the same delegate can be removed from the shared
            // Provider.Current in finally; left subscribed, it would collect alarms from later
            // tests.
            EventHandler<AlarmBase> onAlarm = (s, a) => { lock (alarms) alarms.Add(a); };
            var done = new ManualResetEventSlim();
            worker.CompletedWork = () => trace.Add("completed work");
            worker.Completed += (s, e) => trace.Add("completed");
            worker.StopCompleted += (s, e) => { trace.Add("stop completed"); done.Set(); };
            Provider.Current.AlarmOccurred += onAlarm;
            try
            {
                worker.StartAnalysisOneField();
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "StopCompleted was not raised");
            }
            finally
            {
                Provider.Current.AlarmOccurred -= onAlarm;
            }

            // A failed field raises StopCompleted, not Completed, and CompletedWork still runs
            // before it.
            Assert.Equal(new[] { "completed work", "stop completed" }, trace);
            var alarm = Assert.IsType<Error>(Assert.Single(alarms));
            Assert.Equal((int)AlarmDefines.UnknownError, alarm.Info.Code);
        }
    }
}
