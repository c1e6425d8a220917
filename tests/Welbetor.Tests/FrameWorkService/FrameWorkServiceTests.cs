using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welbetor.LS.ICM.FrameWorkService;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Provider is a process-wide singleton that reads its folders once, so every test of it
    /// lives in this one class (xunit runs these one after another).
    /// </summary>
    public class FrameWorkServiceTests
    {
        /// <summary>
        /// This folder is created once per test run and shared by every test in this class.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "fws-" + Guid.NewGuid().ToString("N"));
        static readonly string LogFolder = Path.Combine(Root, "SystemLog");
        /// <summary>
        /// Static initializers run in textual order, so Root and LogFolder are set before Start
        /// runs.
        /// </summary>
        internal static readonly Provider Fw = Start();

        static Provider Start()
        {
            Directory.CreateDirectory(Root);
            // Code 1001 has all three texts in both languages. Code 2001 has no Action and turns
            // IsNotifyExternalControl off. Code 7001 is left out on purpose so the tests can reach
            // the unknown-code path.
            File.WriteAllText(Path.Combine(Root, "AlarmDefine.xml"),
@"<AlarmDefines>
  <Langs><Lang ShortName=""en"">English</Lang><Lang ShortName=""ja"">Japanese</Lang></Langs>
  <AlarmDefine Code=""1001"">
    <Title Lang=""en"">Time-lapse stopped</Title><Title Lang=""ja"">JA time-lapse</Title>
    <Message Lang=""en"">Failed at {0}.\r\nSee log.</Message><Message Lang=""ja"">JA {0}</Message>
    <Action Lang=""en"">Check {0}.</Action><Action Lang=""ja"">JA check</Action>
  </AlarmDefine>
  <AlarmDefine Code=""2001"" IsNotifyExternalControl=""false"">
    <Title Lang=""en"">Laser not found</Title><Title Lang=""ja"">JA laser</Title>
    <Message Lang=""en"">No laser.</Message><Message Lang=""ja"">JA no laser</Message>
  </AlarmDefine>
</AlarmDefines>");
            // These must be set before Provider.Current is first read, because the provider reads
            // its folders only once.
            Provider.AlarmDefineFolder = Root;
            Provider.AlarmDefineFile = "AlarmDefine.xml";
            Provider.SystemLogOutputFolder = LogFolder;
            return Provider.Current;
        }

        /// <summary>Waits until the background writer has put a line containing marker in the system log.</summary>
        static string[] WaitForSystemLog(string marker)
        {
            // This polls up to 100 times, 50 ms apart, which is about 5 s before giving up.
            for (int i = 0; i < 100; i++)
            {
                // Every SystemLog_ file is read, because other tests put extra files in this
                // folder.
                var lines = Directory.GetFiles(LogFolder, "SystemLog_*.txt").SelectMany(ReadShared).ToArray();
                if (lines.Any(l => l.Contains(marker))) return lines;
                Thread.Sleep(50);
            }
            throw new TimeoutException("not logged: " + marker);
        }

        static string[] ReadShared(string path)
        {
            // Sharing ReadWrite and Delete lets the read succeed while the background writer still
            // has the file open.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var sr = new StreamReader(fs))
                return sr.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// A fresh GUID cannot match a line written by another test or an earlier run.
        /// </summary>
        static string Marker() { return Guid.NewGuid().ToString("N"); }

        [Fact]
        public void WrittenLogLineCanBeReadBack()
        {
            var marker = Marker();
            // The Single below requires the marker to appear on exactly one line.
            Fw.WriteLog(new OperationLog { Kind = LogKind.Warning, Information = marker });

            var line = WaitForSystemLog(marker).Single(l => l.Contains(marker));
            Assert.StartsWith("<OperationLog ", line);
            Assert.Contains("Kind=\"Warning\"", line);
            Assert.Contains("<Information>" + marker + "</Information>", line);
            Assert.True(Fw.IsOpenSystemLog);
        }

        [Fact]
        public void RaisedAlarmCarriesTheDefinedTextsAndIsLogged()
        {
            AlarmBase raised = null;
            // Fw is shared, so the handler is removed in finally. Otherwise a later alarm would
            // overwrite raised.
            EventHandler<AlarmBase> handler = (s, a) => raised = a;
            Fw.AlarmOccurred += handler;
            try
            {
                // "T1" fills {0} in the Message and "the stage" fills {0} in the Action. The
                // literal \r\n in the definition text comes out as Environment.NewLine.
                Fw.RaiseAlarm(AlarmDefines.TIMELAPS_PROCESS_EXCEPTION, true, new[] { "T1" }, new[] { "the stage" });
            }
            finally
            {
                Fw.AlarmOccurred -= handler;
            }

            Assert.IsType<Alarm>(raised);
            Assert.Equal(1001, raised.Info.Code);
            Assert.Equal("Time-lapse stopped", raised.Title);
            Assert.Equal("Failed at T1." + Environment.NewLine + "See log.", raised.ArengedMessage);
            Assert.Equal("Check the stage.", raised.ArengedAction);
            // Code 1001 has no IsNotifyExternalControl attribute, so the default is true.
            Assert.True(raised.Info.IsNotifyExternalControl);
            // The whole alarm entry must be one line, because Code and Title are checked on the
            // same line that holds the message.
            var line = WaitForSystemLog("Failed at T1.").Single(l => l.Contains("Failed at T1."));
            Assert.StartsWith("<Alarm TimeStamp=", line);
            Assert.Contains("Code=\"1001\"", line);
            Assert.Contains(">Time-lapse stopped<", line);
        }

        [Fact]
        public void LookupFollowsTheSelectedLanguageAndTheDefinitionsOptionalParts()
        {
            // Languages come in file order, and the first one is the default.
            Assert.Equal(new[] { "en", "ja" }, Fw.AlarmInfoLanguages.Select(l => l.ShortName));
            Assert.Equal("en", Fw.AlarmInfoLanguage.ShortName);

            var laser = Fw.GetAlarmInfo(AlarmDefines.LaserNotFound);
            Assert.Equal("Laser not found", laser.Title);
            Assert.False(laser.IsNotifyExternalControl);
            // A missing Action element gives null, not an empty string.
            Assert.Null(laser.Action);

            // The language is global on the shared provider, so it is put back in finally.
            Fw.AlarmInfoLanguage = Fw.AlarmInfoLanguages[1];
            try
            {
                Assert.Equal("JA laser", Fw.GetAlarmInfo(AlarmDefines.LaserNotFound).Title);
            }
            finally
            {
                Fw.AlarmInfoLanguage = Fw.AlarmInfoLanguages[0];
            }
        }

        [Fact]
        public void UndefinedCodeGivesUnknownTitleAndEmptyTexts()
        {
            // Code 7001 is not in the definition file.
            var error = new Error { Info = Fw.GetAlarmInfo(AlarmDefines.CAMERA_GAIN_PROTECTED) };

            Assert.Equal(7001, error.Info.Code);
            Assert.Equal("Unknown Alarm Code", error.Info.Title);
            Assert.Null(error.Info.Message);
            // Arranged texts are empty strings even though Message is null.
            Assert.Equal("", error.ArengedMessage);
            Assert.Equal("", error.ArengedAction);
        }

        [Fact]
        public void MissingDefinitionFileGivesUnknownTitle()
        {
            // A missing definition file does not throw; every code then reads as unknown.
            var alarms = new AlarmInfoDictionary(Root, "NoSuchAlarmDefine.xml");

            Assert.Equal("Unknown Alarm Code", alarms.GetAlarmInfo((int)AlarmDefines.CAMERA_GAIN_PROTECTED).Title);
        }

        [Fact]
        public void SuppressedTraceLogIsDroppedAndOtherEntriesStillWritten()
        {
            var traced = Marker();
            Fw.WriteTraceLog(traced);
            var line = WaitForSystemLog(traced).Single(l => l.Contains(traced));
            Assert.Contains("ClassName=\"FrameWorkServiceTests\"", line);
            Assert.Contains("MethodName=\"SuppressedTraceLogIsDroppedAndOtherEntriesStillWritten\"", line);

            var dropped = Marker();
            var after = Marker();
            // The flag is shared, so it is reset in finally. Switching it on logs "Suppresses
            // trace log.".
            Fw.SuppressesTraceLog = true;
            try
            {
                Fw.WriteTraceLog(dropped);
                // This alarm is written while suppression is on, and the check below expects it to
                // be dropped too.
                Fw.WriteAlarm(EAlarmKind.MaintenanceInfo, AlarmDefines.CAMERA_GAIN_PROTECTED);
                Fw.WriteLog(new OperationLog { Information = after });
            }
            finally
            {
                Fw.SuppressesTraceLog = false;
            }

            // The checks assume entries are written in call order, so once after appears, the
            // dropped entries would already be there.
            var lines = WaitForSystemLog(after);
            Assert.Contains(lines, l => l.Contains("Suppresses trace log."));
            Assert.DoesNotContain(lines, l => l.Contains(dropped));
            Assert.DoesNotContain(lines, l => l.Contains("Code=\"7001\""));
        }

        [Fact]
        public void MeasurementLogTakesAlarmsButNotTraces()
        {
            var folder = Path.Combine(Root, "Measurement");
            var traced = Marker();
            var operation = Marker();
            // The measurement log goes to a folder of its own and is closed in finally even if a
            // write fails.
            Fw.OpenMeasurementLog(folder);
            try
            {
                Fw.WriteTraceLog(traced);
                Fw.RaiseError(AlarmDefines.LaserNotFound);
                Fw.WriteLog(new OperationLog { Information = operation });
            }
            finally
            {
                Fw.CloseMeasurementLog();
            }

            var file = Directory.GetFiles(folder).Single();
            Assert.StartsWith("MeasurementLog_", Path.GetFileName(file));
            var lines = ReadShared(file);
            // Exactly two lines are expected: the error and the operation. The trace goes only to
            // the system log, as the last check shows.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("<Error ", lines[0]);
            Assert.Contains(">Laser not found<", lines[0]);
            Assert.Contains(operation, lines[1]);
            Assert.Contains(WaitForSystemLog(operation), l => l.Contains(traced));
        }

        [Fact]
        public void DeleteOldLogKeepsTheNewestFilesByName()
        {
            Assert.True(Fw.IsOpenSystemLog);
            // These names sort before today's log. DeleteOldLog(2) keeps the two newest names,
            // 2000-01-03 and today's open file.
            foreach (var day in new[] { "01", "02", "03" })
                File.WriteAllText(Path.Combine(LogFolder, "SystemLog_2000-01-" + day + "_u.txt"), "old");

            Fw.DeleteOldLog(2);

            var left = Directory.GetFiles(LogFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(2, left.Length);
            Assert.Equal("SystemLog_2000-01-03_u.txt", left[0]);
            Assert.StartsWith("SystemLog_" + DateTime.Now.ToString("yyyy-MM-dd"), left[1]);
        }
    }

    /// <summary>
    /// This class is kept apart from FrameWorkServiceTests because it does not use Provider.
    /// </summary>
    public class FrameWorkServiceIOTests
    {
        [Fact]
        public void SyncCopyMirrorsTheSourceAndNewerOnlyKeepsNewerTargets()
        {
            var root = Path.Combine(Path.GetTempPath(), "fwsio-" + Guid.NewGuid().ToString("N"));
            var src = Path.Combine(root, "src");
            var dst = Path.Combine(root, "dst");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            Directory.CreateDirectory(Path.Combine(dst, "gone"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "source a");
            File.WriteAllText(Path.Combine(src, "b.txt"), "source b");
            File.WriteAllText(Path.Combine(src, "sub", "c.txt"), "source c");
            File.WriteAllText(Path.Combine(dst, "a.txt"), "newer target a");
            File.WriteAllText(Path.Combine(dst, "extra.txt"), "extra");
            // Source a is made an hour older, so the existing target a counts as newer and must be
            // kept.
            File.SetLastWriteTime(Path.Combine(src, "a.txt"), DateTime.Now.AddHours(-1));
            try
            {
                // Expected result: target a is kept, b and sub/c are copied, and extra.txt and
                // gone, which the source lacks, are removed.
                IO.CopyDirectory(src, dst, true, true);

                Assert.Equal("newer target a", File.ReadAllText(Path.Combine(dst, "a.txt")));
                Assert.Equal("source b", File.ReadAllText(Path.Combine(dst, "b.txt")));
                Assert.Equal("source c", File.ReadAllText(Path.Combine(dst, "sub", "c.txt")));
                Assert.False(File.Exists(Path.Combine(dst, "extra.txt")));
                Assert.False(Directory.Exists(Path.Combine(dst, "gone")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }

    /// <summary>
    /// Other tests reach Provider.Current too; the folders above must be set before any of them
    /// creates it, so the test assembly sets them up when it loads.
    /// </summary>
    internal static class FrameWorkServiceSetup
    {
        /// <summary>
        /// This runs when the test assembly loads. Reading Fw forces the static setup before any
        /// other test can create Provider.Current.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            GC.KeepAlive(FrameWorkServiceTests.Fw);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler recognises this attribute by its full name, so declaring it here makes it
    /// usable on target frameworks that do not ship it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
