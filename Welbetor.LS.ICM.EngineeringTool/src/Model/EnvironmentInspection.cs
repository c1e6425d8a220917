/*
 * Samples temperature, CO2 and O2 from the device manager once per interval, passes each sample to
 * chart callbacks supplied by the caller, and judges afterwards whether each quantity settled near
 * its target. The caller puts sampling methods such as TempInspection into inspectionDelegate,
 * stores each one's tick count at the same index in periodList, and adds the matching
 * Check...InspectResult methods to checkResultDlegate. Only then does it call StartInspection,
 * which blocks its thread until the longest period ends or StopInspection sets isStop. Once a list
 * holds 20 samples, each new sample compares the 3-sigma of the newest 10 with that of the
 * previous 10 and is marked convergent when they are close. The check methods then read these
 * lists and store verdicts in the ...TestResult and is...Convergence fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using System.Threading;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class EnvironmentInspection
    {
        /// <summary>
        /// Stays null when the constructor receives a device that is not a DeviceCQVManager; only
        /// the members using ?. skip their device calls in that case.
        /// </summary>
        public DeviceCQVManager DeviceManager { get; set; }
        /// <summary>
        /// The chart callbacks are invoked on the sampling thread for every sample without a null
        /// check, so they must be assigned before sampling starts.
        /// </summary>
        public Action<DateTime, float> UpdateTempChart { get; set; }
        public Action<DateTime, float> UpdateCO2Chart { get; set; }
        public Action<DateTime, float> UpdateO2Chart { get; set; }

        public EnvironmentInspectionResult tempTestResult;
        public EnvironmentInspectionResult co2TestResult;
        public EnvironmentInspectionResult o2TestResult;

        /// <summary>
        /// True while idle. Each Start... method clears it, StopInspection sets it, and the
        /// sampling loop reads it on every 100 ms poll.
        /// </summary>
        bool isStop = true;
        /// <summary>
        /// Counts completed ticks of the current run. It is compared with period and with each
        /// periodList entry.
        /// </summary>
        int count;
        bool isDummySerial;

        /// <summary>
        /// Set by the caller before a run. CheckCO2InspectResult judges the averaged CO2 against
        /// this value plus or minus 1.
        /// </summary>
        public double targetCO2Concentration;
        /// <summary>
        /// Output fields: the check methods write the offsets, 3-sigma values and convergence flags
        /// below.
        /// </summary>
        public double targetDiff;
        public double amplitude;
        public double offsetTemp;
        public double threeSigma;
        public double co2ThreeSigma;
        public double o2ThreeSigma;
        public bool isTempTestConvergence;
        public bool isCO2TestConvergence;
        public bool isO2TestConvergence;

        /// <summary>
        /// Seconds between ticks. The loop polls every 100 ms and ticks only once more than
        /// interval seconds have passed, so 1 gives a tick about every 1.1 s.
        /// </summary>
        public int interval = 1;
        /// <summary>
        /// Overwritten at the start of each run with the largest periodList entry.
        /// </summary>
        public int period = 60;
        /// <summary>
        /// periodList[i] is the tick budget of inspectionDelegate[i]. The two lists must stay the
        /// same length and order, because a run removes entries from both at the same index.
        /// </summary>
        public List<int> periodList = new List<int>();
        /// <summary>
        /// Used by UpdateTrgtTemp as the heater setpoint and by CheckTempInspectResult as the
        /// centre of its plus-or-minus-1 band.
        /// </summary>
        public double targetTemp = 37;
        public double tolerance = 1;
        public double? gasThreeSigma = 0;
        public TimeSpan settingTime = TimeSpan.Zero;
        /// <summary>
        /// Subtracted from every temperature sample taken by TempInspection, for both the Medium
        /// and the Separate machine type.
        /// </summary>
        public float mediumOffset = 3.8f;

        public List<InspectionDelegate> inspectionDelegate = new List<InspectionDelegate>();//チェック関数
        public List<CheckInspectResult> checkResultDlegate = new List<CheckInspectResult>();//結果チェック関数

        public List<EMTempDataBase> getTempData = new List<EMTempDataBase>();
        public List<EMGasConcDataBase> getCO2Data = new List<EMGasConcDataBase>();
        public List<EMGasConcDataBase> getO2Data = new List<EMGasConcDataBase>();
        /// <summary>
        /// Number of samples needed before convergence is calculated or judged. Half of it, 10
        /// through integer division, is the window for each average and each sigma.
        /// </summary>
        private int judgeRange = 20;

        public EnvironmentInspection(IDeviceManageable device, bool isDummySerial)
        {
            this.isDummySerial = isDummySerial;
            // Any other device type leaves DeviceManager null.
            if (device is DeviceCQVManager)
            {
                DeviceManager = device as DeviceCQVManager;
            }
        }

        /// <summary>
        /// 通信設定を格納する
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rate"></param>
        public void CreateComSetting(string name, int rate)
        {
            // Only the CQ's manager holds the checker board: without it (the ICM) no port is
            // opened and the board stays unlinked.
            DeviceManager?.CreateDeviceChakerBoardObjects(new RemoteDeviceSerial(name, rate));
        }

        /// <summary>
        /// データ取得の監視を開始する
        /// </summary>
        public EnvironmentInspectionResult StartInspection()
        {
            EnvironmentInspectionResult result = EnvironmentInspectionResult.OK;

            // Returns before any list is cleared, so the data of the previous run stays in place.
            if (periodList.Count() == 0)
            {
                return EnvironmentInspectionResult.NoTarget;
            }

            DateTime now = DateTime.Now;
            count = 0;
            getTempData.Clear();
            getCO2Data.Clear();
            getO2Data.Clear();
            isStop = false;
            // The loop runs until the longest sampler's budget is used up.
            period = periodList.Max();
            while (isStop == false && count < period)
            {
                Thread.Sleep(100);

                TimeSpan tSpan = DateTime.Now - now;
                if (tSpan.TotalSeconds > interval)
                {
                    try
                    {
                        // The timestamp is reset before the samplers run, so the time spent inside
                        // them counts toward the next interval.
                        now = DateTime.Now;

                        for (int i = 0; i < inspectionDelegate.Count(); i++)
                        {
                            inspectionDelegate[i]();

                            // A sampler runs while count + 1 does not exceed its budget. With
                            // budget 30 it runs at counts 0 through 30, which is 31 calls, and is
                            // removed after the last one.
                            if (periodList[i] < count + 1)
                            {
                                inspectionDelegate.RemoveAt(i);
                                periodList.RemoveAt(i);
                            }
                        }

                        count++;
                    }
                    catch (Exception)
                    {
                        // An exception ends the run at once, and the check delegates are not run.
                        return EnvironmentInspectionResult.Exception;
                    }
                }
            }

            // The checks also run after a user stop. Their return values are ignored here, so
            // callers read the verdicts from the ...TestResult fields.
            foreach (var checkEvent in checkResultDlegate)
            {
                checkEvent();
            }

            // UserStop replaces OK, and the checks have already run by this point.
            if (isStop == true) result = EnvironmentInspectionResult.UserStop;
            return result;
        }

        /// <summary>
        /// ダミーデータを取得して監視する
        /// </summary>
        /// <returns></returns>
        public EnvironmentInspectionResult StartDummyInspection()
        {
            // Uses the same timing and the same periodList length as StartInspection but ignores
            // inspectionDelegate. It reads only the checker board temperature each tick, with no
            // offset and no convergence calculation, so every sample keeps ThreeSigma 99 and
            // Isconvergent1 false.
            EnvironmentInspectionResult result = EnvironmentInspectionResult.OK;
            if (periodList.Count() == 0)
            {
                return EnvironmentInspectionResult.NoTarget;
            }

            DateTime now = DateTime.Now;
            count = 0;
            getTempData.Clear();
            getCO2Data.Clear();
            getO2Data.Clear();
            isStop = false;
            period = periodList.Max(); ;


            while (isStop == false && count < period)
            {
                Thread.Sleep(100);

                TimeSpan tSpan = DateTime.Now - now;
                if (tSpan.TotalSeconds > interval)
                {
                    try
                    {
                        now = DateTime.Now;

                        EMTempDataBase dbase = new EMTempDataBase();
                        dbase.Time = now;
                        dbase.ThreeSigma = 99;
                        dbase.Isconvergent1 = false;
                        dbase.Temp1 = DeviceManager.DeviceChakerBoard.GetTemperature();
                        getTempData.Add(dbase);
                        UpdateTempChart(dbase.Time, dbase.Temp1);

                        count++;
                    }
                    catch (Exception)
                    {
                        // Unlike StartInspection, an exception is recorded and sampling continues.
                        // A later user stop replaces that result with UserStop.
                        result = EnvironmentInspectionResult.Exception;
                    }
                }
            }

            foreach (var checkEvent in checkResultDlegate)
            {
                checkEvent();
            }

            if (isStop == true) result = EnvironmentInspectionResult.UserStop;
            return result;
        }


        public void SSRCtrlOn()
        {
            // Writes 1 for SSR channels 1, 2, 4 and 5, the same channels UpdateTrgtTemp sets for
            // Medium machines. SSRCtrlOff writes 0 to them.
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(1, 1);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(2, 1);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(4, 1);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(5, 1);
        }

        public void StopInspection()
        {
            // Only raises the flag. A running loop notices it within about 100 ms, then still runs
            // the check delegates and returns UserStop.
            isStop = true;
        }

        public void SSRCtrlOff()
        {
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(1, 0);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(2, 0);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(4, 0);
            DeviceManager.DeviceTemperatureControl2.SetSSRControlOn(5, 0);
        }

        public void UpdateTrgtTemp()
        {
            // For a Medium machine the setpoint goes to the four SSR channels, and for a Separate
            // machine to every AnalogHeaterID. Any other type or a null manager changes nothing.
            if(DeviceManager?.Equipment.MachineType == EMachineType.Medium)
            {
                DeviceManager.DeviceTemperatureControl2.SetSSRTargetTemperature(1, (float)targetTemp);
                DeviceManager.DeviceTemperatureControl2.SetSSRTargetTemperature(2, (float)targetTemp);
                DeviceManager.DeviceTemperatureControl2.SetSSRTargetTemperature(4, (float)targetTemp);
                DeviceManager.DeviceTemperatureControl2.SetSSRTargetTemperature(5, (float)targetTemp);
            }
            else if(DeviceManager?.Equipment.MachineType == EMachineType.Separate)
            {
                foreach (AnalogHeaterID heaterID in Enum.GetValues(typeof(AnalogHeaterID)))
                {
                    DeviceManager.DeviceTemperatureControlHeater.SetTargetTemp(heaterID, (float)targetTemp);
                }
            }
        }

        public void UpdateGraph()
        {
            // Replays every collected temperature sample, oldest first, through UpdateTempChart.
            // Gas samples are not replayed.
            if (getTempData.Count > 0)
            {
                for (int i = 0; i < getTempData.Count; i++)
                {
                    UpdateTempChart(getTempData[i].Time, getTempData[i].Temp1);
                }
            }
        }
        /// <summary>
        /// StartInspection and StartDummyInspection discard the value these delegates return.
        /// </summary>
        public delegate EnvironmentInspectionResult CheckInspectResult();
        public delegate void InspectionDelegate();

        public EnvironmentInspectionResult CheckTempInspectResult() //温度検査-判定
        {
            EnvironmentInspectionResult result = EnvironmentInspectionResult.OK;
            int total = getTempData.Count();

            float avgnum = 0;

            // With fewer than 20 samples the verdict is NG, and offsetTemp and settingTime keep
            // their earlier values.
            if (total < judgeRange)
            {
                isTempTestConvergence = false;
                tempTestResult = EnvironmentInspectionResult.NG;
                return EnvironmentInspectionResult.NG;
            }
            // CalcThreeSigma sets this from the 20th sample onward. After StartDummyInspection it
            // is the placeholder 99.
            threeSigma = getTempData.Last().ThreeSigma.Value;

            //温度が収束した平均値を算出
            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                // Sums the newest 10 samples. The float is then divided by the integer 10.
                avgnum += getTempData[i].Temp1;
            }
            avgnum /= judgeRange / 2;

            //目標温度とのオフセット値を算出
            offsetTemp = avgnum - targetTemp;

            // To pass, the last sample must be marked convergent and the mean plus or minus
            // 3-sigma must lie within target plus or minus 1. For example, with target 37 and mean
            // 37.2, a 3-sigma of 0.5 gives 36.7 to 37.7 and passes, while 0.9 reaches 38.1 and
            // fails.
            if ((getTempData.Last().Isconvergent1.GetValueOrDefault() == true) &&
                ((avgnum - threeSigma >= targetTemp - 1) && (avgnum + threeSigma <= targetTemp + 1)))
            {
                //溶液温度で温度変化が目標温度付近に維持されるかを調査する
                //調整開始され目標温度の1大きくそれた時間から戻ってきた時間を収束した時間とする
                for (int i = total - 1; i >= 0; i--)
                {
                    // Scans backward for the newest sample outside target plus or minus 1. The
                    // settling time runs from the first sample to the one just after it; if no
                    // sample lies outside, settingTime keeps its previous value.
                    if (getTempData[i].Temp1 < (targetTemp - 1) ||
                        getTempData[i].Temp1 > (targetTemp + 1))
                    {
                        settingTime = getTempData[i + 1].Time - getTempData[0].Time;
                        break;
                    }
                }

                isTempTestConvergence = true;
                tempTestResult = EnvironmentInspectionResult.OK;
            }
            else
            {
                settingTime = TimeSpan.Zero;
                isTempTestConvergence = false;
                tempTestResult = EnvironmentInspectionResult.NG;
            }

            // Returns OK whenever 20 or more samples exist, even when the verdict stored in
            // tempTestResult is NG.
            return result;
        }

        public EnvironmentInspectionResult CheckCO2InspectResult() //CO2検査-判定
        {
            EnvironmentInspectionResult result = EnvironmentInspectionResult.OK;
            int total = getCO2Data.Count();

            float avgnum = 0;

            if (total < judgeRange)
            {
                isCO2TestConvergence = false;
                co2TestResult = EnvironmentInspectionResult.NG;
                return EnvironmentInspectionResult.NG;
            }
            // The band test uses the current 3-sigma. The stored co2ThreeSigma is the absolute
            // change between the two windows.
            gasThreeSigma = getCO2Data.Last().ThreeSigma; //サンプリング間隔分3Sigmaの方が悪い（あたり前)
            co2ThreeSigma = (double)getCO2Data.Last().ThreeSigmaDif;
            //濃度が収束した平均値を算出
            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                avgnum += getCO2Data[i].Conc;
            }
            avgnum /= judgeRange / 2;

            //目標濃度との差分を算出
            targetDiff = avgnum - targetCO2Concentration;


            // Same band test as for temperature, centred on targetCO2Concentration. If
            // gasThreeSigma were null, the lifted comparisons would yield false and the verdict
            // would be NG.
            if (getCO2Data.Last().Isconvergent.GetValueOrDefault() == true &&
                ((avgnum - gasThreeSigma >= targetCO2Concentration - 1) &&
                (avgnum + gasThreeSigma <= targetCO2Concentration + 1)))
            {
                isCO2TestConvergence = true;
                co2TestResult = EnvironmentInspectionResult.OK;
            }
            else
            {
                isCO2TestConvergence = false;
                co2TestResult = EnvironmentInspectionResult.NG;
            }


            return result;
        }

        public EnvironmentInspectionResult CheckO2InspectResult() //O2検査-判定
        {
            EnvironmentInspectionResult result = EnvironmentInspectionResult.OK;
            int total = getO2Data.Count();

            float avgnum = 0;

            if (total < judgeRange)
            {
                isO2TestConvergence = false;
                o2TestResult = EnvironmentInspectionResult.NG;
                return EnvironmentInspectionResult.NG;
            }
            var threesigmadata = getO2Data.Last().ThreeSigma; //サンプリング間隔分3Sigmaの方が悪い（あたり前)
            o2ThreeSigma = (double)getO2Data.Last().ThreeSigmaDif;
            //濃度が収束した平均値を算出
            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                avgnum += getO2Data[i].Conc;
            }
            avgnum /= judgeRange / 2;

            // The band is fixed at 2 to 4 rather than read from a target field. For example, mean
            // 3.0 with 3-sigma 0.8 spans 2.2 to 3.8 and passes, while 3-sigma 1.2 fails.
            if (getO2Data.Last().Isconvergent.GetValueOrDefault() == true &&
                ((avgnum - threesigmadata >= 2) &&
                (avgnum + threesigmadata <= 4)))
            {
                isO2TestConvergence = true;
                o2TestResult = EnvironmentInspectionResult.OK;
            }
            else
            {
                isO2TestConvergence = false;
                o2TestResult = EnvironmentInspectionResult.NG;
            }

            return result;
        }


        /// <summary>
        /// Takes one sample per call. It starts as ThreeSigma 99 and not convergent, and keeps
        /// those values unless CalcThreeSigma replaces them.
        /// </summary>
        public void TempInspection()
        {
            DateTime now = DateTime.Now;
            EMTempDataBase dbase = new EMTempDataBase();
            dbase.Time = now;
            dbase.ThreeSigma = 99;
            dbase.Isconvergent1 = false;
            if (DeviceManager?.Equipment.MachineType == EMachineType.Medium)
            {
                dbase.Temp1 = DeviceManager.DeviceChakerBoard.GetTemperature() - mediumOffset;
            }
            else if (DeviceManager?.Equipment.MachineType == EMachineType.Separate)
            {
                dbase.Temp1 = DeviceManager.DeviceSystemUtility.GetTemperatureFromJIG(EnvironMeasureJigTempSensor.Temperature) - mediumOffset;
            }
            else
            {
                // Other machine types, or a null manager, record 0 without the offset.
                dbase.Temp1 = 0;
            }

            getTempData.Add(dbase);
            UpdateTempIsConvergent(getTempData);
            UpdateTempChart(dbase.Time, dbase.Temp1);
        }
        public void CO2Inspection()
        {
            DateTime now = DateTime.Now;
            EMGasConcDataBase dbase = new EMGasConcDataBase();
            dbase.Time = now;
            dbase.ThreeSigma = 99;
            dbase.Isconvergent = false;
            if (DeviceManager?.Equipment.MachineType == EMachineType.Medium)
            {
                // CO2 readings are stored as read, without an offset.
                dbase.Conc = DeviceManager.DeviceChakerBoard.GetCO2();
            }
            else if (DeviceManager?.Equipment.MachineType == EMachineType.Separate)
            {
                dbase.Conc = DeviceManager.DeviceSystemUtility.GetCO2ConcentrationFromJIG();
            }
            else
            {
                dbase.Conc = 0;
            }
            getCO2Data.Add(dbase);
            UpdateGasConcIsConvergent(getCO2Data);
            UpdateCO2Chart(dbase.Time, dbase.Conc);
        }

        public void O2Inspection()
        {
            DateTime now = DateTime.Now;
            EMGasConcDataBase dbase = new EMGasConcDataBase();
            dbase.Time = now;
            dbase.ThreeSigma = 99;
            dbase.Isconvergent = false;
            // Reads the checker board whatever the machine type, and dereferences DeviceManager
            // without ?.
            dbase.Conc = DeviceManager.DeviceChakerBoard.GetO2();
            getO2Data.Add(dbase);
            UpdateGasConcIsConvergent(getO2Data);
            UpdateO2Chart(dbase.Time, dbase.Conc);
        }

        private void UpdateTempIsConvergent(List<EMTempDataBase> dataList)
        {
            // The first 19 samples keep the 99 and false placeholders.
            if (dataList.Count() < judgeRange)
            {
                return;
            }


            CalcThreeSigma(dataList);
        }

        private void UpdateGasConcIsConvergent(List<EMGasConcDataBase> dataList)
        {
            if (dataList.Count() < judgeRange)
            {
                return;
            }


            CalcThreeSigmaVerGasConc(dataList);
        }

        /// <summary>
        /// Takes the population standard deviation (dividing by 10) of the newest 10 temperatures
        /// (indices total-1 down to total-10) and of the 10 before them (total-11 down to
        /// total-20), each times 3. The results are written to the last sample. For example, a
        /// current 3-sigma of 0.45 and a previous one of 0.6 differ by 0.15, which is under 0.3, so
        /// the sample is marked convergent. A larger difference leaves the flag false as set at
        /// creation.
        /// </summary>
        private void CalcThreeSigma(List<EMTempDataBase> dataList)
        {
            int total = dataList.Count();
            double threeSigmaDif = 0;
            double lastSigma = 0;
            double current = 0;

            double avgnum = 0;
            double sumnum = 0;

            //３σを算出
            //最新1-10件
            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                avgnum += dataList[i].Temp1;
            }
            avgnum /= judgeRange / 2;

            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                sumnum += Math.Pow(dataList[i].Temp1 - avgnum, 2);
            }
            sumnum /= judgeRange / 2;
            current = 3 * Math.Sqrt(sumnum);

            avgnum = 0;
            sumnum = 0;

            //最新11-20件
            for (int i = total - judgeRange / 2 - 1; i >= total - judgeRange; i--)
            {
                avgnum += dataList[i].Temp1;
            }
            avgnum /= judgeRange / 2;

            for (int i = total - judgeRange / 2 - 1; i >= total - judgeRange; i--)
            {
                sumnum += Math.Pow(dataList[i].Temp1 - avgnum, 2);
            }
            sumnum /= judgeRange / 2;
            lastSigma = 3 * Math.Sqrt(sumnum);

            threeSigmaDif = current - lastSigma;
            if (threeSigmaDif < 0)
            {
                threeSigmaDif *= -1;
            }

            dataList.Last().ThreeSigmaDif = threeSigmaDif;
            dataList.Last().ThreeSigma = current;
            if(threeSigmaDif < 0.3)
            {
                dataList.Last().Isconvergent1 = true;
            }            
        }
        /// <summary>
        /// Same two-window 3-sigma comparison as CalcThreeSigma, applied to Conc and setting
        /// Isconvergent.
        /// </summary>
        private void CalcThreeSigmaVerGasConc(List<EMGasConcDataBase> dataList)
        {
            int total = dataList.Count();
            double threeSigmaDif = 0;
            double lastSigma = 0;
            double current = 0;

            double avgnum = 0;
            double sumnum = 0;

            //３σを算出
            //最新1-10件
            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                avgnum += dataList[i].Conc;
            }
            avgnum /= judgeRange / 2;

            for (int i = total - 1; i >= total - judgeRange / 2; i--)
            {
                sumnum += Math.Pow(dataList[i].Conc - avgnum, 2);
            }
            sumnum /= judgeRange / 2;
            current = 3 * Math.Sqrt(sumnum);

            avgnum = 0;
            sumnum = 0;

            //最新11-20件
            for (int i = total - judgeRange / 2 - 1; i >= total - judgeRange; i--)
            {
                avgnum += dataList[i].Conc;
            }
            avgnum /= judgeRange / 2;

            for (int i = total - judgeRange / 2 - 1; i >= total - judgeRange; i--)
            {
                sumnum += Math.Pow(dataList[i].Conc - avgnum, 2);
            }
            sumnum /= judgeRange / 2;
            lastSigma = 3 * Math.Sqrt(sumnum);

            threeSigmaDif = current - lastSigma;
            if (threeSigmaDif < 0)
            {
                threeSigmaDif *= -1;
            }

            dataList.Last().ThreeSigmaDif = threeSigmaDif;
            dataList.Last().ThreeSigma = current;
            if (threeSigmaDif < 0.3)
            {
                dataList.Last().Isconvergent = true;
            }
        }
    }

    /// <summary>
    /// One temperature sample. ThreeSigma, ThreeSigmaDif and Isconvergent1 stay null until a
    /// sampling method or CalcThreeSigma sets them.
    /// </summary>
    public class EMTempDataBase
    {
        public EMTempDataBase()
        {
            Isconvergent1 = default(bool?);
            ThreeSigma = default(double?);
        }

        public DateTime Time { get; set; }
        public float Temp1 { get; set; }
        public float FilterTemp { get; set; }
        public double? ThreeSigma { get; set; }
        public bool? Isconvergent1 { get; set; }
        public double? ThreeSigmaDif { get; set; }

    }

    /// <summary>
    /// One gas concentration sample, shared by the CO2 and O2 lists; its nullable fields stay null
    /// until set in the same way.
    /// </summary>
    public class EMGasConcDataBase
    {
        public EMGasConcDataBase()
        {
            Isconvergent = default(bool?);
            ThreeSigma = default(double?);
        }

        public DateTime Time { get; set; }
        public float Conc { get; set; }
        public double? ThreeSigma { get; set; }
        public bool? Isconvergent { get; set; }
        public double? ThreeSigmaDif { get; set; }
    }
}
