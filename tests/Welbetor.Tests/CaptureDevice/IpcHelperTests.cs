using System;
using System.Diagnostics;
using System.IO;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;
using Xunit;

namespace Welbetor.Tests
{
    public class IpcHelperTests
    {
        // The grabber host is started by ProcessLauncher and ends when the process it waits on
        // (ParentProcessWaiter) exits.
        [Fact]
        public void LaunchedProcess_IsWaitedForUntilItExits()
        {
            var launcher = new ProcessLauncher();
            Assert.True(launcher.TryLaunch("sleep", "0.3", ProcessPriorityClass.Normal));

            var wait = new ParentProcessWaiter().WaitForProcess(launcher.Process);
            Assert.False(wait.IsCompleted);
            Assert.True(wait.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(launcher.Process.HasExited);
            launcher.DisposeProcess();
            Assert.Null(launcher.Process);
        }

        [Fact]
        public void LaunchOfAMissingProgram_ReturnsFalseAndHandsTheErrorToErrorAct()
        {
            Exception error = null;
            var launcher = new ProcessLauncher { ErrorAct = e => error = e };

            Assert.False(launcher.TryLaunch(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe"), "", ProcessPriorityClass.RealTime));
            Assert.NotNull(error);
            Assert.Null(launcher.Process);
        }

        // A grabber client whose host is not there reports the failure through ErrorAct (the
        // camera code logs it) instead of throwing, and can still be disposed.
        [Fact]
        public void ProxyWithoutAHost_ReportsTheConnectFailureThroughErrorAct()
        {
            GrabberServiceLinkTests.OnOwnThread(ProxyWithoutAHost);
        }

        private static void ProxyWithoutAHost()
        {
            Exception error = null;
            var proxy = new ServiceProxyManager<IDcamAPIService>
            {
                Address = "net.tcp://127.0.0.1:18779/" + Guid.NewGuid(),
                BindingMode = BindingCreator.BindingMode.Tcp,
                ErrorAct = e => error = e,
            };

            proxy.Connect();
            Assert.NotNull(error);
            proxy.Dispose();
            Assert.Null(proxy.ServiceProxy);
        }
    }
}
