 
/*
 * Objective-lens stops, including escape positions, a revolver teaching stop, First at 5 and Error
 * at -1.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum ObjLensPosition
    {
        Origin = 0,
        EscapeForRevolver = 1,
        EscapeForShutdown = 2,
        RevolverTeachingPosition = 3,
        EscapeForStageMove = 4,
        First = 5,
        Error = -1,
    }
}
