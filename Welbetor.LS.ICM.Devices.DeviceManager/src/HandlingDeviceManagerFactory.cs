/*
 * Picks the handling-device manager for an equipment provider. It returns an SS2kDeviceManager
 * when the provider's handling machine type passes IsSS2000, and null for any other type, so
 * callers must check the result.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// HandlingDeviceManagerを生成するクラス
    /// </summary>
    public class HandlingDeviceManagerFactory
    {
        public static IHandlingDeviceManageable Create(Welbetor.LS.ICM.Model.Models.EquipmentProvider provider)
        {
            IHandlingDeviceManageable devices = null;

            if (provider.HandlingMachineType.IsSS2000())
            {
                devices = new SS2kDeviceManager();
            }
            return devices;
        }
    }
}
