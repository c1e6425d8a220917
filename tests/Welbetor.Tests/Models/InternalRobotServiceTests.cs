using System;
using System.Collections.Generic;
using System.Threading;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Util.Service;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>The instrument program's internal robot service (044), which the robot bridge (020) forwards to.</summary>
    public class InternalRobotServiceTests
    {
        [Fact]
        public void GetStatus_AnswersTheDeviceState_AndNoStateForAnInvalidRequestID()
        {
            // The device as the program powers it on, here with the simulator as its slave.
            SilaDeviceProvider.PowerOnReset(true);
            var service = new SilaInternalDeviceService();

            // Request ID 1 is valid, so the state is read from the device and the time is set.
            var answer = service.GetStatus(1, out var deviceId, out var state, out var subStates, out var locked, out var pmsId, out var time);
            Assert.Equal((int)ReturnCodes.Success, answer.returnCode);
            Assert.Equal(State.Startup, state);
            Assert.Null(subStates);
            Assert.False(locked);
            Assert.NotEqual(DateTime.MinValue, time);

            // Request IDs start at 1: nothing is read from the device for 0.
            answer = service.GetStatus(0, out deviceId, out state, out subStates, out locked, out pmsId, out time);
            // For an invalid ID the out values stay as if nothing had been read: no state and
            // DateTime.MinValue.
            Assert.Equal((int)ReturnCodes.INVALID_REQUEST_ID, answer.returnCode);
            Assert.Equal(State.None, state);
            Assert.Equal(DateTime.MinValue, time);
        }

        [Fact]
        public void ServiceCanExecute_AnswersSuccessWithTheSlavesAnswer()
        {
            // The simulator slave can always execute; the call ends without error.
            SilaDeviceProvider.PowerOnReset(true);
            bool canExecute = false;
            // canExecute starts false, so a true result can only come from the service.
            var answer = new SilaInternalDeviceService().ServiceCanExecute(ref canExecute);
            Assert.Equal((int)ReturnCodes.Success, answer.returnCode);
            Assert.True(canExecute);
        }

        [Fact]
        public void Reset_MakesTheEventClientWithTheBindingItsAddressNames()
        {
            // The ExternalController hands its net.pipe event host, a scheduler its http receiver.
            foreach (var receiver in new[] { Tuple.Create("net.pipe://localhost/receiver", BindingCreator.BindingMode.NetNamedPipe), Tuple.Create("http://127.0.0.1:1/receiver", BindingCreator.BindingMode.BasicHttp) })
            {
                // Each binding is tried on a freshly reset device.
                SilaDeviceProvider.PowerOnReset(true);
                var device = SilaDeviceProvider.GetDevice();
                new SilaInternalDeviceService().Reset(1, null, "device", receiver.Item1, "pms", "PT1M", true);
                // The event client is made after Reset returns, so the test waits up to 10 s;
                // SpinUntil returns false on timeout, which fails the assert instead of hanging.
                Assert.True(SpinWait.SpinUntil(() => device.EventReceiverServiceClient != null, 10000));
                Assert.Equal(receiver.Item2, device.EventReceiverServiceClient.BindingMode);
            }
        }

        [Fact]
        public void ACommandTheDeviceRefuses_SendsItsErrorEventThroughTheEventServiceProxy_AndLeavesBusy()
        {
            GrabberServiceLinkTests.OnOwnThread(() =>
            {
                // The scheduler host must already be listening on this fixed port before Reset
                // gives the device this address.
                const string address = "net.tcp://127.0.0.1:18783/Receiver";
                using (var scheduler = new ServiceHostManager<SchedulerEventReceiver, IEventServiceV2> { BaseAddress = address, EndPointAddressList = new List<string>(), BindingMode = BindingCreator.BindingMode.Tcp })
                {
                    scheduler.Run();
                    SilaDeviceProvider.PowerOnReset(true);
                    var device = SilaDeviceProvider.GetDevice();
                    var service = new SilaInternalDeviceService();
                    // A command ends when its task has cleared the running flag, just after the state.
                    Func<State, bool> reached = state => SpinWait.SpinUntil(() => device.GetStatus() == state && !device.IsMandatoryCommandRunning, 10000);
                    // Reset and then Initialize bring the device to Idle, the state in which a
                    // command can be tried. Each call gets a new request ID.
                    service.Reset(1, null, "device", address, "pms", "PT1M", true);
                    Assert.True(reached(State.Standby));
                    service.Initialize(2, null);
                    Assert.True(reached(State.Idle));

                    // The simulator refuses every device command.
                    SchedulerEventReceiver.Errors.Clear();
                    service.OpenDoor(3, null);
                    Assert.True(reached(State.InError));
                    // The entry is the request ID followed by the name of the return code.
                    Assert.Equal("3 NotDefineHandled", SchedulerEventReceiver.Errors[0]);
                }
            });
        }

        // Stands in for the scheduler's event receiver: answers every event and records the errors.
        public class SchedulerEventReceiver : IEventServiceV2
        {
            /// <summary>
            /// Static, because the host builds the receiver objects itself and the test holds none
            /// of them.
            /// </summary>
            public static readonly List<string> Errors = new List<string>();
            /// <summary>
            /// Success with a zero duration, written as the ISO 8601 duration "PT0S".
            /// </summary>
            private static SiLAReturnValue Done() { return new SiLAReturnValue { returnCode = (int)ReturnCodes.Success, message = string.Empty, duration = "PT0S" }; }

            public SiLAReturnValue DataEvent(int requestID, string datavalue) { return Done(); }
            public SiLAReturnValue StatusEvent(string deviceID, SiLAReturnValue returnValue, string eventDescription) { return Done(); }
            public SiLAReturnValue ResponseEvent(int requestID, SiLAReturnValue returnValue, string responseData) { return Done(); }
            public SiLAReturnValue ErrorEvent(int requestID, SiLAReturnValue returnValue, ref string continuationTask)
            {
                // Events can arrive on service threads, so each add is locked.
                lock (Errors) Errors.Add(requestID + " " + (ReturnCodes)returnValue.returnCode);
                return Done();
            }
        }
    }
}
