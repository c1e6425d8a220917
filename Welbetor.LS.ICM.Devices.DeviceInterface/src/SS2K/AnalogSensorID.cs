/*
 * Analog sensor numbers 1 to 4; no member is 0, so default(AnalogSensorID) names no sensor.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum AnalogSensorID
    {
        Airflow = 1,
        PressureSyringe,
        PressureTip,
        Distance
    }
}
