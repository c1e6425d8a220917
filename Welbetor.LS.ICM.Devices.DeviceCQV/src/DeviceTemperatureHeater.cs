/*
 * Gives typed get and set access to a heater controller's settings, keyed by AnalogHeaterID, on
 * top of the MiscDeviceBase helpers and the RemoteDeviceSerial passed to the constructor. Each
 * setter packs the heater id as an int, then the value, into an object array and passes it with a
 * fixed keyword to CombineSetCommandStr, then calls SetParameter. Each getter passes only the
 * keyword and id to CombineGetCommandStr and reads back an int or a float. The combined methods at
 * the end call the single-value methods one after another, so each one issues several separate
 * commands. The class holds no fields of its own.
 */
using System;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    public class DeviceTemperatureHeater : MiscDeviceBase, ITemperatureControlHeater
    {
        /// <summary>
        /// Returns the same DeviceID as DeviceTemperatureSensor, so both classes hand the base
        /// class the same prefix.
        /// </summary>
        protected override string DeviceID
        {
            get { return "TC_"; }
        }

        /// <summary>
        /// DeviceTemperatureSensor does not override ParameterIndex, so the two classes differ
        /// here: this one supplies 3 and the sensor class uses the base class's value.
        /// </summary>
        protected override int ParameterIndex
        {
            get { return 3; }
        }

        //
        // Init
        //
        public DeviceTemperatureHeater(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        //
        // Auto control
        //
        public void SetAutoControl(AnalogHeaterID analogHeaterId, OnOff onOff)
        {
            // Both enums are cast to int, so they go into the command as numbers, with the heater
            // id first and the on/off state second.
            var param = new object[] { (int)analogHeaterId, (int)onOff };
            var cmd = CombineSetCommandStr("HTRCTRLON", param);
            SetParameter(cmd);
        }
        public OnOff GetAutoControl(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRCTRLON", (int)analogHeaterId);
            // Casting the returned int to OnOff does not throw for numbers outside OnOff's named
            // members, so a caller can get an unnamed OnOff value.
            return (OnOff)GetParameter(cmd);
        }

        //
        // Target Temp
        //
        public void SetTargetTemp(AnalogHeaterID analogHeaterId, float destTemp)
        {
            var param = new object[] { (int)analogHeaterId, destTemp };
            var cmd = CombineSetCommandStr("HTRTRGTTEMP", param);
            SetParameter(cmd);
        }
        public float GetTargetTemp(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRTRGTTEMP", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        //
        // PID parameters
        //
        public void SetParameterP(AnalogHeaterID analogHeaterId, float pValue)
        {
            var param = new object[] { (int)analogHeaterId, pValue };
            var cmd = CombineSetCommandStr("HTRPARAMP", param);
            SetParameter(cmd);
        }
        public float GetParameterP(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRPARAMP", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }
        public void SetParameterI(AnalogHeaterID analogHeaterId, float iValue)
        {
            var param = new object[] { (int)analogHeaterId, iValue };
            var cmd = CombineSetCommandStr("HTRPARAMI", param);
            SetParameter(cmd);
        }
        public float GetParameterI(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRPARAMI", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }
        public void SetParameterD(AnalogHeaterID analogHeaterId, float dValue)
        {
            var param = new object[] { (int)analogHeaterId, dValue };
            var cmd = CombineSetCommandStr("HTRPARAMD", param);
            SetParameter(cmd);
        }
        public float GetParameterD(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRPARAMD", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        //
        // Control Rate
        //
        public float GetControlRate(AnalogHeaterID analogHeaterId)
        {
            // The control rate has a getter but no setter, so this class can only read it.
            var cmd = CombineGetCommandStr("HTRCTRLRATE", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        //
        // Manual control
        //
        public void SetManualControl(AnalogHeaterID analogHeaterId, OnOff onOff)
        {
            // Manual switching uses the HTRON keyword and auto control uses HTRCTRLON, so this
            // class sets the two independently and does not stop both from being on at once.
            var param = new object[] { (int)analogHeaterId, (int)onOff };
            var cmd = CombineSetCommandStr("HTRON", param);
            SetParameter(cmd);
        }
        public OnOff GetManualControl(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRON", (int)analogHeaterId);
            return (OnOff)GetParameter(cmd);
        }

        //
        // Coef of T to T temp conversion
        //
        public void SetCoefA(AnalogHeaterID analogHeaterId, float coefA)
        {
            var param = new object[] { (int)analogHeaterId, coefA };
            var cmd = CombineSetCommandStr("HTRTTCOEFA", param);
            SetParameter(cmd);
        }

        public float GetCoefA(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRTTCOEFA", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        public void SetCoefB(AnalogHeaterID analogHeaterId, float coefB)
        {
            var param = new object[] { (int)analogHeaterId, coefB };
            var cmd = CombineSetCommandStr("HTRTTCOEFB", param);
            SetParameter(cmd);
        }

        public float GetCoefB(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRTTCOEFB", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        public float GetActualTargetTemp(AnalogHeaterID analogHeaterId)
        {
            // This value is read with its own HTRTTONCTRL keyword and is not computed from
            // GetTargetTemp.
            var cmd = CombineGetCommandStr("HTRTTONCTRL", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        /// <summary>
        /// This class does not check that a later SetTargetTemp value stays at or below this
        /// maximum.
        /// </summary>
        public void SetMaxTargetTemp(AnalogHeaterID analogHeaterId, float destTemp)
        {
            var param = new object[] { (int)analogHeaterId, destTemp };
            var cmd = CombineSetCommandStr("HTRTTMAX", param);
            SetParameter(cmd);
        }
        public float GetMaxTargetTemp(AnalogHeaterID analogHeaterId)
        {
            var cmd = CombineGetCommandStr("HTRTTMAX", (int)analogHeaterId);
            return GetParameterFloat(cmd);
        }

        //
        // Combined functions
        //
        public void SetParameterPID(AnalogHeaterID analogHeaterId, float pValue, float iValue, float dValue)
        {
            // These are three separate commands sent in P, I, D order. If one throws, the earlier
            // gains have already been sent and the later ones have not, so the heater can be left
            // with a mix of old and new gains.
            SetParameterP(analogHeaterId, pValue);
            SetParameterI(analogHeaterId, iValue);
            SetParameterD(analogHeaterId, dValue);
        }
        public Tuple<float, float, float> GetParameterPID(AnalogHeaterID analogHeaterId)
        {
            float p = GetParameterP(analogHeaterId);
            float i = GetParameterI(analogHeaterId);
            float d = GetParameterD(analogHeaterId);

            return new Tuple<float, float, float>(p, i, d);
        }
        public void SetCoef(AnalogHeaterID analogHeaterId, float coefA, float coefB)
        {
            // If writing B throws, A has already been sent, so the heater keeps the new A with the
            // old B.
            SetCoefA(analogHeaterId, coefA);
            SetCoefB(analogHeaterId, coefB);
        }
        public Tuple<float, float> GetCoef(AnalogHeaterID analogHeaterId)
        {
            // Item1 holds coefficient A and Item2 holds coefficient B, each read with its own
            // command.
            float a = GetCoefA(analogHeaterId);
            float b = GetCoefB(analogHeaterId);

            return new Tuple<float, float>(a, b);
        }
    }
}
