namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Tip rack axis. It uses the same positioned-axis member set as the other axes.
    /// </summary>
    public interface ITipRack: IMotorDriver, IMotorDriverAsync
    {
        void SetPosition(TipRackPosition position);
        TipRackPosition GetPosition();
        void SetTeachPos(TipRackPosition position);
        int GetTeachPos(TipRackPosition position);
        void SetPositionAsync(TipRackPosition position);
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
        /// Writes the stored pulse for a named rack position directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(TipRackPosition position, int pulse);
        int GetPositionPulse(TipRackPosition position);
    }
}
