  
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Gas mixer on a serial link. Besides flow control it offers CO2 pump and concentration
    /// control and a slope and intercept calibration.
    /// </summary>
    public interface IGasMixer:IFlowController,ISerialDevice
    {
        void SetCO2Pump(OnOff onOff);
        OnOff GetCO2Pump();
        /// <summary>
        /// Sets the concentration together with a flow value in the same call.
        /// </summary>
        void SetCO2Conc(float concentration, float flow);
        float GetCO2Conc();
        void SetSlope(float slope);
        float GetSlope();
        void SetIntercept(float intercept);
        float GetIntercept();
        int GetInt();
        string GetBoardRev();

        /// <summary>
        /// 获得最后一次出现的错误号
        /// </summary>
        /// <returns>错误号</returns>
        string GetLastErrorID();

        // Load为出厂默认值（不存本地）
        /// <summary>
        /// load出厂默认值
        /// </summary>
        void LoadInit();
        /// <summary>
        /// MEMORY
        /// </summary>
        void LoadMemory();
        /// <summary>
        /// MEMORY
        /// </summary>
        void SaveMemory();
        string GetBuildTime();
        string GetVersion();

        /// <summary>
        /// あ
        /// </summary>
        /// <returns>COM_No</returns>
        string GetComPortName();
        /// <summary>
        /// The serial link the device talks over (the engineering tool lists it in its serial console).
        /// </summary>
        object GetDevice();
    }
}
