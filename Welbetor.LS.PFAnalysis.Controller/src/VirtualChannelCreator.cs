/*
 * Builds the images of a block's virtual channels at one column, row, field, time and Z, then
 * brings them all to one common pixel size. GetImageDic runs one action per entry of the channel
 * setting on Parallel.For. Each action goes through CreateVirtualChannel, which sends
 * ExMeasurementBlock blocks to TileImageCreator and all other blocks to CreateVirtualChannel_Main,
 * where either a single plane is loaded or a Z projection is built. Every file read goes through
 * loadImageAction, which the constructor sets either to Load, a direct ImageReader.Current read,
 * or to LoadUseBuffer, a read through an ImageBuffer under imageIOLockObj. The isStop flag is
 * checked between steps. When it is set, loaded images are disposed, a StopException unwinds to
 * GetImageDic, and GetImageDic returns null instead of resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using System.Diagnostics;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;
using MetaChannel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 仮想チャネル作成クラス
    /// </summary>
    public class VirtualChannelCreator : IDisposable
    {
        /// <summary>
        /// Held across the whole read and binning in LoadUseBuffer, so only one parallel channel
        /// action at a time uses the ImageBuffer.
        /// </summary>
        object imageIOLockObj = new object();
        /// <summary>
        /// Only the IsRunning property takes this lock; GetImageDic writes the isRunning field
        /// directly.
        /// </summary>
        object isRunningLockObj = new object();
        /// <summary>
        /// Only the IsStop property takes this lock; GetImageDic and LoadImage read the isStop
        /// field directly.
        /// </summary>
        object stopLockObj = new object();

        /// <summary>
        /// Passed to TileImageCreator.CreateCorrectionImage and to the tile lookups in
        /// GetResizeValue, so it selects which tile parameters both the images and the resize
        /// target come from.
        /// </summary>
        int tileParameterKey = 1;

        /// <summary>
        /// Null when the instance reads files directly. In that case loadImageAction is Load and
        /// this field is never dereferenced.
        /// </summary>
        private ImageBuffer imageBuffer;
        /// <summary>
        /// Chosen once by Init and called for every ImageInfo in LoadImage. Its signature is
        /// LoadImageDelegate.
        /// </summary>
        private LoadImageDelegate loadImageAction;

        /// <summary>
        /// Receives this instance when it is created, and handles every block that is an
        /// ExMeasurementBlock.
        /// </summary>
        private TileImageCreator tileImageCreator;

        /// <summary>
        /// True from the start of GetImageDic until it returns normally.
        /// </summary>
        private bool isRunning;
        internal bool IsRunning
        {
            get
            {
                lock (isRunningLockObj)
                {
                    return this.isRunning;
                }
            }
            set
            {
                lock (isRunningLockObj)
                {
                    this.isRunning = value;
                }
            }
        }

        /// <summary>
        /// Once set, channel actions that have not started skip their work, LoadImage stops between
        /// files and throws StopException, and GetImageDic disposes everything and returns null.
        /// Nothing in this class clears it, so later GetImageDic calls also return null until a
        /// caller sets IsStop to false.
        /// </summary>
        private bool isStop;
        internal bool IsStop
        {
            get
            {
                lock (stopLockObj)
                {
                    return isStop;
                }
            }
            set
            {
                lock (stopLockObj)
                {
                    isStop = value;
                }
            }
        }

        /// <summary>
        /// Gets every logged error from GetImageDic as an ILogObject built by AlarmInfoDictionary.
        /// Init installs a do-nothing handler, so callers may leave it unset.
        /// </summary>
        private Action<object, ILogObject> occurredLog;
        public Action<object, ILogObject> OccurredLog
        {
            get { return occurredLog; }
            set { occurredLog = value; }
        }

        /// <summary>
        /// Reads through the shared ImageBuffer.Current.
        /// </summary>
        public VirtualChannelCreator()
        {
            this.Init(ImageBuffer.Current);
        }

        /// <summary>
        /// Passing false makes every read go straight through ImageReader.Current, with no buffer
        /// and no IO lock.
        /// </summary>
        public VirtualChannelCreator(bool useBuffer)
        {
            if (useBuffer)
            {
                this.Init(ImageBuffer.Current);
            }
            else
            {
                this.Init();
            }
        }

        /// <summary>
        /// A null buffer falls back to direct reads, the same as passing useBuffer false.
        /// </summary>
        public VirtualChannelCreator(ImageBuffer imageBuffer)
        {
            if (imageBuffer != null)
            {
                this.Init(imageBuffer);
            }
            else
            {
                this.Init();
            }
        }

        /// <summary>
        /// Sets up direct reading: there is no buffer, and Load is the loader.
        /// </summary>
        private void Init()
        {
            this.occurredLog = (sender, obj) => { };
            this.imageBuffer = null;
            this.loadImageAction = this.Load;
            this.tileImageCreator = new TileImageCreator(this);
        }

        /// <summary>
        /// Sets up buffered reading: LoadUseBuffer is the loader, and it needs imageBuffer to be
        /// non-null.
        /// </summary>
        private void Init(ImageBuffer imageBuffer)
        {
            this.occurredLog = (sender, obj) => { };
            this.imageBuffer = imageBuffer;
            this.loadImageAction = this.LoadUseBuffer;
            this.tileImageCreator = new TileImageCreator(this);
        }

        /// <summary>
        /// Changing this between calls changes both the tile images created and the size they are
        /// resized to in the next GetImageDic.
        /// </summary>
        public int TileParameterKey
        {
            get { return this.tileParameterKey; }
            set { this.tileParameterKey = value; }
        }

        /// <summary>
        /// 列、行、フィールド、Z、T、画像サイズを指定しチャネルの画像（平面画像）を取得します
        /// </summary>
        /// <param name="block">測定ブロック</param>
        /// <param name="chSetting">出力対象のチャネルの設定</param>
        /// <param name="col">列の値</param>
        /// <param name="row">行の値</param>
        /// <param name="field">フィールドの値</param>
        /// <param name="time">Tの値</param>
        /// <param name="z">Z座標の値</param>
        /// <param name="outputImageSize">
        /// 出力画像サイズ。省略時は適正値。1080の時FHDの半分の大きさ960×540。PF3画面1を開いた状態と同じ。
        /// </param>
        /// <param name="resetROI">ROIを既定値に戻す場合はtrue</param>
        /// <returns>仮想画像データが格納されたDictionary</returns>
        public Dictionary<int, ImageData> GetImageDic(MeasurementBlock block, ChannelSetting chSetting, int col, int row, int field, int time, int z, int? outputImageSize = null, bool resetROI = false)
        {
            // Cleared again just before the return below.
            this.isRunning = true;

            // Keys are the virtual channel Number values, not the loop indexes, so the order of
            // chSetting does not decide the keys.
            Dictionary<int, ImageData> dic = new Dictionary<int, ImageData>();

            // マルチスレッド化により順序が不定になるのを回避するためにLock
            object lockObj = new object();

            // Catches every exception, so one failing channel is logged and left out while the
            // other channels still finish.
            Action<int> action = (i) =>
            {
                // A stop requested before this channel starts means nothing is loaded for it.
                if (this.isStop)
                {
                    return;
                }

                try
                {
                    // The channel for index i in 0..Count-1 of the setting.
                    Channel virtualCh = chSetting[i];
                    // 仮想チャネル作成
                    List<Exception> exceptionList;
                    // Read errors that did not abort the channel arrive in exceptionList and are
                    // logged below, not thrown.
                    ImageData image = this.CreateVirtualChannel(
                        block, chSetting, virtualCh, col, row, field, time, z, resetROI, out exceptionList);

                    // Dictionary does not allow concurrent Add, and this lock also stops
                    // OccurredLog from being invoked from two threads at once.
                    lock (lockObj)
                    {
                        if (image != null)
                        {
                            if (image.Data != null)
                            {
                                // If two entries share a Number, Add throws ArgumentException, and
                                // the general catch below logs it as an image load error.
                                dic.Add(virtualCh.Number, image);
                            }
                            // Dataが取得できなかった場合、Metaのみ開放
                            else
                            {
                                // Only the metadata is released here because there is no pixel
                                // data to release.
                                image.Info.Dispose();
                            }

                        }

                        // エラー情報を出力
                        foreach (Exception e in exceptionList)
                        {
                            // Every collected exception is logged under the same IMAGE_LOAD_ERROR
                            // code.
                            ILogObject log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_LOAD_ERROR, e);
                            this.OccurredLog(this, log);
                        }
                    }
                }
                // 強制終了が要求された時の処理
                catch (StopException) { }
                // in Case of Image Size is wrong !
                catch (TileImageCreator.ImageSizeException e)
                {
                    // Size errors raised by TileImageCreator get their own log code. This channel
                    // is then absent from the result.
                    var logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_SIZE_ERROR, e);
                    this.OccurredLog(this, logObj);
                }
                catch (Exception e)
                {
                    // Covers the NotSupportedException thrown for unsupported projection
                    // combinations, as well as any other load failure.
                    ILogObject log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.IMAGE_LOAD_ERROR, e);
                    this.OccurredLog(this, log);
                }
            };

            // 並列処理で実行
            Parallel.For(0, chSetting.Count, i => action(i));

            // 強制終了フラグが立っていた時は生成した実体を破棄してnull、立っていなかった場合はリサイズ
            if (this.isStop)
            {
                // Releases both the metadata and the pixel data of every channel that finished
                // before the stop.
                foreach (var item in dic)
                {
                    if (item.Value.Info != null)
                    {
                        item.Value.Info.Dispose();
                    }
                    if (item.Value.Data != null)
                    {
                        item.Value.Data.Dispose();
                    }
                }
                // Callers must handle a null result when a stop was requested.
                dic = null;
            }
            else
            {
                // Dataの解放はリサイズ時に実施されます
                int[] resizeVal = GetResizeValue(
                    tileParameterKey, block, chSetting, col, row, field, time, z, outputImageSize, resetROI);
                // GetResizeValue takes the largest width and the largest height among this
                // position's images, optionally scaled to outputImageSize. ResizeImage then scales
                // every image in dic to that pair, so all channels come out the same size.
                this.ResizeImage(dic, resizeVal);

                // マトリクスデータのときは画像サイズ変更前にダウンサンプリングを行う
                if (chSetting.FTarget != FTargetEnum.Tile)
                {
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // For Tile targets, the images were already binned when loaded and CheckSize
                    // divided the target by BinningFactor. Other targets are scaled at full size
                    // above and binned here.
                    this.DownsampleImage(dic, chSetting.BinningFactor);
                    stopWatch.Stop();
                }
            }

            // Not reached when an exception escapes Parallel.For.
            this.isRunning = false;

            return dic;
        }

        /// <summary>
        /// 仮想チャネルの画像を生成する
        /// </summary>
        /// <param name="block"></param>
        /// <param name="chSetting"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <param name="resetROI"></param>
        /// <param name="exceptionList"></param>
        /// <returns></returns>
        private ImageData CreateVirtualChannel(
            MeasurementBlock block, ChannelSetting chSetting, Channel virtualCh,
            int col, int row, int field, int time, int z, bool resetROI, out List<Exception> exceptionList)
        {
            // Assigned before either branch so the out list always exists, even when the result is
            // null.
            exceptionList = new List<Exception>();

            // Any block that is not an ExMeasurementBlock takes the plain path with no ROI
            // offsets. Extended blocks go to the tile and correction logic.
            if (!(block is ExMeasurementBlock))
            {
                return this.CreateVirtualChannel_Main(
                    block, virtualCh, col, row, field, time, z, resetROI, chSetting, ref exceptionList);
            }

            return this.tileImageCreator.CreateCorrectionImage(
                 tileParameterKey, block as ExMeasurementBlock, chSetting, virtualCh, col, row, field, time, z, ref exceptionList);
        }

        /// <summary>
        /// 画像の正面投影/断面投影を含むオーバーロードの実装.
        /// </summary>
        /// <param name="block">測定ブロック</param>
        /// <param name="virtualCh">仮想チャネル</param>
        /// <param name="col">X座標</param>
        /// <param name="row">Y座標</param>
        /// <param name="field">フィールド</param>
        /// <param name="time">時間</param>
        /// <param name="z">Z座標</param>
        /// <param name="resetROI">ROIリセットフラグ</param>
        /// <param name="chSetting">チャネル設定</param>
        /// <param name="exceptionList">発生した例外リスト</param>
        /// <returns></returns>
        internal ImageData CreateVirtualChannel_Main(
            MeasurementBlock block, Channel virtualCh,
            int col, int row, int field, int time, int z, bool resetROI,
            ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // Overload with no ROI offset. The offsets only matter when resetROI is false.
            return this.CreateVirtualChannel_Main(
                block, virtualCh,
                col, row, field, time, z, resetROI, 0, 0, chSetting, ref exceptionList);
        }

        /// <summary>
        /// 画像の正面投影/断面投影を含むオーバーロードの実装.
        /// </summary>
        /// <param name="block">測定ブロック</param>
        /// <param name="virtualCh">仮想チャネル</param>
        /// <param name="col">X座標</param>
        /// <param name="row">Y座標</param>
        /// <param name="field">フィールド</param>
        /// <param name="time">時間</param>
        /// <param name="z">Z座標</param>
        /// <param name="roiOffsetX">ROIオフセットX</param>
        /// <param name="roiOffsetY">ROIオフセットY</param>
        /// <param name="chSetting">チャネル設定</param>
        /// <param name="exceptionList">発生した例外リスト</param>
        /// <returns></returns>
        internal ImageData CreateVirtualChannel_Main(
            MeasurementBlock block, Channel virtualCh,
            int col, int row, int field, int time, int z,
            double roiOffsetX, double roiOffsetY,
            ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // Overload that keeps the stored ROI and shifts it by the given offsets.
            return this.CreateVirtualChannel_Main(
                block, virtualCh,
                col, row, field, time, z, false, roiOffsetX, roiOffsetY, chSetting, ref exceptionList);
        }

        /// <summary>
        /// 画像の正面投影/断面投影を含むオーバーロードの実装.
        /// </summary>
        /// <param name="block">測定ブロック</param>
        /// <param name="virtualCh">仮想チャネル</param>
        /// <param name="col">X座標</param>
        /// <param name="row">Y座標</param>
        /// <param name="field">フィールド</param>
        /// <param name="time">時間</param>
        /// <param name="z">Z座標</param>
        /// <param name="resetROI">ROIリセットフラグ</param>
        /// <param name="roiOffsetX">ROIオフセットX</param>
        /// <param name="roiOffsetY">ROIオフセットY</param>
        /// <param name="chSetting">チャネル設定</param>
        /// <param name="exceptionList">発生した例外リスト</param>
        /// <returns></returns>
        internal ImageData CreateVirtualChannel_Main(
            MeasurementBlock block, Channel virtualCh,
            int col, int row, int field, int time, int z, bool resetROI,
            double roiOffsetX, double roiOffsetY,
            ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // Looks up the block's metadata channel whose Index equals the virtual channel's
            // ReferenceChannel. If there is none, the result is null and GetImageDic leaves the
            // channel out without logging anything.
            MetaChannel metaCh = block.ChannelList.Where(item => item.Index == virtualCh.ReferenceChannel).FirstOrDefault();
            if (metaCh == null)
            {
                return null;
            }

            // 平面投影仮想チャネル
            if (virtualCh.ZProjection == ProjectionType.None && virtualCh.TProjection == ProjectionType.None && virtualCh.FProjection == ProjectionType.None)
            {
                // Loads the exact Z plane with no projection name and keeps only the first
                // ImageData of the list.
                var list = this.LoadImage(
                    block, col, row, field, time, z, virtualCh.ReferenceChannel, null, resetROI, roiOffsetX, roiOffsetY, chSetting, ref exceptionList);
                ImageData image = list.Count > 0 ? list.First() : null;
                if (image != null)
                {
                    // The metadata channel's OffsetValue is applied to the loaded pixel data
                    // before the image is returned.
                    ImageProjector.DiffBaseIntensityOffset(image.Data, metaCh.OffsetValue);
                }
                return image;
            }

            // Z正面投影の時の処理
            if (virtualCh.ZProjection != ProjectionType.None &&
                virtualCh.TProjection == ProjectionType.None && virtualCh.FProjection == ProjectionType.None)
            {
                // Only the combination with Z projection alone is built. Any combination that
                // includes T or F projection reaches one of the throws below.
                return this.CreateVirtualChannelZProjection(block, metaCh, virtualCh, col, row, field, time, resetROI, roiOffsetX, roiOffsetY, chSetting, ref exceptionList);
            }

            // Time正面投影の時の処理
            if (virtualCh.ZProjection == ProjectionType.None &&
                virtualCh.TProjection != ProjectionType.None && virtualCh.FProjection == ProjectionType.None)
            {
                // These NotSupportedExceptions are not StopException, so GetImageDic logs them as
                // image load errors.
                throw new NotSupportedException();
            }

            // Field正面投影の時の処理
            if (virtualCh.ZProjection == ProjectionType.None &&
                virtualCh.TProjection == ProjectionType.None && virtualCh.FProjection != ProjectionType.None)
            {
                throw new NotSupportedException();
            }

            // Z断面投影の時の処理
            if (virtualCh.ZProjection != ProjectionType.None &&
                virtualCh.TProjection != ProjectionType.None &&
                virtualCh.FProjection == ProjectionType.None)
            {
                throw new NotSupportedException();
            }

            // Z断面投影の時の処理
            if (virtualCh.ZProjection != ProjectionType.None &&
                virtualCh.TProjection == ProjectionType.None &&
                virtualCh.FProjection != ProjectionType.None)
            {
                throw new NotSupportedException();
            }

            // T断面投影の時の処理
            if (virtualCh.ZProjection == ProjectionType.None &&
                virtualCh.TProjection != ProjectionType.None)
            {
                throw new NotSupportedException();
            }

            // Reached when all three projections are set.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Imageクラスを取得する
        /// </summary>
        /// <param name="block">ブロックIDの値</param>
        /// <param name="col">Col 列の値</param>
        /// <param name="row">Row 行の値</param>
        /// <param name="field">Field フィールドの値</param>
        /// <param name="time">Time Tの値</param>
        /// <param name="z">Z Z座標の値</param>
        /// <param name="ch">Channel Ch番目のチャネル</param>
        /// <param name="projection">projection 投影方法</param>
        /// <param name="resetROI">ROIを初期化する場合はtrue</param>
        /// <param name="roiOffsetX">ROIオフセットX</param>
        /// <param name="roiOffsetY">ROIオフセットY</param>
        /// <param name="chSetting">チャネル設定</param>
        /// <param name="exceptionList">発生した例外リスト</param>
        /// <returns>Imageの実体</returns>
        private List<ImageData> LoadImage(
            MeasurementBlock block, int col, int row, int? field, int? time, int? z,
            int ch, string projection, bool resetROI,
            double roiOffsetX, double roiOffsetY,
            ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // Extended blocks take the correction image list and ignore resetROI and the ROI
            // offsets. Other blocks go through GetImageInfoList, which applies them.
            List<ImageInfo> imageInfoList = block is ExMeasurementBlock ? (block as ExMeasurementBlock).GetCorrectionImageInfoList(col, row, field, time, z, ch, null) : this.GetImageInfoList(block, col, row, null, field, time, z, ch, projection, resetROI, roiOffsetX, roiOffsetY);
            return this.LoadImage(imageInfoList, chSetting, ref exceptionList);
        }

        /// <summary>
        /// Z範囲指定された画像を取得する
        /// </summary>
        /// <param name="block"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="ch"></param>
        /// <param name="type"></param>
        /// <param name="zStack"></param>
        /// <param name="parameter"></param>
        /// <param name="resetROI"></param>
        /// <param name="roiOffsetX"></param>
        /// <param name="roiOffsetY"></param>
        /// <param name="chSetting"></param>
        /// <param name="exceptionList"></param>
        /// <returns></returns>
        private List<ImageData> LoadImageZRange(
            MeasurementBlock block, int col, int row, int? field, int? time, int ch,
            ProjectionType type, AnalysisZStack zStack, IProjectionParameter parameter,
            bool resetROI, double roiOffsetX, double roiOffsetY, ChannelSetting chSetting,
            ref List<Exception> exceptionList)
        {
            // Passing null for Z asks for every Z plane of the channel, so the stack can be
            // narrowed below.
            List<ImageInfo> imageInfoList = block is ExMeasurementBlock
                                ? (block as ExMeasurementBlock).GetCorrectionImageInfoList(col, row, field, time, null, ch, null)
                                : this.GetImageInfoList(block, col, row, null, field, time, null, ch, null, resetROI, roiOffsetX, roiOffsetY);

            // Keeps only planes whose ZIndex lies in the inclusive range: Min 2 and Max 4 keep
            // ZIndex 2, 3 and 4. With no zStack, or a target other than Range, every plane is
            // kept.
            if (zStack != null && zStack.ZStackTarget == ZStackTargetType.Range)
            {
                imageInfoList =
                    imageInfoList.Where(info => (zStack.ZStackRange.Min <= info.ZIndex && info.ZIndex <= zStack.ZStackRange.Max)).ToList();

            }

            // 2枚以上はロードしないようにしておきます
            if (type == ProjectionType.DPC && (parameter as DPCParameter).DPCMode == DPCModeType.Simple && imageInfoList.Count > 1)
            {
                // Starts from the first two entries and scans for the lowest and highest ZIndex.
                // For ZIndex 3, 1, 5, 2 the result is 1 and 5. If every ZIndex is equal, the first
                // two entries are kept as they are.
                var minInfo = imageInfoList[0];
                var maxInfo = imageInfoList[1];
                foreach (var info in imageInfoList)
                {
                    if (minInfo.ZIndex > info.ZIndex) { minInfo = info; }
                    if (maxInfo.ZIndex < info.ZIndex) { maxInfo = info; }
                }
                // Simple DPC mode therefore loads exactly two planes, the bottom one first.
                imageInfoList = new List<ImageInfo> { minInfo, maxInfo };
            }

            // Only the planes left after filtering are read from disk.
            return this.LoadImage(imageInfoList, chSetting, ref exceptionList);
        }

        /// <summary>
        /// 撮影された順に並び変えたImageInfoのリストを取得する
        /// </summary>
        /// <param name="block">ブロックID</param>
        /// <param name="col">Col 列の値</param>
        /// <param name="row">Row 行の値</param>
        /// <param name="field">Field フィールドの値</param>
        /// <param name="time">Time Tの値</param>
        /// <param name="z">Z Z座標の値</param>
        /// <param name="ch">Channel　Ch番目のチャネル</param>
        /// <param name="projection">projection 投影方法</param>
        /// <param name="resetROI">ROIを初期化する場合はtrue</param>
        /// <param name="roiOffsetX">ROIオフセットX</param>
        /// <param name="roiOffsetY">ROIオフセットY</param>
        /// <returns>ファイル名のリスト</returns>
        private List<ImageInfo> GetImageInfoList(
            MeasurementBlock block, int col, int row, int? area, int? field, int? time, int? z, int ch,
            string projection, bool resetROI, double roiOffsetX, double roiOffsetY)
        {
            // area is passed as null by every caller in this class.
            List<ImageInfo> rtnInfoList = block.GetImageFileList(col, row, area, field, time, z, ch, projection);

            // ROIのリセットが必要だった場合はリセットを行う。ROIを移動してる場合はその分を被せる
            if (resetROI)
            {
                foreach (ImageInfo info in rtnInfoList)
                {
                    // resetROI takes priority: when it is true, the offsets are ignored.
                    info.ResetROI();
                }
            }
            else if (roiOffsetX != 0 || roiOffsetY != 0)
            {
                foreach (ImageInfo info in rtnInfoList)
                {
                    // Both offsets being zero skips this, so the stored ROI is used unchanged.
                    info.OffsetROI(roiOffsetX, roiOffsetY);
                }
            }

            return rtnInfoList;
        }

        /// <summary>
        /// Image構造体のリストを取得する
        /// </summary>
        /// <param name="infoList"></param>
        /// <param name="exceptionList"></param>
        /// <returns></returns>
        private List<ImageData> LoadImage(List<ImageInfo> infoList, ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // A new list per call, so the loaders add to it without needing a lock.
            List<ImageData> rtnList = new List<ImageData>();

            // アクションを実行
            foreach (ImageInfo info in infoList)
            {
                // Checked before each read so that a stop prevents any further file access.
                if (this.isStop) { break; }

                Exception exception;
                // Load or LoadUseBuffer, depending on the constructor. Either one appends one
                // ImageData per info.
                this.loadImageAction(info, ref rtnList, chSetting, out exception);
                // A failed read only records its exception. The loop goes on to the next file.
                if (exception != null) { exceptionList.Add(exception); }

                // Checked again after the read so that a stop during a slow read ends the loop at
                // once.
                if (this.isStop) { break; }
            }

            // 強制終了時は生成した実体を開放して例外
            if (this.isStop)
            {
                // Disposes every info in the input list, including those not yet read, together
                // with the pixel data already loaded, before signalling the stop.
                infoList.ForEach(item => item.Dispose());
                rtnList.ForEach(item => item.Data.Dispose());
                // Unwinds through CreateVirtualChannel to the empty StopException catch in
                // GetImageDic.
                throw new StopException();
            }

            return rtnList;
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="info"></param>
        /// <param name="list"></param>
        /// <param name="chSetting"></param>
        /// <param name="exception"></param>
        private void Load(ImageInfo info, ref List<ImageData> list, ChannelSetting chSetting, out Exception exception)
        {
            IImage imitateImage;

            IImage image;

            // Reads a 16-bit Y image, cropped to the ROI when EnabledROI is true. In that case all
            // four ROI values must be non-null, or Value throws InvalidOperationException.
            image = info.Size.EnabledROI ?
                ImageReader.Current.ReadYImage(info.FullPath, Image.ImageType.U16, out exception, info.Size.EnabledROI, info.Size.ROIX.Value, info.Size.ROIY.Value,
                                                                                                         info.Size.ROIWidth.Value, info.Size.ROIHeight.Value) :
                ImageReader.Current.ReadYImage(info.FullPath, Image.ImageType.U16, out exception, false, 0, 0, 0, 0);

            // Without binning, the stored data is the image as read.
            imitateImage = image;

            if (chSetting.FTarget == FTargetEnum.Tile)
            {
                // For Tile targets, the binned result replaces the stored data through the ref
                // argument.
                ImageScaler.DownSampleImage(image, chSetting.BinningFactor, ref imitateImage);
            }

            // Added even when the read reported an exception. The exception reaches the caller
            // separately through its out parameter.
            list.Add(new ImageData() { Info = info, Data = imitateImage });
        }

        /// <summary>
        /// 読み込み（バッファ使用）
        /// </summary>
        /// <param name="info">イメージ情報</param>
        /// <param name="list">イメージデータを格納するリスト</param>
        /// <param name="chSetting">チャネル設定</param>
        /// <param name="exception">例外オブジェクト</param>
        private void LoadUseBuffer(ImageInfo info, ref List<ImageData> list, ChannelSetting chSetting, out Exception exception)
        {
            IImage imitateImage;

            // Covers both the buffered read and the binning, so concurrent channel actions go
            // through the buffer one at a time.
            lock (this.imageIOLockObj)
            {
                IImage image = info.Size.EnabledROI ?
                                this.imageBuffer.ReadYImage(info.FullPath,
                                                            Image.ImageType.U16, out exception, info.Size.EnabledROI,
                                                            info.Size.ROIX.Value, info.Size.ROIY.Value,
                                                            info.Size.ROIWidth.Value, info.Size.ROIHeight.Value) :
                                this.imageBuffer.ReadYImage(info.FullPath,
                                                            Image.ImageType.U16, out exception, false, 0, 0, 0, 0);

                // Without binning, the stored data is the image as read.
                imitateImage = image;

                if (chSetting.FTarget == FTargetEnum.Tile)
                {
                    // For Tile targets, the binned result replaces the stored data, the same as in
                    // Load.
                    ImageScaler.DownSampleImage(image, chSetting.BinningFactor, ref imitateImage);
                }
            }

            // Done outside the lock because the list belongs to the calling LoadImage only.
            list.Add(new ImageData() { Info = info, Data = imitateImage });
        }

        /// <summary>
        /// 画像をZ正面投影する
        /// </summary>
        /// <param name="block"></param>
        /// <param name="metaCh"></param>
        /// <param name="virtualCh"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="resetROI"></param>
        /// <param name="roiOffsetX"></param>
        /// <param name="roiOffsetY"></param>
        /// <param name="chSetting"></param>
        /// <param name="exceptionList"></param>
        /// <returns></returns>
        private ImageData CreateVirtualChannelZProjection(
            MeasurementBlock block, MetaChannel metaCh, Channel virtualCh,
            int col, int row, int field, int time, bool resetROI, double roiOffsetX, double roiOffsetY,
            ChannelSetting chSetting, ref List<Exception> exceptionList)
        {
            // 投影方法
            var projectionStr = virtualCh.ZProjection.ToString();
            // DBMANAGERから投影方法に対応するプロジェクションを取り出す
            Projection projection = metaCh.ProjectionList.Where(item => item.Name == projectionStr).SingleOrDefault();

            // 投影情報で作成
            ImageData image = null;
            // The projection is found by matching its Name to the ZProjection enum name.
            // SingleOrDefault throws InvalidOperationException if two projections share that name.
            if (projection != null)
            {
                // A projection stored with the file is used when the channel has no Z parameter,
                // that parameter is null, or it sets IsPriorityToFile. Otherwise this step is
                // skipped so the projection can be computed below.
                if (!virtualCh.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) ||
                    virtualCh.ProjectionParameterDic[ParameterTarget.Z] == null ||
                    virtualCh.ProjectionParameterDic[ParameterTarget.Z].IsPriorityToFile)
                {
                    // Z is null, and the projection name selects the stored projected image.
                    var list = this.LoadImage(
                        block, col, row, field, time, null, virtualCh.ReferenceChannel, projection.Name, resetROI, roiOffsetX, roiOffsetY, chSetting, ref exceptionList);
                    image = list.Count > 0 ? list.First() : null;
                    // OPCI and DPC projections do not get the intensity offset.
                    if (image != null &&
                        virtualCh.ZProjection != ProjectionType.OPCI &&
                        virtualCh.ZProjection != ProjectionType.DPC)
                    {
                        ImageProjector.DiffBaseIntensityOffset(image.Data, metaCh.OffsetValue);
                    }
                   
                }
            }

            // 正面投影情報がなかった場合はImageProcessorを利用して作成
            if (metaCh.HasOriginalData && image == null)
            {
                // Without a parameter a channel takes a new DPC channel's defaults; only DPC reads it.
                var parameter = (virtualCh.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) ? virtualCh.ProjectionParameterDic[ParameterTarget.Z] : null) ?? new DPCParameter();

                // Loads the Z planes to project: all planes, the Range subset, or just the bottom
                // and top planes in Simple DPC mode.
                var infoImagesList = 
                        this.LoadImageZRange(
                        block, col, row, field, time, virtualCh.ReferenceChannel, virtualCh.ZProjection, virtualCh.AnalysisZStack, parameter,
                        resetROI, roiOffsetX, roiOffsetY, chSetting, ref exceptionList);

                // With no planes loaded, image stays null and the method returns null.
                if (infoImagesList != null && infoImagesList.Count > 0)
                {

                    // Metadata for the result is a clone of the first loaded plane, so its ROI and
                    // size match the source planes.
                    var pj_info = infoImagesList[0].Info.Clone() as ImageInfo;
                    //-- 投影画像ではZ方向オフセットを利用しない
                    pj_info.ZIndex = 0;
                    // Z and ZIndex are zeroed because the projection stands for the whole stack,
                    // not one plane.
                    pj_info.Z = 0;
                    //-- 仮想画像として利用していることを明示するためにNULLを設定し、それをもとにドロップ処理内部で処理させる
                    pj_info.FullPath = null;

                    try
                    {
                        // Combines all loaded planes into one image using the projection type,
                        // metadata channel, virtual channel and parameter.
                        var pj_image = ImageProjector.Projection(virtualCh.ZProjection, metaCh, virtualCh, parameter, infoImagesList);

                        image = new ImageData() { Info = pj_info, Data = pj_image };

                    }
                     catch (StopException e)
                    {
                        // Passes a stop on to the caller. Other exceptions from the projection
                        // also propagate, after the finally block has run.
                        throw e;
                    }
                    finally
                    {
                        // ロードに利用した情報を開放する
                        foreach (ImageData data in infoImagesList)
                        {
                            // Runs on success and on failure, so the source planes are always
                            // released once the projection step is reached.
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
                }
            }

            // Null when there is neither a stored projection nor original data to compute one
            // from.
            return image;
        }

        /// <summary>
        /// Shared signature of Load and LoadUseBuffer, so LoadImage does not need to know which one
        /// was chosen.
        /// </summary>
        private delegate void LoadImageDelegate(ImageInfo info, ref List<ImageData> list, ChannelSetting chSetting, out Exception exception);

        /// <summary>
        /// 画像サイズ調整を行う
        /// </summary>
        /// <param name="input"></param>
        /// <param name="resizeValue"></param>
        /// <returns></returns>
        private void ResizeImage(Dictionary<int, ImageData> imageDic, int[] resizeValue)
        {
            // Null entries and entries without pixel data are skipped.
            foreach (ImageData data in imageDic.Values)
            {
                if (data != null && data.Data != null)
                {
                    IImage resizeImage = data.Data;
                    // ScaleImage may replace the image object through the ref argument, so the
                    // result is written back to Data.
                    ImageScaler.ScaleImage(ref resizeImage, resizeValue);

                    data.Data = resizeImage;

                    // Metaがある時はリサイズサイズを作成する
                    if (data.Info != null)
                    {
                        // The new size records the actual scaled pixel dimensions with ROI off,
                        // and keeps a copy of the old size as BaseImageSize so the original
                        // geometry is still known.
                        ResizeImageSize size = new ResizeImageSize { EnabledROI = false, PixelWidth = resizeImage.Width, PixelHeight = resizeImage.Height,
                                                                     BaseImageSize = data.Info.Size.Clone() as ImageSize };
                        // Info is replaced by a clone that carries the new size. The old info is
                        // not reused.
                        data.Info = data.Info.Clone(size);
                    }
                }
            }
        }

        /// <summary>
        /// ダウンサンプリング
        /// </summary>
        /// <param name="imageDic"></param>
        /// <param name="binningFactor"></param>
        private void DownsampleImage(Dictionary<int, ImageData> imageDic, int binningFactor)
        {
            int NUMBER = 0;

            foreach (ImageData data in imageDic.Values)
            {
                NUMBER++;
                if (data != null && data.Data != null)
                {
                    IImage src_image = data.Data;
                    IImage new_image = null;
                    // new_image starts null, and DownSampleImage fills it with a separate result
                    // that replaces Data.
                    ImageScaler.DownSampleImage(src_image, binningFactor, ref new_image);

                    data.Data = new_image;
                }
            }
        }

        /// <summary>
        /// 画像サイズ調整用構造体を作成する
        /// 
        /// FTargetがMatrixでない時はチャネルの最大値をBinning係数で除算した値を取得する
        /// </summary>
        /// <param name="tileParamterKey"></param>
        /// <param name="block"></param>
        /// <param name="chSetting"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        static private int[] GetResizeValue(int tileParamterKey, MeasurementBlock block, ChannelSetting chSetting, int col, int row, int field, int time, int z, int? targetSize, bool resetROI)
        {
            int[] rtnArray;

            // Extended blocks take their size from tile or corrected image lists; other blocks
            // take it from the raw file list.
            if (block is ExMeasurementBlock)
            {
                rtnArray = GetResizeValue(
                    block as ExMeasurementBlock, chSetting, tileParamterKey, col, row, field, time, z, resetROI);
            }
            else
            {
                rtnArray = GetResizeValue(
                    block, col, row, field, time, z, chSetting, resetROI);
            }

            // Scales the longer side to targetSize and rounds the other side to keep the aspect
            // ratio. For example, 2048x1536 with target 1080 gives a rate of 0.75 and returns
            // 1080x810, and 1000x1000 goes to the second branch and returns 1080x1080.
            if (targetSize != null)
            {
                if (rtnArray[0] > rtnArray[1])
                {
                    double input_rate = (double)rtnArray[1] / (double)rtnArray[0]; //min/max
                    rtnArray[0] = targetSize.Value;
                    rtnArray[1] = (int)(targetSize.Value * input_rate + 0.5);
                }
                else
                {
                    double input_rate = (double)rtnArray[0] / (double)rtnArray[1];
                    rtnArray[0] = (int)(targetSize.Value * input_rate + 0.5);
                    rtnArray[1] = targetSize.Value;
                }
            }

            return rtnArray;
        }

        /// <summary>
        /// 画像サイズ調整用構造体を作成する
        /// 
        /// FTargetがMatrixでない時はチャネルの最大値をBinning係数で除算した値を取得する
        /// </summary>
        /// <param name="block"></param>
        /// <param name="chSetting"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        static private int[] GetResizeValue(MeasurementBlock block, int col, int row, int field, int time, int z, ChannelSetting chSetting, bool resetROI)
        {
            // Index 0 holds the running maximum width and index 1 the running maximum height. Both
            // stay 0 if no image is found.
            int[] rtnArray = new int[2] { 0, 0 };
            // 3項目目はImageInfoを利用しない
            Action<int[], ImageInfo, ChannelSetting> checkSizeAction;
            // ROIがリセットされるか否か
            if (resetROI)
            {
                // With the ROI reset, the full pixel size is measured, because reading ignores the
                // ROI.
                checkSizeAction = CheckSizeResetROI;
            }
            else
            {
                checkSizeAction = CheckSize;
            }

            // ch null asks for every channel at this Z, so the target fits the largest channel.
            var imageInfoList = block.GetImageFileList(col, row, null, field, time, z, null, null);

            // ZIndex指定がある画像を探す
            foreach (var info in imageInfoList)
            {
                // Width and height are maximised separately, so they may come from different
                // images.
                checkSizeAction(rtnArray, info, chSetting);
            }

            // ZIndex指定がない画像をつかって作成
            if (imageInfoList.Count == 0)
            {
                // Only when nothing matched this Z: asks again without Z, passing the projection
                // name NotSpecified.
                imageInfoList = block.GetImageFileList(col, row, null, field, time, null, null, "NotSpecified");
                foreach (var info in imageInfoList)
                {
                    checkSizeAction(rtnArray, info, chSetting);
                }
            }

            return rtnArray;
        }

        /// <summary>
        /// 画像サイズの調整用Intを作成する
        /// 
        /// FTargetがMatrixでない時はチャネルの最大値をBinning係数で除算した値を取得する
        /// </summary>
        /// <param name="exblock">タイル画像に対して補正データブロック、チャネルの情報</param>
        /// <param name="chSetting">チャネルの設定</param>
        /// <returns></returns>
        private static int[] GetResizeValue(ExMeasurementBlock block, ChannelSetting chSetting, int tileParameterKey, int col, int row, int field, int time, int z, bool resetROI)
        {
            List<ImageInfo> imageInfoList = null;

            //-- タイル画像を対象とする場合
            if (chSetting.FTarget == FTargetEnum.Tile)
            {
                //-- タイル画像の場合は、FでZを指定しない
                if (chSetting.TTarget == TTargetEnum.None)
                {
                    // For Tile targets with no T target, the tile list for the key is taken across
                    // Z and copied into a new List.
                    imageInfoList = new List<ImageInfo>(block.GetTileImageInfoList(
                                                         tileParameterKey, col, row, field, time, null, false));
                }
                else
                {
                    // With a T target set, the correction list keyed by tileParameterKey is used
                    // instead, again without Z.
                    imageInfoList = block.GetCorrectionImageInfoList(col, row, field, time, null, null, tileParameterKey);
                }
            }
            else //-- 補正後画像を対象とする場合
            {
                // For corrected images, the plane at this Z is tried first, and the query is
                // repeated without Z if it finds nothing.
                imageInfoList = block.GetCorrectionImageInfoList(col, row, field, time, z, null, null);

                if (imageInfoList.Count == 0)
                {
                    imageInfoList = block.GetCorrectionImageInfoList(col, row, field, time, null, null, null);
                }
            }

            return GetResizeValue(imageInfoList, resetROI, chSetting);
        }

        private static int[] GetResizeValue(List<ImageInfo> imageList, bool resetROI, ChannelSetting chSetting)
        {
            // Index 0 is the maximum width and index 1 the maximum height. Both stay 0 for an
            // empty list.
            int[] rtnArray = new int[2] { 0, 0 };
            // 3項目目はImageInfoを利用しない
            Action<int[], ImageInfo, ChannelSetting> checkSizeAction;
            // ROIがリセットされるか否か
            if (resetROI)
            {
                checkSizeAction = CheckSizeResetROI;
            }
            else
            {
                checkSizeAction = CheckSize;
            }

            // チャネルをすべて調べる
            foreach (ImageInfo imageInfo in imageList)
            {
                // Each image can only raise the maxima, so the order does not matter.
                checkSizeAction(rtnArray, imageInfo, chSetting);
            }

            return rtnArray;
        }

        /// <summary>
        /// 画像サイズチェック
        /// </summary>
        /// <param name="resizeVal"></param>
        /// <param name="info"></param>
        /// <param name="chSetting"></param>
        private static void CheckSize(int[] resizeVal, ImageInfo info, ChannelSetting chSetting)
        {
            // Uses the info's Width and Height. For Tile targets these are divided by
            // BinningFactor with integer division, so a width of 2049 with factor 2 counts as
            // 1024.
            int resize0 = info.Width;
            int resize1 = info.Height;
            if (chSetting.FTarget == FTargetEnum.Tile)
            {
                resize0 = info.Width / chSetting.BinningFactor;
                resize1 = info.Height / chSetting.BinningFactor;
            }
            // Only grows the stored value, which keeps the largest width seen so far.
            if (resizeVal[0] < resize0)
            {
                resizeVal[0] = resize0;
            }

            if (resizeVal[1] < resize1)
            {
                resizeVal[1] = resize1;
            }
        }

        /// <summary>
        /// ROIをリセットした時の画像サイズチェック
        /// </summary>
        /// <param name="resizeVal"></param>
        /// <param name="info"></param>
        /// <param name="chSetting"></param>
        private static void CheckSizeResetROI(int[] resizeVal, ImageInfo info, ChannelSetting chSetting)
        {
            // Uses the full pixel size from Size and never divides by BinningFactor, even for Tile
            // targets.
            if (resizeVal[0] < info.Size.PixelWidth)
            {
                resizeVal[0] = info.Size.PixelWidth;
            }

            if (resizeVal[1] < info.Size.PixelHeight)
            {
                resizeVal[1] = info.Size.PixelHeight;
            }
        }

        private delegate void CheckSizeDelegate(ref int resizeVal, ImageInfo info);

        /// <summary>
        /// The buffer is disposed only when it is not the shared current buffer, so instances built
        /// on ImageBuffer.Current leave it alive for others.
        /// </summary>
        public void Dispose()
        {
            if (this.imageBuffer != null)
            {
                if (!this.imageBuffer.IsCurrent)
                {
                    this.imageBuffer.Dispose();
                }
            }
            // Clears the loader and the log handler. The tile creator is left as it is.
            this.loadImageAction = null;
            this.OccurredLog = null;
        }

        // 強制終了用Exception
        internal class StopException : Exception
        {
            /// <summary>
            /// Carries no data. It only signals a stop from LoadImage and the projection step up to
            /// GetImageDic.
            /// </summary>
            public StopException() { }
        }
    }
}
