using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Xunit;
using Udp = UdpCore.UdpCore;

namespace Welbetor.Tests
{
    public class UdpCoreTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick an unused port. The probe is closed before the number is
        /// returned.
        /// </summary>
        static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        // The listener binds on its own thread, so the send is repeated until it arrives.
        static string SendUntilReceived(int port, BlockingCollection<string> received, string message)
        {
            string got = null;
            // Up to 50 tries with a 100 ms wait each, about 5 seconds, before giving up with null.
            for (int i = 0; i < 50 && got == null; i++)
            {
                // Each send uses a different free port as its third argument.
                Udp.SendMessage("127.0.0.1", port, FreePort(), message);
                received.TryTake(out got, 100);
            }
            return got;
        }

        [Fact]
        public void MessageSentToItselfComesBackThroughTheReceiveEvent()
        {
            int port = FreePort();
            var udp = new Udp("127.0.0.1", port);
            var received = new BlockingCollection<string>();
            udp.ReceiveMessageNotice += message => received.Add(message);
            udp.StartUdpReceive();
            try
            {
                // The non-ASCII text checks that encoding and decoding are symmetric.
                Assert.Equal("計測 done", SendUntilReceived(port, received, "計測 done"));
                // LocalEP must report the port the listener was given.
                Assert.Equal(port, udp.LocalEP.Port);
            }
            finally
            {
                udp.EndReceive();
            }
        }

        [Fact]
        public void EndedListenerCanBeStartedAgain()
        {
            int port = FreePort();
            var udp = new Udp("127.0.0.1", port);
            var received = new BlockingCollection<string>();
            var errors = new BlockingCollection<string>();
            udp.ReceiveMessageNotice += message => received.Add(message);
            udp.SocketExceptionNotice += (message, code) => errors.Add(message);
            udp.StartUdpReceive();
            try
            {
                Assert.Equal("first", SendUntilReceived(port, received, "first"));
                // Closing the socket ends the blocked receive, which is reported as a socket error
                // (under Mono the closed socket may instead end the receive without one).
                udp.EndReceive();
                // Waits up to 5 seconds for the error report but does not require one.
                errors.TryTake(out _, 5000);

                udp.StartUdpReceive();
                Assert.Equal("second", SendUntilReceived(port, received, "second"));
            }
            finally
            {
                udp.EndReceive();
            }
        }

        [Fact]
        public void SendFailureIsReportedThroughTheStaticEventsInsteadOfThrown()
        {
            string reported = null;
            // The handlers are removed in finally so that no test handler stays on the static
            // events.
            Udp.SocketExceptionNoticeStaticHandler onSocket = (message, code) => reported = message;
            Udp.ExceptionNoticeHandler onOther = message => reported = message;
            Udp.SocketExceptionStaticNotice += onSocket;
            Udp.ExceptionStaticNotice += onOther;
            try
            {
                // A null host makes the send fail. The test accepts a report from either event,
                // but nothing may be thrown.
                Udp.SendMessage(null, FreePort(), FreePort(), "x");
            }
            finally
            {
                Udp.SocketExceptionStaticNotice -= onSocket;
                Udp.ExceptionStaticNotice -= onOther;
            }
            Assert.NotNull(reported);
        }
    }
}
