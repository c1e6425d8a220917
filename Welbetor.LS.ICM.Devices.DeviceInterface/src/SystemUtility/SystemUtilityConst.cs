using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceInterface.SystemUtility
{
    /// <summary>
    /// Command names and sensor groups of the system utility board.
    /// </summary>
    public static class SystemUtilityConst
    {
        /// <summary>
        /// Serial number of the machine (set and query).
        /// </summary>
        public const string SACVER = "SACVER";

        /// <summary>
        /// System state query.
        /// </summary>
        public const string SER = "SER";

        /// <summary>
        /// Door and maintenance interlock sensors.
        /// </summary>
        public static readonly DigitalSensorID[] InterlockSensors =
        {
            DigitalSensorID.InterlockDoor1,
            DigitalSensorID.InterlockDoor2,
            DigitalSensorID.InterlockDoor3,
            DigitalSensorID.InterlockMaintenance,
        };

        /// <summary>
        /// Interlock sensors of the older boards, addressed by their number followed by "0".
        /// </summary>
        public static readonly DigitalSensorID[] InterlockLegacySensors = { };
    }
}
