 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Pressure regulator. It can be driven through a voltage in millivolts or through a pressure
    /// value, and it has separate power and control switches.
    /// </summary>
    public interface IEPRegulator
    {
        /// <summary>
        /// あ
        /// </summary>
        bool IsControlled { get; }
        /// <summary>
        /// 電圧獲得
        /// </summary>
        /// <returns></returns>
        int GetValue();
        /// <summary>
        /// 電圧設定
        /// </summary>
        /// <param name="milliVolt">電圧</param>
        void SetValue(int milliVolt);
        /// <summary>
        /// 圧力獲得
        /// </summary>
        /// <returns></returns>
        float GetPressure();
        /// <summary>
        /// 圧力設定
        /// </summary>
        /// <param name="pressure">圧力</param>
        /// <returns></returns>
        void SetPressure(float pressure);
        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="onOff">on/off</param>
        void SetPower(OnOff onOff);
        /// <summary>
        /// 獲得
        /// </summary>
        /// <returns></returns>
        OnOff GetPower();
        /// <summary>
        /// あ
        /// </summary>
        /// <param name="onOff">あ</param>
        void SetControl(OnOff onOff);
        /// <summary>
        /// あ
        /// </summary>
        /// <returns></returns>
        OnOff GetControl();
        /// <summary>
        /// Reset
        /// </summary>
        void Reset();
    }
}
