using System.Diagnostics;
using System.IO;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Startup;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Before the program starts its window or console job (WindowsEntry.Main), SoftwareInitializer ends the helper
    /// processes that ExeManager recorded for an earlier run that is gone.
    /// </summary>
    public class PFStartupLeftoverProcessTests
    {
        private static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        }

        private static void WaitUntilSleeping(Process p)
        {
            // just after the start the child still carries the parent's name
            for (int i = 0; i < 100 && Process.GetProcessById(p.Id).ProcessName != "sleep"; i++) System.Threading.Thread.Sleep(20);
        }

        [Fact]
        public void HelperOfAnEndedRun_IsKilled_HelperOfALiveRun_IsKept()
        {
            string list = Path.Combine(FolderUtil.UserSettingFolder, ExeManager.FILE_NAME);
            Directory.CreateDirectory(FolderUtil.UserSettingFolder);
            var endedRun = Start("true", "");
            endedRun.WaitForExit();
            var helper = Start("sleep", "30");
            var liveHelper = Start("sleep", "30");
            try
            {
                WaitUntilSleeping(helper);
                WaitUntilSleeping(liveHelper);

                new ExeManager
                {
                    ExeInfo = new[]
                    {
                        // the helper an ended run left behind, a helper that is itself gone, and a helper of this (live) run
                        new ExeManager.Exe { ID = helper.Id, ProcessName = "sleep", StartTime = helper.StartTime.ToString(), CurrentProcessID = endedRun.Id },
                        new ExeManager.Exe { ID = endedRun.Id, ProcessName = "true", StartTime = "", CurrentProcessID = endedRun.Id },
                        new ExeManager.Exe { ID = liveHelper.Id, ProcessName = "sleep", StartTime = liveHelper.StartTime.ToString(), CurrentProcessID = Process.GetCurrentProcess().Id },
                    }.ToList()
                }.Save(list);

                Assert.True(PythonStubs.OnToolThread(() => new SoftwareInitializer().KillProcessOnExeManager()));

                Assert.True(helper.WaitForExit(5000));
                Assert.False(liveHelper.HasExited);
                Assert.Equal(new[] { liveHelper.Id }, ExeManager.Load(list).ExeInfo.Select(e => e.ID));
            }
            finally
            {
                if (!helper.HasExited) helper.Kill();
                liveHelper.Kill();
                File.Delete(list);
            }
        }

        // Helpers (previews, trainings, tools) are started on different threads; each one must be
        // recorded for the clean-up of the next start.
        [Fact]
        public void HelpersStartedOnTwoThreads_AreBothRecorded()
        {
            string list = Path.Combine(FolderUtil.UserSettingFolder, ExeManager.FILE_NAME);
            Directory.CreateDirectory(FolderUtil.UserSettingFolder);
            var first = Start("sleep", "30");
            var second = Start("sleep", "30");
            try
            {
                Assert.True(PythonStubs.OnToolThread(() => ExeManager.Append(first)));
                ExeManager.Append(second);

                var ids = ExeManager.Load(list).ExeInfo.Select(e => e.ID).ToList();
                Assert.Contains(first.Id, ids);
                Assert.Contains(second.Id, ids);
            }
            finally
            {
                first.Kill();
                second.Kill();
                File.Delete(list);
            }
        }
    }
}
