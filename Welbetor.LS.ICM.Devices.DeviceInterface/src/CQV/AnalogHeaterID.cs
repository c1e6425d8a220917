/*
 * Numbers the analog heaters that ITemperatureControlHeater takes as its key, from 1 to 17 with no
 * member at 10 or 16; each heater's value equals that of the matching ThermoSensorID sensor.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    public enum AnalogHeaterID
    {
        ObjLensHeater1 = 1,
        ObjLensHeater2,
        ObjLensHeater3,
        ObjLensHeater4,
        ObjLensHeater5,
        ObjLensHeater6,
        TopStageHeater1,
        TopStageHeater2,
        TopStageHeater3,
        MiddleStageHeater1 = 11,
        MiddleStageHeater2,
        BottomStageHeater1,
        BottomStageHeater2,
        BottomStageHeater3,
        HumidificationBlockHeater = 17,
    }
}
