/*
 * Drives a preview window that runs one texture filter method on one well, field, time point and
 * channel, shows the raw and filtered images, overlays detected objects and reports each object's
 * texture Total and Mean with summary statistics per method. Initialize snapshots the edit
 * protocol's range, detection and feature settings and sets up the selectors; Preview then narrows
 * the live protocol to the chosen location, runs the filter and after it the object detection as
 * modal analysis runs whose callbacks store image stacks and region overlays, computes features,
 * and restores the snapshots. Two pairs of completion flags let later changes rerun only the stage
 * that is stale. IsUpdateImage suppresses previews while several properties are set in a row, and
 * image stacks and overlays are owned here and disposed whenever replaced.
 */
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.ImageLocationControl;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// ------------------------------------------------------------------------
    /// <summary>
    ///   テクスチャの確認ビューモデルクラスです。</summary>
    /// ------------------------------------------------------------------------

    public partial class TexturePreviewWindowViewModel : ViewerBaseViewModel, IDisposable
    {
        #region メンバ変数

        /// <summary>
        /// Snapshots taken in Initialize; Preview and ResetImagingProtocol copy from them to undo
        /// each temporary edit of the live protocol, and ResetFeatureSettingList hands the feature
        /// list back.
        /// </summary>
        private AnalysisRangeSetting tempRangeSetting = null;
        private ObjectDetectSettingList tempDetectSettingList = null;
        private FeatureSettingList tempFeatureSettingList = null;

        /// <summary>
        /// Cap for SelectedDataList: ChangeSelectRegion removes the last entry whenever an insert
        /// makes the count exceed this value.
        /// </summary>
        private int selectedObjectMaxCount = 6;                             // 選択できるオブジェクトの数

        /// <summary>
        /// Final results of the last filter and detection runs; each is true only if the modal run
        /// reported success and its callback finished, and Preview, CalcFeature and UpdateView read
        /// them to decide what to rerun or show.
        /// </summary>
        private bool isCompletedTextureImage = false;                       // テクスチャイメージ画像が取得完了しているかどうか
        private bool isCompletedAnalysisRegion = false;                     // 解析物体情報が取得完了しているかどうか

        /// <summary>
        /// Cleared before each run and set only at the end of the matching callback, so a run that
        /// closed before its callback completed is not counted as finished.
        /// </summary>
        private bool isRunningCompletedTextureImage = false;                // テクスチャイメージ処理時に画像が取得完了して終了したかどうか
        private bool isRunningCompletedAnalysisRegion = false;              // 解析物体処理時に解析が完了して終了したかどうか

        /// <summary>
        /// Placeholder texts shown while the pointer is outside the image; UpdateMouseLocationInfo
        /// writes the same texts back in that case.
        /// </summary>
        private string locationStr = "---, ---";
        private string intensityStr = "---";
        private string textureIntensityStr = "---";

        /// <summary>
        /// Copied into the filter method's mask size parameter by SetFilterImagingProtocol on each
        /// filter run.
        /// </summary>
        private double maskSize = 1;                                        // テクスチャイメージパラメータ：マスクサイズ

        /// <summary>
        /// One entry per texture method, each with its own statistics; only the first starts
        /// selected, so Initialize picks it as the current method.
        /// </summary>
        private ObservableCollection<TextureTypeViewModel> textureMethodList = new ObservableCollection<TextureTypeViewModel>()
        {
            new TextureTypeViewModel(){ IsSelected = true, Method = AnalysisMethodName.TextureEnergyNTA},
            new TextureTypeViewModel(){ IsSelected = false, Method = AnalysisMethodName.TextureEnergyMTA},
            new TextureTypeViewModel(){ IsSelected = false, Method = AnalysisMethodName.TextureEnergyLTA},
            new TextureTypeViewModel(){ IsSelected = false, Method = AnalysisMethodName.TextureEnergyNTB},
            new TextureTypeViewModel(){ IsSelected = false, Method = AnalysisMethodName.TextureEnergyMTB},
            new TextureTypeViewModel(){ IsSelected = false, Method = AnalysisMethodName.TextureEnergyLTB},
        };

        private List<Model.Channel> chList = null;
        private Model.Channel selectedCh = null;
        private Dictionary<string, string> regionDic = null;
        /// <summary>
        /// Key is the detection name and Value its caption; a default pair with a null key means no
        /// detection matched.
        /// </summary>
        private KeyValuePair<string, string> selectedRegion;
        private TextureTypeViewModel selectedTextureTypeViewModel = null;

        private MeasurementBlock block = null;                              // オブジェクト

        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo = null;
        private MeasurementWell selectWell;

        private int zMin = 1;
        /// <summary>
        /// Null until a Z range is taken from the protocol; ZMax then falls back to the block's
        /// value.
        /// </summary>
        private int? zMax_protocol;

        private bool isEnableZIndex = false;

        private AnalysisRangeSetting rangeSetting = null;

        private ImageStack imageStack = null;                               // ViewImage のイメージデータ
        private System.Windows.Media.Imaging.BitmapSource viewImage = null; // ビュー上のイメージ

        private ImageStack textureImageStack = null;                        // ViewTextureImage のイメージデータ
        private System.Windows.Media.Imaging.BitmapSource viewTextureImage = null; // ビュー上のテクスチャ用イメージ

        private RegionsViewModel regions;                                   // 解析物体
        private int regionWidth;                                            // 解析物体の横分解能
        private int regionHeight;                                           // 解析物体の縦分解能
        private double regionScaleWidth;                                    // 解析物体のスケールX
        private double regionScaleHeight;                                   // 解析物体のスケールY
        /// <summary>
        /// Read by CalcFeature to decide whether each FeatureData gets a Z index.
        /// </summary>
        private bool isSplitRegionsOfZ;                                     // Z分割解析しているかどうか

        private bool isRegionVisible = true;                                // 解析物体を表示するかどうか
        private bool isShowScaleBar = false;

        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();
        /// <summary>
        /// Per well, the fields that can be chosen; filled by
        /// ImageLocationControl.UpdateCanSelectFieldEachWell and read to build the field map's
        /// ignore list.
        /// </summary>
        private Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, FieldLocationRangeItem>();

        /// <summary>
        /// Current field, time point and Z of the preview; GetAnalysisRangeSetting uses the field
        /// and time point, while UpdateImage, UpdateRegion and UpdateMouseLocationInfo index by the
        /// Z value.
        /// </summary>
        private int fIndex = 1;
        private int tIndex = 1;
        private int zIndex = 1;

        /// <summary>
        /// Null until CalcFeature first gets through both stages; replaced as a whole on every
        /// calculation.
        /// </summary>
        private Dictionary<RegionViewModel, FeatureData> featureDataDic;    // 解析物体 VS 特徴量
        private bool isHideBackground = true;                               // 背景を表示するかどうか
        /// <summary>
        /// Black agrees with the initial isHideBackground of true.
        /// </summary>
        private System.Windows.Media.Color regionBackgroundColor = System.Windows.Media.Colors.Black; // 背景色
        private ObservableCollection<FeatureData> selectedDataList = new ObservableCollection<FeatureData>();

        /// <summary>
        /// While false, Preview returns at once and the MaskSize setter stores the value without
        /// any preview.
        /// </summary>
        private bool isUpdateImage = true;

        private ObservableCollection<ScaleBarControlViewModel> scaleBarContainer = new ObservableCollection<ScaleBarControlViewModel>();
        /// <summary>
        /// Single scale bar view model that AddScaleBar creates on first use and rescales
        /// afterwards.
        /// </summary>
        private ScaleBarControlViewModel scaleBarVM;
        #endregion メンバ変数

        #region プロパティ

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   LogProvider を取得します。</summary>
        /// ------------------------------------------------------------------------

        public Provider.LogProvider LogProvider
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   蛍光情報のリストを取得、または設定します。</summary>
        /// ------------------------------------------------------------------------

        public List<Model.Channel> ChList
        {
            get { return chList; }
            set
            {
                chList = value;
                RaisePropertyChanged(() => ChList);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   選択された蛍光情報を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public Model.Channel SelectedCh
        {
            get { return selectedCh; }
            set
            {
                selectedCh = value;
                RaisePropertyChanged(() => SelectedCh);
                // Stored statistics of every method were measured on the old channel, so they are
                // cleared first.
                ResetFeature();
                // The filter image depends on the channel and is always redone; detection reruns
                // only if it has not finished. While IsUpdateImage is false, as during Initialize,
                // Preview returns without doing anything.
                Preview(true, !isCompletedAnalysisRegion);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   表示する物体情報辞書を取得、または設定します。</summary>
        /// ------------------------------------------------------------------------

        public Dictionary<string, string> RegionDic
        {
            get { return regionDic; }
            set
            {
                regionDic = value;
                RaisePropertyChanged(() => RegionDic);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   選択された物体情報辞書を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public KeyValuePair<string, string> SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                selectedRegion = value;
                RaisePropertyChanged(() => SelectedRegion);
                // A new detection target leaves the filter image valid, so the filter runs only
                // when it has no finished result, while detection always reruns.
                ResetFeature();
                Preview(!isCompletedTextureImage, true);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   マスクサイズを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public double MaskSize
        {
            get { return maskSize; }
            set
            {
                // With updates enabled the change goes through
                // UIThreadUtil.ProcessedAlreadyOccurredEvent and is applied only when the value
                // differs, then statistics are cleared and the filter reruns as for a channel
                // change.
                if (IsUpdateImage)
                {
                    UIThreadUtil.ProcessedAlreadyOccurredEvent(() =>
                    {
                        if (maskSize != value)
                        {
                            maskSize = value;
                            RaisePropertyChanged(() => MaskSize);
                            ResetFeature();
                            Preview(true, !isCompletedAnalysisRegion);
                        }
                    });
                }
                else
                {
                    // With updates suspended the value is stored and announced with no equality
                    // check and no preview.
                    maskSize = value;
                    RaisePropertyChanged(() => MaskSize);
                }
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   テクスチャフィルタリング方法のリストを取得します。</summary>
        /// ------------------------------------------------------------------------

        public ObservableCollection<TextureTypeViewModel> TextureMethodList
        {
            get { return textureMethodList; }
            set
            {
                textureMethodList = value;
                RaisePropertyChanged(() => TextureMethodList);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   選択されたテクスチャフィルタリング方法を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public TextureTypeViewModel SelectedTextureTypeViewModel
        {
            get { return selectedTextureTypeViewModel; }
            set
            {
                selectedTextureTypeViewModel = value;
                RaisePropertyChanged(() => SelectedTextureTypeViewModel);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   測定ブロック設定を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                RaisePropertyChanged(() => Block);
            }
        }

        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            {
                containerInfo = value;
                RaisePropertyChanged(() => ContainerInfo);
            }
        }

        public FieldMapViewModel FieldMapViewModel
        {
            get { return fieldMapViewModel; }
            set
            {
                fieldMapViewModel = value;
                RaisePropertyChanged(() => FieldMapViewModel);
            }
        }
        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set
            {
                zIndexSelecterViewModel = value;
                RaisePropertyChanged(() => ZIndexSelecterViewModel);
            }
        }

        public Dictionary<MeasurementWell, FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get { return fieldIndexOfAnalysisRange; }
            set
            {
                fieldIndexOfAnalysisRange = value;
                RaisePropertyChanged(() => FieldIndexOfAnalysisRange);
            }
        }

        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            set
            {
                selectWell = value;
                RaisePropertyChanged(() => SelectWell);
            }
        }

        /// <summary>
        /// With no well selected each bound falls back to 1; the field count comes from the well,
        /// the time and Z bounds from the block.
        /// </summary>
        public int FMax { get { return selectWell == null ? 1 : selectWell.FieldCount; } }
        public int TMax { get { return selectWell == null ? 1 : block.TMax; } }
        public int ZMin
        {
            get { return zMin; }
            set
            {
                zMin = value;
                RaisePropertyChanged(() => ZMin);
            }
        }
        public int? ZMax_protocol
        {
            get { return zMax_protocol; }
            set
            {
                zMax_protocol = value;
                RaisePropertyChanged(() => ZMax_protocol);
                RaisePropertyChanged(() => ZMax);               // ウェルにも依存するため
            }
        }
        public int ZMax_Well { get { return selectWell == null ? 1 : block.ZMax; } }
        /// <summary>
        /// The protocol's Z maximum wins when set: ZMax_protocol 5 gives 5 even if the block's ZMax
        /// is 10, and null gives the block's value.
        /// </summary>
        public int ZMax { get { return zMax_protocol.HasValue ? zMax_protocol.Value : ZMax_Well; } }

        public bool IsEnableZIndex
        {
            get { return isEnableZIndex; }
            set
            {
                isEnableZIndex = value;
                RaisePropertyChanged(() => IsEnableZIndex);
            }
        }

        public int FIndex
        {
            get { return fIndex; }
            set
            {
                // Only real changes notify; none of these index setters starts a preview, which is
                // left to ChangeLocation.
                if (fIndex != value)
                {
                    fIndex = value;
                    RaisePropertyChanged(() => FIndex);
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
                    RaisePropertyChanged(() => TIndex);
                }
            }
        }

        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                if (zIndex != value)
                {
                    zIndex = value;
                    RaisePropertyChanged(() => ZIndex);
                }
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析範囲設定を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public AnalysisRangeSetting RangeSetting
        {
            get { return rangeSetting; }
            set
            {
                rangeSetting = value;
                RaisePropertyChanged(() => RangeSetting);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   イメージスタックを取得または設定します。</summary>
        ///
        /// <remarks>
        ///   ビュー上で表示しているイメージです。元のビット数のイメージです。</remarks>
        /// ------------------------------------------------------------------------

        public ImageStack ImageStack
        {
            get { return imageStack; }
            set
            {
                // The old stack's images are disposed before the new stack is stored, so this
                // property owns the stack: assigning null releases it, and a replaced stack must
                // not be used afterwards.
                if (imageStack != null)
                {
                    foreach (var image in imageStack)
                    {
                        image.Value.Dispose();
                    }
                }
                imageStack = value;
                RaisePropertyChanged(() => ImageStack);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   ビュー上に表示するイメージを取得または設定します。</summary>
        ///
        /// <remarks>
        ///   コントラスト調整した 8bit イメージをビットマップに変換したイメージです。</remarks>
        /// ------------------------------------------------------------------------

        public System.Windows.Media.Imaging.BitmapSource ViewImage
        {
            get
            {
                return viewImage;
            }
            set
            {
                viewImage = value;
                RaisePropertyChanged(() => ViewImage);
                // Bindings that depend on the image size are re-notified together with the new
                // bitmap.
                RaisePropertyChanged(() => ImageWidth);
                RaisePropertyChanged(() => ImageHeight);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   テクスチャイメージスタックを取得または設定します。</summary>
        ///
        /// <remarks>
        ///   ビュー上で表示しているイメージです。元のビット数のイメージです。</remarks>
        /// ------------------------------------------------------------------------

        public ImageStack TextureImageStack
        {
            get { return textureImageStack; }
            set
            {
                if (textureImageStack != null)
                {
                    foreach (var image in textureImageStack)
                    {
                        image.Value.Dispose();
                    }
                }
                textureImageStack = value;
                // Same ownership rule as ImageStack: the filtered images of the replaced stack are
                // disposed here.
                RaisePropertyChanged(() => TextureImageStack);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   ビュー上に表示するイメージを取得または設定します。</summary>
        ///
        /// <remarks>
        ///   コントラスト調整した 8bit イメージをビットマップに変換したイメージです。</remarks>
        /// ------------------------------------------------------------------------

        public System.Windows.Media.Imaging.BitmapSource ViewTextureImage
        {
            get
            {
                return viewTextureImage;
            }
            set
            {
                viewTextureImage = value;
                RaisePropertyChanged(() => ViewTextureImage);
                RaisePropertyChanged(() => ImageWidth);
                RaisePropertyChanged(() => ImageHeight);
                // Runs after the size notifications so the scale range is updated for the bitmap
                // just stored.
                UpdateScaleRange();
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   検出物体情報を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public RegionsViewModel Regions
        {
            get
            {
                return regions;
            }
            set
            {
                // Replaced overlays are disposed, so an old RegionsViewModel must not be reused
                // after assignment.
                if (regions != null)
                {
                    regions.Dispose();
                }

                regions = value;
                RaisePropertyChanged(() => Regions);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体の横分解能を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public int RegionWidth
        {
            get { return regionWidth; }
            set
            {
                regionWidth = value;
                RaisePropertyChanged(() => RegionWidth);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体の縦分解能を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public int RegionHeight
        {
            get { return regionHeight; }
            set
            {
                regionHeight = value;
                RaisePropertyChanged(() => RegionHeight);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体のスケールXを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public double RegionScaleWidth
        {
            get { return regionScaleWidth; }
            set
            {
                regionScaleWidth = value;
                RaisePropertyChanged(() => RegionScaleWidth);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体のスケールYを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public double RegionScaleHeight
        {
            get { return regionScaleHeight; }
            set
            {
                regionScaleHeight = value;
                RaisePropertyChanged(() => RegionScaleHeight);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   Z分割解析しているかどうかを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public bool IsSplitRegionsOfZ
        {
            get { return isSplitRegionsOfZ; }
            set
            {
                isSplitRegionsOfZ = value;
                RaisePropertyChanged(() => IsSplitRegionsOfZ);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体を表示するかどうかを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                isRegionVisible = value;
                RaisePropertyChanged(() => IsRegionVisible);

                // 領域表示反映
                if (regions != null)
                {
                    // Hiding keeps the regions and only gives their outlines a transparent brush;
                    // UpdateRegionView then redraws them.
                    foreach (RegionViewModel region in regions)
                    {
                        region.OutlineBrush = IsRegionVisible ? Brushes.Blue : Brushes.Transparent;
                    }
                    regions.UpdateRegionView();
                }
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   スケールバーを表示するかどうかを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public bool IsShowScaleBar
        {
            get
            {
                return isShowScaleBar;
            }
            set
            {
                isShowScaleBar = value;
                RaisePropertyChanged(() => IsShowScaleBar);
            }
        }

        /// ------------------------------------------------------------------------
        /// <summary>
        ///   背景を表示するかどうかを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public bool IsHideBackground
        {
            get
            {
                return isHideBackground;
            }
            set
            {
                isHideBackground = value;
                RaisePropertyChanged(() => IsHideBackground);
                // Black while the background is hidden, transparent otherwise;
                // RegionBackgroundColor raises its own notification.
                RegionBackgroundColor = isHideBackground ? System.Windows.Media.Colors.Black : System.Windows.Media.Colors.Transparent;
            }
        }

        /// ------------------------------------------------------------------------
        /// <summary>
        ///   解析物体の背景色を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public System.Windows.Media.Color RegionBackgroundColor
        {
            get
            {
                return regionBackgroundColor;
            }
            set
            {
                regionBackgroundColor = value;
                RaisePropertyChanged(() => RegionBackgroundColor);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体と特徴量の辞書を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public Dictionary<RegionViewModel, FeatureData> FeatureDataDic
        {
            get
            {
                return featureDataDic;
            }
            set
            {
                featureDataDic = value;
                RaisePropertyChanged(() => FeatureDataDic);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   選択された解析物体情報リスト（最大６オブジェクトまで）を取得、または設定します。</summary>
        /// ------------------------------------------------------------------------

        public ObservableCollection<FeatureData> SelectedDataList
        {
            get { return selectedDataList; }
            set
            {
                selectedDataList = value;
                RaisePropertyChanged(() => SelectedDataList);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   イメージを更新するかどうかを取得、または設定します。</summary>
        /// ------------------------------------------------------------------------

        public bool IsUpdateImage
        {
            get { return isUpdateImage; }
            set
            {
                isUpdateImage = value;
                RaisePropertyChanged(() => IsUpdateImage);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   画像の座標情報を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public string LocationStr
        {
            get { return locationStr; }
            set
            {
                locationStr = value;
                RaisePropertyChanged(() => LocationStr);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   画像の輝度情報を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public string IntensityStr
        {
            get { return intensityStr; }
            set
            {
                intensityStr = value;
                RaisePropertyChanged(() => IntensityStr);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   画像のテクスチャイメージ輝度情報を取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public string TextureIntensityStr
        {
            get { return textureIntensityStr; }
            set
            {
                textureIntensityStr = value;
                RaisePropertyChanged(() => TextureIntensityStr);
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   スケールバーを設置するコンテナを取得または設定します。</summary>
        /// ------------------------------------------------------------------------

        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return scaleBarContainer; }
            set
            {
                scaleBarContainer = value;
                RaisePropertyChanged(() => ScaleBarContainer);
            }
        }

        #endregion プロパティ

        #region メソッド

        /// ----------------------------------------------------------------------

        public void Initialize(ObjectLinkSetting linkSetting, string detectName, double maskSize)
        {
            // プロトコル設定
            AnalysisProtocol protocol = WindowItemProvider.EditProtocol.Source;
            // Clones taken before any preview edits the live protocol; the live settings are
            // restored from these copies after every Preview.
            tempRangeSetting = protocol.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            tempDetectSettingList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Clone() as ObjectDetectSettingList;
            tempFeatureSettingList = protocol.ImagingAnalysisProtocol.FeatureSettingList.Clone() as FeatureSettingList;
            // The feature and expression feature lists of the live protocol are emptied for as
            // long as the window is in use; ResetFeatureSettingList later restores the copy taken
            // above.
            foreach (FeatureSetting feaSetting in protocol.ImagingAnalysisProtocol.FeatureSettingList)
            {
                feaSetting.FeatureInfoList.Clear(); ;
                feaSetting.ExpressionFeatureInfoList.Clear();
            }

            // Updates are suspended while mask size, channel and region are set below, so none of
            // those setters runs a preview; the old state is put back at the end, and Initialize
            // itself starts no analysis.
            bool frag = IsUpdateImage;
            IsUpdateImage = false;

            // Sets Block, ContainerInfo and SelectWell, which the Z, field and range steps below
            // rely on.
            InitializeContainerItems();

            // z
            if (protocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                // 2次元
                IsEnableZIndex = false;
                // 2D data has a single plane, so the Z range is fixed at 1 to 1 and the Z selector
                // is disabled.
                ZMin = 1;
                ZMax_protocol = 1;
            }
            else
            {
                // 3次元
                IsEnableZIndex = true;

                // Only when the range covers all Z is the protocol's Z range taken; otherwise
                // ZMax_protocol keeps its value and ZMax may fall back to the block.
                if (protocol.AnalysisRangeSetting.AnalysisZStack.ZStackTarget == ZStackTargetType.All)
                {
                    ZMin = protocol.AnalysisRangeSetting.AnalysisZStack.ZStackRange.Min;
                    ZMax_protocol = protocol.AnalysisRangeSetting.AnalysisZStack.ZStackRange.Max;
                }
            }
            // Objects are split per Z for slice analysis, or for 3D analysis of a block of type
            // ThreeD_Same_Z; CalcFeature then records each object's starting Z. Block must be set
            // at this point.
            IsSplitRegionsOfZ = protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice ||
                (Block.Type == MeasurementBlockType.ThreeD_Same_Z && protocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD);

            RangeSetting = protocol.AnalysisRangeSetting;

            // Fills fieldIndexOfAnalysisRange per well from the range's field setting; the
            // selected well's ignore list limits the field map, and ChangeField receives the
            // user's field choice.
            ImageLocationControl.UpdateCanSelectFieldEachWell(RangeSetting.AnalysisFields, containerInfo, ref fieldIndexOfAnalysisRange);
            var ignoreList = SelectWell != null && fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell) ?
                fieldIndexOfAnalysisRange[SelectWell].IgnoreList : null;
            FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, SelectWell, ignoreList, FIndex, FieldMapViewModel.EMode.Single, ChangeField);

            // 2D offers only plane 1; otherwise the Z list comes from the range's Z stack within
            // the block's Z bounds, and ChangeZ receives selections.
            IEnumerable<int> zIndexList = protocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD ? new List<int>() { 1 } :
                RangeSetting.AnalysisZStack.GetZList(Block.ZMin, block.ZMax);

            ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement, protocol.ChannelSetting.ZTarget, zIndexList, ZIndex, ZIndexSelecterViewModel.EMode.Single, ChangeZ);

            // Stored without preview because updates are suspended above.
            MaskSize = maskSize;

            // チャンネルリスト作成
            ChList = protocol.ChannelSetting;
            // First channel, or null when there is none; SetFilterImagingProtocol later reads its
            // Number.
            SelectedCh = ChList.FirstOrDefault();

            // Caption dictionary reduced to the detection names the link setting uses; keys are
            // copied with ToList because removing entries while enumerating the live Keys
            // collection would throw.
            Dictionary<string, string> tempRegionDic = ProtocolProvider.GetObjectNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);
            HashSet<string> namelist = linkSetting.GetLinkDetectNameList();
            foreach (string key in tempRegionDic.Keys.ToList())
            {
                if (!namelist.Contains(key))
                {
                    tempRegionDic.Remove(key);
                }
            }
            // Assigned only after filtering, so bound lists never show detections that are not
            // linked.
            RegionDic = tempRegionDic;

            // キーset
            SelectedRegion = RegionDic.SingleOrDefault(item => item.Key == detectName);

            // The method flagged as selected, the first entry unless the list was replaced.
            SelectedTextureTypeViewModel = textureMethodList.FirstOrDefault(item => item.IsSelected);

            // Restores the caller's update state without running a preview.
            IsUpdateImage = frag;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   イメージ情報を初期化します。</summary>
        ///
        /// <remarks>
        ///   初期化するオブジェクトは、Block、 ContainerInfo、 SelectWell です。</remarks>
        /// ------------------------------------------------------------------------

        private void InitializeContainerItems()
        {
            // デザインデータ取得
            Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            // With no block, ContainerInfo and SelectWell keep their previous values; with an
            // empty well list no well is selected, and GetAnalysisRangeSetting then makes every
            // Preview stop early.
            if (Block != null)
            {
                ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);
                SelectWell = Block.WellList.Count > 0 ? Block.WellList.First() : null;
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   設定を反映して描画します。</summary>
        ///
        /// <param name="doTexture">
        ///   テクスチャイメージ描画処理を実行するかどうか（TRUE で実行します）。</param>
        /// <param name="doRegion">
        ///   解析物体の描画処理を実行するかどうか（TRUE で実行します）。</param>
        /// ------------------------------------------------------------------------

        public void Preview(bool doTexture, bool doRegion)
        {
            // Lets callers change several settings in a row and preview once afterwards.
            if (!isUpdateImage)
            {
                return;
            }

            // A cloned range narrowed to the selected well, field and time point; null when no
            // well is selected, in which case nothing runs.
            var range = GetAnalysisRangeSetting();
            if (range == null)
            {
                return;
            }
            // The narrowed range lives in the edit protocol only for this call; the last step
            // below restores the snapshot from Initialize.
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(range);

            // The filter needs a chosen method; without one the previous texture result and its
            // completion flag stay as they were.
            if (doTexture && selectedTextureTypeViewModel != null)
            {
                PreviewFilterImage();
            }

            // Detection runs only on top of a finished filter result, since UpdateRegion scales
            // overlays by the filter image size.
            if (doRegion && isCompletedTextureImage)
            {
                PreviewAnalysisObject();
            }

            // Without a filter image there is nothing to overlay, so any detection result is
            // dropped.
            if (!isCompletedTextureImage)
            {
                ResetRegion();
            }

            // Runs after both stages so it sees their final flags; it clears or zeroes the
            // statistics when a stage is missing.
            CalcFeature();

            // 値を変更した設定を再描画用に戻す
            ResetImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);
            // The range restored is the one captured in Initialize, not whatever was in the
            // protocol before this call.
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(tempRangeSetting);
        }

        #region テクスチャイメージ処理

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   テクスチャフィルタリング方法のプレビューを行います。</summary>
        /// ------------------------------------------------------------------------

        private void PreviewFilterImage()
        {
            // Cleared first; only CompleteFilterImage sets it, so it shows whether this run's
            // callback finished.
            isRunningCompletedTextureImage = false;

            // Rewrites the live detection settings so the run applies just the selected filter;
            // Preview restores them afterwards.
            SetFilterImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);

            AnalyzeSingleViewModel vm = new AnalyzeSingleViewModel()
            {
                ProgressVisibility = false,
                RemainingTimeVisibility = false
            };

            // The window is owned by this view model's window and bound to the analysis view
            // model.
            AnalyzeSingleWindow window = new AnalyzeSingleWindow();
            window.Owner = ViewModelBase.GetTargetWindow(this);
            window.DataContext = vm;

            // 解析実行
            vm.StartPreviewAnalysis("TexturePreview", true, CompleteFilterImage);

            // モーダル表示
            window.ShowDialog();

            // ShowDialog blocks until the analysis window closes, so the dialog result and the
            // callback flag are final here; success needs Result true and a finished callback.
            isCompletedTextureImage = (vm.Result.HasValue && vm.Result.Value) ? isRunningCompletedTextureImage : false;

            // The analysis view model is disposed right after its result is read.
            vm.Dispose();

            // A failed or cancelled run clears both images and the completion flag, so no stale
            // picture stays on screen.
            if (!isCompletedTextureImage)
            {
                ResetImage();
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   テクスチャフィルタリング方法用の処理パラメータを設定します。</summary>
        ///
        /// <param name="target">
        ///   設定するターゲット。</param>
        /// ------------------------------------------------------------------------

        private void SetFilterImagingProtocol(ObjectDetectSettingList target)
        {
            // 全項目クリア
            foreach (ObjectDetectSetting detect in target)
            {
                // Every detection step's algorithm is emptied, so only the filter added below
                // runs.
                detect.ImagingAlgorithm.Clear();
            }

            // Looks up the method by the enum name of the selected texture method; a selected
            // method is required.
            ImagingMethod method = ProtocolProvider.GetImagingMethodInfo(selectedTextureTypeViewModel.Method.ToString()).ToImagingMethod();
            // The mask size is written only if the method declares that parameter, and the cast
            // expects it to hold a double.
            var mask = method.ParameterList.SingleOrDefault(item => item.Name == ProtocolProvider.TextureFeatureParameter_MaskSize);
            if (mask != null)
            {
                (mask as ValueData<double>).Value = maskSize;
            }
            // The filter is attached to the first detection setting, which must exist, with the
            // selected channel's Number as its input; SelectedCh must be set.
            ObjectDetectSetting supply = target.First();
            supply.ReferenceChannel = SelectedCh.Number;
            supply.ImagingAlgorithm.Add(method);
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   テクスチャフィルタリング方法処理イベント。</summary>
        /// ------------------------------------------------------------------------

        private void CompleteFilterImage(object sender, EventArgs e)
        {
            MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;

            // Assigning disposes the images of the previous stacks; the new stacks are owned by
            // this view model from here on.
            ImageStack = info.InputImage;
            TextureImageStack = info.OutputImage;

            // Draws both images at the current Z and sets the image size that UpdateRegion later
            // scales against.
            UpdateImage(ImageStack, TextureImageStack);

            // Images are excluded from release because they were just stored above; binary stacks
            // in the info are disposed.
            ReleaseMethodPreviewCallbackInfo(info, true);

            // Set last, so it is true only if every step above completed without throwing.
            isRunningCompletedTextureImage = true;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   プレビューイメージを更新します。</summary>
        ///
        /// <param name="sourceImageStack">
        ///   参照用のプレビューイメージデータ。</param>
        /// <param name="textureImageStack">
        ///   テクスチャプレビューイメージデータ。</param>
        /// ------------------------------------------------------------------------

        private void UpdateImage(ImageStack sourceImageStack, ImageStack textureImageStack)
        {
            // Either stack missing means there is nothing to show, so both images and the
            // completion flag are cleared.
            if (sourceImageStack == null || textureImageStack == null)
            {
                ResetImage();
                return;
            }

            // 検出した画像を表示
            IImage image = ImageStack[zIndex];
            // Both stacks are read at the current zIndex; the raw image is converted with minRange
            // 128 and the filtered one with 1.
            ViewImage = CreateImageBitmap(image, 128);

            image = TextureImageStack[zIndex];
            // The size comes from the filtered image and is set before its bitmap, because the
            // ViewTextureImage setter announces the size and updates the scale range.
            ImageWidth = image.Width;
            ImageHeight = image.Height;

            ViewTextureImage = CreateImageBitmap(image, 1);
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   画像イメージからビットマップイメージを作成します。</summary>
        ///
        /// <param name="image">
        ///   画像。</param>
        /// <param name="minRange">
        ///   minRange 以下の画像値は無視します。</param>
        ///
        /// <returns>
        ///   ビットマップイメージ。</returns>
        /// ------------------------------------------------------------------------

        private System.Windows.Media.Imaging.WriteableBitmap CreateImageBitmap(IImage image, int minRange)
        {
            System.Windows.Media.Imaging.WriteableBitmap bitmap = null;
            try
            {
                // Contrast limits come back as an array with the lower bound first and the upper
                // bound second; minRange is passed through unchanged.
                float[] contrastVal = AdjustmentOfContrast.GetContrastValueF32(image.ImageData, image.Width, image.Height, image.Stride, Colors.Gray, minRange);
                double min = (double)contrastVal[0];
                double max = (double)contrastVal[1];
                // mMainWindowから呼び出された時UIスレッドではない状態で
                // BitmapImageを生成することでCOMのエラーが発生していたので修正
                if (System.Threading.Thread.CurrentThread.IsBackground)
                {
                    // Dispatcher.Invoke waits for the delegate, so bitmap is assigned before the
                    // return below.
                    Action d = delegate { bitmap = CreateImageBitmap(image, min, max); };
                    System.Windows.Application.Current.Dispatcher.Invoke(d);
                }
                else
                {
                    bitmap = CreateImageBitmap(image, min, max);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and null is returned, which leaves that image empty in the
                // view.
                LogProvider.Write(this, new TraceLog(e.ToString()));
            }

            return bitmap;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   指定した画像からビットマップイメージを作成します。</summary>
        ///
        /// <param name="image">
        ///   画像。</param>
        /// <param name="min">
        ///   描画するイメージの輝度最小値 。</param>
        /// <param name="max">
        ///   描画するイメージの輝度最大値 。</param>
        ///
        /// <returns>
        ///   ビットマップイメージ。</returns>
        /// ------------------------------------------------------------------------

        private unsafe System.Windows.Media.Imaging.WriteableBitmap CreateImageBitmap(IImage image, double min, double max)
        {
            int width = image.Width;
            int height = image.Height;

            // UIの画像
            var paletteColor = new List<Color>();
            // 256 gray entries where index i maps to color (i, i, i) fully opaque, so each byte
            // written below is a gray level.
            for (int i = 0; i <= 255; i++)
            {
                paletteColor.Add(new Color() { R = (byte)i, G = (byte)i, B = (byte)i, A = 255 });
            }
            var palette = new System.Windows.Media.Imaging.BitmapPalette(paletteColor);
            // One byte per pixel at 96 DPI, indexed through the gray palette.
            var bitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height, 96, 96, PixelFormats.Indexed8, palette);

            // ビットマップをロックしてバッファポインタを取得します。
            bitmap.Lock();

            // Source pixels are 32-bit floats; rows are stepped by byte stride on both sides,
            // because either stride may be larger than width times pixel size.
            var imageBuf = (float*)image.ImageData.ToPointer();
            var imageStride = image.Stride;
            var bitmapBuf = (byte*)bitmap.BackBuffer.ToPointer();
            var bitmapStride = bitmap.BackBufferStride;
            for (int y = 0; y < height; y++)
            {
                byte* row = bitmapBuf + bitmapStride * y;
                float* img = (float*)((byte*)imageBuf + imageStride * y);
                for (int x = 0; x < width; x++)
                {
                    // Clamp to the contrast window and scale linearly: with min 100 and max 300, a
                    // pixel of 50 gives 0, 400 gives 255, and 200 gives 100 * 255 / 200 = 127.5,
                    // cast down to 127.
                    if (min > *img)
                    {
                        *row = 0;
                    }
                    else if (max < *img)
                    {
                        *row = 255;
                    }
                    else
                    {
                        *row = (byte)((*img - min) * 255 / (max - min));
                    }
                    img++;
                    row++;
                }
            }

            // メモリイメージの更新領域を設定し更新
            bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            // ビットマップのロックを解除します。
            bitmap.Unlock();

            // The bitmap is unlocked before it is returned, so callers may assign it to bindings
            // directly.
            return bitmap;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   プレビューイメージを空にします。</summary>
        /// ------------------------------------------------------------------------

        private void ResetImage()
        {
            // Nulling through the setters disposes the stacks' images; the flag is cleared so the
            // next Preview reruns the filter.
            ImageStack = null;
            TextureImageStack = null;
            ViewImage = null;
            ViewTextureImage = null;
            isCompletedTextureImage = false;
        }
        #endregion テクスチャイメージ処理

        #region 解析物体情報処理

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   物体検索のプレビューを行います。</summary>
        /// ------------------------------------------------------------------------

        private void PreviewAnalysisObject()
        {
            // Same pattern as PreviewFilterImage: cleared here and set only by CompleteAnalysis.
            isRunningCompletedAnalysisRegion = false;

            // Rewrites the live detection settings so detection runs up to the selected object
            // type.
            SetAnalysisImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);

            AnalyzeSingleViewModel vm = new AnalyzeSingleViewModel()
            {
                ProgressVisibility = false,
                RemainingTimeVisibility = false
            };

            AnalyzeSingleWindow window = new AnalyzeSingleWindow();
            window.Owner = ViewModelBase.GetTargetWindow(this);
            window.DataContext = vm;

            // 解析実行
            vm.StartPreviewAnalysis("TexturePreview", true, CompleteAnalysis);

            // モーダル表示
            window.ShowDialog();

            // Success needs a true dialog result and a completed callback; anything else clears
            // the overlays below.
            isCompletedAnalysisRegion = (vm.Result.HasValue && vm.Result.Value) ? isRunningCompletedAnalysisRegion : false;

            vm.Dispose();

            if (!isCompletedAnalysisRegion)
            {
                ResetRegion();
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   物体検出処理用の処理パラメータを設定します。</summary>
        ///
        /// <param name="target">
        ///   設定するターゲット。</param>
        /// ------------------------------------------------------------------------

        private void SetAnalysisImagingProtocol(ObjectDetectSettingList target)
        {
            // Turns true once the selected detection has been restored; settings are walked in
            // list order.
            bool frag = false;

            // 全項目クリア
            foreach (ObjectDetectSetting detect in target)
            {
                if (frag)
                {
                    detect.ImagingAlgorithm.Clear();
                }
                else
                {
                    // Settings up to and including the selected one get back their original
                    // algorithm and channel; all later ones are emptied. With A, B, C and B
                    // selected, A and B are restored and C is cleared; if no name matches, every
                    // setting is restored. Each name must occur exactly once in the snapshot.
                    var detectBase = tempDetectSettingList.Single(item => item.Name == detect.Name);
                    // Cloned so edits to the live setting never reach the snapshot.
                    detect.ImagingAlgorithm = detectBase.ImagingAlgorithm.Clone() as ImagingAlgorithm;
                    detect.ReferenceChannel = detectBase.ReferenceChannel;
                    frag = detect.Name == selectedRegion.Key;
                }
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   物体検出処理イベント。</summary>
        /// ------------------------------------------------------------------------

        private void CompleteAnalysis(object sender, EventArgs e)
        {
            MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;

            // UpdateRegion builds view models that the view displays, so it runs on the UI
            // dispatcher; Invoke waits for it before the info is released.
            Action d = delegate
            {
                UpdateRegion(info.OutputRegion);
            };
            System.Windows.Application.Current.Dispatcher.Invoke(d);

            // Everything in the info is disposed, images included, since only the region data was
            // needed and it has been turned into overlays above.
            ReleaseMethodPreviewCallbackInfo(info);

            // Set last, so it is true only if the overlay update above completed.
            isRunningCompletedAnalysisRegion = true;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   物体検出処理情報を更新します。</summary>
        /// ------------------------------------------------------------------------

        private void UpdateRegion(YRegions regions)
        {
            // No region data clears the overlays and the detection completion flag.
            if (regions == null)
            {
                ResetRegion();
                return;
            }

            RegionWidth = regions.Width;
            RegionHeight = regions.Height;

            // Maps region coordinates onto the displayed image: a 2048-pixel wide image with
            // 1024-pixel wide regions gives scale 2.0. ImageWidth already matches the filter
            // image, because detection runs only after a finished filter.
            RegionScaleWidth = (double)ImageWidth / regions.Width;
            RegionScaleHeight = (double)ImageHeight / regions.Height;

            RegionsViewModel profiles = new RegionsViewModel();

            foreach (YRegion profile in regions)
            {
                // Each detected object becomes an outline-only overlay at the current Z, linked to
                // its source object and collection; CalcFeature reads the points of SourceObject.
                RegionViewModel temp = new RegionViewModel()
                {
                    IsFill = false,
                    StrokeThickness = RegionViewModel.Min_Stroke_Thickness + 1,
                    Opacity = 0.8,
                    VisibilityBase = System.Windows.Visibility.Visible,
                    OutlineBrush = IsRegionVisible ? Brushes.Blue : Brushes.Transparent,
                    ZIndex = zIndex,
                    ParentSource = regions,
                    SourceObject = profile,
                };
                profiles.Add(temp);
            }

            // The setter disposes the previous overlays.
            Regions = profiles;

        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体情報を空にします。</summary>
        /// ------------------------------------------------------------------------

        private void ResetRegion()
        {
            // Clearing the flag makes the next Preview, UpdateView or CalcFeature treat detection
            // as not done.
            isCompletedAnalysisRegion = false;
            Regions = null;
        }
        #endregion 解析物体情報処理

        /// <summary>
        /// Computes each object's Total and Mean from the filtered stack and summarizes them into
        /// the selected method's statistics; the other methods' statistics are left as they were.
        /// </summary>
        private void CalcFeature()
        {
            // selectedTextureTypeViewModel may be null after a filter was deselected, because
            // Preview calls this method anyway.
            if (selectedTextureTypeViewModel == null)
            {
                return;
            }

            // Without both stages finished there is no valid measurement, so the statistics become
            // null and show "---".
            if (!isCompletedTextureImage || !isCompletedAnalysisRegion)
            {
                selectedTextureTypeViewModel.MeanSTA.ResetFeature();
                selectedTextureTypeViewModel.TotalSTA.ResetFeature();

                return;
            }

            // Both stages finished but no overlay collection exists, so the statistics show 0
            // instead of "---".
            if (regions == null)
            {
                selectedTextureTypeViewModel.MeanSTA.ResetFeature(0);
                selectedTextureTypeViewModel.TotalSTA.ResetFeature(0);

                return;
            }

            Dictionary<RegionViewModel, FeatureData> temp = new Dictionary<RegionViewModel, FeatureData>();

            foreach (RegionViewModel region in regions)
            {
                double sum = 0;
                double count = 0;

                // Each point addresses the stack by Z and the plane by X, Y; three points with
                // values 0.5, 1.5 and 1.0 give Total 3.0 and Mean 1.0.
                foreach (PointInt3D point in region.SourceObject.GetLocation())
                {
                    sum += this.textureImageStack[point.Z][point.X, point.Y];
                    count++;
                }

                // ZIndex is filled only when objects are split by Z, otherwise it stays null;
                // TextureType records which method produced the numbers.
                var value = new FeatureData()
                {
                    ID = region.SourceObject.ObjectID,
                    ZIndex = IsSplitRegionsOfZ ? (int?)region.SourceObject.BeginZIndex : null,
                    TextureType = selectedTextureTypeViewModel,
                    Total = sum,
                    Mean = (count == 0) ? 0 : sum / count,
                };

                // Keyed by overlay instance, so ChangeSelectRegion can look up the object the user
                // clicked.
                temp.Add(region, value);
            }

            // Replaced as a whole, so entries from earlier overlays do not remain.
            FeatureDataDic = temp;

            if (temp.Count > 0)
            {
                // One pass collects minimum, maximum and sum for both Total and Mean; totals 3 and
                // 5 give TotalSTA Min 3, Max 5 and Mean 4.
                int count = 0;
                double totalMeanSum = 0, meanTotalSum = 0;
                double minTotal = double.MaxValue, maxTotal = double.MinValue;
                double minMean = double.MaxValue, maxMean = double.MinValue;
                foreach (var v in featureDataDic.Values)
                {
                    totalMeanSum += v.Total;
                    if (minTotal > v.Total)
                    {
                        minTotal = v.Total;
                    }
                    if (maxTotal < v.Total)
                    {
                        maxTotal = v.Total;
                    }
                    meanTotalSum += v.Mean;
                    if (minMean > v.Mean)
                    {
                        minMean = v.Mean;
                    }
                    if (maxMean < v.Mean)
                    {
                        maxMean = v.Mean;
                    }
                    ++count;
                }
                selectedTextureTypeViewModel.TotalSTA.Min = minTotal;
                selectedTextureTypeViewModel.TotalSTA.Max = maxTotal;
                selectedTextureTypeViewModel.TotalSTA.Mean = count == 0 ? 0 : totalMeanSum / count;
                selectedTextureTypeViewModel.MeanSTA.Min = minMean;
                selectedTextureTypeViewModel.MeanSTA.Max = maxMean;
                selectedTextureTypeViewModel.MeanSTA.Mean = count == 0 ? 0 : meanTotalSum / count;
            }
            else
            {
                // Detection finished with no objects, so the statistics show 0.
                selectedTextureTypeViewModel.TotalSTA.ResetFeature(0);
                selectedTextureTypeViewModel.MeanSTA.ResetFeature(0);
            }
        }

        /// <summary>
        /// Clears the statistics of all methods, not only the selected one; callers use it when
        /// channel, detection target, mask size or location changes.
        /// </summary>
        private void ResetFeature()
        {
            foreach (TextureTypeViewModel type in textureMethodList)
            {
                type.MeanSTA.ResetFeature();
                type.TotalSTA.ResetFeature();
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   物体解析・物体検出処理用の処理パラメータを元に戻します。</summary>
        ///
        /// <param name="target">
        ///   設定するターゲット。</param>
        /// ------------------------------------------------------------------------

        private void ResetImagingProtocol(ObjectDetectSettingList target)
        {
            // Restores channel and a fresh clone of the algorithm for every setting, undoing both
            // SetFilterImagingProtocol and SetAnalysisImagingProtocol; each live name must appear
            // exactly once in the snapshot.
            foreach (ObjectDetectSetting detect in target)
            {
                ObjectDetectSetting detectBase = tempDetectSettingList.Single(item => item.Name == detect.Name);
                detect.ReferenceChannel = detectBase.ReferenceChannel;
                detect.ImagingAlgorithm = detectBase.ImagingAlgorithm.Clone() as ImagingAlgorithm;
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   特徴量設定リストを初期化前の状態に戻します。</summary>
        /// ------------------------------------------------------------------------

        public void ResetFeatureSettingList()
        {
            // Puts back the clone taken in Initialize, whose feature lists were not emptied; the
            // object itself is handed over, not copied again.
            WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.FeatureSettingList = tempFeatureSettingList;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析範囲設定を取得します。</summary>
        ///
        /// <returns>
        ///   解析範囲設定。</returns>
        /// ------------------------------------------------------------------------

        private AnalysisRangeSetting GetAnalysisRangeSetting()
        {
            // Without a selected well there is no location to analyse, and Preview stops on the
            // null result.
            if (selectWell == null)
            {
                return null;
            }

            // ブロック情報
            MeasurementBlock block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            // Works on a clone, so the edit protocol stays unchanged until Preview installs the
            // result.
            var setting = WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;

            // ウェル・区域範囲情報
            foreach (AnalysisWell e in setting.AnalysisWells)
            {
                // Only the selected well stays marked for analysis.
                e.IsAnalysis = (e.Number == selectWell.WellID);
            }

            // 視野範囲情報
            setting.AnalysisFields.FieldTarget = FieldTargetType.IsInclude;
            setting.AnalysisFields.SameIgnoreFields = new HashSet<int>();
            setting.AnalysisFields.Clear();
            for (int index = block.FMin; index <= block.FMax; index++)
            {
                if (index != fIndex)
                {
                    setting.AnalysisFields.SameIgnoreFields.Add(index);
                }
            }

            // タイムポイント情報
            if (WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget != TimeAnalysisType.Tracking)
            {
                setting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Range;
                setting.AnalysisTimePoints.Step = 1;
                setting.AnalysisTimePoints.TimePointRange = new MinMax<int>() { Min = tIndex, Max = tIndex };
            }

            return setting;
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   メソッドプレビュー処理情報を解放します。</summary>
        ///
        /// <param name="info">
        ///   メソッドプレビュー処理情報。</param>
        /// <param name="excludeImage">
        ///   画像情報は解放しない場合 TRUE 。</param>
        /// ------------------------------------------------------------------------

        private void ReleaseMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info, bool excludeImage = false)
        {
            // A null info is ignored.
            if (info == null)
            {
                return;
            }

            // Image stacks are skipped when the caller has taken them over; binary stacks are
            // always disposed, and null entries are skipped throughout.
            if (!excludeImage && info.InputImage != null)
            {
                foreach (var item in info.InputImage)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }
            }

            if (!excludeImage && info.OutputImage != null)
            {
                foreach (var item in info.OutputImage)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }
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

        /// <summary>
        /// 選択されたテクスチャタイプを変更した時の処理
        /// </summary>
        /// <param name="item"></param>
        public void ChangeSelectedFilter(TextureTypeViewModel item)
        {
            // A deselected item clears the current method and stops without preview, leaving
            // earlier statistics in place; a selected item becomes current and reruns the filter,
            // plus detection if it is not finished.
            SelectedTextureTypeViewModel = item.IsSelected ? item : null;

            if (!item.IsSelected)
            {
                return;
            }

            Preview(true, !isCompletedAnalysisRegion);
        }

        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, OperationType type)
        {
            // Well and full updates move the field map to the new well with that well's ignore
            // list.
            if (type == OperationType.All || type == OperationType.Well)
            {
                var ignoreList = SelectWell != null && fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell) ?
                    fieldIndexOfAnalysisRange[SelectWell].IgnoreList : null;
                FieldMapViewModel.UpdateSelectWell(well, ignoreList, FIndex);
            }
            // A field change only marks the current FIndex in the map.
            if (type == OperationType.Field)
            {
                FieldMapViewModel.SelectField(FIndex, true);
            }
            if (type == OperationType.All || type == OperationType.Z)
            {
                ZIndexSelecterViewModel.SelectZ(ZIndex, true);
            }

            // A full update only refreshes the selectors and starts no preview.
            if (type == OperationType.All)
            {
                return;
            }
            // No preview runs while the protocol is being edited.
            if (AppProvider.Current.StatusProvider.Status == SoftwareStatus.EditingProtocol)
            {
                return;
            }

            // Well, field or time changes invalidate both stages, so statistics are cleared and
            // everything reruns; a Z change only redraws existing results at the new plane.
            if (type != OperationType.Z)
            {
                ResetFeature();
                Preview(true, true);
                return;
            }

            UpdateView();
        }

        private void UpdateView()
        {
            // Runs whichever stage is missing first, then redraws both images for zIndex and moves
            // the overlays to that plane.
            if (!isCompletedTextureImage || !isCompletedAnalysisRegion)
            {
                Preview(!isCompletedTextureImage, !isCompletedAnalysisRegion);
            }

            UpdateImage(imageStack, textureImageStack);

            if (regions != null)
            {
                foreach (RegionViewModel region in regions)
                {
                    region.ZIndex = zIndex;
                }
                regions.UpdateRegionView();
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        /// 位置情報を更新します。<br/>
        /// 座標情報＋輝度情報
        /// 。
        /// </summary>
        /// <param name="x">
        /// X座標情報。</param>
        /// <param name="y">
        /// Y座標情報。</param>
        /// ------------------------------------------------------------------------

        public void UpdateMouseLocationInfo(int x, int y)
        {
            // Valid coordinates run from 0 to Width - 1 and 0 to Height - 1 of the filtered image
            // at the current Z; anything else shows the placeholders.
            IImage img = TextureImageStack == null ? null : TextureImageStack[zIndex];
            if (img != null && x > -1 && x < img.Width && y > -1 && y < img.Height)
            {
                LocationStr = x + ", " + y;
                // Raw intensity is shown as a whole number, e.g. 1234.6 shows as 1235; the
                // filtered value keeps four decimals.
                IntensityStr = ImageStack[zIndex] == null ? "---" : ImageStack[zIndex][x, y].ToString("####0");
                TextureIntensityStr = img == null ? "---" : img[x, y].ToString("0.0000");
            }
            else
            {
                LocationStr = "---, ---";
                IntensityStr = "---";
                TextureIntensityStr = "---";
            }
        }

        private void ChangeField(int fieldIndex, bool changeVal)
        {
            // Callback from the field map; it acts only when the map reports a changed value, and
            // does not start a preview itself.
            if (changeVal)
            {
                FIndex = fieldIndex;
            }
        }
        private void ChangeZ(int zIndex, bool changeVal)
        {
            // Callback from the Z selector with the same rule as ChangeField.
            if (changeVal)
            {
                ZIndex = zIndex;
            }
        }

        /// ----------------------------------------------------------------------
        /// <summary>
        ///   解析物体プロファイルのポップアップ情報を更新します。</summary>
        ///
        /// <param name="region">
        ///   選択されたオブジェクト情報。</param>
        /// ------------------------------------------------------------------------

        public void ChangeSelectRegion(RegionViewModel region)
        {
            // A click outside any overlay changes nothing.
            if (region == null)
            {
                return;
            }

            // Adds the clicked object's FeatureData at the top if it is not listed yet;
            // featureDataDic must have been filled by CalcFeature. With six entries a seventh
            // insert makes the count 7 and the last, oldest entry is removed.
            if (featureDataDic.ContainsKey(region) && !selectedDataList.Contains(featureDataDic[region]))
            {
                FeatureData info = featureDataDic[region];
                SelectedDataList.Insert(0, info);

                if (selectedDataList.Count > selectedObjectMaxCount)
                {
                    selectedDataList.RemoveAt(selectedDataList.Count - 1);
                }
            }
        }

        public void ResetList()
        {
            // Empties the list shown to the user; featureDataDic is kept.
            selectedDataList.Clear();
        }

        public void AddScaleBar()
        {
            // The block channel whose Index equals the selected channel's ReferenceChannel
            // supplies lens and camera; exactly one must match.
            var ch = Block.ChannelList.Single(item => selectedCh.ReferenceChannel == item.Index);
            int minBin = MeasurementDataProvider.GetMinimumBinning(block);
            // One scale bar view model is reused: created once, then only rescaled.
            if (scaleBarVM == null)
            {
                scaleBarVM = new ScaleBarControlViewModel(ch.ObjectiveLens, ch.Camera, minBin, ImageWidth, ImageHeight, ImageScale);
            }
            else
            {
                scaleBarVM.UpdateScale(ch.ObjectiveLens, ch.Camera, minBin, ImageWidth, ImageHeight, ImageScale);
            }

            // Delete points to the one-argument DeleteScaleBar, which also hides the bar.
            scaleBarVM.Delete = DeleteScaleBar;
            ScaleBarContainer.Add(scaleBarVM);
            IsShowScaleBar = true;
        }

        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            var ch = Block.ChannelList.Single(item => selectedCh.ReferenceChannel == item.Index);
            int minBin = MeasurementDataProvider.GetMinimumBinning(block);
            // Every bar in the container is rescaled to the given frame size and zoom with the
            // same channel data as AddScaleBar.
            foreach (ScaleBarControlViewModel vm in ScaleBarContainer)
            {
                vm.UpdateScale(ch.ObjectiveLens, ch.Camera, minBin, frameWidth, frameHeight, scale);
            }
        }

        public void DeleteScaleBar()
        {
            // Iterates a copy because removing from the collection while enumerating it would
            // throw; Delete is cleared so a removed bar no longer calls back. IsShowScaleBar is
            // left unchanged.
            foreach (ScaleBarControlViewModel vm in ScaleBarContainer.ToArray())
            {
                vm.Delete = null;
                ScaleBarContainer.Remove(vm);
            }
        }
        public void DeleteScaleBar(ScaleBarControlViewModel vm)
        {
            vm.Delete = null;
            ScaleBarContainer.Remove(vm);

            // Unlike the parameterless overload, this one also hides the scale bar.
            IsShowScaleBar = false;
        }

        /// ----------------------------------------------------------------------

        public void Dispose()
        {
            // Nulling through the setters disposes both image stacks.
            ViewImage = null;
            ImageStack = null;
            ViewTextureImage = null;
            TextureImageStack = null;

            // RegionDic must have been set by Initialize; the Regions setter then disposes the
            // overlays.
            RegionDic.Clear();
            Regions = null;

            DeleteScaleBar();
        }

        #endregion

        #region
        /// ------------------------------------------------------------------------
        /// <summary>
        ///   テクスチャタイプ情報クラスです。</summary>
        /// ------------------------------------------------------------------------

        public class TextureTypeViewModel : ViewModelBase
        {
            #region メンバ変数

            /// <summary>
            /// Each method keeps separate statistics for per-object Mean and Total, so switching
            /// methods keeps earlier figures until ResetFeature clears them.
            /// </summary>
            private FeatureDataSTA meanSTA = new FeatureDataSTA();
            private FeatureDataSTA totalSTA = new FeatureDataSTA();

            private bool isSelected;
            private AnalysisMethodName method;
            #endregion

            #region プロパティ

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 選択かどうかを設定または取得します。
            /// </summary>
            /// ------------------------------------------------------------------------
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    // Notifies only on a real change.
                    if (isSelected != value)
                    {
                        isSelected = value;
                        RaisePropertyChanged(() => IsSelected);
                    }
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// フィルタタイプを設定または取得します。
            /// </summary>
            /// ------------------------------------------------------------------------
            public AnalysisMethodName Method
            {
                get { return method; }
                set
                {
                    method = value;
                    RaisePropertyChanged(() => Method);
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// フィルタタイプの名前を取得します。
            /// </summary>
            /// ------------------------------------------------------------------------
            public string MethodCaption
            {
                get
                {
                    // Removes "Energy" from the enum name, so TextureEnergyNTA becomes TextureNTA.
                    return method.ToString().Replace("Energy", "");
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 特徴量ごとのMEAN統計を取得します。
            /// </summary>
            /// ------------------------------------------------------------------------
            public FeatureDataSTA MeanSTA
            {
                get { return meanSTA; }
                set
                {
                    meanSTA = value;
                    RaisePropertyChanged(() => MeanSTA);
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 特徴量ごとのTOTAL統計を取得します。
            /// </summary>
            /// ------------------------------------------------------------------------
            public FeatureDataSTA TotalSTA
            {
                get { return totalSTA; }
                set
                {
                    totalSTA = value;
                    RaisePropertyChanged(() => TotalSTA);
                }
            }

            #endregion プロパティ
        }
        #endregion
    }
}
