/*
 * Runs prediction autofocus for one timepoint. It clears cached AF results and autofocuses each
 * enabled prediction well's areas through the injected move and autofocus factories. It then
 * writes the AF offsets, measurement points and image-AF points to a CSV, and runs a Python script
 * that writes predicted Z values to a second CSV. Those values are loaded back into the stage
 * model as AF origins, shifted by the mean measured offset. StageModel.CoordAFOffsetDic is the
 * shared state: ResetAFCache empties it, and the CSV writers and GetAFOffset read it. Script and
 * result-file failures surface as SequenceAbortException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using System.Windows;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using System.Reflection;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemPredictAutoFocus : ActionItem
    {
        /// <summary>
        /// Folder that receives both timestamped CSVs: the AF data written before the script runs
        /// and the prediction the script writes.
        /// </summary>
        private string outputDataFolder;
        public string OutputDataFolder { get => outputDataFolder; set => outputDataFolder = value; }

        private FootPrintCursor footPrintCursor = null;
        public FootPrintCursor FootPrintCursor { get => footPrintCursor; set => footPrintCursor = value; }

        private StageModel stageModel = null;
        public StageModel StageModel { get => stageModel; set => stageModel = value; }

        private MeasurementTarget measurementTarget = null;
        public MeasurementTarget MeasurementTarget { get => measurementTarget; set => measurementTarget = value; }

        public List<Channel> ChList { get; set; }
        public AcquisitionSetting AcqSetting { get; set; }

        private FocusSetting focusSetting = null;
        public FocusSetting FocusSetting { get => focusSetting; set => focusSetting = value; }
        /// <summary>
        /// Reads through focusSetting, so FocusSetting must be set before RunAutoFocus or the debug
        /// run uses this property.
        /// </summary>
        public PredictionAFParameter PredictionAFParameter { get => focusSetting.PredictionAFParameter; }

        private PredictionAFSetting predictionAFSetting = null;
        public PredictionAFSetting PredictionAFSetting { get => predictionAFSetting; set => predictionAFSetting = value; }

        public bool IsAutoFocusEnabled { get; set; }

        private Wells measurementWells;
        public Wells MeasurementWells { get => measurementWells; set => measurementWells = value; }

        private PythonSetting pythonSetting = null;
        public PythonSetting PythonSetting { get => pythonSetting; set => pythonSetting = value; }

        /// <summary>
        /// Builds a move-to-area action for a well and area. The autofocus action is added to it as
        /// a child, and the pair is run with Exec(0).
        /// </summary>
        private Func<Well, Area, ActionComponent> createMoveAreaAction;
        public Func<Well, Area, ActionComponent> CreateMoveAreaAction
        {
            get => createMoveAreaAction;
            set => createMoveAreaAction = value;
        }

        /// <summary>
        /// Called with the laser-required flag for both bool arguments, the channel provider method
        /// and the soft-focus flag, and returns the autofocus action for one area.
        /// </summary>
        private Func<bool, bool, Func<List<Channel>>, bool, ActionComponent> createAutoFucusAction;
        public Func<bool, bool, Func<List<Channel>>, bool, ActionComponent> CreateAutoFucusAction
        {
            get => createAutoFucusAction;
            set => createAutoFucusAction = value;
        }

        /// <summary>
        /// When true, Exec first autofocuses the measurement wells and logs them, and can abort
        /// before the prediction run starts.
        /// </summary>
        public bool IsDebugTargetImagingRunAF { get; set; }

        public override ExecResult Exec()
         => Exec(0);

        /// <summary>
        /// Steps run in this order: reset the cache, optionally run the debug pass, autofocus,
        /// check the status, write the CSV, compute the offset, run the script, apply the results.
        /// The index argument is not used.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            ExecResult execResult = new ExecResult() { Result = EResult.OK };

            // プロトコルの最初 または AFを使わない場合
            if (IsAutoFocusEnabled || (!IsAutoFocusEnabled && footPrintCursor.T == 1))
            {
                // The condition reduces to IsAutoFocusEnabled or T == 1. With AF enabled the cache
                // is cleared at every timepoint, and with AF disabled only at the first.
                ResetAFCache();
            }

            // AFを使わない場合は予測点AFをスキップ
            if (!IsAutoFocusEnabled && footPrintCursor.T > 1)
            {
                // With AF disabled, only timepoint 1 runs the prediction, and later timepoints
                // keep the AF origins applied then, because the cache is not reset on this path.
                return execResult;
            }

            // 本番AFランを再現AFランに利用するデバッグ用
            if (IsDebugTargetImagingRunAF)
            { 
                // A false result means the status left Recording during the debug pass, so the
                // sequence is aborted before the prediction run.
                if (!LogOutputAndCacheResetAfterTargetImagingRunAF())
                {
                    return new ExecResult() { Result = EResult.AbortSequence };
                }
            }

            // RunAutoFocus stops its well loop on StopWaiting without reporting it, and this
            // status check turns that into AbortSequence. PauseWaiting is allowed through, so a
            // pause still gets its prediction applied.
            RunAutoFocus();
            if (AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status != EMeasurementStatus.Recording
                && AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status != EMeasurementStatus.PauseWaiting)
            {
                return new ExecResult() { Result = EResult.AbortSequence };
            }

            // AFData CSVを保存する
            string AFDataCsvPath = Path.Combine(outputDataFolder, "T" + footPrintCursor.T.ToString("0000") + "_AFDataList_PreAFPoints_" + DateTimeOffset.Now.ToString("yyyyMMddHHmmss") + ".csv");

            // AFオフセットを保存して、AFポイントの算出に利用する

            SaveAFDataToCSV(AFDataCsvPath, StageModel, MeasurementWells, FocusSetting);

            // The offset is taken from the AF results collected in this run, before the prediction
            // is applied. With an empty dictionary it is 0.
            double afOffset = GetAFOffset();
            // 予測AF値を算出する
            string predictionAFPath = PredictAFValue(outputDataFolder, footPrintCursor.T, AFDataCsvPath);
            // 予測AFを適用する
            SetAFValue(predictionAFPath, afOffset, footPrintCursor.T);

            // Reached only after the script ran and its output was applied; failures there throw
            // instead of returning a result.
            return execResult;
        }

        /// <summary>
        /// Clears the stage's AF offset dictionary, the static current-field AF zero position and
        /// the current-field AF positions, so the next autofocus and the CSV start from no earlier
        /// results.
        /// </summary>
        private void ResetAFCache()
        {
            StageModel.CoordAFOffsetDicClear();
            ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = null;
            ActionItemAutoFocusCurrentField.InvalidatdCurrentFieldsAfPos();
        }

        private void RunAutoFocus()
        {
            // True only for the first area autofocused in this run. It turns false after each
            // executed area, so only the first action gets the laser flags set.
            bool isAfLaserOperationRequired = true;
            var predictionWells = PredictionAFParameter.PredictionWells;

            // The enabled-well count becomes the progress maximum. jobCount goes up once per
            // enabled well visited, not once per area.
            int jobCount = 0;
            int wellCntTmp = 0;
            foreach (var predictionWell in predictionWells)
            {
                if (predictionWell.IsEnabled)
                    wellCntTmp++;
            }

            AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
            {
                Status = "Recording (Prediction AF)",
                JobMessageVisibility = true,
                JobMessage = "Laser Autofocus Mode in Prediction.",
                RemainingTimeVisibility = false,
                MaxJobCount = wellCntTmp,
                CompletedJobCount = 0,
            });


            TraceLog traceLog;
            {
                traceLog = new TraceLog();
                traceLog.ClassName = GetType().Name;
                traceLog.MethodName = "private void RunAutoFocus()";
                traceLog.Information = string.Format($"PREAF-JOB START. Enable Wells.Count:{wellCntTmp}");
                Provider.Current.WriteLog(traceLog);
            }

            // Wells are visited in zigzag order. The stop check runs only at the start of each
            // well, so a stop requested mid-well still finishes that well's areas.
            foreach (var predictionWell in predictionWells.GetZigzagWells())
            {
                if (AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status == EMeasurementStatus.StopWaiting)
                    break;

                if (!predictionWell.IsEnabled)
                    continue;

                {
                    traceLog = new TraceLog();
                    traceLog.ClassName = GetType().Name;
                    traceLog.MethodName = "private void RunAutoFocus()";
                    traceLog.Information = string.Format($"PREAF-JOB well.Column:{predictionWell.Column} Row:{predictionWell.Row}");
                    Provider.Current.WriteLog(traceLog);
                }

                jobCount++;
                AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
                {
                    CompletedJobCount = jobCount
                });

                // When the wells share one setting, every well uses the same area list; otherwise
                // each well uses its own.
                var areas = predictionWells.UsesSameSettingParWell
                    ? predictionWells.SameSetting.Areas
                    : predictionWell.Areas;

                {
                    traceLog = new TraceLog();
                    traceLog.ClassName = GetType().Name;
                    traceLog.MethodName = "private void RunAutoFocus()";
                    traceLog.Information = string.Format($"PREAF-JOB areas.Count:{areas.Count}");
                    Provider.Current.WriteLog(traceLog);
                }

                foreach (var area in areas)
                {
                    {
                        traceLog = new TraceLog();
                        traceLog.ClassName = GetType().Name;
                        traceLog.MethodName = "private void RunAutoFocus()";
                        // Each area needs at least one field, because First() throws on an empty
                        // field list.
                        traceLog.Information = string.Format($"PREAF-AREA area.Fields.Count:{area.Fields.Count} area.Fields.First().X:{area.Fields.First().X} area.Fields.First().Y:{area.Fields.First().Y}");
                        Provider.Current.WriteLog(traceLog);
                    }

                    var actionMoveArea = CreateMoveAreaAction(predictionWell, area);

                    // The channel method is passed as a delegate, so the autofocus action decides
                    // when to build the channel list.
                    ActionComponent actionAutoFocus
                        = CreateAutoFucusAction(isAfLaserOperationRequired, isAfLaserOperationRequired, this.GetFirstAcquisitionChannelEachFilterWheel, this.FocusSetting.IsSoftFocusEnabled);

                    actionMoveArea.Add(actionAutoFocus);
                    
                    // The returned ExecResult is discarded, so a failed area does not stop the
                    // loop. Only the status check in Exec decides whether to abort.
                    actionMoveArea.Exec(0);
                    isAfLaserOperationRequired = false;
                }
            }

            AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
            {
                Status = "Recording (Prediction AF Completed.)",
                RemainingTimeVisibility = true,
            });
            // The progress status goes back to the measurement state: Recording unless a pause or
            // stop is pending.
            var statusName = "Recording";
            switch (AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status)
            {
                case EMeasurementStatus.PauseWaiting:
                    statusName = "Pause Waiting";
                    break;
                case EMeasurementStatus.StopWaiting:
                    statusName = "Stop Waiting";
                    break;
            }
            AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
            {
                Status = statusName,
                CompletedJobCount = 0,
                MaxJobCount = 0,
            });

            {
                traceLog = new TraceLog();
                traceLog.ClassName = GetType().Name;
                traceLog.MethodName = "private void RunAutoFocus()";
                traceLog.Information = string.Format($"PREAF-JOB END.");
                Provider.Current.WriteLog(traceLog);
            }
        }

        /// <summary>
        /// Writes a five-column CSV: a header, then the AF offset records, then the measurement
        /// fields, then the image-AF points, each in that order. A non-empty Wells marks the offset
        /// rows with 1. The debug pass sends an empty Wells and a null setting, so only offset rows
        /// marked 0 are written.
        /// </summary>
        private void SaveAFDataToCSV(string outputDataName, StageModel stage, Wells wells, FocusSetting focusSetting)
        {
            using (FileStream fs = new FileStream(outputDataName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    writer.WriteLine("UsePrediction,GroupIndex,StageX_Pulse,StageY_Pulse,ObserveOrignAbs");
                    WriteAFOffsetDic(writer, stage, (wells.Count > 0));
                    WriteMeasurementPoints(writer, wells, false);
                    WriteImageAFPoints(writer, wells, focusSetting);
                    writer.Close();
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Writes one row per stored AF result with group 0, the stage pulses and the observed
        /// origin converted from mm to pulses.
        /// </summary>
        private static void WriteAFOffsetDic(StreamWriter writer, StageModel stage, bool usePrediction)
        {
            var usePredictionValue = usePrediction ? "1" : "0";
            foreach (var record in stage.CoordAFOffsetDic)
            {
                writer.WriteLine($"{usePredictionValue}," +
                    $"0," +
                    $"{record.Value.StageX_Pulse}," +
                    $"{record.Value.StageY_Pulse}," +
                    $"{AFCalcUtil.MmToPulse(record.Value.ObserveOrignAbs_mm)}");
            }
        }

        /// <summary>
        /// Writes one row for every field of every enabled well, placed relative to the well
        /// center, with Z 0 and the flag passed in (0 from SaveAFDataToCSV).
        /// </summary>
        private static void WriteMeasurementPoints(StreamWriter writer, Wells wells, bool usePrediction)
        {
            var usePredictionValue = usePrediction ? "1" : "0";
            foreach (var well in wells)
            {
                if (well.IsEnabled)
                {
                    var areas = wells.UsesSameSettingParWell ? wells.SameSetting.Areas : well.Areas;
                    foreach (var area in areas)
                    {
                        foreach (var field in area.Fields)
                        {
                            writer.WriteLine($"{usePredictionValue}," +
                                $"0," +
                                $"{FieldStageWrap.GetStageX_pulse(field, well.CenterCoord.X)}," +
                                $"{FieldStageWrap.GetStageY_pulse(field, well.CenterCoord.Y)}," +
                                $"0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes nothing when the setting is null, soft focus is off or the location is OFF.
        /// Location values other than CenterWell and CenterArea also write nothing.
        /// </summary>
        private static void WriteImageAFPoints(StreamWriter writer, Wells wells, FocusSetting focusSetting)
        {
            if (focusSetting == null ||
                !focusSetting.IsSoftFocusEnabled ||
                focusSetting.SFParameter.SFFocusLocation == FocusLocationType.OFF)
                return;

            if (focusSetting.SFParameter.SFFocusLocation == FocusLocationType.CenterWell)
                WriteImageAFWellCenterPoints(writer, wells);
            else if (focusSetting.SFParameter.SFFocusLocation == FocusLocationType.CenterArea)
                WriteImageAFAreaCenterPoints(writer, wells);
        }

        /// <summary>
        /// A newly constructed Field is passed, so each enabled well gets one row at its center
        /// coordinate with flag, group and Z all 0.
        /// </summary>
        private static void WriteImageAFWellCenterPoints(StreamWriter writer, Wells wells)
        {
            var emptyField = new Field();
            foreach (var well in wells)
            {
                if (well.IsEnabled)
                {
                    writer.WriteLine($"0,0," +
                        $"{FieldStageWrap.GetStageX_pulse(emptyField, well.CenterCoord.X)}," +
                        $"{FieldStageWrap.GetStageY_pulse(emptyField, well.CenterCoord.Y)},0");
                }
            }
        }

        /// <summary>
        /// A row is written only when the area's column or row index is even. For example, column 1
        /// row 3 is skipped, while column 1 row 2 gets its near-center field written.
        /// </summary>
        private static void WriteImageAFAreaCenterPoints(StreamWriter writer, Wells wells)
        {
            foreach (var well in wells)
            {
                if (well.IsEnabled)
                {
                    var areas = wells.UsesSameSettingParWell ? wells.SameSetting.Areas : well.Areas;
                    foreach (var area in areas)
                    {
                        int colIndex = 0, rowIndex = 0;
                        area.CalcAreaRowColIndex(ref colIndex, ref rowIndex);
                        if (colIndex % 2 == 0 || rowIndex % 2 == 0)
                        {
                            var centerField = area.GetAroundTheCenterField();
                            writer.WriteLine($"0,0," +
                                $"{FieldStageWrap.GetStageX_pulse(centerField, well.CenterCoord.X)}," +
                                $"{FieldStageWrap.GetStageY_pulse(centerField, well.CenterCoord.Y)},0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every stored AF result into a new AutoFocusDataList tagged with the target, saves
        /// it as XML named from its FileInformation.Name, and returns that path.
        /// </summary>
        private static string SaveAFData(string saveFolder, MeasurementTarget target, StageModel stage)
        {
            // 保存用AFデータ簡易情報作成
            AutoFocusDataList afDataList = AutoFocusDataList.GenDefault(false);
            afDataList.MeasurementTarget = target;

            // AFデータ保存
            foreach (var record in stage.CoordAFOffsetDic)
            {
                afDataList.DataList.Add(record.Value);
            }
            string afDataSavePath = Path.Combine(saveFolder, afDataList.FileInformation.Name + ".xml");
            afDataList.Save(afDataSavePath);
            return afDataSavePath;
        }

        /// <summary>
        /// Returns the mean of observed origin in pulses minus AfGetResult. Example: differences of
        /// 10 and 20 give 15. The count check comes after the loop but before the division, so an
        /// empty dictionary returns 0 instead of dividing by zero.
        /// </summary>
        private double GetAFOffset()
        {
            double sum = 0;
            foreach (var record in StageModel.CoordAFOffsetDic)
            {
                sum += AFCalcUtil.MmToPulse(record.Value.ObserveOrignAbs_mm) - record.Value.AfGetResult;
            }

            if (StageModel.CoordAFOffsetDic.Count == 0)
                return 0.0;

            return sum / StageModel.CoordAFOffsetDic.Count;
        }

        /// <summary>
        /// Example: timepoint 3 gives T0003_PredictAFDataList_ followed by the yyyyMMddHHmmss time
        /// and .csv. The file is created by the script, not here.
        /// </summary>
        private string PredictAFValue(string saveFolder, int timepoint, string afDataPath)
        {
            var predictionAFDataName = "T" + timepoint.ToString("0000") + "_" +
                                       "PredictAFDataList" + "_" +
                                       DateTimeOffset.Now.ToString("yyyyMMddHHmmss") + ".csv";

            string predictionAFPath = Path.Combine(saveFolder, predictionAFDataName);

            ExecPredictAFScript(afDataPath, predictionAFPath);

            return predictionAFPath;
        }

        /// <summary>
        /// Resolves the script path against the entry assembly's folder and aborts the sequence if
        /// the file is missing. It then runs the interpreter with the script, the input CSV and the
        /// output path, each quoted so paths with spaces stay one argument.
        /// </summary>
        private void ExecPredictAFScript(string afDataPath, string predictionAFPath)
        {
            var pythonFilePath = PathData.GetFolderPath(
                this.PredictionAFSetting.PredictionPythonFile,
                new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName);

            if (!File.Exists(pythonFilePath))
            {
                var FileNotFoundEx = new FileNotFoundException(string.Format(Resources.MSG_FileNotFound, Path.GetFileName(pythonFilePath), pythonFilePath));
                var execResultAbortSequence = new ExecResult() { Result = EResult.AbortSequence, OccurredException = FileNotFoundEx };
                throw new SequenceAbortException(FileNotFoundEx.Message, execResultAbortSequence.OccurredException);
            }

            var arguments = "\"" + pythonFilePath + "\" " +
                            "\"" + afDataPath + "\" " +
                            "\"" + predictionAFPath + "\"";

            Exception ex = null;

            var launcher = new ProcessLauncher();
            // Holds the launcher's error so the failed-launch branch can put it into the abort
            // exception.
            launcher.ErrorAct = (e) => ex = e;
            if (launcher.TryLaunchWithNoWindow(pythonSetting.PythonExe, arguments))
            {
                // This polls until the process exits, with no timeout, so a hung script blocks the
                // sequence. A non-zero exit code aborts the sequence.
                do
                {
                    launcher.Process.WaitForExit(100);
                } while (!launcher.Process.HasExited);

                // The exit code must be read before DisposeProcess releases the process.
                var exitCode = launcher.Process.ExitCode;
                launcher.DisposeProcess();
                if (exitCode != 0)
                {
                    var scriptEx = new InvalidOperationException($"Prediction script exited with code {exitCode}.");
                    throw new SequenceAbortException(scriptEx.Message, scriptEx);
                }
                return;
            }
            else
            {
                // Launch failure is reported with the exception that ErrorAct recorded.
                var execResultAbortSequence = new ExecResult() { Result = EResult.AbortSequence, OccurredException = ex };
                throw new SequenceAbortException(ex.Message, execResultAbortSequence.OccurredException);
            }
        }

        /// <summary>
        /// Skips the header, then reads column 1 as X, 2 as Y and 3 as Z; column 0 is ignored.
        /// Values are rounded by adding 0.5 and truncating. Example: Z 1000.3 with offset 15 gives
        /// AfGetResult (int)985.8 = 985 and an origin of PulseToMm(1000). A missing file is created
        /// empty and applies nothing.
        /// </summary>
        private void SetAFValue(string predictionAFPath, double afOffset, int timepoint)
        {
            using (var fs = new FileStream(predictionAFPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            using (var sr = new StreamReader(fs, Encoding.UTF8))
            {
                try
                {
                    if (!sr.EndOfStream)
                        sr.ReadLine();

                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        var values = line.Split(',');

                        // Rows whose Z is not a number or is NaN are skipped. A short row or a bad
                        // X or Y throws, and the catch below turns that into
                        // SequenceAbortException.
                        var zValue = GetValidAFZValue(values[3]);
                        if (zValue.Item1)
                        {
                            var data = new AutoFocusData
                            {
                                StageX_Pulse = (int)(double.Parse(values[1]) + 0.5),
                                StageY_Pulse = (int)(double.Parse(values[2]) + 0.5),
                                AfGetResult = (int)(double.Parse(values[3]) - afOffset + 0.5),
                                ObserveOrignAbs_mm = AFCalcUtil.PulseToMm((int)(zValue.Item2 + 0.5)),
                                IsReliable = true,
                                T_Index = timepoint
                            };
                            this.StageModel.SetAFOrigin(data);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var execResultAbortSequence = new ExecResult() { Result = EResult.AbortSequence, OccurredException = ex };
                    throw new SequenceAbortException(ex.Message, execResultAbortSequence.OccurredException);
                }
                finally
                {
                    sr.Close();
                    fs.Close();
                }
            }
        }

        private Tuple<bool, double> GetValidAFZValue(string csvZString)
        {
            double zValue;
            // A literal NaN parses successfully, so it is rejected separately. Infinity still
            // counts as valid.
            bool isValid = double.TryParse(csvZString, out zValue) && (!double.IsNaN(zValue));
            return new Tuple<bool, double>(isValid, zValue);
        }

        /// <summary>
        /// Debug pass. Each measurement well gets a single-field area and is autofocused once,
        /// skipping wells that match a prediction well by row and column. The results are written
        /// to a TargetWells CSV and then cleared, so they do not feed the prediction. Returns false
        /// when the status leaves Recording.
        /// </summary>
        private bool LogOutputAndCacheResetAfterTargetImagingRunAF()
        {
            TraceLog traceLog;

            var predictionWells = PredictionAFParameter.PredictionWells.GetZigzagWells();
            // メジャーメントターゲットのウェル群を単位視野1つにして予測点取得用のウェル群に変換する
            var debugPreAFMeasurementWells = MeasurementWells.Clone() as Wells;
            // One default area with one default field replaces every well's areas, so each well
            // produces exactly one move and one autofocus.
            debugPreAFMeasurementWells.SameSetting.Areas = new List<Area>() 
                { new Area() { Fields = new List<Field>() { new Field() } } };
            debugPreAFMeasurementWells.UsesSameSettingParWell = true;

            int jobCount = 0;
            int wellCntTmp = 0;
            foreach (var debugPreAFMeasurementWell in debugPreAFMeasurementWells)
            {
                if (debugPreAFMeasurementWell.IsEnabled)
                {
                    ++wellCntTmp;
                }
            }

            AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
            {
                Status = "Recording (Prediction AF)",
                JobMessageVisibility = true,
                JobMessage = "DEBUG: Target Imaging Run AF.",
                RemainingTimeVisibility = false,
                MaxJobCount = wellCntTmp,
                CompletedJobCount = 0,
            });

            {
                traceLog = new TraceLog();
                traceLog.ClassName = GetType().Name;
                traceLog.MethodName = "private void LogOutputAndCacheResetAfterTargetImagingRunAF()";
                traceLog.Information = string.Format($"PREAF-JOB DEBUG START. Enable Wells.Count:{wellCntTmp}");
                Provider.Current.WriteLog(traceLog);
            }
            var isAfLaserOperationRequired = true;
            foreach (var debugPreAFMeasurementWell in debugPreAFMeasurementWells.GetZigzagWells())
            {
                if (predictionWells.FindAll(_ => { return _.Row == debugPreAFMeasurementWell.Row && _.Column == debugPreAFMeasurementWell.Column; }).Count > 0)
                {
                    // 予測点取得用として必要なウェルはスキップ
                    ++jobCount;
                    // Skipped wells still increase jobCount, but no progress update is sent for
                    // them.
                    continue;
                }

                AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
                {
                    CompletedJobCount = ++jobCount
                });

                var preafArea = debugPreAFMeasurementWells.SameSetting.Areas.First();

                var actionMoveArea = CreateMoveAreaAction(debugPreAFMeasurementWell, preafArea);

                ActionComponent actionAutoFocus
                    = CreateAutoFucusAction(isAfLaserOperationRequired, isAfLaserOperationRequired, GetFirstAcquisitionChannelEachFilterWheel, this.FocusSetting.IsSoftFocusEnabled);

                actionMoveArea.Add(actionAutoFocus);

                actionMoveArea.Exec(0);
                isAfLaserOperationRequired = false;

                // This check is stricter than the one in Exec: PauseWaiting also ends the debug
                // pass with false.
                if (AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status != EMeasurementStatus.Recording)
                {
                    return false;
                }
            }

            // AFData CSVを保存する
            string AFDataCsvPath = Path.Combine(outputDataFolder, "T" + footPrintCursor.T.ToString("0000") + "_AFDataList_TargetWells_" + DateTimeOffset.Now.ToString("yyyyMMddHHmmss") + ".csv");

            // AFオフセットを保存して、AFポイントの算出に利用する
            SaveAFDataToCSV(AFDataCsvPath, StageModel, new Wells(), null);

            // Clears the debug results so the following RunAutoFocus fills the dictionary only
            // with prediction-well results.
            ResetAFCache();

            AppModel.CurrentInstance.PostprocessProvider.ProgressAct.Invoke(new ProgressValue()
            {
                Status = "Recording (Prediction AF)",
            });

            return true;
        }

        /// <summary>
        /// Gives the autofocus action the first acquisition channel for each filter wheel, built
        /// from ChList and AcqSetting each time it is called.
        /// </summary>
        List<Channel> GetFirstAcquisitionChannelEachFilterWheel() 
            => ImagingProtocolProvider.GetFirstAcquisitionChannelEachFilterWheel(this.ChList, this.AcqSetting);
    }
}
