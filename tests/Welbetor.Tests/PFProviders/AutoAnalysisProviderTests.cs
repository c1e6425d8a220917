using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Automatic analysis through the providers as the program joins them: an entry message from
    /// the instrument side (UDP, 127.0.0.1) ends as an automatic job in the batch list.
    /// </summary>
    public class AutoAnalysisProviderTests : IDisposable
    {
        private readonly UdpClient instrument = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly string protocolName = "auto-" + Guid.NewGuid().ToString("N");
        private AutoAnalysisProvider auto;

        public void Dispose()
        {
            auto?.AccountProvider_LogoutEvent();
            instrument.Close();
            File.Delete(Path.Combine(FolderUtil.UserAutoAnalysisProtocol, protocolName + ".ptl"));
        }

        [Fact]
        public void EntryFromTheInstrumentQueuesAnAutomaticAnalysisJob()
        {
            AppProvider.Current.AccountProvider = new AccountProvider((s, l) => { });
            Assert.True(AppProvider.Current.AccountProvider.Login());
            AppProvider.Current.StatusProvider = new SoftwareStatusProvider((s, l) => { });
            AppProvider.Current.BatchJobProvider = new BatchJobProvider((s, l) => { });
            AppProvider.Current.BatchJobProvider.Initialize();
            new AnalysisProtocol { ProtocolInformation = new FileInformation() }.Save(Path.Combine(FolderUtil.UserAutoAnalysisProtocol, protocolName + ".ptl"));
            auto = new AutoAnalysisProvider((s, l) => { });
            AppProvider.Current.AutoAnalysisProvider = auto;
            int localPort;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                localPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            auto.InitializeUdp(new NetworkNode { IP = "127.0.0.1", Port = ((IPEndPoint)instrument.Client.LocalEndPoint).Port, LocalIP = "127.0.0.1", LocalPort = localPort });

            string data = "/data/" + protocolName;
            var bytes = Encoding.UTF8.GetBytes("4001,1,MP,A," + Environment.UserName + "," + protocolName + "," + data + ",0");
            var waiting = AppProvider.Current.BatchJobProvider.BatchAnalysisSetting.WaitingJobList;
            // The receiver binds on its own thread, so the message is repeated until it arrives; the
            // list is copied before it is read, since the receive thread adds to it.
            for (int i = 0; i < 50 && !waiting.ToArray().Any(j => j.MeasurementPath == data); i++)
            {
                instrument.Send(bytes, bytes.Length, "127.0.0.1", localPort);
                Thread.Sleep(100);
            }

            var job = waiting.Single(j => j.MeasurementPath == data);
            Assert.Equal(AnalysisMode.Auto, job.EntryMode);
            Assert.Equal(protocolName, job.ProtocolName);
            waiting.Remove(job);
            AppProvider.Current.BatchJobProvider.Save(Environment.UserName);
        }

        /// <summary>
        /// A login on a fresh system folder (SoftwareInitializer.InitializeApplication, then
        /// PFCommands.LoginWindowsUser): both also take the LogProvider, which holds WPF bitmaps, so
        /// the providers are joined here as InitializeEvent joins them, without the logger. The
        /// system setting made for the folder gives the link a node, so the automatic analysis
        /// binds it and the handlers after it run (the main window's status bar and data tab
        /// subscribe last).
        /// </summary>
        [Fact]
        public void ALoginOnAFreshSystemFolderRaisesEveryLoginHandler()
        {
            string dir = Path.Combine(Path.GetTempPath(), "system-" + Guid.NewGuid().ToString("N"));
            Action<object, ILogObject> log = (s, l) => { };
            var app = AppProvider.Current;
            app.AccountProvider = new AccountProvider(log);
            app.SettingProvider = new SettingProvider(log) { SystemSettingPath = Path.Combine(dir, "SystemSetting.xml") };
            app.StatusProvider = new SoftwareStatusProvider(log);
            app.Analyzer = new SingleAnalysisProvider(log);
            app.BatchJobProvider = new BatchJobProvider(log);
            app.AutoAnalysisProvider = auto = new AutoAnalysisProvider(log);
            app.AccountProvider.LoginEvent += auto.AccountProvider_LoginEvent;
            app.AccountProvider.LoginEvent += app.BatchJobProvider.AccountProvider_LoginEvent;
            app.AccountProvider.LoginEvent += app.Analyzer.WelbetorServerProvider.AccountProvider_LoginEvent;
            app.SettingProvider.ChangeSystemSetting += app.Analyzer.WelbetorServerProvider.SettingProvider_ChangeSystemSetting;
            AccountInfo lastHandler = null;
            app.AccountProvider.LoginEvent += info => lastHandler = info;
            try
            {
                app.SettingProvider.LoadOrCreateSystemSetting(app.AccountProvider);

                Assert.True(app.AccountProvider.Login());

                Assert.Equal(Environment.UserName, lastHandler.UserName);
                var node = SystemSetting.Load(app.SettingProvider.SystemSettingPath).AutoAnalysisSetting.CommunicationList.Single();
                Assert.Equal(new object[] { node.LocalIP, node.LocalPort, node.IP, node.Port }, new object[] { auto.CurrentIpAddress, auto.CurrentPort, auto.CurrentRemoteIpAddress, auto.CurrentRemotePort });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
