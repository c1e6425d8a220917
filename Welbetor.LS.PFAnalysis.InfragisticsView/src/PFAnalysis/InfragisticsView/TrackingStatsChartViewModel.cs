/*
 * Builds and drives a chart over well and well-group statistics read from a feature database, for
 * scatter, dose-line, heat map and bar views. Intialize and UpdateColumnList load the ungated
 * statistics tables into featureDBChartManager and select the first well-statistics table.
 * TableInfoChangedIntialize then fills the X and Y column lists for the current mode and builds
 * Setting. SetIChartData picks a builder from one of three dictionaries, keyed by the mode and by
 * the elements the selected chart table holds, and each builder appends lists to the tiles' Data.
 * CalcMinMax pools those lists for axis values, so it depends on Data already being filled. The
 * mode-change commands set TrackingStatsChartMode, rebuild columns where the X list differs, and
 * redraw; Clone rebinds the builder dictionaries to the copy.
 */
using DBManager;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Infragistics.Windows.DockManager;
using PFAnalysis.ViewModel;
using PFAProvider;
using PFControlLibrary;
using PFUtility;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider.Controller;
using Welbetor.LS.PFAnalysis.Utility;
using ControlLib;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Every mode-dependent method here branches on TrackingStatsChartMode, and SetIChartData
    /// routes through the three builder dictionaries that the constructor fills.
    /// </summary>
    public class TrackingStatsChartViewModel : ChartViewModelBase, IDisposable, System.ICloneable
    {
        /// <summary>
        /// チャートモードに対する IChartData生成処理辞書
        /// </summary>
        Dictionary<Tuple<ETrackingStatsChartMode, bool, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string> >> SetIChartDataDic;
        /// <summary>
        /// チャートモードに対する IChartData生成処理辞書（Scatter用）
        /// </summary>
        Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataScatterDoseSereisDic;
        /// <summary>
        /// チャートモードに対する IChartData生成処理辞書（Scatter用）
        /// </summary>
        Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataScatterWellDic;

        /// <summary>
        /// Measurement ID（現状１のみ？）
        /// </summary>
        int measurementID = 1;

        /// <summary>
        /// Starts in Scatter and is written only through TrackingStatsChartMode, whose setter keeps
        /// ChartType and axis visibility in step with it.
        /// </summary>
        ETrackingStatsChartMode trackingStatsChartMode = ETrackingStatsChartMode.Scatter;

        #region プロパティ

        /// <summary>
        /// Stats用　ChartSetting
        /// </summary>
        public TrackingStatsChartSettingViewModel Setting
        {
            // A typed view of SettingBase that yields null when SettingBase holds another settings
            // type; CheckAxis treats a null Setting as not ready.
            get { return SettingBase as TrackingStatsChartSettingViewModel; }
            set
            {
                // The value is stored in SettingBase, so both property names are raised for
                // bindings to either one.
                SettingBase = value;
                RaisePropertyChanged("Setting");
                RaisePropertyChanged("SettingBase");
            }
        }
        public ETrackingStatsChartMode TrackingStatsChartMode
        {
            get { return trackingStatsChartMode; }
            set
            {
                trackingStatsChartMode = value;
                // ChartType holds the enum's integer value; SaveCSVCommand_Exec compares against
                // it to detect Bar, and ViewSettingOpenCommand copies the same integer into the
                // settings.
                ChartType = (int)value;
                // Axis visibility depends on the mode, since the Y column picker is hidden for
                // HeatMap, so it is recomputed on every change.
                SetAxisVisible();
                RaisePropertyChanged("StatsChartMode");
                RaisePropertyChanged("ChartType");
            }
        }
        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cloneChartToAnotherTab"></param>
        public TrackingStatsChartViewModel(Action<ChartViewModelBase, int> cloneChartToAnotherTab)
        {
            ChartMode = EChartMode.TrackingStats;
            ChartContextMenuMode = EChartContextMenuMode.TrackingStats;
            CloneChartToAnotherTab = cloneChartToAnotherTab;
            // Non-scatter builders keyed by (mode, isExistDose, isExistWellCol) as computed in
            // SetIChartData. A combination absent here, such as Dose with no dose or series
            // element or Bar with one, makes the lookup throw KeyNotFoundException. Example:
            // HeatMap with a WellCol element and no dose gives (HeatMap, false, true), which
            // selects the row/column heat map builder.
            SetIChartDataDic = new Dictionary<Tuple<ETrackingStatsChartMode, bool, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>()
            {
                { Tuple.Create( ETrackingStatsChartMode.Dose ,     true  , false), SetIChartData_DoseLine },
                { Tuple.Create( ETrackingStatsChartMode.HeatMap ,  true  , false), SetIChartData_HeatMap_GroupSTAData },
                { Tuple.Create( ETrackingStatsChartMode.HeatMap ,  false , true ), SetIChartData_HeatMap_STAData_FromRowCol },
                { Tuple.Create( ETrackingStatsChartMode.HeatMap ,  false , false), SetIChartData_HeatMap_STAData_FromWells },
                { Tuple.Create( ETrackingStatsChartMode.Bar ,      false , true ), SetIChartData_Bar_STAData_FromRowCol },
                { Tuple.Create( ETrackingStatsChartMode.Bar ,      false , false), SetIChartData_Bar_STAData_FromWells },
            };

            // Scatter builders used when the chart table has a dose or series element, keyed by
            // (DataElement1, DataElement2). Dose on either side groups points per dose; Series on
            // either side groups them per series.
            SetIChartDataScatterDoseSereisDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>()
            {
                { Tuple.Create(EChartTableElement.Dose, EChartTableElement.Unknown), SetIChartData_Scattter_GroupSta_Dose},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.Dose), SetIChartData_Scattter_GroupSta_Dose},
                { Tuple.Create(EChartTableElement.Series, EChartTableElement.Unknown), SetIChartData_GroupSta_Scattter_Series},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.Series), SetIChartData_GroupSta_Scattter_Series},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.Unknown), SetIChartData_GroupSta_Scattter_Series} // ダミー値で、本来不要
            };

            // Scatter builders used when there is no dose or series element. Every key maps to the
            // per-well builder, so the only effect of an unlisted element pair is a
            // KeyNotFoundException.
            SetIChartDataScatterWellDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>()
            {
                { Tuple.Create(EChartTableElement.WellCol, EChartTableElement.Unknown), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.WellCol), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.WellRow, EChartTableElement.Unknown), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.WellRow), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.Wells, EChartTableElement.Unknown), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.Wells), SetIChartData_Sta_Scattter_Well},
                { Tuple.Create(EChartTableElement.Unknown, EChartTableElement.Unknown), SetIChartData_Sta_Scattter_Well} // ダミー値で、本来不要
            };
        }

        #endregion コンストラクタ

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public void Intialize(AnalysisProtocol protocol, FeatureDB featureDataBase)
        {
            // Both are stored before UpdateColumnList runs, because that method reads
            // FeatureDataBase.
            AnalysisProtocol = protocol;
            FeatureDataBase = featureDataBase;

            // Loads the statistics data and selects the first well-statistics table; true only
            // when at least one such table has data.
            bool isexist = UpdateColumnList();

            //Loaded
            if (featureDataBase == null || isexist == false)
            {
                // With no database or no table, the columns are reset and Setting is not built
                // here.
                ResetColumn();
                return;
            }

            SetAxisVisible();
            IsOnMouseXAxisGrid = true;
            IsOnMouseYAxisGrid = true;
            // Setting is built from the table that UpdateColumnList selected, so that call has to
            // come first.
            Setting = new TrackingStatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, TrackingStatsChartMode, ChartContextMenuMode);
        }

        /// <summary>
        /// TableInfoが変更された際の初期化
        /// </summary>
        /// <param name="tableInfoSourceName"></param>
        public override void TableInfoChangedIntialize(string tableInfoSourceName)
        {
            // Column info for the chosen table; it becomes the Y list in every mode and also the X
            // list for Scatter and HeatMap.
            var columnInfolist = FeatureDataBase.GetColumnInfo(tableInfoSourceName, true);

            if (TrackingStatsChartMode == ETrackingStatsChartMode.Scatter || TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap)
            {
                YColumnsList = columnInfolist;
                XColumnsList = columnInfolist;
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.Dose)
            {
                // Single requires exactly one ReagentInfo table in the database. Zero or several such
                // tables throws InvalidOperationException.
                var ts = FeatureDataBase.GetTableInfo().Single(item => item.OriginalType == EOriginalTableType.ReagentInfo).Name;
                // Columns of the reagent table, from which only the dose column is kept as the X
                // axis.
                var xCols = FeatureDataBase.GetColumnInfo(ts, false);
                // STAのUseDoseColumn（Dose(User)列）がチェックされているよ
                XColumnsList = xCols.Where(item => item.Name == ReagentInfo.GetDoseColmunName()).ToList();
                // Reagents of measurement 1, the same id that measurementID passes in
                // CalcMinMaxDose.
                var regentInfos = FeatureDataBase.GetReagent(1);
                if (regentInfos != null && regentInfos.Count != 0)
                {
                    // X decimal places follow the most precise dose: GetPrecision is taken for
                    // each reagent's DoseAmount, 0 where it has none, and the maximum is applied
                    // to the dose column.
                    var maxP = regentInfos.Max(regentInfo => { return regentInfo.DoseAmount.HasValue ? MathUtil.GetPrecision(regentInfo.DoseAmount.Value) : 0; });
                    XColumnsList.ForEach(col => col.DecimalPlaces = maxP);
                }
                YColumnsList = columnInfolist;
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.Bar)
            {
                // Bar charts plot per well, so the X list holds only the well ID column of the STA
                // table.
                XColumnsList = FeatureDataBase.GetColumnInfo(tableInfoSourceName, false).Where(item => item.Name == STAData.GetWellIDColmunName()).ToList();
                YColumnsList = columnInfolist;
            }
            else
            {
                // Any mode other than the four handled above throws.
                throw new Exception("TrackingStatsChart-TableInfoChangedIntialize-Error");
            }

            // Settings are rebuilt after the column lists so that they reflect the current table
            // and mode.
            Setting = new TrackingStatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, TrackingStatsChartMode, ChartContextMenuMode);

            // For single dose sample.
            if (SelectedTableInfo != null)
            {
                // A dose line needs more than one dose. With one or none, the chart falls back to
                // Scatter and reruns this method, which then takes the Scatter branch and does not
                // recurse again. The mode setter also refreshes axis visibility and ChartType.
                if (Setting.DataDoeses.Count <= 1 && TrackingStatsChartMode == ETrackingStatsChartMode.Dose)
                {
                    TrackingStatsChartMode = ETrackingStatsChartMode.Scatter;
                    TableInfoChangedIntialize(tableInfoSourceName);
                }
            }
        }
        #endregion 初期化

        #region 軸設定ロジック

        /// <summary>
        /// 軸が不要であるかどうか
        /// </summary>
        /// <returns></returns>
        public override bool IsUnnessesaryAxies()
        {
            // Only HeatMap reports its axes as unnecessary; every other mode keeps them.
            return TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap;
        }

        /// <summary>
        /// 軸の外観を変更する
        /// </summary>
        public override void SetAxisVisible()
        {
            // The Y column is hidden in HeatMap because that mode draws from the X column alone,
            // matching CheckAxis, which only requires X there.
            IsVisibleTableCenter = true;
            IsVisibleColumnX = true;
            IsVisibleColumnY = TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap ? false : true;
        }

        /// <summary>
        /// カラムリストを更新する
        /// <para>表示されているデータがリフレッシュされる</para>
        /// </summary>
        /// <returns></returns>
        public override bool UpdateColumnList()
        {
            //1.現在表示されてるものは全てClear
            ChartClear();
            //2.カラムをリセット
            ResetColumn();

            // The clearing above happens before this null check, so a null database still leaves
            // the chart and column lists emptied.
            if (FeatureDataBase == null) return false;

            //3.更新

            //Barグラフ縦軸からリストを抜き出す（GroupStaCount != 0）
            foreach (var table in FeatureDataBase.GetTableInfo()
                .Where(table => table.OriginalType == EOriginalTableType.WellGroupDataStatistics && table.GateName == null && featureDBChartManager.IsExistData(table.Name)).ToList())
            {
                 // Ungated group-statistics tables that hold data are loaded into
                 // featureDBChartManager but are not added to TableList; the group builders later
                 // query them with the selected STA table's SourceName.
                 featureDBChartManager.SetGroupSTAData(table.SourceName);
            }
            // Only ungated WellDataStatistics tables that have data become selectable tables.
            var staTableList = FeatureDataBase.GetTableInfo()
                .Where(table => table.OriginalType == EOriginalTableType.WellDataStatistics && table.GateName == null && featureDBChartManager.IsExistData(table.Name)).ToList();

            //Lotsを精査
            foreach (var item in staTableList)
            {
                // Each ungated STA table with data is loaded the same way, keyed by its
                // SourceName, which the well builders pass to GetStaData.
                featureDBChartManager.SetSTAData(item.SourceName);
            }
            // Only STA tables become selectable; the group tables stay out of the list.
            var resultList = new List<TableInfo>();
            resultList.AddRange(staTableList);

            //Lots一覧再読込
            TableList = resultList;

            //初期選択 Lots
            SelectedTableInfo = TableList.FirstOrDefault();

            // The current and previous selections both start at the first table, or null if there
            // is none. ViewSettingOpenCommand therefore does not rebuild Setting until the user
            // picks another table.
            PreviousSelectedTableInfo = TableList.FirstOrDefault();
            // True when at least one STA table has data; Intialize resets and stops on false.
            return resultList.Count > 0;
        }

        /// <summary>
        /// 選択されているTableInfoが何かということはloadのときは気にしない
        /// </summary>
        public override void UpdateColumnListWithoutTableInfo()
        {
            // The lists and selections are cleared first so that no stale column stays selected
            // after the rebuild.
            XColumnsList.Clear();
            YColumnsList.Clear();

            //選択状態も全て解除
            SelectedXColumnInfo = null;
            SelectedYColumnInfo = null;

            // Requires a non-null SelectedTableInfo; every command that calls this method has
            // SelectedTableInfo != null in its CanExecute.
            TableInfoChangedIntialize(SelectedTableInfo.Name);

            // Grid mouse-over flags are set again after the rebuild, as Intialize does.
            IsOnMouseXAxisGrid = true;
            IsOnMouseYAxisGrid = true;
        }

        /// <summary>
        /// グラフ作成に使う軸の、項目が選択されているか
        /// </summary>
        /// <returns></returns>
        public override bool CheckAxis()
        {
            // Dose, Scatter and Bar need an X and a Y column, a table, a Setting and a selected
            // chart table before a chart can be made.
            if (TrackingStatsChartMode == ETrackingStatsChartMode.Dose || TrackingStatsChartMode == ETrackingStatsChartMode.Scatter || TrackingStatsChartMode == ETrackingStatsChartMode.Bar)
            {
                if (SelectedXColumnInfo == null
                    || SelectedYColumnInfo == null
                    || SelectedTableInfo == null
                    || Setting == null
                    || Setting != null && Setting.SelectedChartTable == null)
                {
                    return false;
                }
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap)
            {
                // HeatMap only needs the X column, since its Y axis is not drawn from a column.
                if (SelectedXColumnInfo == null) return false;
            }

            // Modes not listed above pass without checks.
            return true;
        }

        #endregion 軸設定ロジック

        #region IChartDataの生成

        /// <summary>
        /// チャートのレイアウトに従い、表示の核となる要素のロジック記述
        /// </summary>
        public override List<string> SetIChartData()
        {
            // Stays empty and is returned as is when there are no tiles.
            var result = new List<string>();
            var table = Setting.SelectedChartTable;

            // Series counts as a dose-type element here, so a table with only a Series element
            // still uses the dose/series scatter dictionary and the group keys for heat map and
            // dose line.
            var isExistDose = table.TableContains(EChartTableElement.Dose) || table.DataContains(EChartTableElement.Dose)
                || table.TableContains(EChartTableElement.Series) || table.DataContains(EChartTableElement.Series);
            var isExistWellCol = table.TableContains(EChartTableElement.WellCol) || table.DataContains(EChartTableElement.WellCol);

            // Every tile is filled, but result is replaced on each pass, so the returned legend
            // list is the one from the last tile.
            foreach (var chartComponentVM in ChartConponentVMTileList)
            {
                var cellChartKey = chartComponentVM.CellChartKey;

                if(TrackingStatsChartMode == ETrackingStatsChartMode.Scatter)
                {
                    // Example: Scatter with elements (Series, Unknown) and isExistDose true calls
                    // SetIChartData_GroupSta_Scattter_Series.
                    var key = Tuple.Create(table.DataElement1, table.DataElement2);
                    if (isExistDose)
                    {
                        result = SetIChartDataScatterDoseSereisDic[key](chartComponentVM, SelectedTableInfo);
                    }
                    else
                    {
                        result = SetIChartDataScatterWellDic[key](chartComponentVM, SelectedTableInfo);
                    }
                }
                else
                {
                    // Example: Bar with no dose element and no WellCol element gives (Bar, false,
                    // false), which calls the builder that reads from Wells.
                    var key = Tuple.Create(TrackingStatsChartMode,isExistDose, isExistWellCol);
                    result = SetIChartDataDic[key](chartComponentVM, SelectedTableInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Well, Scatter
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_Well(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // One Data entry is added per well in WellInfos order, empty when the well has no
            // data, so the count of entries always equals the count of wells.
            foreach (var well in cellChartKey.WellInfos)
            {
                var dataList = new List<IFeatureData>();

                var sourceDataList = featureDBChartManager.GetStaData(tbInfo.SourceName, well.ID);

                if (sourceDataList != null && sourceDataList.Count > 0)
                {
                    dataList.AddRange(sourceDataList.ToList());
                }
                chartComponentVM.Data.Add(dataList);
            }
            // The legend strings come from the cell key and the selected chart table, not from the
            // data gathered above.
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// Group, Scatter,　Doseの場合
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_Dose(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // One list per dose, with the data of all series in the key concatenated into it. For
            // example, 3 doses and 2 series give 3 lists, each merging two lookups.
            foreach (var dose in cellChartKey.Doses)
            {
                var dataList = new List<IFeatureData>();

                foreach (var series in cellChartKey.Series)
                {
                    var sourceDataList = featureDBChartManager.GetGroupStaDataForScatter(tbInfo.SourceName, dose, series);
                    if (sourceDataList != null && sourceDataList.Count > 0)
                    {
                        dataList.AddRange(sourceDataList.ToList());
                    }
                }

                chartComponentVM.Data.Add(dataList);
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// Group,Scatter,Seriresの場合
        /// </summary>
        /// <param name="tbInfo"></param>
        public List<string> SetIChartData_GroupSta_Scattter_Series(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // The mirror of the dose builder: one list per series, merging every dose. For
            // example, 2 series and 3 doses give 2 lists, each merging three lookups.
            foreach (var series in cellChartKey.Series)
            {
                var dataList = new List<IFeatureData>();

                foreach (var dose in cellChartKey.Doses)
                {
                    var sourceDataList = featureDBChartManager.GetGroupStaDataForScatter(tbInfo.SourceName, dose, series);
                    if (sourceDataList != null && sourceDataList.Count > 0)
                    {
                        dataList.AddRange(sourceDataList.ToList());
                    }
                }
                chartComponentVM.Data.Add(dataList);
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// Grpoup,DoseLine依存 
        /// </summary>
        public List<string> SetIChartData_DoseLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            //表示されるのはTrackingStatsのDoseとこのチャートの設定で選択されているDose
            var settingDoses = new HashSet<decimal>();
            // Only the doses checked in the settings are kept; the set makes each point's
            // membership test a single lookup.
            foreach (var dose in SettingBase.DataDoeses)
            {
                if (dose.IsChecked) settingDoses.Add((decimal)dose.Value);
            }

            foreach (var series in cellChartKey.Series)
            {
                var dataList = new List<IFeatureData>();
                var dataListTemp = featureDBChartManager.GetGroupStaDataForDoseLine(tbInfo.SourceName, series);
                if (dataListTemp != null && dataListTemp.Count > 0)
                {
                    foreach (var featureData in dataListTemp)
                    {
                        // Each point's dose is read from the dose column of its DataDic, and
                        // points whose dose is unchecked are dropped.
                        var doseInfo = (decimal)featureData.DataDic[ReagentInfo.GetDoseColmunName()];
                        if (settingDoses.Contains(doseInfo))
                        {
                            dataList.Add(featureData);
                        }
                    }
                }

                // A list is added for each series even when every point was filtered out.
                chartComponentVM.Data.Add(dataList);
                // When dose lines are on, the same list is also added as line data. This requires
                // the tile to be a ScatterChartViewModel; otherwise scatterVM is null and the Add
                // throws.
                if (SettingBase.IsTrackingStatsDoseLine)
                {
                    var scatterVM = chartComponentVM as ScatterChartViewModel;
                    scatterVM.LineData.Add(dataList);
                }
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// Group, HeatMap
        /// </summary>
        public List<string> SetIChartData_HeatMap_GroupSTAData(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // One cell per (dose, series) pair in dose-major order, added even when empty, so the
            // cell count is always doses × series. For example, 2 doses and 3 series give 6 lists.
            foreach (var dose in cellChartKey.Doses)
            {
                foreach (var series in cellChartKey.Series)
                {
                    var dataList = new List<IFeatureData>();

                    var sourceDataList = featureDBChartManager.GetGroupStaDataForHeatMap(tbInfo.SourceName, dose, series);
                    if (sourceDataList != null && sourceDataList.Count > 0)
                    {
                        dataList.AddRange(sourceDataList.ToList());
                    }

                    chartComponentVM.Data.Add(dataList);
                }
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// STA, HeatMap
        /// </summary>
        public List<string> SetIChartData_HeatMap_STAData_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // A column-major walk over the key's columns and rows. For example, 12 columns × 8
            // rows always add 96 lists, with an empty list where no well sits at that position.
            foreach (var wellCol in cellChartKey.WellCols)
            {
                foreach (var wellRow in cellChartKey.WellRows)
                {
                    var dataList = new List<IFeatureData>();
                    // SingleOrDefault throws InvalidOperationException if two wells share the same
                    // row and column.
                    var well = cellChartKey.WellInfos.SingleOrDefault(item => item.Row == wellRow && item.Column == wellCol);

                    if (well != null)
                    {
                        var sourceDataList = featureDBChartManager.GetStaData(tbInfo.SourceName, well.ID);
                        if (sourceDataList != null && sourceDataList.Count > 0)
                        {
                            dataList.AddRange(sourceDataList.ToList());
                        }
                    }

                    chartComponentVM.Data.Add(dataList);
                }
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// STA, HeatMap
        /// </summary>
        public List<string> SetIChartData_HeatMap_STAData_FromWells(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;

            // The values in Wells are passed to GetStaData directly, whereas the WellInfos
            // builders pass well.ID.
            foreach (var well in cellChartKey.Wells)
            {
                var dataList = new List<IFeatureData>();
                var sourceDataList = featureDBChartManager.GetStaData(tbInfo.SourceName, well);
                if (sourceDataList != null && sourceDataList.Count > 0)
                {
                    dataList.AddRange(sourceDataList.ToList());
                }

                chartComponentVM.Data.Add(dataList);
            }
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// STA, Bar
        /// </summary>
        public List<string> SetIChartData_Bar_STAData_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;
            // A single list collects the data of every well, so each tile gets exactly one Data
            // entry.
            var dataList = new List<IFeatureData>();

            foreach (var wellCol in cellChartKey.WellCols)
            {
                foreach (var wellRow in cellChartKey.WellRows)
                {
                    var well = cellChartKey.WellInfos.SingleOrDefault(item => item.Row == wellRow && item.Column == wellCol);
                    // A position with no matching well adds nothing, unlike the heat map builder,
                    // which adds an empty cell there.
                    if (well == null) continue;
                    var sourceDataList = featureDBChartManager.GetStaData(tbInfo.SourceName, well.ID);
                    if (sourceDataList != null && sourceDataList.Count > 0)
                    {
                        dataList.AddRange(sourceDataList.ToList());
                    }

                }
            }

            chartComponentVM.Data.Add(dataList);
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// STA, Bar
        /// </summary>
        public List<string> SetIChartData_Bar_STAData_FromWells(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            var cellChartKey = chartComponentVM.CellChartKey;
            // As with the row/column variant, the data of all wells is merged into one Data entry.
            var dataList = new List<IFeatureData>();

            foreach (var well in cellChartKey.Wells)
            {
                var sourceDataList = featureDBChartManager.GetStaData(tbInfo.SourceName, well);
                if (sourceDataList != null && sourceDataList.Count > 0)
                {
                    dataList.AddRange(sourceDataList.ToList());
                }
            }

            chartComponentVM.Data.Add(dataList);
            return MakeColorDataLegend(cellChartKey, Setting.SelectedChartTable);
        }
        #endregion IChartDataの生成

        #region チャートの描画範囲設定

        /// <summary>
        /// 最小値・最大値の計算を行う
        /// <para>List&lt;decimal&gt;で性格に２つ、値があることが保証される</para>
        /// </summary>
        /// <param name="list"></param>
        /// <param name="commonKey"></param>
        /// <param name="xTickList"></param>
        /// <param name="yTickList"></param>
        /// <returns></returns>
        public override bool CalcMinMax(List<CellChartKey> list, CellChartKey commanKey, ref List<decimal> xTickList, ref List<decimal> yTickList)
        {
            // Each mode picks how its X and Y values are derived; a null from any branch makes the
            // method return false.
            if (TrackingStatsChartMode == ETrackingStatsChartMode.Scatter)
            {
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo);
                yTickList = CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.Dose)
            {
                // The Dose X range comes from reagent dose amounts rather than from plotted
                // points, so the axis spans every dose, including unchecked ones.
                xTickList = CalcMinMaxDose(commanKey);
                yTickList = CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap)
            {
                xTickList = CalcMinMaxHeatMap(list, commanKey, SelectedXColumnInfo);
                // HeatMap and Bar return a fixed two-value Y list, which keeps the promise of
                // exactly two values without reading any Y data.
                yTickList = new List<decimal>() { 0, 0.1M  };
            }
            else //Bar
            {
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo);
                yTickList = new List<decimal>() { 0, 0.1M };
            }

            if (xTickList == null) return false;
            if (yTickList == null) return false;

            return true;
        }
        /// <summary>
        /// X軸Y軸の最小値、最大値を求める
        /// </summary>
        /// <param name="regions"></param>
        /// <param name="commonKey"></param>
        /// <param name="selectedColumnInfo"></param>
        /// <returns>成功した場合はnullでない返り値を返す</returns>
        List<decimal> CalcMinMax(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            // No selected column yields null, which makes the public CalcMinMax return false.
            if (selectedColumnInfo == null) return null;

            List<IFeatureData> dataList = new List<IFeatureData>();
            // Values are pooled from all tiles, so every tile shares one range, and the tiles'
            // Data must already have been filled by SetIChartData.
            foreach (var chart in ChartConponentVMTileList)
            {
                foreach (var Data in chart.Data)
                {//必ずしも、bataDataにはWell順で登録されているわけではない。  選択されたChartTableは、Legendに反映されてるはずだ。 
                    dataList.AddRange(Data);
                }
            }
            // Returns null rather than a range when no tile holds any data.
            if (dataList == null || dataList.Count < 1) return null;


            // Every point must have the selected column in DataDic, or the lookup throws; values
            // are converted to decimal so that numeric types can mix. For example, values 2, 7.5
            // and 4 give min 2 and max 7.5, which are then passed to AdjustMinMax.
            var min = dataList.Min(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));
            var max = dataList.Max(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));

            return AdjustMinMax(min, max);
        }

        private List<decimal> CalcMinMaxDose(CellChartKey commonKey)
        {
            // Every reagent must have a DoseAmount, since .Value throws on a missing one, and Min
            // throws InvalidOperationException when there are no reagents.
            var doseAmounts = FeatureDataBase.GetReagent(measurementID).Select(item => item.DoseAmount.Value);
            var min = doseAmounts.Min();
            var max = doseAmounts.Max();

            return AdjustMinMax(min, max);
        }

        /// <summary>
        /// X軸Y軸の最小値、最大値を求める
        /// </summary>
        /// <param name="regions"></param>
        /// <param name="commonKey"></param>
        /// <param name="selectedColumnInfo"></param>
        /// <returns></returns>
        private List<decimal> CalcMinMaxHeatMap(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            if (selectedColumnInfo == null) return null;

            List<IFeatureData> dataList = new List<IFeatureData>();
            foreach (var chart in ChartConponentVMTileList)
            {
                foreach (var Data in chart.Data)
                {
                    dataList.AddRange(Data);
                }
            }
            if (dataList.Count < 1) return null;

            var min = dataList.Min(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));
            var max = dataList.Max(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));

            // Unlike CalcMinMax, the raw min and max are returned without AdjustMinMax; values 3
            // and 9 give exactly {3, 9}.
            return new List<decimal>() { min, max };
        }

        #endregion チャートの描画範囲設定
        
        #region シミュレーションビューに送る

        public override void JumpFromImageView(List<JumpInfoItem> items)
        {
            // This chart neither receives nor produces jump data, so this and the next two methods
            // throw on any call.
            throw new Exception("TrackingStats Chart can't accept jump data");
        }

        public override List<JumpInfoItem> MakeJumpInfoItems(List<IFeatureData> features)
        {
            throw new Exception("TrackingStats Chart can't make JumpInfoIitems");
        }

        /// <summary>
        /// VMからコマンド実行時のロジック
        /// </summary>
        public override void JumpClipedAreaUnderMouserChartCommand_Exec(ChartViewModelBase vm)
        {
            throw new Exception("TrackingStats Chart can't clip data");
        }

        #endregion シミュレーションビューに送る

        #region 保存系ロジック

        public override void SaveCSVCommand_Exec()
        {
            // IDs are collected in a HashSet, so a row that appears in several tiles or series is
            // written once.
            HashSet<Int64> IDList = new HashSet<Int64>();
            
            foreach (var chartAxis in ChartAxiesVMs)
            {
                foreach (var chartData in chartAxis.Data)
                {
                    foreach (var data in chartData)
                    {
                        // Each data point must carry the STA ID column, whose value is converted
                        // to long.
                        long ID = (long)Convert.ChangeType(data.DataDic[STAData.GetIDColmunName()], typeof(long));
                        IDList.Add(ID);
                    }
                }
            }

            var liDList = IDList.ToList();

           // Bar charts are always exported as dose data, whatever the chart table holds.
           var isDose = SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose)
               || SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose)
               || ChartType == (int) ETrackingStatsChartMode.Bar;
            
            // IDをいれて、CSVを保存する
            WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforTrackingStatsgInfo(liDList, SelectedTableInfo, "Chart", isDose);
            // The report folder is refreshed after the CSV has been written.
            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
        }

        /// <summary>
        /// Heat map saving is left to the shared base routine.
        /// </summary>
        public override void SaveHeatMapCommand_Exec() { SaveHeatMapCommand_Exec_Common(); }

        #endregion 保存系ロジック

        #region コマンド郡

        /// <summary>
        /// チャートの設定を行うウィンドウを開く処理を行う
        /// </summary>
        public override ICommand ViewSettingOpenCommand
        {
            get
            {
                return viewSettingOpenCommand ??
                        (viewSettingOpenCommand = new RelayCommand(() =>
                        {
                            // Setting is rebuilt only when the selected table differs from the one
                            // the current Setting was built for; otherwise the choices already
                            // made in Setting are kept.
                            if (SelectedTableInfo != null && SelectedTableInfo != PreviousSelectedTableInfo)
                            {
                                PreviousSelectedTableInfo = SelectedTableInfo;
                                Setting = new TrackingStatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, TrackingStatsChartMode, ChartContextMenuMode);
                            }
                            // The settings carry the current mode so that the window shows options
                            // for this chart type.
                            Setting.ChartType = (int)TrackingStatsChartMode;
                            // The window edits vm, while backup stays an untouched copy that is
                            // restored on cancel.
                            var vm = Setting.Clone() as TrackingStatsChartSettingViewModel;
                            var backup = Setting.Clone() as TrackingStatsChartSettingViewModel;

                            // ウィンドウのObjectがないと、空に引き込んで実行する処理ができないから
                            vm.CreateChart = () =>
                            {
                                // Lets the window apply vm and redraw the chart while it is still
                                // open.
                                Setting = vm;
                                CreateChart();
                            };
                            var win = new CellChartViewSettingWindow();
                            win.DataContext = vm;
                            // The owner window is found from this view model so that the dialog
                            // opens over its chart.
                            win.Owner = GetTargetWindow(this);

                            BeforeShowingViewSetting();
                            var result = win.ShowDialog();
                            // OK keeps vm; cancel restores backup and redraws, undoing any redraws
                            // made from inside the dialog. A null result leaves Setting as it is.
                            if (result.HasValue && (bool)result)
                            {
                                Setting = vm;
                                CreateChart();
                                ClosedViewSetting(true);
                            }
                            else if (result.HasValue && (bool)result == false)
                            {
                                Setting = backup;
                                CreateChart();
                                ClosedViewSetting(false);
                            }
                            // The callback is cleared so that vm, which may now be Setting, can no
                            // longer redraw through it.
                            vm.CreateChart = null;
                        }, () => SelectedTableInfo != null));
            }
        }

        /// <summary>
        /// 散布図にチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeScatterCommand
        {
            get
            {
                return changeScatterCommand ??
                        (changeScatterCommand = new RelayCommand<object>((ctrl) =>
                        {
                            // The string form of the command parameter must parse as an int, or
                            // int.Parse throws FormatException.
                            ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            // Dose and Bar narrow the X list to a single column, so the columns
                            // are rebuilt only when leaving those modes; Scatter and HeatMap share
                            // the full list.
                            var isChangedFromBar = TrackingStatsChartMode == ETrackingStatsChartMode.Dose || TrackingStatsChartMode == ETrackingStatsChartMode.Bar;
                            this.TrackingStatsChartMode = ETrackingStatsChartMode.Scatter;
                            GateAnalysisType = null;
                            if (isChangedFromBar)
                            {
                                UpdateColumnListWithoutTableInfo();
                            }
                            

                            CreateChart();
                        }, (ctrl) => SelectedTableInfo != null));
            }
        }

        /// <summary>
        /// ヒストグラムにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeHistogramCommand
        {
            get
            {
                // Returns null, so no histogram command is bound for this chart; pie and timeline
                // below do the same.
                return null;
            }
        }

        /// <summary>
        /// 円グラフにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangePieCommand
        {
            get
            {
                return null;
            }
        }



        /// <summary>
        /// ドーズラインにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeDoseLineCommand
        {
            get
            {
                // CanExecute requires more than one dose, the same condition below which
                // TableInfoChangedIntialize falls back to Scatter.
                return changeDoseLineCommand ??
                        (changeDoseLineCommand = new RelayCommand<object>((ctrl) =>
                        {
                            ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            this.TrackingStatsChartMode = ETrackingStatsChartMode.Dose;
                            GateAnalysisType = null;
                            // Columns are always rebuilt, because the Dose X list holds only the
                            // reagent dose column.
                            UpdateColumnListWithoutTableInfo();
                            CreateChart();
                        }, (ctrl) => SelectedTableInfo != null && SettingBase.DataDoeses.Count > 1));
            }
        }

        /// <summary>
        /// タイムラインにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeTimeLineCommand
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// ヒートマップにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeHeatMapCommand
        {
            get
            {
                return changeHeatMapCommand ??
                        (changeHeatMapCommand = new RelayCommand<object>((ctrl) =>
                        {
                            ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            var isChangedFromBar = TrackingStatsChartMode == ETrackingStatsChartMode.Dose || TrackingStatsChartMode == ETrackingStatsChartMode.Bar;
                            this.TrackingStatsChartMode = ETrackingStatsChartMode.HeatMap;
                            GateAnalysisType = null;
                            if(isChangedFromBar)
                            {
                                UpdateColumnListWithoutTableInfo();
                            }

                            // HeatMap keeps at most one checked entry per settings category and
                            // forces Lattice show mode before drawing.
                            CheckDataTableForHeatMap();
                            if (SettingBase.ShowMode != ShowMode.Lattice) SettingBase.ShowMode = ShowMode.Lattice;

                            CreateChart();
                        }, (ctrl) => SelectedTableInfo != null));
            }
        }
        private void CheckDataTableForHeatMap()
        {
            CheckDataTableForHeatMapBase(SettingBase.DataGates);
            CheckDataTableForHeatMapBase(SettingBase.DataTimes);
            CheckDataTableForHeatMapBase(SettingBase.DataDoeses);
            CheckDataTableForHeatMapBase(SettingBase.DataSeries);
            CheckDataTableForHeatMapBase(SettingBase.DataWellColumns);
            CheckDataTableForHeatMapBase(SettingBase.DataWellRows);
            CheckDataTableForHeatMapBase(SettingBase.DataWells);
        }

        private void CheckDataTableForHeatMapBase(List<CheckViewModel> datas)
        {
            // Keeps the first checked item and unchecks the rest; with items 1, 3 and 4 checked,
            // only item 1 stays checked. Zero or one checked item is left alone.
            if (datas.Count(item => item.IsChecked) > 1)
            {
                var trueDatas = datas.Where(item => item.IsChecked).ToList();
                for (int i = 0; i < trueDatas.Count(); i++)
                {
                    if (i != 0) trueDatas[i].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// バーグラフにチャートを変更する
        /// </summary>
        public override System.Windows.Input.ICommand ChangeBarCommand
        {
            get
            {
                return changeBarCommand ??
                        (changeBarCommand = new RelayCommand<object>((ctrl) =>
                        {
                            ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            this.TrackingStatsChartMode = ETrackingStatsChartMode.Bar;
                            GateAnalysisType = null;
                            // Columns are always rebuilt, because the Bar X list holds only the
                            // well ID column.
                            UpdateColumnListWithoutTableInfo();

                            CreateChart();
                        }, (ctrl) => SelectedTableInfo != null));
            }
        }

        #endregion コマンド郡

        #region Disposeロジック
        /// <summary>
        /// アンマネージリソースを開放する
        /// </summary>
        public override void Dispose()
        {
           
        }
        #endregion Disposeロジック

        #region Cloneロジック

        public override object Clone()
        {
            // MemberwiseClone is shallow, so Setting and the three dictionaries would otherwise be
            // shared with the original, and the dictionaries' delegates were built from this
            // object's method groups and would call back into it.
            var ret = MemberwiseClone() as TrackingStatsChartViewModel;

            // The copy gets its own Setting, so editing one chart's settings leaves the other
            // unchanged.
            ret.Setting = this.Setting.Clone() as TrackingStatsChartSettingViewModel;
            // Each dictionary is replaced with one made by RebindHandlers for the clone, so
            // SetIChartData on the copy dispatches to the copy's builders.
            ret.SetIChartDataDic = RebindHandlers(this.SetIChartDataDic, ret);
            ret.SetIChartDataScatterDoseSereisDic = RebindHandlers(this.SetIChartDataScatterDoseSereisDic, ret);
            ret.SetIChartDataScatterWellDic = RebindHandlers(this.SetIChartDataScatterWellDic, ret);

            // The base-class clone steps run after the fields of this class are set.
            CloneBase(ret);

            return ret;
        }
        #endregion Cloneロジック
    }
}
