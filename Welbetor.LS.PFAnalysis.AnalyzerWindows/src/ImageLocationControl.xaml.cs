/*
 * Hosts a WPF user control for choosing an image location by well, timepoint, field and Z slice.
 * It limits each axis to the values allowed by an analysis range setting. The nested
 * LocationRangeItem maps each axis's 1-based slider position to a real value, either as a plain
 * contiguous span or through lookup tables built from a sparse value set. Dependency-property
 * callbacks and slider-index setters update each other, with per-axis isChanging flags stopping
 * them from feeding back forever. A shared suspend flag holds back the Change_Location event until
 * the outermost change finishes, so one user action raises it at most once. Range or container
 * changes rebuild the per-well field tables first, then the selectable-well list, then snap the
 * current position onto allowed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model.ZIndex.ZStackSelectinfo;
using System.Windows.Input;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public partial class ImageLocationControl : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Converts between a 1-based slider index and an axis value. With no lookup tables it is a
    /// contiguous span, where index = value - MinValue + 1; otherwise the three collections hold an
    /// ordered sparse set. Every Init method replaces all state, so results never mix two
    /// configurations.
    /// </summary>
    public class LocationRangeItem : ViewModelBase
    {
      #region Field
      /// <summary>
      /// A fresh item has no tables, so IsFullRange is true and it spans 1..1 at index 1..1.
      /// </summary>
      int minValue = 1;
      int maxValue = 1;
      int minIndex = 1;
      int maxIndex = 1;
      /// <summary>
      /// Index-to-value and value-to-index are kept as inverse maps over the same entries as
      /// valueList; all three are null together in full-range mode.
      /// </summary>
      Dictionary<Int32, Int32> indexToValueDic;
      Dictionary<Int32, Int32> valueToIndexDic;
      List<Int32> valueList;
      #endregion

      #region PropertyChnaged
      public Int32 MinValue
      {
        get { return this.minValue; }
        set { this.minValue = value; RaisePropertyChanged("MinValue"); }
      }

      public Int32 MaxValue
      {
        get { return this.maxValue; }
        set { this.maxValue = value; RaisePropertyChanged("MaxValue"); }
      }

      public Int32 MinIndex
      {
        get { return this.minIndex; }
        set { this.minIndex = value; RaisePropertyChanged("MinIndex"); }
      }

      public Int32 MaxIndex
      {
        get { return this.maxIndex; }
        set { this.maxIndex = value; RaisePropertyChanged("MaxIndex"); }
      }

      public Dictionary<Int32, Int32> IndexToValueDic
      {
        get { return this.indexToValueDic; }
        set { this.indexToValueDic = value; RaisePropertyChanged("IndexToValueDic"); }
      }

      public Dictionary<Int32, Int32> ValueToIndexDic
      {
        get { return this.valueToIndexDic; }
        set { this.valueToIndexDic = value; RaisePropertyChanged("ValueToIndexDic"); }
      }

      public List<Int32> ValueList
      {
        get { return this.valueList; }
        set { this.valueList = value; RaisePropertyChanged("ValueList"); }
      }
      #endregion

      #region Function
      /// <summary>
      /// Full-range mode is signalled only by the missing index table, so every non-full Init must
      /// allocate it, even when the resulting set is empty.
      /// </summary>
      public Boolean IsFullRange
      {
        get
        {
          return this.indexToValueDic == null;
        }
      }

      /// <summary>
      /// Switches to contiguous mode; index 1 is min and the last index is the span length, e.g.
      /// min 3, max 7 gives MaxIndex 5. Clearing the tables is what makes IsFullRange true.
      /// </summary>
      public void InitFullRange(Int32 min, Int32 max)
      {
        MinValue = min;
        MaxValue = max;

        MinIndex = 1;
        // No check that max >= min; callers such as the FieldIndexMin and FieldIndexMax handlers
        // order the bounds before calling.
        MaxIndex = max - min + 1;

        this.IndexToValueDic = null;
        this.ValueToIndexDic = null;
        this.ValueList = null;
      }

      /// <summary>
      /// Builds the set startValue, startValue+step, ... inside the intersection of [min,max] and
      /// [minRange,maxRange]. For example min 1, max 10, range 3..20, step 3 gives values 3, 6, 9
      /// at indices 1..3. The step must be positive for the loop to advance.
      /// </summary>
      public void InitRange(Int32 min, Int32 max, Int32 minRange, Int32 maxRange, Int32 step)
      {
        this.ValueList = new List<Int32>();
        this.IndexToValueDic = new Dictionary<Int32, Int32>();
        this.ValueToIndexDic = new Dictionary<Int32, Int32>();

        // Clamps the requested range to the axis bounds from both sides before stepping.
        Int32 startValue = minRange > min ? minRange : min;
        Int32 endValue = maxRange < max ? maxRange : max;

        Int32 index = 1;
        // The last value may fall short of endValue when the span is not a multiple of step, e.g.
        // 3..10 step 3 stops at 9.
        for (Int32 i = startValue; i <= endValue; i += step)
        {
          this.valueList.Add(i);
          this.indexToValueDic.Add(index, i);
          this.valueToIndexDic.Add(i, index);

          index++;
        }

        // An empty set, such as a range lying wholly outside [min,max], leaves every bound at 0
        // but keeps the empty tables, so the item is still not full-range.
        MinValue = this.valueList.Count > 0 ? this.valueList[0] : 0;
        MaxValue = this.valueList.Count > 0 ? this.valueList[this.valueList.Count-1] : 0;
        MinIndex = this.indexToValueDic.Count > 0 ? 1 : 0;
        MaxIndex = this.indexToValueDic.Count > 0 ? this.indexToValueDic.Count : 0;
      }

      /// <summary>
      /// Keeps only selected values inside [min,max], sorted ascending, so index order follows
      /// value order. Each value may appear once, because Dictionary.Add rejects a repeated key.
      /// </summary>
      public void InitSelection(Int32 min, Int32 max, List<Int32> selection)
      {
        this.ValueList = new List<Int32>();
        this.IndexToValueDic = new Dictionary<Int32, Int32>();
        this.ValueToIndexDic = new Dictionary<Int32, Int32>();

        // Sorting is required: GetCorrectValue's nearest-value scan relies on valueList being
        // ascending.
        var setList = from item in selection where min <= item && item <= max orderby item select item;
        Int32 index = 1;
        foreach (var value in setList)
        {
          this.valueList.Add(value);
          this.indexToValueDic.Add(index, value);
          this.valueToIndexDic.Add(value, index);

          index++;
        }

        MinValue = this.valueList.Count > 0 ? valueList[0] : 0;
        MaxValue = this.valueList.Count > 0 ? valueList[this.valueList.Count - 1] : 0;
        MinIndex = this.indexToValueDic.Count > 0 ? 1 : 0;
        MaxIndex = this.indexToValueDic.Count > 0 ? this.indexToValueDic.Count : 0; 
      }

      /// <summary>
      /// Enumerates every integer from min to max except those in ignoreList, renumbering the
      /// survivors densely. For example 1..5 ignoring {2,4} gives 1, 3, 5 at indices 1, 2, 3.
      /// </summary>
      public void InitIgnoreSelection(Int32 min, Int32 max, HashSet<Int32> ignoreList)
      {
        this.ValueList = new List<Int32>();
        this.IndexToValueDic = new Dictionary<Int32, Int32>();
        this.ValueToIndexDic = new Dictionary<Int32, Int32>();

        Int32 index = 1;
        for (Int32 i = min; i <= max; i++)
        {
          // Skipped values take no index, so later values shift down and indices stay gap-free for
          // the slider.
          if (ignoreList.Contains(i))
          {
            continue;
          }

          this.valueList.Add(i);
          this.indexToValueDic.Add(index, i);
          this.valueToIndexDic.Add(i, index);
          index++;
        }

        MinValue = this.valueList.Count > 0 ? valueList[0] : 0;
        MaxValue = this.valueList.Count > 0 ? valueList[this.valueList.Count - 1] : 0;
        MinIndex = this.indexToValueDic.Count > 0 ? 1 : 0;
        MaxIndex = this.indexToValueDic.Count > 0 ? this.indexToValueDic.Count : 0;
      }

      /// <summary>
      /// Gives the slider position for a value: arithmetic in full-range mode, a table lookup
      /// otherwise.
      /// </summary>
      public Int32 GetValueToIndex(Int32 value)
      {
        if (IsFullRange)
        {
          // Example: MinValue 4, value 6 gives index 3. Values outside the span are not checked
          // and can give 0 or negative indices.
          return value - this.minValue + 1;
        }
        else
        {
          if(!this.valueToIndexDic.ContainsKey(value))
          {
            // A value not in the sparse set falls back to index 1, the first allowed value.
            return 1;
          }


          return this.valueToIndexDic[value];
        }
      }

      /// <summary>
      /// Inverse of GetValueToIndex, used when the user moves a slider.
      /// </summary>
      public Int32 GetIndexToValue(Int32 index)
      {
        if (IsFullRange)
        {
          // Example: MinValue 4, index 3 gives value 6.
          return index + this.minValue - 1;
        }
        else
        {
          if (!this.indexToValueDic.ContainsKey(index))
          {
            // An unknown index returns the literal value 1, not the first entry of the set.
            return 1;
          }

          return this.indexToValueDic[index];
        }
      }

      /// <summary>
      /// Returns the allowed value to snap to, or null when the value is already acceptable and
      /// needs no change. isUpper chooses the neighbour above instead of below when the value lies
      /// between two allowed values.
      /// </summary>
      public Int32? GetCorrectValue(Int32 value, Boolean isUpper = false)
      {
        if (IsFullRange)
        {
          // In contiguous mode only out-of-span values are corrected, by clamping to the nearer
          // end.
          if (value < MinValue)
          {
            return MinValue;
          }
          else if (value > MaxValue)
          {
            return MaxValue;
          }
          else
          {
            return null;
          }
        }
        else
        {
          // A value already in the set, or an empty set, gives null. An empty set therefore leaves
          // the caller's value unchanged.
          if (!this.valueToIndexDic.ContainsKey(value) && this.ValueList.Count > 0)
          {
            // The scan starts at the lowest allowed value, so a value below the whole set snaps to
            // the first entry in either direction.
            var currentValue = this.ValueList[0];
            foreach (var setValue in this.ValueList)
            {
              if (setValue < value)
              {
                currentValue = setValue;
              }
              else
              {
                // Example with set 3, 6, 9 and value 7: the scan keeps 6 as the last smaller
                // entry; downward it returns 6, upward it returns 9. Value 10 never reaches this
                // branch and yields 9.
                if (isUpper == false)
                {
                  break;
                }

                currentValue = setValue;   
                break;
              }
            }

            // Reached with the largest smaller value, or with the first larger one when isUpper is
            // set.
            return currentValue;
          }
          else
          {
            // Covers an in-set value and an empty sparse set; callers treat null as no change.
            return null;
          }
        }
      }

      /// <summary>
      /// Lazily yields the allowed values in order: a counted loop for a contiguous span, the
      /// stored list otherwise.
      /// </summary>
      public IEnumerable<Int32> GetValueList()
      {
        if (IsFullRange)
        {
          for (int i = this.minValue; i <= this.maxValue; i++)
          {
            yield return i;
          }
        }
        else
        {
          foreach (var item in this.valueList)
          {
            yield return item;
          }
        }
      }
      #endregion
    }
    
    /// <summary>
    /// Raised with the current well, timepoint, field, Z and the kind of change once a location
    /// change settles. The empty default handler lets it be invoked without a null check.
    /// </summary>
    public event Action<MeasurementWell, Int32, Int32, Int32, OperationType> Change_Location = (well, timepoint, field, Z, type) => { };
    /// <summary>
    /// Raised with the new setting after each RangeSetting change has been applied to all axes.
    /// </summary>
    public event Action<AnalysisRangeSetting> Change_RangeSetting = rangeSetting => { };

    /// <summary>
    /// Re-entrancy guards, one per axis. The dependency property and its slider index set each
    /// other; while a guard is up, the reverse update is skipped so the pair does not loop.
    /// </summary>
    private Boolean isChangingWell;
    private Boolean isChangingFieldIndex;
    private Boolean isChangingTimepoint;
    private Boolean isChangingZIndex;
    /// <summary>
    /// Set by each handler for the length of its work and restored afterwards. Nested handlers see
    /// it set and raise nothing, so only the outermost change raises Change_Location.
    /// </summary>
    private Boolean suspendChangeLocationEvent;

    /// <summary>
    /// After the markup loads, the container view model starts empty and the main panel binds to
    /// this control, so its bindings see the plain CLR properties below.
    /// </summary>
    public ImageLocationControl()
    {
      InitializeComponent();
      this.containerViewModel.Initialize(null, null);
      this.mainPanel.DataContext = this;
    }

    #region Dependency

    /// <summary>
    /// Holds the container and its wells; changing it rebuilds the field tables and the selectable
    /// wells.
    /// </summary>
    public static readonly DependencyProperty ContainerInfoProperty = DependencyProperty.Register(
        "ContainerInfo", typeof(Tuple<SampleContainer, List<MeasurementWell>>), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(null, OnContainerInfoChanged));
    /// <summary>
    /// コンテナ、ウェルプレート、ウェル情報
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("コンテナ、ウェルプレート、ウェル情報")]
    public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
    {
      get { return (Tuple<SampleContainer, List<MeasurementWell>>)GetValue(ContainerInfoProperty); }
      set { SetValue(ContainerInfoProperty, value); }
    }
    private static void OnContainerInfoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnContainerInfoChanged(args);
    }
    /// <summary>
    /// Rebuilds per-well field ranges before the well list, since UpdateAnalysisWells drops wells
    /// whose field set is empty. It then raises one Init location change.
    /// </summary>
    private void OnContainerInfoChanged(DependencyPropertyChangedEventArgs args)
    {
      // The previous state is kept rather than forced false, so a container change nested inside
      // another handler stays silent.
      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      try
      {
        // A missing RangeSetting passes null, which means every field and every well is allowed.
        this.UpdateAnalysisField(this.RangeSetting == null ? null : this.RangeSetting.AnalysisFields);
        this.UpdateAnalysisWells(this.RangeSetting == null ? null : this.RangeSetting.AnalysisWells);
        // The name is refreshed here too, because OnChageLocation raises nothing while
        // SelectWellName is null.
        this.UpdateSelectWellName();

        this.OnPropertyChanged("ContainerInfo");
      }
      finally
      {
        // Restored in finally, so an exception in the updates cannot leave later events suppressed
        // for good.
        this.suspendChangeLocationEvent = oldState;
        this.OnChageLocation(OperationType.Init);
      }
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Two-way by default, so snapping the well to an allowed one flows back to the bound source.
    /// </summary>
    public static readonly DependencyProperty SelectWellProperty = DependencyProperty.Register(
        "SelectWell", typeof(MeasurementWell), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectWellChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("ウェル")]
    public MeasurementWell SelectWell
    {
      get { return (MeasurementWell)GetValue(SelectWellProperty); }
      set { SetValue(SelectWellProperty, value); }
    }
    private static void OnSelectWellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnSelectWellChanged(args);
    }
    /// <summary>
    /// Snaps the new well onto the selectable list, syncs the well slider, and refreshes the name,
    /// the container highlight and the field range for that well, then raises a Well change.
    /// </summary>
    private void OnSelectWellChanged(DependencyPropertyChangedEventArgs args)
    {
      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      try
      {
        // Skipped when the change came from the WellIndex setter or from the snapping below, which
        // already hold the guard.
        if (!this.isChangingWell)
        {
          this.isChangingWell = true;
          // Direction of travel: a move to a higher WellID snaps to the next allowed well above
          // instead of below. It is false when either side is null.
          Boolean up = args.OldValue is MeasurementWell && args.NewValue is MeasurementWell &&
                       ((MeasurementWell)args.OldValue).WellID < ((MeasurementWell)args.NewValue).WellID;
          // This may set SelectWell again; the nested callback sees the guard and runs only the
          // refresh steps below.
          this.UpdateSelectWell(up);
          try
          {
            // The slider position is 1-based in the selectable list; the reverse update is blocked
            // by the guard still being held.
            if (this.SelectWell != null && this.ContainerInfo != null && this.ContainerInfo.Item2 != null && this.ContainerInfo.Item2.Count > 0)
            {
              this.WellIndex = this.CanSelecteMeasurementWell.IndexOf(this.SelectWell) + 1;
            }
            else
            {
              this.WellIndex = 1;
            }
          }
          finally
          {
            this.isChangingWell = false;
          }
        }
        // The steps below run for every well change, guarded or not, so the field range always
        // follows the current well.
        this.OnPropertyChanged("SelectWell");
        this.UpdateSelectWellName();
        this.UpdateSelectedContainerWell();

        // The field range must be switched to the new well before the field index is clamped
        // against it.
        this.UpdateFieldRangeItem();
        this.UpdateFieldIndex();
      }
      finally
      {
        this.suspendChangeLocationEvent = oldState;
        this.OnChageLocation(OperationType.Well);
      }
    }

    /// <summary>
    /// Picks the selectable well nearest the current one in WellID order, relying on the list being
    /// sorted by WellID. Example with IDs 2, 5, 8 and current 6: it gives 5, or 8 when isUpper is
    /// set; current 1 gives 2, current 9 gives 8.
    /// </summary>
    private void UpdateSelectWell(Boolean isUpper = false)
    {
      if (this.canSelecteMeasurementWell.Count == 0)
      {
        this.SelectWell = null;
      }
      else
      {
        // With no current well the first selectable well is chosen.
        var target = this.canSelecteMeasurementWell[0];
        if (this.SelectWell != null)
        {
          var current = this.SelectWell.WellID;
          // An exact WellID match wins at once; otherwise the scan stops at the first larger ID.
          foreach (var item in this.canSelecteMeasurementWell)
          {
            if (item.WellID < current)
            {
              target = item;
            }
            else if (item.WellID == current)
            {
              target = item;
              break;
            }
            else
            {
              // Downward keeps the last smaller ID found; a current well below every ID keeps the
              // first entry.
              if (!isUpper)
              {
                break;
              }
              target = item;
              break;
            }
          }
        }

        this.SelectWell = target;
      }
    }

    /// <summary>
    /// The auto field range follows the selected well: its per-well table when one exists,
    /// otherwise a full 1..FieldCount span, or 1..1 with no well.
    /// </summary>
    private void UpdateFieldRangeItem()
    {
      if (this.RangeSetting == null || 
          this.SelectWell == null ||
          !this.fieldIndexItemDic.ContainsKey(this.SelectWell))
      {
        var item = new LocationRangeItem();
        item.InitFullRange(1, this.SelectWell == null ? 1 : this.SelectWell.FieldCount);
        this.AutoFieldIndexItem = item;
      }
      else
      {
        // The stored item is shared, not copied, so it stays the same object that
        // UpdateAnalysisField built.
        this.AutoFieldIndexItem = this.fieldIndexItemDic[this.SelectWell].RangeItem;
      }
    }



    #endregion

    #region Dependency
    public static readonly DependencyProperty IsVisibleWellProperty = DependencyProperty.Register(
        "IsVisibleWell", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsVisibleWellChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Well行の表示")]
    public Boolean IsVisibleWell
    {
      get { return (Boolean)GetValue(IsVisibleWellProperty); }
      set { SetValue(IsVisibleWellProperty, value); }
    }
    private static void OnIsVisibleWellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsVisibleWellChanged(args);
    }
    private void OnIsVisibleWellChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsVisibleWell");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Two-way by default, so a timepoint snapped to an allowed value flows back to the bound
    /// source.
    /// </summary>
    public static readonly DependencyProperty TimepointProperty = DependencyProperty.Register(
        "Timepoint", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimepointChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("表示中の測定時系列")]
    public Int32 Timepoint
    {
      get { return (Int32)GetValue(TimepointProperty); }
      set { SetValue(TimepointProperty, value); }
    }
    private static void OnTimepointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnTimepointChanged(args);
    }
    /// <summary>
    /// Snaps the new timepoint onto the allowed set, moves the timepoint slider to match, then
    /// raises a Timepoint change.
    /// </summary>
    private void OnTimepointChanged(DependencyPropertyChangedEventArgs args)
    {
      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      try
      {
        if (!this.isChangingTimepoint)
        {
          this.isChangingTimepoint = true;
          // Moving up snaps to the next allowed value above. For example, with allowed 3, 6, 9, a
          // step from 3 to 4 lands on 6 rather than back on 3.
          this.UpdateTimepoint((Int32)args.OldValue < (Int32)args.NewValue);
          try
          {
            // Computed after the snap, so the slider shows the corrected value; the guard stops
            // the setter writing Timepoint back.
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
        this.suspendChangeLocationEvent = oldState;
        this.OnChageLocation(OperationType.Timepoint);
      }
    }

    /// <summary>
    /// Assigns the snapped value only when one is returned; assigning re-enters OnTimepointChanged,
    /// whose guard skips a second snap.
    /// </summary>
    private void UpdateTimepoint(Boolean isUpper = false)
    {
      var value = this.timepointItem.GetCorrectValue(this.Timepoint, isUpper);
      if (value.HasValue)
      {
        this.Timepoint = value.Value;
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty TimepointMinProperty = DependencyProperty.Register(
        "TimepointMin", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, OnTimepointMinChanged));
    /// <summary>
    /// 測定時系列最小値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("測定時系列最小値")]
    public Int32 TimepointMin
    {
      get { return (Int32)GetValue(TimepointMinProperty); }
      set { SetValue(TimepointMinProperty, value); }
    }
    private static void OnTimepointMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnTimepointMinChanged(args);
    }
    /// <summary>
    /// Keeps the timepoint range in line with the new lower bound.
    /// </summary>
    private void OnTimepointMinChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("TimepointMin");

      // Without a range setting the item is in full-range mode, so moving MinValue and recomputing
      // the length is enough. For example, min 2 and max 10 give MaxIndex 9.
      if (this.RangeSetting == null)
      {
        this.timepointItem.MinValue = this.TimepointMin;
        this.timepointItem.MaxIndex = this.TimepointMax - this.TimepointMin + 1;
      }
      else
      {
        // With a range setting the sparse set depends on both bounds, so it is rebuilt whole.
        this.UpdateAnalysisTimePoints(this.RangeSetting.AnalysisTimePoints);
      }
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Upper bound of the timepoint axis, defaulting to 65535; changes refresh the range the same
    /// way as the lower bound.
    /// </summary>
    public static readonly DependencyProperty TimepointMaxProperty = DependencyProperty.Register(
        "TimepointMax", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(65535, OnTimepointMaxChanged));
    /// <summary>
    /// 測定時系列最大値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("測定時系列最大値")]
    public Int32 TimepointMax
    {
      get { return (Int32)GetValue(TimepointMaxProperty); }
      set { SetValue(TimepointMaxProperty, value); }
    }
    private static void OnTimepointMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnTimepointMaxChanged(args);
    }
    private void OnTimepointMaxChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("TimepointMax");

      if (this.RangeSetting == null)
      {
        this.timepointItem.MaxValue = this.TimepointMax;
        this.timepointItem.MaxIndex = this.TimepointMax - this.TimepointMin + 1;
      }
      else
      {
        this.UpdateAnalysisTimePoints(this.RangeSetting.AnalysisTimePoints);
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsEnableTimepointProperty = DependencyProperty.Register(
        "IsEnableTimepoint", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsEnableTimepointChanged));
    /// <summary>
    /// 測定時系列の操作が許可されているか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("測定時系列の操作が許可されているか")]
    public Boolean IsEnableTimepoint
    {
      get { return (Boolean)GetValue(IsEnableTimepointProperty); }
      set { SetValue(IsEnableTimepointProperty, value); }
    }
    private static void OnIsEnableTimepointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsEnableTimepointChanged(args);
    }
    private void OnIsEnableTimepointChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsEnableTimepoint");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsVisibleTimepointProperty = DependencyProperty.Register(
        "IsVisibleTimepoint", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsVisibleTimepointChanged));
    /// <summary>
    /// 測定時系列を表示するか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("測定時系列を表示するか")]
    public Boolean IsVisibleTimepoint
    {
      get { return (Boolean)GetValue(IsVisibleTimepointProperty); }
      set { SetValue(IsVisibleTimepointProperty, value); }
    }
    private static void OnIsVisibleTimepointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsVisibleTimepointChanged(args);
    }
    private void OnIsVisibleTimepointChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsVisibleTimepoint");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Selects which field range is in force: the per-well auto item or the manual item built from
    /// FieldIndexMin and FieldIndexMax.
    /// </summary>
    public static readonly DependencyProperty FieldModeProperty = DependencyProperty.Register(
        "FieldMode", typeof(FieldModeType), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(FieldModeType.Auto, OnFieldModeChanged));
    public FieldModeType FieldMode
    {
      get { return (FieldModeType)GetValue(FieldModeProperty); }
      set { SetValue(FieldModeProperty, value); }
    }
    private static void OnFieldModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnFieldModeChanged(args);
    }
    /// <summary>
    /// Clamps the field index against the newly active item before announcing it. FieldIndexItem is
    /// raised too, since its value depends on FieldMode.
    /// </summary>
    private void OnFieldModeChanged(DependencyPropertyChangedEventArgs args)
    {
      this.UpdateFieldIndex();
      this.OnPropertyChanged("FieldMode");
      this.OnPropertyChanged("FieldIndexItem");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Two-way by default; its changes snap to the allowed fields of the active item.
    /// </summary>
    public static readonly DependencyProperty FieldIndexProperty = DependencyProperty.Register(
        "FieldIndex", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFieldIndexChanged));
    /// <summary>
    /// Field
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Field")]
    public Int32 FieldIndex
    {
      get { return (Int32)GetValue(FieldIndexProperty); }
      set { SetValue(FieldIndexProperty, value); }
    }
    private static void OnFieldIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnFieldIndexChanged(args);
    }
    /// <summary>
    /// Same guarded snap-and-sync pattern as the timepoint: snap FieldIndex, move FieldIndexSlider,
    /// then raise a Field change.
    /// </summary>
    private void OnFieldIndexChanged(DependencyPropertyChangedEventArgs args)
    {
      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      try
      {
        if (!this.isChangingFieldIndex)
        {
          this.isChangingFieldIndex = true;
          // An increasing change snaps upward, so stepping across an ignored field lands on the
          // next allowed one.
          this.UpdateFieldIndex((Int32)args.OldValue < (Int32)args.NewValue);
          try
          {
            // Uses whichever item FieldMode currently selects, so the slider position matches the
            // active range.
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
        this.suspendChangeLocationEvent = oldState;
        this.OnChageLocation(OperationType.Field);
      }
    }

    /// <summary>
    /// Shared clamp used after mode, bound, well and range changes. It snaps the field downward
    /// unless told otherwise.
    /// </summary>
    private void UpdateFieldIndex(Boolean isUpper = false)
    {
      var value = this.FieldIndexItem.GetCorrectValue(this.FieldIndex, isUpper);
      if (value.HasValue)
      {
        this.FieldIndex = value.Value;
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty FieldIndexMinProperty = DependencyProperty.Register(
        "FieldIndexMin", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, OnFieldIndexMinChanged));
    /// <summary>
    /// Field最小値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Field最小値")]
    public Int32 FieldIndexMin
    {
      get { return (Int32)GetValue(FieldIndexMinProperty); }
      set { SetValue(FieldIndexMinProperty, value); }
    }
    private static void OnFieldIndexMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnFieldIndexMinChanged(args);
    }
    /// <summary>
    /// Rebuilds the manual range with the upper bound lifted to at least the new minimum. For
    /// example, min 5 with max 3 gives the range 5..5.
    /// </summary>
    private void OnFieldIndexMinChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("FieldIndexMin");
      // The bounds are ordered here because InitFullRange does not check that max >= min.
      var max = this.FieldIndexMax > this.FieldIndexMin ? this.FieldIndexMax : this.FieldIndexMin;
      this.ManualFieldIndexItem.InitFullRange(this.FieldIndexMin, max);
      this.UpdateFieldIndex();
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty FieldIndexMaxProperty = DependencyProperty.Register(
        "FieldIndexMax", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, OnFieldIndexMaxChanged));
    /// <summary>
    /// Field最大値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Field最大値")]
    public Int32 FieldIndexMax
    {
      get { return (Int32)GetValue(FieldIndexMaxProperty); }
      set { SetValue(FieldIndexMaxProperty, value); }
    }
    private static void OnFieldIndexMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnFieldIndexMaxChanged(args);
    }
    /// <summary>
    /// Rebuilds the manual range with the lower bound dropped to at most the new maximum, then
    /// clamps the field index into it.
    /// </summary>
    private void OnFieldIndexMaxChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("FieldIndexMax");
      // Example: min 4 with a new max 2 gives the range 2..2.
      var min = this.FieldIndexMin < this.FieldIndexMax ? this.FieldIndexMin : this.FieldIndexMax;
      this.ManualFieldIndexItem.InitFullRange(min, this.FieldIndexMax);
      this.UpdateFieldIndex();
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsEnableFieldProperty = DependencyProperty.Register(
        "IsEnableField", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsEnableFieldChanged));
    /// <summary>
    /// Fieldの操作が許可されているか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Fieldの操作が許可されているか")]
    public Boolean IsEnableField
    {
      get { return (Boolean)GetValue(IsEnableFieldProperty); }
      set { SetValue(IsEnableFieldProperty, value); }
    }
    private static void OnIsEnableFieldChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsEnableFieldChanged(args);
    }
    private void OnIsEnableFieldChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsEnableField");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsVisibleFieldProperty = DependencyProperty.Register(
        "IsVisibleField", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsVisibleFieldChanged));
    /// <summary>
    /// Fieldの表示するか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Fieldの表示するか")]
    public Boolean IsVisibleField
    {
      get { return (Boolean)GetValue(IsVisibleFieldProperty); }
      set { SetValue(IsVisibleFieldProperty, value); }
    }
    private static void OnIsVisibleFieldChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsVisibleFieldChanged(args);
    }
    private void OnIsVisibleFieldChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsVisibleField");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty FieldMapVMProperty = DependencyProperty.Register(
        "FieldMapVM", typeof(FieldMapViewModel), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(null, OnFieldMapVMChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("選択Wellのフィールド配置があるもののViewModelを取得する")]
    public FieldMapViewModel FieldMapVM
    {
      get { return (FieldMapViewModel)GetValue(FieldMapVMProperty); }
      set { SetValue(FieldMapVMProperty, value); }
    }
    private static void OnFieldMapVMChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnFieldMapVMChanged(args);
    }
    private void OnFieldMapVMChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("FieldMapViewModel");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Z slice position; two-way by default, and its changes snap to the allowed Z values.
    /// </summary>
    public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register(
        "ZIndex", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZIndexChanged));
    /// <summary>
    /// Z
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Z")]
    public Int32 ZIndex
    {
      get { return (Int32)GetValue(ZIndexProperty); }
      set { SetValue(ZIndexProperty, value); }
    }
    private static void OnZIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnZIndexChanged(args);
    }
    /// <summary>
    /// Guarded snap-and-sync for Z, like the timepoint: snap ZIndex, move ZIndexSlider, then raise
    /// a Z change.
    /// </summary>
    private void OnZIndexChanged(DependencyPropertyChangedEventArgs args)
    {
      if (args.OldValue == args.NewValue)
      {
        return;
      }

      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      try
      {
        if (!this.isChangingZIndex)
        {
          this.isChangingZIndex = true;
          // An increasing change snaps upward to the next allowed slice.
          this.UpdateZIndex((Int32)args.OldValue < (Int32)args.NewValue);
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
        this.suspendChangeLocationEvent = oldState;
        this.OnChageLocation(OperationType.Z);
      }
    }

    /// <summary>
    /// Assigns only when GetCorrectValue returns a correction, which re-enters OnZIndexChanged
    /// under the guard.
    /// </summary>
    private void UpdateZIndex(Boolean isUpper = false)
    {
      var value = this.zIndexItem.GetCorrectValue(this.ZIndex, isUpper);
      if (value.HasValue)
      {
        this.ZIndex = value.Value;
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty ZIndexMinProperty = DependencyProperty.Register(
        "ZIndexMin", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, OnZIndexMinChanged));
    /// <summary>
    /// Z最小値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Z最小値")]
    public Int32 ZIndexMin
    {
      get { return (Int32)GetValue(ZIndexMinProperty); }
      set { SetValue(ZIndexMinProperty, value); }
    }
    private static void OnZIndexMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnZIndexMinChanged(args);
    }
    /// <summary>
    /// Updates the Z range for the new lower bound: it patches the full range in place, or rebuilds
    /// the stepped set when a range setting exists.
    /// </summary>
    private void OnZIndexMinChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("ZIndexMin");

      // Example in full-range mode: ZIndexMin 1 with ZIndexMax 5 gives MaxIndex 5.
      if (this.RangeSetting == null)
      {
        this.zIndexItem.MinValue = this.ZIndexMin;
        this.zIndexItem.MaxIndex = this.ZIndexMax - this.ZIndexMin + 1;
      }
      else
      {
        this.UpdateAnalysisZStack(this.RangeSetting.AnalysisZStack);
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty ZIndexMaxProperty = DependencyProperty.Register(
        "ZIndexMax", typeof(Int32), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(1, OnZIndexMaxChanged));
    /// <summary>
    /// Z最大値
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Z最大値")]
    public Int32 ZIndexMax
    {
      get { return (Int32)GetValue(ZIndexMaxProperty); }
      set { SetValue(ZIndexMaxProperty, value); }
    }
    private static void OnZIndexMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnZIndexMaxChanged(args);
    }
    private void OnZIndexMaxChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("ZIndexMax");

      if (this.RangeSetting == null)
      {
        this.zIndexItem.MaxValue = this.ZIndexMax;
        this.zIndexItem.MaxIndex = this.ZIndexMax - this.ZIndexMin + 1;
      }
      else
      {
        this.UpdateAnalysisZStack(this.RangeSetting.AnalysisZStack);
      }
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsEnableZProperty = DependencyProperty.Register(
        "IsEnableZ", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsEnableZChanged));
    /// <summary>
    /// Zの操作が許可されているか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Zの操作が許可されているか")]
    public Boolean IsEnableZ
    {
      get { return (Boolean)GetValue(IsEnableZProperty); }
      set { SetValue(IsEnableZProperty, value); }
    }
    private static void OnIsEnableZChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsEnableZChanged(args);
    }
    private void OnIsEnableZChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsEnableZ");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsVisibleZProperty = DependencyProperty.Register(
        "IsVisibleZ", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsVisibleZChanged));
    /// <summary>
    /// Zを表示するか
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("Zを表示するか")]
    public Boolean IsVisibleZ
    {
      get { return (Boolean)GetValue(IsVisibleZProperty); }
      set { SetValue(IsVisibleZProperty, value); }
    }
    private static void OnIsVisibleZChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsVisibleZChanged(args);
    }
    private void OnIsVisibleZChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsVisibleZ");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty ZIndexSelecterVMProperty = DependencyProperty.Register(
        "ZIndexSelecterVM", typeof(ZIndexSelecterViewModel), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(null, OnZIndexSelecterVMChanged));
    /// <summary>
    /// ZIndexSelecterのViewModel
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("ZIndexSelecterのViewModel")]
    public ZIndexSelecterViewModel ZIndexSelecterVM
    {
      get { return (ZIndexSelecterViewModel)GetValue(ZIndexSelecterVMProperty); }
      set { SetValue(ZIndexSelecterVMProperty, value); }
    }
    private static void OnZIndexSelecterVMChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnZIndexSelecterVMChanged(args);
    }
    private void OnZIndexSelecterVMChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("ZIndexSelecterViewModel");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IntensityInfoProperty = DependencyProperty.Register(
        "IntensityInfo", typeof(String), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata("----", OnIntensityInfoChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("輝度値情報表示Text")]
    public string IntensityInfo
    {
      get { return (string)GetValue(IntensityInfoProperty); }
      set { SetValue(IntensityInfoProperty, value); }
    }
    private static void OnIntensityInfoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIntensityInfoChanged(args);
    }
    private void OnIntensityInfoChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IntensityInfo");
    }
    #endregion

    #region Dependency
    public static readonly DependencyProperty IsVisibleIntensityInfoProperty = DependencyProperty.Register(
        "IsVisibleIntensityInfo", typeof(Boolean), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(true, OnIsVisibleIntensityInfoChanged));
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("輝度値情報を表示するか")]
    public Boolean IsVisibleIntensityInfo
    {
      get { return (Boolean)GetValue(IsVisibleIntensityInfoProperty); }
      set { SetValue(IsVisibleIntensityInfoProperty, value); }
    }
    private static void OnIsVisibleIntensityInfoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnIsVisibleIntensityInfoChanged(args);
    }
    private void OnIsVisibleIntensityInfoChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("IsVisibleIntensityInfo");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// Order of the location rows, given by the letters of the enum name; the default TWFZ matches
    /// the alignment field defaults.
    /// </summary>
    public static readonly DependencyProperty ControlAlignmentProperty = DependencyProperty.Register(
        "ControlAlignment", typeof(ControlAlignmentType), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(ControlAlignmentType.TWFZ, OnControlAlignmentChanged));
    public ControlAlignmentType ControlAlignment
    {
      get { return (ControlAlignmentType)GetValue(ControlAlignmentProperty); }
      set { SetValue(ControlAlignmentProperty, value); }
    }
    private static void OnControlAlignmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnControlAlignmentChanged(args);
    }
    /// <summary>
    /// Turns the enum name into a position per axis, read by the layout bindings.
    /// </summary>
    private void OnControlAlignmentChanged(DependencyPropertyChangedEventArgs args)
    {
      this.OnPropertyChanged("ControlAlignment");

      // Example: WFTZ gives Well 0, Field 1, Time 2, Z 3; TWFZ gives Time 0, Well 1, Field 2, Z 3.
      var alignment = args.NewValue.ToString();
      this.AlignmentWell = alignment.IndexOf("W");
      this.AlignmentTime = alignment.IndexOf("T");
      this.AlignmentField = alignment.IndexOf("F");
      this.AlignmentZ = alignment.IndexOf("Z");
    }
    #endregion

    #region Dependency
    /// <summary>
    /// The analysis range setting; a null setting allows every value on every axis.
    /// </summary>
    public static readonly DependencyProperty RangeSettingProperty = DependencyProperty.Register(
        "RangeSetting", typeof(AnalysisRangeSetting), typeof(ImageLocationControl),
        new FrameworkPropertyMetadata(null, OnRangeSettingChanged));
    /// <summary>
    /// 解析範囲
    /// </summary>
    [Bindable(true)]
    [Category("依存関係プロパティ")]
    [Description("解析範囲")]
    public AnalysisRangeSetting RangeSetting
    {
      get { return (AnalysisRangeSetting)GetValue(RangeSettingProperty); }
      set { SetValue(RangeSettingProperty, value); }
    }
    private static void OnRangeSettingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as ImageLocationControl).OnRangeSettingChanged(args);
    }
    /// <summary>
    /// Re-applies all four axis restrictions and resyncs the sliders. It then raises one Init
    /// location change and Change_RangeSetting.
    /// </summary>
    private void OnRangeSettingChanged(DependencyPropertyChangedEventArgs args)
    {
      Boolean oldState = this.suspendChangeLocationEvent;
      this.suspendChangeLocationEvent = true;

      // The setting is read once, so the same object is used for the updates and is the one passed
      // to Change_RangeSetting.
      AnalysisRangeSetting range = this.RangeSetting;
      try
      {
        if (range != null)
        {
          // Fields come before wells, because UpdateCanSelectWell reads the per-well field tables
          // to skip wells with no allowed fields.
          this.UpdateAnalysisField(range.AnalysisFields);
          this.UpdateAnalysisWells(range.AnalysisWells);
          this.UpdateAnalysisTimePoints(range.AnalysisTimePoints);
          this.UpdateAnalysisZStack(range.AnalysisZStack);
        }
        else
        {
          this.UpdateAnalysisField(null);
          this.UpdateAnalysisWells(null);
          this.UpdateAnalysisTimePoints(null);
          this.UpdateAnalysisZStack(null);
        }

        // Slider positions are recomputed from the current values, since the index mapping may
        // have changed even when the values did not.
        this.FieldIndexSlider = this.FieldIndexItem.GetValueToIndex(this.FieldIndex);
        this.TimepointIndex = this.timepointItem.GetValueToIndex(this.Timepoint);
        this.ZIndexSlider = this.zIndexItem.GetValueToIndex(this.ZIndex);

        this.OnPropertyChanged("RangeSetting");
      }
      finally
      {
        this.suspendChangeLocationEvent = oldState;
        // Raised in finally, so listeners get the location and the setting even if an update step
        // throws.
        this.OnChageLocation(OperationType.Init);
        // The event's empty default handler makes this call valid with no subscribers.
        this.Change_RangeSetting(range);
      }
    }
    #endregion

    #region  Field
    /// <summary>
    /// Drives the well-plate view; it is given the container and the selectable wells by
    /// UpdateAnalysisWells.
    /// </summary>
    MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();
    public MeasurementContainerViewModel ContainerViewModel
    {
      get { return this.containerViewModel; }
      set { this.containerViewModel = value; OnPropertyChanged("ContainerViewModel"); }
    }

    /// <summary>
    /// Axis positions; the defaults match the TWFZ alignment and are replaced whenever
    /// ControlAlignment changes.
    /// </summary>
    Int32 alignmentWell = 1;
    public Int32 AlignmentWell
    {
      get { return this.alignmentWell; }
      internal set { this.alignmentWell = value; OnPropertyChanged("AlignmentWell"); }
    }

    Int32 alignmentTime = 0;
    public Int32 AlignmentTime
    {
      get { return this.alignmentTime; }
      internal set { this.alignmentTime = value; OnPropertyChanged("AlignmentTime"); }
    }

    Int32 alignmentField = 2;
    public Int32 AlignmentField
    {
      get { return this.alignmentField; }
      internal set { this.alignmentField = value; OnPropertyChanged("AlignmentField"); }
    }

    Int32 alignmentZ = 3;
    public Int32 AlignmentZ
    {
      get { return this.alignmentZ; }
      internal set { this.alignmentZ = value; OnPropertyChanged("AlignmentZ"); }
    }
    #endregion

    #region 

    /// <summary>
    /// 現在選択可能としているMeasurementWell
    /// </summary>
    private List<MeasurementWell> canSelecteMeasurementWell = new List<MeasurementWell>();

    /// <summary>
    /// 現在選択可能としているMeasurementWell
    /// </summary>
    public List<MeasurementWell> CanSelecteMeasurementWell
    {
      get { return this.canSelecteMeasurementWell; }
      set { this.canSelecteMeasurementWell = value; OnPropertyChanged("CanSelecteMeasurementWell"); }
    }

    /// <summary>
    /// 1-based position of SelectWell in CanSelecteMeasurementWell, bound to the well slider.
    /// </summary>
    Int32 wellIndex = 1;
    public Int32 WellIndex
    {
      get { return this.wellIndex; }
      // Stores and announces the index first, then selects the matching well unless a well change
      // is already in progress.
      set
      {
        this.wellIndex = value;
        OnPropertyChanged("WellIndex");
        // The guard makes the resulting OnSelectWellChanged skip its own snapping, because the
        // well chosen here is already selectable.
        if (!this.isChangingWell)
        {
          this.isChangingWell = true;
          try
          {
            // An empty list clears the selection; otherwise the index must lie between 1 and the
            // list count.
            this.SelectWell = this.CanSelecteMeasurementWell.Count > 0 ? this.CanSelecteMeasurementWell[this.WellIndex - 1] : null;
          }
          finally
          {
            this.isChangingWell = false;
          }
        }
      }
    }
    /// <summary>
    /// Slider bounds; UpdateAnalysisWells keeps the maximum at least 1, even when no well is
    /// selectable.
    /// </summary>
    Int32 wellIndexMin = 1;
    public Int32 WellIndexMin
    {
      get { return this.wellIndexMin; }
      set { this.wellIndexMin = value; OnPropertyChanged("WellIndexMin"); }
    }

    Int32 wellIndexMax = 1;
    public Int32 WellIndexMax
    {
      get { return this.wellIndexMax; }
      set { this.wellIndexMax = value; OnPropertyChanged("WellIndexMax"); }
    }
    #endregion

    #region SelectWell 表示名称
    /// <summary>
    /// Text for the current well. It stays null until UpdateSelectWellName first runs, and
    /// OnChageLocation raises nothing while it is null.
    /// </summary>
    private String selectWellName;
    public String SelectWellName
    {
      get { return this.selectWellName; }
      set { this.selectWellName = value; OnPropertyChanged("SelectWellName"); }
    }

    /// <summary>
    /// Only announces a real change, since UpdateSelectWellName sets it on every call.
    /// </summary>
    private Int32 wellViewWidth = 60;
    public Int32 WellViewWidth
    {
      get { return this.wellViewWidth; }
      set
      {
        if (this.wellViewWidth != value)
        {
          this.wellViewWidth = value;
          OnPropertyChanged("WellViewWidth");
        }
      }
    }
    #endregion

    #region Field
    /// <summary>
    /// FIndexSelecterの値
    /// </summary>
    private Int32 fieldIndexSlider = 1;
    /// <summary>
    /// Slider position on the field axis. Setting it converts the index to a value through the
    /// active item and writes FieldIndex, unless a field change is already running.
    /// </summary>
    public Int32 FieldIndexSlider
    {
      get { return this.fieldIndexSlider; }
      set
      {
        // Stored before FieldIndex is written, so the nested OnFieldIndexChanged reads the new
        // position and skips its own slider sync.
        this.fieldIndexSlider = value;
        if (!this.isChangingFieldIndex)
        {
          this.isChangingFieldIndex = true;
          try
          {
            this.FieldIndex = this.FieldIndexItem.GetIndexToValue(this.fieldIndexSlider);
          }
          finally
          {
            this.isChangingFieldIndex = false;
          }
        }
        OnPropertyChanged("FieldIndexSlider");
      }
    }

 
    /// <summary>
    /// The field range in force, selected by FieldMode; the setters of both backing items raise its
    /// change as well.
    /// </summary>
    public LocationRangeItem FieldIndexItem
    {
      get
      {
        return this.FieldMode == FieldModeType.Auto ? autoFieldIndexItem : manualFieldIndexItem;
      }
    }

    /// <summary>
    /// Per-well field state: ignored field numbers, and the range built from them by
    /// InitIgnoreSelection.
    /// </summary>
    public class FieldLocationRangeItem : ViewModelBase
    {
      public HashSet<Int32> IgnoreList
      {
        get { return ignoreList; }
        set { ignoreList = value; RaisePropertyChanged("IgnoreList"); }
      }
      HashSet<Int32> ignoreList = new HashSet<Int32>();

      public LocationRangeItem RangeItem
      {
        get { return rangeItem; }
        set { rangeItem = value; RaisePropertyChanged("RangeItem"); }
      }
      LocationRangeItem rangeItem = new LocationRangeItem();
    }

    /// <summary>
    /// One entry per well in the current container, filled only in the select-wells-and-fields mode
    /// of UpdateAnalysisField. A well with no entry is treated as having all of its fields allowed.
    /// </summary>
    private Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic = new Dictionary<MeasurementWell, FieldLocationRangeItem>();
    public Dictionary<MeasurementWell, FieldLocationRangeItem> FieldIndexItemDic
    {
      get { return this.fieldIndexItemDic; }
      set { this.fieldIndexItemDic = value; OnPropertyChanged("FieldIndexItemDic"); }
    }

    /// <summary>
    /// Range used in Auto mode; it is replaced by UpdateAnalysisField and UpdateFieldRangeItem as
    /// the well or setting changes.
    /// </summary>
    LocationRangeItem autoFieldIndexItem = new LocationRangeItem();
    public LocationRangeItem AutoFieldIndexItem
    {
      get { return this.autoFieldIndexItem; }
      set { this.autoFieldIndexItem = value; OnPropertyChanged("AutoFieldIndexItem"); OnPropertyChanged("FieldIndexItem"); }
    }

    /// <summary>
    /// Range used in Manual mode, rebuilt from FieldIndexMin and FieldIndexMax.
    /// </summary>
    LocationRangeItem manualFieldIndexItem = new LocationRangeItem();
    public LocationRangeItem ManualFieldIndexItem
    {
      get { return this.manualFieldIndexItem; }
      set { this.manualFieldIndexItem = value; OnPropertyChanged("ManualFieldIndexItem"); OnPropertyChanged("FieldIndexItem"); }
    }
    #endregion

    #region Timepoint
    /// <summary>
    /// 測定時系列を示すSlider
    /// </summary>
    private Int32 timepointIndex = 1;
    /// <summary>
    /// Slider position on the timepoint axis. Setting it writes the mapped Timepoint unless a
    /// timepoint change is already in progress.
    /// </summary>
    public Int32 TimepointIndex
    {
      get { return this.timepointIndex; }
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
        OnPropertyChanged("TimepointIndex");
      }
    }

    /// <summary>
    /// Allowed timepoints, configured by UpdateAnalysisTimePoints or patched by the bound handlers.
    /// </summary>
    private LocationRangeItem timepointItem = new LocationRangeItem();
    public LocationRangeItem TimepointItem
    {
      get { return this.timepointItem; }
      set { this.timepointItem = value; OnPropertyChanged("TimepointItem"); }
    }
    #endregion

    #region ZIndex
    /// <summary>
    /// ZIndexSelecterの値
    /// </summary>
    private Int32 zIndexSlider = 1;
    /// <summary>
    /// Slider position on the Z axis. Setting it writes the mapped ZIndex unless a Z change is
    /// already in progress.
    /// </summary>
    public Int32 ZIndexSlider
    {
      get { return this.zIndexSlider; }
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
        OnPropertyChanged("ZIndexSlider");
      }
    }

    /// <summary>
    /// Allowed Z slices, configured by UpdateAnalysisZStack or patched by the bound handlers.
    /// </summary>
    private LocationRangeItem zIndexItem = new LocationRangeItem();
    public LocationRangeItem ZIndexItem
    {
      get { return this.zIndexItem; }
      set { this.zIndexItem = value; OnPropertyChanged("ZIndexItem"); }
    }

    #endregion

    #region Event
    /// <summary>
    /// Handles the container control's well-grid initialization. When a container is set and
    /// SetMeasurementWell returns true, it highlights the selected well, or the container's first
    /// well when none is selected yet.
    /// </summary>
    private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
    {
      // The name is refreshed below even when this condition fails.
      if (this.ContainerInfo != null && this.ContainerViewModel != null &&
          this.ContainerViewModel.SetMeasurementWell(welldata))
      {
        var list = new List<Region.PointInt>();

        // The first well comes from the container's full list, not the selectable list.
        if (this.ContainerInfo.Item2 != null &&
            this.ContainerInfo.Item2.Count > 0 &&
            this.SelectWell == null)
        {
          var first = this.ContainerInfo.Item2.First();
          list.Add(new Region.PointInt() { X = first.Well.Column, Y = first.Well.Row });
        }
        else if (this.SelectWell != null)
        {
          list.Add(new Region.PointInt() { X = this.SelectWell.Well.Column, Y = this.SelectWell.Well.Row });
        }
        this.ContainerViewModel.SelectedWellList = list;
      }

      this.UpdateSelectWellName();
    }

    /// <summary>
    /// Copies a well picked on the plate into SelectWell, which then snaps and raises a Well
    /// change. Deselection events are ignored.
    /// </summary>
    private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl control, MeasurementContainerControl.WellData selectWell)
    {
      if (selectWell != null && selectWell.Selected)
      {
        this.ContainerViewModel.SelectedWellList = new List<Region.PointInt> { new Region.PointInt() { X = selectWell.Column, Y = selectWell.Row } };
        // Single requires exactly one well in the view model's list at the clicked column and row.
        this.SelectWell = this.ContainerViewModel.MeasurementWellList.Single(item => item.Well.Column == selectWell.Column && item.Well.Row == selectWell.Row);
      }
    }

    /// <summary>
    /// Raises Change_Location for the current location, unless a change is still in progress or no
    /// well name exists yet.
    /// </summary>
    private void OnChageLocation(OperationType type)
    {
      if (!this.suspendChangeLocationEvent && this.SelectWellName != null)
      {
        // Init changes skip the DoEvents call; every other change type makes it before queuing.
        if (type != OperationType.Init)
        {
          UIThreadUtil.DoEvents();
        }

        // The event is raised from a pool thread through Dispatcher.Invoke, so listeners run on
        // the UI thread after the current handler has returned.
        System.Threading.ThreadPool.QueueUserWorkItem(context =>
        {
          Action action = new Action(() =>
          {
            // The location is read when the queued action runs, not when it was queued, so it
            // reflects any changes made in between.
            this.Change_Location(this.SelectWell, this.Timepoint, this.FieldIndex, this.ZIndex, type);
          });
          // Without an Application, such as in a host that has none, the event is not raised.
          if (Application.Current != null)
          {
            Application.Current.Dispatcher.Invoke(action);
          }
        });
      }
    }
    #endregion

    #region UpdateSetting

    /// <summary>
    /// Moves the plate highlight to the selected well; with no container or no well the old
    /// highlight stays.
    /// </summary>
    private void UpdateSelectedContainerWell()
    {
      if (this.ContainerInfo != null && this.ContainerViewModel != null && this.SelectWell != null)
      {
        var list = new List<Region.PointInt>();
        list.Add(new Region.PointInt() { X = this.SelectWell.Well.Column, Y = this.SelectWell.Well.Row });
        this.ContainerViewModel.SelectedWellList = list;
      }
    }

    /// <summary>
    /// Builds the well label in the view model's caption mode with "." as the separator, and sizes
    /// the label column to fit.
    /// </summary>
    private void UpdateSelectWellName()
    {
      if (this.SelectWell != null && this.ContainerViewModel != null)
      {
        this.SelectWellName = WellNameConvertor.ColRowToWellName(this.SelectWell.Well.Column, this.SelectWell.Well.Row,
            this.ContainerViewModel.WellCaptionMode, ".");
      }
      else
      {
        // With no selected well, the label of the well at column 1, row 1 is shown.
        this.SelectWellName = WellNameConvertor.ColRowToWellName(1, 1,
            this.ContainerViewModel.WellCaptionMode, ".");
      }

      // Normal caption mode uses a 60-wide column; any other mode uses 75.
      this.WellViewWidth = this.ContainerViewModel.WellCaptionMode == WellNameConvertor.ConvertMode.Normal ? 60 : 75;
    }

    /// <summary>
    /// Rebuilds the selectable-well list, the well slider bounds and the plate view, then snaps
    /// SelectWell and WellIndex onto the new list.
    /// </summary>
    private void UpdateAnalysisWells(AnalysisWells setting)
    {
      // The list is cleared in place before it is refilled, because UpdateCanSelectWell only
      // appends.
      this.canSelecteMeasurementWell.Clear();

      // Without a container the slider collapses to 1..1 and the plate view is emptied.
      if (this.ContainerInfo == null)
      {
        this.WellIndex = 1;
        this.WellIndexMin = 1;
        this.WellIndexMax = 1;

        this.ContainerViewModel.Initialize(null, null);
      }
      else
      {
        // Ordering by WellID is required: UpdateSelectWell's nearest-well scan assumes an
        // ascending list.
        var infoList = from item in this.ContainerInfo.Item2 orderby item.WellID select item;
        if (setting == null)
        {
          this.canSelecteMeasurementWell.AddRange(infoList);
        }
        else
        {
          // The list is passed by ref, but the helper only appends to it.
          ImageLocationControl.UpdateCanSelectWell(setting, this.ContainerInfo, this.fieldIndexItemDic, ref this.canSelecteMeasurementWell);
        }

        this.WellIndexMin = 1;
        // An empty selection still gives a 1..1 slider range.
        this.WellIndexMax = this.canSelecteMeasurementWell.Count == 0 ? 1 : this.canSelecteMeasurementWell.Count;

        if (this.ContainerInfo != null)
        {
          // The plate view receives only the selectable wells, so it shows just those as
          // available.
          this.ContainerViewModel.Initialize(this.ContainerInfo.Item1, this.canSelecteMeasurementWell);
        }
        else
        {
          this.ContainerViewModel.Initialize(null, null);
        }

        // Snaps downward by default, so a well that is no longer selectable is replaced by the
        // nearest lower allowed well.
        this.UpdateSelectWell();
        // 0 appears only when the list is empty and SelectWell is null; the WellIndex setter then
        // selects null.
        this.WellIndex = this.CanSelecteMeasurementWell.Contains(this.SelectWell) ?
          this.CanSelecteMeasurementWell.IndexOf(this.SelectWell) + 1 : 0;
      }
    }

    /// <summary>
    /// Appends, in WellID order, each container well whose number is marked for analysis and that
    /// has at least one allowed field. It does not clear the target list first.
    /// </summary>
    public static void UpdateCanSelectWell(AnalysisWells setting, Tuple<SampleContainer, List<MeasurementWell>> containerInfo, 
      Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic, ref List<MeasurementWell> canSelecteMeasurementWell)
    {
      // Sorting keeps the appended wells in the order UpdateSelectWell expects.
      var infoList = from item in containerInfo.Item2 orderby item.WellID select item;

      // Keyed by well number, so each number may appear only once in the setting.
      var wellNumberDic = new Dictionary<Int32, AnalysisWell>();
      foreach (var setWell in setting)
      {
        wellNumberDic.Add(setWell.Number, setWell);
      }

      foreach (var item in infoList)
      {
        // A well missing from the setting is not analysed.
        var isAnalysis = wellNumberDic.ContainsKey(item.WellID) && wellNumberDic[item.WellID].IsAnalysis;
        // A well with no field entry counts as allowing all fields; a sparse entry must keep at
        // least one field, e.g. a 4-field well ignoring 1..4 is dropped.
        var canSelect = !fieldIndexItemDic.ContainsKey(item) ||
                        (fieldIndexItemDic.ContainsKey(item) &&
                        (fieldIndexItemDic[item].RangeItem.IsFullRange || fieldIndexItemDic[item].RangeItem.ValueList.Count > 0));
        
        if (isAnalysis && canSelect)
        {
          canSelecteMeasurementWell.Add(item);
        }
      }
      
    }

    /// <summary>
    /// Rebuilds the field state for the current container and sets the auto field range for the
    /// selected well.
    /// </summary>
    private void UpdateAnalysisField(AnalysisFields setting)
    {
      // Cleared first, so a missing container or an all-fields setting leaves no per-well entries
      // and every well counts as fully allowed.
      this.fieldIndexItemDic.Clear();

      // Returns before UpdateFieldIndex, leaving the auto range as it was.
      if (this.ContainerInfo == null)
      {
        return;
      }
      else if (setting == null || setting.FieldTarget == FieldTargetType.All)
      {
        // All fields allowed: the range spans the selected well's FieldCount, or 1..1 with no
        // well. This path also returns before UpdateFieldIndex.
        var item = new LocationRangeItem();
        item.InitFullRange(1, this.SelectWell == null ? 1 : this.SelectWell.FieldCount);
        this.AutoFieldIndexItem = item;
        return;
      }
      else
      {
        // Fills one entry per container well, with its ignored fields applied.
        UpdateCanSelectFieldEachWell_SelectMode(setting, this.ContainerInfo, ref this.fieldIndexItemDic);

        // Only this select-mode branch reaches the field clamp below; the other branches return
        // early.
        if (this.SelectWell == null || !this.fieldIndexItemDic.ContainsKey(this.SelectWell))
        {
          var item = new LocationRangeItem();
          item.InitFullRange(1,1);
          this.AutoFieldIndexItem = item;
        }
        else
        {
          // The selected well has an entry here; a well of a previous container has none and
          // takes the 1..1 range above.
          this.AutoFieldIndexItem = this.fieldIndexItemDic[this.SelectWell].RangeItem;
        }
      }
      // Snaps FieldIndex downward into the new auto range, or into the manual range when FieldMode
      // is Manual.
      this.UpdateFieldIndex();
    }

    /// <summary>
    /// 現在選択が可能なFieldのリストを更新する
    /// </summary>
    /// <param name="setting">解析範囲設定情報</param>
    /// <param name="containerInfo">コンテナ情報</param>
    /// <param name="fieldIndexItemDic">Wellごとに選択可能なFieldの更新を行うIndex管理オブジェクトDictionary</param>
    public static void UpdateCanSelectFieldEachWell(AnalysisFields setting, Tuple<SampleContainer, List<MeasurementWell>> containerInfo,
      ref Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic)
    {
      // Cleared here, because the select-mode helper adds entries without clearing.
      fieldIndexItemDic.Clear();

      // In all-fields mode every well still gets an entry, spanning 1..FieldCount.
      if (setting.FieldTarget == FieldTargetType.All)
      {
        // 全Well全Field

        foreach (var well in containerInfo.Item2)
        {
          // A full-range entry always passes the selectability check in UpdateCanSelectWell.
          var info = new FieldLocationRangeItem();
          info.RangeItem.InitFullRange(1, well.FieldCount);

          fieldIndexItemDic.Add(well, info);
        }
      }
      else
      {
        // Any other target uses the per-well ignore lists.
        UpdateCanSelectFieldEachWell_SelectMode(setting, containerInfo, ref fieldIndexItemDic);
      }
    }

    /// <summary>
    /// 「Select Wells And Fields」モードの場合の現在選択が可能なFieldのリストを更新する
    /// </summary>
    /// <param name="setting">解析範囲設定情報</param>
    /// <param name="containerInfo">コンテナ情報</param>
    /// <param name="fieldIndexItemDic">Wellごとに選択可能なFieldの更新を行うIndex管理オブジェクトDictionary</param>
    internal static void UpdateCanSelectFieldEachWell_SelectMode(AnalysisFields setting, Tuple<SampleContainer, List<MeasurementWell>> containerInfo,
      ref Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexItemDic)
    {
      // Select Wells And Fields

      foreach (var well in containerInfo.Item2)
      {
        // Each well starts from the fields ignored in every well, held in SameIgnoreFields.
        var info = new FieldLocationRangeItem();
        // A HashSet absorbs a field number listed twice.
        foreach (var item in setting.SameIgnoreFields)
        {
          info.IgnoreList.Add(item);
        }
        fieldIndexItemDic.Add(well, info);
      }

      // The setting's entries are grouped by well position, so each well's own ignored fields are
      // added in one pass.
      foreach (var ignoreField in from ignore in setting group ignore by new { ignore.Column, ignore.Row })
      {
        // SingleOrDefault allows at most one container well at a given column and row; ignore
        // entries for positions with no well are skipped.
        var well = fieldIndexItemDic.Keys.SingleOrDefault(item => item.Well.Column == ignoreField.Key.Column && item.Well.Row == ignoreField.Key.Row);

        if (well != null)
        {
          foreach (var ignore in ignoreField)
          {
            fieldIndexItemDic[well].IgnoreList.Add(ignore.Number);
          }
        }
      }

      // Ranges are built only after both ignore sources are merged. For example, FieldCount 4 with
      // ignores {1, 3} gives fields 2 and 4 at slider positions 1 and 2.
      foreach (var item in fieldIndexItemDic)
      {
        // Field numbering starts at 1 for every well, whatever its FieldCount.
        item.Value.RangeItem.InitIgnoreSelection(1, item.Key.FieldCount, item.Value.IgnoreList);
      }
    }
    /// <summary>
    /// Configures the timepoint axis from the setting within TimepointMin..TimepointMax, then snaps
    /// Timepoint when the set is sparse.
    /// </summary>
    private void UpdateAnalysisTimePoints(AnalysisTimePoints setting)
    {
      // A full range skips the snap, so a timepoint outside the span is left for
      // OnTimepointChanged to clamp on its next change.
      if (setting == null || setting.TimePointTarget == TimePointTargetType.All)
      {
        this.timepointItem.InitFullRange(this.TimepointMin, this.TimepointMax);
      }
      else if (setting.TimePointTarget == TimePointTargetType.Range)
      {
        // Range mode steps from the clamped range start, e.g. bounds 1..20 with range 5..12 and
        // step 3 give 5, 8, 11.
        this.timepointItem.InitRange(this.TimepointMin, this.TimepointMax,
          setting.TimePointRange.Min, setting.TimePointRange.Max, setting.Step);
        this.UpdateTimepoint();
      }
      else
      {
        // Any other target is treated as an explicit list of timepoints, filtered to the bounds.
        this.timepointItem.InitSelection(this.TimepointMin, this.TimepointMax, setting.SelectionTimePoint);
        this.UpdateTimepoint();
      }
    }

    /// <summary>
    /// Configures the Z axis: the full span when unset or set to all, otherwise a stepped range,
    /// after which ZIndex is snapped.
    /// </summary>
    private void UpdateAnalysisZStack(AnalysisZStack setting)
    {
      if (setting == null || setting.ZStackTarget == ZStackTargetType.All)
      {
        this.zIndexItem.InitFullRange(this.ZIndexMin, this.ZIndexMax);
      }
      else
      {
        // Any target other than All is read as a stepped range; there is no explicit-list case for
        // Z.
        this.zIndexItem.InitRange(this.ZIndexMin, this.ZIndexMax, setting.ZStackRange.Min, setting.ZStackRange.Max, setting.Step);
        this.UpdateZIndex();
      }
    }
    #endregion

    #region Events
    /// <summary>
    /// Marks the press as handled, so it does not bubble up to parent elements.
    /// </summary>
    private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;
    }
    #endregion

    #region Undocumented
    /// <summary>
    /// The attribute applies to the event's backing field, keeping handlers out of serialization.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };
    /// <summary>
    /// On a background thread with an Application present, the notification is posted to the UI
    /// dispatcher without waiting; otherwise it is raised at once on the calling thread.
    /// </summary>
    public void OnPropertyChanged(String name)
    {
      // Posting is asynchronous, so a property set from a background thread is announced later,
      // after the caller has moved on.
      if ((Application.Current != null) && System.Threading.Thread.CurrentThread.IsBackground)
      {
        Action func = new Action(() =>
        {
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        });
        Application.Current.Dispatcher.BeginInvoke(func);
      }
      else
      {
        // The empty default handler means this direct call needs no null check.
        this.PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    /// <summary>
    /// Each name spells the row order, one letter per axis, read by OnControlAlignmentChanged.
    /// </summary>
    public enum ControlAlignmentType
    {
      WFTZ,
      TWFZ,
      WTFZ
    }

    /// <summary>
    /// Auto uses the per-well field range; Manual uses FieldIndexMin..FieldIndexMax.
    /// </summary>
    public enum FieldModeType
    {
      Auto,
      Manual
    }

    /// <summary>
    /// Passed with Change_Location to say which change caused it: Init for container or range
    /// rebuilds, and one value each for well, timepoint, field and Z moves.
    /// </summary>
    public enum OperationType
    {
      Init,
      Well,
      Timepoint,
      Field,
      Z,
      // Named by the view models (other versions' change types); this control raises none of them.
      All,
      Begin,
      Both,
      None,
      ChangeButtonState
    }
    #endregion
  }
}
