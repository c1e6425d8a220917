/*
 * Backs an extraction tool beside a thumbnail chart. It picks objects from the histogram's data by
 * a percentage or a count, taken from the top, middle or bottom of the values sorted on the
 * selected X column, and outlines their range on the chart. It then registers the picked objects,
 * or the objects already selected on a scatter chart, as targets through delegates the view
 * supplies. The view must set ThumbnailChartViewModel and the delegates before the commands run,
 * and call Initialize so the target list is filled. The static condition table is shared by every
 * instance and drives both the preview and the saving and restoring of extraction parameters.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Views.InfragisticsView.Chart;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;
using System.Windows;
using System.Windows.Input;
using PROP = Welbetor.LS.ICM.LocalizeResource.Properties.Resources;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    /// <summary>
    /// ExtractionToolViewModel クラス
    /// </summary>
    /// <remarks>
    /// 試料選択情報の生成やサムネイルチャートへの反映を行います。<br/>
    /// 今後は試料選択アクティビティのViewModelと統合されるのが好ましいと考えます。
    /// </remarks>
    public class ExtractionToolViewModel : ViewModelBase
    {
        /// <summary>
        /// サンプル抽出条件
        /// </summary>
        private static ExtractionToolCondition[] extractionToolConditions;

        /// <summary>
        /// ヒストグラムColumn情報リスト
        /// </summary>
        private ThumbnailChartViewModel thumbnailChartViewModel;

        /// <summary>
        /// 試料リスト
        /// </summary>
        private ObservableCollection<Tuple<string, string>> targetObjectList = new ObservableCollection<Tuple<string, string>>();

        /// <summary>
        /// 試料IDリスト
        /// </summary>
        private Tuple<string, string> selectedTargetObject;

        /// <summary>
        /// ターゲットオブジェクトのZ座標
        /// </summary>
        private decimal zOffset = 0.0m;

        /// <summary>
        /// 試料抽出条件
        /// </summary>
        private ExtractionToolCondition selectedExtractionToolCondition = extractionToolConditions[0];

        /// <summary>
        /// Visibility
        /// </summary>
        private System.Windows.Visibility visibleControl;
        /// <summary>
        /// Starts as Visible, the zero value of Visibility, while the scatter panel starts
        /// Collapsed; UpdateControlTypeFromChart later sets both from the chart mode.
        /// </summary>
        private System.Windows.Visibility visibleHistogramControl;
        private System.Windows.Visibility visibleScatterControl = Visibility.Collapsed;

        /// <summary>
        /// 抽出条件パラメータ
        /// </summary>
        private decimal extractionToolParameter = 10.0m;

        /// <summary>
        /// Set by the view; PreviewExtractObject calls it with the lowest and highest X value of
        /// the extracted objects so the chart can outline that range.
        /// </summary>
        private Action<double, double> showRectInChartAction;
        
        /// <summary>
        /// Set by the view; PreviewExtractObject calls it once per compared item while sorting and
        /// again for the min and max lookups, so it must return a key present in every object's
        /// DataDic.
        /// </summary>
        private Func<string> getSelectedXColumnNameFunc;

        /// <summary>
        /// Set by the view; AddExtractObject_Main calls it once per selected object with the center
        /// column keys, ZOffset and note text, and a non-null Item2 in its result is collected for
        /// the warning message.
        /// </summary>
        private AddTargetDelegate addTargetAction;

        /// <summary>
        /// Set by the view; it receives the owner window, text, caption, buttons, icon and default
        /// result, and every user prompt in this class goes through it.
        /// </summary>
        private Func<Window, string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult, bool, MessageBoxResult> showMessageBoxFunc;         

        /// <summary>
        /// クラスのstatic constractor
        /// </summary>
        static ExtractionToolViewModel()
        {
            // Holds one entry for each pair of method (Ratio, Number) and order (Top, Mean,
            // Bottom), so SetHistgramExtractionParameter can find a condition from a saved pair
            // alone; the first entry is the default selection of every new instance.
            extractionToolConditions = new ExtractionToolCondition[]
            {
                new ExtractionToolCondition() {
                    // Ratio entries take 0.1 to 100 with one decimal place, and Number entries
                    // take 1 to 1000 whole objects; the loop below may replace the Number maximum.
                    Text = "Top N %", Method = ExtractionMethod.Ratio, Order = ExtractionOrder.Top, 
                    Unit = "%", Min = 0.1m, Max = 100, DecimalPlaces = 1 },
                new ExtractionToolCondition() {
                    Text = "Mean N %", Method = ExtractionMethod.Ratio, Order = ExtractionOrder.Mean, 
                    Unit = "%", Min = 0.1m, Max = 100, DecimalPlaces = 1 },
                new ExtractionToolCondition() {
                    Text = "Bottom N %", Method = ExtractionMethod.Ratio, Order = ExtractionOrder.Bottom, 
                    Unit = "%", Min = 0.1m, Max = 100, DecimalPlaces = 1 },
                new ExtractionToolCondition() {
                    Text = "Top N objects", Method = ExtractionMethod.Number, Order = ExtractionOrder.Top, 
                    Unit = "", Min = 1, Max = 1000, DecimalPlaces = 0 },
                new ExtractionToolCondition() {
                    Text = "Mean N objects", Method = ExtractionMethod.Number, Order = ExtractionOrder.Mean, 
                    Unit = "", Min = 1, Max = 1000, DecimalPlaces = 0 },
                new ExtractionToolCondition() {
                    Text = "Bottom N objects", Method = ExtractionMethod.Number, Order = ExtractionOrder.Bottom, 
                    Unit = "", Min = 1, Max = 1000, DecimalPlaces = 0 }
            };

            //設定ファイルから試料抽出時Maxの個数を取得
            SampleExtractionParameter mSampleExtractionParameter = AppModel.CurrentInstance.SettingProvider.System.SampleExtractionParameter;
            // Without this setting the Number entries keep a maximum of 1000.
            if (mSampleExtractionParameter != null)
            {
                foreach (var mExtractionToolCondition in extractionToolConditions)
                {
                    if (mExtractionToolCondition.Method == ExtractionMethod.Number)
                    {
                        // The static array is shared, so this maximum from the settings applies to
                        // every instance; Ratio entries keep 100.
                        mExtractionToolCondition.Max = (decimal)mSampleExtractionParameter.MaxExtractionOfNumberMode;
                    }
                }
            }
        }

        /// <summary>
        /// PostprocessProvider
        /// </summary>
        public PostprocessProvider PostprocessProvider
        {
            get
            {
                // Read from the current AppModel instance on every access, with no caching.
                return AppModel.CurrentInstance.PostprocessProvider;
            }
        }
        #region Public Property

        /// <summary>
        /// ヒストグラムのViewModel
        /// </summary>
        public ThumbnailChartViewModel ThumbnailChartViewModel
        {
            get
            {
                return this.thumbnailChartViewModel;
            }
            set
            {
                // Raises no change notification and does not refresh TargetObjectList; call
                // Initialize after assigning a chart.
                this.thumbnailChartViewModel = value;
            }
        }

        /// <summary>
        /// MeasurementContextViewModel
        /// </summary>
        protected MeasurementContextViewModel MeasurementContextViewModel
        {
            get
            {
                // Returns null when no chart is attached. ChartThumbnailVM and ColumnInfoList
                // below have no such check and need ThumbnailChartViewModel to be set.
                return this.ThumbnailChartViewModel == null ? null : this.ThumbnailChartViewModel.MeasurementContextViewModel;
            }
        }
        /// <summary>
        /// ヒストグラムのVM
        /// </summary>
        protected ChartThumbnailVM ChartThumbnailVM
        {
            get
            {
                return this.ThumbnailChartViewModel.ChartThumbnailVM;
            }
        }

        /// <summary>
        /// 抽出ツールの制御可否
        /// </summary>
        public bool IsEnable
        {
            get
            {
                // Computed from the list, so it raises no notification of its own; Initialize
                // raises IsEnable after it refills the list.
                return this.TargetObjectList != null && this.TargetObjectList.Count > 0;
            }
        }

        /// <summary>
        /// ヒストグラムのColumn情報リスト
        /// </summary>
        protected List<ColumnInfo> ColumnInfoList
        {
            get
            {
                return this.ThumbnailChartViewModel.XColumnsList;
            }
        }

        /// <summary>
        /// サンプル抽出条件リスト
        /// サンプル抽出の条件を表すリスト
        /// </summary>
        public IEnumerable ExtractionToolConditions
        {
            get
            {
                // Exposes the shared static array as a non-generic sequence for binding; the
                // elements are the same objects SelectedExtractionToolCondition holds.
                return extractionToolConditions;
            }
        }

        /// <summary>
        /// 試料リスト
        /// </summary>
        public ObservableCollection<Tuple<string, string>> TargetObjectList // Key: Item1 = ColumnName, Item2 = Caption
        {
            get
            {
                return this.targetObjectList;
            }
            set
            {
                this.targetObjectList = value;
                // Replacing the collection notifies bindings, whereas Initialize clears and
                // refills the existing instance.
                RaisePropertyChanged("TargetObjectList");
            }
        }

        /// <summary>
        /// 選択された試料リスト
        /// </summary>
        public Tuple<string, string> SelectedTargetObject
        {
            get
            {
                return this.selectedTargetObject;
            }
            set
            {
                this.selectedTargetObject = value;
                RaisePropertyChanged("SelectedTargetObject");
            }
        }

        /// <summary>
        /// 選択されたヒストグラムの抽出条件
        /// </summary>
        public ExtractionToolCondition SelectedExtractionToolCondition
        {
            get
            {
                return this.selectedExtractionToolCondition;
            }
            set
            {
                if (this.selectedExtractionToolCondition != null)
                {
                    // Rounds only when the new condition allows fewer decimal places, e.g.
                    // switching from "Top N %" (1 place) to "Top N objects" (0 places) turns 12.5
                    // into 13. The rounding goes through double.
                    if(this.selectedExtractionToolCondition.DecimalPlaces > value.DecimalPlaces )
                    {
                        //値を4捨5入
                        ExtractionToolParameter = (decimal)Math.Round((double)ExtractionToolParameter, value.DecimalPlaces, MidpointRounding.AwayFromZero);
                    }
                }
                this.selectedExtractionToolCondition = value;
                RaisePropertyChanged("SelectedExtractionToolCondition");
            }
        }

        /// <summary>
        /// 抽出条件のパラメータ
        /// </summary>
        public decimal ExtractionToolParameter
        {
            get
            {
                return this.extractionToolParameter;
            }
            set
            {
                // No range check is made here; PreviewExtractObject clamps a ratio to 0 through
                // 100 and a count to the number of objects available.
                this.extractionToolParameter = value;
                RaisePropertyChanged("ExtractionToolParameter");
            }
        }

        /// <summary>
        /// 登録例外カード膜厚
        /// </summary>
        public decimal ZOffset { get { return this.zOffset; } set { this.zOffset = value; RaisePropertyChanged("ZOffset"); } }

        /// <summary>
        /// Set by CanPreviewExtractObject: Visible whenever protocol and handling protocol are both
        /// editable, even while the command itself is disabled.
        /// </summary>
        public System.Windows.Visibility VisibleControl
        {
            get { return this.visibleControl; }
            set { this.visibleControl = value; RaisePropertyChanged("VisibleControl"); }
        }

        /// <summary>
        /// Set by UpdateControlTypeFromChart whenever either add command's CanExecute is evaluated.
        /// </summary>
        public System.Windows.Visibility VisibleHistogramControl
        {
            get { return this.visibleHistogramControl; }
            set { this.visibleHistogramControl = value; RaisePropertyChanged("VisibleHistogramControl"); }
        }

        /// <summary>
        /// Visible only in Scatter mode, by the same update as VisibleHistogramControl.
        /// </summary>
        public System.Windows.Visibility VisibleScatterControl
        {
            get { return this.visibleScatterControl; }
            set { this.visibleScatterControl = value; RaisePropertyChanged("VisibleScatterControl"); }
        }

        /// <summary>
        /// Chart上で選択したデータを枠で囲む際の横座標幅を指定する引数
        /// </summary>
        public Action<double, double> ShowRectInChartAction
        {
            get
            {
                return this.showRectInChartAction;
            }
            set
            {
                this.showRectInChartAction = value;
            }
        }

        public Func<string> GetSelectedXColumnNameFunc
        {
            get
            {
                return this.getSelectedXColumnNameFunc;
            }
            set
            {
                this.getSelectedXColumnNameFunc = value;
            }
        }

        /// <summary>
        /// 試料の追加
        /// </summary>
        public AddTargetDelegate AddTargetAction
        {
            get
            {
                return this.addTargetAction;
            }
            set
            {
                this.addTargetAction = value;
            }
        }

        /// <summary>
        /// メッセージボックスの追加
        /// </summary>
        public Func<Window, string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult, bool, MessageBoxResult> ShowMessageBoxFunc 
        {
            get
            {
                return this.showMessageBoxFunc;
            }
            set
            {
                this.showMessageBoxFunc = value;
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// Created lazily on first access and then reused; the command parameter is ignored by both
        /// the execute and can-execute lambdas.
        /// </summary>
        RelayCommand<object> previewExtractObjectCommand;

        /// <summary>
        /// 経度でデータを抽出します。
        /// </summary>
        public ICommand PreviewExtractObjectCommand
        {
            get
            {
                return this.previewExtractObjectCommand ?? (previewExtractObjectCommand = new RelayCommand<object>(
                    para => this.PreviewExtractObject(),
                    para => this.CanPreviewExtractObject()));
            }
        }

        /// <summary>
        /// Like the preview command, created once and reused; evaluating its CanExecute also
        /// refreshes the panel visibilities.
        /// </summary>
        RelayCommand<object> addExtractObjectFromHistgramCommand;

        /// <summary>
        /// 試料情報を追加します。(Histgram)
        /// </summary>
        public ICommand AddExtractObjectFromHistgramCommand
        {
            get
            {
                return this.addExtractObjectFromHistgramCommand ?? (addExtractObjectFromHistgramCommand = new RelayCommand<object>(
                    para => this.AddExtractObjectFromHistgram(),
                    para => this.CanAddExtractObjectFromHistgram()));
            }
        }

        /// <summary>
        /// Created once; its CanExecute checks scatter mode and an existing chart selection instead
        /// of the histogram preconditions.
        /// </summary>
        RelayCommand<object> addExtractObjectFromScatterCommand;

        /// <summary>
        /// 試料情報を追加します。(Scatter)
        /// </summary>
        public ICommand AddExtractObjectFromScatterCommand
        {
            get
            {
                return this.addExtractObjectFromScatterCommand ?? (addExtractObjectFromScatterCommand = new RelayCommand<object>(
                    para => this.AddExtractObjectFromScatter(),
                    para => this.CanAddExtractObjectFromScatter()));
            }
        }

        /// <summary>
        /// Assigned from outside rather than created here; while it is null both add commands
        /// report that they cannot execute.
        /// </summary>
        private ICommand noSamplingTargetRemoveCommand;

        public ICommand NoSamplingTargetRemoveCommand
        {
            get
            {
                return noSamplingTargetRemoveCommand;
            }
            set
            {
                this.noSamplingTargetRemoveCommand = value;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Remembers the current selection so the same column can be selected again after the
            // list is rebuilt.
            var itemKeeped = this.SelectedTargetObject;
            // The selection is cleared before the list so a bound selector never holds an item
            // that is no longer in the collection.
            this.SelectedTargetObject = null;
            this.TargetObjectList.Clear();

            // The null check must come first because ColumnInfoList reads through
            // ThumbnailChartViewModel without its own check.
            if (this.ThumbnailChartViewModel != null && this.ColumnInfoList != null && this.ColumnInfoList.Count > 0)
            {
                this.UpdateTargetObjectList(itemKeeped);
            }

            // IsEnable更新通知
            this.RaisePropertyChanged("IsEnable");
        }

        private void UpdateTargetObjectList(Tuple<string, string> defaultSelectedItem)
        {
            // Each tuple holds a column name in Item1 and a caption in Item2, as returned for
            // objects that have center information.
            foreach (var t in this.PostprocessProvider.GetObjectHasCenterInfo(this.ThumbnailChartViewModel.FeatureDataBase, this.ColumnInfoList))
            {
                this.TargetObjectList.Add(t);
            }

            Tuple<string, string> selectedTarget = null;
            if (defaultSelectedItem != null && this.TargetObjectList.Count > 0)
            {
                // Matches on the column name only, because the refilled list holds new tuples;
                // e.g. a kept ("Nucleus", old caption) selects whichever new tuple has Item1
                // "Nucleus".
                selectedTarget = this.TargetObjectList.FirstOrDefault((item) => item.Item1 == defaultSelectedItem.Item1);
            }

            // Falls back to the first entry, or to null when the list is empty.
            this.SelectedTargetObject = selectedTarget != null ? selectedTarget : this.TargetObjectList.FirstOrDefault();
        }

        /// <summary>
        /// チャートページ情報をもつ場合のみボタン押下可にする。
        /// </summary>
        /// <remarks>
        /// なにかデータを表示していての操作を想定します。<br/>
        /// なにもないのにボタンが押せるのは不自然ですので。
        /// </remarks>
        /// <returns></returns>
        public bool CanPreviewExtractObject()
        {
            //プロトコルが実行できる状態にあり、計測中ではないか
            bool isWritable = (this.ThumbnailChartViewModel != null && MeasurementContextViewModel.ProtocolStatus.Status == EProtocolStatus.Editable && MeasurementContextViewModel.HandlingProtocolStatus.Status == EHandlingProtocolStatus.Editable);
            // Besides the editable protocol, requires an idle measurement, histogram mode, a
            // FeatureDBWithCPf data source, a selected X column, at least one chart component, a
            // target and a condition.
            bool isMesuringWritable = (isWritable && MeasurementContextViewModel.MeasurementStatus.Status == EMeasurementStatus.Idle
                && this.ThumbnailChartViewModel.ThumbnailMode == Chart.ThumbnailMode.Histogram
                && this.ThumbnailChartViewModel.FeatureDataBase is FeatureDBWithCPf
                && this.ThumbnailChartViewModel.SelectedXColumnInfo != null
                && this.ThumbnailChartViewModel.ChartThumbnailVM.ChartConponentVMs.Count > 0
                && this.SelectedTargetObject != null
                && this.SelectedExtractionToolCondition != null
                );
            // Sets the panel visibility as a side effect of each CanExecute evaluation,
            // independent of the stricter conditions.
            this.VisibleControl = isWritable ? Visibility.Visible : Visibility.Collapsed;
            // isMesuringWritable already includes isWritable, so this equals isMesuringWritable.
            return isWritable && isMesuringWritable;
        }

        /// <summary>
        /// 試料追加ボタンの制御可否
        /// </summary>
        /// <returns>試料の追加可能か</returns>
        public bool CanAddExtractObjectFromHistgram()
        {
            // Adding from the histogram needs everything preview needs plus the injected remove
            // command.
            var ret = this.CanPreviewExtractObject() && this.noSamplingTargetRemoveCommand != null;

            // Runs after the result is computed; it only updates panel visibility and does not
            // affect the returned value.
            this.UpdateControlTypeFromChart();

            return ret;
        }

        /// <summary>
        /// 試料追加ボタンの制御可否
        /// </summary>
        /// <returns>試料の追加可能か</returns>
        public bool CanAddExtractObjectFromScatter()
        {
            // Requires Scatter mode and at least one selected point.
            var ret = this.ThumbnailChartViewModel != null
                && this.ChartThumbnailVM != null
                && this.ThumbnailChartViewModel.ThumbnailMode == Chart.ThumbnailMode.Scatter
                && this.ChartThumbnailVM.SelectedObjectData != null && this.ChartThumbnailVM.SelectedObjectData.Count > 0
                && this.noSamplingTargetRemoveCommand != null
                ;

            // As with the histogram variant, this refreshes the panel visibilities on every
            // CanExecute evaluation.
            this.UpdateControlTypeFromChart();

            return ret;
        }

        private void UpdateControlTypeFromChart()
        {
            // Without a chart both visibilities keep their last values.
            if (this.ThumbnailChartViewModel == null)
            {
                return;
            }
            // Exactly one panel is visible in Histogram or Scatter mode. In any other mode both
            // are collapsed.
            this.VisibleHistogramControl = this.ThumbnailChartViewModel.ThumbnailMode == Chart.ThumbnailMode.Histogram ? Visibility.Visible : Visibility.Collapsed;
            this.VisibleScatterControl = this.ThumbnailChartViewModel.ThumbnailMode == Chart.ThumbnailMode.Scatter ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 経度でデータを抽出する
        /// </summary>
        public void PreviewExtractObject()
        {
            // The parameter is a percentage or a count depending on the selected condition's
            // Method.
            double targetValue = (double)(ExtractionToolParameter);
            var allData = new List<ObjectData>();
            // Flattens every well of every chart component into one list, so the extraction runs
            // over all displayed objects together.
            foreach (var chartComponentVm in this.ChartThumbnailVM.ChartConponentVMs)
            {
                foreach (var dataInComponent in chartComponentVm.DataInWell)
                {
                    allData.AddRange(dataInComponent);
                }
            }

            // Sorts ascending by the X column value, parsed from the string form of the DataDic
            // entry; the query is deferred, so each Count() call and the final Skip/Take run the
            // sort again.
            var orderedAllData = allData.OrderBy(item => double.Parse(((Dictionary<string, object>)item.DataDic).Where((data) => data.Key == this.GetSelectedXColumnNameFunc()).Single().Value.ToString()));
            int extractionNumberOfData = 0;
            switch (this.SelectedExtractionToolCondition.Method)
            {
                case ExtractionMethod.Ratio:
                    // 入力を補正する
                    targetValue = (targetValue > 100.0) ? 100.0 : (targetValue < 0.0) ? 0.0 : targetValue;
                    // Truncates toward zero: 250 objects at 10 % gives 25, and 250 at 0.1 % gives
                    // 0 (0.25 truncated).
                    extractionNumberOfData = (int)(orderedAllData.Count() * targetValue / 100.0);
                    break;
                case ExtractionMethod.Number:
                    // The decimal count is cut to an int, so 12.7 objects become 12.
                    extractionNumberOfData = (int)(targetValue);
                    break;
                default:
                    // Unknown methods leave the previous selection and rectangle untouched.
                    return;
            }

            // 入力を補正する
            extractionNumberOfData = extractionNumberOfData > orderedAllData.Count() ? orderedAllData.Count() : extractionNumberOfData < 0 ? 0 : extractionNumberOfData;

            // Number of lowest-valued objects passed over before the extracted block begins.
            int skipNumber = 0;
            switch (this.SelectedExtractionToolCondition.Order)
            {
                case ExtractionOrder.Top:
                    // Takes the highest values: with 10 objects and 3 to extract, skips 7 and
                    // keeps indexes 7 to 9.
                    skipNumber = orderedAllData.Count() - extractionNumberOfData;
                    break;
                case ExtractionOrder.Mean:
                    // Centres the block by integer division: 10 objects and 3 to extract skip 3
                    // and keep indexes 3 to 5; an odd remainder leaves the extra object on the top
                    // side.
                    skipNumber = (orderedAllData.Count() - extractionNumberOfData) / 2;
                    break;
                case ExtractionOrder.Bottom:
                    skipNumber = 0;
                    // Bottom keeps the lowest values, starting at index 0.
                    break;
                default:
                    return;
            }

            // Stored in ascending order, which the lines below rely on: the first element holds
            // the minimum and the last the maximum.
            this.ChartThumbnailVM.SelectedObjectData = orderedAllData.Skip(skipNumber).Take(extractionNumberOfData).ToList<ObjectData>();

            if (this.ChartThumbnailVM.SelectedObjectData.Count == 0)
            {
                // With nothing extracted no rectangle update is requested.
                return;
            }

            double minValue = double.Parse(((Dictionary<string, object>)this.ChartThumbnailVM.SelectedObjectData[0].DataDic).Where((data) => data.Key == this.GetSelectedXColumnNameFunc()).Single().Value.ToString());
            double maxValue = double.Parse(((Dictionary<string, object>)this.ChartThumbnailVM.SelectedObjectData[this.ChartThumbnailVM.SelectedObjectData.Count() - 1].DataDic).Where((data) => data.Key == this.GetSelectedXColumnNameFunc()).Single().Value.ToString());
            if (minValue == maxValue)
            {
                // When all values are equal the range is widened by 0.5 % of the chart's X span on
                // each side, e.g. MinX 0 and MaxX 200 turn a single value of 50 into 49 to 51.
                double addMargin = (this.ThumbnailChartViewModel.MaxX - this.ThumbnailChartViewModel.MinX) * 0.005;
                minValue = minValue - addMargin;
                maxValue = maxValue + addMargin;
            }
            // ShowRectInChartAction must be set by the view before a preview runs.
            this.ShowRectInChartAction(minValue, maxValue);
        }

        /// <summary>
        /// 経度で抽出して、試料情報を追加する
        /// </summary>
        public void AddExtractObjectFromHistgram()
        {
            // 抽出する
            this.PreviewExtractObject();

            // The extraction runs again first so the added objects match the current parameter,
            // and notes name only the X column.
            var messageDic = this.AddExtractObject_Main(this.CreateColumnValueTextOfHistgram);

            // 警告があればメッセージを出す
            this.ShowMessageFromAddObject(messageDic);
        }

        public void AddExtractObjectFromScatter()
        {
            // Uses the objects already selected on the scatter chart, with no extraction step, and
            // notes name both axes.
            var messageDic = this.AddExtractObject_Main(this.CreateColumnValueTextOfScatter);

            // 警告があればメッセージを出す
            this.ShowMessageFromAddObject(messageDic);
        }

        /// <summary>
        /// 抽出したデータを追加するメソッドのメインメソッド
        /// </summary>
        /// <param name="createNoteText"></param>
        /// <returns></returns>
        private Dictionary<long, Tuple<bool, string>> AddExtractObject_Main(CreateNoteTextDelegate createNoteText)
        {
            // 抽出結果が取れない場合は何もしない
            var messageDic = new Dictionary<long, Tuple<bool, string>>();
            // The empty dictionary returned here makes ShowMessageFromAddObject show nothing after
            // this information box.
            if (this.ChartThumbnailVM.SelectedObjectData == null || this.ChartThumbnailVM.SelectedObjectData.Count == 0)
            {
                this.ShowMessageBoxFunc(Application.Current.MainWindow, PROP.MSG_ExtractionTooHistograml_noDataInformationMSG,
                    PROP.COMMON_MSG_Information, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, false);
                return messageDic;
            }

            // 試料のロック状態確認, noSamplingTargetRemoveCommandがnullでないときのみ
            if (this.noSamplingTargetRemoveCommand.CanExecute(null))
            {
                // The removal runs only on Yes; on No the objects are still added.
                var msg = PROP.MSG_ExtractionTooHistograml_RemoveTarget_InformationMSG;
                if (this.ShowMessageBoxFunc(Application.Current.MainWindow, msg, PROP.COMMON_MSG_Information, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.Yes, false) == MessageBoxResult.Yes)
                {
                    // Yesの場合は試料を解除する
                    this.noSamplingTargetRemoveCommand.Execute(null);
                }
            }

            // TargetObjectNameからCenterXKey、CenterYKey、CenterNumberKeyのそれぞれのColumnName、
            // 有効な中心座標情報を持っているかどうか
            bool hasCenterInfo;
            // Center is a tuple of three column keys derived from the selected target's column
            // name; SelectedTargetObject must be non-null here.
            var center = this.PostprocessProvider.GetCenterColumnKey(this.SelectedTargetObject.Item1, this.ColumnInfoList, out hasCenterInfo);

            // ・WellNoの小さい順、その後にFieldNoの小さい順でソートしてからsampleList.Add
            foreach (var data in this.ChartThumbnailVM.SelectedObjectData.OrderBy(item => item.WellID).ThenBy(item => item.FieldIndex).ThenBy(item => ((Dictionary<string, object>)item.DataDic)[this.ThumbnailChartViewModel.SelectedXColumnInfo.Name]))
            {
                // Copied to a local because a foreach iteration variable cannot be passed by ref.
                var data2 = data;
                // The note builder is chosen by the caller: X value only for the histogram, X and
                // Y for the scatter.
                string note = createNoteText(ref data2, this.ThumbnailChartViewModel.SelectedXColumnInfo, this.ThumbnailChartViewModel.SelectedYColumnInfo);
                
                //試料追加
                var result3 = this.AddTargetAction(ref data2, center.Item1, center.Item2, center.Item3, this.ZOffset, note, hasCenterInfo);
                //代表点以外が指定されていた場合にメッセージ表示用の辞書に登録
                if (result3.Item2 != null)
                {
                    // Keyed by the ID after the call, which may have changed data2 through ref;
                    // Dictionary.Add throws if two objects report the same ID.
                    messageDic.Add(data2.ID, new Tuple<bool, string>(result3.Item1, result3.Item2));
                }
            }

            // Stageでのきまりで、次の画面へ遷移する動作も内部で行われるので何もする必要がない
            return messageDic;
        }

        /// <summary>
        /// 試料コントロール時のメッセージ表示
        /// ItemがTrueの場合は保護されていた情報がロック解除されました。
        /// ItemがFlaseの場合は保護されている情報の値を、代表点の値に戻しました。
        /// </summary>
        /// <param name="messageDic"></param>
        private void ShowMessageFromAddObject(Dictionary<long, Tuple<bool, string>> messageDic)
        {
            // Nothing is shown when no object produced a message.
            if (messageDic.Count == 0) return;

            //「保護されていた情報がロック解除されました。」メッセージの生成
            var tureItemRet = messageDic.Where(item => item.Value.Item1).Select(item => item.Value.Item2);
            // Messages are split by the bool in Item1, and these counts include duplicates.
            int tureItemRetCount = tureItemRet.Count();
            //「保護されている情報の値を、代表点の値に戻しました。」メッセージの生成
            var flaseItemRet = messageDic.Where(item => !item.Value.Item1).Select(item => item.Value.Item2);
            int flaseItemRetCount = flaseItemRet.Count();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            //メッセージ生成（Itemが「Ture」の場合）
            if (tureItemRetCount > 0)
            {
                sb.AppendLine(PROP.MSG_ExtractionTooHistograml_AddWarningMSG1);
                // Distinct lists each identical message once, however many objects produced it.
                foreach (var msg in tureItemRet.Distinct())
                {
                    sb.AppendLine("  - " + msg);
                }
            }
            //2つのメッセージの間に空行をつくる処理
            if (tureItemRetCount > 0 && flaseItemRetCount > 0)
            {
                // A blank line separates the two groups only when both are present.
                sb.AppendLine();
            }
            //メッセージ生成（ItemがFlaseの場合）
            if (flaseItemRetCount > 0)
            {
                sb.AppendLine(PROP.MSG_ExtractionTooHistograml_AddWarningMSG2);
                foreach (var msg in flaseItemRet.Distinct())
                {
                    sb.AppendLine("  - " + msg);
                }
            }
            // Both groups are combined into one warning box.
            this.ShowMessageBoxFunc(Application.Current.MainWindow, sb.ToString(),
                PROP.COMMON_MSG_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.Yes, false);

        }

        /// <summary>
        /// Y is ignored because a histogram has only one value axis.
        /// </summary>
        private string CreateColumnValueTextOfHistgram(ref ObjectData data, ColumnInfo x, ColumnInfo y)
        {
            return this.CreateColumnValueText(ref data, x);
        }

        private string CreateColumnValueTextOfScatter(ref ObjectData data, ColumnInfo x, ColumnInfo y)
        {
            string note = this.CreateColumnValueText(ref data, x);
            // Y is appended only when it is a different column, e.g. "Area = 12.4, Perimeter = 40"
            // instead of repeating one caption.
            if (x.Name != y.Name)
            {
                note += ", " + this.CreateColumnValueText(ref data, y);
            }

            return note;
        }

        private string CreateColumnValueText(ref ObjectData data, ColumnInfo info)
        {
            // Converts the DataDic entry to double and rounds it to the column's DecimalPlaces
            // with midpoint away from zero, so 2.5 at 0 places becomes 3.
            double value = Math.Round((double)Convert.ChangeType(((Dictionary<string, object>)data.DataDic)[info.Name], typeof(double)), info.DecimalPlaces, MidpointRounding.AwayFromZero);
            // The number is formatted with the current culture's default double format.
            return info.Caption + " = " + value.ToString();
        }
        #endregion

        #region パラメーター情報の入出力

        /// <summary>
        /// 抽出パラメータ情報取得
        /// </summary>
        /// <returns></returns>
        public ExtractionParameter GetExtractionParameter()
        {
            // Returns null when the chart has no components, so callers get no parameters for an
            // empty chart.
            if (this.ThumbnailChartViewModel.ChartThumbnailVM.ChartConponentVMs.Count == 0)
            {
                return null;
            }

            // Values are read through the chart's ExtractionToolViewModel property, not through
            // this; its SelectedTargetObject must be non-null.
            var vm = ThumbnailChartViewModel.ExtractionToolViewModel;

            return new ExtractionParameter()
            {
                TargetObjectName = vm.SelectedTargetObject.Item1,
                TargetObjectCaption = vm.SelectedTargetObject.Item2,
                ZOffset = vm.ZOffset,
                HistogramExtractionParameter = GetHistogramExtractionParameter(this.ThumbnailChartViewModel, vm)
            };
        }

        /// <summary>
        /// ヒストグラム抽出パラメータ情報取得 
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="extractionVM"></param>
        /// <returns></returns>
        private HistogramExtractionParameter GetHistogramExtractionParameter(ThumbnailChartViewModel chart, ExtractionToolViewModel extractionVM)
        {
            // The histogram part is null unless the chart is in histogram mode with at least one
            // component.
            if (chart.ChartThumbnailVM.ChartConponentVMs.Count == 0
                || chart.ThumbnailMode != Chart.ThumbnailMode.Histogram)
            {
                return null;
            }

            // Only method, order and parameter are saved; SetHistgramExtractionParameter finds the
            // condition again by the method and order pair.
            return new HistogramExtractionParameter()
            {
                Method = extractionVM.SelectedExtractionToolCondition.Method,
                Order = extractionVM.SelectedExtractionToolCondition.Order,
                Parameter = extractionVM.ExtractionToolParameter
            };
        }

        /// <summary>
        /// 抽出パラメータ情報設定
        /// </summary>
        /// <param name="parameter"></param>
        public void SetExtractionParameter(ExtractionParameter parameter)
        {
            // A null parameter leaves all current settings unchanged.
            if (parameter == null)
            {
                return;
            }

            // Restores the condition and parameter first, then the target, then ZOffset.
            this.SetHistgramExtractionParameter(parameter.HistogramExtractionParameter);

            // 試料
            foreach (var target in this.TargetObjectList)
            {
                // Matches on the column name; if no entry matches, the current selection stays, so
                // the list must already be filled by Initialize.
                if (target.Item1 == parameter.TargetObjectName)
                {
                    this.SelectedTargetObject = target;
                    break;
                }
            }

            // ZOffset is restored even when no target matched.
            this.ZOffset = parameter.ZOffset;
        }

        /// <summary>
        /// ヒストグラム抽出パラメータ情報設定
        /// </summary>
        /// <param name="parameter"></param>
        private void SetHistgramExtractionParameter(HistogramExtractionParameter parameter)
        {
            // A null histogram part, saved outside histogram mode, keeps the current condition and
            // parameter.
            if (parameter == null)
            {
                return;
            }

            foreach (var condition in extractionToolConditions)
            {
                // The six entries have distinct pairs, so at most one matches; with no match
                // nothing changes.
                if (condition.Method == parameter.Method
                    && condition.Order == parameter.Order)
                {
                    this.SelectedExtractionToolCondition = condition;
                    // Assigned after the condition, so any rounding done by the
                    // SelectedExtractionToolCondition setter is overwritten by the saved value.
                    this.ExtractionToolParameter = parameter.Parameter;
                    return;
                }
            }
        }

        #endregion
    }
}
