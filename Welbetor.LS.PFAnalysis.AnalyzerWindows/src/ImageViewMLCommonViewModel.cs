/*
 * Serves as a shared base for image viewer view models. It loads the current measurement block and
 * its wells, and drives a field map and a Z selector whose callbacks write back into FIndex and
 * ZIndex. It also tracks the displayed time, well, field and Z position, and builds a one-well,
 * one-field analysis range to run a preview analysis in a modal window. InitializeContainerItems
 * must run before InitializeFieldZ, because the latter reads Block, containerInfo and SelectWell.
 * The class also keeps a collection of scale bar overlays sized from the block's first channel.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerCommands;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.Helper;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Subclasses must supply ShowSinglePreviewResult, which StartSinglePreviewAnalysis hands to
    /// the preview run as its completion callback.
    /// </summary>
    public abstract class ImageViewMLCommonViewModel :ViewerBaseViewModel
    {
        #region Properties

        /// <summary>
        /// Its WellCaptionMode decides how SelectWellName formats the well caption.
        /// </summary>
        private MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();
        /// <summary>
        /// Initialized in InitializeFieldZ with ChangeField as its callback, so a field picked
        /// there flows into FIndex.
        /// </summary>
        protected FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        /// <summary>
        /// Initialized in InitializeFieldZ with ChangeZ as its callback, so a Z picked there flows
        /// into ZIndex.
        /// </summary>
        protected ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        protected MeasurementBlock block;

        public MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                RaisePropertyChanged("Block");
            }
        }
        protected Tuple<SampleContainer, List<MeasurementWell>> containerInfo;

        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            {
                containerInfo = value;
                RaisePropertyChanged("ContainerInfo");
            }
        }

        public MeasurementContainerViewModel ContainerViewModel
        {
            get { return containerViewModel; }
            set
            {
                containerViewModel = value;
                RaisePropertyChanged("ContainerViewModel");
            }
        }

        public FieldMapViewModel FieldMapViewModel
        {
            get { return fieldMapViewModel; }
            set
            {
                fieldMapViewModel = value;
                RaisePropertyChanged("FieldMapViewModel");
            }
        }

        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set
            {
                zIndexSelecterViewModel = value;
                RaisePropertyChanged("ZIndexSelecterViewModel");
            }
        }

        /// <summary>
        /// Holds one selectable-field range item per well. InitializeFieldZ fills it through a ref
        /// to this field, so any reassignment there skips the property setter and raises no change
        /// notification.
        /// </summary>
        protected Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();
        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get { return fieldIndexOfAnalysisRange; }
            set
            {
                fieldIndexOfAnalysisRange = value;
                RaisePropertyChanged("FieldIndexOfAnalysisRange");
            }
        }

        protected MeasurementWell selectWell;
        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            set
            {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
            }
        }

        public string SelectWellName
        {
            get
            {
                // With no selected well or no container info, this falls back to column 1, row 1,
                // so the caption is never empty. Either way the name is built from column, row,
                // caption mode and a "." separator.
                return ((object)SelectWell != null && ContainerInfo != null) ? WellNameConvertor.ColRowToWellName(SelectWell.Well.Column, SelectWell.Well.Row, ContainerViewModel.WellCaptionMode, ".") : WellNameConvertor.ColRowToWellName(1, 1, ContainerViewModel.WellCaptionMode, ".");
            }
        }

        public int FMax
        {
            // Defaults to 1 while no well is selected, so bindings that use it as an upper bound
            // always get at least one field.
            get { return (selectWell == null) ? 1 : selectWell.FieldCount; }
        }
        public int TMax
        {
            // A selected well is only the gate here: the value comes from the block, not from the
            // well.
            get { return (selectWell == null) ? 1 : block.TMax; }
        }
        protected int zMin = 1;
        public int ZMin
        {
            get { return zMin; }
            set
            {
                zMin = value;
                RaisePropertyChanged("ZMin");
            }
        }
        /// <summary>
        /// A null value means the block decides the Z range. InitializeFieldZ sets this to 1 for 2D
        /// protocols.
        /// </summary>
        protected int? zMax_protocol = null;
        public int? ZMax_protocol
        {
            get { return zMax_protocol; }
            set
            {
                // The setter also raises ZMax, because ZMax is derived from this value and has no
                // setter of its own.
                zMax_protocol = value;
                RaisePropertyChanged("ZMax_protocol");
                RaisePropertyChanged("ZMax");
            }
        }
        public int ZMax_Well
        {
            get { return (selectWell == null) ? 1 : block.ZMax; }
        }
        public int ZMax
        {
            // The protocol override wins when present. For example, a 2D protocol gives 1 even
            // when the block's ZMax is 5.
            get { return zMax_protocol.HasValue ? zMax_protocol.Value : ZMax_Well; }
        }


        /// <summary>
        /// All three indices start at 1, and each setter raises a notification only on a real
        /// change, so setting the same value again is silent.
        /// </summary>
        protected int fIndex = 1;
        public int FIndex
        {
            get { return fIndex; }
            set
            {
                if (fIndex != value)
                {
                    fIndex = value;
                    RaisePropertyChanged("FIndex");
                }
            }
        }

        protected int tIndex = 1;
        public int TIndex
        {
            get { return tIndex; }
            set
            {
                if(tIndex != value)
                {
                    tIndex = value;
                    RaisePropertyChanged("TIndex");
                }
            }
        }

        protected int zIndex = 1;
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                if (zIndex != value)
                {
                    zIndex = value;
                    RaisePropertyChanged("ZIndex");
                }
            }
        }

        protected AnalysisRangeSetting rangeSetting;
        public AnalysisRangeSetting RangeSetting
        {
            get { return rangeSetting; }
            set
            {
                rangeSetting = value;
                RaisePropertyChanged("RangeSetting");
            }
        }

        private string locationStr = "---, ---";
        public string LocationStr
        {
            get { return locationStr; }
            set
            {
                locationStr = value;
                RaisePropertyChanged("LocationStr");
            }
        }

        private string intensityStr = "---";
        public string IntensityStr
        {
            get { return intensityStr; }
            set
            {
                intensityStr = value;
                RaisePropertyChanged("IntensityStr");
            }
        }
        #endregion Properties

        #region Methods
        protected void InitializeContainerItems()
        {
            // When the block is null, ContainerInfo and SelectWell keep whatever values they had
            // before.
            Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            if (Block != null)
            {
                ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);
                ContainerViewModel.Initialize(ContainerInfo.Item1, Block.WellList);
                // Selects the first well by default, or null when the block has no wells.
                SelectWell = (Block.WellList.Count > 0) ? Block.WellList.First() : null;
            }
        }

        protected void InitializeFieldZ()
        {
            #region privatemethods
            // フィールドリストを作成
            // #347 Analysis Rangeを設定するFieldとZを作成
            AnalysisProtocol protocol = WindowItemProvider.ViewMeasurement.Protocol.Source;
            // #347 画像取得にはFocus設定が必要なため、EditProtocol.SourceからとっていたのをViewMeasurement.Protocol.Sourceからとってくるように変更

            switch (protocol.ChannelSetting.ZTarget)
            {
                // A 2D target pins the Z range to a single plane; other targets leave ZMax to the
                // block.
                case ZTargetEnum.TwoD:
                    ZMax_protocol = 1;
                    break;
                default:
                    break;
            }
            RangeSetting = protocol.AnalysisRangeSetting;

                // Passed by ref so the call can fill or replace the per-well range dictionary that
                // the next step reads.
                ImageLocationControl.UpdateCanSelectFieldEachWell(RangeSetting.AnalysisFields, containerInfo, ref fieldIndexOfAnalysisRange);

            // Yields null when the dictionary is missing or has no entry for the selected well,
            // and the field map then gets no ignore list.
            HashSet<int> ignoreFields = fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell)
                ? fieldIndexOfAnalysisRange[SelectWell].IgnoreList
                : null;
            // Single mode with the current FIndex as the start value; ChangeField receives the
            // picks made in the map.
            this.FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, SelectWell, ignoreFields,FIndex, FieldMapViewModel.EMode.Single, this.ChangeField);

            IEnumerable<int> zList;
            // 2D offers only plane 1. Other targets take the Z list from the range setting,
            // bounded by the block's ZMin and ZMax.
            if (protocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                List<int> index = new List<int> { 1 };
                zList = index;
            }
            else
            {
                zList = RangeSetting.AnalysisZStack.GetZList(Block.ZMin, Block.ZMax);
            }
            this.ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement,protocol.ChannelSetting.ZTarget, zList, ZIndex, ZIndexSelecterViewModel.EMode.Single, this.ChangeZ);
            #endregion privatemethods

        }

        /// <summary>
        /// The tuple order is Item1 time, Item2 well row, Item3 well column, Item4 field, Item5 Z.
        /// Each backing field is written directly, and a notification is raised only for the items
        /// that changed.
        /// </summary>
        public void SetIndex(Tuple<int, int, int, int, int> indexTuple)
        {
            if (indexTuple == null)
                return;

            if(tIndex != indexTuple.Item1)
            {
                tIndex = indexTuple.Item1;
                RaisePropertyChanged("TIndex");
            }

            if (selectWell.Well.Row != indexTuple.Item2 ||
                   selectWell.Well.Column != indexTuple.Item3)
            {
                // Single needs exactly one well at that row and column in ContainerInfo; no match
                // or several matches throw.
                selectWell = ContainerInfo.Item2.Single(w => w.Well.Row == indexTuple.Item2 && w.Well.Column == indexTuple.Item3);
                RaisePropertyChanged("SelectWell");
            }
            if (fIndex != indexTuple.Item4)
            {
                fIndex = indexTuple.Item4;
                RaisePropertyChanged("FIndex");
            }
            if (zIndex != indexTuple.Item5)
            {
                zIndex = indexTuple.Item5;
                RaisePropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Callback from the field map. The new index is applied only when changeVal is true, and
        /// the FIndex setter then raises a notification if the value differs.
        /// </summary>
        protected void ChangeField(int fieldIndex, bool changeVal)
        {
            if (changeVal)
            { 
                FIndex = fieldIndex;
            }
        }

        /// <summary>
        /// The parameter hides the zIndex field, so the assignment goes through the ZIndex property
        /// and its change check.
        /// </summary>
        protected void ChangeZ(int zIndex, bool changeVal)
        {
            if (changeVal)
            {
                ZIndex = zIndex;
            }
        }


        /// <summary>
        /// Builds a preview range from the edit protocol's setting rather than the viewed
        /// measurement's. It keeps only the selected well and only the current field; for example
        /// FMin 1, FMax 4 and fIndex 2 give the ignore set {1, 3, 4}.
        /// </summary>
        public AnalysisRangeSetting GetSinglePreviewAnalysisRangeSetting()
        {
            MeasurementBlock block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            // Works on a clone, so the edit protocol holds its own setting until
            // StartSinglePreviewAnalysis passes this one back in.
            AnalysisRangeSetting analysisRangeSetting = WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            foreach (AnalysisWell well in analysisRangeSetting.AnalysisWells)
            {
                // Marks a well for analysis only when its Number equals the selected well's
                // WellID; every other well is switched off.
                well.IsAnalysis = (well.Number == this.selectWell.WellID);
            }

            // Any per-well field lists are cleared, so the shared ignore set filled below is what
            // limits the fields.
            analysisRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.IsInclude;
            analysisRangeSetting.AnalysisFields.SameIgnoreFields = new HashSet<int>();
            analysisRangeSetting.AnalysisFields.Clear();
            for (int i = block.FMin; i <= block.FMax; i++)
            {
                if (i != fIndex)
                {
                    analysisRangeSetting.AnalysisFields.SameIgnoreFields.Add(i);
                }
            }

            // First() throws if the tracking setting list is empty; only the first entry's TTarget
            // is checked.
            ObjectTrackingSetting tset = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.First();
            // With tracking the cloned time range is kept whole, since tracking
            // needs more than one time point. Otherwise the range shrinks to the current time
            // point only, e.g. tIndex 3 gives Min 3, Max 3, step 1.
            if (tset.TTarget != TimeAnalysisType.Tracking)
            {
                analysisRangeSetting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Range;
                analysisRangeSetting.AnalysisTimePoints.Step = 1;
                analysisRangeSetting.AnalysisTimePoints.TimePointRange = new MinMax<int>() { Min = tIndex, Max = tIndex };
            }
            return analysisRangeSetting;
        }

        /// <summary>
        /// Stores the preview range in the edit protocol, where it stays after the preview ends,
        /// then runs the preview in a modal window. ShowDialog blocks until that window closes, and
        /// only then is the view model disposed.
        /// </summary>
        public void StartSinglePreviewAnalysis(int count)
        {
            var rangeSetting = GetSinglePreviewAnalysisRangeSetting();
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(rangeSetting);

            AnalyzeSingleViewModel vm = new AnalyzeSingleViewModel();
            // Progress and remaining-time displays are hidden for this preview window.
            vm.ProgressVisibility = false;
            vm.RemainingTimeVisibility = false;
            AnalyzeSingleWindow window = new AnalyzeSingleWindow();
            window.Owner = Welbetor.LS.PF.ControlLibrary.ViewModelBase.GetTargetWindow(this);
            window.DataContext = vm;
            // The label passed is one more than count, so count 2 is sent as "3".
            // ShowSinglePreviewResult is the callback for the result.
            vm.StartPreviewAnalysis((count + 1).ToString(), true, ShowSinglePreviewResult);
            window.ShowDialog();
            vm.Dispose();
        }

        public abstract void ShowSinglePreviewResult(Object sender, EventArgs e);

        /// <summary>
        /// Disposes every non-null image in the four image dictionaries. A null info or a null
        /// dictionary is skipped, and the dictionaries keep their entries afterwards.
        /// </summary>
        public void ReleaseMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info)
        {
            if (info == null) return;

            if (info.InputImage != null)
            {
                foreach (KeyValuePair<Int32, Welbetor.LS.PFAnalysis.Image.IImage> kvp in info.InputImage)
                {
                    if (kvp.Value != null)
                        kvp.Value.Dispose();
                }
            }
            if (info.OutputImage != null)
            {
                foreach (KeyValuePair<Int32, Welbetor.LS.PFAnalysis.Image.IImage> kvp in info.OutputImage)
                {
                    if (kvp.Value != null)
                        kvp.Value.Dispose();
                }
            }
            if (info.InputBinary != null)
            {
                foreach (KeyValuePair<Int32, Welbetor.LS.PFAnalysis.Image.IImage> kvp in info.InputBinary)
                {
                    if (kvp.Value != null)
                        kvp.Value.Dispose();
                }
            }
            if (info.OutputBinary != null)
            {
                foreach (KeyValuePair<Int32, Welbetor.LS.PFAnalysis.Image.IImage> kvp in info.OutputBinary)
                {
                    if (kvp.Value != null)
                        kvp.Value.Dispose();
                }
            }
        }
        #endregion Methods

        #region Scale Bar Properties

        /// <summary>
        /// Holds the scale bar overlays shown on the image; each entry is wired back to
        /// DeleteScaleBar when it is added.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ScaleBarControlViewModel> scaleBarContainer = new System.Collections.ObjectModel.ObservableCollection<ScaleBarControlViewModel>();
        public System.Collections.ObjectModel.ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return scaleBarContainer; }
            set
            {
                scaleBarContainer = value;
                RaisePropertyChanged("ScaleBarContainer");
            }
        }
        #endregion Scale Bar Properties

        public void AddScaleBar(System.Type type)
        {
            // Scale is taken from the first channel's lens and camera and the block's minimum
            // binning, and First() throws if the block has no channels. The current ImageWidth,
            // ImageHeight and ImageScale set the starting size.
            var channel = Block.ChannelList.First();
            int minBinning = MeasurementDataProvider.GetMinimumBinning(Block);
            ScaleBarControlViewModel scaleBarViewModel = new ScaleBarControlViewModel(channel.ObjectiveLens, channel.Camera, minBinning,
                ImageWidth, ImageHeight, ImageScale, type);
            // The delegate type of Delete decides which DeleteScaleBar overload is bound, letting
            // the bar remove itself.
            scaleBarViewModel.Delete = DeleteScaleBar;
            ScaleBarContainer.Add(scaleBarViewModel);
        }
        /// <summary>
        /// Rescales every existing bar to a new frame size and zoom, using the same first-channel
        /// optics as AddScaleBar.
        /// </summary>
        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            var channel = Block.ChannelList.First();
            int minBinning = MeasurementDataProvider.GetMinimumBinning(Block);

            foreach (ScaleBarControlViewModel vm in ScaleBarContainer)
            {
                vm.UpdateScale(channel.ObjectiveLens, channel.Camera, minBinning,
                    frameWidth, frameHeight, scale);
            }
        }

        public void DeleteScaleBar()
        {
            // Iterates over a ToArray snapshot, because removing items from the
            // ObservableCollection while enumerating it directly would throw.
            foreach (ScaleBarControlViewModel remove in ScaleBarContainer.ToArray())
            {
                // Delete is cleared before removal, so a removed bar no longer points back into
                // this view model.
                remove.Delete = null;
                ScaleBarContainer.Remove(remove);
            }
        }
        /// <summary>
        /// Removes one bar and detaches its Delete callback; a bar not in the collection is left
        /// out of the removal without error.
        /// </summary>
        public void DeleteScaleBar(ScaleBarControlViewModel vm)
        {
            vm.Delete = null;
            ScaleBarContainer.Remove(vm);
        }
    }
}
