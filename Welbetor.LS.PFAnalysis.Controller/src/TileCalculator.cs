using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Channel = Welbetor.LS.PFData.MetaData.Channel;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// タイル(Image Alignment)算出
    /// Written from its caller (CalculateTileCommand) after BatchDataConvertor, whose start,
    /// progress, stop and exit it shares. For each measurement folder it works out, per block, the
    /// channel to align on and the blank value of every channel (TileParameterCalculator), places
    /// the fields of every area by their stage position, corrects each field against its right and
    /// bottom neighbours (TileCreatorUtil.CalcTileCorrection, from the bottom-right field back to
    /// the top-left), and writes the result to a new additional metadata file (TileParameter,
    /// TileImage, TileImageSize, TileLocation), which TileImageInfoCreator and TileImageCreator read.
    /// </summary>
    public class TileCalculator : IDisposable
    {
        public const string version = "001";
        public const string skip_message = "Skip";

        private BackgroundWorker worker;
        private VirtualChannelCreator imageCreator;
        private bool isRunning;
        private bool isStop;
        // スタートとストップ信号を同期するための仕様
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private object isRunningLockObj = new object();
        private object stopLockObj = new object();
        internal bool IsRunning { get { lock (isRunningLockObj) { return isRunning; } } set { lock (isRunningLockObj) { isRunning = value; } } }
        internal bool IsStop { get { lock (stopLockObj) { return isStop; } } set { lock (stopLockObj) { isStop = value; } } }

        /// <summary>
        /// No-op until Exec supplies a logger, so SendLogAct can always be called.
        /// </summary>
        private Action<object, ILogObject> sendLoggerAct = new Action<object, ILogObject>((obj, log) => { });
        internal Action<object, ILogObject> SendLogAct => sendLoggerAct;

        public TileCalculator(VirtualChannelCreator imageCreator)
        {
            this.imageCreator = imageCreator;
            worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        /// <summary>
        /// A call during a running job requests its stop and waits until that job completes.
        /// </summary>
        public void Exec(string user, List<CalculateTileParameter> paramList, Action<string, int, int, int, int, Exception, bool> progressCallBack, Action<bool, Dictionary<string, List<Exception>>> exitCallBack, Action<object, ILogObject> sendLoggerAct)
        {
            this.sendLoggerAct = sendLoggerAct;

            if (IsRunning)
            {
                IsStop = true;
                // Released by worker_RunWorkerCompleted.
                autoResetEvent.WaitOne();
            }

            IsRunning = true;
            // Clears a signal left by a completion that no Exec waited for; without this the next
            // Exec during a running job would return from WaitOne at once.
            autoResetEvent.Reset();
            IsStop = false;
            imageCreator.IsStop = false;
            var param = new object[] { user, paramList, progressCallBack, exitCallBack };
            // IsRunning is already true here, so Stop takes effect before the worker actually
            // starts.
            ThreadPool.QueueUserWorkItem(context => worker.RunWorkerAsync(param));
        }

        /// <summary>
        /// Only sets the flags; the calculation stops at the next field.
        /// </summary>
        public void Stop()
        {
            // Does nothing when idle, so a later Exec is not stopped before it starts.
            if (!IsRunning) return;
            IsStop = true;
            imageCreator.IsStop = true;
        }

        #region バックグラウンド処理

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var values = e.Argument as object[];
            var user = (string)values[0];
            var paramList = (List<CalculateTileParameter>)values[1];
            var progressCallBack = (Action<string, int, int, int, int, Exception, bool>)values[2];
            var exitCallBack = (Action<bool, Dictionary<string, List<Exception>>>)values[3];
            Tuple<bool, Dictionary<string, List<Exception>>> result;
            try
            {
                result = CalculateTile(user, paramList, progressCallBack);
            }
            catch (Exception ex)
            {
                SendLogAct(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.CALCULATE_TILE_FEATURE_ERROR, ex));
                // An unexpected error ends the job with false and an empty error dictionary.
                result = new Tuple<bool, Dictionary<string, List<Exception>>>(false, new Dictionary<string, List<Exception>>());
            }
            e.Result = new object[] { exitCallBack, result };
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared and signalled before the exit callback, so the callback can call Exec again
            // without blocking.
            IsRunning = false;
            autoResetEvent.Set();

            var obj = e.Result as object[];
            var exitCallBack = (Action<bool, Dictionary<string, List<Exception>>>)obj[0];
            var item = (Tuple<bool, Dictionary<string, List<Exception>>>)obj[1];
            exitCallBack(item.Item1, item.Item2);
        }

        #endregion

        #region タイル算出

        private Tuple<bool, Dictionary<string, List<Exception>>> CalculateTile(string userName, List<CalculateTileParameter> paramList, Action<string, int, int, int, int, Exception, bool> progressCallBack)
        {
            bool res = false;
            var errList = new Dictionary<string, List<Exception>>();
            int jobCount = 1;
            var subProgressCallBack = new Action<string, int, int, Exception, bool>((message, count, maxCount, ex, skipLog) =>
            {
                progressCallBack(message, jobCount, paramList.Count, count, maxCount, ex, skipLog);
            });

            foreach (var param in paramList)
            {
                if (IsStop) break;
                progressCallBack($"Start:{param.Path}.", jobCount, paramList.Count, 0, 1, null, false);
                var item = CalculateTile(userName, param, subProgressCallBack);
                // True if any folder succeeded. A skipped folder also counts as success but leaves
                // a Skip entry in the error list.
                res = res || item.Item1;
                if (item.Item2 != null && 0 < item.Item2.Count)
                {
                    errList.Add(param.Path, item.Item2);
                }
                jobCount++;
            }

            // A stop makes the whole job false, even if some folders were already written.
            if (IsStop)
            {
                res = false;
            }

            return new Tuple<bool, Dictionary<string, List<Exception>>>(res, errList);
        }

        /// <summary>
        /// One measurement folder; a failure or skip is returned in the list instead of thrown.
        /// A folder without metadata is skipped.
        /// </summary>
        private Tuple<bool, List<Exception>> CalculateTile(string userName, CalculateTileParameter param, Action<string, int, int, Exception, bool> progressCallBack)
        {
            // Stays true unless an exception is caught; a stop returns false directly.
            bool res = true;
            var errList = new List<Exception>();
            try
            {
                string metaDataName = MeasurementDataAccesor.GetMetaDataName(param.Path);
                if (metaDataName == null)
                {
                    progressCallBack($"Skip:{param.Path}", 1, 1, null, false);
                    errList.Add(new Exception(skip_message));
                    return new Tuple<bool, List<Exception>>(res, errList);
                }

                using (var metaData = MeasurementDataAccesor.OpenMeasurement(param.Path, metaDataName))
                {
                    var tileParameterDic = TileParameterCalculator.CalcTileParameter(imageCreator, metaData, SendLogAct);
                    // On stop, nothing is written for this folder and the result is false.
                    if (IsStop) return new Tuple<bool, List<Exception>>(false, errList);

                    var tileData = new TileData();
                    int blockCount = 0;
                    foreach (var block in metaData.MeasurementBlockList)
                    {
                        // Reports 0 to n-1 of n, before each block.
                        progressCallBack($"Block:{block.ID}", blockCount++, metaData.MeasurementBlockList.Count, null, true);
                        // A block missing from tileParameterDic throws KeyNotFoundException and
                        // fails the folder.
                        AddBlock(tileData, block, tileParameterDic[block.ID], param.Param.ParameterID);
                        if (IsStop) return new Tuple<bool, List<Exception>>(false, errList);
                    }

                    WriteExMetaData(param.Path, metaDataName, metaData, userName, param.Param.ParameterID, tileParameterDic, tileData);
                    SendLogAct(this, new TraceLog("Calculate tile : " + param.Path));
                }
            }
            catch (Exception ex)
            {
                res = false;
                errList.Add(ex);
            }
            return new Tuple<bool, List<Exception>>(res, errList);
        }

        /// <summary>
        /// 付加情報ファイルに書き出す内容
        /// </summary>
        private class TileData
        {
            public List<ExMeasurementBlock> Blocks = new List<ExMeasurementBlock>();
            public List<TileImageSize> Sizes = new List<TileImageSize>();
            public List<TileImageInfo> Tiles = new List<TileImageInfo>();
            public List<TileLocation> Locations = new List<TileLocation>();
        }

        /// <summary>
        /// ブロックの全ウェル・エリア・タイムポイント・チャンネルのタイル
        /// </summary>
        private void AddBlock(TileData tileData, MeasurementBlock block, TileParameterCalculator.TileInnerParameter tileParameter, int parameterID)
        {
            // Always at least 1, including for an empty well list or wells with AreaCount 0,
            // matching the area loop below.
            int areaMax = block.WellList.Count == 0 ? 1 : block.WellList.Max(item => Math.Max(1, item.AreaCount));
            tileData.Blocks.Add(new ExMeasurementBlock { ID = block.ID, BlockID = block.ID, AMin = 1, AMax = areaMax, ZMin = block.ZMin, ZMax = block.ZMax });

            // Pixel size for the minimum binning. Example: 1.3 with minimum binning 2 gives 0.65,
            // and a channel with binning 2 then uses 1.3.
            double basePixelSize = MeasurementDataAccesor.GetPixelSizePerMicro(block) / MeasurementDataAccesor.GetMinimumBinning(block);
            // Only the first channel setting's reference channel is used.
            int referenceChannel = tileParameter.Ch[0].ReferenceChannel;
            // Single throws if the reference channel is absent or duplicated; the catch in the
            // per-folder CalculateTile records that as this folder's error.
            var referenceCh = block.ChannelList.Single(item => item.Index == referenceChannel);

            foreach (var well in block.WellList)
            {
                for (int area = 1; area <= Math.Max(1, well.AreaCount); area++)
                {
                    for (int time = block.TMin; time <= block.TMax; time++)
                    {
                        if (IsStop) return;

                        // 位置合わせのチャンネルで視野の位置と補正値を求める
                        var referenceImages = block.GetImageFileList(well.Well.Column, well.Well.Row, area, null, time, null, referenceChannel, null);
                        // With no reference image, no tile is made for any channel at this well,
                        // area and time.
                        if (referenceImages.Count == 0) continue;
                        var referenceLayout = TileLayout.Create(referenceImages, basePixelSize * referenceCh.Binning);
                        var corrections = CalcCorrection(block, tileParameter.Ch, well, time, referenceLayout);

                        foreach (var ch in block.ChannelList)
                        {
                            var images = block.GetImageFileList(well.Well.Column, well.Well.Row, area, null, time, null, ch.Index, null);
                            if (images.Count == 0) continue;
                            // Corrections are measured on the reference channel's pixels; this
                            // converts them to this channel's pixels. Example: reference binning
                            // 1, channel binning 2 gives 0.5, so a 10 px offset becomes 5 px.
                            double scale = (double)referenceCh.Binning / ch.Binning;
                            // Every channel uses the reference channel's origin, so all channels'
                            // tiles share one coordinate frame even when a channel lacks some
                            // fields.
                            var layout = TileLayout.Create(images, basePixelSize * ch.Binning, referenceLayout.MinX, referenceLayout.MinY);
                            AddTile(tileData, block, well, area, time, ch, images, layout, corrections, scale, parameterID, tileParameter.DefaltPixelValue[ch.Index]);
                        }
                    }
                }
            }
        }

        private static void AddTile(TileData tileData, MeasurementBlock block, MeasurementWell well, int area, int time, Channel ch,
            List<ImageInfo> images, TileLayout layout, Dictionary<int, Point3D> corrections, double scale, int parameterID, ushort defaultPixelValue)
        {
            // IDs are 1-based and consecutive. A size is added for every tile here, so SizeID
            // always equals the tile ID.
            var size = new TileImageSize { ID = tileData.Sizes.Count + 1, PixelWidth = layout.Width, PixelHeight = layout.Height };
            tileData.Sizes.Add(size);

            var first = images.First();
            var tile = new TileImageInfo
            {
                ID = tileData.Tiles.Count + 1,
                WellID = well.WellID,
                BlockID = block.ID,
                Column = well.Well.Column,
                Row = well.Well.Row,
                AreaIndex = area,
                TimePoint = time,
                Ch = ch.Index,
                X = layout.MinX,
                Y = layout.MinY,
                Time = first.Time,
                TimeSpan = first.TimeSpan,
                SizeID = size.ID,
                ParameterID = parameterID,
                DefaultPixelValue = defaultPixelValue,
            };
            tileData.Tiles.Add(tile);

            foreach (var image in images)
            {
                var location = layout.Locations[image.FieldIndex];
                Point3D correction;
                // A field missing from corrections (absent on the reference channel, or the loop
                // stopped early) keeps the default Point3D of (0, 0, 0).
                corrections.TryGetValue(image.FieldIndex, out correction);
                tileData.Locations.Add(new TileLocation
                {
                    ID = tileData.Locations.Count + 1,
                    TileImageID = tile.ID,
                    IsProjection = image.IsProjection,
                    ProjectionType = image.ProjectionType,
                    ImageKey = image.ID,
                    XLoc = location.Item1,
                    YLoc = location.Item2,
                    ZLoc = image.ZIndex,
                    XOffset = correction.X * scale,
                    YOffset = correction.Y * scale,
                    ZOffset = 0,
                });
            }
        }

        /// <summary>
        /// 視野ごとの補正値: 右下の視野から順に、右と下の隣の視野との重なりの相関に、隣の補正値を足す
        /// (TileCreatorUtil.CalcTileCorrection)。
        /// </summary>
        private Dictionary<int, Point3D> CalcCorrection(MeasurementBlock block, ChannelSetting channelSetting, MeasurementWell well, int time, TileLayout layout)
        {
            var corrections = new Dictionary<int, Point3D>();
            var imageDic = new Dictionary<int, Welbetor.LS.PFAnalysis.Model.ImageData>();
            Func<int?, Welbetor.LS.PFAnalysis.Image.IImage> getImage = field =>
            {
                if (!field.HasValue) return null;
                if (!imageDic.ContainsKey(field.Value))
                {
                    var read = imageCreator.GetImageDic(block, channelSetting, well.Well.Column, well.Well.Row, field.Value, time, 1, null, false);
                    // A field with no readable image is cached as null, so it is not read again,
                    // and its correction becomes zero.
                    imageDic[field.Value] = read == null ? null : read.Values.FirstOrDefault(item => item.Data != null);
                }
                return imageDic[field.Value] == null ? null : imageDic[field.Value].Data;
            };

            try
            {
                foreach (var field in layout.CorrectionOrder)
                {
                    if (IsStop) break;
                    var neighbour = layout.Neighbours[field];
                    // Null when there is no neighbour or its correction is not yet in the
                    // dictionary; CalcTileCorrection then gets no accumulated value for that side.
                    Point3D? right = neighbour.Right.HasValue && corrections.ContainsKey(neighbour.Right.Value) ? corrections[neighbour.Right.Value] : (Point3D?)null;
                    Point3D? bottom = neighbour.Bottom.HasValue && corrections.ContainsKey(neighbour.Bottom.Value) ? corrections[neighbour.Bottom.Value] : (Point3D?)null;
                    var image = getImage(field);
                    if (image == null)
                    {
                        corrections[field] = new Point3D(0, 0, 0);
                        continue;
                    }
                    corrections[field] = TileCreatorUtil.CalcTileCorrection(image,
                        new[] { getImage(neighbour.Right), getImage(neighbour.Bottom) },
                        new[] { neighbour.CropX, neighbour.CropY },
                        new[] { right, bottom });
                }
            }
            finally
            {
                // Runs also on stop or exception, releasing every cached image.
                foreach (var item in imageDic.Values.Where(item => item != null))
                {
                    item.Data?.Dispose();
                    item.Info?.Dispose();
                }
            }
            return corrections;
        }

        private void WriteExMetaData(string path, string metaDataName, MeasurementMetaData metaData, string userName, int parameterID,
            Dictionary<int, TileParameterCalculator.TileInnerParameter> tileParameterDic, TileData tileData)
        {
            string folder = MeasurementFolderUtil.GetExMetadataFolder(path);
            Directory.CreateDirectory(folder);
            // The same time goes into the file name and CreateDate, so they match. A new file is
            // made on each run.
            var now = DateTimeOffset.Now;
            string exPath = Path.Combine(folder, MetaDataManager.CreateExMetaDataFileName(ExDBInfo.Struct_Version, now));

            var tileParameter = new TileParameter { ParameterID = parameterID, ParameterDic = new Dictionary<string, Tuple<Type, object>>() };
            foreach (var item in tileParameterDic)
            {
                tileParameter.ParameterDic.Add("Block" + item.Key + "_ReferenceChannel", Tuple.Create(typeof(int), (object)item.Value.Ch[0].ReferenceChannel));
                tileParameter.ParameterDic.Add("Block" + item.Key + "_ZProjection", Tuple.Create(typeof(string), (object)item.Value.Ch[0].ZProjection.ToString()));
                foreach (var pixel in item.Value.DefaltPixelValue)
                {
                    // Key example: "Block1_DefaultPixelValue_Ch2". Keys come from dictionary keys,
                    // so Add never meets a duplicate.
                    tileParameter.ParameterDic.Add("Block" + item.Key + "_DefaultPixelValue_Ch" + pixel.Key, Tuple.Create(typeof(int), (object)(int)pixel.Value));
                }
            }

            using (var writer = ExMeasurementMetaDataWriter.Create(exPath))
            {
                Check(writer.SetExDBInfo(new ExDBInfo
                {
                    DBVersion = ExDBInfo.Struct_Version,
                    CreateDate = now,
                    CreateUser = userName,
                    TargetMetaDataID = metaData.DBInfo.MetaDataID,
                    TargetMetaData = metaDataName,
                }));
                Check(writer.SetExMeasurementBlockList(tileData.Blocks));
                Check(writer.SetTileParameter(tileParameter));
                Check(writer.SetTileImageSizeList(tileData.Sizes));
                Check(writer.SetTileImageList(tileData.Tiles));
                Check(writer.SetTileLocationList(tileData.Locations));
            }
        }

        private static void Check(Welbetor.LS.Utility.SQLite.ResultObj result)
        {
            if (!result.Result)
            {
                // The first failed write throws and skips the later steps; the folder is then
                // recorded as failed.
                throw result.Exception ?? new Exception("Write additional metadata error.");
            }
        }

        #endregion

        public void Dispose()
        {
            worker.DoWork -= worker_DoWork;
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            worker.Dispose();
            worker = null;
            autoResetEvent.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// エリアの視野の配置: 各視野の左上のピクセル位置(ステージ位置の最小値からの距離 / ピクセルサイズ)、
    /// タイルの大きさ、右と下の隣の視野とその重なりの半分(相関をとる幅)、補正の順(隣の視野が先)。
    /// </summary>
    internal class TileLayout
    {
        internal class Neighbour
        {
            public int? Right;
            public int? Bottom;
            public int CropX;
            public int CropY;
        }

        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Key = FieldIndex, value = (XLoc, YLoc)
        /// </summary>
        public Dictionary<int, Tuple<int, int>> Locations { get; private set; }

        public Dictionary<int, Neighbour> Neighbours { get; private set; }

        public List<int> CorrectionOrder { get; private set; }

        public static TileLayout Create(IEnumerable<ImageInfo> images, double pixelSize)
        {
            var list = images.ToList();
            // Min throws on an empty list; the callers pass only non-empty lists.
            return Create(list, pixelSize, list.Min(item => item.X), list.Min(item => item.Y));
        }

        /// <summary>
        /// The fields' images (one or several per field, one per Z) share the field's stage
        /// position; the first image of a field gives its position and size.
        /// </summary>
        public static TileLayout Create(IEnumerable<ImageInfo> images, double pixelSize, double minX, double minY)
        {
            // The first image of each field gives that field's position and size.
            var fields = images.GroupBy(item => item.FieldIndex).ToDictionary(item => item.Key, item => item.First());
            var layout = new TileLayout { MinX = minX, MinY = minY, Locations = new Dictionary<int, Tuple<int, int>>(), Neighbours = new Dictionary<int, Neighbour>() };

            foreach (var field in fields)
            {
                layout.Locations.Add(field.Key, Tuple.Create(
                    (int)Math.Round((field.Value.X - minX) / pixelSize, MidpointRounding.AwayFromZero),
                    (int)Math.Round((field.Value.Y - minY) / pixelSize, MidpointRounding.AwayFromZero)));
            }
            // Furthest right edge. Example: fields at 0 and 1843, both 2048 wide, give 3891.
            layout.Width = fields.Max(item => layout.Locations[item.Key].Item1 + item.Value.Width);
            layout.Height = fields.Max(item => layout.Locations[item.Key].Item2 + item.Value.Height);

            foreach (var field in fields)
            {
                var loc = layout.Locations[field.Key];
                int width = field.Value.Width;
                int height = field.Value.Height;
                var neighbour = new Neighbour();

                // 右: 同じ行(縦のずれが高さの半分未満)で、右に重なる最も近い視野
                var right = fields.Keys.Where(key => key != field.Key)
                    .Select(key => new { Key = key, Loc = layout.Locations[key] })
                    .Where(item => Math.Abs(item.Loc.Item2 - loc.Item2) < height / 2 && item.Loc.Item1 > loc.Item1 && item.Loc.Item1 < loc.Item1 + width)
                    .OrderBy(item => item.Loc.Item1).FirstOrDefault();
                if (right != null)
                {
                    neighbour.Right = right.Key;
                    // Half the horizontal overlap, rounded down. Example: field at 0, width 2048,
                    // right neighbour at 1843: overlap 205, CropX 102.
                    neighbour.CropX = (loc.Item1 + width - right.Loc.Item1) / 2;
                }

                // 下: 同じ列(横のずれが幅の半分未満)で、下に重なる最も近い視野
                var bottom = fields.Keys.Where(key => key != field.Key)
                    .Select(key => new { Key = key, Loc = layout.Locations[key] })
                    .Where(item => Math.Abs(item.Loc.Item1 - loc.Item1) < width / 2 && item.Loc.Item2 > loc.Item2 && item.Loc.Item2 < loc.Item2 + height)
                    .OrderBy(item => item.Loc.Item2).FirstOrDefault();
                if (bottom != null)
                {
                    neighbour.Bottom = bottom.Key;
                    neighbour.CropY = (loc.Item2 + height - bottom.Loc.Item2) / 2;
                }

                layout.Neighbours.Add(field.Key, neighbour);
            }

            // 右と下の隣が先に来る順 (右下の視野から)
            layout.CorrectionOrder = new List<int>();
            var visited = new HashSet<int>();
            Action<int?> visit = null;
            visit = field =>
            {
                // Post-order: a field is added only after its right and bottom neighbours, so the
                // first fields in CorrectionOrder are those furthest to the bottom right. The
                // visited set keeps a field from being added twice and stops the recursion from
                // looping back to a field it is still inside.
                if (!field.HasValue || !visited.Add(field.Value)) return;
                visit(layout.Neighbours[field.Value].Right);
                visit(layout.Neighbours[field.Value].Bottom);
                layout.CorrectionOrder.Add(field.Value);
            };
            // Starting from every field, top row first, reaches fields that no other field names
            // as a neighbour; fields already reached return at once.
            foreach (var field in layout.Locations.OrderBy(item => item.Value.Item2).ThenBy(item => item.Value.Item1))
            {
                visit(field.Key);
            }
            return layout;
        }
    }
}
