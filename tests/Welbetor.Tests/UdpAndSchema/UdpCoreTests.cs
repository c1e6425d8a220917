using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Xunit;
using Udp = UdpCore.UdpCore;

namespace Welbetor.Tests
{
    public class UdpCoreTests
    {
        static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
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
                // The listener binds on its own thread, so the send is repeated until it arrives.
                string got = null;
                for (int i = 0; i < 50 && got == null; i++)
                {
                    Udp.SendMessage("127.0.0.1", port, FreePort(), "計測 done");
                    received.TryTake(out got, 100);
                }
                Assert.Equal("計測 done", got);
            }
            finally
            {
                udp.EndReceive();
            }
        }

        [Fact]
        public void BusyPortsAreReportedThroughTheExceptionEvents()
        {
            using (var holder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int busyPort = ((IPEndPoint)holder.Client.LocalEndPoint).Port;

                // A listener whose port is taken reports the bind failure instead of receiving.
                var udp = new Udp("127.0.0.1", busyPort);
                var listenerErrors = new BlockingCollection<int>();
                udp.SocketExceptionNotice += (message, code) => listenerErrors.Add(code);
                udp.StartUdpReceive();
                Assert.True(listenerErrors.TryTake(out int listenerCode, 5000));
                Assert.Equal((int)SocketError.AddressAlreadyInUse, listenerCode);

                // A send from a local port in use is reported through the static event.
                int sendCode = 0;
                Udp.SocketExceptionNoticeStaticHandler handler = (message, code) => sendCode = code;
                Udp.SocketExceptionStaticNotice += handler;
                try
                {
                    Udp.SendMessage("127.0.0.1", FreePort(), busyPort, "x");
                }
                finally
                {
                    Udp.SocketExceptionStaticNotice -= handler;
                }
                Assert.Equal((int)SocketError.AddressAlreadyInUse, sendCode);
            }
        }
    }
}
