/*
 * Holds the current emission filter and raises CurrentEmissionFilterChanged on every assignment,
 * even when the value is unchanged.
 */
using System;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class FilterWheelModel
    {
        private EmissionFilter currentEmissionFilter;
        public EmissionFilter CurrentEmissionFilter { get => currentEmissionFilter; set { currentEmissionFilter = value; CurrentEmissionFilterChanged(this, EventArgs.Empty); } }


        /// <summary>
        /// The empty starting handler lets the setter invoke the event without a null check.
        /// </summary>
        public event EventHandler CurrentEmissionFilterChanged = (sender, arg) =>
        {
        };
    }
}
