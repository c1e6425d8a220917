/*
 * Drives two checker-board jigs, one on the incubator side and one on the sample side, each
 * through its own RemoteDeviceSerial built from the current JigParameters. Every ICheckerBoard
 * command method first points the inherited Remote at the side named by its CheckerBoardType and
 * only then builds and sends a command string, so Remote is shared state set by the most recent
 * call. ReConnectSerialDevice swaps one side for a connection on a new port and probes it. If
 * anything fails, it restores and reopens the old connection.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
  public class DeviceCheckerBoard : MiscDeviceBase, ICheckerBoard
  {
    protected override string DeviceID { get { return "CB_"; } }

    protected override int ResultIndex { get { return 1; } }

    protected override int ParameterIndex { get { return 2; } }

    protected override int AdditoinalParamIndex { get { return 3; } }

    public RemoteDeviceSerial IncubatorSide { get; private set; }

    public RemoteDeviceSerial SampleSide { get; private set; }

    /// <summary>
    /// Jigの設定パラメータ。
    /// </summary>
    public JigParameters JigParam { get; private set; } = JigParameters.GetCurrentInstance();

    public DeviceCheckerBoard()
    {
      // When the dummy flag is set, the emulated jig port name replaces the configured COM port,
      // while the baud rate comes from JigParam either way. No read timeout is set here, unlike
      // the reconnect path.
      IncubatorSide = new RemoteDeviceSerial(JigParam.IncDummyDevice ? TestSiteEmulatedSerialPort.SS2K_JigName : JigParam.IncComPort, JigParam.IncBaudRate);
      IncubatorSide.SerialClient.Peer = "Inc.Jig";
      SampleSide = new RemoteDeviceSerial(JigParam.SampleDummyDevice ? TestSiteEmulatedSerialPort.SS2K_JigName : JigParam.SampleComPort, JigParam.SampleBaudRate);
      SampleSide.SerialClient.Peer = "Sample.Jig";
    }

    #region ICheckerBoard
    /// <summary>
    /// Pick up a measurement value.
    /// </summary>
    public float GetCO2(CheckerBoardType boardType)
    {
      // Switching first makes Remote refer to the requested side before the command is built and
      // sent.
      SwitchRemoteDevice(boardType);
      var s = CombineGetCommandStr("CO2", ch);
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Pick up a measurement value.
    /// </summary>
    public float GetO2(CheckerBoardType boardType)
    {
      SwitchRemoteDevice(boardType);
      var s = CombineGetCommandStr("O2", ch);
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Pick up a measurement value.
    /// </summary>
    public float GetRelativeHumidity(CheckerBoardType boardType)
    {
      SwitchRemoteDevice(boardType);
      var s = CombineGetCommandStr("RH", ch);
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Pick up a measurement value.
    /// </summary>
    public float GetTemperature(CheckerBoardType boardType)
    {
      SwitchRemoteDevice(boardType);
      var s = CombineGetCommandStr("TEMP", ch);
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Pick up a measurement value.
    /// </summary>
    /// <param name="ch">Ch1-5</param>
    public float GetTestPointTemperature(CheckerBoardType boardType, int ch)
    {
      SwitchRemoteDevice(boardType);
      // The range check comes after the switch, so a rejected channel still leaves Remote on the
      // requested side. Example: ch = 6 fails 6 > 5 and throws IndexOutOfRangeException with a
      // message formatted from 6, 1 and 5, while 1 through 5 pass.
      int minVal = 1, maxVal = 5;
      if (ch < minVal || ch > maxVal)
        throw new IndexOutOfRangeException(
          string.Format(LocalizeResource.Properties.Resources.EXEC_SS2kD3_Ch, ch, minVal, maxVal));
      var s = CombineGetCommandStr("TP", ch);
      return GetParameterFloat(s);
    }

    /// <summary>
    /// Reset
    /// </summary>
    public void Reset(CheckerBoardType boardType)
    {
      SwitchRemoteDevice(boardType);
      var s = CombineGetCommandStr("RESET", ch);
      SetParameter(s);
    }

    private void SwitchRemoteDevice(CheckerBoardType boardType)
    {
      // Only Incubator selects IncubatorSide; every other CheckerBoardType value, such as
      // SampleRack, selects SampleSide.
      Remote = (boardType == CheckerBoardType.Incubator) ? IncubatorSide : SampleSide;
    }


    /// <summary>
    /// 指定のターゲットのIncubator/Sampleのシリアルポート変数(名前)を返却する
    /// </summary>
    /// <param name="boardType">Sample or Inc</param>
    public string GetComPortName(CheckerBoardType boardType)
    {
      SwitchRemoteDevice(boardType);
      // With the dummy flag set the result is the literal "Dummy" rather than the emulated port
      // name. The call above also re-points Remote as a side effect.
      if (boardType == CheckerBoardType.Incubator) return JigParam.IncDummyDevice ? "Dummy" : Remote.PortName;
      return JigParam.SampleDummyDevice ? "Dummy" : Remote.PortName;
    }

    /// <summary>
    /// IncubatorのSerialDeviceのオブジェクトを返却する
    /// </summary>
    /// <returns>SerialDevice</returns>
    public object GetIncSideSerialDevice() => IncubatorSide;

    /// <summary>
    /// SampleのSerialDeviceのオブジェクトを返却する
    /// </summary>
    /// <returns>SerialDevice</returns>
    public object GetSampleSideSerialDevice() => SampleSide;

    /// <summary>
    /// SerialPortの再接続処理を行う
    /// </summary>
    /// <param name="boardType">Sample or Inc</param>
    /// <param name="portName">新たなIncubatorのSerialPort名称</param>
    public void ReConnectSerialDevice(CheckerBoardType boardType, string portName)
    {
      if (boardType == CheckerBoardType.Incubator)
      {
        // The old connection is kept so it can be restored, and it is closed first so its port is
        // released before the replacement opens one, which matters when portName names the same
        // port.
        var backup = IncubatorSide;
        IncubatorSide.Close();
        try
        {
          IncubatorSide = new RemoteDeviceSerial(portName, JigParam.IncBaudRate);
          IncubatorSide.SerialClient.Peer = "Inc.Jig";
          // The timeout is set before the probe so the probe's read uses it. Any exception from
          // the temperature read rejects the new port.
          IncubatorSide.SerialClient.PropReadTimeout = 100;
          GetTemperature(CheckerBoardType.Incubator);
        }
        catch
        {
          // If the constructor threw, IncubatorSide is still the backup and is not closed twice.
          // Remote may keep referring to the failed replacement until the next command method
          // re-points it.
          if (IncubatorSide != backup) IncubatorSide.Close();
          IncubatorSide = backup;
          IncubatorSide.ReOpen();

          throw;
        }
      }
      else
      {
        // Same sequence as the incubator branch, with the sample baud rate and a SampleRack probe.
        var backup = SampleSide;
        SampleSide.Close();
        try
        {
          SampleSide = new RemoteDeviceSerial(portName, JigParam.SampleBaudRate);
          SampleSide.SerialClient.Peer = "Sample.Jig";
          SampleSide.SerialClient.PropReadTimeout = 100;
          GetTemperature(CheckerBoardType.SampleRack);
        }
        catch
        {
          if (SampleSide != backup) SampleSide.Close();
          SampleSide = backup;
          SampleSide.ReOpen();

          throw;
        }
      }
    }

    #endregion
  }
}
