/*
 * Gathers the SS2K instrument behind one interface, with tip-handling operations first and then a
 * read-only accessor for each device controller. MountTip and ReleaseTipAtRack take the row as a
 * DispenserYPosition and the column as a TipRackPosition, so tip rows share the dispenser's Y-axis
 * enum. Callers reach the motors, heaters, optics, gas, camera and safety units through these
 * properties rather than constructing them. The same controller can appear twice, since IGasMixer
 * extends IFlowController.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IHandlingDeviceFunctions
    {
        /// <summary>
        /// Mount tip
        /// </summary>
        /// <param name="row">Select tip row</param>
        /// <param name="column">Select tip column</param>
        void MountTip(DispenserYPosition row, TipRackPosition column);
        /// <summary>
        /// Release tip at tiprack
        /// </summary>
        /// <param name="row">Select tip row</param>
        /// <param name="column">Select tip column</param>
        void ReleaseTipAtRack(DispenserYPosition row, TipRackPosition column);
        /// <summary>
        /// Takes no row or column, unlike the other release methods.
        /// </summary>
        void ReleaseTipAtTrashCan();
        /// <summary>
        /// Release tip at multi tip unit
        /// </summary>
        /// <param name="row">Select tip row</param>
        void ReleaseTipAtMsOption(DispenserYPosition row);
        /// <summary>
        /// Returns the read code as text, while the QRReader property below exposes the reader
        /// itself.
        /// </summary>
        string ReadQRCode();

        IDispenserX DispenserX { get; }
        IDispenserY DispenserY { get; }
        IDispenserZ DispenserZ { get; }
        ISyringe Syringe { get; }
        ITipRack TipRackUnit { get; }
        ISampleRack SampleRackUnit { get; }
        ISampleRackTH SampleRackTopHeater { get; }
        ITSHShutter TSHShuter { get; }
        ISolenoid Solenoid { get; }
        ISolenoidValve SolenoidValve { get; }
        IEPRegulator EPRegulator { get; }
        IWaterSupplier WaterSupplier { get; }
        IPeltierControl PeltierController { get; }
        ITipRackCamera TipRackCamera { get; }
        ILaserSensor LaserSensor { get; }
        IQRReader QRReader { get; }

        IStageIncubatorSS2K StageIncubator { get; }
        IObjLens ObjectiveLens { get; }
        ILensChenger LensChanger { get; }
        ITopStageHeaterSS2K TopStageHeater { get; }
        IFilterWheelSS2K FilterWheel { get; }
        ICoverDoorSS2K CoverDoor { get; }
        ITCCoolingFan CoolingFan { get; }
        ICSUunit CSU { get; }
        ITemperatureControl TempController { get; }
        ILaserPowerMonitorSS2K LaserPowerMonitor { get; }
        IBrightFieldSS2K BrightField { get; }
        IUtilityBoxSS2K UtilityBox { get; }
        IBeamCombiner BeamCombiner { get; }
        IAutoFocus AutoFocus { get; }
        IGasMixer GasMixer { get; }
        /// <summary>
        /// IGasMixer extends IFlowController, so flow calls are reachable through both GasMixer and
        /// this property.
        /// </summary>
        IFlowController FlowController { get; }
        IAttachmentSS2K Attchment { get; }
        ISystemUtility Utility { get; }
        ICheckerBoard CheckerBoard { get; }
        
    }
}
