/*
 * Declares the contracts a device manager implements. IDeviceManageable gathers, for one
 * microscope, the device component instances, the view-model objects, and setup methods. These
 * create the devices on a given RemoteDeviceSerial, connect and list other serial devices, and
 * initialize models from an EquipmentConfiguration. IHandlingDeviceManageable adds to
 * IHandlingDeviceFunctions only the RemoteDevice and a CreateDeviceObjects that takes a
 * connection.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
  /// <summary>
  /// 顕微鏡1台につき必要になるコンポーネントをまとめたもの。
  /// 取扱ロボットに特有の機能のうち、IDevice系のインタフェースにまとめられないものはここに定義する。
  /// </summary>
  public interface IDeviceManageable
  {
    #region Access for the DeviceController

    #region Component Instances

    DeviceXXX DeviceXXX { get; }

    RemoteDeviceSerial RemoteDevice { get; }

    IFilterWheel DeviceFW { get; }

    IStage DeviceStage { get; }

    IZMotor DeviceZMotor { get; }

    ICSU DeviceCSU { get; }

    IBeam DeviceBeam { get; }

    IBrightField DeviceBF { get; }

    IMSRevolver DeviceMSRevolver { get; }

    ICoverDoor DeviceCoverDoor { get; }

    IStageIncubator DeviceStageIncubator { get; }

    ITemperature DeviceTemperatureControl { get; }

    ITemperature2 DeviceTemperatureControl2 { get; }

    ITopStageHeater DeviceTopTopStageHeater { get; }

    IUtility DeviceUtility { get; }

    IUtilityBox DeviceUtilityBox { get; }

    ILaserPowerMonitor DeviceLaserPowerMonitor { get; }

    IAF DeviceAF { get; }

    IAttachment DeviceAttachment { get; }

    ISampleLoadable DeviceSampleLoader { get; }

    IChakerBoard DeviceChakerBoard { get; }

    #endregion

    #region ViewModels

    FilterWheelModel FilterWheelModel { get; }

    SelectedChannelModel SelectedChannelModel { get; }

    StageModel StageModel { get; }

    ZMotorModel ZMotorModel { get; }

    PinholeDiskModel PinholeDiskModel { get; }

    BeamModel BeamModel { get; }

    MSRevolverModel MSRevolverModel { get; }

    #endregion

    void CreateDeviceObjects(RemoteDeviceSerial remote, bool isDefaultDummyDevice);

    void ConnectOtherDevice();

    IEnumerable<ISerialDevice> GetOtherDevices();

    void InitDeviceModelObjects(EquipmentConfiguration eqConf);

    string GetParameterFromDeviceXXX(int ch, string command);
    /// <summary>
    /// Unlike InitDeviceModelObjects, stage initialization also takes the auto-focus retry settings
    /// alongside the configuration.
    /// </summary>
    void InitDeviceModelStage(EquipmentConfiguration eqConf, AutoFocusRetryParameter autoFocusRetry);

    int DefaultCommandTimeOutMs { get; }

    #endregion
  }

  /// <summary>
  /// Handling系デバイスの必要機能が定義されているインターフェース
  /// </summary>
  public interface IHandlingDeviceManageable : IHandlingDeviceFunctions
  {

    RemoteDeviceSerial RemoteDevice { get; }
    /// <summary>
    /// Unlike IDeviceManageable.CreateDeviceObjects, this takes no dummy-device flag, only the
    /// connection.
    /// </summary>
    void CreateDeviceObjects(RemoteDeviceSerial remote);
  }
}
