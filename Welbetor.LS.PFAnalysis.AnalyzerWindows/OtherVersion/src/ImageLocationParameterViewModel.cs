/*
 * Holds the image-location state of the measurement being viewed: its block, container wells, and
 * field and Z bounds. When analysis data is available, it also holds the protocol's analysis range
 * and derives from it the wells, per-well fields, time points and Z indices that range allows. The
 * derived lists are built lazily in their getters and set back to null whenever an input they
 * depend on is set, so the next read rebuilds them. Initialize copies bounds from the viewed
 * block, and the analysis-data change event, subscribed in the constructor and released in
 * Dispose, switches the range on or off. ChangeAutoPlayMode and ChangeDefaultMode reset the field
 * and Z bounds for auto-play and report whether the chosen axis has anything to play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.Enums;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageLocationParameterViewModel : ViewModelBase, IDisposable
    {
        #region Provider
        // Singleton to get accessable to global context
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        #endregion

        #region Properties

        // Block
        private MeasurementBlock block;
        public MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                RaisePropertyChanged(() => this.Block);
                // Dropping the cached time-point list makes the next read recompute it from the
                // new block's TMin and TMax.
                TimepointListOFAnalysisRange = null;
            }
        }

        // Container Total Well Information
        private System.Tuple<SampleContainer, List<MeasurementWell>> containerInfo;
        public System.Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            {
                containerInfo = value;
                RaisePropertyChanged(() => this.ContainerInfo);
                // Clears only the cached well list; the next read rebuilds it against the new
                // container's wells.
                WellOFAnalysisRange = null;
            }
        }

        // Z Target By Protocol
        private Welbetor.LS.PFAnalysis.Model.ZTargetEnum zTarget;
        public Welbetor.LS.PFAnalysis.Model.ZTargetEnum ZTarget
        {
            get { return zTarget; }
            set
            {
                zTarget = value;
                RaisePropertyChanged(() => this.ZTarget);
            }
        }

        // Field Mode
        private FieldModeType fieldMode;
        public FieldModeType FieldMode
        {
            get { return fieldMode; }
            set
            {
                fieldMode = value;
                RaisePropertyChanged(() => this.FieldMode);
            }
        }

        // Field Min
        private int f_Min = 1;
        public int F_Min
        {
            get { return f_Min; }
            set
            {
                f_Min = value;
                RaisePropertyChanged(() => this.F_Min);
                // Any change to a field bound discards the per-well field map so it is rebuilt on
                // the next read.
                FieldIndexOfAnalysisRange = null;
            }
        }

        // Field Max
        private int f_Max = 1;
        public int F_Max
        {
            get { return f_Max; }
            set
            {
                f_Max = value;
                RaisePropertyChanged(() => this.F_Max);
                FieldIndexOfAnalysisRange = null;
            }
        }

        // Z Min
        private int z_Min = 1;
        public int Z_Min
        {
            get { return z_Min; }
            set
            {
                z_Min = value;
                RaisePropertyChanged(() => this.Z_Min);
                // The Z list is built from Z_Min and Z_Max, so changing either bound discards it
                // for recomputation.
                ZIndexListOFAnalysisRange = null;
            }
        }

        // Z Max
        private int z_Max = 1;
        public int Z_Max
        {
            get { return z_Max; }
            set
            {
                z_Max = value;
                RaisePropertyChanged(() => this.Z_Max);
                ZIndexListOFAnalysisRange = null;
            }
        }

        // Current Analysis Location Selected
        private bool isAnalyzedLocation = true;
        public bool IsAnalyzedLocation
        {
            get { return isAnalyzedLocation; }

            set
            {
                isAnalyzedLocation = value;
                RaisePropertyChanged(() => this.IsAnalyzedLocation);
                // RangeSetting and UsingRangeSetting are derived from this flag, so bindings on
                // them are notified as well.
                RaisePropertyChanged(() => this.RangeSetting);
                RaisePropertyChanged(() => this.UsingRangeSetting);
            }
        }

        // Can Using Analysis Location Selected
        private bool isEnableAnalyzedLocation = false;
        public bool IsEnableAnalyzedLocation
        {
            get { return isEnableAnalyzedLocation; }

            set
            {
                isEnableAnalyzedLocation = value;
                RaisePropertyChanged(() => this.IsEnableAnalyzedLocation);
                RaisePropertyChanged(() => this.RangeSetting);
                RaisePropertyChanged(() => this.UsingRangeSetting);
            }
        }

        // Use Location Range Setting By Protocol
        public bool UsingRangeSetting
        {
            // Both flags must be true. With the default IsAnalyzedLocation of true but
            // IsEnableAnalyzedLocation false, the result is false and RangeSetting reads null.
            get { return (isEnableAnalyzedLocation && isAnalyzedLocation); }
        }

        // Protocol Using Range Setting
        public AnalysisRangeSetting RangeSetting
        {
            get
            {
                // A null here is what stops every lazy analysis-range getter below from building
                // its list.
                if (!UsingRangeSetting) return null;

                return protocolRangeSetting;
            }
        }

        // Protocol Range Setting
        private AnalysisRangeSetting protocolRangeSetting;
        public AnalysisRangeSetting ProtocolRangeSetting
        {
            get { return protocolRangeSetting; }
            set
            {
                protocolRangeSetting = value;

                // Every derived list depends on the range setting, so all four caches are
                // discarded, and each of those setters raises its own change notification.
                WellOFAnalysisRange = null;
                FieldIndexOfAnalysisRange = null;
                TimepointListOFAnalysisRange = null;
                ZIndexListOFAnalysisRange = null;

                RaisePropertyChanged(() => this.ProtocolRangeSetting);
                RaisePropertyChanged(() => this.RangeSetting);
            }
        }

        // Show Wells
        private Func<HashSet<MeasurementWell>> getShowWellFunc = () =>
        {
            return null;
        };
        public Func<HashSet<MeasurementWell>> GetShowWellFunc
        {
            get { return getShowWellFunc; }
            set
            {
                getShowWellFunc = value;
                RaisePropertyChanged(() => this.GetShowWellFunc);
            }
        }

        // Measurement Wells of Analysis Range
        private List<MeasurementWell> wellOFAnalysisRange = null;
        public List<MeasurementWell> WellOFAnalysisRange
        {
            get
            {
                // The list is built once and reused until set back to null. The field map is read
                // first because a well only qualifies if its field range is non-empty.
                if (wellOFAnalysisRange == null && RangeSetting != null)
                {
                    wellOFAnalysisRange = new List<MeasurementWell>();
                    ImageLocationControlHelper.UpdateCanSelectWell(RangeSetting.AnalysisWells, containerInfo, FieldIndexOfAnalysisRange, ref wellOFAnalysisRange);
                }

                return wellOFAnalysisRange;
            }
            set
            {
                wellOFAnalysisRange = value;
                RaisePropertyChanged(() => this.WellOFAnalysisRange);
            }
        }

        // Field Index selected in Each Well by Analysis Range
        private Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexOfAnalysisRange = null;
        public Dictionary<MeasurementWell, FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get
            {
                // Requires container information as well as an active range, since the map holds
                // one entry per container well.
                if (containerInfo != null && fieldIndexOfAnalysisRange == null && RangeSetting != null)
                {
                    fieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, FieldLocationRangeItem>();
                    ImageLocationControlHelper.UpdateCanSelectFieldEachWell(RangeSetting.AnalysisFields, containerInfo, ref fieldIndexOfAnalysisRange);
                }

                return fieldIndexOfAnalysisRange;
            }
            set
            {
                fieldIndexOfAnalysisRange = value;
                RaisePropertyChanged(() => this.FieldIndexOfAnalysisRange);
            }
        }

        // AutoPlayFieldIndexList of Analysis Range
        private List<int> autoPlayFieldIndexListOFAnalysisRange = null;
        /// <summary>
        /// Filled only by the field auto-play path, as the sorted union of allowed fields across
        /// shown wells, and cleared by ChangeDefaultMode.
        /// </summary>
        public List<int> AutoPlayFieldIndexListOFAnalysisRange
        {
            get { return autoPlayFieldIndexListOFAnalysisRange; }
            set
            {
                autoPlayFieldIndexListOFAnalysisRange = value;
                RaisePropertyChanged(() => this.AutoPlayFieldIndexListOFAnalysisRange);
            }
        }

        // TimePoint List of Analysis Range
        private List<int> timepointListOFAnalysisRange = null;
        public List<int> TimepointListOFAnalysisRange
        {
            get
            {
                if (timepointListOFAnalysisRange == null && RangeSetting != null)
                {
                    timepointListOFAnalysisRange = new List<int>();
                    // Time points come from the range's time selection for the block's TMin to
                    // TMax, so Block must be set whenever a range is active.
                    timepointListOFAnalysisRange.AddRange(RangeSetting.AnalysisTimePoints.GetTimePointList(Block.TMin, Block.TMax));
                }
                return timepointListOFAnalysisRange;
            }
            set
            {
                timepointListOFAnalysisRange = value;
                RaisePropertyChanged("TimepointList");
            }
        }

        // Z Index List ( Z Stack ) of Analysis Range
        private List<int> zIndexListOFAnalysisRange = null;
        public List<int> ZIndexListOFAnalysisRange
        {
            get
            {
                if (zIndexListOFAnalysisRange == null && RangeSetting != null)
                {
                    zIndexListOFAnalysisRange = new List<int>();
                    // Asks the range's Z-stack selection for indices between Z_Min and Z_Max. For
                    // example, with bounds 1 and 5, only indices the selection yields within 1..5
                    // are listed.
                    zIndexListOFAnalysisRange.AddRange(RangeSetting.AnalysisZStack.GetZList(Z_Min, Z_Max));
                }
                return zIndexListOFAnalysisRange;
            }
            set
            {
                zIndexListOFAnalysisRange = value;
                RaisePropertyChanged(() => this.ZIndexListOFAnalysisRange);
            }
        }

        #endregion

        /// <summary>
        /// Starting with an empty handler lets the event be invoked without a null check.
        /// </summary>
        public event Action ChangeAnalyzedLocation_RangeSetting = () =>
        {
        };

        public ImageLocationParameterViewModel()
        {
            // The subscription keeps this instance reachable from the analysis data provider until
            // Dispose removes it.
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;
        }

        public void Initialize()
        {
            // Assigning Block also discards the cached time-point list.
            Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            if (Block != null)
            {
                // Setting ContainerInfo and the field bounds discards the cached well list and
                // field map as a side effect.
                ContainerInfo = new System.Tuple<SampleContainer, List<MeasurementWell>>
                    (WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);
                F_Min = Block.FMin;
                F_Max = Block.FMax;

                if (WindowItemProvider.ViewMeasurement.Protocol.Source != null)
                {
                    ZTarget = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget;
                    // Without a Z target the stack is treated as one plane: a block with ZMin 3
                    // and ZMax 7 still yields Z_Min = Z_Max = 1. If the protocol source is null,
                    // the Z bounds keep their previous values.
                    Z_Min = (ZTarget != ZTargetEnum.None) ? Block.ZMin : 1;
                    Z_Max = (ZTarget != ZTargetEnum.None) ? Block.ZMax : 1;
                }
            }
            else
            {
                // With no block, every bound falls back to 1 and the container information is
                // cleared.
                ContainerInfo = null;
                F_Min = 1;
                F_Max = 1;
                Z_Min = 1;
                Z_Max = 1;
            }
        }

        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            MeasurementDataProvider viewMeasurement = WindowItemProvider.ViewMeasurement;

            // IsPreview is nullable, so both null and false count as not a preview; analysis data
            // must also exist.
            IsEnableAnalyzedLocation = viewMeasurement.AnalysisData.HasAnalysisData &&
                    (viewMeasurement.Folders.IsPreview == null || viewMeasurement.Folders.IsPreview == false);

            if (isEnableAnalyzedLocation == true)
            {
                // The Clone result is stored rather than the protocol's own object, and assigning
                // it clears all four cached lists. The as-cast yields null if Clone returns
                // another type.
                ProtocolRangeSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
                return;
            }

            // Disabling the range also removes the stored setting, which clears the caches.
            ProtocolRangeSetting = null;
        }

        /// <summary>
        /// Lets callers refresh bindings on the enabled flag and the gated range without changing
        /// any value.
        /// </summary>
        public void RaiseRangeSettingPropertyChanged()
        {
            RaisePropertyChanged(() => this.IsEnableAnalyzedLocation);
            RaisePropertyChanged(() => this.RangeSetting);
        }

        public HashSet<int> GetIgnoreFieldList(MeasurementWell well)
        {
            // Returns null whenever the range is inactive, the well is null, or the well has no
            // entry in the field map. Otherwise it returns that well's ignore list.
            if (UsingRangeSetting && well != null)
            {
                if (FieldIndexOfAnalysisRange == null || !FieldIndexOfAnalysisRange.ContainsKey(well))
                    return null;

                return FieldIndexOfAnalysisRange[well].IgnoreList;
            }

            return null;
        }

        public bool ChangeAutoPlayMode(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // Without a block, false is returned and FieldMode is left unchanged.
            if (Block == null) return false;

            bool result = true;

            if (UsingRangeSetting)
            {
                result = SetAutoPlayLocationRangeOfAnalyzed(mode);
            }
            else
            {
                SetAutoPlayLocationRange(mode);
            }

            // Whichever path ran, auto-play leaves the field mode on Manual; ChangeDefaultMode
            // switches it back to Auto.
            FieldMode = FieldModeType.Manual;
            return result;
        }

        public void ChangeDefaultMode()
        {
            if (Block != null)
            {
                FieldMode = FieldModeType.Auto;
                // Only the upper bounds are restored; F_Min and Z_Min keep their values.
                F_Max = Block.FMax;
                Z_Max = (ZTarget != ZTargetEnum.None) ? Block.ZMax : 1;
                AutoPlayFieldIndexListOFAnalysisRange = null;
            }
        }

        private void SetAutoPlayLocationRange(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // Playing across wells keeps the block's full field count as the upper bound.
            if (mode == AutoPlayViewModel.EAutoPlayIndex.W)
            {
                F_Max = Block.FMax;
                return;
            }

            HashSet<MeasurementWell> showingWells = GetShowWellFunc();
            // Otherwise the bound is the largest FieldCount among the shown wells: counts 4 and 9
            // give 9, and an empty set gives 1.
            F_Max = (showingWells.Count > 0) ? showingWells.Max(item => item.FieldCount) : 1;
        }

        private bool SetAutoPlayLocationRangeOfAnalyzed(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // The field bound is reset to the block maximum before any axis is checked.
            F_Max = Block.FMax;

            if (mode == AutoPlayViewModel.EAutoPlayIndex.W)
            {
                // Each branch returns whether the chosen axis has at least one entry inside the
                // analysis range.
                return WellOFAnalysisRange.Count > 0;
            }

            if (mode == AutoPlayViewModel.EAutoPlayIndex.Time)
            {
                return TimepointListOFAnalysisRange.Count > 0;
            }

            if (mode == AutoPlayViewModel.EAutoPlayIndex.F)
            {
                HashSet<int> allFieldList = new HashSet<int>();

                // Every shown well must have an entry in the field map, as the indexer is used
                // directly. The hash set merges duplicates, so fields {1,3} and {3,5} yield
                // [1,3,5] after sorting.
                foreach (var item in GetShowWellFunc())
                {
                    foreach (var field in FieldIndexOfAnalysisRange[item].RangeItem.GetValueList())
                    {
                        allFieldList.Add(field);
                    }
                }

                var list = allFieldList.OrderBy(field => field);
                AutoPlayFieldIndexListOFAnalysisRange = list.ToList();
                return AutoPlayFieldIndexListOFAnalysisRange.Count > 0;
            }

            // Any other mode falls through to the Z index list.
            return ZIndexListOFAnalysisRange.Count > 0;
        }

        public void Dispose()
        {
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;
            // Releases the well-provider delegate along with the event subscription; the setter
            // raises a change notification for it.
            GetShowWellFunc = null;
        }
    }
}
