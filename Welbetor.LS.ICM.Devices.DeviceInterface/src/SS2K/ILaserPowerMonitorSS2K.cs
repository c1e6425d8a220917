 
/*
 * Reads laser power per LaserCh, including the 785 line, with a settable slope and intercept for
 * each line.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ILaserPowerMonitorSS2K
    {
        float GetPower(LaserCh laserCh);

        void SetSlope(LaserCh laserCh, float slope);
        float GetSlope(LaserCh laserCh);

        void SetIntercept(LaserCh laserCh, float intercept);
        float GetIntercept(LaserCh laserCh);
 
    }
}
