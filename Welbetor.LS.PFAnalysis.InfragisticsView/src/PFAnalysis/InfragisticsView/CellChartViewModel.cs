/*
 * Serves as the view model for an object-data chart tab that shows scatter, histogram, pie or
 * time-line views over a feature database. Intialize lists the object-data tables and builds the
 * settings, and TableInfoChangedIntialize chooses the X and Y column lists for the current
 * CellChartMode. SetIChartData fills each chart tile's series by querying object rows per well,
 * gate, time point, row/column or dose/series, picking a handler from two dispatch dictionaries
 * keyed on the selected chart table's elements. CalcMinMax derives axis ranges from the statistics
 * tables. The commands switch chart mode, open the settings dialog, highlight objects sent from an
 * image view, clip areas under the mouse and export CSV. Setting (held in SettingBase),
 * SelectedTableInfo and CellChartMode are the shared state that every step reads.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFAnalysis.Providor;
using System.Windows;
using System;
using System.Linq;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.InfragisticsModel;
using Infragistics.Controls.Charts;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Editors;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// PositionColorView用のViewModel
    /// </summary>

    public class CellChartViewModel : ChartViewModelBase, IDisposable, ICloneable
    {
        /// <summary>
        /// Builds the two dispatch tables that SetIChartData uses to fill a tile's series. The
        /// selected chart table's DataElement1/DataElement2 pair, plus two flags in time mode, must
        /// match a registered key, because the dictionary indexer in SetIChartData throws on any
        /// other combination.
        /// </summary>
        public CellChartViewModel(Action<ChartViewModelBase,int> cloneChartToAnotherTab, EChartContextMenuMode contextMenuMode = EChartContextMenuMode.Object)
        {
            this.ChartMode = EChartMode.Object;
            this.ChartContextMenuMode = contextMenuMode;
            this.CloneChartToAnotherTab = cloneChartToAnotherTab;
            this.SetIChartDataDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, DBManager.TableInfo, List<string>>>();
            // Each element pair is registered in both orders, so the handler does not depend on
            // which slot of the chart table holds the element. For example, (Gate, Time) and
            // (Time, Gate) both reach SetIChartData_TimeGate.
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Gate), this.SetIChartData_TimeGate);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Time), this.SetIChartData_TimeGate);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Unknown), this.SetIChartData_Gate);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Gate), this.SetIChartData_Gate);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Unknown), this.SetIChartData_Time);
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Time), this.SetIChartData_Time);
            // With no grouping element on either slot, the non-time modes fall back to one series
            // per time point.
            this.SetIChartDataDic.Add(new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Unknown), this.SetIChartData_Time);
            // Time-mode key: the two data elements, then whether Dose or Series appears in the
            // chart table, then whether WellCol appears in it.
            this.SetIChartDataTimeDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement, bool, bool>, Func<ChartPositionColorViewModelBase, DBManager.TableInfo, List<string>>>();
            // Keys with both flags false produce one series per well and gate.
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.Unknown, false, false), this.SetIChartData_TimeLine_FromWells);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Gate, false, false), this.SetIChartData_TimeLine_FromWells);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Wells, EChartTableElement.Unknown, false, false), this.SetIChartData_TimeLine_FromWells);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Unknown, false, false), this.SetIChartData_TimeLine_FromWells);
            // Keys with the WellCol flag set produce one series per column, row and gate position.
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.Unknown, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Gate, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.WellRow, EChartTableElement.Unknown, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.WellRow, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.WellCol, EChartTableElement.Unknown, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.WellCol, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.WellCol, EChartTableElement.Gate, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.WellCol, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.WellRow, EChartTableElement.Gate, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.WellRow, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.WellCol, EChartTableElement.WellRow, false, true), this.SetIChartData_TimeLine_FromRowCol);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Unknown, false, true), this.SetIChartData_TimeLine_FromRowCol);
            // Keys with the Dose/Series flag set produce one series per dose, series and gate,
            // collecting wells through their reagent information.
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.Unknown, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Gate, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Dose, EChartTableElement.Unknown, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Dose, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Series, EChartTableElement.Unknown, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Series, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Dose, EChartTableElement.Gate, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.Dose, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Series, EChartTableElement.Gate, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Gate, EChartTableElement.Series, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Dose, EChartTableElement.Series, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
            this.SetIChartDataTimeDic.Add(new Tuple<EChartTableElement, EChartTableElement, bool, bool>(EChartTableElement.Unknown, EChartTableElement.Unknown, true, false), this.SetIChartData_TimeLine_FromDoseSeries);
        }
        /// <summary>
        /// Stores the protocol and database and then loads the table list. UpdateColumnList clears
        /// the chart first, so a null database or a database without object-data tables leaves an
        /// empty chart with no settings object.
        /// </summary>
        public void Intialize(AnalysisProtocol protocol, FeatureDB featureDataBase)
        {
            this.AnalysisProtocol = protocol;
            this.FeatureDataBase = featureDataBase;
            var ret = this.UpdateColumnList();
            // UpdateColumnList already returns false for a null database; either check on its own
            // stops before SelectedTableInfo is dereferenced below.
            if (featureDataBase == null || ret == false)
            {
                return;
            }
            this.SetAxisVisible();
            this.IsOnMouseXAxisGrid = true;
            this.IsOnMouseYAxisGrid = true;
            // SelectedTableInfo is non-null here, because UpdateColumnList returned true only when
            // at least one table exists and it selected the first one.
            this.Setting = new CellChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.CellChartMode, this.ChartContextMenuMode, false);
        }

        /// <summary>
        /// Typed view of SettingBase. Both property names are raised so that bindings to either
        /// name refresh. The getter casts, so SettingBase must hold a CellChartSettingViewModel.
        /// </summary>
        public CellChartSettingViewModel Setting
        {
            get
            {
                return (CellChartSettingViewModel)this.SettingBase;
            }
            set
            {
                this.SettingBase = value;
                RaisePropertyChanged("Setting");
                RaisePropertyChanged("SettingBase");
            }
        }

        private ECellChartMode cellChartMode = ECellChartMode.Scatter;
        /// <summary>
        /// Switching the mode also updates the integer ChartType and recomputes which axis
        /// selectors are visible.
        /// </summary>
        public ECellChartMode CellChartMode
        {
            get
            {
                return this.cellChartMode;
            }
            set
            {
                this.cellChartMode = value;
                // ChartType carries the numeric value of the mode. SetIChartData and
                // JumpFromImageView compare it against EScatterChartType values.
                this.ChartType = (int)value;
                SetAxisVisible();
                RaisePropertyChanged("CellChartMode");
                RaisePropertyChanged("ChartType");
            }
        }

        /// <summary>
        /// Handlers for Scatter, Histogram and Pie modes, keyed by (DataElement1, DataElement2).
        /// Clone must rebind these, because the delegates target the instance that built them.
        /// </summary>
        private Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<ChartPositionColorViewModelBase, DBManager.TableInfo, List<string>>> SetIChartDataDic;
        /// <summary>
        /// Handlers for Time mode, keyed by (DataElement1, DataElement2, contains Dose or Series,
        /// contains WellCol).
        /// </summary>
        private Dictionary<Tuple<EChartTableElement, EChartTableElement, bool, bool>, Func<ChartPositionColorViewModelBase, DBManager.TableInfo, List<string>>> SetIChartDataTimeDic;
        private bool isShowOnlySelectedObjectIDs;
        /// <summary>
        /// Plain field-backed flag. The setter raises no property-changed notification.
        /// </summary>
        public bool IsShowOnlySelectedObjectIDs
        {
            get
            {
                return isShowOnlySelectedObjectIDs;
            }
            set
            {
                isShowOnlySelectedObjectIDs = value;
            }
        }
        private bool isShowOnlySelectedTrackingIDs;
        public bool IsShowOnlySelectedTrackingIDs
        {
            get
            {
                return isShowOnlySelectedTrackingIDs;
            }
            set
            {
                isShowOnlySelectedTrackingIDs = value;
            }
        }
        private HashSet<long> selectedObjectIDs = new HashSet<long>();
        /// <summary>
        /// The setter replaces the set reference. A clone made by Clone shares the same set object
        /// with the original.
        /// </summary>
        public HashSet<long> SelectedObjectIDs
        {
            get
            {
                return selectedObjectIDs;
            }
            set
            {
                selectedObjectIDs = value;
            }
        }
        private HashSet<long> selectedTrackingIDs = new HashSet<long>();
        public HashSet<long> SelectedTrackingIDs
        {
            get
            {
                return selectedTrackingIDs;
            }
            set
            {
                selectedTrackingIDs = value;
            }
        }

        /// <summary>
        /// Rebuilds the X/Y column choices and the settings for a table, then falls back to Scatter
        /// when Time mode has too few time points.
        /// </summary>
        public override void TableInfoChangedIntialize(string tableInfoSourceName)
        {
            if (this.CellChartMode == ECellChartMode.Time)
            {
                // In Time mode only the time-point and elapsed-time columns are offered on X.
                XColumnsList = FeatureDataBase.GetColumnInfo(tableInfoSourceName, false).Where(
                    item => item.Name == DBManager.ObjectData.GetTimePointColumnName() || item.Name == DBManager.TimeSTAData.GetElapsdTimeColmunName()).ToList();

                var list = GetCommonColmunInfos(tableInfoSourceName);
                // The track-ID column is placed first on Y. Single throws unless exactly one
                // column has that name.
                list.Insert(0, FeatureDataBase.GetColumnInfo(tableInfoSourceName, false).Single(item => item.Name == DBManager.ObjectData.GetTrackIDColumnName() ));
                YColumnsList = list;
            }
            else
            {
                // The X and Y lists are the same list instance, so a change to one is seen through
                // the other.
                var list = GetCommonColmunInfos(tableInfoSourceName);
                this.XColumnsList = list;
                this.YColumnsList = list;
            }          
            // Settings are rebuilt for the current mode. The gate colours are then reapplied from
            // the measurement's analysis view settings.
            Setting = new CellChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.CellChartMode, this.ChartContextMenuMode, false);
            UpdateGateColor(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting);
            // A time line needs more than one data time. With one or none, the mode becomes
            // Scatter and the method runs again once. That second run takes the non-time branch,
            // so the recursion stops there.
            if (SelectedTableInfo != null && this.SettingBase.DataTimes.Count <= 1 && this.CellChartMode == ECellChartMode.Time)
            {
                this.CellChartMode = ECellChartMode.Scatter;
                this.GateAnalysisType = null;
                this.TableInfoChangedIntialize(tableInfoSourceName);
            }      
        }
        /// <summary>
        /// Returns the table's statistics-flagged columns. Outside Gate context-menu mode, it also
        /// returns the columns of the one gate-score table that shares the source table's
        /// SourceName.
        /// </summary>
        private List<ColumnInfo> GetCommonColmunInfos(string tableInfoSourceName)
        {
            List<ColumnInfo> list = this.FeatureDataBase.GetColumnInfo(tableInfoSourceName, true);
            if (this.ChartContextMenuMode != EChartContextMenuMode.Gate)
            {
                // The argument is matched against table Name. Single throws unless exactly one
                // table has that name.
                var objTable = this.FeatureDataBase.GetTableInfo().Single(table => table.Name == tableInfoSourceName);
                var objStaTables = this.FeatureDataBase.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.ObjectGateScoreData && table.SourceName == objTable.SourceName);
                // Gate-score columns are appended only when exactly one matching gate-score table
                // exists; with zero or several, nothing is added.
                if (objStaTables != null && objStaTables.Count() == 1)
                {
                    var objStaColumns = this.FeatureDataBase.GetColumnInfo(objStaTables.First().Name, true);
                    list.AddRange(objStaColumns);
                }
            }         
            return list;
        }
        public override bool IsUnnessesaryAxies()
        {
            return CellChartMode == ECellChartMode.Pie;
        }
        /// <summary>
        /// The table selector is always shown. X is hidden only for Pie, and Y is shown only for
        /// Scatter and Time, so Histogram hides Y.
        /// </summary>
        public override void SetAxisVisible()
        {
            IsVisibleTableCenter = true;
            IsVisibleColumnX = (CellChartMode != ECellChartMode.Pie);
            IsVisibleColumnY = (CellChartMode == ECellChartMode.Scatter || CellChartMode == ECellChartMode.Time);
        }

        /// <summary>
        /// Reloads the object-data tables and selects the first one. It returns true when at least
        /// one exists.
        /// </summary>
        public override bool UpdateColumnList()
        {
            // The chart and column selection are cleared before the database check, so even a null
            // database leaves an emptied chart.
            this.ChartClear();
            this.ResetColumn();
            if (FeatureDataBase == null)
            {
                return false;
            }

            var tables = FeatureDataBase.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.ObjectData).ToList();
            TableList = tables;
            this.SelectedTableInfo = TableList.FirstOrDefault();
            // Previous is set equal to the current selection, so ViewSettingOpenCommand rebuilds
            // the settings only after the user picks a different table.
            this.PreviousSelectedTableInfo = TableList.FirstOrDefault();
            return tables.Count > 0;
        }
        /// <summary>
        /// Rebuilds the column lists and settings for the current table without reloading the table
        /// list; a table must already be selected. Callers set CellChartMode first, so the lists
        /// match the new mode.
        /// </summary>
        public override void UpdateColumnListWithoutTableInfo()
        {
            // Because X and Y may share one list instance, both Clear calls can act on the same
            // list; TableInfoChangedIntialize assigns new lists afterwards.
            this.XColumnsList.Clear();
            this.YColumnsList.Clear();
            this.SelectedXColumnInfo = null;
            this.SelectedYColumnInfo = null;
            this.TableInfoChangedIntialize(this.SelectedTableInfo.Name);
            this.IsOnMouseXAxisGrid = true;
            this.IsOnMouseYAxisGrid = true;
        }
        /// <summary>
        /// Reports whether the chart can be drawn. Scatter and Time need both columns and a chosen
        /// chart table. Histogram needs only X. Pie always passes.
        /// </summary>
        public override bool CheckAxis()
        {
            if (CellChartMode == ECellChartMode.Scatter || CellChartMode == ECellChartMode.Time)
            {
                if (SelectedXColumnInfo == null || SelectedYColumnInfo == null || Setting == null || (Setting != null && Setting.SelectedChartTable == null))
                {
                    return false;
                }
            }
            else if (CellChartMode == ECellChartMode.Histogram)
            {
                if (SelectedXColumnInfo == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Fills every tile's series by either a tracking-line path or the dispatch dictionaries.
        /// It returns the legend from the last tile handled by a dictionary handler, or null when
        /// no tile took that path.
        /// </summary>
        public override List<string> SetIChartData()
        {
            List<string> dummyLegend = null;
            var selectedTable = this.Setting.SelectedChartTable;
            bool isContaintTableDataDoseSeries = selectedTable.TableContains(EChartTableElement.Dose) || selectedTable.DataContains(EChartTableElement.Dose)
                                                  || selectedTable.TableContains(EChartTableElement.Series) || selectedTable.DataContains(EChartTableElement.Series);
            bool isContaintTableDataLocationColWell = selectedTable.TableContains(EChartTableElement.WellCol) || selectedTable.DataContains(EChartTableElement.WellCol);
            bool isContaintGate = selectedTable.TableContains(EChartTableElement.Gate) || selectedTable.DataContains(EChartTableElement.Gate);
            bool isDataContaintGateItem = selectedTable.DataContains(EChartTableElement.Gate);
            // True when no gate is checked, including when DataGates is empty, because All on an
            // empty sequence is true.
            bool isCheckAllGate = SettingBase.DataGates.All(item => item.IsChecked == false);
            bool isAppropritateForTracing = false;
            // Tracking alone is allowed when gates play no part, or when gates are only in the
            // data (not the table layout) and none is checked.
            if (isContaintGate == false)
            {
                isAppropritateForTracing = true;
            }
            else if (isDataContaintGateItem == true && isCheckAllGate == true)
            {
                isAppropritateForTracing = true;
            }
            foreach (var chartComponentVM in this.ChartConponentVMTileList)
            {
                var key = chartComponentVM.CellChartKey;
                // Because && binds tighter than ||, this reads as (Line chart with Time in the
                // data, or XVsTimeLogPlot), and tracking lines are enabled, and tracking alone is
                // allowed. Only then do the tracks become the series, coloured by track number.
                if ((ChartType == (int)EScatterChartType.Line && this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Time) || ChartType == (int)EScatterChartType.XVsTimeLogPlot)
                    && this.SettingBase.IsCellTrackingLine == true && isAppropritateForTracing)
                {
                    SetIChartData_Tracking(chartComponentVM, this.SelectedTableInfo, true);
                }
                else
                {
                    if (this.CellChartMode == ECellChartMode.Time)
                    {
                        // Example: Time mode with DataElement1 Gate, DataElement2 Unknown, no
                        // Dose/Series and no WellCol builds (Gate, Unknown, false, false), which
                        // selects SetIChartData_TimeLine_FromWells.
                        var key2 = new Tuple<EChartTableElement, EChartTableElement, bool, bool>(this.SettingBase.SelectedChartTable.DataElement1, this.SettingBase.SelectedChartTable.DataElement2, isContaintTableDataDoseSeries, isContaintTableDataLocationColWell);
                        dummyLegend = SetIChartDataTimeDic[key2](chartComponentVM, this.SelectedTableInfo);
                    }
                    else
                    {
                        var key2 = new Tuple<EChartTableElement, EChartTableElement>(this.SettingBase.SelectedChartTable.DataElement1, this.SettingBase.SelectedChartTable.DataElement2);
                        dummyLegend = SetIChartDataDic[key2](chartComponentVM, this.SelectedTableInfo);
                    }
                    // Same chart-type and tracking test as above, but without the tracing
                    // condition. The tracks are then laid over the normal series as lines only,
                    // keeping the handler's colours.
                    if ((ChartType == (int)EScatterChartType.Line && this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Time) || ChartType == (int)EScatterChartType.XVsTimeLogPlot) 
                        && this.SettingBase.IsCellTrackingLine == true)
                    {
                        SetIChartData_Tracking(chartComponentVM, this.SelectedTableInfo, false);
                    }
                }
            }
            // The tracking method's legend is discarded in both branches, so only the dictionary
            // handlers set the returned legend.
            return dummyLegend;
        }

        /// <summary>
        /// Adds lists to the tile's Data, where each list becomes one series in insertion order,
        /// merging all wells for that series.
        /// </summary>
        public List<string> SetIChartData_TimeGate(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            if (SettingBase.IsPriorityToGate)
            {
                // Gate priority applies unless the gate list is exactly one null name. With
                // priority, each gate gives one series that merges all time points. For example, 3
                // gates and 2 time points give 3 series.
                if (key.GateNames.Count != 1 || key.GateNames[0] != null)
                {
                    foreach (var gateName in key.GateNames)
                    {
                        List<IFeatureData> list3 = new List<IFeatureData>();
                        foreach (int timePoint in key.TimePoints)
                        {
                            foreach (var well in key.WellInfos)
                            {
                                var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, well.ID, gateName, timePoint);
                                if (ret != null && ret.Count > 0)
                                {
                                    list3.AddRange(ret.ToList());
                                }
                            }
                        }
                        chartComponentVM.Data.Add(list3);
                    }
                    return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
                }
            }
            // Without priority, the order is time-major: 2 time points and 3 gates give 6 series,
            // in the order t1g1, t1g2, t1g3, t2g1, and so on.
            foreach (int timePoint in key.TimePoints)
            {
                foreach (var gateName in key.GateNames)
                {
                    List<IFeatureData> list = new List<IFeatureData>();
                    foreach (var well in key.WellInfos)
                    {
                        var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, well.ID, gateName, timePoint);
                        if (ret != null && ret.Count > 0)
                        {
                            list.AddRange(ret.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(list);
                }
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// One series per time point, merging every gate and well. For example, 3 time points with
        /// 2 gates and 4 wells give 3 series, each built from up to 8 queries.
        /// </summary>
        public List<string> SetIChartData_Time(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            foreach (int timePoint in key.TimePoints)
            {
                List<IFeatureData> list = new List<IFeatureData>();
                foreach (var gateName in key.GateNames)
                {
                    foreach (var well in key.WellInfos)
                    {
                        var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, well.ID, gateName, timePoint);
                        if (ret != null && ret.Count > 0)
                        {
                            list.AddRange(ret.ToList());
                        }
                    }
                }
                chartComponentVM.Data.Add(list);
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// One series per gate, merging every time point and well.
        /// </summary>
        public List<string> SetIChartData_Gate(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            foreach (var gateName in key.GateNames)
            {
                List<IFeatureData> list = new List<IFeatureData>();
                foreach (int timePoint in key.TimePoints)
                {
                    foreach (var well in key.WellInfos)
                    {
                        var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, well.ID, gateName, timePoint);
                        if (ret != null && ret.Count > 0)
                        {
                            list.AddRange(ret.ToList());
                        }
                    }
                }
                chartComponentVM.Data.Add(list);
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// One series per (column, row, gate), in column-major order. The series count is always
        /// columns × rows × gates, so the positions stay aligned even where a well is missing.
        /// </summary>
        public List<string> SetIChartData_TimeLine_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            foreach (int col in key.WellCols)
            {
                foreach (int row in key.WellRows)
                {
                    foreach (var gateName in key.GateNames)
                    {
                        List<IFeatureData> list = new List<IFeatureData>();
                        // SingleOrDefault throws if two wells share a position. A missing well
                        // still adds an empty list below, keeping its slot.
                        WellInfo exactWellInWellplate = key.WellInfos.SingleOrDefault(item => item.Row == row && item.Column == col);
                        if (exactWellInWellplate != null)
                        {
                            foreach (int timePoint in key.TimePoints)
                            {
                                var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, exactWellInWellplate.ID, gateName, timePoint);
                                if (ret != null && ret.Count > 0)
                                {
                                    list.AddRange(ret.ToList());
                                }
                            }
                        }
                        // For example, 2 columns, 3 rows and 1 gate give 6 series. An empty plate
                        // position yields an empty series at its index.
                        chartComponentVM.Data.Add(list);
                    }
                }
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// One series per (well ID from key.Wells, gate), merging time points. This reads the ID
        /// list key.Wells rather than key.WellInfos.
        /// </summary>
        public List<string> SetIChartData_TimeLine_FromWells(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            foreach (int wellID in key.Wells)
            {
                foreach (var gateName in key.GateNames)
                {
                    List<IFeatureData> list = new List<IFeatureData>();
                    foreach (int timePoint in key.TimePoints)
                    {
                        var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, wellID, gateName, timePoint);
                        if (ret != null && ret.Count > 0)
                        {
                            list.AddRange(ret.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(list);
                }
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// One series per (dose, series, gate). Wells come from the reagent entries whose dose and
        /// series both match, and combinations with no matching well still add an empty list.
        /// </summary>
        public List<string> SetIChartData_TimeLine_FromDoseSeries(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo)
        {
            var key = chartComponentVM.CellChartKey;
            foreach (decimal doseAmount in key.Doses)
            {
                foreach (int wellSeries in key.Series)
                {
                    foreach (var gateName in key.GateNames)
                    {
                        List<IFeatureData> list = new List<IFeatureData>();
                        // Reading .Value requires every reagent entry to carry both a DoseAmount
                        // and a WellSeries.
                        foreach (int wellID in key.ReagentInfos.Where(item => item.DoseAmount.Value == doseAmount && item.WellSeries.Value == wellSeries).Select(item => item.WellID).ToList())
                        {
                            foreach (int timePoint in key.TimePoints)
                            {
                                var ret = featureDBChartManager.GetObjectDataInWell(tbInfo.SourceName, wellID, gateName, timePoint);
                                if (ret != null && ret.Count > 0)
                                {
                                    list.AddRange(ret.ToList());
                                }
                            }
                        }
                        chartComponentVM.Data.Add(list);
                    }
                }
            }
            return MakeColorDataLegend(key, this.Setting.SelectedChartTable);
        }

        /// <summary>
        /// Builds one line per tracking number in each well. When the flag is set, it also uses
        /// each track as a point series coloured by track number. The tile must be a
        /// ScatterChartViewModel, or the casts below yield null.
        /// </summary>
        public List<string> SetIChartData_Tracking(ChartPositionColorViewModelBase chartComponentVM, DBManager.TableInfo tbInfo, bool isSetColorAccordingToTrackingNumber)
        {
            List<string> resultLegeand = new List<string>();
            var key = chartComponentVM.CellChartKey;
            // The key's time points become a set so that each row's time point is checked in
            // constant time.
            HashSet<int> filteredTimepoint = new HashSet<int>();
            foreach (int timePoint in key.TimePoints)
            {
                filteredTimepoint.Add(timePoint);
            }
            foreach (var well in key.WellInfos)
            {
                var trackingNumbers = featureDBChartManager.GetTrackingNumbersInWell(tbInfo.SourceName, well.ID);
                if (trackingNumbers != null)
                {
                    foreach (var trackingNumber in trackingNumbers)
                    {
                        List<IFeatureData> list4 = new List<IFeatureData>();
                        
                        var data = featureDBChartManager.GetObjectDataInTrackingNumber(tbInfo.SourceName, trackingNumber, well.ID);
                        if (data != null)
                        {
                            if (data.Count > 0)
                            {
                                foreach (var features in data)
                                {
                                    // Rows outside the key's time points, and rows with a track ID
                                    // of zero or less, are dropped. For example, with time points
                                    // {1,2}, a track with rows at t=1, 2 and 3 keeps two rows. The
                                    // unboxing casts need the stored values to be exactly int and
                                    // long.
                                    if (filteredTimepoint.Contains((int)features.DataDic[DBManager.ObjectData.GetTimePointColumnName()])
                                        && (long)features.DataDic[DBManager.ObjectData.GetTrackIDColumnName()] > 0)
                                    {
                                        list4.Add(features);
                                    }
                                }
                            }
                        }
                        (chartComponentVM as ScatterChartViewModel).LineData.Add(list4);
                        if (isSetColorAccordingToTrackingNumber)
                        {
                            chartComponentVM.Data.Add(list4);
                            (chartComponentVM as ScatterChartViewModel).IsSetColorAccordingToTrackingNumber = true;
                        }
                        // The legend gets one entry per track, in the same order as the lines
                        // added above.
                        resultLegeand.Add("TrackingNumber " + trackingNumber.ToString());
                    }
                }
            }
            return resultLegeand;
        }

        /// <summary>
        /// Sets the X and Y ranges for the current mode. It returns false if either range could not
        /// be derived. A mode not handled here leaves the incoming lists untouched.
        /// </summary>
        public override bool CalcMinMax(List<CellChartKey> list, CellChartKey commanKey, ref List<decimal> xTickList, ref List<decimal> yTickList)
        {
            if (CellChartMode == ECellChartMode.Scatter)
            {
                xTickList = this.CalcMinMax(list, commanKey, this.SelectedXColumnInfo);
                yTickList = this.CalcMinMax(list, commanKey, this.SelectedYColumnInfo);
            }
            else if (CellChartMode == ECellChartMode.Histogram)
            {
                xTickList = this.CalcMinMax(list, commanKey, this.SelectedXColumnInfo);
                // A category whose name contains "100" gets a fixed 0 to 100 Y range. Other
                // categories use the average-count range.
                if (this.Setting.SelectedCellChartCategory.ToString().Contains("100"))
                {
                    yTickList = new List<decimal>();
                    yTickList.Add(0);
                    yTickList.Add(100);
                }
                else
                {
                    yTickList = this.CalcMinMaxYaxisHistogram(list, commanKey, this.SelectedXColumnInfo);
                }
            }
            else if (CellChartMode == ECellChartMode.Pie)
            {
                // Pie has no axes, so both ranges are placeholder [0, 0] lists that only pass the
                // null check below.
                xTickList = new List<decimal>();
                xTickList.Add(0);
                xTickList.Add(0);
                yTickList = new List<decimal>();
                yTickList.Add(0);
                yTickList.Add(0);
            }
            else if (CellChartMode == ECellChartMode.Time)
            {
                xTickList = this.CalcMinMaxTime(list, commanKey, this.SelectedXColumnInfo);
                // The track-ID column on Y is scaled from 0 to the largest track number rather
                // than from the statistics columns.
                if (this.SelectedYColumnInfo.Name != DBManager.ObjectData.GetTrackIDColumnName())
                {
                    yTickList = this.CalcMinMax(list, commanKey, this.SelectedYColumnInfo);
                }
                else
                {
                    decimal maxtrackNumber = (decimal)featureDBChartManager.MaxTrackNumber();
                    yTickList = new List<decimal>();
                    yTickList.Add(0);
                    yTickList.Add(maxtrackNumber);
                }
            }
            if (xTickList == null || yTickList == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Derives a column's range from its Min and Max statistics columns over the enabled time
        /// indexes. It returns null when the column, the first key or the data is missing.
        /// </summary>
        private List<decimal> CalcMinMax(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            if (selectedColumnInfo == null)
            {
                return null;
            }
            // Position columns get a fixed range of -0.1 to 1.1 without any query.
            if (selectedColumnInfo.FeatureType == AnalysisFeatureType.OBJECT_CENTER)//Position point
            {
                return new List<decimal> { -0.1M, 1.1M };
            }

            ColumnInfo minCol, maxCol;            
            var columns = StatsChartViewModel.GetCommonColmunInfos(FeatureDataBase, this.SelectedTableInfo.SourceName);
            var selectColumn = selectedColumnInfo;
            // The selected column's statistics companions are found by target column ID and group
            // function. SingleOrDefault throws if more than one matches, and the Name reads below
            // need both to exist.
            var tmpQuery = columns.Where(staColmun => (staColmun.STATargetColumnID == selectColumn.ID && (staColmun.GroupFunction.HasValue && staColmun.GroupFunction.Value == GroupFunctionType.Min)));
            minCol = tmpQuery.SingleOrDefault();
            tmpQuery = columns.Where(staColmun => (staColmun.STATargetColumnID == selectColumn.ID && (staColmun.GroupFunction.HasValue && staColmun.GroupFunction.Value == GroupFunctionType.Max)));
            maxCol = tmpQuery.SingleOrDefault();
            // First throws on an empty key list, so callers must pass at least one key.
            if (wellkeys.First() == null)
            { 
                return null;
            }
            bool isContaintTableDataDoseSeries = this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Series)
                                                  || this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Series);
            var timeFilter = FeatureDataBase.GetFeatureDBInfo().EnabledTimeIndexes;         
            List<IFeatureData> datas;
            // With dose or series grouping, the statistics are read per well group; otherwise they
            // are read per well.
            if (isContaintTableDataDoseSeries)
            {
                datas = featureDBChartManager.GetGroupTimeStaDataForMinMax(this.SelectedTableInfo.SourceName, commonKey.WellGroupIDs, timeFilter, commonKey.GateNames);                
            }
            else
            {
                datas = featureDBChartManager.GetTimeStaDataForMinMax(this.SelectedTableInfo.SourceName, commonKey.WellIDs, timeFilter, commonKey.GateNames);
            }

            if (datas == null || datas.Count() < 1)
            {
                return null;
            }

            // The range spans the smallest per-row minimum to the largest per-row maximum. For
            // example, rows with Min 2.5 and 1.0 and Max 8 and 12 give AdjustMinMax(1.0, 12).
            decimal minValue = datas.Min(data => (decimal)Convert.ChangeType(data.DataDic[minCol.Name], typeof(decimal)));
            decimal maxValue = datas.Max(data => (decimal)Convert.ChangeType(data.DataDic[maxCol.Name], typeof(decimal)));

            return AdjustMinMax(minValue, maxValue);
        }

        /// <summary>
        /// Builds the X range for Time mode from the time-point or elapsed-time ranges. Any other
        /// column leaves both bounds at 0 before the adjustment.
        /// </summary>
        private List<decimal> CalcMinMaxTime(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo)
        {
            if (selectedColumnInfo == null)
            {
                return null;
            }
            decimal minValue = 0;
            decimal maxValue = 0;
            if (selectedColumnInfo.Name == DBManager.ObjectData.GetTimePointColumnName())
            {
                var dics = FeatureDataBase.GetTimePointRangeFromTimeSTADataTable(this.SelectedTableInfo.SourceName);
                minValue = dics.Min();
                maxValue = dics.Max();
            }
            else if (selectedColumnInfo.Name == DBManager.TimeSTAData.GetElapsdTimeColmunName())
            {
                var dics = FeatureDataBase.GetDataTimeOffsetRangeFromTimeSTADataTable(this.SelectedTableInfo.SourceName);
                minValue = dics.Min();
                maxValue = dics.Max();
            }
            var result = AdjustMinMax(minValue, maxValue);
            // The adjusted bounds are truncated toward zero by the int casts. For example, 12.7
            // becomes 12. AdjustMinMax must return at least two values.
            return new List<decimal> { (int)result[0], (int)result[1] };
        }

        /// <summary>
        /// Builds a histogram's Y range from 0 to the average object count per statistics row. It
        /// returns null when the column, the keys or the data is missing.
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

            var normalColumns = FeatureDataBase.GetColumnInfo(SelectedTableInfo.Name, false);
            var staColumns = FeatureDataBase.GetColumnInfo(DBManager.TimeSTAData.Table_Name(SelectedTableInfo.SourceName, null), true);

            // The object table must have an "ID" column, and the statistics table must have
            // exactly one Count column that targets it. Otherwise Single throws.
            var idColumn = normalColumns.Single(item => item.Name == "ID");
            var objectCountColumn = staColumns.Single(item => item.STATargetTableID != null && item.STATargetColumnID != null && item.GroupFunction != null && item.STATargetTableID == SelectedTableInfo.ID && item.STATargetColumnID == idColumn.ID && item.GroupFunction == GroupFunctionType.Count);            
            bool isContaintTableDataDoseSeries = this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Series)
                                                  || this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose) || this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Series);
            List<IFeatureData> datas = new List<IFeatureData>();
            var timeFilter = FeatureDataBase.GetFeatureDBInfo().EnabledTimeIndexes;
            if (isContaintTableDataDoseSeries)
            {
                 datas = featureDBChartManager.GetGroupTimeStaDataForMinMax(SelectedTableInfo.SourceName, commonKey.WellGroupIDs, timeFilter, commonKey.GateNames);
            }
            else
            {
                 datas = featureDBChartManager.GetTimeStaDataForMinMax(SelectedTableInfo.SourceName, commonKey.WellIDs, timeFilter, commonKey.GateNames);
            }
            if (datas == null)
            {
                return null;
            }
            var countDataList = datas.Select(item => (int)item.DataDic[objectCountColumn.Name]).ToList();
            if (countDataList.Count() == 0)
            {
                return null;
            }
            // The average, not the maximum, sets the top of the range. For example, counts 10, 20
            // and 60 give [0, 30]. The (int) unboxing above needs the counts to be stored as int.
            decimal yMaxValue = (decimal)countDataList.Average();
            return new List<decimal> { 0, yMaxValue };
        }
        /// <summary>
        /// Highlights in every chart component the objects sent from an image view that belong to
        /// the selected table. A pointer highlight is added when exactly one object is sent.
        /// </summary>
        public override void JumpFromImageView(List<JumpInfoItem> items)
        {
            if (this.SelectedTableInfo == null)
            {
                return;
            }
            //伝達されてきた情報から、今対象としているTable情報を抽出する
            List<JumpInfoItem> targetJumpItems = new List<JumpInfoItem>();
            foreach (var jumpItem in items)
            {
                // Because && binds tighter than ||, an item matches when its tree is this source
                // and it has no node, or when its node name is this source.
                if (jumpItem.TreeName == this.SelectedTableInfo.SourceName && jumpItem.NodeName == null || jumpItem.NodeName == this.SelectedTableInfo.SourceName)
                {
                    targetJumpItems.Add(jumpItem);
                }
            }

            HashSet<long> packedObjectIds = new HashSet<long>();
            foreach (var item in targetJumpItems)
            {
                foreach (var objectID in item.ObjectIDs)
                {
                    packedObjectIds.Add(objectID);
                }
            }
            // True only for exactly one matching item carrying exactly one object ID, so
            // packedObjectIds.First() below is well defined.
            bool isUniqueObjectIdForPositionPlotHighlight = (targetJumpItems.Count == 1 && targetJumpItems.First().ObjectIDs.Count == 1);


            //チャートに対して、伝達されてきたObjectIdが存在するかを確認し、Highlight表示を行う
            foreach (var chartVm in this.ChartConponentVMs)
            {
                if (chartVm is ScatterChartViewModel)
                {
                    System.Windows.Point? scatterLineHighLightOffsetPoint = null;
                    if (isUniqueObjectIdForPositionPlotHighlight)
                    {
                        long targetObjectId = packedObjectIds.First();
                        var targetDataRow = (DBManager.IFeatureData)FeatureDataBase.SelectObject(SelectedTableInfo.SourceName, targetObjectId, false);
                        var x = (double)Convert.ChangeType(targetDataRow.DataDic[SelectedXColumnInfo.Name],typeof(double));
                        double y = 0;
                        // The highlight point takes its Y from the data only for Line,
                        // XVsTimeLogPlot and LogLog chart types. For every other type Y stays 0
                        // and only X comes from the object.
                        if (ChartType == (int)EScatterChartType.Line || ChartType == (int)EScatterChartType.XVsTimeLogPlot || ChartType == (int)EScatterChartType.LogLog)
                        {
                            y = (double)Convert.ChangeType(targetDataRow.DataDic[SelectedYColumnInfo.Name], typeof(double));
                        }
                        scatterLineHighLightOffsetPoint = new System.Windows.Point { X = x, Y = y };
                    }
                    //マウスポインター位置へのHighLightは、ObjectIdが一つに定まった時だけ行われる
                    (chartVm as ScatterChartViewModel).HighLightScatter(isUniqueObjectIdForPositionPlotHighlight, packedObjectIds, DBManager.ObjectData.GetIDColumnName(), scatterLineHighLightOffsetPoint);
                }
                else if (chartVm is HistogramChartViewModel)
                {
                    (chartVm as HistogramChartViewModel).HighLightHistogram(isUniqueObjectIdForPositionPlotHighlight, packedObjectIds, DBManager.ObjectData.GetIDColumnName());
                }
                else if (chartVm is PieChartViewModel)
                {
                    (chartVm as PieChartViewModel).HighLightPie(isUniqueObjectIdForPositionPlotHighlight, packedObjectIds, DBManager.ObjectData.GetIDColumnName());
                }
            }
        }
        public override List<JumpInfoItem> MakeJumpInfoItems(List<IFeatureData> features)
        {
            return this.MakeJumpInfoItemsBase(features);
        }
        /// <summary>
        /// Shows a modal wait window while the action gathers the features clipped in each axes
        /// view model and turns them into jump items.
        /// </summary>
        public override void JumpClipedAreaUnderMouserChartCommand_Exec(ChartViewModelBase vm)
        {
            var clipingProcessingWindow = new WaitTimeWindow();
            clipingProcessingWindow.Owner = Application.Current.MainWindow;
            clipingProcessingWindow.Title = "Clipping";
            clipingProcessingWindow.Message = "Clipping";
            clipingProcessingWindow.Width = 250;
            Action action = () =>
            {

                var featureValues2 = new List<DBManager.IFeatureData>();
                foreach (var axiesVm in ChartAxiesVMs)
                {
                    var ret = this.GetClipedFeatures(axiesVm);
                    if (ret != null && ret.Count > 0)
                    {
                        featureValues2.AddRange(ret.ToList());
                    }
                }
                List<JumpInfoItem> jumpInfoItems = MakeJumpInfoItems(featureValues2);
                this.SetTreeNameAndNodeNameForJumpInfoItems(jumpInfoItems);

                // Dispatcher.Invoke runs the jump notification on the UI thread whichever thread
                // runs the action.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.JumpInfoItemsChanged(jumpInfoItems);
                }
                ));
            };
            clipingProcessingWindow.ShowDialog(action);
        }
        /// <summary>
        /// Exports every distinct object ID currently plotted in any series, then refreshes the
        /// report folder.
        /// </summary>
        public override void SaveCSVCommand_Exec()
        {
            var objectIds = new HashSet<long>();
            foreach (var chartComponentVM in this.ChartConponentVMs)
            {
                foreach (var chartData in chartComponentVM.Data)
                {
                    foreach (var row in chartData)
                    {
                        // The ID column must be stored as long for this unboxing cast. The HashSet
                        // drops objects that appear in several series.
                        long objectID = (long)row.DataDic[DBManager.ObjectData.GetIDColumnName()];
                        objectIds.Add(objectID);
                    }
                }
            }
            var objectIds2 = objectIds.ToList();
            this.WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforObjectInfo(objectIds2, SelectedTableInfo, "Chart");
            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
        }
        /// <summary>
        /// This chart type has no heat-map export; the command always throws.
        /// </summary>
        public override void SaveHeatMapCommand_Exec()
        {
            throw new Exception("Cell Chart can't save Heatmap data");
        }
        public override ICommand ViewSettingOpenCommand
        {
            get
            {
                if (viewSettingOpenCommand == null)
                {
                    // The settings dialog is built lazily once. If the table changed since the
                    // last opening, it first rebuilds the settings and gate colours.
                    viewSettingOpenCommand = new RelayCommand(
                         () =>
                         {
                             if (this.SelectedTableInfo != null && this.SelectedTableInfo != this.PreviousSelectedTableInfo)
                             {
                                 this.PreviousSelectedTableInfo = this.SelectedTableInfo;
                                 Setting = new CellChartSettingViewModel(this.SelectedTableInfo.SourceName, this.FeatureDataBase, this.CellChartMode, this.ChartContextMenuMode, false);
                                 this.UpdateGateColor(this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting);
                             }
                             // Two clones are taken: vm is edited in the dialog, and originVm
                             // keeps the state before opening so a cancel can restore it.
                             var vm = this.Setting.Clone() as CellChartSettingViewModel;
                             var originVm = this.Setting.Clone() as CellChartSettingViewModel;
                             // Lets the dialog preview changes by making the edited settings
                             // current and redrawing.
                             vm.CreateChart = () =>
                             {
                                 this.Setting = vm;
                                 this.CreateChart();
                             };
                             var window = new CellChartViewSettingWindow();
                             window.DataContext = vm;
                             window.Owner = Welbetor.LS.PF.ControlLibrary.ViewModelBase.GetTargetWindow(this);
                             this.BeforeShowingViewSetting();
                             var ret = window.ShowDialog();
                             if (ret != null && ret.Value == true)
                             {
                                 this.Setting = vm;
                                 this.CreateChart();
                                 this.ClosedViewSetting(true);
                             }
                             else if (ret != null && ret.Value == false)
                             {
                                 // On cancel the pre-dialog settings are restored and the chart
                                 // redrawn, undoing any preview. A null dialog result changes
                                 // nothing.
                                 this.Setting = originVm;
                                 this.CreateChart();
                                 this.ClosedViewSetting(false);
                             }
                             // The callback is detached so the edited settings object can no
                             // longer redraw this chart after the dialog closes.
                             vm.CreateChart = null;
                         },
                         () =>
                         {
                             return SelectedTableInfo != null;
                         });
                }
                return viewSettingOpenCommand;
            }
        }
        public override ICommand ChangeScatterCommand
        {
            get
            {
                if (changeScatterCommand == null)
                {
                    changeScatterCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            this.ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            // Leaving Time mode is noted before the switch because Time mode uses
                            // different X/Y column lists. Those lists are rebuilt only then, after
                            // the mode is set.
                            var isNeedUpdateColumn = this.CellChartMode == ECellChartMode.Time;
                            this.CellChartMode = ECellChartMode.Scatter;
                            this.GateAnalysisType = null;
                            // The command parameter is parsed as an int for the item template, so
                            // it must be a numeric string form.
                            if (isNeedUpdateColumn)
                            {
                                this.UpdateColumnListWithoutTableInfo();
                            }
                            this.CreateChart();
                        },
                         (ctrl) =>
                         {
                             return SelectedTableInfo != null;
                         });
                }
                return changeScatterCommand;
            }
        }
        public override ICommand ChangeHistogramCommand
        {
            get
            {
                if (changeHistogramCommand == null)
                {
                    changeHistogramCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            this.ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            var isNeedUpdateColumn = this.CellChartMode == ECellChartMode.Time;
                            this.CellChartMode = ECellChartMode.Histogram;
                            this.GateAnalysisType = null;
                            if (isNeedUpdateColumn)
                            {
                                this.UpdateColumnListWithoutTableInfo();
                            }
                            this.CreateChart();
                        },
                        (ctrl) =>
                        {
                            return SelectedTableInfo != null;
                        });
                }
                return changeHistogramCommand;
            }
        }
        public override ICommand ChangePieCommand
        {
            get
            {
                if (changePieCommand == null)
                {
                    changePieCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            this.ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            var isNeedUpdateColumn = this.CellChartMode == ECellChartMode.Time;
                            this.CellChartMode = ECellChartMode.Pie;
                            this.GateAnalysisType = null;
                            if (isNeedUpdateColumn)
                            {
                                this.UpdateColumnListWithoutTableInfo();
                            }
                            this.CreateChart();
                        },
                        (ctrl) =>
                        {
                            return SelectedTableInfo != null;
                        });
                }
                return changePieCommand;
            }
        }
        /// <summary>
        /// Returns the field as it is; nothing here creates this command.
        /// </summary>
        public override ICommand ChangeDoseLineCommand
        {
            get
            {
                return changeDoseLineCommand;
            }
        }
        /// <summary>
        /// Entering Time mode always rebuilds the columns, because its X and Y lists differ from
        /// the other modes.
        /// </summary>
        public override ICommand ChangeTimeLineCommand
        {
            get
            {
                if (changeTimeLineCommand == null)
                {
                    changeTimeLineCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            this.ChangeItemTemplate((int.Parse(ctrl.ToString())));
                            this.CellChartMode = ECellChartMode.Time;
                            this.GateAnalysisType = null;
                            this.UpdateColumnListWithoutTableInfo();
                            this.CreateChart();
                        },
                        (ctrl) =>
                        {
                            // Requires more than one data time, the same limit at which
                            // TableInfoChangedIntialize falls back to Scatter.
                            return SelectedTableInfo != null && this.SettingBase.DataTimes.Count > 1;
                        });
                }
                return changeTimeLineCommand;
            }
        }
        /// <summary>
        /// No heat-map or bar view exists here, so these commands are null.
        /// </summary>
        public override ICommand ChangeHeatMapCommand
        {
            get
            {
                return null;
            }
        }
        public override ICommand ChangeBarCommand
        {
            get
            {
                return null;
            }
        }
        public override void Dispose()
        {
        }
        /// <summary>
        /// MemberwiseClone copies references, so the settings and dispatch tables are replaced for
        /// the copy. Other fields, such as the selected ID sets, stay shared with the original.
        /// </summary>
        public override object Clone()
        {
            var instance = base.MemberwiseClone() as CellChartViewModel;
            instance.Setting = this.Setting.Clone() as CellChartSettingViewModel;
            // The dictionaries' delegates target the original instance; RebindHandlers is given
            // the clone so its handlers can fill the clone's tiles with the clone's state.
            instance.SetIChartDataDic = RebindHandlers(this.SetIChartDataDic, instance);
            instance.SetIChartDataTimeDic = RebindHandlers(this.SetIChartDataTimeDic, instance);
            this.CloneBase(instance);
            return instance;
        }
    }
}
