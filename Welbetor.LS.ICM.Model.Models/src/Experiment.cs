/*
 * Keeps the state of one experiment folder: the measurement being previewed or recorded now, a
 * past measurement chosen for viewing or analysis, and the list of measurements found on disk.
 * Setting ExperimentFolderPath clears the preview state of the old folder, points the current
 * measurement at the new path and recomputes the cell-sample folder, which raises
 * ChangeCellSamplesFolder when the folder changes. MakeRecordingItems names a timestamped
 * measurement folder in Rec mode or reuses the shared Preview folder otherwise, then places
 * analysis output under an "Analyses" subfolder. Static helpers check folder names, plate IDs and
 * suffixes, and choose a usable experiment folder, falling back to a default folder and then to
 * the system drive. FieldViewWrap keeps one process-wide dictionary that maps each Field to a
 * FieldMesh created on first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.WindowsAPI;
using DriveUtil = Welbetor.LS.PF.Utility.DriveUtil;

namespace Welbetor.LS.ICM.Model.Models
{
    [Serializable()]
    public class Experiment
    {
        /// <summary>
        /// The measurement that preview and recording act on; its RecordingItems are switched by
        /// mode through ChangeRecordingItems.
        /// </summary>
        private Measurement currentMeasurement = new Measurement();
        /// <summary>
        /// Stays null until assigned; the past-viewer and past-analysis methods dereference it, so
        /// it must be set before they are called.
        /// </summary>
        private Measurement selectedPastMeasurement = null;
        /// <summary>
        /// Rebuilt by LookUpMeasurementFolder and searched by folder name in the Update methods.
        /// </summary>
        private ObservableCollection<Measurement> measurementResults = new ObservableCollection<Measurement>();
        private MapDirData mapDirData = new MapDirData();
        private MapDataBase mapDataBase = new MapDataBase();
        private MapDirectoryDataBase mapDirectoryDataBase = new MapDirectoryDataBase();
        /// <summary>
        /// Starts empty so that the first assignment through the setter skips preview cleanup.
        /// </summary>
        private string experimentFolderPath = "";
        /// <summary>
        /// Stays null until SetCurrentCellSamplerFolder runs; its old value decides whether
        /// ChangeCellSamplesFolder fires.
        /// </summary>
        private string currentCellSampleFolder;
        /// <summary>
        /// In Rec mode with a fast timelapse, this prefix and an underscore go between the time and
        /// UserFolderName in the folder name.
        /// </summary>
        private string fastTimeLapsePrefix = "F";
        private string userFolderName = "";
        private string analysisFolderSuffix = "";
        /// <summary>
        /// Counted in UTF-8 bytes, not characters: a path of 40 characters that each take 3 bytes
        /// is 120 bytes and is rejected.
        /// </summary>
        public const int Max_Experiment_Folder_Length = 100;

        /// <summary>
        /// Raised with null event args each time LookUpMeasurementFolder finishes a scan.
        /// </summary>
        public event EventHandler OnLookUpMeasurementFoler;

        [XmlIgnore]
        public Measurement CurrentMeasurement
        {
            get => currentMeasurement;
            set => currentMeasurement = value;
        }

        [XmlIgnore]
        public ProtocolProvider CurrentProtocol
        {
            // Reads and writes through CurrentMeasurement, so replacing CurrentMeasurement also
            // changes what this property returns.
            get => CurrentMeasurement.Protocol;
            set => CurrentMeasurement.Protocol = value;
        }

        [XmlIgnore]
        public ImagingProtocol CurrentImagingProtocol => CurrentMeasurement.Protocol.Imaging.Protocol;

        public SettingProvider SettingProvider
        {
            get; set;
        }


        // 過去計測データ
        public Measurement SelectedPastMeasurement
        {
            get => selectedPastMeasurement; set => selectedPastMeasurement = value;
        }

        [XmlIgnore]
        public ObservableCollection<Measurement> MeasurementResults
        {
            get => measurementResults; set => measurementResults = value;
        }

        [XmlIgnore]
        public MapDirData MapDirData
        {
            get => mapDirData; set => mapDirData = value;
        }

        [XmlIgnore]
        public MapDataBase MapDataBase { get => mapDataBase; set => mapDataBase = value; }
        [XmlIgnore]
        public MapDirectoryDataBase MapDirectoryDataBase { get => mapDirectoryDataBase; set => mapDirectoryDataBase = value; }


        // 計測フォルダパス
        public string ExperimentFolderPath
        {
            get => experimentFolderPath;
            // XmlSerializer also calls this setter during deserialization, so the side effects
            // below run then as well.
            set
            {
                // Cleanup runs only when a folder was already set; both flags are false so the
                // cell-sample folder is recomputed once, in the last step, not twice.
                if (experimentFolderPath != null && experimentFolderPath != "")
                    InitializeRecordingItemsForPreview(false, false);
                experimentFolderPath = value;
                // The lambda reads the field each time it is called, so the measurement always
                // sees the latest path rather than the value at the moment of assignment.
                currentMeasurement.GetExperimentFolderPath = () => { return experimentFolderPath; };
                // Undetermined mode resolves to <new path>\CellSamples; the change event fires
                // when this differs from the old folder.
                SetCurrentCellSamplerFolder(ERecordingMode.Undetermined, false);
            }
        }


        public string FastTimeLapsePrefix
        {
            get => fastTimeLapsePrefix;
            set => fastTimeLapsePrefix = value;
        }


        public string UserFolderName
        {
            get => userFolderName;
            set => userFolderName = value;
        }


        public string AnalysisFolderSuffix
        {
            get => analysisFolderSuffix;
            set => analysisFolderSuffix = value;
        }


        public string CurrentCellSampleFolder => currentCellSampleFolder;

        public string CellSampleFolderExperiment
        {
            get
            {
                // Only null returns null; an empty path yields the relative "CellSamples".
                if (ExperimentFolderPath is null)
                    return null;
                return Path.Combine(ExperimentFolderPath, "CellSamples");
            }
        }

        /// <summary>
        /// 外面から計測フォルダが選択された時に呼び出されます。
        /// </summary>
        /// <param name="path">選択されたフォルダ(指定時文字コードはUTF-8である必要があります。）</param>
        /// <param name="message">許可されていない場合のみメッセージ</param>
        /// <returns>許可手技那いなら True</returns>
        public static bool CanSelectExperimentFolder(string path, out string message)
        {
            // The length is checked before the path is used at all; exceeding the limit gives the
            // too-long message.
            if (System.Text.Encoding.UTF8.GetByteCount(path) > Max_Experiment_Folder_Length)
            {
                message = Resources.EXEC_Experiment_SelectFolder_FolderNameTooLong;
                return false;
            }

            DirectoryInfo selectedExperimentFolder = new DirectoryInfo(path);
            // A root such as "C:\" has no Parent, so a drive root cannot be chosen as the
            // experiment folder.
            if (path == null || path == "" || selectedExperimentFolder.Parent == null)
            {
                string p = path == null ? "none" : path;
                message =
                    $"[{p}] {Resources.EXEC_Experiment_IsNotValidDirectory}";
                return false;
            }
            // Walks from the chosen folder up through its ancestors; the loop stops before the
            // drive root, which is handled after the loop.
            DirectoryInfo parent = selectedExperimentFolder;
            bool isAccessChecked = false;

            while (parent.Parent != null)
            {
                // Levels that do not exist yet are skipped, because the chosen folder may still
                // have to be created.
                if (parent.Exists)
                {
                    string resultXmlPath = Path.Combine(parent.FullName, "ImagingResult.xml");
                    //すでに計測フォルダの上を指定しているか？の判定
                    if (File.Exists(resultXmlPath))
                    {
                        message =
                             $"[{path}] {Resources.EXEC_Experiment_IsNotValidDirectory}";
                        return false;
                    }
                    else if (!isAccessChecked)
                    {
                        if (FolderUtil.CheckAccessFolder(parent.FullName, out message))
                        {
                            isAccessChecked = true;
                        }
                        else
                        {
                            message = $"[{path}] {Resources.EXEC_Experiment_IsNotValidDirectory}";
                            return false;
                        }
                    }
                }
                parent = parent.Parent;
            }

            // When no level below the root existed, parent is now the drive root, so access is
            // tested there instead.
            if (!isAccessChecked)
            {
                if (FolderUtil.CheckAccessFolder(parent.FullName, out message))
                {
                    isAccessChecked = true;
                }
                else
                {
                    message = $"[{path}] {Resources.EXEC_Experiment_IsNotValidDirectory}";
                    return false;
                }
            }


            // Null on success; on failure the message names the rejected path.
            message = null;
            return true;

        }


        /// <summary>
        /// A plate ID is rejected when RemoveInvalidCharAndCheckLength with limit 39 returns a
        /// different string, and otherwise when it has leading or trailing whitespace. Only the
        /// first failure is reported.
        /// </summary>
        public static bool CanSetPlateID(string plateID, out string message)
        {
            bool isOk = true;
            message = null;
            if (plateID != FileUtil.RemoveInvalidCharAndCheckLength(plateID, 39))
            {
                message = "plateID : " + plateID + Resources.Experiment_PlateID_Characters;
                isOk = false;
            }
            else if (plateID != plateID.Trim())
            {
                message = Resources.Experiment_PlateID_Space;
                isOk = false;
            }
            return isOk;
        }
        /// <summary>
        /// Same two rules as CanSetPlateID, applied to the analysis folder suffix, with its own
        /// messages.
        /// </summary>
        public static bool CanSetFolderSuffix(string folderSuffix, out string message)
        {
            bool isOk = true;
            message = null;
            if (folderSuffix != FileUtil.RemoveInvalidCharAndCheckLength(folderSuffix, 39))
            {
                message = "folderSuffix : " + folderSuffix + Resources.Experiment_FolderSuffix_Characters;
                isOk = false;
            }
            else if (folderSuffix != folderSuffix.Trim())
            {
                message = Resources.Experiment_FolderSuffix_Space;
                isOk = false;
            }
            return isOk;
        }
        /// <summary>
        /// The Preview folder is shared by every non-Rec mode and is rebuilt on each preview.
        /// </summary>
        public string GetPreviewFolder()
        {
            return Path.Combine(experimentFolderPath, "Preview");
        }

        /// <summary>
        /// Converts to decimal gigabytes (10^9 bytes): 250,000,000,000 free bytes gives 250.0.
        /// Returns null when DriveUtil reports no value.
        /// </summary>
        public double? GetDiskFreeGB()
        {
            var free = DriveUtil.GetDriveFreeBytes(ExperimentFolderPath);
            if (free != null)
                return free.Value / 1000000000.0;
            else
                return null;
        }

        /// <summary>
        /// Same source as GetDiskFreeGB, returned as raw bytes.
        /// </summary>
        public double? GetDiskFreeByte()
        {
            var free = DriveUtil.GetDriveFreeBytes(ExperimentFolderPath);
            if (free != null)
                return (double)free.Value;
            else
                return null;
        }

        /// <summary>
        /// When isCreate is set, a failure to create the folder is logged and not thrown. Readiness
        /// is decided only by Directory.Exists, and an alarm is raised when the folder is missing.
        /// </summary>
        public bool IsMeasurementFolderReady(bool isCreate = false)
        {
            try
            {
                if (isCreate)
                {
                    FolderUtil.CheckDirectory(ExperimentFolderPath);
                }
            }
            catch (Exception e)
            {
                Provider.Current.WriteLog(new HandledException { InnerException = e });
            }

            bool isReady = Directory.Exists(ExperimentFolderPath);
            if (!isReady)
            {
                Provider.Current.RaiseAlarm(AlarmDefines.ACCESS_DENIED_EXPFOLDER);
            }
            return isReady;
        }

        /// <summary>
        /// Returns the number of measurements found. When the path is null or missing it returns 0
        /// early, without clearing the list or raising the event.
        /// </summary>
        public int LookUpMeasurementFolder()
        {
            if (ExperimentFolderPath is null)
                return 0;
            if (!Directory.Exists(ExperimentFolderPath))
                return 0;
            DirectoryInfo di = new DirectoryInfo(ExperimentFolderPath);
            if (di == null)
                return 0;
            // Cleared before scanning, so entries from an earlier scan or folder do not remain.
            MeasurementResults.Clear();
            // Measurement folder names begin with yyyyMMddTHHmmss, so the descending name order
            // puts the newest measurements first.
            foreach (var p in di.EnumerateDirectories().AsParallel().OrderByDescending(d => d.Name))
            {
                try
                {
                    // A subfolder is listed if it contains ImagingResult.xml. When the equipment
                    // has handling, the CellSamples folder is listed as well.
                    if (
                       !(AppModel.CurrentInstance.EquipmentProvider.HasHandling &&
                         p.Name == "CellSamples")
                       &&
                       !File.Exists(Path.Combine(p.FullName, "ImagingResult.xml"))
                       )
                        continue;
                    var me = new Measurement();
                    // Binds each entry to the property, so it follows later changes to
                    // ExperimentFolderPath.
                    me.GetExperimentFolderPath = () => { return ExperimentFolderPath; };
                    me.RecordingItems.FolderName = p.Name;
                    me.LoadDescription();
                    me.MeasurementContext = new MeasurementContext();
                    MeasurementResults.Add(me);
                }
                catch (UnauthorizedAccessException e)  // [EFT2-001] ICMフォルダーの下で権限のないフォルダーを処理できなかった不具合
                {
                    MessageBox.Show(Application.Current.MainWindow, e.Message, Resources.MSG_EXP_ExperimentFolder, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
            }
            if (OnLookUpMeasurementFoler != null)
                OnLookUpMeasurementFoler(this, null);
            return MeasurementResults.Count;
        }

        public void UpdateAnalysis(string measurementFolderName)
        {
            // Folder names are unique within one directory, so at most one match is expected;
            // SingleOrDefault would throw if the list held duplicates.
            var measurement = MeasurementResults.Where(item => item.RecordingItems.FolderName == measurementFolderName).SingleOrDefault();
            if (measurement != null)
                measurement.Analyses.CheckAnalysisFolder();
        }

        /// <summary>
        /// Same lookup as UpdateAnalysis; nothing happens when the name is not in the list.
        /// </summary>
        public void UpdateCellSample(string measurementFolderName)
        {
            var measurement = MeasurementResults.Where(item => item.RecordingItems.FolderName == measurementFolderName).SingleOrDefault();
            if (measurement != null)
                measurement.CellSamples.CheckCellSamplesFolder();
        }

        //MCF機能の用にリポートフォルダーが変わった時に、
        // 現選択の計測でリポートフォルダーを更新する　（計測一覧下段の再計測機能の場合)
        // 現選択の計測、])かつほ一覧中に見つからない場合は　
        //　　再計測機能により計測一覧外の計測が選択されている場合で、現選択の場合は、現選択の計測をそのままつかうと
        //　　　　CoupleCount が０の場合のANaliysis.configの書き出しを行わないので
        //　　　　本来アナリシスフォルダ内にあるべきConfigファイルが無く不正となっていた。
        //   一覧内に存在するならば　リポートフォルダの関連付けを行うだけでよい
        
        public void UpdateReportFolder(Measurement mes)
        {

            // Does nothing when the report folder is unset or no longer exists.
            if (mes.RecordingItems.ReportFolder == null || !System.IO.Directory.Exists(mes.RecordingItems.ReportFolder))
            {
                return;
            }
            // The measurement is expected to be in the list; if it is not, the given measurement
            // is used.
            var measurement = MeasurementResults.Where(item => item.RecordingItems.FolderName == mes.RecordingItems.FolderName).SingleOrDefault() ?? mes;
            // If the listed measurement already uses this report folder, it is only notified.
            // Otherwise its analyses are re-linked to the new folder.
            if (mes.RecordingItems.ReportFolder == measurement.MeasurementReportFolder)
            {
                measurement.OnUpdateReportFolder();
            }
            else
                measurement.Analyses.UpdateReportFolder(mes.RecordingItems.ReportFolder);
        }

        /// <summary>
        /// Resets the current measurement to Undetermined and closes its feature database. It then
        /// deletes the whole Preview folder, Map included, unlike the preview path of
        /// MakeRecordingItems.
        /// </summary>
        public void InitializeRecordingItemsForPreview(bool isChangeSampleContainer = false, bool doSetCellSamplerFolder = true)
        {
            CurrentMeasurement.ChangeRecordingItems(ERecordingMode.Undetermined);
            if (doSetCellSamplerFolder)
                this.SetCurrentCellSamplerFolder(ERecordingMode.Undetermined, isChangeSampleContainer);
            if (CurrentMeasurement.RecordingItems.FeatureDataBase != null)
            {
                CurrentMeasurement.RecordingItems.FeatureDataBase.Dispose();
            }
            string previewPath = GetPreviewFolder();
            if (Directory.Exists(previewPath))
            {
                Directory.Delete(previewPath, true);
            }
        }
        /// <summary>
        /// The order matters: recording items are switched first, then the folder name and start
        /// time are produced, the context is stamped, the lens ratio is stored, the mode-specific
        /// setup runs, and last the cell-sample folder is recomputed. The warning from
        /// SetSourceImageInfoDic is not used.
        /// </summary>
        public void MakeRecordingItems(ERecordingMode deliveryMode)
        {
            CurrentMeasurement.ChangeRecordingItems(deliveryMode);
            Exception warning;
            CurrentMeasurement.SetSourceImageInfoDic(out warning);

            string folderName, folderFullPath;
            DateTime measurementStartedTime = CreateRecordingFolder(deliveryMode, out folderName, out folderFullPath);

            // End time starts equal to start time, so the two match until the measurement updates
            // them.
            CurrentMeasurement.MeasurementContext.MeasurementStartedTime = measurementStartedTime;
            CurrentMeasurement.MeasurementContext.MeasurementEndTime = measurementStartedTime;
            CurrentMeasurement.MeasurementContext.ResetAnalysisInfo();
            // The analysis converts sizes with the calibrated magnification of the lens in use.
            ObjectiveLens lens = CurrentProtocol.Imaging.SelectedObjectiveLens;
            CurrentMeasurement.MeasurementContext.CurrentMagnificationRatio = AppModel.CurrentInstance.EquipmentProvider.ObjectiveLensCalibrationList.GetMagnificationRatio(lens.ID, lens.ProductInformation.Name);

            if (deliveryMode == ERecordingMode.Rec)
                MakeRecordingItems_Rec(measurementStartedTime, folderName, folderFullPath);
            else
                MakeRecordingItems_Preview(deliveryMode);
            SetCurrentCellSamplerFolder(deliveryMode, false);
        }
        /// <summary>
        /// Imaging output goes to &lt;experiment&gt;\&lt;folderName&gt;. When DoAnalyze is set,
        /// analysis output goes to Analyses\Analysis_&lt;folderName&gt; inside it and copies the
        /// measurement times; otherwise the analysis times are cleared.
        /// </summary>
        private void MakeRecordingItems_Rec(DateTime time, string folderName, string folderFullPath)
        {
            CurrentMeasurement.RecordingItems.ResetAnalysisItem();
            // 撮影アイテムを更新する。
            CurrentMeasurement.RecordingItems.SetImagingItems(ExperimentFolderPath, folderName, SettingProvider.User.OtherUserParameters.FolderDividingMethod);

            if (CurrentMeasurement.Protocol.MeasurementProtocol.AnalysisProtocol != null && CurrentMeasurement.Protocol.MeasurementProtocol.AnalysisProtocol.DoAnalyze)
            {
                string analysisFolder = Path.Combine("Analyses", "Analysis_" + folderName);
                CurrentMeasurement.RecordingItems.SetAnalysisItems(folderFullPath, analysisFolder, true);

                CurrentMeasurement.MeasurementContext.AnalysisStartedTime = CurrentMeasurement.MeasurementContext.MeasurementStartedTime;
                CurrentMeasurement.MeasurementContext.AnalysisEndTime = CurrentMeasurement.MeasurementContext.MeasurementEndTime;
            }
            else
            {
                CurrentMeasurement.MeasurementContext.AnalysisStartedTime = null;
                CurrentMeasurement.MeasurementContext.AnalysisEndTime = null;
            }
        }

        /// <summary>
        /// タイムラプス計測用ファルターパス名を作成する
        /// </summary>
        /// <param name="deliveryMode"></param>
        /// <param name="folderName"></param>
        /// <param name="folderFullPath"></param>
        /// <returns></returns>
        private DateTime CreateRecordingFolder(ERecordingMode deliveryMode, out string folderName, out string folderFullPath)
        {
            // Only picks an unused name; the directory itself is not created here. For non-Rec
            // modes both out values stay null.
            DateTime dateTime = DateTime.Now;
            folderName = null;
            folderFullPath = null;
            if (deliveryMode != ERecordingMode.Rec)
            {
                return dateTime;
            }
            else
            {
                bool doRetry;
                do
                {
                    // At hh 09, mm 05, ss 07 with a fast timelapse, prefix F and user folder Abc,
                    // the name is <yyyyMMdd>T090507_F_Abc. Without a fast timelapse the middle
                    // part is omitted.
                    folderName = dateTime.ToString("yyyy") + dateTime.ToString("MM") + dateTime.ToString("dd") + "T"
                        + dateTime.ToString("HH") + dateTime.ToString("mm") + dateTime.ToString("ss") + "_" +
                        (CurrentMeasurement.Protocol.Imaging.Protocol.TimelapsSetting.TimelapseSelectType == ETimelapseSelectType.Fast ? (FastTimeLapsePrefix + "_") : string.Empty)
                        + UserFolderName;
                    folderFullPath = Path.Combine(ExperimentFolderPath, folderName);
                    // Names have one-second resolution, so a clash is resolved by waiting one
                    // second and building the name again; the returned time matches the final
                    // name.
                    doRetry = Directory.Exists(folderFullPath);
                    if (doRetry)
                    {
                        Thread.Sleep(1000);
                        dateTime = DateTime.Now;
                    }
                }
                while (doRetry);
            }
            return dateTime;
        }
        /// <summary>
        /// Clears Preview except its Map folder and points imaging at "Preview". Map and
        /// CurrentArea modes also get a yyyyMMddTHHmmss name for the map image save folder.
        /// </summary>
        private void MakeRecordingItems_Preview(ERecordingMode mode)
        {
            string folder = GetPreviewFolder();
            CurrentMeasurement.RecordingItems.ResetAnalysisItem();
            if (Directory.Exists(folder))
                DeletePreviewFolderExceptMapFolder();
            CurrentMeasurement.RecordingItems.SetImagingItems(ExperimentFolderPath, "Preview", SettingProvider.User.OtherUserParameters.FolderDividingMethod);
            if (mode == ERecordingMode.Map || mode == ERecordingMode.CurrentArea)
            {
                var n = DateTime.Now;
                string folderNameMap = n.ToString("yyyy") + n.ToString("MM") + n.ToString("dd") + "T"
                    + n.ToString("HH") + n.ToString("mm") + n.ToString("ss");
                this.MapDirectoryDataBase.CurrentSaveImageFolder = folderNameMap;
            }

        }

        /// <summary>
        /// Deletes the top-level files and every subfolder except one named exactly "Map" (ordinal,
        /// case-sensitive match), so map images from earlier previews remain.
        /// </summary>
        private void DeletePreviewFolderExceptMapFolder()
        {
            string previewFolder = GetPreviewFolder();
            string[] files = Directory.GetFiles(previewFolder);
            string[] folders = Directory.GetDirectories(previewFolder);
            foreach (string f in files)
            {
                File.Delete(f);
            }
            foreach (string f in folders)
            {
                if (Path.GetFileName(f) == "Map")
                    continue;
                Directory.Delete(f, true);
            }
        }

        /// <summary>
        /// Switches the mode of the current measurement without creating any folders, then
        /// recomputes the cell-sample folder.
        /// </summary>
        public void ChangeCurrentMeasurementRecordingItems(ERecordingMode deliveryMode)
        {
            CurrentMeasurement.ChangeRecordingItems(deliveryMode);
            SetCurrentCellSamplerFolder(deliveryMode, false);
        }


        /// <summary>
        /// OneFieldAnalyze and PreRecAnalyze share the preview-analysis setup; PastAnalyze uses a
        /// new timestamped folder; any other mode does nothing.
        /// </summary>
        public void ChangeRecordingItems_Analysis(EAnalysisMode analysisMode, bool isPastViewer)
        {
            if (analysisMode == EAnalysisMode.OneFieldAnalyze ||
                analysisMode == EAnalysisMode.PreRecAnalyze)
            {
                ChangeRecordingItems_PreAnalysis(isPastViewer);
            }
            else if (analysisMode == EAnalysisMode.PastAnalyze)
                ChangeRecordingItems_PastAnalysis();
        }

        /// <summary>
        /// Works on SelectedPastMeasurement in the past viewer and on CurrentMeasurement otherwise.
        /// </summary>
        public void ChangeRecordingItems_PreAnalysis(bool isPastViewer)
        {
            Measurement measurement;
            if (isPastViewer == true)
                measurement = SelectedPastMeasurement;
            else
                measurement = CurrentMeasurement;

            measurement.RecordingItems.ResetAnalysisItem();
            string measurementFolderPath = Path.Combine(ExperimentFolderPath, measurement.RecordingItems.FolderName);
            string relativeAnalysisFolder = Path.Combine("Analyses", "PreviewAnalysis");
            string analysisFolderFullPath = System.IO.Path.Combine(measurementFolderPath, relativeAnalysisFolder);
            Exception ex;
            // An old PreviewAnalysis folder is deleted first. If deletion fails, a name such as
            // PreviewAnalysis_yyyyMMdd_HHmmss is used instead, so the new results never mix with
            // files that could not be removed.
            if (System.IO.Directory.Exists(analysisFolderFullPath) && !FolderUtil.DeleteFolder(analysisFolderFullPath, out ex))
            {
                relativeAnalysisFolder = Path.Combine("Analyses", string.Concat("PreviewAnalysis_", DateTime.Now.ToString("yyyyMMdd_HHmmss")));
                analysisFolderFullPath = Path.Combine(measurementFolderPath, relativeAnalysisFolder);
            }
            measurement.RecordingItems.SetAnalysisItems(measurementFolderPath, relativeAnalysisFolder, false);
        }

        /// <summary>
        /// Writes to Analyses\Analysis_&lt;yyyyMMddTHHmmss&gt;_&lt;AnalysisFolderSuffix&gt; under
        /// the selected past measurement; with an empty suffix the name ends in an underscore.
        /// </summary>
        private void ChangeRecordingItems_PastAnalysis()
        {
            DateTime time = DateTime.Now;
            string folderName = time.ToString("yyyy") + time.ToString("MM") + time.ToString("dd") + "T"
                + time.ToString("HH") + time.ToString("mm") + time.ToString("ss") + "_" + AnalysisFolderSuffix;
            string measurementFolderPath = Path.Combine(ExperimentFolderPath, SelectedPastMeasurement.RecordingItems.FolderName);
            string relativeAnalysisFolder = Path.Combine("Analyses", "Analysis_" + folderName);
            SelectedPastMeasurement.RecordingItems.SetAnalysisItems(measurementFolderPath, relativeAnalysisFolder, true);
        }


        // 計測結果を開いて画像ビューワを作る時
        public void ReadRecordingItems_PastMeasurementSelected(string measurementFolderPath, string analysisFullFolder, EFolderDividingMethod? analysisFolderDividingMethod, ImageLib.Images.ImageIndex imageIndex)
        {
            // This local refers to the selected past measurement, not to the currentMeasurement
            // field.
            var currentMeasurement = SelectedPastMeasurement;
            if (currentMeasurement.RecordingItems.FeatureDataBase != null)
            {
                currentMeasurement.RecordingItems.FeatureDataBase.Dispose();
            }
            // Opens a new image database on the measurement folder in viewer mode, positioned at
            // imageIndex.
            currentMeasurement.RecordingItems.ImageDatabase = new ImageDatabase(measurementFolderPath, AppModel.CurrentInstance.EquipmentProvider.Config.ProductInformation.Model);
            currentMeasurement.RecordingItems.ImageDatabase.OpenViewerMode(imageIndex);
            // When an analysis folder is given, analysisFolderDividingMethod must be non-null,
            // because .Value is read.
            if (analysisFullFolder != null)
            {
                string relativeAnalysisFolder = FileUtil.GetRelativePath(measurementFolderPath, analysisFullFolder);
                currentMeasurement.RecordingItems.SetAnalysisItems(measurementFolderPath, relativeAnalysisFolder,
                    "Feature.fdb", analysisFolderDividingMethod.Value, true);
            }
            else
            {
                // Without an analysis, analysis items are cleared and reports go to the default
                // report directory inside the measurement folder.
                currentMeasurement.RecordingItems.ResetAnalysisItem();
                currentMeasurement.RecordingItems.ReportFolder = Path.Combine(measurementFolderPath, ReportMaker.REPORT_DIRECTORY_NAME);
            }
            return;
        }

        /// <summary>
        /// Does nothing when Preview\Map does not exist. In both branches the map directory
        /// database is saved to the measurement's map folder, and MapFolder is then pointed back at
        /// Preview\Map.
        /// </summary>
        public void CopyMapFolder()
        {
            string src = System.IO.Path.Combine(GetPreviewFolder(), "Map");
            string dst = CurrentMeasurement.RecordingItems.MapFolder;
            if (!Directory.Exists(src))
                return;
            string srcRoot = Path.GetPathRoot(src);
            string dstRoot = Path.GetPathRoot(dst);
            // Hard links work only within one volume, so files are linked only when both paths
            // share a root; linking avoids copying the data.
            if (srcRoot == dstRoot)
            {
                foreach (string srcFile in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
                {
                    // The destination path comes from replacing the source prefix in each file
                    // path with the measurement's map folder.
                    var dstFile = srcFile.Replace(src, dst);
                    WinAPI.HardLink(srcFile, dstFile);
                }
                MapDirectoryDataBase.Save(CurrentMeasurement.RecordingItems.MapFolder);
                CurrentMeasurement.RecordingItems.MapFolder = src;
            }
            else
            {
                MapDirectoryDataBase.Save(CurrentMeasurement.RecordingItems.MapFolder);
                CurrentMeasurement.RecordingItems.MapFolder = src;
            }
        }

        public void AddMapDir(bool isMip)
        {
            // Uses the well currently selected in the imaging protocol.
            AddMapDirBase(isMip, out var s, out var mag);
            MapDirData.AddMapDir(CurrentImagingProtocol.CurrentWell.Number, isMip, mag, s);
        }

        public void AddMapDir(int wellNumber, bool isMip)
        {
            AddMapDirBase(isMip, out var s, out var mag);
            MapDirData.AddMapDir(wellNumber, isMip, mag, s);
        }

        /// <summary>
        /// Records "Preview\&lt;FolderName&gt;" and the effective magnification, which is the
        /// nominal lens magnification times its calibration coefficient: 10 × 1.02 gives 10.2.
        /// </summary>
        private void AddMapDirBase(bool isMip, out string s, out decimal mag)
        {
            s = @"Preview\" + CurrentMeasurement.RecordingItems.FolderName;
            ObjectiveLens lens = CurrentProtocol.Imaging.SelectedObjectiveLens;
            string objectiveLensId = lens.ID;
            string objectiveMagnification = lens.ProductInformation.Name;
            var calList = AppModel.CurrentInstance.EquipmentProvider.ObjectiveLensCalibrationList;
            LensMagnificationCoefficient magRatio = calList.GetMagnificationRatio(objectiveLensId, objectiveMagnification);
            mag = lens.Magnification * magRatio.Coefficient;
        }

        /// <summary>
        /// Saves the map directory index under the current folder name, together with the image
        /// database's source folder.
        /// </summary>
        public void WriteMapPreDirIndex()
        {
            string preFolder = Path.Combine(ExperimentFolderPath, "Preview");
            string analysisFolder = Path.Combine(ExperimentFolderPath, CurrentMeasurement.RecordingItems.FolderName);
            MapDirData.SaveMapDirIndex(
                CurrentMeasurement.RecordingItems.FolderName,
                CurrentMeasurement.RecordingItems.ImageDatabase.SourceFolder
                );

        }
        /// <summary>
        /// Returns the given folder if it exists on a valid drive, or is missing and can be created;
        /// otherwise it falls back to the default experiment folder.
        /// </summary>
        public static string DependExperimentFolder(string experimentFolderPath)
        {
            // An existing folder on a drive that is not valid is replaced by the fallback.
            if (Directory.Exists(experimentFolderPath))
                return DriveUtil.IsOnTheValidDrive(experimentFolderPath) ? experimentFolderPath : ErrorHandling(ref experimentFolderPath);

            try
            {
                Directory.CreateDirectory(experimentFolderPath);
                return experimentFolderPath;
            }
            catch (IOException)
            {
                return ErrorHandling(ref experimentFolderPath);
            }
            catch (UnauthorizedAccessException)
            {
                return ErrorHandling(ref experimentFolderPath);
            }
        }

        /// <summary>
        /// Fallback order: the default experiment folder; the system-drive default if that folder's
        /// drive is not valid or it cannot be created with an IOException. An
        /// UnauthorizedAccessException here is not caught.
        /// </summary>
        private static string ErrorHandling(ref string experimentFolderPath)
        {
            experimentFolderPath = UserFolderInfo.GetDefaultExperimentFolder();

            if (!DriveUtil.IsOnTheValidDrive(experimentFolderPath))
            {
                experimentFolderPath = SetupOnTheSystemDrive(experimentFolderPath);
                return experimentFolderPath;
            }
            if (Directory.Exists(experimentFolderPath))
                return experimentFolderPath;

            try
            {
                Directory.CreateDirectory(experimentFolderPath);
                return experimentFolderPath;
            }
            catch (IOException)
            {
                experimentFolderPath = SetupOnTheSystemDrive(experimentFolderPath);
            }
            return experimentFolderPath;
        }

        private static string SetupOnTheSystemDrive(string experimentFolderPath)
        {
            // Builds the default folder under the system root; any exception from CreateDirectory
            // propagates to the caller.
            experimentFolderPath = UserFolderInfo.GetDefaultExperimentFolder(FolderUtil.GetSystemRootFolder());
            Directory.CreateDirectory(experimentFolderPath);
            return experimentFolderPath;
        }

        public void MeasurementContextViewModel_AdditionalAttachmentAttached(object sender, EventArgs e)
        {
            // Passes true so that ChangeCellSamplesFolder fires even when the folder path has not
            // changed.
            this.SetCurrentCellSamplerFolder(ERecordingMode.Undetermined, true);
        }

        public void SetCurrentCellSamplerFolder(ERecordingMode recMode, bool isChangeSampleContainer)
        {
            // A previous null is compared as "", so the first real value counts as a change.
            string oldCellSamplerFolder = currentCellSampleFolder != null ? currentCellSampleFolder : "";
            // Rec uses the measurement's own cell-sample folder; PreRec, Map, CurrentArea and
            // Undetermined use <experiment>\CellSamples; other modes leave the current value
            // unchanged.
            if (recMode == ERecordingMode.Rec)
            {
                currentCellSampleFolder = this.currentMeasurement.CellSampleFolderRec;
            }
            else if (
                recMode == ERecordingMode.PreRec ||
                recMode == ERecordingMode.Map ||
                recMode == ERecordingMode.CurrentArea ||
                recMode == ERecordingMode.Undetermined)
            {
                currentCellSampleFolder = this.CellSampleFolderExperiment;
            }
            if ((isChangeSampleContainer == true) || oldCellSamplerFolder != currentCellSampleFolder)
            {
                this.ChangeCellSamplesFolder(isChangeSampleContainer);
            }
        }
        /// <summary>
        /// The empty delegate lets SetCurrentCellSamplerFolder invoke the event without a null
        /// check when nothing has subscribed.
        /// </summary>
        public event System.Action<bool> ChangeCellSamplesFolder = delegate (bool isChangeSampleContainer) { };
    }



    public class FieldMesh
    {
        public int I { get; set; }
        public int J { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        public double RectSideX { get; set; }
        public double RectSideY { get; set; }

        public bool SelectedOn { get; set; }
        public bool ImagedOn { get; set; }
        public string FileName { get; set; }

        public Field Source { get; set; } = null;

    }

    /// <summary>
    /// The container is static, so every caller shares the same meshes, and an entry lasts until
    /// RemoveMesh is called for its field.
    /// </summary>
    public static class FieldViewWrap
    {
        static FieldMeshesContainer fieldMeshesContainer = new FieldMeshesContainer();

        /// <summary>
        /// For a field never seen before, a new mesh is created and stored, so this returns 0.
        /// </summary>
        public static int GetIndexI(this Field source)
        {
            return source.GetMesh().I;
        }
        public static int GetIndexJ(this Field source)
        {
            return source.GetMesh().J;
        }

        public static FieldMesh GetMesh(this Field source)
        {
            return fieldMeshesContainer.GetMeshFromField(source);
        }
        public static void RemoveMesh(this Field target)
        {
            fieldMeshesContainer.RemoveMesh(target);
        }

    }
    /// <summary>
    /// Keyed by the Field's own equality, so each distinct Field gets exactly one FieldMesh.
    /// </summary>
    class FieldMeshesContainer
    {

        Dictionary<Field, FieldMesh> fieldDic = new Dictionary<Field, FieldMesh>();

        public Dictionary<Field, FieldMesh> FieldDic { get => fieldDic; set => fieldDic = value; }

        /// <summary>
        /// Creates and stores a mesh on first request, so repeated calls for the same field return
        /// the same instance.
        /// </summary>
        public FieldMesh GetMeshFromField(Field field)
        {
            if (FieldDic.ContainsKey(field))
            {
                return FieldDic[field];
            }
            else
            {
                var origin = new FieldMesh() { Source = field };
                FieldDic[field] = origin;
                return origin;
            }
        }

        /// <summary>
        /// Removing a field that has no mesh does nothing.
        /// </summary>
        public void RemoveMesh(Field field)
        {
            if (FieldDic.ContainsKey(field))
            {
                FieldDic.Remove(field);
            }
        }
    }
}
