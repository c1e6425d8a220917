/*
 * Controls a gas mixer over its own serial link. Remote is assigned in Connect here rather than
 * passed to the constructor, so commands rely on Connect having run first. Most commands get or
 * set one keyword on channel 1 through MiscDeviceBase helpers; a few take a caller-chosen channel,
 * filter, indicator kind or mode instead. Composite calls such as GetFixedNum, SetFixedNum,
 * GetParametersPID and SetParametersPID issue one command per value in sequence.
 * CommandResultHandler sees every reply and, when a command fails with the alarm error code,
 * queries the alarm and last error IDs before passing the failure on.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// CO2 Mixer
    /// </summary>
    public class DeviceGasMixer : MiscDeviceBase, IGasMixerExt, ISerialDevice
    {
        #region Constants
        /// <summary>
        /// Error code that CommandResultHandler compares against failed results to decide whether
        /// to fetch alarm details.
        /// </summary>
        protected readonly int AlarmState = 10011;
        #endregion

        #region Properties

        protected override string DeviceID => "GM_";

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the DeviceGasMixer class.
        /// </summary>
        public DeviceGasMixer(GasMixerParameter param, bool isDummy)
        {
            // The implicit base constructor receives no remote here; Connect builds the link later
            // from this parameter set.
            this.GMParam = param;
            base.IsDummy = isDummy;
        }
        #endregion

        #region Private Functions

        #endregion

        #region IDeviceCQVGasMixer members

        public string GetVersion()
        {
            var cmd = CombineGetCommandStr("VER", 1);
            return GetParameterString(cmd);
        }

        public string GetBuildTime()
        {
            var cmd = CombineGetCommandStr("BUILDTIME", 1);
            return GetParameterString(cmd);
        }

        public int GetBoardRev()
        {
            var cmd = CombineGetCommandStr("BDREV", 1);
            return GetParameter(cmd);
        }

        public void LoadInit(int ch)
        {
            // LoadInit sends ch as its only argument, while LoadMemory and SaveMemory send a fixed
            // 1.
            var cmd = CombineSetCommandStr("LOADINIT", ch);
            SetParameter(cmd);
        }

        public void LoadMemory()
        {
            var cmd = CombineSetCommandStr("LOADMEM", 1);
            SetParameter(cmd);
        }

        public void SaveMemory()
        {
            var cmd = CombineSetCommandStr("SAVEMEM", 1);
            SetParameter(cmd);
        }

        public string GetErrorID(int ch)
        {
            var cmd = CombineGetCommandStr("ERRID", ch);
            return GetParameterString(cmd);
        }

        /// <summary>
        /// ERRID channel 0 is read as the last error and channel 1 as the latest; both go through
        /// GetErrorID.
        /// </summary>
        public string GetLastErrorID() => GetErrorID(0);

        public string GetLatestErrorID() => GetErrorID(1);

        public string GetAlarmID()
        {
            var cmd = CombineGetCommandStr("ALM", 1);
            return GetParameterString(cmd);
        }

        public int GetInt()
        {
            var cmd = CombineGetCommandStr("INT", 1);
            return GetParameter(cmd);
        }

        public void SetInt(int integer)
        {
            var cmd = CombineSetCommandStr("INT", 1, integer);
            SetParameter(cmd);
        }

        public string GetSerialNumber()
        {
            var cmd = CombineGetCommandStr("SN", 1);
            return GetParameterString(cmd);
        }

        public void SetSerialNumber(string serialNumber)
        {
            var cmd = CombineSetCommandStr("SN", 1, serialNumber);
            SetParameter(cmd);
        }

        public string GetProductID()
        {
            var cmd = CombineGetCommandStr("PRODUCTID", 1);
            return GetParameterString(cmd);
        }

        public void SetProductID(string productId)
        {
            var cmd = CombineSetCommandStr("PRODUCTID", 1, productId);
            SetParameter(cmd);
        }

        public OnOff GetSafeMode()
        {
            var cmd = CombineGetCommandStr("SAFEMODE", 1);
            return (OnOff)GetParameter(cmd);
        }

        public void SetSafeMode(OnOff onOff)
        {
            var cmd = CombineSetCommandStr("SAFEMODE", 1, (int)onOff);
            SetParameter(cmd);
        }

        public OnOff GetCO2Pump()
        {
            var cmd = CombineGetCommandStr("CO2PUMP", 1);
            return (OnOff)GetParameter(cmd);
        }

        public void SetCO2Pump(OnOff onOff)
        {
            var cmd = CombineSetCommandStr("CO2PUMP", 1, (int)onOff);
            SetParameter(cmd);
        }

        public List<float> GetCO2Conc(int filter)
        {
            // filter takes the place of the channel argument, and the reply is parsed as a list of
            // floats rather than a single value.
            var cmd = CombineGetCommandStr("CO2", filter);
            return GetParameterFloatList(cmd);
        }

        public void SetCO2Conc(float concentration, float flowRate)
        {
            // Concentration and flow rate are written together in one CO2 command, in that order
            // after channel 1.
            var cmd = CombineSetCommandStr("CO2", 1, concentration, flowRate);
            SetParameter(cmd);
        }

        public float GetFlow(int ch)
        {
            var cmd = CombineGetCommandStr("FLOW", ch);
            return GetParameterFloat(cmd);
        }

        public void SetFlow(int ch, float flowRate)
        {
            var cmd = CombineSetCommandStr("FLOW", ch, flowRate);
            SetParameter(cmd);
        }

        public float GetSlope()
        {
            // Slope and intercept use the FIXEDNUMA and FIXEDNUMB keywords, which the laser power
            // monitor also uses per channel, but here always on channel 1.
            var cmd = CombineGetCommandStr("FIXEDNUMA", 1);
            return GetParameterFloat(cmd);
        }

        public void SetSlope(float slope)
        {
            var cmd = CombineSetCommandStr("FIXEDNUMA", 1, slope);
            SetParameter(cmd);
        }

        public float GetIntercept()
        {
            var cmd = CombineGetCommandStr("FIXEDNUMB", 1);
            return GetParameterFloat(cmd);
        }

        public void SetIntercept(float intercept)
        {
            var cmd = CombineSetCommandStr("FIXEDNUMB", 1, intercept);
            SetParameter(cmd);
        }

        public List<float> GetFixedNum()
        {
            // Makes two separate round trips, in list order: slope at index 0, intercept at index
            // 1.
            return new List<float>()
            {
                GetSlope(),
                GetIntercept()
            };
        }

        public void SetFixedNum(float slope, float intercept)
        {
            // The two writes are independent. SetParameter's result is not checked, so the
            // intercept is still sent after a slope write that returns false, unless that first
            // call throws.
            var cmd = CombineSetCommandStr("FIXEDNUMA", 1, slope);
            SetParameter(cmd);
            cmd = CombineSetCommandStr("FIXEDNUMB", 1, intercept);
            SetParameter(cmd);
        }

        public float GetParameterP()
        {
            var cmd = CombineGetCommandStr("CO2PARAMP", 1);
            return GetParameterFloat(cmd);
        }

        public void SetParameterP(float proportional)
        {
            var cmd = CombineSetCommandStr("CO2PARAMP", 1, proportional);
            SetParameter(cmd);
        }

        public float GetParameterI()
        {
            var cmd = CombineGetCommandStr("CO2PARAMI", 1);
            return GetParameterFloat(cmd);
        }

        public void SetParameterI(float integral)
        {
            var cmd = CombineSetCommandStr("CO2PARAMI", 1, integral);
            SetParameter(cmd);
        }

        public float GetParameterD()
        {
            var cmd = CombineGetCommandStr("CO2PARAMD", 1);
            return GetParameterFloat(cmd);
        }

        public void SetParameterD(float differential)
        {
            var cmd = CombineSetCommandStr("CO2PARAMD", 1, differential);
            SetParameter(cmd);
        }

        public List<float> GetParametersPID()
        {
            // Order is P, I, D, with one query each.
            return new List<float>()
            {
                GetParameterP(),
                GetParameterI(),
                GetParameterD()
            };
        }

        public void SetParametersPID(float proportional, float integral, float differential)
        {
            // Sends three separate commands in P, I, D order; earlier writes stay in effect if a
            // later one fails.
            SetParameterP(proportional);
            SetParameterI(integral);
            SetParameterD(differential);
        }

        public float GetTargetConcentration()
        {
            var cmd = CombineGetCommandStr("CO2TRGT", 1);
            return GetParameterFloat(cmd);
        }

        public void SetTargetConcentration(float concentration)
        {
            var cmd = CombineSetCommandStr("CO2TRGT", 1, concentration);
            SetParameter(cmd);
        }

        public float GetTargetFlowRate()
        {
            var cmd = CombineGetCommandStr("MFCTRGT", 1);
            return GetParameterFloat(cmd);
        }

        public void SetTargetFlowRate(float flowRate)
        {
            var cmd = CombineSetCommandStr("MFCTRGT", 1, flowRate);
            SetParameter(cmd);
        }

        public OnOff GetConcentrationAutoCtrlState()
        {
            var cmd = CombineGetCommandStr("CO2CTRLON", 1);
            return (OnOff)GetParameter(cmd);
        }

        public void SetConcentrationAutoCtrlState(OnOff onOff)
        {
            var cmd = CombineSetCommandStr("CO2CTRLON", 1, (int)onOff);
            SetParameter(cmd);
        }

        public int GetConcentrationSamplingPeriod()
        {
            var cmd = CombineGetCommandStr("CO2CYCLE", 1);
            return GetParameter(cmd);
        }

        public void SetConcentrationSamplingPeriod(int period)
        {
            var cmd = CombineSetCommandStr("CO2CYCLE", 1, period);
            SetParameter(cmd);
        }

        public CO2IndicatorState GetIndicator(CO2Indicator kind)
        {
            // The indicator kind is sent as the channel argument, so each kind is read on its own.
            var cmd = CombineGetCommandStr("IND", (int)kind);
            return (CO2IndicatorState)GetParameter(cmd);
        }

        public void SetIndicator(CO2Indicator kind, CO2IndicatorState state)
        {
            var cmd = CombineSetCommandStr("IND", (int)kind, (int)state);
            SetParameter(cmd);
        }

        public float GetPIDManipulated()
        {
            var cmd = CombineGetCommandStr("CTRLRATE", 1);
            return GetParameterFloat(cmd);
        }

        public List<int> GetStability()
        {
            var cmd = CombineGetCommandStr("STB", 1);
            return GetParameterIntList(cmd);
        }

        public void Reset(int mode)
        {
            // mode fills the channel slot and is sent without validation.
            var cmd = CombineSetCommandStr("RESET", mode);
            SetParameter(cmd);
        }

        #endregion

        #region IDevicesCommunication

        public GasMixerParameter GMParam { get; private set; }

        /// <summary>
        /// False when no remote exists yet, through the null-conditional access and the ??
        /// fallback.
        /// </summary>
        public bool IsOpen => base.Remote?.IsOpened ?? false;

        public void Connect(string portName = null)
        {
            // In dummy mode any given port name is replaced by the emulated port. Otherwise a null
            // name falls back to the configured port, which reads GMParam.SerialCommunication
            // directly, so that path needs GMParam to be set.
            if(base.IsDummy)
                portName = TestSiteEmulatedSerialPort.CQV_MiscDeviceName;
            else if (portName == null)
                portName = GMParam.SerialCommunication.SerialPort;
            // The same value is used for both the command timeout and the serial read timeout.
            int timeout = 1000;

            // A null GMParam falls back to SerialCommunication.BaudRateICM; the port name chosen
            // above is used as is.
            base.Remote = new RemoteDeviceSerial(portName, GMParam?.SerialCommunication.BaudRate ?? Models.ModelData.Schema.SerialCommunication.BaudRateICM);
            // Each remote created here gets the same peer label and reply index settings.
            base.Remote.SerialClient.Peer = "GM";
            base.Remote.CommandNameIndex = 0;
            base.Remote.ResultIndex = 2;
            base.Remote.Timeout = timeout;
            base.Remote.SerialClient.PropReadTimeout = timeout;

            // The handler is installed last, so every command on this remote passes through
            // CommandResultHandler.
            base.Remote.CommandResultHandler = CommandResultHandler;
        }

        public void Disconnect()
        {
            // Returns without doing anything when no remote exists or it is already closed.
            if (IsOpen == false)
                return;

            base.Remote?.Close();
        }

        public object GetDevice()
        {
            return base.Remote;
        }

        /// <summary>
        /// Command 리시브후 결과 수신 핸들러  
        /// </summary>
        protected virtual bool CommandResultHandler(RemoteDeviceBaseCommandResult result, bool success)
        {
            // Only a failed result whose ErrorCode equals AlarmState triggers the follow-up; a
            // null result skips it through the ?. operator.
            if (!success && result?.ErrorCode == AlarmState)
            {
                try
                {
                    // The handler is swapped for one that accepts everything. Otherwise the two
                    // follow-up queries, if they also failed with the alarm code, would re-enter
                    // this branch and recurse.
                    base.Remote.CommandResultHandler = (r, s) => true;
                    // Both replies are discarded and any exception is swallowed, so fetching alarm
                    // details never changes the outcome reported for the original command.
                    _ = this.GetAlarmID();
                    _ = this.GetLastErrorID();
                }
                catch { /* no operation */ }
                finally
                {
                    // Restored in finally so this handler is reinstalled even when a query throws.
                    base.Remote.CommandResultHandler = CommandResultHandler;
                }
            }
            // The original success flag is returned unchanged, whether or not alarm details were
            // fetched.
            return success;
        }


        #endregion

        /// <summary>
        /// Explicit interface member that exposes the base IsDummy flag through ISerialDevice.
        /// </summary>
        bool ISerialDevice.IsDummy => base.IsDummy;
    }
}
