/*
 * Copies chart settings from the shared SettingBase into the detail view models for scatter,
 * histogram, bar, pie and heat-map charts, fills histogram bins and bar values from each series of
 * feature rows, and gives colors to the tile view models. SetPoint and UpdateChart both branch on
 * the same chart type numbers. For types 2 and 24, SetPoint fills the bin or bar lists here; type
 * 1, 21 or 22 goes to the scatter view model's own method. SetColor picks one coloring method from
 * gate priority and color mode. Each coloring method appends colors to every tile in
 * ChartConponentVMTileList. UpdateGateColor rebuilds SettingBase.GateColors, which the
 * gate-priority coloring reads, so it must run before SetColor for gate colors to take effect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ModelCommon;
using Welbetor.LS.PFAnalysis.ModelCommon.AnalysisDescription;
using Welbetor.LS.PFAnalysis.ModelCommon.GateDescription;
using Welbetor.LS.PFAnalysis.ModelCommon.Interface;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Common;
using Welbetor.LS.PFAnalysis.Provider.Data.LayoutParameter;
using Welbetor.LS.PFAnalysis.Provider.Data.PlasmaChart;
using Welbetor.LS.PF.Utility;
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// ChartViewModelBaseは、チャートの共通ViewModelです。
    /// </summary>
    public abstract partial class ChartViewModelBase : ViewModelBase, ICloneable, IDisposable
    {
        #region Methods

        /// <summary>
        ///   	
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelScatterAndLine(ScatterChartViewModel scatterChartViewModel)
        {
            // The shared axis fields are filled first, so the scatter view model uses the same X
            // and Y columns, names and units as the other chart kinds.
            SetDetailChartAxiesViewModelBaseCommon(scatterChartViewModel);
            scatterChartViewModel.DotSize = SettingBase.DotSize;
            scatterChartViewModel.ColorCount = SettingBase.MinColors.Count;
            scatterChartViewModel.LineThickness = SettingBase.LineThickness;

            // The three type checks are tried in order and only the first match sets IsLine; for
            // any other subclass, IsLine keeps whatever value the scatter view model already held.
            bool isDotChart = this is CellChartViewModel;
            bool isStatsChart = this is StatsChartViewModel;
            bool isTrackingStatsChart = this is TrackingStatsChartViewModel;

            if (isDotChart)
            {
                // A line is drawn only for chart type 1 or 21 while the tracking line setting is
                // on; for example, type 22 with IsCellTrackingLine true draws no line.
                scatterChartViewModel.IsLine = SettingBase.IsCellTrackingLine && (ChartType == 1 || ChartType == 21);//Dot Chart!
            }
            else if (isStatsChart)
            {
                // Time lines apply to types 1 and 21 and dose lines to type 22, so type 21 with
                // only IsStatsDoseLine on gives no line.
                bool line1 = SettingBase.IsStatsTimeLine && (ChartType == 1 || ChartType == 21);//Stats Chart! Time x Count
                bool line2 = SettingBase.IsStatsDoseLine && ChartType == 22;//Stats Chart! Dose x Count
                scatterChartViewModel.IsLine =  line1 || line2;
            }
            else if (isTrackingStatsChart)
            {
                scatterChartViewModel.IsLine = SettingBase.IsTrackingStatsDoseLine && ChartType == 22;//Tracking Stats Chart! Dose x Count
            }
            scatterChartViewModel.IsHideOriginalData = SettingBase.IsHideOriginalData;
            scatterChartViewModel.IsHidePoint = SettingBase.IsHidePoint;
            scatterChartViewModel.IsShowAverageErrorBar = settingBase.IsEnabledAverageError;
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelHistogram(HistogramChartViewModel histogramChartViewModel)
        {
            SetDetailChartAxiesViewModelBaseCommon(histogramChartViewModel);
            histogramChartViewModel.LineThickness = SettingBase.LineThickness;
            histogramChartViewModel.SelectedCellChartCategory = settingBase.SelectedCellChartCategory;
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelBar(BarChartViewModel barChartViewModel)
        {
            SetDetailChartAxiesViewModelBaseCommon(barChartViewModel);
            barChartViewModel.LineThickness = SettingBase.LineThickness;
            barChartViewModel.IsShowAllWell = SettingBase.IsShowAllWell;
            barChartViewModel.SelectedCellChartCategory = settingBase.SelectedCellChartCategory;
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelPie(PieChartViewModel pieChartViewModel)
        {
            pieChartViewModel.IsShowPercent = settingBase.IsShowPercent;
            pieChartViewModel.IsShowCount = settingBase.IsShowCount;
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelHeatMap(HeatMapViewModel heatMapViewModel)
        {
            SetDetailChartAxiesViewModelBaseCommon(heatMapViewModel);

            heatMapViewModel.HeatMapMinColor = SettingBase.SelectedHeatmapBrushViewModel.HeatMapMinColor;
            // The middle color is an empty nullable unless the selected brush is in three-color
            // mode, so a two-color brush never passes its middle color on.
            heatMapViewModel.HeatMapMiddleColor = SettingBase.SelectedHeatmapBrushViewModel.ThreeColorMode ? SettingBase.SelectedHeatmapBrushViewModel.HeatMapMiddleColor : new Nullable<Color>();
            heatMapViewModel.HeatMapMaxColor = SettingBase.SelectedHeatmapBrushViewModel.HeatMapMaxColor;
            heatMapViewModel.HeatMapPow = SettingBase.HeatMapPow;
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailChartAxiesViewModelBaseCommon(ChartAxiesViewModelBase chartAxiesViewModelBase)
        {
            chartAxiesViewModelBase.XMemberPath = XValuePath;
            chartAxiesViewModelBase.YMemberPath = YValuePath;
            chartAxiesViewModelBase.XMemberName = XValueName;
            chartAxiesViewModelBase.YMemberName = YValueName;
            chartAxiesViewModelBase.XCaptionName = XCaptionName;
            chartAxiesViewModelBase.YCaptionName = YCaptionName;

            // SelectedXColumnInfo must be non-null here, while a null Y column falls back to 0
            // decimal places and an empty unit.
            chartAxiesViewModelBase.XDecimalPlace = SelectedXColumnInfo.DecimalPlaces;
            chartAxiesViewModelBase.YDecimalPlace = SelectedYColumnInfo != null ? SelectedYColumnInfo.DecimalPlaces : 0;

            chartAxiesViewModelBase.XUnit = SelectedXColumnInfo.Unit;
            chartAxiesViewModelBase.YUnit = SelectedYColumnInfo != null ? SelectedYColumnInfo.Unit : "";
        }

        /// <summary>
        /// チャートの設定を表示するビューモデルを設定する
        /// </summary>
        public void SetDetailViewModelCommon(ChartAxiesViewModelBase histogramChartViewModel)
        {
            // Only the palette size is copied; the colors themselves are appended later by the
            // SetColor methods.
            histogramChartViewModel.ColorCount = SettingBase.MinColors.Count;
        }

        /// <summary>
        ///  	
        /// ポイント一部データに設定した
        /// </summary>
        public void SetPoint(ChartPositionColorViewModelBase chartComponentViewModel, int chartType)
        {
            // Types 1, 21 and 22 are handled as scatter, 2 as histogram and 24 as bar; any other
            // value does nothing, and a view model of the wrong class makes the cast throw
            // InvalidCastException.
            switch (chartType)
            {
                case 1:
                case 21:
                case 22:
                    ScatterChartViewModel scatterChartViewModel = (ScatterChartViewModel)chartComponentViewModel;
                    //ポイントを設定する
                    scatterChartViewModel.SetScatterData();
                    break;
                case 2:
                    HistogramChartViewModel histogramChartViewModel = (HistogramChartViewModel)chartComponentViewModel;
                    SetDataHistogram(histogramChartViewModel);
                    break;
                case 24:
                    BarChartViewModel barChartViewModel = (BarChartViewModel)chartComponentViewModel;
                    SetDataBar(barChartViewModel);
                    break;
            }
        }

        /// <summary>
        /// Histogramチャートデータプロパティのビューモデルを設定する
        /// </summary>
        private void SetDataHistogram(HistogramChartViewModel histogramChartViewModel)
        {
            // One empty list per series is appended to every bin, so a bin's Data[index] matches
            // series index only when the bins start with empty Data.
            for (int index = 0; index < histogramChartViewModel.Data.Count; index++)
            {
                foreach (var item in histogramChartViewModel.TmpHistFeatures)
                {
                    item.Data.Add(new List<IFeatureData>());
                }

                foreach (var data in histogramChartViewModel.Data[index])
                {
                    // Rows whose X value is null are skipped and counted in no bin.
                    if (data.DataDic[SelectedXColumnInfo.Name] == null)
                    {
                        continue;
                    }
                    // Convert.ChangeType throws if the stored X value cannot be turned into a
                    // double.
                    double xValue = (double)Convert.ChangeType(data.DataDic[SelectedXColumnInfo.Name], typeof(double));

                    // Bins are half-open, minimum included and maximum excluded: with bins [0,10)
                    // and [10,20), x = 10 lands in the second and x = 20 in none, so it is
                    // dropped. Overlapping bins that both match make SingleOrDefault throw.
                    var itemFindFirstHist = histogramChartViewModel.TmpHistFeatures.SingleOrDefault(item2 => item2.RangeMax > xValue && item2.RangeMin <= xValue);

                    if (itemFindFirstHist != null)
                    {
                        itemFindFirstHist.Data[index].Add(data);
                    }
                }
            }

            foreach (var item in histogramChartViewModel.TmpHistFeatures)
            {
                // Count becomes the total number of rows in the bin across all series.
                item.Count = item.Data.Sum(item4 => item4.Count);
            }
        }

        /// <summary>
        /// バーチャートのデータの値を設定
        /// </summary>
        private void SetDataBar(BarChartViewModel barChartViewModel)
        {
            // TmpBarFeatures must be filled with rows first, because everything below reads each
            // feature's Data lists.
            SetDataBarFirst(barChartViewModel);// データを読み込みます。

            // The standard deviation column may be null. Errors are collected only when it exists
            // and the Y column is averaged, so otherwise each Errors list stays empty.
            ColumnInfo sdColumns = GetSDColumnForBarChart();// 標準偏差の列を取得する。 バーチャートの標準偏差
            bool isShowAverage = SelectedYColumnInfo.GroupFunction == GroupFunctionType.Average;
            barChartViewModel.IsShowAverage = isShowAverage;

            //この一部の色カテゴリ名を設定する
            var isShowMoreCategory = barChartViewModel.CellChartKey == null &&
                 barChartViewModel.TmpBarFeatures.All(item => item.Data.Any(item2 => item2.Count == 0));
            // True only when there is no CellChartKey and every bar feature has at least one empty
            // series list. In that case each feature takes its values from its single non-empty
            // list.
            barChartViewModel.Add_more_categoryAxis = isShowMoreCategory;
            
            // The largest row count of any one series list of any feature, used as the
            // zero-padding length. Max throws if TmpBarFeatures is empty or a feature has no Data
            // lists.
            int maxCategory = barChartViewModel.TmpBarFeatures.Max(item => item.Data.Max(item2 => item2.Count));

            if (!isShowMoreCategory)
            {
                foreach (var barItem in barChartViewModel.TmpBarFeatures)
                {
                    foreach (var categoryItem in barItem.Data)
                    {
                        // A non-empty series list adds one value per row, and an empty one adds
                        // maxCategory zeros. For example, lists of 3 and 0 rows with maxCategory 3
                        // give three values followed by three zeros.
                        if (categoryItem.Count != 0)//ウェルデータがない場合、スキップします
                        {
                            SetDataBarValuesAndErrors(sdColumns, isShowAverage, barItem, categoryItem);
                        }
                        else
                        {
                            if (categoryItem.Count == 0)
                            {
                                for (int index = 0; index < maxCategory; index++)
                                {
                                    barItem.Values.Add(0);
                                    if (sdColumns != null && isShowAverage)
                                    {
                                        barItem.Errors.Add(0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //1つのwellを１つのカテゴリの値設定の時、
                foreach (var barItem in barChartViewModel.TmpBarFeatures)
                {
                    // SingleOrDefault throws if a feature has more than one non-empty series list.
                    // When all are empty, the feature gets maxCategory zeros instead.
                    var itemC = barItem.Data.SingleOrDefault(item2 => item2.Count != 0);
                    if (itemC != null)
                    {
                        SetDataBarValuesAndErrors(sdColumns, isShowAverage, barItem, itemC);
                    }
                    else
                    {
                        //ウェルデータがない場合、スキップします
                        for (int index = 0; index < maxCategory; index++)
                        {
                            barItem.Values.Add(0);
                            if (sdColumns != null && isShowAverage)
                            {
                                barItem.Errors.Add(0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one value per row in row order. A null Y gives value 0, plus error 0 when errors
        /// are collected, so Values and Errors keep the same length. The error is read from the
        /// standard deviation column of the same row.
        /// </summary>
        private void SetDataBarValuesAndErrors(ColumnInfo sdColumns, bool isShowAverage, BarFeature item, List<IFeatureData> targets)
        {
            foreach (var data in targets)
            {
                if (data.DataDic[SelectedYColumnInfo.Name] != null)
                {
                    double yValue = (double)Convert.ChangeType(data.DataDic[SelectedYColumnInfo.Name], typeof(double));
                    item.Values.Add(yValue);

                    if (sdColumns != null && isShowAverage)
                    {
                        double yError = (double)Convert.ChangeType(data.DataDic[sdColumns.Name], typeof(double));
                        item.Errors.Add(yError);
                    }
                }
                else
                {
                    item.Values.Add(0);

                    if (sdColumns != null && isShowAverage)
                    {
                        item.Errors.Add(0);
                    }
                }
            }
        }

        /// <summary>
        /// A non-expression Y column is matched on source object, feature type, target channel and
        /// gate name. An expression is matched on expression name. Both also require the
        /// StandardDeviation group function. Gives null when nothing matches, and SingleOrDefault
        /// throws if several columns match.
        /// </summary>
        private ColumnInfo GetSDColumnForBarChart()
        {
            return FeatureDataBase.GetColumnInfo(SelectedTableInfo.Name, false).SingleOrDefault(item =>
            {
                if ((!SelectedYColumnInfo.IsExpression) && item.SourceObject == SelectedYColumnInfo.SourceObject &&
                    item.FeatureType == SelectedYColumnInfo.FeatureType && item.TargetChannel == SelectedYColumnInfo.TargetChannel
                    && item.GateName == SelectedYColumnInfo.GateName && item.GroupFunction == GroupFunctionType.StandardDeviation)
                {
                    return true;
                }

                else if (SelectedYColumnInfo.IsExpression && item.ExpressionName == SelectedYColumnInfo.ExpressionName
                     && item.GroupFunction == GroupFunctionType.StandardDeviation)
                {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// バーチャートデータプロパティのビューモデル設置
        /// </summary>
        private void SetDataBarFirst(BarChartViewModel barChartViewModel)
        {
            // In ShowMode.Marge, each feature's rows are picked by filtering every series on its
            // WellID. In any other mode, the rows are handed out to features in one pass.
            if (settingBase.ShowMode == ShowMode.Marge)
            {
                //テーブルに有効な時間領域とゲート領域、一における線を先決条件から線のチャートを繰り返してカウントし、Countの
                //テーブルに有効な時間領域とゲート領域、一における線の先決条件から遠くwellのCountを平均値とする
                if ((SettingBase.SelectedChartTable.TableContains(EChartTableElement.Time) &&
                    (SettingBase.IsPriorityToGate ||
                        (!SettingBase.IsPriorityToGate && SettingBase.SelectedColorMode == ColorMode.Data))) ||
                    (SettingBase.SelectedChartTable.TableContains(EChartTableElement.Gate) && !SettingBase.IsPriorityToGate &&
                        SettingBase.SelectedColorMode == ColorMode.Data))
                {
                    // Taken when the table has a Time element and either gate priority or Data
                    // color mode, or a Gate element with Data color mode and no gate priority.
                    // Each feature then gets one combined list instead of one list per series.
                    foreach (var barItem in barChartViewModel.TmpBarFeatures)
                    {
                        List<IFeatureData> tmpListData_1 = new List<IFeatureData>();
                        barItem.Data.Add(tmpListData_1);

                        List<List<IFeatureData>> tmpLists = new List<List<IFeatureData>>();

                        int wellID = barItem.WellID;

                        for (int index = 0; index < barChartViewModel.Data.Count; index++)
                        {
                            // The X column holds the well ID, which is converted to int; a value
                            // that cannot be converted makes ChangeType throw.
                            var tmpListData = barChartViewModel.Data[index].Where(item => wellID == (int)Convert.ChangeType(item.DataDic[SelectedXColumnInfo.Name], typeof(int))).ToList();
                            tmpLists.Add(tmpListData);
                        }

                        // Rows are interleaved only if every series has the same number of rows
                        // for this well; otherwise the combined list stays empty. With 3 series of
                        // 2 rows, the order is s0r0, s1r0, s2r0, s0r1, s1r1, s2r1. FirstOrDefault
                        // is null only when there are no series.
                        if (tmpLists.FirstOrDefault() != null && tmpLists.All(item => item.Count == tmpLists.First().Count))
                        {
                            for (int index = 0; index < tmpLists.First().Count; index++)
                            {
                                for (int index2 = 0; index2 < tmpLists.Count; index2++)
                                {
                                    tmpListData_1.Add(tmpLists[index2][index]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Each series keeps its own list, added in series order, so Data[index]
                    // matches series index.
                    foreach (var barItem in barChartViewModel.TmpBarFeatures)
                    {
                        int wellID = barItem.WellID;

                        for (int index = 0; index < barChartViewModel.Data.Count; index++)
                        {
                            var tmpListData = barChartViewModel.Data[index].Where(item => wellID == (int)Convert.ChangeType(item.DataDic[SelectedXColumnInfo.Name], typeof(int))).ToList();
                            barItem.Data.Add(tmpListData);
                        }
                    }
                }
            }
            else
            {
                // For each series, an empty list is first appended to every feature, then each row
                // goes to the feature with the same WellID. Rows with no matching feature are
                // dropped, and two features sharing a WellID make SingleOrDefault throw.
                int count = barChartViewModel.Data.Count;
                for (int index = 0; index < count; index++)
                {
                    foreach (var item in barChartViewModel.TmpBarFeatures)
                    {
                        item.Data.Add(new List<IFeatureData>());
                    }

                    var datas = barChartViewModel.Data[index];
                    foreach (var data in datas)
                    {
                        int wellID = (int)Convert.ChangeType(data.DataDic[SelectedXColumnInfo.Name], typeof(int));

                        var itemFindFirst = barChartViewModel.TmpBarFeatures.SingleOrDefault(item2 => item2.WellID == wellID);

                        if (itemFindFirst != null)
                        {
                            itemFindFirst.Data[index].Add(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   	
        /// チャートを更新します。
        /// </summary>
        public void UpdateChart(ChartPositionColorViewModelBase chartAxiesViewModelBase, int chartType)
        {
            // Uses the same chart type mapping as SetPoint; unmatched values are ignored.
            switch (chartType)
            {
                case 1:
                case 21:
                case 22:
                    ScatterChartViewModel scatterChartViewModel = (ScatterChartViewModel)chartAxiesViewModelBase;
                    scatterChartViewModel.UpdateScatter();
                    break;
                case 2:
                    HistogramChartViewModel histogramChartViewModel = (HistogramChartViewModel)chartAxiesViewModelBase;
                    histogramChartViewModel.UpdateHistogram();
                    break;
                case 24:
                    BarChartViewModel barChartViewModel = (BarChartViewModel)chartAxiesViewModelBase;
                    barChartViewModel.UpdateBar();
                    break;
            };
        }

        /// <summary>
        /// Gate-priority branches are checked before the color mode, and only they set
        /// isGatePriorityLendegends to true; every other path leaves the caller's value unchanged.
        /// </summary>
        public void SetColor(ColorMode colorMode, ref bool isGatePriorityLendegends)
        {
            if (SettingBase.IsPriorityToGate && SettingBase.SelectedChartTable.UseDataElementInGate)
            {
                // Data-gate coloring needs at least one checked data gate; without one, the row
                // and column gate checks below still get their turn.
                if (SettingBase.DataGates.Any(item => item.IsChecked))
                {
                    SetColorData(true);
                    isGatePriorityLendegends = true;
                    return;
                }
            }

            // IsRowColChanged swaps row and column: with the swap on, a table using column
            // elements in gates is colored by row groups, and one using row elements in gates by
            // column groups.
            if (SettingBase.IsPriorityToGate &&
                ((!SettingBase.IsRowColChanged && SettingBase.SelectedChartTable.UseRowElementInGate) ||
                (SettingBase.IsRowColChanged && SettingBase.SelectedChartTable.UseColElementInGate)))
            {
                SetColorTableRow(true);
                isGatePriorityLendegends = true;
            }
            else if (SettingBase.IsPriorityToGate &&
                ((!SettingBase.IsRowColChanged && SettingBase.SelectedChartTable.UseColElementInGate) ||
                (SettingBase.IsRowColChanged && SettingBase.SelectedChartTable.UseRowElementInGate)))
            {
                SetColorTableCol(true);
                isGatePriorityLendegends = true;
            }
            else if (colorMode == ColorMode.Data)
            {
                SetColorData(false);
            }
            else if (colorMode == ColorMode.Table)
            {
                SetColorTable();
            }
            else if ((colorMode == ColorMode.TableRow && !SettingBase.IsRowColChanged) ||
                (colorMode == ColorMode.TableCol && SettingBase.IsRowColChanged))
            {
                // TableRow with no swap, or TableCol with the swap on, colors by IndexRow groups.
                SetColorTableRow(false);
            }
            else if ((colorMode == ColorMode.TableCol && !SettingBase.IsRowColChanged) ||
                (colorMode == ColorMode.TableRow && SettingBase.IsRowColChanged))
            {
                SetColorTableCol(false);
            }
            else if (colorMode == ColorMode.Same)
            {
                // Any other mode appends no colors.
                SetColorSame();
            }
        }

        /// <summary>
        /// Gives null for a null name or one missing from GateColors, which makes the callers fall
        /// back to the palette.
        /// </summary>
        private Color? GetGateColor(string gateName)
        {
            if (gateName != null && SettingBase.GateColors.ContainsKey(gateName))
            {
                return SettingBase.GateColors[gateName];
            }

            return null;
        }

        /// <summary>
        /// 	
        /// 「color data」で色を設置する
        /// </summary>
        private void SetColorData(bool useGateColor)
        {
            // Colors are appended one per series; entries already in item.Color stay, and every
            // tile gets the same MaxColor.
            foreach (var item in ChartConponentVMTileList)
            {

                for (int index = 0; index < item.Data.Count; index++)
                {
                    Color? color = null;

                    if (useGateColor)
                    {
                        // Gate names repeat in turn by series index, for example series 3 with two
                        // gate names uses gate name 1. CellChartKey must be non-null and GateNames
                        // non-empty, or the modulo throws.
                        var key = item.CellChartKey.GateNames[index % item.CellChartKey.GateNames.Count];
                        color = GetGateColor(key);
                    }

                    if (color == null)
                    {
                        // The palette repeats in turn: with 5 colors, series 7 gets color 2. An
                        // empty MinColors makes the modulo throw DivideByZeroException.
                        int currentColorIndex = index % SettingBase.MinColors.Count;
                        color = SettingBase.MinColors[currentColorIndex].Color;
                    }

                    item.Color.Add(color.Value);
                    item.MaxColor = SettingBase.MaxColor;
                }
            }
        }

        /// <summary>
        /// 	
        /// 「table」で色を設置する
        /// </summary>
        private void SetColorTable()
        {
            // Each tile takes one palette color, in tile order, for all of its series; with 3
            // colors, the fourth tile reuses the first.
            int index = 0;

            foreach (var item in ChartConponentVMTileList)
            {
                int currentColorIndex = index % SettingBase.MinColors.Count;
                var color = SettingBase.MinColors[currentColorIndex];

                for (int indexData = 0; indexData < item.Data.Count; indexData++)
                {
                    item.Color.Add(color.Color);
                }
                item.MaxColor = SettingBase.MaxColor;

                index++;
            }
        }

        /// <summary>
        /// 	
        /// 「table col」で色を設置する
        /// </summary>
        private void SetColorTableCol(bool useGateColor)
        {
            // Tiles are grouped by IndexCol in ascending order. The palette index counts groups
            // rather than key values, so keys 0, 2 and 5 get palette colors 0, 1 and 2, while the
            // gate name is picked with the key itself.
            var itemList = from vm in ChartConponentVMTileList group vm by vm.IndexCol into groupItem orderby groupItem.Key select groupItem;

            int indexSumCount = 0;

            foreach (var group in itemList)
            {
                int indexGroup = group.Key;
                foreach (var item in group)
                {
                    Color? color = null;

                    if (useGateColor)
                    {
                        var key = item.CellChartKey.GateNames[indexGroup % item.CellChartKey.GateNames.Count];
                        color = GetGateColor(key);
                    }

                    if (color == null)
                    {
                        // Tiles in one column group share a palette color, and each next group
                        // moves one step along the palette.
                        int currentColorIndex = indexSumCount % SettingBase.MinColors.Count;
                        color = SettingBase.MinColors[currentColorIndex].Color;
                    }

                    for (int index = 0; index < item.Data.Count; index++)
                    {
                        item.Color.Add(color.Value);
                    }
                    item.MaxColor = SettingBase.MaxColor;
                }

                indexSumCount++;
            }
        }

        /// <summary>
        /// 	
        /// 「table row」で色を設置する
        /// </summary>
        private void SetColorTableRow(bool useGateColor)
        {
            // Does the same as SetColorTableCol, grouped by IndexRow instead of IndexCol.
            var itemList = from vm in ChartConponentVMTileList group vm by vm.IndexRow into groupItem orderby groupItem.Key select groupItem;

            int indexSumCount = 0;

            foreach (var group in itemList)
            {
                int indexGroup = group.Key;
                foreach (var item in group)
                {
                    Color? color = null;

                    if (useGateColor)
                    {
                        var key = item.CellChartKey.GateNames[indexGroup % item.CellChartKey.GateNames.Count];
                        color = GetGateColor(key);
                    }

                    if (color == null)
                    {
                        int currentColorIndex = indexSumCount % SettingBase.MinColors.Count;
                        color = SettingBase.MinColors[currentColorIndex].Color;
                    }

                    for (int index = 0; index < item.Data.Count; index++)
                    {
                        item.Color.Add(color.Value);
                    }
                    item.MaxColor = SettingBase.MaxColor;
                }

                indexSumCount++;
            }
        }

        /// <summary>
        /// 	
        /// 「Same」で色を設置する
        /// </summary>
        private void SetColorSame()
        {
            foreach (var item in ChartConponentVMTileList)
            {
                for (int index = 0; index < item.Data.Count; index++)
                {
                    // The first palette color goes to every series of every tile; First throws if
                    // MinColors is empty.
                    item.Color.Add(SettingBase.MinColors.First().Color);
                }
                item.MaxColor = SettingBase.MaxColor;
            }
        }

        public void UpdateGateColor(AnalysisViewSetting viewSetting)
        {
            // With no SettingBase there is nothing to update, and a null viewSetting leaves
            // GateColors cleared and empty.
            if (SettingBase == null)
            {
                return;
            }

            SettingBase.GateColors.Clear();
            if (viewSetting == null)
            {
                return;
            }

            // Only the region named "All Link" is read; if there is none the map stays empty, and
            // two regions with that name make SingleOrDefault throw.
            RegionViewTarget region =
                viewSetting.RegionViewTargetList.SingleOrDefault(item => item.Name == "All Link");
            if (region != null)
            {
                // Gates with a null or empty group name are skipped, so they get no gate color and
                // fall back to the palette.
                foreach (GateViewSetting gateViewSetting in region.GateViewSettingList.Where(item => item.GroupName != null && item.GroupName != ""))
                {
                    SettingBase.GateColors.Add(gateViewSetting.Name, gateViewSetting.Color);
                }
            }
        }
        #endregion
    }
}
