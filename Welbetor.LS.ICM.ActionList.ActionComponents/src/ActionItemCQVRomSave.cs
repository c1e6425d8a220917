/*
 * Saves one group of firmware settings to device memory while keeping the live settings unchanged.
 * Exec first snapshots the live heater, laser, stage-centre, lens and stage-speed values into a
 * FirmParameter. It then calls LoadMemory, writes back only the group chosen by Mode, and calls
 * SaveMemory. Finally it restores the whole snapshot. The snapshot must be taken before LoadMemory
 * and restored after SaveMemory, or the stored values would remain live.
 */
using System;
using System.Collections.Generic;
using LocalizeResource;
using typeHane = System.Collections.Generic;
using typeWelbetor = Welbetor.LS.ICM;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
  using FrameWorkService;
  using Model.Models;
  using Models.ModelData;
  using Models.ModelData.Schema;
  using Devices.DeviceInterface;
  using Devices.DevicesCommunication;
  using Devices.DeviceManager;
  using Welbetor.LS.ICM.Model.ViewModels;

  /// <summary>
  /// Saves lens teach positions or laser thresholds to device memory. LoadMemory can overwrite the
  /// live settings, so all other live settings are restored afterwards.
  /// </summary>
  public class ActionItemCQVRomSave : ActionItem
  {
    /// <summary>
    /// レーザーのチャンネル数
    /// </summary>
    private int laserChannelCount = 4;
    /// <summary>
    /// Laser channels 1 through this count are backed up; zero or a negative count leaves the laser
    /// list empty.
    /// </summary>
    public int LaserChannelCount { get { return this.laserChannelCount; } set { this.laserChannelCount = value; } }

    /// <summary>
    /// レンズの位置数
    /// </summary>
    private int lensPosCount = 6;
    /// <summary>
    /// Lens positions 1 through this count are checked for backup; zero or a negative count backs
    /// up no lens offsets.
    /// </summary>
    public int LensPosCount { get { return this.lensPosCount; } set { this.lensPosCount = value; } }
    /// <summary>
    /// 温調が接続されているかどうか
    /// </summary>
    public bool TemperatureControlMounted { get; set; }

    /// <summary>
    /// デバイスのユーティリティ
    /// </summary>
    public IUtility DeviceUtility { get; set; }

    /// <summary>
    /// デバイスの温調
    /// </summary>
    public ITemperatureControlHeater DeviceTemperature { get; set; }

    /// <summary>
    /// ステージは
    /// </summary>
    public IRevolver DeviceMSRevolver { get; set; }

    /// <summary>
    /// ステージ
    /// </summary>
    public IStage DeviceStage { get; set; }

    /// <summary>
    /// ROM書込モード
    /// </summary>
    public ESaveMemoryMode Mode { get; set; }

    public override ExecResult Exec(int index)
    {
      //ここでROMのバックアップをとる
      try
      {
        // The backup must be taken before LoadMemory, which replaces the live values with the
        // stored ones.
        FirmParameter backupParam = this.GetFirmParameter();
        this.DeviceUtility.LoadMemory();

        // Any other Mode value writes nothing between the load and the save, so SaveMemory stores
        // the loaded values unchanged.
        switch (this.Mode)
        {
          case ESaveMemoryMode.LensTeachPosPulse:      // レンズ位置
            //Teachして得た値をROMに戻す。Utilityから
            this.SetLensTeachPos(backupParam);
            break;
          case ESaveMemoryMode.LaserThresh:        // レーザー
            this.SetLaserThresh(backupParam);
            break;
        }

        //ROMに保存
        this.DeviceUtility.SaveMemory();

        //ROM変更前の値に戻す。utilityから
        this.SetFirmParameter(backupParam);
      }
      catch (Exception ex)
      {
        throw ex;
      }

      return base.Exec();
    }
    
    private FirmParameter GetFirmParameter()
    {
      FirmParameter parameter = new FirmParameter();

      // Without temperature control the heater list stays empty, so SetFirmParameter sets no
      // heater at all.
      if (this.TemperatureControlMounted)
      {
        // A heater that fails to read is logged and skipped, so it is simply not restored later.
        foreach (object a in Enum.GetValues(typeof(Devices.DeviceInterface.CQV.AnalogHeaterID)))
        {
          try
          {
            Devices.DeviceInterface.CQV.AnalogHeaterID heaterChannel = (Devices.DeviceInterface.CQV.AnalogHeaterID)a;
            OnOff controlOn = this.DeviceTemperature.GetAutoControl(heaterChannel);
            float setValue = this.DeviceTemperature.GetTargetTemp(heaterChannel);
            // Item1 is the heater channel, Item2 the auto-control state and Item3 the target
            // temperature; SetFirmParameter reads them in this order.
            parameter.TemperatureSettingList.Add(new Tuple<Devices.DeviceInterface.CQV.AnalogHeaterID, OnOff, float>(heaterChannel, controlOn, setValue));
          }
          catch
          {
            Provider.Current.WriteLog(new TraceLog() { Information = string.Format("Invalid Heater : {0} ({1})", a, (int)a) });
          }
        }
      }

      for (int laserChannel = 1; laserChannel <= this.LaserChannelCount; laserChannel++)
      {
        // Each entry is channel, low threshold, high threshold; with the default count of 4 this
        // adds channels 1, 2, 3 and 4.
        Tuple<int, int, int> laserParam = new Tuple<int, int, int>(laserChannel, this.DeviceUtility.GetLaserThreshL(laserChannel), this.DeviceUtility.GetLaserThreshH(laserChannel));
        parameter.LaserParameterList.Add(laserParam);
      }

      // Axis 1 and 2 at index 1 hold the stage centre of observation in X and Y.
      parameter.StageCenterOfObservationX = this.DeviceUtility.GetMotorPosPulse(1, 1);
      parameter.StageCenterOfObservationY = this.DeviceUtility.GetMotorPosPulse(2, 1);

      // Empty and unregistered lens positions are not backed up, so they are not written back
      // either.
      for (int lensPosNum = 1; lensPosNum <= this.LensPosCount; lensPosNum++)
      {
        ObjType lensType = this.DeviceMSRevolver.GetObjType(lensPosNum);
        switch (lensType)
        {
          case ObjType.Nothing:
          case ObjType.Uninitialized:
            continue;
        }
        // Each entry is lens position number, offset X, offset Y and the ObsPlus value, all read
        // from the device utility.
        Tuple<int, int, int, int> lensParam = new Tuple<int, int, int, int>(lensPosNum, this.DeviceUtility.GetObjLensOffsetX(lensPosNum), this.DeviceUtility.GetObjLensOffsetY(lensPosNum), this.DeviceUtility.GetObjLensObsPlus(lensPosNum));
        parameter.LensParameterList.Add(lensParam);
      }

      // Only axis 0's speed is captured, and SetFirmParameter restores that same axis.
      parameter.StageSpeed = this.DeviceStage.GetSpeed(0);

      return parameter;
    }

    /// <summary>
    /// Restores heaters first, then laser thresholds, lens teach positions and stage speed. The
    /// group already written for Mode is written again with the same values, which is harmless.
    /// </summary>
    private void SetFirmParameter(FirmParameter parameter)
    {
      // Each heater is switched off before its target is set, so the new target is in place before
      // control restarts.
      foreach (var heaterData in parameter.TemperatureSettingList)
      {
        //オフにして温度をセット
        this.DeviceTemperature.SetAutoControl(heaterData.Item1, OnOff.OFF);
        this.DeviceTemperature.SetTargetTemp(heaterData.Item1, heaterData.Item3);

        if (heaterData.Item2 != OnOff.OFF)
        {
          //要素データがオンだったらオンにして終わり（もともとデフォルトでオフだから）
          this.DeviceTemperature.SetAutoControl(heaterData.Item1, heaterData.Item2);
        }
      }

      // Both groups are restored whatever the Mode, because LoadMemory replaced the laser and lens
      // values alike.
      this.SetLaserThresh(parameter);
      this.SetLensTeachPos(parameter);

      this.DeviceStage.SetSpeed(0, parameter.StageSpeed);
    }

    private void SetLaserThresh(FirmParameter parameter)
    {
      // An empty list writes nothing, leaving the loaded thresholds in place.
      foreach (var laserData in parameter.LaserParameterList)
      {
        this.DeviceUtility.SetLaserThreshL(laserData.Item1, laserData.Item2);
        this.DeviceUtility.SetLaserThreshH(laserData.Item1, laserData.Item3);
      }
    }

    /// <summary>
    /// The stage centre is always written, even when no lens position was backed up.
    /// </summary>
    private void SetLensTeachPos(FirmParameter parameter)
    {
      this.DeviceUtility.SetMotorPosPulse(1, 1, parameter.StageCenterOfObservationX);
      this.DeviceUtility.SetMotorPosPulse(2, 1, parameter.StageCenterOfObservationY);

      foreach (var lensdata in parameter.LensParameterList)
      {
        this.DeviceUtility.SetObjLensOffsetX(lensdata.Item1, lensdata.Item2);
        this.DeviceUtility.SetObjLensOffsetY(lensdata.Item1, lensdata.Item3);
        this.DeviceUtility.SetObjLensObsPlus(lensdata.Item1, lensdata.Item4);
      }
    }

    /// <summary>
    /// Holds the snapshot. The lists start empty, so restore loops run zero times for anything that
    /// was not read.
    /// </summary>
    private class FirmParameter
    {
      public List<Tuple<Devices.DeviceInterface.CQV.AnalogHeaterID, OnOff, float>> TemperatureSettingList { get; set; } = new List<Tuple<Devices.DeviceInterface.CQV.AnalogHeaterID, OnOff, float>>();
      public List<Tuple<int, int, int>> LaserParameterList { get; set; } = new List<Tuple<int, int, int>>();
      public int StageCenterOfObservationX { get; set; }
      public int StageCenterOfObservationY { get; set; }
      public List<Tuple<int, int, int, int>> LensParameterList { get; set; } = new List<Tuple<int, int, int, int>>();
      public int StageSpeed { get; set; }
    }
  }
}
