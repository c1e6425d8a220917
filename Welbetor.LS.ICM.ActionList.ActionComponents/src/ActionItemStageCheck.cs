/*
 * Unless the utility device reports interlock, raises Z to its change position and then commands
 * the XY stage to the position it already holds, so the motors end up energised without moving.
 * DeviceUtility and DeviceStage must be set before Exec; ZMotor may be left null.
 */
using System;
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemStageCheck :
        ActionItem
    {
        IStage deviceStage;
        IZMotor zMotor;
        public IStage DeviceStage
        {
            get
            {
                return this.deviceStage;
            }
            set
            {
                this.deviceStage = value;
            }
        }

        public IZMotor ZMotor
        {
            get
            {
                return zMotor;
            }
            set
            {
                zMotor = value;
            }
        }

        public IUtility DeviceUtility
        {
            get; set;
        }
        public ActionItemStageCheck() : base()
        {
        }
        public override ExecResult Exec(int index)
        {
            try
            {
                // Only an interlock value of exactly 1 skips the stage work; any other value goes
                // on to the move.
                if (this.DeviceUtility.GetInterlock() == 1)
                {
                    // インターロック中の処理は無し（なにもしない）

                }
                else
                {
                    // GetMove(0) must return at least two entries, X then Y, or the indexing below
                    // throws.
                    List<int> pos = this.DeviceStage.GetMove(0);
                    int curXPos = pos[0];
                    int curYPos = pos[1];

                    // Z goes up before the XY command is sent, and the null-conditional call skips
                    // this step when no Z motor is assigned.
                    this.ZMotor?.SetPos(IZMotor_Pos.Change); // Zは保持位置（CHANGE位置）へあげる
                    this.DeviceStage.SetMove(0, curXPos, curYPos); // XYステージを現在位置へ移動（モータは励起状態になる）
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Both branches, interlocked or not, reach the base result here.
            return base.Exec();
        }
    }
}
