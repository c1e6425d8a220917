/*
 * Runs one viewer pane that previews filtered images for region analysis. Initialize takes the
 * protocol and measurement from WindowItemProvider and sets the indices, well, field map and Z
 * selector. Each preview narrows the protocol's range to the selected well, field and timepoint,
 * runs a preview analysis in a modal window, and then puts back the settings captured in
 * Initialize. The returned float image stack is drawn as an 8-bit grayscale bitmap for the current
 * Z. Location changes pass through ParameterCacheTimer into ChangeLocation_Main, which syncs the
 * selectors, reruns or reuses the preview, rebuilds the region clones and raises LocationChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.MessageDialog;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Helper;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// View model behind one image viewer. Several instances can exist, told apart by ViewNumber,
    /// and they coordinate through the public events and the IsCurrent flag.
    /// </summary>
    public class ImageViewRegionFilterViewModel : ViewerBaseViewModel, IDisposable
    {
        #region Member

        /// <summary>
        /// Both events start with empty handlers, so the setters can call Invoke without a null
        /// check.
        /// </summary>
        public event Action CurrentChanged = () => { };
        public event Action<RegionAnalysisType?> CurrentDrawModeChanged = (type) => { };

        /// <summary>
        /// Raised at the end of ChangeLocation_Main with ViewNumber and a (timepoint, row, column,
        /// field, z) tuple, the same order Initialize reads from its indexTuple.
        /// </summary>
        public event Action<int, Tuple<int, int, int, int, int>> LocationChange;

        /// <summary>
        /// Called by the IsCurrent setter before the new value is stored.
        /// </summary>
        public Action InitializeIsCurrent { get; set; }

        private MeasurementBlock block;
        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo;
        private MeasurementWell selectWell = null;

        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        /// <summary>ImageLocationControlの移動禁止領域情報</summary>
        private Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange
            = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();

        /// <summary>
        /// Clone of the protocol's range setting, taken in Initialize. PreviewBeforeFilter writes
        /// it back into the protocol after each narrowed preview.
        /// </summary>
        private AnalysisRangeSetting tempRangeSetting;
        /// <summary>
        /// Source of the reference channels and algorithms that ResetImagingProtocol copies back
        /// into the protocol after a preview.
        /// </summary>
        private ObjectDetectSettingList tempDetectSettingList;
        /// <summary>
        /// Holds the algorithms that SetFilterImagingProtocol loads into the protocol just before a
        /// preview run.
        /// </summary>
        private ObjectDetectSettingList preAnalysisDetectSettingList;
        private ImagingMethod tempImagingMethod;

        /// <summary>
        /// True only after a preview dialog returned a true result and its completion callback ran.
        /// UpdateView reruns the preview while this is false.
        /// </summary>
        private bool isCompletedFilterImage = true;
        /// <summary>
        /// Set by CompleteFilterImage, so PreviewFilterImage can tell whether the analysis actually
        /// produced an image stack.
        /// </summary>
        private bool isRunningCompletedTextureImage;

        private int viewNumber = 1;

        /// <summary>
        /// Location indices are 1-based. This matches the field loop from FMin and the Z lists
        /// passed to the selector.
        /// </summary>
        private int zMin = 1;
        /// <summary>
        /// When set, overrides the block's Z maximum in ZMax. Initialize sets it to 1 for 2D
        /// protocols.
        /// </summary>
        private int? zMax_protocol = null;
        private int fIndex = 1;
        private int tIndex = 1;
        private int zIndex = 1;

        private AnalysisRangeSetting rangeSetting;
        private double contrastMin = 0;
        private double contrastMax = 0;

        /// <summary>
        /// Filtered float images keyed by Z index. The property setter disposes the old stack on
        /// replacement.
        /// </summary>
        private ImageStack filterImageStack = null;
        private BitmapSource viewFilterImage = null;
        private IImage filterImageData = null;
        /// <summary>
        /// Result bitmaps keyed by Z index. Nothing in this class adds entries; it only reads and
        /// clears them.
        /// </summary>
        private Dictionary<int, BitmapSource> resultImageStack = new Dictionary<int, BitmapSource>();
        private BitmapSource viewResultImage = null;

        private ChannelImagePresentationParamViewModel channelImagePresentationParamViewModel = null;

        private bool isCurrent = false;
        private bool isUpdateImage = true;
        private bool isResultVisible = true;
        private string locationStr = "---, ---";
        private string intensityStr = "---";

        /// <summary>
        /// Once true, a Z-only location change reuses the existing stack through UpdateView instead
        /// of running a new preview.
        /// </summary>
        private bool isFirstUpdateImage = false;
        /// <summary>
        /// Buffers location changes. The timer later calls ChangeLocation(object[]) with the cached
        /// array.
        /// </summary>
        private ParameterCacheTimer cacheTimer;

        private ObservableCollection<ScaleBarControlViewModel> scaleBarContainer
            = new ObservableCollection<ScaleBarControlViewModel>();

        /// <summary>
        /// Drawing mode starts at Shift. Initialize sets it back to Shift on every call.
        /// </summary>
        private RegionAnalysisType? regionAnalysisType = Model.RegionAnalysisType.Shift;

        public event Action<RegionShapeViewModelBase> Event_AddRegion = (vmBase) => { };
        public event Action<RegionShapeViewModelBase, int> Event_DeleteRegion = (vmBase, zindex) => { };
        public event Action<ImageViewRegionFilterViewModel> ImageViewPreview_Completed = (vm) => { };

        private ObservableCollection<RegionShapeViewModelBase> regionShapeViewModels
           = new ObservableCollection<RegionShapeViewModelBase>();

        private EditRegionClassViewModel editRegionClassViewModel = null;
        private bool isRegionDeleteMenu = false;
        private RegionShapeViewModelBase selectedRegion = null;

        #endregion

        #region Constractor

        public ImageViewRegionFilterViewModel()
        {
            // The timer is wired to the object[] overload of ChangeLocation, which unpacks what
            // the five-argument overload cached.
            this.cacheTimer = new ParameterCacheTimer(this.ChangeLocation);
        }

        #endregion

        #region Property
        /// <summary>
        /// 測定ブロック。
        /// </summary>
        public MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                RaisePropertyChanged("Block");
            }
        }

        /// <summary>
        /// サンプルコンテナとウェルリストの情報。
        /// </summary>
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            {
                containerInfo = value;
                RaisePropertyChanged("ContainerInfo");
            }
        }

        /// <summary>
        /// サンプルコンテナマップ部分のViewModel。
        /// </summary>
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

        /// <summary>ImageLocationControlの移動禁止領域情報</summary>
        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get { return fieldIndexOfAnalysisRange; }
            set
            {
                fieldIndexOfAnalysisRange = value;
                RaisePropertyChanged("FieldIndexOfAnalysisRange");
            }
        }

        /// <summary>
        /// ウェル情報。
        /// </summary>
        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            set
            {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
            }
        }

        /// <summary>
        /// 表示番号。
        /// </summary>
        public int ViewNumber
        {
            get { return viewNumber; }
            set { viewNumber = value; }
        }

        /// <summary>
        /// フィールドの最大Index。
        /// </summary>
        public int FMax
        {
            get
            {
                // Returns 1 when no well is selected, so bound ranges never collapse to zero.
                if (selectWell == null)
                    return 1;
                return selectWell.FieldCount;
            }
        }

        public int TMax
        {
            get
            {
                if (selectWell == null)
                    return 1;
                // Read from the block, not the well, so the block must be set whenever a well is
                // selected.
                return block.TMax;
            }
        }


        public int ZMin
        {
            get { return zMin; }
            set
            {
                zMin = value;
                RaisePropertyChanged("ZMin");
            }
        }

        public int? ZMax_protocol
        {
            get { return zMax_protocol; }
            set
            {
                zMax_protocol = value;
                RaisePropertyChanged("ZMax_protocol");
                // ZMax is derived from this value, so its binding is notified as well.
                RaisePropertyChanged("ZMax");
            }
        }
        public int ZMax_Well
        {
            get
            {
                if (selectWell == null)
                    return 1;
                return block.ZMax;
            }
        }

        public int ZMax
        {
            get
            {
                // Example: a 2D protocol sets this to 1, so ZMax is 1 even if the block's Z
                // maximum is 10.
                if (ZMax_protocol.HasValue)
                    return ZMax_protocol.Value;
                return ZMax_Well;
            }
        }

        /// <summary>
        /// ビューのField位置Index。
        /// </summary>
        public int FIndex
        {
            get { return fIndex; }
            set
            {
                // Notifies only on a real change, so ChangeField can assign repeatedly without
                // extra notifications.
                if (fIndex != value)
                {
                    fIndex = value;
                    RaisePropertyChanged("FIndex");
                }
            }
        }

        public int TIndex
        {
            get { return tIndex; }
            set
            {
                if (tIndex != value)
                {
                    tIndex = value;
                    RaisePropertyChanged("TIndex");
                }
            }
        }

        /// <summary>
        /// ビューのZ位置Index。
        /// </summary>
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

        /// <summary>
        /// 解析範囲設定情報。
        /// </summary>
        public AnalysisRangeSetting RangeSetting
        {
            get { return rangeSetting; }
            set
            {
                rangeSetting = value;
                RaisePropertyChanged("RangeSetting");
            }
        }

        public double ContrastMin
        {
            get { return contrastMin; }
            set
            {
                contrastMin = value;
            }
        }

        public double ContrastMax
        {
            get { return contrastMax; }
            set
            {
                contrastMax = value;
            }
        }

        /// <summary>
        /// フィルター画像の画像スタック。
        /// </summary>
        public ImageStack FilterImageStack
        {
            get { return filterImageStack; }
            set
            {
                // Every image in the previous stack is disposed before replacement, so nothing may
                // keep using the old stack once a new one is assigned.
                if (filterImageStack != null)
                {
                    foreach (var item in filterImageStack)
                    {
                        item.Value.Dispose();
                    }
                }
                filterImageStack = value;
                RaisePropertyChanged("FilterImageStack");
            }
        }

        /// <summary>
        /// フィルター画像。
        /// </summary>
        public BitmapSource ViewFilterImage
        {
            get { return viewFilterImage; }
            set
            {
                viewFilterImage = value;
                RaisePropertyChanged("ViewFilterImage");
                // ImageWidth and ImageHeight are derived from this bitmap, so their bindings are
                // refreshed together with it.
                RaisePropertyChanged("ImageWidth");
                RaisePropertyChanged("ImageHeight");
                UpdateScaleRange();
            }
        }

        public IImage FilterImageData
        {
            get { return filterImageData; }
            set
            {
                filterImageData = value;
                RaisePropertyChanged("FilterImageData");
            }
        }

        public Dictionary<int, BitmapSource> ResultImageStack
        {
            get { return resultImageStack; }
            set { resultImageStack = value; }
        }

        public BitmapSource ViewResultImage
        {
            get { return viewResultImage; }
            set
            {
                viewResultImage = value;
                RaisePropertyChanged("ViewResultImage");
            }
        }

        public int ImageWidth
        {
            get
            {
                // A missing image reports a 1×1 size instead of 0, for both the base size and the
                // region shapes.
                if (ViewFilterImage == null)
                    return 1;
                return ViewFilterImage.PixelWidth;
            }
        }

        public int ImageHeight
        {
            get
            {
                if (ViewFilterImage == null)
                    return 1;
                return ViewFilterImage.PixelHeight;
            }
        }

        /// <summary>
        /// 画像表示パラメータのViewModel。
        /// </summary>
        public ChannelImagePresentationParamViewModel ChannelImagePresentationParamViewModel
        {
            get { return channelImagePresentationParamViewModel; }
        }

        /// <summary>
        /// 現在のViewerであるか。
        /// </summary>
        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                // InitializeIsCurrent runs before the value is stored, then CurrentChanged fires
                // after notification, on every assignment including same-value ones.
                this.InitializeIsCurrent.Invoke();
                isCurrent = value;
                RaisePropertyChanged("IsCurrent");
                CurrentChanged.Invoke();
            }
        }

        /// <summary>
        /// Clears the flag without calling InitializeIsCurrent or CurrentChanged, so it does not
        /// re-enter the IsCurrent setter.
        /// </summary>
        public void SetIsCurrentFalse()
        {
            this.isCurrent = false;
            RaisePropertyChanged("IsCurrent");
        }

        public bool IsUpdateImage
        {
            get { return isUpdateImage; }
            set
            {
                isUpdateImage = value;
                RaisePropertyChanged("IsUpdateImage");
            }
        }

        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                isResultVisible = value;

                RaisePropertyChanged("IsResultVisible");
            }
        }

        public string LocationStr
        {
            get { return locationStr; }
            set
            {
                locationStr = value;
                RaisePropertyChanged("LocationStr");
            }
        }

        public string IntensityStr
        {
            get { return intensityStr; }
            set
            {
                intensityStr = value;
                RaisePropertyChanged("IntensityStr");
            }
        }

        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return scaleBarContainer; }
            set
            {
                scaleBarContainer = value;
                RaisePropertyChanged("ScaleBarContainer");
            }
        }

        public RegionAnalysisType? RegionAnalysisType
        {
            get { return regionAnalysisType; }
            set
            {
                regionAnalysisType = value;
                RaisePropertyChanged("RegionAnalysisType");
                // Fires on every assignment, including a repeat of the same mode.
                CurrentDrawModeChanged.Invoke(regionAnalysisType);
            }
        }

        public ObservableCollection<RegionShapeViewModelBase> RegionShapeViewModels
        {
            get
            {
                return regionShapeViewModels;
            }
            set
            {
                this.regionShapeViewModels = value;
                RaisePropertyChanged("RegionShapeViewModels");
            }
        }

        public EditRegionClassViewModel EditRegionClassViewModel
        {
            get { return editRegionClassViewModel; }
            set { editRegionClassViewModel = value; }
        }

        public bool IsRegionDeleteMenu
        {
            get { return isRegionDeleteMenu; }
            set
            {
                this.isRegionDeleteMenu = value;
                RaisePropertyChanged("IsRegionDeleteMenu");
                // The tooltip is refreshed only when the delete menu is switched on.
                if (this.isRegionDeleteMenu)
                {
                    RaisePropertyChanged("RegionIDTooltip");
                }
            }
        }

        public RegionShapeViewModelBase SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                selectedRegion = value;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 画像表示後に変化するパラメータの初期化処理を行う。
        /// </summary>
        public void Initialize(
            ObjectDetectSettingList objectDetectSettingList,
            ObjectDetectSettingList objectDetectSettingList2,
            ImagingMethod method,
            int number,
            Tuple<int, int, int, int, int> indexTuple,
            EditRegionClassViewModel editRegionClassVM,
            ChannelImagePresentationParamViewModel channelImagePresentationParamViewModel)
        {
            // Requires WindowItemProvider's EditProtocol and ViewMeasurement to be loaded.
            // Everything below reads from them.
            ViewNumber = number;
            this.editRegionClassViewModel = editRegionClassVM;
            this.channelImagePresentationParamViewModel = channelImagePresentationParamViewModel;

            var m = WindowItemProvider.EditProtocol.Source;
            // A clone is kept so the narrowed range that PreviewBeforeFilter writes into the
            // protocol can be undone.
            tempRangeSetting = m.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;

            tempDetectSettingList = objectDetectSettingList;
            preAnalysisDetectSettingList = objectDetectSettingList2;
            tempImagingMethod = method;

            // Resets SelectWell to the first well of the block. The row and column comparison
            // below starts from that well.
            InitializeContainerItems();

            if (m.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                // 2D protocols pin ZMax to 1, whatever the block's Z range is.
                this.ZMax_protocol = 1;
            }

            // indexTuple is (T, row, column, F, Z). The fields are written directly, with a
            // notification only on change, as the property setters do.
            if (this.tIndex != indexTuple.Item1)
            {
                this.tIndex = indexTuple.Item1;
                RaisePropertyChanged("TIndex");
            }
            
            // SelectWell must not be null here, so the block needs at least one well. Single
            // throws unless exactly one well matches the row and column.
            if(this.selectWell.Well.Row != indexTuple.Item2 || this.selectWell.Well.Column != indexTuple.Item3)
            {
                this.selectWell = ContainerInfo.Item2.Single(w => w.Well.Row == indexTuple.Item2 && w.Well.Column == indexTuple.Item3);
                RaisePropertyChanged("SelectWell");
            }

            if (this.fIndex != indexTuple.Item4)
            {
                this.fIndex = indexTuple.Item4;
                RaisePropertyChanged("FIndex");
            }

            if (this.zIndex != indexTuple.Item5)
            {
                this.zIndex = indexTuple.Item5;
                RaisePropertyChanged("ZIndex");
            }

            // RangeSetting refers to the protocol's own object, not the clone in tempRangeSetting.
            this.RangeSetting = m.AnalysisRangeSetting;

            // Fills fieldIndexOfAnalysisRange per well. The ignore lists feed the field map here
            // and in ChangeLocation_Main.
            ImageLocationControl.UpdateCanSelectFieldEachWell(
                RangeSetting.AnalysisFields,
                this.containerInfo,
                ref this.fieldIndexOfAnalysisRange);

            // With no entry for the selected well, the field map gets a null ignore list.
            var ignoreFields = (this.fieldIndexOfAnalysisRange != null) && (this.fieldIndexOfAnalysisRange.ContainsKey(this.SelectWell)) ? this.fieldIndexOfAnalysisRange[this.SelectWell].IgnoreList : null;
            // ChangeField is passed as the selection callback, so picking a field in the map
            // writes FIndex.
            this.FieldMapViewModel.Initialize(
                WindowItemProvider.ViewMeasurement,
                this.SelectWell,
                ignoreFields,
                this.FIndex,
                FieldMapViewModel.EMode.Single,
                ChangeField);

            IEnumerable<int> zList;

            // Example: a 2D protocol offers only Z 1. Otherwise the analysis Z stack yields its
            // list within the block's ZMin..ZMax range.
            if (m.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                zList = new List<int>() { 1 };
            }
            else
            {
                zList = this.RangeSetting.AnalysisZStack.GetZList(this.Block.ZMin, this.block.ZMax);
            }

            this.ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement,
                m.ChannelSetting.ZTarget,
                zList,
                this.ZIndex,
                ZIndexSelecterViewModel.EMode.Single,
                ChangeZ);
            // Regions are built only after the well, T, F and Z indices above are final, because
            // they are filtered by all four.
            UpdateRegionShapeView();
            this.RegionAnalysisType = Model.RegionAnalysisType.Shift;
        }

        /// <summary>
        /// 現在の解析対象の測定ブロックからコンテナ情報を取得する。
        /// </summary>
        private void InitializeContainerItems()
        {
            // With no block, ContainerInfo and SelectWell keep their previous values.
            this.Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            if (Block != null)
            {
                this.ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(
                WindowItemProvider.ViewMeasurement.Source.SampleContainer,
                Block.WellList);

                // An empty well list leaves SelectWell null.
                this.SelectWell = Block.WellList.Count > 0 ? Block.WellList.First() : null;
            }
        }

        /// <summary>
        /// フィルター適用済み画像を表示キャンセルした時点の状態に初期化する。
        /// </summary>
        public void InitializedPreview(System.Windows.Window owner)
        {
            // Clears the result images, runs a fresh filtered preview and marks the first update
            // as done, so later Z changes reuse the stack.
            ResetResult();
            PreviewBeforeFilter(true, owner);
            isFirstUpdateImage = true;
        }

        /// <summary>
        /// フィルター適用前の画像をプレビューする。
        /// </summary>
        public void PreviewBeforeFilter(bool doFilter, System.Windows.Window owner = null)
        {
            // Does nothing while IsUpdateImage is false, including the protocol swap and the base
            // size update.
            if (isUpdateImage == false)
                return;

            // The narrowed copy is written into the protocol only for the preview run. Both
            // restores below must follow, or the protocol would keep the single-well, single-field
            // range and the pre-analysis algorithms.
            AnalysisRangeSetting tmp = GetAnalysisRangeSetting();
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(tmp);
            if (doFilter)
                PreviewFilterImage(owner);
            // Puts the user's reference channels and algorithm clones back from
            // tempDetectSettingList, replacing what SetFilterImagingProtocol loaded.
            ResetImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);
            // Restores the clone captured in Initialize, not the object that was in the protocol
            // before.
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(tempRangeSetting);

            isFirstUpdateImage = true;

            // Pushes the derived size into the base view model after the preview may have changed
            // the bitmap.
            base.ImageWidth = ImageWidth;
            base.ImageHeight = ImageHeight;
        }

        void PreviewFilterImage(Window owner)
        {
            // Both flags are cleared first, so a cancelled or failed run leaves them false.
            isRunningCompletedTextureImage = false;
            isCompletedFilterImage = false;
            SetFilterImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);
            AnalyzeSingleViewModel v = new AnalyzeSingleViewModel() { ProgressVisibility = false, RemainingTimeVisibility = false };


            // Without an explicit owner, the dialog is parented to the window found for this view
            // model.
            Window t = owner ?? ViewModelBase.GetTargetWindow(this);

            AnalyzeSingleWindow view = new AnalyzeSingleWindow() { Owner = t, DataContext = v, Topmost = true };

            // CompleteFilterImage is the callback that stores the output stack and sets
            // isRunningCompletedTextureImage.
            v.StartPreviewAnalysis("RegionPreview", true, CompleteFilterImage);

            // ShowDialog blocks until the analysis window closes, so the result and the callback
            // flag are final afterwards.
            view.ShowDialog();
            // Success needs the dialog result true and the callback to have run. Example: a true
            // result without the callback gives false, and the images are reset.
            this.isCompletedFilterImage = v.Result.HasValue && v.Result.Value && isRunningCompletedTextureImage;

            // The view model is disposed and detached from the window once its result has been
            // read.
            v.Dispose();
            view.DataContext = null;

            if (this.isCompletedFilterImage == false)
            {
                this.ResetImage();
            }
        }

        private void SetFilterImagingProtocol(ObjectDetectSettingList target)
        {
            // Each detect setting's algorithm list is emptied, then filled with the pre-analysis
            // entries of the same Name. The entries are added as the same references.
            foreach (var detect in target)
            {
                detect.ImagingAlgorithm.Clear();
            }
            foreach (var detect in target)
            {
                // Single throws unless the pre-analysis list holds exactly one setting with this
                // Name.
                foreach (var item in preAnalysisDetectSettingList.Single(item => item.Name == detect.Name).ImagingAlgorithm)
                {
                    detect.ImagingAlgorithm.Add(item);
                }
            }
        }

        private void CompleteFilterImage(object sender, EventArgs e)
        {
            // The event args are expected to be MethodPreviewCallbackInfo carrying the output
            // image stack.
            MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;
            // Assigning through the property disposes the previous stack and notifies bindings.
            FilterImageStack = info.OutputImage;
            UpdateImage(FilterImageStack, ResultImageStack);
            // Only the input and output binary maps are disposed. The output image stack now
            // belongs to FilterImageStack.
            ReleaseMethodPreviewCallbackInfo(info);

            // update flag
            isRunningCompletedTextureImage = true;
        }

        /// <summary>現在の設定でImageStackを元に各コントロールを更新する</summary>
        public void UpdateImage()
        {
            this.UpdateImage(this.FilterImageStack, this.ResultImageStack);
        }

        /// <summary>
        /// フィルター適用後、またはフィルター情報更新後の画像を適用する。
        /// </summary>
        /// <param name="filterImageStack">フィルター適用後の画像スタック。</param>
        /// <param name="resultImageStack">Resultコントローラの画像スタック。</param>
        private void UpdateImage(ImageStack filterImageStack, Dictionary<int, BitmapSource> resultImageStack)
        {
            // A null stack clears the filter and result images and marks the filter incomplete.
            if (filterImageStack == null)
            {
                ResetImage();
                return;
            }

            this.UpdateImageByContrastChange();

            // The result image changes only when the current Z has a non-null entry. Otherwise the
            // previous ViewResultImage stays shown.
            if (resultImageStack.ContainsKey(zIndex) && resultImageStack[zIndex] != null)
            {
                ViewResultImage = resultImageStack[zIndex];
            }
        }

        public void UpdateImageByContrastChange()
        {
            // Requires FilterImageStack to hold an image for zIndex. The current bitmap is passed
            // in so it can be reused when the size matches.
            FilterImageData = FilterImageStack[zIndex];
            double min, max;
            ViewFilterImage = CreateImageBitmap(FilterImageData, 1, out min, out max, ViewFilterImage);
            ContrastMin = min;
            ContrastMax = max;
        }

        private BitmapSource CreateImageBitmap(IImage image, int minRange, out double min, out double max, BitmapSource bitmap)
        {
            // The image is registered with the presentation parameters first. In auto mode its
            // contrast is measured from the float data with a minimum range of 1 and stored there.
            ChannelImagePresentationParamViewModel.SetImageData(image);
            if (ChannelImagePresentationParamViewModel.Source.ViewSetting.IsAuto == true)
            {
                var contrast = AdjustmentOfContrast.GetContrastValueF32(image.ImageData, image.Width, image.Height, image.Stride, Colors.Gray, minRange);
                ChannelImagePresentationParamViewModel.UpdateContrast(new double[] { contrast[0], contrast[1] });
            }
            // min and max always come from the presentation view model, so a manual contrast
            // setting applies whenever auto is off.
            min = ChannelImagePresentationParamViewModel.ContrastMin;
            max = ChannelImagePresentationParamViewModel.ContrastMax;

            return CreateImageBitmap(image, min, max, bitmap);
        }

        /// <summary>
        /// フィルター適用後、またはフィルター情報更新後のフィルター画像を作成する。
        /// </summary>
        /// <param name="image">表示対象の画像。</param>
        /// <returns>フィルター適用後の画像。</returns>
        private unsafe WriteableBitmap CreateImageBitmap(IImage image, double min, double max, BitmapSource bitmapImage)
        {
            // Source pixels are read as 32-bit floats, with image.Stride bytes per row.
            int width = image.Width;
            int height = image.Height;
            byte* imagePointer = (byte*)image.ImageData.ToPointer();
            int imageStride = image.Stride;

            WriteableBitmap outImage = null;
            byte* outImagePointer = null;
            int outImageStride = 0;

            // The bitmap is created and locked on the UI dispatcher. The pixel loop below then
            // writes through the back buffer pointer on the calling thread.
            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                List<Color> colors = new List<Color>();
                System.Windows.Media.Color c;
                // 256 palette entries, where index i is the opaque gray (i, i, i).
                for (int i = 0; i <= 0xff; i++)
                {
                    c = new System.Windows.Media.Color()
                    {
                        R = (byte)i,
                        G = (byte)i,
                        B = (byte)i,
                        A = 255
                    };
                    colors.Add(c);
                }

                // Grayscale palette
                var pal = new BitmapPalette(colors);

                // If current bitmap is null or width/height are wrong or the format is wrong, create new bitmap
                if (bitmapImage == null
                    || bitmapImage.PixelWidth != width
                    || bitmapImage.PixelHeight != height
                    || bitmapImage.Format != PixelFormats.Indexed8)
                {
                    // A new 96 dpi Indexed8 bitmap is made only when there is none or the size or
                    // format differs. A reused bitmap keeps its existing palette.
                    outImage = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Indexed8, pal);
                }
                else
                {
                    outImage = (WriteableBitmap)bitmapImage;
                }
                outImage.Lock();
                outImagePointer = (byte*)outImage.BackBuffer.ToPointer();
                outImageStride = outImage.BackBufferStride;
            }));

            for (int y = 0; y < height; y++)
            {
                byte* pout = outImagePointer + outImageStride * y;
                float* pimg = (float*)(imagePointer + imageStride * y);
                for (int x = 0; x < width; x++)
                {
                    // Linear mapping with clamping. Example: min 100, max 1100, pixel 600 gives
                    // 500*255/1000 = 127.5, truncated to 127. Values below min become 0, values
                    // above max become 255.
                    if (min > *pimg)
                    {
                        *pout = (byte)0;
                    }
                    else if (max < *pimg)
                    {
                        *pout = 0xff;
                    }
                    else
                    {
                        *pout = (byte)((*pimg - min) * 0xff / (max - min));
                    }

                    // next column
                    ++pimg;
                    ++pout;
                }
            }

            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                // The whole area is marked dirty before unlocking, so WPF redraws the new pixels.
                outImage.AddDirtyRect(new Int32Rect(0, 0, outImage.PixelWidth, outImage.PixelHeight));
                outImage.Unlock();
            }));

            return outImage;
        }

        /// <summary>
        /// 画像をリセットする。
        /// </summary>
        private void ResetImage()
        {
            // The property setter disposes the old images. isCompletedFilterImage is set to false,
            // so the next UpdateView reruns the preview.
            FilterImageStack = null;
            ViewFilterImage = null;
            FilterImageData = null;

            resultImageStack.Clear();
            ViewResultImage = null;
            isCompletedFilterImage = false;
        }

        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // The array order (well, timepoint, field, z, type) must match the positional casts in
            // ChangeLocation(object[]).
            this.cacheTimer.SetCache(new object[] { well, timepoint, field, z, type });
        }

        public void ChangeLocation(object[] param)
        {
            // Unpacks the cached array by position. Any change to the packing order above must be
            // mirrored here.
            this.ChangeLocation_Main((MeasurementWell)param[0], (int)param[1], (int)param[2], (int)param[3], (ImageLocationControl.OperationType)param[4]);
        }

        /// <summary>
        /// 位置情報（Well, Z）が変更されたときに呼ぶ。
        /// </summary>
        /// <param name="well">現在のウェル。</param>
        /// <param name="field">現在のフィールド。</param>
        /// <param name="z">現在のZ。</param>
        /// <param name="type">どちらの位置情報が変更されたかを示すフラグ。</param>
        public void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // For a Well or Both change, the field map moves to the passed well. Its ignore list
            // is looked up for SelectWell, or is null when there is no entry.
            if (type == ImageLocationControl.OperationType.Both 
                || type == ImageLocationControl.OperationType.Well)
            {
                var ignoreFields = (this.SelectWell != null) && (this.fieldIndexOfAnalysisRange != null) && (this.fieldIndexOfAnalysisRange.ContainsKey(this.SelectWell)) ? this.fieldIndexOfAnalysisRange[this.SelectWell].IgnoreList : null;
                this.FieldMapViewModel.UpdateSelectWell(well, ignoreFields, this.FIndex);
            }
            if (type == ImageLocationControl.OperationType.Field)
            {
                // A field change only re-selects FIndex in the map. The preview is rerun below.
                this.FieldMapViewModel.SelectField(this.FIndex, true);
            }
            // For a Z or Both change, the Z selector is synced to ZIndex.
            if (type == ImageLocationControl.OperationType.Both 
                || type == ImageLocationControl.OperationType.Z)
            {
                this.ZIndexSelecterViewModel.SelectZ(this.ZIndex, true);
            }

            if (type == ImageLocationControl.OperationType.Both)
            {
                // A Both change only syncs the selectors. It runs no preview, rebuilds no regions
                // and raises no LocationChange.
                return;
            }

            if (type == ImageLocationControl.OperationType.Z)
            {
                // A Z change reuses the existing stack after the first preview. Before that, it
                // runs a full preview like the other types.
                if (isFirstUpdateImage == true)
                {
                    UpdateView();
                }
                else
                {
                    ResetResult();
                    PreviewBeforeFilter(true, null);
                    isFirstUpdateImage = true;
                }
            }
            else
            {
                // Well, Field and any other type always clear the results and run a new filtered
                // preview.
                ResetResult();
                PreviewBeforeFilter(true, null);
                isFirstUpdateImage = true;
            }

            // グラフ更新（Other Viewとのような連携）
            SetRegionShapeView(well, timepoint, field, z);
            LocationChange(ViewNumber, new Tuple<int, int, int, int, int>(timepoint, well.Well.Row, well.Well.Column, field, z));
        }

        /// <summary>
        /// Fieldの位置情報が変更されたときに呼ぶ。
        /// ImageLocationControlからのイベントを受ける。
        /// </summary>
        /// <param name="fieldIndex">現在のフィールド。</param>
        /// <param name="changeVal">どちらの位置情報が変更されたかを示すフラグ。</param>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            // Only a flagged change writes FIndex. The setter notifies only when the value
            // actually differs.
            if (changeVal)
                this.FIndex = fieldIndex;
        }

        /// <summary>
        /// Zの位置情報が変更されたときに呼ぶ。
        /// ImageLocationControlからのイベントを受ける。
        /// </summary>
        /// <param name="zIndex">現在のZ。</param>
        /// <param name="changeVal">どちらの位置情報が変更されたかを示すフラグ。</param>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            // Same rule as ChangeField, applied to ZIndex.
            if (changeVal)
                this.ZIndex = zIndex;
        }

        /// <summary>
        /// Well、Z位置に変更があった時の画像更新処理。
        /// </summary>
        private void UpdateView()
        {
            // The preview is rerun only when the last one did not complete. The bitmap is then
            // redrawn for the current zIndex from whatever stack exists.
            if (isCompletedFilterImage == false)
                PreviewBeforeFilter(!isCompletedFilterImage, null);
            UpdateImage(filterImageStack, ResultImageStack);
        }

        /// <summary>
        /// ResultのImageStackとViewImageをリセットする。
        /// </summary>
        private void ResetResult()
        {
            // Clears only the result side. The filter stack and bitmap are kept.
            ResultImageStack.Clear();
            ViewResultImage = null;
        }

        /// <summary>
        /// マウス移動時に座標と輝度値を更新する。
        /// </summary>
        /// <param name="x">画像座標x</param>
        /// <param name="y">画像座標y</param>
        public void UpdateMouseLocationInfo(int x, int y)
        {
            // The image at zIndex is used only if the stack exists and its Count is at least
            // zIndex.
            IImage image = filterImageStack != null && filterImageStack.Count >= zIndex ? filterImageStack[zIndex] : null;
            if (image != null && x > -1 && x < image.Width && y > -1 && y < image.Height)
            {
                // Coordinates outside 0..Width-1 or 0..Height-1 show the "---" placeholders.
                LocationStr = x + ", " + y;
                // Intensity is formatted with up to three decimals. Example: 12.34567 shows as
                // "12.346", and 5 shows as "5".
                IntensityStr = filterImageStack[zIndex] != null ? filterImageStack[zIndex][x, y].ToString("0.###") : "---";
            }
            else
            {
                LocationStr = "---, ---";
                IntensityStr = "---";
            }
        }

        /// <summary>
        /// ユーザーが指定したパラメータを画像解析のパラメータに反映する。
        /// </summary>
        /// <param name="target">画像解析の設定</param>
        private void ResetImagingProtocol(ObjectDetectSettingList target)
        {
            foreach (var detect in target)
            {
                // Single throws unless the temp list holds exactly one setting with this Name.
                var src = tempDetectSettingList.Single(item => item.Name == detect.Name);
                detect.ReferenceChannel = src.ReferenceChannel;
                // The algorithm is cloned, so the protocol and tempDetectSettingList don't share
                // instances after the restore.
                detect.ImagingAlgorithm = src.ImagingAlgorithm.Clone() as ImagingAlgorithm;
            }
        }

        /// <summary>
        /// AnalysisRangeSettingからRegionプレビュー用に必要な条件を抽出する。
        /// </summary>
        /// <returns>AnalysisRangeSetting</returns>
        private AnalysisRangeSetting GetAnalysisRangeSetting()
        {
            var m = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Works on a clone, so the protocol is changed only when PreviewBeforeFilter applies
            // the result.
            AnalysisRangeSetting setting = WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            foreach (AnalysisWell item in setting.AnalysisWells)
            {
                // Only the well whose Number equals the selected WellID stays marked for analysis.
                // Every other well is switched off.
                item.IsAnalysis = item.Number == selectWell.WellID;
            }

            // Field selection mode with every block field except fIndex ignored. Example: FMin 1,
            // FMax 4, fIndex 2 gives the ignore set {1, 3, 4}.
            setting.AnalysisFields.FieldTarget = Model.FieldTargetType.Selection;
            setting.AnalysisFields.SameIgnoreFields = new HashSet<int>();
            setting.AnalysisFields.Clear();
            for (var i = m.FMin; i <= m.FMax; i++)
            {
                if (i != this.fIndex)
                {
                    setting.AnalysisFields.SameIgnoreFields.Add(i);
                }
            }

            // The first tracking setting decides the time handling, so the list must not be empty.
            // Unless its target is Time, the timepoints are pinned to tIndex..tIndex with step 1.
            TimeAnalysisType type = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget;
            if (type != TimeAnalysisType.Time)
            {
                setting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Range;
                setting.AnalysisTimePoints.Step = 1;
                setting.AnalysisTimePoints.TimePointRange = new MinMax<int>()
                {
                    Min = tIndex,
                    Max = tIndex,
                };
            }
            return setting;
        }

        private void ReleaseMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info)
        {
            // A null info is ignored. Only non-null binary images in the input and output maps are
            // disposed.
            if (info == null)
            {
                return;
            }

            if (info.InputBinary != null)
            {
                foreach (var item in info.InputBinary)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }
            }

            if (info.OutputBinary != null)
            {
                foreach (var item in info.OutputBinary)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }
            }
        }

        public void AddScaleBar()
        {
            // The scale bar uses the first channel's objective lens and camera, the block's
            // minimum binning, and the current image size and ImageScale.
            Channel ch = this.Block.ChannelList.First();
            var bin = Welbetor.LS.PFAnalysis.Provider.MeasurementDataProvider.GetMinimumBinning(Block);
            var vm = new ScaleBarControlViewModel(ch.ObjectiveLens, ch.Camera, bin, ImageWidth, ImageHeight, ImageScale, typeof(ImageViewRegionFilter));
            vm.Delete = this.DeleteScaleBar;
            scaleBarContainer.Add(vm);
        }

        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            // Recomputes every existing bar from the same first channel and binning, using the
            // given frame size and scale.
            Channel ch = this.Block.ChannelList.First();
            var bin = Welbetor.LS.PFAnalysis.Provider.MeasurementDataProvider.GetMinimumBinning(Block);
            foreach (var container in scaleBarContainer)
            {
                container.UpdateScale(ch.ObjectiveLens, ch.Camera, bin, frameWidth, frameHeight, scale);
            }
        }

        public void DeleteScaleBar()
        {
            // Iterates over a snapshot array, so removing from the observable collection does not
            // break the loop. Each Delete callback is cleared before removal.
            var targetCons = this.scaleBarContainer.ToArray();

            foreach (var vm in targetCons)
            {
                vm.Delete = null;
                scaleBarContainer.Remove(vm);
            }
        }

        public void DeleteScaleBar(ScaleBarControlViewModel vm)
        {
            // Clears the bar's Delete callback, then removes just that bar.
            vm.Delete = null;
            scaleBarContainer.Remove(vm);
        }

        public void AddRegion(RegionShapeViewModelBase regionShapeVM)
        {
            // Only raises the event. This viewer's own RegionShapeViewModels is not changed here.
            Event_AddRegion(regionShapeVM);
        }
        public void DeleteRegion(RegionShapeViewModelBase regionShapeVM)
        {
            // The current ZIndex goes with the region, so handlers know which Z slice the delete
            // came from.
            Event_DeleteRegion(regionShapeVM, ZIndex);
        }

        public void UpdateRegionShapeView()
        {
            // Rebuilds the displayed regions for the stored well, T, F and Z indices. Needs
            // editRegionClassViewModel from Initialize and a selected well.
            SetRegionShapeView(selectWell, TIndex, FIndex, ZIndex);
        }

        private void SetRegionShapeView(MeasurementWell well, int timepoint, int field, int z)
        {
            // The shown list is cleared and refilled with clones of the regions in
            // editRegionClassViewModel that match the location.
            regionShapeViewModels.Clear();
            foreach (RegionShapeViewModelBase regionShape in editRegionClassViewModel.RegionShapeViewModels)
            {
                // A region is kept only if row, column, T and F match and its Z list contains z.
                // Example: a region with Z list {1, 2} is shown at z 2 and skipped at z 3.
                if (regionShape.RegionClass.Column != well.Well.Column
                    || regionShape.RegionClass.Row != well.Well.Row
                    || regionShape.RegionClass.T != timepoint
                    || regionShape.RegionClass.F != field
                    || !regionShape.GetZIndexList().Contains(z))
                {
                    continue;
                }
                // Width and Height are set on the shared source region before cloning, so the
                // original also takes the current image size.
                regionShape.Width = ImageWidth;
                regionShape.Height = ImageHeight;
                regionShapeViewModels.Add(regionShape.Clone() as RegionShapeViewModelBase);
            }
        }

        public void UpdateRegionMove()
        {
            // Each original is matched to a shown clone by RegionId and Label, and only when both
            // first sources are PolygonInfo. The clone's sources are replaced with the original's
            // first source.
            foreach (var regionOrg in this.EditRegionClassViewModel.RegionShapeViewModels)
            {
                foreach (var regionCur in this.RegionShapeViewModels)
                {
                    if (regionCur.RegionId.Equals(regionOrg.RegionId)
                        && regionCur.Sources[0] is PolygonInfo
                        && regionOrg.Sources[0] is PolygonInfo
                        && regionOrg.RegionClass.Label == regionCur.RegionClass.Label)
                    {
                        regionCur.Sources.Clear();
                        regionCur.Sources.Add(regionOrg.Sources[0]);
                        // Points are copied only when both sides are PolygonRegionShapeViewModel.
                        // The break stops the search for this original after its first match.
                        if (!(regionCur is PolygonRegionShapeViewModel) 
                            || !(regionOrg is PolygonRegionShapeViewModel))
                        {
                            break;
                        }
                        (regionCur as PolygonRegionShapeViewModel).Points =
                            (regionOrg as PolygonRegionShapeViewModel).Points;
                        break;
                    }
                }
            }
            // One notification after all matches are copied lets the bindings redraw once.
            UpdateRegionView();
        }

        public void UpdateRegionView()
        {
            // Raises the collection property change without replacing the collection, so bindings
            // re-read the same instance.
            RaisePropertyChanged("RegionShapeViewModels");
        }

        #endregion

        #region IDisposable メンバー

        public void Dispose()
        {
            // Runs only when a filter stack exists. The images are disposed, then ResetImage
            // clears the stack, the bitmap and the result images.
            if (filterImageStack != null)
            {
                foreach (var item in filterImageStack)
                {
                    item.Value.Dispose();
                }
                ResetImage();
            }
        }

        #endregion
    }
}
