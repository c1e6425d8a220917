 
/*
 * Motor channel numbers for ISystemUtility's init and position-pulse calls. No member takes 7 or
 * 8, so FIlterWheel is 9.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum MotorCh
    {
        StageIncubatorX = 1,
        StageIncubatorY = 2, 
        ObjectiveLens = 3,
        LensChanger = 4,
        TopStageHeater  = 5,
        StageIncubatoCoverrDoor = 6,
        FIlterWheel = 9,
        TipRack = 10,
        TipRackCoverDoor = 11,
        GlassShutter = 12,
        Peltier = 13,
        SampleRackCoverDoor = 14,
        TopSampleRackHeater = 15,
        DispenserZ = 16,
        DispenserY = 17,
        DispenserX = 18,
        Syringe = 19,
    }
}
