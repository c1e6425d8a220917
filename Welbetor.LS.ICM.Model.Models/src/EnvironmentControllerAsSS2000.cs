/*
 * Extends EnvironmentController with a Peltier cooler and two cooling fans, which are used only
 * when both devices are set and the representative sensor is on channel 11. When they are active,
 * start and stop switch the Peltier auto control and the fans. Setting parameters computes a
 * Peltier target from the chamber setpoint and the current Peltier reading through a calibration
 * function. Each temperature update appends to a time-windowed history of Peltier readings. The
 * sample temperature estimate uses a deck-sensor formula for the incubator, or the averaged
 * Peltier history for collection; otherwise it falls back to the base logic.
 * ExpressionCalibrationCompiler holds the control and estimate functions for the Peltier and CO2
 * conversions, and SetEnvironmentCalibrationExpression loads them from configuration.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
    using Welbetor.LS.ICM.Model.Models.ECParam;
    using Welbetor.LS.ICM.Models.ModelData.Schema;
    using Welbetor.LS.ICM.Util;

    public class EnvironmentControllerAsSS2000 : EnvironmentController
    {
        // Properties
        public ExpressionCalibrationCompiler PeltierCalibrations { get; set; } = new ExpressionCalibrationCompiler();
        public ExpressionCalibrationCompiler CO2GasCalibrations { get; set; } = new ExpressionCalibrationCompiler();

        // The time is calculated in seconds.
        public double PeltierTemperatureEstimateTimeRange { set; get; } = 60;
        /// <summary>
        /// Holds (time, Peltier temperature) pairs in arrival order, oldest at the front. Only
        /// UpdateCurrentTemperature appends to or trims it, and
        /// GetEstimationResultTemperatureCollection averages it.
        /// </summary>
        protected readonly Queue<Tuple<DateTimeOffset, decimal>> PeltierTemperatureHistories = new Queue<Tuple<DateTimeOffset, decimal>>();

        // Constructor
        public EnvironmentControllerAsSS2000(EnvironmentControlParameter param)
            : base(param)
        {
        }

        // Common properties
        public IPeltierControl PeltierControlDevice { set; get; }
        public ITCCoolingFan CoolingFanDevice { set; get; }
        /// <summary>
        /// Stays at the decimal default of 0 until SetAllDeviceParameter runs with the Peltier
        /// controller enabled. The collection estimate reads this value.
        /// </summary>
        public decimal PeltierControlTemperature { private set; get; }

        public decimal PeltierCurrentTemperature => this.RepresentSensor.CurrentTemperature_degree;

        /// <summary>
        /// A null RepresentSensor makes the channel test false, so the Peltier path is disabled.
        /// </summary>
        public bool IsPeltierControllerEnabled => this.PeltierControlDevice != null && this.CoolingFanDevice != null && this.RepresentSensor?.Ch == 11;

        /// <summary>
        /// 各機器の電源を入れたり、状態を更新する処理を行う。
        /// </summary>
        protected override void StartAllDevice()
        {
            base.StartAllDevice();
            if (this.IsPeltierControllerEnabled)
            {
                this.PeltierControlDevice.SetAutoControl(OnOff.ON);
                this.CoolingFanDevice.TurnOn(CoolingFanCh.SampleRackFan2);
                this.CoolingFanDevice.TurnOn(CoolingFanCh.CoolingFan7);
            }
        }

        // StopAllDevice()
        /// <summary>
        /// 各機器の電源を切る処理を行う。
        /// </summary>
        protected override void StopAllDevice()
        {
            base.StopAllDevice();
            if (this.IsPeltierControllerEnabled)
            {
                this.PeltierControlDevice.SetAutoControl(OnOff.OFF);
                this.CoolingFanDevice.TurnOff(CoolingFanCh.SampleRackFan2);
                this.CoolingFanDevice.TurnOff(CoolingFanCh.CoolingFan7);
            }
        }

        protected override void SetAllDeviceParameter()
        {
            base.SetAllDeviceParameter();
            if (this.IsPeltierControllerEnabled)
            {
                // the temperature of the Peltier controller is controlled by the equation configured from
                // the setting chamber temperature and the peltier temperature.
                this.PeltierControlTemperature = (decimal)this.PeltierCalibrations.ControlFunc.Invoke((double)this.SettingChamberTemperature_degree, (double)this.PeltierCurrentTemperature);
                this.PeltierControlDevice?.SetTargetTemp((float)this.PeltierControlTemperature);
            }
        }

        /// <summary>
        /// Sampleの推定温度を取得する。
        /// </summary>
        public override decimal CurrentSampleEstimationTemperature_degree
        {
            get
            {
                // Each read of this property appends a new Peltier sample before estimating, so
                // frequent reads add more samples to the averaging window.
                this.UpdateCurrentTemperature();

                return this.GetEstimationResultTemperature();
            }
        }

        protected override void UpdateCurrentTemperature()
        {
            base.UpdateCurrentTemperature();

            if (this.IsPeltierControllerEnabled)
            {
                // now update the peltier temperature.
                var now = DateTimeOffset.Now;
                // Drops front entries older than the window, but always keeps at least one entry.
                // Example: with a 60-second window and entries 90, 70 and 30 seconds old, the
                // first two are removed. A lone entry 200 seconds old stays and is averaged with
                // the new sample.
                while (this.PeltierTemperatureHistories.Count > 1)
                {

                    if (now.Subtract(this.PeltierTemperatureHistories.Peek().Item1).TotalSeconds <= this.PeltierTemperatureEstimateTimeRange)
                    {
                        break;
                    }
                    else
                    {
                        this.PeltierTemperatureHistories.Dequeue();
                    }
                }
                this.PeltierTemperatureHistories.Enqueue(Tuple.Create(now, this.PeltierCurrentTemperature));
            }
        }

        /// <summary>
        /// Calculate the estimate sample temperature without error.
        /// </summary>
        /// <returns></returns>
        protected override decimal GetEstimationResultTemperature()
        {
            // The incubator check comes first, so it takes priority if both flags are set. The
            // collection path also needs the Peltier controller enabled.
            if (this.Parameter.IsSS2000Incubator)
            {
                // at first, try to use the logic based on the measured data
                return this.GetEstimationResultTemperatureIncubator();
            }
            else if (this.Parameter.IsSS2000Collection && this.IsPeltierControllerEnabled)
            {
                // if the logic cannnot be used, try to use Peltier controller.
                return this.GetEstimationResultTemperatureCollection();
            }
            else
            {
                return base.GetEstimationResultTemperature();
            }
        }

        protected virtual decimal GetEstimationResultTemperatureIncubator()
        {
            var sensors = this.Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors;
            // First throws InvalidOperationException when no sensor on channel 1 or channel 3
            // exists.
            var deckTopTemperature = sensors.First(x => x.Ch == 1).CurrentTemperature_degree;
            var deckBottomTemperature = sensors.First(x => x.Ch == 3).CurrentTemperature_degree;

            var offsetTempreature = -3.0M;
            // Subtracting an offset of -3 adds 3. Example: top and bottom both 37 give (12.95 + 37
            // + 3 - 0.7) / 1.35 = 52.25 / 1.35 ≈ 38.70.
            return (0.35M * deckBottomTemperature + deckTopTemperature - offsetTempreature - 0.7M) / 1.35M;
        }

        protected virtual decimal GetEstimationResultTemperatureCollection()
        {
            // DefaultIfEmpty makes an empty history average to 0 instead of throwing.
            var averagePeltierTemperature = this.PeltierTemperatureHistories.Select(x => x.Item2).DefaultIfEmpty(decimal.Zero).Average();

            // the sample temperature is calculated based on the equation configured with peltier temperature and peltier control temperature.
            return (decimal)this.PeltierCalibrations.EstimateFunc.Invoke((double)this.PeltierControlTemperature, (double)averagePeltierTemperature);
        }

        public override double GetControlConcentration_pct(int gassFlow_mlPerMin, double concentration_pct)
        {
            // return the CO2 concentration for the control with the equation confgured with the flow rate and the estimate CO2 concentration.
            return this.CO2GasCalibrations.ControlFunc.Invoke(concentration_pct, gassFlow_mlPerMin);
        }

        public override double GetEstimateConcentration_pct(int gassFlow_mlPerMin, double measuredConcentration_pct)
        {
            // return the CO2 concentration for the estimate with the equation confgured with the flow rate and the measured CO2 concentration.
            return this.CO2GasCalibrations.EstimateFunc.Invoke(measuredConcentration_pct, gassFlow_mlPerMin);
        }

        /// <summary>
        /// Setup the configuration for the calibration equations.
        /// </summary>
        /// <param name="environmentCalibration"></param>
        public void SetEnvironmentCalibrationExpression(EnvironmentCalibration environmentCalibration)
        {
            // Replaces both expression pairs. The functions used later depend on this call, and
            // without it they use whatever the expression objects hold by default.
            this.PeltierCalibrations.SetExpressions(environmentCalibration.PeltierControllerCalibration);
            this.CO2GasCalibrations.SetExpressions(environmentCalibration.CO2GasMixerCalibration);
        }
    }

    public class ExpressionCalibrationCompiler
    {
        // Properties
        public Func<double, double, double> ControlFunc => this.Control.ExpressionFunc;
        public Func<double, double, double> EstimateFunc => this.Estimate.ExpressionFunc;

        
        private CvExpression<Func<double, double, double>> Control { get; set; } = new CvExpression<Func<double, double, double>>();
        private CvExpression<Func<double, double, double>> Estimate { get; set; } = new CvExpression<Func<double, double, double>>();

        public void SetExpressions(ExpressionCalibration expressionCalibration)
        {
            if (expressionCalibration.UseExpression)
            {
                this.Control.Expression = expressionCalibration.ControlExpression;
                this.Estimate.Expression = expressionCalibration.EstimateExpression;
            }
            else
            {
                // Without configured expressions, control returns its first argument and estimate
                // returns its second. For the Peltier, the target then equals the chamber setpoint
                // and the sample estimate equals the averaged Peltier reading.
                this.Control.Expression = "(s, c) => s";
                this.Estimate.Expression = "(s, c) => c";
            }
        }
    }
}
