/*
 * Builds a statistics chart view model over well-level and well-group statistics tables. It offers
 * scatter, dose-line, time-line, heat-map and bar charts. Loading and table changes fill the table
 * list and the X/Y column choices from the feature database, and register each table's data with
 * featureDBChartManager. SetIChartData picks a filler from one of three dictionaries, keyed by
 * chart mode or by the two scatter data elements. Each filler walks a tile's CellChartKey, queries
 * featureDBChartManager and appends one list per series to the tile's Data, and to LineData for
 * lines. CalcMinMax supplies the axis ranges for each mode, and the mode commands rebuild the
 * columns before redrawing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView.Analysis;
using Welbetor.LS.PFAnalysis.InfragisticsView.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.PFAException;
using Welbetor.LS.PFAnalysis.ProviderInterface;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.ControlLibrary;
using Welbetor.LS.PFAnalysis.ControlLibrary.Utility;
using Welbetor.LS.PFAnalysis.ModelCommon;
using Welbetor.LS.PFAnalysis.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Utility.Matlab;
using Welbetor.LS.PFAnalysis.Localize.Features.Controls;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Keeps the current EStatsChartMode on top of the ChartViewModelBase state. Every mode change
    /// goes through the StatsChartMode setter, so ChartType and the axis visibility stay in step
    /// with the mode. Clone returns a copy whose settings and dispatch dictionaries belong to the
    /// copy rather than to this instance.
    /// </summary>
    public class StatsChartViewModel : ChartViewModelBase, System.IDisposable, System.ICloneable
    {
        /// <summary>
        /// Maps (mode, dose/series/compound present, well column present) to the filler for every
        /// non-scatter mode. Only the nine listed combinations exist. Dose is registered only with
        /// the second flag true and Bar only with it false, so SetIChartData throws
        /// KeyNotFoundException for any other combination.
        /// </summary>
        private Dictionary<Tuple<EStatsChartMode, bool, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataDic;
        /// <summary>
        /// Scatter fillers for group statistics, keyed by the two data elements of the selected
        /// chart table plus IsStatsTimeLine. Each pair is registered in both orders, so swapping
        /// element 1 and element 2 picks the same filler. Unknown marks an unused slot, and
        /// (Unknown, Unknown) falls back to one series per time point.
        /// </summary>
        private Dictionary<Tuple<EChartTableElement, EChartTableElement, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataScatterDoseSereisDic;
        /// <summary>
        /// Scatter fillers for per-well statistics, with the same key shape as the group
        /// dictionary. WellRow, WellCol and Wells behave alike. Each pairs with Time or Gate, and
        /// any pair without a Time or Gate partner, including WellRow with WellCol, uses the
        /// per-well filler whatever the line flag is.
        /// </summary>
        private Dictionary<Tuple<EChartTableElement, EChartTableElement, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>> SetIChartDataScatterWellDic;

        /// <summary>
        /// Fixes the chart and context-menu modes to Stats and stores the callback that copies a
        /// chart into another tab. The method-group delegates put into the three dictionaries are
        /// bound to this instance, which is why Clone has to replace the dictionaries on the copy.
        /// </summary>
        public StatsChartViewModel(Action<ChartViewModelBase, int> cloneChartToAnotherTab)
        {
            ChartMode = EChartMode.Stats;
            ChartContextMenuMode = EChartContextMenuMode.Stats;
            CloneChartToAnotherTab = cloneChartToAnotherTab;

            // The second flag is true when dose, series or compound appears in the selected chart
            // table, and it routes to group statistics fetched by dose and series number. The
            // third flag is true when a well column appears, and it routes to the fillers that
            // find wells by row and column instead of iterating well IDs.
            SetIChartDataDic = new Dictionary<Tuple<EStatsChartMode, bool, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>
            {
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Dose, true, false),SetIChartData_Dose },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Time, true, false), SetIChartData_TimeLine_GroupSTAData },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Time, false, true), SetIChartData_TimeLine_STAData_FromRowCol },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Time, false, false), SetIChartData_TimeLine_STAData_FromWells },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.HeatMap, true, false), SetIChartData_HeatMap_GroupSTAData },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.HeatMap, false, true), SetIChartData_HeatMap_STAData_FromRowCol },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.HeatMap, false, false), SetIChartData_HeatMap_STAData_FromWells },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Bar, false, true), SetIChartData_Bar_STAData_FromRowCol },
                {new Tuple<EStatsChartMode, bool, bool>(EStatsChartMode.Bar, false, false), SetIChartData_Bar_STAData_FromWells },
            };

            // The line flag is ignored for Dose or Series paired with Gate, since both values map
            // to the same filler. For Time paired with Gate, turning the line on switches from
            // time-by-gate series to one line per gate.
            SetIChartDataScatterDoseSereisDic = new Dictionary<Tuple<EChartTableElement,EChartTableElement, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>
            {
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Gate,false),SetIChartData_Scattter_GroupSta_TimeGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Gate,true),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Time,false),SetIChartData_Scattter_GroupSta_TimeGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Time,true),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Time,false),SetIChartData_Scattter_GroupSta_SeriesTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Time,true),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Series,false),SetIChartData_Scattter_GroupSta_SeriesTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Series,true),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Time,false),SetIChartData_Scattter_GroupSta_DoseTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Time,true),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Dose,false),SetIChartData_Scattter_GroupSta_DoseTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Dose,true),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Gate,false),SetIChartData_Scattter_GroupSta_DoseGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Gate,true),SetIChartData_Scattter_GroupSta_DoseGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Dose,false),SetIChartData_Scattter_GroupSta_DoseGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Dose,true),SetIChartData_Scattter_GroupSta_DoseGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Gate,false),SetIChartData_Scattter_GroupSta_SereisGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Gate,true),SetIChartData_Scattter_GroupSta_SereisGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Series,false),SetIChartData_Scattter_GroupSta_SereisGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Series,true),SetIChartData_Scattter_GroupSta_SereisGate },

                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Unknown,false),SetIChartData_Scattter_GroupSta_Time },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Unknown,true),SetIChartData_Scattter_GroupSta_Time_WithLine },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Time,false),SetIChartData_Scattter_GroupSta_Time },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Time,true),SetIChartData_Scattter_GroupSta_Time_WithLine },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Unknown, false),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Unknown, true),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Gate, false),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Gate, true),SetIChartData_Scattter_GroupSta_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Unknown,false),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Dose, EChartTableElement.Unknown, true),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Dose, false),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Dose, true),SetIChartData_Scattter_GroupSta_Dose },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Unknown,false),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Series, EChartTableElement.Unknown, true),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Series, false),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Series, true),SetIChartData_GroupSta_Scattter_Series },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Unknown, false),SetIChartData_Scattter_GroupSta_Time },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Unknown, true),SetIChartData_Scattter_GroupSta_Time_WithLine },
            };

            // Pairs that include Time split series by the other element while the line flag is
            // off. With the flag on they become one series per well or per gate, joined in
            // time-point order.
            SetIChartDataScatterWellDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement, bool>, Func<ChartPositionColorViewModelBase, TableInfo, List<string>>>
            {
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Gate, false),SetIChartData_Sta_Scattter_TimeGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Gate,true),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Time, false),SetIChartData_Sta_Scattter_TimeGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Time, true),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Time,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Time,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.WellRow,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.WellRow,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Time,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Time,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.WellCol,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.WellCol,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Time,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Time,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Wells,false),SetIChartData_Sta_Scattter_WellTime },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Wells,true),SetIChartData_Sta_Scattter_Well },

                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Gate,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Gate,true),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.WellRow,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.WellRow,true),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Gate,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Gate,true),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.WellCol,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.WellCol,true),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Gate,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Gate,true),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Wells,false),SetIChartData_Sta_Scattter_WellGate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Wells,true),SetIChartData_Sta_Scattter_WellGate },

                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Unknown,false),SetIChartData_Sta_Scattter_Time },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Time, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Time_WithLine },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Time,false),SetIChartData_Sta_Scattter_Time },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Time,true),SetIChartData_Sta_Scattter_Time_WithLine },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Unknown,false),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Gate, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Gate,false),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Gate,true),SetIChartData_Sta_Scattter_Gate },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Unknown, false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.WellCol,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.WellCol,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Unknown,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.WellRow,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.WellRow,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Unknown,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Wells, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Wells,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Wells,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.WellCol,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellRow, EChartTableElement.WellCol,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.WellRow,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.WellCol, EChartTableElement.WellRow,true),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Unknown,false),SetIChartData_Sta_Scattter_Well },
                { new Tuple<EChartTableElement,EChartTableElement,bool>(EChartTableElement.Unknown, EChartTableElement.Unknown,true),SetIChartData_Sta_Scattter_Well },
            };
        }

        /// <summary>
        /// Measurement whose reagents CalcMinMaxDose reads for the dose axis range. No code shown
        /// here changes it.
        /// </summary>
        private int measurementID = 1;
        /// <summary>
        /// The initial mode is Scatter. The initializer sets only the field, so ChartType and the
        /// axis visibility follow this mode only after the StatsChartMode setter has run.
        /// </summary>
        private EStatsChartMode statsChartMode = EStatsChartMode.Scatter;


        #region Public Method
        /// <summary>
        /// Binds the protocol and the feature database, then rebuilds the table list. The order
        /// matters: UpdateColumnList reads FeatureDataBase, and the Setting built at the end needs
        /// the SelectedTableInfo that UpdateColumnList sets to the first selectable table.
        /// </summary>
        public void Intialize(AnalysisProtocol protocol, FeatureDB featureDataBase)
        {
            AnalysisProtocol = protocol;
            FeatureDataBase = featureDataBase;

            // Runs before the null check. With a null database it only clears the chart and the
            // columns and returns false, without querying anything.
            var isExist = UpdateColumnList();
            // With no database, or no WellTimeDataStatistics table holding data, the columns are
            // reset and no Setting is built. Setting then keeps whatever it held before, and the
            // axis and grid flags below are left untouched.
            if (featureDataBase == null || !isExist)
            {
                ResetColumn();
                return;
            }
            SetAxisVisible();
            IsOnMouseXAxisGrid = true;
            IsOnMouseYAxisGrid = true;

            // Settings are built for the selected table's source name, the current mode and the
            // context-menu mode. These decide which data elements and check lists the settings
            // view model offers.
            Setting = new StatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, StatsChartMode, ChartContextMenuMode);
        }

        /// <summary>
        /// Typed view over the base class's SettingBase. The getter casts, so SettingBase must hold
        /// a StatsChartSettingViewModel or null. The setter raises change notifications for both
        /// names, because bindings may use either one.
        /// </summary>
        public StatsChartSettingViewModel Setting
        {
            get
            {
                return (StatsChartSettingViewModel)SettingBase;
            }
            set
            {
                SettingBase = value;
                RaisePropertyChanged(() => Setting);
                RaisePropertyChanged(() => SettingBase);
            }
        }

        /// <summary>
        /// ChartType receives the enum's integer value, so the numeric values of EStatsChartMode
        /// also serve as chart-type codes. There is no equality check: assigning the same mode
        /// again still reruns SetAxisVisible and raises both notifications.
        /// </summary>
        public EStatsChartMode StatsChartMode
        {
            get { return statsChartMode; }
            set
            {
                statsChartMode = value;
                ChartType = (int)value;

                // Must follow the field assignment, because SetAxisVisible reads StatsChartMode to
                // decide whether the Y column selector is shown.
                SetAxisVisible();

                RaisePropertyChanged(() => StatsChartMode);
                RaisePropertyChanged(() => ChartType);
            }
        }

        #endregion

        #region Change Chart Type Method

        #region Common Method
        /// <summary>
        /// Rebuilds the X and Y column choices for the current mode, then builds a fresh Setting. Y
        /// always offers the common statistics columns, and X depends on the mode. The parameter is
        /// used only for the Time and Bar column lookups. The common columns and the Setting use
        /// SelectedTableInfo.SourceName, so SelectedTableInfo must be non-null.
        /// </summary>
        public override void TableInfoChangedIntialize(string tableInfoSourceName)
        {
            // Union of the columns of every statistics table sharing the selected source name.
            // Tables split per gate therefore contribute each column name once.
            List<ColumnInfo> commonColumnInfos = GetCommonColmunInfos(FeatureDataBase, SelectedTableInfo.SourceName);

            // Scatter and HeatMap assign the same list instance to both X and Y, so both axes
            // choose among the same statistics columns.
            if (StatsChartMode == EStatsChartMode.Scatter || StatsChartMode == EStatsChartMode.HeatMap)
            {
                XColumnsList = commonColumnInfos;
                YColumnsList = commonColumnInfos;
            }
            else if (StatsChartMode == EStatsChartMode.Time)
            {
                // X offers only the time-point and elapsed-time columns. First throws
                // InvalidOperationException when neither column exists. Its TableID is used to
                // fetch the extra elapsed-time columns appended to the X choices.
                List<ColumnInfo> xColumnInfos = FeatureDataBase.GetColumnInfo(tableInfoSourceName, false).Where(item => item.Name == TimeSTAData.GetTimePointColmunName() || item.Name == TimeSTAData.GetElapsdTimeColmunName()).ToList();
                xColumnInfos.AddRange(TimeSTAData.GetOtherElapsedTimeColumnInfo(xColumnInfos.First().TableID));
                XColumnsList = xColumnInfos;
                YColumnsList = commonColumnInfos;
            }
            else if (StatsChartMode == EStatsChartMode.Dose)
            {
                // Single requires exactly one ReagentInfo table in the database. The dose column is taken
                // from that table whatever table is selected.
                string stasTableSourceName = FeatureDataBase.GetTableInfo().Single(item => item.OriginalType == EOriginalTableType.ReagentInfo).Name;
                // Only the dose column of the reagent table is offered for X. The Y choices stay
                // the common statistics columns.
                List<ColumnInfo> columnInfos = FeatureDataBase.GetColumnInfo(stasTableSourceName, false);
                XColumnsList = columnInfos.Where(item => item.Name == ReagentInfo.GetDoseColmunName()).ToList();

                // Reagents of measurement 1 set the decimal places of the dose column. The largest
                // value MathUtil.GetPrecision returns over all dose amounts is applied to every X
                // column, and a reagent without an amount contributes 0. With no reagents, the
                // columns keep their own DecimalPlaces.
                List<ReagentInfo> reagentInfos = FeatureDataBase.GetReagent(1);
                if (reagentInfos != null && reagentInfos.Count != 0)
                {
                    int precision = reagentInfos.Max(regentInfo =>
                    {
                        if (regentInfo.DoseAmount != null)
                        {
                            return MathUtil.GetPrecision((decimal)regentInfo.DoseAmount);
                        }
                        else
                        {
                            return 0;
                        }
                    });
                    XColumnsList.ForEach(col => { col.DecimalPlaces = precision; });
                }

                YColumnsList = commonColumnInfos;
            }
            else if (StatsChartMode == EStatsChartMode.Bar)
            {
                // Bar mode plots against the well ID column of the given table only.
                XColumnsList = FeatureDataBase.GetColumnInfo(tableInfoSourceName, false).Where(item => item.Name == TimeSTAData.GetWellIDColmunName()).ToList();
                YColumnsList = commonColumnInfos;
            }
            else
            {
                // Any mode other than the five handled above is rejected with a generic exception
                // before Setting is replaced.
                throw new Exception("StatsChart-TableInfoChangedIntialize-Error");
            }

            // The new Setting is built after the column lists, so it reflects the current mode.
            // Gate colors from the analysis view setting are then applied to it.
            Setting = new StatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, StatsChartMode, ChartContextMenuMode);
            UpdateGateColor(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting);

            //timeÅAdoseÇ≈CSTA/EtSTAÇ þ1Ç¬ÇµÇ©Ç»Ç¢èÍçáÇÕscatterÇ…ïœÇ¶ÇÈ
            if ((SelectedTableInfo != null && SettingBase.DataTimes.Count <= 1 && StatsChartMode == EStatsChartMode.Time) ||
                (SelectedTableInfo != null && SettingBase.DataDoeses.Count <= 1 && StatsChartMode == EStatsChartMode.Dose))
            {
                // Time and Dose charts need at least two time points or doses. With one or none,
                // the mode falls back to Scatter, the gate analysis type is cleared and the method
                // reruns once. The rerun builds the Scatter columns and cannot reach this branch
                // again, since the mode is no longer Time or Dose. For example, a table with a
                // single time point opened in Time mode ends as a Scatter chart.
                StatsChartMode = EStatsChartMode.Scatter;
                GateAnalysisType = null;
                TableInfoChangedIntialize(tableInfoSourceName);
            }
        }

        /// <summary>
        /// Union of the columns of every WellTimeDataStatistics table sharing this source name. When names repeat,
        /// the first table's ColumnInfo is kept.
        /// </summary>
        public static List<ColumnInfo> GetCommonColmunInfos(FeatureDB fDB, string tableInfoSourceName)
        {


            // Only WellTimeDataStatistics tables count. Group statistics tables under the same
            // source name are ignored here.
            var cstaTables = fDB.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellTimeDataStatistics && table.SourceName == tableInfoSourceName);
            var cInfoDictionary = new Dictionary<string, ColumnInfo>();
            foreach (var cstaTable in cstaTables)
            {
                foreach (var col in fDB.GetColumnInfo(cstaTable.Name, true))
                {
                    // The first table wins on duplicate names. If tables A and B both have a Mean
                    // column, A's ColumnInfo, with A's TableID and display settings, is returned
                    // and B's is dropped.
                    if (!cInfoDictionary.ContainsKey(col.Name))
                    {
                        cInfoDictionary.Add(col.Name, col);
                    }
                }
            }
            return cInfoDictionary.Values.ToList();
        }

        /// <summary>
        /// Names of WellTimeDataStatistics columns whose STATargetTableID points at an object gate-score (ObjectGateScoreData) table.
        /// With no such tables, the result is empty.
        /// </summary>
        public static List<string> GetStatsGateScoreColmunInfos(FeatureDB fdb)
        {
            // The table list is read once and filtered twice: for statistics tables and for object
            // gate-score tables.
            var tableInfos = fdb.GetTableInfo();
            var cstaTables = tableInfos.Where(table => table.OriginalType == EOriginalTableType.WellTimeDataStatistics);
            var gstTables = tableInfos.Where(table => table.OriginalType == EOriginalTableType.ObjectGateScoreData);
            if (gstTables == null)
            {
                return new List<string>();
            }
            // IDs of the gate-score tables. A statistics column qualifies when its
            // STATargetTableID equals one of them, so with no gate-score tables nothing qualifies.
            var gstTableIds = gstTables.Select(gstable => gstable.ID).ToList();
            var gstcInfoDictionary = new Dictionary<string, ColumnInfo>();
            foreach (var cstaTable in cstaTables)
            {
                foreach (var col in fdb.GetColumnInfo(cstaTable.Name, true))
                {
                    // Columns without a target table are skipped before the lookup, because
                    // reading Value on a null ID would throw.
                    if (col.STATargetTableID != null)
                    {
                        if (gstTableIds.Contains(col.STATargetTableID.Value))
                        {
                            // Deduplicated by name across all statistics tables, so a column
                            // present in several tables appears once in the result.
                            if (!gstcInfoDictionary.ContainsKey(col.Name))
                            {
                                gstcInfoDictionary.Add(col.Name, col);
                            }
                        }
                    }
                }
            }
            return gstcInfoDictionary.Values.Select(item => item.Name).ToList();
        }

        /// <summary>
        /// Only HeatMap reports its axes as unnecessary, which matches SetAxisVisible hiding the Y
        /// selector in that mode.
        /// </summary>
        public override bool IsUnnessesaryAxies()
        {
            return StatsChartMode == EStatsChartMode.HeatMap;
        }

        public override void SetAxisVisible()
        {
            // The table and X selectors are always visible. HeatMap hides Y because it colours
            // cells by the X column alone, and CalcMinMax gives it a fixed Y range.
            IsVisibleTableCenter = true;
            IsVisibleColumnX = true;
            IsVisibleColumnY = StatsChartMode != EStatsChartMode.HeatMap;
        }

        /// <summary>
        /// Clears the chart and column state, then rebuilds the table list from the database.
        /// Returns true when at least one selectable table exists, and Intialize treats false as
        /// nothing to show.
        /// </summary>
        public override bool UpdateColumnList()
        {
            ChartClear();
            ResetColumn();
            if (FeatureDataBase == null)
            {
                return false;
            }

            //jumpé˚ñ@ÇÃïœçXÇ…ÇÊÇËCSTA TableÇÕï˝ãœÇµÇ©ÇŸÇ©ÇÃtableì¡éÍê´à∆ë•ÇµÇ»Ç≠Ç»Ç¡ÇΩÇΩÇﬂÅAStream TableÇ…ÇÕistraTableInfoÇÕã‹éÁä÷ÇÿÇÃÉäÉìÉNÇ∆ÇµÇƒåªéüì_ÇÃÉfÅ[É^åQÇÕéùÇƒÇƒÇ¢ÇƒÇ‡égÇ§å¸â¬ê´ÇÕÇ‹ÇæçÇÇ≠Ç»Ç¢ÇÃÇ≈å©ë±ÇÔèúÇ≈ëŒâû
            //ç°âÒÇÃgateäÓèÄďôÇÃÇ‡ÇÃÇÃÇƒÇÀÇæÇÁÇ¢
            var tbInfos = FeatureDataBase.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && table.GateName == null && featureDBChartManager.IsExistData(table.Name)).ToList();
            // Group statistics tables with no gate name and stored data are registered with
            // featureDBChartManager under their source name. The group fillers and the min/max
            // queries can then read them, but they are never added to TableList.
            foreach (var tbInfo in tbInfos)
            {
                featureDBChartManager.SetGroupTimeSTAData(tbInfo.SourceName, null, new Tuple<string, string>(tbInfo.SourceName, null));
            }

            // Only WellTimeDataStatistics tables with no gate name and with stored data become selectable tables.
            var copyInfos = FeatureDataBase.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellTimeDataStatistics && table.GateName == null && featureDBChartManager.IsExistData(table.Name)).ToList();
            // Each selectable table is registered the same way before it is offered, so any table
            // the user picks already has its data registered.
            foreach (var eventInfo in copyInfos)
            {
                featureDBChartManager.SetTimeSTAData(eventInfo.SourceName, null, new Tuple<string, string>(eventInfo.SourceName, null));
            }

            var eventInfos = new List<TableInfo>();
            eventInfos.AddRange(copyInfos);

            // The selection and the previous selection both start at the first table, or null when
            // the list is empty. ViewSettingOpenCommand compares the two to decide whether the
            // settings must be rebuilt.
            TableList = eventInfos;
            SelectedTableInfo = TableList.FirstOrDefault();
            PreviousSelectedTableInfo = TableList.FirstOrDefault();
            return eventInfos.Count > 0;
        }

        /// <summary>
        /// Refreshes the columns for the currently selected table after a mode change.
        /// SelectedTableInfo must be non-null, which the mode commands ensure through their
        /// CanExecute. The table's Name is passed here, and TableInfoChangedIntialize uses it only
        /// for the Time and Bar lookups.
        /// </summary>
        public override void UpdateColumnListWithoutTableInfo()
        {
            XColumnsList.Clear();
            YColumnsList.Clear();
            // Selections are cleared before rebuilding, so a column valid only in the previous
            // mode, such as the dose column, does not survive into the new one.
            SelectedXColumnInfo = null;
            SelectedYColumnInfo = null;
            TableInfoChangedIntialize(SelectedTableInfo.Name);
            IsOnMouseXAxisGrid = true;
            IsOnMouseYAxisGrid = true;
        }

        /// <summary>
        /// Tells whether a chart can be drawn. Dose, Time, Scatter and Bar need both columns, a
        /// table, a Setting and a selected chart table. HeatMap needs only an X column, and any
        /// other mode passes.
        /// </summary>
        public override bool CheckAxis()
        {
            if (StatsChartMode == EStatsChartMode.Dose || 
                StatsChartMode == EStatsChartMode.Time || 
                StatsChartMode == EStatsChartMode.Scatter || 
                StatsChartMode == EStatsChartMode.Bar)
            {
                if (SelectedXColumnInfo == null ||
                SelectedYColumnInfo == null
                || SelectedTableInfo == null
                || Setting == null
                || (Setting != null && Setting.SelectedChartTable == null))
                {
                    return false;
                }
            }
            else if (StatsChartMode == EStatsChartMode.HeatMap)
            {
                if (SelectedXColumnInfo == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Fills every tile's Data through the filler chosen for the current mode and returns a
        /// legend. Each iteration overwrites res, so the legend returned is the last tile's, and
        /// with no tiles an empty list is returned.
        /// </summary>
        public override List<string> SetIChartData()
        {
            List<string> res = new List<string>();
            ChartTable selectedChartTable = Setting.SelectedChartTable;
            //Dose,SeriesÇÕTable,Dataì¡éÍÇÃãKñÕÇ≈WearÇ∆î‰ärÇ∑ÇÈ
            bool isDoseSeries = selectedChartTable.TableContains(EChartTableElement.Dose)
                || selectedChartTable.DataContains(EChartTableElement.Dose)
                || selectedChartTable.TableContains(EChartTableElement.Series)
                || selectedChartTable.DataContains(EChartTableElement.Series)
                || selectedChartTable.TableContains(EChartTableElement.Compound)
                ||selectedChartTable.DataContains(EChartTableElement.Compound);

            // isDoseSeries selects group statistics and also reacts to compound, while
            // isWellColRow selects the row/column fillers. Both are computed once from the
            // selected chart table and apply to every tile.
            bool isWellColRow = selectedChartTable.TableContains(EChartTableElement.WellCol)
                || selectedChartTable.DataContains(EChartTableElement.WellCol);

            foreach (ChartPositionColorViewModelBase chartComponentVM in ChartConponentVMTileList)
            {
                CellChartKey chartKey = chartComponentVM.CellChartKey;
                //DoseorSeriesÇ…Ç®Ç¢Çƒ0forDose0forSeriesèàóùÇçsÇ§
                if (StatsChartMode == EStatsChartMode.Scatter)
                {
                    // In Scatter the key is the two data elements plus the line option, and
                    // isDoseSeries only decides which dictionary is searched. For example, Gate
                    // and Time with the line off select the time-gate filler in either dictionary,
                    // giving one series per time point and gate.
                    var key = new Tuple<EChartTableElement, EChartTableElement, bool>(selectedChartTable.DataElement1, selectedChartTable.DataElement2, SettingBase.IsStatsTimeLine);
                    if (isDoseSeries)
                    {
                        res = SetIChartDataScatterDoseSereisDic[key].Invoke(chartComponentVM, SelectedTableInfo);
                    }
                    else
                    {
                        res = SetIChartDataScatterWellDic[key].Invoke(chartComponentVM, SelectedTableInfo);
                    }
                }
                else
                {
                    // Other modes key on the mode and both flags. A combination absent from
                    // SetIChartDataDic, such as Dose without dose or series in the chart table,
                    // throws KeyNotFoundException.
                    var key = new Tuple<EStatsChartMode, bool, bool>(StatsChartMode, isDoseSeries, isWellColRow);
                    res = SetIChartDataDic[key].Invoke(chartComponentVM, SelectedTableInfo);
                }
            }
            return res;
        }
        #endregion

        #region Scatter Method
        /// <summary>
        /// One series per time point and gate, each merging the data of every well in the tile. For
        /// example, 3 time points, 2 gates and 4 wells give 6 series, each holding up to 4 wells'
        /// data. An empty list is still added when nothing is found, so the series count depends
        /// only on the key.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_TimeGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (WellInfo wellInfo in chartKey.WellInfos)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per well and time point, each merging all gates. The loop runs well first, so
        /// the series of one well are adjacent.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_WellTime(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (WellInfo wellInfo in chartKey.WellInfos)
            {
                foreach (int timepoint in chartKey.TimePoints)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per well and gate, each merging all time points. It is mapped for both line
        /// settings and never sets LineData.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_WellGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (WellInfo wellInfo in chartKey.WellInfos)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (int timepoint in chartKey.TimePoints)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// A single series holding every well, gate and time point of the tile. The dictionaries
        /// map it only with the line option on, and the line is the same points ordered by time
        /// point.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_Time_WithLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            List<IFeatureData> addChartList = new List<IFeatureData>();
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    foreach (WellInfo wellInfo in chartKey.WellInfos)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addChartList.AddRange(waveList.ToList());
                        }
                    }
                }
            }

            chartComponentVM.Data.Add(addChartList);

            // The line requires the tile to be a ScatterChartViewModel, otherwise the cast yields
            // null and Add throws. The sort casts the time-point value to int, so that column must
            // hold a boxed int in every item.
            if (SettingBase.IsStatsTimeLine)
            {
                //timepointÇÃè¨Ç≥Ç¢èáÇ≈0óÒñ⁄ÇÃÇÃÇåãÇ—ÇÈ
                (chartComponentVM as ScatterChartViewModel).LineData.Add(addChartList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
            }

            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per time point, merging all gates and wells. No line is drawn.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_Time(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                List<IFeatureData> waveAddList = new List<IFeatureData>();
                foreach (string gateName in chartKey.GateNames)
                {
                    foreach (WellInfo wellInfo in chartKey.WellInfos)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            waveAddList.AddRange(waveList.ToList());
                        }
                    }
                }

                chartComponentVM.Data.Add(waveAddList);
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per gate, merging every time point and well. With the line option on, each
        /// gate's points are also joined in time-point order.
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_Gate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (string gateName in chartKey.GateNames)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (int timePoint in chartKey.TimePoints)
                {
                    foreach (WellInfo wellInfo in chartKey.WellInfos)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timePoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);

                if (SettingBase.IsStatsTimeLine)
                {
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per well, merging every time point and gate. When the line is on, each well's
        /// line runs through its points in time-point order. This is the filler for pairs made only
        /// of well elements and for (Unknown, Unknown).
        /// </summary>
        public List<string> SetIChartData_Sta_Scattter_Well(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (WellInfo wellInfo in chartKey.WellInfos)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (int timePoint in chartKey.TimePoints)
                {
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timePoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);
                if (SettingBase.IsStatsTimeLine)
                {
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Group counterpart of the time-gate filler. It makes one series per time point and gate,
        /// merging every dose and series-number combination of the tile through
        /// GetTimeGroupStaDataForScatter.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_TimeGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int seriese in chartKey.Series)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per series number and time point, merging the doses and gates.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_SeriesTime(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int seriese in chartKey.Series)
            {
                foreach (int timepoint in chartKey.TimePoints)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per dose and time point, merging the series numbers and gates.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_DoseTime(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (decimal dose in chartKey.Doses)
            {
                foreach (int timepoint in chartKey.TimePoints)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (int serier in chartKey.Series)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per dose and gate, merging the series numbers and time points. It is mapped
        /// for both line settings, so no line is drawn.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_DoseGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (decimal dose in chartKey.Doses)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (int serier in chartKey.Series)
                    {
                        foreach (int timepoint in chartKey.TimePoints)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per series number and gate, merging the doses and time points. Like the
        /// dose-gate filler, it ignores the line option.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_SereisGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int serier in chartKey.Series)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int timepoint in chartKey.TimePoints)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// A single series of every group point in the tile, always given a line ordered by time
        /// point. The dictionary maps it only with the line option on.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_Time_WithLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            List<IFeatureData> addChartList = new List<IFeatureData>();
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (decimal dose in chartKey.Doses)
                {
                    foreach (int serier in chartKey.Series)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addChartList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
            }

            // Data and LineData hold different lists here. The line list is a sorted copy, so the
            // scatter points keep the order in which they were fetched.
            chartComponentVM.Data.Add(addChartList);
            (chartComponentVM as ScatterChartViewModel).LineData.Add(addChartList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());

            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per time point, merging the doses, series numbers and gates. It is used
        /// without the line and for the (Unknown, Unknown) pair.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_Time(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                List<IFeatureData> waveList_TimeAdd = new List<IFeatureData>();
                foreach (decimal dose in chartKey.Doses)
                {
                    foreach (int serier in chartKey.Series)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                waveList_TimeAdd.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
                chartComponentVM.Data.Add(waveList_TimeAdd);
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per gate, merging the doses, series numbers and time points, with an optional
        /// line per gate in time-point order.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_Gate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (string gateName in chartKey.GateNames)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (decimal dose in chartKey.Doses)
                {
                    foreach (int seriese in chartKey.Series)
                    {
                        foreach (int timepoint in chartKey.TimePoints)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);

                if (SettingBase.IsStatsTimeLine)
                {
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per dose. With the line option on, each dose's points are joined in
        /// time-point order.
        /// </summary>
        public List<string> SetIChartData_Scattter_GroupSta_Dose(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (decimal dose in chartKey.Doses)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (int seriese in chartKey.Series)
                {
                    foreach (int timepoint in chartKey.TimePoints)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);
                if (SettingBase.IsStatsTimeLine)
                {
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per series number. With the line option on, each one becomes a line through
        /// its time points.
        /// </summary>
        public List<string> SetIChartData_GroupSta_Scattter_Series(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int seriese in chartKey.Series)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (decimal dose in chartKey.Doses)
                {
                    foreach (int timepoint in chartKey.TimePoints)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);
                if (SettingBase.IsStatsTimeLine)
                {
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList.OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList());
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Chooses between the dose/series time-gate fillers by the line option. With the line on,
        /// each gate, dose and series number gets one series spanning all time points; with it off,
        /// there is one series per time point and gate.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromDoseSeris(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            if (SettingBase.IsStatsTimeLine)
            {
                return SetIChartData_Scattter_FromDoseSeris_TimeGate_WithTimeLine(chartComponentVM, tbInfo);
            }
            return SetIChartData_Scattter_FromDoseSeris_TimeGate(chartComponentVM, tbInfo);
        }
        /// <summary>
        /// The same choice for well data. With the line on, there is one multi-time series per gate
        /// and well; with it off, one series per time point and gate.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            if (SettingBase.IsStatsTimeLine)
            {
                return SetIChartData_Scattter_FromRowCol_WithTimeLine(chartComponentVM, tbInfo);
            }
            return SetIChartData_Scattter_FromRowCol_Data(chartComponentVM, tbInfo);
        }
        /// <summary>
        /// Same grouping as the group time-gate filler: time point and gate on the outside, with
        /// doses and series numbers merged into each series.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromDoseSeris_TimeGate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int seriese in chartKey.Series)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per time point, merging the gates, doses and series numbers.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromDoseSeris_Time(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (string gateName in chartKey.GateNames)
                {
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int seriese in chartKey.Series)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }
                chartComponentVM.Data.Add(addList);
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per gate, merging the time points, doses and series numbers.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromDoseSeris_Gate(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (string gateName in chartKey.GateNames)
            {
                List<IFeatureData> addList = new List<IFeatureData>();
                foreach (int timepoint in chartKey.TimePoints)
                {
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int seriese in chartKey.Series)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                }

                chartComponentVM.Data.Add(addList);
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per gate, dose and series number, fetched by a single call covering all of
        /// the key's time points instead of one call per time point. Only Data is filled; LineData
        /// is not touched.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromDoseSeris_TimeGate_WithTimeLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (string gateName in chartKey.GateNames)
            {
                foreach (decimal dose in chartKey.Doses)
                {
                    foreach (int seriese in chartKey.Series)
                    {
                        List<IFeatureData> addList = new List<IFeatureData>();
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, seriese, gateName, chartKey.TimePoints);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                        chartComponentVM.Data.Add(addList);
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per time point and gate, merging every well of the tile by ID.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromRowCol_Data(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (WellInfo wellInfo in chartKey.WellInfos)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// One series per gate and well, with all time points fetched at once through
        /// GetTimeStaDataForMultiTime.
        /// </summary>
        public List<string> SetIChartData_Scattter_FromRowCol_WithTimeLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (string gateName in chartKey.GateNames)
            {
                foreach (WellInfo wellInfo in chartKey.WellInfos)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    List<IFeatureData> waveList = featureDBChartManager.GetTimeStaDataForMultiTime(tbInfo.SourceName, wellInfo.ID, gateName, chartKey.TimePoints);
                    if (waveList != null && waveList.Count > 0)
                    {
                        addList.AddRange(waveList.ToList());
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        #endregion

        #region Dose Method
        /// <summary>
        /// Dose-mode dispatcher: IsStatsDoseLine decides between the line variant and the
        /// point-only variant.
        /// </summary>
        public List<string> SetIChartData_Dose(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            if (SettingBase.IsStatsDoseLine)
            {
                return SetIChartData_Dose_WithLine(chartComponentVM, tbInfo);
            }
            return SetIChartData_Dose_WithoutLine(chartComponentVM, tbInfo);
        }
        /// <summary>
        /// One series per series number, time point and gate, drawn as a dose line. An empty list
        /// is still added for skipped or empty combinations, so the series count is the product of
        /// the three counts.
        /// </summary>
        public List<string> SetIChartData_Dose_WithLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;

            //ÉRÉìÉ|É~Å[ÉhegroupÇñ¢å≥Ç…ñﬂÇ∑
            bool compoundShouldBackbone = SettingBase.SelectedChartTable.TableContains(EChartTableElement.Compound);
            //CheckViewModelÇÕSource=dose,Value=Check
            bool isCheckedAllDose = SettingBase.DataDoeses.All(item => item.IsChecked);
            //Doseï\é¶âÛîªíË
            HashSet<decimal> doseShowHash = new HashSet<decimal>();
            // Doses of this tile. They filter the points when at least one dose in the settings is
            // unchecked.
            foreach (decimal dose in chartKey.Doses)
            {
                doseShowHash.Add(dose);
            }
            //ÉRÉìÉ|Å[ÉhégàÍóÒï\é¶î€à»èÛîªíË
            var compoundHash = chartKey.ReagentInfos.Select(r => r.WellSeries).Distinct().ToList();

            //3bar
            foreach (int series in chartKey.Series)
            {
                // When the chart table splits by compound, a series number absent from the
                // WellSeries of the tile's reagents gives an empty series and no query. Each tile
                // thus shows only its own compound while the series positions stay aligned.
                foreach (int timepoint in chartKey.TimePoints)
                {
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> addList = new List<IFeatureData>();
                        //compoundÇÕgroupÇégÇÌÇ»Ç¢Ç™êßå¿ópÇÃëÆê´Ç™0Ç∆Ç¢Ç§èåèÇ…ñûÇΩÇ≥ÇÍÇƒÇµÇ‹Ç§âÛîªíè
                        if (!compoundShouldBackbone || compoundHash.Contains(series))
                        {
                            // Fetches the dose line of one series number at one time point and
                            // gate, across all doses.
                            List<IFeatureData> wearList = featureDBChartManager.GetTimeGroupStaDataForDoseLine(tbInfo.SourceName, series, gateName, timepoint);
                            if (wearList != null && wearList.Count > 0)
                            {
                                // With every dose checked, the whole line is kept. Otherwise
                                // points are filtered by dose: with 0.1, 1 and 10 on the line and
                                // only 0.1 and 1 in the tile, the point at 10 is dropped. The dose
                                // value is unboxed as decimal, so it must be stored as decimal.
                                if (isCheckedAllDose)
                                {
                                    addList.AddRange(wearList.ToList());
                                }
                                else
                                {
                                    foreach (var data in wearList)
                                    {
                                        if (doseShowHash.Contains((decimal)data.DataDic[ReagentInfo.GetDoseColmunName()]))
                                        {
                                            addList.Add(data);
                                        }
                                    }
                                }
                            }
                        }

                        // Data and LineData receive the same list instance, so the points and the
                        // line share their items.
                        chartComponentVM.Data.Add(addList);
                        //ÉMÉÉÉâÉäÅ[çÏê¨ópÇ…vmÇÃdataÇ∆ì¸ÇÍë÷Ç¶
                        (chartComponentVM as ScatterChartViewModel).LineData.Add(addList);
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Dose chart without lines: one series per time point and gate, merging every dose and
        /// series number of the tile.
        /// </summary>
        public List<string> SetIChartData_Dose_WithoutLine(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (decimal dose in chartKey.Doses)
                    {
                        foreach (int serier in chartKey.Series)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeGroupStaDataForScatter(tbInfo.SourceName, dose, serier, gateName, timepoint);
                            if (waveList != null && waveList.Count > 0)
                            {
                                addList.AddRange(waveList.ToList());
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        #endregion

        #region Time Method

        /// <summary>
        /// Group time line with one series per dose, series number and gate, each covering all time
        /// points returned by GetTimeGroupStaDataForTimeLine. The same list goes to Data and
        /// LineData, so every series is drawn as a line whatever the line option is.
        /// </summary>
        public List<string> SetIChartData_TimeLine_GroupSTAData(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            //3bar
            foreach (decimal dose in chartKey.Doses)
            {
                foreach (int series in chartKey.Series)
                {
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> addList = new List<IFeatureData>();
                        List<IFeatureData> wearList = featureDBChartManager.GetTimeGroupStaDataForTimeLine(tbInfo.SourceName, dose, series, gateName);
                        if (wearList != null && wearList.Count > 0)
                        {
                            addList.AddRange(wearList.ToList());
                        }

                        chartComponentVM.Data.Add(addList);
                        //ÉMÉÉÉâÉäÅ[çÏê¨ópÇ…vmÇÃdataÇ∆ì¸ÇÍë÷Ç¶
                        (chartComponentVM as ScatterChartViewModel).LineData.Add(addList);
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }

        /// <summary>
        /// Per-well time line for tiles split by well position. It makes one series per column, row
        /// and gate, with columns outermost.
        /// </summary>
        public List<string> SetIChartData_TimeLine_STAData_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            //allchecké˙â◊ópâÛîªíË
            bool isCheckedAllTime = SettingBase.DataTimes.All(item => item.IsChecked);
            //Timeï\é¶âÛîªíË
            HashSet<int> timeShowHash = new HashSet<int>();
            // Time points of this tile. They filter the points only when some time in the settings
            // is unchecked.
            foreach (int timepoint in chartKey.TimePoints)
            {
                timeShowHash.Add(timepoint);
            }

            foreach (int col in chartKey.WellCols)
            {
                foreach (int row in chartKey.WellRows)
                {
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> addList = new List<IFeatureData>();
                        // The well is found by row and column, and a position without a well gives
                        // an empty series, so the series positions still follow the grid.
                        // SingleOrDefault throws if two wells share a position.
                        WellInfo wellInfo = chartKey.WellInfos.SingleOrDefault(item => item.Row == row && item.Column == col);
                        if (wellInfo != null)
                        {
                            List<IFeatureData> waveList = featureDBChartManager.GetTimeStaDataForTimeLine(tbInfo.SourceName, wellInfo.ID, gateName);
                            if (waveList != null && waveList.Count > 0)
                            {
                                // Points are filtered by the time-point column read as int. For
                                // example, with times 1, 2 and 3 stored and only 1 and 3 in the
                                // tile, the time-2 point is dropped.
                                if (isCheckedAllTime)
                                {
                                    addList.AddRange(waveList.ToList());
                                }
                                else
                                {
                                    foreach (var data in waveList)
                                    {
                                        if (timeShowHash.Contains((int)data.DataDic[ObjectData.GetTimePointColumnName()]))
                                        {
                                            addList.Add(data);
                                        }
                                    }
                                }
                            }
                        }
                        chartComponentVM.Data.Add(addList);
                        // In this filler the line is added only when the time-line option is set,
                        // unlike the other time-line fillers.
                        if (SettingBase.IsStatsTimeLine)
                        {
                            (chartComponentVM as ScatterChartViewModel).LineData.Add(addList);
                        }

                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Per-well time line by well ID: one series per well and gate, always drawn as a line,
        /// with no time filtering.
        /// </summary>
        public List<string> SetIChartData_TimeLine_STAData_FromWells(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int wellID in chartKey.Wells)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    List<IFeatureData> waveList = featureDBChartManager.GetTimeStaDataForTimeLine(tbInfo.SourceName, wellID, gateName);
                    if (waveList != null && waveList.Count > 0)
                    {
                        addList.AddRange(waveList.ToList());
                    }
                    chartComponentVM.Data.Add(addList);
                    (chartComponentVM as ScatterChartViewModel).LineData.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        #endregion

        #region HeatMap Method

        /// <summary>
        /// Group heat map with one entry per dose, series number, time point and gate, each read
        /// through GetTimeGroupStaDataForHeatMap. Empty lists are added for combinations without
        /// data, so the entry count equals the product of the four counts.
        /// </summary>
        public List<string> SetIChartData_HeatMap_GroupSTAData(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (decimal dose in chartKey.Doses)
            {
                foreach (int series in chartKey.Series)
                {
                    foreach (int timepoint in chartKey.TimePoints)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> addList = new List<IFeatureData>();
                            List<IFeatureData> wearList = featureDBChartManager.GetTimeGroupStaDataForHeatMap(tbInfo.SourceName, dose, series, gateName, timepoint);
                            if (wearList != null && wearList.Count > 0)
                            {
                                addList.AddRange(wearList.ToList());
                            }
                            chartComponentVM.Data.Add(addList);
                        }
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Per-well heat map by position: one entry per column, row, time point and gate. Positions
        /// without a well give empty entries.
        /// </summary>
        public List<string> SetIChartData_HeatMap_STAData_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int col in chartKey.WellCols)
            {
                foreach (int row in chartKey.WellRows)
                {
                    foreach (int timepoint in chartKey.TimePoints)
                    {
                        foreach (string gateName in chartKey.GateNames)
                        {
                            List<IFeatureData> addList = new List<IFeatureData>();
                            // The position lookup sits inside the time and gate loops, so it
                            // repeats for each of them. It throws if two wells share a position.
                            WellInfo wellInfo = chartKey.WellInfos.SingleOrDefault(item => item.Row == row && item.Column == col);
                            if (wellInfo != null)
                            {
                                List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                                if (waveList != null && waveList.Count > 0)
                                {
                                    addList.AddRange(waveList.ToList());
                                }
                            }
                            chartComponentVM.Data.Add(addList);
                        }
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Per-well heat map by well ID: one entry per well, time point and gate.
        /// </summary>
        public List<string> SetIChartData_HeatMap_STAData_FromWells(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int wellID in chartKey.Wells)
            {
                foreach (int timepoint in chartKey.TimePoints)
                {
                    foreach (string gateName in chartKey.GateNames)
                    {
                        List<IFeatureData> addList = new List<IFeatureData>();
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                        chartComponentVM.Data.Add(addList);
                    }
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        #endregion

        #region Bar Method
        /// <summary>
        /// Bar data by well position: one series per time point and gate, each merging all wells
        /// found at the tile's column and row combinations, columns outermost.
        /// </summary>
        public List<string> SetIChartData_Bar_STAData_FromRowCol(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (int col in chartKey.WellCols)
                    {
                        foreach (int row in chartKey.WellRows)
                        {
                            WellInfo wellInfo = chartKey.WellInfos.SingleOrDefault(item => item.Row == row && item.Column == col);
                            if (wellInfo != null)
                            {
                                List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellInfo.ID, gateName, timepoint);
                                if (waveList != null && waveList.Count > 0)
                                {
                                    addList.AddRange(waveList.ToList());
                                }
                            }
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        /// <summary>
        /// Bar data by well ID: one series per time point and gate, merging every well of the tile.
        /// </summary>
        public List<string> SetIChartData_Bar_STAData_FromWells(ChartPositionColorViewModelBase chartComponentVM, TableInfo tbInfo)
        {
            CellChartKey chartKey = chartComponentVM.CellChartKey;
            foreach (int timepoint in chartKey.TimePoints)
            {
                foreach (string gateName in chartKey.GateNames)
                {
                    List<IFeatureData> addList = new List<IFeatureData>();
                    foreach (int wellID in chartKey.Wells)
                    {
                        List<IFeatureData> waveList = featureDBChartManager.GetTimeStaData(tbInfo.SourceName, wellID, gateName, timepoint);
                        if (waveList != null && waveList.Count > 0)
                        {
                            addList.AddRange(waveList.ToList());
                        }
                    }
                    chartComponentVM.Data.Add(addList);
                }
            }
            return MakeColorDataLegend(chartKey, Setting.SelectedChartTable);
        }
        #endregion

        #endregion

        #region Selecting Clip Data Method

        /// <summary>
        /// Sets the X and Y ranges for the current mode and returns false when either range cannot
        /// be computed. The ref lists are replaced, not appended to.
        /// </summary>
        public override bool CalcMinMax(List<CellChartKey> list, CellChartKey commanKey, ref List<decimal> xTickList, ref List<decimal> yTickList)
        {
            if (StatsChartMode == EStatsChartMode.Scatter)
            {
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo);
                yTickList = CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else if (StatsChartMode == EStatsChartMode.Dose)
            {
                // The Dose X range comes from the reagents' dose amounts, not from the plotted
                // statistics.
                xTickList = CalcMinMaxDose(commanKey);
                yTickList = CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else if (StatsChartMode == EStatsChartMode.Time)
            {
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo);
                // When X is the time-point or elapsed-time column, the adjusted bounds are
                // truncated toward zero. For example, an adjusted range of 0.5 to 12.7 becomes 0
                // to 12.
                if (xTickList != null)
                {
                    if (SelectedXColumnInfo.Name == TimeSTAData.GetTimePointColmunName() || SelectedXColumnInfo.Name == TimeSTAData.GetElapsdTimeColmunName())
                    {
                        //minmaxÇñ⁄ê´Ç‡Ç¡ÇƒÇ¢ÇÈÇÃÇ≈è¨êîì_âÒÇËçÃÇƒÇÈ
                        xTickList = new List<decimal>() { (int)xTickList[0], (int)xTickList[1] };
                    }
                }
                yTickList = CalcMinMax(list, commanKey, SelectedYColumnInfo);
            }
            else if (StatsChartMode == EStatsChartMode.HeatMap)
            {
                // HeatMap X uses the raw data minimum and maximum without AdjustMinMax. Y gets a
                // fixed 0 to 0.1 range, since the Y selector is hidden in that mode.
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo,false);
                yTickList = new List<decimal>();
                yTickList.Add(0);
                yTickList.Add((decimal)0.1);
            }
            else if (StatsChartMode == EStatsChartMode.Bar)
            {
                // Bar mode fixes both ranges at 0 to 0.1, so this branch never makes the method
                // return false.
                xTickList = new List<decimal>();
                xTickList.Add(0);
                xTickList.Add((decimal)0.1);
                yTickList = new List<decimal>();
                yTickList.Add(0);
                yTickList.Add((decimal)0.1);
            }
            else
            {
                // Any other mode uses the X column range and the same fixed Y range as HeatMap.
                xTickList = CalcMinMax(list, commanKey, SelectedXColumnInfo);
                //Wellï\é¶ÇŸÇ«ìÒéüÇÕégÇÌÇ»Ç¢ÇÃÇ≈{1Å`{2Ç当Ç∑
                yTickList = new List<decimal>();
                yTickList.Add(0);
                yTickList.Add((decimal)0.1);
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
        /// Computes a range for one column over all data the common key could show. Returns null
        /// when no column is selected, no data comes back, or no item holds a non-null value in
        /// that column.
        /// </summary>
        private List<decimal> CalcMinMax(List<CellChartKey> wellkeys, CellChartKey commonKey, ColumnInfo selectedColumnInfo, bool isAdjust = true)
        {
            if (selectedColumnInfo == null)
            {
                return null;
            }
            //Dose seriesÇ ÇÍÇŒgroup
            bool isGroup = this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose) ||
                    this.SettingBase.SelectedChartTable.TableContains(EChartTableElement.Series) ||
                    this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose) ||
                    this.SettingBase.SelectedChartTable.DataContains(EChartTableElement.Series);

            //average well min maxÇ‡likeé¿ëïÇµÇƒÇ»Ç¢ÇÃÇ≈í~Ç∫ÇÈÇÃÇÕÇ±Ç±Ç≈

            //calc roop time through gate, time, dose, series only time
            IEnumerable<IFeatureData> dataList;
            // The range spans every enabled time index of the database, not only the tile's time
            // points, so changing the time filters does not move the axis.
            List<int> timePoints = FeatureDataBase.GetFeatureDBInfo().EnabledTimeIndexes;
            // isGroup checks only dose and series, not compound as SetIChartData does. It decides
            // between group statistics by well-group ID and well statistics by well ID.
            if (isGroup)
            {
                dataList = featureDBChartManager.GetGroupTimeStaDataForMinMax(SelectedTableInfo.SourceName, commonKey.WellGroupIDs, timePoints, commonKey.GateNames);
            }
            else
            {
                dataList = featureDBChartManager.GetTimeStaDataForMinMax(SelectedTableInfo.SourceName, commonKey.WellIDs, timePoints, commonKey.GateNames);
            }

            if (dataList == null || dataList.Count() < 1)
            {
                return null;
            }

            // Items lacking the column or holding null are dropped. The rest are converted to
            // decimal, so a value that Convert.ChangeType cannot turn into decimal throws.
            dataList = dataList.Where(data => data.DataDic.ContainsKey(selectedColumnInfo.Name) && data.DataDic[selectedColumnInfo.Name] != null);
            if (dataList == null || dataList.Count() < 1)
            {
                return null;
            }
            decimal min = dataList.Min(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));
            decimal max = dataList.Max(data => (decimal)Convert.ChangeType(data.DataDic[selectedColumnInfo.Name], typeof(decimal)));

            // Without adjustment the raw bounds are returned: data from 2.3 to 9.8 yields exactly
            // [2.3, 9.8]. With adjustment, AdjustMinMax shapes the range instead.
            if (!isAdjust)
            {
                return new List<decimal>() { min, max };
            }

            return AdjustMinMax(min, max);
        }
        /// <summary>
        /// Dose axis range from the reagents of measurementID. At least one reagent must exist and
        /// every reagent needs a DoseAmount, otherwise Min or Value throws.
        /// </summary>
        private List<decimal> CalcMinMaxDose(CellChartKey commonKey)
        {
            //reagentÇæÇ∆maxÇ‡ÇØÇ¡Ç±Ç§ÇÕÇ‡Ç§ÇøÇÒÇ—Ç©Çø
            var cs = FeatureDataBase.GetReagent(measurementID).Select(item => item.DoseAmount.Value);
            decimal min = cs.Min();
            decimal max = cs.Max();
            return AdjustMinMax(min, max);
        }
        #endregion

        #region Jump Method

        /// <summary>
        /// Stats charts take no part in jumping between views, and these overrides throw if called.
        /// </summary>
        public override void JumpFromImageView(List<JumpInfoItem> items)
        {
            throw new Exception("Stats Chart can't accept jump data");
        }
        public override List<JumpInfoItem> MakeJumpInfoItems(List<IFeatureData> features)
        {
            throw new Exception("Stats Chart can't make JumpInfoIitems");
        }

        /// <summary>
        /// Clipping data from the chart is refused in the same way.
        /// </summary>
        public override void JumpClipedAreaUnderMouserChartCommand_Exec(ChartViewModelBase vm)
        {
            throw new Exception("Stats Chart can't clip data");
        }

        #endregion

        #region Save Method

        /// <summary>
        /// Exports the statistics rows shown in the chart to CSV, then asks the measurement to
        /// refresh its report folder.
        /// </summary>
        public override void SaveCSVCommand_Exec()
        {
            //ïΩãœä‘ÇÃégÇ¡ÇƒÇ¢ÇÈè»Ç≠égÇÌÇÍÇƒÇ¢ÇÈdataÇÃPageÇéùÇΩÇπÇÈÇ¸ÇÒÇ«Ç‹Ç¢Ç©ÅB
            HashSet<long> ids = new HashSet<long>();
            // Collects the ID column of every plotted item across all axis view models. The
            // HashSet removes duplicates, such as an item drawn in several tiles. The ID is
            // unboxed as long, so it must be stored as long.
            foreach (var vm in ChartAxiesVMs)
            {
                foreach (var table in vm.Data)
                {
                    foreach (var data in table)
                    {
                        long id = (long)data.DataDic[ObjectTrackingData.GetIDColumnName()];
                        ids.Add(id);
                    }
                }
            }
            var pageIds = ids.ToList();

           
            // Gate names come from the table-level gates when the chart table splits tiles by
            // gate, otherwise from the data-level gates. With neither, the list holds a single
            // null, so the export still receives one entry.
            List<string> gateNames = new List<string>();
            //äÓèÄÉeÅ[ÉuÉãÇÃÇ∆Ç´ÇÕÇ±Ç±íÜÇ…EndPointÇÃéÌóﬁÇ™ì‡ï”Ç≥ÇÍÇƒÇ¢ÇÍÇŒåãçáÇÈ
            if (SettingBase.SelectedChartTable.TableContains(EChartTableElement.Gate) && SettingBase.TableGates.Count > 0)
            {
                foreach (var gate in SettingBase.TableGates)
                {
                    gateNames.Add((string)gate.Value);
                }
            }
            else if (SettingBase.SelectedChartTable.DataContains(EChartTableElement.Gate) && SettingBase.DataGates.Count > 0)
            {
                foreach (var gate in SettingBase.DataGates)
                {
                    gateNames.Add((string)gate.Value);
                }
            }
            else
            {
                gateNames.Add(null);
            }

            //selectableCheckboxÇÃégópÇÃDose/SeríÅ[sÇâ¬éãâªÇ∑ÇÈïKóvÇ™Ç†ÇÈÅHiÇ»Ç≥Ç≥ÇÃÇ…ÇµÇƒÇ≠ÇÈ
            bool isTableDoseSeries = SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose) ||
                                     SettingBase.SelectedChartTable.DataContains(EChartTableElement.Dose) ||
                                     ChartType == (int)EStatsChartMode.Dose;
            // Dose information is included when dose splits the table or the data, or when the
            // chart is in Dose mode.
            WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforStatsgInfo(pageIds, SelectedTableInfo, "Chart", gateNames, isTableDoseSeries);
            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
        }

        /// <summary>
        /// Heat-map saving is handled entirely by the shared base implementation.
        /// </summary>
        public override void SaveHeatMapCommand_Exec()
        {
            SaveHeatMapCommand_Exec_Common();
        }

        #endregion

        #region Command

        /// <summary>
        /// Opens the settings dialog. The command is created on first access and cached in the base
        /// field.
        /// </summary>
        public override ICommand ViewSettingOpenCommand
        {
            get
            {
                if (viewSettingOpenCommand == null)
                {
                    viewSettingOpenCommand = new RelayCommand(
                        () =>
                        {
                            // Settings are rebuilt only when the selected table changed since the
                            // last opening. Reopening for the same table keeps the user's earlier
                            // choices.
                            if (SelectedTableInfo != null && SelectedTableInfo != PreviousSelectedTableInfo)
                            {
                                PreviousSelectedTableInfo = SelectedTableInfo;
                                Setting = new StatsChartSettingViewModel(SelectedTableInfo.SourceName, FeatureDataBase, StatsChartMode, ChartContextMenuMode);
                                UpdateGateColor(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting);
                            }
                            // Takes two clones. mainVM is edited by the dialog, while secondVM
                            // keeps the state from before opening so that a cancel can restore it.
                            StatsChartSettingViewModel mainVM = (StatsChartSettingViewModel)Setting.Clone();
                            StatsChartSettingViewModel secondVM = (StatsChartSettingViewModel)Setting.Clone();
                            // Lets the dialog apply its settings and redraw while it is still
                            // open. A cancel still reverts, because secondVM was taken before any
                            // apply.
                            mainVM.CreateChart = new Action(() =>
                            {
                                Setting = mainVM;
                                CreateChart();
                            });

                            CellChartViewSettingWindow viewsettingWindow = new CellChartViewSettingWindow();
                            viewsettingWindow.DataContext = mainVM;
                            viewsettingWindow.Owner = Welbetor.LS.PF.ControlLibrary.ViewModelBase.GetTargetWindow(this);

                            // Base hook that runs before the modal dialog is shown.
                            // ClosedViewSetting is its counterpart after closing and is told
                            // whether the dialog was accepted.
                            BeforeShowingViewSetting();
                            var mode = viewsettingWindow.ShowDialog();
                            // OK keeps the edited settings. False restores the snapshot and
                            // redraws, undoing any change applied from inside the dialog. A null
                            // result changes nothing.
                            if (mode.HasValue && mode.Value == true)
                            {
                                Setting = mainVM;
                                CreateChart();
                                ClosedViewSetting(true);
                            }
                            else if (mode.HasValue && mode.Value == false)
                            {
                                Setting = secondVM;
                                CreateChart();
                                ClosedViewSetting(false);
                            }
                            // Cleared after closing, so the cloned settings no longer hold a
                            // callback into this view model.
                            mainVM.CreateChart = null;
                        },
                        () => SelectedTableInfo != null);
                }
                return viewSettingOpenCommand;
            }
        }

        /// <summary>
        /// Switches to Scatter. The parameter's text is parsed as an int for the item template, so
        /// a non-numeric parameter throws FormatException.
        /// </summary>
        public override ICommand ChangeScatterCommand
        {
            get
            {
                if (changeScatterCommand == null)
                {
                    changeScatterCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            ChangeItemTemplate((int)(int.Parse(ctrl.ToString())));
                            var temp = statsChartMode;
                            StatsChartMode = EStatsChartMode.Scatter;
                            GateAnalysisType = null;

                            // Time, Dose and Bar offer special X columns, so the column lists are
                            // rebuilt when leaving them. Coming from HeatMap, the lists are
                            // already the common columns and are kept.
                            bool isInitNeeded = temp == EStatsChartMode.Time || temp == EStatsChartMode.Dose || temp == EStatsChartMode.Bar;
                            if (isInitNeeded)
                            {
                                UpdateColumnListWithoutTableInfo();
                            }
                            CreateChart();
                        },
                        (ctrl) => SelectedTableInfo != null);
                }
                return changeScatterCommand;
            }
        }
        /// <summary>
        /// Stats charts have no histogram command, and returning null leaves any bound control
        /// without one.
        /// </summary>
        public override ICommand ChangeHistogramCommand
        {
            get
            {
                return null;
                //ÇÃÇøÇÃTransitionHisogramÇÕÇ¢Ç¢Ç™Ç∆ÇËÇ†Ç¶Ç∏null
            }
        }
        //DosePie
        public override ICommand ChangePieCommand
        {
            // Stats charts have no pie command either.
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Switches to the dose line chart. It can run only when the settings hold more than one
        /// dose, matching the rule that sends a one-dose Dose chart back to Scatter.
        /// </summary>
        public override ICommand ChangeDoseLineCommand
        {
            get
            {
                if (changeDoseLineCommand == null)
                {
                    changeDoseLineCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            ChangeItemTemplate((int)(int.Parse(ctrl.ToString())));
                            StatsChartMode = EStatsChartMode.Dose;
                            GateAnalysisType = null;
                            UpdateColumnListWithoutTableInfo();
                            CreateChart();
                        },
                        (ctrl) => SelectedTableInfo != null && SettingBase.DataDoeses.Count > 1);
                }
                return changeDoseLineCommand;
            }
        }
        /// <summary>
        /// The time line needs more than one time point for the same reason. The columns are always
        /// rebuilt, because Time has its own X columns.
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
                            ChangeItemTemplate((int)(int.Parse(ctrl.ToString())));
                            StatsChartMode = EStatsChartMode.Time;
                            GateAnalysisType = null;

                            UpdateColumnListWithoutTableInfo();
                            CreateChart();
                        },
                        (ctrl) => SelectedTableInfo != null && SettingBase.DataTimes.Count > 1);
                }
                return changeTimeLineCommand;
            }
        }
        /// <summary>
        /// Switches to HeatMap. Columns are rebuilt only when leaving a mode with special X
        /// columns. Then every data element is reduced to one checked item and lattice display is
        /// forced before drawing.
        /// </summary>
        public override ICommand ChangeHeatMapCommand
        {
            get
            {
                if (changeHeatMapCommand == null)
                {
                    changeHeatMapCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            ChangeItemTemplate((int)(int.Parse(ctrl.ToString())));
                            var temp = statsChartMode;
                            StatsChartMode = EStatsChartMode.HeatMap;
                            bool isInitNeeded = temp == EStatsChartMode.Time || temp == EStatsChartMode.Dose || temp == EStatsChartMode.Bar;
                            if (isInitNeeded)
                            {
                                UpdateColumnListWithoutTableInfo();
                            }
                            // Must follow any column rebuild, because
                            // UpdateColumnListWithoutTableInfo replaces Setting and with it the
                            // check lists trimmed here.
                            CheckDataTableForHeatMap();
                            //ÉqÅ[ÉgÉ}ÉbÉvÇÃéûÇÕlattice
                            if (SettingBase.ShowMode != ShowMode.Lattice)
                            {
                                SettingBase.ShowMode = ShowMode.Lattice;
                            }

                            CreateChart();
                        },
                        (ctrl) => SelectedTableInfo != null);
                }
                return changeHeatMapCommand;
            }
        }
        /// <summary>
        /// Switches to Bar and always rebuilds the columns, since Bar's X column is the well ID
        /// column.
        /// </summary>
        public override ICommand ChangeBarCommand
        {
            get
            {
                if (changeBarCommand == null)
                {
                    changeBarCommand = new RelayCommand<object>(
                        (ctrl) =>
                        {
                            ChangeItemTemplate((int)(int.Parse(ctrl.ToString())));
                            StatsChartMode = EStatsChartMode.Bar;
                            GateAnalysisType = null;
                            UpdateColumnListWithoutTableInfo();
                            CreateChart();
                        },
                        (ctrl) => SelectedTableInfo != null);
                }
                return changeBarCommand;
            }
        }

        #endregion
        #region Heat Map Data check Method
        /// <summary>
        /// ÉqÅ[ÉgÉ}ÉbÉvÇÃéûÇÕÇPÇ¬ÇµÇ©ÉgÇÌÇ»ÇﬂÇΩÇﬂÇPÇ¬ÇæÇØchekokÇ∆Ç∑ÇÈÅB
        /// Dataì¸ÇÍ÷Ç¶Ç»Ç¢Ç™çåèáÇÕGate,Time,Dose,Series,Wellcol,Wellrow,WellID
        /// </summary>
        void CheckDataTableForHeatMap()
        {
            // Each element's check list is reduced on its own. The order of these calls does not
            // change the result.
            CheckDataTableForHeatMapBase(SettingBase.DataGates);
            CheckDataTableForHeatMapBase(SettingBase.DataTimes);
            CheckDataTableForHeatMapBase(SettingBase.DataDoeses);
            CheckDataTableForHeatMapBase(SettingBase.DataSeries);
            CheckDataTableForHeatMapBase(SettingBase.DataWellColumns);
            CheckDataTableForHeatMapBase(SettingBase.DataWellRows);
            CheckDataTableForHeatMapBase(SettingBase.DataWells);
        }


        /// <summary>
        /// Keeps only the first checked item in list order. For example, with time points 1, 3 and
        /// 4 checked, 3 and 4 are unchecked and 1 stays. Lists with zero or one checked item are
        /// left as they are.
        /// </summary>
        void CheckDataTableForHeatMapBase(List<CheckViewModel> datas)
        {
            if (datas.Count(item => item.IsChecked) > 1)
            {
                var list = datas.Where(item => item.IsChecked).ToList();
                for (int i = 0; i < list.Count(); i++)
                {
                    if (i != 0)
                    {
                        list[i].IsChecked = false;
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Holds nothing that needs releasing.
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// MemberwiseClone copies field references. Left alone, the copy would share this
        /// instance's Setting and dictionaries, whose delegates are bound to this instance and read
        /// its settings. The copy gets cloned settings and the dictionaries RebindHandlers returns
        /// for vm, and CloneBase runs last, after these fields are set.
        /// </summary>
        public override object Clone()
        {
            var vm = this.MemberwiseClone() as StatsChartViewModel;
            vm.Setting = (StatsChartSettingViewModel)Setting.Clone();
            vm.SetIChartDataDic = RebindHandlers(SetIChartDataDic, vm);
            vm.SetIChartDataScatterDoseSereisDic = RebindHandlers(SetIChartDataScatterDoseSereisDic, vm);
            vm.SetIChartDataScatterWellDic = RebindHandlers(SetIChartDataScatterWellDic, vm);
            CloneBase(vm);
            return vm;
        }
    }
}
