/*
 * Channel numbers, each enum starting at 1: two SS channels, five DA channels, and thermo-sensor
 * channels 1 to 14 with Spare last.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.CV1K
{
    public enum ESsCtrlChNum
    {
        SSR = 1,
        Spare
    }

    public enum EDaCtrlChNum
    {
        ObjectiveLenz = 1,
        PreHeater,
        UpperOrRightPeltier,
        LowerOrLeftPeltier,
        GlassHeater
    }

    public enum EThermoSensorChNum
    {
        ObjectiveLenz1 = 1,
        ObjectiveLenz2,
        ObjectiveLenz3,
        ObjectiveLenz4,
        ObjectiveLenz5,
        ObjectiveLenz6,
        InDish,
        PreHeater,
        UpperOrRightPeltier,
        LowerOrLeftPeltier,
        GlassHeater,
        RoomAir,
        ZMotor,
        Spare
    }
}
