/*
 * Turns a protocol's time-point condition into the state of the range setting control, and writes
 * the control's state back into it. Initialize takes the AnalysisTimePoints, or a clone of it, and
 * reads bounds from the measurement block currently shown. It then loads the range or selection
 * values. UpdateSource writes the chosen mode's values into that same Source object, so Source
 * holds the result after editing.
 */
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 解析条件：Time 時間条件の設定のViewModel
    /// </summary>
    public class RangeTimeViewModel : RangeSettingControlViewModel
    {
        /// <summary>
        /// 時間条件の設定
        /// </summary>
        private AnalysisTimePoints source;
        /// <summary>
        /// 時間条件の設定
        /// </summary>
        public AnalysisTimePoints Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 解析プロトコルからの初期化
        /// </summary>
        public override void Initialize(AnalysisProtocol protocol, bool useClone = true)
        {
            // Only the time-point part of the protocol's range setting is used.
            this.Initialize(protocol.AnalysisRangeSetting.AnalysisTimePoints, useClone);
        }

        /// <summary>
        /// 時点条件の設定からの初期化
        /// </summary>
        /// <param name="setting">時間条件の設定</param>
        public void Initialize(AnalysisTimePoints setting, bool useClone = true)
        {
            // With useClone, UpdateSource writes into the copy rather than into the protocol's own
            // object.
            this.Source = useClone ? setting.Clone() as AnalysisTimePoints : setting;
            this.Block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // The bounds come from the current measurement's TMin and TMax, not from the protocol.
            this.MinValue = this.Block.TMin;
            this.MaxValue = this.Block.TMax;
            // A step below 1 is raised to 1: 0 or -2 become 1, while 5 stays 5.
            this.StepValue = this.Source.Step < 1 ? 1 : this.Source.Step;
            // Converts by name, so each TimePointTarget value needs a ModeType member of the same
            // name; otherwise Enum.Parse throws ArgumentException.
            this.SelectMode = (RangeSettingControl.ModeType)System.Enum.Parse(typeof(RangeSettingControl.ModeType), this.Source.TimePointTarget.ToString());
            // Without a stored range, the whole measurement span is used. For example, TMin 1 and
            // TMax 50 give first 1 and last 50.
            if (this.Source.TimePointRange == null)
            {
                this.FirstValue = this.MinValue;
                this.LastValue = this.MaxValue;
            }
            else
            {
                this.FirstValue = this.Source.TimePointRange.Min;
                this.LastValue = this.Source.TimePointRange.Max;
            }

            // When no selection is stored, the selected and unselected lists are left untouched.
            // Stored points {7, 2, 5} are shown as 2, 5, 7. The unselected list is built by
            // GetComplementList from that sorted list and the bounds.
            if (this.Source.SelectionTimePoint != null)
            {
                // 選択されている値（昇順に並べ替えて表示）
                var orderedList = from time in this.Source.SelectionTimePoint orderby time select time;
                this.SelectedValueList = new System.Collections.ObjectModel.ObservableCollection<int>(orderedList);
                // 選択されていない値
                this.UnselectedValueList = GetComplementList(this.SelectedValueList, this.MinValue, this.MaxValue);
            }
        }

        /// <summary>
        /// View上の値より解析プロトコルの時点条件の設定を更新
        /// </summary>
        public override void UpdateSource()
        {
            // Select
            if (this.SelectMode == RangeSettingControl.ModeType.Select)
            {
                // Select and Selection both store a Selection target with step 1 and no range.
                // Select discards any stored time points, while Selection keeps a copy of
                // SelectedValueList. Any other mode writes nothing.
                this.source.TimePointTarget = TimePointTargetType.Selection;
                this.source.Step = 1;
                this.source.TimePointRange = null;
                this.source.SelectionTimePoint = null;
            }
            // Range
            else if (this.SelectMode == RangeSettingControl.ModeType.Range)
            {
                this.source.TimePointTarget = TimePointTargetType.Range;
                this.source.Step = this.StepValue;
                // Range keeps the step, stores first and last as a new MinMax, and clears any
                // selection.
                this.source.TimePointRange = (new MinMax<int>() { Min = this.FirstValue, Max = this.LastValue });
                this.source.SelectionTimePoint = null;
            }
            // Selection
            else if (this.SelectMode == RangeSettingControl.ModeType.Selection)
            {
                this.source.TimePointTarget = TimePointTargetType.Selection;
                this.source.Step = 1;
                this.source.TimePointRange = null;
                // Copied so that later edits to SelectedValueList do not change the stored
                // selection.
                this.source.SelectionTimePoint = new System.Collections.Generic.List<int>(this.SelectedValueList);
            }
        }
    }
}
