/*
 * Chooses a device manager by the provider's machine type: CV1000 gets DeviceManager, CQ gets
 * DeviceCQVManager carrying the provider's configuration, and every other type gets
 * DeviceICMManager. For ICM, an SS2000 handling machine also gets its emulated port name, table
 * type, stub choice and ReturnParam1 set on the new manager before it is returned.
 */
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceManagerFactory
    {
        /// <summary>装置管理クラスを生成します。</summary>
        /// <param name="provider">EquipmetProviderへのアクッセサ</param>
        /// <returns>装置管理クラスのインスタンス</returns>
        public static IDeviceManageable Create(EquipmentProvider provider)
        {
            IDeviceManageable retval = null;


            // Create reads provider.MachineType directly, so it needs a non-null provider, even
            // though the helper methods accept null.
            if (provider.MachineType == EMachineType.CV1000)
            {
                retval = CreateCV1000();
            }
            else if (provider.MachineType == EMachineType.CQ)
            {
                retval = CreateCQV(provider);
            }
            else
            {
                // Any machine type other than CV1000 and CQ ends up here.
                retval = CreateICM(provider);
            }
            return retval;
        }
        /// <summary>[ICMが引数providerを参照している]生成箇所を何とかするまでの暫定措置</summary>
        protected static IDeviceManageable CreateICM(EquipmentProvider provider = null)
        {
            // With a null provider or a non-SS2000 machine, the manager keeps its own defaults.
            var retval = new DeviceICMManager();
            // SS2000 handling machines use the SS2K emulated port name, table type 2 and the
            // second stub.
            if (provider != null && provider.HandlingMachineType.IsSS2000())
            {
                retval.TestSitePortName = Welbetor.LS.ICM.Devices.DevicesCommunication.TestSiteEmulatedSerialPort.SS2K_SpecialPortName;
                retval.ReturnParam1 = 3;
                retval.StageIncubatorTemperatureTableType = 2;
                retval.UseDeviceStub2 = true;


            }
            return retval;
        }
        protected static IDeviceManageable CreateCV1000()
        {
            // CV1000 gets no provider or configuration.
            return new DeviceManager();
        }
        /// <summary>[ICMが引数providerを参照している]生成箇所を何とかするまでの暫定措置</summary>
        protected static IDeviceManageable CreateCQV(EquipmentProvider provider = null)
        {
            // A null provider leaves Equipment null, so the manager behaves as if there is no gas
            // mixer.
            return new DeviceCQVManager()
            {
                Equipment = provider?.Config
            };
        }

    }
}
