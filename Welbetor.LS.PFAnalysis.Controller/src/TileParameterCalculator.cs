/*
 * Chooses, for each measurement block, the channel and Z projection that tiles are built from,
 * plus a blank pixel value for every channel. CalcTileParameter samples a few wells from the
 * block's edge rows, evenly spaced fields and timepoints, and a tentative projection per channel.
 * GetChannelFeature reads those images through the VirtualChannelCreator, averages a tile feature,
 * and builds a histogram of border pixels that GetHistPerValue turns into the blank value.
 * CheckCalcChannel and GetCalculateTileCh rank channels by the same binning and optical-method
 * ordering, so only the top group is scored and then chosen from.
 */
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    internal class TileParameterCalculator
    {
        /// <summary>
        /// Projection names in order of preference for each optical method. They are kept as
        /// strings so they compare directly with the ProjectionType strings in a channel's
        /// ProjectionList. GetTargetProjection indexes this by OpticalMethod, so every optical
        /// method a channel can carry needs an entry here.
        /// </summary>
        private static Dictionary<OpticalMethodType, List<string>>
            opticalPriorityProjectionDic = new Dictionary<OpticalMethodType, List<string>>() {
                {
                OpticalMethodType.EpiFluorescence,
                    new List<string>{
                        ProjectionType.SumIP.ToString(),
                        ProjectionType.AveIP.ToString(),
                        ProjectionType.MaxIP.ToString(),
                        ProjectionType.MedianIP.ToString()
                    }
                },
                {
                OpticalMethodType.PhaseContrast,
                    new List<string>{
                        ProjectionType.SumIP.ToString(),
                        ProjectionType.AveIP.ToString(),
                        ProjectionType.MaxIP.ToString()
                    }
                },
                {
                OpticalMethodType.BrightField,
                    new List<string>{
                        ProjectionType.MinIP.ToString(),
                        ProjectionType.AveIP.ToString(),
                        ProjectionType.MaxIP.ToString()
                    }
                },
                {
                OpticalMethodType.DarkField,
                    new List<string>{
                        ProjectionType.EDF.ToString(),
                        ProjectionType.MinIP.ToString(),
                        ProjectionType.MaxIP.ToString()
                    }
                },
                {
                OpticalMethodType.Unspecified,
                    new List<string>{
                        ProjectionType.SumIP.ToString(),
                        ProjectionType.AveIP.ToString(),
                        ProjectionType.MaxIP.ToString()
                    }
                }

            };

        /// <summary>
        /// Rank of the optical methods, used as the second sort key when channels are grouped. A
        /// method missing from this list gets IndexOf -1 and would sort ahead of EpiFluorescence.
        /// </summary>
        private static List<OpticalMethodType> opticalPriorityList = new List<OpticalMethodType>() {
            OpticalMethodType.EpiFluorescence,
            OpticalMethodType.PhaseContrast,
            OpticalMethodType.BrightField,
            OpticalMethodType.DarkField,
            OpticalMethodType.Unspecified
        };

        /// <summary>
        /// Per-block result: the chosen channel setting and a blank pixel value for each channel of
        /// the block.
        /// </summary>
        public class TileInnerParameter
        {
            private ChannelSetting ch;

            public ChannelSetting Ch
            {
                get { return ch; }
                set { ch = value; }
            }

            /// <summary>
            /// Keyed by the metadata channel Index; filled for every channel of the block, not only
            /// the chosen one.
            /// </summary>
            public Dictionary<int, ushort> DefaltPixelValue
            {
                get { return defaltPixelValueDic; }
                set { defaltPixelValueDic = value; }
            }
            private Dictionary<int, ushort> defaltPixelValueDic = new Dictionary<int, ushort>();
        }

        /// <summary>
        /// 現在開いている測定データ（metaData）から、
        /// ・TileCreatorで使用しているチャンネル設定（どのZProjectionチャンネルを使うか）
        /// ・ブランク値（defaultPixelVal）を算出し、
        /// それらをブロックID単位の辞書で返します。
        /// </summary>
        /// <param name="imageCreator">VitualChannelCreator</param>
        /// <param name="metaData">PFDataのMetaData</param>
        /// <param name="logMessageAct">ログ出力用Action（任意）</param>
        /// <returns>Key=BlockID、Value=チャンネル設定＆デフォルトピクセル値のTileInnerParameter</returns>
        public static Dictionary<int, TileInnerParameter> CalcTileParameter(
            VirtualChannelCreator imageCreator,
            MeasurementMetaData metaData,
            Action<object, ILogObject> logMessageAct,
            int checkWellCount = 5,
            int checkTimepointCount = 3,
            int checkFieldCount = 3)
        {
            // One entry per block ID; adding a block whose ID is already present throws.
            Dictionary<int, TileInnerParameter> blockDefaultParamDic = new Dictionary<int, TileInnerParameter>();
            // A null log action is replaced with a no-op so the helpers can invoke it without null
            // checks.
            if (logMessageAct == null)
            {
                logMessageAct = new Action<object, ILogObject>((obj, log) => { return; });
            }
            // Blocks are handled independently; nothing computed for one block is reused by the
            // next.
            foreach (var block in metaData.MeasurementBlockList)
            {
                //0. チェック対象のウェルを「行列の端 + 中心付近」で最大5ウェル程度取得
                //      行には最大4ウェル（上下左右エッジ）、中心付近の列が交差する箇所に1ウェル
                //      全体として「最大5ウェル」の構成
                var wells = GetCheckWells(block.WellList, checkWellCount);

                //1-1.各ウェルで+1-n、中心、-1-nの計3視野が取得できるか準備
                var checkFieldDic = GetCheckField(wells, checkFieldCount);

                //1-2.各ウェルで各時系列から3枚取得できるか準備
                var checkTimepointList = GetCheckIndex(block.TMax, checkTimepointCount);

                //2.各チャンネル毎に画像から特徴量を算出
                //　または代表値を算出
                TileParameterCalculator.TileInnerParameter param = new TileParameterCalculator.TileInnerParameter();
                // Holds each channel's tentative setting and its averaged feature, which
                // GetCalculateTileCh chooses from after the loop.
                var chFeatureDic = new Dictionary<Channel, Tuple<ChannelSetting, double>>();
                // Marks only the channels of the top binning/optical-method group as true, so
                // features are computed just for the group GetCalculateTileCh will pick from; the
                // others keep a feature of 0.
                var isCalcDic = CheckCalcChannel(block);

                foreach (var ch in block.ChannelList)
                {
                    // 各チャンネルを適切に画像生成できたか確認するために
                    // 仮のProjectionを決める
                    var projection = GetTargetProjection(block, ch);

                    // そこから仮の設定を作成し、
                    var setting = CreateAnalysisChannel(ch, projection);
                    // A fresh setting per channel, holding only that channel's tentative
                    // Model.Channel, so each channel's images are read on their own.
                    var cs = new ChannelSetting()
                    {
                        ZTarget = ZTargetEnum.TwoD,
                        FTarget = FTargetEnum.Single,
                        TTarget = TTargetEnum.None,
                    };
                    // The setting holds this one channel at index 0, which SendLog and
                    // GetCalculateTileCh read through Ch[0].
                    cs.Add(setting);

                    ushort defaultPixelVal;
                    var feature = GetChannelFeature(
                        imageCreator,
                        block,
                        wells,
                        checkFieldDic,
                        checkTimepointList,
                        cs,
                        isCalcDic[ch],
                        out defaultPixelVal,
                        logMessageAct);
                    // Two channels with the same Index in one block would make this Add throw.
                    param.DefaltPixelValue.Add(ch.Index, defaultPixelVal);
                    chFeatureDic.Add(ch, new Tuple<ChannelSetting, double>(cs, feature));
                }

                //3.特徴量から良い結果となるチャンネルを算出する
                //  デフォルト値も算出する
                param.Ch = GetCalculateTileCh(chFeatureDic);

                // Logs only after param.Ch is set, because SendLog reads param.Ch[0].
                SendLog(block, param, logMessageAct);

                blockDefaultParamDic.Add(block.ID, param);
            }

            return blockDefaultParamDic;
        }

        private static void SendLog(MeasurementBlock block, TileParameterCalculator.TileInnerParameter param, Action<object, ILogObject> logMessageAct)
        {
            // The projection is appended in parentheses only when one was chosen. The line has the
            // form "Group:1 TargetCh:2 (MaxIP) Default Val  Ch1:120 Ch2:98".
            var proInfo = param.Ch[0].ZProjection == ProjectionType.None ? "" : " (" + param.Ch[0].ZProjection + ")";
            StringBuilder sb = new StringBuilder();
            sb.Append("Group:" + block.ID);
            sb.Append(" TargetCh:" + param.Ch[0].ReferenceChannel + proInfo);
            sb.Append(" Default Val "); foreach (var item in param.DefaltPixelValue)
            {
                sb.Append(" Ch" + item.Key + ":" + item.Value);
            }
            var log = new TraceLog()
            {
                Information = sb.ToString(),
                ClassName = typeof(TileParameterCalculator).Name,
                MethodName = "CalcTileParameter"
            };
            logMessageAct.Invoke(null, log);
        }

        #region 1.各種チェック対象を準備

        #region 1-0. チェック対象のMeasurementWellを抽出
        /// <summary>
        /// Returns every well when maxCount is at least the well count. Otherwise it picks up to
        /// two wells near the top row and up to two near the bottom row, so the result has at most
        /// four wells; maxCount only decides between the two paths. For a full 8x12 plate it
        /// returns the first and last column wells of the top and bottom rows.
        /// </summary>
        private static List<MeasurementWell> GetCheckWells(List<MeasurementWell> wellList, int maxCount)
        {
            List<MeasurementWell> checkMeasurementWell = new List<MeasurementWell>();

            // 抽出数よりチップ数が小さい場合はそのまま抽出数とする
            if (maxCount >= wellList.Count)
            {
                // An empty well list ends here for any non-negative maxCount, so the bounds loop
                // below always sees at least one well.
                checkMeasurementWell.AddRange(wellList);
                return checkMeasurementWell;
            }

            int maxRow = 0;
            int minRow = int.MaxValue;
            int maxCol = 0;
            int minCol = int.MaxValue;

            // 全チップの行の最大値、最小値、列の最大値、最小値を取得
            foreach (var well in wellList)
            {
                if (well.Well.Row > maxRow)
                {
                    maxRow = well.Well.Row;
                }
                if (well.Well.Row < minRow)
                {
                    minRow = well.Well.Row;
                }
                if (well.Well.Column > maxCol)
                {
                    maxCol = well.Well.Column;
                }
                if (well.Well.Column < minCol)
                {
                    minCol = well.Well.Column;
                }
            }

            #region 行最小値にMeasurementWellが最低2個もしくはチップ内に最低1つあるか

            // 行最小値のチップ数を取得
            var minRowWellsInfo = GetMeasurementWellInfoWhereRow(wellList, minRow);
            // Rows are sorted by column, so these are the leftmost and rightmost wells of the top
            // row.
            if (minRowWellsInfo.Count >= 2)
            {
                checkMeasurementWell.Add(minRowWellsInfo[0]);
                checkMeasurementWell.Add(minRowWellsInfo[minRowWellsInfo.Count - 1]);
            }
            else
            {
                // The top row always has at least one well, since minRow was taken from the list.
                // With only one there, the first well of the next non-empty row down is added in
                // its place, so up to two wells still come from near the top.
                if (minRowWellsInfo.Count == 1)
                {
                    checkMeasurementWell.Add(minRowWellsInfo[0]);
                }

                for (int i = minRow + 1; i < maxRow; i++)
                {
                    var checkrowChip = GetMeasurementWellInfoWhereRow(wellList, i);
                    if (checkrowChip.Count > 0)
                    {
                        checkMeasurementWell.Add(checkrowChip[0]);
                        break;
                    }
                }
            }
            #endregion

            // totalCount counts only wells added from the bottom end; the scan stops once two new
            // wells have been added.
            int totalCount = 0;
            // Walks upward from the last row and stops short of minRow. Rows already used for the
            // top pair are skipped in effect, because the add helpers ignore wells that are
            // already selected.
            for (int i = maxRow; i > minRow; i--)
            {
                var rowChip = GetMeasurementWellInfoWhereRow(wellList, i);
                if (rowChip.Count >= 2)
                {
                    totalCount += AddMeasurementWellInfoFromMin(checkMeasurementWell, rowChip);

                    if (totalCount < 2)
                    {
                        totalCount += AddMeasurementWellInfoFromMax(checkMeasurementWell, rowChip);
                    }
                }
                // A single-well row adds at most one well, so the scan goes on to the row above to
                // find the second.
                if (totalCount < 2 && rowChip.Count == 1)
                {
                    totalCount += AddMeasurementWellInfoFromMin(checkMeasurementWell, rowChip);
                }

                if (totalCount == 2)
                {
                    break;
                }
            }

            return checkMeasurementWell;
        }

        /// <summary>
        /// Wells of one row ordered by column, so index 0 is the leftmost well and the last index
        /// is the rightmost.
        /// </summary>
        private static List<MeasurementWell> GetMeasurementWellInfoWhereRow(List<MeasurementWell> list, int row)
        {
            return list.Where(well => well.Well.Row == row).OrderBy(well => well.Well.Column).ToList();
        }

        /// <summary>
        /// Adds the leftmost well of sourceList that is not yet selected and returns 1, or returns
        /// 0 when all are selected; the caller sums these returns into its running count.
        /// </summary>
        private static int AddMeasurementWellInfoFromMin(
            List<MeasurementWell> list,
            List<MeasurementWell> sourceList)
        {
            for (int i = 0; i < sourceList.Count; i++)
            {
                if (!list.Contains(sourceList[i]))
                {
                    list.Add(sourceList[i]);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same as AddMeasurementWellInfoFromMin but scans from the rightmost well.
        /// </summary>
        private static int AddMeasurementWellInfoFromMax(
            List<MeasurementWell> list,
            List<MeasurementWell> sourceList)
        {
            for (int i = sourceList.Count - 1; i >= 0; i--)
            {
                if (!list.Contains(sourceList[i]))
                {
                    list.Add(sourceList[i]);
                    return 1;
                }
            }
            return 0;
        }
        #endregion

        #region 1-1.チェック対象のFieldを抽出
        /// <summary>
        /// Maps each sampled well to 1-based field numbers spread over its own FieldCount. A
        /// duplicate well in wellList would make the Add throw; GetCheckWells never adds a well
        /// twice.
        /// </summary>
        private static Dictionary<MeasurementWell, List<int>> GetCheckField(
            List<MeasurementWell> wellList,
            int maxCount)
        {
            // Zの中心も取れるように、とりたい視野数は3以上で入ってくることを想定する
            Dictionary<MeasurementWell, List<int>> dic = new Dictionary<MeasurementWell, List<int>>();
            foreach (var well in wellList)
            {
                dic.Add(well, GetCheckIndex(well.FieldCount, maxCount));
            }
            return dic;
        }

        /// <summary>
        /// 画像作成対象のインデックスを算出
        /// </summary>
        /// <param name="maxValue">最大値</param>
        /// <param name="maxCount">作成枚数</param>
        /// <returns></returns>
        private static List<int> GetCheckIndex(int maxValue, int maxCount)
        {
            // Returns 1-based indices: all of 1..maxValue when they fit (none when maxValue is 0
            // or less), otherwise maxCount indices starting at 1 and evenly spaced.
            HashSet<int> indexList = new HashSet<int>();
            // 1,2,3 のZ番号を取る
            if (maxValue <= maxCount)
            {
                for (int i = 1; i <= maxValue; i++)
                {
                    indexList.Add(i);
                }
            }
            // 1から等間隔にZ番号を取る
            else
            {
                // For maxValue 10 and maxCount 3 the interval is 3.0, giving 1, 4, 7. For 5 and 3
                // it is 1.33, and truncation gives 1, 2, 3. The last index stays below maxValue.
                var interval = (maxValue - 1) / (double)maxCount;
                for (int i = 0; i < maxCount; i++)
                {
                    double value = 1 + (i * interval);
                    indexList.Add((int)value);
                }
            }
            // The set drops any repeated index, and the result is sorted ascending.
            return indexList.OrderBy(item => item).ToList();
        }
        #endregion

        #region 1-2.チェック対象の設定を抽出
        /// <summary>
        /// Returns null when no projection is needed, otherwise a ProjectionType name for
        /// CreateAnalysisChannel to parse.
        /// </summary>
        private static string GetTargetProjection(MeasurementBlock block, Channel ch)
        {
            // ZProjection=なしかつ　Originalをとれる場合はvirtualをOriginalにするのでzProjectionにNONEを入れる

            string targetProjection = null; // ZProjection=なし
            // A single-slice channel whose original data is available is read directly, without a
            // projection.
            if (ch.ZScliceCount == 1 && ch.HasOriginalData)
            {
                targetProjection = null;
            }
            else
            {
                //zProjectionが1種類持っている場合、それを抽出に使用
                if (ch.ProjectionList.Count == 1)
                {
                    // With exactly one projection available, it is used whatever the optical
                    // method.
                    targetProjection = ch.ProjectionList[0].ProjectionType;
                }
                // 複数のzProjection持っている場合、光学手法に見合ったzProjectionを使用
                else
                {
                    // 光学手法から優先projectionを取得
                    string minimumProjection = opticalPriorityProjectionDic[ch.OpticalMethod]
                        .Where(item => item != ProjectionType.EDF.ToString())
                        .First();
                    // Fallback is the method's first non-EDF preference, e.g. MinIP for DarkField.
                    // It is also the result when ProjectionList is empty, since the search below
                    // then does not run.
                    targetProjection = minimumProjection;

                    // 優先度を上げながらzProjectionが持っているかを調べる
                    if (ch.ProjectionList.Count > 1)
                    {
                        // Takes the first preference the channel has. For an EpiFluorescence
                        // channel with MaxIP and AveIP this skips SumIP and returns AveIP; a
                        // DarkField channel with EDF gets EDF here.
                        foreach (var target in opticalPriorityProjectionDic[ch.OpticalMethod])
                        {
                            var projection = ch.ProjectionList.Where(item => item.ProjectionType == target).ToList();

                            if (projection.Count > 0)
                            {
                                targetProjection = projection.First().ProjectionType;
                                break;
                            }
                        }
                    }
                }
            }
            return targetProjection;
        }

        /// <summary>
        /// Builds a one-channel analysis definition with Number 1 that refers to the metadata
        /// channel by its Index and covers the whole Z stack.
        /// </summary>
        private static Model.Channel CreateAnalysisChannel(Channel ch, string projection)
        {
            Model.Channel result = new Model.Channel()
            {
                Number = 1,
                ReferenceChannel = ch.Index
            };
            result.AnalysisZStack = new AnalysisZStack()
            {
                ZStackTarget = ZStackTargetType.All
            };

            // A non-null projection name is turned into ProjectionType with Enum.Parse, which
            // throws if the name is not an exact enum member name. F and T projections are always
            // None.
            result.ProjectionParameterDic = new Dictionary<ParameterTarget, IProjectionParameter>();
            // zProjectionが取得できなかった場合は、ただの画像に対してZProjectionとして処理させる
            result.ZProjection = projection == null ? ProjectionType.None : (ProjectionType)Enum.Parse(typeof(ProjectionType), projection);
            result.FProjection = ProjectionType.None;
            result.TProjection = ProjectionType.None;

            // Only a Z projection parameter is added, since Z is the only axis this setting
            // projects.
            result.ProjectionParameterDic.Add(ParameterTarget.Z, new ProjectionParameter()
            {
                Target = ParameterTarget.Z,
                IsPriorityToFile = true
            });

            return result;
        }
        #endregion

        #endregion

        #region 2.各チャンネル毎に画像から特徴量を算出

        /// <summary>
        /// チャンネルの特徴量を算出
        /// </summary>
        /// <param name="imageCreator"></param>
        /// <param name="block"></param>
        /// <param name="wellList"></param>
        /// <param name="fieldDic"></param>
        /// <param name="timeList"></param>
        /// <param name="ch"></param>
        /// <param name="logMessageAct"></param>
        /// <returns></returns>
        private static double GetChannelFeature(VirtualChannelCreator imageCreator,
            MeasurementBlock block,
            List<MeasurementWell> wellList,
            Dictionary<MeasurementWell, List<int>> fieldDic,
            List<int> timeList,
            ChannelSetting ch,
            bool isCalcFeature,
            out ushort defaultPixelVal,
            Action<object, ILogObject> logMessageAct)
        {
            // Assigned first because it is an out parameter that must be set before any return.
            defaultPixelVal = 0;

            // One bin for every possible 16-bit pixel value, so a pixel value indexes its bin
            // directly.
            int[] potalHistUshort = new int[65536];
            int histCount = 0;

            double featureVal = 0;
            int featureCount = 0;
            // Visits every sampled well, each of that well's sampled fields, and every sampled
            // timepoint; a read that returns nothing is skipped.
            foreach (var well in wellList)
            {
                foreach (var pos in fieldDic[well])
                {
                    foreach (var time in timeList)
                    {
                        Dictionary<int, ImageData> read = imageCreator.GetImageDic(block, ch, well.Well.Column, well.Well.Row, pos, time, 1, null, false);
                        if (read == null || read.Count == 0)
                        {
                            continue;
                        }
                        try
                        {
                            // The query is lazy and is enumerated by both the feature call and the
                            // histogram call. Both must run before the finally block disposes the
                            // image data.
                            var images = read.Where(item => item.Value.Data != null).Select(item => item.Value);

                            // 特徴量を算出
                            if (isCalcFeature)
                            {
                                // The feature is summed and counted per read, then averaged over
                                // all successful reads at the end.
                                featureVal += TileCreatorUtil.CalcTileFeature(images.Select(item => item.Data), 0.05);
                                featureCount++;
                            }

                            // 外周のピクセルをチェック対象とし、明るさの分布をとり算出する
                            AddBoundaryHist(images, ref potalHistUshort, ref histCount);
                        }
                        catch (Exception ex)
                        {
                            // A failing read is logged with its well name, timepoint, field and
                            // channel, and the loop goes on with the next read.
                            var wellName = WellNameConvertor.ColRowToWellName(well.Well.Column, well.Well.Row, WellNameConvertor.GetConvertMode(block.Parent.SampleContainer.Row), ".");
                            var proInfo = ch[0].ZProjection == ProjectionType.None ? "" : " (" + ch[0].ZProjection + ")";
                            var alarm = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CALCULATE_TILE_FEATURE_ERROR, ex);
                            var alarmEx = alarm as HandledException;
                            alarmEx.Information += wellName + " T:" + time + " F:" + pos + "C" + ch[0].ReferenceChannel + proInfo;
                            logMessageAct.Invoke(null, alarm);
                        }
                        finally
                        {
                            // Every returned image's Info and Data is disposed, including images
                            // with null Data that were left out of the query, whether or not
                            // processing succeeded.
                            foreach (var cache in read.Values)
                            {
                                if (cache.Info != null)
                                {
                                    cache.Info.Dispose();
                                }
                                if (cache.Data != null)
                                {
                                    cache.Data.Dispose();
                                }
                            }
                        }
                    }
                }
            }

            // The blank value comes from all border pixels of all images read for this channel.
            defaultPixelVal = GetHistPerValue(potalHistUshort, histCount);

            // No feature was computed (a channel outside the top group, or no readable images), so
            // the feature is reported as 0.
            if (featureCount == 0)
            {
                return 0;
            }
            return featureVal / featureCount;
        }

        /// <summary>
        /// Counts the border pixels of each image into the histogram. Pixels are read as 16-bit
        /// values, and rows start stride bytes apart. A 4x3 image adds 4+4 for the top and bottom
        /// rows plus 1+1 for the middle row: 10 pixels, each corner counted once.
        /// </summary>
        private static unsafe void AddBoundaryHist(IEnumerable<ImageData> imageList, ref int[] boudaryHist, ref int histCount)
        {
            foreach (var image in imageList)
            {
                byte* pData = (byte*)image.Data.ImageData.ToPointer();

                int stride = image.Data.Stride;
                int Width = image.Data.Width;
                int Height = image.Data.Height;

                ushort* dataPosRow = (ushort*)pData;
                // Points at the first pixel of the last row. For a one-row image it equals
                // dataPosRow, so that row is counted twice.
                ushort* endPosRow = (ushort*)(pData + stride * (Height - 1));

                // 最初と最後のRowについては 1列ずつ足す
                for (int x = 0; x < Width; x++)
                {
                    // histCount grows by exactly as many as the bins do, so it always equals the
                    // histogram total.
                    boudaryHist[*dataPosRow]++;
                    boudaryHist[*endPosRow]++;
                    histCount += 2;
                    dataPosRow++;
                    endPosRow++;
                }

                // 2行目から最後の1つ前の行までは最初と最終の1ピクセルずつを足す
                byte* dataStartRow = pData + stride;
                // The (Width - 1) * 2 byte offset reaches the last 16-bit pixel of the second row.
                byte* dataEndRow = pData + stride + (Width - 1) * 2;
                // Middle rows add only their first and last pixel, because the top and bottom rows
                // already covered their full width.
                for (int y = 1; y < Height - 1; y++)
                {
                    boudaryHist[*(ushort*)dataStartRow]++;
                    boudaryHist[*(ushort*)dataEndRow]++;
                    histCount += 2;
                    dataStartRow += stride;
                    dataEndRow += stride;
                }
            }
        }

        /// <summary>
        /// Finds the first bin where the cumulative count passes skipPercent of histCount, and the
        /// last non-empty bin before it. It returns the rounded-up midpoint of the two.
        /// </summary>
        private static ushort GetHistPerValue(int[] hist, int histCount, double skipPercent = 0.1)
        {
            // With the default 0.1 and 100 border pixels, bins are accumulated until more than 10
            // pixels are counted.
            var skipCount = histCount * skipPercent;
            int count = 0;
            int? maximumPos = null;
            int mimimumPos = 0;
            for (int i = 0; i < hist.Length; i++)
            {
                count += hist[i];
                if (count > skipCount)
                {
                    mimimumPos = i;
                    break;
                }
                // Checked after the break, so maximumPos only records bins still within the
                // skipped share. For counts of 5 at 100, 3 at 200 and 92 at 300, the loop stops at
                // 300 with maximumPos 200, and the result is 250.
                if (hist[i] > 0)
                {
                    maximumPos = i;
                }
            }
            // When the first non-empty bin already passes the threshold, both ends are that bin
            // and it is returned unchanged. With an empty histogram both are 0, so the result is
            // 0.
            if (!maximumPos.HasValue)
            {
                maximumPos = mimimumPos;
            }
            // The sum of two bin indices is at most 131070, so it fits an int, and the halved
            // value fits a ushort.
            return (ushort)Math.Ceiling((maximumPos.Value + mimimumPos) * 0.5);
        }

        #endregion

        #region 3.特徴量から良い結果となるチャンネルを算出する

        /// <summary>
        /// 高優先となるチャンネルかどうか確認
        /// </summary>
        /// <param name="block"></param>
        private static Dictionary<Channel, bool> CheckCalcChannel(MeasurementBlock block)
        {
            // Every channel of the block gets an entry, since CalcTileParameter reads
            // isCalcDic[ch] for each one.
            Dictionary<Channel, bool> dic = new Dictionary<Channel, bool>();

            bool isFirstCh = true;
            // Groups channels by binning and optical method, ordered by lowest binning and then by
            // opticalPriorityList rank. This ordering must stay identical to the one in
            // GetCalculateTileCh, or the chosen group would have no computed features.
            foreach (var channels in from ch in block.ChannelList
                                     group ch by new { ch.Binning, ch.OpticalMethod } into grouping      //ビニングと光学手法でグルーピング
                                     orderby grouping.Key.Binning,                                                  //ビニングで昇順
                                             opticalPriorityList.IndexOf(grouping.Key.OpticalMethod)    //光学手法の優先度にて昇順
                                     select grouping)
            {
                // Channels of the first group are marked true; all later groups are marked false.
                foreach (var ch in channels)
                {
                    dic.Add(ch, isFirstCh);
                }

                // isFirstChは1回目のみ「True」、2回目以降は「False」
                isFirstCh = false;
            }

            return dic;
        }

        /// <summary>
        /// GetChanelFeature以下のメソッドで算出された結果から
        /// ビニングと光学手法で最優先となるグループのうち、
        /// 特徴量が最も高いチャンネルの設定を返す。
        /// 特徴量が同じ場合は参照チャンネル番号の小さいものを返す。
        /// </summary>
        /// <param name="chFeatureDic"></param>
        /// <returns></returns>
        private static ChannelSetting GetCalculateTileCh(Dictionary<Channel, Tuple<ChannelSetting, double>> chFeatureDic)
        {
            // The block must have at least one channel, because refinedCh is dereferenced after
            // the loop.
            Tuple<ChannelSetting, double> refinedCh = null;
            // Same grouping and order as CheckCalcChannel, so the first group here is the one
            // whose features were computed.
            foreach (var group in from ch in chFeatureDic
                                  group ch by new { ch.Key.Binning, ch.Key.OpticalMethod } into grouping      //ビニングと光学手法でグルーピング
                                  orderby grouping.Key.Binning,                                               //ビニングで昇順
                                          opticalPriorityList.IndexOf(grouping.Key.OpticalMethod)             //光学手法の優先度にて昇順
                                  select grouping)
            {
                foreach (var ch in group)
                {
                    // The first channel seen is the starting candidate; later ones replace it only
                    // on a higher feature, or on an equal feature with a smaller ReferenceChannel.
                    if (refinedCh == null)
                    {
                        refinedCh = ch.Value;
                    }
                    else if (ch.Value.Item2 > refinedCh.Item2 ||
                        ch.Value.Item2 == refinedCh.Item2 &&
                        ch.Value.Item1[0].ReferenceChannel < refinedCh.Item1[0].ReferenceChannel)
                    {
                        // If every feature is 0, for example because no image was readable, the
                        // channel with the smallest ReferenceChannel in the group wins.
                        refinedCh = ch.Value;
                    }
                }

                // 最優先となる光学手法と分類がわかったので
                // チェックをやめる
                break;
            }
            // Returns the tentative setting built for the winning channel, including its chosen
            // projection.
            return refinedCh.Item1;
        }

        #endregion

    }
}
