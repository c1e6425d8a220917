using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    public interface ITemperatureControlHeater
    {
        void SetAutoControl(AnalogHeaterID analogHeaterId, OnOff onOff);
        OnOff GetAutoControl(AnalogHeaterID analogHeaterId);
        void SetTargetTemp(AnalogHeaterID analogHeaterId, float destTemp);
        float GetTargetTemp(AnalogHeaterID analogHeaterId);
        void SetParameterP(AnalogHeaterID analogHeaterId, float pValue);
        float GetParameterP(AnalogHeaterID analogHeaterId);
        void SetParameterI(AnalogHeaterID analogHeaterId, float iValue);
        float GetParameterI(AnalogHeaterID analogHeaterId);
        void SetParameterD(AnalogHeaterID analogHeaterId, float dValue);
        float GetParameterD(AnalogHeaterID analogHeaterId);
        float GetControlRate(AnalogHeaterID analogHeaterId);
        /// <summary>
        /// Manual control is its own flag, set and read apart from SetAutoControl.
        /// </summary>
        void SetManualControl(AnalogHeaterID analogHeaterId, OnOff onOff);
        OnOff GetManualControl(AnalogHeaterID analogHeaterId);
        void SetCoefA(AnalogHeaterID analogHeaterId, float coefA);
        float GetCoefA(AnalogHeaterID analogHeaterId);
        void SetCoefB(AnalogHeaterID analogHeaterId, float coefB);
        float GetCoefB(AnalogHeaterID analogHeaterId);
        float GetActualTargetTemp(AnalogHeaterID analogHeaterId);
        void SetMaxTargetTemp(AnalogHeaterID analogHeaterId, float destTemp);
        float GetMaxTargetTemp(AnalogHeaterID analogHeaterId);
        void SetParameterPID(AnalogHeaterID analogHeaterId, float pValue, float iValue, float dValue);
        /// <summary>
        /// Returns the three gains in one Tuple, the same set SetParameterPID writes in one call.
        /// </summary>
        System.Tuple<float, float, float> GetParameterPID(AnalogHeaterID analogHeaterId);
        void SetCoef(AnalogHeaterID analogHeaterId, float coefA, float coefB);
        /// <summary>
        /// Returns coefficients A and B as a two-item Tuple, the pair SetCoef writes in one call.
        /// </summary>
        System.Tuple<float, float> GetCoef(AnalogHeaterID analogHeaterId);

    }

    /// <summary>
    /// OFF is 0 and ON is 1, the same values as OnOff, which the interface above uses instead.
    /// </summary>
    public enum ITemperature_ONOFF { OFF, ON }
}
