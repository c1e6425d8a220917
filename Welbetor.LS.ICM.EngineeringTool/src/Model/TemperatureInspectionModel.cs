/*
 * Runs a two-stage temperature stability check on the device held in DeviceManager and logs it to
 * a CSV on the desktop. StartInspection reads two sensors, chamber then ambient, through delegates
 * chosen by machine type, roughly once a minute: 60 readings in stage one, then 30 in stage two.
 * After each stage, a rolling ten-reading 3-sigma test on Temp1 decides pass or fail; stage two
 * also limits the Temp1–Temp2 difference. That stage's rows are then written to the file.
 * StopInspection sets a flag the loops check, and ReadCSVAndShowDicision reloads a saved log and
 * recomputes the verdict from its stored flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class TemperatureInspectionModel
    {
        /// <summary>
        /// Counts the readings taken in the current stage; Init resets it between stages.
        /// </summary>
        private int count;
        /// <summary>
        /// Opened and closed inside each Write method, never held open between them.
        /// </summary>
        private StreamWriter sw;
        private string fileName;

        /// <summary>
        /// Index 0 reads the chamber sensor and index 1 the ambient one; StartInspection rebuilds
        /// the list on each run.
        /// </summary>
        private List<Delegate> tempDelegate = new List<Delegate>();

        /// <summary>
        /// Set to false when a run starts and to true by StopInspection; the stage loops check it
        /// on each pass.
        /// </summary>
        private bool isStop = true;
        /// <summary>
        /// Holds only the current stage's rows. Init clears it, so first-stage rows survive only in
        /// the CSV.
        /// </summary>
        private List<TempDataBase> data = new List<TempDataBase>();

        /// <summary>
        /// Sensor reader signature: returns the temperature and reports the sensor status as an int
        /// through outStatus.
        /// </summary>
        private delegate float Delegate(ref int outStatus);

        /// <summary>
        /// DeviceManager stays null unless the device is a DeviceCQVManager; while it is null
        /// IsDeviceCQ1 and IsDeviceCQV are both false, so StartInspection has no sensor to read.
        /// </summary>
        public TemperatureInspectionModel(IDeviceManageable device)
        {
            if (device is DeviceCQVManager)
                DeviceManager = device as DeviceCQVManager;
        }

        /// <summary>
        /// Called once per reading with the time, Temp1 and Temp2. It runs inside the try block, so
        /// an unassigned handler ends the run as Exception.
        /// </summary>
        public Action<DateTime, float, float> UpdateChart { get; set; }
        /// <summary>
        /// Receives every row of a log. It is called after a full run and by
        /// ReadCSVAndShowDicision, outside any try block.
        /// </summary>
        public Action<List<TempDataBase>> MassUpdate { get; set; }

        public Action SetMinMaxChart { get; set; }

        public DeviceCQVManager DeviceManager { get; set; }


        /// <summary>
        /// Both flags are false while DeviceManager is null, because the null-conditional chain
        /// yields null, which does not equal true.
        /// </summary>
        public bool IsDeviceCQ1 => DeviceManager?.Equipment.MachineType.IsICM() == true;
        public bool IsDeviceCQV => DeviceManager?.Equipment.MachineType.IsCQV() == true;

        public TemperatureInspectionResult StartInspection()
        {
            var deskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The name is timestamped to the second, so each run normally gets its own file,
            // shared by both of its stages.
            fileName = Path.Combine(deskTop, "TemperatureInspection" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv");

            tempDelegate.Clear();

            if (IsDeviceCQ1)
            {
                tempDelegate.Add(CQ1_GetCurrentTemperature_Chamber);
                tempDelegate.Add(CQ1_GetCurrentTemperature_Ambient);
            }
            else if (IsDeviceCQV)
            {
                tempDelegate.Add(CQV_GetCurrentTemp_Chamber);
                tempDelegate.Add(CQV_GetCurrentTemp_Ambient);
            }

            Init();

            // This local DateTime hides the StreamWriter field and marks the last reading. A
            // reading fires once more than 60 s have passed since it.
            var sw = DateTime.Now;
            isStop = false;
            // first stage
            while (!isStop && count < 60)
            {
                // Polls every 100 ms, so readings land about 60 to 60.1 s apart and stage one
                // lasts roughly an hour.
                System.Threading.Thread.Sleep(100);
                if ((DateTime.Now - sw).TotalSeconds > 60)
                {
                    try
                    {
                        sw = DateTime.Now;

                        TempDataBase d = new TempDataBase();
                        d.Time = sw;
                        float temp1 = 0, temp2 = 0;
                        // Statuses start as UnKnown, so a reader that leaves the status unchanged
                        // counts as not OK.
                        int status1 = (int)ThermoSensorStatus.UnKnown;
                        int status2 = (int)ThermoSensorStatus.UnKnown;

                        // If neither machine type registered delegates, this throws, and the catch
                        // ends the run as Exception after the first minute.
                        temp1 = tempDelegate[0](ref status1);
                        temp2 = tempDelegate[1](ref status2);

                        d.Temp1 = temp1;
                        d.Temp2 = temp2;
                        data.Add(d);
                        UpdateChart(d.Time, d.Temp1, d.Temp2);
                        count++;

                        // A non-OK status from either sensor ends the run only after the current
                        // row has been stored, charted and written.
                        if (status1 != (int)ThermoSensorStatus.OK || status2 != (int)ThermoSensorStatus.OK)
                        {
                            Write_FirstStage();
                            return TemperatureInspectionResult.Error;
                        }
                    }
                    catch
                    {
                        // Returns without writing the CSV, so this stage's readings do not reach
                        // the log.
                        return TemperatureInspectionResult.Exception;
                    }
                }
            }
            // A user stop still writes the partial stage, so the log shows how far the run got.
            if (isStop)
            {
                Write_FirstStage();
                return TemperatureInspectionResult.UserStop;
            }

            // The stage is evaluated before it is written, so the 3-sigma columns appear in the
            // file.
            var firstResult = Calc_FirstStage();
            Write_FirstStage();
            if (!firstResult)
                return TemperatureInspectionResult.NG_FIRST;

            // second stage
            Init();
            // Timing continues from the last stage-one reading, so stage two starts without an
            // extra wait. This loop checks the clock continuously without sleeping.
            while (!isStop && count < 30)
            {
                if ((DateTime.Now - sw).TotalSeconds > 60)
                {
                    try
                    {
                        sw = DateTime.Now;

                        TempDataBase d = new TempDataBase();
                        d.Time = sw;
                        float temp1 = 0, temp2 = 0;
                        int status1 = (int)ThermoSensorStatus.UnKnown;
                        int status2 = (int)ThermoSensorStatus.UnKnown;

                        temp1 = tempDelegate[0](ref status1);
                        temp2 = tempDelegate[1](ref status2);

                        d.Temp1 = temp1;
                        d.Temp2 = temp2;
                        data.Add(d);
                        UpdateChart(d.Time, d.Temp1, d.Temp2);
                        count++;

                        if (status1 != (int)ThermoSensorStatus.OK || status2 != (int)ThermoSensorStatus.OK)
                        {
                            Write_SecondStage();
                            return TemperatureInspectionResult.Error;
                        }
                    }
                    catch
                    {
                        return TemperatureInspectionResult.Exception;
                    }
                }
            }
            if (isStop)
            {
                Write_SecondStage();
                return TemperatureInspectionResult.UserStop;
            }

            // Calc and Write must run before ReadCSV, which reloads both stages from the file for
            // the final chart.
            var secondResult = Calc_SecondStage();
            Write_SecondStage();
            var list = ReadCSV(fileName);
            MassUpdate(list);
            if (!secondResult)
                return TemperatureInspectionResult.NG_SECOND;

            return TemperatureInspectionResult.OK;
        }

        /// <summary>
        /// Only sets the flag; StartInspection then writes the partial stage and returns UserStop
        /// once its loop exits.
        /// </summary>
        public void StopInspection()
        {
            isStop = true;
        }

        /// <summary>
        /// Counts rows whose stored flag is True across the whole file. A passing full run has 10
        /// from stage one plus 20 from stage two, exactly the 30 required.
        /// </summary>
        public bool ReadCSVAndShowDicision(string filePath)
        {
            var list = ReadCSV(filePath);
            MassUpdate(list);
            var countConvergent1 = list.Where(item => item.Isconvergent1 == true).ToList().Count;


            return countConvergent1 >= 30;
        }

        private void Init()
        {
            count = 0;
            data.Clear();
        }
        /// <summary>
        /// Marks readings 50 to 59, each against the ten readings ending at it; for index 50 that
        /// is readings 41 to 50. The first 50 readings stay unmarked.
        /// </summary>
        private bool Calc_FirstStage()
        {

            for (int i = 0; i < 10; i++)
            {
                var index = i + 50;
                var AVE = 0.0f;
                for (int j = 0; j < 10; j++)
                {
                    AVE += data[index - 9 + j].Temp1;
                }
                AVE = AVE / 10;
                var SIGMA = 0.0;
                for (int j = 0; j < 10; j++)
                {
                    SIGMA += Math.Pow(data[index - 9 + j].Temp1 - AVE, 2);
                }

                // Dividing by 9 (n − 1) gives the sample variance of the ten values.
                SIGMA = SIGMA / 9;

                //三シグマ部分
                data[index].ThreeSigma = 3 * Math.Sqrt(SIGMA);
                // Example: nine readings of 37.0 and one of 37.5 give a mean of 37.05, a variance
                // of 0.225 / 9 = 0.025 and a 3σ of about 0.47, which passes.
                data[index].Isconvergent1 = data[index].ThreeSigma <= 1;
            }

            // Only marked rows are judged, so a single failing window fails the whole stage.
            return data.Where(item => item.Isconvergent1 != null).All(item => item.Isconvergent1.Value == true);
        }

        private bool Calc_SecondStage()
        {

            // Marks readings 10 to 29, where index 10 uses readings 1 to 10. Readings 0 to 9 stay
            // unmarked.
            for (int i = 10; i < 30; i++)
            {
                var AVE = 0.0f;
                for (int j = 0; j < 10; j++)
                {
                    AVE += data[i - 9 + j].Temp1;//1分*10=10データ分の平均
                }
                AVE = AVE / 10;
                var SIGMA = 0.0;
                for (int j = 0; j < 10; j++)
                {
                    SIGMA += Math.Pow(data[i - 9 + j].Temp1 - AVE, 2);      //温度とAVE、10データ分のここから引いて2乗。

                }

                SIGMA = SIGMA / 9;
                //三シグマ部分
                data[i].ThreeSigma = 3 * Math.Sqrt(SIGMA);                     //三シグマ部分の計算

                // Stage two also requires Temp1 and Temp2 to differ by at most 3. For example,
                // 37.0 and 33.5 differ by 3.5 and fail even when the 3σ is small.
                data[i].Diff12 = Math.Abs(data[i].Temp1 - data[i].Temp2);

                data[i].Isconvergent1 = data[i].ThreeSigma <= 1 && data[i].Diff12 <= 3;    //差が3以下なら
            }

            return data.Where(item => item.Isconvergent1 != null).All(item => item.Isconvergent1.Value == true);
        }

        /// <summary>
        /// Creates or overwrites the file, so it must run before Write_SecondStage, which appends.
        /// </summary>
        private void Write_FirstStage()
        {
            sw = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("UTF-8"));

            string header = "Time,TC_CURRENTTEMP1,TC_CURRENTTEMP2,Diff1-2,ThreeSigma1OK_NG";
            sw.WriteLine(header);

            foreach (var item in data)
            {
                string str = "";
                if (item.Isconvergent1 == null)
                {
                    str = item.Time.ToString() + "," + item.Temp1.ToString() + "," + item.Temp2.ToString();
                }
                else
                {
                    // The empty field keeps columns aligned with the header because stage one
                    // computes no Diff12; ReadCSV skips empty fields.
                    str = item.Time.ToString() + "," + item.Temp1.ToString() + "," + item.Temp2.ToString() + ",," + item.ThreeSigma.ToString()
                        + "," + item.Isconvergent1.ToString();
                }
                sw.WriteLine(str);
            }
            sw.Close();
        }

        private void Write_SecondStage()
        {
            // Appends a second header and block below the stage-one rows; ReadCSV skips both
            // header lines.
            sw = new StreamWriter(fileName, true, System.Text.Encoding.GetEncoding("UTF-8"));
            string header = "Time,TC_CURRENTTEMP1,TC_CURRENTTEMP2,Diff1-2,ThreeSigma1OK_NG";
            sw.WriteLine(header);

            foreach (var item in data)
            {
                string str = "";
                if (item.Isconvergent1 == null)
                {
                    str = item.Time.ToString() + "," + item.Temp1.ToString() + "," + item.Temp2.ToString();
                }
                else
                {
                    str = item.Time.ToString() + "," + item.Temp1.ToString() + "," + item.Temp2.ToString() + "," + item.Diff12.ToString() + "," + item.ThreeSigma.ToString()
                        + "," + item.Isconvergent1.ToString();
                }
                sw.WriteLine(str);
            }
            sw.Close();
        }

        // ""でカンマが区切られた場合の対応は実装してない。（""のデータがないため）
        private List<TempDataBase> ReadCSV(string filePath)
        {
            // Each line becomes one TempDataBase. Lines with only three fields, the unmarked
            // readings, keep a null 3-sigma, difference and flag.
            var list = new List<TempDataBase>();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("UTF-8")))
            {
                var str = "";
                while ((str = sr.ReadLine()) != null)
                {
                    // Any line containing Time is treated as a header and skipped.
                    if (str.Contains("Time"))
                        continue;
                    // This local array hides the data field, which ReadCSV leaves untouched.
                    var data = str.Split(',');
                    var temp = new TempDataBase();

                    temp.Time = DateTime.Parse(data[0]);
                    temp.Temp1 = float.Parse(data[1]);
                    temp.Temp2 = float.Parse(data[2]);
                    if (data.Count() > 3 && data[3] != "")
                        temp.Diff12 = float.Parse(data[3]);
                    if (data.Count() > 4 && data[4] != "")
                        temp.ThreeSigma = float.Parse(data[4]);

                    if (data.Count() > 5 && data[5] != "")
                        temp.Isconvergent1 = bool.Parse(data[5]);

                    list.Add(temp);
                }
                sr.Close();
            }
            return list;
        }

        private float CQ1_GetCurrentTemperature_Chamber(ref int outStatusChamber)
        {
            float temp = 0;
            var status = EThermoSensorStatus.Not_Detected;
            // Reads sensor 1 here and sensor 2 in the ambient reader; the status starts as
            // Not_Detected in case the call leaves it unchanged.
            DeviceManager.DeviceTemperatureControl2.GetCurrentTemperature(1, ref temp, ref status);
            outStatusChamber = (int)status;
            return temp;
        }

        private float CQ1_GetCurrentTemperature_Ambient(ref int outStatusAmbient)
        {
            float temp = 0;
            EThermoSensorStatus status = EThermoSensorStatus.Not_Detected;
            DeviceManager.DeviceTemperatureControl2.GetCurrentTemperature(2, ref temp, ref status);
            outStatusAmbient = (int)status;
            return temp;
        }

        private float CQV_GetCurrentTemp_Chamber(ref int outStatusChamber)
        {
            var status = ThermoSensorStatus.UnKnown;
            // The CQV readers select sensors by ThermoSensorID and receive the temperature as the
            // return value.
            var temp = DeviceManager.DeviceTemperatureContorolSensor.GetCurrentTemp(ThermoSensorID.Chamber, ref status);
            outStatusChamber = (int)status;
            return temp;
        }

        private float CQV_GetCurrentTemp_Ambient(ref int outStatusAmbient)
        {
            var status = ThermoSensorStatus.UnKnown;
            var temp = DeviceManager.DeviceTemperatureContorolSensor.GetCurrentTemp(ThermoSensorID.Ambient, ref status);
            outStatusAmbient = (int)status;
            return temp;
        }
    }

    /// <summary>
    /// 温度ログ格納用クラス
    /// </summary>
    public class TempDataBase
    {
        public DateTime Time { get; set; }
        public float Temp1 { get; set; }
        public float Temp2 { get; set; }
        public double? Diff12 { get; set; }
        public double? ThreeSigma { get; set; }

        public bool? Isconvergent1 { get; set; }

        /// <summary>
        /// Null marks a row that has not been evaluated; the Write methods and
        /// ReadCSVAndShowDicision depend on that.
        /// </summary>
        public TempDataBase()
        {
            Isconvergent1 = null;
            Diff12 = null;
            ThreeSigma = null;
        }

        /// <summary>
        /// Shows only Temp1, to four decimals, after a fixed label.
        /// </summary>
        public override string ToString()
        {
            return "7温度=" + Temp1.ToString("F4");

        }
    }
}
