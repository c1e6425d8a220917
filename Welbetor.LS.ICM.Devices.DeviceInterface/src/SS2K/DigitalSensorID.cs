 
/*
 * Names the on/off sensors that ISystemUtility.GetDigitalSensorStatus reads. They are numbered 1
 * to 14 with no zero member, so default(DigitalSensorID) matches no sensor.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum DigitalSensorID
    {
        TipRackBuffer1 = 1,
        TipRackBuffer2 = 2,
        CQ1SampleHolder = 3,
        CQ1Shuter = 4,
        DustBoxExist = 5,
        DustBoxLineOver = 6,
        TipMount = 7,
        IncubatorAirBubble1 = 8,
        IncubatorAirBubble2 = 9,
        IncubatorLeakCheck = 10,
        InterlockDoor1 = 11,
        InterlockDoor2 = 12,
        InterlockDoor3 = 13,
        InterlockMaintenance = 14,
    }
    
}
