using System.IO;
using System.Runtime.Serialization;
using Welbetor.LS.ICM.IRobotService;
using Xunit;

namespace Welbetor.Tests
{
    public class RobotServiceTypesTests
    {
        /// <summary>
        /// This serializes into memory and then reads back. Position must be reset to 0 before
        /// reading, or ReadObject would start at the end of the stream.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ReturnValueAndIdentificationCrossTheServiceBoundary()
        {
            // The robot service sends these structs over WCF, whose serializer carries their public fields.
            var result = RoundTrip(new SiLAReturnValue { returnCode = 3, message = "Busy", duration = "PT1S", deviceClass = 20 });
            Assert.Equal(3, result.returnCode);
            Assert.Equal("Busy", result.message);
            Assert.Equal("PT1S", result.duration);
            Assert.Equal(20, result.deviceClass);

            // The empty sub-device array must come back empty rather than null. DeviceSerialNumber
            // is left unset and must stay null.
            var identification = RoundTrip(new SiLA_DeviceIdentification
            {
                SiLAInterfaceVersion = "1.2.01",
                SiLADeviceClass = 20,
                SiLASubDeviceClass = new int[0],
                DeviceName = "robot",
            });
            Assert.Equal("1.2.01", identification.SiLAInterfaceVersion);
            Assert.Equal("robot", identification.DeviceName);
            Assert.Empty(identification.SiLASubDeviceClass);
            Assert.Null(identification.DeviceSerialNumber);
        }
    }
}
