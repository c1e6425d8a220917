 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Dispenser Y axis. It offers the same member set as the X axis, keyed by row and station
    /// positions.
    /// </summary>
    public interface IDispenserY:IMotorDriver,IMotorDriverAsync
    {
        void SetPosition(DispenserYPosition position);
        DispenserYPosition GetPosition();
        void SetTeachPos(DispenserYPosition position);
        int GetTeachPos(DispenserYPosition position);
        void SetPositionAsync(DispenserYPosition position);
        /// <summary>
        /// Gives the current pulse count measured from origin.
        /// </summary>
        int GetPulseFromOrigin();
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
        /// Writes the stored pulse for a named position directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(DispenserYPosition position, int pulse);
        int GetPositionPulse(DispenserYPosition position);

    }
}
