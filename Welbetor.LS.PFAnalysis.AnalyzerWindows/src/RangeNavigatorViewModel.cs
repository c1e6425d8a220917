/*
 * Provides the shared state behind an analysis range navigator: the bounds MinValue..MaxValue, a
 * range mode described by FirstValue, LastValue and StepValue, and a selection mode held as the
 * complementary SelectedValueList and UnselectedValueList. Switching SelectMode calls the abstract
 * UpdateAllMode, UpdateRangeMode or UpdateSelectMode. For All and Selection it also reloads both
 * settings from Protocol through the abstract InitRangeSetting and InitSelectSetting. The
 * Init*_Base helpers set isInitialize while they assign values, and OnChangeSetting stays silent
 * while that flag is set, so ChangeSetting only reaches listeners for changes made outside
 * initialisation.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welbetor.LS.PFAnalysis.Control;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Analysis.CellTracking;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.Extension;
using Welbetor.LS.PF.ControlLibrary.Messages;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Rangenavigatorの基本クラスです
    /// AnalysisWindowのメインポイントの設定のViewnModelです
    /// </summary>
    public abstract class RangeNavigatorViewModel : ViewModelBase
    {
        #region Provider

        // Softwareの状態を取得するためのProviderです
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        // ログ書き込み用のProviderです
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// Each access reads the provider from AppProvider.Current, so it always reflects the
        /// current application instance.
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        #endregion

        public abstract void Initialize(AnalysisProtocol protocol, System.Windows.Visibility buttonVisibility);


        public MeasurementBlock Block { get { return block; } set { block = value; RaisePropertyChanged("Block"); } }
        MeasurementBlock block;

        public AnalysisProtocol Protocol { get { return protocol; } set { protocol = value; RaisePropertyChanged("Protocol"); } }
        private AnalysisProtocol protocol;

        public ObservableCollection<RangeSettingControl.ModeType> ModeList
        {
            get { return modeList; }
            set { modeList = value; RaisePropertyChanged("ModeList"); }
        }

        /// <summary>
        /// By default all three modes are offered. Subclasses or bindings can replace the list
        /// through ModeList.
        /// </summary>
        private ObservableCollection<RangeSettingControl.ModeType> modeList
            = new ObservableCollection<RangeSettingControl.ModeType>() { RangeSettingControl.ModeType.All, RangeSettingControl.ModeType.Range, RangeSettingControl.ModeType.Selection };

        public RangeSettingControl.ModeType SelectMode
        { 
            get { return selectMode; } 
            // Every assignment, even of the same mode, runs ChangeSelectMode and may raise
            // ChangeSetting.
            set 
            { 
                selectMode = value; 
                RaisePropertyChanged("SelectMode");
                ChangeSelectMode();
            } 
        }

        private RangeSettingControl.ModeType selectMode;

        public string RangeHeader
        {
            get { return rangeHeader; }
            // Changing the header rebuilds the detail text through the subclass's
            // UpdateDetailView.
            set { rangeHeader = value; RaisePropertyChanged("RangeHeader"); UpdateDetailView(); }
        }

        private string rangeHeader = "Analysis";
        
        /// <summary>
        /// TotalCount and MaxSkip are derived from the bounds, so their notifications are raised
        /// here and in the MaxValue setter.
        /// </summary>
        public int MinValue { get { return minValue; } set { minValue = value; RaisePropertyChanged("MinValue"); RaisePropertyChanged("TotalCount"); RaisePropertyChanged("MaxSkip"); } }
        private int minValue = 1;
        public int MaxValue { get { return maxValue; } set { maxValue = value; RaisePropertyChanged("MaxValue"); RaisePropertyChanged("TotalCount"); RaisePropertyChanged("MaxSkip"); } }
        private int maxValue = 1;
        /// <summary>
        /// FirstValue, LastValue and StepValue act only on a real change. Each then recomputes the
        /// range mode, including during initialisation.
        /// </summary>
        public int FirstValue
        {
            get { return firstValue; }
            set
            {
                if (firstValue != value)
                {
                    firstValue = value;
                    RaisePropertyChanged("FirstValue");
                    UpdateRangeMode();
                }
            }
        }
        private int firstValue;
        public int LastValue
        {
            get { return lastValue; }
            set
            {
                if (lastValue != value)
                {
                    lastValue = value;
                    RaisePropertyChanged("LastValue");
                    UpdateRangeMode();
                }
            }
        }
        private int lastValue;
        public int StepValue
        {
            get { return stepValue; }
            set
            {
                if (stepValue != value)
                {
                    stepValue = value;
                    RaisePropertyChanged("StepValue");
                    RaisePropertyChanged("SkipValue");
                    UpdateRangeMode();
                }
            }
        }
        private int stepValue = 1;
        /// <summary>
        /// Expresses the step as the number of values jumped over: a step of 3 is a skip of 2, and
        /// setting a skip of 0 gives a step of 1.
        /// </summary>
        public int SkipValue { get { return StepValue - 1; } set { StepValue = value + 1; } }

        /// <summary>
        /// The largest skip leaves only the first value of the range. With bounds 1..10 the skip is
        /// 9 and the step is 10.
        /// </summary>
        public int MaxSkip { get { return MaxValue - MinValue; } }

        /// <summary>
        /// The count is inclusive: bounds 1..10 give 10.
        /// </summary>
        public int TotalCount { get { return MaxValue - MinValue + 1; } }

        public int MinimumSelectedCount { get { return minimumSelectedCount; } set { minimumSelectedCount = value; RaisePropertyChanged("MinimumSelectedCount"); } }
        private int minimumSelectedCount;

        /// <summary>
        /// 選択されている値のリスト
        /// </summary>
        public ObservableCollection<int> SelectedValueList
        {
            get { return selectedValueList; }
            set { selectedValueList = value; RaisePropertyChanged("SelectedValueList"); }
        }

        private ObservableCollection<int> selectedValueList = new ObservableCollection<int>();

        public ObservableCollection<int> UnselectedValueList
        {
            get { return unselectedValueList; }
            set { unselectedValueList = value; RaisePropertyChanged("UnselectedValueList"); }
        }

        private ObservableCollection<int> unselectedValueList = new ObservableCollection<int>();

        public Action<ObservableCollection<int>, ObservableCollection<int>, Func<int>> SetStartSelectedValue
        {
            get { return setStartSelectedValue; }
            set { setStartSelectedValue = value; RaisePropertyChanged("SetStartSelectedValue"); }
        }

        /// <summary>
        /// Seeds the lists when Selection mode is entered. The default clears the selected list and
        /// puts in the single value returned by the function, leaving the unselected list
        /// untouched.
        /// </summary>
        private Action<ObservableCollection<int>, ObservableCollection<int>, Func<int>> setStartSelectedValue = SetDefaultSelectModeValue;


        public Func<int> GetDefaultSelectedModeValue
        {
            get { return getDefaultSelectedModeValue; }
            set { getDefaultSelectedModeValue = value; RaisePropertyChanged("SetStartSelectedValue"); }
        }
        /// <summary>
        /// Supplies the seed value for Selection mode. The default is 1.
        /// </summary>
        private Func<int> getDefaultSelectedModeValue = () => 1;

        public int SelectMin
        {
            get { return selectMin; }
            // HasAnalysisRange depends on both SelectMin and SelectMax, so both setters raise it.
            set { selectMin = value;  RaisePropertyChanged("SelectMin"); RaisePropertyChanged("HasAnalysisRange"); }
        }

        private int selectMin = 1;

        public int SelectMax
        {
            get { return selectMax; }
            set { selectMax = value; RaisePropertyChanged("SelectMax"); RaisePropertyChanged("HasAnalysisRange"); }
        }

        
        private int selectMax = 1;

        public string ViewRange
        {
            get { return viewRange; }
            set { viewRange = value; RaisePropertyChanged("ViewRange"); }
        }

        private string viewRange = "-";

        public string DetailView
        {
            get { return detailView; }
            set { detailView = value; RaisePropertyChanged("DetailView"); }
        }
        private string detailView;
        
        // 比較考、未設定や未指定時の処理を書かなくてもいいので、作ったほうがきれいに書ける
        public bool HasAnalysisRange { get{ return !(selectMin == selectMax); } }

        #region エラー

        public bool IsError
        {
            get { return isError; }
            set { isError = value; RaisePropertyChanged("IsError"); }
        }
        private bool isError;

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; RaisePropertyChanged("ErrorMessage"); }
        }
        private string errorMessage;
        #endregion

        #region コマンド
        public RelayCommand<Tuple<bool, bool, PropertyViewerViewModel.TabName>> SetProtocolToViewerCommand
        {
            get { return WindowItemProvider.ViewCommands.SetProtocolToViewerCommand as RelayCommand<Tuple<bool, bool, PropertyViewerViewModel.TabName>>; }
        }

        #endregion

        #region 初期化処理

        /// <summary>
        /// While set, OnChangeSetting does nothing. The Init*_Base helpers save and restore it so
        /// nested initialisation keeps the outer state.
        /// </summary>
        protected bool isInitialize;

        /// <summary>
        /// 範囲指定モードの初期化処理
        /// </summary>
        /// <param name="range"></param>
        /// <param name="step"></param>
        internal void InitRangeSetting_Base(MinMax<int> range, int step)
        {
            var bkIsInitialize = this.isInitialize;
            this.isInitialize = true;

            // A step below 1 becomes 1, so a stored step of 0 still walks every value.
            this.StepValue = step < 1 ? 1 : step;

            // Without a stored range, the range mode covers the full bounds MinValue..MaxValue.
            if (range == null)
            {
                this.FirstValue = this.MinValue;
                this.LastValue = this.MaxValue;
            }
            else
            {
                this.FirstValue = range.Min;
                this.LastValue = range.Max;
            }

            this.isInitialize = bkIsInitialize;
        }
        internal abstract void InitRangeSetting(AnalysisProtocol protocol);


        /// <summary>
        /// 選択モードの初期化処理
        /// </summary>
        /// <param name="selectedList"></param>
        /// <param name="isComplement"></param>
        internal void InitSelectSetting_Base(IEnumerable<int> selectedList, bool isComplement = false)
        {
            var bkIsInitialize = this.isInitialize;
            this.isInitialize = true;

            // isComplement chooses which list receives the given values. The other list is then
            // rebuilt as their complement within MinValue..MaxValue.
            var source = (isComplement) ? UnselectedValueList : SelectedValueList;
            // The receiving list is cleared and refilled in place, in ascending order, so views
            // bound to that collection instance see the new contents.
            source.Clear();
            if (selectedList != null)
            {
                foreach (var item in selectedList.OrderBy(time => time))
                {
                    source.Add(item);
                }
            }
            // The complement list is assigned through its setter, which raises its property
            // change.
            var complement = RangeSettingControlViewModel.GetComplementList(source, MinValue, MaxValue);
            if (isComplement)
            {
                SelectedValueList = complement;
            }
            else
            {
                UnselectedValueList = complement;
            }
            this.isInitialize = bkIsInitialize;
        }
        internal abstract void InitSelectSetting();

        #endregion

        #region コントロールのコールバックです
        // --------------------------------------------------------------------------------
        // コントロールのコールバックです
        // --------------------------------------------------------------------------------

        protected virtual void ChangeSelectMode()
        {
            // All recomputes the mode and then reloads the stored range and selection. Range only
            // recomputes, keeping the current First, Last and Step. Selection seeds the selected
            // list before recomputing and reloading.
            if (SelectMode == RangeSettingControl.ModeType.All)
            {
                UpdateAllMode();
                InitRangeSetting(this.Protocol);
                InitSelectSetting();
            }
            else if (SelectMode == RangeSettingControl.ModeType.Range) { UpdateRangeMode(); }
            else if (SelectMode == RangeSettingControl.ModeType.Selection)
            {
                this.SetStartSelectedValue(this.SelectedValueList, this.UnselectedValueList, getDefaultSelectedModeValue);
                UpdateSelectMode();
                InitRangeSetting(this.Protocol);
                InitSelectSetting();
            }
            // Raised for every mode switch unless initialisation is in progress.
            OnChangeSetting();
        }

        private static void SetDefaultSelectModeValue(ObservableCollection<int> selectedList, ObservableCollection<int> unselectedList,Func<int> getFirstVal)
        {
            selectedList.Clear();
            selectedList.Add(getFirstVal());
        }
        #endregion

        #region 内部動作
        // ---------------------------------------------------------------------------
        // 内部動作
        // ---------------------------------------------------------------------------

        internal abstract void UpdateAllMode();

        internal abstract void UpdateRangeMode();

        internal abstract void UpdateSelectMode();

        /// <summary>
        /// 解析データを閉じます
        /// </summary>
        internal void CloseAnalysisData()
        {
            // Acts only when analysis data is loaded and the shared command allows execution.
            if (WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData && this.SetProtocolToViewerCommand.CanExecute(null))
            {
                SetProtocolToViewerCommand.Execute(new Tuple<bool, bool, PropertyViewerViewModel.TabName>(false, true, PropertyViewerViewModel.TabName.None));
            }
        }
        #endregion


        #region イベントコールバック

        /// <summary>
        /// Starts with an empty handler, so OnChangeSetting never meets a null delegate.
        /// </summary>
        public event Action<RangeNavigatorViewModel> ChangeSetting = (vm) => { };

        public void OnChangeSetting()
        {
            // Changes made while Init*_Base is running are not reported.
            if (isInitialize) { return; }
            this.ChangeSetting(this);
        }

        #endregion

        #region 画面表示

        internal abstract void UpdateDetailView();

        #endregion
    }
}
