using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    // The providers set the detailed status (Preparing, RunningMain, BatchPreparation, ...); the
    // status provider sorts it by value into Idle, Busy or Operating and tells the views when the
    // group is entered or left.
    public class SoftwareStatusProviderTests
    {
        [Fact]
        public void StatusesTheAnalysisSets_FallIntoTheirGroup_AndOnlyGroupChangesRaiseEntryAndLeave()
        {
            var provider = new SoftwareStatusProvider();
            var events = new List<string>();
            provider.IdleEntryChanged += (p, c) => events.Add("IdleEntry " + c);
            provider.IdleLeaveChanged += (p, c) => events.Add("IdleLeave " + c);
            provider.BusyEntryChanged += (p, c) => events.Add("BusyEntry " + c);
            provider.BusyLeaveChanged += (p, c) => events.Add("BusyLeave " + c);
            provider.OperatingEntryChanged += (p, c) => events.Add("OpEntry " + c);
            provider.OperatingLeaveChanged += (p, c) => events.Add("OpLeave " + c);

            provider.Status = SoftwareStatus.Preparing;
            Assert.True(provider.IsIdle);
            provider.Status = SoftwareStatus.MeasurementLoaded;   // idle to idle: no entry/leave
            // A training window (from the ribbon, from the gate step) reopens its source through
            // the data tab, which opens only when idle.
            provider.Status = SoftwareStatus.DataTabControlling;
            Assert.True(provider.IsIdle);
            provider.Status = SoftwareStatus.IsWaiting;
            Assert.True(provider.IsIdle);
            provider.Status = SoftwareStatus.RunningMain;
            Assert.True(provider.IsBusy);
            provider.Status = SoftwareStatus.Preparing;           // the analysis has completed
            provider.Status = SoftwareStatus.BatchPreparation;    // automatic analysis waits
            Assert.True(provider.IsOperating);
            provider.Status = SoftwareStatus.Batch;               // and runs its jobs
            Assert.True(provider.IsBusy);

            Assert.Equal(new[]
            {
                "OpLeave Preparing", "IdleEntry Preparing",
                "IdleLeave RunningMain", "BusyEntry RunningMain",
                "BusyLeave Preparing", "IdleEntry Preparing",
                "IdleLeave BatchPreparation", "OpEntry BatchPreparation",
                "OpLeave Batch", "BusyEntry Batch",
            }, events);
            provider.Status = SoftwareStatus.Idle;
        }

        // BatchJobProvider locks the status while its jobs run; a status set meanwhile is dropped.
        [Fact]
        public void LockedStatus_DropsNewValuesWithoutEvents()
        {
            var provider = new SoftwareStatusProvider();
            provider.Status = SoftwareStatus.Preparing;
            int changes = 0;
            provider.SoftwareSatusChanged += (p, c, mode) => changes++;

            provider.IsLockStatus = true;
            provider.Status = SoftwareStatus.RunningMain;

            Assert.Equal(SoftwareStatus.Preparing, provider.Status);
            Assert.True(provider.IsIdle);
            Assert.Equal(0, changes);
        }
    }
}
