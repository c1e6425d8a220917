/*
 * Describes a device for identification: its WSDL, interface and class versions, manufacturer,
 * name, serial and firmware.
 */
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    public struct SiLA_DeviceIdentification
    {
        public string Wsdl;
        public string SiLAInterfaceVersion;
        public int SiLADeviceClass;
        public string SiLADeviceClassVersion;
        /// <summary>
        /// Zero or more sub-device class numbers.
        /// </summary>
        public int[] SiLASubDeviceClass;
        public string DeviceManufacturer;
        public string DeviceName;
        public string DeviceSerialNumber;
        public string DeviceFirmwareVersion;
    }
}
