 
/*
 * Mode for ISystemUtility.InitAllMotor, either origin only or idling position.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum MotorInitMode
    {
        OriginOnly = 0,
        IdlingPosition = 1,
    }
}
