/*
 * Holds the shared state and bindable properties for a chart view model: the chosen table, the X
 * and Y columns, the data binding paths, the chart component view models, captions, legends,
 * heat-map brush and gate shapes. Choosing a table wipes the components, captions, legends and
 * brush, then passes the table name to the subclass's TableInfoChangedIntialize. Choosing an X or
 * Y column turns the column name into a "DataDic[...]" binding path and calls CreateChart.
 * Providers are read from AppProvider.Current on every access. Subclasses supply table and column
 * loading, data filling, axis ranges, jumps, saving and commands through the abstract members. The
 * constructor builds a lookup table that maps a (same-key flag, ColorMode) pair to the routine
 * that rebuilds chart data.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Resources;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Infragistics.Controls.Charts;
using System.Windows.Threading;
using ApplicationStateUtility;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows;
using Microsoft.Win32;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Editors;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using PFAnalysis.Model;


namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// チャートView処理基底クラス
    /// </summary>
    public abstract partial class ChartViewModelBase : Welbetor.LS.PF.ControlLibrary.ViewModelBase, ICloneable, IDisposable
    {
        /// <summary>
        /// SetIChartData_ForScatterHistgramPie再作成の処理Dictionary
        /// </summary>
		private Dictionary<Tuple<bool, ColorMode>, Action> SetIChartData_ForScatterHistogramPie_ReMakeDic;
		#region チャート基礎情報


		/// <summary>
		/// 軸幅
		/// </summary>
		double AxeWidth = 50;

        /// <summary>
        /// 軸高さ
        /// </summary>
        double AxeHeight = 50;

        /// <summary>
        /// チャート数
        /// </summary>
        private int number;

		/// <summary>
		/// チャートモード
		/// </summary>
		private EChartMode chartMode;

		/// <summary>
		/// ChartContextMenu
		/// </summary>
		private EChartContextMenuMode chartContextMenuMode;

        /// <summary>
        /// ゲート状態保持
        /// </summary>
        private bool isKeepGate = false;

        /// <summary>
        /// オートプレイ
        /// </summary>
        private bool isAutoPlay = false;

        /// <summary>
        /// 右クリメニューが開いた時の右クリック座標
        /// </summary>
        private Point contextMenuOpenPoint;

        /// <summary>
        /// チャートタイプ
        /// </summary>
        private int chartType = 1;

        /// <summary>
        /// ゲート解析方法
        /// </summary>
        private GateAnalysisType? gateAnalysisType;

        /// <summary>
        /// 現在のアノテーションクラス名
        /// </summary>
        private AnalysisProtocol analysisProtocol;

        /// <summary>
        /// データベース
        /// </summary>
        private FeatureDB featureDataBase = null;

        /// <summary>
        /// キャプション表示フラグ
        /// </summary>
        private bool isShowCaption = true;

        /// <summary>
        /// チャート領域幅
        /// </summary>
        private double chartAreaWidth;

        /// <summary>
        /// チャート領域高さ
        /// </summary>
        private double chartAreaHeight;

        /// <summary>
        /// 対象表:変更可能設定
        /// </summary>
        private bool isChangeableTableCenter = true;

        /// <summary>
        /// 対象表変更の有無
        /// </summary>
        private bool isVisibleTableCenter;

        /// <summary>
        /// X軸列表:変更　可能設定
        /// </summary>
		private bool isChangeableColumnX = true;

		/// <summary>
		/// X軸列表の有無
		/// </summary>
		private bool isVisibleColumnX;

        /// <summary>
        /// Y軸列表:変更　可能設定
        /// </summary>
		private bool isChangeableColumnY = true;

        /// <summary>
        /// Y軸列表の有無
        /// </summary>
        private bool isVisibleColumnY;

        /// <summary>
        /// X軸列表
        /// </summary>
        private List<ColumnInfo> xColumnsList = new List<ColumnInfo>();

        /// <summary>
        /// Y軸列表
        /// </summary>
        private List<ColumnInfo> yColumnsList = new List<ColumnInfo>();

        /// <summary>
        /// X軸列の機能科
        /// </summary>
        Model.FeatureSetting featureSettingX;

        /// <summary>
        /// Y軸列の機能科
        /// </summary>
		Model.FeatureSetting featureSettingY;

		/// <summary>
		/// マウスがオブジェクトグリッド上だかを判定するためのFlag
		/// </summary>
        private bool isOnMouseObjectGrid = false;
        /// <summary>
        /// Partner flag to isOnMouseObjectGrid for the pointer leaving the object grid; it starts
        /// true, and its setter only writes when IsChangeableTableCenter is true.
        /// </summary>
        private bool isOutMouseObjectGrid = true;


        /// <summary>
        /// マウスがXAxisグリッド上だかを判定するためのFlag
        /// </summary>
        private bool isOnMouseXAxisGrid = false;
        /// <summary>
        /// Backing field for IsOutMouseXAxisGrid; it starts true and only changes while
        /// IsChangeableColumnX is true.
        /// </summary>
        private bool isOutMouseXAxistGrid = true;


        /// <summary>
        /// マウスがYAxisグリッド上だかを判定するためのFlag
        /// </summary>
        private bool isOnMouseYAxisGrid = false;
        /// <summary>
        /// Backing field for IsOutMouseYAxisGrid; it starts true and only changes while
        /// IsChangeableColumnY is true.
        /// </summary>
        private bool isOutMouseYAxistGrid = true;

		/// <summary>
		/// 変更前のテーブル
		/// </summary>
		private TableInfo previousSelectedTableInfo;

		/// <summary>
		/// 選択されたテーブル
		/// </summary>
		private TableInfo selectedTableInfo;

        /// <summary>
        /// 選択されたX軸表項目
        /// </summary>
        private ColumnInfo selectedXColumnInfo;

        /// <summary>
        /// 選択されたY軸表項目
        /// </summary>
		private ColumnInfo selectedYColumnInfo;

        /// <summary>
        /// チャート集合管理毎の機能設定
        /// </summary>
		private ChartSettingViewModelBase settingBase;

        /// <summary>
        /// チャート集合管理リスト
        /// </summary>
		private List<ChartPositionColorViewModelBase> chartConponentVMTileList = new List<ChartPositionColorViewModelBase>();

        /// <summary>
        /// チャート集合管理
        /// </summary>
        private ChartPositionColorViewModelBase chartConponentVMMerge;

        /// <summary>
        /// チャート集合管理
        /// </summary>
        private ObservableCollection<ChartPositionColorViewModelBase> chartConponentVMs = new ObservableCollection<ChartPositionColorViewModelBase>();


        /// <summary>
        /// Xname
        /// </summary>
        private string xValuePath = "DataDic[NucleiMeanIntensityCH2]";

        /// <summary>
        /// Y
        /// </summary>
        private string yValuePath = "DataDic[CytoMeanIntensityCH2]";

        /// <summary>
        /// Xname
        /// </summary>
        private string xValueName = "NucleiMeanIntensityCH2";

        /// <summary>
        /// Y
        /// </summary>
        private string yValueName = "CytoMeanIntensityCH2";

        /// <summary>
        /// Xname
        /// </summary>
        private string xCaptionName = "NucleiMeanIntensityCH2";

        /// <summary>
        /// Y
        /// </summary>
        private string yCaptionName = "CytoMeanIntensityCH2";


        /// <summary>
        /// チャートキャプション管理
        /// </summary>
        private ObservableCollection<ChartLabelViewModel> captionVMs = new ObservableCollection<ChartLabelViewModel>();

        /// <summary>
        /// 凡例
        /// </summary>
        private ObservableCollection<MyLegendViewModel> myLegends = new ObservableCollection<MyLegendViewModel>();

        /// <summary>
        /// 凡例位置
        /// </summary>
        private Thickness legendsMarginRight = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Margin for legends shown at the top, zero on all four edges at start.
        /// </summary>
        private Thickness legendsMarginTop = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Margin for legends shown at the bottom, zero on all four edges at start.
        /// </summary>
        private Thickness legendsMarginBottom = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Margin for legends shown on the left, zero on all four edges at start.
        /// </summary>
        private Thickness legendsMarginLeft = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// ヒートマップ管理
        /// </summary>
        private ChartSettingViewModelBase.HeatmapBrushViewModel heatMapBrush = null;



        /// <summary>
        /// Backing field for ValidationInfo; it stays null until a validation result is assigned.
        /// </summary>
        private string validationInfo;

		/// <summary>
		/// ゲート形状
		/// </summary>
		private ObservableCollection<GateShapeViewModelBase> gateShapeViewModels = new ObservableCollection<GateShapeViewModelBase>();

		/// <summary>
		/// テーブルリスト
		/// </summary>
		private List<TableInfo> tableList = new List<TableInfo>();

		/// <summary>
		/// テーブルリスト
		/// </summary>
		public List<TableInfo> TableList
		{
			// Returns the live list, so adding to or removing from it directly raises no change
			// notification; assign a new list through the setter to refresh bindings.
			get { return tableList; }
			set
			{
				// Replacing the whole list and then raising "TableList" is what makes bound
				// selectors read the new tables.
				tableList = value;
				RaisePropertyChanged("TableList");
			}
		}

		/// <summary>
		/// X列リスト
		/// </summary>
		public List<ColumnInfo> XColumnsList
		{
			get { return xColumnsList; }
			// Only replacing the list notifies the view; changes inside the existing
			// List<ColumnInfo> go unseen by bindings.
			set { xColumnsList = value;
				RaisePropertyChanged("XColumnsList");
			}
		}


		/// <summary>
		/// Y列リスト
		/// </summary>
		public List<ColumnInfo> YColumnsList
		{
			get { return yColumnsList; }
			// Same rule as XColumnsList: assign a new list so "YColumnsList" is raised.
			set { yColumnsList = value;
				RaisePropertyChanged("YColumnsList");
			}
		}

		/// <summary>
		/// 前に選択したテーブル情報
		/// </summary>
		public TableInfo PreviousSelectedTableInfo
		{
			get { return previousSelectedTableInfo; }
			// Raises no notification; the SelectedTableInfo setter also writes this value straight
			// to the field.
			set {
				previousSelectedTableInfo = value;
			}
		}

		/// <summary>
		/// 選択したテーブル
		/// </summary>
		public TableInfo SelectedTableInfo
		{
			get { return selectedTableInfo; }
			set
			{
				// The old table is captured before the field is overwritten, so this holds the
				// table being left; choosing the same table again makes previous and current the
				// same object.
				previousSelectedTableInfo = selectedTableInfo;
				selectedTableInfo = value;
				// Both column selections are cleared through their fields, not their setters, so
				// no notification fires here; the notifications at the end of the setter report
				// all changes together.
				selectedXColumnInfo = null;
				selectedYColumnInfo = null;
				// Components, captions and legends from the old table are dropped before the new
				// table is set up; the heat-map brush goes through its property so "HeatMapBrush"
				// is raised.
				ChartConponentVMs.Clear();
				CaptionVMs.Clear();
				MyLegends.Clear();
				HeatMapBrush = null;
				// Setting null still clears everything above but skips setup, so the chart is left
				// empty.
				if (value != null)
				{
					// The subclass gets only the table's Name and is expected to reload column
					// lists and other state for it.
					TableInfoChangedIntialize(value.Name);
					// Writing the field skips the setter's IsChangeableColumnX check, so the flag
					// becomes true even when the X column is fixed.
					isOnMouseXAxisGrid = true;//新たにDataSourceを持った場合、強制初期化
					RaisePropertyChanged("IsOnMouseXAxisGrid");
					isOnMouseYAxisGrid = true;//新たにDataSourceを持った場合、強制初期化
					RaisePropertyChanged("IsOnMouseYAxisGrid");
				}
				RaisePropertyChanged("SelectedTableInfo");
				// SelectedTableInfoCaption is derived from the table, so it must be raised for the
				// caption binding to refresh.
				RaisePropertyChanged("SelectedTableInfoCaption");
				RaisePropertyChanged("SelectedTableInfo");
				// Announces the column selections that were cleared earlier through their fields.
				RaisePropertyChanged("SelectedXColumnInfo");
				RaisePropertyChanged("SelectedYColumnInfo");
			}
		}


		/// <summary>
		/// 選択したテーブルのキャプション
		/// </summary>
		public string SelectedTableInfoCaption
		{
			// With no table selected the caption is an empty string, never null.
			get { return SelectedTableInfo == null ? "" : SelectedTableInfo.Caption; }
		}


		/// <summary>
		/// 選択したX列
		/// </summary>
		public ColumnInfo SelectedXColumnInfo
		{
			get { return selectedXColumnInfo; }
			set
			{
				// A null value is still stored and raised, but it leaves the path and names
				// unchanged and does not redraw.
				selectedXColumnInfo = value;
				if (value != null)
				{
					
					// Caption, name and path are all set before CreateChart so the chart sees one
					// consistent X column.
					XCaptionName = value.Caption;
					XValueName = value.Name;
					// Builds an indexer binding path into DataDic; for example a column named
					// "Area" gives "DataDic[Area]".
					XValuePath = "DataDic[" + value.Name + "]";
					// Redraws with the new X column and whatever Y column path is already set.
					CreateChart();
				}
				RaisePropertyChanged("SelectedXColumnInfo");
			}
		}


		/// <summary>
		/// Menu text of the chart table picked in SettingBase; it is null when there are no
		/// settings or no chart table is picked. It is re-raised by the IsLegendsVisibilityBottom
		/// setter.
		/// </summary>
		public string SelectedCellChartTableStringMenu
		{
			get
			{
				if (SettingBase == null || SettingBase.SelectedChartTable == null) return null;
				return SettingBase.SelectedChartTable.MenuString;
			}
		}


		/// <summary>
		/// 選択したY列
		/// </summary>
		public ColumnInfo SelectedYColumnInfo
		{
			get { return selectedYColumnInfo; }
			set
			{
				// As with X, null is stored without changing the Y path or redrawing.
				selectedYColumnInfo = value;
				if (value != null)
				{
					YCaptionName = value.Caption;
					YValueName = value.Name;
					// For example, a Name of "Area" gives "DataDic[Area]", which is read from each
					// data item's DataDic.
					YValuePath = "DataDic[" + value.Name + "]";
					// Redraws using the new Y path and the X path that is already in place.
					CreateChart();
				}
				RaisePropertyChanged("SelectedYColumnInfo");
			}
		}

		#region Chart データバインディング名

		/// <summary>
		/// チャートのX軸表データ項目
		/// </summary>
		public string XValuePath
		{
			get { return xValuePath; }
			set
			{
				// Assigning the path directly leaves XValueName and XCaptionName unchanged; only
				// SelectedXColumnInfo sets all three together.
				xValuePath = value;
				RaisePropertyChanged("XValuePath");
			}
		}

		/// <summary>
		/// チャートのY軸表データ項目
		/// </summary>
		public string YValuePath
		{
			get { return yValuePath; }
			set
			{
				// Assigning the path directly leaves YValueName and YCaptionName unchanged;
				// SelectedYColumnInfo keeps them in step.
				yValuePath = value;
				RaisePropertyChanged("YValuePath");
			}
		}

		/// <summary>
		/// チャートのX軸表データ項目
		/// </summary>
		public string XValueName
		{
			get { return xValueName; }
			set
			{
				// Plain column name without the "DataDic[...]" wrapper that XValuePath carries.
				xValueName = value;
				RaisePropertyChanged("XValueName");
			}
		}

		/// <summary>
		/// チャートのY軸表データ項目
		/// </summary>
		public string YValueName
		{
			get { return yValueName; }
			set
			{
				// Plain column name without the "DataDic[...]" wrapper that YValuePath carries.
				yValueName = value;
				RaisePropertyChanged("YValueName");
			}
		}

		/// <summary>
		/// チャートのX軸表データ項目
		/// </summary>
		public string XCaptionName
		{
			get { return xCaptionName; }
			set
			{
				// Display text for the X axis, taken from ColumnInfo.Caption, not from the column
				// name.
				xCaptionName = value;
				RaisePropertyChanged("XCaptionName");
			}
		}

		/// <summary>
		/// チャートのY軸表データ項目
		/// </summary>
		public string YCaptionName
		{
			get { return yCaptionName; }
			set
			{
				// Display text for the Y axis, taken from ColumnInfo.Caption.
				yCaptionName = value;
				RaisePropertyChanged("YCaptionName");
			}
		}

		#endregion


		/// <summary>
		/// アカウントプロバイダ
		/// </summary>
		public AccountProvider AccountProvider
        {
            get
            {
                // Every provider property reads AppProvider.Current on each access and keeps no
                // copy, so a replaced provider is picked up at once.
                return AppProvider.Current.AccountProvider;
            }
        }

        /// <summary>
        /// 設定プロバイダ
        /// </summary>
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        /// <summary>
        /// ソフト状態プロバイダ
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        /// <summary>
        /// ロガー
        /// </summary>
        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        /// <summary>
        /// 解析プロバイダ
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get
            {
                // Analysis provider taken from the application-wide AppProvider, not stored per
                // chart.
                return AppProvider.Current.Analyzer;
            }
        }

        /// <summary>
        /// バッジ処理プロバイダ
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get
            {
                return AppProvider.Current.BatchJobProvider;
            }
        }

        /// <summary>
        /// 自動解析プロバイダ
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get
            {
                return AppProvider.Current.AutoAnalysisProvider;
            }
        }

        /// <summary>
        /// ウィンドウアイテムプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Pythonツールプロバイダ
        /// </summary>
        public PythonToolProvider PythonToolProvider
        {
            get
            {
                return AppProvider.Current.PythonToolProvider;
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// チャート数
        /// </summary>
        public int Number
		{
			// Number of charts; the setter raises "Number" with no checks on the value.
			get { return number; }
			set
			{
				number = value;
				this.RaisePropertyChanged("Number");
			}
		}

		public EChartMode ChartMode
		{
			// Current chart mode; the setter only stores the value and raises "ChartMode".
			get { return chartMode; }
			set
			{
				chartMode = value;
				this.RaisePropertyChanged("ChartMode");

			}
		}

		public EChartContextMenuMode ChartContextMenuMode
		{
			// Context menu mode; the setter stores it and raises "ChartContextMenuMode".
			get { return chartContextMenuMode; }
			set
			{
				chartContextMenuMode = value;
				this.RaisePropertyChanged("ChartContextMenuMode");
			}
		}

        /// <summary>
        /// ゲート解析ボタン状態保持
        /// </summary>
        public bool IsKeepGate
        {
            // Plain state holder; the setter raises no notification, so bindings will not see
            // changes.
            get { return isKeepGate; }
            set { isKeepGate = value; }
        }

        /// <summary>
        /// オートプレイ状態保持
        /// </summary>
        public bool IsAutoPlay
        {
            // Plain state holder with no change notification.
            get { return isAutoPlay; }
            set { isAutoPlay = value; }
        }

        /// <summary>
        /// 右クリメニューが開いた時の右クリック座標
        /// </summary>
        public Point ContextMenuOpenPoint
        {
            // Stores the right-click position when the context menu opens, so later menu commands
            // can use where the user clicked.
            get { return contextMenuOpenPoint; }
            set { contextMenuOpenPoint = value; }
        }

        /// <summary>
        /// チャートタイプ
        /// </summary>
        public int ChartType
        {
            // Starts at 1.
            get { return chartType; }
			set
			{
				chartType = value;
				this.RaisePropertyChanged("ChartType");
				// The value is passed on to settingBase, so SettingBase must be assigned before
				// ChartType is set.
				settingBase.ChartType = value;
			}
        }

		/// <summary>
		/// ゲート解析方法
		/// </summary>
		public GateAnalysisType? GateAnalysisType
		{
			get { return gateAnalysisType; }
			set
			{
				// The new value is pushed into each axis view model currently in
				// ChartConponentVMs; components added later do not get it from here.
				gateAnalysisType = value;
				this.RaisePropertyChanged("GateAnalysisType");
				foreach (var cav in ChartAxiesVMs)
				{
					cav.GateAnalysisType = value;
				}
			}
		}

		/// <summary>
		/// 現在のアノテーションクラス名
		/// </summary>
		public AnalysisProtocol AnalysisProtocol
		{
			get { return analysisProtocol; }
			set
			{
				// Stored without a change notification.
				analysisProtocol = value;
			}
		}

		/// <summary>
		/// データベース
		/// </summary>
		public FeatureDB FeatureDataBase
		{
			get { return featureDataBase; }
			// Database handle set by the owner; stored without a change notification.
			set { featureDataBase = value; }
		}

		/// <summary>
		/// キャプション表示フラグ
		/// </summary>
		public bool IsShowCaption
		{
			get
			{
				return isShowCaption;
			}
			set
			{
				// Raises "IsShowCaption" so caption visibility bindings update.
				isShowCaption = value;
				RaisePropertyChanged("IsShowCaption");
			}
		}

		/// <summary>
		/// 対象表:変更可能設定
		/// </summary>
		public bool IsChangeableTableCenter { get => isChangeableTableCenter; set { isChangeableTableCenter = value; RaisePropertyChanged("IsChangeableTableCenter"); } }

        /// <summary>
        /// X軸列表:変更可能設定
        /// </summary>
        public bool IsChangeableColumnX { get => isChangeableColumnX; set { isChangeableColumnX = value; RaisePropertyChanged("IsChangeableColumnX"); } }

        /// <summary>
        /// Y軸列表:変更可能設定
        /// </summary>
        public bool IsChangeableColumnY { get => isChangeableColumnY; set { isChangeableColumnY = value; RaisePropertyChanged("IsChangeableColumnY"); } }


        /// <summary>
        /// チャート領域幅
        /// </summary>
        public double ChartAreaWidth
		{
			get
			{
				return chartAreaWidth;
			}
			set
			{
				// Chart area width; the setter stores it and raises "ChartAreaWidth".
				chartAreaWidth = value;
				RaisePropertyChanged("ChartAreaWidth");
			}
		}

        /// <summary>
        /// チャート領域高さ
        /// </summary>
        public double ChartAreaHeight
		{
			get
			{
				return chartAreaHeight;
			}
			set
			{
				// Chart area height; the setter stores it and raises "ChartAreaHeight".
				chartAreaHeight = value;
				RaisePropertyChanged("ChartAreaHeight");
			}
		}

		/// <summary>
		/// 対象表変更の有無
		/// </summary>
		public bool IsVisibleTableCenter
		{
			get
			{
				return this.isVisibleTableCenter;
			}
			set
			{
				// Raises "IsVisibleTableCenter" for the table picker's visibility binding.
				this.isVisibleTableCenter = value;
				RaisePropertyChanged("IsVisibleTableCenter");
			}
		}

		/// <summary>
		/// X軸列の有無
		/// </summary>
		public bool IsVisibleColumnX
		{
			get
			{
				return this.isVisibleColumnX;
			}
			set
			{
				// Raises "IsVisibleColumnX" for the X column picker's visibility binding.
				this.isVisibleColumnX = value;
				RaisePropertyChanged("IsVisibleColumnX");
			}
		}

		/// <summary>
		/// Y軸列の有無
		/// </summary>
		public bool IsVisibleColumnY
		{
			get
			{
				return this.isVisibleColumnY;
			}
			set
			{
				this.isVisibleColumnY = value;
				RaisePropertyChanged("IsVisibleColumnY");
			}
		}

		/// <summary>
		/// X軸列の機能科
		/// </summary>
		public Model.FeatureSetting FeatureSettingX
		{
			get
			{
				return featureSettingX;
			}
			set
			{
				// Feature settings for the X column; the setter raises "FeatureSettingX" with no
				// checks.
				featureSettingX = value;
				RaisePropertyChanged("FeatureSettingX");
			}
		}

		/// <summary>
		/// Y軸列の機能科
		/// </summary>
		public Model.FeatureSetting FeatureSettingY
		{
			get
			{
				return featureSettingY;
			}
			set
			{
				featureSettingY = value;
				RaisePropertyChanged("FeatureSettingY");
			}
		}

		/// <summary>
		/// マウスがオブジェクトグリッド上だかを判定するためのFlag
		/// </summary>
		public bool IsOnMouseObjectGrid
		{
			get { return isOnMouseObjectGrid; }
			set
			{
				// When the table cannot be changed, the assignment is dropped and nothing is
				// raised, so the hover state stays frozen.
				if (IsChangeableTableCenter)//ボタン制御可能
				{
					isOnMouseObjectGrid = value;
					RaisePropertyChanged("IsOnMouseObjectGrid");
				}
			}
		}

        /// <summary>
        /// マウスがオブジェクトグリッド上だかを判定するためのFlag
        /// </summary>
        public bool IsOutMouseObjectGrid
        {
            get { return isOutMouseObjectGrid; }
            set
            {
                if (IsChangeableTableCenter)//ボタン制御可能
                {
                    // Same gate as IsOnMouseObjectGrid: the write and the notification only happen
                    // while IsChangeableTableCenter is true.
                    isOutMouseObjectGrid = value;
                    RaisePropertyChanged("IsOutMouseObjectGrid");
                }
            }
        }

        /// <summary>
        /// マウスがXAxisグリッド上だかを判定するためのFlag
        /// </summary>
        public bool IsOnMouseXAxisGrid {
			get { return isOnMouseXAxisGrid; }
			set {
				// Unlike the object-grid flag, a notification is raised on every path, including
				// when the value is forced.
				if (IsChangeableColumnX)//ボタン制御可能
				{
					isOnMouseXAxisGrid = value;
					// With no X column chosen, the flag is kept true whatever is assigned; for
					// example, assigning false before any column is picked still leaves it true.
					if (selectedXColumnInfo == null)//初期化
					{
						isOnMouseXAxisGrid = true;
					}
				}
				else//ボタン制御不可　常時オブジェクトを表示
				{
					// When the X column cannot be changed, the flag is always false, whatever
					// value is assigned.
					isOnMouseXAxisGrid = false;
				}
				RaisePropertyChanged("IsOnMouseXAxisGrid"); }
		}

        /// <summary>
        /// マウスがXAxisグリッド上だかを判定するためのFlag
        /// </summary>
        public bool IsOutMouseXAxisGrid
        {
            get { return isOutMouseXAxistGrid; }
            set
            {
                // Only written and raised while IsChangeableColumnX is true; otherwise the
                // assignment is dropped.
                if (IsChangeableColumnX)//ボタン制御可能
                {
                    isOutMouseXAxistGrid = value;
                    RaisePropertyChanged("IsOutMouseXAxisGrid");
                }
            }
        }

		/// <summary>
		/// マウスがYAxisグリッド上だかを判定するためのFlag
		/// </summary>
		public bool IsOnMouseYAxisGrid {
			get { return isOnMouseYAxisGrid; }
			set
			{
				// Same rules as IsOnMouseXAxisGrid for Y: forced true while no Y column is chosen,
				// forced false when the Y column cannot be changed.
				if (IsChangeableColumnY)//ボタン制御可能
				{
                    isOnMouseYAxisGrid = value;
                    if (selectedYColumnInfo == null)
                    {
                        isOnMouseYAxisGrid = true;
                    }
				}
				else//ボタン制御不可　常時オブジェクトを表示
				{
					isOnMouseYAxisGrid = false;
				}
				RaisePropertyChanged("IsOnMouseYAxisGrid");
			}
		}

        /// <summary>
        /// マウスがYAxisグリッド上だかを判定するためのFlag
        /// </summary>
        public bool IsOutMouseYAxisGrid
        {
            get { return isOutMouseYAxistGrid; }
            set
            {
                // Only written and raised while IsChangeableColumnY is true.
                if (IsChangeableColumnY)//ボタン制御可能
                {
                    isOutMouseYAxistGrid = value;
                    RaisePropertyChanged("IsOutMouseYAxisGrid");
                }
            }
        }

        #region チャート集合管理毎の機能設定

        /// <summary>
        /// チャート集合管理毎の機能設定
        /// </summary>
        public ChartSettingViewModelBase SettingBase
		{
			get
			{
				// Settings object shared with ChartType, which writes into it; the setter raises
				// no notification.
				return this.settingBase;
			}
			set
			{
				this.settingBase = value;
			}
		}

		/// <summary>
		/// チャート集合管理
		/// </summary>
		public List<ChartPositionColorViewModelBase> ChartConponentVMALLList
		{
			get
			{
				// A new list is built on each read: first the tile components in order, then the
				// merge component if there is one. It is empty when neither exists.
				List<ChartPositionColorViewModelBase> list = new List<ChartPositionColorViewModelBase>();
				if(this.chartConponentVMTileList!=null)
				if (this.chartConponentVMTileList.Count > 0)
				{
					list.AddRange(chartConponentVMTileList);
				}
				if (chartConponentVMMerge != null)
				{
					list.Add(chartConponentVMMerge);
				}
				return list;
			}
		}
		/// <summary>
		/// Single merged component that ChartConponentVMALLList adds after the tiles; the setter
		/// raises no notification.
		/// </summary>
		public ChartPositionColorViewModelBase ChartConponentVMMerge
		{
			get
			{
				return chartConponentVMMerge;
			}
			set
			{
				chartConponentVMMerge = value;
			}
		}


		/// <summary>
		/// Tile components; the getter returns the live list, so changes made through it are seen
		/// by ChartConponentVMALLList.
		/// </summary>
		public List<ChartPositionColorViewModelBase> ChartConponentVMTileList
		{
			get
			{
				return chartConponentVMTileList;
			}
			set
			{
				chartConponentVMTileList = value;
			}
		}


		public List<Welbetor.LS.PFAnalysis.InfragisticsView.ChartAxiesViewModelBase> ChartAxiesVMs
		{
			get
			{
				// Filters ChartConponentVMs, not the tile or merge lists, down to axis view
				// models; a new list is returned each time, so adding to it does not change the
				// collection.
				List<ChartAxiesViewModelBase> list = new List<ChartAxiesViewModelBase>();
				if (this.ChartConponentVMs != null)
				if (this.ChartConponentVMs.Count > 0)
				{
					foreach(var cvmb in this.ChartConponentVMs)
						if(cvmb is ChartAxiesViewModelBase)
							{
								list.Add((ChartAxiesViewModelBase)cvmb);
						}
				}
				return list;
			}
		}

		/// <summary>
		/// チャート集合管理
		/// </summary>
		public ObservableCollection<ChartPositionColorViewModelBase> ChartConponentVMs
		{
			get
			{
				return this.chartConponentVMs;
			}
			set
			{
				// Replacing the collection raises no notification, so views bound to the old
				// instance keep showing it; clearing or changing the existing instance updates
				// bindings.
				this.chartConponentVMs = value;
			}
		}
		#endregion

		/// <summary>
		/// チャートキャプション管理
		/// </summary>
		public ObservableCollection<ChartLabelViewModel> CaptionVMs
		{
			get
			{
				return this.captionVMs;
			}
			set
			{
				// Setter swaps the collection without notification; the SelectedTableInfo setter
				// uses Clear on the existing instance instead.
				this.captionVMs = value;
			}
		}

		/// <summary>
		/// 凡例
		/// </summary>
		public ObservableCollection<MyLegendViewModel> MyLegends
		{
			get
			{
				return this.myLegends;
			}
			set
			{
				// Same as CaptionVMs: replacing the collection raises nothing, but changing its
				// contents notifies bindings.
				this.myLegends = value;
			}
		}

		/// <summary>
		/// ヒートマップ管理
		/// </summary>
		public ChartSettingViewModelBase.HeatmapBrushViewModel HeatMapBrush
		{
			get
			{
				return this.heatMapBrush;
			}
			set
			{
				// Raising "HeatMapBrush" lets the SelectedTableInfo setter's null assignment hide
				// the heat-map legend.
				this.heatMapBrush = value;
				RaisePropertyChanged("HeatMapBrush");
			}
		}

        /// <summary>
        /// 表示データ検証結果
        /// </summary>
        public string ValidationInfo
        {
            get
            {
                return validationInfo;
            }
            set
            {
                // Text from display-data validation; raised so the view can show it.
                validationInfo = value;
                RaisePropertyChanged("ValidationInfo");
            }
        }

		/// <summary>
		/// ゲート形状
		/// </summary>
		public ObservableCollection<GateShapeViewModelBase> GateShapeViewModels
		{
			get
			{
				return gateShapeViewModels;
			}
			set
			{
				// Gate shape view models; the setter replaces the collection without notification.
				gateShapeViewModels = value;
			}
		}

		/// <summary>
		/// 左　凡例の表示/非表示
		/// </summary>
		private bool isLegendsVisibilityLeft;
		/// <summary>
		/// Left, right, top and bottom legend visibility each have their own flag and raise their
		/// own property name.
		/// </summary>
		public bool IsLegendsVisibilityLeft
		{
			get
			{
				return isLegendsVisibilityLeft;
			}
			set
			{
				isLegendsVisibilityLeft = value;
				RaisePropertyChanged("IsLegendsVisibilityLeft");
			}
		}
		/// <summary>
		/// 右　凡例の表示/非表示
		/// </summary>
		private bool isLegendsVisibilityRight;
		public bool IsLegendsVisibilityRight
		{
			get
			{
				return isLegendsVisibilityRight;
			}
			set
			{
				isLegendsVisibilityRight = value;
				RaisePropertyChanged("IsLegendsVisibilityRight");
			}
		}
		/// <summary>
		/// 上　凡例の表示/非表示
		/// </summary>
		private bool isLegendsVisibilityTop;
		public bool IsLegendsVisibilityTop
		{
			get
			{
				return isLegendsVisibilityTop;
			}
			set
			{
				isLegendsVisibilityTop = value;
				RaisePropertyChanged("IsLegendsVisibilityTop");
			}
		}
		/// <summary>
		/// 下　凡例の表示/非表示
		/// </summary>
		private bool isLegendsVisibilityBottom;
		public bool IsLegendsVisibilityBottom
		{
			get
			{
				return isLegendsVisibilityBottom;
			}
			set
			{
				isLegendsVisibilityBottom = value;
				// The bottom setter also re-raises SelectedCellChartTableStringMenu, so the menu
				// text shown with the bottom legend is read again.
				RaisePropertyChanged("IsLegendsVisibilityBottom"); //凡例マウスオーバで所在チャート表示
				RaisePropertyChanged("SelectedCellChartTableStringMenu");

			}
		}

		/// <summary>
		/// 現在時刻
		/// </summary>
		private string curentTime;
		/// <summary>
		/// Time text for display; the setter raises "CurentTime" using the property's own spelling,
		/// which bindings must match.
		/// </summary>
		public string CurentTime
		{
			get
			{
				return curentTime;
			}
			set
			{
				curentTime = value;
				RaisePropertyChanged("CurentTime");
			}
		}

		/// <summary>
		/// 左　現在時刻の表示/非表示
		/// </summary>
		private bool isTimeStampVisibilityLeft;

		/// <summary>
		/// 右　現在時刻の表示/非表示
		/// </summary>
		private bool isTimeStampVisibilityRight;

		/// <summary>
		/// 上　現在時刻の表示/非表示
		/// </summary>
		private bool isTimeStampVisibilityTop;

		/// <summary>
		/// 下　現在時刻の表示/非表示
		/// </summary>
		private bool isTimeStampVisibilityBottom;

		/// <summary>
		/// チャートコメント
		/// </summary>
		private string chartComment;

		/// <summary>
		/// 左　Text表示/非表示
		/// </summary>
		private bool isTextBoxVisibilityLeft;

		/// <summary>
		/// 右　Text表示/非表示
		/// </summary>
		private bool isTextBoxVisibilityRight;

		/// <summary>
		/// 上　Text表示/非表示
		/// </summary>
		private bool isTextBoxVisibilityTop;

		/// <summary>
		/// 下　Text表示/非表示
		/// </summary>
		private bool isTextBoxVisibilityBottom;


        #region 凡例表示用
        /// <summary>
        /// エラーメッセージ表示フラグ
        /// </summary>
        private bool isErrorMessageShow;
        #endregion

        #endregion

        #region イベント
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        private string errorMessage = "";

		/// <summary>
		/// BarChartの表示非表示
		/// </summary>
		private bool isBarShow = true;

		/// <summary>
		/// View設定前処理メソッド
		/// </summary>
		private Action beforeShowingViewSetting = () => { };
		/// <summary>
		/// Subclass check on the current axis setup that reports the result as a bool.
		/// </summary>
		public abstract bool CheckAxis();
        /// <summary>
        /// 結果確認閉じるイベント発生時点の処理メソッド
        /// </summary>
        private Action<bool> closedViewSetting = (result) => { };


        /// <summary>
        /// JumpInfoItem　Windowがクリックされている場合　生成
        /// </summary>
        public event Action<List<JumpInfoItem>> JumpInfoItems_Changed = (item) => { };

        #region RelayCommand

        /// <summary>
        /// マウスポイントの表示先変更 機能 RalayCommand
        /// </summary>
        private RelayCommand changeMouseToolUnknownShotCommand;

		/// <summary>
		/// マウスポイントの表示先変更 機能 RalayCommand
		/// </summary>
		private RelayCommand changeMouseToolLinearXCommand;

		/// <summary>
		/// マウスポイントの表示先変更 機能 RalayCommand
		/// </summary>
		private RelayCommand changeMouseToolRectangleCommand;

        /// <summary>
        /// マウスポイントの表示先変更 機能 RalayCommand
        /// </summary>
        private RelayCommand changeMouseToolPolygonCommand;

		/// <summary>
		/// Kept private so subclasses cannot reach it.
		/// </summary>
		private RelayCommand changeMouseToolQuadtreeCommand;//AUTOが常時上書きする為継承をさせない

		private RelayCommand changeMouseToolQuadtreeWithHingeCommand;//AUTOが常時上書きする為継承をさせない

		/// <summary>
		/// Protected backing field that subclasses can use to build ViewSettingOpenCommand.
		/// </summary>
		protected RelayCommand viewSettingOpenCommand;

		/// <summary>
		/// 一緒にゲート表示切り替えボタン RalayCommand
		/// </summary>
		private RelayCommand<object> copyToAnotherChartCommand;

		/// <summary>
		/// 一緒にゲート表示切り替えボタン RalayCommand
		/// </summary>
		private RelayCommand<object> copyUnderMouserChartTorAnotherChartCommand1;

		/// <summary>
		/// 一緒にゲート表示切り替えボタン RalayCommand
		/// </summary>
		private RelayCommand<object> copyUnderMouserChartTorAnotherChartCommand2;

		/// <summary>
		/// 一緒にゲート表示切り替えボタン RalayCommand
		/// </summary>
		private RelayCommand<object> copyUnderMouserChartTorAnotherChartCommand3;

		/// <summary>
		/// 一緒にゲート表示切り替えボタン RalayCommand
		/// </summary>
		private RelayCommand<object> copyUnderMouserChartTorAnotherChartCommand4;

		/// <summary>
		/// チャート変更コマンド（散布図）
		/// </summary>
		protected RelayCommand<object> changeScatterCommand;

		/// <summary>
		/// チャート変更コマンド（ヒストグラム）
		/// </summary>
		protected RelayCommand<object> changeHistogramCommand;

		/// <summary>
		/// チャート変更コマンド（円グラフ）
		/// </summary>
		protected RelayCommand<object> changePieCommand;

		/// <summary>
		/// チャート変更コマンド（User）
		/// </summary>
		protected RelayCommand<object> changeDoseLineCommand;

		/// <summary>
		/// チャート変更コマンド（TimeLine）
		/// </summary>
		protected RelayCommand<object> changeTimeLineCommand;
		/// <summary>
		/// チャート変更コマンド（HeatMap）
		/// </summary>
		protected RelayCommand<object> changeHeatMapCommand;
		/// <summary>
		/// チャート変更コマンド（Barヒストグラム）
		/// </summary>
		protected RelayCommand<object> changeBarCommand;
		/// <summary>
		/// ベーチャートを使ったジャンプ
		/// </summary>
		private RelayCommand<object> jumpClipedAreaUnderMouserChartCommand;

		/// <summary>
		/// クリア
		/// </summary>
		private RelayCommand<object> clearChartRegionCommand;

		/// <summary>
		/// CSV保存
		/// </summary>
		private RelayCommand saveCSVCommand;

		/// <summary>
		/// ヒートマップ保存
		/// </summary>
		private RelayCommand saveHeatmapCommand;

		/// <summary>
		/// フィットパイントデータ保存
		/// </summary>
		private RelayCommand<String> saveFitPointDataCommand;

		/// <summary>
		/// Subclass hook for setting which axes are visible.
		/// </summary>
		public abstract void SetAxisVisible();


		/// <summary>
		/// Subclass refresh of the X and Y column lists; the bool reports the subclass's outcome.
		/// </summary>
		public abstract bool UpdateColumnList();

		/// <summary>
		/// Variant of UpdateColumnList for use when no table information is given.
		/// </summary>
		public abstract void UpdateColumnListWithoutTableInfo();

		/// <summary>
		/// Fills the chart data and returns a list of strings chosen by the subclass.
		/// </summary>
		public abstract List<string> SetIChartData();

		/// <summary>
		/// Given the chart keys and a shared key, the subclass may fill or replace both tick lists
		/// through ref, and returns a bool.
		/// </summary>
		public abstract bool CalcMinMax(List<CellChartKey> list, CellChartKey commanKey, ref List<decimal> xTickList, ref List<decimal> yTickList);

		
		/// <summary>
		/// Called by the SelectedTableInfo setter with the new table's Name, after the old
		/// components, captions and legends are cleared.
		/// </summary>
		public abstract void TableInfoChangedIntialize(string tableInfoSourceName);


		/// <summary>
		/// Subclass test of whether axes are needed for the current chart.
		/// </summary>
		public abstract bool IsUnnessesaryAxies();


		/// <summary>
		/// Turns feature records into jump items; the result can be sent out through
		/// JumpInfoItems_Changed.
		/// </summary>
		public abstract List<Welbetor.LS.PFAnalysis.Model.JumpInfoItem> MakeJumpInfoItems(List<Welbetor.LS.PFAnalysis.DBManager.IFeatureData> features);
		
		/// <summary>
		/// Handles jump items coming from the image view side.
		/// </summary>
		public abstract void JumpFromImageView(List<JumpInfoItem> items);
		
		/// <summary>
		/// ロックされているデータの中でマウスカーソル下にあるデータを表示しているChartを、別のKeyのChartに置く
		/// </summary>
		public abstract void JumpClipedAreaUnderMouserChartCommand_Exec( ChartViewModelBase vm);
		
		/// <summary>
		/// Saves the chart data as CSV; SaveHeatMapCommand_Exec does the same for heat maps.
		/// </summary>
		public abstract void SaveCSVCommand_Exec();
		
		public abstract void SaveHeatMapCommand_Exec();

		/// <summary>
		/// Each chart-switch command is exposed as ICommand so subclasses decide how it runs; the
		/// protected RelayCommand fields above can back them.
		/// </summary>
		public abstract ICommand ViewSettingOpenCommand { get; }
		public abstract ICommand ChangeScatterCommand { get; }
		public abstract ICommand ChangeHistogramCommand { get; }
		public abstract ICommand ChangePieCommand { get; }
		public abstract ICommand ChangeDoseLineCommand { get; }
		public abstract ICommand ChangeTimeLineCommand { get; }
		public abstract ICommand ChangeHeatMapCommand { get; }
		public abstract ICommand ChangeBarCommand { get; }

		/// <summary>
		/// Abstract because subclasses own the resources; this meets IDisposable.
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Abstract to meet ICloneable; each subclass decides how deep the copy goes.
		/// </summary>
		public abstract object Clone();
		#endregion
		#endregion

		#region メソッド

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChartViewModelBase()
		{
			// The lookup table is built in the base constructor, so it is ready before any
			// subclass constructor body runs.
			InitializeMethodDic();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitializeMethodDic()
		{
			// Keys are Tuple values, which compare by their items, so a freshly built Tuple such
			// as (false, ColorMode.TableRow) finds SetIChartData_ReMake_Mearge_ColorTableRow. The
			// ten entries cover five ColorMode values for both flag states. (true, Data) does
			// nothing, and the other four true cases share SetIChartData_ReMake_Tile_NotColorData.
			SetIChartData_ForScatterHistogramPie_ReMakeDic =
				new Dictionary<Tuple<bool, ColorMode>, Action>()
			{
				//{ new Tuple<chartKeyが他のchartKeyと同じか, 色分けモード>, キーの色味やChart状態を加味して、必要な箇所を再作成 }
				{ new Tuple<bool, ColorMode>(true, ColorMode.Data), () => {} },
				{ new Tuple<bool, ColorMode>(true, ColorMode.Table), SetIChartData_ReMake_Tile_NotColorData },
				{ new Tuple<bool, ColorMode>(true, ColorMode.TableRow), SetIChartData_ReMake_Tile_NotColorData },
				{ new Tuple<bool, ColorMode>(true, ColorMode.TableCol), SetIChartData_ReMake_Tile_NotColorData },
				{ new Tuple<bool, ColorMode>(true, ColorMode.Same), SetIChartData_ReMake_Tile_NotColorData },
				{ new Tuple<bool, ColorMode>(false, ColorMode.Data), SetIChartData_ReMake_Mearge_ColorData },
				{ new Tuple<bool, ColorMode>(false, ColorMode.Table), SetIChartData_ReMake_Mearge_ColorTable },
				{ new Tuple<bool, ColorMode>(false, ColorMode.TableRow), SetIChartData_ReMake_Mearge_ColorTableRow },
				{ new Tuple<bool, ColorMode>(false, ColorMode.TableCol), SetIChartData_ReMake_Mearge_ColorTableCol },
				{ new Tuple<bool, ColorMode>(false, ColorMode.Same), SetIChartData_ReMake_Mearge_ColorSame }
			};
		}


		#endregion

	}
}
