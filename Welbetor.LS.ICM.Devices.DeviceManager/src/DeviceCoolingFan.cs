/*
 * Controls cooling fans through the remote serial link passed to the base class. Every method
 * casts the caller's CoolingFanCh to int and joins it with a command keyword through
 * CombineSetCommandStr or CombineGetCommandStr. Setters send the text with SetParameter, and
 * getters return the integer reply of GetParameter, cast where an enum is expected. The channel
 * comes with each call, so one instance serves all fans and keeps no state of its own.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// 冷却ファンの個別制御
    /// </summary>
    public class DeviceCoolingFan : MiscDeviceBase, ITCCoolingFan
    {
        /// <summary>
        /// Returns "TC_" to MiscDeviceBase; each device class here returns a different prefix, so a
        /// new class needs its own.
        /// </summary>
        protected override string DeviceID
        {
            get { return "TC_"; }
        }


        public DeviceCoolingFan(RemoteDeviceSerial remote)
            : base(remote)
        {

        }

        /// <summary>
        /// duty設定値を設定する
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="percent"></param>
        public void SetDuty(CoolingFanCh ch, int percent)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("CFDUTY", (int)ch, percent);

            // percent is sent exactly as given; no range check happens here.
            SetParameter(commandStr);
        }

        /// <summary>
        /// 冷却ファンのDuty設定値を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetDuty(CoolingFanCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("CFDUTY", (int)ch);

            return GetParameter(commandStr);
        }


        /// <summary>
        /// 冷却ファンの回転数を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetRPM(CoolingFanCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("CF", (int)ch);

            // Uses the keyword "CF" rather than "CFDUTY", so on the same channel it reads a
            // different value from GetDuty.
            return GetParameter(commandStr);
        }


        /// <summary>
        /// 冷却ファンの連続運転 ON
        /// </summary>
        /// <param name="ch"></param>
        public void TurnOn(CoolingFanCh ch)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("CFON", (int)ch);

            SetParameter(commandStr);

        }

        /// <summary>
        /// 冷却ファンの連続運転 OFF
        /// </summary>
        /// <param name="ch"></param>
        public void TurnOff(CoolingFanCh ch)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("CFOFF", (int)ch);

            SetParameter(commandStr);

        }


        /// <summary>
        /// 冷却ファンのステータスを取得する
        /// </summary>
        /// <returns></returns>
        public CoolingFanStatus GetStatus(CoolingFanCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("CFSTATUS", (int)ch);

            // The integer reply is cast to CoolingFanStatus with no check that it names a defined
            // member, so an unknown number comes back as an unnamed enum value.
            return (CoolingFanStatus)GetParameter(commandStr);
        }


    }
}
