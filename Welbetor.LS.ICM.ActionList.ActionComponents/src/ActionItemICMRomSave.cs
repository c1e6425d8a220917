/*
 * Writes one group of device settings to the controller's ROM and then puts the running settings
 * back as they were. Exec first snapshots heater PID states (when temperature control is mounted),
 * stage speed, laser thresholds, two motor origin pulses and per-position objective lens offsets.
 * It then calls LoadMemory, writes back the snapshot of the group chosen by Mode, and calls
 * SaveMemory. Finally it restores the PID states, the stage speed, and both the laser and lens
 * snapshots. DeviceUtility and DeviceStage must be set, and DeviceTemperature must also be set
 * when TemperatureControlMounted is true.
 */
using System;
using System.Collections.Generic;
using LocalizeResource;
using typeHane = System.Collections.Generic;
using typeWelbetor = Welbetor.LS.ICM;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
  using Devices.DeviceInterface.ICM;
  using FrameWorkService;
  using Model.Models;
  using Model.Models.ECParam;
  using Models.ModelData;
  using Models.ModelData.Schema;
  using Devices.DeviceInterface;
  using Devices.DevicesCommunication;
  using Devices.DeviceManager;
  using Welbetor.LS.ICM.Model.ViewModels;

  /// <summary>
  /// ICMの温調ROM保存
  /// </summary>
  public class ActionItemICMRomSave : ActionItem
  {
    /// <summary>
    /// PID温調制御器の数
    /// </summary>
    private int pidCountrolerCount = 6;
    /// <summary>
    /// The PID, laser channel and lens position counts default to 6, 4 and 6, and each sets the
    /// upper bound of a 1-based, inclusive loop in Exec.
    /// </summary>
    public int PidCountrolerCount { get { return this.pidCountrolerCount; } set { this.pidCountrolerCount = value; } }

    /// <summary>
    /// レーザーのチャンネル数
    /// </summary>
    private int laserChannelCount = 4;
    public int LaserChannelCount { get { return this.laserChannelCount; } set { this.laserChannelCount = value; } }

    /// <summary>
    /// レンズの位置数
    /// </summary>
    private int lensPosCount = 6;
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
    public ITemperature2 DeviceTemperature { get; set; }

    /// <summary>
    /// ステージは
    /// </summary>
    public IStage DeviceStage { get; set; }

    /// <summary>
    /// ROM書込モード
    /// </summary>
    public ESaveMemoryMode Mode { get; set; }

    /// <summary>
    /// Exec
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override ExecResult Exec(int index)
    {
      //ここでROMのバックアップをとる
      try
      {
        #region GetBackUp

        var pidList = new List<PIDController>();
        if (this.TemperatureControlMounted)
        {
          for (int ch = 1; ch <= this.PidCountrolerCount; ch++)
          {
            var hPIDController = new PIDController()
            {
              DeviceType = EPIDControlDeviceType.HeaterControl,
              Ch = ch,
              ControlOn = this.DeviceTemperature.GetSSRControlOn(ch),
              TargetTemperature_degree = (decimal)this.DeviceTemperature.GetSSRTargetTemperature(ch)
            };

            pidList.Add(hPIDController);
          }
        }

        int stageSpeed = this.DeviceStage.GetSpeed(0);

        var laserList = new List<Tuple<int, int, int>>();
        for (int laserCh = 1; laserCh <= this.LaserChannelCount; laserCh++)
        {
          // Each tuple is (channel, low threshold, high threshold); with the default count, four
          // tuples are stored for channels 1 to 4.
          var laserParam = new Tuple<int, int, int>(laserCh, this.DeviceUtility.GetLaserThreshL(laserCh), this.DeviceUtility.GetLaserThreshH(laserCh));
          laserList.Add(laserParam);
        }

        // The two motor origin pulses are read here and later written back with the same first two
        // arguments.
        int originX = this.DeviceUtility.GetMotorPosPulse(1, 1);
        int originY = this.DeviceUtility.GetMotorPosPulse(2, 1);

        var teachPosList = new List<Tuple<int, int, int, int>>();

        for (int lensPosNum = 1; lensPosNum <= this.LensPosCount; lensPosNum++)
        {
          // Each tuple is (lens position, X offset, Y offset, ObsPlus value) as read from the
          // device.
          var tPosParam = new Tuple<int, int, int, int>(lensPosNum, this.DeviceUtility.GetObjLensOffsetX(lensPosNum), this.DeviceUtility.GetObjLensOffsetY(lensPosNum), this.DeviceUtility.GetObjLensObsPlus(lensPosNum));
          teachPosList.Add(tPosParam);
        }
        #endregion

        #region Getv

        // Both lambdas only replay the snapshots taken above and read nothing from the device, so
        // calling them after LoadMemory writes the values that were in effect before it.
        System.Action getLaserSaveFunc = () =>
        {
          foreach (Tuple<int, int, int> lData in laserList)
          {
          this.DeviceUtility.SetLaserThreshL(lData.Item1, lData.Item2);
          this.DeviceUtility.SetLaserThreshH(lData.Item1, lData.Item3);
        }
        };


        System.Action getTeachPosSaveFunc = () =>
        {
            this.DeviceUtility.SetMotorPosPulse(1, 1, originX);
            this.DeviceUtility.SetMotorPosPulse(2, 1, originY);

        foreach (Tuple<int, int, int, int> tposData in teachPosList)
        {
          this.DeviceUtility.SetObjLensOffsetX(tposData.Item1, tposData.Item2);
          this.DeviceUtility.SetObjLensOffsetY(tposData.Item1, tposData.Item3);
          this.DeviceUtility.SetObjLensObsPlus(tposData.Item1, tposData.Item4);
        }
        };

        #endregion


        // The snapshot lists are complete before LoadMemory, so whatever it loads cannot change
        // the values later written back.
        this.DeviceUtility.LoadMemory();

        // Only LensTeachPosPulse and LaserThresh write anything between LoadMemory and SaveMemory;
        // any other Mode saves with no changes made here.
        switch (this.Mode)
        {
          case ESaveMemoryMode.LensTeachPosPulse:      // レンズ位置
            getTeachPosSaveFunc();
            break;
          case ESaveMemoryMode.LaserThresh:        // レーザー
            getLaserSaveFunc();
            break;
        }

        //ROMに保存
        this.DeviceUtility.SaveMemory();

        //ROM変更前の値に戻す
        if (this.TemperatureControlMounted)
        {
          // The saved ControlOn state is applied last, so each channel ends in its earlier on/off
          // state with its earlier target temperature.
          foreach (var pid in pidList)
          {
            //オフにして温度をセット
            this.DeviceTemperature.SetSSRControlOn(pid.Ch, 0);
            this.DeviceTemperature.SetSSRTargetTemperature(pid.Ch, (float)pid.TargetTemperature_degree);

            //温調の状態を元に戻す
            this.DeviceTemperature.SetSSRControlOn(pid.Ch, pid.ControlOn);
          }
        }

        // The stage speed is set back using the same argument 0 that was used to read it.
        this.DeviceStage.SetSpeed(0, stageSpeed);

        // Both snapshots are replayed regardless of Mode, restoring laser thresholds, motor
        // origins and lens offsets after the save.
        getLaserSaveFunc();

        getTeachPosSaveFunc();

      }
      catch (Exception ex)
      {
        throw ex;
      }

      return base.Exec();
    }
  }
}
