 
/*
 * Controls a four-line laser beam combiner. It sets shutters per BCShutterCh, a three-state power
 * (Off, Ready, On), and per-line intensity, laser type, serial number and upper and lower
 * thresholds. It also reads back power levels, alarms, the interlock and laser enhancement.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// beam combinerやuゃレIで
    /// </summary>
    public interface IBeamCombiner
    {
        OpenClose GetSH(BCShutterCh shutterCh);
        void SetSH(BCShutterCh shutterCh, OpenClose openClose);
        BCPower GetPower();
        void SetPower(BCPower power);
        float GetIntensity(BCLaserCh laserCh);
        void SetIntensity(BCLaserCh laserCh, float intensity);
        /// <summary>
        /// Returns two flags through ref parameters instead of a value, so callers must pass
        /// assigned bool variables.
        /// </summary>
        void GetSignal(BCLaserCh laserCh, ref bool isAlarm, ref bool isStable);
        OnOff GetInterLock();
        void SetLaserType(BCLaserCh laserCh, BCLaserType laserType);
        BCLaserType GetLaserType(BCLaserCh laserCh);
        void SetLaserSN(BCLaserCh laserCh, string serial);
        string GetLaserSN(BCLaserCh laserCh);
        /// <summary>
        /// Thresholds are integers, unlike the float intensity and power levels read per line.
        /// </summary>
        void SetThreshUpper(BCLaserCh laserCh, int thresholdUpper);
        int GetThreshUpper(BCLaserCh laserCh);
        void SetThreshLower(BCLaserCh laserCh, int thresholdLower);
        int GetThreshLower(BCLaserCh laserCh);
        float GetPowerLevel(BCLaserCh laserCh);
        float GetBPPowerLevel(BCLaserCh laserCh);
        string GetAlarm(BCLaserCh laserCh);
        void SetLaserEnhancement(OnOff onOff);
        OnOff GetLaserEnhancement();
    }
}
