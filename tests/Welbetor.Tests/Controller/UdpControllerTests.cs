using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The automatic-analysis link: the instrument side sends comma-separated messages by UDP on
    /// 127.0.0.1, UdpController checks them, answers and hands them on to its handlers.
    /// </summary>
    public class UdpControllerTests : IDisposable
    {
        private const string User = "operator";

        /// <summary>
        /// The instrument side binds a port chosen by the system, and the controller is given that
        /// port as the far end.
        /// </summary>
        private readonly UdpClient instrument = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly BlockingCollection<string> log = new BlockingCollection<string>();
        private readonly BlockingCollection<NetworkNode> published = new BlockingCollection<NetworkNode>();
        private readonly UdpController controller;
        /// <summary>
        /// The probe socket is closed at once, so the controller can bind this port.
        /// </summary>
        private readonly int localPort = FreePort();

        public UdpControllerTests()
        {
            int instrumentPort = ((IPEndPoint)instrument.Client.LocalEndPoint).Port;
            // Each log entry's message is queued so tests can check its exact wording.
            controller = new UdpController(instrumentPort, "127.0.0.1", "127.0.0.1", localPort, (sender, entry) => log.Add(entry.Message))
            {
                AutoAnalysisStatusModel = new AutoAnalysisStatusModel(),
                UserName = User,
            };
            Action<object> publish = node => published.Add((NetworkNode)node);
            // All three confirmation handlers feed published, so any message handed on shows up
            // there.
            controller.No2001SoftwareModeConfirmationIndExeDelegate = publish;
            controller.No2003SoftwareModeConfirmationIndExeDelegate = publish;
            controller.No3005SoftwareModeConfirmationIndExeDelegate = publish;
        }

        public void Dispose()
        {
            // The controller is stopped before the instrument socket is closed.
            controller.ExitUdp();
            instrument.Close();
        }

        private static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        // The controller binds on its own thread, so the first message is repeated until it is
        // handed on.
        private NetworkNode SendUntilPublished(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            NetworkNode node = null;
            // Up to 50 tries of 100 ms each, about 5 seconds. The result is null if nothing is
            // handed on.
            for (int i = 0; i < 50 && node == null; i++)
            {
                instrument.Send(bytes, bytes.Length, "127.0.0.1", localPort);
                published.TryTake(out node, 100);
            }
            return node;
        }

        private void Send(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            instrument.Send(bytes, bytes.Length, "127.0.0.1", localPort);
        }

        [Fact]
        public void StartMessageFromTheInstrumentIsAnsweredAndHandedOn()
        {
            var message = "2003,17,MP,A," + User + ",0,0,0";

            var node = SendUntilPublished(message);

            Assert.NotNull(node);
            Assert.Equal(message, node.Message);
            Assert.Equal("127.0.0.1", node.IP);
            Assert.Equal(((IPEndPoint)instrument.Client.LocalEndPoint).Port, node.Port);
            Assert.Equal(localPort, node.LocalPort);
            // The 2004 answer comes from the controller's port, echoes the id, swaps the second and
            // third fields and carries status 0.
            instrument.Client.ReceiveTimeout = 2000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            Assert.Equal("2004,17,A,MP," + User + ",0,0,0", Encoding.UTF8.GetString(instrument.Receive(ref from)));
            Assert.Equal(localPort, from.Port);
        }

        [Fact]
        public void MessagesOfAnotherUserOrUnknownNumberAreOnlyLogged()
        {
            // The controller listens once a first message is handed on.
            SendUntilPublished("2001,0,MP,A," + User);
            Send("2001,1,MP,A,someone-else");
            Send("2001,1,MP");
            Send("9999,1,MP,A," + User);
            // Messages are handled in turn on the receive thread, so once this one is handed on
            // the three before it have been dealt with.
            NetworkNode node;
            // Copies of the first message sent by the repeat loop can still be handed on, so
            // messages are taken until the 2001,2 message itself comes.
            do { node = SendUntilPublished("2001,2,MP,A," + User); } while (node != null && node.Message != "2001,2,MP,A," + User);

            Assert.Equal("2001,2,MP,A," + User, node.Message);
            // None of the three rejected messages reached a handler.
            Assert.Empty(published);
            var lines = log.ToArray();
            Assert.Contains("Specified user name is invalid. Receive message : 2001,1,MP,A,someone-else", lines);
            // A message too short to hold a user field is logged as an invalid user name.
            Assert.Contains("Specified user name is invalid. Receive message : 2001,1,MP", lines);
            Assert.Contains("Message number is invalid. Receive message : 9999,1,MP,A," + User, lines);
            // A 2001 message puts its status back to undefined (the processing state).
            Assert.Equal(No2001MessageProcessStatus.No2001MsgProcessing, controller.AutoAnalysisStatusModel.No2001MsgRcvProcessStatusManager.Status);
        }

        [Theory]
        [InlineData("2003,5,MP,A," + User + ",0,0", false, "Message Length is wrong.")]
        [InlineData("2003,5,MP,A," + User + ",0,1,0", false, "Parameter is wrong.")]
        [InlineData("2003,5,MP,A," + User + ",0,0,0", true, "No2003 Message Processing.")]
        public void RejectedStartMessageIsAnsweredWithStatusOneAndNotHandedOn(string message, bool processing, string reason)
        {
            if (processing)
            {
                // A 2003 still in processing makes a new one be rejected for that reason.
                controller.AutoAnalysisStatusModel.No2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgProcessing;
            }

            // Called directly rather than over UDP, so the answer is seen only in the log.
            controller.RcvMessage2003(message);

            Assert.Empty(published);
            // A rejection carries 1 in the last field, and the reason follows "Detail:".
            Assert.Contains("Response message ID:2004,5,A,MP," + User + ",0,0,1 Detail:" + reason, log.ToArray());
        }

        [Fact]
        public void AcceptedExitRequestBlocksARepeatUntilItIsHandled()
        {
            var message = "3005,8,MP,A," + User + ",0,0,0";

            controller.RcvMessage3005(message);
            // The first call is accepted and leaves a 3005 in processing. The repeat is answered
            // with status 1 and is not handed on.
            controller.RcvMessage3005(message);

            Assert.Equal(message, published.Take().Message);
            Assert.Empty(published);
            var answers = log.Where(line => line.StartsWith("Response message ID:3006")).ToList();
            Assert.Equal(new[]
            {
                "Response message ID:3006,8,A,MP," + User + ",0,0,0 Detail:OK",
                "Response message ID:3006,8,A,MP," + User + ",0,0,1 Detail:No3005 Message Processing.",
            }, answers);
        }
    }
}
