 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Sample rack axis. It follows the common member set of named positions, teach positions and
    /// DS/DM power.
    /// </summary>
    public interface ISampleRack : IMotorDriver, IMotorDriverAsync
    {
        void SetPosition(SampleRackPosition position);
        SampleRackPosition GetPosition();
        void SetTeachPos(SampleRackPosition position);
        int GetTeachPos(SampleRackPosition position);
        void SetPositionAsync(SampleRackPosition position);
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
        void SetPositionPulse(SampleRackPosition position, int pulse);
        int GetPositionPulse(SampleRackPosition position);

    }
}
