/*
 * Declares the settings accessor and controller contracts for environment control: temperature,
 * CO2 concentration and gas flow, water supply, and the attached heater, sensor, board and utility
 * devices. Settings are exposed as setting-item objects, and the controller adds saving,
 * temperature setting, restart and stop operations, and concentration conversions.
 * ICanExecutUpdate has a single method for raising command re-evaluation.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Enable flags and set values come back as setting items, while mounting and selection states
    /// are plain read-only booleans.
    /// </summary>
    public interface IEnvironmentControlParameterAccessor
    {
        /// <summary> TemperatureControl設定の有効無効 </summary>
        BoolSettingItemBase IsTemperatureControlEnabled { get; }
        /// <summary> 温度設定値設定値 </summary>
        NumericSettingItemBase<decimal> ChamberTemperature_degree { get; }

        /// <summary> CO2制御有効かどうか /// </summary>
        BoolSettingItemBase IsCO2ControlEnabled { get; }
        /// <summary> Flow制御の有効無効 /// </summary>
        BoolSettingItemBase IsFlowControlEnabled { get; }
        /// <summary> CO2Flow制御の表示有効無効 /// </summary>
        BoolSettingItemBase IsCO2FlowControlVisible { get; }
        /// <summary> CO2Concentration設定値 </summary>
        NumericSettingItemBase<decimal> CO2Concentration_percent { get; }
        /// <summary> CO2Gasflow設定値 </summary>
        NumericSettingItemBase<decimal> CO2Gasflow_mlPerMin { get; }

        bool IsVariableTemperatureSettingEnabled { get; }

        bool IsChamberMounted { get; }
        bool IsTubePumpMounted { get; }
        ETubePumpType TubePumpType { get; }

        /// <summary> 給水の有効無効 </summary>
        BoolSettingItemBase IsWaterSupplyEnabled { get; }
        bool IsWaterSupplySelectionEnabled { get; }


        string CurrentTemperatureCaption { get; }

        /// <summary>
        /// The destination comes first and the source second, in both copy methods.
        /// </summary>
        void CopyNumeriSettingItem(NumericSettingItemBase<decimal> dst, NumericSettingItemBase<decimal> src);
        void CopyBoolSettingItem(BoolSettingItemBase dst, BoolSettingItemBase src);
    }

    /// <summary>
    /// 環境制御Controller
    /// </summary>
    public interface IEnvironmentController
    {
        bool IsStatusCheckEnabled { get; set; }

        void SaveSetting();

        /// <summary>
        /// Takes an explicit path, whereas the parameterless overload has none.
        /// </summary>
        void SaveSetting(string path);

        void SetTemperature(float targetTemp_degree);

        ICM.Devices.DeviceInterface.ICM.ITemperature2 TemperatureControllerDevice { get; set; }

        ICM.Devices.DeviceInterface.ITemperatureControlHeater TemperatureControlHeater { get; set; }

        ICM.Devices.DeviceInterface.ITemperatureContorolSensor TemperatureContorolSensor { get; set; }

        ICM.Devices.DeviceInterface.ITemperatureContorolBoard TemperatureControlBoard { get; set; }

        ICM.Devices.DeviceInterface.IUtility UtilityDevice { get; set; }

        ICM.Devices.DeviceInterface.IUtility DevUtil { get; set; }

        bool IsTemperatureControlEnabled { get; set; }

        /// <summary>
        /// The temperature is kept as a decimal here, while SetTemperature takes a float.
        /// </summary>
        decimal SettingChamberTemperature_degree { get; set; }

        void RestartAll();

        void StopAll();

        decimal CurrentSampleEstimationTemperature_degree { get; }

        EnvironmentControlInfo GetInfo();

        IEnvironmentControlParameterAccessor GetAccessor();

        /// <summary>
        /// Both conversions take the gas flow as an int and the concentration as a double in
        /// percent. One maps a requested concentration to a control value, and the other maps a
        /// measured value to an estimate.
        /// </summary>
        double GetControlConcentration_pct(int gassFlow_mlPerMin, double concentration_pct);
        double GetEstimateConcentration_pct(int gassFlow_mlPerMin, double measuredConcentration_pct);

        /// <summary>
        /// Holds the concentration range as double bounds and can be replaced through the setter.
        /// </summary>
        MinMax<double> ConcentrationMinMax { get; set; }
    }

    public interface ICanExecutUpdate
    {
        void RaiseCanExecuteChanged();
    }
}
