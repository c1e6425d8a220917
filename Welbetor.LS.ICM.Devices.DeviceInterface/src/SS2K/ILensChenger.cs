 
/*
 * Lens changer motor addressed by LensChangerPosition (six lens slots and a power-monitor stop),
 * over IMotorDriver.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ILensChenger:IMotorDriver
    {        
        LensChangerPosition GetPosition();
        void SetPosition(LensChangerPosition position);
        int GetTeachPos(LensChangerPosition position);
        void SetTeachPos(LensChangerPosition position);
    }
}
