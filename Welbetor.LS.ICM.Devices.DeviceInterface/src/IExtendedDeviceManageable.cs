using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// 拡張デバイス(CQV)とシステム状態を取得できるデバイス管理クラス (implemented by the device managers)
    /// </summary>
    public interface IExtendedDeviceManageable
    {
        /// <summary>
        /// Every member is get-only. Callers reach each extended device through these properties
        /// but cannot replace one through this interface.
        /// </summary>
        IFilterWheelExtended DeviceFWExtended { get; }

        IRevolver DeviceMSRevolverExtended { get; }

        ICSUDiskRefuge DeviceDiskRefuge { get; }

        ISampleLifter DeviceSampleLifter { get; }

        IStageX DeviceMtStageX { get; }

        IStageY DeviceMtStageY { get; }

        IMicroscope DeviceMtMicroscope { get; }

        ISampleDoor DeviceMtSampleDoor { get; }

        ILensChanger DeviceMtLensChanger { get; }

        IFilterWheelFirst DeviceMtFilterWheelFirst { get; }

        IFilterWheelSecond DeviceMtFilterWheelSecond { get; }

        IWaterSupplySyringe DeviceMtWaterSupplySyringe { get; }

        IDrainageSyringe DeviceMtDrainageSyringe { get; }

        IXYZMotors DeviceXYZMotors { get; }

        ITemperatureContorolBoard DeviceTemperatureControlBoard { get; }

        ITemperatureControlHeater DeviceTemperatureControlHeater { get; }

        ITemperatureContorolSensor DeviceTemperatureContorolSensor { get; }

        ISolenoidValve DeviceSolenoidValve { get; }

        IWaterSupply DeviceWaterSupply { get; }

        ISystemUtilitys DeviceSystemUtility { get; }

        IWaterImmersionLens DeviceWaterImmersionLens { get; }

        /// <summary>
        /// The gas mixer is exposed as IGasMixerExt, which also carries the ISerialDevice members.
        /// </summary>
        IGasMixerExt DeviceGasMixer { get; }
    }
}
