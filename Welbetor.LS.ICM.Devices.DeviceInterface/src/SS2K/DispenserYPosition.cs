 
/*
 * Y-axis stops for IDispenserY. Tip rows A to H take 1 to 8 and sample rows A to H take 10 to 17,
 * with the incubator, dust box and observation stops between and after them.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum DispenserYPosition
    {
        Origin = 0,
        TipRowA = 1,
        TipRowB = 2,
        TipRowC = 3,
        TipRowD = 4,
        TipRowE = 5,
        TipRowF = 6,
        TipRowG = 7,
        TipRowH = 8,
        Incubator = 9,
        SampleRowA = 10,
        SampleRowB = 11,
        SampleRowC = 12,
        SampleRowD = 13,
        SampleRowE = 14,
        SampleRowF = 15,
        SampleRowG = 16,
        SampleRowH = 17,
        DustBoxLeft = 18,
        DustBoxRight = 19,
        Observation = 20,
        // The Y stop of the tip's key teaching, taught by the tip-rack panel (019).
        PosOpenDoor,
        /// <summary>
        /// Error stays at -1, while PosOpenDoor, declared without a value, takes 21 as the member
        /// after Observation (20).
        /// </summary>
        Error = -1,
    }
    
}
