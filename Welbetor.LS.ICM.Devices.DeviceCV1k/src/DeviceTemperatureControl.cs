using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using CV1K = Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    /// <summary>
    /// Class to operate the temperature controller that is integrated with the device.
    /// <remarks>
    ///	This class has the role by order of device object.
    /// </remarks>
    /// </summary>
    public class DeviceTemperatureControl : DeviceXXX, ITemperature
    {
        /// <summary>
        /// calculate temperature difference between chamber and lens surface
        /// </summary>
        private const double TEMP_CALC_A = 0.45;

        private const double TEMP_CALC_B = 0.2;

        /// <summary>
        /// DeviceTemperatureControl constructor
        /// </summary>
        public DeviceTemperatureControl(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {
            // Every command this class sends carries the "TC_" prefix, so the parameter names
            // below are sent with it, for example "TC_DAMODE".
            this.PrimaryChar = "TC_";
        }

        #region ITemperature implement

        #region Direct Access
        /// <summary>
        /// Acquire the driving method of the heater of the temperature control.
        /// </summary>
        /// <returns>0:SSR 1:DA</returns>
        public int GetDAMode()
        {
            // PrimaryChar is set again before each call and not only in the constructor, so the
            // "TC_" prefix is in place on every call made through this object.
            this.PrimaryChar = "TC_";
            // The channel is fixed at 1, so a caller cannot read the drive mode of any other
            // heater channel through this method.
            return this.GetParameter("DAMODE", 1);
        }

        /// <summary>
        /// Acquires the interval of the direct access method heater of temperature control.
        /// </summary>
        /// <returns>Loop interval time in microsecond</returns>
        public int GetDACycleTime()
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("DACYCLE");
        }

        /// <summary>
        /// Sets the interval of the direct access method heater of temperature control.
        /// </summary>
        /// <param name="param">Loop interval time in microsecond Range can be set is 50000-1000000.</param>
        public void SetDACycleTime(int param)
        {
            this.PrimaryChar = "TC_";
            // The cycle time is a single setting for all heaters and is sent on channel 0. The
            // value is passed through without any check against the documented range of
            // 50000-1000000.
            this.SetParameter("DACYCLE", 0, param);
        }

        /// <summary>
        /// Get the direct access method heater control execute flag.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>0:Temperature control stopped 1:Temperature control executing</returns>
        public int GetDAControlOn(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("DACTRLON", ch);
        }

        /// <summary>
        /// Sets the direct access method heater control execute flag.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">0:none 1:Start temperature control.</param>
        public void SetDAControlOn(int ch, int param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DACTRLON", ch, param);
        }

        /// <summary>
        /// Acquires the execution of the sub-target temperature of the direct access method heater of the temperature control.
        /// </summary>
        /// <param name="subCh">1: fix value</param>
        /// <returns>0:subtemperature control stopped 1:subtemperature control executing</returns>
        public int GetDASubControlOn(int subCh)
        {
            this.PrimaryChar = "TC_";
            // The heater channel is fixed at 1 and only the sub channel varies, so this reads a
            // value from a nested index: heater 1, sub channel subCh.
            return this.GetParameter("DASUBCTRLON", 1, subCh);
        }

		/// <summary>
        /// Direct access type heater temperature Sub
        /// The execute Sub target temperature control direct access method of heater of the temperature control.
        /// </summary>
        /// <param name="subCh">1: fix value</param>
        /// <param name="param">0:none 1:Start temperature control.</param>
        public void SetDASubControlOn(int subCh, int param)
        {
            this.PrimaryChar = "TC_";
            // The value is written to heater channel 1 at sub channel subCh. No other heater
            // channel can be reached through this method.
            this.SetParameter("DASUBCTRLON", 1, subCh, param);
        }
        /// <summary>
        /// Direct access method of heater temperature setting of temperature control.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <returns>In celsius</returns>
        public float GetDATargetTemperature(int ch)
        {
            this.PrimaryChar = "TC_";
            // Temperatures travel as floats. A reading of 37.2 on this channel comes back as the
            // float 37.2, in degrees Celsius.
            return this.GetParameterFloat("DATRGTTEMP", ch);
        }

        /// <summary>
        /// Direct access method of heater temperature setting of temperature control.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <param name="param">In celsius.Defined by the specifications for each hardware equipped.</param>
        public void SetDATargetTemperature(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DATRGTTEMP", ch, param);
        }

        /// <summary>
        /// Direct access method of heater standard temperature channel acquisition of temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>0-8 1PT100-PT100CH1-PT100CH8</returns>
        public int GetDARefTemperatureChannel(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("DAREFTMCH", ch);
        }

        /// <summary>
        /// Direct access method of heater standard temperature channel setting of temperature control.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <param name="param">0-8 1PT100-PT100CH1-PT100CH8</param>
        public void SetDARefTemperatureChannel(int ch, int param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DAREFTMCH", ch, param);
        }

        /// <summary>
        /// Acquire the P parameter of the temperature control direct access method heater.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetDAParameterP(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("DAPARAMP", ch);
        }

        /// <summary>
        /// Acquire the P parameter of the temperature control direct access method heater.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetDAParameterP(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DAPARAMP", ch, param);
        }

        /// <summary>
        /// Direct access method of heater I parameter acquisition of temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetDAParameterI(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("DAPARAMI", ch);
        }

        /// <summary>
        /// Direct access method of heater I parameter setting of temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetDAParameterI(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DAPARAMI", ch, param);
        }

        /// <summary>
        /// Direct access method of heater D parameter acquisition of temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetDAParameterD(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("DAPARAMD", ch);
        }

        /// <summary>
        /// Direct access method of heater D parameter setting of temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetDAParameterD(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DAPARAMD", ch, param);
        }

        /// <summary>
        /// Direct access method of the Heater maximum output voltage acquisition the temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>In volts[V].Voltage heater for the temperature control to 100% when the output.</returns>
        public float GetDAMaxVolt(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("DAMAXVOLT", ch);
        }

        /// <summary>
        /// Direct access method of the Heater maximum output voltage acquisition the temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control.</param>
        /// <param name="param">In volts[V].Voltage heater for the temperature control to 100% when the output.</param>
        public void SetDAMaxVolt(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("DAMAXVOLT", ch, param);
        }

        #endregion

        #region SSR

        /// <summary>
        /// Acquires the cycle time of the SSR of the temperature controller.
        /// </summary>
        /// <returns>Milliseconds (ms)</returns>
        public int GetSSRCycleTime()
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("SSCYCLE");
        }

        /// <summary>
        /// Sets the cycle time of the SSR of the temperature controller.
        /// Time in milliseconds [ms], Range can be set is 50000-1000000.
        /// </summary>
        public void SetSSRCycleTime(int param)
        {
            this.PrimaryChar = "TC_";
            // SSR cycle time is also a single setting for all channels and is sent on channel 0.
            // The value is not checked against the documented range.
            this.SetParameter("SSCYCLE", 0, param);
        }

        /// <summary>
        /// Acquire the execution flag of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <returns>0:none 1: Temperature controler</returns>
        public int GetSSRControlOn(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("SSCTRLON", ch);
        }

        /// <summary>
        /// Sets the execution flag of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <param name="param">0:none 1: Temperature controler</param>
        public void SetSSRControlOn(int ch, int param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSCTRLON", ch, param);
        }

        /// <summary>
        /// Acquire the set temperature of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <returns>In celsius</returns>
        public float GetSSRTargetTemperature(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("SSTRGTTEMP", ch);
        }

        /// <summary>
        /// Sets the set temperature of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <param name="param">In Celsius 0-100</param>
        public void SetSSRTargetTemperature(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSTRGTTEMP", ch, param);
        }

        /// <summary>
        /// Acquire the reference temperature channel of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <returns>0 -8;1: PT100;2: PT100CH18：PT100CH8</returns>
        public int GetSSRRefTemperatureChannel(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameter("SSREFTMCH", ch);
        }

        /// <summary>
        /// Set the reference temperature channel of SSR temperature controller.
        /// </summary>
        /// <param name="ch">1:heater control</param>
        /// <param name="param">0 -8;1: PT100;2: PT100CH18：PT100CH8</param>
        public void SetSSRRefTemperatureChannel(int ch, int param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSREFTMCH", ch, param);
        }

        /// <summary>
        /// Acquire the SSR temperature controller P parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetSSRParameterP(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("SSPARAMP", ch);
        }

        /// <summary>
        /// Sets the SSR temperature controller P parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetSSRParameterP(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSPARAMP", ch, param);
        }

        /// <summary>
        /// Acquire the SSR temperature controller I parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetSSRParameterI(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("SSPARAMI", ch);
        }

        /// <summary>
        /// Sets the SSR temperature controller I parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetSSRParameterI(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSPARAMI", ch, param);
        }

        /// <summary>
        /// Acquire the SSR temperature controller D parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>Heat (watt)/Temperature deviation(℃)</returns>
        public float GetSSRParameterD(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("SSPARAMD", ch);
        }

        /// <summary>
        /// Sets the SSR temperature controller D parameter.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">Heat (watt)/Temperature deviation(℃)</param>
        public void SetSSRParameterD(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSPARAMD", ch, param);
        }

        /// <summary>
        /// Direct access method of the Heater maximum output voltage acquisition the temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <returns>In volts[V].Voltage heater for the temperature control to 100% when the output.</returns>
        public float GetSSRMaxVolt(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("SSMAXVOLT", ch);
        }

        /// <summary>
        /// Direct access method of the Heater maximum output voltage acquisition the temperature control.
        /// </summary>
        /// <param name="ch">1:Heater control</param>
        /// <param name="param">In volts[V].Voltage heater for the temperature control to 100% when the output.</param>
        public void SetSSRMaxVolt(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("SSMAXVOLT", ch, param);
        }
        #endregion

        #region Common
        /// <summary>
        /// Acquire the current temperature of the target channel.
        /// </summary>
        /// <param name="ch">PT100 sensor. If you specify PT100, an analysis of the thermo-formula PT100
		/// CH1 - PT100 CH1 to PT100 CH8 - PT100 CH8</param>
        /// <returns>The current temperature in units of.</returns>
        public float GetCurrentTemperature(int ch)
        {
            this.PrimaryChar = "TC_";
            // This overload returns only the temperature. The overload below also reads the sensor
            // status from the same "CURRTEMP" reply.
            return this.GetParameterFloat("CURRTEMP", ch);
        }
        /// <summary>
        /// Reads a temperature and a sensor status from a single "CURRTEMP" reply. The reply's
        /// first field is parsed as the temperature and its second as the status.
        /// </summary>
        public void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status)
        {
            this.PrimaryChar = "TC_";
            // Both outputs are reset first. If the reply has no fields, the caller gets temp 0 and
            // status OK. If it has only one field, status stays OK.
            temp = 0;
            status = EThermoSensorStatus.OK;

            List<string> stList = this.GetParameterStringList("CURRTEMP", ch);
            // Fields after the second are ignored. The temperature is parsed with float.Parse
            // using the invariant culture and the status with int.Parse, and a field that fails
            // to parse throws a FormatException.
            for (int i = 0; i < stList.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        temp = float.Parse(stList[i], System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case 1:
                        // The status integer is cast to the enum without any check, so a code the
                        // enum does not define is passed through as a bare number.
                        status = (EThermoSensorStatus)(int.Parse(stList[i]));
                        break;
                }
            }
        }

        /// <summary>
        /// Acquires the temperature of the upper limit alarm of the sensor channel.
        /// </summary>
        /// <param name="ch">Sensor channel number (1-8)</param>
        /// <returns>In Celsius</returns>
        public float GetAlarmTemperature(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("ALMTEMP", ch);
        }

        /// <summary>
        /// Sets the temperature of the upper limit alarm of the sensor channel.
        /// </summary>
        /// <param name="ch">Sensor channel number (1-8)</param>
        /// <param name="param">In Celsius</param>
        public void SetAlarmTemperature(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("ALMTEMP", ch, param);
        }

        /// <summary>
        /// Acquire the lower limit alarm temperature sensor channel.
        /// </summary>
        /// <param name="ch">Sensor channel number (1-8)</param>
        /// <returns>In Celsius</returns>
        public float GetAlarmLowTemperature(int ch)
        {
            this.PrimaryChar = "TC_";
            return this.GetParameterFloat("ALMLOWTEMP", ch);
        }

        /// <summary>
        /// Sets the lower limit alarm temperature sensor channel.
        /// </summary>
        /// <param name="ch">Sensor channel number (1-8)</param>
        /// <param name="param">In Celsius</param>
        public void SetAlarmLowTemperature(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("ALMLOWTEMP", ch, param);
        }

        /// <summary>
        /// Setting the temperature (°C) of the resistance value converted interface board pt100 sensor.
        /// </summary>
        /// <param name="ch">1-8:PT100-1 - PT100-8 9:object lens 10:stageincubator</param>
        /// <param name="param">In Celsius</param>
        public void SetPT100R(int ch, float param)
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("TEMPPT100R", ch, param);
        }

        /// <summary>
        /// Save to the device all of temperature control system of the current parameter value.
        /// </summary>
        public void SaveMem()
        {
            this.PrimaryChar = "TC_";
            // The trailing 0 is a placeholder channel. This call sends a command and carries no
            // value.
            this.SetParameter("SAVE_MEM", 0);
        }

        /// <summary>
        /// Load all the parameters of the temperature control system from the device to the PC.
        /// </summary>
        public void LoadMem()
        {
            this.PrimaryChar = "TC_";
            this.SetParameter("LOAD_MEM", 0);
        }

        /// <summary>
        /// [eX1]Load the initial parameters of the temperature control system to the device.
        /// </summary>
        public void LoadInitEx1()
        {
            this.PrimaryChar = "TC_";
            // This sends "LOAD_INIT_EX" on channel 1 with the value 0. The 1 in the method name
            // matches the channel number.
            this.SetParameter("LOAD_INIT_EX", 1, 0);
        }

        #endregion

        #endregion

        #region method

        /// <summary>
        /// Measured value of the nest temperature (degree Celsius).
        /// </summary>
        public float GetCurrentChamberTemperature()
        {
            // Channel 9 is read and TEMP_CALC_A is subtracted from it. For example, a reading of
            // 37.45 gives 37.45 - 0.45 = 37.0 degrees Celsius.
            return (float)this.GetCurrentTemperature(9) - (float)TEMP_CALC_A;
        }

        /// <summary>
        /// Setting value of the nest temperature (degree Celsius).
        /// </summary>
        public void SetChamberTemperature(float param)
        {
            // Each heater gets its own offset above the requested chamber value. For a request of
            // 37.0, heater 3 is set to 37.45 and heater 4 to 37.2.
            this.SetDATargetTemperature(3, param + (float)TEMP_CALC_A);//Heater3 = PT100-1
            // If this offset is changed, GetSettingChamberTemperature does not need to change,
            // because it reads back only heater 3.
            this.SetDATargetTemperature(4, param + (float)TEMP_CALC_B);//Heater4 = PT100-2
        }

        /// <summary>
        /// Setting value of the nest temperature (degree Celsius).
        /// </summary>
        public float GetSettingChamberTemperature()
        {
            // This removes the same TEMP_CALC_A offset that SetChamberTemperature added to heater
            // 3, so a set of 37.0 reads back as 37.0. The value of heater 4 is not consulted.
            return this.GetDATargetTemperature(3) - (float)TEMP_CALC_A;//Heater3 = PT100-1
        }

        /// <summary>
        /// Sets the lens heater heating temperature.
        /// </summary>
        /// <param name="temp_degree">Temperature of the lens heater. Celsius temperature in degrees.</param>
        public void SetLensHeaterTemperature(float temp_degree)
        {
            // The lens heater is DA channel 1, and the value is written with no offset.
            this.SetDATargetTemperature(1, temp_degree);
        }
        /// <summary>
        /// Enable Heater CTRL
        /// </summary>
        public void StartTemperatureControl()
        {
            // Start turns on DA channels 1, 3 and 4 and SSR channel 1 only. Stop also turns off DA
            // channels 2 and 5 and SSR channel 2, so after a stop every listed channel is off,
            // whatever state it was in.
            this.SetDAControlOn(1, 1);
            this.SetDAControlOn(3, 1);
            this.SetDAControlOn(4, 1);
            this.SetSSRControlOn(1, 1);
        }

        /// <summary>
        /// Disable Heater CTRL
        /// </summary>
        public void StopTemperatureControl()
        {
            // Each channel is sent as its own command. If one send fails partway, the channels
            // that follow it keep their previous state.
            this.SetDAControlOn(1, 0);
            this.SetDAControlOn(2, 0);
            this.SetDAControlOn(3, 0);
            this.SetDAControlOn(4, 0);
            this.SetDAControlOn(5, 0);
            this.SetSSRControlOn(1, 0);
            this.SetSSRControlOn(2, 0);
        }

        /// <summary>
        /// Sets the Heater heating PID value.
        /// </summary>
        /// <param name="heaterCh">Heater Channel</param>
        /// <param name="p">Proportional Parameter</param>
        /// <param name="i">Integral Parameter</param>
        /// <param name="d">Diferential Parameter</param>
        public void SetDaPID(CV1K.EDaCtrlChNum heaterCh, float p, float i, float d)
        {
            this.SetDAParameterP((int)heaterCh, p);
            this.SetDAParameterI((int)heaterCh, i);
            this.SetDAParameterD((int)heaterCh, d);
        }

        /// <summary>
        /// Sets the SSR heating PID value.
        /// </summary>
        /// <param name="heaterCh">Heater Channel</param>
        /// <param name="p">Proportional Parameter</param>
        /// <param name="i">Integral Parameter</param>
        /// <param name="d">Diferential Parameter</param>
        /// <param name="ct">SSR Cycle Time</param>
        public void SetSsrPID(CV1K.ESsCtrlChNum heaterCh, float p, float i, float d, int ct)
        {
            this.SetSSRParameterP((int)heaterCh, p);
            this.SetSSRParameterI((int)heaterCh, i);
            this.SetSSRParameterD((int)heaterCh, d);
            // The cycle time is global and not set per channel. Setting the PID for one channel
            // also changes the cycle for every SSR channel.
            this.SetSSRCycleTime(ct);
        }

        #endregion
    }
}
