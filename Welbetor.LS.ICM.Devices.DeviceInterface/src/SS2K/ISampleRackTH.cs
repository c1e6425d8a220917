namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Sample rack top heater axis. It uses the same member set as the other positioned axes.
    /// </summary>
    public interface ISampleRackTH: IMotorDriver, IMotorDriverAsync
    {
        void SetPosition(SampleRackTHPosition position);
        SampleRackTHPosition GetPosition();
        void SetTeachPos(SampleRackTHPosition position);
        int GetTeachPos(SampleRackTHPosition position);
        void SetPositionAsync(SampleRackTHPosition position);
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
        /// Writes the stored pulse for a named heater position directly, without a teaching move.
        /// </summary>
        void SetPositionPulse(SampleRackTHPosition position, int pulse);
        int GetPositionPulse(SampleRackTHPosition position);

    }
}
