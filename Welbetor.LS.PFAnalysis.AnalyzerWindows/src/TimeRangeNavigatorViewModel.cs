/*
 * Drives the timepoint section of the analysis range panel, mapping the protocol's
 * AnalysisTimePoints (All, Range or Selection) to the shared range navigator base and back.
 * Initialize reads the measurement block and its timelapse list from the viewed measurement and
 * copies the stored mode, range, step and selection into the base view state. It then computes the
 * display. Each mode override writes the user's choice back into AnalysisTimePoints and recomputes
 * three things: the first and last selected timepoints, the detail text listing every analyzed
 * timepoint, and the real elapsed time between first and last, derived from the timelapse
 * intervals. The isInitialize flag stops the mode overrides from writing back while Initialize
 * loads the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TimeRangeNavigatorViewModel : RangeNavigatorViewModel
    {
        #region プロパティ

        AnalysisTimePoints source;

        /// <summary>
        /// AnalysisRangeProcetcolクラス
        /// </summary>
        public AnalysisTimePoints Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }

        List<Timelaps> timelapsList;

        /// <summary>
        /// 測定データtimelapsリスト
        /// </summary>
        public List<Timelaps> TimelapsList
        {
            get { return timelapsList; }
            set { timelapsList = value; RaisePropertyChanged("TimelapsList"); }
        }

        Visibility rangeTimeButtonVisibility = Visibility.Visible;

        /// <summary>
        /// [Range Timepoints]ボタンの表示切替
        /// </summary>
        public Visibility RangeTimeButtonVisibility
        {
            get { return rangeTimeButtonVisibility; }
            set { rangeTimeButtonVisibility = value; RaisePropertyChanged("RangeTimeButtonVisibility"); }
        }
        #endregion

        #region コマンド
        /// <summary>
        /// タイムラプス設定
        /// </summary>
        public System.Windows.Input.ICommand RangeTimeCommand
        {
            get { return AppProvider.Current.WindowItem.ViewCommands.RangeTimeCommand; }
        }
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <param name="buttonVisibility">[Range Timepoints]ボタンの表示・非表示</param>
        public override void Initialize(AnalysisProtocol protocol, Visibility buttonVisibility = Visibility.Visible)
        {
            if (protocol == null)
            {
                return;
            }

            // Set for the whole of initialization, so any mode update reached while SelectMode and
            // the range fields are loading returns without modifying source.
            isInitialize = true;
            RangeTimeButtonVisibility = buttonVisibility;

            //オブジェクトの設定
            var viewMeasurement = AppProvider.Current.WindowItem.ViewMeasurement;
            Block = viewMeasurement.MeasurementBlock;
            Protocol = protocol;
            // Without a block an empty list is used, and UpdateViewItems later returns before any
            // display is computed.
            TimelapsList = Block != null ? Block.TimelapsList : new List<Timelaps>();
            MinimumSelectedCount = 1;
            // Assigns the field directly, so no Source change notification is raised.
            this.source = protocol.AnalysisRangeSetting.AnalysisTimePoints;
            // The stored target is converted by enum name, so each TimePointTargetType value in
            // use must have a ModeType member of the same name; otherwise Enum.Parse throws.
            this.SelectMode = (RangeSettingControl.ModeType)System.Enum.Parse(typeof(RangeSettingControl.ModeType), Source.TimePointTarget.ToString());

            //範囲設定
            InitRangeSetting(protocol);
            //選択設定
            InitSelectSetting();
            //反映
            UpdateViewItems();
            isInitialize = false;
        }

        /// <summary>
        /// 範囲設定の表示初期化
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        internal override void InitRangeSetting(AnalysisProtocol protocol)
        {
            //min,maxの初期化
            MinValue = Block != null ? Block.TMin : 1;
            // Without a measurement block, both bounds fall back to 1.
            MaxValue = Block != null ? Block.TMax : 1;

            //step,first,lastの初期化
            this.InitRangeSetting_Base(Source.TimePointRange, Source.Step);
        }

        /// <summary>
        /// 選択設定の初期化
        /// </summary>
        internal override void InitSelectSetting()
        {
            this.InitSelectSetting_Base(Source.SelectionTimePoint, false);
        }

        void UpdateViewItems()
        {
            if (Block == null) return;
            // The timepoints actually analyzed, resolved against the block's TMin..TMax. The first
            // and last entries become SelectMin and SelectMax; both are 0 when the list is empty.
            var list = source.GetTimePointList(Block.TMin, Block.TMax).ToList();
            //minTimepoint,maxTimepoint,timespan
            this.SelectMin = list.Count > 0 ? list[0] : 0;
            this.SelectMax = list.Count > 0 ? list[list.Count - 1] : 0;


            //詳細表示
            UpdateDetailView(list);

            UpdateRealTime();

        }

        /// <summary>
        ///  リアル時間更新
        /// </summary>
        void UpdateRealTime()
        {
            // ViewRange shows the elapsed time from SelectMin to SelectMax with one decimal and
            // the unit chosen by TimeSpanUtil, or "-" when no time can be computed.
            var realTime = GetRealTime(timelapsList, SelectMin,SelectMax);
            if (realTime != null)
            {
                var ut = TimeSpanUtil.GetUnitAndValueFromTick(realTime.Value.Ticks);
                ViewRange = ut.Item1.ToString("0.0") + " " + ut.Item2;
            }
            else
            {
                ViewRange = "-";
            }
        }
        /// <summary>
        /// Returns null only when there is no timelapse entry. When maxTIndex is not above
        /// minTIndex, the multi-entry path returns zero.
        /// </summary>
        private TimeSpan? GetRealTime(List<Timelaps> timelapsList,int minTIndex ,int maxTIndex)
        {

            if (timelapsList == null || timelapsList.Count == 0) return null;
            if (timelapsList.Count == 1)
            {
                //timelapsが一つの場合は、型ごとに実時間を計算
                var interval = timelapsList[0].Interval;
                // With a single timelapse, the interval is multiplied by the number of steps, not
                // the number of timepoints. Example: interval 10 min, min 1, max 5 gives 4 × 10 =
                // 40 min.
                return new TimeSpan(interval.Ticks * (maxTIndex - minTIndex));
            }
            else
            {
                //timepointごとに実時間を計算
                TimeSpan sumTimeStamp = new TimeSpan();
                // timelapsIndex only ever moves forward across the outer loop, since each
                // timepoint visited is larger than the previous one.
                int timelapsIndex = 0;                
                // Each step from timepoint t to t+1 adds the interval of the last entry whose
                // Timepoint is at or below t, or of the first entry if none is. Example: entries
                // {1: 1 min, 4: 5 min}, min 2, max 6. Then t=2 and t=3 add 1 min each, and t=4 and
                // t=5 add 5 min each, for a total of 12 min.
                for (int currentTimepointIndex = minTIndex; currentTimepointIndex < maxTIndex; currentTimepointIndex++)
                {
                    for (int counter = timelapsIndex; counter < timelapsList.Count - 1; counter++)
                    {
                       if( timelapsList[counter + 1].Timepoint > currentTimepointIndex)
                        {
                            break;
                        }
                        timelapsIndex++;
                    }
                    sumTimeStamp = sumTimeStamp.Add(timelapsList[timelapsIndex].Interval);
                }

                return sumTimeStamp;
            }
        }

        /// <summary>
        /// 詳細表示アップデート
        /// </summary>
        internal override void UpdateDetailView()
        {
            // Refresh path called through the base class. It does nothing until both source and
            // block exist, and unlike UpdateViewItems it refreshes only the detail text.
            if (source == null || Block == null) return;
            //表示更新
            var list = source.GetTimePointList(Block.TMin, Block.TMax).ToList();
            UpdateDetailView(list);
        }

        /// <summary>
        /// 詳細表示アップデート
        /// </summary>
        /// <param name="analysisList"></param>
        void UpdateDetailView(List<int> analysisList)
        {
            System.Text.StringBuilder detailView = new System.Text.StringBuilder();
            // Builds text such as "<header> Timepoint:1, 3, 5". The trailing ", " is cut only when
            // at least one timepoint was appended, so an empty list leaves just the header and
            // label.
            detailView.Append(RangeHeader + " Timepoint:");
            foreach (var tIndex in analysisList)
            {
                detailView.Append(tIndex + ", ");
            }
            int cutOff = analysisList.Count > 0 ? 2 : 0;
            DetailView = detailView.ToString(0, detailView.Length - cutOff);
        }
        #region オーバライド


        /// <summary>
        /// Allモード選択時
        /// </summary>
        internal override void UpdateAllMode()
        {
            // Skipped during Initialize. All mode resets step to 1 and clears both the range and
            // the selection. Unlike the Range and Selection updates, it does not call
            // OnChangeSetting.
            if (isInitialize) return;

            //表示の更新
            source.TimePointTarget = TimePointTargetType.All;
            source.Step = 1;
            source.TimePointRange = null;
            source.SelectionTimePoint = null;
            UpdateViewItems();
        }

        /// <summary>
        /// Rangeモード選択時
        /// </summary>
        internal override void UpdateRangeMode()
        {
            if (isInitialize) return;

            //表示の更新
            source.TimePointTarget = TimePointTargetType.Range;
            // Range mode stores the current StepValue and a MinMax built from FirstValue and
            // LastValue, and clears any selection.
            source.Step = StepValue;
            source.TimePointRange = new MinMax<int>()
            {
                Min = FirstValue,
                Max = LastValue
            };
            source.SelectionTimePoint = null;
            UpdateViewItems();

            // Listeners are notified only after source and the display have both been updated.
            OnChangeSetting();

        }

        /// <summary>
        /// Selectionモード選択時
        /// </summary>
        internal override void UpdateSelectMode()
        {
            if (isInitialize) return;

            //表示の更新
            source.TimePointTarget = TimePointTargetType.Selection;
            source.Step = 1;
            source.TimePointRange = null;
            // ToList stores a separate copy of the current selection, so later edits to
            // SelectedValueList do not reach source until this runs again.
            source.SelectionTimePoint = SelectedValueList.ToList();
            UpdateViewItems();

            OnChangeSetting();

        }
        #endregion

    }
}
