 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// 攫抹TipŸDispenserX攫╝攣
    /// </summary>
    public interface IDispenserX:IMotorDriver,IMotorDriverAsync
    {
        void SetPosition(DispenserXPosition position);
        DispenserXPosition GetPosition();
        void SetTeachPos(DispenserXPosition position);
        int GetTeachPos(DispenserXPosition position);
        void SetPositionAsync(DispenserXPosition position);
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
        /// Sets the pulse value stored for a named position directly, without moving there to teach
        /// it.
        /// </summary>
        void SetPositionPulse(DispenserXPosition position, int pulse);
        int GetPositionPulse(DispenserXPosition position);
    }
}
