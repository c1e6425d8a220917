/*
 * Drives an incubator's temperature control through an ITemperature2 device and derives sample
 * temperatures and CO2 concentrations from the formulas in the selected temperature table of an
 * EnvironmentControlParameter. Setting a temperature stores it in that table, selects one SSR
 * formula per channel for it through a fresh TemperatureFormulaSelector, sends each formula's
 * result as that channel's target and then switches the channels on. Reading the estimated sample
 * temperature first polls every sensor, which can throw an alarm exception, and then either adds
 * estimator corrections to the setting or returns one sensor's reading.
 * TemperatureControllerDevice must be assigned before these calls, since the constructor only
 * stores the parameter.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Q = Welbetor.LS.ICM.Model.Models.TemperatureFormulaSelectionQuery;
using SQ = Welbetor.LS.ICM.Model.Models.SampleTemperatureEstimatorSelectionQuery;
using B = Welbetor.LS.ICM.Model.Models.ECParam.TemperatureControlBoard;
using Res = Welbetor.LS.ICM.LocalizeResource.Properties.Resources;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 環境制御パラメータ定義用クラス
    /// </summary>
    public class EnvironmentController : IEnvironmentController
    {
        /// <summary>
        /// Backing field for Parameter; assigning through the property also picks the
        /// representative sensor channel.
        /// </summary>
        private EnvironmentControlParameter _parameter;
        public EnvironmentControlParameter Parameter
        {
            get
            {
                return _parameter;
            }
            protected set
            {
                _parameter = value;

                // CQV parameters, and types matching none of the three checks, keep the previous
                // channel, which is 3 on a new instance because the property initializer runs
                // before the constructor body.
                if (!_parameter.IsCQVIncubator)
                {
                    if (_parameter.IsCQ1Incubator)
                    {
                        RepresentSensorChannel = 3;
                    }
                    else if (_parameter.IsSS2000Incubator)
                    {
                        RepresentSensorChannel = 2;
                    }
                    else if (_parameter.IsSS2000Collection)
                    {
                        RepresentSensorChannel = 11;
                    }
                }
            }
        }
        /// <summary>
        /// Yields null instead of throwing when the parameter, table, board or sensor list is
        /// missing, or when no sensor has the representative channel; with duplicate channels the
        /// first sensor wins.
        /// </summary>
        public virtual TemperatureSensor RepresentSensor
        {
            get
            {
                return
                    Parameter?.SelectedTemperatureTable?.TemperatureControllerBoard?.TemperatureSensors
                    ?.FirstOrDefault(x => x.Ch == RepresentSensorChannel);
            }
        }
        public virtual int RepresentSensorChannel { get; protected set; } = 3;

        /// <summary>
        /// CQV-xのInc制御に使用するPIDコントローラのリスト
        /// </summary>
        private List<PIDController> SsrPidController
            => Parameter.SelectedTemperatureTable.TemperatureControllerBoard.PIDControllers
            .Where(ctrl => ctrl.DeviceType == EPIDControlDeviceType.SSR)
            .ToList();
        /// <summary>
        /// Exposed through IsStatusCheckEnabled; when false, UpdateCurrentTemperature still reads
        /// temperatures but ignores the device status and never throws the shutdown alarm.
        /// </summary>
        private bool isStatusCheckEnabled = true;

        /// <summary>
        /// 各チャンネルでTemp.Controllerを制御しているか知るためのタプルセット
        /// </summary>
        protected List<Tuple<PIDController, int>> SsrPidControlables
            => SsrPidController.GroupJoin(
                FormulaSelector.SsrFormula,
                x => x.Ch,
                y => y.Ch,
                (x, y) => Tuple.Create(x, y.Any() ? x.ControlOn : 0))
            .ToList();

        /// <summary>
        /// CO2インコントローラのPIDコントローラのリスト
        /// </summary>
        private List<PIDController> DaPidController
            => Parameter.SelectedTemperatureTable.TemperatureControllerBoard.PIDControllers
            .Where(ctrl => ctrl.DeviceType == EPIDControlDeviceType.DA)
            .ToList();

        /// <summary>
        /// 各チャンネルでTemp.Controllerを制御しているか知るためのタプルセット
        /// </summary>
        protected List<Tuple<PIDController, int>> DaPidControlables
            => DaPidController.GroupJoin(
                FormulaSelector.DaFormula,
                x => x.Ch,
                y => y.Ch,
                (x, y) => Tuple.Create(x, y.Any() ? x.ControlOn : 0))
            .ToList();

        /// <summary>
        /// コンストラクタ．制御パラメータを設定する
        /// </summary>
        /// <param name="param">制御パラメータ</param>
        public EnvironmentController(EnvironmentControlParameter param)
        {
            // Goes through the property setter rather than the field, so the representative sensor
            // channel is derived from the incubator type.
            this.Parameter = param;
        }

        /// <summary>
        /// TemperatureControllerDeviceをすべて停止する
        /// </summary>
        protected virtual void StopAllDevice()
        {
            // Every SSR controller on the board is switched off, whether or not a formula is
            // selected for its channel.
            SsrPidController.ForEach(pid => TemperatureControllerDevice.SetSSRControlOn(pid.Ch, (int)EPIDControlMode.OFF));
        }

        /// <summary>
        /// TemperatureControllerDeviceをすべて再始動する
        /// </summary>
        protected virtual void StartAllDevice()
        {
            // Each SSR channel gets its own ControlOn mode if a formula is selected for it at the
            // current setting, and 0 otherwise; with SSR controllers on channels 1 and 2 and a
            // formula only for channel 1, channel 2 is sent 0.
            SsrPidControlables.ForEach
                (pid => TemperatureControllerDevice.SetSSRControlOn(pid.Item1.Ch, pid.Item2));
        }

        /// <summary>
        /// Overridable first step of RestartAll, so targets are sent before StartAllDevice switches
        /// channels on.
        /// </summary>
        protected virtual void SetAllDeviceParameter()
        {
            B board = Parameter.SelectedTemperatureTable.TemperatureControllerBoard;

            SendSsrTargetTemperasureSetCommand();
        }

        /// <summary>
        /// 補正後の設定チェンバー温度
        /// </summary>
        protected double CorrectedSettingChamberTemperature
            => Convert.ToDouble(this.SettingChamberTemperature_degree);

        /// <summary>
        /// Only channels with a selected SSR formula get a target, namely their formula applied to
        /// the setting and narrowed to float; a formula of x + 0.5 with a 37 degree setting sends
        /// 37.5.
        /// </summary>
        private void SendSsrTargetTemperasureSetCommand()
        {
            FormulaSelector.SsrFormula.ForEach(
                q => TemperatureControllerDevice.SetSSRTargetTemperature(
                    q.Ch,
                    (float)q.Formula.ExpressionFunc.Invoke(CorrectedSettingChamberTemperature)));
        }

        /// <summary>
        /// 温度キャリブレーション補正に使用するクエリセレクタ
        /// </summary>
        protected TemperatureFormulaSelector FormulaSelector
            => new TemperatureFormulaSelector()
            {
                OriginalQuerys = Parameter.SelectedTemperatureTable.TemperatureFormulaQuerys,
                SettingTemperature_degree = this.SettingChamberTemperature_degree
            };

        /// <summary>
        /// サンプル温度推定に使用するクエリセレクタ
        /// </summary>
        protected SampleTemperatureEstimatorSelector EstimatorSelector
            => new SampleTemperatureEstimatorSelector()
            {
                LensImmersion = 0,
                OriginalQueries = Parameter.SelectedTemperatureTable.SampleTemperatureEstimatorQuerys
            };

        public void SetTemperature(float targetTemp_degree)
        {
            decimal decimalTargetTemperature = Convert.ToDecimal(targetTemp_degree);
            // Stored before RestartAll because the formula selection and the targets sent to the
            // device both read the setting back from the selected table; Convert.ToDecimal keeps 7
            // significant digits of the float, so 37.1f becomes 37.1m.
            SettingChamberTemperature_degree = decimalTargetTemperature;

            RestartAll();
            // Updated only after RestartAll returns, so it keeps its old value if a device call
            // throws.
            Parameter.ChamberTemperature_degree.Value = decimalTargetTemperature;
        }

        public IUtility DevUtil
        {
            get; set;
        }

        public ITemperature2 TemperatureControllerDevice
        {
            get; set;
        }

        public ITemperatureControlHeater TemperatureControlHeater
        {
            get; set;
        }

        public ITemperatureContorolSensor TemperatureContorolSensor
        {
            get; set;
        }

        public ITemperatureContorolBoard TemperatureControlBoard
        {
            get; set;
        }

        /// <summary>
        /// Alias of DevUtil; both names read and write the same property.
        /// </summary>
        public IUtility UtilityDevice
        {
            get
            {
                return DevUtil;
            }
            set
            {
                DevUtil = value;
            }
        }

        /// <summary>
        /// 全てのデバイスを再稼動する
        /// </summary>
        public void RestartAll()
        {
            // Parameters go first so channels are switched on only after their targets are set.
            SetAllDeviceParameter();
            StartAllDevice();
        }

        /// <summary>
        /// 全てのデバイスを停止する
        /// </summary>
        public void StopAll()
        {
            StopAllDevice();
        }

        /// <summary>
        /// On CQV equipment any nonzero status counts as a shutdown; elsewhere only bias fault and
        /// the two set-point limit alarms do.
        /// </summary>
        public static bool IsTemperatureControlShutDownOccerd(EThermoSensorStatus status)
        {
            if (AppModel.CurrentInstance.EquipmentProvider.IsCQV)
            {
                return (status != 0);
            }
            else
            {
                return ((status == EThermoSensorStatus.BIAS_FAULT)
                     || (status == EThermoSensorStatus.LLSPLIMIT_ALARM)
                     || (status == EThermoSensorStatus.HHSPLIMIT_ALARM));
            }
        }

        protected virtual void UpdateCurrentTemperature()
        {
            // Recorded as the CauseCommand of the alarm exception thrown below.
            string methodName = MethodBase.GetCurrentMethod().Name;

            // Sensors are read in list order; a shutdown throws from inside ForEach, so earlier
            // sensors are already updated while later ones keep their previous readings.
            Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors
            .ForEach(sensor =>
            {
                float currentTemperature = 0;
                // This placeholder is nonzero, so the shutdown check below is skipped when status
                // checks are disabled. On other equipment it matches none of the three listed states.
                var status = (EThermoSensorStatus)9999;

                if (IsStatusCheckEnabled)
                {
					TemperatureControllerDevice.GetCurrentTemperature(
	                    sensor.Ch,
	                    ref currentTemperature,
	                    ref status);
				}
                else
                {
					// The device writes its status into this copy, so status keeps the placeholder
					// and the sensor is stored with it.
					EThermoSensorStatus dummy = status;
					TemperatureControllerDevice.GetCurrentTemperature(
	                    sensor.Ch,
	                    ref currentTemperature,
	                    ref dummy);
				}

                sensor.CurrentTemperature_degree
                    = Convert.ToDecimal(currentTemperature);
                sensor.ThermoSensorStatus = status;

                // Tests the status just stored on the sensor; with checks disabled the whole
                // branch is skipped.
                if (IsStatusCheckEnabled && IsTemperatureControlShutDownOccerd(sensor.ThermoSensorStatus))
                {
                    string sensorNumber;

                    // Channel numbers are turned into names through a different enum on CQ1
                    // incubators.
                    if (!Parameter.IsCQ1Incubator)
                    {
                        sensorNumber = ((ThermoSensorID)sensor.Ch).ToString();
                    }
                    else
                    {
                        sensorNumber = ((EICMThermoSensorChNum)sensor.Ch).ToString();
                    }

                    var message = string.Format(Res.EXEC_Environment_CurrentTemp_Alarm, sensorNumber, status)
                        ;
                    // Carries the formatted message and this method's name; throwing it ends the
                    // loop and propagates to the caller, such as the
                    // CurrentSampleEstimationTemperature_degree getter.
                    RiseErrorException exception
                        = new RiseErrorException(AlarmDefines.EXEC_ENVIRONMENT_CURRENTTEMP_ALARM, "")
                        {
                            MsgArgs = new[] { message },
                            CauseCommand = methodName
                        };

                    throw exception;
                }
            });
        }

        /// <summary>
        /// A configured nonzero reference channel wins; otherwise SSR controllers ask the device
        /// for their reference channel and every other device type yields 0.
        /// </summary>
        protected virtual int GetRefTemperatureChannel(PIDController ctrl)
        {
            if (ctrl.ReferenceThermometerCh != 0) { return ctrl.ReferenceThermometerCh; }

            var result = 0;

            switch (ctrl.DeviceType)
            {
                case EPIDControlDeviceType.SSR:
                    result = TemperatureControllerDevice.GetSSRRefTemperatureChannel(ctrl.Ch);
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 推定サンプル温度ローカル参照プロパティ
        /// </summary>
        public virtual decimal CurrentSampleEstimationTemperature_degree
        {
            get
            {
                // Every read polls all sensors first, so this getter talks to the device and can
                // throw the temperature alarm.
                UpdateCurrentTemperature();
                decimal result = new decimal();

                // この分岐文でTemp controllerの制御の有り無しで分岐させてる
                if (IsTemperatureControlEnabled)
                {
                    // With control on, the result is the setting plus estimator corrections; with
                    // control off, Single requires exactly one sensor on RepresentSensorChannel
                    // and returns its fresh reading.
                    result = GetEstimationResultTemperature();
                }
                else
                {
                    // チェンバの制御温度[SettingChamberTemperature_degree]ではなく、現在の読みで温度を返している。
                    result = Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors
                        .Where(s => s.Ch == RepresentSensorChannel)
                        .Single().CurrentTemperature_degree;
                }
                return result;
            }
        }

        // 温度復元式を使用した温度復元メソッド
        protected virtual decimal GetEstimationResultTemperature()
        {
            // クエリのリスト
            List<Q> formras = new List<Q>();
            // Only SSR formulas are gathered, so each estimator below needs an SSR formula for its
            // own channel at the current setting, or Single throws.
            formras.AddRange(this.FormulaSelector.SsrFormula);

            List<SQ> res = new List<SQ>();
            // Estimators come from a fresh selector that always uses lens immersion 0.
            res.AddRange(this.EstimatorSelector.SsrEstimator);

            // 補正結果を加算する値
            decimal totalAddValue = default(decimal);

            // With a 37 degree setting and two estimators adding 0.2 and -0.1, the result is 37.1;
            // with no estimators it is the setting itself.
            res.ForEach(estimator =>
            {
                // Exactly one PID controller must match the estimator's device type and channel,
                // otherwise Single throws.
                PIDController pidCtrl =
                    Parameter.SelectedTemperatureTable.TemperatureControllerBoard.PIDControllers
                    .Where(pid =>
                    (pid.DeviceType == estimator.Estimator.DeviceType)
                    && (pid.Ch == estimator.Estimator.Ch))
                    .Single();

                // Writes the resolved channel back onto the controller, so later calls use it
                // directly instead of asking the device again, unless it resolved to 0.
                pidCtrl.ReferenceThermometerCh = GetRefTemperatureChannel(pidCtrl);

                // Deferred query, enumerated by Single below, which requires exactly one sensor on
                // the reference channel.
                var refTempSensor = Parameter.SelectedTemperatureTable.TemperatureControllerBoard
                    .TemperatureSensors
                    .Where(s => s.Ch == pidCtrl.ReferenceThermometerCh);

                // 温度設定値に温度補正値を反映する
                decimal refTempSensorTargetTemp = Convert.ToDecimal(formras
                    .Where(c => (c.DeviceType == estimator.Estimator.DeviceType)
                    && (c.Ch == estimator.Estimator.Ch))
                    .Single().Formula.ExpressionFunc.Invoke(this.CorrectedSettingChamberTemperature));

                //温度設定値に温度補正値を反映した結果から、参照温度を求める
                decimal refStempSensorCurrectTemp = refTempSensor.Single().CurrentTemperature_degree;

                // 推定温度を求める
                totalAddValue += estimator.Estimator.AddTargetTempEstimateValue(refTempSensorTargetTemp, refStempSensorCurrectTemp);
            });

            // 推定温度を設定温度に加算する
            return (this.SettingChamberTemperature_degree + totalAddValue);
        }

        /// <summary>
        /// 環境制御情報取得メソッド
        /// </summary>
        /// <returns>環境制御情報</returns>
        public EnvironmentControlInfo GetInfo()
        {
            // Built from the parameter's cover, attachment and table type at the moment of the
            // call.
            return new EnvironmentControlInfo()
            {
                CoverType = this.Parameter.CoverType,
                AttachmentType = this.Parameter.AttachmentType,
                EnvironmentControlTableType = this.Parameter.EnvironmentControlTableType
            };
        }

        /// <summary>
        /// パラメータアクセサ取得メソッド
        /// </summary>
        /// <returns>パラメータアクセサ</returns>
        public IEnvironmentControlParameterAccessor GetAccessor()
        {
            // Hands out the live parameter object, so changes made through the accessor reach this
            // controller.
            return this.Parameter;
        }

        /// <summary>
        /// 環境制御パラメータ保存メソッド
        /// </summary>
        public void SaveSetting()
        {
            // Writes to the file path stored in the parameter itself.
            EnvironmentControlParameterIO.Save(Parameter, this.Parameter.FilePath);
        }


        /// <summary>
        /// 環境制御パラメータ保存メソッド
        /// </summary>
        /// <param name="path">保存先のディレクトリのパス</param>
        public void SaveSetting(string path)
        {
            // The file name comes from the parameter type name, so saving to a directory always
            // writes EnvironmentControlParameter.xml there.
            string fPath = System.IO.Path.Combine(path, typeof(EnvironmentControlParameter).Name + ".xml");
            EnvironmentControlParameterIO.Save(Parameter, fPath);
        }

        /// <summary>
        /// 温度調節ON/OFF
        /// </summary>
        public bool IsTemperatureControlEnabled
        {
            get
            {
                // Stored per temperature table, so the value follows whichever table is selected.
                return Parameter.SelectedTemperatureTable.IsTemperatureControlEnabled.Value;
            }
            set
            {
                Parameter.SelectedTemperatureTable.IsTemperatureControlEnabled.Value = value;
            }
        }

        /// <summary>
        /// アプリ設定温度
        /// </summary>
        public decimal SettingChamberTemperature_degree
        {
            get
            {
                // Also per table; SetTemperature writes it before RestartAll, and the formula
                // selection and estimation read it back.
                return Parameter.SelectedTemperatureTable.SettingChamberTemperature_degree.Value;
            }
            set
            {
                Parameter.SelectedTemperatureTable.SettingChamberTemperature_degree.Value = value;
            }
        }

        /// <summary>
        /// Bounds applied to the control concentration on equipment other than CQV.
        /// </summary>
        public MinMax<double> ConcentrationMinMax { get; set; }

        /// <summary>
        /// Getが呼び出される度に換算Funcで制御値を取得する
        /// </summary>
        public virtual double GetControlConcentration_pct(int gassFlow_mlPerMin, double concentration_pct)
        {
            // The input doubles as the fallback returned when the formula throws.
            double ctrlConc = concentration_pct;

            try
            {
                ctrlConc = Parameter.SelectedTemperatureTable.CO2ConcentrationFormula.
                ControlExpressionFunc((double)gassFlow_mlPerMin, concentration_pct);

                // Clamping is skipped on CQV equipment; if the clamp itself throws, the formula
                // result already assigned is returned unclamped.
                if (AppModel.CurrentInstance.EquipmentProvider.IsCQV == false)
                {
                    ctrlConc = ConcentrationMinMax.WithinTheRange(ctrlConc);
                }
            }
            catch (Exception ex)
            {
                // Failure is reported as a warning alarm carrying the exception message and the
                // formula text, and the method still returns normally.
                Provider.Current.RaiseAlarm(EAlarmKind.WARNING, AlarmDefines.EXEC_INTERPRETATION_EXCEPTION_ERROR,
                            true, null, null,
                                new string[] { ex.Message, Parameter.SelectedTemperatureTable.CO2ConcentrationFormula.ControlExpression },
                                new string[] { "FormulaOfGetCO2ConcentrationControlValue" });
            }

            return ctrlConc;
        }

        /// <summary>
        /// Getが呼び出される度に換算Funcで濃度推定値を計算する
        /// </summary>
        public virtual double GetEstimateConcentration_pct(int gassFlow_mlPerMin, double measuredConcentration_pct)
        {
            // Falls back to the measured value when the formula throws; unlike the control value,
            // the estimate is never clamped.
            double estimateConc = measuredConcentration_pct;

            try
            {
                estimateConc = Parameter.SelectedTemperatureTable.CO2ConcentrationFormula.
                EstimateExpressionFunc((double)gassFlow_mlPerMin, measuredConcentration_pct);
            }
            catch (Exception ex)
            {
                Provider.Current.RaiseAlarm(EAlarmKind.WARNING, AlarmDefines.EXEC_INTERPRETATION_EXCEPTION_ERROR,
                    true, null, null,
                        new string[] { ex.Message, Parameter.SelectedTemperatureTable.CO2ConcentrationFormula.EstimateExpression },
                        new string[] { "FormulaOfGetCO2ConcentrationEstimateValue" });
            }

            return estimateConc;
        }

        public bool IsStatusCheckEnabled
        {
            get { return isStatusCheckEnabled; }
            set { isStatusCheckEnabled = value; }
        }
    };

    /// <summary>
    /// Formulaクエリ用セレクタクラス
    /// </summary>
    public class TemperatureFormulaSelector
    {
        /// <summary>
        /// プロパティで取得する設定温度
        /// </summary>
        public decimal SettingTemperature_degree
        {
            get;
            set;
        }

        /// <summary>
        /// 元になるリストを格納したプロパティ
        /// </summary>
        public List<TemperatureFormulaSelectionQuery> OriginalQuerys
        {
            get;
            set;
        }

        /// <summary>
        /// CO2Inc用のクエリを返すゲッター
        /// </summary>
        internal List<TemperatureFormulaSelectionQuery> DaFormula
        {
            get
            {
                // Same selection as SsrFormula but for DA queries, at most one per channel.
                IEnumerable<IGrouping<int, TemperatureFormulaSelectionQuery>> groupedQuery =
                    selectedQuery.Where(fq => fq.DeviceType == EPIDControlDeviceType.DA)
                                .GroupBy(fq => fq.Ch);

                return GetUniqueFormula(groupedQuery);
            }
        }

        /// <summary>
        /// SSR用のクエリを返すゲッター
        /// </summary>
        public List<TemperatureFormulaSelectionQuery> SsrFormula
        {
            get
            {
                // Keeps only SSR queries valid at the setting and groups them by channel, so the
                // result holds at most one formula per channel.
                IEnumerable<IGrouping<int, TemperatureFormulaSelectionQuery>> groupedQuery =
                    selectedQuery.Where(fq => fq.DeviceType == EPIDControlDeviceType.SSR)
                                .GroupBy(fq => fq.Ch);

                return GetUniqueFormula(groupedQuery);
            }
        }

        /// <summary>
        /// 使えるクエリを取得するGetプロパティ
        /// </summary>
        private List<TemperatureFormulaSelectionQuery> selectedQuery
        {
            // Recomputed on every access: keeps queries whose range holds the setting, low bound
            // inclusive and high bound exclusive, and whose formula yields a priority for light
            // immersion; a 37 degree setting selects a 37 to 45 formula but not a 25 to 37 one.
            get
            {
                var formulaQuerys = new List<TemperatureFormulaSelectionQuery>();

                OriginalQuerys.ForEach(query =>
                {
                    decimal currentTemp = Convert.ToDecimal(SettingTemperature_degree);
                    TemperatureFormula formula = query.Formula;

                    if (formula.TemperatureRangeLow_degree <= currentTemp
                        && currentTemp < formula.TemperatureRangeHigh_degree)
                    {
                        var priority = formula.GetPriority(ImmersionType.LIGHT, false, SettingTemperature_degree);
                        if (!priority.HasValue) { return; }
                        // Stores the priority on the query object itself, so the objects in
                        // OriginalQuerys change with each selection.
                        query.Priority = priority.Value;
                        formulaQuerys.Add(query);
                    }
                });

                return formulaQuerys;
            }
        }

        /// <summary>
        /// For each channel group, picks the query with the lowest priority value; priorities 2 and
        /// 1 on one channel yield the priority-1 query, while two queries tied at the lowest value
        /// make Single throw.
        /// </summary>
        private List<TemperatureFormulaSelectionQuery> GetUniqueFormula(IEnumerable<IGrouping<int, TemperatureFormulaSelectionQuery>> querys)
        {
            var results = new List<TemperatureFormulaSelectionQuery>();

            foreach (var queryGroup in querys)
            {
                var prioritys = queryGroup.Select(qg => qg.Priority);
                var result = queryGroup.Where(qg => qg.Priority == prioritys.Min());
                results.Add(result.Single());
            }

            return results;
        }
    }

    /// <summary>
    /// Pairs a device type and channel with its formula; Priority is filled in by
    /// TemperatureFormulaSelector during selection and decides which formula each channel uses.
    /// </summary>
    public class TemperatureFormulaSelectionQuery
    {
        public EPIDControlDeviceType DeviceType
        {
            get;
            set;
        }

        public int Ch
        {
            get;
            set;
        }

        public TemperatureFormula Formula
        {
            get;
            set;
        }

        public int Priority
        {
            get;
            set;
        }
    }
}
