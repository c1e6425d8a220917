/*
 * Carries a temperature device, an equipment configuration and a ROM mode selecting objective lens
 * or stage incubator as settable properties. Its Exec returns the base action item result
 * directly.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Models.ModelData.Schema;


namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemTemperatureRomSet :
        ActionItem
    {
        /// <summary>
        /// Mode defaults to ObjectiveLens, the first member, until it is set.
        /// </summary>
        public enum RomMode
        {
            ObjectiveLens,
            StageIncubator,
        }
        ITemperature deviceTemperature;
        EquipmentConfiguration equipmentConfiguration;
        RomMode mode;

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

        public EquipmentConfiguration EquipmentConfiguration
        {
            get
            {
                return this.equipmentConfiguration;
            }
            set
            {
                this.equipmentConfiguration = value;
            }
        }

        public RomMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
            }
        }

        public ActionItemTemperatureRomSet() : base()
        {

        }
        /// <summary>
        /// The index argument is not passed on; the parameterless base Exec supplies the result,
        /// and none of the properties above are read here.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            return base.Exec();
        }
    }
}
