/*
 * Ends an autofocus run by stopping the autofocus light: when autofocus execution is enabled, Exec
 * closes the autofocus unit's shutter if the unit can control it, and otherwise turns the
 * autofocus laser off, then runs the base action.
 */
using System;
using System.Net.Sockets;
using Welbetor.LS.ICM.MFCApi;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceManager.Exceptions;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemAutoFocusPostprocess : ActionItem
    {
        #region Properties

        private IZMotor deviceZMotor;
        public IZMotor DeviceZMotor
        {
            get { return deviceZMotor; }
            set { deviceZMotor = value; }
        }

        private IAF deviceAF;
        public IAF DeviceAF
        {
            get { return deviceAF; }
            set { deviceAF = value; }
        }

        /// <summary>
        /// When false, Exec leaves the shutter and the laser as they are and only runs the base
        /// action.
        /// </summary>
        public Boolean IsAFExecEnabled { get; set; }

        #endregion

        #region Execution Methods

        public override ExecResult Exec(int index)
        {
            return this.Exec();
        }

        public override ExecResult Exec()
        {
            if (this.IsAFExecEnabled)
            {
                // AF後にShutter close/Laser off
                IAF af = this.DeviceAF;
                // Closing the shutter is preferred and cutting laser power is only the fallback,
                // so on a unit with shutter control the laser is left on after this step.
                if (af.CanShutterCloseControl)
                {
                    af.SHUTTER = 0;
                }
                else
                {
                    af.IsAFLDLaserPowerON = false; // ShutterがないAF機能追加品も対応させるための処理
                }
            }

            return base.Exec();
        }

        #endregion
    }
}
