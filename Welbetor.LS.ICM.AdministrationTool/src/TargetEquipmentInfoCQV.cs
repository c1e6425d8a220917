/*
 * Sets up target equipment info for a CQV machine. It runs the shared CQ setup from the base
 * class, then replaces the configuration, objective lens, external control and camera sources with
 * CQV ones. Serial communication, gas mixer and emission filter defaults stay CQ.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Models.ModelData.Schema.PM;
using System.Collections.Generic;
using Welbetor.LS.ICM.RS.Device.LightEngine.WPFControlLibrary.Mask;
using Welbetor.LS.ICM.RS.Device.LightEngine.WPFControlLibrary;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class TargetEquipmentInfoCQV : TargetEquipmentInfo
    {
        /// <summary>
        /// Both the machine type and the handling type go to the base as CQ, so the CQV behaviour
        /// comes from the overrides in this class.
        /// </summary>
        public TargetEquipmentInfoCQV() : base(EMachineType.CQ, EHandlingMachineType.CQ)
        {

        }

        /// <summary>
        /// MachineType is set to CQ while the base setup runs, so the base setup fills the CQ
        /// defaults. The emission filters are also taken from CQ.
        /// </summary>
        protected override void InitializeFunctions()
        {
            // Copy CQ
            MachineType = EMachineType.CQ;
            base.InitializeFunctions();
            // Every assignment from here on comes after the base call, so it wins over any value
            // the base set for the same member.
            GetDeafultEmissionFiltersList = EmissionFilterList.GetAllFilterCQ;

            // Copy CQV
            MachineType = EMachineType.CQ;
            GetDefaultConfig = GetDefaultEquipmentConfiguration;
            GetDeafultObjectiveLensList = EquipmentConfiguration.GetAllObjectiveLensesCQV;
            GetDefaultExternalControlSetting = ExternalControlSetting.GenDefaultCQV;
            // Each pair sets a current value and a stored factory delegate, so later code can
            // rebuild a fresh CQ default without this method.
            SerialCommunication = SerialCommunication.GenDefaultCQ();
            GetDefaultSerialCommunication = SerialCommunication.GenDefaultCQ;
            GasMixerParameter = GasMixerParameter.GenDefaultCQ();
            GetDefaultGasMixerParameter = GasMixerParameter.GenDefaultCQ;
        }

        /// <summary>
        /// Only CQV camera ports are offered for this target.
        /// </summary>
        protected override List<CameraPortInformation> GetUsableCameraList()
        {
            return EquipmentProvider.GetCameraListCQV();
        }

        /// <summary>
        /// Builds a new CQV default on each call; InitializeFunctions stores it as the
        /// GetDefaultConfig delegate.
        /// </summary>
        protected EquipmentConfiguration GetDefaultEquipmentConfiguration()
        {
            return EquipmentProvider.GenDefaultEquipmentConfigurationCQV();
        }
    }
}// End of Namespace
