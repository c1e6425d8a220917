using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.Util.Service;
using Xunit;

namespace Welbetor.Tests
{
    // FrameGrabber.exe hosts DcamAPIService at a base address with one endpoint per camera, and
    // each DcamAPIIPC connects to its endpoint and hands over the name of the shared memory the
    // frames are copied into. The program uses net.pipe, whose client channel Mono's WCF lacks, so
    // the same host and proxy classes run here over net.tcp on 127.0.0.1.
    public class GrabberServiceLinkTests
    {
        [Fact]
        public void DcamService_HostedPerCameraEndpoint_AnswersItsClientAndMapsTheClientsFrameMemory()
        {
            OnOwnThread(CallTheService);
        }

        /// <summary>
        /// Mono's WCF client leaves a completed TransactionScope on the calling thread, which
        /// breaks every later SQLite connection on that thread: WCF calls run on a thread of
        /// their own.
        /// </summary>
        internal static void OnOwnThread(Action body)
        {
            Exception failure = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { body(); }
                catch (Exception e) { failure = e; }
            });
            thread.Start();
            thread.Join();
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void CallTheService()
        {
            string baseAddress = "net.tcp://127.0.0.1:18771/DCAM-API";
            string endPoint = Guid.NewGuid().ToString();
            Exception error = null;
            using (var host = new ServiceHostManager<DcamAPIService, IDcamAPIService>
            {
                BaseAddress = baseAddress,
                EndPointAddressList = new List<string> { endPoint },
                BindingMode = BindingCreator.BindingMode.Tcp,
                ErrorAct = e => error = e,
            })
            using (var proxy = new ServiceProxyManager<IDcamAPIService>
            {
                Address = baseAddress + "/" + endPoint,
                BindingMode = BindingCreator.BindingMode.Tcp,
                ErrorAct = e => error = e,
            })
            {
                host.Run();
                proxy.Connect();
                Assert.Null(error);

                Assert.True(proxy.ServiceProxy.KeepAlive());

                // The init result and the device count come back through the ref structure; the
                // DCAM stand-in has no camera.
                var init = new DCAMAPI_INIT(0) { iDeviceCount = -1 };
                Assert.Equal(DCAMERR.NOCAMERA, proxy.ServiceProxy.DcamAPI_Init(ref init));
                Assert.Equal(0, init.iDeviceCount);

                // The service opens the frame memory the client made under the name it sends.
                string name = Guid.NewGuid().ToString();
                using (var mmf = MemoryMappedFile.CreateNew(name, 2048 * 2048 * 2))
                {
                    Assert.True(proxy.ServiceProxy.OpenBuffer(name));
                    proxy.ServiceProxy.CloseBuffer();
                }
                Assert.False(proxy.ServiceProxy.OpenBuffer(Guid.NewGuid().ToString()));
            }
        }
    }
}
