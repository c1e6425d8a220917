 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Dispenser Z axis. It matches X and Y and adds a pressing mode used at the mount and
    /// discharge heights.
    /// </summary>
    public interface IDispenserZ:IMotorDriver,IMotorDriverAsync
    {
        void SetPosition(DispenserZPosition position);
        DispenserZPosition GetPosition();
        void SetTeachPos(DispenserZPosition position);
        int GetTeachPos(DispenserZPosition position);
        void SetPositionAsync(DispenserZPosition position);
        int GetPulseFromOrigin();
        /// <summary>
        /// Pressing mode is switched on and off here, separately from the position calls.
        /// </summary>
        void SetPressingMode(OnOff onOff);
        OnOff GetPressingMode();
        /// <summary> Set the power supplied for moving </summary>
        /// <param name="intensity">0~100</param>
        void SetCPowerDS(int intensity);
        /// <summary> Get the power supplied for moving </summary>
        /// <returns></returns>
        int GetCPowerDS();
        /// <summary> Set the power supplied for positioning </summary>
        /// <param name="intensity">0~100</param>
        void SetCPowerDM(int intensity);
        /// <summary> Get the power supplied for positioning </summary>
        /// <returns></returns>
        int GetCPowerDM();

        /// <summary>
        /// Writes the stored pulse for a named Z height directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(DispenserZPosition position, int pulse);
        int GetPositionPulse(DispenserZPosition position);

    }
}
