/*
 * Shows an image that can be zoomed and scrolled, with a region layer and named canvas overlays,
 * and turns mouse input on it into events in image or canvas coordinates. Each dependency
 * property's static change callback forwards to an instance handler that raises PropertyChanged,
 * so the bindings under mainPanel stay current, including the derived ScalingImageWidth and
 * ScalingImageHeight; mainPanel's DataContext is the control itself. Wheel input gets the next
 * ImageScale from the ViewerBaseViewModel in DataContext and then moves the scroll offsets so the
 * point under the cursor stays in place. Left-button press, move and release share the downPoint_*
 * fields, which drive panning, rectangle dragging and polygon clicking. Overlays are tracked by
 * name in canvasElementDic, so they can be replaced, moved, hit-tested and cleared later, and
 * Dispose releases the control's state, posting the work to the UI dispatcher when it is called
 * from a background thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// イメージビューアーコントロール（リジョン表示含む）
    /// </summary>
    public partial class ImageViewControlWithRegion : UserControl, INotifyPropertyChanged, IScrollbarSize, IDisposable
    {
        #region 依存関係プロパティ
        /// <summary>
        /// Bitmap shown by the viewer; null means no image, and sizes then fall back to
        /// DefaultImageWidth and DefaultImageHeight. Every property here is registered as two-way
        /// by default, so a binding that gives no Mode writes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty
            = DependencyProperty.Register(nameof(ImageSource), typeof(BitmapSource), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageSourceChanged));


        /// <summary>
        /// Size used while ImageSource is null, read by ScalingImageWidth, UserControl_Loaded and
        /// the wheel zoom; the default is 500 in both directions.
        /// </summary>
        public static readonly DependencyProperty DefaultImageWidthProperty
            = DependencyProperty.Register(nameof(DefaultImageWidth), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(500d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDefaultImageWidthChanged));


        public static readonly DependencyProperty DefaultImageHeightProperty
            = DependencyProperty.Register(nameof(DefaultImageHeight), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(500d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDefaultImageHeightChanged));


        /// <summary>
        /// Current zoom factor, default 0.5. The wheel handler replaces it with the value from the
        /// view model. The scroll handlers multiply or divide by it to convert between
        /// scroll-viewer pixels and image coordinates, so a zero scale would make those divisions
        /// give infinities.
        /// </summary>
        public static readonly DependencyProperty ImageScaleProperty
            = DependencyProperty.Register(nameof(ImageScale), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleChanged));


        /// <summary>
        /// Lower zoom bound, default 0.1. Image_MouseWheel overwrites it with 0.01 or 0.1 depending
        /// on the image's larger side, so a bound value is replaced on the first wheel turn.
        /// </summary>
        public static readonly DependencyProperty ImageScaleMinProperty
            = DependencyProperty.Register(nameof(ImageScaleMin), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0.1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleMinChanged));


        /// <summary>
        /// The upper bound (default 10) and the step (default 0.05) are stored and announced for
        /// binding; the wheel handler takes its new scale from the view model instead of reading
        /// these.
        /// </summary>
        public static readonly DependencyProperty ImageScaleMaxProperty
            = DependencyProperty.Register(nameof(ImageScaleMax), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleMaxChanged));


        public static readonly DependencyProperty ImageScaleStepProperty
            = DependencyProperty.Register(nameof(ImageScaleStep), typeof(double), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0.05, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleStepChanged));


        /// <summary>
        /// When true, a left-button drag draws a temporary rectangle and reports it through
        /// ImageArea_DragDrop instead of panning the view.
        /// </summary>
        public static readonly DependencyProperty IsRectangleModeProperty
            = DependencyProperty.Register(nameof(IsRectangleMode), typeof(bool), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsRectangleModeChanged));


        /// <summary>
        /// When true, each left click adds a vertex marker, and a click near the first marker
        /// closes the polygon. It is checked separately from IsRectangleMode, so both behaviours
        /// run if both flags are set.
        /// </summary>
        public static readonly DependencyProperty IsPolygonModeProperty
            = DependencyProperty.Register(nameof(IsPolygonMode), typeof(bool), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPolygonModeChanged));


        public static readonly DependencyProperty ScrollBarVisibilityProperty
            = DependencyProperty.Register(nameof(ScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScrollBarVisibilityChanged));


        /// <summary>
        /// The overlay collections here and in the next three properties are only stored and
        /// announced through PropertyChanged; the code behind never reads their items.
        /// </summary>
        public static readonly DependencyProperty TextBlockContainerProperty
            = DependencyProperty.Register(nameof(TextBlockContainer), typeof(ObservableCollection<ViewerTextBoxViewModel>),
                typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextBlockContainerChanged));



        public static readonly DependencyProperty ZTextContainerProperty
            = DependencyProperty.Register(nameof(ZTextContainer), typeof(ObservableCollection<ViewerTextBoxViewModel>),
                typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZTextContainerChanged));



        public static readonly DependencyProperty TimeStampContainerProperty
            = DependencyProperty.Register(nameof(TimeStampContainer), typeof(ObservableCollection<TimeStampControlViewModel>),
                typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeStampContainerChanged));



        public static readonly DependencyProperty ScaleBarContainerProperty
            = DependencyProperty.Register(nameof(ScaleBarContainer), typeof(ObservableCollection<ScaleBarControlViewModel>),
                typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScaleBarContainerChanged));


        /// <summary>
        /// Region set passed on for display; clicks on a region come back through
        /// regionViewControl_Mouse_LeftClick and leave as Select_Region.
        /// </summary>
        public static readonly DependencyProperty RegionsProperty
            = DependencyProperty.Register(nameof(Regions), typeof(RegionsViewModel), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionsChanged));


        public static readonly DependencyProperty RegionWidthProperty
            = DependencyProperty.Register(nameof(RegionWidth), typeof(int), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionWidthChanged));


        public static readonly DependencyProperty RegionHeightProperty
            = DependencyProperty.Register(nameof(RegionHeight), typeof(int), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionHeightChanged));


        public static readonly DependencyProperty RegionScaleWidthProperty
            = DependencyProperty.Register(nameof(RegionScaleWidth), typeof(int), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionScaleWidthChanged));


        public static readonly DependencyProperty RegionScaleHeightProperty
            = DependencyProperty.Register(nameof(RegionScaleHeight), typeof(int), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionScaleHeightChanged));


        public static readonly DependencyProperty ShowObjectIDProperty
            = DependencyProperty.Register(nameof(ShowObjectID), typeof(bool), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShowObjectIDChanged));


        public static readonly DependencyProperty ShowHighlightObjectIDProperty
            = DependencyProperty.Register(nameof(ShowHighlightObjectID), typeof(bool), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShowHighlightObjectIDChanged));


        /// <summary>
        /// Maximum number of regions to show, default 300; it is stored and announced here.
        /// </summary>
        public static readonly DependencyProperty MaxShowCountProperty
            = DependencyProperty.Register(nameof(MaxShowCount), typeof(int), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(300, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaxShowCountChanged));


        public static readonly DependencyProperty RegionBackgroundColorProperty
            = DependencyProperty.Register(nameof(RegionBackgroundColor), typeof(Color), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnRegionBackgroundColorChanged));


        /// <summary>
        /// When true, a drag with the left button no longer pans the view; ImageArea_MouseMove is
        /// still raised and rectangle dragging still works.
        /// </summary>
        public static readonly DependencyProperty IgnoreImageAreaMouseMoveProperty
            = DependencyProperty.Register(nameof(IgnoreImageAreaMouseMove), typeof(bool), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIgnoreImageAreaMouseMoveChanged));


        /// <summary>
        /// Region of interest that clips the view; Rect.Empty, the default, means no clipping.
        /// </summary>
        public static readonly DependencyProperty ROIProperty
            = DependencyProperty.Register(nameof(ROI), typeof(Rect), typeof(ImageViewControlWithRegion),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnROIChanged));

        #endregion



        #region private フィールド
        /// <summary>
        /// Width of the vertical scroll bar, refreshed on load and on every scroll change; a value
        /// of zero is read as meaning the vertical axis does not scroll.
        /// </summary>
        private double verticalScrollBarSize;

        /// <summary>
        /// Height of the horizontal scroll bar, kept the same way and used to decide whether the
        /// horizontal axis scrolls.
        /// </summary>
        private double horizontalScrollBarSize;

        /// <summary>
        /// Named registry of canvas overlays. Each add and insert method first removes any entry
        /// with the same name, so Dictionary.Add never meets a duplicate key. Only elements
        /// registered here are reached by RemoveCanvasItem, ResetCanvas and the hit test by name.
        /// </summary>
        private Dictionary<string, UIElement> canvasElementDic = new Dictionary<string, UIElement>();

        /// <summary>
        /// Base ZIndex for overlays. The Insert* methods add their offset to it, so an offset of -3
        /// gives ZIndex 2, below items added with the plain Add* methods.
        /// </summary>
        private int defaultZIndexOffset = 5;

        /// <summary>
        /// Registry key of the temporary drag rectangle. A caller's item registered under the same
        /// name is replaced when a rectangle drag starts and removed by ResetPoint.
        /// </summary>
        private readonly string dragRectangle_UIElement_Name = "DragRectangle";

        /// <summary>
        /// Press position relative to imageArea. It is set together with the two fields below in
        /// Image_MouseLeftButtonDown and cleared together with them by ResetPoint, so a non-null
        /// downPoint_Scroll means this one is set as well.
        /// </summary>
        private Point? downPoint_Image;

        /// <summary>
        /// Press position relative to the scroll viewer; the pan distance is measured from it.
        /// </summary>
        private Point? downPoint_Scroll;

        /// <summary>
        /// Scroll offsets at the moment of the press, held as a Point of horizontal and vertical
        /// offset, so panning is computed from the start of the drag and not summed over each move.
        /// </summary>
        private Point? downPoint_Scroll_Offset;
        #endregion

        /// <summary>
        /// 多角形マーキングでクリックされた点
        /// </summary>
        public List<Point> beforepoints = new List<Point>();

        #region 公開プロパティ
        /// <summary>
        /// スクロールバーの垂直方向の幅
        /// </summary>
        public double VerticalScrollbarWidth
        {
            // Returns the cached size, which is only as current as the last load or scroll event.
            get { return this.verticalScrollBarSize; }
            set { this.verticalScrollBarSize = value; }
        }

        /// <summary>
        /// スクロールバーの水平方向の高さ
        /// </summary>
        public double HorizontalScrollbarHeight
        {
            get { return this.horizontalScrollBarSize; }
            set { this.horizontalScrollBarSize = value; }
        }

        /// <summary>
        /// CLR wrapper over the dependency property; bindings and styles go through the registered
        /// property, not through this setter.
        /// </summary>
        public BitmapSource ImageSource
        {
            get { return (BitmapSource)this.GetValue(ImageSourceProperty); }
            set { this.SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// WPF calls this static callback when the effective value changes, and it forwards to the
        /// instance handler of the same name; every property below follows the same two steps.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnImageSourceChanged(args);
        }

        private void OnImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            // Writes the new value back to the same property. WPF calls the change callback only
            // when the value differs, so this write does not trigger the handler again.
            ImageSource = args.NewValue as BitmapSource;
            // Direct invocation works because PropertyChanged starts as an empty delegate. The
            // derived sizes are announced as well, since they are plain CLR properties with no
            // change notification of their own.
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ImageSource)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageWidth)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageHeight)));
        }

        /// <summary>
        /// デフォルトの画像幅
        /// </summary>
        public double DefaultImageWidth
        {
            get { return (double)this.GetValue(DefaultImageWidthProperty); }
            set { this.SetValue(DefaultImageWidthProperty, value); }
        }

        private static void OnDefaultImageWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnDefaultImageWidthChanged(args);
        }

        private void OnDefaultImageWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            DefaultImageWidth = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DefaultImageWidth)));
            // ScalingImageWidth reads DefaultImageWidth while no image is set, so its listeners
            // are refreshed too.
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageWidth)));
        }

        /// <summary>
        /// デフォルトの画像高さ
        /// </summary>
        public double DefaultImageHeight
        {
            get { return (double)this.GetValue(DefaultImageHeightProperty); }
            set { this.SetValue(DefaultImageHeightProperty, value); }
        }

        private static void OnDefaultImageHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnDefaultImageHeightChanged(args);
        }

        private void OnDefaultImageHeightChanged(DependencyPropertyChangedEventArgs args)
        {
            DefaultImageHeight = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DefaultImageHeight)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageHeight)));
        }

        /// <summary>
        /// 画像の拡大率
        /// </summary>
        public double ImageScale
        {
            get { return (double)this.GetValue(ImageScaleProperty); }
            set { this.SetValue(ImageScaleProperty, value); }
        }

        private static void OnImageScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnImageScaleChanged(args);
        }

        private void OnImageScaleChanged(DependencyPropertyChangedEventArgs args)
        {
            // Listeners of the two derived sizes are notified on every zoom change as well as on
            // image and default-size changes.
            ImageScale = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ImageScale)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageWidth)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScalingImageHeight)));
        }

        /// <summary>
        /// 画像の幅（画像未設定時はデフォルトの幅）
        /// </summary>
        public double ScalingImageWidth
        {
            // Returns the image's own width, not multiplied by ImageScale. BitmapSource.Width is
            // in device-independent units, so it differs from PixelWidth when the image is not 96
            // DPI; for example, 1920 pixels at 192 DPI gives 960.
            get
            {
                if (ImageSource == null)
                {
                    return DefaultImageWidth;
                }
                else {
                    return ImageSource.Width; 
                }
            }
        }

        /// <summary>
        /// 画像の高さ（画像未設定時はデフォルトの高さ）
        /// </summary>
        public double ScalingImageHeight
        {
            // Height counterpart of ScalingImageWidth, with the same fallback and the same DPI
            // rule.
            get
            {
                if (ImageSource == null)
                {
                    return DefaultImageHeight;
                }
                else
                    return ImageSource.Height;
            }
        }

        /// <summary>
        /// 画像の最小拡大率
        /// </summary>
        public double ImageScaleMin
        {
            get { return (double)this.GetValue(ImageScaleMinProperty); }
            set { this.SetValue(ImageScaleMinProperty, value); }
        }

        private static void OnImageScaleMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnImageScaleMinChanged(args);
        }

        private void OnImageScaleMinChanged(DependencyPropertyChangedEventArgs args)
        {
            ImageScaleMin = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ImageScaleMin)));
        }

        /// <summary>
        /// 画像の最大拡大率
        /// </summary>
        public double ImageScaleMax
        {
            get { return (double)this.GetValue(ImageScaleMaxProperty); }
            set { this.SetValue(ImageScaleMaxProperty, value); }
        }

        private static void OnImageScaleMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnImageScaleMaxChanged(args);
        }

        private void OnImageScaleMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            ImageScaleMax = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ImageScaleMax)));
        }

        /// <summary>
        /// 画像の拡大率の遷移率
        /// </summary>
        public double ImageScaleStep
        {
            get { return (double)this.GetValue(ImageScaleStepProperty); }
            set { this.SetValue(ImageScaleStepProperty, value); }
        }

        private static void OnImageScaleStepChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnImageScaleStepChanged(args);
        }

        private void OnImageScaleStepChanged(DependencyPropertyChangedEventArgs args)
        {
            ImageScaleStep = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ImageScaleStep)));
        }

        /// <summary>
        /// 四角形マーキングを行うか
        /// </summary>
        public bool IsRectangleMode
        {
            get { return (bool)this.GetValue(IsRectangleModeProperty); }
            set { this.SetValue(IsRectangleModeProperty, value); }
        }

        private static void OnIsRectangleModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnIsRectangleModeChanged(args);
        }

        /// <summary>
        /// Unlike most handlers here, this one does not write the value back; it only announces the
        /// change.
        /// </summary>
        private void OnIsRectangleModeChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsRectangleMode)));
        }

        /// <summary>
        /// 多角形マーキングを行うか
        /// </summary>
        public bool IsPolygonMode
        {
            get { return (bool)this.GetValue(IsPolygonModeProperty); }
            set { this.SetValue(IsPolygonModeProperty, value); }
        }

        private static void OnIsPolygonModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnIsPolygonModeChanged(args);
        }

        private void OnIsPolygonModeChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsPolygonMode)));
        }

        /// <summary>
        /// スクロールバーの表示モード
        /// </summary>
        public ScrollBarVisibility ScrollBarVisibility
        {
            get { return (ScrollBarVisibility)this.GetValue(ScrollBarVisibilityProperty); }
            set { this.SetValue(ScrollBarVisibilityProperty, value); }
        }

        private static void OnScrollBarVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnScrollBarVisibilityChanged(args);
        }

        private void OnScrollBarVisibilityChanged(DependencyPropertyChangedEventArgs args)
        {
            ScrollBarVisibility = (ScrollBarVisibility)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScrollBarVisibility)));
        }

        /// <summary>
        /// 任意文字列表示機能表示情報
        /// </summary>
        public ObservableCollection<ViewerTextBoxViewModel> TextBlockContainer
        {
            get { return (ObservableCollection<ViewerTextBoxViewModel>)this.GetValue(TextBlockContainerProperty); }
            set { this.SetValue(TextBlockContainerProperty, value); }
        }
        private static void OnTextBlockContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnTextBlockContainerChanged(args);
        }

        private void OnTextBlockContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            TextBlockContainer = (ObservableCollection<ViewerTextBoxViewModel>)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(TextBlockContainer)));
        }

        /// <summary>
        /// Z軸任意文字列表示機能表示情報
        /// </summary>
        public ObservableCollection<ViewerTextBoxViewModel> ZTextContainer
        {
            get { return (ObservableCollection<ViewerTextBoxViewModel>)this.GetValue(ZTextContainerProperty); }
            set { this.SetValue(ZTextContainerProperty, value); }
        }
        private static void OnZTextContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnZTextContainerChanged(args);
        }

        private void OnZTextContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            ZTextContainer = (ObservableCollection<ViewerTextBoxViewModel>)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ZTextContainer)));
        }

        /// <summary>
        /// タイムスタンプ表示機能表示情報
        /// </summary>
        public ObservableCollection<TimeStampControlViewModel> TimeStampContainer
        {
            get { return (ObservableCollection<TimeStampControlViewModel>)this.GetValue(TimeStampContainerProperty); }
            set { this.SetValue(TimeStampContainerProperty, value); }
        }

        private static void OnTimeStampContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnTimeStampContainerChanged(args);
        }

        private void OnTimeStampContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            TimeStampContainer = (ObservableCollection<TimeStampControlViewModel>)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(TimeStampContainer)));
        }

        /// <summary>
        /// スケールバー機能表示情報
        /// </summary>
        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return (ObservableCollection<ScaleBarControlViewModel>)this.GetValue(ScaleBarContainerProperty); }
            set { this.SetValue(ScaleBarContainerProperty, value); }
        }

        private static void OnScaleBarContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnScaleBarContainerChanged(args);
        }

        private void OnScaleBarContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            ScaleBarContainer = (ObservableCollection<ScaleBarControlViewModel>)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ScaleBarContainer)));
        }

        /// <summary>
        /// リジョン集
        /// </summary>
        public RegionsViewModel Regions
        {
            get { return (RegionsViewModel)this.GetValue(RegionsProperty); }
            set { this.SetValue(RegionsProperty, value); }
        }
        private static void OnRegionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionsChanged(args);
        }

        private void OnRegionsChanged(DependencyPropertyChangedEventArgs args)
        {
            Regions = (RegionsViewModel)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(Regions)));
        }

        /// <summary>
        /// リジョンの幅
        /// </summary>
        public int RegionWidth
        {
            get { return (int)this.GetValue(RegionWidthProperty); }
            set { this.SetValue(RegionWidthProperty, value); }
        }
        private static void OnRegionWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionWidthChanged(args);
        }

        private void OnRegionWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            RegionWidth = (int)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RegionWidth)));
        }

        /// <summary>
        /// リジョンの高さ
        /// </summary>
        public int RegionHeight
        {
            get { return (int)this.GetValue(RegionHeightProperty); }
            set { this.SetValue(RegionHeightProperty, value); }
        }
        private static void OnRegionHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionHeightChanged(args);
        }

        private void OnRegionHeightChanged(DependencyPropertyChangedEventArgs args)
        {
            RegionHeight = (int)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RegionHeight)));
        }

        /// <summary>
        /// リジョンのスケール幅
        /// </summary>
        public int RegionScaleWidth
        {
            get { return (int)this.GetValue(RegionScaleWidthProperty); }
            set { this.SetValue(RegionScaleWidthProperty, value); }
        }
        private static void OnRegionScaleWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionScaleWidthChanged(args);
        }

        private void OnRegionScaleWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            RegionScaleWidth = (int)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RegionScaleWidth)));
        }

        /// <summary>
        /// リジョンのスケール高さ
        /// </summary>
        public int RegionScaleHeight
        {
            get { return (int)this.GetValue(RegionScaleHeightProperty); }
            set { this.SetValue(RegionScaleHeightProperty, value); }
        }
        private static void OnRegionScaleHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionScaleHeightChanged(args);
        }

        private void OnRegionScaleHeightChanged(DependencyPropertyChangedEventArgs args)
        {
            RegionScaleHeight = (int)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RegionScaleHeight)));
        }

        /// <summary>
        /// オブジェクトIDを表示するか
        /// </summary>
        public bool ShowObjectID
        {
            get { return (bool)this.GetValue(ShowObjectIDProperty); }
            set { this.SetValue(ShowObjectIDProperty, value); }
        }
        private static void OnShowObjectIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnShowObjectIDChanged(args);
        }

        private void OnShowObjectIDChanged(DependencyPropertyChangedEventArgs args)
        {
            ShowObjectID = (bool)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ShowObjectID)));
        }

        /// <summary>
        /// オブジェクトIDをハイライトして表示するか
        /// </summary>
        public bool ShowHighlightObjectID
        {
            get { return (bool)this.GetValue(ShowHighlightObjectIDProperty); }
            set { this.SetValue(ShowHighlightObjectIDProperty, value); }
        }
        private static void OnShowHighlightObjectIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnShowHighlightObjectIDChanged(args);
        }
        private void OnShowHighlightObjectIDChanged(DependencyPropertyChangedEventArgs args)
        {
            ShowHighlightObjectID = (bool)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ShowHighlightObjectID)));
        }

        /// <summary>
        /// リジョンの最大表示数
        /// </summary>
        public int MaxShowCount
        {
            get { return (int)this.GetValue(MaxShowCountProperty); }
            set { this.SetValue(MaxShowCountProperty, value); }
        }
        private static void OnMaxShowCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnMaxShowCountChanged(args);
        }

        private void OnMaxShowCountChanged(DependencyPropertyChangedEventArgs args)
        {
            MaxShowCount = (int)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(MaxShowCount)));
        }

        /// <summary>
        /// リジョンを塗りつぶす色
        /// </summary>
        public Color RegionBackgroundColor
        {
            get { return (Color)this.GetValue(RegionBackgroundColorProperty); }
            set { this.SetValue(RegionBackgroundColorProperty, value); }
        }
        private static void OnRegionBackgroundColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnRegionBackgroundColorChanged(args);
        }

        private void OnRegionBackgroundColorChanged(DependencyPropertyChangedEventArgs args)
        {
            RegionBackgroundColor = (Color)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RegionBackgroundColor)));
        }

        /// <summary>
        /// 画像エリアのマウス移動イベントを無視することができます
        /// </summary>
        public bool IgnoreImageAreaMouseMove
        {
            get { return (bool)this.GetValue(IgnoreImageAreaMouseMoveProperty); }
            set { this.SetValue(IgnoreImageAreaMouseMoveProperty, value); }
        }
        private static void OnIgnoreImageAreaMouseMoveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnIgnoreImageAreaMouseMove(args);
        }
        private void OnIgnoreImageAreaMouseMove(DependencyPropertyChangedEventArgs args)
        {
            IgnoreImageAreaMouseMove = (bool)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IgnoreImageAreaMouseMove)));
        }

        /// <summary>
        /// ROI限定表示領域
        /// </summary>
        public Rect ROI
        {
            get { return (Rect)this.GetValue(ROIProperty); }
            set { this.SetValue(ROIProperty, value); }
        }
        private static void OnROIChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControlWithRegion).OnROIChanged(args);
        }

        private void OnROIChanged(DependencyPropertyChangedEventArgs args)
        {
            ROI = (Rect)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ROI)));

            // Rect equality treats two empty rects as equal, so this branch runs for the default
            // value and removes any clip.
            if (ROI == Rect.Empty)
            {
                this.imageArea.Clip = null;
                this.regionViewControl.Clip = null;                
            }
            else
            {
                // マスキングの処理
                this.imageArea.Clip = new RectangleGeometry((Rect)args.NewValue);
                // The same rectangle clips the image and the region layer, each in its own local
                // coordinates. For example, an ROI of (100,50,200,150) leaves only that 200 by 150
                // window of both layers visible.
                this.regionViewControl.Clip = new RectangleGeometry((Rect)args.NewValue);
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// 画像エリアで左ボタンが押された時のイベント（画像上の座標）
        /// </summary>
        public event Action<int, int> ImageArea_MouseLeftDown = (x, y) => { };

        /// <summary>
        /// Raised on every mouse move with the cursor position relative to imageArea, truncated to
        /// int. The events here start as empty delegates, so they can be raised without a null
        /// check.
        /// </summary>
        public event Action<int, int> ImageArea_MouseMove = (x, y) => { };

        /// <summary>
        /// Raised on release in rectangle mode with the rectangle from CheackCoordinate: the
        /// top-left corner first, then a width and height of at least 1.
        /// </summary>
        public event Action<int, int, int, int> ImageArea_DragDrop = (x, y, width, height) => { };

        /// <summary>
        /// Raised when a polygon closes, with the clicked vertices in canvas coordinates, truncated
        /// to int and in click order.
        /// </summary>
        public event Action<List<Tuple<int, int>>> ImageArea_DrawPolygon = (points) => { };

        /// <summary>
        /// リジョン選択
        ///  _ Object _, RegionViewModel
        /// </summary>
        public event Action<object, RegionViewModel> Select_Region = (sender, region) => { };

        /// <summary>
        /// ビューのスクロール行った時のイベント
        /// </summary>
        public event Action<Rect?, Rect?> ScrollChanged = (scrollViewer, imageArea) => { };

        /// <summary>
        /// Raised after a wheel zoom with the clamped horizontal and vertical offsets that were
        /// requested from the scroll viewer.
        /// </summary>
        public event Action<double, double> ScrollChangedFromScaleChanged = (holizontalOffset, verticalOffset) => { };

        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender,arg) => { };
        #endregion

        /// <summary>
        /// Builds the XAML tree, then makes the control the data source of mainPanel so its
        /// bindings read this control's properties. The control's own DataContext keeps the
        /// inherited view model, which the load and wheel handlers cast to ViewerBaseViewModel.
        /// </summary>
        public ImageViewControlWithRegion()
        {
            this.InitializeComponent();
            this.mainPanel.DataContext = this;
        }

        /// <summary>
        /// Runs Dispose if no earlier Dispose has completed; once the cleanup action has run,
        /// GC.SuppressFinalize keeps this from running again.
        /// </summary>
        ~ImageViewControlWithRegion()
        {
            Dispose();
        }

        #region メソッド
        /// <summary>
        /// Reads the scroll-bar sizes from the ScrollViewer template parts, which exist only once
        /// the template is applied, which is why this waits for Loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollBar barV = (ScrollBar)this.scrollViewer.Template.FindName("PART_VerticalScrollBar", this.scrollViewer);
            if (barV != null)
            {
                // This is the declared Width, not ActualWidth; scrollViewer_ScrollChanged later
                // replaces it with the rendered size.
                this.verticalScrollBarSize = barV.Width;
            }

            ScrollBar barH = (ScrollBar)this.scrollViewer.Template.FindName("PART_HorizontalScrollBar", this.scrollViewer);
            if (barH != null)
            {
                this.horizontalScrollBarSize = barH.Height;
            }
            
            double width, height;

            if (ImageSource == null)
            {
                width = DefaultImageWidth;
                height = DefaultImageHeight;
            }
            else
            {
                width = ImageSource.Width;
                height = ImageSource.Height;
            }

            // Any other kind of DataContext is left alone. The size is truncated, so an image of
            // 1023.7 by 768 units is reported as 1023 by 768.
            if (this.DataContext is ViewerBaseViewModel)
            {
                (this.DataContext as ViewerBaseViewModel).ImageWidth = (int)width;
                (this.DataContext as ViewerBaseViewModel).ImageHeight = (int)height;
            }
        }

        /// <summary>
        /// 画像をホイールで拡大・縮小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooms around the cursor: after the scale changes, the image point under the mouse
            // keeps its position in the viewport, as far as the scroll limits allow.
            double preImgWidth;
            double preImgHeight;

            // 原始イメージのサイズを取得する
            if (ImageSource == null)
            {
                preImgWidth = DefaultImageWidth;
                preImgHeight = DefaultImageHeight;
            }
            else
            {
                preImgWidth = ImageSource.Width;
                preImgHeight = ImageSource.Height;
            }

            // マウスの座標（画像上）
            Point imagepos = e.MouseDevice.GetPosition(this.imageArea);

            // マウスの座標（スクロールビューアー上）
            Point scrollpos = e.MouseDevice.GetPosition(this.scrollViewer);

            #region 自動拡大率調整機能 (最大最小値の変更）	
            {
                //---------------------------------------------------------------
                //画像の縦横の大きい方で最小拡大率を切り替える
                //---------------------------------------------------------------
                if (((preImgWidth > preImgHeight) ? preImgWidth : preImgHeight) > 5000)
                {
                    // Images whose larger side exceeds 5000 units may zoom out to 1%; 6000 by 4000
                    // gives 0.01, while 4000 by 3000 gives 0.1. Setting the property also writes
                    // back to a bound source.
                    ImageScaleMin = 0.01;
                }
                else
                {
                    ImageScaleMin = 0.1; //通常
                }
                #endregion
            }
            // The inherited DataContext is expected to be a ViewerBaseViewModel; it holds the zoom
            // steps and picks the next scale.
            var regionVm = DataContext as ViewerBaseViewModel;
            var beforeScale = ImageScale;

            // One wheel notch reports a Delta of 120, so this passes +1 or -1 per notch. Integer
            // division turns a partial delta such as 60 into 0, and 240 into 2.
            regionVm.SetScaleKey(e.Delta / 120);

            // The new scale is read back from the view model rather than computed here.
            ImageScale = regionVm.GetScaleValue();

            // Offsets are moved only when the scale actually changed, so a wheel turn that leaves
            // the scale unchanged does not move the view.
            if (beforeScale != ImageScale)
            {
                double width = preImgWidth * ImageScale;
                double height = preImgHeight * ImageScale;
                // The cursor position taken before the change is multiplied by the new scale to
                // find where that image point lies in the zoomed content.
                var pos1 = imagepos.X * ImageScale;
                var pos2 = imagepos.Y * ImageScale;
                // The offset that puts that content point back under the cursor. For example, with
                // the cursor at image x 200 and viewport x 150 and a new scale of 2, pos1 is 400
                // and dx is 250, so the point is again 150 from the left edge.
                var dx = pos1 - scrollpos.X;
                // The largest offset used is one unit less than the zoomed width minus the
                // viewport; a width of 1000 at scale 2 with an 800-wide viewport gives 1199.
                var xbarpos = width - 1 - scrollViewer.ViewportWidth;
                // dx is clamped to the range 0 to xbarpos; the vertical offset below is clamped
                // the same way.
                if (dx < 0)
                {
                    dx = 0;
                }
                else if (dx > xbarpos)
                {
                    dx = xbarpos;
                }

                var dy = pos2 - scrollpos.Y;
                var ybarpos = height - 1 - scrollViewer.ViewportHeight;
                if (dy < 0)
                {
                    dy = 0;
                }
                else if (dy > ybarpos)
                {
                    dy = ybarpos;
                }

                this.scrollViewer.ScrollToHorizontalOffset(dx);
                this.scrollViewer.ScrollToVerticalOffset(dy);

                #region スクロールバーの移動をMiniMap側に反映させる （フォーム画面の中のスクロールの移動をMiniMapの範囲の移動に連動させる）
                // Passes the same clamped offsets, in zoomed pixels, to listeners so they can
                // follow the view.
                ScrollChangedFromScaleChanged(dx, dy);
                #endregion スクロールの移動をMiniMapの範囲の移動に連動

            }
            //---------------------------------------------------------
            // ScrollViewer内でイベントを処理したことを通知する
            //---------------------------------------------------------
            e.Handled = true;
        }

        /// <summary>
        /// 画像にマウスオーバーした時の処理。画像座標引数マウスの現在座標
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // Reports the cursor position, then either pans or resizes the drag rectangle,
            // depending on the mode and on whether a press was recorded.
            Point point = e.MouseDevice.GetPosition(this.imageArea);
            var x = (int)point.X;
            var y = (int)point.Y;

            // Casting truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            ImageArea_MouseMove(x, y);

            // マウスの左ボタンが押下されていない場合はドラッグ処理を行わない
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // Handles a release that happened outside the control: with the button up, the
                // drag state is dropped and the drag rectangle removed, so neither branch below
                // runs.
                ResetPoint();
            }

            // Panning: the view follows the mouse while the button stays down, unless
            // IgnoreImageAreaMouseMove is set.
            if (!IsRectangleMode && downPoint_Scroll != null && downPoint_Scroll_Offset != null && !IgnoreImageAreaMouseMove)
            {
                // 押下時のスクロールバー上の座標
                Point downPoint_scroll = this.downPoint_Scroll.Value;

                // 押下時のスクロールバーの位置
                Point downPoint_scroll_offset = this.downPoint_Scroll_Offset.Value;

                // 現在のスクロールバー上の座標
                Point movePoint_scroll = e.MouseDevice.GetPosition(this.scrollViewer);

                // スクロールの移動
                MoveScrollViewer(downPoint_scroll_offset, downPoint_scroll, movePoint_scroll);
            }
            else if (IsRectangleMode && downPoint_Scroll != null)
            {
                // In rectangle mode the temporary rectangle stretches from the press point to the
                // cursor, with the corners sorted so a drag up or to the left still gives a
                // positive size.
                int rectStartX, rectStartY, width, height;

                CheackCoordinate(this.downPoint_Image.Value, point, out rectStartX, out rectStartY, out width, out height);

                // If a caller removed the name, nothing is drawn here, but the rectangle is still
                // reported on release.
                if (IsRectangleMode && canvasElementDic.ContainsKey(dragRectangle_UIElement_Name))
                {
                    Rectangle rec = (Rectangle)canvasElementDic[dragRectangle_UIElement_Name];
                    rec.Width = width;
                    rec.Height = height;
                    Canvas.SetLeft(rec, rectStartX);
                    Canvas.SetTop(rec, rectStartY);
                }
            }
        }

        /// <summary>
        /// 画面のlocationの変更(外部から使用する)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void ChangeViewLocation(double? x, double? y)
        {
            // A null coordinate leaves that axis as it is; the values are scroll offsets in zoomed
            // pixels, not image coordinates.
            if (x.HasValue)
            {
                this.scrollViewer.ScrollToHorizontalOffset(x.Value);
            }

            if (y.HasValue)
            {
                this.scrollViewer.ScrollToVerticalOffset(y.Value);
            }
        }

        /// <summary>
        /// 画面のlocationをオフセットする(外部から使用する)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddViewLocationOffset(double? x, double? y)
        {
            // Relative to the current offsets; from an offset of 100, x = -30 scrolls to 70.
            if (x.HasValue)
            {
                this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset + x.Value);
            }

            if (y.HasValue)
            {
                this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset + y.Value);
            }
        }

        /// <summary>
        /// Reports the visible area twice: as a rectangle in scroll-viewer pixels and as the
        /// matching rectangle in image coordinates. Without an image both are null and nothing else
        /// is computed.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.ImageSource == null)
            {
                ScrollChanged(null, null);
                return;
            }

            // The rendered sizes are read again on each change because Auto visibility can show or
            // hide a bar as the zoom changes.
            ScrollBar barV = (ScrollBar)this.scrollViewer.Template.FindName("PART_VerticalScrollBar", this.scrollViewer);
            this.verticalScrollBarSize = barV.ActualWidth;
            ScrollBar barH = (ScrollBar)this.scrollViewer.Template.FindName("PART_HorizontalScrollBar", this.scrollViewer);
            this.horizontalScrollBarSize = barH.ActualHeight;

            double x = 0;
            double y = 0;
            double width = this.ImageSource.Width;
            double height = this.ImageSource.Height;

            // A scroll bar of zero size means that axis does not scroll, so the whole image is
            // visible on it and the defaults of offset 0 and full image size are kept.
            if (this.horizontalScrollBarSize > 0)
            {
                // For example, an offset of 300 and a viewport of 800 at scale 2 give an image x
                // of 150 and a width of 400.
                x = this.scrollViewer.HorizontalOffset / this.ImageScale;
                width = this.scrollViewer.ViewportWidth / this.ImageScale;
            }
            if (this.verticalScrollBarSize > 0)
            {
                y = this.scrollViewer.VerticalOffset / this.ImageScale;
                height = this.scrollViewer.ViewportHeight / this.ImageScale;
            }

            // This local takes the field's name; the field itself is reached only through this. in
            // the lines above.
            Rect scrollViewer = new Rect(this.scrollViewer.HorizontalOffset, this.scrollViewer.VerticalOffset, this.scrollViewer.ViewportWidth, this.scrollViewer.ViewportHeight);
            Rect imageArea = new Rect(x, y, width, height);
            ScrollChanged(scrollViewer, imageArea);
        }

        /// <summary>
        /// 指定矩形枠を画面中央に移動する
        /// </summary>
        /// <param name="rect"></param>
        public void ScrollChangeToMoveRegion(Rect rect)
        {
            // An empty rectangle gives no centre to scroll to.
            if (rect.IsEmpty)
            {
                return;
            }

            ScrollBar barV = (ScrollBar)this.scrollViewer.Template.FindName("PART_VerticalScrollBar", this.scrollViewer);
            ScrollBar barH = (ScrollBar)this.scrollViewer.Template.FindName("PART_HorizontalScrollBar", this.scrollViewer);

            // Both template parts are needed; before the template is applied they are null and the
            // call returns without scrolling.
            if (barV == null || barH == null)
            {
                return;
            }

            this.verticalScrollBarSize = barV.ActualWidth;
            this.horizontalScrollBarSize = barH.ActualHeight;

            // Centre of the target rectangle in image coordinates.
            double x = rect.Left + rect.Width / 2;
            double y = rect.Top + rect.Height / 2;

            if (this.horizontalScrollBarSize > 0)
            {
                // Converts to the scroll extent by ratio, then subtracts half the viewport so the
                // centre lands in the middle. Rect (100,100,50,50) has centre x 125; with image
                // width 1000, extent 2000 and viewport 400, x becomes 250 and the offset 50.
                x = (x / this.ScalingImageWidth) * this.scrollViewer.ExtentWidth;
                double offsetX = x - (this.scrollViewer.ViewportWidth / 2);
                this.scrollViewer.ScrollToHorizontalOffset(offsetX);
            }
            // An axis whose scroll bar has zero size is not moved.
            if (this.verticalScrollBarSize > 0)
            {
                y = (y / this.ScalingImageHeight) * this.scrollViewer.ExtentHeight;
                double offsetY = y - (this.scrollViewer.ViewportHeight / 2);
                this.scrollViewer.ScrollToVerticalOffset(offsetY);
            }

        }

        /// <summary>
        /// 左クリック押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // These three press positions start a drag; ResetPoint clears them on release, or when
            // a move arrives with the button up.
            this.downPoint_Image = e.MouseDevice.GetPosition(this.imageArea);
            this.downPoint_Scroll = e.MouseDevice.GetPosition(this.scrollViewer);
            this.downPoint_Scroll_Offset = new Point(this.scrollViewer.HorizontalOffset, this.scrollViewer.VerticalOffset);

            //左クリックが押された位置（座標）
            ImageArea_MouseLeftDown((int)this.downPoint_Image.Value.X, (int)this.downPoint_Image.Value.Y);

            //四角形マーキング時はドラッグ用の四角形を追加
            if (IsRectangleMode)
            {
                // A zero-size, half-transparent yellow rectangle (alpha 128) is placed at the
                // press point and grown by Image_MouseMove; AddRectangle replaces any rectangle
                // left under the same name.
                AddRectangle(this.dragRectangle_UIElement_Name, downPoint_Image.Value.X, downPoint_Image.Value.Y, 0, 0, new Color() { A = ((byte)128), R = ((byte)255), G = ((byte)255), B = ((byte)0) }, false);
            }
            if (IsPolygonMode)
            {
                // Vertices use canvas coordinates, the same space in which the marker circles are
                // drawn.
                Point WindowMousePoint = e.GetPosition(canvas);

                var FirstPoint = beforepoints.FirstOrDefault();

                // Closes the polygon when there are at least three points and the click falls
                // within 5 units of the first one, compared by squared distance. From a first
                // point of (100,100), a click at (103,103) gives 9 + 9 = 18 < 25 and closes; one
                // at (104,104) gives 32 and adds a vertex.
                if (beforepoints.Count > 2 && (Math.Pow(FirstPoint.X - WindowMousePoint.X, 2) + Math.Pow(FirstPoint.Y - WindowMousePoint.Y, 2)) < 5 * 5)
                {
                    var tuplepoints = new List<Tuple<int, int>>();
                    foreach (Point P in beforepoints)
                    {
                        var tuple = new Tuple<int, int>((int)P.X, (int)P.Y);
                        tuplepoints.Add(tuple);
                    }
                    // Listeners receive the vertices in click order; the closing click itself is
                    // not added.
                    this.ImageArea_DrawPolygon(tuplepoints);

                    // Markers are named by index, so removing Circle0 through CircleN-1 clears
                    // exactly this polygon's markers before the list is emptied.
                    for (int i = 0; i < beforepoints.Count; i++)
                    {
                        RemoveCanvasItem("Circle" + i);
                    }
                    beforepoints.Clear();
                }
                else
                {
                    // The first vertex is orange and later ones are yellow, each a 20 by 20 circle
                    // centred on the click. The name uses the count before the point is appended,
                    // so the third click creates Circle2.
                    if (beforepoints.Count == 0)
                    {
                        AddCircle("Circle" + beforepoints.Count, WindowMousePoint.X, WindowMousePoint.Y, 20, 20, Colors.Orange, false);
                        beforepoints.Add(WindowMousePoint);
                    }
                    else
                    {
                        AddCircle("Circle" + beforepoints.Count, WindowMousePoint.X, WindowMousePoint.Y, 20, 20, Colors.Yellow, false);
                        beforepoints.Add(WindowMousePoint);
                    }
                }
            }

        }

        /// <summary>
        /// 左クリック解放時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The rectangle is reported only in rectangle mode, and only if this control saw the
            // press.
            if (IsRectangleMode && downPoint_Image != null)
            {
                // マウスの位置の座標取得（スクロールの移動を考慮しない）
                Point point = e.MouseDevice.GetPosition(this.imageArea);

                SendRectangleInfo(this.downPoint_Image.Value, point);
            }

            // Runs after every release, clearing the drag state and removing the temporary
            // rectangle so no press carries over to the next gesture.
            ResetPoint();
        }

        /// <summary>
        /// Uses the same corner sorting as the live preview in Image_MouseMove, so the reported
        /// rectangle matches the last preview for the same points.
        /// </summary>
        private void SendRectangleInfo(Point downPoint, Point upPoint)
        {
            int rectStartX, rectStartY, width, height;
            CheackCoordinate(downPoint, upPoint, out rectStartX, out rectStartY, out width, out height);

            ImageArea_DragDrop(rectStartX, rectStartY, width, height);
        }

        /// <summary>
        /// Sorts the corners so the start is the smaller coordinate, and rounds each value by
        /// adding 0.5 and truncating, which rounds halves up for values that are not negative.
        /// </summary>
        private static void CheackCoordinate(Point downPoint, Point upPoint, out int rectStartX, out int rectStartY, out int width, out int height)
        {
            int downX, downY;
            if (downPoint.X > upPoint.X)
            {
                // For example, down (10.4, 20.6) and up (3.7, 25.2): X starts at (int)4.2 = 4 and
                // ends at (int)10.9 = 10.
                rectStartX = (int)(upPoint.X + 0.5);
                downX = (int)(downPoint.X + 0.5);
            }
            else
            {
                rectStartX = (int)(downPoint.X + 0.5);
                downX = (int)(upPoint.X + 0.5);
            }

            if (downPoint.Y > upPoint.Y)
            {
                rectStartY = (int)(upPoint.Y + 0.5);
                downY = (int)(downPoint.Y + 0.5);
            }
            else
            {
                // In that example Y goes this way, since the down point is smaller: it starts at
                // (int)21.1 = 21 and ends at (int)25.7 = 25.
                rectStartY = (int)(downPoint.Y + 0.5);
                downY = (int)(upPoint.Y + 0.5);
            }

            // A zero size is raised to 1, so a click without movement gives a 1 by 1 rectangle;
            // the example above gives a width of 6 and a height of 4.
            width = (downX - rectStartX) > 0 ? (downX - rectStartX) : 1;
            height = (downY - rectStartY) > 0 ? (downY - rectStartY) : 1;
        }

        /// <summary>
        /// スクロールの移動
        /// </summary>
        /// <param name="offsetPoint">スクロールの現在のオフセット座標</param>
        /// <param name="startPoint">スクロール開始座標</param>
        /// <param name="movePoint">スクロール移動座標</param>
        private void MoveScrollViewer(Point offsetPoint, Point startPoint, Point movePoint)
        {
            // Each axis moves only if it can scroll. Moving the mouse 30 to the right sets the
            // offset 30 below its value at the press, so the content follows the cursor.
            if (this.scrollViewer.ScrollableWidth > 0)
            {
                // 移動量
                double moveX = movePoint.X - startPoint.X;
                this.scrollViewer.ScrollToHorizontalOffset(offsetPoint.X - moveX);
            }
            if (this.scrollViewer.ScrollableHeight > 0)
            {
                // 移動量
                double moveY = movePoint.Y - startPoint.Y;
                this.scrollViewer.ScrollToVerticalOffset(offsetPoint.Y - moveY);
            }
        }

        /// <summary>
        /// 内部情報のリセット
        /// </summary>
        private void ResetPoint()
        {
            // Clears all three press fields together, which keeps the rule that they are either
            // all set or all null.
            this.downPoint_Image = null;
            this.downPoint_Scroll = null;
            this.downPoint_Scroll_Offset = null;
            RemoveCanvasItem(this.dragRectangle_UIElement_Name);
        }

        /// <summary>
        /// Canvasに四角形を追加
        /// </summary>
        /// <param name="name"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        /// <param name="isAddBorder"></param>
        /// <param name="borderThickness"></param>
        /// <param name="borderColor"></param>
        public void AddRectangle(string name, double x, double y, double width, double height, Color color, bool isAddBorder = false, int borderThickness = 1, Color borderColor = new Color())
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // The new rectangle replaces any item with the same name, takes the base ZIndex, and
            // is registered for later lookup. When isAddBorder is false, borderThickness and
            // borderColor are ignored.
            Rectangle rec = new Rectangle();
            rec.Width = width;
            rec.Height = height;
            rec.Fill = new SolidColorBrush(color);
            if (isAddBorder)
            {
                rec.Stroke = new SolidColorBrush(borderColor);
                rec.StrokeThickness = borderThickness;
            }
            Canvas.SetLeft(rec, x);
            Canvas.SetTop(rec, y);

            // All Add* methods use the same base ZIndex, so WPF draws later additions on top,
            // since it breaks ZIndex ties by child order.
            Panel.SetZIndex(rec, this.defaultZIndexOffset);
            canvas.Children.Add(rec);
            canvasElementDic.Add(name, rec);
        }

        /// <summary>
        /// Canvasに円を追加
        /// </summary>
        /// <param name="name"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        /// <param name="isAddBorder"></param>
        /// <param name="borderThickness"></param>
        /// <param name="borderColor"></param>
        public void AddCircle(string name, double centerX, double centerY, double width, double height, Color color, bool isAddBorder = false, int borderThickness = 1, Color borderColor = new Color())
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // Like AddRectangle, but the position given is the centre of the ellipse.
            Ellipse ellipse = new Ellipse();
            ellipse.Width = width;
            ellipse.Height = height;
            ellipse.Fill = new SolidColorBrush(color);
            if (isAddBorder)
            {
                ellipse.Stroke = new SolidColorBrush(borderColor);
                ellipse.StrokeThickness = borderThickness;
            }
            // Canvas places by the top-left corner, so half the size is subtracted; a centre of
            // (50,50) with size 20 gives a left and top of 40.
            Canvas.SetLeft(ellipse, centerX - width / 2);
            Canvas.SetTop(ellipse, centerY - height / 2);

            Panel.SetZIndex(ellipse, this.defaultZIndexOffset);
            canvas.Children.Add(ellipse);
            canvasElementDic.Add(name, ellipse);
        }

        /// <summary>
        /// Canvasに画像を追加
        /// </summary>
        /// <param name="name"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="image"></param>
        public void AddImage(string name, double x, double y, double width, double height, ref System.Windows.Controls.Image image)
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // The caller's Image element is added to the canvas as it is. WPF allows one parent
            // per element, so it must not already be the child of another panel, and the registry
            // then handles its removal.
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);

            Panel.SetZIndex(image, this.defaultZIndexOffset);
            canvas.Children.Add(image);
            canvasElementDic.Add(name, image);
        }

        /// <summary>
        /// Canvasに四角形を挿入
        /// </summary>
        /// <param name="zindexOffset"></param>
        /// <param name="name"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        public void InsertRectangle(int zindexOffset, string name, double x, double y, double width, double height, Color color)
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // Like AddRectangle without the border options, but stacked at defaultZIndexOffset
            // plus zindexOffset; an offset of 2 gives ZIndex 7, above items added with Add*.
            Rectangle rec = new Rectangle();
            rec.Width = width;
            rec.Height = height;
            rec.Fill = new SolidColorBrush(color);
            Canvas.SetLeft(rec, x);
            Canvas.SetTop(rec, y);

            Panel.SetZIndex(rec, this.defaultZIndexOffset + zindexOffset);
            canvas.Children.Add(rec);
            canvasElementDic.Add(name, rec);
        }

        /// <summary>
        /// Canvasに円を挿入
        /// </summary>
        /// <param name="zindexOffset"></param>
        /// <param name="name"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        public void InsertCircle(int zindexOffset, string name, double centerX, double centerY, double width, double height, Color color)
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // Same centre-to-corner conversion as AddCircle, with the ZIndex raised or lowered by
            // zindexOffset.
            Ellipse ellipse = new Ellipse();
            ellipse.Width = width;
            ellipse.Height = height;
            ellipse.Fill = new SolidColorBrush(color);
            Canvas.SetLeft(ellipse, centerX - width / 2);
            Canvas.SetTop(ellipse, centerY - height / 2);

            Panel.SetZIndex(ellipse, this.defaultZIndexOffset + zindexOffset);
            canvas.Children.Add(ellipse);
            canvasElementDic.Add(name, ellipse);
        }

        /// <summary>
        /// Canvasに画像を挿入
        /// </summary>
        /// <param name="zindexOffset"></param>
        /// <param name="name"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="image"></param>
        public void InsertImage(int zindexOffset, string name, double x, double y, double width, double height, ref System.Windows.Controls.Image image)
        {
            // 既に存在したら削除
            RemoveCanvasItem(name);

            // Same as AddImage, but stacked at defaultZIndexOffset plus zindexOffset.
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);

            Panel.SetZIndex(image, this.defaultZIndexOffset + zindexOffset);
            canvas.Children.Add(image);
            canvasElementDic.Add(name, image);
        }

        /// <summary>
        /// Canvasアイテムの取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public UIElement GetCanvasItem(string name)
        {
            // Returns null for an unknown name instead of throwing.
            if (canvasElementDic.ContainsKey(name))
            {
                return canvasElementDic[name];
            }
            return null;
        }

        /// <summary>
        /// Canvasアイテムの移動
        /// </summary>
        /// <param name="name"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void MoveCanvasItems(string name, double x, double y)
        {
            // Sets the top-left corner; to keep a circle's centre at a given point, pass the
            // centre minus half its size. Unknown names are ignored.
            if (canvasElementDic.ContainsKey(name))
            {
                UIElement element = canvasElementDic[name];
                Canvas.SetLeft(element, x);
                Canvas.SetTop(element, y);
            }
        }

        /// <summary>
        /// Canvasアイテムの削除
        /// </summary>
        /// <param name="name"></param>
        public void RemoveCanvasItem(string name)
        {
            // Takes the element off the canvas and out of the registry in one step so the two stay
            // in step; unknown names are ignored.
            if (canvasElementDic.ContainsKey(name))
            {
                canvas.Children.Remove(canvasElementDic[name]);
                canvasElementDic.Remove(name);
            }
        }

        /// <summary>
        /// Canvasアイテムの全削除
        /// </summary>
        public void ResetCanvas()
        {
            // Only registered overlays are removed, and other canvas children stay. The dictionary
            // is cleared after the loop because it cannot change while it is being enumerated.
            foreach (var item in this.canvasElementDic)
            {
                canvas.Children.Remove(item.Value);
            }
            canvasElementDic.Clear();
        }

        /// <summary>
        /// 指定座標にあるCanvasアイテムの名称取得
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="nameList"></param>
        /// <param name="elementList"></param>
        /// <returns></returns>
        public bool GetCanvasItemNameFromPoint(int x, int y, out List<string> nameList, out List<IInputElement> elementList)
        {
            // x and y are canvas coordinates; both output lists are always created, even when the
            // method returns false.
            elementList = new List<IInputElement>();
            nameList = new List<string>();

            // InputHitTest returns only the topmost hit element, so at most one name comes back,
            // and only when that element is itself registered; a hit on any other child returns
            // false with empty lists.
            IInputElement element = canvas.InputHitTest(new Point(x, y));

            if (element == null)
            {
                return false;
            }

            foreach (var item in this.canvasElementDic)
            {
                if (item.Value == element)
                {
                    nameList.Add(item.Key);
                    elementList.Add(element);
                    break;
                }
            }

            return nameList.Count > 0;
        }

        /// <summary>
        /// Canvas全体のスクリーンショットを取得
        /// </summary>
        public BitmapSource GetScreenshot()
        {
            try
            {
                // Renders the canvas at its declared Width and Height at 96 DPI in premultiplied
                // BGRA format; if anything throws, the method returns null.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)canvas.Width, (int)canvas.Height, 96, 96, PixelFormats.Pbgra32);
                DrawingVisual drawingvisual = new DrawingVisual();
                using (DrawingContext context = drawingvisual.RenderOpen())
                {
                    // Drawing the canvas through a VisualBrush into a new DrawingVisual captures
                    // the canvas alone, sized to the rectangle, without the window around it.
                    VisualBrush brush = new VisualBrush(canvas);
                    context.DrawRectangle(brush, null, new Rect(new Point(), new Size((int)canvas.Width, (int)canvas.Height)));
                }
                bmp.Render(drawingvisual);

                return bmp;
            }
            catch
            { 
            }
            return null;
        }
        #endregion

        #region 内部呼出メソッド

        /// <summary>
        /// Passes a region click from the region layer on to Select_Region unchanged.
        /// </summary>
        private void regionViewControl_Mouse_LeftClick(object arg1, RegionViewModel arg2)
        {
            this.Select_Region(arg1, arg2);
        }

        /// <summary>
        /// イベント発火メソッド
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged(string name)
        {
            // On a background thread, with an application running, the event is posted
            // asynchronously to the application dispatcher so listeners run on the UI thread;
            // otherwise it is raised at once. The test is IsBackground, so a foreground worker
            // thread raises it directly.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = new Action(() => {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                });
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Dispose実装
        /// </summary>
        public void Dispose()
        {
            // Releases the control's state: two mouse event handlers, both data contexts
            // (mainPanel's was set directly and is not cleared by clearing the outer one), the
            // image, and all registered overlays. Exceptions during this cleanup are swallowed, so
            // SuppressFinalize still runs.
            Action action = new Action(() => {

                try
                {
                    this.ImageArea_MouseMove = null;
                    this.ImageArea_DragDrop = null;
                    this.mainPanel.DataContext = null;
                    this.DataContext = null;

                    if (this.ImageSource != null)
                    {
                        // Setting null goes through OnImageSourceChanged, which announces the
                        // change and the fallback sizes to listeners.
                        this.ImageSource = null;
                       
                    }

                    this.ResetCanvas();
                }
                catch
                {}
                // Stops the finalizer; when the action is posted, this takes effect only once the
                // dispatcher runs it.
                GC.SuppressFinalize(this);
            });

            // On a background thread the cleanup is posted to the UI dispatcher because it touches
            // UI elements, and Dispose returns before the cleanup has run.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }

        }
    }
}
