 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Cooling fans. Duty is given as a percentage and speed is read in rpm.
    /// </summary>
    public interface ITCCoolingFan
    {
        /// <summary>
        /// Duty垃攫▲▲▲▲▲▲
        /// </summary>
        /// <param name="ch">水。攪</param>
        /// <param name="percent">60%    </param>
        void SetDuty(CoolingFanCh ch, int percent);

        /// <summary>
        /// Duty垃攫あ
        /// </summary>
        /// <param name="ch">水。攪</param>
        /// <returns>60%    </returns>
        int GetDuty(CoolingFanCh ch);

        /// <summary>
        /// RPM獲得
        /// </summary>
        /// <param name="ch">水。攪</param>
        /// <returns>2500rpm</returns>
        int GetRPM(CoolingFanCh ch);

        /// <summary>
        /// ┐X移動する
        /// </summary>
        /// <param name="ch">水。攪</param>
        void TurnOn(CoolingFanCh ch);

        /// <summary>
        /// よX移動する
        /// </summary>
        /// <param name="ch">水。攪</param>
        void TurnOff(CoolingFanCh ch);

        /// <summary>
        /// Failã0Error
        /// </summary>
        /// <param name="ch">水。攪</param>
        /// <returns>0Error</returns>
        CoolingFanStatus GetStatus(CoolingFanCh ch);
    }
}
