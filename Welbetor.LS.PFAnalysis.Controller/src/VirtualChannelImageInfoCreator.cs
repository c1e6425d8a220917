/*
 * Gathers the image records for every channel of a channel setting at one column, row, field, time
 * and Z position, and returns them in a dictionary keyed by image ID. GetImageDic processes
 * channels in parallel, each through CreateVirtualChannel. That method hands ExMeasurementBlock
 * inputs to the tile creator and all others to CreateVirtualChannel_Main. Main resolves the
 * reference metadata channel and either loads plain images or builds a Z projection, taken from a
 * stored projection file or from raw Z slices. Failures are reported through the OccurredLog
 * callback rather than thrown, and a raised stop flag makes the whole call dispose what it
 * gathered and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// MetaData 情報から全チャンネル分のイメージ情報を作成するクラス
    /// </summary>
    public class VirtualChannelImageInfoCreator : IDisposable
    {
        /// <summary>
        /// Built in the constructor with a reference back to this instance, and used only when the
        /// block is an ExMeasurementBlock.
        /// </summary>
        TileImageInfoCreator tileImageCreator;
           
        /// <summary>
        /// 画像化処理の実行中を表すフラグ
        /// </summary>
        bool isRunning = false;
        /// <summary>
        /// 中断を表すフラグ
        /// </summary>
        bool isStop = false;

        /// <summary>
        /// 画像 I/O をロックする際のオブジェクト
        /// </summary>
        object imageIOLockObj = new object();

        /// <summary>
        /// 実行中フラグ用ロックオブジェクト
        /// </summary>
        object isRunningLockObj = new object();

        /// <summary>
        /// 中断フラグ用ロックオブジェクト
        /// </summary>
        object stopLockObj = new object();

        /// <summary>
        /// TileParameter のキーです。
        /// </summary>
        int tileParameterKey = 1;

        public VirtualChannelImageInfoCreator()
        {
            tileImageCreator = new TileImageInfoCreator(this);
        }

        /// <summary>
        /// Key handed to the tile creator on every ExMeasurementBlock call; it starts at 1 and
        /// plain blocks ignore it.
        /// </summary>
        public int TileParameterKey
        {
            get { return tileParameterKey; }
            set { tileParameterKey = value; }
        }

        /// <summary>
        /// 画像化処理の実行中を表すフラグ
        /// </summary>
        internal bool IsRunning
        {
            // The property takes the lock on every read and write, but GetImageDic reads and
            // writes the backing field directly.
            get { lock (isRunningLockObj) { return isRunning; } }
            set { lock (isRunningLockObj) { isRunning = value; } }
        }

        /// <summary>
        /// 画像化処理の中断を表すフラグ
        /// </summary>
        internal bool IsStop
        {
            // Setting this lets GetImageDic skip channels not yet started and discard the whole
            // result once the parallel loop ends.
            get { lock (stopLockObj) { return isStop; } }
            set { lock (stopLockObj) { isStop = value; } }
        }

        /// <summary>
        /// ログ発行時に呼ばれるコールバックメソッド
        /// </summary>
       System.Action<object, ILogObject> occurredLog = (sender, obj) =>
       {
       };

        /// <summary>
        /// ログ発行時に呼ばれるコールバックメソッド
        /// </summary>
        public System.Action<object, ILogObject> OccurredLog
        {
            // The field starts as an empty lambda, so logging does nothing until a caller assigns
            // a handler.
            get { return occurredLog; }
            set { occurredLog = value; }
        }

        /// <summary>
        /// チャンネルのイメージインフォを作成する
        /// </summary>
        /// <param name="col">列位置</param>
        /// <param name="row">行位置</param>
        /// <param name="field">フィールド </param>
        /// <param name="time">時間位置</param>
        /// <param name="z">Ｚ位置</param>
        /// <returns></returns>
        public Dictionary<int,ImageInfo> GetImageDic(MeasurementBlock block, ChannelSetting chSetting, int col, int row, int field, int time, int z, int? outputImageSize = null, bool resetROI = false)
        {
            // Raised for the duration of the call and cleared just before returning, including
            // when the result is discarded after a stop.
            this.isRunning = true;
            Dictionary<int, ImageInfo> imageDic = new Dictionary<int,ImageInfo>();

            // Guards imageDic and the per-channel exception logging, because Dictionary is not
            // thread-safe and channels run concurrently.
            object lockObj = new object();
            // Iteration order across channels is not fixed, so insertion order in imageDic can
            // differ from the order of chSetting.
            Parallel.For(0, chSetting.Count, (i) =>
            {
                // Only iterations that begin after the stop flag is raised are skipped; channels
                // already running finish or end in StopException.
                if (this.isStop)
                {
                    return;
                }
                try
                {
                    List<Exception> exceptionList;
                    Channel ch = chSetting[i];
                    // A null list means the reference channel was not found or the projection
                    // combination is not handled, and the channel then adds nothing.
                    List<ImageInfo> list = CreateVirtualChannel(block, chSetting, ch, col, row, field, time, z, resetROI, out exceptionList);

                    lock (lockObj)
                    {
                        if (list != null)
                        {
                            foreach (ImageInfo info in list)
                            {
                                // A duplicate ID makes Add throw inside the lock; the general
                                // catch logs it as IMAGE_LOAD_ERROR, and images of that list after
                                // the duplicate are not added.
                                imageDic.Add(info.ID, info);
                            }
                        }

                        // Exceptions the loaders collected without throwing are each logged here
                        // as IMAGE_LOAD_ERROR, while the other images of the channel are still
                        // kept.
                        foreach (Exception ex in exceptionList)
                        {
                            ILogObject logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_LOAD_ERROR, ex);
                            this.OccurredLog(this, logObj);
                        }
                    }
                }
                catch (StopException)
                {
                    // 中断例外は特に処理なし
                }
                catch (TileImageCreator.ImageSizeException ex)
                {
                    // The catch handlers call the callback outside lockObj, so a handler may be
                    // called from several threads at once.
                    ILogObject logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_SIZE_ERROR, ex);
                    this.OccurredLog(this, logObj);
                }
                catch (Exception ex)
                {
                    ILogObject logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_LOAD_ERROR, ex);
                    this.OccurredLog(this, logObj);
                }
            });

            // On a stop the caller gets null rather than a partial dictionary, and every image
            // gathered so far is disposed first.
            if (this.isStop)
            {
                foreach (KeyValuePair<int, ImageInfo> kv in imageDic)
                {
                    if (kv.Value != null)
                    {
                        kv.Value.Dispose();
                    }
                }
                imageDic = null;
            }

            this.isRunning = false;
            return imageDic;
        }

        /// <summary>
        /// 指定のチャンネルを画像化します。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="chSetting"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="exceptionList"></param>
        /// <returns></returns>
        private List<ImageInfo> CreateVirtualChannel(MeasurementBlock block, ChannelSetting chSetting, Channel virtualCh, int col, int row, int field, int time, int z, bool resetROI, out List<Exception> exceptionList)
        {
            exceptionList = new List<Exception>();

            // Plain blocks go straight to the direct loader; extended blocks go through the tile
            // creator with the current tile parameter key.
            if(!(block is ExMeasurementBlock))
            {
                return CreateVirtualChannel_Main(block, virtualCh, col, row, field, time, z, resetROI, ref exceptionList);
            }

            return tileImageCreator.CreateCorrectionImage(this.tileParameterKey, block as ExMeasurementBlock, chSetting, virtualCh, col, row, field, time, z, ref exceptionList);
        }

        /// <summary>
        /// 指定のチャンネルを画像化する。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="exceptionList"></param>
        internal List<ImageInfo> CreateVirtualChannel_Main(MeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, bool resetROI, ref List<Exception> exceptionList)
        {
            // Convenience overload with no ROI offset, i.e. 0 on both axes.
            return CreateVirtualChannel_Main(block, virtualCh, col, row, field, time, z, resetROI, 0, 0, ref exceptionList);
        }

        /// <summary>
        /// 指定のチャンネルを画像化する。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="exceptionList"></param>
        internal List<ImageInfo> CreateVirtualChannel_Main(MeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, double roiOffsetX, double roiOffsetY, ref List<Exception> exceptionList)
        {
            // Convenience overload that never resets the ROI, so any nonzero offset is applied.
            return CreateVirtualChannel_Main(block, virtualCh, col, row, field, time, z, false, roiOffsetX, roiOffsetY, ref exceptionList);
        }

        /// <summary>
        /// 指定のチャンネルを画像化する。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="exceptionList"></param>
        internal List<ImageInfo> CreateVirtualChannel_Main(MeasurementBlock block, Channel virtualCh, int col, int row, int field, int time, int z, bool resetROI, double roiOffsetX, double roiOffsetY, ref List<Exception> exceptionList)
        {
            // The virtual channel refers to a metadata channel by Index; the first match is used.
            Welbetor.LS.PFData.MetaData.Channel ch = block.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();

            if(ch == null)
            {
                return null;
            }

            // Only two cases are handled: no projection on any axis loads images directly, and a Z
            // projection alone builds a projection; any T or F projection falls through to null.
            if(virtualCh.ZProjection == ProjectionType.None && virtualCh.TProjection == ProjectionType.None && virtualCh.FProjection == ProjectionType.None)
            {
                return LoadImage(block, col, row, field, time, z, virtualCh.ReferenceChannel, null, resetROI, roiOffsetX, roiOffsetY, ref exceptionList);
            }
            else if (virtualCh.ZProjection != ProjectionType.None && virtualCh.TProjection == ProjectionType.None && virtualCh.FProjection == ProjectionType.None)
            {
                return CreateVirtualChannelZProjection(block, ch, virtualCh, col, row, field, time, resetROI, roiOffsetX, roiOffsetY, ref exceptionList);
            }

            return null;
        }

        /// <summary>
        /// 指定の画像情報を読み込む
        /// </summary>
        /// <param name="block"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="ch"></param>
        /// <param name="exceptionList"></param>
        private List<ImageInfo> LoadImage(MeasurementBlock block, int col, int row, int? field, int? time, int? z, int ch, string projection, bool resetROI, double roiOffsetX, double roiOffsetY, ref List<Exception> exceptionList)
        {
            // The projection name and the ROI arguments are used only on the plain-block path; the
            // extended block path gets the position and channel alone.
            if(!(block is ExMeasurementBlock))
            {
                return GetImageInfoList(block, col, row, null, field, time, z, ch, projection, resetROI, roiOffsetX, roiOffsetY);
            }
            else
            {
                return (block as ExMeasurementBlock).GetCorrectionImageInfoList(col, row, field, time, z, ch, null);
            }
        }

        /// <summary>
        /// 指定の画像情報を読み込む（Z範囲指定）
        /// </summary>
        /// <param name="block"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="ch"></param>
        /// <param name="exceptionList"></param>
        private List<ImageInfo> LoadImageZRange(MeasurementBlock block, int col, int row, int? field, int? time, int ch, ProjectionType type, AnalysisZStack zStack, IProjectionParameter parameter, bool resetROI, double roiOffsetX, double roiOffsetY, ref List<Exception> exceptionList)
        {
            List<ImageInfo> list;
            // Z is passed as null so every Z slice of the position is fetched before filtering.
            if(!(block is ExMeasurementBlock))
            {
                list = GetImageInfoList(block, col, row, null, field, time, null, ch, null, resetROI, roiOffsetX, roiOffsetY);
            }
            else
            {
                list = (block as ExMeasurementBlock).GetCorrectionImageInfoList(col, row, field, time, null, ch, null);
            }

            // ZStack 範囲から絞り込み
            if(zStack != null && zStack.ZStackTarget == ZStackTargetType.Range)
            {
                // Both ends are inclusive: Min 2 and Max 4 keep slices with ZIndex 2, 3 and 4.
                list = list.Where(info => (zStack.ZStackRange.Min <= info.ZIndex && info.ZIndex <= zStack.ZStackRange.Max)).ToList();
            }

            // DPC の場合は最大 2 画像
            if (type == ProjectionType.DPC && ((parameter as DPCParameter)?.DPCMode ?? DPCModeType.Simple) == DPCModeType.Simple
                    && list.Count > 1)
            {
                // Seeding with two different entries and then scanning the whole list yields the
                // lowest and highest ZIndex; for ZIndex 3, 1, 5 the result is {1, 5}, and if all
                // slices share one ZIndex, list[0] and list[1] are returned.
                ImageInfo min = list[0];
                ImageInfo max = list[1];

                foreach(ImageInfo info in list)
                {
                    if(min.ZIndex > info.ZIndex)
                    {
                        min = info;
                    }
                    if(max.ZIndex < info.ZIndex)
                    {
                        max = info;
                    }
                }

                list = new List<ImageInfo> { min, max };
            }

            return list;
        }

        /// <summary>
        /// 指定の画像情報を取得する。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="area"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="ch"></param>
        /// <param name="projection"></param>
        /// <param name="resetROI"></param>
        /// <returns></returns>
        private List<ImageInfo> GetImageInfoList(MeasurementBlock block, int col, int row, int? area, int? field, int? time, int? z, int ch, string projection, bool resetROI, double roiOffsetX, double roiOffsetY)
        {
            List<ImageInfo> list;
            
            // The returned ImageInfo objects are changed in place by the ROI steps below.
            list = block.GetImageFileList(col, row, area, field, time, z, ch, projection);

            // Reset takes precedence, so offsets are ignored whenever resetROI is true.
            if (resetROI)
            {
                foreach (ImageInfo info in list)
                {
                    info.ResetROI();
                }
            }
            else if (roiOffsetX != 0 || roiOffsetY != 0)
            {
                foreach (ImageInfo info in list)
                {
                    info.OffsetROI(roiOffsetX, roiOffsetY);
                }
            }

            return list;
        }


        /// <summary>
        /// Z軸プロジェクション
        /// </summary>
        /// <param name="block"></param>
        /// <param name="metaCh"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="exceptionList"></param>
        private List<ImageInfo> CreateVirtualChannelZProjection(MeasurementBlock block, Welbetor.LS.PFData.MetaData.Channel metaCh, Channel virtualCh, int col, int row, int field, int time, bool resetROI, double roiOffsetX, double roiOffsetY, ref List<Exception> exceptionList)
        {
            string projectionStr = virtualCh.ZProjection.ToString();
            // The stored projection is matched by the enum name, such as the ZProjection value's
            // ToString; SingleOrDefault throws if two projections share that name.
            Projection projection = metaCh.ProjectionList.Where(item => item.Name == projectionStr).SingleOrDefault();

            List<ImageInfo> list = null;

            if(projection != null)
            {
                // With no Z parameter, or a null one, the stored projection file is preferred.
                bool isPriority = true;
                if (virtualCh.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) && virtualCh.ProjectionParameterDic[ParameterTarget.Z] != null)
                {
                    isPriority = virtualCh.ProjectionParameterDic[ParameterTarget.Z].IsPriorityToFile;
                }
                if (isPriority)
                {
                    // Z is null here because a stored projection is looked up by name rather than
                    // by slice.
                    list = LoadImage(block, col, row, field, time, null, virtualCh.ReferenceChannel, projection.Name, resetROI, roiOffsetX, roiOffsetY, ref exceptionList);
                }
            }

            // 画像生のデータがある場合は自前プロジェクション
            if (metaCh.HasOriginalData && list == null)
            {
                // The parameter may be null here; LoadImageZRange then treats DPC as Simple mode.
                IProjectionParameter parameter = virtualCh.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) ? virtualCh.ProjectionParameterDic[ParameterTarget.Z] : null;
                list = LoadImageZRange(block, col, row, field, time, virtualCh.ReferenceChannel, virtualCh.ZProjection, virtualCh.AnalysisZStack, parameter, resetROI, roiOffsetX, roiOffsetY, ref exceptionList);
            }

            return list;
        }


        /// <summary>
        /// Only the log callback is released, leaving it null; neither the tile creator nor any
        /// image is disposed here.
        /// </summary>
        public void Dispose()
        {
            this.OccurredLog = null;
        }


        /// <summary>
        /// Caught and ignored per channel in GetImageDic, so a stop ends that channel quietly with
        /// no log entry.
        /// </summary>
        internal class StopException : Exception
        {
            public StopException() : base() { }
        }


        /// <summary>
        /// リサイズ値チェック
        /// </summary>
        /// <param name="resizeVal">リサイズ値</param>
        /// <param name="info">イメージ情報</param>
        private delegate void CheckSizeDelegate(ref int resizeVal, ImageInfo info);

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        /// <param name="info">イメージ情報</param>
        /// <param name="list">イメージデータ</param>
        private delegate void LoadImageDelegate(ImageInfo info, ref List<ImageData> list, out Exception exception);
    }
}
