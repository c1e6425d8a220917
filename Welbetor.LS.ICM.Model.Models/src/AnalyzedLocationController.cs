/*
 * Turns analysis results from an earlier measurement into a new acquisition protocol by choosing,
 * well by well, the imaging areas to capture. The entry point clones the job's protocol, disables
 * and empties every well, opens a location data source and walks each well the source reports that
 * also exists in the protocol. Each well gets its areas either around single detected objects
 * (object-center mode) or from a fixed grid of fields ranked by object counts (grid mode), with
 * optional overlap and well-edge checks. The data source must be opened before any well query and
 * is closed last; the shared Z setting is offset only in object-center mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AnalyzedLocationController
    {
        /// <summary>
        /// Works on a clone, so the job's own protocol is left untouched and the returned copy
        /// carries every change. The steps run in a fixed order: wells are reset before any are
        /// enabled, the data source is checked before it is queried, and it is closed only after
        /// all wells and the Z setting are updated.
        /// </summary>
        public MeasurementProtocol UpdateAcquisitionSetting(MeasurementJobItems jobItems)
        {
            var protocol = jobItems.MeasurementProtocol.Clone() as MeasurementProtocol;

            var wellDic = ResetFieldInfo(protocol);

            ILocationDataAccessor dataSource = GetDataAccessor(jobItems);

            dataSource.CheckData(jobItems.Setting.UpdateProtocolOption.AnalyzedAreaParameter);

            var zSetting = protocol.ImagingProtocol.ZSetting;
            var parameter = jobItems.Setting.UpdateProtocolOption.AnalyzedAreaParameter;
            UpdateWellList(parameter, wellDic, zSetting, dataSource, jobItems.ImagingFieldInfo);

            UpdateZSetting(parameter, zSetting);

            dataSource.CloseData();

            return protocol;
        }

        /// <summary>
        /// Builds a database-backed accessor and opens it on the analysis path only when the source
        /// type is Database; for any other type the result is null.
        /// </summary>
        private ILocationDataAccessor GetDataAccessor(MeasurementJobItems jobItems)
        {
            var analyzedAreaDataSourceParameter = jobItems.Setting.UpdateProtocolOption.AnalyzedAreaParameter.AnalyzedAreaDataSourceParameter;
            var analysisPath = jobItems.GetAnalysisDataSourcePath();
            ILocationDataAccessor dataSource = null;
            if (analyzedAreaDataSourceParameter.AnalyzedAreaDataSourceType == AnalyzedAreaDataSourceType.Database)
            {
                var mpWhenAnalysis = jobItems.GetMeasurementProtocolWhenAnalysisData();
                dataSource = new LocationDataAccessorFDB(jobItems.PreviousMeasurementJobItems?.AnalysisProtocol, mpWhenAnalysis, jobItems.ImagingFieldInfo.ReflectiveIndexOfMortor, analyzedAreaDataSourceParameter.DBDataSourceParameter);
                dataSource.OpenData(analysisPath);
            }
            return dataSource;
        }

        /// <summary>
        /// Disables every well and clears its areas, so after the update only wells that receive at
        /// least one area end up enabled. Wells are indexed by (row, column); two wells with the
        /// same pair make Dictionary.Add throw. Per-well settings are switched off as well.
        /// </summary>
        private Dictionary<Tuple<int, int>, Well> ResetFieldInfo(MeasurementProtocol protocol)
        {
            var wells = protocol.ImagingProtocol.Wells;
            var wellDic = new Dictionary<Tuple<int, int>, Well>();
            foreach(Well well in wells)
            {
                well.IsEnabled = false;
                well.Areas.Clear();
                wellDic.Add(new Tuple<int, int>(well.Row, well.Column), well);
            }
            wells.UsesSameSettingParWell = false;
            return wellDic;
        }

        /// <summary>
        /// Rounds down to a multiple of step, toward negative infinity. Decimal % keeps the sign of
        /// the dividend, so the remainder is made absolute first. Example with step 0.5: 7.3 has
        /// rest 0.3 and becomes 7.0; -7.3 has rest 0.3 and becomes -7.3 - (0.5 - 0.3) = -7.5. A
        /// zero step throws on the modulo.
        /// </summary>
        private decimal Floor(decimal input, decimal step)
        {
            var rest = Math.Abs(input % step);
            if(rest != decimal.Zero)
            {
                if (input >= decimal.Zero)
                    input -= rest;
                else
                    input -= step - rest;
            }
            return input;
        }

        /// <summary>
        /// Scans the full row and column range reported by the data source; grid positions with no
        /// matching well in the protocol are skipped.
        /// </summary>
        private void UpdateWellList(
            AnalyzedAreaParameter parameter, 
            Dictionary<Tuple<int, int>, Well> wellDic, 
            ZSetting zSetting,
            ILocationDataAccessor dataSource,
            ImagingFieldInfo imagingFieldInfo)
        {
            dataSource.GetWellRowColumn(out var rowMinMax, out var columnMinMax);
            for(int rowNo = rowMinMax.Min; rowNo <= rowMinMax.Max; rowNo++)
            {
                for (int colNo = columnMinMax.Min; colNo <= columnMinMax.Max; colNo++)
                {
                    var rcTuple = new Tuple<int, int>(rowNo, colNo);
                    if (wellDic.ContainsKey(rcTuple))
                    {
                        var well = wellDic[rcTuple];
                        UpdateWell(parameter, well, zSetting, dataSource, imagingFieldInfo);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Object-center mode may request data for large objects, while grid mode always requests
        /// the plain form. The trace line is written only when the well had at least one analyzed
        /// location, and it reports the area count after selection.
        /// </summary>
        private void UpdateWell(
            AnalyzedAreaParameter parameter, 
            Well well, 
            ZSetting zSetting,
            ILocationDataAccessor dataSource,
            ImagingFieldInfo imagingFieldInfo)
        {
            AbstractWellData wellData;
            if (parameter.AreaDeterminationMethod == AreaDeterminationMethod.ObjectCenter)
            {
                wellData = dataSource.GetWellData(
                    well.Row,
                    well.Column,
                    parameter.ObjectCenterParameter.IsLargeObjects);
                UpdateWellObjectCenter(parameter, well,zSetting, wellData, imagingFieldInfo);
            }
            else
            {
                wellData = dataSource.GetWellData(
                    well.Row,
                    well.Column,
                    false); 
                UpdateWellGridPattern(parameter, well, wellData, imagingFieldInfo);
            }

            if(wellData.AnalyzedLocationDataList.Count >0)
            {
                var traceLog = new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    Information = $"In TargetSearch, Well:{well.Column}:{well.Number}, Found Objects:{wellData.AnalyzedLocationDataList.Count}, Rec Areas:{well.Areas.Count}",
                };
                Provider.Current.WriteLog(traceLog);
            }
        }

        /// <summary>
        /// Greedy selection: candidates are visited in the chosen order and each is kept only if it
        /// passes the overlap and well-edge checks against the ones already kept, stopping once the
        /// optional area limit is reached.
        /// </summary>
        private void UpdateWellObjectCenter(AnalyzedAreaParameter parameter, Well well, ZSetting zSetting,AbstractWellData wellData, ImagingFieldInfo imagingFieldInfo)
        {
            if (wellData.AnalyzedLocationDataList.Count == 0)
            {
                well.IsEnabled = false;
                return;
            }

            var param = parameter.ObjectCenterParameter;
            // Shuffling happens only for Random sort with an area limit; every other case, Random
            // without a limit included, goes through Sort.
            var isRandom = param.TargetSort == TargetSortType.Random && param.IsLimitMaxNumAreas;
            if (isRandom)
            {
                wellData.Shuffle();
            }
            else
            {
                wellData.Sort(param.TargetSort);
            }
            var filedMargin = 0.2m;
            var addAreaList = new List<RectangleArea>();
            var enabledArea = new List<(AnalyzedLocationData evalLocationData, Area fieldArea)>();
            foreach (var feature in wellData.AnalyzedLocationDataList)
            {
                var ret = GetAreaWithObjectCenter(param, feature, imagingFieldInfo, filedMargin);
                if (ret!=null && CheckEnableArea(parameter, imagingFieldInfo, addAreaList, ret.Item2))
                {
                    enabledArea.Add((feature, ret.Item1));
                    well.IsEnabled = true;
                    addAreaList.Add(ret.Item2);
                    if(param.IsLimitMaxNumAreas && param.LimitMaxNumAreasCount <= enabledArea.Count)
                    {
                        break;
                    }
                }
            }

            // After a random pick, the kept areas are reordered by field index and then object ID,
            // so the acquisition order follows the data rather than the shuffle.
            if(isRandom)
                well.Areas = enabledArea.OrderBy(a => a.evalLocationData.FieldIndex).ThenBy(a => a.evalLocationData.ObjectID).Select(a => a.fieldArea).ToList();
            else
                well.Areas = enabledArea.Select(a => a.fieldArea).ToList();

            well.IsEnabled = well.Areas.Count > 0;
        }

        /// <summary>
        /// Returns the area to image together with its bounding rectangle, which is the box around
        /// all field centers widened by half a field on each side. For example, a single field at
        /// (100, 200) with a 400 x 300 field gives (-100 - 300, 50 - 350). Returns null when a
        /// large-object area can't be built.
        /// </summary>
        private Tuple<Area, RectangleArea> GetAreaWithObjectCenter(ObjectCenterParameter param, AnalyzedLocationData target, ImagingFieldInfo imagingFieldInfo, decimal filedMargin = 0.2m)
        {
            Area area;
            if (param.IsLargeObjects)
            {
                area = GetTiledAreaWithObjectCenter(target, imagingFieldInfo, filedMargin);
            }
            else
            {
                area = new Area();
                var field = new Field()
                {
                    X = target.CenterXWell,
                    Y = target.CenterYWell,
                };
                area.Fields.Add(field);
            }

            RectangleArea evalArea = null;
            if (area is not null)
            {
                var halfW = (decimal)imagingFieldInfo.ImagingFieldSize.X / 2;
                var halfH = (decimal)imagingFieldInfo.ImagingFieldSize.Y / 2;
                evalArea = new RectangleArea()
                {
                    MinX = area.Fields.Min(item => item.X) - halfW,
                    MinY = area.Fields.Min(item => item.Y) - halfH,
                    MaxX = area.Fields.Max(item => item.X) + halfW,
                    MaxY = area.Fields.Max(item => item.Y) + halfH
                };
            }

            if (area is null)
            {
                return null;
            }
            return new Tuple<Area, RectangleArea>(area, evalArea);
        }

        /// <summary>
        /// Tiles enough fields to cover the object's bounding box plus a margin given as a fraction
        /// of one field. Example: object width 1500, field width 1000 and margin 0.2 give 1500 +
        /// 200 = 1700, so ceil(1.7) = 2 columns, and startX = centerX - 0.5 * 1000. Y starts at the
        /// top and decreases row by row. Returns null when the object has no minimum rectangle.
        /// </summary>
        private Area GetTiledAreaWithObjectCenter(AnalyzedLocationData target, ImagingFieldInfo imagingFieldInfo, decimal filedMargin)
        {
            if (target.HasMinRect == false)
                return null;

            var area = new Area();
            var fieldWidth = (decimal)imagingFieldInfo.ImagingFieldSize.X;
            var fieldHeight = (decimal)imagingFieldInfo.ImagingFieldSize.Y;
            var targetNeedWidth = (target.MaxX.Value - target.MinX.Value) + (fieldWidth * filedMargin);
            var targetNeedHeight = (target.MaxY.Value - target.MinY.Value) + (fieldHeight * filedMargin);

            // フィールド数を求める
            var tilesColumns = Math.Ceiling(targetNeedWidth/ fieldWidth);
            var tilesRows = Math.Ceiling(targetNeedHeight/ fieldHeight);

            // 撮影範囲の開始座標を求める
            var startX = target.CenterXWell - ((tilesColumns - 1.0m) / 2) * fieldWidth;
            var startY = target.CenterYWell + ((tilesRows - 1.0m) / 2) * fieldHeight;

            // Snaps the start corner down to the stage resolution so that every field, which is
            // offset by whole field sizes, starts from the same snapped origin.
            startX = Floor(startX, imagingFieldInfo.XYStageResoluion);
            startY = Floor(startY, imagingFieldInfo.XYStageResoluion);

            for (int rowNo = 0; rowNo < tilesRows; rowNo++)
            {
                for(int colNo = 0; colNo < tilesColumns; colNo++)
                {
                    var field = new Field()
                    {
                        X = startX + (fieldWidth * colNo),
                        Y = startY - (fieldHeight * rowNo),
                    };
                    area.Fields.Add(field);
                }
            }

            return area;
        }

        /// <summary>
        /// An overlap with already kept rectangles rejects the candidate only when intersecting
        /// fields are not allowed, and the well-edge test applies only when crossing the edge is
        /// not allowed. With both allowed, every candidate passes.
        /// </summary>
        private bool CheckEnableArea(AnalyzedAreaParameter parameter, ImagingFieldInfo imagingFieldInfo, List<RectangleArea> addAreaList, RectangleArea area)
        {
            var check = true;

            if (!parameter.ObjectCenterParameter.IsAllowIntersectingFields)
                check = !CheckIntersectingFields(addAreaList, area);

            if (!parameter.IsAllowIntersectingWellEdge)
                check = check && CheckIncledeAreaInWell(imagingFieldInfo.WellMinRect, imagingFieldInfo.WellWidth_um, imagingFieldInfo.WellHeight_um, imagingFieldInfo.WellShape, area);

            return check;
        }


        /// <summary>
        /// Uses strict inequalities, so rectangles that only share an edge are not counted as
        /// overlapping.
        /// </summary>
        private bool CheckIntersectingFields(List<RectangleArea> addAreaList, RectangleArea target)
        {
            // 矩形の重なり判定
            var isOverlapping = false;
            foreach (var item in addAreaList)
            {
                if (target.MinX < item.MaxX && target.MaxX > item.MinX &&
                        target.MinY < item.MaxY && target.MaxY > item.MinY)
                {
                    isOverlapping = true;
                    break;
                }
            }

            return isOverlapping;
        }

        /// <summary>
        /// Round wells use the ellipse test and any other shape uses the well's minimum rectangle,
        /// which the round test does not read.
        /// </summary>
        private bool CheckIncledeAreaInWell(RectangleArea wellMinRect, decimal wellWidth_um, decimal wellHeight_um, ShapeType wellShape, RectangleArea target)
        {
            bool check;
            if (wellShape == ShapeType.Round)
            {
                check = CheckIncludeInRound(wellWidth_um, wellHeight_um, target);
            }
            else
            {
                check = CheckIncludeInRect(wellMinRect, target);
            }

            return check;
        }

        /// <summary>
        /// Containment is strict, so a rectangle touching the well's boundary is rejected.
        /// </summary>
        private bool CheckIncludeInRect(RectangleArea wellMinRect, RectangleArea target)
        {
            var check = false;

            // ウェルの矩形座標を求める
            if (wellMinRect.MinX < target.MinX && target.MaxX < wellMinRect.MaxX &&
                wellMinRect.MinY < target.MinY && target.MaxY < wellMinRect.MaxY)
            { 
                check = true;
            }

            return check;
        }

        /// <summary>
        /// Treats the well as an ellipse centered on the coordinate origin with semi-axes width/2
        /// and height/2, rearranged as x² + y²·(w/h)² ≤ (w/2)². All four corners must pass.
        /// Example: a 1000 x 500 well gives ratio² = 4 and limit 250000; corner (300, 100) scores
        /// 90000 + 40000 = 130000 and passes.
        /// </summary>
        private bool CheckIncludeInRound(decimal wellWidth_um, decimal wellHeight_um, RectangleArea target)
        {
            var heightPowerRate = wellWidth_um / wellHeight_um;
            var heightPowerRate2 = heightPowerRate * heightPowerRate;
            var wellLimit = (wellWidth_um / 2) * (wellWidth_um / 2);
            var check = true;
            foreach (var point in target.GetPoints())
            {
                var asofRate = ((point.Item1 * point.Item1) + ((point.Item2 * point.Item2) * heightPowerRate2));
                if (asofRate > wellLimit)
                {
                    check = false;
                    break;
                }
            }
            return check;
        }

        private void UpdateZLocation(Area target, AnalyzedLocationData feature, decimal zRange, decimal offset)
        {
            // ZBottom＋Object長＝ZCenter(撮影範囲の開始時Zは計測できない)
            if (!feature.CenterZ.HasValue) return;

            // Places the range so that its middle sits at the object's Z bottom plus center Z,
            // then shifts it by the offset.
            var half = zRange / 2;
            target.BottomAbs_um = (feature.ZBottom + feature.CenterZ - half) + offset;
        }

        /// <summary>
        /// Counts objects per grid field, then lets SetImagingArea pick fields from those counts.
        /// The grid index comes from shifting coordinates so the grid's top-left corner is zero:
        /// column = (offsetX + x) / width and row = (offsetY - y) / height, because Y grows upward
        /// while rows go down. The int cast truncates the result.
        /// </summary>
        private void UpdateWellGridPattern(AnalyzedAreaParameter parameter, Well well, AbstractWellData wellData, ImagingFieldInfo imagingFieldInfo)
        {
            if(wellData.AnalyzedLocationDataList.Count == 0)
            {
                well.IsEnabled = false;
                return;
            }

            var areaGridDic = CreateWellGrid(imagingFieldInfo, out var startXOffset, out var startYOffset);
            var fieldWidth = (decimal)imagingFieldInfo.ImagingFieldSize.X;
            var fieldHeight = (decimal)imagingFieldInfo.ImagingFieldSize.Y;

            // グリッド毎に認識数のカウントアップ
            foreach(var evalData in wellData.AnalyzedLocationDataList)
            {
                var x = (int)((startXOffset + evalData.CenterXWell) / fieldWidth);
                var y = (int)((startYOffset - evalData.CenterYWell) / fieldHeight);
                var key = new Tuple<int, int>(x, y);
                // Objects outside the grid give keys that are not in the dictionary, so they are
                // not counted.
                if (areaGridDic.ContainsKey(key))
                {
                    areaGridDic[key].ObjectCount += 1;
                }
            }

            SetImagingArea(well, parameter, imagingFieldInfo, areaGridDic);

            well.IsEnabled = well.Areas.Count > 0;
        }

        /// <summary>
        /// Builds an odd-sized grid of fields centered on the well, large enough to cover the well
        /// plus the margin, keyed by (column, row). Example: a 6400 µm well, 1000 µm fields and
        /// margin 0.2 give 6600 and ceil = 7, so 7 columns with centers from -3000 to 3000. A ceil
        /// of 8 is rounded up to 9 so that one field stays centered.
        /// </summary>
        private Dictionary<Tuple<int, int>, RectangleAreaForGrid> CreateWellGrid(ImagingFieldInfo imagingFieldInfo, out decimal startXOffset, out decimal startYOffset, decimal filedMargin = 0.2m)
        {
            var fieldWidth = (decimal)imagingFieldInfo.ImagingFieldSize.X;
            var fieldHeight = (decimal)imagingFieldInfo.ImagingFieldSize.Y;

            var halfFiledW = fieldWidth / 2;
            var halfFiledH = fieldHeight / 2;

            var wh = imagingFieldInfo.WellWidth_um + (filedMargin * fieldWidth);
            var hh = imagingFieldInfo.WellHeight_um + (filedMargin * fieldHeight);

            // ウェルを撮影するのに必要なフィールド数を求める
            var tilesWidth = ((int)Math.Ceiling(wh / fieldWidth)) / 2 * 2 + 1;
            var tilesHegith = ((int)Math.Ceiling(hh / fieldHeight)) / 2 * 2 + 1;

            // 撮影範囲の開始座標を求める（フィルド幅の半分を除く）中心から-から始める
            var startX = -1 * ((tilesWidth - 1.0m) / 2) * fieldWidth;
            var startY = ((tilesHegith - 1.0m) / 2) * fieldHeight;

            // 全フィールド分の矩形情報を作る
            var fieldCenterList = new Dictionary<Tuple<int, int>, RectangleAreaForGrid>();
            for (int rowNo = 0; rowNo < tilesHegith; rowNo++)
            {
                var centerY = startY - (fieldHeight * rowNo);

                for (int colNo = 0; colNo < tilesWidth; colNo++)
                {
                    var centerX = startX + (fieldWidth * colNo);
                    var rect = new RectangleAreaForGrid()
                    {
                        // 撮影範囲からフィールドサイズ分を除いた範囲でウェル判定する
                        MinX = centerX - halfFiledW,
                        MinY = centerY - halfFiledH,
                        MaxX = centerX + halfFiledW,
                        MaxY = centerY + halfFiledH,
                        CenterX = centerX,
                        CenterY = centerY,
                        ObjectCount = 0
                    };
                    fieldCenterList.Add(new Tuple<int, int>(colNo, rowNo), rect);
                }
            }

            // These offsets run from the grid center to its outer edge (3000 + 500 = 3500 in the
            // example), and UpdateWellGridPattern uses them to map coordinates onto grid indices.
            startXOffset = -1 * (startX - halfFiledW);
            startYOffset = startY + halfFiledH;
            return fieldCenterList;
        }

        /// <summary>
        /// Adds one single-field area per ranked grid cell, skipping cells that fail the well-edge
        /// test when crossing the edge is not allowed. MaxField stops once the area count reaches
        /// the maximum, and MinObject stops once the objects summed over the added fields reach the
        /// minimum. Any other mode adds every cell that passes.
        /// </summary>
        private void SetImagingArea(Well well, AnalyzedAreaParameter parameter, ImagingFieldInfo imagingFieldInfo, Dictionary<Tuple<int, int>, RectangleAreaForGrid> areaGridDic)
        {
            var gridParam = parameter.GridPatternParameter;

            var query = GetObjectEnumerable(gridParam, areaGridDic);

            var objectCountPerWell = 0;
            foreach (var item in query)
            {
                // ウェルを覆う撮影範囲で撮影範囲がウェルからはみ出してもよいなら判定せず追加
                if (parameter.IsAllowIntersectingWellEdge ||
                    CheckIncledeAreaInWell(imagingFieldInfo.WellMinRect, imagingFieldInfo.WellWidth_um, imagingFieldInfo.WellHeight_um, imagingFieldInfo.WellShape, item.Value))
                {
                    var area1 = new Area();
                    var field = new Field()
                    {
                        X = item.Value.CenterX,
                        Y = item.Value.CenterY
                    };
                    area1.Fields.Add(field);
                    well.Areas.Add(area1);
                    objectCountPerWell += item.Value.ObjectCount;
                    // オブジェクト数が最低数を超えない場合は次のフィールドも撮影したいので、フィールド数が最大数を超えたら終了
                    if (gridParam.FieldSelectMode == GridPatternFieldSelectMode.MaxField &&
                        gridParam.MaxFieldNumber <= well.Areas.Count)
                    {
                        break;
                    }
                    // 最低数を超えたら終了
                    else if (gridParam.FieldSelectMode == GridPatternFieldSelectMode.MinObject &&
                        gridParam.MinObjectNumberInWell <= objectCountPerWell)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only cells with more objects than the threshold are kept, and the threshold is 0 when
        /// thresholding is off. Since the counts are then at least 1, 1/count never divides by
        /// zero, and sorting it ascending puts the highest counts first. Ties, and the other modes,
        /// are ordered by row and then column, which is top-left first.
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<Tuple<int, int>, RectangleAreaForGrid>> GetObjectEnumerable(GridPatternParameter gridParam, Dictionary<Tuple<int, int>, RectangleAreaForGrid> areaGridDic)
        {
            var objectThreshold = gridParam.IsThresholdObjectNumber ? gridParam.MinThresholdObjectNumber : 0;

            IOrderedEnumerable<KeyValuePair<Tuple<int, int>, RectangleAreaForGrid>> query;
            if (gridParam.FieldSelectMode == GridPatternFieldSelectMode.MaxField ||
                gridParam.FieldSelectMode == GridPatternFieldSelectMode.MinObject)
            {
                // 最大最小は認識数が多い方優先
                query = areaGridDic.Where(gridKeyVal => (gridKeyVal.Value.ObjectCount > objectThreshold))
                                    .OrderBy(gridKeyVal => (double)1 / (gridKeyVal.Value.ObjectCount))
                                    .ThenBy(gridKeyVal => gridKeyVal.Key.Item2)
                                    .ThenBy(gridKeyVal => gridKeyVal.Key.Item1);
            }
            else
            {
                query = areaGridDic.Where(gridKeyVal => (gridKeyVal.Value.ObjectCount > objectThreshold))
                                    .OrderBy(gridKeyVal => gridKeyVal.Key.Item2)
                                    .ThenBy(gridKeyVal => gridKeyVal.Key.Item1);
            }

            return query;
        }

        /// <summary>
        /// The object-center Z bottom offset is added once to the shared Z setting of the cloned
        /// protocol; grid mode leaves Z unchanged.
        /// </summary>
        private void UpdateZSetting(AnalyzedAreaParameter parameter, ZSetting zSetting)
        {
            if (parameter.AreaDeterminationMethod == AreaDeterminationMethod.ObjectCenter)
            {
                zSetting.BottomAbs_um += parameter.ObjectCenterParameter.ZBottomOffset;
            }
        }

        public class RectangleArea
        {
            public decimal MinX { get; set; }
            public decimal MinY { get; set; }
            public decimal MaxX { get; set; }
            public decimal MaxY { get; set; }

            /// <summary>
            /// Yields the four corners, which the round-well test checks one by one.
            /// </summary>
            public IEnumerable<Tuple<decimal, decimal>> GetPoints()
            {
                yield return new Tuple<decimal, decimal>(this.MinX, this.MinY);
                yield return new Tuple<decimal, decimal>(this.MaxX, this.MinY);
                yield return new Tuple<decimal, decimal>(this.MinX, this.MaxY);
                yield return new Tuple<decimal, decimal>(this.MaxX, this.MaxY);
            }

            public override string ToString()
            {
                return $"({MinX} - {MaxX}, {MinY} - {MaxY})";
            }
        }

        /// <summary>
        /// A grid cell: its rectangle is one field around the center, and ObjectCount is filled in
        /// while the well's detected objects are counted.
        /// </summary>
        private class RectangleAreaForGrid : RectangleArea
        {
            public decimal CenterX { get; set; }
            public decimal CenterY { get; set; }

            public int ObjectCount { get; set; }

            public override string ToString()
            {
                return $"({this.CenterX}, {this.CenterY}), Count:{this.ObjectCount}";
            }

        }
    }
}
