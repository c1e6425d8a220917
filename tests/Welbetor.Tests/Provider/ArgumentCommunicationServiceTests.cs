using System;
using System.ServiceModel;
using System.Threading;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    // A second start of the program hands its command line to the running one through
    // ICommandLineArgumentService. The program hosts it on net.pipe, whose client channel Mono's
    // WCF lacks, so the same single-instance service and contract run here over net.tcp on
    // 127.0.0.1.
    public class ArgumentCommunicationServiceTests
    {
        [Fact]
        public void SendArgs_ThroughTheContract_ReachesTheHostedInstanceAndAnswersItsStatus()
        {
            GrabberServiceLinkTests.OnOwnThread(() =>
            {
                var received = new ManualResetEventSlim();
                string[] opened = null;
                var service = new ArgumentCommunicationService();
                service.OpenMeasurementData = path => { opened = path; received.Set(); return true; };
                service.CheckStatus = () => new SendArgsResult { Result = false, Message = "busy" };

                var address = new Uri("net.tcp://127.0.0.1:18791/OpenMeasurement");
                var binding = new NetTcpBinding(SecurityMode.None);
                var host = new ServiceHost(service);
                host.AddServiceEndpoint(typeof(ICommandLineArgumentService), binding, address);
                host.Open();
                try
                {
                    var factory = new ChannelFactory<ICommandLineArgumentService>(binding, new EndpointAddress(address));
                    SendArgsResult res = factory.CreateChannel().SendArgs(new[] { "/tmp/m1", "/Console" });
                    factory.Close();

                    Assert.False(res.Result);
                    Assert.Equal("busy", res.Message);
                    Assert.True(received.Wait(5000));
                    Assert.Equal(new[] { "/tmp/m1", "/Console" }, opened);
                }
                finally
                {
                    host.Close();
                }
            });
        }
    }
}
