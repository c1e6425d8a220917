/*
 * Manages the open measurement for the analysis layer: it opens metadata through
 * MeasurementDataAccesor, converting raw data to metadata first when none exists, and keeps the
 * plain and extended metadata, the selected measurement block and the folder layout, closing all
 * of them again on close. Opening a measurement selects a block. Selecting a block reapplies the
 * protocol and view settings. A protocol change reselects the block, and the
 * suspendChangeProtocolAction flag stops that loop while the provider itself is changing the
 * protocol. Image requests go through virtual channel creators, either synchronously or in the
 * background with per-key callbacks. Static helpers query image lists and pixel, time and z values
 * for a block. Status and operation logs are written at each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class MeasurementDataProvider
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even when
        /// nothing is subscribed.
        /// </summary>
        public event Action<MeasurementDataProvider> ClosingMeasurement = new Action<MeasurementDataProvider>(delegate { });
        public event Action<MeasurementDataProvider> ChangeSource = new Action<MeasurementDataProvider>(delegate { });
        public event Action<MeasurementDataProvider> ChangeMeasurementBlock = new Action<MeasurementDataProvider>(delegate { });
        public event Action<string> UpdateReportFolder = new Action<string>(delegate { });
        public event Action<string> UpdateMeasurementDescription = new Action<string>(delegate { });

        #region Log
        /// <summary>
        /// Per-measurement file logger; it is null until OpenLog and again after CloseLog, and
        /// Write does nothing while it is null.
        /// </summary>
        private FileLogger loggerInMeasurementData;
        #endregion

        #region Private fields

        /// <summary>
        /// Set while this class changes the protocol itself, so that Protocol_ChangeProtocol does
        /// not reselect the block in response.
        /// </summary>
        private bool suspendChangeProtocolAction = false;
        private ProtocolProvider protocol = new ProtocolProvider();
        private AnalysisDataProvider analysisData = new AnalysisDataProvider();
        private ViewSettingProvider viewSetting = new ViewSettingProvider();

        private string openFolder;
        private string metaDataFileName;
        private MeasurementMetaData source;
        private ExMeasurementMetaData exSource;
        private MeasurementBlock measurementBlock;
        private MeasurementFolderUtil folders = new MeasurementFolderUtil();
        /// <summary>
        /// Maps each running background creator to the caller's key and callback; it is locked on
        /// every access because Loaded may fire on another thread, and an entry is removed when its
        /// creator reports Loaded.
        /// </summary>
        Dictionary<VirtualChannelBackgroundCreator, Tuple<object, Action<bool, Dictionary<int, ImageData>>>> imageCreatorDic = new Dictionary<VirtualChannelBackgroundCreator, Tuple<object, Action<bool, Dictionary<int, ImageData>>>>();
        #endregion
        #region Constructor

        public MeasurementDataProvider()
        {
            // Wires the analysis provider back to this instance and subscribes to protocol changes
            // so that block selection follows them.
            this.analysisData.Parent = this;
            this.Protocol.ChangeProtocol += new Action<ProtocolProvider>(Protocol_ChangeProtocol);
        }

        ~MeasurementDataProvider()
        {

            // Removing a newly built delegate works because delegate equality compares target and
            // method.
            this.Protocol.ChangeProtocol -= new Action<ProtocolProvider>(Protocol_ChangeProtocol);
        }

        #endregion

        #region Private properties

        internal AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        internal SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        internal LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }
        #endregion
        #region Public properties

        public string OpenFolder { get { return this.openFolder; } }
        public string MetaDataFileName { get { return this.metaDataFileName; } }
        public string MetaDataFullPath
        {
            get
            {
                if (this.source == null)
                {
                    return null;
                }
                return this.source.Path;
            }
        }

        public MeasurementMetaData Source
        {
            get
            {
                return this.source;
            }
            internal set
            {
                // Disposes the previous metadata before replacing it, then raises ChangeSource
                // even when the new value is null.
                if (this.source != null)
                {
                    //メモリオーバーフロー対策
                    this.source.Dispose();
                }
                this.source = value;
                this.ChangeSource(this);
            }
        }

        public string ExMetaDataFileName
        {
            get
            {
                if (this.exSource == null)
                {
                    return null;
                }
                return Path.GetFileName(this.exSource.Path);
            }
        }
        public ExMeasurementMetaData ExSource
        {
            get
            {
                return this.exSource;
            }
            internal set
            {
                // Disposes the previous extended metadata before replacing it; unlike Source, no
                // event is raised.
                if (this.exSource != null)
                {
                    this.exSource.Dispose();
                }
                this.exSource = value;
            }
        }
        public bool HasExMetadata
        {
            get
            {
                return this.exSource != null;
            }
        }
        public List<MeasurementBlock> MeasurementBlockList
        {
            get
            {
                // Null when no measurement is open, so callers that index into it need an open
                // measurement.
                if (this.source == null)
                {
                    return null;
                }
                return this.source.MeasurementBlockList;
            }
        }
        public MeasurementBlock MeasurementBlock
        {
            get
            {
                return this.measurementBlock;
            }
            internal set
            {
                // Raises ChangeMeasurementBlock on every assignment, including null and the same
                // block again.
                this.measurementBlock = value;
                this.ChangeMeasurementBlock(this);
            }
        }
        public ProtocolProvider Protocol
        {
            get { return this.protocol; }
            set { this.protocol = value; }
        }
        public AnalysisDataProvider AnalysisData
        {
            get { return this.analysisData; }
            set { this.analysisData = value; }
        }
        public ViewSettingProvider ViewSetting
        {
            get { return viewSetting; }
            set { viewSetting = value; }
        }
        public MeasurementFolderUtil Folders
        {
            get { return folders; }
            set { folders = value; }
        }
        #endregion

        #region Public/Internal methods
        public static string GetMetaDataName(string path)
        {
            return MeasurementDataAccesor.GetMetaDataName(path);
        }
        public static string GetExMetaDataName(string path)
        {
            return MeasurementDataAccesor.GetExMetaDataName(path);
        }
        public static string GetMeasurementDescriptionName(string path)
        {
            return MeasurementDataAccesor.GetMeasurementDescriptionName(path);
        }

        public static Tuple<bool, string> SaveMeasurementDescription(string folder, string user, string text)
        {
            // The timestamp is taken to the second, so each save writes a new file such as
            // Description_20240101_093000.xml in the given folder.
            DateTimeOffset now = DateTimeOffset.Now;
            string fileName = string.Format("Description_{0}.xml", now.ToString("yyyyMMdd_HHmmss"));
            string path = Path.Combine(folder, fileName);

            // The operation is logged before the save, so the log shows the attempt even when the
            // save then fails.
            var log = (OperationLog)AlarmInfoDictionary.GetLogObject(LogDefineEnum.SAVE_MEASUREMENT_DESCRIPTION);
            log.Information += " :" + path;
            AppProvider.Current.Logger.Write(null, log);

            // On failure Item2 is passed to the error log object; the returned tuple always
            // carries the target path, whether or not the save succeeded.
            var saveResult = MeasurementDataAccesor.SaveMeasurementDescription(path, user, text);
            if (!saveResult.Item1)
            {
                var errorLog = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENT_DESCRIPTION_SAVE_ERROR, saveResult.Item2);
                errorLog.Information += ":" + path;
                AppProvider.Current.Logger.Write(null, errorLog);
            }

            return new Tuple<bool, string>(saveResult.Item1, path);
        }

        public static string GetExperimentInfoName(string path)
        {
            return MeasurementDataAccesor.GetExperimentInfoName(path);
        }
        public static int GetMinimumBinning(MeasurementBlock block)
        {
            return MeasurementDataAccesor.GetMinimumBinning(block);
        }
        public static double GetPixelSizePerMicro(MeasurementBlock block)
        {
            return MeasurementDataAccesor.GetPixelSizePerMicro(block);
        }
        public static double GetPixelSize(MeasurementBlock block, ChannelSetting chSetting)
        {
            int factor = chSetting.BinningFactor;
            // Multiplies the accessor's per-pixel value by the channel's binning factor, e.g. 0.65
            // with binning 2 gives 1.3.
            return GetPixelSizeImp(block, factor);
        }
        private static double GetPixelSizeImp(MeasurementBlock block, int binningFactor)
        {
            return MeasurementDataAccesor.GetPixelSizePerMicro(block) * binningFactor;
        }
        public static System.Collections.Generic.List<ImageInfo> GetImageInfoListFromMeasurementBlock(MeasurementBlock block, ChannelSetting chSetting, int col, int row, int? field, int? time, int? z, int? ch = null, string projection = "NotSpecified", int paramKey = 1)
        {
            // Extended blocks pick their image list from the channel setting. Tile with no time
            // registration gives tile images for paramKey. Tile with registration gives correction
            // images for paramKey. Any other field target gives correction images with no
            // parameter key. Plain blocks ignore chSetting and paramKey.
            if (block is ExMeasurementBlock)
            {
                ExMeasurementBlock exBlock = block as ExMeasurementBlock;
                if (chSetting.FTarget == FTargetEnum.Tile)
                {
                    if (chSetting.TTarget == TTargetEnum.None)
                    {
                        return new List<ImageInfo>(exBlock.GetTileImageInfoList(paramKey, col, row, field, time, z, ch, false));
                    }
                    else
                    {
                        return exBlock.GetCorrectionImageInfoList(col, row, field, time, z, ch, paramKey);
                    }
                }
                else
                {
                    return exBlock.GetCorrectionImageInfoList(col, row, field, time, z, ch, null);
                }
            }
            return block.GetImageFileList(col, row, null, field, time, z, ch, projection);
        }

        public static TimeSpan GetMinTimeSpan(MeasurementBlock block, ChannelSetting chSetting, int col, int row, int? field, int? time)
        {
            // Queried first with z fixed to 1; only if that gives no images is the query repeated
            // with z left unspecified.
            var tss = MeasurementDataProvider.GetImageInfoListFromMeasurementBlock(block, chSetting, col, row, field, time, 1, null, "NotSpecified");
            if (tss == null || tss.Count == 0)
            {
                tss = MeasurementDataProvider.GetImageInfoListFromMeasurementBlock(block, chSetting, col, row, field, time, null, null, "NotSpecified");
            }
            // MaxValue marks "nothing found" and is mapped to TimeSpan.Zero at the end.
            TimeSpan ret = TimeSpan.MaxValue;
            int currentCH = int.MaxValue;
            if (tss != null && tss.Count > 0)
            {
                for (int i = 0; i < tss.Count; i++)
                {
                    var ts = tss[i];
                    if (ts.TimeSpan.HasValue)
                    {
                        // Prefers the lowest channel number, and within it the smallest time span.
                        // Example: (ch 2, 5 s), (ch 1, 8 s), (ch 1, 3 s) gives 5 s, then 8 s
                        // because ch 1 is lower, then 3 s; the result is 3 s.
                        if (currentCH > ts.Ch || (currentCH == ts.Ch && ret > ts.TimeSpan.Value))
                        {
                            currentCH = ts.Ch;
                            ret = ts.TimeSpan.Value;
                        }
                    }
                    // Each ImageInfo is disposed after it is read, including those without a time
                    // span.
                    ts.Dispose();
                }
            }
            ret = ret == TimeSpan.MaxValue ? TimeSpan.Zero : ret;
            return ret;
        }
        public static double GetZPosition(MeasurementBlock block, ChannelSetting chSetting, int col, int row, int? field, int? time, int? z)
        {
            // A 2D analysis of a stack (any channel has more than one z slice) works on one
            // projected plane, which has no z position: no images are queried and the result is 0.0.
            var zips = (chSetting.ZTarget == ZTargetEnum.TwoD && block.ChannelList.Max(i => i.ZScliceCount) > 1) ? null : MeasurementDataProvider.GetImageInfoListFromMeasurementBlock(block, chSetting, col, row, field, time, z, null, "NotSpecified");
            double ret;
            // Same choice as GetMinTimeSpan, seeded from the first entry: lowest channel first,
            // then smallest Z. Example: (ch 1, 4.0), (ch 0, 6.0), (ch 0, 2.5) gives 2.5.
            if (zips != null && zips.Count > 0)
            {
                int currentCH = zips[0].Ch;
                ret = zips[0].Z;
                for (int i = 1; i < zips.Count; i++)
                {
                    if (currentCH > zips[i].Ch || (currentCH == zips[i].Ch && ret > zips[i].Z))
                    {
                        currentCH = zips[i].Ch;
                        ret = zips[i].Z;
                    }
                }
                // The entries are disposed only after the scan, because the loop above reads them
                // by index.
                foreach (var zip in zips)
                {
                    zip.Dispose();
                }
            }
            else
            {
                ret = 0.0;
            }
            return ret;
        }

        public static void DisposeImageDic(Dictionary<int, ImageData> imageDic)
        {
            MeasurementDataAccesor.DisposeImageDic(imageDic);
        }

        /// <summary>
        /// メタデータ変換メソッド
        /// </summary>
        /// <returns></returns>
        public IMetaDataConvertor GetMetadataConvertor(string path)
        {
            return MeasurementDataAccesor.GetMetadataConvertor(path);
        }
        public ResultObj ConvertMetaData(string path, IMetaDataConvertor convertor, object[] convParam)
        {
            // Uses the caller's convertor and always writes the start and end logs.
            return ConvertMetaData_Main(path, convertor, convParam, false, true);
        }
        public ResultObj ConvertMetaData(string path, object[] convParam, bool isOutLog)
        {
            // Passes no convertor and asks the accessor to find one itself; logging is left to the
            // caller.
            return ConvertMetaData_Main(path, null, convParam, true, isOutLog);
        }
        private ResultObj ConvertMetaData_Main(string path, IMetaDataConvertor convertor, object[] convParam, bool isGetConvertor, bool isOutLog)
        {
            if (isOutLog)
            {
                var log = (OperationLog)AlarmInfoDictionary.GetLogObject(LogDefineEnum.START_CONVERT_MEASUREMENT);
                log.Information += ":" + path;
                this.Logger.Write(this, log);
            }
            // The representative IP address goes to the accessor as text, or as an empty string
            // when none is found, together with the current user name.
            IPAddress ipAddr = NetworkUtil.GetRepIPAddress();
            var ipAddrStr = ipAddr == null ? "" : ipAddr.ToString();
            var ret = MeasurementDataAccesor.CreateMetadata(path, convertor, this.AccountProvider.Account.UserName, ipAddrStr, convParam, isGetConvertor);
            if (isOutLog)
            {
                // A StopException is logged as a cancellation, any other exception as an error,
                // and no exception as a normal end; the result is returned unchanged in all three
                // cases.
                if (ret.Exception is StopException)
                {
                    var log = (OperationLog)AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_METADATA_CANCELED);
                    log.Information += ":" + path;
                    this.Logger.Write(this, log);
                }
                else if (ret.Exception != null)
                {
                    var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.CONVERT_METADATA_ERROR, ret.Exception);
                    log.Information += ":" + path;
                    this.Logger.Write(this, log);
                }
                else
                {
                    this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXIT_CONVERT_MEASUREMENT));
                }
            }
            return ret;
        }

        /// <summary>
        /// Open measurement from path and set latest MeasurementBlock
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true FileOpen was successful</returns>
        public bool OpenMeasurement(string path, object[] convParam, bool isOutLog)
        {
            // When the folder has no metadata file yet, the raw data is converted first and the
            // lookup repeated; if it is still missing, the method returns false without opening
            // anything.
            var metaDataFileName = MeasurementDataAccesor.GetMetaDataName(path);
            if (metaDataFileName == null)
            {
                if (ConvertMetaData(path, convParam, isOutLog).Result)
                {
                    metaDataFileName = MeasurementDataAccesor.GetMetaDataName(path);
                }
            }
            bool ret = false;
            if (metaDataFileName != null)
            {
                // Passes a null analysis folder, so no analysis is opened and the default block 0
                // is selected.
                ret = this.OpenMeasurement(path, metaDataFileName, null).Item1;
            }
            return ret;
        }

        /// <summary>
        /// Open measurement from path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>sucess: [Item1: true, Item2is [true:AnalysisOpen, false:AnalysisCreate]], fail: [Item1: false, Item2: null]</returns>
        public Tuple<bool, bool?> OpenMeasurement(string path, string metaDataFileName, string analysisFolder, bool isSetDefaultBlock = true)
        {
            var ret = OpenMeasurement_Main(path, metaDataFileName);

            // Ends as null when no analysis folder is given; otherwise it holds OpenAnalysis's
            // answer, true for an opened analysis and false for a created one.
            bool? isOpenOrCreate = false;
            if (analysisFolder == null)
            {
                isOpenOrCreate = null;
            }
            if (ret)
            {
                // The loaded status is set at once and the final status only after the block and
                // analysis steps below.
                this.StatusProvider.Status = SoftwareStatus.MeasurementLoaded;
                var nextStatus = SoftwareStatus.MeasurementLoadedWithAnlysis;

                // Suspends the protocol-change handler, because OpenAnalysis and
                // SetMeasurementBlock_Main may change the protocol and would otherwise make it
                // reselect the block.
                this.suspendChangeProtocolAction = true;
                if (isOpenOrCreate.HasValue)
                {
                    isOpenOrCreate = analysisData.OpenAnalysis(analysisFolder);
                }
                // When no analysis was opened, any analysis state is cleared and, if requested,
                // the first block is selected with a default protocol, leaving the status at
                // WaitingRawData.
                if (!isOpenOrCreate.HasValue || !isOpenOrCreate.Value)
                {
                    this.analysisData.CloseAnalysis();
                    if (isSetDefaultBlock)
                    {
                        SetMeasurementBlock_Main(0);
                        nextStatus = SoftwareStatus.WaitingRawData;
                    }
                }
                this.suspendChangeProtocolAction = false;
                this.StatusProvider.Status = nextStatus;
            }
            return new Tuple<bool, bool?>(ret, isOpenOrCreate);
        }

        public bool OpenMeasurement_Main(string path, string metaDataFileName)
        {
            bool result = false;
            try
            {
                // The image buffer is reset before opening, so no images from the previous
                // measurement remain cached.
                ImageBuffer.Current.Reset();
                var source = MeasurementDataAccesor.OpenMeasurement(path, metaDataFileName);
                if (source != null)
                {
                    this.openFolder = path;
                    this.metaDataFileName = metaDataFileName;
                    // Folder paths, the protocol source and then Source are all reset before the
                    // new metadata is published, so handlers of ChangeSource never see the old
                    // protocol.
                    this.folders.SetMeasurement(path, null);
                    this.Protocol.Source = null;

                    Source = source;
                    result = true;
                    var openLog = (OperationLog)AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_MEASUREMENT);
                    openLog.Information += ":" + path;
                    this.Logger.Write(this, openLog);


                    var exMetaDataFileName = MeasurementDataAccesor.GetExMetaDataName(path);

                    // Extended metadata is optional; it is opened only when a matching file
                    // exists, and a failure there does not change this method's result.
                    if (exMetaDataFileName != null)
                    {
                        OpenExMeasurement(path, exMetaDataFileName, source);
                    }
                }
            }
            catch (Exception ex)
            {
                var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_MEASUREMENT_ERROR, ex);
                // The log records the metadata file path built from the measurement folder. A null
                // result from the accessor returns false with no log entry.
                log.Information += ":" + Path.Combine(MeasurementFolderUtil.GetMetadataFolder(path), metaDataFileName);
                this.Logger.Write(this, log);
                //error
                return false;
            }
            return result;
        }

        internal bool OpenExMeasurement(string path, string fileName, MeasurementMetaData metaData)
        {
            bool result = false;
            try
            {
                // Assigning through ExSource disposes any previous extended metadata first.
                ExSource = MeasurementDataAccesor.OpenExMeasurement(path, fileName, metaData);
            }
            catch (Exception ex)
            {
                var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_EXTENSIONMETADATA_ERROR, ex);
                log.Information += ":" + Path.Combine(MeasurementFolderUtil.GetExMetadataFolder(path), fileName);
                this.Logger.Write(this, log);
                //error
                return false;
            }
            return result;
        }
        /// <summary>
        /// Close meausrement
        /// </summary>
        /// <returns></returns>
        public bool CloseMeasurement()
        {
            if (this.Source == null)
            {
                return false;
            }
            //called closing event
            this.ClosingMeasurement(this);
            bool ret = true;
            try
            {
                // Teardown order matters: caches, analysis and view are cleared first, then the
                // block (which raises ChangeMeasurementBlock), then the protocol source, and only
                // then the extended and plain metadata are disposed.
                ImageBuffer.Current.Reset();
                this.analysisData.CloseAnalysis();
                this.viewSetting.Reset();
                this.openFolder = null;
                this.metaDataFileName = null;
                this.folders.SetMeasurement(null, null);
                this.MeasurementBlock = null;
                this.Protocol.Source = null;
                if (this.ExSource != null)
                {
                    this.ExSource.Dispose();
                    this.ExSource = null;
                }
                this.Source.Dispose();
                this.Source = null;
            }
            catch (Exception ex)
            {
                // maybe this exception is not occur.
                var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.CLOSE_MEASUREMENT_ERROR, ex);
                log.Information += ":" + MetaDataFullPath;
                this.Logger.Write(this, log);
                ret = false;
            }
            // The status moves to NoMeasurement only when teardown finished without an exception.
            if (ret)
            {
                this.StatusProvider.Status = SoftwareStatus.NoMeasurement;
            }
            return ret;
        }

        /// <summary>
        /// 表示しているMeasurementBlockを取得する。
        /// </summary>
        /// <returns></returns>
        public MeasurementBlock GetMeasurementBlock(ChannelSetting chSetting)
        {
            // Maps the current block, plain or extended, back to its index and rebuilds it for the
            // given channel setting.
            var blockIndex = GetMeasurementBlockIndex(measurementBlock);
            return GetMeasurementBlock_Main(blockIndex, false, chSetting);
        }
        private MeasurementBlock GetMeasurementBlock_Main(int blockIndex, bool isResetProtocol, ChannelSetting chSetting)
        {
            MeasurementBlock ret = null;
            // An index of -1 or one outside the list gives null.
            if (blockIndex > -1 && blockIndex < MeasurementBlockList.Count)
            {
                // Uses the plain metadata block when resetting the protocol, when the setting is
                // single fields with no time registration, or when no extended metadata is open.
                // Otherwise the extended block at the same index is used.
                if (isResetProtocol || (chSetting.FTarget == FTargetEnum.Single && chSetting.TTarget == TTargetEnum.None)
                    || ExSource == null)
                {
                    ret = MeasurementBlockList[blockIndex];
                }
                else
                {
                    // Extended blocks share an index with the plain list. Their tile and
                    // time-registration flags are set on the block held by ExSource, so they stay
                    // as set until the next call.
                    ret = ExSource.MeasurementBlockList[blockIndex];
                    ret.IsTile = chSetting.FTarget == FTargetEnum.Tile;
                    ret.IsTReg = chSetting.TTarget == TTargetEnum.Registration;
                }
            }
            return ret;
        }
        public int GetMeasurementBlockIndex(MeasurementBlock block)
        {
            // An extended block is unwrapped to its base block, so plain and extended blocks map
            // to the same index; -1 means the block is not in the list.
            MeasurementBlock baseBlock = block is ExMeasurementBlock ? (block as ExMeasurementBlock).BaseBlock : block;
            return MeasurementBlockList.IndexOf(baseBlock);
        }
        public void SetMeasurementBlock(int blockIndex, bool isResetProtocol = true)
        {
            // Reselecting the current block without a protocol reset is a no-op.
            if (blockIndex == GetMeasurementBlockIndex(this.MeasurementBlock) && !isResetProtocol)
            {
                return;
            }
            // Any open analysis is closed, because it belongs to the previously selected block.
            this.analysisData.CloseAnalysis();

            // The flag keeps the OnChangeProtocol raised inside SetMeasurementBlock_Main from
            // re-entering through Protocol_ChangeProtocol.
            this.suspendChangeProtocolAction = true;
            // 引数のblockの選択
            SetMeasurementBlock_Main(blockIndex, isResetProtocol);
            this.suspendChangeProtocolAction = false;
            this.StatusProvider.Status = SoftwareStatus.WaitingRawData;
        }

        internal void SetMeasurementBlock_Main(int blockIndex, bool isResetProtocol = true)
        {
            // With no protocol loaded, a new default ChannelSetting is used, which chooses between
            // the plain and extended block.
            ChannelSetting chSetting = (this.Protocol.Source != null ? this.Protocol.Source.ChannelSetting : new ChannelSetting());
            MeasurementBlock block = GetMeasurementBlock_Main(blockIndex, isResetProtocol, chSetting);
            this.MeasurementBlock = block;
            if (isResetProtocol && this.measurementBlock != null)
            {
                // On a reset the protocol and view setting are rebuilt as defaults from the new
                // block, and the protocol is built before the view setting because the view
                // setting is made from Protocol.Source.
                this.protocol.SetDefaultProtocol(this.source, this.measurementBlock, true);
                this.ViewSetting.CreateDefaultViewSetting(this.Protocol.Source, block, true);

                // UIに反映する。
                // ProtocolProviderのデフォルト値の設定は、Channel.Sourceを設定しないと
                // Channel,Lane.Sourceはnullでその動作が検知できないため。
                // これに対応するため、Protocol_ChangeProtocolがコールされたパターンでも
                // プロトコルの再設定を行う。
                // しかし、View側は、動作してしまうので、
                // View側がContextを持たない場合にのみ、更新処理が走るようにする。
                this.Protocol.OnChangeProtocol();
                // Listeners of the view setting are notified after the protocol notification.
                this.ViewSetting.OnChangeAnalysisViewSetting();
            }
        }

        #endregion

        #region Private methdos

        private void Protocol_ChangeProtocol(ProtocolProvider protocol)
        {
            // Changes made by this class itself while the flag is set are ignored.
            if (this.suspendChangeProtocolAction)
            {
                return;
            }
            // Reselects the same index without a protocol reset, so the choice between plain and
            // extended block and the tile and registration flags follow the new channel setting.
            int blockIndex = GetMeasurementBlockIndex(this.measurementBlock);
            // 変更を受けた後に処理を行わず変更時にinvokeしているので、LaneListViewProvider.Sourceの取得ができる。
            SetMeasurementBlock_Main(blockIndex, false);
            this.ViewSetting.UpdateAnalysisViewSetting(protocol.Source, measurementBlock);
        }
        #endregion

        #region GetImageDic
        public Dictionary<int, ImageData> GetImageDic(int col, int row, int field, int time, int z, int? targetSize = null, bool resetROI = false)
        {
            if (this.protocol.Source == null)
            {
                // With no protocol loaded there is no channel setting, so an empty dictionary is
                // returned instead of loading images.
                return new Dictionary<int, ImageData>();
            }
            return GetImageDic(col, row, field, time, z, this.protocol.Source.ChannelSetting, targetSize, resetROI);
        }
        public Dictionary<int, ImageData> GetImageDic(int col, int row, int field, int time, int z, ChannelSetting ch, int? targetSize = null, bool resetROI = false)
        {
            return GetImageDic(this.measurementBlock, col, row, field, time, z, ch, targetSize, resetROI);
        }
        public Dictionary<int, ImageData> GetImageDic(MeasurementBlock block, int col, int row, int field, int time, int z, ChannelSetting ch, int? targetSize = null, bool resetROI = false)
        {
            // A new creator is made for each call and disposed once the dictionary is built; its
            // log events go to the application logger.
            VirtualChannelCreator imageCreator = new VirtualChannelCreator();

            imageCreator.OccurredLog = (sender, obj) => { Logger.Write(sender, obj); };
            var ret = imageCreator.GetImageDic(block, ch, col, row, field, time, z, targetSize, resetROI);
            imageCreator.Dispose();
            return ret;

        }
        public void GetImageDic(object key, int col, int row, int field, int time, int z, Action<bool, Dictionary<int, ImageData>> callbackAct, int? targetSize = null, bool resetROI = false)
        {
            // With no protocol loaded the request is dropped and callbackAct is never invoked.
            if (this.protocol.Source == null)
            {
                return;
            }
            GetImageDic(key, col, row, field, time, z, this.protocol.Source.ChannelSetting, callbackAct, targetSize, resetROI);
        }
        public void GetImageDic(object key, int col, int row, int field, int time, int z, ChannelSetting ch, Action<bool, Dictionary<int, ImageData>> callbackAct, int? targetSize = null, bool resetROI = false)
        {
            if (this.protocol.Source == null)
            {
                return;
            }
            var imageCreator = new VirtualChannelBackgroundCreator();
            imageCreator.OccurredLog = (sender, obj) => { Logger.Write(sender, obj); };
            // PreviewLoaded is subscribed but its handler does nothing; only Loaded delivers
            // results.
            imageCreator.PreviewLoaded += imageCreator_PreviewLoaded;
            imageCreator.Loaded += imageCreator_Loaded;
            lock (imageCreatorDic)
            {
                // Keys are compared as object references. Creators already running for the same
                // key are stopped with StopJoin before the new one is registered, so a caller that
                // reuses a key replaces its earlier request.
                var ov = imageCreatorDic.Where(item => item.Value.Item1 == key);
                foreach (var ovitem in ov)
                {
                    ovitem.Key.StopJoin();

                }
                imageCreatorDic.Add(imageCreator, new Tuple<object, Action<bool, Dictionary<int, ImageData>>>(key, callbackAct));
            }
            // The creator is registered before it starts, so Loaded always finds its entry.
            imageCreator.GetImageDic(this.measurementBlock, ch, col, row, field, time, z, targetSize, resetROI);
        }

        void imageCreator_PreviewLoaded(VirtualChannelBackgroundCreator sender, Dictionary<int, ImageData> obj)
        {
        }
        void imageCreator_Loaded(VirtualChannelBackgroundCreator sender, Dictionary<int, ImageData> obj)
        {
            Tuple<object, Action<bool, Dictionary<int, ImageData>>> keyValue = null;
            // The entry is taken out under the lock, but the callback runs outside it so that a
            // callback may start a new request without blocking on the dictionary.
            lock (imageCreatorDic)
            {
                if (imageCreatorDic.ContainsKey(sender))
                {
                    keyValue = imageCreatorDic[sender];
                    imageCreatorDic.Remove(sender);
                }
            }
            if (keyValue != null)
            {
                // The callback gets the creator's stop flag, so a stopped request can be told
                // apart from a completed one.
                keyValue.Item2(sender.IsStop, obj);
            }
            // Each creator is unsubscribed and disposed after its one Loaded event.
            sender.PreviewLoaded -= imageCreator_PreviewLoaded;
            sender.Loaded -= imageCreator_Loaded;
            sender.Dispose();

        }

        public Dictionary<int, ImageSize> GetImageSizeDic()
        {
            if (this.protocol.Source == null)
            {
                return new Dictionary<int, ImageSize>();
            }
            // Sizes are computed from the protocol's channel setting together with the plain and
            // the extended metadata.
            return MeasurementDataAccesor.GetImageSizeDic(this.protocol.Source.ChannelSetting, this.Source, this.ExSource);
        }
        #endregion
        #region View setting

        public bool SaveViewSetting(out Exception ex)
        {
            bool ret;
            var path = "";
            // Saving needs a folder layout known not to be a preview; both a null and a true
            // IsPreview are refused with an exception.
            if (!this.Folders.IsPreview.HasValue || this.Folders.IsPreview.Value)
            {
                ex = new Exception("Opened data is not a valid analysis folder.");
                ret = false;
            }
            else
            {
                // The file name is stamped to the second in the analysis view setting folder; in
                // the refused case the logged path stays empty.
                var name = string.Format("AnalysisViewSetting_{0}.xml", DateTime.Now.ToString("yyyyMMddHHmmss"));
                path = Path.Combine(this.Folders.AnalysisViewSetting, name);
                ret = this.viewSetting.Save(path, AccountProvider.Account.UserName, out ex);
            } 
            
            if (!ret)
            {
                var log = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.VIEW_SETTING_SAVE_ERROR, ex);
                log.Information += ":" + path;
                this.Logger.Write(this, log);
            }
            return ret;
        }
        #endregion

        #region ExperimentalInfo
        public ExperimentInfo GetExperimentInfo()
        {
            ExperimentInfo ret = null;
            string fullPath = null;
            try
            {
                // Returns null when the experiment info folder has no matching file; a load
                // failure is logged as a trace and an error log, and null is returned.
                var fileName = MeasurementDataProvider.GetExperimentInfoName(this.Folders.ExperimentInfo);
                if (fileName == null)
                {
                    return ret;
                }

                fullPath = Path.Combine(this.Folders.ExperimentInfo, fileName);
                if (fullPath == null)
                {
                    return ret;
                }

                ret = ExperimentInfo.Load(fullPath);
            }
            catch (Exception ex)
            {
                this.Logger.Write(this, new TraceLog("Load experiment info error:" + fullPath));
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXPERIMENTINFO_LOAD_ERROR, ex));
            }
            return ret;
        }

        public string GetExperimentInfoPath()
        {
            string fullPath = null;
            try
            {
                var fn = MeasurementDataProvider.GetExperimentInfoName(this.Folders.ExperimentInfo);
                if (fn == null)
                {
                    return fullPath;
                }

                fullPath = Path.Combine(this.Folders.ExperimentInfo, fn);
                if (fullPath == null)
                {
                    return fullPath;
                }

                // The loaded object is discarded; a load failure is logged, but the combined path
                // is still returned.
                ExperimentInfo.Load(fullPath);
            }
            catch (Exception ex)
            {
                this.Logger.Write(this, new TraceLog("Load experiment info error:" + fullPath));
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXPERIMENTINFO_LOAD_ERROR, ex));
            }
            return fullPath;
        }

        public void OnUpdateReportFolder()
        {
            // Passes the current report folder to subscribers; callers invoke this when that
            // folder changes.
            this.UpdateReportFolder(this.Folders.Reports);
        }
        public void OnUpdateMeasurementDescription()
        {
            this.UpdateMeasurementDescription(this.Folders.Description);
        }
        #endregion
        #region Log

        public void OpenLog(string fileNamePrefix, string fileNameSuffix)
        {
            // The logger writes into the current measurement's log folder, so it should be opened
            // after a measurement has set the folder layout.
            this.loggerInMeasurementData = new FileLogger
            {
                OutputFolder = this.folders.Log,
                FnPrefix = fileNamePrefix,
            };
            this.loggerInMeasurementData.Open();
        }
        public void CloseLog()
        {
            if (this.loggerInMeasurementData != null)
            {
                // The logger is closed and cleared, so later Write calls do nothing until OpenLog
                // is called again.
                this.loggerInMeasurementData.Close();
                this.loggerInMeasurementData = null;
            }

        }
        public void Write(ILogObject logObject)
        {
            if (this.loggerInMeasurementData != null)
            {
                this.loggerInMeasurementData.WriteObject(logObject);
            }
        }
        #endregion
    }
}
