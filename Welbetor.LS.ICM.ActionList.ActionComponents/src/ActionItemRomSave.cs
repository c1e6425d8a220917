/*
 * Asks the device utility to save its memory and then returns the base result; any exception from
 * the save is rethrown to the caller, so a failed save stops this step.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemRomSave : ActionItem
    {
        private IUtility deviceUtility;

        /// <summary>
        /// Gets or sets the DeviceUtility property.
        /// </summary>
        public IUtility DeviceUtility
        {
            get
            {
                return this.deviceUtility;
            }

            set
            {
                this.deviceUtility = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionItemRomSave()
        {
        }

        /// <summary>
        /// Executeing
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>ExecResult</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                // DeviceUtility must be set; the index is not used.
                this.DeviceUtility.SaveMemory();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return base.Exec();
        }
    }
}
