/*
 * Turns image descriptions into IMG measurement records and appends them to the
 * MeasurementData.mlf file in the output folder through a FastWriter. Initialize must run first.
 * It builds a tile-index lookup, an action lookup keyed by channel number plus the MIP and Sum
 * flags, and a relative-path function chosen by the output folder type. SetRecordString fills the
 * shared recordBuilder under createRecordLock. The public WriteRecord then writes that text at
 * once, with retries under writeLock, while AddRecordCache collects records for a later batch in
 * WriteRecordCache. Close flushes any cached records before disposing the writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.ImageLib.Images;
using System.Threading;
using ChannelList = Welbetor.LS.ICM.Models.ModelData.Schema.ChannelList;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
    public class MeasurementLogCreator
    {
        /// <summary>
        /// Supplies the output folder type and the directory separator used when formatting
        /// relative paths.
        /// </summary>
        CV8kMetadataCreateParameter parameter;

        MeasurementSetting mes;

        string measurementDataFilePath;

        MeasurementData.FastWriter writer;

        /// <summary>
        /// Set by CreateTileIndex; when false, records carry no tile attributes and areaIndexDic is
        /// empty.
        /// </summary>
        bool isWritePartialTileIndex;

        /// <summary>
        /// Maps (well number, 1-based area index, running field count within the well) to the
        /// field's 1-based (X tile, Y tile) position.
        /// </summary>
        Dictionary<Tuple<int, int, int>, Tuple<int, int>> areaIndexDic;

        /// <summary>
        /// Maps (channel number, MIP flag, Sum flag) to the action data used for that channel's
        /// records.
        /// </summary>
        Dictionary<Tuple<int, bool, bool>, ActionInfo> actionInfoDic;

        Func<ImageDescription, string> getFileNameRelativePathFunc;

        /// <summary>
        /// Reused for every record, so it may only be read or written while createRecordLock is
        /// held.
        /// </summary>
        StringBuilder recordBuilder = new StringBuilder();

        /// <summary>
        /// Holds finished record strings until WriteRecordCache, ClearRecordCache or Close runs.
        /// </summary>
        List<string> recordCache = new List<string>();

        /// <summary>
        /// Guards recordBuilder and recordCache.
        /// </summary>
        object createRecordLock = new object();

        /// <summary>
        /// Serialises file writes in the private WriteRecord so retries from different threads do
        /// not interleave.
        /// </summary>
        object writeLock = new object();

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="outputFolder">リザルトフォルダのルートパス。</param>
        public void Initialize(string outputFolder, CV8kMetadataCreateParameter parameter, MeasurementProtocol protocol, MeasurementSetting mes)
        {
            this.parameter = parameter;
            this.mes = mes;
            // CreateTileIndex also sets isWritePartialTileIndex through its out parameter, so this
            // call must precede any record building.
            this.areaIndexDic = CreateTileIndex(parameter, protocol, mes, out isWritePartialTileIndex);
            this.actionInfoDic = CreateActionInfo(mes, protocol.ImagingProtocol.ChannelList);
            this.getFileNameRelativePathFunc = GetFileNameRelativePathFunc(parameter);

            this.measurementDataFilePath = Path.Combine(outputFolder, "MeasurementData.mlf");
            // The writer opens here; the write methods reopen it if an earlier failure left it
            // null.
            this.writer = new MeasurementData.FastWriter(this.measurementDataFilePath);
        }

        /// <summary>
        /// Tile Index用辞書作成処理
        /// </summary>
        private Dictionary<Tuple<int, int, int>, Tuple<int, int>> CreateTileIndex(CV8kMetadataCreateParameter parameter, MeasurementProtocol protocol, MeasurementSetting mes, out bool isWritePartialTileIndex)
        {
            var dic = new Dictionary<Tuple<int, int, int>, Tuple<int, int>>();

            // 部分タイル位置取得メソッドを使用しているか確認
            var isPartialTiledPositionTimeline = mes.Timelapse.Timeline
                                                     .Any(item => item.PointSequence.Method == "PartialTiledPosition");

            // 部分タイル位置取得メソッドを使用するか、タイルインデックス出力指定があれば、タイルインデックスを記録する
            isWritePartialTileIndex = isPartialTiledPositionTimeline || parameter.IsAlwaysOutputTileIndex;

            // Tile indexes are computed only for enabled, non-ignored wells, and only when the
            // flag is set.
            if (isWritePartialTileIndex)
            {
                var schemaWells = protocol.ImagingProtocol.Wells;

                //実行される Wellを回す
                foreach (var well in schemaWells.Where(item => !item.IsIgnore && item.IsEnabled))
                {
                    //Well内の Areaを回す
                    var wellAreas = schemaWells.UsesSameSettingParWell ? schemaWells.SameSetting.Areas : well.Areas;
                    // The count runs across all areas of one well and restarts for the next well.
                    // For example, if area 1 has 4 fields, the fields of area 2 are numbered from
                    // 5, matching how SetRecordString looks them up by F.
                    var totalFieldCount = 0;

                    foreach (var area in wellAreas)
                    {
                        // IndexOf gives the zero-based position of the first equal area, so the +1
                        // makes the index 1-based.
                        var areaIndex = wellAreas.IndexOf(area) + 1;

                        //Area内の Fieldをtileのインデックス順に正しく並び変える
                        var xList = area.Fields.Select(item => item.X).Distinct().OrderBy(val => val).ToList();
                        // Y is sorted descending, so the largest Y becomes tile row 1. For fields
                        // at X {0,10} and Y {0,10}, the field at (10,0) gets xIndex 2 and yIndex
                        // 2, because yList is [10,0].
                        var yList = area.Fields.Select(item => item.Y).Distinct().OrderByDescending(val => val).ToList();

                        //Area内の Fieldを回す
                        foreach (var field in area.Fields)
                        {
                            totalFieldCount++;

                            //各 Fieldのタイルインデックスを記録する
                            var xIndex = xList.IndexOf(field.X) + 1; //tileのインデックスは 1オリジンなので+1する
                            var yIndex = yList.IndexOf(field.Y) + 1;

                            // Dictionary.Add throws ArgumentException if the same (well number,
                            // area, count) key is produced twice.
                            dic.Add(new Tuple<int, int, int>(well.Number, areaIndex, totalFieldCount), new Tuple<int, int>(xIndex, yIndex));
                        }
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// アクション操作に関する情報取得処理
        /// </summary>
        private Dictionary<Tuple<int, bool, bool>, ActionInfo> CreateActionInfo(MeasurementSetting mes, ChannelList cqChList)
        {
            var dic = new Dictionary<Tuple<int, bool, bool>, ActionInfo>();
            // Each pair links an imaging channel (Item1, whose Number becomes the key) to a
            // measurement channel (Item2, matched by Ch).
            var chList = MeasurementSettingCreator.CreateMeasurementChPair(cqChList, mes.ChannelList);

            //各 Timelineを回す
            foreach (var timeLine in mes.Timelapse.Timeline)
            {
                // Timeline index is 1-based.
                var timelineIndex = mes.Timelapse.Timeline.IndexOf(timeLine) + 1;

                //Timelineの ActionItemを回す
                foreach (var actionItem in timeLine.ActionList.ActionItem)
                {
                    //ActionItemが IMeasurementsRecordActionを継承したActionならば、撮像結果のmetaDataが取得できる（撮像Actionならば取得できる）
                    if (actionItem is IMeasurementRecordAction)
                    {
                        // The action index counts every item in the timeline's list, including
                        // items that are not record actions, so numbering keeps gaps.
                        var actionIndex = timeLine.ActionList.ActionItem.IndexOf(actionItem) + 1;
                        var action = actionItem as IMeasurementRecordAction;
                        var actionInfo = new ActionInfo
                        {
                            TimelineIndex = timelineIndex,
                            ActionIndex = actionIndex,
                            Action = action.ActionName,
                            ZImageProcessing = action.ZImageProcessing
                        };

                        // Projection actions report Z index 1 and the midpoint of ZTop and ZBottom
                        // as Z. Other actions report the image's own Z index and PositionZ.
                        if (action.IsProjection)
                        {
                            actionInfo.GetZIndex = actionInfo.GetZIndex3D;
                            actionInfo.GetZValue = actionInfo.GetZValue3D;
                        }
                        else
                        {
                            actionInfo.GetZIndex = actionInfo.GetZIndex2D;
                            actionInfo.GetZValue = actionInfo.GetZValue2D;
                        }

                        //各 Chに対して、イメージ情報作成に必要な値を辞書にしまう
                        foreach (var ch in action.Ch)
                        {
                            // Single throws unless exactly one channel pair matches this action
                            // channel.
                            var key = new Tuple<int, bool, bool>(chList.Single(item => item.Item2.Ch == ch).Item1.Number, action.IsMIP, action.IsSum);

                            // The first action seen for a (channel, MIP, Sum) key wins; later
                            // actions with the same key are ignored.
                            if (!dic.ContainsKey(key))
                            {
                                // Each channel gets its own shallow copy so its Ch value can
                                // differ.
                                var value = actionInfo.Clone() as ActionInfo;
                                value.Ch = ch;

                                dic.Add(key, value);
                            }
                        }
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// FileNameRelativePathをパースする関数取得処理
        ///   "\..\Image"が存在するフォルダは"\..\Image"以下
        ///   "\..\Projection"が存在するフォルダは"\..\Projection"以下
        ///   それ以外は"\"以下をRelativePath起点とする
        /// </summary>
        private Func<ImageDescription, string> GetFileNameRelativePathFunc(CV8kMetadataCreateParameter parameter)
        {
            // Measurement and any unlisted folder type keep the path exactly as the description
            // gives it.
            switch (parameter.OutputFolderType)
            {
                case OutputFolderType.Image:
                    return GetFileNameRelativePathToImage;
                case OutputFolderType.Projection:
                    return GetFileNameRelativePathToProjection;
                case OutputFolderType.Measurement:
                default:
                    return GetFileNameRelativePathToMeasurementFolder;
            }
        }

        public void WriteRecord(ImageDescription description)
        {
            string writeRecord;

            // The record is built and copied to a string inside the lock, so another thread cannot
            // overwrite the shared builder before the text is taken.
            lock (createRecordLock)
            {
                if (!SetRecordString(description))
                {
                    // Descriptions with no matching action are skipped silently.
                    return;
                }

                writeRecord = recordBuilder.ToString();
            }

            // Writing happens outside createRecordLock, so other threads can keep building records
            // while retries sleep.
            if (!WriteRecord(writeRecord, out Exception error))
            {
                // Only the exception from the last failed attempt is rethrown.
                throw error;
            }
        }

        /// <summary>
        /// Makes up to maxRetry attempts and sleeps retryWait ms after each failure. With the
        /// defaults, five failures cost about 500 ms of sleep before returning false.
        /// </summary>
        private bool WriteRecord(string record, out Exception error, int maxRetry = 5, int retryWait = 100)
        {
            var retryCount = 0;
            var isSuccess = false;

            lock (writeLock)
            {
                do
                {
                    try
                    {
                        error = null;
                        // Recreates the writer after a failed attempt set it to null.
                        if (this.writer == null)
                        {
                            this.writer = new MeasurementData.FastWriter(this.measurementDataFilePath);
                        }

                        // Each attempt seeks to the tail, writes the record and then writes the
                        // closing root, so the root close follows the newest record after every
                        // write.
                        this.writer.SeekToTail();
                        this.writer.WriteLine(record);
                        this.writer.WriteCloseRoot();
                        isSuccess = true;
                    }
                    catch (Exception e)
                    {
                        // Close also flushes any cached records before disposing, so a failure
                        // here can write pending cache entries.
                        this.Close();
                        this.writer = null;
                        Thread.Sleep(retryWait);
                        retryCount++;
                        error = e;
                    }
                } while (!isSuccess && retryCount < maxRetry);
            }

            return isSuccess;
        }

        /// <summary>
        /// 画像情報キャッシュ
        /// </summary>
        /// <param name="description"></param>
        public void AddRecordCache(ImageDescription description)
        {
            lock (createRecordLock)
            {
                // Records with no matching action are not cached.
                if (SetRecordString(description))
                {
                    // ToString copies the builder's text, so the cached string is not changed when
                    // the builder is reused.
                    recordCache.Add(recordBuilder.ToString());
                }
            }
        }

        /// <summary>
        /// 画像キャッシュしたものを書き込む。
        /// </summary>
        public void WriteRecordCache()
        {
            try
            {
                if (this.writer == null)
                {
                    this.writer = new MeasurementData.FastWriter(this.measurementDataFilePath);
                }

                this.writer.SeekToTail();

                // Only the cache access is locked, so AddRecordCache calls wait while the batch is
                // written.
                lock (createRecordLock)
                {
                    foreach (var record in recordCache)
                    {
                        this.writer.WriteLine(record);
                    }
                    recordCache.Clear();
                }

                // The closing root is written once per batch rather than once per record.
                this.writer.WriteCloseRoot();
            }
            catch (Exception e)
            {
                // On failure, the cached records are discarded rather than retried, and the writer
                // is reset before rethrowing.
                ClearRecordCache();
                this.Close();
                this.writer = null;
                throw e;
            }
        }

        public void ClearRecordCache()
        {
            lock (createRecordLock)
            {
                this.recordCache.Clear();
            }
        }

        public void Close()
        {
            if (this.writer != null)
            {
                // Pending records are written before disposal. If the writer is already null,
                // cached records stay in the list.
                if (this.recordCache.Count > 0)
                {
                    WriteRecordCache();
                }
                this.writer.Dispose();
                this.writer = null;
            }
        }

        /// <summary>
        /// 画像情報出力
        /// </summary>
        /// <param name="description">対象の画像情報</param>
        private bool SetRecordString(ImageDescription description)
        {
            // This key has the same shape as the keys built in CreateActionInfo, so the
            // description's channel number and flags select the action.
            var key = new Tuple<int, bool, bool>(description.ChannelNumber, description.Mip, description.Sum);
            if (!actionInfoDic.TryGetValue(key, out ActionInfo info))
            {
                return false;
            }

            //MeasurementData.mlfの記載文字列作成
            recordBuilder.Clear();
            recordBuilder.Append("<bts:MeasurementRecord ");
            recordBuilder.Append("bts:Type=\"IMG\" ");
            // The timestamp includes milliseconds and the UTC offset.
            recordBuilder.Append("bts:Time=\"" + description.TimeStamp.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") + "\" ");
            recordBuilder.Append(string.Format("bts:Column=\"{0}\" ", description.ColumnIndex));
            recordBuilder.Append(string.Format("bts:Row=\"{0}\" ", description.RowIndex));
            recordBuilder.Append(string.Format("bts:TimePoint=\"{0}\" ", description.T));
            recordBuilder.Append(string.Format("bts:FieldIndex=\"{0}\" ", description.F));

            // F is used as the well-wide running field count that CreateTileIndex stored.
            var areaIndexKey = new Tuple<int, int, int>(description.WellNumber, description.A, description.F);
            if (isWritePartialTileIndex && areaIndexDic.ContainsKey(areaIndexKey))
            {
                var xyIndex = areaIndexDic[areaIndexKey];

                // PartialTileIndex takes the area number A.
                recordBuilder.Append(string.Format("bts:PartialTileIndex=\"{0}\" ", description.A));
                recordBuilder.Append(string.Format("bts:TileXIndex=\"{0}\" ", xyIndex.Item1));
                recordBuilder.Append(string.Format("bts:TileYIndex=\"{0}\" ", xyIndex.Item2));
            }

            // These delegates were chosen in CreateActionInfo by projection, so they give either
            // the image's Z values or fixed projection values.
            recordBuilder.Append(string.Format("bts:ZIndex=\"{0}\" ", info.GetZIndex(description)));
            recordBuilder.Append(string.Format("bts:TimelineIndex=\"{0}\" ", info.TimelineIndex));
            recordBuilder.Append(string.Format("bts:ActionIndex=\"{0}\" ", info.ActionIndex));
            recordBuilder.Append("bts:Action=\"" + info.Action + "\" ");
            recordBuilder.Append(string.Format("bts:X=\"{0}\" ", description.CenterPositionX));
            recordBuilder.Append(string.Format("bts:Y=\"{0}\" ", description.CenterPositionY));
            recordBuilder.Append(string.Format("bts:Z=\"{0}\" ", info.GetZValue(description)));
            // ZTop and ZBottom are written only when the action has a Z image processing value.
            if (info.ZImageProcessing != null)
            {
                recordBuilder.Append("bts:ZImageProcessing=\"" + info.ZImageProcessing + "\" ");
                recordBuilder.Append(string.Format("bts:ZTop=\"{0}\" ", description.ZTop));
                recordBuilder.Append(string.Format("bts:ZBottom=\"{0}\" ", description.ZBottom));
            }
            recordBuilder.Append(string.Format("bts:Ch=\"{0}\">", info.Ch));
            // A null relative path produces an empty element body.
            recordBuilder.Append(GetFileNameRelativePath(description) ?? "");
            recordBuilder.Append("</bts:MeasurementRecord>");

            return true;
        }

        /// <summary>
        /// 各ファイル相対パス取得処理
        /// </summary>
        private string GetFileNameRelativePath(ImageDescription description)
        {
            // The function chosen in Initialize trims the path first; the separator is then
            // swapped for the one set in the parameter.
            var path = this.getFileNameRelativePathFunc(description);

            //パス区切り文字の変換（outの\⇔外部入力の/）
            return path.Replace(Path.DirectorySeparatorChar, parameter.DirectorySeparator);
        }

        /// <summary>
        /// 各ファイル相対パス取得メソッド(measurementフォルダ内をRelativePathルートしたいとき)
        /// </summary>
        private string GetFileNameRelativePathToMeasurementFolder(ImageDescription description)
        {
            return description.FileNameRelativePath;
        }

        /// <summary>
        /// 各ファイル相対パス取得メソッド(Imageフォルダ内をRelativePathルートにしたいとき)
        /// </summary>
        private string GetFileNameRelativePathToImage(ImageDescription description)
        {
            // Drops the leading "Image" folder and its separator, 6 characters. "Image\F1.tif"
            // becomes "F1.tif". A path shorter than 6 characters makes Substring throw.
            var parentLength = "Image".Length + 1; // Imageの後にセパレータがつく

            return description.FileNameRelativePath.Substring(parentLength, description.FileNameRelativePath.Length - parentLength);
        }

        /// <summary>
        /// 各ファイル相対パス取得メソッド(Projectionフォルダ内をRelativePathルートにしたいとき)
        /// </summary>
        private string GetFileNameRelativePathToProjection(ImageDescription description)
        {
            // Drops "Projection" plus its separator, 11 characters, in the same way as
            // GetFileNameRelativePathToImage.
            var parentLength = "Projection".Length + 1; // Projectionの後にセパレータがつく

            return description.FileNameRelativePath.Substring(parentLength, description.FileNameRelativePath.Length - parentLength);
        }

        /// <summary>
        /// Holds one record action's timeline data and the Z functions it uses; CreateActionInfo
        /// clones it once for each channel.
        /// </summary>
        private class ActionInfo : ICloneable
        {
            public int TimelineIndex { get; set; }

            public int ActionIndex { get; set; }

            public string Action { get; set; }

            /// <summary>
            /// Projectionに関する処理方法
            /// </summary>
            public string ZImageProcessing { get; set; }

            public int Ch { get; set; }

            public Func<ImageDescription, int> GetZIndex { get; set; }

            public Func<ImageDescription, double> GetZValue { get; set; }

            public int GetZIndex2D(ImageDescription description)
            {
                return description.Z;
            }

            public int GetZIndex3D(ImageDescription description)
            {
                // Projected images are always reported as Z index 1.
                return 1;
            }

            public double GetZValue2D(ImageDescription description)
            {
                return (double)description.PositionZ;
            }

            public double GetZValue3D(ImageDescription description)
            {
                var chNum = 2;

                // Averages ZTop and ZBottom, with chNum as the divisor of 2. ZTop 10 and ZBottom 4
                // give 7.
                return (double)((decimal?)(description.ZTop + description.ZBottom) / chNum);
            }

            public object Clone()
            {
                // MemberwiseClone is shallow, so the copy's Z delegates still point to methods of
                // the original instance.
                return MemberwiseClone();
            }
        }
    }
}
