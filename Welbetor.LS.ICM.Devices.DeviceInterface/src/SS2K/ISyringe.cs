namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Syringe axis. It uses the same positioned-axis member set as the dispenser axes.
    /// </summary>
    public interface ISyringe: IMotorDriver, IMotorDriverAsync
    {
        void SetPosition(SyringePosition position);
        SyringePosition GetPosition();
        void SetTeachPos(SyringePosition position);
        int GetTeachPos(SyringePosition position);
        void SetPositionAsync(SyringePosition position);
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
        /// Writes the stored pulse for a named syringe position directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(SyringePosition position, int pulse);
        int GetPositionPulse(SyringePosition position);
    }
}
