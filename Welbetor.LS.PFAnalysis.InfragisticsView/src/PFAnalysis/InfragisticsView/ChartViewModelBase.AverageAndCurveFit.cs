/*
 * Rebuilds the data and color lists of the chart component view models, computes per-X averages
 * with a fitted curve, and configures detail and gate settings per chart type. The "ReMake"
 * methods regroup feature points from the tile charts into the merged chart, or collapse each tile
 * into one series, by row, column, tile or as a whole. SetAverageData groups each chart's points
 * by their X value and stores one averaged series per chart, with its error series, brush and
 * caption, on a scatter view model. SetCurveFitData reads those AverageData lists, sends series
 * with enough points to PythonToolProvider.FitCurve, and stores fit lines index-aligned with
 * AverageData, so averaging is expected to run first. SetGateSetting resolves the protocol's
 * feature setting for the selected table and pushes X/Y settings to every axis-based chart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Linq;
using Welbetor.LS.PFAnalysis.InfragisticsView.Chart;
using Welbetor.LS.PF.ControlLibrary;
using PFAResource.Lang;
using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.PFAnalysis.DBManager.Common;
using System.Data;
using PFUtility.PFFile;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract partial class ChartViewModelBase : ViewModelBase, ICloneable, IDisposable
    {
        #region Member

        #region ---  Foramtting

        /// <summary>
        /// When not in tile mode, appends every tile's series and its color to the merged chart, so
        /// two tiles with 2 and 3 series give 5 merged series in tile order; scatter charts also
        /// copy their LineData.
        /// </summary>
        void SetIChartData_ReMake_LineMerge(bool flagTile ,ColorMode colorMode)
        {
            var para = new Tuple<bool, ColorMode>(flagTile, colorMode);

            // When the merged chart is a scatter chart, each tile is read as a
            // ScatterChartViewModel for its LineData.
            var isScatter = ChartConponentVMMerge is ScatterChartViewModel;

            //Line Data
            if (!flagTile)
            {
                foreach (var item in ChartConponentVMTileList)
                {
                    // Data and Color are index-aligned, so every series i of a tile needs a
                    // matching Color[i]; copying both together keeps the pairing in the merged
                    // chart.
                    for (int i = 0; i < item.Data.Count; i++)
                    {
                        ChartConponentVMMerge.Data.Add(item.Data[i]);
                        ChartConponentVMMerge.Color.Add(item.Color[i]);
                    }

                    if (isScatter)
                    {
                        for (int i = 0; i < (item as ScatterChartViewModel).LineData.Count; i++)
                        {
                            (ChartConponentVMMerge as ScatterChartViewModel).LineData.Add((item as ScatterChartViewModel).LineData[i]);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Flattens each tile's series into a single series and keeps only that tile's first color,
        /// e.g. series [a,b] and [c] become [a,b,c].
        /// </summary>
        void SetIChartData_ReMake_Tile_NotColorData()
        {
            foreach (var item in ChartConponentVMTileList)
            {
                var mearged = new List<IFeatureData>();
                foreach (var datas in item.Data)
                {
                    mearged.AddRange(datas);
                }

                // A tile with no points is left as it is, so Color[0] is never read for it.
                if (mearged.Count == 0)
                {
                    continue;
                }

                item.Data.Clear();
                item.Data.Add(mearged);

                var tempColor = item.Color[0];

                item.Color.Clear();
                item.Color.Add(tempColor);
            }


        }

        /// <summary>
        /// Merged series i is the concatenation of series i from every tile, e.g. two tiles with 3
        /// series each give 3 merged series, the first being tile1[0]+tile2[0]. The series count
        /// comes from the first tile, so the list must not be empty and every tile needs at least
        /// that many series.
        /// </summary>
        void SetIChartData_ReMake_Mearge_ColorData()
        {
            var rowCnt = ChartConponentVMTileList.First().Data.Count;
            for (int i = 0; i < rowCnt; i++)
            {
                var mearged = new List<IFeatureData>();

                foreach (var item in ChartConponentVMTileList)
                {
                    mearged.AddRange(item.Data[i]);
                }

                ChartConponentVMMerge.Data.Add(mearged);
            }

            for (int i = 0; i < rowCnt; i++)
            {
                // Colors and MaxColor come from the first tile only; MaxColor is reassigned each
                // pass with the same value and stays untouched when there are no series.
                var tempColorItem = ChartConponentVMTileList.First();
                ChartConponentVMMerge.Color.Add(tempColorItem.Color[i]);
                ChartConponentVMMerge.MaxColor = tempColorItem.MaxColor;
            }
        }

        /// <summary>
        /// Produces one merged series per tile holding all of that tile's points, colored by the
        /// tile's first color; MaxColor ends up as the last tile's value.
        /// </summary>
        void SetIChartData_ReMake_Mearge_ColorTable()
        {
            var rowCount = ChartConponentVMTileList.Count;
            for (int i = 0; i < rowCount; i++)
            {
                var mearged = new List<IFeatureData>();
                foreach (var item in ChartConponentVMTileList[i].Data)
                {
                    mearged.AddRange(item);
                }
                ChartConponentVMMerge.Data.Add(mearged);
                ChartConponentVMMerge.Color.Add(ChartConponentVMTileList[i].Color[0]);
                ChartConponentVMMerge.MaxColor = ChartConponentVMTileList[i].MaxColor;
            }
        }

        /// <summary>
        /// Produces one merged series per distinct IndexRow, holding all points of the tiles in
        /// that row, e.g. tiles in rows 0, 0 and 1 give two series.
        /// </summary>
        void SetIChartData_ReMake_Mearge_ColorTableRow()
        {
            //行数を比較する場合は行数を取り出す
            var rowList = new HashSet<int>();
            foreach (var item in ChartConponentVMTileList)
            {
                rowList.Add(item.IndexRow);
            }

            foreach (var index in rowList)
            {
                var mearged = new List<IFeatureData>();
                // Each row index was taken from a tile, so targetVMs always has at least one
                // element for First() below.
                var targetVMs = ChartConponentVMTileList.Where(item => item.IndexRow == index);

                foreach (var vm in targetVMs)
                {
                    foreach (var featureList in vm.Data)
                    {
                        mearged.AddRange(featureList);
                    }
                }
                ChartConponentVMMerge.Data.Add(mearged);

                ChartConponentVMMerge.Color.Add(targetVMs.First().Color[0]);
                ChartConponentVMMerge.MaxColor = targetVMs.First().MaxColor;
            }
        }

        /// <summary>
        /// Same grouping as the row variant, keyed by IndexCol: one merged series per distinct
        /// column, colored by the first tile in that column.
        /// </summary>
        void SetIChartData_ReMake_Mearge_ColorTableCol()
        {
            //列数をを比較の場合は列数を取り出す
            var colList = new HashSet<int>();
            foreach (var item in ChartConponentVMTileList)
            {
                colList.Add(item.IndexCol);
            }

            foreach (var index in colList)
            {
                var mearged = new List<IFeatureData>();
                var targetVMs = ChartConponentVMTileList.Where(item => item.IndexCol == index);

                foreach (var vm in targetVMs)
                {
                    foreach (var featureList in vm.Data)
                    {
                        mearged.AddRange(featureList);
                    }
                }
                ChartConponentVMMerge.Data.Add(mearged);

                ChartConponentVMMerge.Color.Add(targetVMs.First().Color[0]);
                ChartConponentVMMerge.MaxColor = targetVMs.First().MaxColor;
            }
        }

        /// <summary>
        /// Pools every point of every tile into one series; color and MaxColor come from the first
        /// tile, so at least one tile is required.
        /// </summary>
        void SetIChartData_ReMake_Mearge_ColorSame()
        {
            //行数列数を比較なしの場合は全部値をマージ
            var tilecount = ChartConponentVMTileList.Count;

            var mearged = new List<IFeatureData>();

            //全部の値をあつめて、一つのListとして表示
            for (int i = 0; i < tilecount; i++)
            {
                foreach (var item in ChartConponentVMTileList[i].Data)
                {
                    mearged.AddRange(item);
                }
            }

            ChartConponentVMMerge.Data.Add(mearged);

            ChartConponentVMMerge.Color.Add(ChartConponentVMTileList.First().Color[0]);
            ChartConponentVMMerge.MaxColor = ChartConponentVMTileList.First().MaxColor;
        }
        #region SetAverageData

        /// <summary>
        /// Runs the averaging only for chart types 22 and 21, and also when only the curve fit is
        /// enabled, because the fit works on the averaged series.
        /// </summary>
        public void SetAverageData(bool flagTile, ColorMode colorMode, int chartType)
        {

            if (SettingBase.IsEnabledAverage
                || SettingBase.IsEnabledCurveFitOnAverage)
            {
                if (chartType == 22
                    || chartType == 21)
                {
                    SetAverageDataBase();
                }
            }
        }

        /// <summary>
        /// The fit reads AverageData, so it finds nothing to fit unless SetAverageData has filled
        /// it beforehand.
        /// </summary>
        public void SetCurveFitData(bool flagTile, ColorMode colorMode, int chartType)
        {
            if (SettingBase.IsEnabledCurveFitOnAverage)
            {
                if (chartType == 22
                    || chartType == 21)
                {
                    SetCurveFitDataBase();
                }
            }

        }

        /// <summary>
        /// In merge mode with per-chart averaging, each tile is averaged and the results go onto
        /// the merged scatter chart; otherwise each view model in ChartConponentVMs is averaged
        /// onto itself.
        /// </summary>
        private void SetAverageDataBase()
        {
            if (SettingBase.ShowMode == ShowMode.Marge
                && SettingBase.IsEachChartAverage)
            {
                //チャートごとに平均値算出

                foreach (ChartPositionColorViewModelBase vm in ChartConponentVMTileList)
                {
                    // Points are keyed by the raw value of their X column across all series of the
                    // chart, e.g. X values 1, 1 and 2 give keys 1 and 2 with groups of two and one
                    // point.
                    var dataDic = new Dictionary<object, List<IFeatureData>>();
                    var avgList = new List<IFeatureData>();
                    var avgErrorList = new List<IFeatureData>();

                    //各ExpressionFeatureInfoが属している者に対して、該当ファイル属性グループの集合を作る
                    foreach (List<IFeatureData> datas in vm.Data)
                    {
                        foreach (IFeatureData data in datas)
                        {
                            var key = data.DataDic[this.XValueName];

                            if (!dataDic.ContainsKey(key)) dataDic.Add(key, new List<IFeatureData>());

                            dataDic[key].Add(data);
                        }
                    }

                    //同じ値グループの平均値を求
                    if (dataDic.Keys.Count != 0)
                    {
                        // Calc Average.
                        foreach (var key in dataDic.Keys.OrderBy(k => k).ToList())
                        {
                            // Keys are visited in ascending order, so each average series runs
                            // from smallest to largest X; OrderBy on object keys needs keys that
                            // compare with each other.
                            var sourceList = dataDic[key];
                            IFeatureData tempError = null;
                            // MakeAveragetFeatureData returns the averaged point and, through the
                            // out parameter, its error point; adding both each pass keeps avgList
                            // and avgErrorList index-aligned.
                            var temp = MakeAveragetFeatureData(sourceList, out tempError);
                            avgList.Add(temp);
                            avgErrorList.Add(tempError);
                        }

                        //データが非空
                        var scatter = (ScatterChartViewModel)ChartConponentVMMerge;

                        // The four lists are appended together so index k of AverageData matches
                        // ErrorData, AverageBrush and AverageDataDescription; tiles without points
                        // add nothing, so k counts only tiles that had data.
                        scatter.AverageData.Add(avgList);
                        scatter.ErrorData.Add(avgErrorList);
                        // The tile's first brush colors its average series.
                        scatter.AverageBrush.Add(vm.Brush[0]);
                        scatter.AverageDataDescription.Add(vm.CellChartKey.ChartCaption);
                    }

                }

            }
            else
            {
                //全チャート
                foreach (ChartPositionColorViewModelBase vm in ChartConponentVMs)
                {
                    var dataDic = new Dictionary<object, List<IFeatureData>>();
                    var avgList = new List<IFeatureData>();
                    var avgErrorList = new List<IFeatureData>();

                    //各ExpressionFeatureInfoが属している者に対して、該当ファイル属性グループの集合を作る
                    foreach (List<IFeatureData> datas in vm.Data)
                    {
                        foreach (IFeatureData data in datas)
                        {
                            var key = data.DataDic[this.XValueName];

                            if (!dataDic.ContainsKey(key)) dataDic.Add(key, new List<IFeatureData>());

                            dataDic[key].Add(data);
                        }
                    }
                    //同じ値グループの平均値を求
                    if (dataDic.Keys.Count != 0)
                    {
                        // Calc Average.
                        foreach (object key in dataDic.Keys.OrderBy(k => k).ToList())
                        {
                            var sourceList = dataDic[key];
                            IFeatureData tempError;
                            var temp = MakeAveragetFeatureData(sourceList, out tempError);
                            avgList.Add(temp);
                            avgErrorList.Add(tempError);
                        }

                        //データが非空
                        var scatter = (ScatterChartViewModel)vm;
                        // Here the average series is stored on the chart itself; the lists are
                        // appended to and not cleared by this method.
                        scatter.AverageData.Add(avgList);
                        scatter.ErrorData.Add(avgErrorList);
                        scatter.AverageBrush.Add(scatter.Brush[0]);
                        scatter.AverageDataDescription.Add(vm.CellChartKey.ChartCaption);

                    }

                }
            }

        }

        #endregion
        #region SetCurveFitData

        private void SetCurveFitDataBase()
        {
            // Log-scale flags are read once and used both for preparing fit input and for drawing
            // the fitted line.
            var isLogScaleX = SettingBase.IsLogScaleX;
            var isLogScaleY = SettingBase.IsLogScaleY;
            // Formula 1 selects the logistic regression fit and 2 any other selected type; the
            // prepare step then uses the linear fit for 2.
            var formula = SettingBase.SelectedFitParameterViewModel.Type == typeof(LogisticsRegressionFitParameter) ? 1 : 2;

            {
                // Every view model here is treated as a ScatterChartViewModel.
                foreach (ScatterChartViewModel vm in this.ChartConponentVMs)
                {
                    var xvalsList = new List<List<float>>();
                    var yvalsList = new List<List<float>>();
                    var indexList = new List<int>();

                    // Fills one x/y list per average series that has enough points, and records
                    // that series' position in AverageData in indexList.
                    this.SetCurveFitDataBase_PrepareFitOriginalData(vm, xvalsList, yvalsList, indexList, formula);

                    // A chart with no fittable series is skipped entirely, so it gets no
                    // CurveFitData entries at all.
                    if (indexList.Count == 0)
                    {
                        continue;
                    }

                    // FitCurve returns one parameter object, possibly null, per submitted series
                    // in submission order.
                    var curveFitParamList = this.PythonToolProvider.FitCurve(xvalsList, yvalsList, formula);

                    var cnt = 0;
                    for (var mLoop = 0; mLoop < vm.AverageData.Count; mLoop++)
                    {
                        var tempList = new List<System.Windows.Point>();
                        var tempAxisInfoList = new List<FitPointData>();

                        IFitParameter curveFitParam = null;

                        // cnt counts every average series, not only the fitted ones, so fit
                        // results are looked up by the series' position in indexList.
                        int fitIndex = indexList.IndexOf(mLoop);
                        // Example: with three average series where only 0 and 2 were submitted,
                        // indexList is [0,2], so series 2 has fitIndex 1 and uses
                        // curveFitParamList[1], while series 1 takes the empty branch.
                        if (fitIndex >= 0 && curveFitParamList[fitIndex] != null)
                        {
                            curveFitParam = curveFitParamList[fitIndex];

                            // Samples 500 points of the fitted curve across the chart's X range,
                            // honoring the log scales.
                            tempList = curveFitParam.GetFitLineData(vm.SettingBase.MinX, vm.SettingBase.MaxX, isLogScaleX, isLogScaleY, 500);

                            //軸情報付け
                            var avgDesc = "";

                            if (vm.AverageDataDescription.Count > 0)
                            {
                                // AverageDataDescription was filled together with AverageData, so
                                // the same position gives this series' caption.
                                avgDesc = vm.AverageDataDescription[cnt];
                            }

                            // Each sampled point carries the fit's parameter string and the series
                            // caption.
                            var fitInfo = curveFitParam.GetParameterString(isLogScaleX, isLogScaleY);

                            foreach (var pt in tempList)
                            {
                                tempAxisInfoList.Add(new FitPointData { X = pt.X, Y = pt.Y, FitInfo = fitInfo, AvgDataDescription = avgDesc });
                            }

                            // Both branches add exactly one CurveFitData and one CurveFitParam
                            // entry per average series, keeping them aligned with AverageData;
                            // FitPointData gets an entry only for fitted series.
                            vm.CurveFitData.Add(tempAxisInfoList);
                            vm.CurveFitParam.Add(curveFitParam);

                            var lr50 = curveFitParam as LogisticsRegressionFitParameter;

                            var lastfitpoints = new List<FitPointData>();

                            // Only a logistic fit yields a midpoint (X50, Y50); a linear fit adds
                            // an empty point list.
                            if (lr50 != null)
                            {
                                lastfitpoints.Add(new FitPointData { X = lr50.X50, Y = lr50.Y50, FitInfo = lr50.GetParameterString(isLogScaleX, isLogScaleY), AvgDataDescription = avgDesc });
                            }

                            vm.FitPointData.Add(lastfitpoints);
                        }
                        else
                        {
                            vm.CurveFitData.Add(new List<FitPointData>());
                            vm.CurveFitParam.Add(null);
                        }

                        cnt++;
                    }
                }
            }
        }

        /// <summary>
        /// Converts each averaged point's X and Y column values to float and lets the chosen fit
        /// type's SetFittingData append them, with the log-scale flags, to xvals and yvals. cnt is
        /// the series' position in AverageData and is what indexList records.
        /// </summary>
        private void SetCurveFitDataBase_PrepareFitOriginalData(ScatterChartViewModel vm, List<List<float>> xvalsList, List<List<float>> yvalsList, List<int> indexList, int formula)
        {
            var cnt = 0;
            foreach (var avg in vm.AverageData)
            {
                var xvals = new List<float>();
                var yvals = new List<float>();

                foreach (var avgItem in avg)
                {
                    // Values are boxed objects; ChangeType to double then unboxing as double then
                    // narrowing to float needs a value convertible to double.
                    var tx = (float)(double)Convert.ChangeType(avgItem.DataDic[SelectedXColumnInfo.Name], typeof(double));
                    var ty = (float)(double)Convert.ChangeType(avgItem.DataDic[SelectedYColumnInfo.Name], typeof(double));

                    if (formula == 1)
                    {
                        LogisticsRegressionFitParameter.SetFittingData(tx, ty, SettingBase.IsLogScaleX, SettingBase.IsLogScaleY, xvals, yvals);
                    }
                    else if (formula == 2)
                    {
                        LinearFitParameter.SetFittingData(tx, ty, SettingBase.IsLogScaleX, SettingBase.IsLogScaleY, xvals, yvals);
                    }
                }

                // Only series with at least four values, counted after SetFittingData has
                // appended, are submitted; a three-point series is skipped and left out of
                // indexList.
                if (xvals.Count > 3)
                {
                    xvalsList.Add(xvals);
                    yvalsList.Add(yvals);
                    indexList.Add(cnt);
                }
                cnt++;
            }
        }

        #endregion

        /// <summary>
        /// Dispatches every component chart to the detail setup for the chart type; the casts throw
        /// if a chart's view model does not match the type its chart type selects.
        /// </summary>
        public void SetDetailViewModel(int chartType)
        {
            foreach (var vm in ChartConponentVMALLList)
            {
                if (chartType == 3)
                {
                    //円グラフ
                    SetDetailViewModelPie((PieChartViewModel)vm);
                }

                if (vm is ChartAxiesViewModelBase)
                {
                    //座標軸ベースのグラフ
                    switch (chartType)
                    {
                        //散布図
                        case 1:
                        //折れ線グラフ
                        case 22:
                        //順列別折れ線
                        case 21:
                            {
                                SetDetailViewModelScatterAndLine((ScatterChartViewModel)vm);
                            }
                            break;

                        //2D扱いのグラフ
                        case 23:
                            {
                                SetDetailViewModelHeatMap((HeatMapViewModel)vm);
                            }
                            break;

                        //ヒストグラム
                        case 2:
                            {
                                SetDetailViewModelHistogram((HistogramChartViewModel)vm);
                            }
                            break;

                        case 24:
                            {
                                SetDetailViewModelBar((BarChartViewModel)vm);
                            }
                            break;
                    }

                    // Common axis settings are applied to every axis-based chart, including chart
                    // types not listed in the switch.
                    SetDetailViewModelCommon((ChartAxiesViewModelBase)vm);

                }
            }
        }

        /// <summary>
        /// Finds the protocol feature setting for the selected table, falling back through the
        /// object link to its parent object table, then builds X and Y gate settings for object
        /// charts.
        /// </summary>
        public void SetGateSetting(int chartType)
        {
            FeatureSetting temmFetureSetting = null;
            // SingleOrDefault throws if several settings target the same node.
            temmFetureSetting = this.AnalysisProtocol.ImagingAnalysisProtocol.FeatureSettingList.SingleOrDefault(item => item.TargetNode == this.SelectedTableInfo.SourceName);

            var isNotFindFeatureInfo = false;
            if (temmFetureSetting == null)
            {
                isNotFindFeatureInfo = true;

                // Fallback: the selected table is looked up as an object link table, its link
                // entry gives the parent object table, and that table's source name is the node
                // whose feature setting is used.
                var tableInfoList = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetTableInfo();
                var targetTableInfo = tableInfoList.SingleOrDefault(item => item.OriginalType == EOriginalTableType.ObectLinkData
                                                               && item.SourceName == this.SelectedTableInfo.SourceName);
                var linkInfoList = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetLinkInfo();
                // First throws if no link entry names this link table.
                var parentObjectTableName = linkInfoList.Where(item => item.ObjectLinkTableName == targetTableInfo.Name).First().TargetObjectTableName;

                var treeName = tableInfoList.Single(item => item.Name == parentObjectTableName).SourceName;

                temmFetureSetting = this.AnalysisProtocol.ImagingAnalysisProtocol.FeatureSettingList.SingleOrDefault(item => item.TargetNode == treeName);
            }

            FeatureSetting tempFeatureSettingX = null;
            FeatureSetting tempFeatureSettingY = null;
            // X/Y settings are built only for object (cell) charts, which carry the gates. Otherwise both stay null and are still
            // pushed to every chart below, clearing any earlier gate settings.
            if (temmFetureSetting != null
                && this.ChartMode == EChartMode.Object)
            {
                #region --- 散布図　ヒストグラム
                // Scatter (1) and histogram (2) get an X setting; the Y setting below is built
                // only when the chartType argument is 1.
                if (this.ChartType == 1
                    || this.ChartType == 2)
                {
                    #region --- X軸属性設置

                    // The protocol maps each object table to pairs of feature info and column
                    // info; the pair whose column matches the selected X column supplies the
                    // feature.
                    var analysisObjAndTableNameDict = ProtocolProvider.GetObjectTablesPairs(this.AnalysisProtocol);
                    var tableInfoList = analysisObjAndTableNameDict.Keys;

                    var tableInfo = tableInfoList.Single(item => item.Name == this.SelectedTableInfo.Name);
                    var objAndColInfoList = analysisObjAndTableNameDict[tableInfo];

                    var pair = objAndColInfoList.SingleOrDefault(pair2 => pair2.Item2.Name == this.SelectedXColumnInfo.Name);

                    if (pair != null)
                    {
                        // The cloned feature info, not the one in the pair, is what gets edited
                        // and stored in the new setting.
                        var tempFeatureInfo = pair.Item1.Clone() as IFeatureInfo;

                        if (isNotFindFeatureInfo)
                        {
                            // In the fallback case the setting targets the selected table's own
                            // source node as a single node, and the feature's TargetObjectName is
                            // cleared; otherwise node and node type are copied from the found
                            // setting.
                            tempFeatureSettingX = new FeatureSetting() { TargetNode = this.SelectedTableInfo.SourceName, TargetNodeType = NodeType.Single };

                            tempFeatureInfo.TargetObjectName = null;

                        }
                        else
                        {
                            tempFeatureSettingX = new FeatureSetting() { TargetNode = temmFetureSetting.TargetNode, TargetNodeType = temmFetureSetting.TargetNodeType };
                        }

                        // Expression features go into ExpressionFeatureInfoList; any other feature
                        // is cast to FeatureInfo and goes into FeatureInfoList.
                        if (tempFeatureInfo is ExpressionFeatureInfo)
                        {
                            tempFeatureSettingX.ExpressionFeatureInfoList = new List<ExpressionFeatureInfo>();
                            tempFeatureSettingX.ExpressionFeatureInfoList.Add((ExpressionFeatureInfo)tempFeatureInfo);
                        }
                        else
                        {
                            tempFeatureSettingX.FeatureInfoList = new List<FeatureInfo>();
                            tempFeatureSettingX.FeatureInfoList.Add((FeatureInfo)tempFeatureInfo);
                        }
                    }

                    #endregion

                    if (chartType == 1)
                    {
                        #region --- Y軸属性設置

                        var pairy = objAndColInfoList.SingleOrDefault(pair2 => pair2.Item2.Name == this.SelectedYColumnInfo.Name);

                        if (pairy != null)
                        {
                            // The Y pair is looked up again with Single, which finds the same pair
                            // pairy already matched.
                            var tempFeatureInfoY = objAndColInfoList.Single(pair2 => pair2.Item2.Name == this.SelectedYColumnInfo.Name).Item1.Clone() as IFeatureInfo;

                            if (isNotFindFeatureInfo)
                            {
                                tempFeatureSettingY = new FeatureSetting() { TargetNode = this.SelectedTableInfo.SourceName, TargetNodeType = NodeType.Single };

                                tempFeatureInfoY.TargetObjectName = null;

                            }
                            else
                            {
                                tempFeatureSettingY = new FeatureSetting() { TargetNode = temmFetureSetting.TargetNode, TargetNodeType = temmFetureSetting.TargetNodeType };
                            }

                            if (tempFeatureInfoY is ExpressionFeatureInfo)
                            {
                                tempFeatureSettingY.ExpressionFeatureInfoList = new List<ExpressionFeatureInfo>();
                                tempFeatureSettingY.ExpressionFeatureInfoList.Add((ExpressionFeatureInfo)tempFeatureInfoY);
                            }
                            else
                            {
                                tempFeatureSettingY.FeatureInfoList = new List<FeatureInfo>();
                                tempFeatureSettingY.FeatureInfoList.Add((FeatureInfo)tempFeatureInfoY);
                            }
                        }

                        #endregion
                    }
                }

                #endregion
            }

            // Both settings are pushed to every axis-based chart even when null, replacing earlier
            // gate settings.
            foreach (var item in this.ChartConponentVMALLList)
            {
                if (item is ChartAxiesViewModelBase)
                {
                    //座標軸ベースのグラフ
                    ((ChartAxiesViewModelBase)item).FeatureSettingX = tempFeatureSettingX;
                    ((ChartAxiesViewModelBase)item).FeatureSettingY = tempFeatureSettingY;
                }
            }

            // The same settings are also kept on this view model.
            this.FeatureSettingX = tempFeatureSettingX;
            this.FeatureSettingY = tempFeatureSettingY;

        }

        #endregion
        #endregion
    }
}
