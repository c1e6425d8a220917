 
/*
 * Top stage heater motor moved or taught by TSHPosition, over IMotorDriver's pulse calls.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ITopStageHeaterSS2K:IMotorDriver
    {
        TSHPosition GetPosition();
        void SetPosition(TSHPosition pos);
        int GetTeachPos(TSHPosition pos);
        void SetTeachPos(TSHPosition pos);
    }
}
