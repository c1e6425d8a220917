/*
 * Builds the list of well and field jobs for one measurement block, sizes the parallel work from
 * estimated image memory, and runs the jobs through an image analyzer. InitItem or InitItemPart
 * must run first: they store the metadata, build the job list, compute time points, Z range,
 * per-well field counts and per-channel unit converters, and create the analyzer with GetImage as
 * its image loader. Exec then splits the jobs into five groups by their place within a well and
 * runs each group in parallel, setting the degree from peak memory use. The stop flag is passed on
 * to the analyzer and the virtual channel creator, and ReleaseObject disposes both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.DBManager;
using DBInfo = Welbetor.LS.PFAnalysis.DBManager.DBInfo;
using Welbetor.LS.PFAnalysis.Common;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

using System.Threading.Tasks;
using System.Threading;


using System.Security.Cryptography;
using System.IO;
using Microsoft.VisualBasic.Devices;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 解析シーケンスを管理するクラスです。
    /// </summary>
    public class AnalysisSequencer
    {
        /// <summary>
        /// Holds the same derived values InitItem computes (jobs, time points, Z range, field
        /// counts, converters), built by the static CreateAnalysisSequencerItem without creating an
        /// analyzer.
        /// </summary>
        internal class AnalysisSequencerItem
        {
            internal List<SequenceKey> JobList;
            internal List<int> TimepointList;
            /// <summary>
            /// Minimum Z, maximum Z and Z step, in that order, as produced by GetZList.
            /// </summary>
            internal Tuple<int,int,int> ZRange;
            /// <summary>
            /// Keyed by well ID; wells of the container that the block does not measure keep 0.
            /// </summary>
            internal Dictionary<int, int> NumFieldsInWell;
            /// <summary>
            /// Keyed by virtual channel Number, as are the entries of SourceImageInfoDic.
            /// </summary>
            internal Dictionary<int, UnitConverter> ChannelUnitConverter;
            internal Dictionary<int, SourceImageInfo> SourceImageInfoDic;
        }

        /// <summary>
        /// Share of available physical memory that may be divided among parallel analyses, used
        /// both in GetProcessorCountInAnalyzer and in the Exec parallelism function; with 0.8 and
        /// 10 GB free, 8 GB is budgeted.
        /// </summary>
        public static double availableMemoryRatio = 0.8;

        /// <summary>
        /// Guards isStop so the flag and the stop handling in SetStopFlag change together.
        /// </summary>
        private object stop_lock_object = new object();

        /// <summary>
        /// Assigned only by the constructor delegate passed into the private InitItem; it is a
        /// PartialImageAnalyzer when InitItemPart is used.
        /// </summary>
        private ImageAnalyzer imageAnalyzer;
        /// <summary>
        /// Source of every image read by GetImage through SetImageList; its stop flag follows
        /// IsStop.
        /// </summary>
        private VirtualChannelCreator imageCreator;

        /// <summary>
        /// Image memory reserved for the analyzer's processors, set by GetProcessorCountInAnalyzer;
        /// Exec subtracts it from current free memory when measuring usage.
        /// </summary>
        private ulong usedMemoryInProcessor;

        /// <summary>
        /// 解析を中断するかどうかを判断するフラグです。
        /// </summary>
        public bool IsStop { get { lock (this.stop_lock_object) { return this.isStop; } } internal set { lock (this.stop_lock_object) { this.isStop = value; this.SetStopFlag(value); } } }
        /// <summary>
        /// The IsStop setter writes this field and then calls SetStopFlag inside the same lock, so
        /// SetStopFlag reads the new value.
        /// </summary>
        private bool isStop;

        /// <summary>
        /// 解析状態を通知するデリゲートです。
        /// </summary>
        public Action<int, int, string> ProgressChange = (count, maxCount, message) => { };

        /// <summary>
        /// 画像に関する情報を画面に通知するデリゲートです。
        /// </summary>
        public Action<object, string, string> InformationMessageEvent = (obj, method, message) => { };

        /// <summary>
        /// 画像に関する情報を画面に通知するデリゲートです。
        /// </summary>
        public Action<object, string, string, int> DetailsInformationMessageEvent = (obj, method, message, progress) => { };

        /// <summary>
        /// 解析のエラーを画面に通知するデリゲートです。
        /// </summary>
        public Action<object, string, string, Exception> ExceptionMessageEvent = (obj, method, message, exception) => { };

        /// <summary>
        /// 解析の中断を画面に通知するデリゲートです。
        /// </summary>
        public Action<object, string, string> AbortedAnalysisEvent = (obj, method, message) => { };

        /// <summary>
        /// 1視野の解析が終了したことを画面に通知するデリゲートです。
        /// </summary>
        public Action<object, EventArgs> OneFieldCompletedEvent = (sender, e) => { };

        /// <summary>
        /// imageAnalyzerから送られたログの出力処理に変更します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        public void OccurredVirtualChannelCreatorLog(object sender, ILogObject log)
        {
            // A HandledException supplies its own information; any other log type is reported by
            // its message.
            if(log!=null)
            {
                // Only a HandledException carries an inner exception to pass on; other logs are
                // reported with a null exception.
                Exception ex = log is HandledException ? (log as HandledException).InnerException : null;
                this.ExceptionMessageEvent(sender, null, (log is HandledException ? (log as HandledException).Information : log.Message)+" (in analyzer)", ex);
            }
        }

        /// <summary>
        /// 使用するジョブの一覧です。
        /// </summary>
        internal List<SequenceKey> JobList
        {
            get
            {
                return this.jobList;
            }
        }
        /// <summary>
        /// One SequenceKey per well and field to analyze, in CreateJob order; ReleaseObject clears
        /// it and sets it to null.
        /// </summary>
        private List<SequenceKey> jobList;

        /// <summary>
        /// 測定メタデータです。
        /// </summary>
        internal MeasurementMetaData MeasurementMetaData
        {
            get
            {
                return this.measurementMetaData;
            }
        }
        private MeasurementMetaData measurementMetaData;

        /// <summary>
        /// 測定拡張メタデータです。
        /// </summary>
        internal ExMeasurementMetaData ExMeasurementMetaData
        {
            get
            {
                return this.exMeasurementMetaData;
            }
        }
        private ExMeasurementMetaData exMeasurementMetaData;

        /// <summary>
        /// 測定ブロックです。
        /// </summary>
        internal MeasurementBlock MeasurementBlock
        {
            get
            {
                return this.measurementBlock;
            }
        }
        private MeasurementBlock measurementBlock;

        /// <summary>
        /// 解析プロトコルです。
        /// </summary>
        internal AnalysisProtocol Protocol
        {
            get
            {
                return this.protocol;
            }
        }
        /// <summary>
        /// Replaced at the end of InitItem by the analyzer's own protocol, so later reads such as
        /// those in GetImage use that instance.
        /// </summary>
        private AnalysisProtocol protocol;

        /// <summary>
        /// 特徴量DBです。
        /// </summary>
        internal FeatureDB FeatureDB
        {
            get
            {
                return this.featureDB;
            }
        }
        private FeatureDB featureDB;

        /// <summary>
        /// 内部オブジェクトを初期化します。
        /// </summary>
        /// <param name="metaData">ブロックに対する測定メタデータです。</param>
        /// <param name="exMetaData">ブロックに対する拡張測定メタデータです。</param>
        /// <param name="block">ブロックです。</param>
        /// <param name="protocol">解析プロトコルです。</param>
        /// <param name="pythonSetting">Python環境の設定です。</param>
        /// <param name="fdbSet">特徴量DBと解析結果と試薬名の入ったDBを格納したタプルオブジェクト。オブジェクト数が3以外の時は、自動でNewされる。</param>
        /// <param name="rdb">領域情報の入ったDB。もしnullなら、内部でnewされる。</param>
        /// <param name="simpleAnalysis">簡易解析かどうか</param>
        public void InitItem(
            MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block,
            AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting,
            Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet,
            RegionDB rdb, bool simpleAnalysis= false)
        {
            // Creates the plain analyzer; the private InitItem calls this once its parameter
            // object is complete.
            Action<ImageAnalyzer.Param> constructor = param =>
            {
                this.imageAnalyzer = new ImageAnalyzer(param);
            };

            this.InitItem(metaData, exMetaData, block, protocol, pythonSetting, deepLearningEngineSetting, fdbSet, rdb, simpleAnalysis, constructor);
        }

        /// <summary>
        /// 内部オブジェクトを初期化します。
        /// </summary>
        /// <param name="metaData">ブロックに対する測定メタデータです。</param>
        /// <param name="exMetaData">ブロックに対する拡張測定メタデータです。</param>
        /// <param name="block">ブロックです。</param>
        /// <param name="protocol">解析プロトコルです。</param>
        /// <param name="pythonSetting">Python環境の設定です。</param>
        /// <param name="fdbSet">特徴量DBと解析結果と試薬名の入ったDBを格納したタプルオブジェクト。オブジェクト数が3以外の時は、自動でNewされる。</param>
        /// <param name="rdb">領域情報の入ったDB。もしnullなら、内部でnewされる。</param>
        /// <param name="simpleAnalysis">簡易解析かどうか</param>
        /// <param name="constructor">細かい初期化と、解析オブジェクトを初期化する処理。</param>
        private void InitItem(
            MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block,
            AnalysisProtocol protocol, PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting,
            Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet,
            RegionDB rdb, bool simpleAnalysis, Action<ImageAnalyzer.Param> constructor)
        {
            // Only the first tracking setting is read; it is null when the list is empty.
            ObjectTrackingSetting osetting = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.FirstOrDefault();

            // The image buffer is used for simple analysis and when the regions are found once for
            // the whole time series (TimeInSameRegion), which reads every time point twice.
            bool isUseSourceOfVirtualChannelCreator = simpleAnalysis ||(osetting!=null? osetting.TTarget == TimeAnalysisType.TimeInSameRegion: false);// simpleAnalysisの時も、Fullの時も非効率的と感情してソース画像は保持しない。

            // Created first because it reports through OccurredVirtualChannelCreatorLog, which is
            // attached on the next line.
            this.imageCreator = new VirtualChannelCreator(isUseSourceOfVirtualChannelCreator);
            this.imageCreator.OccurredLog = this.OccurredVirtualChannelCreatorLog;

            AnalysisRangeSetting rangeSetting = protocol.AnalysisRangeSetting;
            ChannelSetting virSetting = protocol.ChannelSetting;
            List<Welbetor.LS.PFData.MetaData.Channel> metaChList = block.ChannelList;

            this.measurementMetaData = metaData;
            this.exMeasurementMetaData = exMetaData;
            this.featureDB = fdbSet.Item1;
            this.protocol = protocol;
            this.measurementBlock = block;

            // The job order decides how Exec groups jobs, because jobs of one well are
            // consecutive.
            this.jobList = CreateJob(block, rangeSetting);

            // Only time points within the block's TMin to TMax are kept.
            List<int> times = protocol.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(measurementBlock.TMin, measurementBlock.TMax).ToList();

            int zStep;
            // Min and Max need a non-empty list; GetZList returns an empty list when a set Z range
            // lies wholly outside the block.
            List<int> zList = GetZList(measurementBlock, protocol.AnalysisRangeSetting.AnalysisZStack, protocol.ChannelSetting.ZTarget, out zStep);
            Tuple<int, int, int> zRange = new Tuple<int, int, int>(zList.Min(), zList.Max(), zStep);
            Dictionary<int, int> numFieldsInWell = new Dictionary<int, int>();
            // Every well of the container starts at 0, so the analyzer gets an entry even for
            // wells this block does not measure.
            foreach (Well well in metaData.SampleContainer.WellList)
            {
                numFieldsInWell.Add(well.ID, 0);
            }

            foreach (MeasurementWell well in block.WellList)
            {
                int fieldCount = GetFieldList(well, rangeSetting.AnalysisFields).Count();
                // The indexer is used rather than Add, so a block well already listed is
                // overwritten with its analyzed field count.
                numFieldsInWell[well.Well.ID] = fieldCount;
            }

            // Each converter's Z range is the channel's physical Z step times zStep.
            Dictionary<int, UnitConverter> unitConv = CreateUnitConverter(virSetting, metaChList, metaData.SampleContainer, zStep);
            Dictionary<int, SourceImageInfo> sourceImageInfoDic = CreateSourceImageInfoDic(virSetting, metaChList);

            ImageAnalyzer.Param param;
            // Also sets usedMemoryInProcessor as a side effect, which Exec needs later.
            int processorCount = GetProcessorCountInAnalyzer(this.measurementMetaData, this.protocol, zList.Count, times.Count);
            // GetImage is passed as the loader, so the analyzer reads its images through
            // imageCreator and the projection code here.
            param = new ImageAnalyzer.Param
            {
                protocol = protocol,
                pythonSetting = pythonSetting,
                deepLearningEngineSetting = deepLearningEngineSetting,

                fdbSet = fdbSet,
                imageLoader = this.GetImage,
                rdb = rdb,

                channelUnitConverter = unitConv,
                sourceImageInfoDic = sourceImageInfoDic,

                timepointList = times,
                zRange = zRange,

                numFieldsInWell = numFieldsInWell,

                numJobs = this.jobList.Count,
                processorCount = processorCount,
                simpleAnalysis = simpleAnalysis,
            };

            // The delegate must assign imageAnalyzer; the event wiring below dereferences it.
            constructor(param);
            // Delegates are immutable, so the analyzer gets the handlers current at this moment;
            // if a public event field is replaced afterwards, the analyzer keeps the old handler
            // and ReleaseObject's removal no longer matches it.
            this.imageAnalyzer.InformationMessageEvent += this.InformationMessageEvent;
            this.imageAnalyzer.DetailsInformationMessageEvent += this.DetailsInformationMessageEvent;
            this.imageAnalyzer.ExceptionMessageEvent += this.ExceptionMessageEvent;
            this.imageAnalyzer.AbortedAnalysisEvent += this.AbortedAnalysisEvent;
            this.imageAnalyzer.OneFieldCompletedEvent += this.OneFieldCompletedEvent;

            this.protocol = this.imageAnalyzer.AnalysisProtocol;
        }

        /// <summary>
        /// Computes the same values as InitItem from the range and channel settings alone, with no
        /// analyzer and no memory estimate.
        /// </summary>
        internal static AnalysisSequencerItem CreateAnalysisSequencerItem(AnalysisRangeSetting analysisRangeSetting, ChannelSetting channelSetting, MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMeataData)
        {
            AnalysisSequencerItem item = new AnalysisSequencerItem();
            item.JobList = AnalysisSequencer.CreateJob(block, analysisRangeSetting);
            item.TimepointList = analysisRangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax).ToList();

            int zstep;
            List<int> zlist = GetZList(block, analysisRangeSetting.AnalysisZStack, channelSetting.ZTarget, out zstep);
            item.ZRange = new Tuple<int, int, int>(zlist.Min(), zlist.Max(), zstep);

            Dictionary<int, int> numFieldsInWell = new Dictionary<int, int>();
            foreach (Well well in metaData.SampleContainer.WellList)
            {
                numFieldsInWell.Add(well.ID, 0);
            }

            foreach (MeasurementWell well in block.WellList)
            {
                int fieldCount = GetFieldList(well, analysisRangeSetting.AnalysisFields).Count();
                numFieldsInWell[well.Well.ID] = fieldCount;
            }
            item.NumFieldsInWell = numFieldsInWell;

            item.ChannelUnitConverter = AnalysisSequencer.CreateUnitConverter(channelSetting, block.ChannelList, metaData.SampleContainer, zstep);
            item.SourceImageInfoDic = AnalysisSequencer.CreateSourceImageInfoDic(channelSetting, block.ChannelList);

            return item;
        }

        /// <summary>
        /// Builds one converter per virtual channel from the block channel it references, keyed by
        /// the virtual channel Number; Add throws if two virtual channels share a Number.
        /// </summary>
        internal static Dictionary<int, UnitConverter> CreateUnitConverter(
            ChannelSetting virChList, List<Welbetor.LS.PFData.MetaData.Channel> metaChList, SampleContainer container, int analysisZStep)
        {
            Dictionary<int, UnitConverter> UnitConverters = new Dictionary<int, UnitConverter>();
            List<Tuple<Welbetor.LS.PFAnalysis.Model.Channel, Welbetor.LS.PFData.MetaData.Channel>> channelReferenceList = new List<Tuple<Welbetor.LS.PFAnalysis.Model.Channel, Welbetor.LS.PFData.MetaData.Channel>>();
            for (int i = 0; i < virChList.Count; i++)
            {
                Welbetor.LS.PFAnalysis.Model.Channel virCh = virChList[i];
                // FirstOrDefault gives null when no block channel has the referenced index, and
                // the initializer below reads that channel's lens and camera.
                Welbetor.LS.PFData.MetaData.Channel metaCh = metaChList.Where(item => item.Index == virCh.ReferenceChannel).FirstOrDefault();
                channelReferenceList.Add(new Tuple<Welbetor.LS.PFAnalysis.Model.Channel, Welbetor.LS.PFData.MetaData.Channel>(virCh, metaCh));
            }

            // The smallest binning among the block channels is applied to both axes of every
            // converter, whatever each channel's own binning is.
            int binning = MeasurementDataAccesor.GetMinimumBinning(metaChList);
            foreach (Tuple<Welbetor.LS.PFAnalysis.Model.Channel, Welbetor.LS.PFData.MetaData.Channel> channelReference in channelReferenceList)
            {
                Welbetor.LS.PFAnalysis.Model.Channel vc = channelReference.Item1;
                Welbetor.LS.PFData.MetaData.Channel mc = channelReference.Item2;
                var unitConv = new UnitConverter
                {
                    LensMagnification = mc.ObjectiveLens.Magnification,
                    LensMagnificationCoefficient = mc.ObjectiveLens.MagnificationRatio,
                    LensImmersionRefractiveIndex = mc.ObjectiveLens.ImmersionRefractiveIndex,

                    HorizontalBinning = (double)binning,
                    HorizontalCellSize = mc.Camera.CameraPixelSizeX,

                    VerticalBinning = (double)binning,
                    VerticalCellSize = mc.Camera.CameraPixelSizeY,

                    ZRange = mc.ZStep * analysisZStep,
                    MediumRefractiveIndex = container.MediumRefractiveIndex,

                    BinningFactor = virChList.BinningFactor,
                };
                UnitConverters.Add(vc.Number, unitConv);
            }

            return UnitConverters;
        }

        /// <summary>
        /// Gives every virtual channel an entry with a base intensity offset of 0, keyed by channel
        /// Number.
        /// </summary>
        internal static Dictionary<int, SourceImageInfo> CreateSourceImageInfoDic(ChannelSetting virChList, List<Welbetor.LS.PFData.MetaData.Channel> metaChList)
        {
            Dictionary<int, SourceImageInfo> pairs = new Dictionary<int, SourceImageInfo>();
            for (int i = 0; i < virChList.Count; i++)
            {
                Welbetor.LS.PFAnalysis.Model.Channel virCh = virChList[i];
                Welbetor.LS.PFData.MetaData.Channel metaCh = metaChList.Where(item => item.Index == virCh.ReferenceChannel).FirstOrDefault();
                var info = new SourceImageInfo
                {
                    BaseIntensityImageOffset = 0,
                };

                pairs.Add(virCh.Number, info);
            }

            return pairs;
        }

        /// <summary>
        /// Walks the analysis wells in their set order, matches each to a measured well by row and
        /// column, and adds one key per kept field; wells not measured in the block or not marked
        /// for analysis yield no jobs.
        /// </summary>
        internal static List<SequenceKey> CreateJob(MeasurementBlock block, AnalysisRangeSetting rangeSetting)
        {
            List<SequenceKey> list = new List<SequenceKey>();

            foreach (AnalysisWell well in rangeSetting.AnalysisWells)
            {
                if (well.IsAnalysis)
                {
                    MeasurementWell measureWell = block.WellList.Where(item => item.Well.Column == well.Column && item.Well.Row == well.Row).FirstOrDefault();
                    if (measureWell != null)
                    {
                        foreach (int field in GetFieldList(measureWell, rangeSetting.AnalysisFields))
                        {
                            // Every key of one well holds the same Well instance, which Exec's
                            // reference comparison relies on.
                            SequenceKey key = new SequenceKey
                            {
                                Well = measureWell.Well,
                                Filed = field,
                            };
                            list.Add(key);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Field numbers are 1-based; unless all fields are the target, a field is dropped if it is in the shared
        /// ignore list or in this well's own ignore list.
        /// </summary>
        internal static IEnumerable<int> GetFieldList(MeasurementWell well, AnalysisFields setting)
        {
            if (setting.FieldTarget == FieldTargetType.All)
            {
                for (int i = 1; i <= well.FieldCount; i++)
                {
                    yield return i;
                }
            }
            else
            {
                HashSet<int> wellIgnore = new HashSet<int>();
                // The setting enumerates ignore entries; only those matching this well's row and
                // column are collected.
                foreach (IgnoreField field in setting.Where(item => item.Column == well.Well.Column && item.Row == well.Well.Row))
                {
                    wellIgnore.Add(field.Number);
                }

                for (int i = 1; i <= well.FieldCount; i++)
                {
                    // A null shared list means no field is ignored for all wells.
                    if (setting.SameIgnoreFields == null || !setting.SameIgnoreFields.Contains(i))
                    {
                        if (!wellIgnore.Contains(i))
                        {
                            yield return i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Z positions to analyze and their step through step. For example, block Z 1
        /// to 10 with a set range of 3 to 12 and step 2 gives min 3, max 10 and the list 3, 5, 7,
        /// 9.
        /// </summary>
        public static List<int> GetZList(MeasurementBlock block, AnalysisZStack setting, ZTargetEnum target, out int step)
        {
            // Z解析無しなら、固定でＺ＝１にする。
            if (target == ZTargetEnum.TwoD)
            {
                step = 1;
                return new List<int> { 1 };
            }

            // Z解析ありで、ALLでないときは、範囲による指定の場合があるので、取得する。
            int? min = null, max = null;
            step = 1;
            if (setting.ZStackTarget == ZStackTargetType.All)
            {
                min = block.ZMin;
                max = block.ZMax;
            }
            else
            {
                // If the set range lies wholly above or below the block, min or max stays null and
                // the list comes back empty.
                if (setting.ZStackRange.Min <= block.ZMax)
                {
                    min = block.ZMin > setting.ZStackRange.Min ? block.ZMin : setting.ZStackRange.Min;
                }
                if (setting.ZStackRange.Max >= block.ZMin)
                {
                    max = block.ZMax < setting.ZStackRange.Max ? block.ZMax : setting.ZStackRange.Max;
                }
                step = setting.Step;
            }

            List<int> zlist = new List<int>();
            if (min != null && max != null)
            {
                for (int i = min.Value; i <= max.Value; i += step)
                {
                    zlist.Add(i);
                }
            }
            return zlist;
        }

        /// <summary>
        /// Estimates the memory one field needs and divides free memory by it. For example, a 2048
        /// by 2048 image is 16 MiB; one non-learning method at zCount 1 needs 3 images plus 1 per
        /// method, so 64 MiB; 8 GiB free times 0.8 gives about 102, capped at the smaller of the
        /// core count and tCount, so 8 cores and 5 time points give 5.
        /// </summary>
        private int GetProcessorCountInAnalyzer(MeasurementMetaData metaData, AnalysisProtocol protocol, int zCount, int tCount)
        {
            // 解析時に使われるメモリを見積もる

            // Imageが１つのメモリを算出する
            int sizeInOneCh = GetImageSize(protocol.ChannelSetting);

            // Imageの同時保持数を算出し、最大サイズのメモリを算出する
            int maxImageCount = GetMaximumImageCount(protocol.ImagingAnalysisProtocol, zCount);

            // 同時並列解析数を算出する。
            // ＴＴＡＲＧＥＴがSingle、かつ、ＺＴＡＲＧＥＴがベストフォーカス以外の場合は、ＭＡＸフィールド数、それ以外は１とする。
            int processorCount;
            // 解析メソッド数をカウントする
            int methodCount = 0;
            // Counts every imaging method across all detection settings, since each needs one
            // image per Z plane.
            foreach(ObjectDetectSetting setting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                methodCount += setting.ImagingAlgorithm.Count;
            }
            // 必要メモリを見積もる。
            // タスクを作成する際の、画像の取得、O.D、O.T、E.F.を実行する時のメモリを見積もる
            ulong needMemory = ((ulong)sizeInOneCh * (ulong)maxImageCount) + ((ulong)sizeInOneCh * (ulong)zCount * (ulong)methodCount);

            // With no tracking setting the type is null, which leads to a single processor.
            ObjectTrackingSetting trackingSetting = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.FirstOrDefault();
            TimeAnalysisType? tType = trackingSetting != null ? trackingSetting.TTarget : (TimeAnalysisType?)null;
            ZTargetEnum zTarget = protocol.ChannelSetting.ZTarget;
            if (tType == TimeAnalysisType.TimeIndependent &&
                zTarget != ZTargetEnum.ThreeD &&
                Environment.Is64BitOperatingSystem)
            {
                // ビルドをANY CPUにすると、64ビットOSにおいて、Y.I.のLibraryをロードできないため、32ビットなら1を、64ビットならば、
                // 使用可能メモリを見積もって、プロセッサ数を返す。
                ComputerInfo comInfo = new ComputerInfo();
                ulong avaMem = comInfo.AvailablePhysicalMemory;

                // 1以上は保障する
                double processor = (double)(avaMem * availableMemoryRatio) / (double)(needMemory);
                int processors = Environment.ProcessorCount < tCount ? Environment.ProcessorCount : tCount;
                // Clamps the estimate to between 1 and the processors cap, truncating fractions.
                processorCount = processor >= processors ? processors : processor < 1 ? 1 : (int)processor;
            }
            else
            {
                processorCount = 1;
            }
            // Only the image-set term is counted per processor, not the per-method term of
            // needMemory.
            this.usedMemoryInProcessor = (ulong)sizeInOneCh * (ulong)maxImageCount * (ulong)processorCount;// あらかじめ使用されるメモリを算出しておく

            return processorCount;
        }

        /// <summary>
        /// Returns the byte size of the largest single channel image, using the ROI when one is
        /// enabled; a 512 by 512 ROI gives 1,048,576 bytes.
        /// </summary>
        private int GetImageSize(ChannelSetting chSetting)
        {
            int sizeInOneCh = 0;
            foreach (ImageSize imgSize in MeasurementDataAccesor.GetImageSizeDic(
                chSetting, this.MeasurementMetaData, this.ExMeasurementMetaData).Values)
            {
                int size = imgSize.EnabledROI
                    ? imgSize.ROIWidth.Value * imgSize.ROIHeight.Value
                    : imgSize.PixelWidth * imgSize.PixelHeight;

                if (sizeInOneCh < size)
                {
                    sizeInOneCh = size;
                }
            }

            return sizeInOneCh * 4;// 32ビット形式でメモリを占有する
        }

        /// <summary>
        /// Returns the largest image count over all imaging methods: a machine learning method
        /// needs 126 with morphology, plus 12 with intensity, independent of zCount; any other
        /// method needs three per Z plane.
        /// </summary>
        private int GetMaximumImageCount(ImagingAnalysisProtocol protocol, int zCount)
        {
            int maxImageCount = 0;
            foreach (ObjectDetectSetting setting in protocol.ObjectDetectSettingList)
            {
                foreach (ImagingMethod method in setting.ImagingAlgorithm)
                {
                    AnalysisMethodName name = method.MethodName;
                    int imageCount = 0;
                    if (name == AnalysisMethodName.MachineLearning)
                    {
                        MLParameter param = method.MLParameter;
                        if (param.IsMorophology)
                        {
                            imageCount += 36 + 24 + 48 + 18;
                        }
                        if (param.IsIntensity)
                        {
                            imageCount += 12;
                        }
                    }
                    else
                    {
                        imageCount = zCount * 3;
                    }

                    if (maxImageCount < imageCount)
                    {
                        maxImageCount = imageCount;
                    }
                }
            }

            return maxImageCount;
        }

        /// <summary>
        /// 部分解析した結果で内部オブジェクトを初期化します。Feature情報ビューワについては、基本的にNormalANalysisと同じ
        /// </summary>
        /// <param name="metaData">ブロックに対する測定メタデータです。</param>
        /// <param name="exMetaData">ブロックに対する拡張測定メタデータです。</param>
        /// <param name="block">ブロックです。</param>
        /// <param name="protocol">解析プロトコルです。</param>
        /// <param name="pythonSetting">Python環境の設定です。</param>
        /// <param name="fdbSet">特徴量DBと解析結果と試薬名の入ったDBを格納したタプルオブジェクト。オブジェクト数が3以外の時は、自動でNewされる。</param>
        /// <param name="rdb">領域情報の入ったDB。もしnullなら、内部でnewされる。</param>
        /// <param name="simpleAnalysis">簡易解析かどうか</param>
        /// <param name="preAnalysisFolder">1回目の解析フォルダ</param>

        public void InitItemPart(MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block, AnalysisProtocol protocol,
                                 PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting,
                                 Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdbSet, RegionDB rdb, bool simpleAnalysis, string preAnalysisFolder)
        {
            // Opens Feature.fdb from the earlier analysis folder before the partial analyzer is
            // built, and keeps it in oldFeatureDB so ReleaseObject can dispose it.
            Action<ImageAnalyzer.Param> constructor = (ImageAnalyzer.Param param) =>
            {
                this.oldFeatureDB = FeatureDB.Open(Path.Combine(preAnalysisFolder, "Feature.fdb"));
                param.oldFeatureDB = this.oldFeatureDB;
                this.imageAnalyzer = new PartialImageAnalyzer(param);
            };
            this.InitItem(metaData, exMetaData, block, protocol, pythonSetting, deepLearningEngineSetting, fdbSet, rdb, simpleAnalysis, constructor);
        }
        /// <summary>
        /// Set only by InitItemPart, so it stays null after InitItem.
        /// </summary>
        private FeatureDB oldFeatureDB;

        /// <summary>
        /// オブジェクトを解放します。
        /// </summary>
        public void ReleaseObject()
        {
            // Releases the creator first, then detaches the same handler instances InitItem
            // attached before disposing the analyzer.
            if (this.imageCreator != null)
            {
                this.imageCreator.Dispose();
                this.imageCreator = null;
            }

            if (this.imageAnalyzer != null)
            {
                this.imageAnalyzer.InformationMessageEvent -= this.InformationMessageEvent;
                this.imageAnalyzer.DetailsInformationMessageEvent -= this.DetailsInformationMessageEvent;
                this.imageAnalyzer.ExceptionMessageEvent -= this.ExceptionMessageEvent;
                this.imageAnalyzer.AbortedAnalysisEvent -= this.AbortedAnalysisEvent;
                this.imageAnalyzer.OneFieldCompletedEvent -= this.OneFieldCompletedEvent;

                this.imageAnalyzer.Dispose();
                this.imageAnalyzer = null;
            }

            if (this.jobList != null)
            {
                this.jobList.Clear();
                this.jobList = null;
            }

            if (this.oldFeatureDB != null)//★ この if を都度消してはいけない！
            {
                this.oldFeatureDB.Dispose();
            }
        }

        /// <summary>
        /// 内部で保持している測定情報をもとに、解析を行います。
        /// UAの場合は、
        /// 
        /// ALL (他WellのO.T)-|  |-O.D-|  *- NEXT(O.T)
        ///                    |     |     |
        ///     END(O.T)-------|      -O.D-|
        ///                    |     |     |
        /// FIRST(他のWellのO.D)-|      -O.D-|
        ///
        /// という順番で解析します。
        /// 全体の流れは、
        /// １．Well内でのField間のトラッキングで、FieldMaxDistanceを超えている場合の対策。
        /// ２．WellをまたいだField間のトラッキングで、WellToWellDistanceを超えている場合の対策。
        /// ３．WellをまたいだField間のトラッキングで、NextToEndFieldMaxDistanceを超えている場合の対策。
        /// 
        /// </summary>
        public void Exec()
        {
            // Each job goes into exactly one of these groups, by its position in the job list and
            // whether its neighbours belong to the same well.
            List<SequenceKey> left = new List<SequenceKey>();
            List<SequenceKey> end = new List<SequenceKey>();
            List<SequenceKey> next = new List<SequenceKey>();
            List<SequenceKey> mid = new List<SequenceKey>();
            List<SequenceKey> first = new List<SequenceKey>();

            int jobsCount = this.jobList.Count;

            // For example, jobs A1, A2, A3, B1, B2 give first A1, mid A2, left A3, next B1, end
            // B2, so they run as A1, B1, A2, A3, B2. With a single job, index 0 is also the last,
            // so it goes to end.
            for (int i = 0; i < jobsCount; i++)
            {
                if (i == (jobsCount - 1))
                {
                    end.Add(this.jobList[i]);
                }
                else if (i == 0)
                {
                    first.Add(this.jobList[i]);
                }
                else if ((object)this.jobList[i].Well != (object)this.jobList[i + 1].Well)
                {
                    left.Add(this.jobList[i]);
                }
                else if ((object)this.jobList[i].Well != (object)this.jobList[i - 1].Well)
                {
                    next.Add(this.jobList[i]);
                }
                else
                {
                    mid.Add(this.jobList[i]);
                }
            }

            object lockObject = new object();
            ComputerInfo comInfo = new ComputerInfo();
            // Snapshot of free memory before any analysis, used as the baseline for both usage and
            // parallelism.
            ulong avaMem = comInfo.AvailablePhysicalMemory;
            // Starts at 1 so the first parallelism calculation does not divide by zero.
            ulong maxUsedMem = 1;
            // On each detail message, current free memory minus the processors' reserve is
            // compared with the baseline; for example, a baseline of 8 GB, 6 GB now free and a 1
            // GB reserve count as 3 GB used, and the largest value seen is kept.
            Action<object, string, string, int> MaxUsedMemoryCheckEvent = (obj, method, message, progress) =>
            {
                lock (lockObject)
                {
                    ulong curAvaMem = comInfo.AvailablePhysicalMemory - this.usedMemoryInProcessor;
                    ulong curUsedMem = (ulong)((avaMem > curAvaMem) ? avaMem - curAvaMem : 0);
                    if (maxUsedMem < curUsedMem)
                    {
                        maxUsedMem = curUsedMem;
                    }
                }
            };

            // Shared by all parallel bodies; it only grows through Interlocked.Increment.
            int count = 0;
            ParallelOptions options = new ParallelOptions();

            // Subscribes the memory handler on its first call and then replaces itself with a
            // no-op; since ResetEvent also turns into a no-op after its first run, memory is
            // sampled only during the first non-empty group, and later groups use that peak.
            Action SetEvent = null;
            SetEvent = new Action(() =>
            {
                this.imageAnalyzer.DetailsInformationMessageEvent += MaxUsedMemoryCheckEvent;
                SetEvent = new Action(() => { });
            });

            Action ResetEvent = null;
            ResetEvent = new Action(() =>
            {
                this.imageAnalyzer.DetailsInformationMessageEvent -= MaxUsedMemoryCheckEvent;
                ResetEvent = new Action(() => { });
            });
            // Chosen once per Exec; on a 32-bit OS it always returns 1.
            Func<ulong, ulong, int> calculateParallelism = this.SetCalculateParallelism();

            // Runs one group; an empty group or a stop request skips it without touching the
            // memory handler.
            Action<List<SequenceKey>> Exec = list =>
            {
                if (list.Count > 0 && !this.IsStop)
                {
                    try
                    {
                        SetEvent();
                        // In the first group maxUsedMem is still 1, so the result is normally the
                        // core count; later, for example, 8 GiB free and a 2 GiB peak give 0.8
                        // times 8 divided by 2, which is 3.2, so 3.
                        int nowParallelism = calculateParallelism(avaMem, maxUsedMem);
                        options.MaxDegreeOfParallelism = nowParallelism;
                        // Never asks for more deep learning processes than there are jobs; a
                        // parallelism of 8 with 3 jobs gives 3.
                        int analysisImageParallelism = (list.Count > nowParallelism) ? nowParallelism : list.Count;
                        this.imageAnalyzer.RunningDeepLearningProcess(analysisImageParallelism);
                        // Partitioner.Create splits the index range into contiguous chunks, and
                        // each body walks its chunk in order.
                        Parallel.ForEach(Partitioner.Create(0, list.Count), options,
                            (range, loopState) =>
                        {
                            for (int j = range.Item1; j < range.Item2; j++)
                            {
                                // Checked before every job, so once IsStop is set the rest of the
                                // chunk is skipped and no new chunks start.
                                if (this.IsStop)
                                {
                                    loopState.Stop();
                                }
                                else
                                {
                                    // Reports the count of finished jobs before this job runs;
                                    // count is read without synchronization, so the shown value
                                    // may lag.
                                    this.ProgressChange(count, this.jobList.Count, list[j].ToString());

                                    this.imageAnalyzer.AnalysisImageObject(list[j].Well.Row, list[j].Well.Column, list[j].Filed);
                                    // A job that finishes after a stop request is not counted as
                                    // done.
                                    if (!this.IsStop)
                                    {
                                        Interlocked.Increment(ref count);
                                    }
                                }
                            }
                        });
                    }
                    finally
                    {
                        // Runs even when analysis throws, so the memory handler is always
                        // detached.
                        ResetEvent();
                    }
                }                
            };

            this.ProgressChange(0, this.jobList.Count, "Begin Analysis Sequence");
            // This order follows the sequence described in the summary above Exec.
            Exec(first);
            Exec(next);
            Exec(mid);
            Exec(left);
            Exec(end);
            this.ProgressChange(count, this.jobList.Count, "End Analysis Sequence");
        }

        /// <summary>
        /// 開始した解析を中断します。（基本的にNormalに使用する想定です。）
        /// </summary>
        public void Stop()
        {
            // Goes through the IsStop setter, so the analyzer is aborted and the creator's stop
            // flag set, besides ending Exec's loops.
            this.IsStop = true;
        }

        /// <summary>
        /// Returns the function Exec uses for each group: free memory times availableMemoryRatio
        /// divided by peak use, clamped to between 1 and the core count, or always 1 on a 32-bit
        /// OS; each call reports its inputs through InformationMessageEvent.
        /// </summary>
        private Func<ulong, ulong, int> SetCalculateParallelism()
        {
            // 64ビットOSでなければ、
            if (!Environment.Is64BitOperatingSystem)
            {
                return (avaMem, maxUsedMem) =>
                {
                    this.InformationMessageEvent(this, "CalculateParallelism", "Parallelism:" + 1 + ", avaMem:" + avaMem + ", usedMem:"
                        + maxUsedMem + "(" + this.usedMemoryInProcessor + ")");
                    return 1;
                };
            }
            return (avaMem, maxUsedMem) =>
            {
                double processor = (double)(avaMem * availableMemoryRatio) / (double)(maxUsedMem);
                int processors = Environment.ProcessorCount;
                int result = processor >= processors ? processors : processor < 1 ? 1 : (int)processor;
                this.InformationMessageEvent(this, "CalculateParallelism", "Parallelism:" + result + ", avaMem:" + avaMem + ", usedMem:"
                    + maxUsedMem + "(" + this.usedMemoryInProcessor + ")");
                return result;
            };
        }

        /// <summary>
        /// 解析を中断するかどうかの判断するフラグです。
        /// NormalAnalysis用
        /// </summary>
        /// <param name="value">中断させる場合は、trueをセットしてください。</param>
        private void SetStopFlag(bool value)
        {
            // A true value aborts the analyzer and a false value resets its abort flag; the
            // creator takes the value directly.
            if (this.imageAnalyzer != null)
            {
                if (this.isStop)
                {
                    this.imageAnalyzer.Abort();
                }
                else
                {
                    this.imageAnalyzer.ResetAbortFlag();
                }
            }

            if (this.imageCreator != null)
            {
                this.imageCreator.IsStop = value;
            }
        }

        /// <summary>
        /// col, row, field, timeのリストから、画像を取得する。
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="f"></param>
        /// <param name="tList"></param>
        /// <param name="useChSetting"></param>
        /// <param name="zRange"></param>
        /// <param name="zIndex"></param>
        /// <returns></returns>
        private Tuple<bool, NumericImageStack, OneFieldAnalysisParameter> GetImage(
            int col, int row, int f, List<int> tList, ChannelSetting useChSetting, Tuple<int, int, int> zRange, int? zIndex)
        {
            if (tList == null || tList.Count == 0)
            {
                return null;
            }

            Tuple<bool, NumericImageStack, OneFieldAnalysisParameter> ret = GetImage(col, row, f, tList[0], useChSetting, zRange, zIndex);

            if (tList.Count > 1)
            {
                // 投影画像を作成する。
                // 先頭がREADではない可能性があるため、Readを探す。
                int startPos = 1;
                // Each failed single-time load has already released its own images, so replacing
                // ret here leaks nothing.
                while (!ret.Item1)
                {
                    ret = GetImage(col, row, f, tList[startPos++], useChSetting, zRange, zIndex);
                    if (startPos >= tList.Count)
                    {
                        break;
                    }
                }

                // 目的がZMAXの時は、取得対象のＺは、ZMAX, ZMIN, ZStepにできないが、
                // ＵＡのみで、Full ＡかつTTargetで実行する時だけ、ZMAX, ZMIN, ZStepにしている。
                int zmin, zmax, zstep;
                // With a Slice target and a given zIndex only that single plane is stacked,
                // matching how the single-timepoint GetImage loaded it; otherwise the full zRange
                // is walked with its step.
                if (this.protocol.ChannelSetting.ZTarget != ZTargetEnum.Slice || zIndex == null)
                {
                    zmin = zRange.Item1;
                    zmax = zRange.Item2;
                    zstep = zRange.Item3;
                }
                else
                {
                    zmin = zIndex.Value;
                    zmax = zIndex.Value;
                    zstep = 1;
                }

                // Reused as projection inputs: entry 0 holds the running result, entry 1 the new
                // time point's plane.
                List<ImageData> imageDataList = new List<ImageData>(2) { new ImageData(), new ImageData() };
                // Once any plane differs in size, projection stops for good and the whole result
                // is marked as failed.
                bool bContinue = true;
                // 同じサイズで、取得したタイミングで、投影画像を更新する。
                for (int i = startPos; i < tList.Count; i++)
                {
                    Tuple<bool, NumericImageStack, OneFieldAnalysisParameter> tmp
                        = GetImage(col, row, f, tList[i], useChSetting, zRange, zIndex);

                    // Unreadable time points are skipped; their images were released when they
                    // were loaded.
                    if (tmp.Item1)
                    {
                        NumericImageStack originalImage = ret.Item2;
                        NumericImageStack targetImage = tmp.Item2;

                        foreach (int ch in targetImage.Keys)
                        {
                            for (int z = zmin; z <= zmax; z += zstep)
                            {
                                // 画像取得
                                imageDataList[0].Data = originalImage[ch][z];
                                imageDataList[1].Data = targetImage[ch][z];

                                // 同じオブジェクトの場合は、計算しなわない。
                                if (bContinue && imageDataList[0].Data.Width == imageDataList[1].Data.Width && imageDataList[0].Data.Height == imageDataList[1].Data.Height)
                                {
                                    // 投影画像を取得
                                    IImage outImage = MaxImageProjector.Projection(imageDataList, 0);

                                    // 画像解放
                                    originalImage[ch][z].Dispose();
                                    targetImage[ch][z].Dispose();

                                    originalImage[ch][z] = outImage;
                                }
                                else
                                {
                                    bContinue = false;
                                }
                            }
                        }
                    }

                    // On a size mismatch both stacks are released and false is returned with the
                    // released stack, so callers must check Item1 before using Item2.
                    if (!bContinue)
                    {
                        this.ReleaseNumericImageStack(ret.Item2);
                        this.ReleaseNumericImageStack(tmp.Item2);

                        ret = new Tuple<bool, NumericImageStack, OneFieldAnalysisParameter>(false, ret.Item2, tmp.Item3);
                        break;
                    }
                }
            }

            return ret;

        }

        /// <summary>
        /// col, row, field, timeから、画像を取得する。
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="f"></param>
        /// <param name="t"></param>
        /// <param name="useChSetting"></param>
        /// <param name="zRange"></param>
        /// <param name="zIndex"></param>
        /// <returns></returns>
        private Tuple<bool, NumericImageStack, OneFieldAnalysisParameter> GetImage(
            int col, int row, int f, int t, ChannelSetting useChSetting, Tuple<int, int, int> zRange, int? zIndex = null)
        {
            Action<ImageInfo> setParam = null;
            bool bRet = true;
            NumericImageStack list = new NumericImageStack();
            int r = row, c = col, index = -1, iindex = -1, fie = f;
            // A 2D target's parameter uses the first Z of the range, a 3D target's has no Z (its
            // results span the range), and a slice target's takes the given zIndex.
            int? z = this.protocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD ? zRange.Item1 : this.protocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD ? null : zIndex;
            // Well ID and area index stay at -1, and the position stays 0, 0, until an image's
            // info replaces this parameter.
            OneFieldAnalysisParameter param = new OneFieldAnalysisParameter(r, c, index, iindex, fie, z, 0, 0, t, this.imageAnalyzer.InitialDateTimeOffset);
            Func<Dictionary<int, ImageData>, IEnumerable<KeyValuePair<int, ImageData>>> sortImage
                = dic => dic.OrderBy(item => item.Key);

            // 意味あるのかとおもうが...
            setParam = info =>
            {
                int r1 = row, c1 = col, index1 = info.WellID, iindex1 = info.AreaIndex, fie1 = f;
                // Unlike the initial parameter, a 2D target takes zIndex here, which may be null.
                int? z1 = this.protocol.ChannelSetting.ZTarget != ZTargetEnum.ThreeD ? zIndex : null;
                param = new OneFieldAnalysisParameter(r1, c1, index1, iindex1, fie1, z1, info.X, info.Y, t, info.Time.Value);
                // After the first successful dictionary, both delegates become pass-through, so
                // the parameter comes from the info of the lowest-numbered channel of the first
                // plane read.
                setParam = imgInfo => { };
                sortImage = dic => dic;
            };

            // Channelをセットしていないと、長生きしなくなってしまう
            foreach (Welbetor.LS.PFAnalysis.Model.Channel channel in useChSetting)
            {
                ImageStack imgS = new ImageStack();
                list.Add(channel.Number, imgS);
            }

            if (this.protocol.ChannelSetting.ZTarget != ZTargetEnum.Slice || zIndex == null)
            {
                for (int zPos = zRange.Item1; zPos <= zRange.Item2; zPos += zRange.Item3)
                {
                    bRet = this.SetImageList(this.measurementBlock, useChSetting, col, row, f, t, zPos, ref list, ref sortImage, ref setParam);
                    if (!bRet)
                    {
                        break;
                    }
                }
            }
            else
            {
                bRet = this.SetImageList(this.measurementBlock, useChSetting, col, row, f, t, zIndex.Value, ref list, ref sortImage, ref setParam);
            }

            // On failure, images already loaded are disposed, but the stack and parameter are
            // still returned with false.
            if (!bRet)
            {
                this.ReleaseNumericImageStack(list);
            }

            return new Tuple<bool, NumericImageStack, OneFieldAnalysisParameter>(bRet, list, param);
        }

        /// <summary>
        /// Disposes every image but leaves the channel stacks and their entries in place.
        /// </summary>
        private void ReleaseNumericImageStack(NumericImageStack image)
        {
            foreach (ImageStack stack in image.Values)
            {
                foreach (IImage img in stack.Values)
                {
                    img.Dispose();
                }
            }
        }

        /// <summary>
        /// Accepts a plane only when the creator returns exactly the requested channels, each with
        /// data. On success it adds each image to its channel's stack at plane z, passes the info
        /// to setParam and disposes the info, while the image data then belongs to the stack. On
        /// failure it disposes both info and data of every returned entry.
        /// </summary>
        private bool SetImageList(MeasurementBlock meaBlock, ChannelSetting useChSet, int col, int row, int f, int t, int z,
            ref NumericImageStack imageList, ref Func<Dictionary<int, ImageData>, IEnumerable<KeyValuePair<int, ImageData>>> sortImage, ref Action<ImageInfo> setParam)
        {
            Dictionary<int, ImageData> dic = this.imageCreator.GetImageDic(meaBlock, useChSet, col, row, f, t, z);
            if (dic == null)
            {// ダメだった時は、イメージはとってこない
                return false;
            }

            // 必要な分だけ画像がとれているか？
            bool bRet = useChSet.Count == dic.Count;
            foreach (Welbetor.LS.PFAnalysis.Model.Channel channel in useChSet)
            {
                if (!dic.ContainsKey(channel.Number) || dic[channel.Number].Data == null)
                {
                    bRet = false;
                    break;
                }
            }

            // ちゃんと画像が取れている場合は、返却するイメージリストに追加する
            if (bRet)
            {
                foreach (KeyValuePair<int, ImageData> pair in sortImage(dic))
                {
                    imageList[pair.Key].Add(z, pair.Value.Data);
                    setParam(pair.Value.Info);// 情報を保持する
                    pair.Value.Info.Dispose();
                }
            }
            else
            {// 取れていない場合は、画像を解放する
                foreach (ImageData data in dic.Values)
                {
                    if (data.Info != null)
                    {
                        data.Info.Dispose();
                    }
                    if (data.Data != null)
                    {
                        data.Data.Dispose();
                    }
                }
            }

            return bRet;
        }
    }
}
