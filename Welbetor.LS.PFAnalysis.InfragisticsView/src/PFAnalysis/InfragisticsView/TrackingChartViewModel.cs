/*
 * Drives an object-tracking chart that draws tracked objects from a feature database as either a
 * scatter or a histogram. Intialize stores the protocol and database, then UpdateColumnList picks
 * the first non-gated tracking table with data and builds a TrackingChartSettingViewModel for it.
 * When a chart is built, SetIChartData looks up a loader by the selected chart table's two data
 * elements, and the loader fills each tile's Data with one feature list per category. CalcMinMax
 * derives axis ticks from the per-well statistics table. Jump, clipping and CSV commands map chart
 * features back to tracking IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;
using System.Xml.Serialization;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Chart view model for tracking tables; TrakingChartMode switches between Scatter and
    /// Histogram, and the commands below switch it and then call CreateChart.
    /// </summary>
    public class TrackingChartViewModel : ChartViewModelBase, IDisposable, ICloneable
    {
        /// <summary>
        /// Maps the selected chart table's (DataElement1, DataElement2) pair to the loader that
        /// fills one tile; the loaders are bound to this instance, which is why Clone rebuilds this
        /// map.
        /// </summary>
        private Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataDic;
        /// <summary>
        /// The constructor registers nine pairs: (Unknown, Unknown) plus each of Dose, Series,
        /// WellCol and WellRow paired with Unknown in either position. For example, (Dose, Unknown)
        /// and (Unknown, Dose) both reach SetIChartData_Dose. Any pair not registered here makes
        /// the lookup in SetIChartData throw KeyNotFoundException.
        /// </summary>
        public TrackingChartViewModel(Action<ChartViewModelBase, int> cloneChartToAnotherTab) : base()
        {
            this.ChartMode = EChartMode.Tracking;
            this.ChartContextMenuMode = EChartContextMenuMode.Tracking;

            this.CloneChartToAnotherTab = cloneChartToAnotherTab;

            this.SetIChartDataDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>();
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Unknown), SetIChartData_Unknown);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Dose, EChartTableElement.Unknown), SetIChartData_Dose);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Dose), SetIChartData_Dose);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Series, EChartTableElement.Unknown), SetIChartData_Series);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Series), SetIChartData_Series);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellCol, EChartTableElement.Unknown), SetIChartData_WellCol);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.WellCol), SetIChartData_WellCol);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellRow, EChartTableElement.Unknown), SetIChartData_WellRow);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.WellRow), SetIChartData_WellRow);
        }

        #region interface methods
        /// <summary>
        /// UpdateColumnList always runs, even with a null database, where it returns false; in that
        /// case or when no table qualifies, the columns are reset and no Setting is created.
        /// Otherwise the axes are shown and Setting is built for the table UpdateColumnList
        /// selected.
        /// </summary>
        public void Intialize( AnalysisProtocol protocol, FeatureDB featureDataBase)
        {
            this.AnalysisProtocol = protocol;
            this.FeatureDataBase = featureDataBase;
            bool result = this.UpdateColumnList();

            if (featureDataBase == null || !result)
            {
                this.ResetColumn();
            }
            else
            {    
                this.SetAxisVisible();
                IsOnMouseXAxisGrid = true;
                IsOnMouseYAxisGrid = true;
                this.Setting = new TrackingChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.TrakingChartMode, this.ChartContextMenuMode);

            }
        }

        /// <summary>
        /// Typed view of SettingBase. The getter casts, so it needs SettingBase to hold a
        /// TrackingChartSettingViewModel or null. The setter raises change notices under both names
        /// so bindings to either one refresh.
        /// </summary>
        public TrackingChartSettingViewModel Setting
        {
            get { return (TrackingChartSettingViewModel)this.SettingBase; }
            set
            {
                this.SettingBase = value;
                this.RaisePropertyChanged("Setting");
                this.RaisePropertyChanged("SettingBase");
            }
        }

        /// <summary>
        /// Starts as Scatter, so a new chart shows both the X and Y column selectors.
        /// </summary>
        private ETrakingChartMode trakingChartMode = ETrakingChartMode.Scatter;
        public ETrakingChartMode TrakingChartMode
        {
            get { return trakingChartMode; }
            set
            {
                this.trakingChartMode = value;
                // ChartType is set to the enum's numeric value; JumpFromImageView compares
                // ChartType with 1 to decide whether to read a Y value.
                this.ChartType = (int)value;
                this.SetAxisVisible();

                this.RaisePropertyChanged("StatsChartMode");
                this.RaisePropertyChanged("ChartType");
            }
        }

        /// <summary>
        /// Both column lists come from the table named by the argument, while the new Setting is
        /// built from SelectedTableInfo.SourceName. Callers must therefore pass a name that matches
        /// the selected table.
        /// </summary>
        public override void TableInfoChangedIntialize(string tableInfoSourceName)
        {
            this.XColumnsList = this.FeatureDataBase.GetColumnInfo(tableInfoSourceName, true);
            this.YColumnsList = this.FeatureDataBase.GetColumnInfo(tableInfoSourceName, true);
            this.Setting = new TrackingChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.TrakingChartMode, ChartContextMenuMode);
        }

        public override bool IsUnnessesaryAxies()
        {
            return false;
        }

        /// <summary>
        /// The Y column selector is shown only in Scatter mode; a histogram uses X alone.
        /// </summary>
        public override void SetAxisVisible()
        {
            this.IsVisibleTableCenter = true;
            this.IsVisibleColumnX = true;
            this.IsVisibleColumnY = this.TrakingChartMode == ETrakingChartMode.Scatter ? true : false;
        }

        // 他のメソッドで呼ぶ際は、UpdateColumnListWithoutTableInfoを呼ぶ
        public override bool UpdateColumnList()
        {
            // The chart and columns are cleared before any database check, so a null database
            // still leaves an empty chart.
            this.ChartClear();

            this.ResetColumn();

            if (this.FeatureDataBase == null)
                return false;

            // get only pfa table name
            List<TableInfo> infos = this.FeatureDataBase.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.ObjectTrackingData && table.GateName == null && featureDBChartManager.IsExistData(table.Name)).ToList();

            // set the list of TableInfo for combo box's SelectableItems
            this.TableList = infos;

            // select head column
            this.SelectedTableInfo = this.TableList.FirstOrDefault();
            // Setting both the current and previous selections to the same table stops
            // ViewSettingOpenCommand from rebuilding Setting for a table that has not changed.
            // Both are null when no table qualifies.
            this.PreviousSelectedTableInfo = this.TableList.FirstOrDefault();

            // True only when at least one tracking table passed the filter; Intialize relies on
            // this to choose between reset and setup.
            return infos.Count > 0 ? true : false;
        }

        // axisComboIndexのみ変えたいときなどに使用 
        public override void UpdateColumnListWithoutTableInfo()
        {
            // Both column lists and selections are cleared before they are rebuilt, so stale
            // column picks are not carried into the new lists.
            this.XColumnsList.Clear();
            this.YColumnsList.Clear();
            this.SelectedXColumnInfo = null;
            this.SelectedYColumnInfo = null;
            // Throws if SelectedTableInfo is null. It passes the table's Name, whereas Intialize
            // and ViewSettingOpenCommand use SourceName.
            this.TableInfoChangedIntialize(this.SelectedTableInfo.Name);

            IsOnMouseXAxisGrid = true;
            IsOnMouseYAxisGrid = true;
        }

        /// <summary>
        /// Decides whether the chart can be drawn. Scatter needs X and Y columns from the same
        /// table and a selected chart table in Setting. Histogram needs only an X column. Any other
        /// mode passes.
        /// </summary>
        public override bool CheckAxis()
        {
            if (this.TrakingChartMode == ETrakingChartMode.Scatter)
            {
                if (this.SelectedXColumnInfo == null || this.SelectedYColumnInfo == null || this.SelectedXColumnInfo.TableID != this.SelectedYColumnInfo.TableID || this.Setting == null || (this.Setting != null && this.Setting.SelectedChartTable == null))
                {
                    return false;
                }
            }
            else
            {
                if (this.trakingChartMode == ETrakingChartMode.Histogram)
                {
                    if (this.SelectedXColumnInfo == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Every tile in ChartConponentVMTileList gets its Data filled by the loader chosen from
        /// the current chart table. Each call overwrites dataLegend, so the legend returned is the
        /// one from the last tile, or null when there are no tiles.
        /// </summary>
        public override List<string> SetIChartData()
        {
            List<string> dataLegend = null;
            // CalcChartKeysのみでは、Categoryで表示できるグラフの範囲で取得されてしまうため、
            //　SettingのレイアウトIDから直接Categoryの条件を取得する。
            //　例えば、96wellではTabだが、Commonは、1箇所だけなので、すべての範囲の条件で取得する
            foreach (var cells in this.ChartConponentVMTileList)
            {
                CellChartKey cellKey = cells.CellChartKey;
                // The key is read from SettingBase on every pass. All tiles therefore use the same
                // loader for one call.
                Tuple<EChartTableElement, EChartTableElement> tableConfigures = new Tuple<EChartTableElement, EChartTableElement>(SettingBase.SelectedChartTable.DataElement1, SettingBase.SelectedChartTable.DataElement2);
                dataLegend = this.SetIChartDataDic[tableConfigures](cells, this.SelectedTableInfo);
            }
            return dataLegend;
        }

        /// <summary>
        /// Loader used when neither data element is set: all tracking objects from every well in
        /// the tile's key are merged into a single list, so the tile gets exactly one Data entry.
        /// </summary>
        public List<string> SetIChartData_Unknown(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey cellKey = chartComponentVM.CellChartKey;
            var features = new List<IFeatureData>();
            foreach (WellInfo wellInfo in cellKey.WellInfos)
            {
                // objectTrackingの取得
                List<IFeatureData> featureList = featureDBChartManager.GetTrackingDataInWell(tbInfo.SourceName, wellInfo.ID);
                if (featureList != null && featureList.Count > 0)
                {
                    // Wells that return null or no objects are skipped, so the merged list can
                    // still be empty and is added anyway.
                    features.AddRange(featureList.ToList());

                }
            }
            chartComponentVM.Data.Add(features);

            return MakeColorDataLegend(cellKey, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// Adds one feature list per (dose, series) pair, with dose in the outer loop. For example,
        /// Doses {1, 10} and Series {1, 2} give four lists in the order (1,1), (1,2), (10,1),
        /// (10,2). Each list merges the tracking objects of every well whose reagent has that dose
        /// and series.
        /// </summary>
        public List<string> SetIChartData_Series(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey cellKey = chartComponentVM.CellChartKey;
            foreach (decimal d in cellKey.Doses)
            {
                foreach (int s in cellKey.Series)
                {
                    List<IFeatureData> features = new List<IFeatureData>();
                    // The filter reads .Value on DoseAmount and WellSeries, so a reagent with
                    // either one unset throws InvalidOperationException.
                    List<int> wellIDs = cellKey.ReagentInfos.Where(item => item.DoseAmount.Value == d && item.WellSeries.Value == s).Select(item => item.WellID).ToList();

                    foreach (int id in wellIDs)
                    {
                        // objectTrackingの取得
                        List<IFeatureData> featureList = featureDBChartManager.GetTrackingDataInWell(tbInfo.SourceName, id);
                        if (featureList != null && featureList.Count > 0)
                        {
                            features.AddRange(featureList.ToList());
                        }
                    }
                    // An empty list is still added when no well matches, so the tile's lists stay
                    // aligned with the dose-by-series grid.
                    chartComponentVM.Data.Add(features);
                }
            }

            return MakeColorDataLegend(cellKey, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// Same grouping as SetIChartData_Series, but series is the outer loop. With Series {1, 2}
        /// and Doses {1, 10} the lists come in the order (s1,d1), (s1,d10), (s2,d1), (s2,d10).
        /// </summary>
        public List<string> SetIChartData_Dose(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey cellKey = chartComponentVM.CellChartKey;
            foreach (int s in cellKey.Series)
            {
                foreach (decimal d in cellKey.Doses)
                {
                    List<IFeatureData> features = new List<IFeatureData>();
                    List<int> wellIDs = cellKey.ReagentInfos.Where(item => item.DoseAmount.Value == d && item.WellSeries.Value == s).Select(item => item.WellID).ToList();

                    foreach (int id in wellIDs)
                    {
                        // objectTrackingの取得
                        List<IFeatureData> featureList = featureDBChartManager.GetTrackingDataInWell(tbInfo.SourceName, id);
                        if (featureList != null && featureList.Count > 0)
                        {
                            features.AddRange(featureList.ToList());
                        }
                    }

                    chartComponentVM.Data.Add(features);
                }
            }
            return MakeColorDataLegend(cellKey, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// Adds one list per (row, column) cell, with rows in the outer loop. For example, WellRows
        /// {1, 2} and WellCols {1, 2, 3} give six lists: row 1 columns 1 to 3, then row 2 columns 1
        /// to 3. Each list holds the tracking objects of the wells at that position.
        /// </summary>
        public List<string> SetIChartData_WellCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey cellKey = chartComponentVM.CellChartKey;
            foreach (int row in cellKey.WellRows)
            {
                foreach (int col in cellKey.WellCols)
                {
                    var features = new List<IFeatureData>();
                    List<int> wellIDs = cellKey.WellInfos.Where(item => item.Row == row && item.Column == col).Select(item => item.ID).ToList();

                    foreach (int id in wellIDs)
                    {
                        // objectTrackingの取得
                        List<IFeatureData> featureList = featureDBChartManager.GetTrackingDataInWell(tbInfo.SourceName, id);
                        if (featureList != null && featureList.Count > 0)
                        {
                            features.AddRange(featureList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(features);
                }
            }
            return MakeColorDataLegend(cellKey, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// Same per-cell grouping as SetIChartData_WellCol, but columns are the outer loop, so the
        /// lists run down each column before moving to the next.
        /// </summary>
        public List<string> SetIChartData_WellRow(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey cellKey = chartComponentVM.CellChartKey;
            foreach (int col in cellKey.WellCols)
            {
                foreach (int row in cellKey.WellRows)
                {
                    var features = new List<IFeatureData>();
                    List<int> wellIDs = cellKey.WellInfos.Where(item => item.Row == row && item.Column == col).Select(item => item.ID).ToList();

                    foreach (int id in wellIDs)
                    {
                        // objectTrackingの取得
                        List<IFeatureData> featureList = featureDBChartManager.GetTrackingDataInWell(tbInfo.SourceName, id);
                        if (featureList != null && featureList.Count > 0)
                        {
                            features.AddRange(featureList.ToList());
                        }
                    }

                    chartComponentVM.Data.Add(features);
                }
            }
            return MakeColorDataLegend(cellKey, this.Setting.SelectedChartTable);
        }
        //表示を違和感がなくなるように微調整して表示
        public override bool CalcMinMax(List<CellChartKey> list, CellChartKey commanKey, ref List<decimal> xTickList, ref List<decimal> yTickList)
        {
            // Scatter builds X and Y ticks from the two selected columns. Histogram builds X from
            // the column, and Y is either fixed or derived from object counts. Any null tick list
            // makes the method return false.
            if (this.TrakingChartMode == ETrakingChartMode.Scatter)
            {
                xTickList = this.CalcMinMax(list, commanKey, this.SelectedXColumnInfo);
                yTickList = this.CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else
            {
                if (this.TrakingChartMode == ETrakingChartMode.Histogram)
                {
                    xTickList = this.CalcMinMax(list, commanKey, this.SelectedXColumnInfo);
                    // The 0 to 100 range is chosen when the category's text contains "100". For
                    // any other category, the Y range comes from the average object count per
                    // well.
                    if (Setting.SelectedCellChartCategory.ToString().Contains("100"))
                    {
                        //グリットライン固定
                        yTickList = new List<decimal>();
                        yTickList.Add(0);
                        yTickList.Add(100.0M);
                    }
                    else
                    {
                        yTickList = this.CalcMinMaxYaxisHistogram(list, commanKey, this.SelectedXColumnInfo);
                    }
                    if (xTickList == null)
                    {
                        return false;
                    }
                }
            }

            if (xTickList == null)
            {
                return false;
            }

            if (yTickList == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the statistics-table columns holding the Min and Max of the selected column.
        /// The tick range then runs from the smallest per-well minimum to the largest per-well
        /// maximum, and AdjustMinMax turns it into ticks. For example, per-well minimums 2 and 5
        /// with maximums 40 and 60 give AdjustMinMax(2, 60).
        /// </summary>
        private List<decimal> CalcMinMax(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            if (selectedColumnInfo == null)
            {
                return null;
            }

            var staColumns = this.FeatureDataBase.GetColumnInfo(STAData.Table_Name(this.SelectedTableInfo.SourceName), true);
            ColumnInfo selectColumn = selectedColumnInfo;
            var minCols = staColumns.Where(staColmun => staColmun.STATargetColumnID == selectColumn.ID && (staColmun.GroupFunction.HasValue ? staColmun.GroupFunction.Value == GroupFunctionType.Min : false));
            // SingleOrDefault throws if more than one statistics column targets the same column
            // with Min, and gives null if there is none.
            ColumnInfo minCol = minCols.SingleOrDefault();
            var maxCols = staColumns.Where(staColmun => staColmun.STATargetColumnID == selectColumn.ID && (staColmun.GroupFunction.HasValue ? staColmun.GroupFunction.Value == GroupFunctionType.Max : false));
            ColumnInfo maxCol = maxCols.SingleOrDefault();
            // First throws on an empty list instead of returning null.
            CellChartKey key = wellkeys.First();
            if (key == null)
            {
                return null;
            }

            List<IFeatureData> staData;
            //群平均の場合
            if (this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Series) ||
                this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Series))
            {
                staData = featureDBChartManager.GetGroupStaDataForMinMax(this.SelectedTableInfo.SourceName, commonKey.Series, commonKey.Doses);
            }
            else
            {
                staData = featureDBChartManager.GetStaDataForMinMax(this.SelectedTableInfo.SourceName, commonKey.WellIDs);
            }
            if (staData == null || staData.Count < 1)
            {
                return null;
            }

            // Convert.ChangeType accepts any numeric type stored in DataDic. A missing column name
            // in DataDic throws.
            decimal min = staData.Min(data => (decimal)Convert.ChangeType(data.DataDic[minCol.Name], typeof(decimal)));
            decimal max = staData.Max(data => (decimal)Convert.ChangeType(data.DataDic[maxCol.Name], typeof(decimal)));

            return this.AdjustMinMax(min, max);
        }

        /// <summary>
        /// The histogram's Y ticks run from zero to the average number of objects per well. The
        /// count comes from the statistics column that counts the tracking table's ID column. For
        /// example, per-well counts 10, 20 and 30 give ticks [0, 20].
        /// </summary>
        private List<decimal> CalcMinMaxYaxisHistogram(List<CellChartKey> chartKeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            if (selectedColumnInfo == null)
            {
                return null;
            }

            if (chartKeys.Count == 0)
            {
                return null;

            }

            var objectColumns = this.FeatureDataBase.GetColumnInfo(this.SelectedTableInfo.Name, false);
            var staColumns = this.FeatureDataBase.GetColumnInfo(STAData.Table_Name(this.SelectedTableInfo.SourceName), true);
            ColumnInfo idColumn = objectColumns.Single(item => item.Name == "ID");
            // Single throws unless exactly one statistics column counts the ID column of the
            // selected table.
            ColumnInfo objectCountColumn = staColumns.Single(item => item.STATargetTableID != null && item.STATargetColumnID != null && item.GroupFunction != null && item.STATargetTableID == this.SelectedTableInfo.ID && item.STATargetColumnID == idColumn.ID && item.GroupFunction == GroupFunctionType.Count);

            var staData = new List<IFeatureData>();

            staData = featureDBChartManager.GetStaDataForMinMax(this.SelectedTableInfo.SourceName, commonKey.WellIDs.ToList());
            if (staData == null)
            {
                return null;
            }

            // This is an unboxing cast, so the stored count must be a boxed int or
            // InvalidCastException is thrown.
            List<int> objectCounts = staData.Select(item => (int)item.DataDic[objectCountColumn.Name]).ToList();

            if (objectCounts.Count == 0)
            {
                return null;
            }

            decimal average = (decimal)objectCounts.Average();

            return new List<decimal>() { 0, average };
        }

        /// <summary>
        /// Highlights chart points for jump items that refer to the selected table, either by tree
        /// name with no node name or by node name. Track IDs from all matching items are pooled
        /// without duplicates.
        /// </summary>
        public override void JumpFromImageView(List<JumpInfoItem> items)
        {
            if (this.SelectedTableInfo == null)
            {
                return;
            }

            var list = new List<JumpInfoItem>();

            foreach (var item in items)
            {
                if ((item.TreeName == this.SelectedTableInfo.SourceName && item.NodeName == null) || item.NodeName == this.SelectedTableInfo.SourceName)
                {
                    list.Add(item);
                }
            }
            HashSet<Int64> highlightTrackIDs = new HashSet<Int64>();
            foreach (var item in list)
            {
                foreach (Int64 id in item.TrackIDs)
                {
                    highlightTrackIDs.Add(id);
                }

            }

            // A single highlight point is computed only when exactly one item matched and it
            // carries exactly one track ID. Otherwise the charts get the ID set with highlighting
            // disabled.
            bool enableHighLight = (list.Count == 1 && list.First().TrackIDs.Count == 1);

            foreach (var comVM in this.ChartConponentVMs)
            {
                if (comVM is ScatterChartViewModel)
                {
                    Point? highLightPoint = null;
                    if (enableHighLight)
                    {
                        Int64 trackID = highlightTrackIDs.First();
                        // Only positive track IDs are looked up. For other IDs highLightPoint
                        // stays null.
                        if (trackID > 0)
                        {
                            IFeatureData data = this.FeatureDataBase.SelectTrackingObjectInTrackID(this.SelectedTableInfo.SourceName, trackID);
                            double x = (double)Convert.ChangeType(data.DataDic[this.SelectedXColumnInfo.Name], typeof(double));
                            double y = 0;
                            // Y is read from the Y column only when ChartType equals 1; otherwise
                            // the point sits at Y = 0.
                            if (this.ChartType == 1)
                            {
                                y = (double)Convert.ChangeType(data.DataDic[this.SelectedYColumnInfo.Name], typeof(double));
                            }
                            highLightPoint = new Point() { X = x, Y = y };
                        }
                    }
                    (comVM as ScatterChartViewModel).HighLightScatter(enableHighLight, highlightTrackIDs, ObjectTrackingData.GetIDColumnName(), highLightPoint);
                }
                else if (comVM is HistogramChartViewModel)
                {
                    (comVM as HistogramChartViewModel).HighLightHistogram(enableHighLight, highlightTrackIDs, ObjectTrackingData.GetIDColumnName());
                }
            }
        }

        /// <summary>
        /// 引数の情報から，JumpInfoデータを作成
        /// </summary>
        public override List<JumpInfoItem> MakeJumpInfoItems(List<IFeatureData> features)
        {
            // Expands each clicked feature into every object sharing its tracking number in the
            // same well, then builds jump items from that expanded list through
            // MakeJumpInfoItemsBase.
            List<IFeatureData> trackingObjs = new List<IFeatureData>();
            foreach (var data in features)
            {
                // Both reads are unboxing casts, so the ID must be stored as Int64 and the well ID
                // as int, or InvalidCastException is thrown.
                Int64 trackingNumber = (Int64)data.DataDic[ObjectTrackingData.GetIDColumnName()];
                int wellID = (int)data.DataDic[ObjectTrackingData.GetWellIDColumnName()];
                List<IFeatureData> trackingData = featureDBChartManager.GetObjectDataInTrackingNumber(this.SelectedTableInfo.SourceName, trackingNumber, wellID);
                if (trackingData != null && trackingData.Count > 0)
                {
                    trackingObjs.AddRange(trackingData.ToList());
                }
            }

            return this.MakeJumpInfoItemsBase(trackingObjs);
        }

        public override void JumpClipedAreaUnderMouserChartCommand_Exec(ChartViewModelBase vm)
        {
            // The clipping work runs through the wait window's ShowDialog. The window is owned by
            // the main window so it stays on top while the work runs.
            var wait = new WaitTimeWindow();
            wait.Owner = Application.Current.MainWindow;
            wait.Title = "Clipping";
            wait.Message = "Clipping";
            wait.Width = 250;
            // Collects the clipped features from every axis view model and expands them to whole
            // tracks. After setting tree and node names, it raises JumpInfoItemsChanged.
            Action ac = () =>
            {
                List<IFeatureData> trackingFeatures = new List<IFeatureData>();
                foreach (var chartAxisVM in this.ChartAxiesVMs)
                {
                    List<IFeatureData> clipedfeatures = this.GetClipedFeatures(chartAxisVM);
                    if (clipedfeatures != null && clipedfeatures.Count > 0)
                    {
                        trackingFeatures.AddRange(clipedfeatures.ToList());
                    }
                }
                var jumpInfoItems = this.MakeJumpInfoItems(trackingFeatures);
                SetTreeNameAndNodeNameForJumpInfoItems(jumpInfoItems);
                // Dispatcher.Invoke runs the change notice on the UI thread whatever thread runs
                // this action.
                Application.Current.Dispatcher.Invoke(() => { this.JumpInfoItemsChanged(jumpInfoItems); });
            };
            wait.ShowDialog(ac);
        }

        public override void SaveCSVCommand_Exec()
        {
            // The HashSet keeps each tracking ID once, even when the same track appears in several
            // axis view models or lists.
            HashSet<Int64> highlightTrackIDs = new HashSet<Int64>();

            foreach (var chartAxisVM in this.ChartAxiesVMs)
            {
                foreach (var list in chartAxisVM.Data)
                {
                    foreach (var data in list)
                    {
                        Int64 trackingNum = (Int64)data.DataDic[ObjectTrackingData.GetIDColumnName()];
                        highlightTrackIDs.Add(trackingNum);
                    }
                }
            }
            List<Int64> idList = highlightTrackIDs.ToList();
            // The unique IDs are written out for the selected table, and then the report folder
            // view is told to refresh.
            WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforTrackingInfo(idList, this.SelectedTableInfo, "Chart");
            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
        }

        public override void SaveHeatMapCommand_Exec()
        {
            // Heat-map export is not available for this chart, and calling it always throws.
            throw new Exception("Cell Chart can't save Heatmap data");
        }

        public override ICommand ViewSettingOpenCommand
        {
            get
            {
                // The command is created on first access and cached. It can run only while a table
                // is selected.
                return viewSettingOpenCommand ?? (this.viewSettingOpenCommand = new RelayCommand(
                    () =>
                    {
                        // Setting is rebuilt only when the selected table differs from the one it
                        // was built for. This keeps the user's settings while the table stays the
                        // same.
                        if (this.SelectedTableInfo != null && this.SelectedTableInfo != this.PreviousSelectedTableInfo)
                        {
                            this.PreviousSelectedTableInfo = this.SelectedTableInfo;
                            this.Setting = new TrackingChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.TrakingChartMode, this.ChartContextMenuMode);
                        }

                        // The dialog edits one copy, and a second copy holds the state to restore
                        // on cancel. The live Setting is never edited directly.
                        TrackingChartSettingViewModel vm = this.Setting.Clone() as TrackingChartSettingViewModel;
                        TrackingChartSettingViewModel rollBackVM = this.Setting.Clone() as TrackingChartSettingViewModel;
                        // Lets the dialog apply the edited copy and redraw without closing. It is
                        // cleared after the dialog so the copy holds no link back to this view
                        // model.
                        vm.CreateChart = () =>
                        {
                            this.Setting = vm;
                            this.CreateChart();
                        };

                        CellChartViewSettingWindow window = new CellChartViewSettingWindow();
                        window.DataContext = vm;
                        window.Owner = Welbetor.LS.PF.ControlLibrary.ViewModelBase.GetTargetWindow(this);

                        this.BeforeShowingViewSetting();

                        bool? dialogResult = window.ShowDialog();
                        // OK keeps the edited copy and Cancel restores the saved copy; both redraw
                        // and report the outcome. A null result changes nothing.
                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            this.Setting = vm;
                            this.CreateChart();
                            this.ClosedViewSetting(true);
                        }
                        else if (dialogResult.HasValue && dialogResult.Value == false)
                        {
                            this.Setting = rollBackVM;
                            this.CreateChart();
                            this.ClosedViewSetting(false);
                        }

                        vm.CreateChart = null;
                    },
                    () => { return this.SelectedTableInfo != null; }));
            }
        }
        public override ICommand ChangeScatterCommand
        {
            get
            {
                // The command parameter's text is parsed as an int for ChangeItemTemplate, so a
                // non-numeric parameter throws FormatException.
                return changeScatterCommand ?? (this.changeScatterCommand = new RelayCommand<object>(
                    (ctrl) =>
                    {
                        this.ChangeItemTemplate(int.Parse(ctrl.ToString()));
                        // TrakingChartMode is set before CreateChart so the chart is built with
                        // the new mode's axis visibility. GateAnalysisType is also cleared before
                        // the rebuild.
                        this.TrakingChartMode = ETrakingChartMode.Scatter;
                        this.GateAnalysisType = null;
                        this.CreateChart();
                    }, (ctrl) => { return this.SelectedTableInfo != null; }));
            }
        }
        public override ICommand ChangeHistogramCommand
        {
            get
            {
                return changeHistogramCommand ?? (this.changeHistogramCommand = new RelayCommand<object>(
                    (ctrl) =>
                    {
                        this.ChangeItemTemplate(int.Parse(ctrl.ToString()));
                        this.TrakingChartMode = ETrakingChartMode.Histogram;
                        this.GateAnalysisType = null;
                        this.CreateChart();
                    }, (ctrl) => { return this.SelectedTableInfo != null; }));
            }
        }
        public override ICommand ChangePieCommand
        {
            // Returns the cached field as is, with no lazy creation as the scatter and histogram
            // commands have.
            get { return changePieCommand; }
        }
        /// <summary>
        /// Chart types this view does not offer return null commands.
        /// </summary>
        public override ICommand ChangeDoseLineCommand
        {
            get { return null; }
        }
        public override ICommand ChangeTimeLineCommand
        {
            get { return null; }
        }

        public override ICommand ChangeHeatMapCommand
        {
            get { return null; }
        }
        public override ICommand ChangeBarCommand
        {
            get { return null; }
        }
        #endregion

        #region memberunckable
        public override void Dispose()
        {
        }

        public override object Clone()
        {
            // MemberwiseClone copies references. The handler map would still hold delegates bound
            // to this instance, so it is replaced with RebindHandlers' result for cloneVM. Setting
            // is replaced with its own clone so the two charts do not share settings.
            TrackingChartViewModel cloneVM = this.MemberwiseClone() as TrackingChartViewModel;
            cloneVM.SetIChartDataDic = RebindHandlers(this.SetIChartDataDic, cloneVM);
            cloneVM.Setting = this.Setting.Clone() as TrackingChartSettingViewModel;
            this.CloneBase(cloneVM);
            return cloneVM;
        }
        #endregion
    }
}
