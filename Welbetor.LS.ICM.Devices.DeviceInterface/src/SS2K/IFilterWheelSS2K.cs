 
/*
 * Filter wheel motor moved or taught by FWPosition, on top of IMotorDriver's raw pulse calls.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IFilterWheelSS2K:IMotorDriver
    {
        FWPosition GetPosition();
        void SetPosition(FWPosition pos);
        int GetTeachPos(FWPosition pos);
        void SetTeachPos(FWPosition pos);
    }
}
