/*
 * Provides a WPF navigator that lets the user step through wells, timepoints, fields and Z slices,
 * and reports the chosen location through Change_Location. Each location dependency property has a
 * change handler that snaps the new value onto the allowed positions held in LocationRangeItem
 * objects and keeps a parallel slider-index property in step. An isChanging flag guards each pair
 * so the value setter and the index setter do not call each other without end. RangeSetting and
 * ContainerInfo rebuild the allowed positions: field ranges first, then the selectable well list,
 * then timepoints and Z. Every handler suppresses Change_Location while it runs and then restores
 * the previous state, so nested updates collapse into one event raised by the outermost handler
 * and delivered on the dispatcher.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Welbetor.LS.PF.Utility;
    using Welbetor.LS.PFAnalysis.Analyzer;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Model.Setting;
    using Welbetor.LS.PFAnalysis.Region;
    using Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PFModelCommon;
    using Welbetor.LS.PFModelCommon.InterFace;

    /// <summary>
    /// ImageViewerNavigator.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewerNavigator : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the selected well, timepoint, field index, Z index and the kind of change.
        /// It starts with an empty handler, so invoking it never needs a null check.
        /// </summary>
        public event Action<MeasurementWell, int, int, int, ImageLocationControl.OperationType> Change_Location = (well, timepoint, field, z, type) => { };

        /// <summary>
        /// Raised after every RangeSetting change with the new setting, including null. It starts
        /// with an empty handler, like Change_Location.
        /// </summary>
        public event Action<AnalysisRangeSetting> Change_RangeSetting = (rangeSetting) => { };

        /// <summary>
        /// Re-entrancy guard shared by OnSelectWellChanged and the WellIndex setter. While it is
        /// set, neither one pushes its value back into the other.
        /// </summary>
        private bool isChangingWell = false;

        /// <summary>
        /// Re-entrancy guard between OnFieldIndexChanged and the FieldIndexSlider setter.
        /// </summary>
        private bool isChangingFieldIndex = false;

        /// <summary>
        /// Re-entrancy guard between OnTimepointChanged and the TimepointIndex setter.
        /// </summary>
        private bool isChangingTimepoint = false;

        /// <summary>
        /// Re-entrancy guard between OnZIndexChanged and the ZIndexSlider setter.
        /// </summary>
        private bool isChangingZIndex = false;

        /// <summary>
        /// While true, OnChageLocation raises nothing. Handlers save and restore it rather than
        /// clearing it, so only the outermost handler in a chain of nested property changes raises
        /// Change_Location.
        /// </summary>
        private bool suspendChangeLocationEvent = false;

        /// <summary>
        /// Stays null until UpdateSelectWellName first runs, and OnChageLocation raises nothing
        /// while it is null.
        /// </summary>
        private string selectWellName = null;

        #region ContainerInfo

        /// <summary>
        /// Item1 is the container and Item2 its measured wells. A change rebuilds the field ranges
        /// and the selectable well list.
        /// </summary>
        public static readonly DependencyProperty ContainerInfoProperty =
           DependencyProperty.Register("ContainerInfo", typeof(Tuple<SampleContainer, List<MeasurementWell>>),
             typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(null, OnContainerInfoChanged));

        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return (Tuple<SampleContainer, List<MeasurementWell>>)GetValue(ContainerInfoProperty); }
            set { SetValue(ContainerInfoProperty, value); }
        }

        private static void OnContainerInfoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnContainerInfoChanged(args);
        }

        /// <summary>
        /// Rebuilds the field dictionary and the well list against the current RangeSetting, then
        /// refreshes the well name. If UpdateAnalysisWells moves SelectWell, the nested
        /// OnSelectWellChanged refreshes the field range for the new well but its own location
        /// event is swallowed.
        /// </summary>
        private void OnContainerInfoChanged(DependencyPropertyChangedEventArgs args)
        {
            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            // The previous value is kept so that a call nested inside another handler leaves the
            // outer suppression in place when it finishes.
            this.suspendChangeLocationEvent = true;

            try
            {
                // Fields must be rebuilt before wells, because UpdateAnalysisWells passes
                // fieldIndexItemDic to UpdateCanSelectWell.
                this.UpdateAnalysisField(this.RangeSetting?.AnalysisFields);
                this.UpdateAnalysisWells(this.RangeSetting?.AnalysisWells);
                this.UpdateSelectWellName();
                this.OnPropertyChanged("ContainerInfo");
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                // Runs in the finally block, so a location event of type Init is requested even
                // when an update step throws. It only fires if no outer handler is still
                // suppressing.
                this.OnChageLocation(ImageLocationControl.OperationType.Init);
            }
        }

        #endregion ContainerInfo

        #region SelectWell

        /// <summary>
        /// Binds two-way by default, so a well snapped by UpdateSelectWell flows back to the
        /// binding source.
        /// </summary>
        public static readonly DependencyProperty SelectWellProperty =
          DependencyProperty.Register("SelectWell", typeof(MeasurementWell),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(null
            , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            , OnSelectWellChanged));

        public MeasurementWell SelectWell
        {
            get { return (MeasurementWell)GetValue(SelectWellProperty); }
            set { SetValue(SelectWellProperty, value); }
        }

        private static void OnSelectWellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnSelectWellChanged(args);
        }

        /// <summary>
        /// For a change that did not come from WellIndex, this snaps the well onto the selectable
        /// list in the direction of travel and syncs WellIndex. It then refreshes the name, the
        /// container highlight and the field range, and snaps FieldIndex into the new well's range.
        /// </summary>
        private void OnSelectWellChanged(DependencyPropertyChangedEventArgs args)
        {
            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            this.suspendChangeLocationEvent = true;

            try
            {
                // A nested call, caused by UpdateSelectWell assigning SelectWell or by the
                // WellIndex setter, skips the snapping and index sync. It still runs the refresh
                // steps below.
                if (!this.isChangingWell)
                {
                    this.isChangingWell = true;

                    // True only when both values are wells and the ID grows. For example, going
                    // from WellID 4 to 7 searches upward, while going from null to a well searches
                    // downward.
                    bool isUpper = (args.OldValue is MeasurementWell) && (args.NewValue is MeasurementWell)
                        && ((MeasurementWell)args.OldValue).WellID < ((MeasurementWell)args.NewValue).WellID;
                    this.UpdateSelectWell(isUpper);

                    try
                    {
                        if (this.SelectWell != null && this.ContainerInfo != null
                                && this.ContainerInfo.Item2 != null && this.ContainerInfo.Item2.Count > 0)
                        {
                            // UpdateSelectWell has just set SelectWell to a member of the
                            // selectable list, so IndexOf finds it. The 0-based position becomes a
                            // 1-based WellIndex: the third well gives 3. The setter does not write
                            // back because isChangingWell is set.
                            this.WellIndex = this.CanSelecteMeasurementWell.IndexOf(this.SelectWell) + 1;
                        }
                        else
                        {
                            // With no selected well or no wells in the container, the index rests
                            // at its minimum of 1.
                            this.WellIndex = 1;
                        }
                    }
                    finally
                    {
                        this.isChangingWell = false;
                    }
                }

                // These refresh steps run for nested calls too, so every assignment of SelectWell
                // updates the name, the highlight and the field range.
                this.OnPropertyChanged("SelectWell");
                this.UpdateSelectWellName();
                this.UpdateSelectedContainerWell();
                this.UpdateFieldRangeItem();
                this.UpdateFieldIndex();
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                // The location event reports type Well when this is the outermost handler.
                this.OnChageLocation(ImageLocationControl.OperationType.Well);
            }
        }

        /// <summary>
        /// Picks the selectable well nearest the current one. The walk assumes the list ascends by
        /// WellID, as UpdateAnalysisWells builds it without a setting. With IDs 2, 5 and 9 and a
        /// current ID of 6, moving up gives 9 and moving down gives 5. A current ID of 1 falls back
        /// to list[0], which is 2, and a current ID of 10 ends on 9.
        /// </summary>
        private void UpdateSelectWell(bool isUpper = false)
        {
            // With nothing selectable, the selection is cleared. The nested OnSelectWellChanged
            // then resets WellIndex to 1.
            if (this.canSelecteMeasurementWell.Count == 0)
            {
                this.SelectWell = null;
                return;
            }

            MeasurementWell selectWell = this.canSelecteMeasurementWell[0];
            if (this.SelectWell != null)
            {
                int selectWellId = this.SelectWell.WellID;

                foreach (MeasurementWell well in this.canSelecteMeasurementWell)
                {
                    if (well.WellID < selectWellId)
                    {
                        // WellIDが小さい場合、そのウェルを候補とする
                        selectWell = well;
                    }
                    else if (well.WellID == selectWellId)
                    {
                        // 現在同じウェルは現在選択されているのと同じ
                        selectWell = well;
                        break;
                    }
                    else
                    {
                        // Moving down, the first larger ID stops the walk, leaving the last
                        // smaller well as the candidate, or list[0] if there was none.
                        if (!isUpper)
                        {
                            // WellIDが上の場合、下のウェルに選択されたなら、前のウェルのままを使用する
                            break;
                        }

                        // WellIDが上の場合、上のウェルに選択されたなら、そのウェルを使用する
                        selectWell = well;
                        break;
                    }
                }
            }

            this.SelectWell = selectWell;
        }

        /// <summary>
        /// Sets the auto field range for the selected well. It uses the well's entry in
        /// fieldIndexItemDic when a range setting exists, and otherwise falls back to the full
        /// range 1..FieldCount, or 1..1 when no well is selected.
        /// </summary>
        private void UpdateFieldRangeItem()
        {
            if (this.RangeSetting == null || this.SelectWell == null || !this.fieldIndexItemDic.ContainsKey(this.SelectWell))
            {
                ImageLocationControl.LocationRangeItem rangeItem = new ImageLocationControl.LocationRangeItem();
                rangeItem.InitFullRange(1, this.SelectWell == null ? 1 : this.SelectWell.FieldCount);
                this.AutoFieldIndexItem = rangeItem;
                return;
            }

            this.AutoFieldIndexItem = this.fieldIndexItemDic[this.SelectWell].RangeItem;
        }

        #endregion SelectWell

        #region Timepoint

        public static readonly DependencyProperty TimepointProperty =
        DependencyProperty.Register("Timepoint", typeof(int),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1
            , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            , OnTimepointChanged));

        public int Timepoint
        {
            get { return (int)GetValue(TimepointProperty); }
            set { SetValue(TimepointProperty, value); }
        }

        private static void OnTimepointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnTimepointChanged(args);
        }

        /// <summary>
        /// Snaps Timepoint onto timepointItem, searching upward when the value grew, then moves
        /// TimepointIndex to the matching slider position. The nested call caused by the snap only
        /// raises PropertyChanged.
        /// </summary>
        private void OnTimepointChanged(DependencyPropertyChangedEventArgs args)
        {
            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            this.suspendChangeLocationEvent = true;

            try
            {
                if (!this.isChangingTimepoint)
                {
                    this.isChangingTimepoint = true;
                    // For example, going from 3 to 4 with a step of 2 from 1 lets GetCorrectValue
                    // choose in the upward direction rather than falling back.
                    this.UpdateTimepoint((int)args.OldValue < (int)args.NewValue);

                    try
                    {
                        // Maps the value to the slider position. The TimepointIndex setter does
                        // not write back while the guard is set.
                        this.TimepointIndex = this.timepointItem.GetValueToIndex(this.Timepoint);
                    }
                    finally
                    {
                        this.isChangingTimepoint = false;
                    }
                }

                this.OnPropertyChanged("Timepoint");
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                this.OnChageLocation(ImageLocationControl.OperationType.Timepoint);
            }
        }

        /// <summary>
        /// GetCorrectValue returns null when the current value needs no change, and Timepoint is
        /// then left alone. Without an argument the search direction is downward.
        /// </summary>
        private void UpdateTimepoint(bool isUpper = false)
        {
            int? correctTimepoint = this.timepointItem.GetCorrectValue(this.Timepoint, isUpper);
            if (correctTimepoint != null)
            {
                // Assigning Timepoint re-enters OnTimepointChanged. That nested call is suppressed
                // for Change_Location by the caller's flag, if one is set.
                this.Timepoint = correctTimepoint.Value;
            }
        }

        #endregion Timepoint

        #region TimepointMin

        public static readonly DependencyProperty TimepointMinProperty =
           DependencyProperty.Register("TimepointMin", typeof(int),
             typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1, OnTimepointMinChanged));

        public int TimepointMin
        {
            get { return (int)GetValue(TimepointMinProperty); }
            set { SetValue(TimepointMinProperty, value); }
        }

        private static void OnTimepointMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnTimepointMinChanged(args);
        }

        private void OnTimepointMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("TimepointMin");

            // Without a range setting only the bounds are adjusted. With one, the whole item is
            // rebuilt so the configured range or selection stays within the new bounds.
            if (this.RangeSetting == null)
            {
                this.timepointItem.MinValue = this.TimepointMin;
                // The index count is inclusive: TimepointMin 1 and TimepointMax 10 give 10 slider
                // positions.
                this.timepointItem.MaxIndex = this.TimepointMax - this.TimepointMin + 1;
                return;
            }

            this.UpdateAnalysisTimePoints(this.RangeSetting.AnalysisTimePoints);
        }

        #endregion TimepointMin

        #region TimepointMax

        /// <summary>
        /// With no range setting the upper bound starts at 65535 until the host binds a real
        /// maximum.
        /// </summary>
        public static readonly DependencyProperty TimepointMaxProperty =
          DependencyProperty.Register("TimepointMax", typeof(int),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(65535, OnTimepointMaxChanged));

        public int TimepointMax
        {
            get { return (int)GetValue(TimepointMaxProperty); }
            set { SetValue(TimepointMaxProperty, value); }
        }

        private static void OnTimepointMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnTimepointMaxChanged(args);
        }

        private void OnTimepointMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("TimepointMax");

            if (this.RangeSetting == null)
            {
                this.timepointItem.MaxValue = this.TimepointMax;
                this.timepointItem.MaxIndex = this.TimepointMax - this.TimepointMin + 1;
                return;
            }

            this.UpdateAnalysisTimePoints(this.RangeSetting.AnalysisTimePoints);
        }

        #endregion TimepointMax

        #region IsEnableTimepoint

        public static readonly DependencyProperty IsEnableTimepointProperty =
          DependencyProperty.Register("IsEnableTimepoint", typeof(bool),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(true, OnIsEnableTimepointChanged));

        public bool IsEnableTimepoint
        {
            get { return (bool)GetValue(IsEnableTimepointProperty); }
            set { SetValue(IsEnableTimepointProperty, value); }
        }

        private static void OnIsEnableTimepointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnIsEnableTimepointChanged(args);
        }

        private void OnIsEnableTimepointChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("IsEnableTimepoint");
        }

        #endregion IsEnableTimepoint

        #region FieldMode

        public static readonly DependencyProperty FieldModeProperty =
            DependencyProperty.Register("FieldMode", typeof(ImageLocationControl.FieldModeType),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(ImageLocationControl.FieldModeType.Auto, OnFieldModeChanged));

        public ImageLocationControl.FieldModeType FieldMode
        {
            get { return (ImageLocationControl.FieldModeType)GetValue(FieldModeProperty); }
            set { SetValue(FieldModeProperty, value); }
        }

        private static void OnFieldModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnFieldModeChanged(args);
        }

        /// <summary>
        /// FieldIndexItem switches between the auto and manual items by mode, so bindings to it
        /// must be told it changed.
        /// </summary>
        private void OnFieldModeChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("FieldMode");
            this.OnPropertyChanged("FieldIndexItem");
        }

        #endregion FieldMode

        #region FieldIndex

        public static readonly DependencyProperty FieldIndexProperty =
            DependencyProperty.Register("FieldIndex", typeof(int),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1
                , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                , OnFieldIndexChanged));

        public int FieldIndex
        {
            get { return (int)GetValue(FieldIndexProperty); }
            set { SetValue(FieldIndexProperty, value); }
        }

        private static void OnFieldIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnFieldIndexChanged(args);
        }

        /// <summary>
        /// Works like OnTimepointChanged, but uses whichever FieldIndexItem the current FieldMode
        /// selects.
        /// </summary>
        private void OnFieldIndexChanged(DependencyPropertyChangedEventArgs args)
        {
            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            this.suspendChangeLocationEvent = true;

            try
            {
                if (!this.isChangingFieldIndex)
                {
                    this.isChangingFieldIndex = true;
                    this.UpdateFieldIndex((int)args.OldValue < (int)args.NewValue);

                    try
                    {
                        // FieldIndexItem is read after the snap, so the slider position matches
                        // the item the snap used.
                        this.FieldIndexSlider = this.FieldIndexItem.GetValueToIndex(this.FieldIndex);
                    }
                    finally
                    {
                        this.isChangingFieldIndex = false;
                    }
                }

                this.OnPropertyChanged("FieldIndex");
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                this.OnChageLocation(ImageLocationControl.OperationType.Field);
            }
        }

        private void UpdateFieldIndex(bool isUpper = false)
        {
            int? correctFieldIndex = this.FieldIndexItem.GetCorrectValue(this.FieldIndex, isUpper);
            if (correctFieldIndex != null)
            {
                this.FieldIndex = correctFieldIndex.Value;
            }
        }

        #endregion FieldIndex

        #region FieldIndexMin

        public static readonly DependencyProperty FieldIndexMinProperty =
            DependencyProperty.Register("FieldIndexMin", typeof(int),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1, OnFieldIndexMinChanged));

        public int FieldIndexMin
        {
            get { return (int)GetValue(FieldIndexMinProperty); }
            set { SetValue(FieldIndexMinProperty, value); }
        }

        private static void OnFieldIndexMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnFieldIndexMinChanged(args);
        }

        private void OnFieldIndexMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("FieldIndexMin");
            // Keeps the manual range non-empty when the minimum overtakes the maximum.
            // FieldIndexMin 5 with FieldIndexMax 3 gives the range 5..5.
            int max = this.FieldIndexMax > this.FieldIndexMin ? this.FieldIndexMax : this.FieldIndexMin;
            this.ManualFieldIndexItem.InitFullRange(this.FieldIndexMin, max);
            // Snaps the current field index into the new manual range. It only changes FieldIndex
            // when FieldMode is manual.
            this.UpdateFieldIndex();
        }

        #endregion FieldIndexMin

        #region FieldIndexMax

        public static readonly DependencyProperty FieldIndexMaxProperty =
            DependencyProperty.Register("FieldIndexMax", typeof(int),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1, OnFieldIndexMaxChanged));

        public int FieldIndexMax
        {
            get { return (int)GetValue(FieldIndexMaxProperty); }
            set { SetValue(FieldIndexMaxProperty, value); }
        }

        private static void OnFieldIndexMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnFieldIndexMaxChanged(args);
        }

        private void OnFieldIndexMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("FieldIndexMax");
            // Mirrors the minimum handler: FieldIndexMin 5 with FieldIndexMax 3 gives the range
            // 3..3.
            int min = this.FieldIndexMin < this.FieldIndexMax ? this.FieldIndexMin : this.FieldIndexMax;
            this.ManualFieldIndexItem.InitFullRange(min, this.FieldIndexMax);
            this.UpdateFieldIndex();
        }

        #endregion FieldIndexMax

        #region IsEnableField

        public static readonly DependencyProperty IsEnableFieldProperty =
          DependencyProperty.Register("IsEnableField", typeof(bool),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(true, OnIsEnableFieldChanged));

        public bool IsEnableField
        {
            get { return (bool)GetValue(IsEnableFieldProperty); }
            set { SetValue(IsEnableFieldProperty, value); }
        }

        private static void OnIsEnableFieldChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnIsEnableFieldChanged(args);
        }

        private void OnIsEnableFieldChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("IsEnableField");
        }

        #endregion IsEnableField

        #region ZIndex

        public static readonly DependencyProperty ZIndexProperty =
           DependencyProperty.Register("ZIndex", typeof(int),
             typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1
             , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
             , OnZIndexChanged));

        public int ZIndex
        {
            get { return (int)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }

        private static void OnZIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnZIndexChanged(args);
        }

        /// <summary>
        /// Follows the same snap-and-sync pattern as OnTimepointChanged, using zIndexItem and
        /// ZIndexSlider.
        /// </summary>
        private void OnZIndexChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
            {
                return;
            }

            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            this.suspendChangeLocationEvent = true;

            try
            {
                if (!this.isChangingZIndex)
                {
                    this.isChangingZIndex = true;
                    this.UpdateZIndex((int)args.OldValue < (int)args.NewValue);

                    try
                    {
                        this.ZIndexSlider = this.zIndexItem.GetValueToIndex(this.ZIndex);
                    }
                    finally
                    {
                        this.isChangingZIndex = false;
                    }
                }

                this.OnPropertyChanged("ZIndex");
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                this.OnChageLocation(ImageLocationControl.OperationType.Z);
            }
        }

        private void UpdateZIndex(bool isUpper = false)
        {
            int? correctZIndexIndex = this.zIndexItem.GetCorrectValue(this.ZIndex, isUpper);
            if (correctZIndexIndex != null)
            {
                this.ZIndex = correctZIndexIndex.Value;
            }
        }

        #endregion ZIndex

        #region ZIndexMin

        public static readonly DependencyProperty ZIndexMinProperty =
            DependencyProperty.Register("ZIndexMin", typeof(int),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1, OnZIndexMinChanged));

        public int ZIndexMin
        {
            get { return (int)GetValue(ZIndexMinProperty); }
            set { SetValue(ZIndexMinProperty, value); }
        }

        private static void OnZIndexMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnZIndexMinChanged(args);
        }

        private void OnZIndexMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("ZIndexMin");

            // As for timepoints, without a range setting only the bounds and the inclusive count
            // change. ZIndexMin 1 and ZIndexMax 5 give 5 positions.
            if (this.RangeSetting == null)
            {
                this.zIndexItem.MinValue = this.ZIndexMin;
                this.zIndexItem.MaxIndex = this.ZIndexMax - this.ZIndexMin + 1;
                return;
            }

            this.UpdateAnalysisZStack(this.RangeSetting.AnalysisZStack);
        }

        #endregion ZIndexMin

        #region ZIndexMax

        public static readonly DependencyProperty ZIndexMaxProperty =
             DependencyProperty.Register("ZIndexMax", typeof(int),
                 typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(1, OnZIndexMaxChanged));

        public int ZIndexMax
        {
            get { return (int)GetValue(ZIndexMaxProperty); }
            set { SetValue(ZIndexMaxProperty, value); }
        }

        private static void OnZIndexMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnZIndexMaxChanged(args);
        }

        private void OnZIndexMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("ZIndexMax");

            if (this.RangeSetting == null)
            {
                this.zIndexItem.MaxValue = this.ZIndexMax;
                this.zIndexItem.MaxIndex = this.ZIndexMax - this.ZIndexMin + 1;
                return;
            }

            this.UpdateAnalysisZStack(this.RangeSetting.AnalysisZStack);
        }

        #endregion ZIndexMax

        #region IsEnableZ

        public static readonly DependencyProperty IsEnableZProperty =
          DependencyProperty.Register("IsEnableZ", typeof(bool),
            typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(true, OnIsEnableZChanged));

        public bool IsEnableZ
        {
            get { return (bool)GetValue(IsEnableZProperty); }
            set { SetValue(IsEnableZProperty, value); }
        }

        private static void OnIsEnableZChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnIsEnableZChanged(args);
        }

        private void OnIsEnableZChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("IsEnableZ");
        }

        #endregion IsEnableZ

        #region RangeSetting

        public static readonly DependencyProperty RangeSettingProperty =
            DependencyProperty.Register("RangeSetting", typeof(AnalysisRangeSetting),
                typeof(ImageViewerNavigator), new FrameworkPropertyMetadata(null, OnRangeSettingChanged));

        public AnalysisRangeSetting RangeSetting
        {
            get { return (AnalysisRangeSetting)GetValue(RangeSettingProperty); }
            set { SetValue(RangeSettingProperty, value); }
        }

        private static void OnRangeSettingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ImageViewerNavigator)obj).OnRangeSettingChanged(args);
        }

        /// <summary>
        /// Rebuilds the allowed fields, wells, timepoints and Z slices from the new setting. A null
        /// setting opens every axis to its full range.
        /// </summary>
        private void OnRangeSettingChanged(DependencyPropertyChangedEventArgs args)
        {
            // ChangeLocationイベントを抑制する
            bool suspendChangeLocationEventBack = this.suspendChangeLocationEvent;
            this.suspendChangeLocationEvent = true;

            AnalysisRangeSetting rangeSetting = this.RangeSetting;
            try
            {
                if (rangeSetting == null)
                {
                    this.UpdateAnalysisField(null);
                    this.UpdateAnalysisWells(null);
                    this.UpdateAnalysisTimePoints(null);
                    this.UpdateAnalysisZStack(null);
                }
                else
                {
                    // Fields come before wells for the same reason as in OnContainerInfoChanged:
                    // the well filter reads the field dictionary.
                    this.UpdateAnalysisField(rangeSetting.AnalysisFields);
                    this.UpdateAnalysisWells(rangeSetting.AnalysisWells);
                    this.UpdateAnalysisTimePoints(rangeSetting.AnalysisTimePoints);
                    this.UpdateAnalysisZStack(rangeSetting.AnalysisZStack);
                }

                this.OnPropertyChanged("RangeSetting");
            }
            finally
            {
                // ChangeLocationイベントを許可する
                this.suspendChangeLocationEvent = suspendChangeLocationEventBack;
                // Both events are raised from finally, so listeners hear about the new setting
                // even when a rebuild step fails.
                this.OnChageLocation(ImageLocationControl.OperationType.Init);
                this.Change_RangeSetting(rangeSetting);
            }
        }

        #endregion RangeSetting

        /// <summary>
        /// Drives the container map, including its wells, highlighted cells and caption mode. It is
        /// reinitialised each time the selectable well list is rebuilt.
        /// </summary>
        private MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();

        public MeasurementContainerViewModel ContainerViewModel
        {
            get
            {
                return this.containerViewModel;
            }

            set
            {
                this.containerViewModel = value;
                this.OnPropertyChanged("ContainerViewModel");
            }
        }

        /// <summary>
        /// Holds the wells the navigator may stop on, in WellIndex order. UpdateAnalysisWells
        /// refills it in place or through a ref argument, so it is not replaced through the setter
        /// there.
        /// </summary>
        private List<MeasurementWell> canSelecteMeasurementWell = new List<MeasurementWell>();

        public List<MeasurementWell> CanSelecteMeasurementWell
        {
            get
            {
                return this.canSelecteMeasurementWell;
            }

            set
            {
                this.canSelecteMeasurementWell = value;
                this.OnPropertyChanged("CanSelecteMeasurementWell");
            }
        }

        private int wellIndex = 1;

        /// <summary>
        /// 1-based position within CanSelecteMeasurementWell. When it is set from outside
        /// OnSelectWellChanged, it moves SelectWell to the matching well.
        /// </summary>
        public int WellIndex
        {
            get
            {
                return this.wellIndex;
            }

            set
            {
                this.wellIndex = value;
                this.OnPropertyChanged("WellIndex");

                if (!this.isChangingWell)
                {
                    this.isChangingWell = true;
                    try
                    {
                        // WellIndex 3 selects list[2]. A non-empty list must be indexed within
                        // 1..Count, or the List indexer throws ArgumentOutOfRangeException.
                        this.SelectWell = this.CanSelecteMeasurementWell.Count > 0 ? this.CanSelecteMeasurementWell[this.WellIndex - 1] : null;
                    }
                    finally
                    {
                        this.isChangingWell = false;
                    }
                }
            }
        }

        private int wellIndexMin = 1;

        public int WellIndexMin
        {
            get
            {
                return this.wellIndexMin;
            }

            set
            {
                this.wellIndexMin = value;
                this.OnPropertyChanged("WellIndexMin");
            }
        }

        private int wellIndexMax = 1;

        public int WellIndexMax
        {
            get
            {
                return this.wellIndexMax;
            }

            set
            {
                this.wellIndexMax = value;
                this.OnPropertyChanged("WellIndexMax");
            }
        }

        public string SelectWellName
        {
            get
            {
                return this.selectWellName;
            }

            set
            {
                this.selectWellName = value;
                this.OnPropertyChanged("SelectWellName");
            }
        }

        /// <summary>
        /// Width is 60 in BlockNumber caption mode and 75 otherwise. Setting the same width raises
        /// nothing.
        /// </summary>
        private int wellViewWidth = 60;

        public int WellViewWidth
        {
            get
            {
                return this.wellViewWidth;
            }

            set
            {
                if (this.wellViewWidth != value)
                {
                    this.wellViewWidth = value;
                    this.OnPropertyChanged("WellViewWidth");
                }
            }
        }

        private int fieldIndexSlider = 1;

        /// <summary>
        /// Slider position for the field. Setting it from the UI converts the position into a field
        /// value through FieldIndexItem.
        /// </summary>
        public int FieldIndexSlider
        {
            get
            {
                return this.fieldIndexSlider;
            }

            set
            {
                this.fieldIndexSlider = value;
                if (!this.isChangingFieldIndex)
                {
                    this.isChangingFieldIndex = true;
                    try
                    {
                        // The FieldIndex assignment runs OnFieldIndexChanged, which may snap the
                        // value further. Because the guard is set, the slider is not moved back.
                        this.FieldIndex = this.FieldIndexItem.GetIndexToValue(this.fieldIndexSlider);
                    }
                    finally
                    {
                        this.isChangingFieldIndex = false;
                    }
                }
                this.OnPropertyChanged("FieldIndexSlider");
            }
        }

        /// <summary>
        /// Only Auto mode returns the auto item. Every other FieldMode value uses the manual item.
        /// </summary>
        public ImageLocationControl.LocationRangeItem FieldIndexItem
        {
            get
            {
                switch (this.FieldMode)
                {
                    case ImageLocationControl.FieldModeType.Auto:
                        return this.autoFieldIndexItem;
                    default:
                        return this.manualFieldIndexItem;
                }
            }
        }

        /// <summary>
        /// Maps each well to its own allowed field range under a field selection setting. It is
        /// empty when there is no setting or the target is All.
        /// </summary>
        private Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexItemDic
            = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();

        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexItemDic
        {
            get
            {
                return this.fieldIndexItemDic;
            }

            set
            {
                this.fieldIndexItemDic = value;
                this.OnPropertyChanged("FieldIndexItemDic");
            }
        }

        /// <summary>
        /// Allowed field positions in Auto mode, set for the selected well by UpdateFieldRangeItem
        /// and UpdateAnalysisField.
        /// </summary>
        private ImageLocationControl.LocationRangeItem autoFieldIndexItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem AutoFieldIndexItem
        {
            get
            {
                return this.autoFieldIndexItem;
            }

            set
            {
                this.autoFieldIndexItem = value;
                this.OnPropertyChanged("AutoFieldIndexItem");
                this.OnPropertyChanged("FieldIndexItem");
            }
        }

        /// <summary>
        /// Allowed field positions in manual mode, spanning FieldIndexMin..FieldIndexMax.
        /// </summary>
        private ImageLocationControl.LocationRangeItem manualFieldIndexItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem ManualFieldIndexItem
        {
            get
            {
                return this.manualFieldIndexItem;
            }

            set
            {
                this.manualFieldIndexItem = value;
                this.OnPropertyChanged("ManualFieldIndexItem");
                this.OnPropertyChanged("FieldIndexItem");
            }
        }

        private int timepointIndex = 1;

        /// <summary>
        /// Slider position for the timepoint. Setting it from the UI converts it into a Timepoint
        /// value through timepointItem.
        /// </summary>
        public int TimepointIndex
        {
            get
            {
                return this.timepointIndex;
            }

            set
            {
                this.timepointIndex = value;
                if (!this.isChangingTimepoint)
                {
                    this.isChangingTimepoint = true;
                    try
                    {
                        this.Timepoint = this.timepointItem.GetIndexToValue(this.timepointIndex);
                    }
                    finally
                    {
                        this.isChangingTimepoint = false;
                    }
                }
                this.OnPropertyChanged("TimepointIndex");
            }
        }

        /// <summary>
        /// Allowed timepoint positions. It is mutated in place by the Init* calls and the min and
        /// max handlers, so replacing it through the setter detaches it from those updates.
        /// </summary>
        private ImageLocationControl.LocationRangeItem timepointItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem TimepointItem
        {
            get { return this.timepointItem; }
            set
            {
                this.timepointItem = value;
                this.OnPropertyChanged("TimepointItem");
            }
        }

        private int zIndexSlider = 1;

        /// <summary>
        /// Slider position for Z. Setting it from the UI converts it into a ZIndex value through
        /// zIndexItem.
        /// </summary>
        public int ZIndexSlider
        {
            get
            {
                return this.zIndexSlider;
            }

            set
            {
                this.zIndexSlider = value;
                if (!this.isChangingZIndex)
                {
                    this.isChangingZIndex = true;
                    try
                    {
                        this.ZIndex = this.zIndexItem.GetIndexToValue(this.zIndexSlider);
                    }
                    finally
                    {
                        this.isChangingZIndex = false;
                    }
                }
                this.OnPropertyChanged("ZIndexSlider");
            }
        }

        private ImageLocationControl.LocationRangeItem zIndexItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem ZIndexItem
        {
            get
            {
                return this.zIndexItem;
            }

            set
            {
                this.zIndexItem = value;
                this.OnPropertyChanged("ZIndexItem");
            }
        }

        private ImageLocationControl.LocationRangeItem autoZIndexItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem AutoZIndexItem
        {
            get
            {
                return this.autoZIndexItem;
            }

            set
            {
                this.autoZIndexItem = value;
                this.OnPropertyChanged("AutoZIndexItem");
                this.OnPropertyChanged("ZIndexItem");
            }
        }

        private ImageLocationControl.LocationRangeItem manualZIndexItem = new ImageLocationControl.LocationRangeItem();

        public ImageLocationControl.LocationRangeItem ManualZIndexItem
        {
            get
            {
                return this.manualZIndexItem;
            }

            set
            {
                this.manualZIndexItem = value;
                this.OnPropertyChanged("ManualZIndexItem");
                this.OnPropertyChanged("ZIndexItem");
            }
        }

        /// <summary>
        /// Starts with an empty handler, so the direct call in OnPropertyChanged never meets a null
        /// delegate.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        public ImageViewerNavigator()
        {
            this.InitializeComponent();
            // Starts the container map empty until ContainerInfo arrives.
            this.containerViewModel.Initialize(null, null);
            // Bindings inside the panel resolve against this control's own properties.
            this.imageViewerNaviPanel.DataContext = this;
        }

        /// <summary>
        /// Runs once the container control has built its well grid. When the view model accepts the
        /// grid, the current well is highlighted, or the container's first well when none is
        /// selected yet.
        /// </summary>
        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            if (this.ContainerInfo != null && this.ContainerViewModel != null && this.ContainerViewModel.SetMeasurementWell(welldata))
            {
                List<PointInt> selectdDataList = new List<PointInt>();
                // The first well comes from ContainerInfo.Item2 in its given order, not from the
                // filtered selectable list.
                if (this.ContainerInfo.Item2 != null && this.ContainerInfo.Item2.Count > 0 && this.SelectWell == null)
                {
                    MeasurementWell firstWell = this.ContainerInfo.Item2.First();
                    selectdDataList.Add(new PointInt() { X = firstWell.Well.Column, Y = firstWell.Well.Row });
                }
                else if (this.SelectWell != null)
                {
                    selectdDataList.Add(new PointInt() { X = this.SelectWell.Well.Column, Y = this.SelectWell.Well.Row });
                }

                this.ContainerViewModel.SelectedWellList = selectdDataList;
            }

            this.UpdateSelectWellName();
        }

        /// <summary>
        /// Reacts only to a well becoming selected. Deselection leaves SelectWell unchanged.
        /// </summary>
        private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl control, MeasurementContainerControl.WellData selectWell)
        {
            if (selectWell != null && selectWell.Selected == true)
            {
                this.ContainerViewModel.SelectedWellList = new List<PointInt>()
                {
                    new PointInt() { X = selectWell.Column, Y = selectWell.Row }
                };
                // Single throws InvalidOperationException unless exactly one well in
                // MeasurementWellList has that column and row. Assigning SelectWell starts the
                // full OnSelectWellChanged path.
                this.SelectWell = this.ContainerViewModel.MeasurementWellList.Single(item => item.Well.Column == selectWell.Column
                                  && item.Well.Row == selectWell.Row);
            }
        }

        /// <summary>
        /// Raises Change_Location unless a handler is suppressing it or no well name has been
        /// computed yet.
        /// </summary>
        private void OnChageLocation(ImageLocationControl.OperationType type)
        {
            if (!this.suspendChangeLocationEvent && this.SelectWellName != null)
            {
                if (type != ImageLocationControl.OperationType.Init)
                {
                    //マウスイベント発生時はChangeLocationイベントを呼び出す前に、画面情報を更新するため
                    //イベントを空とばす
                    Welbetor.LS.PF.Utility.UIThreadUtil.DoEvents();
                }

                // The handler runs later on the dispatcher, after the current change has finished.
                // It reads SelectWell, Timepoint, FieldIndex and ZIndex at that moment, so rapid
                // changes may each report the latest values.
                ThreadPool.QueueUserWorkItem(context =>
                {
                    Action action = () =>
                    {
                        Change_Location(this.SelectWell, this.Timepoint, this.FieldIndex, this.ZIndex, type);
                    };

                    // Without a running Application the queued work does nothing, so no event is
                    // raised.
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(action);
                    }
                });
            }
        }

        /// <summary>
        /// Highlights only the selected well on the container map. With no container, view model or
        /// well, the highlight is left as it was.
        /// </summary>
        private void UpdateSelectedContainerWell()
        {
            if (this.ContainerInfo != null && this.ContainerViewModel != null && this.SelectWell != null)
            {
                List<PointInt> selectdDataList = new List<PointInt>()
                {
                    new PointInt() { X = this.SelectWell.Well.Column, Y = this.SelectWell.Well.Row }
                };
                this.ContainerViewModel.SelectedWellList = selectdDataList;
            }
        }

        /// <summary>
        /// Formats the selected well's name in the view model's caption mode, or names column 1,
        /// row 1 when no well is selected. It also sets the width used to show the name.
        /// </summary>
        private void UpdateSelectWellName()
        {
            if (this.SelectWell != null && this.ContainerViewModel != null)
            {
                this.SelectWellName = WellNameConvertor.ColRowToWellName(this.SelectWell.Well.Column, this.SelectWell.Well.Row, this.ContainerViewModel.WellCaptionMode, ".");
            }
            else
            {
                this.SelectWellName = WellNameConvertor.ColRowToWellName(1, 1, this.ContainerViewModel.WellCaptionMode, ".");
            }

            this.WellViewWidth = this.ContainerViewModel.WellCaptionMode == WellNameConvertor.ConvertMode.BlockNumber ?
                60 : 75;
        }

        /// <summary>
        /// Rebuilds the selectable well list and the WellIndex bounds, reinitialises the container
        /// map with those wells, and then snaps SelectWell onto the new list.
        /// </summary>
        private void UpdateAnalysisWells(AnalysisWells setting)
        {
            this.canSelecteMeasurementWell.Clear();

            // Without a container everything resets to one position and an empty map. SelectWell
            // is not snapped in this case.
            if (this.ContainerInfo == null)
            {
                WellIndex = 1;
                WellIndexMin = 1;
                WellIndexMax = 1;
                this.ContainerViewModel.Initialize(null, null);
                return;
            }

            // Sorting by WellID provides the ascending order that UpdateSelectWell's nearest-well
            // walk relies on.
            var allWells = this.ContainerInfo.Item2.OrderBy(
                                item => item.WellID);
            if (setting == null)
            {
                this.canSelecteMeasurementWell.AddRange(allWells);
            }
            else
            {
                // The helper filters wells by the setting and can use the per-well field ranges
                // built by UpdateAnalysisField.
                ImageLocationControl.UpdateCanSelectWell(setting, this.ContainerInfo, this.fieldIndexItemDic, ref this.canSelecteMeasurementWell);
            }

            this.WellIndexMin = 1;
            // An empty list still reports a maximum of 1, keeping the well slider range valid.
            this.WellIndexMax = this.canSelecteMeasurementWell.Count == 0 ? 1 : this.canSelecteMeasurementWell.Count;
            if (this.ContainerInfo != null)
            {
                this.ContainerViewModel.Initialize(ContainerInfo.Item1, this.canSelecteMeasurementWell);
            }
            else
            {
                this.ContainerViewModel.Initialize(null, null);
            }
            this.UpdateSelectWell();
        }

        /// <summary>
        /// Rebuilds per-well field ranges from the setting and sets the auto field range for the
        /// current well. With a setting it also snaps FieldIndex into that range.
        /// </summary>
        private void UpdateAnalysisField(AnalysisFields setting)
        {
            this.fieldIndexItemDic.Clear();

            // Without a container the dictionary stays empty and the auto range is left unchanged.
            if (this.ContainerInfo == null)
            {
                return;
            }

            // The All target and a missing setting both allow every field of the selected well,
            // 1..FieldCount. This path does not snap FieldIndex.
            if (setting == null || setting.FieldTarget == FieldTargetType.All)
            {
                ImageLocationControl.LocationRangeItem rangeItem = new ImageLocationControl.LocationRangeItem();
                rangeItem.InitFullRange(1, this.SelectWell == null ? 1 : this.SelectWell.FieldCount);
                this.AutoFieldIndexItem = rangeItem;
                return;
            }

            // Fills the dictionary that UpdateFieldRangeItem and the well filter both read.
            ImageLocationControl.UpdateCanSelectFieldEachWell_SelectMode(setting, this.ContainerInfo, ref this.fieldIndexItemDic);

            if( this.SelectWell == null)
            {
                ImageLocationControl.LocationRangeItem rangeItem = new ImageLocationControl.LocationRangeItem();
                rangeItem.InitFullRange(1, 1);
                this.AutoFieldIndexItem = rangeItem;
            }
            else
            {
                // Falls back to the full range if SelectWell has no entry in the dictionary just built.
                this.UpdateFieldRangeItem();
            }

            // Snaps downward into the new range. It only affects FieldIndex in Auto mode or when
            // the manual range also excludes the value.
            this.UpdateFieldIndex();
        }

        /// <summary>
        /// Rebuilds timepointItem inside TimepointMin..TimepointMax. The Selection target applies
        /// the configured range and step, any other non-All target applies the explicit list of
        /// timepoints, and both then snap Timepoint downward.
        /// </summary>
        private void UpdateAnalysisTimePoints(AnalysisTimePoints setting)
        {
            if (setting == null || setting.TimePointTarget == TimePointTargetType.All)
            {
                this.timepointItem.InitFullRange(this.TimepointMin, this.TimepointMax);
            }
            else if (setting.TimePointTarget == TimePointTargetType.Selection)
            {
                this.timepointItem.InitRange(this.TimepointMin, this.TimepointMax,
                                          setting.TimePointRange.Min, setting.TimePointRange.Max, setting.Step);
                this.UpdateTimepoint();
            }
            else
            {
                this.timepointItem.InitSelection(this.TimepointMin, this.TimepointMax,
                                    setting.SelectionTimePoint);
                this.UpdateTimepoint();
            }
        }

        /// <summary>
        /// Rebuilds zIndexItem inside ZIndexMin..ZIndexMax. Any target other than All applies the
        /// configured range and step and then snaps ZIndex downward.
        /// </summary>
        private void UpdateAnalysisZStack(AnalysisZStack setting)
        {
            if (setting == null || setting.ZStackTarget == ZStackTargetType.All)
            {
                this.zIndexItem.InitFullRange(this.ZIndexMin, this.ZIndexMax);
            }
            else
            {
                this.zIndexItem.InitRange(this.ZIndexMin, this.ZIndexMax,
                                      setting.ZStackRange.Min, setting.ZStackRange.Max, setting.Step);
                this.UpdateZIndex();
            }
        }

        /// <summary>
        /// ウィンドウからViewModelを更新
        /// </summary>
        /// <param name="name">プロパティ名</param>
        public void OnPropertyChanged(string name)
        {
            // Thread pool threads are background threads, so notifications from them are posted
            // asynchronously to the dispatcher. UI-thread notifications are raised immediately.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action action = () => this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
