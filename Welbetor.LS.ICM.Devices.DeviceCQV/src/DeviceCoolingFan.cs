/*
 * Maps the cooling fan channels to the POWER, DUTY, MS and STATUS commands. Each call casts the
 * channel enum to the command's channel number and converts the reply to OnOff, an int or
 * ECoolingFanErrorStatus. GetFanErrorStatus keeps status codes 0 and 1 as they are and reports
 * every other reply as ABNORMAL.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Cooling Fan Unit 装置クラス
    /// </summary>
    public class DeviceCoolingFan : MiscDeviceBase, ICoolingFan
    {
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            get { return "CF_"; }
        }

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceCoolingFan(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        /// <summary>
        /// 冷却ファンチャネルの状態を取得する
        /// </summary>
        public OnOff GetPower(ETCCoolingFanChNum ch)
        {

            var command = this.CombineGetCommandStr("POWER", (int)ch);
            // The reply is cast straight to OnOff without checking that it names a defined member.
            return (OnOff)this.GetParameter(command);
        }

        /// <summary>
        /// ファンの動作を設定する
        /// </summary>
        public void SetPower(ETCCoolingFanChNum ch, OnOff onOff)
        {
            var command = this.CombineSetCommandStr("POWER", (int)ch, (int)onOff);
            this.SetParameter(command);
        }

        /// <summary>
        /// 操作量を取得する
        /// </summary>
        public int GetDutyRatio(ETCCoolingFanChNum ch)
        {
            var command = this.CombineGetCommandStr("DUTY", (int)ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// 操作量を指定する
        /// </summary>
        public void SetDutyRatio(ETCCoolingFanChNum ch, int dutyRatio)
        {
            var command = this.CombineSetCommandStr("DUTY", (int)ch, dutyRatio);
            this.SetParameter(command);
        }

        /// <summary>
        /// ファンの回転速度を取得する
        /// </summary>
        public int GetRPM(ETCCoolingFanChNum ch)
        {
            // Fan speed is read with the MS command name; there is no separate RPM command.
            var command = this.CombineGetCommandStr("MS", (int)ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// ファンの状態エラーを取得する
        /// </summary>
        public ECoolingFanErrorStatus GetFanErrorStatus(ETCCoolingFanChNum ch)
        {
            var command = this.CombineGetCommandStr("STATUS", (int)ch);
            var status = this.GetParameter(command);
            // ABNORMAL is the default, so any reply other than 0 or 1, such as 2 or -1, ends up
            // here.
            ECoolingFanErrorStatus cfStatus = ECoolingFanErrorStatus.ABNORMAL;

            if (status == 0 || status == 1)
            {
                // 0 and 1 are cast across directly, which relies on the matching enum members
                // having those numeric values.
                cfStatus = (ECoolingFanErrorStatus)status;
            }
            return cfStatus;
        }

    }
}
