/*
 * Converts the parsed contents of one CV7_8k measurement folder into a new metadata database file,
 * plus an experiment info file in the measurement folder. CreateDatabase opens the writer and
 * hands it to CreateDatabase_Main, which writes the following in order: plate and wells, optics,
 * channels, images, measurement wells, blocks, timelapses and logs. The order matters because
 * later stages reuse the dictionaries, ID generators and block objects that earlier stages build.
 * Every progress report goes through OnProgressChange, which is also where a stop request made
 * through IsStopFlag becomes a StopException. Any failure removes the partly written file before
 * the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Text.RegularExpressions;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.CQ1Model;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
    using Channel = Welbetor.LS.BTS.Measurement.Data.Channel;

    /// <summary>
    /// CV7-8kDB作成クラス
    /// </summary>
    internal class CV7_8kDatabaseCreator
    {
        /// <summary>
        /// 中断フラグ
        /// </summary>
        private bool isStopFlag;

        /// <summary>
        /// 中断フラグ
        /// </summary>
        public bool IsStopFlag {
            get {
                return this.isStopFlag;
            }
            set {
                // Writes take isStopFlagLockObject. The flag is only acted on at the next
                // OnProgressChange call, so a stop request lands between steps or records and
                // never inside a writer call.
                lock (this.isStopFlagLockObject) {
                    this.isStopFlag = value;
                }
            }
        }

        /// <summary>
        /// 中断フラグロックオブジェクト
        /// </summary>
        private object isStopFlagLockObject = new object();

        /// <summary>
        /// 進捗更新
        /// </summary>
        public event Action<int, int, string> ProgressChanged = (count, maxCount, message) => { };    

        /// <summary>
        /// マシンタイプ名
        /// </summary>
        private const string MachineTypeName = "CV6-8k";

        #region DB作成

        /// <summary>
        /// DB作成
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="path">DBの保存先フォルダ（"measurement_result_metadata"フォルダの親フォルダ）</param>
        /// <param name="parameter">変換のフォルダ設定パラメータ</param>
        public void CreateDatabase(CV7_8kDataFiles data, string path, DatabaseCreateParameter parameter)
        {
            // metaData.mdbファイルを作成する
            string filePath = Path.Combine(parameter.MetaDataConvertParameter.GetMetadataFolderPath(path), parameter.MetadataFileName);
            // Refusing to overwrite also means the delete in the catch block targets a file that
            // was absent when this call began.
            if (File.Exists(filePath)) {
                // 既に存在していたら作らない
                throw new Exception("exists meta data file.");
            }

            MeasurementMetaDataWriter writer = null;

            // On success the writer is disposed inside the try. On any failure, including a
            // StopException from a cancelled progress report, the catch disposes it, deletes the
            // partial file and rethrows.
            try
            {
                writer = MeasurementMetaDataWriter.Create(filePath);

                // メイン処理
                CreateDatabase_Main(data, writer, parameter);

                writer.Dispose();
            } catch {
                // writer is still null when Create itself threw, so only a writer that was
                // actually created is disposed before the delete below.
                if (writer != null) {
                    writer.Dispose();
                }

                // エラーが発生した場合はファイル削除しておく
                if (File.Exists(filePath)) {
                    MetaDataManager.DeleteFile(filePath);
                }

                // A bare throw keeps the original exception and its stack trace, so callers can
                // still tell a StopException from other failures.
                throw;
            }
        }

        /// <summary>
        /// 進捗更新
        /// </summary>
        /// <param name="count">カゥント数</param>
        /// <param name="maxCount">最大カゥント数</param>
        /// <param name="message">メッセージ</param>
        private void OnProgressChange(int count, int maxCount, string message) {
            // Subscribers get the report first and only then is the stop flag checked, so a
            // cancelled run still shows the step it stopped at. The event starts with an empty
            // handler, so Invoke works when nobody has subscribed.
            this.ProgressChanged.Invoke(count, maxCount, message);
            if (this.isStopFlag) {
                throw new StopException("Canceled");
            }
        }

        /// <summary>
        /// CV7-8kDB作成メイン処理
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="writer">メタデータ書き込みライター</param>
        /// <param name="parameter">変換のフォルダ設定パラメータ</param>
        private void CreateDatabase_Main(CV7_8kDataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter) {

            int count = 0;
            // maxCount is one step per measurement record plus the nine fixed ++count reports in
            // this method, plus one per dispense record when dispense data exists. For example,
            // 500 records and 20 dispense records give 500 + 9 + 20 = 529.
            int maxCount = data.MeasurementData.MeasurementRecord.Count + 9;
            if(data.DispenseData != null) {
                maxCount += data.DispenseData.DispenseRecord.Count;
            }
            // This first report, at count 0, is the earliest point where a stop request can end
            // the run, before any data reaches the writer.
            OnProgressChange(count, maxCount, "Information writing.");

            #region Write measurement information

            // DB情報
            this.SetMetaDBInfo(data, writer, parameter);

            // 計測情報
            this.SetMeasurementInfo(data, writer, parameter);

            #endregion

            // make information for database
            // key:wellname value:well

            OnProgressChange(++count, maxCount, "Information writing.");

            // プレート情報
            SampleContainer container = GetSampleContainer(data);
            // container is kept because SetLog later reads its Row and HolderRow to choose the
            // well naming mode for every log entry.
            writer.SetSampleContainer(container);

            // ウェル
            Dictionary<WellKey, Well> wellDic = GetWell(data);
            // wellDic holds every well of the plate keyed by column and row. The block manager and
            // the log stage both look wells up in it, so it is built once here.
            writer.SetWellList(wellDic.Values);

            // 試料容器
            List<SourceContainer> sourceContainerList = GetSourceContainerList(data);
            // An empty list is written when the measurement detail has no second plate.
            writer.SetSourceContainerList(sourceContainerList);

            OnProgressChange(++count, maxCount, "Information writing.");

            #region セットアップ情報

            // key:ObjectiveID value:MeasurementObjectiveLens
            Dictionary<int, ObjectiveLens> lensDic = GetObjectiveLens(data);
            // lensDic, cameraDic, lightSourceDic, lightSourcePowerDic and emisssionFilterDic are
            // all passed to the block manager below, so their keys and IDs must be settled before
            // it runs.
            writer.SetObjectiveLensList(lensDic.Values);

            // key:CameraNumber value:MeasurementCamera
            Dictionary<int, Camera> cameraDic = GetCamera(data, 3);
            // The 3 is the number of decimal places kept in the camera pixel sizes.
            writer.SetCameraList(cameraDic.Values);

            // 光源
            Dictionary<string, int> lightSourcePowerDic;
            // The out dictionary carries each light source's power under the same name key that
            // lightSourceDic uses.
            Dictionary<string, LightSource> lightSourceDic = GetLightSource(data, out lightSourcePowerDic);
            writer.SetLightSourceList(lightSourceDic.Values);

            // 蛍光フィルタ
            Dictionary<string, EmissionFilter> emisssionFilterDic = GetEmissionFilter(data);
            writer.SetEmissionFilterList(emisssionFilterDic.Values);

            // ビューフィールド（４倍，６倍，９倍）はないと思うので処理しない。
            #endregion

            OnProgressChange(++count, maxCount, "Check measurement data.");

            // 計測統計
            CV7_8kMeasurementBlockManager measurementBlockManager = new CV7_8kMeasurementBlockManager();
            // Blocks are built from the raw data plus the setup dictionaries above. Each
            // MeasurementBlockInfo then carries its own channel list, well dictionary and block
            // record through the later stages.
            List<MeasurementBlockInfo> blockList = measurementBlockManager.GetMeasurementBlock(
                data, wellDic, lensDic, cameraDic, lightSourceDic, lightSourcePowerDic, emisssionFilterDic);
            // With no block, no image or log record can be tied to a channel, so the conversion
            // stops here and CreateDatabase deletes the file.
            if(blockList.Count == 0) {
                throw new Exception("It failed to create the measurement group." + Environment.NewLine +
                    "  May not have acquire action.");
            }

            // channelIDGenerator serves every block's channels. imageSizeDic is filled during the
            // image pass and later written out as the image size table.
            IDGenerator channelIDGenerator = new IDGenerator();
            // wellIDGenerator is handed to the image pass below as its image size ID source.
            IDGenerator wellIDGenerator = new IDGenerator();
            Dictionary<ImageSizeKey, ImageSize> imageSizeDic = new Dictionary<ImageSizeKey, ImageSize>();

            OnProgressChange(++count, maxCount, "Channel writing.");

            #region Well、Channel

            // チャンネル情報をセットアップ情報とブロックから作成
            foreach (MeasurementBlockInfo info in blockList) {
                // Channel, light source parameter and projection data are generated on the block's
                // channels first, because the three writer calls that follow read what this step
                // produced.
                SetMeasurementChannel(data, info, channelIDGenerator);
                writer.SetChannelList(info.GetChannelList());
                writer.SetLightSourceParameterList(info.GetLightSourceParameterList());
                writer.SetProjectionList(info.GetProjectionList());
                // 計測時の画像と計測後の画像で同じIDかどうかをチェックするためのデータをここで作る。
                info.CreateChannelFromActionIndexDic();
            }

            // 画像サイズリスト
            List<MeasurementRecord> logRecordList;
            // A zero return means no image record matched any block key, and the conversion is
            // aborted. Non-image records come back in logRecordList for SetLog.
            if (SetMeasurementWellAndWriteImage(data, blockList, writer, wellIDGenerator, imageSizeDic, out logRecordList, ref count, maxCount) == 0) {
                throw new Exception("There is no image in measurement log file.");
            }
            OnProgressChange(++count, maxCount, "Well writing.");

            // GetMeasurementWell is an iterator, so each block's MeasurementWellDic is read only
            // when the writer enumerates it, after the image pass has run.
            writer.SetMeasurementWellList(GetMeasurementWell(blockList));

            // Several keys in imageSizeDic can point to one shared ImageSize instance, so the set
            // writes each shared instance only once.
            HashSet<ImageSize> imageSizeSet = new HashSet<ImageSize>(imageSizeDic.Values);
            writer.SetImageSizeList(imageSizeSet);

            OnProgressChange(++count, maxCount, "Measurement group writing.");

            #endregion
                        
            #region 計測グループ

            // UpdateMeasurementBlock derives index ranges from each block's contents as they stand
            // after the image pass, so it must run before the blocks are written.
            UpdateMeasurementBlock(blockList);
            writer.SetMeasurementBlockList(blockList.Select(item => item.Block));

            OnProgressChange(++count, maxCount, "Timelaps writing.");

            #endregion

            #region タイムラプス

            // Only blocks with more than one time point produce a timelapse entry.
            SetTimelaps(blockList, writer);

            #endregion

            OnProgressChange(++count, maxCount, "Log writing.");

            #region ログ

            // SetLog keeps advancing count by reference, with one step per focus, log or dispense
            // record it handles.
            SetLog(container, data.SourceWellPlateDic, wellDic, blockList, logRecordList, data.DispenseData, writer, ref count, maxCount);

            OnProgressChange(++count, maxCount, "Wellpate convert.");

            // The experiment info file is written next to the measurement data rather than into
            // the database, and only when it does not exist yet.
            SaveExperimentInfo(data.Folder, data.MeasurementDetail, data.WellPlate, data.WellPlateProduct.Columns, data.WellPlateProduct.Rows, data.MeasurementDetail.OperatorName);

            #endregion
        }

        #region measurement basic information

        /// <summary>
        /// DB情報をセット
        /// </summary>
        private void SetMetaDBInfo(CV7_8kDataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            // MetaDataID is a fresh GUID on every conversion, so two conversions of the same data
            // get different IDs. MeasurementDataHash and the MeasurementID set in
            // SetMeasurementInfo both derive from parameter.Hash and stay the same.
            MetaDBInfo info = new MetaDBInfo()
            {
                ConvertorName = "CV7-8kMetaDataConvertor",
                ConvertorVersion = "002",
                ConvertDate = parameter.ConvertStartTime,
                ConvertUser = parameter.MetaDataConvertParameter.ConvertUser,
                MetaDataID = Guid.NewGuid().ToString(),
                ConvertMachineIP = parameter.MetaDataConvertParameter.ConvertMachineIP,
                ConvertFolder = data.Folder,
                MeasurementDataHash = parameter.Hash,
                BaseFolderUpperCount = parameter.MetaDataConvertParameter.GetBaseFolderUpperCount(data.Folder) 
            };

            writer.SetMetaDBInfo(info);
        }

        /// <summary>
        /// 計測情報をセット
        /// </summary>
        private void SetMeasurementInfo(CV7_8kDataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            MeasurementDetail detail = data.MeasurementDetail;

            // Guid(string) accepts the 32 hex digits left after removing hyphens and throws
            // FormatException otherwise. ToString writes them back in the standard hyphenated
            // form, so a hash given with or without hyphens yields the same MeasurementID.
            Guid hash = new Guid(parameter.Hash.Replace("-", ""));
            // MachineType falls back to MachineTypeName only when TargetSystem is null.
            // Description is null when no well plate was read.
            MeasurementInfo info = new MeasurementInfo()
            {
                MeasurementID = hash.ToString(),
                MachineType = detail.TargetSystem == null ? MachineTypeName : detail.TargetSystem,
                MeasurementSoftwareName = "CellVoyager Measurement Software",
                MeasurementSoftwareVersion = detail.ReleaseNumber,
                MeasurementStartTime = detail.BeginTime,
                MeasurementEndTime = detail.EndTime,
                MeasurementUser = detail.OperatorName,
                LastTimePoint = detail.TimePointCount,
                MeasurementStatus = detail.GetStatusString(),
                Description = data.WellPlate != null ? data.WellPlate.Description : null
            };

            writer.SetMeasurementInfo(info);
        }
        #endregion

        #region plate well

        /// <summary>
        /// プレート情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <returns>プレート情報</returns>
        private SampleContainer GetSampleContainer(CV7_8kDataFiles data) {
            // Only the first sample plate entry is used. When there is none, the product name also
            // serves as the container name.
            MeasurementSamplePlate plateName = data.MeasurementDetail.MeasurementSamplePlate.FirstOrDefault();
            WellPlateProduct wellPlate = data.WellPlateProduct;
            // For example, 8 rows by 12 columns give 96 wells.
            int wellCount = wellPlate.Columns * wellPlate.Rows;

            // Enum.Parse throws when WellShape does not name a ShapeType member, which ends the
            // conversion. HolderRow fixed at 1 makes the Row * HolderRow product in
            // SetMeasurementLog equal to Row.
            SampleContainer container = new SampleContainer() {
                Well = wellCount,
                Column = wellPlate.Columns,
                Row = wellPlate.Rows,
                HolderColumn = 1,
                HolderRow = 1,
                WellWidth = wellPlate.WellBottomWidth,
                WellHeight = wellPlate.WellBottomHeight,
                Shape = (ShapeType)Enum.Parse(typeof(ShapeType), wellPlate.WellShape),
                BottomMaterial = wellPlate.BottomMaterial,
                Name = plateName != null ? plateName.Name : wellPlate.Name,
                ProductName = wellPlate.Name,
                Type = wellPlate.ProductID.ToString(),
                Manufacturer = wellPlate.Manufacturer,
                HolderName = wellPlate.Type != null ? wellPlate.Type : "Wellplate"
            };
            return container;
        }

        /// <summary>
        /// ウェル情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <returns>ウェル</returns>
        private Dictionary<WellKey, Well> GetWell(CV7_8kDataFiles data) {
            WellPlateProduct wellPlate = data.WellPlateProduct;
            Dictionary<WellKey, Well> dic = new Dictionary<WellKey, Well>();
            // IDs run row by row from 1. With 12 columns, row 2, column 3 gets (2 - 1) * 12 + 3 =
            // 15.
            for (int r = 1; r <= wellPlate.Rows; r++) {
                // Half the plate depth and width are subtracted, so coordinates are measured from
                // the plate's middle when the margins are measured from its edge. For example,
                // TopMargin 11.24, RowPitch 9 and Depth 85.48 put row 1 at 11.24 - 42.74 = -31.5.
                double y = wellPlate.TopMargin + (r - 1) * wellPlate.RowPitch - wellPlate.Depth / 2;
                for (int c = 1; c <= wellPlate.Columns; c++) {
                    double x = wellPlate.LeftMargin + (c - 1) * wellPlate.ColumnPitch - wellPlate.Width / 2;
                    Well well = new Well() {
                        ID = (r - 1) * wellPlate.Columns + c,
                        Column = c,
                        Row = r,
                        LocationX = x,
                        LocationY = y
                    };
                    // WellKey takes column first, then row. Every lookup elsewhere, such as the
                    // dispense log, builds it the same way.
                    dic.Add(new WellKey(well.Column, well.Row), well);
                }
            }
            return dic;
        }

        /// <summary>
        /// 試料容器リストを取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <returns>試料容器リスト</returns>
        /// <remarks>試料容器のプレート名には、試料容器の名称を入れるしか方法がありません</remarks>
        private List<SourceContainer> GetSourceContainerList(CV7_8kDataFiles data) {
            List<SourceContainer> sourceContainerList = new List<SourceContainer>();
            // With no second plate the returned list stays empty.
            if (data.MeasurementDetail.MeasurementSecondPlate == null) { 
                return sourceContainerList;
            }
            foreach (MeasurementSecondPlate secondPlate in data.MeasurementDetail.MeasurementSecondPlate) {
                SourceContainer sourceContainer = new SourceContainer() {
                    Name = secondPlate.Name
                };
                // A second plate missing from SourceWellPlateDic, or with a null product, still
                // yields a container that has only its Name set.
                if (data.SourceWellPlateDic.ContainsKey(secondPlate)) {
                    WellPlateProduct product = data.SourceWellPlateDic[secondPlate].Item1;
                    if (product != null) {
                        sourceContainer.ProductName = product.Name;
                        sourceContainer.Well = product.Columns * product.Rows;
                        sourceContainer.Column = product.Columns;
                        sourceContainer.Row = product.Rows;
                        sourceContainer.Type = product.ProductID.ToString();
                        sourceContainer.Manufacturer = product.Manufacturer;
                    }
                }
                sourceContainerList.Add(sourceContainer);
            }
            return sourceContainerList;
        }

        #endregion

        #region 光学

        /// <summary>
        /// 対物レンズ情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <returns>対物レンズ情報</returns>
        private Dictionary<int, ObjectiveLens> GetObjectiveLens(CV7_8kDataFiles data) {
            Dictionary<int, ObjectiveLens> lensDic = new Dictionary<int, ObjectiveLens>();
            // Lenses are keyed by ObjectiveID and numbered 1, 2, 3 in the order first seen. The
            // first usable channel of each objective decides its name, magnification and ratio.
            foreach (Channel ch in data.MeasurementSetting.ChannelList.Channel) {
                if (!lensDic.ContainsKey(ch.ObjectiveID)) {
                    ImmersionType immersion = GetLensImmersion(ch);
                    var measurementCh = data.MeasurementDetail.MeasurementChannel.FirstOrDefault(item => item.Ch == ch.Ch);
                    // A channel with no MeasurementChannel of the same Ch adds nothing, but a
                    // later channel with the same objective can still add that lens.
                    if (measurementCh != null) {
                        ObjectiveLens si = new ObjectiveLens() {
                            ID = lensDic.Count + 1,
                            Name = ch.Objective,
                            Magnification = ch.Magnification,
                            MagnificationRatio = measurementCh.GetObjectiveMagnificationRatio(),
                            Immersion = immersion,
                            ImmersionRefractiveIndex = (double)RefractiveIndexes.GetImmersionRefractiveIndex(immersion)
                        };
                        lensDic.Add(ch.ObjectiveID, si);

                    }

                }
            }
            return lensDic;
        }

        /// <summary>
        /// 計測の対物レンズの液浸タイプを取得する
        /// </summary>
        /// <param name="ch">チャンネル</param>
        /// <returns>対物レンズの液浸タイプ</returns>
        private ImmersionType GetLensImmersion(Channel ch) {
            // Any lens not flagged as a water lens is recorded as dry.
            if (ch.IsWaterLens) {
                return ImmersionType.Water;
            } else {
                return ImmersionType.Dry;
            }
        }

        /// <summary>
        /// カメラ情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="cameraPixelSizeDecimals">カメラのpixelサイズの小数点桁数</param>
        /// <returns>カメラ更新</returns>
        private Dictionary<int, Camera> GetCamera(CV7_8kDataFiles data, int cameraPixelSizeDecimals) {
            var cameraDic = new Dictionary<int, Camera>();
            // Cameras are keyed by CameraNumber. The first MeasurementChannel seen for each camera
            // supplies all its values, and IDs follow the order of first appearance.
            foreach (MeasurementChannel meCh in data.MeasurementDetail.MeasurementChannel) {
                if (!cameraDic.ContainsKey(meCh.CameraNumber)) {
                    // First throws InvalidOperationException when no setting channel has the same
                    // Ch, which ends the conversion.
                    Channel ch = data.MeasurementSetting.ChannelList.Channel.First(item => item.Ch == meCh.Ch);
                    int magnification = ch.Magnification;
                    int bining = ch.Binning;
                    double mr = meCh.GetObjectiveMagnificationRatio();
                    // Pixel counts are multiplied by binning and pixel sizes divided by it. For
                    // example, dimension 6.5, magnification 20, ratio 1.0 and binning 2 give 6.5 *
                    // 20 * 1.0 / 2 = 65. Rounding is to even at cameraPixelSizeDecimals places, so
                    // 0.0625 at 3 places becomes 0.062.
                    Camera info = new Camera() {
                        ID = cameraDic.Count + 1,
                        Name = "#" + meCh.CameraNumber,
                        Type = ch.CameraType,
                        PixelWidth = meCh.HorizontalPixels * bining,
                        PixelHeight = meCh.VerticalPixels * bining,
                        CameraPixelSizeX = Math.Round(meCh.HorizontalPixelDimension *
                                                                    magnification * mr / bining, cameraPixelSizeDecimals, MidpointRounding.ToEven),
                        CameraPixelSizeY = Math.Round(meCh.VerticalPixelDimension *
                                                                    magnification * mr / bining, cameraPixelSizeDecimals, MidpointRounding.ToEven),
                        BitDepth = meCh.InputBitDepth
                    };

                    cameraDic.Add(meCh.CameraNumber, info);
                }
            }

            return cameraDic;
        }

        /// <summary>
        /// 光源情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="lightSourcePowerDic">出力値辞書（key:光源名、value:出力値）</param>
        /// <returns>光源情報</returns>
        private Dictionary<string, LightSource> GetLightSource(CV7_8kDataFiles data, out Dictionary<string, int> lightSourcePowerDic) {
            Dictionary<string, LightSource> lightSourceDic = new Dictionary<string, LightSource>();
            lightSourcePowerDic = new Dictionary<string, int>();
            // A source named by several channels is added once. Its ID follows first appearance,
            // and lightSourcePowerDic receives that entry's power under the same name key.
            foreach (Channel ch in data.MeasurementSetting.ChannelList.Channel) {
                foreach (string lightName in ch.LightSourceName) {
                    if (!lightSourceDic.ContainsKey(lightName)) {
                        Welbetor.LS.BTS.Measurement.Data.LightSource mls = data.MeasurementSetting.LightSourceList.GetLightSource(lightName);
                        LightSource source = new LightSource() {
                            ID = lightSourceDic.Count + 1,
                            Name = mls.Name,
                            Manufacturer = "",
                            Type = GetLightSourceType(mls),
                            WaveLength = mls.WaveLength
                        };

                        lightSourceDic.Add(lightName, source);
                        lightSourcePowerDic.Add(lightName, mls.Power);
                    }
                }
            }
            return lightSourceDic;
        }

        /// <summary>
        /// 光源の種類を取得
        /// </summary>
        /// <param name="source">光源</param>
        /// <returns>光源の種類</returns>
        private LightSourceType? GetLightSourceType(Welbetor.LS.BTS.Measurement.Data.LightSource source) {
            LightSourceType type;
            // Enum.TryParse is case-sensitive here. A Type string that names no LightSourceType
            // member leaves the type null instead of failing the conversion.
            if (Enum.TryParse<LightSourceType>(source.Type, out type)) {
                return type;
            } else {
                return null;
            }
        }

        /// <summary>
        /// 蛍光フィルタ情報取得
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <returns>蛍光フィルタ情報</returns>
        private Dictionary<string, EmissionFilter> GetEmissionFilter(CV7_8kDataFiles data) {
            Dictionary<string, EmissionFilter> filterDic = new Dictionary<string, EmissionFilter>();
            // Filters are keyed by the Acquisition string, so channels sharing one filter name
            // share one entry and one ID.
            foreach (Channel ch in data.MeasurementSetting.ChannelList.Channel) {
                if (!filterDic.ContainsKey(ch.Acquisition)) {
                    EmissionFilter filter = new EmissionFilter() {
                        ID = filterDic.Count + 1,
                        Name = ch.Acquisition,
                        Manufacturer = "",
                        BandCaption = ch.Acquisition,
                        BandCenter = GetWavelength(ch.Acquisition),
                        BandRange = GetBandRange(ch.Acquisition)
                    };

                    filterDic.Add(ch.Acquisition, filter);
                }
            }
            return filterDic;
        }

        /// <summary>
        /// 蛍光フィルターの波長値を取得する
        /// </summary>
        /// <param name="str">該当する文字列</param>
        /// <returns>波長値</returns>
        /// <remarks>先頭から数値を探す</remarks>
        private int? GetWavelength(string str) {
            // For example, BP535/50 gives 535.
            return GetEmisssionNumber(str, RegexOptions.None);
        }

        /// <summary>
        /// 蛍光フィルターのバンド幅を取得する
        /// </summary>
        /// <param name="str">該当する文字列</param>
        /// <returns>バンド幅</returns>
        /// <remarks>末尾から数値を探す</remarks>
        private int? GetBandRange(string str) {
            // For example, BP535/50 gives 50, and BP602/kat.50-85 gives 85.
            return GetEmisssionNumber(str, RegexOptions.RightToLeft);
        }

        /// <summary>
        /// 蛍光フィルターの数値を取得する
        /// </summary>
        /// <param name="str">該当する文字列</param>
        /// <param name="hitOption">数値の探索方法</param>
        /// <returns>発光数</returns>
        /// <remarks>BP535/50や、BP602/kat.50-85 をマッチさせる</remarks>
        private int? GetEmisssionNumber(string str, RegexOptions hitOption) {
            int? number = null;
            // Strings that do not start with BP, optional digits and a slash give null for both
            // the band center and the range.
            if (Regex.IsMatch(str, @"^BP[0-9]*/[0-9]*")) {
                // The pattern [0-9]* also matches empty strings between characters, so empty hits
                // are skipped. The first non-empty run that fits in an int wins, read from the
                // left or, with RightToLeft, from the right.
                foreach (Match m in Regex.Matches(str, "[0-9]*", hitOption)) {
                    int value;
                    if (m.Value.Length > 0 && int.TryParse(m.Value, out value)) {
                        number = value;
                        break;
                    }
                }
            }
            return number;
        }

        #endregion

        #region 計測、チャンネル、画像

        /// <summary>
        /// MeasurementChannelを設定する
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="info">計測ブロック情報</param>
        /// <param name="chIDGenerator">チャンネルのID生成クラス</param>
        private void SetMeasurementChannel(CV7_8kDataFiles data, MeasurementBlockInfo info, IDGenerator chIDGenerator) {
            // The three generation calls run in this order for every channel of the block. The
            // same chIDGenerator serves all blocks passed in by CreateDatabase_Main.
            foreach (MetaChannelInfo ch_DB in info.ChannelList) {
                ch_DB.GenDBCh(info, chIDGenerator);
                ch_DB.GenDBLightSourceParameter(info);
                ch_DB.GenProjection();
            }
        }

        /// <summary>
        /// 計測の各Well情報をMeasurementWellDicにセットし、画像をDBに保存
        /// </summary>
        /// <param name="data">CVS7-8kDataFilesクラス</param>
        /// <param name="blockList">計測ブロックリスト</param>
        /// <param name="writer">SQLite書き込み準備クラス</param>
        /// <param name="imageSizeIDGenerator">画像サイズのID生成クラス</param>
        /// <param name="imageSizeDic">画像サイズの辞書</param>
        /// <param name="logRecordList">画像以外のログ</param>
        /// <param name="jobCount">進捗カゥント数</param>
        /// <param name="maxJobCount">最大カゥント数</param>
        /// <returns>画像追加数</returns>
        private long SetMeasurementWellAndWriteImage(CV7_8kDataFiles data, List<MeasurementBlockInfo> blockList, 
            MeasurementMetaDataWriter writer, IDGenerator imageSizeIDGenerator, Dictionary<ImageSizeKey, ImageSize> imageSizeDic,
            out List<MeasurementRecord> logRecordList, ref int jobCount, int maxJobCount) {
            // 操作した画像枚数のカウント用
            long imageCount = 0;
            // ログ
            logRecordList = new List<MeasurementRecord>();

            // ウェル位置情報
            Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, ImageInfo>>> recordFuncDic = CreateRecordFuncDic(data.Folder, blockList, imageSizeIDGenerator, imageSizeDic);

            // 画像情報
            List<ImageInfo> list = new List<ImageInfo>();
            // Records are processed by TimePoint, then Priority. OrderBy is stable, so ties keep
            // file order. Every record, image or not, counts one progress step here.
            foreach (MeasurementRecord record in from item in data.MeasurementData.MeasurementRecord orderby item.TimePoint, item.Priority select item) {
                OnProgressChange(++jobCount, maxJobCount, record.Value);
                // Non-image records are set aside for SetLog. Image records without a channel are
                // dropped without any entry.
                if (!record.IsImage) {
                    logRecordList.Add(record);
                    continue;
                }
                if (!record.Ch.HasValue) {
                    continue;
                }

                // An image record lacking TimelineIndex or ActionIndex aborts the whole
                // conversion, since no block key can be built for it.
                if (!record.TimelineIndex.HasValue || !record.ActionIndex.HasValue) {
                    throw new Exception("The data is too old. There is no TimelineIndex or ActionIndex.");
                }

                MeasurementBlockConvertKey key = new MeasurementBlockConvertKey(record.TimelineIndex.Value, record.ActionIndex.Value, record.Ch.Value);
                // Records whose key no block references are skipped and do not count toward
                // imageCount.
                if (recordFuncDic.ContainsKey(key)) {
                    // One record can feed several delegates when several reference entries share
                    // its timeline, action and channel. Each non-null result becomes its own
                    // ImageInfo.
                    foreach (Func<MeasurementRecord, ImageInfo> func in recordFuncDic[key]) {
                        ImageInfo info = func(record);
                        if (info != null) {
                            list.Add(info);
                        }
                    }
                    
                    // The buffer is written and cleared once it holds more than 1000 entries,
                    // which keeps it from growing with the whole run.
                    if(list.Count > 1000) {
                        writer.SetImageInfoList(list);
                        list.Clear();
                    }

                    // imageCount counts matched records even when every delegate returned null,
                    // for example because the image file is missing.
                    imageCount++;
                }
            }

            // The final partial batch is written here.
            if (list.Count > 0) {
                writer.SetImageInfoList(list);
            }

            return imageCount;

        }

        /// <summary>
        /// MeasurementRecordを画像情報として作成するためのFuncデリゲートをセットした辞書を作成する
        /// </summary>
        /// <param name="path">画像格納フォルダのパス</param>
        /// <param name="blockList">計測グループデータセット</param>
        /// <param name="imageSizeIDGenerator">画像サイズの情報を作成するためのID生成クラス</param>
        /// <param name="imageSizeDic">生成済みの画像サイズ辞書</param>
        /// <returns>辞書</returns>
        private Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, ImageInfo>>> CreateRecordFuncDic(string path, 
            List<MeasurementBlockInfo> blockList, IDGenerator imageSizeIDGenerator, Dictionary<ImageSizeKey, ImageSize> imageSizeDic) {
            Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, ImageInfo>>> recordFuncDic = new Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, ImageInfo>>>();
            // Delegates are built once per block, channel and reference entry, before any record
            // is read.
            foreach (MeasurementBlockInfo block in blockList) {
                foreach (MetaChannelInfo ch in block.ChannelList) {
                    foreach (var tpl in ch.GetAllReferenceData()) {
                        int refTimelineIndex = tpl.Item1;
                        Timeline timeline = tpl.Item2;
                        ActionChannel actionCh = tpl.Item3;
                        ProjectionType? projection = tpl.Item4;
                        MeasurementBlockConvertKey key = new MeasurementBlockConvertKey(refTimelineIndex, actionCh.ActionIndex, actionCh.Ch_MES.Ch);
                        // Each lambda captures its own block, ch, timeline, actionCh and
                        // projection, because these are fresh variables on every loop pass. A
                        // delegate therefore always builds data for the entry it was created for.
                        Func<MeasurementRecord, ImageInfo> func = new Func<MeasurementRecord, ImageInfo>(
                            (MeasurementRecord record) => {
                                // record.Value is taken as a file name relative to the measurement
                                // folder. A missing file yields null and no image entry.
                                if (!File.Exists(Path.Combine(path, record.Value))) {
                                    return null;
                                }
                                int? overlapSize = null;
                                // Overlap applies only when both axes overlap, and the smaller
                                // margin is used; X 100 and Y 80 give 80.
                                if (block.Block.OverlapPixelX > 0 && block.Block.OverlapPixelY > 0) {
                                    overlapSize = (block.Block.OverlapPixelX < block.Block.OverlapPixelY) ? block.Block.OverlapPixelX : block.Block.OverlapPixelY;
                                }

                                // A null size ID means neither the MRF data nor the file gave a
                                // size, and the image is skipped.
                                int? imageSizeID = GetImageSizeID(path, record, actionCh.Ch_MES, actionCh.Ch_MRF, overlapSize, imageSizeIDGenerator, imageSizeDic);
                                if (!imageSizeID.HasValue) {
                                    return null;
                                }

                                return block.CreateImageInfo(record, ch, timeline, imageSizeID.Value, projection);

                            });

                        if (!recordFuncDic.ContainsKey(key)) {
                            recordFuncDic.Add(key, new List<Func<MeasurementRecord, ImageInfo>>());
                        }
                        recordFuncDic[key].Add(func);
                    }
                }
            }

            return recordFuncDic;
        }

        /// <summary>
        /// 計測グループのWell位置と、Projectionの時の最小と最大値を更新する
        /// </summary>
        /// <param name="blockList">計測グループデータセット</param>
        private void UpdateMeasurementBlock(List<MeasurementBlockInfo> blockList) {
            foreach (MeasurementBlockInfo block in blockList) {
                // WMax is the number of measurement wells in the block. Each Min is 1 when its Max
                // is non-zero and 0 otherwise, so 24 wells give WMin 1 and WMax 24, and TMax 0
                // gives TMin 0.
                block.Block.WMax = block.MeasurementWellDic.Count;
                block.Block.WMin = (block.Block.WMax == 0) ? 0 : 1;
                block.Block.AMin = (block.Block.AMax == 0) ? 0 : 1;
                block.Block.FMin = (block.Block.FMax == 0) ? 0 : 1;
                block.Block.TMin = (block.Block.TMax == 0) ? 0 : 1;
                block.Block.ZMin = (block.Block.ZMax == 0) ? 0 : 1;
                // The channel range uses the DB channel indexes set up when GenDBCh ran, not a
                // count. For example, indexes 3, 4 and 5 give CMin 3 and CMax 5.
                block.Block.CMin = (block.ChannelList.Count > 0) ? block.ChannelList.Min(item => item.Ch_DB.Index) : 0;
                block.Block.CMax = (block.ChannelList.Count > 0) ? block.ChannelList.Max(item => item.Ch_DB.Index) : 0;
                // A block counts as high-speed live when it has a live action channel.
                block.Block.IsHighSpeedLive = (block.GetLiveActionChannel() != null);
            }
        }

        /// <summary>
        /// 全体計測Well情報をIEnumerableで戻す
        /// </summary>
        /// <param name="blockList">計測グループデータセット</param>
        /// <returns>計測Well情報のIEnumerable</returns>
        private IEnumerable<MeasurementWell> GetMeasurementWell (List<MeasurementBlockInfo> blockList) {
            // Nothing is read until the caller enumerates, and blocks are visited in list order.
            foreach (MeasurementBlockInfo block in blockList) {
                foreach (MeasurementWell well in block.MeasurementWellDic.Values) {
                    yield return well;
                }
            }
        }

        /// <summary>
        /// 画像サイズのIDをImageSizeの辞書から取得する.
        /// </summary>
        /// <param name="path">画像格納フォルダのパス</param>
        /// <param name="record">計測ログ内の任意の行</param>
        /// <param name="ch">計測データのパラメータ</param>
        /// <param name="mch">MRFファイルのパラメータ</param>
        /// <param name="overlapSize">オーバラップ計測時のマージンピクセル数（その他の計測の場合はnull）</param>
        /// <param name="imageSizeIDGenerator">画像サイズのID生成クラス</param>
        /// <param name="imageSizeDic">画像サイズの辞書</param>
        /// <returns>辞書内のID</returns>
        private int? GetImageSizeID(string path, MeasurementRecord record, Channel ch, MeasurementChannel mch, int? overlapSize, IDGenerator imageSizeIDGenerator, Dictionary<ImageSizeKey, ImageSize> imageSizeDic) {
            // The cache key is the record's timeline index, field index and channel.
            // FieldIndex.Value throws when the record has no field index. A key seen before
            // returns its stored ID at once, so each field is sized only once per timeline and
            // channel.
            ImageSizeKey key = new ImageSizeKey(record.TimelineIndex.Value, record.FieldIndex.Value, record.Ch.Value);
            if (imageSizeDic.ContainsKey(key)) {
                // 計測フォルダ以下に重複したオーバラップ画像が存在する場合の対応
                return imageSizeDic[key].ID;
            }

            ImageSize size = GetImageSize(path, record, ch, mch, overlapSize);
            if (size == null) {
                return null;
            }
            // Sizes equal in all seven compared fields share one instance and one ID. Two fields
            // at 2048 x 2048 without ROI both get the first one's ID, and only a new combination
            // draws a fresh ID from the generator.
            ImageSize equalSizeInstance = GetEqualImageSizeInstance(imageSizeDic.Values, size);
            if (equalSizeInstance == null) {
                size.ID = imageSizeIDGenerator.Create();
            } else {
                size = equalSizeInstance;
            }
            // The key is stored even when it maps to a shared instance, so imageSizeDic can hold
            // the same ImageSize under many keys.
            imageSizeDic.Add(key, size);
            return size.ID;
        }

        /// <summary>
        /// 画像サイズを作る
        /// </summary>
        /// <param name="path">画像格納フォルダのパス</param>
        /// <param name="record">計測ログ内の任意の行</param>
        /// <param name="ch">計測データのパラメータ</param>
        /// <param name="mch">MRFファイルのパラメータ</param>
        /// <param name="overlapSize">オーバラップ計測時のマージンピクセル数（その他の計測の場合はnull）</param>
        /// <returns>画像サイズ</returns>
        private ImageSize GetImageSize(string path, MeasurementRecord record, Channel ch, MeasurementChannel mch, int? overlapSize)
        {
            // MRF pixel counts are preferred. The TIFF file is opened only when they are missing.
            ImageSize size = GetImageSizeFromMRF(mch);
            if (size == null) {
                // MRFファイルから取れないときはイメージファイルから取る
                size = GetImageSizeFromFile(Path.Combine(path, record.Value));
            }
            // With overlap, the margin is split between both sides at the binned resolution.
            // Overlap 100 and binning 2 give 100 / 2 / 2 = 25, so a 1000 x 1000 image gets ROI
            // (25, 25) sized 950 x 950. Integer division drops remainders.
            if (size != null && overlapSize.HasValue) {
                int margin = overlapSize.Value / ch.Binning / 2;
                size.EnabledROI = true;
                size.ROIX = margin;
                size.ROIY = margin;
                size.ROIWidth = size.PixelWidth - margin * 2;
                size.ROIHeight = size.PixelHeight - margin * 2;
            }

            return size;
            

        }

        /// <summary>
        /// MRFから画像サイズを作る
        /// </summary>
        /// <param name="ch">計測データのパラメータ</param>
        /// <returns>画像サイズ</returns>
        private ImageSize GetImageSizeFromMRF(MeasurementChannel ch) {
            ImageSize imageSize = null;
            // Both counts must be present. Otherwise null sends the caller to the image file.
            if (!ch.HorizontalPixels.HasValue || !ch.VerticalPixels.HasValue) {
                return imageSize;
            }
            imageSize = new ImageSize() {
                PixelWidth = ch.HorizontalPixels.Value,
                PixelHeight = ch.VerticalPixels.Value,
                EnabledROI = false
            };

            return imageSize;
        }

        /// <summary>
        /// 画像ファイルから画像サイズを作る
        /// </summary>
        /// <param name="path">画像ファイルパス</param>
        /// <returns>画像サイズ</returns>
        private ImageSize GetImageSizeFromFile(string path) {
            ImageSize imageSize = null;
            // A missing file returns null without opening anything.
            if (!File.Exists(path)) {
                return imageSize;
            }

            // imageSize is assigned inside the lambda and read after it runs. Decode errors are
            // caught and leave it null, while a failure opening the stream propagates to the
            // caller.
            Action action = new Action(() => {
                using (FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    try {
                        TiffBitmapDecoder decoder = new TiffBitmapDecoder(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                        imageSize = new ImageSize() {
                            PixelWidth = decoder.Frames[0].PixelWidth,
                            PixelHeight = decoder.Frames[0].PixelHeight,
                            EnabledROI = false
                        };
                        s.Close();
                    } catch {
                    }
                }

            });
            // When a WPF application is running, the decode runs synchronously on its dispatcher
            // thread. Without Application.Current it runs on the calling thread.
            if (Application.Current != null && Application.Current.Dispatcher != null) {
                Application.Current.Dispatcher.Invoke(action);
            } else {
                action.Invoke();
            }

            return imageSize;
        }

        /// <summary>
        /// 与えられたパラメータの等しいImageSizeのインスタンスを返します
        /// </summary>
        /// <param name="list">画像サイズのリスト</param>
        /// <param name="size">対象となる画像サイズのインスタンス</param>
        /// <returns>等しいImageSizeのインスタンスが見つからない場合にはnullを返す</returns>
        private ImageSize GetEqualImageSizeInstance(IEnumerable<ImageSize> list, ImageSize size) {
            // A linear search over all sizes seen so far. Width, height and every ROI field must
            // match, so the same pixel size with and without an overlap ROI stays as two separate
            // entries.
            foreach (ImageSize i in list) {
                // ROI系は必ずチェックする
                if ( size.PixelWidth == i.PixelWidth &&
                    size.PixelHeight == i.PixelHeight &&
                    size.EnabledROI == i.EnabledROI &&
                    size.ROIX == i.ROIX &&
                    size.ROIY == i.ROIY &&
                    size.ROIWidth == i.ROIWidth &&
                    size.ROIHeight == i.ROIHeight) {
                    return i;
                }
            }
            return null;
        }

        #endregion

        #region ログ

        /// <summary>
        /// ログをセットする
        /// </summary>
        /// <param name="container">プレート情報</param>
        /// <param name="sourceWellPlateDic">試料容器の種類辞書</param>
        /// <param name="wellDic">ウェル位置情報.</param>
        /// <param name="blockList">計測設定ブロック</param>
        /// <param name="logRecordList">白黒画像以外のファイルログ</param>
        /// <param name="dispenseLog">クロージングシールログ</param>
        /// <param name="writer">長期保存書き込みライター</param>
        private void SetLog(SampleContainer container, Dictionary<MeasurementSecondPlate, Tuple<WellPlateProduct, WellPlate>> sourceWellPlateDic,
            Dictionary<WellKey, Well> wellDic, List<MeasurementBlockInfo> blockList, List<MeasurementRecord> logRecordList, 
            DispenseData dispenseLog, MeasurementMetaDataWriter writer, ref int jobCount, int maxJobCount) {
            List<MeasurementRecord> focusRecordList = new List<MeasurementRecord>();
            List<ILog> otherRecordList = new List<ILog>();

            // Built once so each focus record can find, by its timeline index, every block that
            // refers to that timeline.
            Dictionary<int, HashSet<MeasurementBlockInfo>> timelineIndexToMeasurementBlockDic = GetTimelineIndexToMeasurementBlockDic(blockList);

            foreach (MeasurementRecord record in logRecordList) {
                // Records of type SF go to the focus table. All other non-image records become
                // measurement log entries.
                if (record.Type == "SF") {
                    focusRecordList.Add(record);
                } else {
                    otherRecordList.Add(record);
                }
            }

            SetFoucsLog(timelineIndexToMeasurementBlockDic, focusRecordList, writer, ref jobCount, maxJobCount);
            // CreateMeasurementLog indexes this list, built from SourceWellPlateDic.Values, with
            // each dispense record's SourcePlateIndex.
            SetMeasurementLog(blockList, container, sourceWellPlateDic.Values.ToList(), wellDic, otherRecordList, dispenseLog, writer, ref jobCount, maxJobCount);
        }

        /// <summary>
        /// タイムラインインデックスから該当する計測ブロック情報への辞書を取得する。
        /// </summary>
        /// <param name="blockList">計測設定ブロック</param>
        /// <returns>辞書</returns>
        private Dictionary<int, HashSet<MeasurementBlockInfo>> GetTimelineIndexToMeasurementBlockDic(List<MeasurementBlockInfo> blockList) {
            Dictionary<int, HashSet<MeasurementBlockInfo>> timelineIndexToMeasurementBlockDic = new Dictionary<int, HashSet<MeasurementBlockInfo>>();
            foreach (MeasurementBlockInfo block in blockList) {
                // One timeline can map to several blocks, and one block to several timelines. The
                // set keeps each block only once per timeline.
                foreach (var tpl in block.GetRefTimelineList()) {
                    if (!timelineIndexToMeasurementBlockDic.ContainsKey(tpl.Item1)) {
                        timelineIndexToMeasurementBlockDic.Add(tpl.Item1, new HashSet<MeasurementBlockInfo>());
                    }
                    if (!timelineIndexToMeasurementBlockDic[tpl.Item1].Contains(block)) {
                        timelineIndexToMeasurementBlockDic[tpl.Item1].Add(block);
                    }
                }
            }
            return timelineIndexToMeasurementBlockDic;
        }

        /// <summary>
        /// 焦点ログをセットする
        /// </summary>
        /// <param name="timelineIndexToMeasurementBlockDic">タイムラインインデックスから該当する計測ブロック情報への辞書</param>
        /// <param name="logRecordList">焦点ログの記録リスト</param>
        /// <param name="writer">長期保存書き込みライター</param>
        private void SetFoucsLog(Dictionary<int, HashSet<MeasurementBlockInfo>> timelineIndexToMeasurementBlockDic, List<MeasurementRecord> logRecordList, MeasurementMetaDataWriter writer, ref int jobCount, int maxJobCount) {
            List<FocusValue> focusList = new List<FocusValue>();
            foreach (MeasurementRecord record in logRecordList) {
                // Progress is reported outside the try below, so a stop request still ends the run
                // even though per-block conversion errors are ignored.
                OnProgressChange(++jobCount, maxJobCount, record.Value);
                // Focus records without a timeline index, or whose timeline no block refers to,
                // are skipped.
                if (!record.TimelineIndex.HasValue) {
                    continue;
                }

                if (!timelineIndexToMeasurementBlockDic.ContainsKey(record.TimelineIndex.Value)) {
                    continue;
                }

                // A record yields one focus value per referring block. A block whose conversion
                // throws is skipped, and the others still get theirs.
                foreach (MeasurementBlockInfo block in timelineIndexToMeasurementBlockDic[record.TimelineIndex.Value]) {
                    try {
                        FocusValue val1 = block.CreateFocusValue(record);
                        focusList.Add(val1);
                    } catch {
                    }
                }

                // Same batching as the image pass: the list is written once it holds more than
                // 1000 entries.
                if(focusList.Count > 1000) {
                    writer.SetFocusValueList(focusList);
                    focusList.Clear();
                }
            }

            if (focusList.Count > 0) {
                writer.SetFocusValueList(focusList);
            }
        }
        /// <summary>
        /// Merges the non-focus records with any dispense records, orders them by Time and converts
        /// each to a MeasurementLog, writing in batches.
        /// </summary>
        private void SetMeasurementLog(List<MeasurementBlockInfo> blockList, SampleContainer container,
            List<Tuple<WellPlateProduct, WellPlate>> sourceWellPlateList, Dictionary<WellKey, Well> wellDic,
            List<ILog> logRecordList, DispenseData dispenseLog, MeasurementMetaDataWriter writer, ref int jobCount, int maxJobCount) {
            
            // With HolderRow fixed at 1 this is the plate's row count, and it picks the well
            // naming mode for every entry.
            WellNameConvertor.ConvertMode wellNameMode = WellNameConvertor.GetConvertMode(container.Row * container.HolderRow);
            Dictionary<MeasurementBlockConvertKey, 
                List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>> recordFuncDic = CreateLogRecordFuncDic(blockList);
            
            List<MeasurementLog> list = new List<MeasurementLog>();

            IEnumerable<ILog> l;

            if (dispenseLog != null) {
                // Union yields distinct items by their Equals, so two equal records appear only
                // once.
                l = logRecordList.Union(dispenseLog.DispenseRecord);
            } else {
                l = logRecordList;
            }

            // OrderBy is stable and Union yields measurement records first, so at equal times
            // measurement records stay ahead of dispense records.
            foreach (ILog record in from item in l orderby item.Time select item) {
                OnProgressChange(++jobCount, maxJobCount, record.Value);
                // An exception while converting one record is ignored and the loop moves on.
                // Entries already added for that record stay in the list, and cancellation still
                // works because the progress call sits outside the try.
                try {
                    if (record is MeasurementRecord) {
                        MeasurementRecord meRecord = record as MeasurementRecord;
                        SetMeasurementLogFromMeasurementRecord(wellDic, wellNameMode, recordFuncDic, list, meRecord);
                    } else if (record is DispenseRecord) {
                        MeasurementLog log = CreateMeasurementLog(sourceWellPlateList, wellNameMode, wellDic, record as DispenseRecord);
                        list.Add(log);
                    }
                } catch {
                    
                }

                if(list.Count > 1000) {
                    writer.SetMeasurementLogList(list);
                    list.Clear();
                }
            }

            if (list.Count > 0) {
                writer.SetMeasurementLogList(list);
            }
        }

        /// <summary>
        /// MeasurementRecordの履歴データを測定ログへ変換するためのFunc辞書を作成する
        /// </summary>
        /// <param name="blockList">計測設定ブロック</param>
        /// <returns>Func辞書</returns>
        private Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>> CreateLogRecordFuncDic(List<MeasurementBlockInfo> blockList) {
            Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>> recordFuncDic = new Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>>();

            foreach (MeasurementBlockInfo block in blockList) {
                foreach (var ch in block.ChannelList) {
                    foreach (var tpl in ch.GetAllReferenceData()) {
                        int refTimelineIndex = tpl.Item1;
                        ActionChannel actionCh = tpl.Item3;
                        // Keys are built exactly as in CreateRecordFuncDic, so a log record and an
                        // image record with the same timeline, action and channel reach the same
                        // blocks and channels.
                        MeasurementBlockConvertKey key = new MeasurementBlockConvertKey(refTimelineIndex, actionCh.ActionIndex, actionCh.Ch_MES.Ch);
                        Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog> func = new Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>(
                            (MeasurementRecord record, WellNameConvertor.ConvertMode mode) => {
                                // block and ch are captured per loop pass, so each delegate
                                // converts with its own block and channel.
                                return block.CreateMeasurementLog(mode, record, ch);
                            });

                        if (!recordFuncDic.ContainsKey(key)) {
                            recordFuncDic.Add(key, new List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>());
                        }
                        recordFuncDic[key].Add(func);
                    }
                }
            }
            return recordFuncDic;
        }

        /// <summary>
        /// 計測プログラムログをセットする
        /// </summary>
        /// <param name="wellDic">ウェル集合メータ.</param>
        /// <param name="wellNameMode">ウェル名の受付方法</param>
        /// <param name="funcDic">MeasurementLog作成用Func辞書</param>
        /// <param name="list">ログリスト</param>
        /// <param name="record">測定ログ</param>        
        private void SetMeasurementLogFromMeasurementRecord(Dictionary<WellKey, Well> wellDic, WellNameConvertor.ConvertMode wellNameMode, Dictionary<MeasurementBlockConvertKey, List<Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog>>> funcDic, List<MeasurementLog> list, MeasurementRecord record) {

            bool hitFlag = false;
            // Only a record with a timeline index, an action index and a channel can match a block
            // key. Everything else takes the block-independent path below.
            if (record.TimelineIndex.HasValue) {
                if (record.ActionIndex.HasValue) {
                    if (record.Ch.HasValue) {
                        MeasurementBlockConvertKey key = new MeasurementBlockConvertKey(record.TimelineIndex.Value, record.ActionIndex.Value, record.Ch.Value);
                        if (funcDic.ContainsKey(key)) {
                            hitFlag = true;
                            // A matched record adds one log entry per delegate, so it can produce
                            // several.
                            foreach (Func<MeasurementRecord, WellNameConvertor.ConvertMode, MeasurementLog> func in funcDic[key]) {
                                MeasurementLog log1 = func(record, wellNameMode);
                                list.Add(log1);
                            }
                        }                        
                    }
                }
            }

            // Unmatched records still produce exactly one entry, built from wellDic without any
            // block.
            if (!hitFlag) {
                MeasurementLog log2 = MeasurementBlockInfo.CreateMeasurementLogNoBlock(wellDic, wellNameMode, record);
                list.Add(log2);
            }
        }

        /// <summary>
        /// クロージングシール測定用ログをセットする
        /// </summary>
        /// <param name="sourceWellPlateList">試料容器の種類リスト</param>
        /// <param name="wellNameMode">ウェル名の記法</param>
        /// <param name="wellDic">ウェル集合メータ.</param>
        /// <param name="record">ログ</param>
        /// <returns>MeasurementLogデータ</returns>
        private MeasurementLog CreateMeasurementLog(List<Tuple<WellPlateProduct, WellPlate>> sourceWellPlateList, WellNameConvertor.ConvertMode wellNameMode, Dictionary<WellKey, Well> wellDic, DispenseRecord record) {
            MeasurementLog ml = new MeasurementLog() {
                Time = record.Time
            };

            string wellName = "";
            // Without both column and row, WellID stays unset and the well name is empty. A
            // position outside the plate makes wellDic[key] throw KeyNotFoundException, which
            // SetMeasurementLog catches, dropping the record.
            if (record.Column.HasValue && record.Row.HasValue) {
                WellKey key = new WellKey(record.Column.Value, record.Row.Value);
                ml.WellID = wellDic[key].ID;
                wellName = WellNameConvertor.ColRowToWellName(record.Column.Value, record.Row.Value, wellNameMode, ".");
                
            }
            // Only the exact value OK counts as a dispense. Any other value is logged as an error,
            // with the raw value as the detail.
            if(record.Value == "OK") {
                ml.Type = LogType.Dispense;
                ml.Message = LogType.Dispense.ToString() + " " + wellName;
                if (record.DispenseVolume.HasValue) {
                    ml.DetailMessage = "DispenseVolume:" + record.DispenseVolume.Value + " [ul]";
                }
            } else {
                ml.Type = LogType.Error;
                ml.Message = LogType.Error.ToString() + " " + wellName;
                ml.DetailMessage = record.Value;
            }

            // Source details are appended only when the index falls inside the list and both the
            // source column and row are present. When DetailMessage was null, the appended text
            // becomes the whole detail.
            if (record.SourcePlateIndex.HasValue ) {
                if (sourceWellPlateList.Count > record.SourcePlateIndex.Value) {
                    if (record.SourceWellColumn.HasValue && record.SourceWellRow.HasValue) {
                        WellPlateProduct product = sourceWellPlateList[record.SourcePlateIndex.Value].Item1;
                        WellPlate name = sourceWellPlateList[record.SourcePlateIndex.Value].Item2;
                        // The source well name uses the source plate's own row count, so its
                        // naming mode can differ from the measured plate's.
                        WellNameConvertor.ConvertMode sourceWellNameMode = WellNameConvertor.GetConvertMode(product.Rows);
                        string wellNameSource = WellNameConvertor.ColRowToWellName(record.SourceWellColumn.Value, record.SourceWellRow.Value, sourceWellNameMode, ".");
                        ml.DetailMessage += " From " + name.Name + " (" + wellNameSource + ")";
                    }
                }
            }

            return ml;
        }
        #endregion

        #region タイムラプス

        /// <summary>
        /// タイムラプスをセットする
        /// </summary>
        /// <param name="blockList">計測設定ブロックのリスト</param>
        /// <param name="writer">保存ライター.保存完了ボタンが押された時に、保存をキャンセルするためのインスタンス</param>
        private void SetTimelaps(List<MeasurementBlockInfo> blockList, MeasurementMetaDataWriter writer) {
            List<Timelaps> timelapsList = new List<Timelaps>();
            foreach (MeasurementBlockInfo info in blockList) {
                // TMax above 1 means more than one time point. Single-time blocks get no timelapse
                // row, and an empty list is still passed to the writer.
                if (info.Block.TMax > 1) {
                    timelapsList.Add(info.GetTimelaps());
                }
            }
            writer.SetTimelapsList(timelapsList);
        }
        #endregion
        /// <summary>
        /// 試料容器種類の設定ファイル出力
        /// </summary>
        /// <param name="path">フォルダパス</param>
        /// <param name="detail">detailファイル</param>
        /// <param name="wellPlateInfo">ウェルプレート情報</param>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <param name="userName">ユーザー名</param>
        private void SaveExperimentInfo(string path, MeasurementDetail detail, WellPlate wellPlateInfo, int col, int row, string userName) {

            // As in GetSampleContainer, only the first sample plate's name is used, here passed on
            // as the custom name.
            MeasurementSamplePlate plateName = detail.MeasurementSamplePlate.FirstOrDefault();
            string customNaem = plateName != null ? plateName.Name : null;

            CV7_8kExperimentInfoConvertor converter = new CV7_8kExperimentInfoConvertor();
            // A null result from the converter means no file is written.
            ExperimentInfo info = converter.Convet(wellPlateInfo, detail.BeginTime, col, row, customNaem);

            if (info != null) {
                MeasurementFolderUtil folderUtil = new MeasurementFolderUtil();
                // SetMeasurement resolves the measurement folder paths, including the
                // ExperimentInfo folder used below.
                folderUtil.SetMeasurement(path, null);

                string fileName = info.FileInformation.Name + ".exi";

                // An existing .exi file with the same name is left untouched.
                if (!File.Exists(Path.Combine(folderUtil.ExperimentInfo, fileName))) {
                    info.Save(Path.Combine(folderUtil.ExperimentInfo, fileName), userName);
                }
            }
        }

        #endregion
    }
}
