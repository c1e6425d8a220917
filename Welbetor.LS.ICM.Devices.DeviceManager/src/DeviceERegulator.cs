/*
 * Controls a pressure regulator through MiscDeviceBase. Pressures in kPa map linearly onto a
 * 0–4095 DAC count, which is written and read with the VAL command. POWER and CTRLON switch the
 * regulator and its control on or off. Each method builds one command string and sends it
 * synchronously, and getters cast the returned integer. Reset reads power and, only if that is on,
 * control. When both are on, it lowers the pressure, then turns control off and finally power.
 */
using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceERegulator : MiscDeviceBase, IEPRegulator
    {
        protected override string DeviceID { get { return "ER_"; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceERegulator(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        // ER慣性回転軸モジュールの圧力制御レギュレータ
        // PowerがON かつ CtrlがON のとき、圧力制御が有効となっています
        public bool IsControlled { get { return GetPower().ToBool() && GetControl().ToBool(); } }

        public int GetValue()
        {
            var x = CombineGetCommandStr("VAL", ch);
            return GetParameter(x);
        }

        public void SetValue(int volt)
        {
            // Only the lower bound is enforced here; SetPressure cannot pass more than 4095
            // because ConvertFromKPa2Dac caps the pressure first.
            if (volt < 0) volt = 0;

            var x = CombineSetCommandStr("VAL", ch, volt);
            SetParameter(x);
        }

        public float GetPressure()
        {
            var value = GetValue();
            // The raw count is clamped to 0–4095 during conversion, so the result always lies
            // between 0 and 100 kPa.
            return ConvertFromDac2KPa(value);
        }

        public void SetPressure(float pressure)
        {
            var value = ConvertFromKPa2Dac(pressure);
            SetValue(value);
        }

        public void SetPower(OnOff onOff)
        {
            var x = CombineSetCommandStr("POWER", ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetPower()
        {
            var x = CombineGetCommandStr("POWER", ch);
            return (OnOff)GetParameter(x);
        }

        // このチャンネルの圧力制御自体のon/off
        public void SetControl(OnOff onOff)
        {
            var x = CombineSetCommandStr("CTRLON", ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetControl()
        {
            var x = CombineGetCommandStr("CTRLON", ch);
            return (OnOff)GetParameter(x);
        }

        public void Reset()
        {
            // 圧力レギュレータを使っていないなら特になにもしないようにできるので
            // 共通クラスの共通処理にする
            if (IsControlled)
            {
                // 3895A-GKデバイスの仕様により、下限以下がリクエストされた場合に強制的に1.0 kPaに設定されます。
                SetPressure(1.0f);
                SetControl(OnOff.OFF);
                SetPower(OnOff.OFF);
            }
        }

        private int ConvertFromKPa2Dac(float kPa)
        {
            if (kPa < 0.0f) kPa = 0.0f;
            else if (100.0f < kPa) kPa = 100.0f;

            // Rounds up: 1.0 kPa gives 40.95 → 41, 50 kPa gives 2047.5 → 2048, and 100 kPa gives
            // exactly 4095.
            return (int)Math.Ceiling(kPa * 4095.0 / 100.0); ;
        }

        private float ConvertFromDac2KPa(int dac)
        {
            if (dac < 0) dac = 0;
            else if (4095 < dac) dac = 4095;

            // There is no rounding on the way back, so a count of 41 reads as about 1.0012 kPa,
            // and a set-then-get round trip can return slightly more than was requested.
            return (100.0f * (float)dac) / 4095.0f;
        }
    }
}
