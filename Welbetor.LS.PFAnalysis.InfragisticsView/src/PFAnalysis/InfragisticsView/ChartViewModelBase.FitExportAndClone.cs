/*
 * Exports fitted and averaged chart series to the clipboard as tab-separated text, and prepares a
 * chart copy by cloning its table and column metadata. Each export walks ChartConponentVMs as
 * scatter components and gathers rows into a dictionary keyed by x value, or by parameter name for
 * curve info. It then writes a header line followed by one line per key; the average and curve-fit
 * exports share SaveFitPointDataCommonOnClipBord for that formatting. CloneBase gives the copy
 * cloned table and column lists, points the copy's selections at the matching copies by list
 * position, and empties the copy's collections and command fields. RebindHandlers re-targets
 * handler tables at the copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using GalaSoft.MvvmLight.CommandWpf;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract partial class ChartViewModelBase : ViewModelBase, ICloneable, IDisposable
    {
        #region Attribute

        public Func<Size> GetMainGridSize { get; set; }
        public Action<double, double> SetChartSize { get; set; }
        public Action<ChartViewModelBase, int> CloneChartToAnotherTab { get; set; }
        public Action<int> ChangeItemTemplate { get; set; }
        /// <summary>
        /// Static, so one manager instance is shared by every chart view model of every subclass.
        /// </summary>
        public static FeatureDBChartManager featureDBChartManager = new FeatureDBChartManager();

        public Action BeforeShowingViewSetting {
            get {
                return beforeShowingViewSetting;
            }
            set {
                beforeShowingViewSetting = value;
            }
        }
        public Action<bool> ClosedViewSetting { 
            get {
                return closedViewSetting;
            }
            set {
                closedViewSetting = value;
            }
        }
        /// <summary>
        /// JumpInfoItems_Changed must be assigned before this is called, because Invoke on a null
        /// delegate throws NullReferenceException.
        /// </summary>
        public void JumpInfoItemsChanged(List<JumpInfoItem> jumpInfoItems) {
            JumpInfoItems_Changed.Invoke(jumpInfoItems);
        }
        #endregion

        #region Command

        /// <summary>
        /// Copies averaged series to the clipboard, one column per average and one row per X value.
        /// A component with no average descriptions is skipped, and the series of the other
        /// components are still copied. Every component is cast to
        /// ScatterChartViewModel, so any other component type fails here.
        /// </summary>
        private void SaveFitPointDataCommand_Exec_Average()
        {
            // Chart type 21 in Stats mode groups rows by time point instead of by x, so series
            // that share a time point land in one row.
            bool isAverageWaveformStats = this.ChartType == 21 && this.ChartMode == EChartMode.Stats;
            // Maps each time point to the x value first seen for it; that x becomes the row key
            // for every later series at the same time point.
            Dictionary<int, double> timePointMatch = new Dictionary<int, double>();
            List<string> headers = new List<string>();
            // Row key (x) to column header to y. Rows come out in the dictionary's enumeration
            // order; nothing sorts them.
            Dictionary<double, Dictionary<string, double>> contentDic = new Dictionary<double, Dictionary<string, double>>();
            foreach (ChartPositionColorViewModelBase vm in this.ChartConponentVMs)
            {
                ScatterChartViewModel scatterViewModel = vm as ScatterChartViewModel;
                int index = 1;
                if (scatterViewModel.AverageDataDescription.Count == 0)
                {
                    continue;
                }
                index = 1;
                foreach (List<IFeatureData> singleAvg in scatterViewModel.AverageData)
                {
                    string header;
                    // The column header is the description at the same position as the series, so
                    // AverageDataDescription needs at least as many entries as AverageData.
                    // Example: descriptions A and B give columns A_AVG and B_AVG.
                    header = header = scatterViewModel.AverageDataDescription[index - 1] + "_AVG";
                    headers.Add(header);
                    
                    foreach (IFeatureData data in singleAvg)
                    {
                        // Both selected column names must be keys in DataDic, and
                        // Convert.ChangeType throws if the stored value is null or cannot convert
                        // to double.
                        double xValue = (double)Convert.ChangeType(data.DataDic[this.SelectedXColumnInfo.Name], typeof(double));
                        double yValue = (double)Convert.ChangeType(data.DataDic[this.SelectedYColumnInfo.Name], typeof(double));
                        if (isAverageWaveformStats)
                        {
                            int timePoint = (int)Convert.ChangeType(data.DataDic[TimeSTAData.GetTimePointColmunName()], typeof(int));
                            if (!timePointMatch.ContainsKey(timePoint))
                            {
                                // Example: series A has time point 3 at x 1.50 and series B has
                                // time point 3 at x 1.52; both y values go into the row keyed
                                // 1.50.
                                timePointMatch.Add(timePoint, xValue);
                                contentDic.Add(xValue, new Dictionary<string, double>());
                            }
                            // Dictionary.Add throws ArgumentException if this header already has a
                            // value in the row, so each series may hold a given time point only
                            // once.
                            contentDic[timePointMatch[timePoint]].Add(header, yValue);
                        }
                        else
                        {
                            if (!contentDic.ContainsKey(xValue))
                            {
                                contentDic.Add(xValue, new Dictionary<string, double>());
                            }
                            // Add throws if the same x appears twice within one series, or in two
                            // series that share a header.
                            contentDic[xValue].Add(header, yValue);
                        }
                    }
                    index++;
                }
            }
            // false makes the first column use the X column's own DecimalPlaces.
            this.SaveFitPointDataCommonOnClipBord(headers, contentDic, false);
        }
        /// <summary>
        /// Copies fitted curve points to the clipboard, one column per curve named by the matching
        /// AverageDataDescription entry without the _AVG suffix, and one row per distinct x value.
        /// Unlike the average export, components with no descriptions are not skipped.
        /// </summary>
        private void SaveFitPointDataCommand_Exec_CurveFit()
        {
            List<string> headers = new List<string>();
            Dictionary<double, Dictionary<string, double>> contentDic = new Dictionary<double, Dictionary<string, double>>();
            foreach (ChartPositionColorViewModelBase vm in this.ChartConponentVMs)
            {
                ScatterChartViewModel scatterViewModel = vm as ScatterChartViewModel;
                int index = 1;
                foreach (List<FitPointData> singleAvg in scatterViewModel.CurveFitData)
                {
                    string header;
                    header = header = scatterViewModel.AverageDataDescription[index - 1];
                    headers.Add(header);

                    foreach (FitPointData data in singleAvg)
                    {
                        double xValue = data.X;
                        double yValue = data.Y;
                        if (!contentDic.ContainsKey(xValue))
                        {
                            contentDic.Add(xValue, new Dictionary<string, double>());
                        }
                        contentDic[xValue].Add(header, yValue);
                    }
                    index++;
                }
            }
            // true makes the first column use the largest precision found among the fitted x
            // values.
            this.SaveFitPointDataCommonOnClipBord(headers, contentDic, true);
        }

        /// <summary>
        /// Writes the header and rows as tab-separated text and replaces the clipboard contents
        /// with it. With no selected X column nothing is written, and the clipboard receives an
        /// empty string.
        /// </summary>
        private void SaveFitPointDataCommonOnClipBord(List<string> headers, Dictionary<double, Dictionary<string, double>> contentDic, bool isCurveFit=false)
        {
            StringBuilder sb = new StringBuilder();
            if (this.SelectedXColumnInfo != null)
            {
                sb.Append(this.SelectedXColumnInfo.Caption);
                if (this.SelectedXColumnInfo.Unit != null)
                {
                    // The unit goes in brackets after the caption, e.g. Time[s].
                    sb.Append("[" + this.SelectedXColumnInfo.Unit + "]");
                }
                foreach (string header in headers)
                {
                    sb.Append("\t");
                    sb.Append(header);
                }
                sb.AppendLine();
                // Curve-fit x values can carry more digits than the column setting, so their width
                // comes from the data: the largest value MathUtil.GetPrecision returns for any
                // key. If it gives 1 for 0.5 and 3 for 1.125, every x prints with F3, as 0.500 and
                // 1.125.
                int precisionNum = 0;
                if (isCurveFit)
                {
                    foreach (double xVale in contentDic.Keys)
                    {
                        // The explicit double-to-decimal cast throws OverflowException for NaN,
                        // infinity or values beyond decimal's range.
                        int ptn = MathUtil.GetPrecision((decimal)xVale);
                        if (ptn > precisionNum)
                        {
                            precisionNum = ptn;
                        }
                    }
                }
                
                foreach (KeyValuePair<double, Dictionary<string, double>> pair in contentDic)
                {
                    if (isCurveFit)
                    {
                        sb.Append(pair.Key.ToString("F" + precisionNum));
                    }
                    else
                    {
                        sb.Append(pair.Key.ToString("F" + this.SelectedXColumnInfo.DecimalPlaces));
                    }
                    foreach (string header in headers)
                    {
                        sb.Append("\t");
                        // A missing value still gets its tab, which leaves an empty cell so later
                        // columns stay aligned.
                        if (pair.Value.ContainsKey(header))
                        {
                            // Every y value, in both modes, uses the Y column's DecimalPlaces.
                            sb.Append(pair.Value[header].ToString("F" + this.SelectedYColumnInfo.DecimalPlaces));
                        }
                    }
                    sb.AppendLine();
                }
            }
            // Passing a string places plain text on the clipboard; WPF clipboard calls need an STA
            // thread.
            System.Windows.Clipboard.SetDataObject(sb.ToString());
        }

        /// <summary>
        /// Copies fit parameters to the clipboard transposed: one row per parameter name and one
        /// column per curve. Parameter names are collected across all curves, so a curve that lacks
        /// a given parameter leaves that cell empty.
        /// </summary>
        private void SaveFitPointDataCommand_Exec_CurveInfo()
        {
            List<string> headers = new List<string>();
            Dictionary<string, Dictionary<string, string>> contentDic = new Dictionary<string, Dictionary<string, string>>();
            foreach (ChartPositionColorViewModelBase vm in this.ChartConponentVMs)
            {
                ScatterChartViewModel scatterViewModel = vm as ScatterChartViewModel;
                int index = 1;
                foreach (IFitParameter singleAvg in scatterViewModel.CurveFitParam)
                {
                    string header = scatterViewModel.AverageDataDescription[index - 1];
                    headers.Add(header);
                    // A null fit still adds its header, giving an all-empty column for that curve.
                    if (singleAvg != null)
                    {
                        foreach (KeyValuePair<string, string> pair in singleAvg.GetParameterDictionary())
                        {
                            if (!contentDic.ContainsKey(pair.Key))
                            {
                                contentDic.Add(pair.Key, new Dictionary<string, string>());
                            }
                            // Add throws if two curves share a description and both report the
                            // same parameter.
                            contentDic[pair.Key].Add(header, pair.Value);
                        }
                    }
                    index++;
                }
            }
            StringBuilder sb = new StringBuilder();
            // Three spaces fill the top-left cell above the parameter-name column.
            sb.Append("   ");
            foreach (string header in headers)
            {
                sb.Append("\t");
                sb.Append(header);
            }
            sb.AppendLine();
            foreach (KeyValuePair<string, Dictionary<string, string>> pair in contentDic)
            {
                sb.Append(pair.Key.ToString());
                foreach (string header in headers)
                {
                    sb.Append("\t");
                    if (pair.Value.ContainsKey(header))
                    {
                        sb.Append(pair.Value[header].ToString());
                    }
                }
                sb.AppendLine();
            }
            System.Windows.Clipboard.SetDataObject(sb.ToString());
        }
        #endregion

        #region Clone
        /// <summary>
        /// 需要由子类Clone这个方法对Command和ChartConponentOnTile&VMList进行重建
        /// </summary>
        /// <param name="obj"></param>
        public void CloneBase(ChartViewModelBase obj)
        {
            obj.InitializeMethodDic();

            // The lists are rebuilt from each element's Clone() result, so obj gets new list
            // instances rather than this chart's.
            obj.TableList = new List<TableInfo>();
            foreach (TableInfo table in this.TableList)
            {
                obj.TableList.Add(table.Clone() as TableInfo);
            }

            obj.XColumnsList = new List<ColumnInfo>();
            foreach (ColumnInfo col in this.XColumnsList)
            {
                obj.XColumnsList.Add(col.Clone() as ColumnInfo);
            }

            obj.YColumnsList = new List<ColumnInfo>();
            foreach (ColumnInfo col in this.YColumnsList)
            {
                obj.YColumnsList.Add(col.Clone() as ColumnInfo);
            }

            // Selections are remapped by position: the selected item's index in this chart's list
            // picks the element at the same index in obj's list. Example: if SelectedTableInfo is
            // TableList[2], obj's selection becomes obj.TableList[2]. SelectedTableInfo has no
            // null check, so it must be set and found in TableList; otherwise IndexOf returns -1
            // and the indexer throws. Backing fields are written directly, so property setter
            // logic does not run here.
            obj.previousSelectedTableInfo = this.PreviousSelectedTableInfo == null? null : obj.TableList[this.TableList.IndexOf(this.PreviousSelectedTableInfo)];
            obj.selectedTableInfo = obj.TableList[this.TableList.IndexOf(this.SelectedTableInfo)];
            obj.selectedXColumnInfo = this.SelectedXColumnInfo == null? null : obj.XColumnsList[this.XColumnsList.IndexOf(this.SelectedXColumnInfo)];
            obj.selectedYColumnInfo = this.SelectedYColumnInfo == null ? null : obj.YColumnsList[this.YColumnsList.IndexOf(this.SelectedYColumnInfo)];

            // These collections start empty in obj, so it shares no collection instance with this
            // chart.
            obj.ChartConponentVMMerge = null;
            obj.ChartConponentVMTileList = new List<ChartPositionColorViewModelBase>();
            obj.ChartConponentVMs = new ObservableCollection<ChartPositionColorViewModelBase>();
            obj.CaptionVMs = new ObservableCollection<ChartLabelViewModel>();
            obj.MyLegends = new ObservableCollection<MyLegendViewModel>();
            obj.GateShapeViewModels = new ObservableCollection<GateShapeViewModelBase>();


            // Command fields are cleared so obj keeps none of the command objects it may have
            // copied from this chart.
            obj.viewSettingOpenCommand = null;
            obj.changeScatterCommand = null;
            obj.changeHistogramCommand = null;
            obj.changePieCommand = null;
            obj.changeDoseLineCommand = null;
            obj.changeTimeLineCommand = null;
            obj.changeHeatMapCommand = null;
            obj.changeBarCommand = null;

            obj.changeMouseToolUnknownShotCommand = null;
            obj.changeMouseToolLinearXCommand = null;
            obj.changeMouseToolRectangleCommand = null;
            obj.changeMouseToolPolygonCommand = null;
            obj.changeMouseToolQuadtreeCommand = null;
            obj.changeMouseToolQuadtreeWithHingeCommand = null;
            obj.jumpClipedAreaUnderMouserChartCommand = null;
            obj.clearChartRegionCommand = null;
            obj.copyToAnotherChartCommand = null;
            obj.copyUnderMouserChartTorAnotherChartCommand1 = null;
            obj.copyUnderMouserChartTorAnotherChartCommand2 = null;
            obj.copyUnderMouserChartTorAnotherChartCommand3 = null;
            obj.copyUnderMouserChartTorAnotherChartCommand4 = null;
            obj.saveCSVCommand = null;
            obj.saveHeatmapCommand = null;
            obj.saveFitPointDataCommand = null;
        }

        /// <summary>
        /// Copies a table of SetIChartData handlers with each handler bound to target, so a
        /// MemberwiseClone copy runs its own handlers and not those of the chart it was cloned from.
        /// </summary>
        protected static Dictionary<TKey, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> RebindHandlers<TKey>(Dictionary<TKey, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> source, ChartViewModelBase target)
        {
            // Keys stay the same; each value becomes a new delegate for the same method bound to
            // target. CreateDelegate throws ArgumentException when a handler's method cannot bind
            // to target, such as a method declared on an unrelated type.
            return source.ToDictionary(
                kv => kv.Key,
                kv => (Func<ChartPositionColorViewModelBase, TableInfo, List<string>>)Delegate.CreateDelegate(typeof(Func<ChartPositionColorViewModelBase, TableInfo, List<string>>), target, kv.Value.Method));
        }
        #endregion
    }
}
