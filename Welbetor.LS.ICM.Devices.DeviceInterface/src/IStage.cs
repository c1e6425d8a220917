using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IStage: the members its callers use, implemented by DeviceICMStage (022), DeviceStage (014), DeviceStage (015).
    /// </summary>
    public interface IStage
    {
        int GetCoff(int ch);
        /// <summary>
        /// GetMove reads a list, while SetMove writes one value or two; SetMovePlus has the same
        /// two forms.
        /// </summary>
        List<int> GetMove(int ch);
        IStage_Pos GetPos(int ch);
        int GetSensor(int ch, int arg1);
        int GetSpeed(int ch);
        void SetCoff(int ch, int param);
        void SetMove(int ch, int param);
        void SetMove(int ch, int param1, int param2);
        void SetMovePlus(int ch, int param);
        void SetMovePlus(int ch, int param1, int param2);
        void SetPos(int ch, IStage_Pos param);
        void SetSpeed(int ch, int param);
    }
}
