using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ITemperatureContorolBoard: the members its callers use, implemented by DeviceTemperatureControllerBoard (014).
    /// </summary>
    public interface ITemperatureContorolBoard
    {
        Tuple<string, string> GetBoardRevision(ThermoBoardID boardId);
        float GetInternalStdResistance(ThermoBoardID boardId);
        float GetTempOffset(ThermoBoardID boardId);
        string GetVersion(ThermoBoardID boardId);
        /// <summary>
        /// Load and save here work per board, unlike the parameterless LoadMemory and SaveMemory of
        /// ISystemUtilitys.
        /// </summary>
        void LoadMemory(ThermoBoardID boardId);
        void SaveMemory(ThermoBoardID boardId);
        void SetInternalStdResistance(ThermoBoardID boardId, float exResistance);
        void SetTempOffset(ThermoBoardID boardId, float offsetTemp);
    }
}
