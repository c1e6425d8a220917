using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// 装置のスタブ
    /// </summary>
    public class DeviceStub : ITemperature, IStageIncubator
    {
        /// <summary>
        /// 測定モードの値を取得します
        /// </summary>
        /// <returns>0:手動,1:タイマー,2:連続の値</returns>
        public int GetDAMode()
        {
            // Fixed at 2, which the doc comment lists as continuous mode, so callers that branch
            // on the measurement mode always take the continuous path under this stub.
            return 2;
        }

        /// <summary>
        /// DA出力での制御モードの一連の処理の周期を秒で返します
        /// </summary>
        /// <returns>周期(Sec)</returns>
        public int GetDACycleTime()
        {
            // A cycle time of zero is returned, so any caller that divides by the cycle or waits
            // on it must cope with zero.
            return 0;
        }

        /// <summary>
        /// DA出力での制御モードでの一連の処理の周期を秒で設定します
        /// </summary>
        /// <param name="cycleTime">周期(Sec)</param>
        public void SetDACycleTime(int cycleTime)
        {
        }

        /// <summary>
        /// DA出力の制御のON/OFFを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>OnOff</returns>
        public int GetDAControlOn(int ch)
        {
            // Reports control off for every channel; the matching setter keeps nothing, so a value
            // just set is never read back.
            return 0;
        }

        /// <summary>
        /// DA出力の制御のON/OFFを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="control">OnOff</param>
        public void SetDAControlOn(int ch, int control)
        {
        }

        /// <summary>
        /// DA出力のサブの制御のON/OFFを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>OnOff</returns>
        public int GetDASubControlOn(int ch)
        {
            return 0;
        }

        /// <summary>
        /// DA出力サブの制御のON/OFFを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="control">OnOff</param>
        public void SetDASubControlOn(int ch, int control)
        {
        }

        /// <summary>
        /// DA出力での目標温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>目標温度</returns>
        public float GetDATargetTemperature(int ch)
        {
            // Every getter in this class returns a constant and every setter discards its
            // argument, so a set-then-get round trip never reflects the value written.
            return 0.0f;
        }

        /// <summary>
        /// DA出力での目標温度を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="temperature">目標温度</param>
        public void SetDATargetTemperature(int ch, float temperature)
        {
        }

        /// <summary>
        /// DA出力制御での参照温度のCH番号を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>参照温度CH番号(ch0-3,12-16)</returns>
        public int GetDARefTemperatureChannel(int ch)
        {
            // Channel 1 is returned for every channel, which lies inside the documented DA
            // reference range of 0-3 and 12-16.
            return 1;
        }

        /// <summary>
        /// DA出力制御での参照温度のCH番号を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="refCh">参照温度CH番号(ch0-3,12-16)</param>
        public void SetDARefTemperatureChannel(int ch, int refCh)
        {
        }

        /// <summary>
        /// DA出力制御でのパラメータPを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>フィードバックゲイン</returns>
        public float GetDAParameterP(int ch)
        {
            // The PID getters return zero gains for all channels; code that treats zero gain as
            // unconfigured will see every channel that way.
            return 0.0f;
        }

        /// <summary>
        /// DA出力制御でのパラメータPを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">フィードバックゲイン</param>
        public void SetDAParameterP(int ch, float param)
        {
        }

        /// <summary>
        /// DA出力制御でのパラメータIを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>積分定数</returns>
        public float GetDAParameterI(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// DA出力制御でのパラメータIを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">積分定数</param>
        public void SetDAParameterI(int ch, float param)
        {
        }

        /// <summary>
        /// DA出力制御でのパラメータDを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>微分定数</returns>
        public float GetDAParameterD(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// DA出力制御でのパラメータDを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">微分定数</param>
        public void SetDAParameterD(int ch, float param)
        {
        }

        /// <summary>
        /// DA出力制御での最大出力を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>最大出力(%)</returns>
        public float GetDAMaxVolt(int ch)
        {
            // Zero percent maximum output is reported, the bottom of the documented 0-100% range.
            return 0.0f;
        }

        /// <summary>
        /// DA出力制御での最大出力を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="volt">最大出力(0～100%)</param>
        public void SetDAMaxVolt(int ch, float volt)
        {
        }

        /// <summary>
        /// SSR出力での制御モードの一連の処理の周期を秒で返します
        /// </summary>
        /// <returns>周期(Sec)</returns>
        public int GetSSRCycleTime()
        {
            // As with the DA cycle, zero is returned, so interval logic built on this value gets
            // no delay.
            return 0;
        }

        /// <summary>
        /// SSR出力での制御モードの個別の処理の周期を秒で設定します
        /// </summary>
        /// <param name="cycleTime">周期(Sec)</param>
        public void SetSSRCycleTime(int cycleTime)
        {
        }

        /// <summary>
        /// SSR出力の制御のON/OFFを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>OnOff</returns>
        public int GetSSRControlOn(int ch)
        {
            return 0;
        }

        /// <summary>
        /// SSR出力の制御のON/OFFを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="onoff">OnOff</param>
        public void SetSSRControlOn(int ch, int onoff)
        {
        }

        /// <summary>
        /// SSR出力での目標温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>目標温度</returns>
        public float GetSSRTargetTemperature(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// SSR出力での目標温度を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="temperature">目標温度</param>
        public void SetSSRTargetTemperature(int ch, float temperature)
        {
        }

        /// <summary>
        /// SSR出力制御での参照温度のCH番号を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>参照温度CH番号(ch0-12,16-24)</returns>
        public int GetSSRRefTemperatureChannel(int ch)
        {
            // Channel 13 is returned for every channel, which falls inside the documented SSR
            // reference range of 0-12 and 16-24.
            return 13;
        }

        /// <summary>
        /// SSR出力制御での参照温度のCH番号を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="refCh">参照温度CH番号(ch0-12,16-24)</param>
        public void SetSSRRefTemperatureChannel(int ch, int refCh)
        {
        }

        /// <summary>
        /// SSR出力制御でのパラメータPを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>比例帯</returns>
        public float GetSSRParameterP(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// SSR出力制御でのパラメータPを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">比例帯</param>
        public void SetSSRParameterP(int ch, float param)
        {
        }

        /// <summary>
        /// SSR出力制御でのパラメータIを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>積分時間</returns>
        public float GetSSRParameterI(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// SSR出力制御でのパラメータIを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">積分時間</param>
        public void SetSSRParameterI(int ch, float param)
        {
        }

        /// <summary>
        /// SSR出力制御でのパラメータDを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>微分時間</returns>
        public float GetSSRParameterD(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// SSR出力制御でのパラメータDを設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">微分時間</param>
        public void SetSSRParameterD(int ch, float param)
        {
        }

        /// <summary>
        /// SSR出力制御での最大出力を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>最大出力</returns>
        public float GetSSRMaxVolt(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// SSR出力制御での最大出力を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="volt">最大出力</param>
        public void SetSSRMaxVolt(int ch, float volt)
        {
        }

        /// <summary>
        /// 現在温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>現在の温度(℃)</returns>
        public float GetCurrentTemperature(int ch)
        {
            // Zero degrees is reported for every channel, which is inside the 0-63 degree alarm
            // range documented below, so alarm comparisons against this stub see a reading of 0.
            return 0.0f;
        }

        /// <summary>
        /// 現在温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="temp">現在温度(degree C)</param>
        /// <param name="status">現在温度取得状態(range_over, short, disconnect)</param>
        public void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status)
        {
            // Both out values are always overwritten, so whatever the caller passed in is never
            // kept.
            temp = 0.0f;
            // The status is always Normal, so range-over, short and disconnect handling paths are
            // never reached with this stub.
            status = EThermoSensorStatus.OK;
        }

        /// <summary>
        /// アラーム温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>アラーム温度(℃)</returns>
        public float GetAlarmTemperature(int ch)
        {
            return 0.0f;
        }

        /// <summary>
        /// アラーム温度を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="temperature">アラーム温度(0℃～63℃)</param>
        public void SetAlarmTemperature(int ch, float temperature)
        {
        }

        /// <summary>
        /// 現在のチャンバー温度を取得します
        /// </summary>
        /// <returns>現在のチャンバー温度(℃)</returns>
        public float GetCurrentChamberTemperature()
        {
            // Current and set chamber temperatures both read as zero, so they always agree with
            // each other.
            return 0.0f;
        }

        /// <summary>
        /// 設定されたチャンバー温度を取得します
        /// </summary>
        /// <returns>設定されたチャンバー温度(℃)</returns>
        public float GetSettingChamberTemperature()
        {
            return 0.0f;
        }

        /// <summary>
        /// チャンバー温度を設定します
        /// </summary>
        /// <param name="param">チャンバー温度(0℃～100℃)</param>
        public void SetChamberTemperature(float param)
        {
        }

        /// <summary>
        /// 白金抵抗値(PT100R)を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="param">比抵抗値(0～5000Ω)</param>
        public void SetPT100R(int ch, float param)
        {
        }

        /// <summary>
        /// 温調情報を保存します。
        /// </summary>
        public void SaveMem()
        {
        }

        /// <summary>
        /// 温調情報を復元します。
        /// </summary>
        public void LoadMem()
        {
        }

        /// <summary>
        /// 低温アラーム温度を取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>低温アラーム温度(℃)</returns>
        public float GetAlarmLowTemperature(int ch)
        {
            // The low alarm reads zero, equal to the high alarm getter above, so both limits
            // coincide under this stub.
            return 0.0f;
        }

        /// <summary>
        /// 低温アラーム温度を設定します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <param name="temperature">アラーム温度(0℃～63℃)</param>
        public void SetAlarmLowTemperature(int ch, float temperature)
        {
        }

        /// <summary>
        /// TCメモリ1の内容を読み込みます
        /// </summary>
        public void LoadInitEx1()
        {
        }

        /// <summary>
        /// レンズヒータの温度設定(オンオフの切り替えで使用)をします
        /// </summary>
        /// <param name="param">温度(0℃～128℃)</param>
        public void SetLensHeaterTemperature(float param)
        {
        }

        /// <summary>
        /// 温度制御開始
        /// </summary>
        public void StartTemperatureControl()
        {
        }

        /// <summary>
        /// 温度制御停止
        /// </summary>
        public void StopTemperatureControl()
        {
        }

        /// <summary>
        /// DA制御のPID値を設定する
        /// </summary>
        /// <param name="heaterCh">DA制御Chナンバー</param>
        /// <param name="p">Pパラメータ</param>
        /// <param name="i">Iパラメータ</param>
        /// <param name="d">Dパラメータ</param>
        public void SetDaPID(Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.EDaCtrlChNum heaterCh, float p, float i, float d)
        {
        }

        /// <summary>
        /// SSR制御のPID値を設定する
        /// </summary>
        /// <param name="heaterCh">SSR制御Chナンバー</param>
        /// <param name="p">Pパラメータ</param>
        /// <param name="i">Iパラメータ</param>
        /// <param name="d">Dパラメータ</param>
        /// <param name="ct">制御周期</param>
        public void SetSsrPID(Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.ESsCtrlChNum heaterCh, float p, float i, float d, int ct)
        {
        }

        /// <summary>
        /// CO2出力での制御モードの一連の処理の周期を秒で返します
        /// </summary>
        /// <returns>周期(Sec)</returns>
        public int GetCo2CycleTime()
        {
            // The CO2 members here are constant stubs; DeviceStub2 hides them with 'new', so which
            // body runs depends on the static type the call goes through.
            return 0;
        }

        /// <summary>
        /// CO2出力での制御モードの一連の処理の周期を秒で設定します
        /// </summary>
        /// <param name="cycleTime">周期(Sec)</param>
        public void SetCo2CycleTime(int cycleTime)
        {
        }

        /// <summary>
        /// CO2出力の制御のオンオフを返します
        /// </summary>
        /// <returns>OnOff値</returns>
        public int GetCo2ControlOn()
        {
            // Always off; the setter keeps nothing, unlike the stateful version in DeviceStub2.
            return 0;
        }

        /// <summary>
        /// CO2出力の制御のオンオフを設定します
        /// </summary>
        /// <param name="control">OnOff値</param>
        public void SetCo2ControlOn(int control)
        {
        }

        /// <summary>
        /// CO2出力での目標CO2濃度を返します
        /// </summary>
        /// <returns>CO2</returns>
        public float GetCo2Target()
        {
            return 0.0f;
        }

        /// <summary>
        /// CO2出力での目標CO2濃度を設定します
        /// </summary>
        /// <param name="co2">CO2</param>
        public void SetCo2Target(float co2)
        {
        }

        /// <summary>
        /// CO2出力制御でのパラメータPを取得します
        /// </summary>
        /// <returns>CO2制御Pパラメータ</returns>
        public float GetCo2ParameterP()
        {
            return 0.0f;
        }

        /// <summary>
        /// CO2 出力制御でのパラメータPを設定します
        /// </summary>
        /// <param name="param">CO2制御Pパラメータ</param>
        public void SetCo2ParameterP(float param)
        {
        }

        /// <summary>
        /// CO2出力制御でのパラメータIを取得します
        /// </summary>
        /// <returns>CO2制御Iパラメータ</returns>
        public float GetCo2ParameterI()
        {
            return 0.0f;
        }

        /// <summary>
        /// CO2出力制御でのパラメータIを設定します
        /// </summary>
        /// <param name="param">CO2制御Iパラメータ</param>
        public void SetCo2ParameterI(float param)
        {
        }

        /// <summary>
        /// CO2出力制御でのパラメータDを取得します
        /// </summary>
        /// <returns>CO2制御Dパラメータ</returns>
        public float GetCo2ParameterD()
        {
            return 0.0f;
        }

        /// <summary>
        /// CO2出力制御でのパラメータDを設定します
        /// </summary>
        /// <param name="param">CO2制御Dパラメータ</param>
        public void SetCo2ParameterD(float param)
        {
        }

        /// <summary>
        /// 目標MFC流量(CO制御システム含む)を取得します
        /// </summary>
        /// <returns>MFC制御目標値</returns>
        public int GetMFCTarget()
        {
            return 0;
        }

        /// <summary>
        /// 目標MFC流量(CO制御システム含む)を設定します
        /// </summary>
        /// <param name="value">MFC制御目標値</param>
        public void SetMFCTarget(int value)
        {
        }

        /// <summary>
        /// 本装置のポンプ設定(制御用)を取得します
        /// </summary>
        /// <returns>ポンプ設定状態</returns>
        public int GetPumpOn()
        {
            return 0;
        }

        /// <summary>
        /// 本装置のポンプ設定(制御用)を設定します
        /// </summary>
        /// <param name="pump">ポンプ設定状態</param>
        public void SetPumpOn(int pump)
        {
        }

        /// <summary>
        /// 現在のCO2濃度を取得します
        /// </summary>
        /// <returns>現在のCO2濃度(0～20%)</returns>
        public float GetCurrentCo2()
        {
            // Zero percent is reported, the bottom of the documented 0-20% range.
            return 0.0f;
        }

        /// <summary>
        /// DA出力データを取得します
        /// </summary>
        /// <param name="ch">CH番号</param>
        /// <returns>DA出力データ(0～4095)</returns>
        public int GetDaData(EStageIncubatorDaCtrlChNum ch)
        {
            // Zero is the bottom of the documented 0-4095 range of the DA output data.
            return 0;
        }

        /// <summary>
        /// バージョンを取得します。
        /// </summary>
        public string GetVersion()
        {
            // A fixed version string; callers cannot tell one stub instance from another by it.
            return "1.00";
       }
 	}
}
