 
/*
 * Objective-lens motor addressed by ObjLensPosition stops, on top of IMotorDriver's raw pulse
 * calls.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IObjLens:IMotorDriver
    {
       ObjLensPosition GetPosition();
       void SetPosition(ObjLensPosition position);
       int GetTeachPos(ObjLensPosition position);
       void SetTeachPos(ObjLensPosition position);
    }
}
