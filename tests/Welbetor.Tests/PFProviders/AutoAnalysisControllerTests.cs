using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Automatic analysis: the instrument side sends its entry message by UDP on 127.0.0.1;
    /// UdpController hands it to AutoAnalysisController (wired as AutoAnalysisProvider wires them),
    /// which queues the analysis job and answers.
    /// </summary>
    public class AutoAnalysisControllerTests : IDisposable
    {
        private const string User = "operator";

        /// <summary>
        /// The instrument side binds any free loopback port; answers to the entry message come back
        /// to it.
        /// </summary>
        private readonly UdpClient instrument = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly BlockingCollection<Tuple<string, string, NetworkNode>> jobs = new BlockingCollection<Tuple<string, string, NetworkNode>>();
        private readonly AutoAnalysisStatusModel status = new AutoAnalysisStatusModel();
        private readonly UdpController udp;
        private readonly AutoAnalysisController controller;
        private readonly int localPort;
        private readonly string protocolName = "test-" + Guid.NewGuid().ToString("N");

        public AutoAnalysisControllerTests()
        {
            // A free port is found and released again so that UdpController can bind it as its
            // listening port.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                localPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            udp = new UdpController(((IPEndPoint)instrument.Client.LocalEndPoint).Port, "127.0.0.1", "127.0.0.1", localPort, (s, l) => { })
            {
                AutoAnalysisStatusModel = status,
                UserName = User,
            };
            controller = new AutoAnalysisController((s, l) => { });
            // The controller answers through the node it is given, so the answer goes to the
            // instrument's port.
            udp.No4001SoftwareModeConfirmationIndExeDelegate = node => controller.No4001SetAnalysisEntryIndExe(node, User, status);
            controller.AddAnalysisJob = (protocol, data, node) => jobs.Add(Tuple.Create(protocol, data, node));
            // The entry message names a protocol file that must exist in the user's auto-analysis
            // folder. The name is unique per test run, and Dispose deletes the file.
            File.WriteAllText(Path.Combine(FolderUtil.UserAutoAnalysisProtocol, protocolName + ".ptl"), "");
        }

        public void Dispose()
        {
            // The receiver is stopped before the instrument socket and the protocol file go.
            udp.ExitUdp();
            instrument.Close();
            File.Delete(Path.Combine(FolderUtil.UserAutoAnalysisProtocol, protocolName + ".ptl"));
        }

        [Fact]
        public void EntryMessageFromTheInstrumentQueuesTheAnalysisAndIsAnswered()
        {
            // The protocol is named without its extension; the queued job carries the full .ptl
            // path.
            var bytes = Encoding.UTF8.GetBytes("4001,12,MP,A," + User + "," + protocolName + ",/data/plate1,0");
            Tuple<string, string, NetworkNode> job = null;
            // The receiver binds on its own thread, so the message is repeated until it arrives.
            for (int i = 0; i < 50 && job == null; i++)
            {
                instrument.Send(bytes, bytes.Length, "127.0.0.1", localPort);
                jobs.TryTake(out job, 100);
            }

            Assert.NotNull(job);
            Assert.Equal(Path.Combine(FolderUtil.UserAutoAnalysisProtocol, protocolName + ".ptl"), job.Item1);
            Assert.Equal("/data/plate1", job.Item2);
            Assert.Equal(((IPEndPoint)instrument.Client.LocalEndPoint).Port, job.Item3.Port);
            // The timeout makes a missing answer fail the test instead of blocking it.
            instrument.Client.ReceiveTimeout = 2000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            // The answer echoes the sequence number 12 with sender and receiver swapped. Its last
            // field is 0 when the job is queued, and 1 when the entry is refused, as the next test
            // shows.
            Assert.Equal("4002,12,A,MP," + User + ",0,0,0", Encoding.UTF8.GetString(instrument.Receive(ref from)));
            // Once answered, the entry status returns to idle.
            Assert.Equal(No4001MessageProcessStatus.No4001MsgIdle, status.No4001MsgRcvProcessStatusManager.Status);
        }

        [Fact]
        public void EntryIsRefusedWhileAutoAnalysisIsNotReceiving()
        {
            // This is set before the call. The controller is called directly, without UDP, so no
            // retry is needed.
            status.No4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.NotReceiving;
            var node = new NetworkNode { IP = "127.0.0.1", Port = ((IPEndPoint)instrument.Client.LocalEndPoint).Port, LocalIP = "127.0.0.1", LocalPort = 0,
                Message = "4001,13,MP,A," + User + "," + protocolName + ",/data/plate1,0" };

            controller.No4001SetAnalysisEntryIndExe(node, User, status);

            Assert.Empty(jobs);
            instrument.Client.ReceiveTimeout = 2000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            Assert.Equal("4002,13,A,MP," + User + ",0,0,1", Encoding.UTF8.GetString(instrument.Receive(ref from)));
        }
    }
}
