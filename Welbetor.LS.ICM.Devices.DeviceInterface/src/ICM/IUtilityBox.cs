/*
 * Controls a box's cooling fans: control flag, target and alarm temperatures, duty cycle and fan
 * power, with a version read, a per-fan error status for Front (1) or Back (2), and SaveMemory.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public enum EUBCoolingFanChNum
    {
        Front = 0x1,
        Back = 0x2
    }

    public interface IUtilityBox
    {
        string GetVersion();

        void SetFanControlON(int onoff);
        int GetFanControlON();

        void SetFanTargetTemp(float temperature);
        float GetFanTargetTemp();

        /// <summary>
        /// Both results come back through ref parameters, so the caller passes assigned variables.
        /// </summary>
        void GetCurrentTemperature(ref float temp, ref EThermoSensorStatus status);

        void SetAlarmTemp(float temperature);
        float GetAlarmTemp();

        void SetFanDutyCycle(int rotation);
        int GetFanDutyCycle();

        void FanPowerOn();
        void FanPowerOFF();

        ECoolingFanErrorStatus GetFanErrorStatus(EUBCoolingFanChNum ch);

        void SaveMemory();
    }
}
