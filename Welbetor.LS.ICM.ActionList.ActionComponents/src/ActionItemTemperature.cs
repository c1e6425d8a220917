/*
 * Turns temperature control on or off on the assigned temperature device according to IsStart,
 * then completes as a normal action item. A separate static helper sets a top stage heater to
 * position 1 and needs no instance of this class.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Models.ModelData.Schema;

using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

using System;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemTemperature :
        ActionItem
    {
        bool isStart; // true:ON, false:OFF
        public bool IsStart
        {
            get
            {
                return this.isStart;
            }
            set
            {
                this.isStart = value;
            }
        }

        ITemperature deviceTemperature;

        public ITemperature DeviceTemperature
        {
            get
            {
                return this.deviceTemperature;
            }
            set
            {
                this.deviceTemperature = value;
            }
        }

        /// <summary>
        /// Uses nothing from this item's state; the caller supplies the device, and the position
        /// passed is always 1.
        /// </summary>
        public static void InitializeTopStageHeaterPosition(ITopStageHeater device)
        {
            device.SetPos(1);
        }

        public ActionItemTemperature() : base()
        {

        }
        public override ExecResult Exec(int index)
        {
            try
            {
                // IsStart defaults to false, so an item whose flag is never set stops temperature
                // control rather than starting it.
                if (this.isStart)
                {
                    // DeviceTemperature must be assigned first; a null device throws here.
                    this.deviceTemperature.StartTemperatureControl();
                }
                else
                {
                    this.deviceTemperature.StopTemperatureControl();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return base.Exec();
        }
    }
}
