using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ExternalController;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Util.Service;
using Xunit;

namespace Welbetor.Tests
{
    // The ExternalController hosts ICommandService for the scheduler and forwards each command to
    // the instrument program's internal service (IInternalCommandService). The program links to it
    // over net.pipe, whose client channel Mono's WCF lacks, so the link runs here over net.tcp on
    // 127.0.0.1 with a recording stand-in for the instrument program's side.
    public class RobotBridgeTests
    {
        [Fact]
        public void Bridge_ForwardsACommandAndReturnsARefusedEventUriAsIs()
        {
            GrabberServiceLinkTests.OnOwnThread(() =>
            {
                // Every host, proxy and the manager report failures into this one variable, so a
                // single null check after connecting covers them all.
                Exception error = null;
                using (var internalHost = new ServiceHostManager<RecordingInternalService, IInternalCommandService>
                {
                    BaseAddress = "net.tcp://127.0.0.1:18781/Internal",
                    EndPointAddressList = new List<string>(),
                    BindingMode = BindingCreator.BindingMode.Tcp,
                    ErrorAct = e => error = e,
                })
                using (var mgr = new ConnectionManager())
                {
                    // Started first, so the internal endpoint is already listening when the
                    // manager connects to it.
                    internalHost.Run();
                    // Set before the external host starts, and cleared in finally so no later test
                    // finds this manager in the static holder.
                    ConnectionManagerHolder.Instance = mgr;
                    try
                    {
                        mgr.ConnectToInternalDeviceControl("net.tcp://127.0.0.1:18781/Internal", e => error = e);
                        // 18781 carries the internal link and 18782 the scheduler-facing host;
                        // both ports must be free on the machine running the tests.
                        mgr.RunExternalDeviceControlHost("net.tcp://127.0.0.1:18782/SiLA", e => error = e);
                        using (var scheduler = new ServiceProxyManager<ICommandService>
                        {
                            Address = "net.tcp://127.0.0.1:18782/SiLA",
                            BindingMode = BindingCreator.BindingMode.Tcp,
                            ErrorAct = e => error = e,
                        })
                        {
                            scheduler.Connect();
                            Assert.Null(error);

                            // Initialize is forwarded with its arguments, and the internal
                            // service's return code 1 comes back to the scheduler.
                            SiLAReturnValue result = scheduler.ServiceProxy.Initialize(7, "lock-A");
                            Assert.Equal(1, result.returnCode);
                            Assert.Equal("Initialize 7 lock-A", RecordingInternalService.LastCall);

                            // A URI the controller refuses comes back unchanged, before the bridge
                            // tries to reach the scheduler's event receiver.
                            result = scheduler.ServiceProxy.LockDevice(8, "lock-B", "PT1M", "http://127.0.0.1:1/refused", "pms");
                            Assert.Equal(RecordingInternalService.RefusedCode, result.returnCode);
                            // CheckURI is the last recorded call, so LockDevice itself never
                            // reached the internal service.
                            Assert.Equal("CheckURI http://127.0.0.1:1/refused", RecordingInternalService.LastCall);
                            scheduler.AbortServiceProxy();
                        }
                        mgr.Abort();
                    }
                    finally
                    {
                        // The manager's Dispose leaves the external command host to its owner.
                        mgr.ExternalDeviceControlHost?.Dispose();
                        // The holder is static and shared with every other test; clearing it keeps
                        // this manager from leaking into them.
                        ConnectionManagerHolder.Instance = null;
                    }
                }
            });
        }

        // Stands in for the instrument program's internal robot service: records the last call.
        public class RecordingInternalService : IInternalCommandService
        {
            /// <summary>
            /// Only CheckURI returns this, so the test can tell a refused result from the 1 that a
            /// forwarded call gets.
            /// </summary>
            public const int RefusedCode = 1004;
            /// <summary>
            /// Static because the host creates the service instances itself, so the test has no
            /// instance to read from. Tests running at the same time over this class would
            /// overwrite it.
            /// </summary>
            public static string LastCall;

            private static SiLAReturnValue Record(string call, int code = 1)
            {
                LastCall = call;
                // The tests read only returnCode and LastCall; the other fields are just filled
                // in.
                return new SiLAReturnValue { returnCode = code, message = string.Empty, duration = "PT0S", deviceClass = 4 };
            }

            public SiLAReturnValue Initialize(int requestID, string lockID) { return Record("Initialize " + requestID + " " + lockID); }
            /// <summary>
            /// Every URI is refused, so a forwarded command that checks its URI stops here.
            /// </summary>
            public SiLAReturnValue CheckURI(string uri) { return Record("CheckURI " + uri, RefusedCode); }
            public bool KeepAlive() { return true; }

            public SiLAReturnValue Abort(int requestID, string lockID) { return Record("Abort"); }
            public SiLAReturnValue DoContinue(int requestID, string lockID) { return Record("DoContinue"); }
            public SiLAReturnValue GetDeviceIdentification(int requestID, out SiLA_DeviceIdentification deviceDescription) { deviceDescription = default(SiLA_DeviceIdentification); return Record("GetDeviceIdentification"); }
            public SiLAReturnValue GetStatus(int requestID, out string deviceId, out State state, out CommandDescription[] subStates, out bool locked, out string PMSId, out DateTime currentTime)
            {
                // Out parameters must be assigned before returning; the values are placeholders
                // that no test reads.
                deviceId = null; state = default(State); subStates = null; locked = false; PMSId = null; currentTime = DateTime.Now;
                return Record("GetStatus");
            }
            public SiLAReturnValue LockDevice(int requestID, string lockID, string lockTimeout, string eventReceiverURI, string PMSId) { return Record("LockDevice"); }
            public SiLAReturnValue Pause(int requestID, string lockID) { return Record("Pause"); }
            public SiLAReturnValue Reset(int requestID, string lockID, string deviceId, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode) { return Record("Reset"); }
            public SiLAReturnValue UnlockDevice(int requestID, string lockID) { return Record("UnlockDevice"); }
            public SiLAReturnValue CloseDoor(int requestID, string lockID) { return Record("CloseDoor"); }
            public SiLAReturnValue ExecuteMethod(int requestID, string lockID, string methodName, int? priority) { return Record("ExecuteMethod"); }
            public SiLAReturnValue GetParameters(int requestID, string lockID) { return Record("GetParameters"); }
            public SiLAReturnValue OpenDoor(int requestID, string lockID) { return Record("OpenDoor"); }
            public SiLAReturnValue PrepareForInput(int requestID, string lockID, int? position) { return Record("PrepareForInput"); }
            public SiLAReturnValue PrepareForOutput(int requestID, string lockID, int? position) { return Record("PrepareForOutput"); }
            public SiLAReturnValue SetParameters(int requestID, string lockID, string paramsXML) { return Record("SetParameters"); }
            public SiLAReturnValue RestartSoftware() { return Record("RestartSoftware"); }
            public SiLAReturnValue InternalLockDevice(int requestID, string lockID, string lockTimeout, string internalAddr, string eventReceiverURI, string PMSId) { return Record("InternalLockDevice"); }
            public SiLAReturnValue InternalReset(int requestID, string lockID, string deviceId, string internalAddr, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode) { return Record("InternalReset"); }
            public SiLAReturnValue ServiceCanExecute(ref bool canexecute) { return Record("ServiceCanExecute"); }
            public SiLAReturnValue ApplicationExit() { return Record("ApplicationExit"); }
            public SiLAReturnValue GetExternalControlArguments(ref string args) { return Record("GetExternalControlArguments"); }
        }
    }
}
