/*
 * Holds the state of a chart settings dialog for cell, stats, tracking and tracking-stats charts,
 * and turns that state into chart keys. InitializeBase reads well, reagent, time, gate, field and
 * Z data from a FeatureDB and builds two families of check lists. The Table* lists supply the row
 * and column headers of the chart grid, and the Data* lists supply the extra filters chosen on the
 * Data tab. It then prunes the default ChartTable layouts that cannot apply to this measurement.
 * The dialog binds to the many notifying properties and closes through the Window commands.
 * GetCellChartKeys builds one CellChartKey per checked row/column cell, and GetCommonKey builds a
 * single key over every checked header, by combining row, column and data-element predicates
 * against the stored well and reagent lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Abstract base for the four chart setting kinds; the IsCellChart-style properties test the
    /// concrete subclass, and each subclass supplies Clone, which is expected to call CloneBase to
    /// copy the shared collections.
    /// </summary>
    public abstract class ChartSettingViewModelBase : ViewModelBase, ICloneable
    {
        #region Fields
        /// <summary>
        /// Measurement passed to every FeatureDB query; InitializeBase resets it to 1 before
        /// reading wells, tables and reagents.
        /// </summary>
        private int measurementID = 1;
        /// <summary>
        /// Filled by InitializeBase with only the reagents and wells that have data at the first
        /// analysed time point; MakeIndexList, GetCellChartKeys and GetCommonKey read these lists,
        /// so they stay empty until InitializeBase has run.
        /// </summary>
        private List<ReagentInfo> analysisedReagentInfos = new List<ReagentInfo>();
        private List<WellInfo> analysisedWellInfos = new List<WellInfo>();

        //ブラシの色
        private System.Windows.Media.Color MyBlue = new System.Windows.Media.Color() { R = 113, G = 155, B = 207, A = 255 };
        private System.Windows.Media.Color MyWhite = new System.Windows.Media.Color() { R = 255, G = 255, B = 255, A = 255 };
        private System.Windows.Media.Color MyRed = new System.Windows.Media.Color() { R = 248, G = 105, B = 107, A = 255 };
        private System.Windows.Media.Color MyGreen = new System.Windows.Media.Color() { R = 99, G = 190, B = 123, A = 255 };
        private System.Windows.Media.Color MyYellow = new System.Windows.Media.Color() { R = 255, G = 239, B = 156, A = 255 };

        /// <summary>
        /// The layout whose RowElement, ColElement, DataElement1 and DataElement2 drive every key
        /// builder below; it is null when pruning leaves no layout.
        /// </summary>
        private ChartTable selectedChartTable;
        private List<ChartTable> chartTableList = new List<ChartTable>();
        /// <summary>
        /// When true, the chart grid is transposed: the row headers come from the table's
        /// ColElement and the column headers from its RowElement. GetRowIndex, GetColIndex and the
        /// ForEachKey getters all apply this swap.
        /// </summary>
        private bool isRowColChanged;
        private ShowMode showMode;
        private int tileNumber = 5;
        private bool isCellTrackingLine;
        private bool isStatsTimeLine;
        private bool isStatsDoseLine;
        private bool isTrackingStatsDoseLine;
        private bool isTrackingStatsTimeLine;
        private bool isPriorityToGate = true;
        private bool isPriorityToGateVisible = true;
        private ELegendsDirection selectedTimeStampDirection;
        private ELegendsDirection selectedLegendsDirection = ELegendsDirection.Right;
        private ELegendsDirection selectedTextBoxDirection;
        /// <summary>
        /// Time stamp Formation
        /// </summary>
        private string currentTimeStringFormat = "dd'Day'hh'H'mm'M'ss'.'fff";
        private string chartComment = "Comment";
        private int chartType;
        private EChartContextMenuMode chartContextMenuMode;

        //Detail
        /// <summary>
        /// Dot Size field
        /// </summary>
        /// <remarks>
        /// data type:int
        /// min value:  5,default:5
        /// max value: 50,
        /// the property:DotSize,
        /// </remarks>
        private int dotSize = 5;

        /// <summary>
        /// Resolution
        /// </summary>
        /// <remarks>
        /// data type:int
        /// min value:  1,default:1
        /// max value:100
        /// the property:Resolution
        /// </remarks>
        private int resolution = 1;

        /// <summary>
        /// LineThickness
        /// </summary>
        /// <remarks>
        /// data type:int
        /// min value:1,default:2
        /// max value:99
        /// the property:LineThickness
        /// </remarks>
        private int lineThickness = 2;

        /// <summary>
        /// Show All Wellのチェックフラグ
        /// </summary>
        /// <remarks>
        /// data type:bool
        /// default:unchecked
        /// </remarks>
        private bool isShowAllWell;

        //View
        /// <summary>
        /// Hide Pointのチェックフラグ
        /// </summary>
        /// <remarks>
        /// data type:bool
        /// default:unchecked
        /// </remarks>
        private bool isHidePoint;

        /// <summary>
        /// CellChartCategory field
        /// </summary>
        /// <remarks>
        /// data type:ECellChartCategory
        /// this field can be:LineChart,StackedLineChart,StackedAreaChart,Histogram,StackedHistogram
        /// default:LineChart
        /// </remarks>
        private ECellChartCategory selectedCellChartCategory = ECellChartCategory.LineChart;

        private bool isShowPercent = true;
        private bool isShowCount;
        //図下のAxies Range
        private bool isEnabledLineChart2YAxies;
        //平均値チェックフラグ
        private bool isEnabledAverage;
        //表示平均値
        private bool isEachChartAverage = true;
        //平均値エラーチェックフラグ
        private bool isEnabledAverageError;
        //平均値上のFitチェック
        private bool isEnabledCurveFitOnAverage;
        //Fit Parameterリスト
        private List<FitParameterViewModel> fitParameterViewModels = new List<FitParameterViewModel>() { new FitParameterViewModel() { Type = typeof(LogisticsRegressionFitParameter), Caption = typeof(LogisticsRegressionFitParameter).Name.Replace("FitParameter", ""), Formula = LogisticsRegressionFitParameter.Formula }, new FitParameterViewModel() { Type = typeof(LinearFitParameter), Caption = typeof(LinearFitParameter).Name.Replace("FitParameter", ""), Formula = LinearFitParameter.Formula } };
        //選んだFit Parameter
        public FitParameterViewModel selectedFitParameterViewModel;
        //元データを非表示にする
        private bool isHideOriginalData;

        //Color
        /// <summary>
        /// heatMapMinColor
        /// </summary>
        /// <remarks>
        /// data type:System.Windows.Media.Color
        /// default:Blue
        /// the property:HeatMapMinColor
        /// </remarks>
        private System.Windows.Media.Color heatMapMinColor = System.Windows.Media.Colors.Blue;
        /// <summary>
        /// heatMapMiddleColor
        /// </summary>
        /// <remarks>
        /// data type:System.Windows.Media.Color
        /// default:White
        /// the property:HeatMapMiddleColor
        /// </remarks>
        private System.Windows.Media.Color heatMapMiddleColor = System.Windows.Media.Colors.White;
        /// <summary>
        /// heatMapMaxColor
        /// </summary>
        /// <remarks>
        /// data type:System.Windows.Media.Color
        /// default:Red
        /// the property:HeatMapMaxColor
        /// </remarks>
        private System.Windows.Media.Color heatMapMaxColor = System.Windows.Media.Colors.Red;
        /// <summary>
        /// HeatMap POW
        /// </summary>
        /// <remarks>
        /// 使用しない
        /// </remarks>
        private int heatMapPow = 1;
        /// <summary>
        /// HeatMap Classic Transition
        /// </summary>
        /// <remarks>
        /// 使用しない
        /// </remarks>
        private bool threeColorMode = true;
        /// <summary>
        /// HeatmapBrushViewModel list
        /// </summary>
        private List<HeatmapBrushViewModel> heatmapBrushViewModels = new List<HeatmapBrushViewModel>();
        /// <summary>
        /// 選んだHeatmapブラシ
        /// </summary>
        private HeatmapBrushViewModel selectedHeatmapBrushViewModel;
        /// <summary>
        /// Color Mode
        /// </summary>
        /// <remarks>
        /// data type:ColorMode
        /// this field can be:AutomaticOnePoint, AutomaticTwoPoint, AutomaticThreePoint, Manual
        /// </remarks>
        private ColorMode selectedColorMode;
        /// <summary>
        /// Manualモード下の選んだ色
        /// </summary>
        private MyColorViewModel selectedMyColorViewModel;
        /// <summary>
        /// the 色list
        /// </summary>
        /// <remarks>
        /// data type:ObservableCollection<MyColorViewModel>
        /// can be empty
        /// </remarks>
        private ObservableCollection<MyColorViewModel> minColors = new ObservableCollection<MyColorViewModel>();
        private System.Windows.Media.Color maxColor = System.Windows.Media.Colors.Black;
        /// <summary>
        /// Gate 色
        /// </summary>
        /// <remarks>
        /// データタイプ：：Dictionary<string,Color>
        /// 第一つ要素：：Gate名
        /// 第二つ要素：：Color
        /// </remarks>
        private Dictionary<string, System.Windows.Media.Color> gateColors = new Dictionary<string, System.Windows.Media.Color>();

        //単位 X 軸 Y
        private double minX;
        private double maxX;
        private double minY;
        private double maxY;
        private double intervalX;
        private double intervalY;
        //LogSCALEチェックフラグ
        private bool isLogScaleXEnable = true;
        private bool isLogScaleX;
        private bool isPowAxisX;
        private bool isPowAxisY;
        //チェックマーク回転
        private int angleX;
        private int angleY;
        //LogSCALEチェックフラグ
        private bool isLogScaleYEnable = true;
        private bool isLogScaleY;
        //オートチェックフラグ
        private bool isAutoMinX = true, isAutoMinY = true, isAutoMaxX = true, isAutoMaxY = true, isAutoIntervalX = true, isAutoIntervalY = true;
        /// <summary>
        /// para is the smallest axis minimum allowed under log scale (0.01), and doubleMin and
        /// doubleMax are the ±1e12 bounds exposed for the linear case through DoubleMinX,
        /// DoubleMinY and DoubleMax.
        /// </summary>
        private double para = 0.01;
        //Min maxの数
        private double doubleMin = -1e12;
        private double doubleMax = 1e12;

        //table(V.2)
        /// <summary>
        /// 各テーブル
        /// </summary>
        /// <remarks>
        /// data type:List<CheckViewModel>
        /// 各table要素のリス
        /// </remarks>
        private List<CheckViewModel> tableDoeses = new List<CheckViewModel>();
        /// <summary>
        /// The Table* lists are the candidate row and column headers of the chart grid. Only their
        /// checked entries become rows or columns in GetCellChartKeys and in the CommonKey getters.
        /// </summary>
        private List<CheckViewModel> tableSeries = new List<CheckViewModel>();
        private List<CheckViewModel> tableReagents = new List<CheckViewModel>();
        private List<CheckViewModel> tableWellRows = new List<CheckViewModel>();
        private List<CheckViewModel> tableWellColumns = new List<CheckViewModel>();
        private List<CheckViewModel> tableWells = new List<CheckViewModel>();
        private List<CheckViewModel> tableTimes = new List<CheckViewModel>();
        private List<CheckViewModel> tableGates = new List<CheckViewModel>();
        //DataTab
        /// <summary>
        /// 各テーブル
        /// </summary>
        /// <remarks>
        /// data type:List<CheckViewModel>
        /// 各table要素のリス
        /// </remarks>
        private List<CheckViewModel> dataDoeses = new List<CheckViewModel>();
        /// <summary>
        /// The Data* lists are the Data-tab filters. Apart from times and gates,
        /// InitializeSetCheckViewModel starts every entry checked, and only the lists named by a
        /// table's DataElement1 or DataElement2 filter the wells of a key.
        /// </summary>
        private List<CheckViewModel> dataSeries = new List<CheckViewModel>();
        private List<CheckViewModel> dataReagents = new List<CheckViewModel>();
        private List<CheckViewModel> dataWellRows = new List<CheckViewModel>();
        private List<CheckViewModel> dataWellColumns = new List<CheckViewModel>();
        private List<CheckViewModel> dataWells = new List<CheckViewModel>();
        private List<CheckViewModel> dataTimes = new List<CheckViewModel>();
        private List<CheckViewModel> dataGates = new List<CheckViewModel>();
        private List<CheckViewModel> dataField = new List<CheckViewModel>();
        private List<CheckViewModel> dataZ = new List<CheckViewModel>();

        /// <summary>
        /// Viewタブ
        /// </summary>
        /// <remarks>
        /// default: true
        /// </remarks>
        private bool isViewTabVisible = true;

        /// <summary>
        /// Seriesタブ
        /// </summary>
        /// <remarks>
        /// default: true
        /// </remarks>
        private bool isSeriesTabVisible = true;

        /// <summary>
        /// showModeVisible
        /// </summary>
        /// <remarks>
        /// data type: bool
        /// default: true
        /// </remarks>
        public bool showModeVisible = true;

        /// <summary>
        /// Each command is created lazily on the first get of its property. CloneBase sets these
        /// fields to null, so a clone builds commands bound to itself and not to the source.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Window> applyCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Window> okCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Window> cancelCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<MyColorViewModel> colorAddCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand colorDeleteCommand;

        #endregion

        #region Properties

        #region Property  設計部分変更

        /// <summary>
        /// Each provider property reads AppProvider.Current on every access and caches nothing, so
        /// it sees the provider that is current at call time.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }
        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }
        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }
        public SingleAnalysisProvider Analyzer
        {
            get
            {
                return AppProvider.Current.Analyzer;
            }
        }
        public BatchJobProvider BatchJobProvider
        {
            get
            {
                return AppProvider.Current.BatchJobProvider;
            }
        }
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get
            {
                return AppProvider.Current.AutoAnalysisProvider;
            }
        }
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }
        #endregion

        #region Property ScatterChartSettingプロパーティ

        public List<ChartTable> ChartTableList
        {
            get { return this.chartTableList; }
            set
            {
                this.chartTableList = value;
                this.RaisePropertyChanged("ChartTableList");
            }
        }

        public ChartTable SelectedChartTable
        {
            get
            {
                return this.selectedChartTable;
            }
            set
            {
                // Choosing another layout sets all six auto-axis flags back to true, so manual
                // axis ranges from the previous layout do not carry over. It then notifies the
                // visibility properties that read SelectedChartTable.
                this.selectedChartTable = value;
                IsAutoIntervalX = true;
                IsAutoIntervalY = true;
                IsAutoMinX = true;
                IsAutoMinY = true;
                IsAutoMaxX = true;
                IsAutoMaxY = true;
                this.RaisePropertyChanged("SelectedChartTable");
                this.RaisePropertyChanged("IsDataTimeVisible");
                this.RaisePropertyChanged("IsDataDoseVisible");
                this.RaisePropertyChanged("IsStatsTimeLineEnable");
            }
        }

        /// <summary>
        /// Plain flag with no change notification; it is read at key-building time to decide which
        /// axis supplies the rows.
        /// </summary>
        public bool IsRowColChanged
        {
            get
            {
                return this.isRowColChanged;
            }
            set
            {
                this.isRowColChanged = value;
            }
        }

        public ShowMode ShowMode
        {
            get
            {
                return this.showMode;
            }
            set
            {
                this.showMode = value;
                this.RaisePropertyChanged("ShowMode");
            }
        }

        public int TileNumber
        {
            get
            {
                return this.tileNumber;
            }
            set
            {
                this.tileNumber = value;
                this.RaisePropertyChanged("TileNumber");
            }
        }

        /// <summary>
        /// The four IsXxxChart properties are type tests on the concrete subclass, so exactly one
        /// of them is true for an instance of one of the four known subclasses.
        /// </summary>
        public bool IsCellChart
        {
            get
            {
                return this is CellChartSettingViewModel;
            }
        }

        public bool IsStatsChart
        {
            get
            {
                return this is StatsChartSettingViewModel;
            }
        }

        public bool IsTrackingChart
        {
            get
            {
                return this is TrackingChartSettingViewModel;
            }
        }

        public bool IsTrackingStatsChart
        {
            get
            {
                return this is TrackingStatsChartSettingViewModel;
            }
        }

        public bool IsCellTrackingLine
        {
            get
            {
                return this.isCellTrackingLine;
            }
            set
            {
                this.isCellTrackingLine = value;
                this.RaisePropertyChanged("IsCellTrackingLine");
            }
        }

        public bool IsStatsTimeLine
        {
            get
            {
                return this.isStatsTimeLine;
            }
            set
            {
                this.isStatsTimeLine = value;
                this.RaisePropertyChanged("IsStatsTimeLine");
            }
        }

        public bool IsStatsDoseLine
        {
            get
            {
                return this.isStatsDoseLine;
            }
            set
            {
                this.isStatsDoseLine = value;
                this.RaisePropertyChanged("IsStatsDoseLine");
            }
        }

        public bool IsTrackingStatsDoseLine
        {
            get
            {
                return this.isTrackingStatsDoseLine;
            }
            set
            {
                this.isTrackingStatsDoseLine = value;
                this.RaisePropertyChanged("IsTrackingStatsDoseLine");
            }
        }

        public bool IsTrackingStatsTimeLine
        {
            get
            {
                return this.isTrackingStatsTimeLine;
            }
            set
            {
                this.isTrackingStatsTimeLine = value;
                this.RaisePropertyChanged("IsTrackingStatsTimeLine");
            }
        }
        public bool IsPriorityToGate
        {
            get { return this.isPriorityToGate; }
            set
            {
                this.isPriorityToGate = value;
                this.RaisePropertyChanged("IsPriorityToGate");
            }
        }
        public bool IsPriorityToGateVisible
        {
            get { return this.isPriorityToGateVisible; }
            set
            {
                this.isPriorityToGateVisible = value;
                this.RaisePropertyChanged("IsPriorityToGateVisible");
            }
        }

        /// <summary>
        /// IsDataTimeVisible
        /// </summary>
        /// <remarks>
        /// ※readonly only
        /// Celltrackingタイム軸タ工程でTime要素がある時、visibleになれる
        /// otherwise unvisible
        /// </remarks>
        public bool IsDataTimeVisible
        {
            // For chart type 21 the time filter is shown unconditionally. Otherwise only cell and
            // stats charts show it, and only when the selected layout has no Time axis: a Time
            // axis already fixes one time per cell. The getter dereferences SelectedChartTable.
            get
            {
                //Show Line/trackingチャートの場合は常に表示
                if (this.ChartType == 21)
                    return true;

                if (!this.IsCellChart && !this.IsStatsChart)
                {
                    return false;
                }
                return !this.SelectedChartTable.TableContains(EChartTableElement.Time);
            }
        }

        /// <summary>
        /// IsDataDoseVisible
        /// </summary>
        /// <remarks>
        /// ※readonly only
        /// セルRチャートに全てのtableにDose要素がない時visibleになっていて
        /// otherwise unvisible
        /// </remarks>
        public bool IsDataDoseVisible
        {
            // For chart type 22 the dose filter is shown; otherwise visibility follows whether the
            // selected layout's data elements include Dose, as reported by DataContains.
            get
            {
                //Show Line/trackingチャートの場合は常に表示
                if (this.ChartType == 22)
                    return true;

                return SelectedChartTable.DataContains(EChartTableElement.Dose);
            }
        }

        /// <summary>
        /// 単位凡表示方向
        /// </summary>
        /// <remarks>
        /// Setting Windowの「Legends Direction」設定で「Charts」タブの凡Visibility制御と、図表示制御
        /// data type:ELegendsDirection  Charts凡表示方向
        /// default value:ELegendsDirection.Right  初期は右方
        /// </remarks>
        /// <blocks>
        /// ドロップリスト
        /// Right 右方 初始值
        /// Left 左方
        /// </blocks>
        public ELegendsDirection SelectedLegendsDirection
        {
            get
            {
                return this.selectedLegendsDirection;
            }
            set
            {
                this.selectedLegendsDirection = value;
                this.RaisePropertyChanged("SelectedLegendsDirection");
            }
        }

        /// <summary>
        /// タイムスタンプ凡表示方向
        /// </summary>
        /// <remarks>
        /// Setting Windowの「Time Stamp Direction」設定で「Dates&Times」タブの凡Visibility制御と、図表示制御
        /// data type:ELegendsDirection  タイムスタンプ凡表示方向
        /// </remarks>
        /// <blocks>
        /// ドロップリスト
        /// Right 右方
        /// Left 左方
        /// </blocks>
        public ELegendsDirection SelectedTimeStampDirection
        {
            get
            {
                return this.selectedTimeStampDirection;
            }
            set
            {
                this.selectedTimeStampDirection = value;
                this.RaisePropertyChanged("SelectedTimeStampDirection");
            }
        }

        /// <summary>
        /// タイムスタンプの表示形式
        /// </summary>
        /// <remarks>
        /// Setting Windowの「Time Stamp Format」設定で「Dates&Times」タブのVisibility制御と、図表示制御
        /// data type:String　表示形式
        /// default value:dd'Day'hh'H'mm'M'ss'.'fff
        /// </remarks>
        /// <inputLimit>※１</inputLimit>
        public string CurrentTimeStringFormat
        {
            // Custom DateTime/TimeSpan format whose quoted parts are literal text, so the default
            // renders day, hour, minute and second fields with those labels between them. The
            // setter raises no change notification.
            get
            {
                return currentTimeStringFormat;
            }
            set
            {
                currentTimeStringFormat = value;
            }
        }

        /// <summary>
        /// IsShowTimeStamp
        /// </summary>
        /// <remarks>
        /// the value false when isTrackingChart is tue
        /// </remarks>
        public bool IsShowTimeStamp
        {
            get
            {
                // Derived from the chart kind only, so tracking and tracking-stats charts report
                // false.
                return this.IsCellChart || this.IsStatsChart;
            }
        }

        /// <summary>
        /// Text Boxの表示方向
        /// </summary>
        /// <remarks>
        /// Setting Windowの「Text Box Direction」設定で「Others」タブのVisibility制御と、図表示制御
        /// data type:ELegendsDirection  Box表示方向
        /// </remarks>
        /// <blocks>
        /// ドロップリスト
        /// Topleft 左上
        /// Topright 右上
        /// Bottomleft 左下
        /// Bottomright 右下
        /// </blocks>
        public ELegendsDirection SelectedTextBoxDirection
        {
            get
            {
                return this.selectedTextBoxDirection;
            }
            set
            {
                this.selectedTextBoxDirection = value;
                this.RaisePropertyChanged("SelectedTextBoxDirection");
            }
        }

        /// <summary>
        /// ChartComment
        /// </summary>
        /// <remarks>
        /// data type:string  Chart Comment内容
        /// </remarks>
        /// <blocks>
        /// テキストボックス
        /// </blocks>
        /// <inputLimit>※２</inputLimit>
        public string ChartComment
        {
            get
            {
                return chartComment;
            }
            set
            {
                chartComment = value;
            }
        }

        /// <summary>
        /// チャート種類
        /// </summary>
        public int ChartType
        {
            get { return this.chartType; }
            set
            {
                // ShowModeVisible is computed from ChartType, so it is notified together with it.
                this.chartType = value;
                this.RaisePropertyChanged("ChartType");
                this.RaisePropertyChanged("ShowModeVisible");
            }
        }

        public EChartContextMenuMode ChartContextMenuMode
        {
            get { return this.chartContextMenuMode; }
            set
            {
                this.chartContextMenuMode = value;
                this.RaisePropertyChanged("ChartContextMenuMode");
            }
        }

        public int DotSize
        {
            get
            {
                return this.dotSize;
            }
            set
            {
                // DotSize and Resolution notify only on a real change. The other setters in this
                // class notify on every assignment, even with an equal value.
                if (this.dotSize != value)
                {
                    this.dotSize = value;
                    this.RaisePropertyChanged("DotSize");
                }
            }
        }

        public int Resolution
        {
            get
            {
                return this.resolution;
            }
            set
            {
                if (this.resolution != value)
                {
                    this.resolution = value;
                    this.RaisePropertyChanged("Resolution");
                }
            }
        }

        public int LineThickness
        {
            get
            {
                return this.lineThickness;
            }
            set
            {
                this.lineThickness = value;
                this.RaisePropertyChanged("LineThickness");
            }
        }

        public bool IsShowAllWell
        {
            get
            {
                return this.isShowAllWell;
            }
            set
            {
                this.isShowAllWell = value;
                this.RaisePropertyChanged("IsShowAllWell");
            }
        }

        public bool IsEnalbeHistogramLineThickness
        {
            get
            {
                // Line thickness applies only to the two line categories; area and histogram
                // categories return false, and the SelectedCellChartCategory setter re-raises this
                // property.
                switch (SelectedCellChartCategory)
                {
                    case ECellChartCategory.LineChart:
                    case ECellChartCategory.StackedLineChart:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsHidePoint
        {
            get
            {
                return this.isHidePoint;
            }
            set
            {
                this.isHidePoint = value;
                this.RaisePropertyChanged("IsHidePoint");
                this.RaisePropertyChanged("IsShowPoint");
            }
        }

        /// <summary>
        /// Inverse of IsHidePoint; the IsHidePoint setter raises both names so bindings to either
        /// stay in step.
        /// </summary>
        public bool IsShowPoint
        {
            get
            {
                return !this.isHidePoint;
            }
        }

        public ECellChartCategory SelectedCellChartCategory
        {
            get
            {
                return this.selectedCellChartCategory;
            }
            set
            {
                this.selectedCellChartCategory = value;
                this.RaisePropertyChanged("SelectedCellChartCategory");
                this.RaisePropertyChanged("IsEnalbeHistogramLineThickness");
            }
        }

        public bool IsShowPercent
        {
            get
            {
                return this.isShowPercent;
            }
            set
            {
                this.isShowPercent = value;
                this.RaisePropertyChanged("IsShowPercent");
            }
        }

        public bool IsShowCount
        {
            get
            {
                return this.isShowCount;
            }
            set
            {
                this.isShowCount = value;
                this.RaisePropertyChanged("IsShowCount");
            }
        }

        public bool IsEnabledLineChart2YAxies
        {
            get
            {
                return this.isEnabledLineChart2YAxies;
            }
            set
            {
                this.isEnabledLineChart2YAxies = value;
                this.RaisePropertyChanged("IsEnabledLineChart2YAxies");
            }
        }

        public bool IsEnabledAverage
        {
            get
            {
                return this.isEnabledAverage;
            }
            set
            {
                this.isEnabledAverage = value;
                this.RaisePropertyChanged("IsEnabledAverage");
            }
        }

        public bool IsEachChartAverage
        {
            get
            {
                return this.isEachChartAverage;
            }
            set
            {
                this.isEachChartAverage = value;
                this.RaisePropertyChanged("IsEachChartAverage");
            }
        }

        public bool IsEnabledAverageError
        {
            get
            {
                return this.isEnabledAverageError;
            }
            set
            {
                this.isEnabledAverageError = value;
                this.RaisePropertyChanged("IsEnabledAverageError");
            }
        }

        public bool IsEnabledCurveFitOnAverage
        {
            get
            {
                return this.isEnabledCurveFitOnAverage;
            }
            set
            {
                this.isEnabledCurveFitOnAverage = value;
                this.RaisePropertyChanged("IsEnabledCurveFitOnAverage");
            }
        }

        public List<FitParameterViewModel> FitParameterViewModels
        {
            get
            {
                return this.fitParameterViewModels;
            }
            set
            {
                this.fitParameterViewModels = value;
                this.RaisePropertyChanged("FitParameterViewModels");
            }
        }

        public FitParameterViewModel SelectedFitParameterViewModel
        {
            get
            {
                return this.selectedFitParameterViewModel;
            }
            set
            {
                this.selectedFitParameterViewModel = value;
                this.RaisePropertyChanged("SelectedFitParameterViewModel");
            }
        }

        public bool IsHideOriginalData
        {
            get
            {
                return this.isHideOriginalData;
            }
            set
            {
                this.isHideOriginalData = value;
                this.RaisePropertyChanged("IsHideOriginalData");
            }
        }

        public System.Windows.Media.Color HeatMapMinColor
        {
            get
            {
                return this.heatMapMinColor;
            }
            set
            {
                this.heatMapMinColor = value;
                this.RaisePropertyChanged("HeatMapMinColor");
            }
        }

        public System.Windows.Media.Color HeatMapMiddleColor
        {
            get
            {
                return this.heatMapMiddleColor;
            }
            set
            {
                this.heatMapMiddleColor = value;
                this.RaisePropertyChanged("HeatMapMiddleColor");
            }
        }

        public System.Windows.Media.Color HeatMapMaxColor
        {
            get
            {
                return this.heatMapMaxColor;
            }
            set
            {
                this.heatMapMaxColor = value;
                this.RaisePropertyChanged("HeatMapMaxColor");
            }
        }

        public int HeatMapPow
        {
            get
            {
                return this.heatMapPow;
            }
            set
            {
                this.heatMapPow = value;
                this.RaisePropertyChanged("HeatMapPow");
            }
        }

        public bool ThreeColorMode
        {
            get
            {
                return this.threeColorMode;
            }
            set
            {
                this.threeColorMode = value;
                this.RaisePropertyChanged("ThreeColorMode");
            }
        }

        public List<HeatmapBrushViewModel> HeatmapBrushViewModels
        {
            get
            {
                return this.heatmapBrushViewModels;
            }
            set
            {
                this.heatmapBrushViewModels = value;
                this.RaisePropertyChanged("ThreeColorMode");
            }
        }

        public HeatmapBrushViewModel SelectedHeatmapBrushViewModel
        {
            get
            {
                return this.selectedHeatmapBrushViewModel;
            }
            set
            {
                this.selectedHeatmapBrushViewModel = value;
                this.RaisePropertyChanged("SelectedHeatmapBrushViewModel");
            }
        }

        public ColorMode SelectedColorMode
        {
            get
            {
                return this.selectedColorMode;
            }
            set
            {
                this.selectedColorMode = value;
                this.RaisePropertyChanged("SelectedColorMode");
            }
        }

        public MyColorViewModel SelectedMyColorViewModel
        {
            get
            {
                return this.selectedMyColorViewModel;
            }
            set
            {
                this.selectedMyColorViewModel = value;
                this.RaisePropertyChanged("SelectedMyColorViewModel");
            }
        }

        public ObservableCollection<MyColorViewModel> MinColors
        {
            get
            {
                return this.minColors;
            }
            set
            {
                this.minColors = value;
            }
        }

        /// <summary>
        /// minColors[0]
        /// </summary>
        public System.Windows.Media.Color MinColor
        {
            // Reads the first entry of MinColors and so needs at least one color.
            // ColorDeleteCommand refuses to remove the last color, which keeps that true after
            // initialization.
            get
            {
                return this.MinColors[0].Color;
            }
        }

        /// <summary>
        /// maxColor
        /// </summary>
        public System.Windows.Media.Color MaxColor
        {
            get
            {
                return this.maxColor;
            }
            set
            {
                this.maxColor = value;
                this.RaisePropertyChanged("MaxColor");
            }
        }

        public Dictionary<string, System.Windows.Media.Color> GateColors
        {
            get
            {
                return this.gateColors;
            }
            set
            {
                this.gateColors = value;
                this.RaisePropertyChanged("GateColors");
            }
        }

        public double MinX
        {
            get
            {
                return this.minX;
            }
            set
            {
                this.minX = value;
                this.RaisePropertyChanged("MinX");
            }
        }

        public double MaxX
        {
            get
            {
                return this.maxX;
            }
            set
            {
                this.maxX = value;
                this.RaisePropertyChanged("MaxX");
            }
        }

        public double MinY
        {
            get
            {
                return this.minY;
            }
            set
            {
                this.minY = value;
                this.RaisePropertyChanged("MinY");
            }
        }

        public double MaxY
        {
            get
            {
                return this.maxY;
            }
            set
            {
                maxY = value;
                this.RaisePropertyChanged("MaxY");
            }
        }

        public double IntervalX
        {
            get
            {
                return this.intervalX;
            }
            set
            {
                this.intervalX = value;
                this.RaisePropertyChanged("IntervalX");
            }
        }

        public double IntervalY
        {
            get
            {
                return this.intervalY;
            }
            set
            {
                this.intervalY = value;
                this.RaisePropertyChanged("IntervalY");
            }
        }

        public bool IsLogScaleXEnable
        {
            get
            {
                return this.isLogScaleXEnable;
            }
            set
            {
                this.isLogScaleXEnable = value;
                this.RaisePropertyChanged("IsLogScaleXEnable");
            }
        }

        public bool IsLogScaleX
        {
            get
            {
                return this.isLogScaleX;
            }
            set
            {
                // Turning log scale on while MinX is negative moves MinX to para, because a log
                // axis cannot start below zero. For example, MinX -5 becomes 0.01. A MinX of
                // exactly 0 is left unchanged by this check. DoubleMinX is re-raised because its
                // value depends on this flag.
                this.isLogScaleX = value;
                this.RaisePropertyChanged("IsLogScaleX");
                this.RaisePropertyChanged("DoubleMinX");
                if (value && this.MinX < 0)
                {
                    this.MinX = this.para;
                }
            }
        }

        public bool IsPowAxisX
        {
            get
            {
                return this.isPowAxisX;
            }
            set
            {
                this.isPowAxisX = value;
                this.RaisePropertyChanged("IsPowAxisX");
            }
        }

        public bool IsPowAxisY
        {
            get
            {
                return this.isPowAxisY;
            }
            set
            {
                this.isPowAxisY = value;
                this.RaisePropertyChanged("IsPowAxisY");
            }
        }

        public int AngleX
        {
            get
            {
                return this.angleX;
            }
            set
            {
                this.angleX = value;
                this.RaisePropertyChanged("AngleX");
            }
        }

        public int AngleY
        {
            get
            {
                return this.angleY;
            }
            set
            {
                this.angleY = value;
                this.RaisePropertyChanged("AngleY");
            }
        }

        public bool IsLogScaleYEnable
        {
            get
            {
                return this.isLogScaleYEnable;
            }
            set
            {
                this.isLogScaleYEnable = value;
                this.RaisePropertyChanged("IsLogScaleYEnable");
            }
        }

        public bool IsLogScaleY
        {
            get
            {
                return this.isLogScaleY;
            }
            set
            {
                // Same rule as the X axis: enabling log scale with a negative MinY lifts it to
                // para (0.01), and DoubleMinY is re-raised.
                this.isLogScaleY = value;
                this.RaisePropertyChanged("IsLogScaleY");
                this.RaisePropertyChanged("DoubleMinY");
                if (value && this.MinY < 0)
                {
                    this.MinY = this.para;
                }
            }
        }

        public bool IsAutoMinX
        {
            get
            {
                return this.isAutoMinX;
            }
            set
            {
                this.isAutoMinX = value;
                this.RaisePropertyChanged("IsAutoMinX");
            }
        }

        public bool IsAutoMinY
        {
            get
            {
                return this.isAutoMinY;
            }
            set
            {
                this.isAutoMinY = value;
                this.RaisePropertyChanged("IsAutoMinY");
            }
        }

        public bool IsAutoMaxX
        {
            get
            {
                return this.isAutoMaxX;
            }
            set
            {
                this.isAutoMaxX = value;
                this.RaisePropertyChanged("IsAutoMaxX");
            }
        }

        public bool IsAutoMaxY
        {
            get
            {
                return this.isAutoMaxY;
            }
            set
            {
                this.isAutoMaxY = value;
                this.RaisePropertyChanged("IsAutoMaxY");
            }
        }

        public bool IsAutoIntervalX
        {
            get
            {
                return this.isAutoIntervalX;
            }
            set
            {
                this.isAutoIntervalX = value;
                this.RaisePropertyChanged("IsAutoIntervalX");
            }
        }

        public bool IsAutoIntervalY
        {
            get
            {
                return this.isAutoIntervalY;
            }
            set
            {
                this.isAutoIntervalY = value;
                this.RaisePropertyChanged("IsAutoIntervalY");
            }
        }

        public double DoubleMinX
        {
            get
            {
                // Lower bound for the X minimum. It is -1e12 on a linear axis and para (0.01) on a
                // log axis, so a positive floor applies whenever log scale is on.
                if (!this.IsLogScaleX)
                {
                    return this.doubleMin;
                }
                else
                {
                    return this.para;
                }
            }
        }

        public double DoubleMinY
        {
            get
            {
                if (!this.IsLogScaleY)
                {
                    return this.doubleMin;
                }
                else
                {
                    return this.para;
                }
            }
        }

        public double DoubleMax
        {
            get
            {
                return this.doubleMax;
            }
        }

        public List<CheckViewModel> TableDoeses
        {
            get
            {
                return tableDoeses;
            }
            set
            {
                tableDoeses = value;
                RaisePropertyChanged("TableDoeses");
            }
        }

        public List<CheckViewModel> TableSeries
        {
            get
            {
                return tableSeries;
            }
            set
            {
                tableSeries = value;
                RaisePropertyChanged("TableSeries");
            }
        }

        public List<CheckViewModel> TableReagents
        {
            get
            {
                return tableReagents;
            }
            set
            {
                tableReagents = value;
                RaisePropertyChanged("TableReagents");
            }
        }

        public List<CheckViewModel> TableWellRows
        {
            get
            {
                return tableWellRows;
            }
            set
            {
                tableWellRows = value;
                RaisePropertyChanged("TableWellRows");
            }
        }

        /// <summary>
        /// Table Wellリスト
        /// </summary>
        public List<CheckViewModel> TableWellColumns
        {
            get
            {
                return tableWellColumns;
            }
            set
            {
                tableWellColumns = value;
                RaisePropertyChanged("TableWellColumns");
            }
        }

        public List<CheckViewModel> TableWells
        {
            get
            {
                return tableWells;
            }
            set
            {
                tableWells = value;
                RaisePropertyChanged("TableWells");
            }
        }

        public List<CheckViewModel> TableTimes
        {
            get
            {
                return tableTimes;
            }
            set
            {
                tableTimes = value;
                RaisePropertyChanged("TableTimes");
            }
        }

        public List<CheckViewModel> TableGates
        {
            get
            {
                return tableGates;
            }
            set
            {
                tableGates = value;
                RaisePropertyChanged("TableGates");
            }
        }

        public List<CheckViewModel> DataDoeses
        {
            get { return this.dataDoeses; }
            set
            {
                dataDoeses = value;
                RaisePropertyChanged("DataDoeses");
            }
        }

        public List<CheckViewModel> DataSeries
        {
            get { return this.dataSeries; }
            set
            {
                dataSeries = value;
                RaisePropertyChanged("DataSeries");
            }
        }

        public List<CheckViewModel> DataReagents
        {
            get { return this.dataReagents; }
            set
            {
                dataReagents = value;
                RaisePropertyChanged("DataReagents");
            }
        }

        public List<CheckViewModel> DataWellRows
        {
            get { return this.dataWellRows; }
            set
            {
                dataWellRows = value;
                RaisePropertyChanged("DataWellRows");
            }
        }

        /// <summary>
        /// Data Wellリスト
        /// </summary>
        public List<CheckViewModel> DataWellColumns
        {
            get { return this.dataWellColumns; }
            set
            {
                dataWellColumns = value;
                RaisePropertyChanged("DataWellColumns");
            }
        }

        public List<CheckViewModel> DataWells
        {
            get { return this.dataWells; }
            set
            {
                dataWells = value;
                RaisePropertyChanged("DataWells");
            }
        }

        public List<CheckViewModel> DataTimes
        {
            get { return this.dataTimes; }
            set
            {
                dataTimes = value;
                RaisePropertyChanged("DataTimes");
            }
        }

        public List<CheckViewModel> DataGates
        {
            get { return this.dataGates; }
            set
            {
                dataGates = value;
                RaisePropertyChanged("DataGates");
            }
        }

        public List<CheckViewModel> DataField
        {
            get { return this.dataField; }
            set
            {
                dataField = value;
                RaisePropertyChanged("DataField");
            }
        }

        public List<CheckViewModel> DataZ
        {
            get { return this.dataZ; }
            set
            {
                dataZ = value;
                RaisePropertyChanged("DataZ");
            }
        }

        public bool IsGateAll
        {
            // Each of these is true when no entry of its Data list is checked, which includes an
            // empty list. The Get*ForEachKey and CommonKey methods then fall back to all gates or
            // to the main-window cursor time.
            get { return DataGates.All(item => !item.IsChecked); }
        }

        public bool IsCurrentTime
        {
            get { return DataTimes.All(item => !item.IsChecked); }
        }

        public bool IsCurrentField
        {
            get { return DataField.All(item => !item.IsChecked); }
        }

        public bool IsExisitDataField
        {
            get
            {
                // Field choice is offered only when fields exist, and only for tracking charts or
                // cell charts of the cell-info windows (time lines of one object).
                return (DataField.Count > 0)
                    && ((IsCellChart && (ChartContextMenuMode == EChartContextMenuMode.CellInfo)) || IsTrackingChart);
            }
        }

        public bool IsCurrentZ
        {
            get { return DataZ.All(item => !item.IsChecked); }
        }

        public bool IsExisitDataZ
        {
            get
            {
                return (DataZ.Count > 0)
                    && ((IsCellChart && (ChartContextMenuMode == EChartContextMenuMode.CellInfo)) || IsTrackingChart);
            }
        }

        /// <summary>
        /// IsGateAll, IsCurrentTime, IsCurrentField and IsCurrentZ are computed from check states
        /// and are raised nowhere else in this class. Callers run this after toggling Data-list
        /// checks so the bindings refresh.
        /// </summary>
        public void UpdateAllGateCurrentTimeProperty()
        {
            this.RaisePropertyChanged("IsGateAll");
            this.RaisePropertyChanged("IsCurrentTime");
            this.RaisePropertyChanged("IsCurrentField");
            this.RaisePropertyChanged("IsCurrentZ");
        }

        public bool IsGateRangeSettingMode
        {
            get
            {
                return this.isGateRangeSettingMode;
            }
            set
            {
                this.isGateRangeSettingMode = value;
                this.RaisePropertyChanged("IsGateRangeSettingMode");
            }
        }

        public bool IsDataTabVisible
        {
            get
            {
                // The Data tab is hidden for gate context menus unless gate range setting mode is
                // on; the other tab and button visibilities are computed on read from this mode
                // and from ChartType.
                return IsGateRangeSettingMode || (ChartContextMenuMode != EChartContextMenuMode.Gate);
            }
        }

        public bool IsDataTabOptionVisible
        {
            get
            {
                return !IsGateRangeSettingMode;
            }
        }

        public bool IsViewTabVisible
        {
            get
            {
                return !IsGateRangeSettingMode;
            }
        }

        public bool IsSeriesTabVisible
        {
            get
            {
                return !IsGateRangeSettingMode;
            }
        }

        public bool IsAxiesTabVisible
        {
            get
            {
                // The axes tab is hidden in gate range setting mode and for chart types 3 and 23.
                return !IsGateRangeSettingMode && ChartType != 3 && ChartType != 23;
            }
        }

        public bool IsXAxiesTabVisible
        {
            get
            {
                return ChartType != 24;
            }
        }

        public bool IsApplyButtonVisible
        {
            get
            {
                return !IsGateRangeSettingMode;
            }
        }

        public bool ShowModeVisible
        {
            get
            {
                return ChartType != 23;
            }
        }

        public bool IsCellTrackingLineVisible
        {
            get
            {
                return this.isCellTrackingLineVisible;
            }
            set
            {
                this.isCellTrackingLineVisible = value;
                this.RaisePropertyChanged("IsCellTrackingLineVisible");
            }
        }

        public bool IsStatsTimeLineVisible
        {
            get
            {
                return IsStatsChart && (ChartType == 1 || ChartType == 21);
            }
        }

        public bool IsStatsTimeLineEnable
        {
            get
            {
                // Time lines can be enabled for stats charts of type 21, and for type 1 when the
                // selected layout's data elements include Time. The SelectedChartTable setter
                // re-raises this property.
                return IsStatsChart && ((ChartType == 1 && SelectedChartTable.DataContains(EChartTableElement.Time)) || ChartType == 21);
            }
        }

        public bool IsStatsDoseLineVisible
        {
            get
            {
                return IsStatsChart && ChartType == 22;
            }
        }

        public bool IsTrackingStatsDoseLineVisible
        {
            get
            {
                return IsTrackingStatsChart && ChartType == 22;
            }
        }

        public string WindowTitle
        {
            get
            {
                // The final branch covers every instance that is not a cell, stats or tracking
                // chart, and returns the tracking-stats title.
                if (IsCellChart)
                {
                    return "Cell Chart";
                }
                else if (IsStatsChart)
                {
                    return "Stats Chart";
                }
                else if (IsTrackingChart)
                {
                    return "Tracking Chart";
                }
                else
                {
                    return "Tracking Stats Chart";
                }
            }
        }

        /// <summary>
        /// Set to true by ApplyCommand and never reset here; it records whether Apply ran at least
        /// once while the dialog was open.
        /// </summary>
        public bool IsOneMoreApplied
        {
            get { return this.isOneMoreApplied; }
            set { this.isOneMoreApplied = value; }
        }

        #endregion

        #region Property

        /// <summary>
        /// Callback run by ApplyCommand to redraw the chart. It must be assigned before Apply is
        /// used, and CloneBase clears it on the copy.
        /// </summary>
        public Action CreateChart
        {
            get;
            set;
        }

        public ICommand ApplyCommand
        {
            get
            {
                if (this.applyCommand == null)
                {
                    // Apply marks the dialog as applied and redraws through CreateChart without
                    // closing the window; the window parameter is unused.
                    this.applyCommand = new RelayCommand<Window>((window) =>
                    {
                        this.isOneMoreApplied = true;
                        this.CreateChart();
                    }
                    , (window) =>
                    {
                        return true;
                    });
                }
                return this.applyCommand;
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand<Window>((window) =>
                    {
                        // Closes the dialog with a true result. WPF allows DialogResult to be set
                        // only on a window opened with ShowDialog, so the bound window must be
                        // shown that way.
                        window.DialogResult = true;
                        window.Close();
                    }
                    , (window) =>
                    {
                        return true;
                    });
                }
                return this.okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    this.cancelCommand = new RelayCommand<Window>((window) =>
                    {
                        // Closes the dialog with a false result, under the same ShowDialog
                        // requirement as OK.
                        window.DialogResult = false;
                        window.Close();
                    }
                    , (window) =>
                    {
                        return true;
                    });
                }
                return this.cancelCommand;
            }
        }

        public ICommand ColorAddCommand
        {
            get
            {
                if (this.colorAddCommand == null)
                {
                    this.colorAddCommand = new RelayCommand<MyColorViewModel>((vm) =>
                    {
                        // Appends one fixed color. The can-execute check caps MinColors at 20
                        // entries, so a 21st add is disabled.
                        this.MinColors.Add(new MyColorViewModel(new System.Windows.Media.Color() { R = 247, G = 150, B = 70, A = 255 }));
                    }
                    , (window) =>
                    {
                        return this.MinColors.Count < 20;
                    });
                }
                return this.colorAddCommand;
            }
        }

        public ICommand ColorDeleteCommand
        {
            get
            {
                if (colorDeleteCommand == null)
                {
                    colorDeleteCommand = new RelayCommand(() =>
                    {
                        if (this.SelectedMyColorViewModel != null)
                        {
                            this.MinColors.Remove(this.SelectedMyColorViewModel);
                        }
                    }
                    , () =>
                    {
                        // Delete needs a selected color and at least two colors in the list. With
                        // one color left it is disabled, which keeps MinColor's index 0 valid.
                        if (this.SelectedMyColorViewModel == null)
                        {
                            return false;
                        }
                        else
                        {
                            return this.MinColors.Count < 2 ? false : true;
                        }
                    });
                }
                return this.colorDeleteCommand;
            }
        }
        #endregion

        #endregion

        #region Method

        /// <summary>
        /// Protected so that only the chart-kind subclasses create instances; InitializeBase does
        /// the real setup.
        /// </summary>
        protected ChartSettingViewModelBase() { }

        public abstract object Clone();

        /// <summary>
        /// One preset heat-map gradient offered in the brush list. Three-color presets use min,
        /// middle and max; the two-color presets in SetHeatmapColor set only min and max, which
        /// leaves the middle at its White default.
        /// </summary>
        public class HeatmapBrushViewModel : ViewModelBase
        {
            private System.Windows.Media.Color heatMapMinColor;

            public System.Windows.Media.Color HeatMapMinColor
            {
                get
                {
                    return this.heatMapMinColor;
                }
                set
                {
                    this.heatMapMinColor = value;
                    this.RaisePropertyChanged("HeatMapMinColor");
                }
            }

            public System.Windows.Media.Color HeatMapMiddleColor
            {
                get
                {
                    return this.heatMapMiddleColor;
                }
                set
                {
                    this.heatMapMiddleColor = value;
                    this.RaisePropertyChanged("HeatMapMiddleColor");
                }
            }

            public System.Windows.Media.Color HeatMapMaxColor
            {
                get
                {
                    return this.heatMapMaxColor;
                }
                set
                {
                    this.heatMapMaxColor = value;
                    this.RaisePropertyChanged("HeatMapMaxColor");
                }
            }
            private System.Windows.Media.Color heatMapMiddleColor = System.Windows.Media.Colors.White;

            private System.Windows.Media.Color heatMapMaxColor;

            private bool threeColorMode = true;

            public bool ThreeColorMode
            {
                get
                {
                    return this.threeColorMode;
                }
                set
                {
                    this.threeColorMode = value;
                    this.RaisePropertyChanged("ThreeColorMode");
                }
            }
        }


        /// <summary>
        /// Describes one curve-fit choice. Type names the parameter class, and Caption is that
        /// class name without the "FitParameter" suffix, so LogisticsRegressionFitParameter is
        /// shown as "LogisticsRegression" and LinearFitParameter as "Linear". The Type setter
        /// raises no change notification.
        /// </summary>
        public class FitParameterViewModel : ViewModelBase
        {
            private Type type;
            private string caption;
            private string formula;

            public Type Type
            {
                get
                {
                    return this.type;
                }
                set
                {
                    this.type = value;
                }
            }

            public string Caption
            {
                get
                {
                    return this.caption;
                }
                set
                {
                    this.caption = value;
                    this.RaisePropertyChanged("Caption");
                }
            }

            public string Formula
            {
                get
                {
                    return this.formula;
                }
                set
                {
                    this.formula = value;
                    this.RaisePropertyChanged("Formula");
                }
            }
        }



        public void CloneBase(ChartSettingViewModelBase obj)
        {
            // Deep-copies the shared collections into obj so that the dialog can edit a clone
            // without touching the live settings. Layouts, colors and check items are cloned one
            // by one, and the gate color dictionary is rebuilt entry by entry.
            obj.ChartTableList = new List<ChartTable>();
            foreach (var t in this.ChartTableList)
            {
                obj.ChartTableList.Add((ChartTable)t.Clone());
            }
            // The copy's selected layout is the clone at the same index as the source's selection.
            // This needs SelectedChartTable to be an entry of ChartTableList; a null or foreign
            // selection gives index -1, and the indexer then throws.
            obj.selectedChartTable = obj.ChartTableList[this.ChartTableList.IndexOf(this.SelectedChartTable)];
            obj.MinColors = new ObservableCollection<MyColorViewModel>();
            foreach (var item in this.MinColors)
            {
                obj.MinColors.Add((MyColorViewModel)item.Clone());
            }
            // The selected color is cleared instead of mapped, because the source's selected
            // object is not an element of the cloned MinColors.
            obj.SelectedMyColorViewModel = null;
            obj.GateColors = new Dictionary<string, System.Windows.Media.Color>();
            foreach (var kvp in this.GateColors)
            {
                obj.GateColors.Add(kvp.Key, kvp.Value);
            }
            obj.TableDoeses = new List<CheckViewModel>();
            foreach (var item in this.TableDoeses)
            {
                obj.TableDoeses.Add((CheckViewModel)item.Clone());
            }
            obj.TableSeries = new List<CheckViewModel>();
            foreach (var item in this.TableSeries)
            {
                obj.TableSeries.Add((CheckViewModel)item.Clone());
            }
            obj.TableWellColumns = new List<CheckViewModel>();
            foreach (var item in this.TableWellColumns)
            {
                obj.TableWellColumns.Add((CheckViewModel)item.Clone());
            }
            obj.TableWellRows = new List<CheckViewModel>();
            foreach (var item in this.TableWellRows)
            {
                obj.TableWellRows.Add((CheckViewModel)item.Clone());
            }
            obj.TableWells = new List<CheckViewModel>();
            foreach (var item in this.TableWells)
            {
                obj.TableWells.Add((CheckViewModel)item.Clone());
            }
            obj.TableGates = new List<CheckViewModel>();
            foreach (var item in this.TableGates)
            {
                obj.TableGates.Add((CheckViewModel)item.Clone());
            }
            obj.TableTimes = new List<CheckViewModel>();
            foreach (var item in this.TableTimes)
            {
                obj.TableTimes.Add((CheckViewModel)item.Clone());
            }
            obj.DataDoeses = new List<CheckViewModel>();
            foreach (var item in this.DataDoeses)
            {
                obj.DataDoeses.Add((CheckViewModel)item.Clone());
            }
            obj.DataSeries = new List<CheckViewModel>();
            foreach (var item in this.DataSeries)
            {
                obj.DataSeries.Add((CheckViewModel)item.Clone());
            }
            obj.DataWellColumns = new List<CheckViewModel>();
            foreach (var item in this.DataWellColumns)
            {
                obj.DataWellColumns.Add((CheckViewModel)item.Clone());
            }
            obj.DataWellRows = new List<CheckViewModel>();
            foreach (var item in this.DataWellRows)
            {
                obj.DataWellRows.Add((CheckViewModel)item.Clone());
            }
            obj.DataWells = new List<CheckViewModel>();
            foreach (var item in this.DataWells)
            {
                obj.DataWells.Add((CheckViewModel)item.Clone());
            }
            obj.DataGates = new List<CheckViewModel>();
            foreach (var item in this.DataGates)
            {
                obj.DataGates.Add((CheckViewModel)item.Clone());
            }
            obj.DataTimes = new List<CheckViewModel>();
            foreach (var item in this.DataTimes)
            {
                obj.DataTimes.Add((CheckViewModel)item.Clone());
            }
            obj.DataField = new List<CheckViewModel>();
            foreach (var item in this.DataField)
            {
                obj.DataField.Add((CheckViewModel)item.Clone());
            }
            obj.DataZ = new List<CheckViewModel>();
            foreach (var item in this.DataZ)
            {
                obj.DataZ.Add((CheckViewModel)item.Clone());
            }
            // Commands and the redraw callback are cleared so the clone creates its own lazily and
            // does not act on the source window or chart.
            obj.applyCommand = null;
            obj.okCommand = null;
            obj.cancelCommand = null;
            obj.colorAddCommand = null;
            obj.colorDeleteCommand = null;
            obj.CreateChart = null;
        }

        /// <summary>
        /// すべての場合は共同使われるMethod
        /// </summary>
        /// <remarks></remarks>
        /// <blocks>ForAll</blocks>
        public void InitializeBase(string currnetObjectDataSourceName, FeatureDB featureDataBase, List<ChartTable> defalutChartTableList, List<System.Windows.Media.Color> colorList, int chartType, bool isGateRangeSetting = false)
        {
            // ChartType is set first because InitializeSetCheckViewModel uses it to pre-check
            // times and InitializeCheckBox uses it to set the line options. ChartContextMenuMode
            // must already be set by the caller, because the gate decision below reads it.
            this.ChartType = chartType;
            this.measurementID = 1;
            //今回のすべてのWellインフォを取る
            List<WellInfo> allWellInfos = featureDataBase.GetWellInfoList(this.measurementID);
            //今回のすべてのTableインフォを取る
            List<TableInfo> allTableInfos = featureDataBase.GetTableInfo();
            //今回のすべてのReagentInfoを取る
            List<ReagentInfo> allReagentInfos = featureDataBase.GetReagent(this.measurementID);
            bool isOnlyOneTimeAnalysis = false;
            bool isNotExistGate = false;
            bool isNotDoseSeries = false;

            // Time points are deduplicated, and the first one selects which wells count as
            // analysed. With no time points, FirstOrDefault passes 0.
            List<int> times = featureDataBase.GetTimePointRangeFromTimeSTADataTable(currnetObjectDataSourceName);
            times = times.Distinct().ToList();

            // Only wells with data rows at the first time point are kept. The reagent list is then
            // narrowed to those wells, so every later list reflects the analysed plate area.
            List<int> analysisedWellID = featureDataBase.SelectTimeSTAData(currnetObjectDataSourceName, "", this.measurementID, times.FirstOrDefault()).Select(item => item.WellID).Distinct().ToList();

            analysisedWellInfos = allWellInfos.Where(well => analysisedWellID.Contains(well.ID)).ToList();

            analysisedReagentInfos = allReagentInfos.Where(reagent => analysisedWellID.Contains(reagent.WellID)).ToList();

            // With no reagent rows for the analysed wells, dose and series headers have nothing to
            // show, so layouts that use them are pruned below.
            if (analysisedReagentInfos == null || analysisedReagentInfos.Count == 0)
            {
                isNotDoseSeries = true;
            }

            if (times.Count == 1)
            {
                isOnlyOneTimeAnalysis = true;
            }

            // The check lists must be built before the gate test, because TableGates is filled
            // inside this call from the table infos of this source.
            InitializeSetCheckViewModel(currnetObjectDataSourceName, featureDataBase, allTableInfos, times);
            if (this.TableGates.Count == 0)
            {
                isNotExistGate = true;
            }


            // Gate range setting forces the gate layouts out. Outside that mode, a gate context
            // menu keeps them even when no gate table exists.
            if (isGateRangeSetting)
            {
                isNotExistGate = true;
            }
            else
            {
                if (ChartContextMenuMode == EChartContextMenuMode.Gate)
                {
                    isNotExistGate = false;
                }
            }


            // Pruning replaces ChartTableList and selects its first remaining layout, which resets
            // the auto-axis flags through the SelectedChartTable setter.
            InitializeRemovoAndChangeTableItem(defalutChartTableList, isOnlyOneTimeAnalysis, isNotExistGate, isNotDoseSeries);

            // Colors are appended to MinColors, which is not cleared here, so calling
            // InitializeBase twice on one instance doubles the list.
            foreach (var color in colorList)
            {
                this.MinColors.Add(new MyColorViewModel(color));
            }
            InitializeCheckBox(currnetObjectDataSourceName, allTableInfos);

            SetHeatmapColor();

            // The fit list is built with two entries in the field initializer, so First selects
            // the logistic-regression entry.
            this.SelectedFitParameterViewModel = FitParameterViewModels.First();
        }

        /// <summary>
        /// 各テーブル及び、データタブ用対象Check Viewモデルを設定Method
        /// </summary>
        /// <param name="currnetObjectDataSourceName">data source name</param>
        /// <param name="fDB">feature DB</param>
        /// <param name="tableInfos">table info list</param>
        /// <param name="analysisedTimeRage">analysed time points</param>
        private void InitializeSetCheckViewModel(string currnetObjectDataSourceName, FeatureDB fDB, List<TableInfo> tableInfos, List<int> analysisedTimeRage)
        {
            //テーブル右側のチェック要素
            this.TableDoeses.Clear();
            // Every list is cleared before refilling so a repeated call does not duplicate
            // entries.
            this.DataDoeses.Clear();
            this.TableSeries.Clear();
            this.DataSeries.Clear();
            this.TableReagents.Clear();
            this.DataReagents.Clear();
            this.TableWellRows.Clear();
            this.DataWellRows.Clear();
            this.TableWellColumns.Clear();
            this.DataWellColumns.Clear();
            this.TableWells.Clear();
            this.DataWells.Clear();
            this.TableTimes.Clear();
            this.DataTimes.Clear();
            this.TableGates.Clear();
            this.DataGates.Clear();
            this.DataField.Clear();
            this.DataZ.Clear();
            List<int> rowList, colList, wellList, seriesList;
            List<decimal> doseList;
            List<string> reagentNameList;
            Dictionary<int, string> seriesReagentDic;
            Dictionary<string, System.Collections.Generic.HashSet<int>> reagentSeriesDic;
            // MakeIndexList gives sorted rows, columns, wells, doses and series, unsorted reagent
            // names, and the two series/reagent maps used for captions and tags below.
            MakeIndexList(out rowList, out colList, out wellList, out doseList, out seriesList, out reagentNameList, out seriesReagentDic, out reagentSeriesDic);

            foreach (var item in doseList)
            {
                this.TableDoeses.Add(new CheckViewModel(EChartTableElement.Dose, item.ToString(), item, typeof(decimal)));
                // Each Table entry has a matching Data entry with the same value. The Data copy
                // passes true as the fifth argument and starts checked, so by default the Data tab
                // filters nothing.
                this.DataDoeses.Add(new CheckViewModel(EChartTableElement.Dose, item.ToString(), item, typeof(decimal), true) { IsChecked = true });
            }
            foreach (var item in seriesList)
            {
                // The series caption appends the first reagent seen for that series; for example,
                // series 2 whose first reagent row names X becomes "2(X)".
                this.TableSeries.Add(new CheckViewModel(EChartTableElement.Series, item.ToString() + "(" + seriesReagentDic[item] + ")", item, typeof(int)));
                this.DataSeries.Add(new CheckViewModel(EChartTableElement.Series, item.ToString() + "(" + seriesReagentDic[item] + ")", item, typeof(int), true) { IsChecked = true });
            }
            foreach (var item in reagentNameList)
            {
                List<int> seriesInOneReagent = reagentSeriesDic[item].ToList();
                // The reagent's series numbers are stored in Tag, so a reagent entry carries the
                // set of series that used it.
                this.TableReagents.Add(new CheckViewModel(EChartTableElement.Compound, item.ToString(), item, typeof(string)) { Tag = seriesInOneReagent });
                this.DataReagents.Add(new CheckViewModel(EChartTableElement.Compound, item.ToString(), item, typeof(string), true) { IsChecked = true, Tag = seriesInOneReagent });
            }
            foreach (var item in rowList)
            {
                // Table row headers use the well's RowCaption, while the Data list shows the raw
                // row number. First cannot fail here, because every row number was collected from
                // analysisedWellInfos.
                string caption = analysisedWellInfos.First(w => w.Row == item).RowCaption;
                this.TableWellRows.Add(new CheckViewModel(EChartTableElement.WellRow, caption, item, typeof(int)));
                this.DataWellRows.Add(new CheckViewModel(EChartTableElement.WellRow, item.ToString(), item, typeof(int), true) { IsChecked = true });
            }
            foreach (var item in colList)
            {
                string caption = analysisedWellInfos.First(w => w.Column == item).ColumnCaption;
                this.TableWellColumns.Add(new CheckViewModel(EChartTableElement.WellCol, caption, item, typeof(int)));
                this.DataWellColumns.Add(new CheckViewModel(EChartTableElement.WellCol, caption, item, typeof(int), true) { IsChecked = true });
            }
            foreach (var item in wellList)
            {
                // Single throws if two analysed wells share an ID; wellList itself holds each ID
                // once.
                this.TableWells.Add(new CheckViewModel(EChartTableElement.Wells, this.analysisedWellInfos.Single(w => w.ID == item).Caption, item, typeof(int)));
                this.DataWells.Add(new CheckViewModel(EChartTableElement.Wells, this.analysisedWellInfos.Single(w => w.ID == item).Caption, item, typeof(int), true) { IsChecked = true });
            }
            foreach (var item in analysisedTimeRage)
            {
                this.TableTimes.Add(new CheckViewModel(EChartTableElement.Time, item.ToString(), item, typeof(int)));
                // Time filters start checked only for chart type 21. For other types nothing is
                // checked, IsCurrentTime is true, and key builders fall back to the cursor time.
                this.DataTimes.Add(new CheckViewModel(EChartTableElement.Time, item.ToString(), item, typeof(int), true) { IsChecked = this.ChartType == 21 ? true : false });
            }
            // Gates are collected from the table infos of this data source that name a gate. The
            // tuple set removes repeats, but the same gate name with two captions gives two
            // entries, because Tuple compares both items.
            IEnumerable<TableInfo> gateNames = tableInfos.Where(table => table.SourceName == currnetObjectDataSourceName && table.GateName != null);
            HashSet<Tuple<string, string>> gateInfoSet = new HashSet<Tuple<string, string>>();
            foreach (var tb in gateNames)
            {
                gateInfoSet.Add(new Tuple<string, string>(tb.GateName, tb.GateCaption));
            }

            foreach (var add in gateInfoSet)
            {
                this.TableGates.Add(new CheckViewModel(EChartTableElement.Gate, add.Item2, add.Item1, typeof(string)));
                this.DataGates.Add(new CheckViewModel(EChartTableElement.Gate, add.Item2, add.Item1, typeof(string), true) { IsChecked = false });
            }

            // Field indexes come from the database's enabled list and start checked, so by default
            // every field is included.
            DBInfo fdbInfo = fDB.GetFeatureDBInfo();
            foreach (var item3 in fdbInfo.EnabledFieldIndexes)
            {
                this.DataField.Add(new CheckViewModel(EChartTableElement.Z, item3.ToString(), item3, typeof(int), true) { IsChecked = true });
            }
            // Z items exist only for results of every slice (Slice), the only objects stored per
            // Z. Otherwise DataZ stays empty and IsExisitDataZ is false.
            if (fdbInfo.ZTargetEnum == ZTargetEnum.Slice)
            {
                foreach (var item3 in fdbInfo.EnabledZIndexes)
                {
                    this.DataZ.Add(new CheckViewModel(EChartTableElement.Z, item3.ToString(), item3, typeof(int), true) { IsChecked = true });
                }
            }
        }

        private void MakeIndexList(out List<int> rowList, out List<int> colList, out List<int> wellList, out List<decimal> doseList, out List<int> seriesList, out List<string> reagentNameList, out Dictionary<int, string> seriesReagentDic, out Dictionary<string, HashSet<int>> reagentSeriesDic)
        {
            // HashSets collect distinct values and are then sorted, so, for example, wells in rows
            // 3, 1, 3 give rowList [1, 3].
            HashSet<int> rowSet = new HashSet<int>();
            HashSet<int> colSet = new HashSet<int>();
            HashSet<int> wellSet = new HashSet<int>();
            foreach (var item in analysisedWellInfos)
            {
                rowSet.Add(item.Row);
                colSet.Add(item.Column);
                wellSet.Add(item.ID);
            }
            HashSet<decimal> doseSet = new HashSet<decimal>();
            HashSet<int> seriesSet = new HashSet<int>();
            HashSet<string> reagentSet = new HashSet<string>();
            seriesReagentDic = new Dictionary<int, string>();
            reagentSeriesDic = new Dictionary<string, HashSet<int>>();
            foreach (var item in analysisedReagentInfos)
            {
                // DoseAmount and WellSeries are nullable and read with .Value, so a reagent row
                // with either one null throws InvalidOperationException here.
                doseSet.Add(item.DoseAmount.Value);
                int series = item.WellSeries.Value;
                seriesSet.Add(series);
                string reagent = item.ReagentName;
                reagentSet.Add(reagent);
                // Only the first reagent per series is kept for captions, while reagentSeriesDic
                // collects every series per reagent. For rows (series 2, X), (series 1, Y),
                // (series 2, X), this gives seriesReagentDic {2: X, 1: Y} and reagentSeriesDic {X:
                // {2}, Y: {1}}.
                if (!seriesReagentDic.ContainsKey(series))
                {
                    seriesReagentDic.Add(series, item.ReagentName);
                }
                if (!reagentSeriesDic.ContainsKey(reagent))
                {
                    reagentSeriesDic.Add(reagent, new HashSet<int>());
                }
                reagentSeriesDic[reagent].Add(series);
            }

            rowList = rowSet.OrderBy(i => i).ToList();
            colList = colSet.OrderBy(i => i).ToList();
            wellList = wellSet.OrderBy(i => i).ToList();
            doseList = doseSet.OrderBy(i => i).ToList();
            seriesList = seriesSet.OrderBy(i => i).ToList();
            // Reagent names keep HashSet enumeration order instead of being sorted like the
            // numeric lists.
            reagentNameList = reagentSet.ToList();
        }

        /// <summary>
        /// チャート使うTableと現在条件に合わないTableを削除するMethod
        /// </summary>
        private void InitializeRemovoAndChangeTableItem(List<ChartTable> defalutChartTableList, bool isOnlyOneTimeAnalysis, bool isNotExistGate, bool isNotDoseSeries)
        {
            // Layouts with Gate as row or column are dropped, and a Gate data element becomes
            // Unknown. Filtering builds a new list, but the ChartTable objects are the caller's,
            // so the data-element edits change them in place.
            if (isNotExistGate)
            {
                defalutChartTableList = defalutChartTableList.Where(item => item.ColElement != EChartTableElement.Gate).Where(item => item.RowElement != EChartTableElement.Gate).ToList();
                foreach (var item in defalutChartTableList)
                {
                    if (item.DataElement1 == EChartTableElement.Gate)
                    {
                        item.DataElement1 = EChartTableElement.Unknown;
                    }
                    if (item.DataElement2 == EChartTableElement.Gate)
                    {
                        item.DataElement2 = EChartTableElement.Unknown;
                    }
                }
            }

            // Without reagent data, both Dose and Series axes are dropped together, and either one
            // used as a data element becomes Unknown.
            if (isNotDoseSeries)
            {
                defalutChartTableList = defalutChartTableList.Where(item => (item.ColElement != EChartTableElement.Dose) && (item.RowElement != EChartTableElement.Dose) && (item.RowElement != EChartTableElement.Series) && (item.ColElement != EChartTableElement.Series)).ToList();
                foreach (var item in defalutChartTableList)
                {
                    if (item.DataElement1 == EChartTableElement.Dose)
                    {
                        item.DataElement1 = EChartTableElement.Unknown;
                    }
                    if (item.DataElement2 == EChartTableElement.Dose)
                    {
                        item.DataElement2 = EChartTableElement.Unknown;
                    }
                    if (item.DataElement1 == EChartTableElement.Series)
                    {
                        item.DataElement1 = EChartTableElement.Unknown;
                    }
                    if (item.DataElement2 == EChartTableElement.Series)
                    {
                        item.DataElement2 = EChartTableElement.Unknown;
                    }
                }
            }

            // A single time point cannot span a grid axis, so Time rows and columns are removed
            // and a Time data element becomes Unknown.
            if (isOnlyOneTimeAnalysis)
            {
                defalutChartTableList = defalutChartTableList.Where(item => (item.ColElement != EChartTableElement.Time) && (item.RowElement != EChartTableElement.Time)).ToList();
                foreach (var item in defalutChartTableList)
                {
                    if (item.DataElement1 == EChartTableElement.Time)
                    {
                        item.DataElement1 = EChartTableElement.Unknown;
                    }
                    if (item.DataElement2 == EChartTableElement.Time)
                    {
                        item.DataElement2 = EChartTableElement.Unknown;
                    }
                }
            }

            // If every layout was pruned, the selection becomes null, and members that dereference
            // SelectedChartTable cannot be used until a layout is chosen.
            this.ChartTableList = defalutChartTableList;
            if (defalutChartTableList == null || defalutChartTableList.Count() == 0)
            {
                this.SelectedChartTable = null;
            }
            else
            {
                this.SelectedChartTable = defalutChartTableList.First();
            }
        }


        /// <summary>
        /// some checkboxs of show the default value
        /// </summary>
        private void InitializeCheckBox(string currnetObjectDataSourceName, List<TableInfo> tableInfos)
        {
            // The tracking-line option appears only for cell charts whose source has a table of
            // original type ObjectTrackingData.
            bool hasOriginalTrackingStatsTable = tableInfos.Any(item => item.SourceName == currnetObjectDataSourceName && item.OriginalType == EOriginalTableType.ObjectTrackingData);
            // Cell charts turn the tracking line on automatically only for chart type 21; stats
            // and tracking-stats lines follow ChartType 21 or 22 for their own chart kind.
            this.IsCellTrackingLineVisible = hasOriginalTrackingStatsTable && IsCellChart;
            this.IsCellTrackingLine = IsCellChart && ChartType == 21 && hasOriginalTrackingStatsTable;
            this.IsStatsTimeLine = ChartType == 21 && IsStatsChart;
            this.IsStatsDoseLine = ChartType == 22 && IsStatsChart;
            this.IsTrackingStatsDoseLine = ChartType == 22 && IsTrackingStatsChart;
        }

        /// <summary>
        /// set the heat map color when the heatmap color dialog show
        /// </summary>
        private void SetHeatmapColor()
        {
            // Twelve presets: the first six are three-color and the last six are two-color, all
            // built from the MyRed, MyYellow, MyGreen, MyWhite and MyBlue fields.
            List<HeatmapBrushViewModel> heatmapBrushViewModel = new List<HeatmapBrushViewModel>()
                {
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyRed, HeatMapMiddleColor= MyYellow, HeatMapMaxColor = MyGreen },
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyGreen, HeatMapMiddleColor= MyYellow, HeatMapMaxColor = MyRed},
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyRed,HeatMapMiddleColor= MyWhite, HeatMapMaxColor = MyGreen},
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyGreen,HeatMapMiddleColor= MyWhite, HeatMapMaxColor = MyRed},
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyRed,HeatMapMiddleColor= MyWhite, HeatMapMaxColor = MyBlue},
                    new HeatmapBrushViewModel(){ ThreeColorMode = true,HeatMapMinColor = MyBlue,HeatMapMiddleColor= MyWhite, HeatMapMaxColor = MyRed},
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyWhite, HeatMapMaxColor = MyRed },
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyRed, HeatMapMaxColor = MyWhite },
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyWhite, HeatMapMaxColor = MyGreen },
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyGreen, HeatMapMaxColor = MyWhite },
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyYellow, HeatMapMaxColor = MyGreen },
                    new HeatmapBrushViewModel(){ ThreeColorMode = false,HeatMapMinColor = MyGreen,HeatMapMaxColor = MyYellow }
                };
            HeatmapBrushViewModels = heatmapBrushViewModel;
            // Index 5 is the three-color preset MyBlue → MyWhite → MyRed, the default brush.
            SelectedHeatmapBrushViewModel = HeatmapBrushViewModels[5];
        }

        /// <summary>
        /// get a table idex of CheckViewModel 
        /// </summary>
        /// <param name="rowCheckViewModel"></param>
        /// <returns></returns>
        public int GetRowIndex(CheckViewModel rowCheckViewModel)
        {
            // With no row header (an Unknown axis), the chart has a single row, numbered 1.
            if (rowCheckViewModel == null)
            {
                return 1;
            }
            EChartTableElement rowElement = (this.IsRowColChanged ? this.SelectedChartTable.ColElement : this.SelectedChartTable.RowElement);

            var rowCheckViewModels = this.GetTableCheckViewModels(rowElement).Where(vm => vm.IsChecked).ToList();
            // The index is 1-based among checked headers only. For headers A, B, C with B
            // unchecked, C gives 2. A header not among the checked ones gives IndexOf -1, so the
            // result is 0.
            int rowIndex = rowCheckViewModels.IndexOf(rowCheckViewModel) + 1;

            return rowIndex;
        }

        /// <summary>
        /// get a table idex of CheckViewModel 
        /// </summary>
        /// <param name="colCheckViewModel"></param>
        /// <returns></returns>
        public int GetColIndex(CheckViewModel colCheckViewModel)
        {
            if (colCheckViewModel == null)
            {
                return 1;
            }
            // Mirror of GetRowIndex; the column element is the table's ColElement unless rows and
            // columns are swapped.
            EChartTableElement colElement = (this.IsRowColChanged ? this.SelectedChartTable.RowElement : this.SelectedChartTable.ColElement);

            var colCheckViewModels = this.GetTableCheckViewModels(colElement).Where(vm => vm.IsChecked).ToList();
            int colIndex = colCheckViewModels.IndexOf(colCheckViewModel) + 1;

            return colIndex;
        }

        /// <summary>
        /// return CheckViewModel  by  EChartTableElement
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private List<CheckViewModel> GetTableCheckViewModels(EChartTableElement e)
        {
            // Maps a grid element to its Table list. Unknown gives null, and so does any element
            // without a Table list, such as the field and Z kinds.
            if (e == EChartTableElement.Unknown)
            {
                return null;
            }
            else if (e == EChartTableElement.Dose)
            {
                return TableDoeses;
            }
            else if (e == EChartTableElement.Gate)
            {
                return TableGates;
            }
            else if (e == EChartTableElement.Series)
            {
                return TableSeries;
            }
            else if (e == EChartTableElement.Time)
            {
                return TableTimes;
            }
            else if (e == EChartTableElement.WellCol)
            {
                return TableWellColumns;
            }
            else if (e == EChartTableElement.WellRow)
            {
                return TableWellRows;
            }
            else if (e == EChartTableElement.Wells)
            {
                return TableWells;
            }
            else if (e == EChartTableElement.Compound)
            {
                return TableReagents;
            }
            return null;
        }

        /// <summary>
        /// return CheckViewModel  by  EChartTableElement
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public List<CheckViewModel> GetDataCheckViewModels(EChartTableElement e)
        {
            // Same mapping over the Data lists; callers must handle null for Unknown and unmapped
            // elements.
            if (e == EChartTableElement.Unknown)
            {
                return null;
            }
            else if (e == EChartTableElement.Dose)
            {
                return DataDoeses;
            }
            else if (e == EChartTableElement.Gate)
            {
                return DataGates;
            }
            else if (e == EChartTableElement.Series)
            {
                return DataSeries;
            }
            else if (e == EChartTableElement.Time)
            {
                return DataTimes;
            }
            else if (e == EChartTableElement.WellCol)
            {
                return DataWellColumns;
            }
            else if (e == EChartTableElement.WellRow)
            {
                return DataWellRows;
            }
            else if (e == EChartTableElement.Wells)
            {
                return DataWells;
            }
            else if (e == EChartTableElement.Compound)
            {
                return DataReagents;
            }
            return null;
        }

        /// <summary>
        /// チャートDataに該当Dataがあるかのチェック
        /// true	合格 
        /// false	「Selected Data is Empty. Select element of Data in Data tab please.」と表示
        /// </summary>
        public bool CheckAnyDataCheckViewModels()
        {
            // Both data elements must pass. An Unknown slot passes, so a layout with one or no
            // data element is checked only on what it has.
            return CheckAnyDataCheckViewModelsBase(SelectedChartTable.DataElement1) && CheckAnyDataCheckViewModelsBase(SelectedChartTable.DataElement2);
        }

        private bool CheckAnyDataCheckViewModelsBase(EChartTableElement e)
        {
            // Gate and Time pass without any check, because nothing checked there means all gates
            // or the cursor time. Dose, Series and the well kinds need at least one checked entry,
            // and elements not listed return false.
            switch (e)
            {
                case EChartTableElement.Unknown:
                    return true;
                case EChartTableElement.Dose:
                    return DataDoeses.Any(item => item.IsChecked);
                case EChartTableElement.Gate:
                    return true;
                case EChartTableElement.Series:
                    return DataSeries.Any(item => item.IsChecked);
                case EChartTableElement.Time:
                    return true;
                case EChartTableElement.WellCol:
                    return DataWellColumns.Any(item => item.IsChecked);
                case EChartTableElement.WellRow:
                    return DataWellRows.Any(item => item.IsChecked);
                case EChartTableElement.Wells:
                    return DataWells.Any(item => item.IsChecked);
                default:
                    return false;
            }
        }

        /// <summary>
        /// 指定チャートの行・列要素だけをチェック状態にする
        /// </summary>
        public void SetTableOnlyOneChartComponent(CellChartKey key)
        {
            // Leaves exactly one checked header on each axis the key names. The axis list is found
            // from the element stored on the key's own check item, and Single throws if no header,
            // or more than one, matches the value.
            if (key == null)
            {
                return;
            }
            if (key.CheckViewModelColumn != null)
            {
                List<CheckViewModel> colCheckViewModels = GetTableCheckViewModels(key.CheckViewModelColumn.CellChartRowColElement);
                colCheckViewModels.ForEach(item => item.IsChecked = false);
                colCheckViewModels.Single(item => item.Value == key.CheckViewModelColumn.Value).IsChecked = true;
            }
            if (key.CheckViewModelRow != null)
            {
                List<CheckViewModel> rowCheckViewModels = GetTableCheckViewModels(key.CheckViewModelRow.CellChartRowColElement);
                rowCheckViewModels.ForEach(item => item.IsChecked = false);
                rowCheckViewModels.Single(item => item.Value == key.CheckViewModelRow.Value).IsChecked = true;
            }
        }


        /// <summary>
        /// チャートの図下の座標Entry値は前回と同じかのチェック
        /// true 前回と違う
        /// false　前回と同じ
        /// </summary>
        public bool CheckChangeLogAxis(ChartSettingViewModelBase vm)
        {
            // Only the two log-scale flags are compared, so a change there reports true even when
            // the numeric ranges are equal.
            return vm.IsLogScaleX != IsLogScaleX || vm.IsLogScaleY != IsLogScaleY;
        }

        /// <summary>
        /// State read by the gate-range and tracking-line properties above: range mode starts off,
        /// the tracking line option starts visible, and the applied flag starts false.
        /// </summary>
        private bool isGateRangeSettingMode = false;
        private bool isCellTrackingLineVisible = true;
        private bool isOneMoreApplied;

        public List<CellChartKey> GetCellChartKeys()
        {
            // Produces one key per pair of checked row and column headers. With rows A (checked)
            // and B (unchecked) and columns X, Y, Z all checked, it returns three keys: A/X, A/Y
            // and A/Z.
            List<CellChartKey> keys = new List<CellChartKey>();
            List<WellInfo> allWellInfos = this.analysisedWellInfos;
            List<ReagentInfo> allReagentInfos = this.analysisedReagentInfos;
            EChartTableElement rowElement = (this.IsRowColChanged ? this.SelectedChartTable.ColElement : this.SelectedChartTable.RowElement);
            EChartTableElement colElement = (this.IsRowColChanged ? this.SelectedChartTable.RowElement : this.SelectedChartTable.ColElement);

            var rowCheckViewModels = this.GetTableCheckViewModels(rowElement);
            var colCheckViewModels = this.GetTableCheckViewModels(colElement);

            // An Unknown axis has no header list, so it counts as one pass with a null header,
            // which makes a layout without columns give one key per checked row.
            int rowCount = rowCheckViewModels != null ? rowCheckViewModels.Count : 1;
            int colCount = colCheckViewModels != null ? colCheckViewModels.Count : 1;

            for (int rowIndex = 0; rowIndex < rowCount; ++rowIndex)
            {
                CheckViewModel rowCheckViewModel = rowCheckViewModels != null ? rowCheckViewModels[rowIndex] : null;
                if (rowCheckViewModel != null && !rowCheckViewModel.IsChecked)
                {
                    continue;
                }
                for (int colIndex = 0; colIndex < colCount; ++colIndex)
                {
                    CheckViewModel colCheckViewModel = colCheckViewModels != null ? colCheckViewModels[colIndex] : null;
                    if (colCheckViewModel != null && !colCheckViewModel.IsChecked)
                    {
                        continue;
                    }
                    // Wells are filtered first. Reagents are then narrowed to those wells, and the
                    // remaining lists describe this cell's times, gates, doses, series and well
                    // positions for the chart query.
                    CellChartKey key = new CellChartKey();
                    key.CheckViewModelRow = rowCheckViewModel;
                    key.CheckViewModelColumn = colCheckViewModel;
                    key.WellInfos = this.GetWellInfosForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable, allReagentInfos, allWellInfos);
                    key.WellIDs = key.WellInfos.Count > 0 ? key.WellInfos.Select(well => well.ID).ToList() : new List<int>();
                    key.ReagentInfos = this.GetReagentInfosForKey(allReagentInfos, key.WellInfos);
                    // Reagents without a well group are skipped, so WellGroupIDs can be shorter
                    // than ReagentInfos.
                    key.WellGroupIDs = key.ReagentInfos.Count > 0 ? key.ReagentInfos.Where(reagent => reagent.WellGroupID != null).Select(reagent => reagent.WellGroupID.Value).ToList() : new List<int>();
                    key.TimePoints = this.GetTimePointsForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.GateNames = this.GetGatesForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.GateCaptions = this.GetGateCaptionsForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.Doses = this.GetDoseForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.Series = this.GetSeriesForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.WellRows = this.GetWellRowForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.WellCols = this.GetWellColForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    key.Wells = this.GetWellsForEachKey(rowCheckViewModel, colCheckViewModel, this.SelectedChartTable);
                    keys.Add(key);
                }
            }
            return keys;
        }

        public List<WellInfo> GetWellInfosForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table, List<ReagentInfo> reagentInfos, List<WellInfo> wellInfos)
        {
            // Each element becomes a pair of a predicate and its argument, and a well is kept only
            // if every pair accepts it. Row and column predicates test a single header value, and
            // data-element predicates test all checked Data entries.
            List<Tuple<Func<WellInfo, object, bool>, object>> checkFuncList = new List<Tuple<Func<WellInfo, object, bool>, object>>();

            var dicTable = new Dictionary<EChartTableElement, Func<CheckViewModel, List<ReagentInfo>, Tuple<Func<WellInfo, object, bool>, object>>>();
            dicTable.Add(EChartTableElement.Dose, GetWellInfosForEachKeyTableDose);
            dicTable.Add(EChartTableElement.Series, GetWellInfosForEachKeyTableSeries);
            dicTable.Add(EChartTableElement.Compound, GetWellInfosForEachKeyTableReagents);
            dicTable.Add(EChartTableElement.WellCol, GetWellInfosForEachKeyTableWellCol);
            dicTable.Add(EChartTableElement.WellRow, GetWellInfosForEachKeyTableWellRow);
            dicTable.Add(EChartTableElement.Wells, GetWellInfosForEachKeyTableWells);

            var dicData = new Dictionary<EChartTableElement, Func<List<ReagentInfo>, Tuple<Func<WellInfo, object, bool>, object>>>();
            dicData.Add(EChartTableElement.Dose, GetWellInfosForKeyDataDose);
            dicData.Add(EChartTableElement.Series, GetWellInfosForKeyDataSeries);
            dicData.Add(EChartTableElement.Compound, GetWellInfosForKeyDataReagents);
            dicData.Add(EChartTableElement.WellCol, GetWellInfosForKeyDataWellCol);
            dicData.Add(EChartTableElement.WellRow, GetWellInfosForKeyDataWellRow);
            dicData.Add(EChartTableElement.Wells, GetWellInfosForKeyDataWells);

            Dictionary<EChartTableElement, Tuple<Func<WellInfo, object, bool>, object>> dicResult = new Dictionary<EChartTableElement, Tuple<Func<WellInfo, object, bool>, object>>();

            // RowElement is paired with rowVM only when not swapped. When swapped,
            // GetCellChartKeys took rowVM from ColElement, so the header is passed crosswise to
            // keep it matched with its element.
            if (dicTable.ContainsKey(table.RowElement))
            {
                dicResult.Add(table.RowElement, dicTable[table.RowElement].Invoke(!this.IsRowColChanged ? rowVM : colVM, reagentInfos));
            }
            if (dicTable.ContainsKey(table.ColElement))
            {
                dicResult.Add(table.ColElement, dicTable[table.ColElement].Invoke(!this.IsRowColChanged ? colVM : rowVM, reagentInfos));
            }
            // Keys are elements, so a layout that repeats an element across row, column and data
            // slots makes Dictionary.Add throw. Time, Gate, Unknown and, on the data side, any
            // unmapped element add no predicate.
            if (dicData.ContainsKey(table.DataElement1))
            {
                dicResult.Add(table.DataElement1, dicData[table.DataElement1].Invoke(reagentInfos));
            }
            if (dicData.ContainsKey(table.DataElement2))
            {
                dicResult.Add(table.DataElement2, dicData[table.DataElement2].Invoke(reagentInfos));
            }

            checkFuncList = dicResult.Values.ToList();
            // With no predicates at all, All over an empty list is true and every well passes.
            return wellInfos.Where(well => checkFuncList.All(item => item.Item1(well, item.Item2))).ToList();
        }

        public List<ReagentInfo> GetReagentInfosForKey(List<ReagentInfo> reagentInfos, List<WellInfo> wellInfos)
        {
            // Keeps reagent rows whose WellID appears in the given wells, which ties a key's
            // reagents to its filtered wells.
            var wellIDs = wellInfos.Select(item => item.ID);
            return reagentInfos.Where(item => wellIDs.Contains(item.WellID)).ToList();
        }

        /// <summary>
        /// RowまたColのTableがDose要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableDose(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            // The header value is unboxed as decimal, and the predicate accepts wells that have a
            // reagent row at exactly that dose; the WellID sequence is deferred and evaluated when
            // the predicate runs.
            var doses = reagentInfos.Where(item => item.DoseAmount == (decimal)vm.Value).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, doses);
        }

        /// <summary>
        /// RowまたColのTableがSeries要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableSeries(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            var series = reagentInfos.Where(item => item.WellSeries == (int)vm.Value).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, series);
        }

        /// <summary>
        /// RowまたColのTableがReagent要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableReagents(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            var reagents = reagentInfos.Where(item => item.ReagentName == ((string)vm.Value)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, reagents);
        }

        /// <summary>
        /// RowまたColのTableがWellCol要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableWellCol(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            // Well position headers compare the WellInfo directly, with no reagent lookup, so
            // wells without reagent rows can still match. The value must be a boxed int.
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return item.Column == (int)param;
            }, vm.Value);
        }

        /// <summary>
        /// RowまたColのTableがWellRow要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableWellRow(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return item.Row == (int)param;
            }, vm.Value);
        }

        /// <summary>
        /// RowまたColのTableがWells要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <param name="vm">Row/Col のCellElement</param>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForEachKeyTableWells(CheckViewModel vm, List<ReagentInfo> reagentInfos)
        {
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return item.ID == (int)param;
            }, vm.Value);
        }

        /// <summary>
        /// DataがDose要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataDose(List<ReagentInfo> reagentInfos)
        {
            // Wells pass if any of their reagent rows has one of the checked doses. With nothing
            // checked, the set is empty and every well fails, which CheckAnyDataCheckViewModels
            // guards against.
            var dosees = DataDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value);
            var doses = reagentInfos.Where(item => dosees.Contains(item.DoseAmount.Value)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, doses);
        }

        /// <summary>
        /// DataがSeries要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataSeries(List<ReagentInfo> reagentInfos)
        {
            var series = DataSeries.Where(item => item.IsChecked).Select(item => (int)item.Value);
            var seriesList = reagentInfos.Where(item => series.Contains(item.WellSeries.Value)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, seriesList);
        }

        /// <summary>
        /// DataがReagent要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataReagents(List<ReagentInfo> reagentInfos)
        {
            var reagents = DataReagents.Where(item => item.IsChecked).Select(item => (string)item.Value);
            var reagentList = reagentInfos.Where(item => reagents.Contains(item.ReagentName)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, reagentList);
        }

        /// <summary>
        /// DataがWellRow要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataWellRow(List<ReagentInfo> reagentInfos)
        {
            // Position filters test the well's own Row, Column or ID against the checked values
            // and ignore the reagent list.
            var rows = DataWellRows.Where(item => item.IsChecked).Select(item => (int)item.Value);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.Row);
            }, rows);
        }

        /// <summary>
        /// DataがWellCol要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataWellCol(List<ReagentInfo> reagentInfos)
        {
            var cols = DataWellColumns.Where(item => item.IsChecked).Select(item => (int)item.Value);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.Column);
            }, cols);
        }

        /// <summary>
        /// DataがWells要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForKeyDataWells(List<ReagentInfo> reagentInfos)
        {
            var wells = DataWells.Where(item => item.IsChecked).Select(item => (int)item.Value);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, wells);
        }

        public List<int> GetTimePointsForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがTime要素がある場合
            if (table.ColElement == EChartTableElement.Time || table.RowElement == EChartTableElement.Time)
            {
                // A Time axis gives the header's single time. The swap test finds whether the time
                // header is in rowVM or colVM.
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Time) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Time))
                {
                    return new List<int>() { (int)rowVM.Value };
                }
                else
                {
                    return new List<int>() { (int)colVM.Value };
                }

            }
            else if (table.DataElement1 == EChartTableElement.Time || table.DataElement2 == EChartTableElement.Time || IsDataTimeVisible)
            {
                // Checked Data times are used when Time is a data element or the time filter is
                // visible; if none is checked, control falls through to the defaults below.
                if (DataTimes.Any(item => item.IsChecked))
                {
                    return DataTimes.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
                }
            }

            // The fallback is the main window cursor's time point. For chart type 21, checked
            // times are used instead when any is checked.
            if (ChartType == 21)
            {
                if (IsCurrentTime)
                {
                    return new List<int>() { WindowItemProvider.MainWindowCursor.T };
                }
                else
                {
                    return DataTimes.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
                }
            }
            else
            {
                return new List<int>() { WindowItemProvider.MainWindowCursor.T };
            }
        }

        public List<string> GetGatesForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがGate要素がある場合
            if (table.ColElement == EChartTableElement.Gate || table.RowElement == EChartTableElement.Gate)
            {
                // A Gate axis gives the header's gate name; otherwise checked Data gates are used
                // when Gate is a data element.
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Gate) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Gate))
                {
                    return new List<string>() { (string)rowVM.Value };
                }
                else
                {
                    return new List<string>() { (string)colVM.Value };
                }
            }
            else if (table.DataElement1 == EChartTableElement.Gate || table.DataElement2 == EChartTableElement.Gate)
            {
                if (DataGates.Any(item => item.IsChecked))
                {
                    return DataGates.Where(time => time.IsChecked).Select(gate => (string)gate.Value).ToList();
                }
            }
            // A list holding one null stands for no gate restriction, so downstream code still
            // sees one gate entry.
            return new List<string>() { null };
        }

        public List<string> GetGateCaptionsForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがGate要素がある場合
            if (table.ColElement == EChartTableElement.Gate || table.RowElement == EChartTableElement.Gate)
            {
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Gate) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Gate))
                {
                    return new List<string>() { rowVM.Caption };
                }
                else
                {
                    return new List<string>() { colVM.Caption };
                }
            }
            else if (table.DataElement1 == EChartTableElement.Gate || table.DataElement2 == EChartTableElement.Gate)
            {
                if (DataGates.Any(item => item.IsChecked))
                {
                    return DataGates.Where(time => time.IsChecked).Select(gate => gate.Caption).ToList();
                }
            }
            // The caption counterpart of the null gate is the label "All", so the list lengths
            // match those from GetGatesForEachKey.
            return new List<string>() { "All" };
        }

        public List<decimal> GetDoseForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがDose要素がある場合
            if (table.ColElement == EChartTableElement.Dose || table.RowElement == EChartTableElement.Dose)
            {
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Dose) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Dose))
                {
                    return new List<decimal>() { (decimal)rowVM.Value };
                }
                else
                {
                    return new List<decimal>() { (decimal)colVM.Value };
                }
            }
            else if (table.DataElement1 == EChartTableElement.Dose || table.DataElement2 == EChartTableElement.Dose)
            {
                if (DataDoeses.Any(item => item.IsChecked))
                {
                    return DataDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value).ToList();
                }
            }


            // Chart type 22 still gets the checked Data doses when Dose is not an axis or data
            // element; other types get an empty list, meaning no dose restriction.
            if (ChartType == 22)
            {
                return DataDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value).ToList();
            }
            else
            {
                return new List<decimal>();
            }


        }

        public List<int> GetSeriesForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがSeries要素がある場合
            if (table.ColElement == EChartTableElement.Series || table.RowElement == EChartTableElement.Series)
            {
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Series) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Series))
                {
                    return new List<int>() { (int)rowVM.Value };
                }
                else
                {
                    return new List<int>() { (int)colVM.Value };
                }
            }
            else if (table.ColElement == EChartTableElement.Compound || table.RowElement == EChartTableElement.Compound)
            {
                // A Compound axis reports every Data series value, checked or not, so the key
                // lists all series and leaves the reagent split to the well predicates.
                return this.DataSeries.Select(item => (int)item.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Series || table.DataElement2 == EChartTableElement.Series)
            {
                if (DataSeries.Any(item => item.IsChecked))
                {
                    return DataSeries.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellRowForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがWellRow要素がある場合
            if (table.ColElement == EChartTableElement.WellRow || table.RowElement == EChartTableElement.WellRow)
            {
                // The same axis-then-data-then-empty order applies to well rows, columns and
                // wells. An empty list means no restriction from that element.
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.WellRow) || (this.IsRowColChanged && table.ColElement == EChartTableElement.WellRow))
                {
                    return new List<int>() { (int)rowVM.Value };
                }
                else
                {
                    return new List<int>() { (int)colVM.Value };
                }
            }
            else if ((table.DataElement1 == EChartTableElement.WellRow || table.DataElement2 == EChartTableElement.WellRow))
            {
                if (DataWellRows.Any(item => item.IsChecked))
                {
                    return DataWellRows.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellColForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがWellColumn要素がある場合
            if (table.ColElement == EChartTableElement.WellCol || table.RowElement == EChartTableElement.WellCol)
            {
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.WellCol) || (this.IsRowColChanged && table.ColElement == EChartTableElement.WellCol))
                {
                    return new List<int>() { (int)rowVM.Value };
                }
                else
                {
                    return new List<int>() { (int)colVM.Value };
                }
            }
            else if (table.DataElement1 == EChartTableElement.WellCol || table.DataElement2 == EChartTableElement.WellCol)
            {
                if (DataWellColumns.Any(item => item.IsChecked))
                {
                    return DataWellColumns.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellsForEachKey(CheckViewModel rowVM, CheckViewModel colVM, ChartTable table)
        {
            //RowまたColのTableがWell要素がある場合
            if (table.ColElement == EChartTableElement.Wells || table.RowElement == EChartTableElement.Wells)
            {
                if ((!this.IsRowColChanged && table.RowElement == EChartTableElement.Wells) || (this.IsRowColChanged && table.ColElement == EChartTableElement.Wells))
                {
                    return new List<int>() { (int)rowVM.Value };
                }
                else
                {
                    return new List<int>() { (int)colVM.Value };
                }
            }
            else if (table.DataElement1 == EChartTableElement.Wells || table.DataElement2 == EChartTableElement.Wells)
            {
                if (DataWells.Any(item => item.IsChecked))
                {
                    return DataWells.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        /// <summary>
        /// Show All Wellに着目するチャート為の界隈情報を返すMethod
        /// </summary>
        public CellChartKey GetCommonKey()
        {
            // Builds one key for the Show All Well chart, spanning every checked header on both
            // axes instead of one cell, with the same data-element filters as the per-cell keys.
            List<WellInfo> allWellInfos = this.analysisedWellInfos;
            List<ReagentInfo> allReagentInfos = this.analysisedReagentInfos;
            CellChartKey key = new CellChartKey();
            key.WellInfos = this.GetWellInfosForCommonKey(this.SelectedChartTable, allReagentInfos, allWellInfos);
            key.WellIDs = key.WellInfos.Count > 0 ? key.WellInfos.Select(well => well.ID).ToList() : new List<int>();
            key.ReagentInfos = this.GetReagentInfosForKey(allReagentInfos, key.WellInfos);
            key.WellGroupIDs = key.ReagentInfos.Count > 0 ? key.ReagentInfos.Where(reagent => reagent.WellGroupID != null).Select(reagent => reagent.WellGroupID.Value).ToList() : new List<int>();
            key.TimePoints = this.GetTimePointsForCommonkey(this.SelectedChartTable);
            key.GateNames = this.GetGateForCommonkey(this.SelectedChartTable);
            key.GateCaptions = this.GetGateCaptionForCommonkey(this.SelectedChartTable);
            key.Doses = this.GetDoseForCommonKey(this.SelectedChartTable);
            key.Series = this.GetSeriesForCommonKey(this.SelectedChartTable);
            key.WellRows = this.GetWellRowForCommonKey(this.SelectedChartTable);
            key.WellCols = this.GetWellColForCommonKey(this.SelectedChartTable);
            key.Wells = this.GetWellsForCommonKey(this.SelectedChartTable);

            return key;
        }

        public List<WellInfo> GetWellInfosForCommonKey(ChartTable table, List<ReagentInfo> reagentInfos, List<WellInfo> wellInfos)
        {
            // Like GetWellInfosForEachKey, but axis predicates accept any checked Table header.
            // Compound has no entry here, so a reagent axis or data element adds no well filter to
            // the common key.
            List<Tuple<Func<WellInfo, object, bool>, object>> checkFuncList = new List<Tuple<Func<WellInfo, object, bool>, object>>();

            var dicTable = new Dictionary<EChartTableElement, Func<List<ReagentInfo>, Tuple<Func<WellInfo, object, bool>, object>>>();
            dicTable.Add(EChartTableElement.Dose, GetWellInfosForCommonTableDose);
            dicTable.Add(EChartTableElement.Series, GetWellInfosForCommonTableSeries);
            dicTable.Add(EChartTableElement.WellCol, GetWellInfosForCommonTableWellCol);
            dicTable.Add(EChartTableElement.WellRow, GetWellInfosForCommonTableWellRow);
            dicTable.Add(EChartTableElement.Wells, GetWellInfosForCommonTableWells);

            var dicData = new Dictionary<EChartTableElement, Func<List<ReagentInfo>, Tuple<Func<WellInfo, object, bool>, object>>>();
            dicData.Add(EChartTableElement.Dose, GetWellInfosForKeyDataDose);
            dicData.Add(EChartTableElement.Series, GetWellInfosForKeyDataSeries);
            dicData.Add(EChartTableElement.WellCol, GetWellInfosForKeyDataWellCol);
            dicData.Add(EChartTableElement.WellRow, GetWellInfosForKeyDataWellRow);
            dicData.Add(EChartTableElement.Wells, GetWellInfosForKeyDataWells);

            Dictionary<EChartTableElement, Tuple<Func<WellInfo, object, bool>, object>> dicResult = new Dictionary<EChartTableElement, Tuple<Func<WellInfo, object, bool>, object>>();

            if (dicTable.ContainsKey(table.RowElement))
            {
                dicResult.Add(table.RowElement, dicTable[table.RowElement].Invoke(reagentInfos));
            }
            if (dicTable.ContainsKey(table.ColElement))
            {
                dicResult.Add(table.ColElement, dicTable[table.ColElement].Invoke(reagentInfos));
            }
            if (dicData.ContainsKey(table.DataElement1))
            {
                dicResult.Add(table.DataElement1, dicData[table.DataElement1].Invoke(reagentInfos));
            }
            if (dicData.ContainsKey(table.DataElement2))
            {
                dicResult.Add(table.DataElement2, dicData[table.DataElement2].Invoke(reagentInfos));
            }

            checkFuncList = dicResult.Values.ToList();
            return wellInfos.Where(well => checkFuncList.All(item => item.Item1(well, item.Item2))).ToList();
        }

        /// <summary>
        /// RowまたColのTableがDose要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForCommonTableDose(List<ReagentInfo> reagentInfos)
        {
            // Wells pass if a reagent row has any checked dose header; with no dose header
            // checked, no well passes.
            List<decimal> doseDataList = this.TableDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value).ToList();
            var doses = reagentInfos.Where(item => doseDataList.Contains(item.DoseAmount.Value)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, doses);
        }

        /// <summary>
        /// RowまたColのTableがSeries要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForCommonTableSeries(List<ReagentInfo> reagentInfos)
        {
            List<int> seriesDataList = this.TableSeries.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
            var series = reagentInfos.Where(item => seriesDataList.Contains(item.WellSeries.Value)).Select(item => item.WellID);
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, series);
        }

        /// <summary>
        /// RowまたColのTableがWellCol要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForCommonTableWellCol(List<ReagentInfo> reagentInfos)
        {
            // Position axes compare the well's own Column, Row or ID with the checked headers,
            // without consulting reagents.
            List<int> wellColumsDataList = this.TableWellColumns.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.Column);
            }, wellColumsDataList);
        }

        /// <summary>
        /// RowまたColのTableがWellRow要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForCommonTableWellRow(List<ReagentInfo> reagentInfos)
        {
            List<int> wellRowsDataList = this.TableWellRows.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.Row);
            }, wellRowsDataList);
        }

        /// <summary>
        /// RowまたColのTableがWells要素の場合、着目界隈のセットを作成
        /// </summary>
        /// <returns>着目界隈ののセットEditor</returns>
        private Tuple<Func<WellInfo, object, bool>, object> GetWellInfosForCommonTableWells(List<ReagentInfo> reagentInfos)
        {
            List<int> wellsDataList = this.TableWells.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
            return new Tuple<Func<WellInfo, object, bool>, object>((item, param) =>
            {
                return (param as IEnumerable<int>).Contains(item.ID);
            }, wellsDataList);
        }

        public List<int> GetTimePointsForCommonkey(ChartTable table)
        {
            //RowまたColのTableがTime要素がある場合
            if (table.ColElement == EChartTableElement.Time || table.RowElement == EChartTableElement.Time)
            {
                // A Time axis contributes every checked time header. The data and cursor fallbacks
                // below match GetTimePointsForEachKey.
                return this.TableTimes.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Time || table.DataElement2 == EChartTableElement.Time || IsDataTimeVisible)
            {
                if (DataTimes.Any(item => item.IsChecked))
                {
                    return DataTimes.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
                }
            }
            if (ChartType == 21)
            {
                if (IsCurrentTime)
                {
                    return new List<int>() { WindowItemProvider.MainWindowCursor.T };
                }
                else
                {
                    return DataTimes.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
                }
            }
            else
            {
                return new List<int>() { WindowItemProvider.MainWindowCursor.T };
            }
        }

        public List<string> GetGateForCommonkey(ChartTable table)
        {
            //RowまたColのTableがGate要素がある場合
            if (table.ColElement == EChartTableElement.Gate || table.RowElement == EChartTableElement.Gate)
            {
                // A Gate axis contributes every checked gate header; without a gate axis or
                // checked Data gates, the single null entry again means all gates.
                return this.TableGates.Where(time => time.IsChecked).Select(time => (string)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Gate || table.DataElement2 == EChartTableElement.Gate)
            {
                if (DataGates.Any(item => item.IsChecked))
                {
                    return DataGates.Where(time => time.IsChecked).Select(time => (string)time.Value).ToList();
                }
            }
            return new List<string>() { null };
        }

        public List<string> GetGateCaptionForCommonkey(ChartTable table)
        {
            //RowまたColのTableがGate要素がある場合
            if (table.ColElement == EChartTableElement.Gate || table.RowElement == EChartTableElement.Gate)
            {
                return this.TableGates.Where(time => time.IsChecked).Select(time => time.Caption).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Gate || table.DataElement2 == EChartTableElement.Gate)
            {
                if (DataGates.Any(item => item.IsChecked))
                {
                    return DataGates.Where(time => time.IsChecked).Select(time => time.Caption).ToList();
                }
            }
            return new List<string>() { "All" };
        }

        public List<decimal> GetDoseForCommonKey(ChartTable table)
        {
            //RowまたColのTableがDose要素がある場合
            if (table.ColElement == EChartTableElement.Dose || table.RowElement == EChartTableElement.Dose)
            {
                // Dose follows the same order as GetDoseForEachKey, with the whole set of checked
                // headers taking the place of the one cell value.
                return this.TableDoeses.Where(time => time.IsChecked).Select(time => (decimal)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Dose || table.DataElement2 == EChartTableElement.Dose)
            {
                if (DataDoeses.Any(item => item.IsChecked))
                {
                    return DataDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value).ToList();
                }
            }


            if (ChartType == 22)
            {
                return DataDoeses.Where(item => item.IsChecked).Select(item => (decimal)item.Value).ToList();
            }
            else
            {
                return new List<decimal>();
            }
        }

        public List<int> GetSeriesForCommonKey(ChartTable table)
        {
            //RowまたColのTableがSeries要素がある場合
            if (table.ColElement == EChartTableElement.Series || table.RowElement == EChartTableElement.Series)
            {
                // Unlike GetSeriesForEachKey, a Compound axis has no special branch here, so it
                // reaches the data check or returns an empty list.
                return this.TableSeries.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Series || table.DataElement2 == EChartTableElement.Series)
            {
                if (DataSeries.Any(item => item.IsChecked))
                {
                    return DataSeries.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellRowForCommonKey(ChartTable table)
        {
            //RowまたColのTableがWellRow要素がある場合
            if (table.ColElement == EChartTableElement.WellRow || table.RowElement == EChartTableElement.WellRow)
            {
                // Well rows, columns and wells use the checked headers on an axis, then checked
                // Data entries, then an empty list meaning no restriction.
                return this.TableWellRows.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.WellRow || table.DataElement2 == EChartTableElement.WellRow)
            {
                if (DataWellRows.Any(item => item.IsChecked))
                {
                    return DataWellRows.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellColForCommonKey(ChartTable table)
        {
            //RowまたColのTableがWellColumn要素がある場合
            if (table.ColElement == EChartTableElement.WellCol || table.RowElement == EChartTableElement.WellCol)
            {
                return this.TableWellColumns.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.WellCol || table.DataElement2 == EChartTableElement.WellCol)
            {
                if (DataWellColumns.Any(item => item.IsChecked))
                {
                    return DataWellColumns.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }

        public List<int> GetWellsForCommonKey(ChartTable table)
        {
            //RowまたColのTableがWell要素がある場合
            if (table.ColElement == EChartTableElement.Wells || table.RowElement == EChartTableElement.Wells)
            {
                return this.TableWells.Where(time => time.IsChecked).Select(time => (int)time.Value).ToList();
            }
            else if (table.DataElement1 == EChartTableElement.Wells || table.DataElement2 == EChartTableElement.Wells)
            {
                if (DataWells.Any(item => item.IsChecked))
                {
                    return DataWells.Where(item => item.IsChecked).Select(item => (int)item.Value).ToList();
                }
            }
            return new List<int>();
        }
        #endregion
    }
}
