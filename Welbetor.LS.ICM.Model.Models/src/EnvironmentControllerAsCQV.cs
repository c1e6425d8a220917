/*
 * Runs heater control on the analog heater channels and turns sensor readings into an estimated
 * sample temperature. Start and stop switch automatic control for each PID entry, and
 * SetAllDeviceParameter writes heater targets and reads a board offset. Reading
 * CurrentSampleEstimationTemperature_degree first refreshes every sensor's temperature and status,
 * then feeds the selected sensor's value and the offset to the estimator formula. Because the
 * offset is set only in SetAllDeviceParameter, that call must come before estimates if the offset
 * should count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models.ECParam;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Environment controller that drives the heaters through analog heater channels and estimates
    /// sample temperature from one sensor plus a board offset.
    /// </summary>
    public class EnvironmentControllerAsCQV : EnvironmentController
    {
        /// <summary>
        /// Holds the board offset that GetEstimationResultTemperature passes to the estimator; it
        /// stays 0 until SetAllDeviceParameter runs.
        /// </summary>
        public float TemperatureOffset { get; set; }
        public EnvironmentControllerAsCQV(EnvironmentControlParameter param) : base(param)
        {
        }

        protected override void StartAllDevice()
        {
            // Only Enableにする温調制御機器のON
            DaPidControlables.ForEach(pid =>
            {
                // The second tuple value, cast to OnOff, decides whether each heater's automatic
                // control is on or off.
                TemperatureControlHeater.SetAutoControl((AnalogHeaterID)pid.Item1.Ch, (OnOff)pid.Item2);
            });
        }

        protected override void StopAllDevice()
        {
            // Only Enableにする温調制御機器のOFF
            DaPidControlables.ForEach(pid =>
            {
                // Every listed heater is switched off, whatever state it was started with.
                TemperatureControlHeater.SetAutoControl((AnalogHeaterID)pid.Item1.Ch, OnOff.OFF);
            });
        }

        protected override void SetAllDeviceParameter()
        {

            // Each formula maps the corrected chamber setting to its own heater target, so heaters
            // can get different targets from one setting.
            FormulaSelector.DaFormula.ForEach(q =>
            {
                // 制御対象の初期化
                TemperatureControlHeater.SetTargetTemp((AnalogHeaterID)q.Ch, (float)q.Formula.ExpressionFunc(CorrectedSettingChamberTemperature));
            });

            List<SampleTemperatureEstimatorSelectionQuery> lStetsq = new List<SampleTemperatureEstimatorSelectionQuery>();
            lStetsq.AddRange(EstimatorSelector.DaEstimator);  //Single()だと、2つ以上選択されていたらエラー、0ならエラー
            // Throws unless exactly one estimator is selected.
            var estimator = lStetsq.Single();

            // 温調ボード：温暖器
            int Ch = Parameter.SelectedTemperatureTable.TemperatureControllerBoard.PIDControllers.Where(s => s.Ch == estimator.Estimator.Ch).Single().ReferenceThermometerCh;
            // A reference thermometer channel of 0 or less means no board offset is applied.
            TemperatureOffset = (Ch > 0) ? TemperatureControlBoard.GetTempOffset((ThermoBoardID)Ch) : 0f;
        }

        protected override void UpdateCurrentTemperature()
        {
            // Recorded so a sensor alarm can name this method as its cause.
            string methodName = MethodBase.GetCurrentMethod().Name;
            Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors.ForEach(sensor =>
            {
                float currentTemp = 0;
                // Placeholder status that is expected to be overwritten by the device read.
                ThermoSensorStatus deviceStatus = (ThermoSensorStatus)9999;
                // The device read overwrites the placeholder status through the ref argument.
                currentTemp = TemperatureContorolSensor.GetCurrentTemp((ThermoSensorID)sensor.Ch, ref deviceStatus);
                sensor.CurrentTemperature_degree = Convert.ToDecimal(currentTemp);
                sensor.ThermoSensorStatus = (EThermoSensorStatus)deviceStatus;
                //温度センサーのステータス判定
                if (IsStatusCheckEnabled && deviceStatus != ThermoSensorStatus.OK)
                {
                    string statusText;
                    ThermoSensorID id = (ThermoSensorID)sensor.Ch;
                    statusText = id.ToString();
                    string message = string.Format(Resources.EXEC_Environment_CurrentTemp_Alarm, statusText, deviceStatus);
                    // The throw ends the ForEach, so sensors after the failing one keep their
                    // previous readings.
                    var rex = new RiseErrorException(AlarmDefines.SEQ_Common_ParameterError) { MsgArgs = new string[] { message }, CauseCommand = methodName };
                    throw rex;
                }
            });
        }

        protected override decimal GetEstimationResultTemperature()
        {
            List<SampleTemperatureEstimatorSelectionQuery> lStetsq = new List<SampleTemperatureEstimatorSelectionQuery>();
            lStetsq.AddRange(EstimatorSelector.DaEstimator);  //Single()だと、2つ以上選択されていたらエラー、0ならエラー
            // As in SetAllDeviceParameter, this throws unless exactly one estimator is selected.
            var estimator = lStetsq.Single();

            // 推定計算結果
            // 温調ボード：温暖器
            decimal T_c = Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors.Where(s => s.Ch == estimator.Estimator.Ch).Single().CurrentTemperature_degree;

            // Uses the reading stored by the last UpdateCurrentTemperature for the estimator's
            // channel, so stale values are used if no refresh happened.
            return (decimal)estimator.Estimator.ExpressionFunc(decimal.ToDouble(T_c), TemperatureOffset);
        }
        /// <summary>
        /// Every read queries all sensors first, so it can throw a sensor alarm.
        /// </summary>
        public override decimal CurrentSampleEstimationTemperature_degree
        {
            get
            {
                // The refresh must come first so the estimate uses current readings.
                UpdateCurrentTemperature();
                return GetEstimationResultTemperature();
            }
        }
    }
}
