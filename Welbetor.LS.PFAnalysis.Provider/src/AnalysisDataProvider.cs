/*
 * Opens, replaces and closes the analysis data that belongs to a measurement, and writes CSV
 * reports from it. OpenAnalysis loads the result file, then the protocol that the result refers
 * to, then optional extension metadata, the measurement block, the feature and region databases
 * and the view settings, in that order. It then updates the status, the log and the change events.
 * Every open or set first closes the current analysis through CloseAnalysis_Main, which clears the
 * flag, the result and both database fields even when cleanup fails. The export methods share one
 * CSV controller, which InitializeCSVOutputController refills from the current state before each
 * export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Folders, protocol, view settings, measurement block and open folder are all read through
    /// Parent, so Parent must be set before any open, set or export call.
    /// </summary>
    public class AnalysisDataProvider
    {
        private MeasurementDataProvider parent;

        /// <summary>
        /// Set true as soon as the analysis folder is registered, so that an open failing later
        /// still reaches the cleanup in CloseAnalysis_Main, which returns early while this is
        /// false.
        /// </summary>
        private bool hasAnalysisData;
        private FeatureDB featureDB;
        private RegionDB regionDB;
        private AnalysisResult result;
        private AnalysisViewSetting viewSetting;

        internal AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        internal SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }

        public event Action<AnalysisDataProvider> ChangeAnalysisData = (item) => { };
        public event Action<AnalysisDataProvider> ChangeAnalysisResult = (item) => { };

        public MeasurementDataProvider Parent { get { return parent; } set { parent = value; } }

        public bool HasAnalysisData { get { return hasAnalysisData; } set { hasAnalysisData = value; } }
        public string AnalysisFolder { get { return this.Parent.Folders.AnalysisFolder; } }
        /// <summary>
        /// Assigning through the setter disposes the database already held, so the provider owns
        /// whatever it is given. SetAnalysisData and CloseAnalysis_Main write the field directly
        /// and skip this disposal.
        /// </summary>
        public FeatureDB FeatureDB
        {
            get { return this.featureDB; }
            internal set
            {
                if (this.featureDB != null) this.featureDB.Dispose();
                this.featureDB = value;
            }
        }
        public RegionDB RegionDB
        {
            get { return this.regionDB; }
            internal set
            {
                if (this.regionDB != null) this.regionDB.Dispose();
                this.regionDB = value;
            }
        }
        public AnalysisResult Result { get { return this.result; } internal set { this.result = value; } }
        public AnalysisViewSetting ViewSetting { get { return viewSetting; } set{ viewSetting = value; } }
        public virtual AnalysisProtocol Protocol
        {
            get
            {
                return parent.Protocol.Source;
            }
        }

        /// <summary>
        /// Returns true only when every step completes. Any exception is logged with the path, the
        /// partly opened analysis is closed, and ChangeAnalysisData still fires so listeners see
        /// the empty state.
        /// </summary>
        public virtual bool OpenAnalysis(string path)
        {
            // Closing here also resets the parent's view setting, because the default argument of
            // CloseAnalysis_Main is used.
            if (this.hasAnalysisData)
            {
                CloseAnalysis_Main();
            }

            bool isImplementSuccessful = true;
            try
            {
                this.Parent.Folders.SetAnalysisFolder(path);
                hasAnalysisData = true;

                //AnalysisResult
                AnalysisResult result = null;
                // LoadAnalysisResult prefers AnalysisResultEnd.arf and falls back to
                // AnalysisResultBegin.arf. The result must come first because it holds the
                // relative protocol path.
                isImplementSuccessful = isImplementSuccessful && LoadAnalysisResult(path, out result);
                this.Result = result;
                if (!isImplementSuccessful)
                {
                    throw new Exception("Load error:Analysis Result");
                }

                //AnalysisProtocol
                string protocolPath = Path.Combine(path, result.ResultInfo.ProtocolPath.Value);
                // The protocol path in the result is joined to the analysis folder. Path.Combine
                // returns the stored value unchanged when it is already rooted.
                var protocol = ProtocolProvider.Load(protocolPath);
                if (protocol == null)
                {
                    throw new Exception("Load error:Protocol");
                }

                //ExMetaData
                this.OpenExMetaDataFromAnalysis(protocol);

                //Protocol
                this.Parent.Protocol.SetProtocol(protocol);

                //MB
                // Without a reset: the block is picked for the protocol just set, which a reset
                // would replace with the default protocol (dropping the analysis's gates).
                this.Parent.SetMeasurementBlock_Main(protocol.AnalysisRangeSetting.MeasurementBlockIndex, false);

                //DB
                this.FeatureDB = FeatureDB.Open(Path.Combine(path, "Feature.fdb"));
                // Assigned through the properties, so any database still held is disposed before
                // the new one is stored.
                this.FeatureDB.GetFeatureDBInfo();
                this.RegionDB = RegionDB.Open(Path.Combine(path, "Region.rdb"));
                var t2 = this.RegionDB.DBInfo;

                //ViewSetting
                this.Parent.ViewSetting.SetViewSettingFromAnalysisViewSetting(protocol.ChannelSetting, this.Parent.Folders.AnalysisViewSetting);
                // When the analysis folder provides no view setting, a default is built from the
                // protocol and the measurement block chosen above. The block therefore has to be
                // set before this step.
                if (this.Parent.ViewSetting.AnalysisViewSetting == null)
                {
                    this.Parent.ViewSetting.CreateDefaultViewSetting(protocol, this.Parent.MeasurementBlock);
                }

                if (isImplementSuccessful)
                {
                    //Software Status
                    StatusProvider.Status = SoftwareStatus.Opening_Completed_Analysis;

                    //OperationLog
                    var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_ANALYSIS);
                    (alarmItem as OperationLog).Information += ":" + path;
                    // Status and log come before the events, and ChangeAnalysisData is raised
                    // last, after the protocol and view-setting notifications, so its listeners
                    // see the fully loaded state.
                    Logger.Write(this, alarmItem);

                    //Firing
                    this.Parent.Protocol.OnChangeProtocol();
                    this.Parent.ViewSetting.OnChangeAnalysisViewSetting();

                    this.ChangeAnalysisData(this);
                }
            }
            catch (Exception e)
            {
                //OperationLog
                var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_ANALYSIS_DATA_ERROR, e);
                (alarmItem as HandledException).Information += ":" + path;
                // The failure path logs the folder, lets CloseAnalysis_Main clear the folder, view
                // setting and databases, and raises ChangeAnalysisData so listeners drop partial
                // data.
                Logger.Write(this, alarmItem);

                //Return value
                isImplementSuccessful = false;

                //Firing
                CloseAnalysis_Main();
                ChangeAnalysisData(this);
            }

            return isImplementSuccessful;
        }

        /// <summary>
        /// The candidates are tried in order, and the first file that exists and loads to a
        /// non-null result wins. A missing file is skipped silently, and a file that throws is
        /// logged before the next one is tried. For example, if the End file throws but the Begin
        /// file loads, the method returns true with the Begin result. If neither loads, it returns
        /// false and the out value is null.
        /// </summary>
        protected bool LoadAnalysisResult(string path, out AnalysisResult analysisResult)
        {
            var analysisResultPaths = new string[] { Path.Combine(path, "AnalysisResultEnd.arf"), Path.Combine(path, "AnalysisResultBegin.arf") };
            var isLoaded = false;
            analysisResult = null;
            foreach (var analysisResultPath in analysisResultPaths)
            {
                if (File.Exists(analysisResultPath))
                {
                    try
                    {
                        analysisResult = AnalysisResult.Load(analysisResultPath);
                        if (analysisResult != null)
                        {
                            isLoaded = true;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        //OperationLog
                        var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_RESULT_LOAD_ERROR, e);
                        (alarmItem as HandledException).Information += ":" + Path.Combine(path, analysisResultPath);
                        Logger.Write(this, alarmItem);
                        isLoaded = false;
                    }
                }
            }
            return isLoaded;
        }

        /// <summary>
        /// Returns true whenever an open was attempted, even if it failed and was only logged.
        /// Returns false when the channel setting has no FTarget, the result names no extension
        /// metadata, or the parent's ExSource already has the resolved path.
        /// </summary>
        private bool OpenExMetaDataFromAnalysis(AnalysisProtocol protocol)
        {
            if (protocol.ChannelSetting.FTarget == FTargetEnum.NONE) return false;
            if (this.Result.ResultInfo.ExMetaDataName == null) return false;
            string exMetaDataName = this.Result.ResultInfo.ExMetaDataName.Value;
            if (exMetaDataName == null) return false;

            // The name stored in the result is resolved under the extension-metadata folder of the
            // parent's open folder, and that full path is compared with the loaded ExSource.
            string path = System.IO.Path.Combine(MeasurementFolderUtil.GetExMetadataFolder(Parent.OpenFolder), exMetaDataName);
            if(Parent.ExSource != null && Parent.ExSource.Path == path)
            {
                return false;
            }

            try
            {
                this.Parent.OpenExMeasurement(Parent.OpenFolder, exMetaDataName, parent.Source);

                //OperationLog
                var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.ID_OExMetaData);
                (alarmItem as OperationLog).Information += ":" + path;
                Logger.Write(this, alarmItem);
            }
            catch(Exception e)
            {
                //OperationLog
                var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_EXTENSIONMETADATA_ERROR, e);
                (alarmItem as HandledException).Information += ":" + path;
                Logger.Write(this, alarmItem);
            }

            return true;
        }


        /// <summary>
        /// ChangeAnalysisData fires even when nothing was open and the result is false. The status
        /// returns to the measurement-open state only after a successful close.
        /// </summary>
        public virtual bool CloseAnalysis()
        {
            bool result = CloseAnalysis_Main();
            
            this.ChangeAnalysisData(this);

            if (result)
            {
                this.StatusProvider.Status = SoftwareStatus.Opening_Completed_Measurement;
            }

            return result;
        }

        /// <summary>
        /// Returns false when no analysis is open. Otherwise the finally block always clears the
        /// flag, the result and both database fields, so the provider is empty afterwards even if a
        /// step throws. Passing false keeps the current view setting, which SetAnalysisData uses
        /// when it swaps data.
        /// </summary>
        internal bool CloseAnalysis_Main(bool isResetViewSetting = true)
        {
            if (!hasAnalysisData)
            {
                return false;
            }

            bool isSuccessful = true;
            // Read before the folder reset call, so that the error log names the folder being
            // closed.
            var currentAnalysisFolder = this.AnalysisFolder;

            try
            {
                this.Parent.Folders.RestAnalysisFolder();

                if(isResetViewSetting) this.Parent.ViewSetting.Reset();

                // The databases are disposed through the fields rather than the property setters,
                // and the finally block then nulls them.
                if (this.featureDB != null) this.featureDB.Dispose();
                if (this.regionDB != null) this.regionDB.Dispose();
            }
            catch (Exception e)
            {
                //OperationLog
                var alarmItem = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CLOSE_ANALYSIS_DATA_ERROR, e);
                (alarmItem as HandledException).Information += ":" + currentAnalysisFolder;
                Logger.Write(this, alarmItem);

                //Return value
                isSuccessful = false;
            }
            finally
            {
                this.hasAnalysisData = false;
                this.result = null;
                this.featureDB = null;
                this.regionDB = null;
            }

            return isSuccessful;
        }

        /// <summary>
        /// Lets other classes in the assembly raise ChangeAnalysisData, which is otherwise raised
        /// only from inside this class.
        /// </summary>
        internal void OnChangeAnalysisData()
        {
            ChangeAnalysisData(this);
        }

        /// <summary>
        /// Loads the result and both databases from the folder and hands them to the overload
        /// below. It throws when no result file loads. Unlike OpenAnalysis, it loads no protocol or
        /// extension metadata and changes no status or log.
        /// </summary>
        public void SetAnalysisData(string path)
        {
            AnalysisResult analysisResult = null;
            if (!LoadAnalysisResult(path, out analysisResult))
            {
                throw new Exception("Load error:Analysis Result");
            }
            var fdb = FeatureDB.Open(Path.Combine(path, "Feature.fdb"));
            var regionDB = RegionDB.Open(Path.Combine(path, "Region.rdb"));

            SetAnalysisData(path, fdb, regionDB, analysisResult);
        }

        /// <summary>
        /// Replaces the current analysis without resetting the view setting. The databases passed
        /// in are stored as they are and become this provider's to dispose on the next close. Only
        /// ChangeAnalysisData fires; ChangeAnalysisResult does not.
        /// </summary>
        public void SetAnalysisData(string path, FeatureDB fdb, RegionDB regionDB, AnalysisResult analysisResult)
        {
            if (hasAnalysisData)
            {
                CloseAnalysis_Main(false);
            }
            
            this.Parent.Folders.SetAnalysisFolder(path);
            hasAnalysisData = true;

            this.featureDB = fdb;
            this.regionDB = regionDB;
            this.result = analysisResult;

            this.ChangeAnalysisData(this);
        }

        /// <summary>
        /// Swaps only the result and raises ChangeAnalysisResult. The databases, folder and
        /// ChangeAnalysisData are left untouched.
        /// </summary>
        internal void SetAnalysisResult(AnalysisResult analysisResult)
        {
            this.result = analysisResult;
            ChangeAnalysisResult(this);
        }

        /// <summary>
        /// One shared controller. Its inputs are stale until InitializeCSVOutputController runs,
        /// which every export method does first.
        /// </summary>
        private CSVOutputController csvController = new CSVOutputController();
        public void OutputAnalysisData(AnalysisProtocol protocol, WellRangeType wellRangeType, string reportFolderPath)
        {
            if (protocol.PostProcessList == null) return;

            InitializeCSVOutputController();

            // The measurement name is the text after the last backslash of the analysis folder,
            // for example "Analysis01" from "D:\Data\Run1\Analysis01". It is empty when the folder
            // is null or empty, and is the whole string when there is no backslash, because
            // LastIndexOf returns -1.
            string measurementName = (this.AnalysisFolder != null && this.AnalysisFolder != "") ?
                                         this.AnalysisFolder.Substring(this.AnalysisFolder.LastIndexOf("\\") + 1) : "";

            csvController.OutputAnalysisData(protocol, wellRangeType, reportFolderPath, measurementName);
        }

        /// <summary>
        /// Copies the current feature database, block and protocol into the controller, and derives
        /// the folder names from the parent's open folder.
        /// </summary>
        void InitializeCSVOutputController()
        {
            csvController.FeatureDB = this.featureDB;
            csvController.MeasurementBlock = this.parent.MeasurementBlock;
            csvController.AnalysisProtocol = parent.Protocol.Source; 
            csvController.MeasurementFolder = (new DirectoryInfo(this.parent.OpenFolder)).Name;

            // For this converter, the open folder's parent directory supplies the measurement
            // folder and the open folder itself supplies the sample container. For example,
            // "D:\Plate\Sample1" gives "Plate" and "Sample1". Any other converter uses the open
            // folder name and an empty container.
            if(this.parent.Source.DBInfo.ConvertorName.Equals("CV7-8kMetaDataConvertor"))
            {
                DirectoryInfo parentInfo = (new DirectoryInfo(this.parent.OpenFolder)).Parent;
                csvController.MeasurementFolderCSV = parentInfo != null ? parentInfo.Name : "";
                csvController.SampleContainerNameCSV = (new DirectoryInfo(this.parent.OpenFolder)).Name;
            }
            else
            {
                csvController.MeasurementFolderCSV = (new DirectoryInfo(this.parent.OpenFolder)).Name;
                csvController.SampleContainerNameCSV = "";
            }
        }

        public void OutputCSVforObjectInfo(List<long> IDs, TableInfo info, string fileNamePrefix)
        {
            // 出力対象IDの有無確認
            if(IDs == null || IDs.Count == 0) return;

            InitializeCSVOutputController();
            // The timestamp, in local time and in the format yyyyMMdd'T'HHmmss, is taken once so
            // that every file of one export shares it.
            string archiveTime = System.DateTime.Now.ToString("yyyyMMdd'T'HHmmss");
            csvController.SaveObjectData(this.Parent.Folders.Reports, (fileNamePrefix + "_Object"), archiveTime, IDs, info);
        }

        public void OutputCSVforTrackingInfo(List<long> IDs, TableInfo info, string fileNamePrefix)
        {
            // 出力対象IDの有無確認
            if (IDs == null || IDs.Count == 0) return;

            InitializeCSVOutputController();
            List<TableInfo> TableInfoList = this.featureDB.GetTableInfo();
            // SingleOrDefault yields null when this source has no tracking table, and throws when
            // it has more than one.
            TableInfo initialTrackTableInfo = TableInfoList.SingleOrDefault((item) =>
            {
                return item.OriginalType == EOriginalTableType.ObjectTrackingData && item.SourceName == info.SourceName;
            });
            string archiveTime = System.DateTime.Now.ToString("yyyyMMdd'T'HHmmss");
            // SaveTrackingData returns the root IDs of the exported tracks. Those IDs, not the
            // selected IDs, drive the object export below.
            List<long> associatedTrackRootIds = csvController.SaveTrackingData(this.Parent.Folders.Reports, (fileNamePrefix + "_Tracking"), archiveTime, IDs, initialTrackTableInfo);

            // Object rows for tracks are read from the object table the tracks root in, so a
            // tracking table selection is swapped for the object table of the same source.
            if (info.OriginalType == EOriginalTableType.ObjectTrackingData)
            {
                info = TableInfoList.SingleOrDefault((item) =>
                {
                    return item.OriginalType == EOriginalTableType.ObjectData && item.SourceName == info.SourceName;
                });
            }

            csvController.SaveObjectData(this.Parent.Folders.Reports, (fileNamePrefix + "_TrackingObject"), archiveTime, associatedTrackRootIds, info, true);
        }
        public void OutputCSVforStatsgInfo(List<long> IDs, TableInfo info, string fileNamePrefix, List<string> gateList, bool isDose)
        {
            // 出力対象IDの有無確認
            if (IDs == null || IDs.Count == 0) return;

            // isDose selects the well-group time statistics tables instead of the per-well time
            // statistics tables. Both branches then run the same matching.
            InitializeCSVOutputController();
            var archiveTime = System.DateTime.Now.ToString("yyyyMMdd'T'HHmmss");
            var gateBoundaryTableInfoList = new List<Tuple<string, string>>();
            var allTableInfoList = this.featureDB.GetTableInfo();
            TableInfo overallTableInfo;
            if (!isDose)
            {
                overallTableInfo = allTableInfoList.SingleOrDefault((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.SourceName == info.SourceName && item.GateName == info.GateName;
                });

                var gateBoundaryTableInfoList_mid = allTableInfoList.Where((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.SourceName == info.SourceName;
                });

                // Only gates in gateList that have a table of the same type and source are kept,
                // each paired with its caption. For example, gates G1 and G2 where only G1 has a
                // table give one gate file, then the overall file.
                foreach (var gate in gateList)
                {
                    var tableInfo = gateBoundaryTableInfoList_mid.SingleOrDefault((item) =>
                    {
                        return item.GateName == gate;
                    });

                    if (tableInfo != null)
                    {
                        gateBoundaryTableInfoList.Add(new Tuple<string, string> (gate, tableInfo.GateCaption));
                    }
                }
            }
            else
            {
                overallTableInfo = allTableInfoList.SingleOrDefault((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.SourceName == info.SourceName && item.GateName == info.GateName;
                });

                var gateBoundaryTableInfoList_mid = allTableInfoList.Where((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.SourceName == info.SourceName;
                });

                foreach (var gate in gateList)
                {
                    var tableInfo = gateBoundaryTableInfoList_mid.SingleOrDefault((item) =>
                    {
                        return item.GateName == gate;
                    });

                    if (tableInfo != null)
                    {
                        gateBoundaryTableInfoList.Add(new Tuple<string, string> (gate, tableInfo.GateCaption));
                    }
                }
            }

            // Nothing is written when no overall table matches the source and gate of info. The
            // overall table is reused for every gate file, and the gate is passed separately.
            if (overallTableInfo != null)
            {
                foreach (var gateBoundaryInfo in gateBoundaryTableInfoList)
                {
                    csvController.SaveStatisticsData(this.Parent.Folders.Reports, (fileNamePrefix + "_Stats"), archiveTime, IDs, overallTableInfo, gateBoundaryInfo.Item1, gateBoundaryInfo.Item2);
                }

                csvController.SaveStatisticsData(this.Parent.Folders.Reports, (fileNamePrefix + "_Stats"), archiveTime, IDs, overallTableInfo);
            }
        }

        /// <summary>
        /// Unlike the time statistics export, the table is matched by source only, the gate is
        /// ignored, and a single file is written.
        /// </summary>
        public void OutputCSVforTrackingStatsgInfo(List<long> IDs, TableInfo info, string fileNamePrefix, bool isDose)
        {
            // 出力対象IDの有無確認
            if (IDs == null || IDs.Count == 0) return;

            InitializeCSVOutputController();
            var archiveTime = System.DateTime.Now.ToString("yyyyMMdd'T'HHmmss");

            var allTableInfoList = this.featureDB.GetTableInfo();
            TableInfo overallTableInfo;
            if (!isDose)
            {
                overallTableInfo = allTableInfoList.SingleOrDefault((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellDataStatistics && item.SourceName == info.SourceName;
                });
            }
            else
            {
                overallTableInfo = allTableInfoList.SingleOrDefault((item) =>
                {
                    return item.OriginalType == EOriginalTableType.WellGroupDataStatistics && item.SourceName == info.SourceName;
                });
            }

            if (overallTableInfo != null)
            {
                csvController.SaveStatisticsData(this.Parent.Folders.Reports, (fileNamePrefix + "_TrackingStats"), archiveTime, IDs, overallTableInfo);
            }
        }
    }
}
