/*
 * Builds a measurement setting object from a measurement protocol, an imaging result, the
 * equipment configuration and the well plate product. Create fills one timeline (period and
 * interval, enabled wells, point sequence), then the light sources, then the channels, then the
 * acquisition actions. The steps share state through position and naming: channels find their
 * light sources by index into the light source list, the soft-focus action takes the last channel,
 * and the ImageAF_ prefix marks the focus light source and channel. Channel groups taken from the
 * acquisition setting feed both the channel light-source names and the action list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Welbetor.LS.BTS.Measurement.Data;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;
using Schema = Welbetor.LS.ICM.Models.ModelData.Schema;
using Channel = Welbetor.LS.BTS.Measurement.Data.Channel;
using ChannelList = Welbetor.LS.BTS.Measurement.Data.ChannelList;
using LightSource = Welbetor.LS.BTS.Measurement.Data.LightSource;
using LightSourceList = Welbetor.LS.BTS.Measurement.Data.LightSourceList;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
    class MeasurementSettingCreator
    {
        /// <summary>
        /// Shared converter that turns each channel's view colour into the string stored in the
        /// channel's Color field.
        /// </summary>
        static ColorConverter colorConverter = new ColorConverter();
        /// <summary>
        /// Prefix put on the soft-focus light source name and on the focus channel's Target.
        /// GetImageAFChIndex and CreateMeasurementChPair find the focus channel by this prefix
        /// alone, so any other channel whose Target starts with it is treated as the focus channel.
        /// </summary>
        static string imageAFPrefix = "ImageAF_";

        /// <summary>
        /// 計測設定クラス作成
        /// </summary>
        /// <param name="protocol"> 計測プロトコル </param>
        /// <param name="result"> 撮影結果 </param>
        /// <param name="equip"> 装置構成 </param>
        /// <returns> CV8k形式の計測設定ファイルのインスタンス。 </returns>
        public static MeasurementSetting Create(
            CV8kMetadataCreateParameter parameter,
            MeasurementProtocol protocol,
            ImagingResult result,
            EquipmentConfiguration equip,
            WellPlateProduct wpp)
        {
            // ProductID, Columns and Rows come from the plate product, not from the protocol's
            // well list. Application stays an empty string.
            MeasurementSetting res = new MeasurementSetting
            {
                Version = 1.0m,
                ProductID = wpp.ProductID,
                Application = "",
                Columns = wpp.Columns,
                Rows = wpp.Rows,
            };

            // タイムラインの設定
            Timeline line = CreateTimeline(protocol);
            // Keep the order of the steps below. SetChannel reads light source names from
            // res.LightSourceList by index, so SetLightSource must run first. SetAction takes the
            // soft-focus channel number from the last entry of res.ChannelList, so SetChannel must
            // run before it.
            res.Timelapse.Timeline.Add(line);

            // ウェルの設定
            SetWellSequence(line.WellSequence, protocol.ImagingProtocol.Wells);

            // ポイントの設定
            SetPointSequence(line.PointSequence, protocol, result);

            // 光源の設定
            SetLightSource(res.LightSourceList, protocol);

            // アクションCH索引器作成
            List<List<ICM.Models.ModelData.Schema.Channel>> actionChannelList =
                CreateActionChannelList(protocol.ImagingProtocol.ChannelList, protocol.ImagingProtocol.AcquisitionSetting);
            // アクションCH索引器からCHキー辞書へ変換
            Dictionary<int, List<ICM.Models.ModelData.Schema.Channel>> actionChannelChKeyDic =
                ConvertActionChannelChKeyDic(actionChannelList);

            // CHの設定
            SetChannel(parameter, res.ChannelList, res.LightSourceList, actionChannelChKeyDic, protocol, equip);

            // アクション設定(Live)
            SetAction(parameter, line.ActionList, res.ChannelList, actionChannelList, protocol);

            // The result has exactly one timeline, holding every well, point and action setting.
            return res;
        }

        public static string GetProtocolName(string plateID)
        {
            // A null or empty plate ID falls back to the literal name; "" gives
            // "MeasurementProtocol" and "P01" stays "P01".
            return string.IsNullOrEmpty(plateID) ? "MeasurementProtocol" : plateID;
        }

        public static int GetImageAFChIndex(ChannelList chSetting)
        {
            // SingleOrDefault throws if two channels carry the ImageAF_ prefix.
            var imgafCh = chSetting.Channel.SingleOrDefault((item) => item.Target.StartsWith(imageAFPrefix));
            // With no focus channel, the next number after the existing count is returned.
            // SetChannel calls this before it appends the focus channel, so four measurement
            // channels give 5.
            return imgafCh != null ? imgafCh.Ch : chSetting.Channel.Count + 1;
        }

        public static List<Tuple<Schema.Channel, Channel>> CreateMeasurementChPair(Schema.ChannelList cqList, ChannelList cvList)
        {
            List<Tuple<Schema.Channel, Channel>> res = new List<Tuple<Schema.Channel, Channel>>();

            // Only measurement channels are paired; the focus channel has no protocol counterpart.
            var cvMeasurementCh = cvList.Channel.Where((item) => !item.Target.StartsWith(imageAFPrefix));
            foreach (var cv in cvMeasurementCh)
            {
                // Protocol channels are assigned cyclically by position, matching SetChannel's
                // order of processing type outside and channel inside. Two protocol channels and
                // six measurement channels pair as cq0, cq1, cq0, cq1, cq0, cq1. An empty cqList
                // with any measurement channel throws DivideByZeroException.
                res.Add(new Tuple<Schema.Channel, Channel>(cqList[res.Count % cqList.Count], cv));
            }

            return res;
        }

        #region タイムライン

        /// <summary>
        /// タイムライン生成
        /// </summary>
        /// <param name="protocol"> 計測プロトコル </param>
        /// <returns> タイムラインインスタンス </returns>
        private static Timeline CreateTimeline(MeasurementProtocol protocol)
        {
            // Name, start time and colour are fixed values. Only Period, Interval and ExpectedTime
            // depend on the protocol.
            Timeline res = new Timeline
            {
                Name = "Time Line 1",
                InitialTime = 0,
                Color = "#ff44ee66",
                OverrideExpectedTime = true,
            };

            // Period, Interval設定
            int fieldCount = ImagingProtocol.GetTotalField(protocol.ImagingProtocol);
            // fieldCount is only used in the non-Normal branch of GetPeriodAndInterval.
            GetPeriodAndInterval(protocol.ImagingProtocol.TimelapsSetting, fieldCount, out int period, out int interval);
            res.Period = period;
            res.Interval = interval;
            // ExpectedTime is set to the same number of seconds as the interval, and
            // OverrideExpectedTime above makes it apply.
            res.ExpectedTime = res.Interval;

            return res;
        }

        /// <summary>
        /// Period, Interval 算出
        /// </summary>
        /// <param name="timeSetting"> タイムラプス設定 </param>
        /// <param name="fieldCount"> フィールド数 </param>
        /// <param name="period"> [OUT]算出したPeriod </param>
        /// <param name="interval"> [OUT]算出したInterval </param>
        private static void GetPeriodAndInterval(TimelapsSetting timeSetting, int fieldCount, out int period, out int interval)
        {
            // Normal mode repeats a fixed interval Iteration times. The period is rounded from the
            // unrounded interval. Interval 2.5 s with 10 iterations gives period round(25) = 25
            // and interval round(2.5) = 3, so period need not equal interval × iterations.
            if (timeSetting.TimelapseSelectType == ETimelapseSelectType.Normal)
            {
                double i = timeSetting.Interval.TotalSeconds;
                if (timeSetting.Interval.TotalSeconds <= 0)
                {
                    // A zero or negative interval counts as one second, so the period becomes the
                    // iteration count.
                    i = 1;
                }
                period = (int)Math.Round(i * timeSetting.Iteration, MidpointRounding.AwayFromZero);
                interval = (int)Math.Round(i, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Other modes run one pass. The total period is scaled by the field count and used
                // as both period and interval; 30 s over 4 fields gives 120 and 120.
                period = (int)Math.Round(timeSetting.TotalPeriod.TotalSeconds * fieldCount, MidpointRounding.AwayFromZero);
                interval = period;
            }

            // 0以下は一応1に直しておく
            period = period > 0 ? period : 1;
            // In Normal mode an Iteration of 0, or a total period below half a second in other
            // modes, ends here as 1.
            interval = interval > 0 ? interval : 1;

            return;
        }

        #endregion

        #region ウェル

        /// <summary>
        /// ウェルシーケンス設定
        /// </summary>
        /// <param name="wellSequence"> ウェルシーケンスインスタンス </param>
        /// <param name="wells"> ウェル情報 </param>
        private static void SetWellSequence(WellSequence wellSequence, Schema.Wells wells)
        {
            // The well filter below reduces to IsEnabled && !IsIgnore, so a well that is enabled
            // but ignored is left out as well.
            wellSequence.IsSelected = true;

            // 除外設定してないウェルのみ追加。
            foreach (var well in wells.Where((item) => (!(item.IsIgnore || !item.IsEnabled))))
            {
                // Each well that passes keeps its column and row, with Value true.
                TargetWell src = new TargetWell
                {
                    Column = well.Column,
                    Row = well.Row,
                    Value = true,
                };
                wellSequence.TargetWell.Add(src);
            }
            return;
        }

        #endregion

        #region ポイント

        /// <summary>
        /// ポイント設定
        /// </summary>
        /// <param name="pointSequence"> ポイントシーケンスインスタンス </param>
        /// <param name="protocol"> 計測プロトコル </param>
        /// <param name="result"> 撮影結果情報 </param>
        private static void SetPointSequence(PointSequence pointSequence, MeasurementProtocol protocol, ImagingResult result)
        {
            // overlapPixel is only meaningful for the partial-tile method, and checkWell is null
            // in the CellCount case.
            string method = GetPointSequenceMethod(protocol, result, out int overlapPixel, out Well checkWell);
            pointSequence.Method = method;

            // The comparison strings must match the literals returned by GetPointSequenceMethod
            // exactly. Anything else falls through to CellCount.
            if (method == "FixedPosition")
            {
                SetFixedPosition(pointSequence, checkWell);
            }
            else if (method == "PartialTiledPosition")
            {
                SetPartialTile(pointSequence, checkWell, result, overlapPixel);
            }
            else
            {
                SetCellCount(pointSequence);
            }
            return;
        }

        /// <summary>
        /// ポイント設定方式取得
        /// </summary>
        /// <param name="protocol"> 計測プロトコル</param>
        /// <param name="result"> 撮影結果情報</param>
        /// <returns> 設定方式文字列("FixedPosition" or "PartialTiledPosition" or "CellCount")</returns>
        private static string GetPointSequenceMethod(MeasurementProtocol protocol, ImagingResult result, out int overlapPixel, out Well checkWell)
        {
            // Stays 0 in the CellCount branch, where no overlap is computed.
            overlapPixel = 0;
            string method;

            var wells = protocol.ImagingProtocol.Wells;
            // A fixed or tiled point layout needs one well to read the fields from: either the
            // shared setting or the only well. wells.Count counts every well in the collection,
            // including those SetWellSequence leaves out. Several wells with their own settings
            // give CellCount.
            if (wells.UsesSameSettingParWell || wells.Count == 1)
            {
                checkWell = wells.UsesSameSettingParWell ? wells.SameSetting : wells.First();
                method = UsingPartialTile(protocol, checkWell, result, out overlapPixel) ? "PartialTiledPosition" : "FixedPosition";
            }
            else
            {
                method = "CellCount";
                checkWell = null;
            }

            return method;
        }

        /// <summary>
        /// 部分タイル撮影の設定使用確認
        /// </summary>
        /// <param name="protocol"> 計測プロトコル </param>
        /// <param name="targetWell">  対象ウェル情報 </param>
        /// <param name="result"> 撮影結果情報 </param>
        /// <param name="overlapPixel">[out] Overlapping Pixels </param>
        /// <returns> true:使用, false:非使用 </returns>
        private static bool UsingPartialTile(MeasurementProtocol protocol, Well targetWell, ImagingResult result, out int overlapPixel)
        {
            // 使用条件
            //   1. 複数フィールドがある
            //   2. 保存像の寸法値が揃っている(ピクセル数・単位長さ・総幅・総高さ が全部無い場合がある)
            //   3. 重なりピクセル数を取得できた。(オーバーラップピクセルが X 方向 Y 方向で同じ場合のみ有効)
            
            bool isMultiFields = false;
            // The break keeps the first true value, so the result is true when any area has more
            // than one field. Two areas of one field each still give false.
            foreach (var multiField in targetWell.Areas)
            {
                isMultiFields = multiField.Fields.Count > 1;
                if (isMultiFields) { break; }
            }

            // Only the first channel's sizes are checked; an empty ChannelInfoList throws
            // InvalidOperationException.
            var ch = result.ChannelInfoList.First();
            // && binds tighter than ||, so either both pixel dimensions or all four stitch ROI
            // values must be present.
            bool hasImageSize = (ch.PixelWidth != null) && (ch.PixelHeight != null) ||
                (ch.StitchROIWidth != null) && (ch.StitchROIHeight != null) && (ch.StitchROITopLeftX != null) && (ch.StitchROITopLeftY != null);

            // The Y overlap is discarded, because the method only returns true when X and Y
            // overlaps are equal.
            bool hasOverlappingPixels = GetOverlappingPixels(protocol, result, out overlapPixel, out int _);

            return (isMultiFields && hasImageSize && hasOverlappingPixels);
        }

        /// <summary>
        /// Overlapping Pixels算出
        /// </summary>
        /// <param name="protocol"> 計測プロトコル </param>
        /// <param name="result"> 撮影結果情報 </param>
        /// <param name="overlapPixelX">[out] Overlapping Pixels X値 </param>
        /// <param name="overlapPixelY">[out] Overlapping Pixels Y値 </param>
        private static bool GetOverlappingPixels(MeasurementProtocol protocol, ImagingResult result, out int overlapPixelX, out int overlapPixelY) 
        {
            // Both values start at 0 and stay 0 unless stitch data is used below.
            overlapPixelX = 0;
            overlapPixelY = 0;

            // Overlap is derived only when stitching is on but the stitched image is not written.
            var stitchParam = result.CameraApertureResults.StitchParameter;
            // FW4500形式のメタデータの場合、仕様上取得できない
            if (stitchParam.IsStitchEnabled && !stitchParam.IsWritingStitchedImageEnabled)
            {
                var ch = result.ChannelInfoList.First();
                // Binning is taken from the first protocol channel for all channels.
                var binning = protocol.ImagingProtocol.ChannelList.First().CameraSetting.Binning;
                if (ch.StitchROITopLeftX != null && ch.StitchROITopLeftY != null)
                {
                    // The ROI offset is scaled by binning and doubled. A top-left X of 50 with
                    // binning 2 gives 50 × 2 × 2 = 200.
                    overlapPixelX = (int)(ch.StitchROITopLeftX * binning * 2);
                    overlapPixelY = (int)(ch.StitchROITopLeftY * binning * 2);
                }
            }

            // When no stitch data was used, both values are 0 and this returns true, so the
            // overlap test passes with 0 overlapping pixels. X 200 and Y 160 return false, which
            // selects FixedPosition.
            return overlapPixelX == overlapPixelY;
        }

        /// <summary>
        /// 固定点撮影設定
        /// </summary>
        /// <param name="pointSequence"> ポイントシーケンスインスタンス </param>
        /// <param name="targetWell"> 対象ウェル情報 </param>
        private static void SetFixedPosition(PointSequence pointSequence, Well targetWell)
        {
            // All fields of all areas are flattened into one FixedPosition list, in area order
            // then field order.
            FixedPosition fixedPos = new FixedPosition
            {
                IsProportional = false,
            };

            foreach (var field in targetWell.Areas.SelectMany((item) => item.Fields))
            {
                fixedPos.Point.Add(new BTS.Measurement.Data.Point { X = (double)field.X, Y = (double)field.Y });
            }

            pointSequence.FixedPosition.Add(fixedPos);

            return;
        }

        /// <summary>
        /// 部分タイル撮影設定
        /// </summary>
        /// <param name="pointSequence"> ポイントシーケンスインスタンス </param>
        /// <param name="targetWell"> 対象ウェル情報 </param>
        private static void SetPartialTile(PointSequence pointSequence, Well targetWell, ImagingResult result, int overlapPixel)
        {
            // Divisor that turns the image extent into half an image for the margins below.
            int ch = 2;

            PartialTiledPosition preTiled = new PartialTiledPosition
            {
                ScanMethod = "Raster",
                Fill = "Small",
                OverlappingPixels = overlapPixel
            };

            var chInfo = result.ChannelInfoList.First();

            // The stitch ROI size is preferred over the raw pixel size. If both are null the size
            // is 0 and all margins collapse to zero.
            int width = (chInfo.StitchROIWidth ?? chInfo.PixelWidth) ?? 0;
            int height = (chInfo.StitchROIHeight ?? chInfo.PixelHeight) ?? 0;
            // Half the image extent in stage units. A pixel size of 0.65 with a width of 2000
            // gives 0.65 × 2000 / 2 = 650.
            decimal x = (chInfo.HorizontalPixelSize * width) / ch;
            decimal y = (chInfo.VerticalPixelSize * height) / ch;
            // The end side gets a margin 10% larger; 650 becomes 715.
            decimal ax = x * (decimal)1.1;
            decimal by = y * (decimal)1.1;

            // One TiledArea per area: the fields' bounding box widened by half an image on the
            // start side and 1.1 × that on the end side. Y runs from the highest field minus
            // nothing plus y down to the lowest minus by. Fields X 0..1000 with x = 650 give
            // StartPointX -650 and EndPointX 1715. An area with no fields throws in Min/Max.
            foreach (var area in targetWell.Areas)
            {
                TiledArea sq = new TiledArea
                {
                    StartPointX = (double)(area.Fields.Min((item) => item.X) - x),
                    StartPointY = (double)(area.Fields.Max((item) => item.Y) + y),
                    EndPointX = (double)(area.Fields.Max((item) => item.X) + ax),
                    EndPointY = (double)(area.Fields.Min((item) => item.Y) - by),
                };
                preTiled.TiledArea.Add(sq);
            }

            // All areas go into a single PartialTiledPosition with Raster scan and the computed
            // overlap.
            pointSequence.PartialTiledPosition.Add(preTiled);

            return;
        }

        /// <summary>
        /// 細胞設定取得
        /// </summary>
        /// <param name="pointSequence"> ポイントシーケンスインスタンス </param>
        private static void SetCellCount(PointSequence pointSequence)
        {
            // Cell-count search uses only fixed values; nothing comes from the protocol or the
            // imaging result.
            CellCount cellCnt = new CellCount
            {
                SearchEveryTime = false,
                CellNumber = 10000,
                RepeatNumber = 999
            };

            // Fixed recognition parameters. MinDiameterRatio and MaxDiameterRatio bound the
            // accepted size around Diameter.
            cellCnt.CellRecognition.Algorithm = "BinaryPerMeanArea";
            cellCnt.CellRecognition.Threshold = 150;
            cellCnt.CellRecognition.Diameter = 50;
            cellCnt.CellRecognition.RemoveOutside = false;
            cellCnt.CellRecognition.MinDiameterRatio = 0.5;
            cellCnt.CellRecognition.MaxDiameterRatio = 2.0;

            pointSequence.CellCount.Add(cellCnt);

            return;
        }

        #endregion

        #region アクション

        /// <summary>
        /// アクション設定
        /// </summary>
        /// <param name="list"> アクションリストインスタンス </param>
        /// <param name="protocol"> 計測プロトコル</param>
        private static void SetAction(
            CV8kMetadataCreateParameter parameter,
            ActionList list,
            ChannelList chList,
            List<List<Schema.Channel>> actionChannelList,
            MeasurementProtocol protocol)
        {
            var zs = protocol.ImagingProtocol.ZSetting;
            var fs = protocol.ImagingProtocol.FocusSetting;
            bool useSoftFocus = fs.IsSoftFocusEnabled;

            // RunMode is cleared explicitly.
            list.RunMode = null;
            // The soft-focus action, when present, comes first in the action list.
            if (useSoftFocus)
            {
                // With soft focus on, SetChannel has appended the ImageAF_ channel last, so Last()
                // is that channel.
                var softFocusAction = CreateActionSoftFocus(chList.Channel.Last().Ch, zs, fs);
                list.ActionItem.Add(softFocusAction);
            }

            // More than one Z slice produces 3D actions with one entry per image processing type.
            // Otherwise one 2D action is produced per channel group.
            if (zs.Slices > 1)
            {
                Set3DAction(parameter, list, protocol, actionChannelList, useSoftFocus);
            }
            else
            {
                Set2DAction(list, protocol, actionChannelList, useSoftFocus);
            }

            return;
        }

        private static void Set2DAction(
            ActionList list,
            MeasurementProtocol protocol,
            List<List<Schema.Channel>> actionChannelList,
            bool useSoftFocus)
        {
            var zs = protocol.ImagingProtocol.ZSetting;
            var ts = protocol.ImagingProtocol.TimelapsSetting;

            // Each group becomes one action, in acquisition order.
            foreach (var ch in actionChannelList)
            {
                // The action type is chosen from the group's first channel only, so a mixed group
                // follows its first member. An empty group throws here.
                var chNumber = ch.First();
                // Both fluorescence methods get ActionAcquire, which honours soft focus. Every
                // other method, such as bright field or phase contrast, gets ActionAcquireBF.
                if (chNumber.Method == MethodType.EpiFluorescence || chNumber.Method == MethodType.ConfocalFluorescence)
                {
                    var actionAcquire = CreateActionAcquire(ch, zs, ts, useSoftFocus);
                    list.ActionItem.Add(actionAcquire);
                }
                else
                {
                    var actionAcquireBF = CreateActionAcquireBF(ch, zs, ts);
                    list.ActionItem.Add(actionAcquireBF);
                }
            }
        }

        private static void Set3DAction(
            CV8kMetadataCreateParameter parameter,
            ActionList list,
            MeasurementProtocol protocol,
            List<List<Schema.Channel>> actionChannelList,
            bool useSoftFocus)
        {
            var zs = protocol.ImagingProtocol.ZSetting;

            // The timelapse setting is not used on the 3D path, so 3D actions never carry a
            // LiveOption.
            foreach (var ch in actionChannelList)
            {
                // As in Set2DAction, the group's first channel decides between the fluorescence
                // and the bright-field builder.
                var chNumber = ch.First();
                if (chNumber.Method == MethodType.EpiFluorescence || chNumber.Method == MethodType.ConfocalFluorescence)
                {
                    // 蛍光
                    var actList = CreateActionAcquire3D(parameter, ch, zs, protocol, useSoftFocus);
                    list.ActionItem.AddRange(actList);
                }
                else
                {
                    // 明視野
                    var actList = CreateActionAcquireBF3D(parameter, ch, zs, protocol);
                    list.ActionItem.AddRange(actList);
                }
            }
        }

        private static ActionSoftFocus CreateActionSoftFocus(int chIndex, ZSetting zSetting, FocusSetting focusSetting)
        {
            // The search range is centred on the Z centre. An SFRange of 20 gives TopDistance 10
            // and BottomDistance -10. The slice length comes from the range and the slice count.
            ActionSoftFocus asf = new ActionSoftFocus
            {
                XOffset = 0,
                YOffset = 0,
                AFShiftBase = (double)zSetting.CenterAbs_um,
                TopDistance = (double)(focusSetting.SFParameter.SFRange / 2),
                BottomDistance = (double)(-focusSetting.SFParameter.SFRange / 2),
                SliceLength = (double)StepHeightCalculator.CalcStepHeight_um(focusSetting.SFParameter.SFRange, focusSetting.SFParameter.SFSlices),
                Ch = { chIndex }
            };

            return asf;
        }

        private static ActionAcquire CreateActionAcquire(List<Schema.Channel> chList, ZSetting zSetting, TimelapsSetting timeSetting, bool useSoftFocus)
        {
            // IgnoreSoftFocus stays false, so this acquisition uses the soft-focus result when one
            // exists.
            ActionAcquire acquire = new ActionAcquire
            {
                IgnoreSoftFocus = false,
            };

            // SetActionAcquire sets ZOffset to the Z centre. The soft-focus override below must
            // come after it, or the override would be overwritten.
            SetActionAcquire(acquire, chList, zSetting, timeSetting);

            if (useSoftFocus)
            {
                // Evolveがイレギュラーなのでここだけさらに別仕様
                acquire.ZOffset = 0;
            }

            return acquire;
        }

        private static ActionAcquireBF CreateActionAcquireBF(List<Schema.Channel> chList, ZSetting zSetting, TimelapsSetting timeSetting)
        {
            // Bright-field acquisition has no soft-focus handling and keeps ZOffset at the Z
            // centre.
            ActionAcquireBF acquireBF = new ActionAcquireBF();
            SetActionAcquire(acquireBF, chList, zSetting, timeSetting);
            return acquireBF;
        }

        private static void SetActionAcquire(IActionAcquire act, List<Schema.Channel> chList, ZSetting zSetting, TimelapsSetting timeSetting)
        {
            act.XOffset = 0;
            act.YOffset = 0;
            // The Z offset is the absolute Z centre converted to double.
            act.ZOffset = (double)zSetting.CenterAbs_um;

            // Protocol channel numbers are added in group order with no offset, unlike the 3D
            // path. A channel listed twice in the group is added twice.
            foreach (var ch in chList)
            {
                act.Ch.Add(ch.Number);
            }

            // 固定時間撮影はLiveを付ける
            if (timeSetting.TimelapseSelectType == ETimelapseSelectType.Fast)
            {
                // Fast timelapse adds a live option in milliseconds, truncated. FPS 30 gives an
                // Interval of 1000 / 30 = 33. An FPS of 0 throws DivideByZeroException.
                LiveOption lo = new LiveOption
                {
                    Interval = (int)(1000m / timeSetting.FPS),
                    Period = (int)timeSetting.TotalPeriod.TotalMilliseconds,
                    PerformAF = null,
                };
                act.LiveOption.Add(lo);
            }
        }

        private static List<ActionItem> CreateActionAcquire3D(
            CV8kMetadataCreateParameter parameter,
            List<Schema.Channel> ch,
            ZSetting zSetting,
            MeasurementProtocol protocol,
            bool useSoftFocus)
        {
            // The offset count is the channel count only when channels are split by processing
            // type. Otherwise it is 0, so every processing type reuses the same channel numbers.
            int chOffset = parameter.IsSplitChannelOfSameIndex ? protocol.ImagingProtocol.ChannelList.Count : 0;

            // Fluorescence stacks project with "Maximum"; the bright-field builder passes
            // "Minimum" instead.
            List<Tuple<string, int>> processingTypeChList = GetImageProcessingList(
                parameter.OutputFolderType,
                protocol.ImagingProtocol.ImageFileInfo,
                zSetting.Slices,
                "Maximum",
                chOffset);

            List<BTS.Measurement.Data.ActionItem> res = new List<BTS.Measurement.Data.ActionItem>();
            // One action per processing type. Item2 shifts the channel numbers and Item1 names the
            // processing (null for slices). With two channels, splitting on, and slice plus MIP,
            // channel 1 goes to Ch 1 and Ch 3.
            foreach (var chType in processingTypeChList)
            {
                ActionAcquire3D act = new ActionAcquire3D
                {
                    UseSoftFocus = useSoftFocus
                };
                SetActionAcquire3D(act, ch, chType.Item2, zSetting, chType.Item1);
                res.Add(act);
            }

            return res;
        }

        private static List<BTS.Measurement.Data.ActionItem> CreateActionAcquireBF3D(
            CV8kMetadataCreateParameter parameter, List<Schema.Channel> ch, ZSetting zSetting, MeasurementProtocol protocol)
        {
            // Same offset rule as CreateActionAcquire3D; only the projection name differs.
            int chOffset = parameter.IsSplitChannelOfSameIndex ? protocol.ImagingProtocol.ChannelList.Count : 0;

            List<Tuple<string, int>> processingTypeChList = GetImageProcessingList(
                parameter.OutputFolderType,
                protocol.ImagingProtocol.ImageFileInfo,
                zSetting.Slices,
                "Minimum",
                chOffset);

            List<BTS.Measurement.Data.ActionItem> res = new List<BTS.Measurement.Data.ActionItem>();
            foreach (var chType in processingTypeChList)
            {
                ActionAcquireBF3D act = new ActionAcquireBF3D();
                SetActionAcquire3D(act, ch, chType.Item2, zSetting, chType.Item1);
                res.Add(act);
            }

            return res;
        }

        private static List<Tuple<string, int>> GetImageProcessingList(
            OutputFolderType outputFolder,
            SaveImageFileInfo saveImageInfo,
            int zSliceCount,
            string projectionMIP,
            int chCount)
        {
            // Each entry is a processing name and a channel-number offset. Every added type claims
            // the next block of chCount numbers.
            var tupleList = new List<Tuple<string, int>>();

            // Z-Sliceが1枚以下ならSlice & Projectionの設定しない
            if (zSliceCount <= 1)
            {
                // A single slice yields only the slice entry with offset 0, whatever the output
                // folder or saved files.
                tupleList.Add(GetSliceImageProcessing());
            }
            else
            {
                // Slices are listed unless output is projection-only, and only if slice images are
                // saved.
                if (outputFolder != OutputFolderType.Projection && saveImageInfo.ExistsSlice)
                {
                    tupleList.Add(GetSliceImageProcessing());
                }

                // Imgfolder保存が可能である場合、Projection保存を行わない
                if (outputFolder != OutputFolderType.Image && saveImageInfo.ExistsMIP)
                {
                    // The offset is chCount times the entries so far. For chCount 3 with slice,
                    // MIP and SUM the result is (null,0), ("Maximum",3), ("Sum",6); without slices
                    // MIP gets 0 and Sum gets 3.
                    tupleList.Add(new Tuple<string, int>(projectionMIP, chCount * tupleList.Count));
                }
                if (outputFolder != OutputFolderType.Image && saveImageInfo.ExistsSUM)
                {
                    // If no condition matches, the list is empty, and callers then produce no
                    // actions or channels for these groups.
                    tupleList.Add(new Tuple<string, int>("Sum", chCount * tupleList.Count));
                }
            }

            return tupleList;
        }

        private static Tuple<string, int> GetSliceImageProcessing()
        {
            // A null name means ImageProcessing is left unset, marking plain slice output.
            return new Tuple<string, int>(null, 0);
        }

        private static void SetActionAcquire3D(IActionAcquire3D act, List<Schema.Channel> chList, int chOffset, ZSetting zSetting, string imageProcessing)
        {
            // The Z stack is centred on the Z centre and spans half the Z range each way, stepped
            // by the configured step height. Range 10 gives distances 5 and -5.
            act.XOffset = 0;
            act.YOffset = 0;

            act.AFShiftBase = (double)zSetting.CenterAbs_um;
            act.TopDistance = (double)(zSetting.Range / 2);
            act.BottomDistance = (double)(-zSetting.Range / 2);
            act.SliceLength = (double)zSetting.StepHeight_um;

            // Slices keep whatever ImageProcessing the action already had.
            if (imageProcessing != null)
            {
                act.ImageProcessing = imageProcessing;
            }

            foreach (var ch in chList)
            {
                // The protocol channel number is shifted into the block of channels for this
                // processing type.
                act.Ch.Add(ch.Number + chOffset);
            }
        }

        /// <summary>
        /// <para> アクション設定のチャンネル情報設定を行う順番に並べた索引器を作成 </para>
        /// <para> Channel毎、Ch内のEmission分、測定(Iteration)毎に複数回カメラ撮影を行う場合、 </para>
        /// <para> Channelリスト順 -> Emissionインデックス順 -> 測定(Iteration)カウント順に並び替えたリスト </para>
        /// </summary>
        /// <param name="chList"> 計測プロトコル内Channelリスト </param>
        /// <param name="acquisitionSetting"> 計測プロトコル内Emission分、Channelリスト順、測定(Iteration)カウント順に並び替えたリスト </param>
        private static List<List<Schema.Channel>> CreateActionChannelList(Schema.ChannelList chList, AcquisitionSetting acquisitionSetting)
        {
            // Each group is one acquisition step. SetAction turns each group into actions, and
            // SetChannel uses it to list every light source a channel shares a step with.
            List<List<Schema.Channel>> res = new List<List<Schema.Channel>>();

            if (acquisitionSetting != null)
            {
                // One group per acquisition entry. Channel numbers not in the protocol list are
                // dropped, so a group can end up empty. SingleOrDefault throws if two protocol
                // channels share a number.
                foreach (var acItem in acquisitionSetting.AcquisitionList)
                {
                    List<Schema.Channel> actionChList = new List<Schema.Channel>();
                    // ChannelList内のCh を 1つずつActionのChに追加する。同じCh番号で撮影順でリストに並ぶ
                    foreach (var acCh in acItem.ChannelNumberList)
                    {
                        var ch = chList.SingleOrDefault((item) => (item.Number == acCh));
                        if (ch != null) { actionChList.Add(ch); }
                    }
                    res.Add(actionChList);
                }
            }
            else
            {
                // Without an acquisition setting, each channel forms its own group, in protocol
                // order.
                foreach (var ch in chList)
                {
                    res.Add(new List<Schema.Channel>() { ch });
                }
            }

            return res;
        }

        private static Dictionary<int, List<Schema.Channel>> ConvertActionChannelChKeyDic(List<List<Schema.Channel>> actionList)
        {
            // Maps each channel number to the group that contains it, for lookup in SetChannel.
            Dictionary<int, List<Schema.Channel>> res = new Dictionary<int, List<Schema.Channel>>();
            foreach (var actionItem in actionList)
            {
                foreach (var ch in actionItem)
                {
                    // A number repeated inside the same group is skipped; group [1, 1, 2] gives
                    // {1: group, 2: group}. The same number in two different groups makes Add
                    // throw ArgumentException.
                    if (res.TryGetValue(ch.Number, out var existing) && existing == actionItem) { continue; }
                    res.Add(ch.Number, actionItem);
                }
            }
            return res;
        }

        #endregion

        #region 光源

        /// <summary>
        /// 光源設定
        /// </summary>
        /// <param name="list"> 光源リストインスタンス </param>
        /// <param name="protocol"> 計測プロトコル </param>
        private static void SetLightSource(LightSourceList list, MeasurementProtocol protocol)
        {
            var chList = protocol.ImagingProtocol.ChannelList;
            // Calibrated laser power is used exactly when laser enhancement is off.
            list.UseCalibratedLaserPower = !chList.DoLaserEnhancement;

            // One light source per protocol channel in list order. SetChannel relies on this: a
            // channel's position in the list is its light source index.
            foreach (var ch in chList)
            {
                var src = CreateLightSource(ch, ch.LightSource.Power);
                list.LightSource.Add(src);
            }

            FocusSetting fs = protocol.ImagingProtocol.FocusSetting;
            // The soft-focus light source lands at index chList.Count. SetChannel passes that same
            // index to the focus channel.
            if (fs.IsSoftFocusEnabled)
            {
                var sfParam = fs.SFParameter.GetSFMethodParameter(chList, out Schema.Channel sfCh);
                var src = CreateLightSource(sfCh, sfParam.Power, imageAFPrefix);
                list.LightSource.Add(src);
            }

            return;
        }

        /// <summary>
        /// 光源インスタンス生成
        /// </summary>
        /// <param name="ch"> チャンネル情報 </param>
        /// <returns> 光源インスタンス </returns>
        private static LightSource CreateLightSource(Schema.Channel ch, decimal power, string namePrefix = "")
        {
            // Power is cast to int, truncating toward zero, so 12.7 becomes 12 in both Power and
            // Name.
            LightSource src = new LightSource
            {
                Name = GetLightSourceName(ch, power, namePrefix),
                Type = GetLightSourceType(ch.LightSource.Type),
                Power = (int)power
            };

            // The wavelength is written only for lasers; every type except Lamp maps to Laser.
            if (src.Type == "Laser")
            {
                src.WaveLength = ch.LightSource.WaveLength;
            }

            return src;
        }

        private static string GetLightSourceName(Schema.Channel ch, decimal power, string namePrefix)
        {
            // Channel number 2 with power 30.6 and the ImageAF_ prefix gives ImageAF_Ch2_, then
            // the light source caption, then _30.
            return $"{namePrefix}Ch{ch.Number}_{ch.LightSource.Caption}_{((int)power).ToString()}";
        }

        /// <summary>
        /// 光源タイプ取得
        /// </summary>
        /// <param name="type"> 使用チャンネルの光源タイプ </param>
        /// <returns> 設定ファイルの光源タイプ文字列 </returns>
        private static string GetLightSourceType(LightSourceType type)
        {
            // Any type other than Laser or Lamp also maps to "Laser".
            if (type == LightSourceType.Laser) { return "Laser"; }
            else if (type == LightSourceType.Lamp) { return "Lamp"; }
            else { return "Laser"; }
        }

        #endregion

        #region チャンネル

        /// <summary>
        /// チャンネル設定
        /// </summary>
        /// <param name="list"> チャンネルリストインスタンス </param>
        /// <param name="protocol"> 計測プロトコル </param>
        private static void SetChannel(
            CV8kMetadataCreateParameter parameter,
            ChannelList list,
            LightSourceList lightSourceList,
            Dictionary<int, List<Schema.Channel>> actionChannelDic,
            MeasurementProtocol protocol,
            EquipmentConfiguration equip)
        {
            var chList = protocol.ImagingProtocol.ChannelList;
            var objectiveList = protocol.ImagingProtocol.ObjectiveList;
            var zs = protocol.ImagingProtocol.ZSetting;

            List<Tuple<string, int>> tupleList;
            // Without splitting, one pass with offset 0 numbers the channels 1..N. With splitting,
            // each processing type gets its own block. For N = 2 with slice and MIP, channels 1
            // and 2 are slice and 3 and 4 are MIP.
            if (!parameter.IsSplitChannelOfSameIndex)
            {
                tupleList = new List<Tuple<string, int>> { GetSliceImageProcessing() };
            }
            else
            {
                tupleList = GetImageProcessingList(
                    parameter.OutputFolderType,
                    protocol.ImagingProtocol.ImageFileInfo,
                    zs.Slices,
                    "Maximum",
                    chList.Count);
            }

            // Evolve766：Combined Imageを撮影する際は、Projectionを設定(Slice&Projectonモードの場合のみ)
            foreach (var typeCount in tupleList)
            {
                foreach (var ch in chList)
                {
                    // Output numbers come from list position, not from ch.Number.
                    var chIndex = chList.IndexOf(ch);
                    List<int> lightSourceIndexList = new List<int>();
                    // Throws KeyNotFoundException if a protocol channel appears in no acquisition
                    // group.
                    foreach (var usedCh in actionChannelDic[ch.Number])
                    {
                        // A group's channels map to light source indices by their protocol list
                        // position. Channels at positions 2 and 0 give [0, 2] after sorting.
                        lightSourceIndexList.Add(chList.IndexOf(usedCh)); 
                    }
                    lightSourceIndexList.Sort();

                    // Instantiate
                    Channel chSetting = CreateChannel(
                        chIndex + 1 + typeCount.Item2,
                        lightSourceIndexList,
                        ch,
                        objectiveList,
                        equip,
                        lightSourceList);
                    // Every block repeats the same light sources; only the channel number and
                    // Target differ.
                    list.Channel.Add(chSetting);
                }
            }

            FocusSetting fs = protocol.ImagingProtocol.FocusSetting;
            // The focus channel goes after all measurement channels. GetImageAFChIndex finds no
            // focus channel yet and returns Count + 1, and the light source index chList.Count
            // points at the soft-focus light source.
            if (fs.IsSoftFocusEnabled)
            {
                var sfParam = fs.SFParameter.GetSFMethodParameter(chList, out Schema.Channel sfCh);
                var chSetting = CreateImageAFChannel(GetImageAFChIndex(list), chList.Count, sfCh, objectiveList, equip, lightSourceList, sfParam);
                list.Channel.Add(chSetting);
            }

            return;
        }

        private static Channel CreateImageAFChannel(
            int chIndex,
            int lightSourceIndex,
            Schema.Channel ch,
            List<ObjectiveLens> objectiveList,
            EquipmentConfiguration equip,
            LightSourceList lightSourceList,
            SFMethodParameter sfParam)
        {
            // The channel is built like a measurement channel, with the ImageAF_ prefix. Exposure
            // and binning are then replaced with the soft-focus values.
            var chSetting = CreateChannel(chIndex, new List<int> { lightSourceIndex }, ch, objectiveList, equip, lightSourceList, imageAFPrefix);
            chSetting.ExposureTime = sfParam.Exposure;
            chSetting.Binning = sfParam.Binning;
            return chSetting;
        }

        private static Channel CreateChannel(
            int chIndex,
            List<int> lightSourceIndexList,
            Schema.Channel ch,
            List<ObjectiveLens> objectiveList,
            EquipmentConfiguration equip,
            LightSourceList lightSourceList,
            string namePrefix = "")
        {
            // Objective fields are looked up by ch.ObjectiveIndex. MethodID is always 1, and
            // FilterID defaults to 1 when the emission has no wheel position. Manual contrast
            // levels are scaled to 0..1 by the bit depth's maximum: 12-bit with MinContrast 100
            // gives 100 / 4095 ≈ 0.024. Auto contrast gives 0 and 1.
            Channel chSetting = new Channel
            {
                Ch = chIndex,
                Target = GetChannelName(chIndex, ch, namePrefix),
                ObjectiveID = GetObjectiveLensID(objectiveList[ch.ObjectiveIndex]),
                Objective = objectiveList[ch.ObjectiveIndex].ProductInformation.Name,
                Magnification = (int)objectiveList[ch.ObjectiveIndex].Magnification,
                MethodID = 1,
                Method = GetMethod(equip),
                FilterID = ch.Emission.FilterWheelPosition ?? 1,
                Acquisition = ch.Emission.Name,
                ExposureTime = ch.LightSource.Exposure,
                Binning = ch.CameraSetting.Binning,
                Color = colorConverter.ConvertToString(ch.ViewSetting.Color),
                MinLevel = ch.ViewSetting.IsAuto ? 0 : ch.ViewSetting.MinContrast / (Math.Pow(2, ch.ViewSetting.BitDepth) - 1),
                MaxLevel = ch.ViewSetting.IsAuto ? 1 : ch.ViewSetting.MaxContrast / (Math.Pow(2, ch.ViewSetting.BitDepth) - 1),
                Kind = GetKind(ch.Method),
                CameraType = GetCameraType(equip, ch.CameraSetting),
            };

            // Each index must be within the light source list, or this throws
            // ArgumentOutOfRangeException.
            foreach (var index in lightSourceIndexList)
            {
                chSetting.LightSourceName.Add(lightSourceList.LightSource[index].Name);
            }

            return chSetting;
        }

        private static string GetChannelName(int chIndex, Schema.Channel ch, string namePrefix)
        {
            // The method enum is written as its name, with a suffix when a lamp method uses the
            // confocal path.
            string confocalPathText = ch.IsConfocalPathWithLampMethod() ? "(Confocal Path)" : "";
            return $"{namePrefix}Ch{chIndex}_{ch.Method}{confocalPathText}_{ch.LightSource.Caption}_{ch.Emission.Name}";
        }

        /// <summary>
        ///  テレワン上のObjectiveレンズの値からCVレンズIDを取得
        /// </summary>
        /// <param name="lens"> ObjectiveLensインスタンス </param>
        /// <returns> CV上のレンズID </returns>
        private static int GetObjectiveLensID(ObjectiveLens lens)
        {
            // 倍率をnmで表現した形を#Bとする
            int id = (int)(1000 * lens.Magnification);

            // 浸液油がオイルの場合は#B＋4
            id = (lens.Immersion == ImmersionType.Oil) ? id + 4 : id;

            // ロングレンズかどうかの判別
            id = (lens.IsLongLens) ? id + 2 : id;

            // 開口タイプだけ注意(2016/3/4現在の仕様では、SCLeverの値は"1"で固定。1000X100Oil で検証しているがCVOneと正しいIDを返している確認済み)
            id = (lens.Purpose == PurposeType.Fluor) ? id + 1 : id;

            // Magnification 40 with oil and fluor purpose gives 40000 + 4 + 1 = 40005. A 20× long
            // lens with fluor purpose gives 20003.
            return id;
        }

        /// <summary>
        /// 装置最大光源Methodからメソッド名を取得する(カラー画像切り替え用)
        /// </summary>
        /// <param name="equip"> 装置構成 </param>
        /// <returns> 装置最大光源Method文字列例:"405/488/561/633" </returns>
        private static string GetMethod(EquipmentConfiguration equip)
        {
            // The result lists every light source of the equipment, not only those the protocol
            // uses.
            StringBuilder res = new StringBuilder();
            foreach (var src in equip.LightSourceList)
            {
                if (src is Laser)
                {
                    // Lasers contribute their wavelength; any other source contributes its name.
                    res.Append((src as Laser).WaveLength.ToString() + "/");
                }
                else
                {
                    res.Append(src.Name + "/");
                }
            }

            // Drops the trailing "/". Lasers 405 and 488 give "405/488", and no sources give "".
            return (res.Length > 0) ? res.ToString(0, res.Length - 1) : "";
        }

        /// <summary>
        /// 使用CHメソッドからKindを取得
        /// </summary>
        /// <param name="type"> 計測プロトコル・ChannelのMethod </param>
        /// <returns> CVのKind </returns>
        private static string GetKind(MethodType type)
        {
            // Any method not matched below is written as ConfocalFluorescence. These strings
            // differ in case from the enum names used in GetChannelName.
            string kind = "ConfocalFluorescence";
            if (type == MethodType.ConfocalFluorescence)
            {
                kind = "ConfocalFluorescence";
            }
            else if (type == MethodType.EpiFluorescence)
            {
                kind = "Epifluorescence";
            }
            else if (type == MethodType.BrightField)
            {
                kind = "Brightfield";
            }
            else if (type == MethodType.PhaseContrast)
            {
                kind = "PhaseContrast";
            }

            return kind;
        }

        /// <summary>
        /// 装置構成のCameraTypeでなく、計測プロトコルの使用カメラに使われているグラバボード情報から取得する
        /// </summary>
        /// <param name="equip"> 装置構成 </param>
        /// <param name="camera"> カメラ情報 </param>
        /// <returns> CameraType文字列 </returns>
        private static string GetCameraType(EquipmentConfiguration equip, CameraSetting camera)
        {
            // The port is matched by camera number; SingleOrDefault throws if two ports share it.
            var cameraPort = equip.CameraPortInfos.SingleOrDefault((item) => (camera.Number == item.Number));

            // A camera with no matching port is treated as DCAM.
            var cardType = cameraPort != null ? cameraPort.CameraParameter.Grabber.DeviceInterfaceType : DeviceInterfaceType.DCAM;
            // Interface types not listed below also give "DCAM".
            string type = "DCAM";
            if (cardType == DeviceInterfaceType.DCAM)
            {
                type = "DCAM";
            }
            else if (cardType == DeviceInterfaceType.AndorSDK3)
            {
                type = "Andor";
            }
            else if (cardType == DeviceInterfaceType.CameraLink)
            {
                type = "CameraLink";
            }

            return type;
        }
        #endregion
    }
}
