using System;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models.Robot;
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

            var answer = service.GetStatus(1, out var deviceId, out var state, out var subStates, out var locked, out var pmsId, out var time);
            Assert.Equal((int)ReturnCodes.Success, answer.returnCode);
            Assert.Equal(State.Startup, state);
            Assert.Null(subStates);
            Assert.False(locked);
            Assert.NotEqual(DateTime.MinValue, time);

            // Request IDs start at 1: nothing is read from the device for 0.
            answer = service.GetStatus(0, out deviceId, out state, out subStates, out locked, out pmsId, out time);
            Assert.Equal((int)ReturnCodes.INVALID_REQUEST_ID, answer.returnCode);
            Assert.Equal(State.None, state);
            Assert.Equal(DateTime.MinValue, time);
        }
    }
}
