/*
 * Applies the laser enhancement setting to the beam device as a sequence step. Exec sends 1 when
 * DoLaserEnhancement is true and 0 otherwise, lets any device exception propagate, then returns
 * the base Exec result.
 */
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
  using typeHane = System.Collections.Generic;
  using typeWelbetor = Welbetor.LS.ICM;
  using Welbetor.LS.ICM.Devices.DevicesCommunication;
  using Welbetor.LS.ICM.Devices.DeviceInterface;
  using LocalizeResource;
  using Welbetor.LS.ICM.FrameWorkService;

  public class ActionItemICMLaserEnhancement : ActionItem
  {
    /// <summary>
    /// レーザーエンハンスメントの設定
    /// </summary>
    public bool DoLaserEnhancement { get; set; }

    /// <summary>
    /// レーザーコントロール
    /// </summary>
    private IBeam deviceBeam;
    /// <summary>
    /// DeviceBeam must be set before Exec runs.
    /// </summary>
    public IBeam DeviceBeam { get { return this.deviceBeam; } set { this.deviceBeam = value; } }

    public override ExecResult Exec(int index)
    {
      try
      {
        int val = (this.DoLaserEnhancement == true) ? 1 : 0;
        this.DeviceBeam.SetLaserEnhancement(val);
      }
      catch (Exception ex)
      {
        throw ex;
      }

      return base.Exec();
    }
  }
}
