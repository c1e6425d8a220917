/*
 * Drives temperature control through DeviceXXX parameter calls with PrimaryChar "TC_": per-channel
 * SSR switch, target temperature, PID terms, rate and coefficients, plus alarm, offset and fan
 * status. SetSSRControlOn checks each write by reading it back and retries, logging every retry
 * through Provider.Current. Two methods translate values locally: one maps an SSR channel to a
 * reference channel from a fixed table, one maps the CFSTATUS code to ECoolingFanErrorStatus.
 * GetCurrentTemperature splits a two-part reply into a temperature and a sensor status.
 */
using System.Reflection;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMTemperatureControl : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.ICM.ITemperature2
    {
        public DeviceICMTemperatureControl(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "TC_"; }

        #region SSR

        public void SetSSRControlOn(int ch, int param)
        {
            // Up to five attempts: each writes, waits 50 ms and reads SSRCTRLON back; a match ends
            // the loop, a mismatch logs the retry number (1 to 5) and waits another 50 ms. If all
            // five read-backs differ, the method returns without throwing after about 500 ms of
            // sleeps.
            for (int i = 0; i < 5; i++)
            {
                SetParameter("SSRCTRLON", ch, param);
                System.Threading.Thread.Sleep(50);
                if (GetSSRControlOn(ch) != param) { Provider.Current.WriteLog(new TraceLog() { Information = "Command Retry, count = " + (i + 1).ToString(), MethodName = (MethodBase.GetCurrentMethod().Name) }); System.Threading.Thread.Sleep(50); }
                else { break; }
            }
        }
        public int GetSSRControlOn(int ch) { return GetParameter("SSRCTRLON", ch);}

        public void SetSSRTargetTemperature(int ch, float param) { SetParameter("SSRTRGTTEMP", ch, param); }
        public float GetSSRTargetTemperature(int ch) { return GetParameterFloat("SSRTRGTTEMP", ch); }

        public void SetSSRParameterP(int ch, float param) { SetParameter("SSRPARAMP", ch, param); }
        public float GetSSRParameterP(int ch) { return GetParameterFloat("SSRPARAMP", ch); }
        public void SetSSRParameterI(int ch, float param) { SetParameter("SSRPARAMI", ch, param); }
        public float GetSSRParameterI(int ch) { return GetParameterFloat("SSRPARAMI", ch); }
        public void SetSSRParameterD(int ch, float param) { SetParameter("SSRPARAMD", ch, param); }
        public float GetSSRParameterD(int ch) { return GetParameterFloat("SSRPARAMD", ch); }

        public float GetSSRControlRate(int ch) { return GetParameterFloat("SSRCTRLRATE", ch); }

        public int GetSSRRefTemperatureChannel(int ch)
        {
            int result = 0;
            // Fixed table from SSR channel to reference channel: 1→4, 2→5, 3→6, 4→3, 5→7, 6→8; any
            // other ch, including 0, gives -1, which callers need to check before using the
            // result.
            switch (ch)
            {
                case 1:
                    result = 4;
                    break;
                case 2:
                    result = 5;
                    break;
                case 3:
                    result = 6;
                    break;
                case 4:
                    result = 3;
                    break;
                case 5:
                    result = 7;
                    break;
                case 6:
                    result = 8;
                    break;

                default:
                    result = -1;
                    break;
            }
            return result;
        }

        #endregion

        #region 共通

        public ECoolingFanErrorStatus GetFanErrorStatus(ETCCoolingFanChNum ch)
        {
            var status = GetParameter("CFSTATUS", (int)ch);
            ECoolingFanErrorStatus result;
            // 0 maps to PowerOff, 1 to OutOfAssumption, and every other code, negatives included,
            // to None.
            switch (status)
            {
                case 0:
                    result = ECoolingFanErrorStatus.PowerOff;
                    break;
                case 1:
                    result = ECoolingFanErrorStatus.OutOfAssumption;
                    break;

                default:
                    result = ECoolingFanErrorStatus.None;
                    break;
            }
            return result;
        }

        #endregion

        #region 冷却ファン

        public void SetCFControlOn(int ch, int onoff) { throw new System.NotImplementedException(); }
        public int GetCFControlOn(int ch) { throw new System.NotImplementedException(); }

        public void SetCFTargetTemperature(int ch, float temperature) { throw new System.NotImplementedException(); }
        public float GetCFTargetTemperature(int ch) { throw new System.NotImplementedException(); }

        public void SetCFParameterP(int ch, float param) { throw new System.NotImplementedException(); }
        public float GetCFParameterP(int ch) { throw new System.NotImplementedException(); }
        public void SetCFParameterI(int ch, float param) { throw new System.NotImplementedException(); }
        public float GetCFParameterI(int ch) { throw new System.NotImplementedException(); }
        public void SetCFParameterD(int ch, float param) { throw new System.NotImplementedException(); }
        public float GetCFParameterD(int ch) { throw new System.NotImplementedException(); }

        #endregion

        public void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status)
        {
            // Outputs are reset first, so an empty reply leaves temp 0 and status OK, and a
            // one-entry reply keeps status OK. Entry 0 is parsed as an invariant-culture float,
            // entry 1 as an int cast to EThermoSensorStatus without checking that the enum defines
            // it, and further entries are ignored.
            temp = 0;
            status = EThermoSensorStatus.OK;
            var parameter = GetParameterStringList("CURRTEMP", ch);
            for (int i = 0; i < parameter.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        temp = float.Parse(parameter[i], System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case 1:
                        status = (EThermoSensorStatus)int.Parse(parameter[i]);
                        break;
                }
            }
        }

        /// <summary>
        /// Alarm temperature is per channel, while RPROOF, INTSTDR and the offset use channel 1
        /// only.
        /// </summary>
        public float GetAlarmTemperature(int ch) { return GetParameterFloat("ALMTEMP", ch); }
        public void SetAlarmTemperature(int ch, float param) { SetParameter("ALMTEMP", ch, param); }

        public void SetRPROOF(float param) { SetParameter("RPROOF", 1, param); }
        public float GetINTSTDR() { return GetParameterFloat("INTSTDR", 1); }

        public float GetOffsetTemp_degree() { return GetParameterFloat("OFFSETTEMP", 1); }
        public void SetOffsetTemp_degree(float param) { SetParameter("OFFSETTEMP", 1, param); }

        #region DeviceWemory追加

        /// <summary>
        /// Coefficients A and B are separate per-channel float reads and writes; no relation
        /// between them is enforced here.
        /// </summary>
        public void SetSSRTTCOEFA(int ch, float param) { SetParameter("SSRTTCOEFA", ch, param); }
        public float GetSSRTTCOEFA(int ch) { return GetParameterFloat("SSRTTCOEFA", ch); }

        public void SetSSRTTCOEFB(int ch, float param) { SetParameter("SSRTTCOEFB", ch, param); }
        public float GetSSRTTCOEFB(int ch) { return GetParameterFloat("SSRTTCOEFB", ch); }

        /// <summary>
        /// 温度制御開始からの経過時間(S)を返却する
        /// </summary>
        /// <param name="ch">取得チャンネル</param>
        /// <returns>経過時間(温度制御開始～S)</returns>
        public float GetSSRTTONCTRL(int ch)
        {
            return GetParameterFloat("SSRTTONCTRL", ch);
        }

        #endregion
    }
}
