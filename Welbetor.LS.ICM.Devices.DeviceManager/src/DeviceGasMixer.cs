/*
 * Controls a gas mixer over a serial link that it opens itself, unlike the other device classes in
 * this document, which receive a RemoteDeviceSerial from the caller. Settings come from GMParam.
 * The constructor uses it to pick dummy mode and then calls Connect. Connect builds a new
 * RemoteDeviceSerial, sets its logging indexes and timeouts, and installs CommandResultHandler. On
 * an alarm failure code, that handler reads the alarm text and last error ID, then returns the
 * original result. The flow, CO2 and calibration getters and setters each build one command string
 * and pass it to the base class helpers.
 */
using System.Reflection;

using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Util;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// ガスミキサ制御
    /// </summary>
    public class DeviceGasMixer : MiscDeviceBase, IGasMixer, IFlowController, ISerialDevice
    {
        protected override string DeviceID
        {
            get
            {
                return "GM_";
            }
        }
        // 設定情報
        public GasMixerParameters GMParam { get; private set; } = new GasMixerParameters(true);

        /// <summary>
        /// 開かれている
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // Gives false when Remote is still null, for example after a failed first Connect,
                // as well as when the port reports it is not opened.
                return Remote?.IsOpened ?? false;
            }
        }

        /// <summary>
        /// Alarm発生時(StateOfBoard)
        /// </summary>
        protected readonly int AlarmState = 10011;

        /// <summary>
        /// Takes no RemoteDeviceSerial, so Remote stays unset until Connect assigns it.
        /// </summary>
        public DeviceGasMixer()
        {
            try
            {
                IsDummy = GMParam.DummyDevice;
                Connect();
            }
            catch
            {
                // Any exception from Connect is logged and swallowed, so construction still
                // completes. Remote may then be null or only partly set up; IsOpen and
                // GetComPortName handle the null case.
                Provider.Current.WriteLog(new TraceLog
                {
                    MethodName = GetType().Name + MethodInfo.GetCurrentMethod().Name,
                    Information = "Failed to create connection at the first time."
                });
            }
        }

        #region ガス流量
        public void SetCO2Pump(OnOff onOff)
        {
            string s6000CommandStr = CombineSetCommandStr("CO2PUMP", ch, (int)onOff);
            SetParameter(s6000CommandStr);
        }

        public OnOff GetCO2Pump()
        {
            string s6000CommandStr = CombineGetCommandStr("CO2PUMP", ch);
            return (OnOff)GetParameter(s6000CommandStr);
        }

        public void SetCO2Conc(float flow, float concentration)
        {
            // flow and concentration travel as two values in one CO2 set command, while GetCO2Conc
            // reads back a single float.
            string s6000CommandStr = CombineSetCommandStr("CO2", ch, flow, concentration);
            SetParameter(s6000CommandStr);
        }
        public float GetCO2Conc()
        {
            string s6000CommandStr = CombineGetCommandStr("CO2", ch);
            return GetParameterFloat(s6000CommandStr);
        }
        public void SetFlow(GasMixerFlowCh mixerCh, float flow)
        {
            // The flow channel enum, cast to int, takes the place of ch, so each flow line is
            // addressed by its own number.
            string s6000CommandStr = CombineSetCommandStr("FLOW", (int)mixerCh, flow);
            SetParameter(s6000CommandStr);
        }

        public float GetFlow(GasMixerFlowCh mixerCh)
        {

            string s6000CommandStr = CombineGetCommandStr("FLOW", (int)mixerCh);
            return GetParameterFloat(s6000CommandStr);
        }

        public void SetSlope(float slope)
        {
            // FIXEDNUMA takes the slope and FIXEDNUMB the intercept; both are written and read as
            // floats.
            string commandStr = CombineSetCommandStr("FIXEDNUMA", ch, slope);
            SetParameter(commandStr);
        }

        public float GetSlope()
        {
            string commandStr = CombineGetCommandStr("FIXEDNUMA", ch);
            return GetParameterFloat(commandStr);
        }

        public void SetIntercept(float intercept)
        {
            string commandStr = CombineSetCommandStr("FIXEDNUMB", ch, intercept);
            SetParameter(commandStr);
        }

        public float GetIntercept()
        {
            string commandStr = CombineGetCommandStr("FIXEDNUMB", ch);
            return GetParameterFloat(commandStr);
        }


        /// <summary>
        /// Controllerからのデータを取得する(Statusコマンド)
        /// </summary>
        public string GetGasMixerStatus(GasMixerControllerCh controllerCh)
        {
            // controllerCh, cast to int, takes the place of ch, and the reply is returned as raw
            // text.
            string commandStr = CombineGetCommandStr("STATUS", (int)controllerCh);
            return GetParameterString(commandStr);
        }
        #endregion

        public int GetInt()
        {
            string commandStr = CombineGetCommandStr("INT", ch);
            return GetParameter(commandStr);
        }


        public string GetBoardRev()
        {
            string commandStr = CombineGetCommandStr("BDREV", ch);
            return GetParameterString(commandStr);
        }

        public string GetLastErrorID()
        {
            string commandStr = CombineGetCommandStr("ERRID", ch);
            return GetParameterString(commandStr);
        }

        public void LoadInit()
        {
            // LOADINIT, LOADMEM and SAVEMEM are set commands with no value argument beyond ch.
            string commandStr = CombineSetCommandStr("LOADINIT", ch);
            SetParameter(commandStr);
        }
        public void LoadMemory()
        {
            string commandStr = CombineSetCommandStr("LOADMEM", ch);
            SetParameter(commandStr);
        }
        public void SaveMemory()
        {
            string commandStr = CombineSetCommandStr("SAVEMEM", ch);
            SetParameter(commandStr);
        }

        /// <summary>
        /// Build Timeを取得する
        /// </summary>
        public string GetBuildTime()
        {
            string commandStr = CombineGetCommandStr("BUILDTIME", ch);
            return GetParameterString(commandStr);
        }
        /// <summary>
        /// Versionを取得する
        /// </summary>
        public string GetVersion()
        {
            string commandStr = CombineGetCommandStr("VER", ch);
            return GetParameterString(commandStr);
        }

        #region Errorの取得
        public string GetAlarm()
        {
            string commandStr = CombineGetCommandStr("ALM", ch);
            return GetParameterString(commandStr);
        }
        #endregion


        /// <summary>
        /// 接続しているCom Port名を取得する
        /// Dummyの場合は"Dummy"を返す
        /// </summary>
        public string GetComPortName()
        {
            // Dummy mode always reports the text "Dummy". Otherwise this reads Remote, and gives
            // null if the first connection failed.
            return IsDummy ? "Dummy" : Remote?.PortName;
        }

        // Special
        public object GetDevice()
        {
            return Remote;
        }
        /// <summary>
        /// すでに使用中のPortを使用する場合がある
        /// </summary>
        public void Connect(string portName = null)
        {
            // Dummy mode ignores any portName passed in and uses the emulated port name.
            // Otherwise, a null portName falls back to GMParam.ComPort.
            if (IsDummy)
            {
                portName = TestSiteEmulatedSerialPort.SS2K_MiscDeviceName;
            }
            else if (portName == null)
            {
                portName = GMParam.ComPort;
            }

            // Every call replaces Remote with a new RemoteDeviceSerial, which uses the configured
            // baud rate whichever port is chosen.
            Remote = new RemoteDeviceSerial(portName, GMParam.BaudRate);
            Remote.SerialClient.Peer = "GM";                // for RPC Log
            Remote.CommandNameIndex = 0;                    // Log indexName
            Remote.ResultIndex = 2;                         // Log indexResultに1つ結果がReturnされた場合

            // The same timeout value goes to both the device wrapper and the serial client's read
            // timeout, so the two stay equal.
            int timeout = 1000;
            Remote.Timeout = timeout;
            Remote.SerialClient.PropReadTimeout = timeout;

            // Installed last, after the link and timeouts are configured.
            Remote.CommandResultHandler = CommandResultHandler;
        }
        /// <summary>
        /// COM portを閉じる
        /// </summary>
        public void Disconnect()
        {
            // Returns without closing when Remote is null or not opened.
            if (!IsOpen)
            {
                return;
            }
            Remote?.Close();
        }

        protected virtual bool CommandResultHandler(RemoteDeviceBaseCommandResult result, bool success)
        {
            // Alarm Set中の場合
            if (success == false && result?.ErrorCode == AlarmState)
            {
                try
                {
                    // 再帰的呼出しによる無限ループを防ぐ
                    Remote.CommandResultHandler = (r, s) => true;

                    // While the stub handler is installed, these two queries pass its check as
                    // successes. Their return values are not kept here.
                    GetAlarm();
                    GetLastErrorID();
                }
                catch
                {
                    // 例外無視
                }
                finally
                {
                    // Runs even if the queries throw, so later commands are checked by this method
                    // again.
                    Remote.CommandResultHandler = CommandResultHandler;
                }
            }
            // The original success flag is returned unchanged: the alarm queries only add reads
            // and never turn a failure into success.
            return success;
        }

        /// <summary>
        /// Explicit interface member that exposes the base IsDummy to ISerialDevice callers.
        /// </summary>
        bool ISerialDevice.IsDummy => IsDummy;
    }
}
