/*
 * Reads per-lens Z, X and Y offsets from the device and stores them on the objective lenses in
 * EquipmentConfiguration, converting pulses to millimetres for Z and to micrometres for X and Y.
 * Machines recognised by IsCQV read every configured lens by its type code through DeviceRevolver.
 * Other machines read only lenses that have a revolver position, through DeviceUtility. In both
 * paths each lens is handled on its own, so one failing lens does not stop the rest, and device
 * command errors raise LensOffsetIOError naming the lens ID and product name.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemRomLens : ActionItem
    {
        /// <summary>
        /// Gets or sets the EquipmentConfiguration property.
        /// </summary>
        public EquipmentConfiguration EquipmentConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the DeviceUtility property.
        /// </summary>
        public IUtility DeviceUtility { get; set; }

        /// <summary>
        /// Gets or sets the DeviceRevolver property.
        /// </summary>
        public IRevolver DeviceRevolver { get; set; }

        /// <summary>
        /// Gets or sets the z-positions of the objective lenses.
        /// </summary>
        public ZPositions ZPositions { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionItemRomLens()
        {
        }

        /// <summary>
        /// Exec.
        /// </summary>
        /// <param name="index">Execution order.</param>
        /// <returns>ExecResult</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                if (EnumExtendMethod.IsCQV(EquipmentConfiguration.MachineType))
                {
                    this.GetAllObjLensOffset();
                }
                else
                {
                    this.GetInstalledObjLensOffset();
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return base.Exec();
        }

        /// <summary>
        /// brief Read offsets of all objective lenses and set them to EquipmentConfiguration.
        /// Resets the offsets to the origin if reading fails.
        /// </summary>
        private void GetAllObjLensOffset()
        {
            foreach (var itm in EquipmentConfiguration.ObjectiveLenses)
            {
                // BitValue is used directly as the lens type code for the device queries.
                var dev = (ObjType)itm.BitValue;
                Provider.Current.WriteLog(new TraceLog
                {
                    Information = $"Get ObjLensOffset ID:{dev}({(int)dev})",
                });

                try
                {
                    // Z
                    var offset_pulse = this.DeviceRevolver.GetObjLensOffset(dev, ObjOffset.Z);
                    // A negative Z reading leaves ObserveOrignAbs_mm unchanged, and a reading of 0
                    // or more is stored; for example, at 0.1 µm per pulse, 5000 pulses becomes
                    // 5000 × 0.1 / 1000 = 0.5 mm.
                    if (offset_pulse >= 0)
                    {
                        // NST564 Z軸パルス下限値修正
                        itm.ObserveOrignAbs_mm = offset_pulse * ZPositionMotorWrap.MicronParPulse / 1000M;
                    }

                    // X
                    offset_pulse = this.DeviceRevolver.GetObjLensOffset(dev, ObjOffset.X);
                    // X and Y are stored without a sign check, so negative offsets are kept.
                    itm.OffsetX_um = offset_pulse * FieldStageWrap.MicronParPulse;

                    // Y
                    offset_pulse = this.DeviceRevolver.GetObjLensOffset(dev, ObjOffset.Y);
                    itm.OffsetY_um = offset_pulse * FieldStageWrap.MicronParPulse;
                }
                catch (RemoteDeviceBaseCommandException ee)
                {
                    // Offsets written before the failing read stay in place, so a lens can end
                    // with a new Z but its old X and Y.
                    Provider.Current.RaiseError(AlarmDefines.LensOffsetIOError, true, null, null, new[] { "#" + itm.ID.ToString() + "  '" + itm.ProductInformation.Name + "'" }, null, ee.Message);
                }
                catch (System.Exception ex)
                {
                    // Unlike the device error path, any other exception resets this lens to zero X
                    // and Y offsets and to the stage-bottom Z position from ZPositions, which must
                    // therefore be set.
                    Provider.Current.WriteLog(new OperationLog { Information = $"LensID Error, ID:{dev}, Error:{ex.Message}" });

                    // オフセット値を原点に
                    itm.OffsetX_um = 0;
                    itm.OffsetY_um = 0;
                    itm.ObserveOrignAbs_mm = ZPositions.LensPositionTeachingParameter.StageBottomZPosition;
                }
            }
        }

        /// <summary>
        /// brief Read offsets of installed objective lenses and set them to EquipmentConfiguration.
        /// Skips objective lenses that are not installed.
        /// </summary>
        private void GetInstalledObjLensOffset()
        {
            int revolverPosition = 0;
            foreach (var itm in EquipmentConfiguration.ObjectiveLenses)
            {
                // Lenses without a revolver position are skipped, so their offsets keep their
                // previous values.
                if (!itm.RevolverPosition.HasValue)
                {
                    continue;
                }

                revolverPosition = itm.RevolverPosition.Value;
                Provider.Current.WriteLog(new TraceLog
                {
                    Information = $"Get ObjLensOffset Pos:{revolverPosition}",
                });

                try
                {
                    // Z
                    int offset_pulse = this.DeviceUtility.GetObjLensObsPlus(revolverPosition);
                    if (offset_pulse >= 0)
                    {
                        // NST564 Z軸パルス下限値修正
                        itm.ObserveOrignAbs_mm = offset_pulse * ZPositionMotorWrap.MicronParPulse / 1000M;
                    }

                    // X
                    offset_pulse = this.DeviceUtility.GetObjLensOffsetX(revolverPosition);
                    itm.OffsetX_um = (decimal)offset_pulse * ICM.Model.Models.FieldStageWrap.MicronParPulse;

                    // Y
                    offset_pulse = this.DeviceUtility.GetObjLensOffsetY(revolverPosition);
                    itm.OffsetY_um = (decimal)offset_pulse * ICM.Model.Models.FieldStageWrap.MicronParPulse;
                }
                catch (RemoteDeviceBaseCommandException ee)
                {
                    Provider.Current.RaiseError(AlarmDefines.LensOffsetIOError, true, null, null, new[] { "#" + itm.ID.ToString() + "  '" + itm.ProductInformation.Name + "'" }, null, ee.Message);
                }
                catch (System.Exception ex)
                {
                    // Other exceptions are only logged here; unlike the CQV path, the lens's
                    // offsets are not reset.
                    Provider.Current.WriteLog(new OperationLog { Information = "Lens " + revolverPosition.ToString() + " EEPROM Read Error :" + ex.Message });
                }
            }
        }
    }
}
