namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Glass shutter axis. It uses the same positioned-axis member set as the other axes.
    /// </summary>
    public interface ITSHShutter : IMotorDriver, IMotorDriverAsync
    {
        void SetPosition(TSHShutterPosition position);
        TSHShutterPosition GetPosition();
        void SetTeachPos(TSHShutterPosition position);
        int GetTeachPos(TSHShutterPosition position);
        void SetPositionAsync(TSHShutterPosition position);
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
        /// Writes the stored pulse for a named shutter position directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(TSHShutterPosition position, int pulse);
        int GetPositionPulse(TSHShutterPosition position);
    }
}
