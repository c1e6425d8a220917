/*
 * Drives an image viewer that shows one of two things: a raw single-channel measurement image, or
 * the before and after images, binary masks and region overlays of an analysis preview. Raw images
 * come from the measurement through UpdateOriginalImage, and preview data arrives as z-stacks that
 * UpdateProcessedImage caches. Both paths end in UpdateImageByContrastChange, which picks the
 * current z-slice, settles contrast limits and renders 8-bit WriteableBitmaps with unsafe pixel
 * loops. Region overlays are built by the injected CreateRegionViewModel delegate and can be
 * filtered by a feature-value range without re-rendering images. Well, time, field and z indices
 * pass through setters gated by canChangeImageCursor and are kept in step with a field map and a z
 * selector, while contrast limits live in the shared SharingScalingInfo.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using GalaSoft.MvvmLight;
    using static ImageLocationControl;
    using Welbetor.LS.PFAnalysis.Image;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PFAnalysis.Region;
    using Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PFUtility;
    using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;
    #endregion

    public class AdvancedViewerViewModel : ViewerBaseViewModel
    {
        /// <summary>
        /// マスターかどうか
        /// </summary>
        private bool isMaster;
        /// <summary>
        /// 元画像かどうか
        /// </summary>
        private bool isOriginalImage;

        /// <summary>
        /// メジャーメントの情報。
        /// </summary>
        private MeasurementBlock block;

        /// <summary>
        /// サンプルコンテナと測定ウェルのタプル
        /// </summary>
        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo;

        /// <summary>
        /// 現在選択しているウェルの情報。
        /// </summary>
        private MeasurementWell selectWell;

        /// <summary>
        /// 指定する解析範囲。
        /// </summary>
        private AnalysisRangeSetting rangeSetting;

        /// <summary>
        /// Z標的
        /// </summary>
        private ZTargetEnum zTarget;

        /// <summary>
        /// 現在選択しているカーソール位置のグレー値。
        /// </summary>
        private double cursorPositionGrayValue;

        /// <summary>
        /// 検出されたオブジェクト数。
        /// </summary>
        private int detectedObjectsCount;

        /// <summary>
        /// 水平スクロールバーの位置。
        /// </summary>
        private double horizontalScrollPosition;

        /// <summary>
        /// 垂直スクロールバーの位置。
        /// </summary>
        private double verticalScrollPosition;

        /// <summary>
        /// 画像を表示であるかどうか。
        /// </summary>
        private bool isImageDisplay;

        /// <summary>
        /// 解析する前の画像。
        /// </summary>
        private BitmapSource beforeImage;
        /// <summary>
        /// 解析する前の画像。
        /// </summary>
        private IImage beforeImageSource;

        /// <summary>
        /// 解析した後の画像。
        /// </summary>
        private BitmapSource processedImage;
        /// <summary>
        /// 解析した後の画像。
        /// </summary>
        public IImage processedImageSource;

        /// <summary>
        /// 二値化するの画像。
        /// </summary>
        private BitmapSource binaryImage;

        /// <summary>
        /// 前の二値化する画像。
        /// </summary>
        private BitmapSource beforeBinaryImage;

        /// <summary>
        /// 領域。
        /// </summary>
        private RegionsViewModel regions;

        /// <summary>
        /// 前の領域。
        /// </summary>
        private RegionsViewModel beforeRegions;

        /// <summary>
        /// RegionsViewModelの幅。
        /// </summary>
        private int regionWidth;

        /// <summary>
        /// RegionsViewModelの高さ。
        /// </summary>
        private int regionHeight;

        /// <summary>
        /// RegionsViewModelのスケールの幅。
        /// </summary>
        private double regionScaleWidth;

        /// <summary>
        /// RegionsViewModelのスケールの高さ。
        /// </summary>
        private double regionScaleHeight;

        /// <summary>
        /// 処理の名前。
        /// </summary>
        private string objectName;

        /// <summary>
        /// Channelの画像パラメータリスト
        /// </summary>
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;

        /// <summary>
        /// 選択チャンネル
        /// </summary>
        private AnalysisChannel selectedChannel;

        /// <summary>
        /// 解析前原画像表示アクション
        /// </summary>
        private Action showOriginalImage;

        /// <summary>
        /// 領域ビューモデル作成
        /// </summary>
        private Func<List<YRegions>, int, ZTargetEnum, RegionsViewModel> createRegionViewModel;

        /// <summary>
        /// 解析（Filter）領域。
        /// </summary>
        private YRegions featureRegionIE;
        /// <summary>
        /// 解析特徴量の値　↑の領域と1:1対応する
        /// </summary>
        private double[] featureValue;
        /// <summary>
        /// 表示範囲のフィルター
        /// </summary>
        private MinMax<decimal> range;

        // 更新のための変数
        /// <summary>
        /// 元データの画像（高速化用）
        /// </summary>
        private ImageStack inputImageIE;
        /// <summary>
        /// 元データの特徴量画像（高速化用）
        /// </summary>
        private ImageStack inputBinaryIE;
        /// <summary>
        /// 元データの特徴領域（高速化用）
        /// </summary>
        private YRegions inputRegionIE;

        /// <summary>
        /// 解析結果の画像（高速化用）
        /// </summary>
        private ImageStack outputImageIE;
        /// <summary>
        /// 解析結果の特徴量画像（高速化用）
        /// </summary>
        private ImageStack outputBinaryIE;
        /// <summary>
        /// 解析結果の特徴領域（高速化用）
        /// </summary>
        private YRegions outputRegionIE;

        /// <summary>
        /// ロケーション表示
        /// </summary>
        private string locationStr = "---, ---";

        /// <summary>
        /// プレビュー表示切り替えフラグ
        /// </summary>
        private bool isVisibleAnalysisPreview = true;

        /// <summary>
        ///  FieldMapViewModel
        /// </summary>
        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        /// <summary>
        /// 解析範囲のfield指定
        /// </summary>
        private Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, FieldLocationRangeItem>();

        /// <summary>
        /// Z-slice picker kept in step with ZIndex. InitializeZIndexSelecterViewModel fills it with
        /// the allowed slices, and ChangeLocation moves its selection when the z index changes.
        /// </summary>
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        /// <summary>
        /// Time, field and z indices are 1-based, and UpdateOriginalImage treats a 0 in any of them
        /// as nothing to show. The zIndex field, not the ZIndex property, is the key used to pick a
        /// slice out of every cached ImageStack.
        /// </summary>
        private int tIndex = 1;
        /// <summary>
        /// The _Block pairs hold the limits of the current measurement block as copied in by
        /// SetIndexParams. ZIndexMin and ZIndexMax narrow the z pair further by the analysis range
        /// setting.
        /// </summary>
        private int tIndexMin_Block = 1;
        private int tIndexMax_Block = 1;
        private int fIndex = 1;
        private int zIndex = 1;
        private int zIndexMin_Block = 1;
        private int zIndexMax_Block = 1;

        /// <summary>
        /// このビューモデルの値の変更により、ImageCursolオブジェクトを変更するかどうか
        /// ※プロパティが複数の値を持っているとき（例えば、Locationの変更が、場所+タイスポ+zインデックスを変化させるとき）の
        /// 更新遷移を実行させないようにするための制約
        /// </summary>
        private bool canChangeImageCursor = true;

        /// <summary>
        /// 画像表示倍率
        /// </summary>
        private double imageDisplayRatio = 1.0d;

        /// <summary>
        /// ロケーションコントロールを表示するかどうか
        /// </summary>
        private bool isEnableLocationControl = true;

        /// <summary>
        /// スケールバービューモデルのリスト
        /// </summary>
        private ObservableCollection<ScaleBarControlViewModel> scaleBarContainer = new ObservableCollection<ScaleBarControlViewModel>();

        /// <summary>
        /// スケールバー更新アクション
        /// </summary>
        public Action UpdateScaleBarAction = () => { };

        public AdvancedViewerViewModel()
        {
            // Replaces the no-op placeholder with a lambda that reads ImageWidth, ImageHeight and
            // SharingScalingInfo.ScaleXY when it is invoked, not when it is built, so later image
            // changes are picked up. SharingScalingInfo must be assigned before the action runs,
            // because the lambda dereferences it.
            UpdateScaleBarAction = () =>
            {
                this.UpdateScaleBar(this.ImageWidth, this.ImageHeight, SharingScalingInfo.ScaleXY);
            };
        }

        #region プロパティ
        /// <summary>
        /// マスターかどうか
        /// </summary>
        public bool IsMaster
        {
            get { return this.isMaster; }
            set { this.isMaster = value; }
        }

        /// <summary>
        /// 元画像かどうか
        /// </summary>
        public bool IsOriginalImage
        {
            get { return this.isOriginalImage; }
            set
            {
                this.isOriginalImage = value;
                this.RaisePropertyChanged("IsOriginalImage");
            }
        }

        /// <summary>
        /// 解析プレビューを表示するかどうか
        /// </summary>
        public bool IsVisibleAnalysisPreview
        {
            get { return this.isVisibleAnalysisPreview; }
            set
            {
                this.isVisibleAnalysisPreview = value;
                this.RaisePropertyChanged("IsVisibleAnalysisPreview");
            }
        }

        /// <summary>
        /// メジャーメントの情報。
        /// </summary>
        public MeasurementBlock Block
        {
            get { return this.block; }
            set
            {
                this.block = value;
                this.RaisePropertyChanged("Block");
            }
        }

        /// <summary>
        /// サンプルコンテナと測定ウェルのタプル
        /// </summary>
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return this.containerInfo; }
            set
            {
                this.containerInfo = value;
                this.RaisePropertyChanged("ContainerInfo");
            }
        }

        /// <summary>
        /// FieldMapViewModel
        /// </summary>
        public FieldMapViewModel FieldMapViewModel
        {
            get { return this.fieldMapViewModel; }
            set
            {
                this.fieldMapViewModel = value;
                this.RaisePropertyChanged("FieldMapViewModel");
            }
        }

        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return this.zIndexSelecterViewModel; }
            set
            {
                this.zIndexSelecterViewModel = value;
                this.RaisePropertyChanged("ZIndexSelecterViewModel");
            }
        }


        /// <summary>
        /// 解析範囲のfield指定
        /// </summary>
        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get { return this.fieldIndexOfAnalysisRange; }
            set
            {
                this.fieldIndexOfAnalysisRange = value;
                this.RaisePropertyChanged("FieldIndexOfAnalysisRange");
            }
        }

        /// <summary>
        /// 現在選択しているウェルの情報。
        /// </summary>
        public MeasurementWell SelectWell
        {
            get { return this.selectWell; }
            set
            {
                // While canChangeImageCursor is false the new value is dropped without notice and
                // no PropertyChanged is raised. TIndex, FIndex and ZIndex use the same gate, so
                // all four location parts are frozen together.
                if (this.canChangeImageCursor)
                {
                    this.selectWell = value;
                    this.RaisePropertyChanged("SelectWell");
                }
            }
        }

        public int TIndex
        {
            get { return this.tIndex; }
            set
            {
                if (this.canChangeImageCursor)
                {
                    this.tIndex = value;
                    this.RaisePropertyChanged("TIndex");
                }
            }
        }
        
        /// <summary>
        /// The block limits are plain stores with notification and are not gated by
        /// canChangeImageCursor. ZIndexMin and ZIndexMax are derived from the z pair.
        /// </summary>
        public int TIndexMin_Block
        {
            get { return this.tIndexMin_Block; }
            set { this.tIndexMin_Block = value; this.RaisePropertyChanged("TIndexMin_Block"); }
        }
        
        public int TIndexMax_Block
        {
            get { return this.tIndexMax_Block; }
            set { this.tIndexMax_Block = value; this.RaisePropertyChanged("TIndexMax_Block"); }
        }

        public int FIndex
        {
            get { return this.fIndex; }
            set
            {
                if (this.canChangeImageCursor)
                {
                    this.fIndex = value;
                    this.RaisePropertyChanged("FIndex");
                }
            }
        }

        public int ZIndex
        {
            get { return this.zIndex; }
            set
            {
                if (this.canChangeImageCursor)
                {
                    this.zIndex = value;
                    this.RaisePropertyChanged("ZIndex");
                }
            }
        }
        
        public int ZIndexMin_Block
        {
            get { return this.zIndexMin_Block; }
            set { this.zIndexMin_Block = value; this.RaisePropertyChanged("ZIndexMin_Block"); }
        }
        
        public int ZIndexMax_Block
        {
            get { return this.zIndexMax_Block; }
            set {this.zIndexMax_Block=value; this.RaisePropertyChanged("ZIndexMax_Block"); }
        }

        /// <summary>
        /// ZIndexが取りうる最小値
        /// </summary>
        public int ZIndexMin
        {
            get
            {
                // Only a Range z-target narrows the block limits, and the larger of the two minima
                // wins. For example, a block ZMin of 1 with a range Min of 3 gives 3, and a range
                // Min of 0 would give 1.
                if (this.rangeSetting != null && this.rangeSetting.AnalysisZStack.ZStackTarget == ZStackTargetType.Range)
                {
                    var rangeMin = this.rangeSetting.AnalysisZStack.ZStackRange.Min;
                    return this.zIndexMin_Block <= rangeMin ? rangeMin : this.zIndexMin_Block;
                }

                return this.zIndexMin_Block;
            }
        }

        /// <summary>
        /// ZIndexが取りうる最大値
        /// </summary>
        public int ZIndexMax
        {
            get
            {
                // Only a Range z-target narrows the block limits, and the smaller of the two
                // maxima wins. For example, a block ZMax of 10 with a range Max of 8 gives 8. A 2D
                // target has already pinned zIndexMax_Block to 1 in SetIndexParams.
                if (this.rangeSetting != null && this.rangeSetting.AnalysisZStack.ZStackTarget == ZStackTargetType.Range)
                {
                    var rangeMax = this.rangeSetting.AnalysisZStack.ZStackRange.Max;
                    return this.zIndexMax_Block >= rangeMax ? rangeMax : this.zIndexMax_Block;
                }

                return this.zIndexMax_Block;
            }
        }

        /// <summary>
        /// 解析範囲設定で指定されるZ軸のインデックスの間隔
        /// </summary>
        public int ZIndexStep
        {
            get
            {
                // The range settings restrict z only when the target type is Range. Otherwise the
                // full block range applies with step 1.
                if (this.rangeSetting != null && this.rangeSetting.AnalysisZStack.ZStackTarget == ZStackTargetType.Range)
                {
                    return this.rangeSetting.AnalysisZStack.Step;
                }

                return 1;
            }
        }

        /// <summary>
        /// 指定する解析範囲。
        /// </summary>
        public AnalysisRangeSetting RangeSetting
        {
            get { return this.rangeSetting; }
            set
            {
                this.rangeSetting = value;
                this.RaisePropertyChanged("RangeSetting");
                // ZIndexStep is computed from rangeSetting, so it is re-announced here. ZIndexMin
                // and ZIndexMax also read rangeSetting, but no notification is raised for them.
                this.RaisePropertyChanged("ZIndexStep");
            }
        }

        /// <summary>
        /// Z標的
        /// </summary>
        public ZTargetEnum ZTarget
        {
            get { return this.zTarget; }
            set
            {
                this.zTarget = value;
                this.RaisePropertyChanged("ZTarget");
            }
        }

        /// このビューモデルの値の変更により、ImageCursolオブジェクトを変更するかどうか
        /// ※プロパティが複数の値を持っているとき（例えば、Locationの変更が、場所+タイスポ+zインデックスを変化させるとき）の
        /// 更新遷移を実行させないようにするための制約
        /// <summary>
        /// LocationControlからキャンバス描画のトリガが送られるかどうかのフラグ
        /// </summary>
        public bool CanChangeImageCursor
        {
            get { return this.canChangeImageCursor; }
            set
            {
                this.canChangeImageCursor = value;
                this.RaisePropertyChanged("CanChangeImageCursor");
            }
        }

        /// <summary>
        /// 現在選択しているカーソール位置のグレー値。
        /// </summary>
        public double CursorPositionGrayValue
        {
            get { return this.cursorPositionGrayValue; }
            set
            {
                this.cursorPositionGrayValue = value;
                this.RaisePropertyChanged("CursorPositionGrayValue");
                // The display string is derived from this value, so bindings to it are refreshed
                // as well.
                this.RaisePropertyChanged("CursorPositionGrayValueStr");
            }
        }

        /// <summary>
        /// 現在選択しているカーソール位置のグレー値（表示用）
        /// </summary>
        public string CursorPositionGrayValueStr
        {
            // The format keeps up to three decimals and drops trailing zeros, so 12.34567 shows as
            // "12.346" and 5.0 shows as "5".
            get
            { 
                // 小数点以下は3桁まで表示する
                return CursorPositionGrayValue.ToString("0.###");
            }
        }

        /// <summary>
        /// 検出されたオブジェクト数。
        /// </summary>
        public int DetectedObjectsCount
        {
            get { return this.detectedObjectsCount; }
            set
            {
                this.detectedObjectsCount = value;
                this.RaisePropertyChanged("DetectedObjectsCount");
            }
        }

        /// <summary>
        /// 画像表示倍率
        /// </summary>
        public double ImageDisplayRatio
        {
            get { return this.imageDisplayRatio; }
            set
            {
                this.imageDisplayRatio = value;
                this.RaisePropertyChanged("ImageDisplayRatio");
            }
        }


        /// <summary>
        /// 水平スクロールバーの位置。
        /// </summary>
        public double HorizontalScrollPosition
        {
            get { return this.horizontalScrollPosition; }
            set
            {
                this.horizontalScrollPosition = value;
                this.RaisePropertyChanged("HorizontalScrollPosition");
            }
        }

        /// <summary>
        /// 垂直スクロールバーの位置。
        /// </summary>
        public double VerticalScrollPosition
        {
            get { return this.verticalScrollPosition; }
            set
            {
                this.verticalScrollPosition = value;
                this.RaisePropertyChanged("VerticalScrollPosition");
            }
        }

        /// <summary>
        /// ロケーションコントロールを画像スタックの移動に利用されるかどうかのフラグ
        /// </summary>
        public bool IsEnableLocationControl
        {
            get { return this.isEnableLocationControl; }
            set
            {
                this.isEnableLocationControl = value;
                this.RaisePropertyChanged("IsEnableLocationControl");
            }
        }

        /// <summary>
        /// 画像を表示であるかどうか。
        /// </summary>
        public bool IsImageDisplay
        {
            get { return this.isImageDisplay; }
            set
            {
                this.isImageDisplay = value;
                this.RaisePropertyChanged("IsImageDisplay");
            }
        }

        /// <summary>
        /// ロケーションを表示。
        /// </summary>
        public string LocationStr
        {
            get { return this.locationStr; }
            set 
            {
                this.locationStr = value;
                this.RaisePropertyChanged("LocationStr");
            }
        }

        /// <summary>
        /// 解析する前の画像。
        /// </summary>
        public BitmapSource BeforeImage
        {
            get { return this.beforeImage; }
            set
            {
                this.beforeImage = value;
                this.RaisePropertyChanged("BeforeImage");
            }
        }
        /// <summary>
        /// 解析する前の画像。
        /// </summary>
        public IImage BeforeImageSource
        {
            get { return this.beforeImageSource; }
            set
            {
                // No change notification is raised and the previous image is not disposed here.
                // ClearImages is where the held source is disposed before it is replaced.
                this.beforeImageSource = value;
            }
        }

        /// <summary>
        /// 解析した後の画像。
        /// </summary>
        public BitmapSource ProcessedImage
        {
            get { return this.processedImage; }
            set
            {
                // ImageWidth and ImageHeight are read from this bitmap first, so they are
                // re-announced. UpdateScaleRange runs on every assignment, including the null
                // assignment made by ClearImages.
                this.processedImage = value;
                this.RaisePropertyChanged("ProcessedImage");
                this.RaisePropertyChanged("ImageWidth");
                this.RaisePropertyChanged("ImageHeight");
                UpdateScaleRange();
            }
        }
        /// <summary>
        /// 解析した後の画像。
        /// </summary>
        public IImage ProcessedImageSource
        {
            get { return this.processedImageSource; }
            set
            {
                this.processedImageSource = value;
            }
        }

        /// <summary>
        /// 二値化するの画像。
        /// </summary>
        public BitmapSource BinaryImage
        {
            get { return this.binaryImage; }
            set
            {
                // ImageWidth and ImageHeight fall back to this bitmap when ProcessedImage is null,
                // so they are re-announced here too.
                this.binaryImage = value;
                this.RaisePropertyChanged("BinaryImage");
                this.RaisePropertyChanged("ImageWidth");
                this.RaisePropertyChanged("ImageHeight");
                UpdateScaleRange();
            }
        }

        /// <summary>
        /// 前の二値化する画像。
        /// </summary>
        public BitmapSource BeforeBinaryImage
        {
            get { return this.beforeBinaryImage; }
            set
            {
                this.beforeBinaryImage = value;
                this.RaisePropertyChanged("BeforeBinaryImage");
            }
        }

        /// <summary>
        /// 領域。
        /// </summary>
        public RegionsViewModel Regions
        {
            get { return this.regions; }
            set
            {
                this.regions = value;
                this.RaisePropertyChanged("Regions");
            }
        }

        /// <summary>
        /// 前の領域。
        /// </summary>
        public RegionsViewModel BeforeRegions
        {
            get { return this.beforeRegions; }
            set
            {
                this.beforeRegions = value;
                this.RaisePropertyChanged("BeforeRegions");
            }
        }

        /// <summary>
        /// RegionsViewModelの幅。
        /// </summary>
        public int RegionWidth
        {
            get { return this.regionWidth; }
            set
            {
                this.regionWidth = value;
                this.RaisePropertyChanged("RegionWidth");
            }
        }

        /// <summary>
        /// RegionsViewModelの高さ。
        /// </summary>
        public int RegionHeight
        {
            get { return this.regionHeight; }
            set
            {
                this.regionHeight = value;
                this.RaisePropertyChanged("RegionHeight");
            }
        }

        /// <summary>
        /// RegionsViewModelのスケールの幅。
        /// </summary>
        public double RegionScaleWidth
        {
            get { return this.regionScaleWidth; }
            set
            {
                this.regionScaleWidth = value;
                this.RaisePropertyChanged("RegionScaleWidth");
            }
        }

        /// <summary>
        /// RegionsViewModelのスケールの高さ。
        /// </summary>
        public double RegionScaleHeight
        {
            get { return this.regionScaleHeight; }
            set
            {
                this.regionScaleHeight = value;
                this.RaisePropertyChanged("RegionScaleHeight");
            }
        }

        /// <summary>
        /// 処理の名前。
        /// </summary>
        public string ObjectName
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }

        /// <summary>
        /// スケールバービューモデルのリスト
        /// </summary>
        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get
            {
                return this.scaleBarContainer;
            }
            set
            {
                this.scaleBarContainer = value;
                this.RaisePropertyChanged("ScaleBarContainer");
            }
        }

        /// <summary>
        /// Channelの画像パラメータリスト
        /// </summary>
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return this.channelImagePresentationParams; }
            set { this.channelImagePresentationParams = value; }
        }

        /// <summary>
        /// プロパティ：ImageWidth
        /// </summary>
        public int ImageWidth
        {
            get
            {
                // The processed bitmap takes priority, then the binary mask, and 0 means no image.
                // A 2048x2048 processed image with a 1024-wide mask reports 2048.
                if (this.processedImage != null) { return this.processedImage.PixelWidth; }
                if (this.binaryImage != null) { return this.binaryImage.PixelWidth; }
                return 0;
            }
        }

        /// <summary>
        /// プロパティ：ImageHeight
        /// </summary>
        public int ImageHeight
        {
            get
            {
                if (this.processedImage != null) { return this.processedImage.PixelHeight; }
                if (this.binaryImage != null) { return this.binaryImage.PixelHeight; }
                return 0;
            }
        }

        /// <summary>
        /// ScalingInfo
        /// </summary>
        public ScalingInfo SharingScalingInfo { get; set; }

        /// <summary>
        /// マウス移動で示すIMAGE座標. X
        /// </summary>
        public double InfoImageMouseX { get; set; }

        /// <summary>
        /// マウス移動で示すIMAGE座標. Y
        /// </summary>
        public double InfoImageMouseY { get; set; }
        #endregion

        #region メソッド
        /// <summary>
        /// OpenCVのMat、又は、シリアライズ可能なデータに、IImageの取得関数を通してアクセスし、座標上の値を取り出す。
        /// いま指定されてる座標が、画像の座標内に収まらない時は0を返す。
        /// 座標はデバイス座標のまま、操作する。
        /// </summary>
        /// <param name="p">選択座標</param>
        /// <param name="width">画像表示時のウィンドウ幅</param>
        /// <param name="height">画像表示時のウィンドウ高さ</param>
        public void MouseMoveOnProcessedImage(System.Windows.Point p, double width, double height)
        {
            // Nothing happens until a processed source exists. After that, the grey value is read
            // from the image currently behind the processed view.
            var showingImage = ProcessedImageSource;
            if (showingImage is null) { return; }

            MouseMovedOnImageView(ref p, width, height, showingImage);
        }

        /// <summary>
        /// 比較用の別チャンネルにマスクをかけ、黒で塗りつぶした画像が、マウスオーバーで光るように表示されるが、
        /// その表示座標を指定する。測定原画像が表示されている座標系と同じなのはProcessedImageSourceと同じ。
        /// </summary>
        /// <param name="p">マウスカーソル位置</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void MouseMoveOnBeforeImage(System.Windows.Point p, double width, double height)
        {
            // Same as the processed-image handler, but the value is sampled from the source behind
            // the before view.
            var showingImage = BeforeImageSource;
            if (showingImage is null) { return; }

            MouseMovedOnImageView(ref p, width, height, showingImage);
        }

        /// <summary>
        /// カーソール位置のグレー値と、ズームされた座標でのカーソール位置。
        /// </summary>
        /// <param name="p">ポイント。</param>
        /// <param name="width">画像表示時のウィンドウ幅</param>
        /// <param name="height">画像表示時のウィンドウ高さ</param>
        private void MouseMovedOnImageView(ref System.Windows.Point p, double width, double height, IImage showingImage)
        {
            // Window coordinates are scaled to pixel coordinates separately on each axis. For
            // example, a 2048-pixel-wide image shown in a 512-wide window maps p.X = 100 to 100 *
            // 2048 / 512 = 400.
            double maxWidth = showingImage.Width;
            double maxHeight = showingImage.Height;

            System.Windows.Point zoomCorsolPoint = new System.Windows.Point(maxWidth * p.X / width, maxHeight * p.Y / height);
            // XAMLへのBinding用。double型の構造体からメソッドを呼ぶとコピーになって変更が伝わらないので、わざわざフィールドに格納して、フィールドのプロパティからメソッドを呼んでいる。
            this.InfoImageMouseX = zoomCorsolPoint.X;
            this.InfoImageMouseY = zoomCorsolPoint.Y;

            // ロケーション表示を更新
            this.LocationStr = ((int)p.X) + ", " + ((int)p.Y);

            // マウスカーソールが画像範囲外なら終了。
            // doubleのTruncate(切捨て)のために一度intに直してから2つの判別。
            if ((int)zoomCorsolPoint.X < 0 || (int)zoomCorsolPoint.X >= maxWidth) { return; }
            // An off-image cursor returns before the grey value is written, so the last grey value
            // stays shown, while InfoImageMouse and LocationStr have already been updated. Casting
            // truncates toward zero, so a coordinate between -1 and 0 becomes 0 and is accepted as
            // the first column or row.
            if ((int)zoomCorsolPoint.Y < 0 || (int)zoomCorsolPoint.Y >= maxHeight) { return; }

            // The IImage indexer is read as [x, y] and the sample is widened to double; setting
            // the property also refreshes the formatted string.
            this.CursorPositionGrayValue = showingImage[(int)zoomCorsolPoint.X, (int)zoomCorsolPoint.Y];
        }

        /// <summary>
        /// 画像からカーソールが外れたときに、値を初期化する。
        /// </summary>
        public void ImageMouseLeave()
        {
            // Restores the same placeholder that locationStr starts with and zeroes the grey
            // value, so the readout shows no position.
            this.CursorPositionGrayValue = 0;
            this.LocationStr = "---, ---";
        }

        /// <summary>
        /// プレビュー画像表示切り替え
        /// </summary>
        public void UpdatePreviewImage()
        {
            // Switching z on a raw image reloads it from the measurement, while a preview reuses
            // its cached stacks. Both calls pass true, so master auto-contrast is not recomputed
            // on the preview path, and on the raw path it is only recomputed if OriginalMinMax is
            // still unset.
            if (this.IsOriginalImage)
            {
                UpdateOriginalImage(true);
            }
            else
            {
                this.UpdateImageByContrastChange(true);
                // Only the binary stacks are passed, so only the U8 callbacks fire here. The grey
                // before and after bitmaps come from UpdateImageByContrastChange on the line
                // above.
                this.UpdateAnalysisImage(this.inputBinaryIE, this.outputBinaryIE);
            }

            // Region overlays are rebuilt for the current zIndex from the cached regions. The
            // output side honours any feature range that is still set.
            this.UpdateAnalysisRegion(this.inputRegionIE, this.outputRegionIE);
        }

        /// <summary>
        /// 元データの画像取得
        /// </summary>
        public void UpdateOriginalImage(bool zChange = false)
        {
            // Without a selected channel nothing is requested and the images currently shown are
            // left untouched.
            if (this.SelectedChannel == null)
            {
                return;
            }

            // Passing false disposes the old sources and cached stacks but keeps the region
            // overlays. ClearImages also resets IsOriginalImage, which is why it is set back to
            // true further down.
            this.ClearImages(false);

            // A 0 index or a missing well clears the display instead of requesting an image.
            if (this.FIndex == 0 || this.TIndex == 0 || this.ZIndex == 0 || this.SelectWell == null)
            {
                this.IsImageDisplay = false;
                return;
            }
            this.IsOriginalImage = true;
            // 画像取得
            var channels = (AppProvider.Current.WindowItem.EditProtocol.Source.ChannelSetting.Clone() as ChannelSetting);
            // The protocol's channel setting is cloned before it is emptied, so the request names
            // only the selected virtual channel and the protocol's own setting is left as it was.
            channels.Clear();
            channels.Add(this.selectedChannel.VirtualCh);
            // Arguments are passed as column, row, field, time, z. The zIndex field holds the same
            // value as the ZIndex property.
            var dic = AppProvider.Current.WindowItem.ViewMeasurement.GetImageDic(this.SelectWell.Well.Column, this.SelectWell.Well.Row, this.FIndex, this.TIndex, zIndex, channels,null,false);

            // A null or empty result hides the image view. The earlier ClearImages call has
            // already released the previous image.
            if (dic == null || dic.Count == 0)
            {
                this.IsImageDisplay = false;
                return;
            }

            this.IsImageDisplay = true;
            // 変換
            foreach (var item in dic)
            {
                // With a single channel requested, the one expected entry is keyed by that
                // channel's number.
                if (this.SelectedChannel.VirtualCh.Number == item.Key)
                {
                    this.ProcessedImageSource = item.Value.Data;
                    this.BeforeImageSource = this.ProcessedImageSource;
                    // Only the Info part is released here. The Data part becomes both the
                    // processed and the before source, so one object backs both views until
                    // ClearImages disposes it.
                    item.Value.Info.Dispose();
                }
                else
                {
                    // Any key other than the requested channel aborts the load with a plain
                    // Exception.
                    throw new Exception();
                }
            }
            if (this.IsMaster)
            {
                // Only the master feeds the loaded image to the first presentation parameter set;
                // this runs before UpdateImageByContrastChange, which reads that set's
                // ViewSetting.IsAuto and ContrastMin/ContrastMax. The indexer lookup succeeds
                // because the loop above has already checked the key.
                this.ChannelImagePresentationParams.First().SetImageData(dic[this.SelectedChannel.VirtualCh.Number]);
            }
            // 情報更新
            this.UpdateImageByContrastChange(zChange);
            // The base class keeps its own ImageWidth and ImageHeight, which the read-only
            // properties of the same name in this class hide. Their current values are copied
            // across once the bitmaps exist.
            base.ImageWidth = this.ImageWidth;
            base.ImageHeight = this.ImageHeight;            
        }

        /// <summary>
        /// Gray8のBitmapImageデータを作成する。
        /// </summary>
        /// <param name="srcImage">データとするImage</param>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        unsafe private BitmapSource GetImageBitmap(IImage srcImage, BitmapSource bitmapImage = null)
        {
            // Gray8 is only the starting value: GetColorPalette overwrites it by ref, giving
            // Indexed8 with a palette for U8 and F32 images and Gray8 without one otherwise.
            System.Windows.Media.PixelFormat pixFormat = System.Windows.Media.PixelFormats.Gray8;
            
            var palette = this.GetColorPalette(srcImage.Type, ref pixFormat);
            
            int width = srcImage.Width;
            int height = srcImage.Height;
            // The raw pointer is only valid while srcImage is alive, so the source must not be
            // disposed before the copy below finishes.
            byte* imagePtr = (byte*)srcImage.ImageData.ToPointer();
            int stride = srcImage.Stride;
            // DPI?
            var image = bitmapImage == null || bitmapImage.PixelWidth != width || bitmapImage.PixelHeight != height || bitmapImage.Format != pixFormat ?
                new System.Windows.Media.Imaging.WriteableBitmap(width, height, 96, 96, pixFormat, palette) :
                (System.Windows.Media.Imaging.WriteableBitmap)bitmapImage;

            // Lock
            image.Lock();
            // U8 bytes are copied as palette indices. U16 and F32 pixels are stretched to 0–255
            // using the limits stored in SharingScalingInfo, which must already be set. Any other
            // type leaves the back buffer as it is.
            if (srcImage.Type == ImageType.U8)
            {
                // 二値化時はそのまま出力
                GetOutputBinaryImageBitmap(width, height, imagePtr, stride, ref image);
            }
            else if (srcImage.Type == ImageType.U16)
            {
                // 元画像（UInt16）のContarastを出力
                GetOutputOriginalImageBitmap(width, height, imagePtr, stride, 
                    SharingScalingInfo.OriginalMinMax.Item1, 
                    SharingScalingInfo.OriginalMinMax.Item2, 
                    ref image);
            }
            else if (srcImage.Type == ImageType.F32)
            {
                // Float画像のContarastを出力
                GetOutputFloatImageBitmap(width, height, imagePtr, stride, 
                    SharingScalingInfo.FloatMinMax.Item1, 
                    SharingScalingInfo.FloatMinMax.Item2, 
                    ref image);
            }

            // Marking the whole bitmap dirty between Lock and Unlock makes WPF redraw every pixel
            // that was written into the back buffer.
            image.AddDirtyRect(new System.Windows.Int32Rect(0, 0, image.PixelWidth, image.PixelHeight));
            // Unlock
            image.Unlock();
            
            // When the passed bitmap matched in size and format, the same object comes back.
            // UpdateImageByContrastChange relies on this to reuse its bitmaps across contrast
            // changes, and such a bitmap must be a WriteableBitmap for the cast above.
            return image;
        }

        /// <summary>
        /// 二値化画像のContrast値の最小値と最大値を取得
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">立幅</param>
        /// <param name="imagePtr">画像ポインタ</param>
        /// <param name="stride">横幅差分</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        private unsafe void GetBinaryImageContrastMinMax(int width, int height, byte* imagePtr, int stride
            , ref int min, ref int max)
        {
            // Each row starts at imagePtr plus stride times the row number, so padding at row ends
            // is skipped. The ref min and max are only ever tightened, so seeding min high and max
            // low yields the image's extremes.
            byte* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subImagePtr = imagePtr + (stride * py);

                for (int px = 0; px < width; px++)
                {
                    if (min > *subImagePtr)
                    {
                        min = *subImagePtr;
                    }

                    if (max < *subImagePtr)
                    {
                        max = *subImagePtr;
                    }

                    subImagePtr++;
                }
            }
        }

        /// <summary>
        /// 元画像ののContrast値の最小値と最大値を取得
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">立幅</param>
        /// <param name="imagePtr">画像ポインタ</param>
        /// <param name="stride">横幅差分</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        private unsafe void GetOriginalImageContrastMinMax(int width, int height, byte* imagePtr, int stride
            , ref int min, ref int max)
        {
            // Same row walk as the byte version, but each pixel is read as a 16-bit short.
            short* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subImagePtr = (short*)(imagePtr + (stride * py));

                for (int px = 0; px < width; px++)
                {
                    if (min > *subImagePtr)
                    {
                        min = *subImagePtr;
                    }

                    if (max < *subImagePtr)
                    {
                        max = *subImagePtr;
                    }

                    subImagePtr++;
                }
            }
        }

        /// <summary>
        /// F32画像ののContrast値の最小値と最大値を取得
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">立幅</param>
        /// <param name="imagePtr">画像ポインタ</param>
        /// <param name="stride">横幅差分</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        private unsafe void GetFloatImageContrastMinMax(int width, int height, byte* imagePtr, int stride
            , ref int min, ref int max)
        {
            // Same row walk over 32-bit floats. A new extreme is truncated toward zero when it is
            // stored into the int min or max.
            float* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subImagePtr = (float*)(imagePtr + (stride * py));

                for (int px = 0; px < width; px++)
                {
                    if (min > *subImagePtr)
                    {
                        min = (int)(*subImagePtr);
                    }

                    if (max < *subImagePtr)
                    {
                        max = (int)(*subImagePtr);
                    }

                    subImagePtr++;
                }
            }
        }

        /// <summary>
        /// 二値化イメージを出力。
        /// </summary>
        /// <param name="width">Image実データの横幅（次とは異なるかもしれない）</param>
        /// <param name="height">Image実データの高さ</param>
        /// <param name="imagePtr">Image実データのIntptrからポインタにしたもの</param>
        /// <param name="stride">系数</param>
        /// <param name="outImage">outのImage</param>
        private unsafe void GetOutputBinaryImageBitmap(int width, int height, byte* imagePtr, int stride
            , ref System.Windows.Media.Imaging.WriteableBitmap outImage)
        {
            // 出力Imageのメモリ
            byte* outImagePtr = (byte*)outImage.BackBuffer.ToPointer();
            // Source and back buffer are walked with separate strides because the WPF back-buffer
            // stride can differ from the source image's stride.
            int outStride = outImage.BackBufferStride;

            byte* subOutImagePtr;
            byte* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subOutImagePtr = outImagePtr + (outStride * py);
                subImagePtr = imagePtr + (stride * py);

                // 符号拡張を避けるために型を分ける。
                for (int px = 0; px < width; px++)
                {
                    *subOutImagePtr = *subImagePtr;
                    subImagePtr++;
                    subOutImagePtr++;
                }
            }
        }

        /// <summary>
        /// UInt16画像出力
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        /// <param name="imagePtr">画像ポインタ</param>
        /// <param name="stride">横幅差分</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <param name="outImage">出力イメージ</param>
        private unsafe void GetOutputOriginalImageBitmap(int width, int height, byte* imagePtr, int stride
            ,int min, int max
            , ref System.Windows.Media.Imaging.WriteableBitmap outImage)
        {
            // 出力Imageのメモリ
            byte* outImagePtr = (byte*)outImage.BackBuffer.ToPointer();
            int outStride = outImage.BackBufferStride;

            byte* subOutImagePtr;
            ushort* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subOutImagePtr = outImagePtr + (outStride * py);
                subImagePtr = (ushort*)(imagePtr + (stride * py));

                for (int px = 0; px < width; px++)
                {
                    // Pixel values at or below min become 0 and values at or above max become 255.
                    // Values in between scale linearly, so min 100, max 1100 and value 600 give
                    // 500 * 255 / 1000 = 127. That branch only runs when min < value < max, so max
                    // - min is at least 2, and a max of 0 yields 0.
                    if (min >= *subImagePtr)
                    {
                        *subOutImagePtr = 0;
                    }
                    else if (max <= *subImagePtr)
                    {
                        *subOutImagePtr = 255;
                    }
                    else
                    {
                        *subOutImagePtr = (byte)(max == 0 ? 0 : ((*subImagePtr - min) * 255 / (max - min)));
                    }

                    subImagePtr++;
                    subOutImagePtr++;
                }
            }
        }

        /// <summary>
        /// Float画像出力
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        /// <param name="imagePtr">画像ポインタ</param>
        /// <param name="stride">横幅差分</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <param name="outImage">出力イメージ</param>
        private unsafe void GetOutputFloatImageBitmap(int width, int height, byte* imagePtr, int stride
            , float min, float max
            , ref System.Windows.Media.Imaging.WriteableBitmap outImage)
        {
            // 出力Imageのメモリ
            byte* outImagePtr = (byte*)outImage.BackBuffer.ToPointer();
            int outStride = outImage.BackBufferStride;

            byte* subOutImagePtr;
            float* subImagePtr;
            for (int py = 0; py < height; py++)
            {
                subOutImagePtr = outImagePtr + (outStride * py);
                subImagePtr = (float*)(imagePtr + (stride * py));

                for (int px = 0; px < width; px++)
                {
                    // Same clamping as the UInt16 version, done in float arithmetic and truncated
                    // to a byte. For example, min 0, max 2.0 and value 0.5 give 0.5 * 255 / 2 =
                    // 63.75, stored as 63.
                    if (min >= *subImagePtr)
                    {
                        *subOutImagePtr = 0;
                    }
                    else if (max <= *subImagePtr)
                    {
                        *subOutImagePtr = 255;
                    }
                    else
                    {
                        *subOutImagePtr = (byte)((*subImagePtr - min) * 255 / (max - min));
                    }
                    subImagePtr++;
                    subOutImagePtr++;
                }
         }
        }

        /// <summary>
        /// BitmapImageのパレットを取得する。
        /// </summary>
        /// <param name="type">出力するBitmapImageの元Imageのタイプ</param>
        /// <param name="pixFormat">UnLock前のBitmapImageのpixFormat。変数ポインタである。</param>
        /// <returns>出力したBitmapPalette、Gray8の時はnullを返す。</returns>
        System.Windows.Media.Imaging.BitmapPalette GetColorPalette(ImageType type, ref System.Windows.Media.PixelFormat pixFormat)
        {
            // All 256 index entries are filled, because an Indexed8 bitmap may hold any byte value
            // as a palette index.
            List<System.Windows.Media.Color> colorList = new List<System.Windows.Media.Color>();
            System.Windows.Media.Imaging.BitmapPalette palette;

            // 二値化の時は全て赤で出力する。
            if (type == ImageType.U8)
            {
                System.Windows.Media.Color color = System.Windows.Media.Colors.Red;
                
                // Indices 0–127 are fully transparent and indices 128–255 are red at alpha 128. A
                // mask byte of 0 therefore shows nothing and 255 shows a half-transparent red over
                // the image beneath.
                for (int i = 0; i <= 255; i++)
                {
                    // α=240より深く出ると背景も含めて赤色が表示されるので、よい感じに見える値。
                    // αをRG値にも含めると、白に近づいてしまう。
                    colorList.Add(new System.Windows.Media.Color
                    {
                        R = color.R,
                        G = color.G,
                        B = color.B,
                        A = (i > 127) ? (byte)(128) : (byte)(0),
                    });
                }
                palette = new System.Windows.Media.Imaging.BitmapPalette(colorList);
                pixFormat = System.Windows.Media.PixelFormats.Indexed8;
            }
            else if (type == ImageType.F32)
            {
                // A grey ramp with red damped by 1.3. For example, index 255 maps to (R 196, G
                // 255, B 255) and index 0 to black, all fully opaque.
                for (int i = 0; i <= 255; i++)
                {
                    colorList.Add(new System.Windows.Media.Color
                    {
                        R = (byte)(i / 1.3),
                        G = (byte)(i),
                        B = (byte)(i),
                        A = (byte)255,
                    });
                }
                palette = new System.Windows.Media.Imaging.BitmapPalette(colorList);
                pixFormat = System.Windows.Media.PixelFormats.Indexed8;
            }
            else
            {
                // Gray8 needs no palette, so null is returned and the bitmap constructor receives
                // no palette.
                palette = null;
                pixFormat = System.Windows.Media.PixelFormats.Gray8;
            }
            return palette;
        }

        /// <summary>
        /// 前後の画像。
        /// </summary>
        /// <param name="input">解析前の画像。</param>
        /// <param name="output">解析後の画像。</param>
        public void UpdateAnalysisImage(ImageStack input, ImageStack output)
        {
            // Each stack is run through both overloads, and the image type of its first entry
            // decides which callback actually fires. F32 stacks fill the grey before/after images,
            // and U8 stacks fill the binary masks.
            if (input != null)
            {
                UpdateProcessedImage_(input, 
                    (list,source,img) => 
                    { 
                        this.BeforeImageSource = source;
                        this.BeforeImage = img; 
                    });

                UpdateProcessedImage_(input, (list, img) => { this.BeforeBinaryImage = img; });
            }

            if (output != null)
            {
                UpdateProcessedImage_(output, 
                    (list,source,img) => 
                    {
                        this.ProcessedImageSource = source;
                        this.ProcessedImage = img; 
                    });

                UpdateProcessedImage_(output, (list, img) =>
                {
                    this.BinaryImage = img;
                });
            }
        }
        
        /// <summary>
        /// 前後の領域。
        /// </summary>
        /// <param name="input">解析前の領域。</param>
        /// <param name="output">解析後の領域。</param>
        public void UpdateAnalysisRegion(YRegions input, YRegions output)
        {
            if (input != null)
            {
                // Input regions are always shown in full. No feature filter applies to the before
                // side.
                UpdateProcessedRegion_(input, (list, img) => { this.BeforeRegions = img; }, true);
            }

            if (output != null)
            {
                // With no feature range set, the plain output regions are shown in full. Otherwise
                // the feature regions are shown, with only objects whose feature value lies inside
                // the range made visible.
                if (this.range == null)
                {
                    this.UpdateProcessedRegion_(output, (list, img) => { this.Regions = img; }, true);
                }
                else
                {
                    this.UpdateProcessedRegion_(this.featureRegionIE, (list, img) => { this.Regions = img; }, false, this.range);
                }
            }
        }

        /// <summary>
        /// SelectedChannel
        /// </summary>
        public AnalysisChannel SelectedChannel
        {
            get { return this.selectedChannel; }
            set { this.selectedChannel = value; }
        }

        /// <summary>
        /// 原画像をチャンネルを指定して更新
        /// </summary>
        public void UpdateOriginalImageByChannel(AnalysisChannel ch)
        {
            // Stores the channel first, because UpdateOriginalImage returns at once while
            // SelectedChannel is null.
            this.SelectedChannel = ch;
            this.UpdateOriginalImage();
        }

        /// <summary>
        /// 解析前原画像表示アクション
        /// </summary>
        public Action ShowOriginalImage
        {
            get { return this.showOriginalImage; }
            set { this.showOriginalImage = value; }
        }

        /// <summary>
        /// 領域ビューモデル作成
        /// </summary>
        public Func<List<YRegions>, int, ZTargetEnum, RegionsViewModel> CreateRegionViewModel
        {
            get { return this.createRegionViewModel; }
            set { this.createRegionViewModel = value; }
        }

       /// <summary>
        /// 解析特徴量の値・コレクション
        /// </summary>
        public double[] FeatureValue
        {
            get { return this.featureValue; }
            set { this.featureValue = value; }
        }
        
        /// <summary>
        /// 表示範囲のフィルター
        /// </summary>
        public MinMax<decimal> Range
        {
            get { return this.range; }
            set { this.range = value; }
        }

        /// <summary>
        /// 解析画像（出力）をRangeで表示更新
        /// </summary>
        public void UpdateFeatureFilterImage(MinMax<decimal> range)
        {
            // The range is kept so that later region refreshes (UpdateAnalysisRegion) apply the
            // same filter. If no feature regions are cached, the call below returns without
            // changing anything.
            this.range = range;

            // 出力情報は領域のみ更新する
            UpdateProcessedRegion_(this.featureRegionIE, (list, img) => { this.Regions = img; }, false, this.range);
        }
        
        /// <summary>
        /// 解析クラスから返された処理を、それぞれ対応する描画処理に送る。
        /// </summary>
        /// <param name="inf">解析クラスから返された処理。</param>
        public void UpdateProcessedImage(MethodPreviewCallbackInfo inf)
        {
            // The full clear disposes the previously cached stacks and drops regions and any
            // feature range before the new callback data is adopted.
            this.ClearImages();

            // 高速化用に保持
            this.inputImageIE = inf.InputImage;
            // From here on this instance holds these stacks, which ClearImages disposes later.
            // They are kept so that z changes and contrast changes can re-render without another
            // analysis run.
            this.inputBinaryIE = inf.InputBinary;
            this.inputRegionIE = inf.InputRegion;
            this.outputImageIE = inf.OutputImage;
            this.outputBinaryIE = inf.OutputBinary;
            this.outputRegionIE = inf.OutputRegion;
            this.featureValue = inf.FeatureValue;
            this.featureRegionIE = inf.FeatureRegion;

            // 画像出力（常にOn）
            this.UpdateImageByContrastChange(false);
            // The false argument lets a master run auto-contrast for the new result. The stacks
            // are then fed to the U8 overload, whose callback only fires when the stack holds
            // binary images.
            UpdateProcessedImage_(inf.InputBinary, (list, img) => 
            { 
                this.inputBinaryIE = list;
                this.BeforeBinaryImage = img; 
            });
            UpdateProcessedRegion_(inf.InputRegion, (list, img) => { this.BeforeRegions = img; }, true);

            UpdateProcessedImage_(inf.OutputBinary, (list, img) => 
            { 
                this.outputBinaryIE = list;
                this.BinaryImage = img; 
            });
            // New preview regions are shown in full. A feature filter is applied later through
            // UpdateFeatureFilterImage.
            UpdateProcessedRegion_(inf.OutputRegion, (list, img) => { this.Regions = img; }, true);
            
        }

        /// <summary>
        /// 背景のイメージを変更するメソッド。
        /// </summary>
        /// <param name="sourceImgL">変更するイメージのリスト。</param>
        /// <param name="destImg">変更するイメージ。</param>
        private void UpdateProcessedImage_(ImageStack sourceImgL, Action<ImageStack, IImage, BitmapSource> destImg)
        {
            if (sourceImgL == null) { return; }
    
        // Single requires exactly one slice keyed by the current zIndex and throws if there is
        // none or more than one. The bitmap is rendered before the type check, so it is built even
        // when the callback does not fire.
        var image = sourceImgL.Single(x => x.Key == this.zIndex).Value;
        var bitmapImage = GetImageBitmap(image);

            // Only a float stack reaches the callback. Other types are rendered but discarded
            // here.
            if (sourceImgL.First().Value.Type == ImageType.F32)
            {
                destImg(sourceImgL, image, bitmapImage);
            }
        }

        /// <summary>
        /// 背景のイメージを変更するメソッド。
        /// </summary>
        /// <param name="sourceImgL">変更するイメージのリスト。</param>
        /// <param name="destBin">変更するイメージ。</param>
        private void UpdateProcessedImage_(ImageStack sourceImgL, Action<ImageStack, BitmapSource> destBin)
        {
            if (sourceImgL == null) { return; }

            var image = sourceImgL.Single(x => x.Key == this.zIndex).Value;
            var bitmapImage = GetImageBitmap(image);

            // 解析画像の出力はコントラスト調整しないため、コールバックは最小限
            if (sourceImgL.First().Value.Type == ImageType.U8)
            {
                // Only a binary (U8) stack reaches the callback. Other types are rendered but
                // discarded here.
                destBin(sourceImgL, bitmapImage);
            }
        }

        /// <summary>
        /// 灰色のRectangleを変更するメソッド。
        /// </summary>
        /// <param name="sourceRegionL">変更するイメージのリスト。</param>
        /// <param name="destLabel">変更するイメージ。</param>
        /// <param name="range">変更の条件</param>
        private void UpdateProcessedRegion_(YRegions sourceRegionL, Action<YRegions, RegionsViewModel> destLabel, bool visible=true, MinMax<decimal> range = null)
        {
            if (sourceRegionL == null) { return; }
            
            // The region set is tagged with the current processing name before the view model is
            // built from it.
            sourceRegionL.ObjectName = this.ObjectName;
            var posL = new List<YRegions>() { sourceRegionL };

            this.RegionWidth = sourceRegionL.Width;
            this.RegionHeight = sourceRegionL.Height;

            // The overlay scale is the displayed image size divided by the region size. For
            // example, a 2048-pixel image over a 1024-pixel region gives 2.0, and with no image
            // ImageWidth is 0 so the scale is 0.
            this.RegionScaleWidth = (double)this.ImageWidth / (double)posL.First().Width;
            this.RegionScaleHeight = (double)this.ImageHeight / (double)posL.First().Height;
            // 画像作り直し
            var image = this.CreateRegionViewModel(posL, this.zIndex, AppProvider.Current.WindowItem.EditProtocol.Source.ChannelSetting.ZTarget);
                // 表示だけ変更可能に、重いImageはもう読まない。
            if (visible || range == null)
            { 
                // With no filter, every mask is made visible and the count is the total region
                // count.
                foreach (var mask in image)
                {
                    // Itemsの切り替え更新はData側がやるので、Viewは変更に合わせるだけ
                    mask.VisibilityBase = System.Windows.Visibility.Visible;
                }

                this.DetectedObjectsCount =  sourceRegionL.Count;
            }
            else
            {
                // 解析後画像の表示更新（ヒストグラムのSlider操作）
                int maskIndex = 0;
                double Min = (double)range.Min;
                double Max = (double)range.Max;

                foreach (var mask in image)
                {
                    // The feature array is indexed by mask ID, so it must be non-null and cover
                    // every ID. With range 10..20 and values 5, 15 and 20, the last two stay
                    // visible (both ends are inclusive) and the count becomes 2.
                    double value = this.featureValue[mask.ID];
                    // レンジに収まるかどうかで表示を切り替え
                    // Dataの方は更新しない（Slide操作毎に上書きされてしまうから）
                    if (Min <= value && value <= Max)
                    {
                        mask.VisibilityBase = System.Windows.Visibility.Visible;
                        maskIndex++;
                    }
                    else
                    {
                        mask.VisibilityBase = System.Windows.Visibility.Collapsed;
                    }
                }
                this.DetectedObjectsCount = maskIndex;

            }

            // The callback receives the freshly built view model whichever branch ran.
            destLabel(sourceRegionL, image);
        }

        /// <summary>
        /// イメージスタック内の画像を破棄する。
        /// </summary>
        private void ClearImageStack(ImageStack stack)
        {
            // Every image in the stack is disposed, but the stack itself is left in place. Callers
            // null the reference afterwards.
            if(!(stack is null)) 
            {
                foreach (var img in stack)
                {
                    img.Value.Dispose();
                }
            }
        }

        /// <summary>
        /// 画像リソースのクリア。
        /// </summary>
        public void ClearImages(bool clearRegion = true)
        {
            // Clearing the bitmaps first raises their change notifications and triggers
            // UpdateScaleRange through the setters before the sources are disposed.
            this.BeforeImage = null;
            this.ProcessedImage = null;
            this.BeforeBinaryImage = null;
            this.BinaryImage = null;
            if(!(this.BeforeImageSource is null)) 
            {
                this.BeforeImageSource.Dispose();
                this.BeforeImageSource = null;
            }
            if(!(this.ProcessedImageSource is null)) 
            {
                this.ProcessedImageSource.Dispose();
                this.ProcessedImageSource = null;
            }
            // Slices that were also held as the before or processed sources are reached here
            // again.
            ClearImageStack(this.inputImageIE);
            ClearImageStack(this.inputBinaryIE);
            ClearImageStack(this.outputImageIE);
            ClearImageStack(this.outputBinaryIE);
            this.inputImageIE = null;
            this.inputBinaryIE = null;
            this.outputImageIE = null;
            this.outputBinaryIE = null;
            this.DetectedObjectsCount = 0;
            // Rangeも初期化ならこれも
            this.featureRegionIE = null;
            // Feature values and range are dropped together with the feature regions, so a later
            // UpdateAnalysisRegion shows output regions unfiltered.
            this.featureValue = null;
            this.range = null;
            this.IsOriginalImage = false;
            // Regions survive only when the caller passes false, as UpdateOriginalImage does, so
            // overlays remain over a freshly loaded raw image.
            if (clearRegion)
            {
                this.BeforeRegions = null;
                this.Regions = null;
                this.inputRegionIE = null;
                this.outputRegionIE = null;
            }
        }
        #region MeasurementWindow::MouseMoveの更新版を利用する時用メソッド群
        // 各Windowモデルのフィールドで画像接続し、各ウィンドウの画像情報をいっせいにスクロールで操作できるように書き換えた

        /// <summary>
        /// Measurementウィンドウから、表示インデックスを指示する。
        /// </summary>
        /// <param name="sampleContainer">サンプルコンテナ情報</param>
        /// <param name="block">Blockメータ</param>
        /// <param name="rangeSetting">解析範囲設定</param>
        /// <param name="well">ウェル(field)</param>
        /// <param name="t">時系列ない</param>
        /// <param name="f">視野内インデックス（1〜n）</param>
        /// <param name="z">Z軸スライテックス（1〜m）</param>
        public void SetIndexParams(SampleContainer sampleContainer, MeasurementBlock block,AnalysisRangeSetting rangeSetting,  MeasurementWell well, int t, int f, int z, ZTargetEnum zTarget)
        {
            // The block is stored and announced first. The container tuple and well choice below
            // depend on it.
            this.Block = block;
            if (this.Block != null)
            {
                this.ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(sampleContainer, this.Block.WellList);

                // A null well falls back to the block's first well, or to null when the block has
                // no wells.
                if (well == null)
                {
                    // 不測事態が起こった時にはFirst()から一つ選ぶ操作を取る
                    this.SelectWell = this.Block.WellList.Count > 0 ? this.Block.WellList.First() : null;
                }
                else
                {
                    this.SelectWell = well;
                }
            }

            // Indexを左のオフセットするためにブロックをいれて格納している
            this.TIndexMin_Block = block.TMin;
            // The block parameter is read here without a null check, so callers must pass a
            // non-null block.
            this.TIndexMax_Block = block.TMax;
            this.ZIndexMin_Block = block.ZMin;
            // For a 2D target only one z-slice exists for display, so the maximum is fixed at 1.
            this.ZIndexMax_Block = (zTarget == ZTargetEnum.TwoD) ? 1 : block.ZMax;
            // AnalysisLiveModelがわを更新することで影響範囲を小さくする。
            this.ZTarget = zTarget;

            // These assignments go through gated setters, so they take effect only while
            // canChangeImageCursor is true. RangeSetting comes last and also re-announces
            // ZIndexStep.
            this.FIndex = f;
            this.TIndex = t;
            this.ZIndex = z;
            this.RangeSetting = rangeSetting;
            

        }

        /// <summary>
        /// FieldMapViewModelの初期化
        /// </summary>
        public void InitializeFieldMapViewModel(MeasurementDataProvider measurement)
        {
            // The helper can replace the dictionary itself through ref. RangeSetting and
            // containerInfo must already be set, as SetIndexParams does.
            ImageLocationControl.UpdateCanSelectFieldEachWell(this.RangeSetting.AnalysisFields, this.containerInfo, ref this.fieldIndexOfAnalysisRange);

            // Fields listed as ignored for the selected well are passed on as not selectable. A
            // missing well or entry gives null, meaning no exclusions.
            var ignoreIndex = this.SelectWell != null && this.fieldIndexOfAnalysisRange != null && this.fieldIndexOfAnalysisRange.ContainsKey(this.SelectWell) ? this.fieldIndexOfAnalysisRange[this.SelectWell].IgnoreList : null;
            // The map is built in single-selection mode with ChangeField as its callback, so
            // picking a field writes FIndex back here.
            this.FieldMapViewModel.Initialize(measurement, this.SelectWell, ignoreIndex, this.FIndex, FieldMapViewModel.EMode.Single, this.ChangeField);
        }

        /// <summary>
        /// ZIndexSelecterViewModelの初期化
        /// </summary>
        public void InitializeZIndexSelecterViewModel(MeasurementDataProvider measurement)
        {
            // A 2D target offers only slice 1. Otherwise the analysis z-stack setting produces the
            // list within the block's ZMin..ZMax.
            var zList = (this.zTarget == ZTargetEnum.TwoD) ? new List<int>() { 1 } as IEnumerable<int> : this.RangeSetting.AnalysisZStack.GetZList(this.Block.ZMin, this.block.ZMax);
            this.ZIndexSelecterViewModel.Initialize(measurement, this.zTarget, zList, this.ZIndex, ZIndexSelecterViewModel.EMode.Single, this.ChangeZ);
        }

        /// <summary>
        /// ロケーション変更
        /// </summary>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, OperationType type)
        {           
            // A None or Well change refreshes the field map. The ignore list is looked up for the
            // SelectWell currently held, not for the well argument.
            if (type == OperationType.None || type == OperationType.Well)
            {
                var ignoreIndex = this.SelectWell != null && this.fieldIndexOfAnalysisRange != null && this.fieldIndexOfAnalysisRange.ContainsKey(this.SelectWell) ? this.fieldIndexOfAnalysisRange[this.SelectWell].IgnoreList : null;
                this.FieldMapViewModel.UpdateSelectWell(well, ignoreIndex, this.FIndex);
            }

            if (type == OperationType.Field)
            {
                this.FieldMapViewModel.SelectField(this.FIndex, true);
            }

            // The z selector follows ZIndex on a None or Z change. A Field change only moves the
            // field-map selection.
            if (type == OperationType.None || type == OperationType.Z)
            {
                this.ZIndexSelecterViewModel.SelectZ(this.ZIndex, true);
            }

            // マスターなら更新
            if (type == OperationType.None || this.canChangeImageCursor == false)
            {
                // プレビュー更新
                this.SelectWell = well;
                // In this branch the new location is written through the gated setters. For a
                // Well, Field or Z change while canChangeImageCursor is true, the else branch
                // redraws instead.
                this.TIndex = timepoint;
                this.FIndex = field;
                this.ZIndex = z;
            }
            else
            {
                // スレーブの場合はイベントを呼ぶ
                if (type == OperationType.Z)
                {
                    // A z change re-renders from the cached stacks. Every other change invokes
                    // ShowOriginalImage, which must be assigned before this runs.
                    this.UpdatePreviewImage();
                }
                else
                {
                    this.ShowOriginalImage();
                }
            }
        }

        /// <summary>
        /// 指定インデックス取得
        /// </summary>
        /// <returns></returns>
        public Tuple<int, int, int, int, int> GetIndex()
        {
            // SelectWell must be non-null. When it carries no Well, row and column fall back to 1,
            // and the tuple order is time, row, column, field, z.
            var row = (this.SelectWell.Well == null) ? 1 : this.SelectWell.Well.Row;
            var column = (this.SelectWell.Well == null) ? 1 : this.SelectWell.Well.Column;

            return new Tuple<int, int, int, int, int>(this.TIndex, row, column, this.FIndex, this.ZIndex);
        }

        /// <summary>
        /// サーバーVMの変更（FIndex）
        /// </summary>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            // Callback from the field map: the index is written only when changeVal is true, and
            // it passes through the gated FIndex setter.
            if (changeVal)
            {
                this.FIndex = fieldIndex;
            }
        }

        /// <summary>
        /// サーバーVMの変更（ZIndex）
        /// </summary>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            // Callback from the z selector: the index is written only when changeVal is true, and
            // it passes through the gated ZIndex setter.
            if (changeVal)
            {
                this.ZIndex = zIndex;
            }
        }
        #endregion

        #region スケールバー
        /// <summary>
        /// 画像にスケールバーを追加する。
        /// </summary>
        public void AddScaleBar()
        {
            // The lens and camera of the block's first channel, together with the smallest binning
            // in the block, define the physical scale. The block must have at least one channel.
            var ch = this.Block.ChannelList.First();
            int minimumBinning = MeasurementDataProvider.GetMinimumBinning(this.Block);
            // The bar is sized from the current image size and the shared ScaleXY, so it should be
            // added after an image is loaded and SharingScalingInfo is set.
            ScaleBarControlViewModel vm = new ScaleBarControlViewModel(ch.ObjectiveLens, ch.Camera, minimumBinning, this.ImageWidth, this.ImageHeight, this.SharingScalingInfo.ScaleXY, typeof(AdvancedViewerControl));
            // デリート用アクションを指定
            vm.Delete = this.DeleteScaleBar;

            // The bar gets a delete callback that points back to this class. DeleteScaleBar clears
            // that callback when the bar is removed.
            this.ScaleBarContainer.Add(vm);
        }

        /// <summary>
        /// 画像スケールバーを更新する
        /// </summary>
        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            // Every existing bar is rescaled with the same lens, camera and binning inputs as when
            // it was added.
            var ch = this.Block.ChannelList.First();
            int minimumBinning = MeasurementDataProvider.GetMinimumBinning(this.Block);
            foreach (var item in this.ScaleBarContainer)
            {
                item.UpdateScale(ch.ObjectiveLens, ch.Camera, minimumBinning, frameWidth, frameHeight, scale);
            }
        }

        /// <summary>
        /// すべていままでに追加した長さを削除する。
        /// </summary>
        public void DeleteScaleBar()
        {
            // The loop iterates over a snapshot copy, because removing items from an
            // ObservableCollection while enumerating it directly throws.
            foreach (var item in this.ScaleBarContainer.ToArray())
            {
                // Clearing Delete drops the bar's reference back to this view model before the bar
                // leaves the collection.
                item.Delete = null;
                this.ScaleBarContainer.Remove(item);
            }
        }
        /// <summary>
        /// スケールバーを削除する
        /// </summary>
        /// <param name="vm"></param>
        public void DeleteScaleBar(ScaleBarControlViewModel vm)
        {
            vm.Delete = null;
            this.ScaleBarContainer.Remove(vm);
        }
        #endregion
        /// <summary>
        /// コントラストを反映して画像を更新
        /// </summary>
        public void UpdateImageByContrastChange(bool zChange=false)
        {
            // A raw image needs both sources loaded. UpdateOriginalImage sets them to the same
            // object, so BeforeImage below reuses the processed bitmap.
            if (this.IsOriginalImage) /*元画像表示*/
            {
                if (this.ProcessedImageSource == null || this.BeforeImageSource == null)
                {
                    return;
                }
                this.OriginalImageCaseInUpdateImage(zChange);
            }
                // 前、後の画像。
            else
            {
                // A preview needs both cached grey stacks. Without them the call returns and the
                // existing bitmaps are left as they are.
                if (this.outputImageIE == null || this.inputImageIE == null)
                {
                    return;
                }

                // The displayed sources are swapped to the slice for the current zIndex. The
                // stacks still own these images.
                this.ProcessedImageSource = this.outputImageIE.Single(x => x.Key == this.zIndex).Value;
                this.BeforeImageSource = this.inputImageIE.Single(x => x.Key == this.zIndex).Value;
                // Only a master pushes data to the presentation parameters and sets FloatMinMax.
                // Other viewers render with the FloatMinMax already held in SharingScalingInfo.
                if (this.IsMaster)
                {
                    this.ChannelImagePresentationParams.First().SetImageData(this.ProcessedImageSource);
                    // コントラストの自動調整化トリガがOnなら、なんたらParamにProcessedImageを渡した上で、Contrast調整を行いUI反映。
                    // オートの時はZ切り替えするたびにやる。
                    if (zChange == false)
                    {
                        if (this.ChannelImagePresentationParams.First().Source.ViewSetting.IsAuto)
                        {
                            {
                                // Auto contrast uses every slice in the output stack, not just the
                                // one shown. Width, height and stride come from the first slice,
                                // so all slices must share that layout.
                                int width = this.outputImageIE.Values.First().Width;
                                int height = this.outputImageIE.Values.First().Height;
                                int stride = this.outputImageIE.Values.First().Stride;
                                IntPtr[] images = new IntPtr[this.outputImageIE.Count];
                                int i = 0;
                                foreach (var item in this.outputImageIE.Values)
                                {
                                    images[i] = item.ImageData;
                                    i++;
                                }

                                // The first two returned values are applied as the new contrast
                                // bounds on the first presentation parameter set.
                                float[] contrastValue = AdjustmentOfContrast.GetContrastValueF32(images, width, height, stride, System.Windows.Media.Colors.Gray, 0);

                                this.ChannelImagePresentationParams.First().UpdateContrast(new double[] { contrastValue[0], contrastValue[1] });
                            }
                        }
                        // Manual and auto contrast both end here. Whatever bounds the presentation
                        // parameters now hold are stored as float limits for GetImageBitmap.
                        var min = (float)(this.ChannelImagePresentationParams.First().ContrastMin);
                        var max = (float)(this.ChannelImagePresentationParams.First().ContrastMax);
                        SharingScalingInfo.FloatMinMax = new Tuple<float, float>(min, max);
                    }
                }
            }
            
            // コントラスト反映して出力
            this.ProcessedImage = this.GetImageBitmap(this.ProcessedImageSource, this.ProcessedImage);
            // The processed bitmap is reused when its size and format still match. The before view
            // shares it when both sources are the same object or this viewer is not the master,
            // and is rendered separately otherwise.
            this.BeforeImage = (this.ProcessedImageSource == this.BeforeImageSource) || (this.IsMaster == false) ? this.ProcessedImage : this.GetImageBitmap(this.BeforeImageSource, this.BeforeImage);
        }

        private unsafe void OriginalImageCaseInUpdateImage(bool zChange)
        {
            // Limits are recomputed for a master outside a pure z change, or by any viewer that
            // finds OriginalMinMax unset. Otherwise the stored limits are used as they are.
            if ((this.IsMaster && zChange == false) || (SharingScalingInfo.OriginalMinMax == null))
            {
                // 元画像表示のコントラスト
                if (this.ChannelImagePresentationParams.First().Source.ViewSetting.IsAuto)
                {
                    int minZ = this.ZIndexMin;
                    int maxZ = this.ZIndexMax;
                    int stepZ = this.ZIndexStep;

                    List<IntPtr> inputList = new List<IntPtr>();
                    List<Dictionary<int, PFAnalysis.Model.ImageData>> imageDicL = new List<Dictionary<int, PFAnalysis.Model.ImageData>>();

                    HashSet<int> zIndexSet = new HashSet<int>();

                    // Up to three slices are sampled: the middle, and one above and one below it
                    // by a quarter of the span, clamped to the range. With minZ 1 and maxZ 9 this
                    // gives middle 5, margin 2 and slices 7 and 3. With minZ equal to maxZ, all
                    // three collapse to one slice in the set.
                    int middleZ=(int)Math.Ceiling((float)(maxZ - minZ) / 2.0) + minZ;
                    double frontMargin=(maxZ - minZ) * 0.25;

                    int frontCorrectZ=(int)Math.Ceiling(middleZ +frontMargin);
                    int lastCorrectZ=(int)Math.Floor(middleZ- frontMargin);


                    zIndexSet.Add(middleZ);
                    zIndexSet.Add(frontCorrectZ < maxZ ? frontCorrectZ : maxZ);
                    zIndexSet.Add(lastCorrectZ > minZ ? lastCorrectZ : minZ);

                    // 画像集め
                    var channels = (AppProvider.Current.WindowItem.EditProtocol.Source.ChannelSetting.Clone() as ChannelSetting);
                    // As in UpdateOriginalImage, a cloned and emptied channel setting limits each
                    // request to the selected virtual channel.
                    channels.Clear();
                    channels.Add(this.selectedChannel.VirtualCh);

                    foreach (var z in zIndexSet)
                    {
                        // 同じチャンネルを選択したので0/1で選択した画像すべてになる
                        var dic = AppProvider.Current.WindowItem.ViewMeasurement.GetImageDic(this.SelectWell.Well.Column, this.SelectWell.Well.Row, this.FIndex, this.TIndex, z, channels, null, false);

                        // Only a non-empty result with a non-null first entry contributes a pixel
                        // pointer. The dictionary itself is kept for the disposal loop below
                        // either way.
                        if (dic != null && dic.Count > 0)
                        {
                            if (dic.First().Value != null)
                            {
                                // A pointer to the slice's pixel buffer is collected. The images
                                // themselves are only disposed after the contrast calculation, so
                                // these pointers stay valid while it runs.
                                inputList.Add((IntPtr)dic.First().Value.Data.ImageData.ToPointer());
                            }
                        }

                        imageDicL.Add(dic);
                    }

                    var inputArray = inputList.ToArray();

                    // 画像情報取得
                    int width = this.ProcessedImageSource.Width;
                    // The layout of the shown image is used for every sampled slice, which assumes
                    // all slices share its width, height and stride.
                    int height = this.ProcessedImageSource.Height;
                    int stride = this.ProcessedImageSource.Stride;
                    // Fluorescence and luminescence channels use the fluorescence contrast mode.
                    // All other optical methods use Mode.Skip.
                    var mode = this.SelectedChannel.MetaCh.OpticalMethod == OpticalMethodType.EpiFluorescence || this.SelectedChannel.MetaCh.OpticalMethod == OpticalMethodType.ConfocalFluorescence
                        ? AdjustmentOfContrast.Mode.Otsu : AdjustmentOfContrast.Mode.Skip;
                    // The first two returned values are applied as the new contrast bounds, in the
                    // same way as in the float path.
                    var contrastValue = AdjustmentOfContrast.GetContrastValueU16(inputArray, width, height, stride, System.Windows.Media.Colors.Gray, 1, mode);
                    this.ChannelImagePresentationParams.First().UpdateContrast(new double[] { contrastValue[0], contrastValue[1] });

                    // 使用後のIntPtrを解放
                    foreach (var imageDic in imageDicL)
                    {
                        // Every fetched slice releases both its Info and Data parts here, since
                        // none of them is kept for display.
                        foreach (var img in imageDic.Values)
                        {
                            if (img != null)
                            {
                                if (img.Info != null) { img.Info.Dispose(); }
                                if (img.Data != null) { img.Data.Dispose(); }
                            }
                        }
                    }
                }

                
                // １Channel目のImagePresentationから値を取得して格納する
                var min = (int)(this.ChannelImagePresentationParams.First().ContrastMin);
                // The bounds are truncated to int and stored as the U16 limits that
                // GetOutputOriginalImageBitmap stretches between, whether they came from auto
                // contrast or from manual settings.
                var max = (int)(this.ChannelImagePresentationParams.First().ContrastMax);
                SharingScalingInfo.OriginalMinMax = new Tuple<int, int>(min, max);

            }
        }
        #endregion
    }
}
