/*
 * Hosts a zoomable, scrollable WPF image view that shows a source bitmap and a second result
 * bitmap, and lets the user pan, zoom, select rectangles and clip square patches with the mouse.
 * Dependency properties bring in the images, the scale and the scale limits from bindings, and
 * each change callback raises PropertyChanged again so that XAML bound through mainPanel's
 * DataContext refreshes. The mouse handlers share the press-state fields. Left button down records
 * the press point and the scroll offset, a move either pans the ScrollViewer or moves the clip
 * marker, and button up either reports a dragged rectangle or copies a SaveWidth-square float
 * patch out of ImageData. Scroll and zoom changes go out through events, as a viewport rectangle
 * and an image-coordinate rectangle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Image;
using System.Collections.ObjectModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewMLFilter.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewMLFilter : UserControl, INotifyPropertyChanged, IScrollbarSize, IDisposable
    {
        /// <summary>
        /// Raised with the pointer position in imageArea coordinates, truncated to int.
        /// Image_MouseLeave sends (-1, -1) to signal that the pointer has left. Every event here
        /// starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        public event Action<int, int> ImageArea_MouseMove = (x, y) => { };

        /// <summary>
        /// Raised on button up in rectangle mode with a normalised rectangle. The start corner
        /// holds the smaller coordinate on each axis, and width and height are at least 1.
        /// </summary>
        public event Action<int, int, int, int> ImageArea_DragDrop = (x, y, width, height) => { };

        /// <summary>
        /// Receives the SaveWidth by SaveWidth float patch that ClipImage copies after a click
        /// without a drag.
        /// </summary>
        public event Action<YImage> ImageArea_ClipImage = (img) => { };

        /// <summary>
        /// The first rect is the ScrollViewer offset and viewport in content units, and the second
        /// is the visible region in image coordinates. Both are null when no ImageSource is set.
        /// </summary>
        public event Action<Rect?, Rect?> ScrollChanged = (scrollViewer, imageArea) => { };

        /// <summary>
        /// Raised after a wheel zoom with the clamped horizontal and vertical offsets that were
        /// just passed to the ScrollViewer.
        /// </summary>
        public event Action<double, double> ScrollChangedFromScaleChanged = (holizontalOffset, verticalOffset) => { };

        #region コンストラクタ

        public ImageViewMLFilter()
        {
            InitializeComponent();

            // Only mainPanel binds to this control. The control's own DataContext stays free for
            // the view model that Image_MouseWheel casts and calls.
            mainPanel.DataContext = this;
        }

        /// <summary>
        /// Calls Dispose when the control is collected without an explicit Dispose call. Dispose
        /// calls GC.SuppressFinalize once its cleanup runs.
        /// </summary>
        ~ImageViewMLFilter()
        {
            Dispose();
        }

        #endregion

        #region スクロールバー

        /// <summary>スクロールバーの横幅</summary>
        private double verticalScrollBarSize = 0;

        /// <summary>スクロールバーの縦幅</summary>
        private double horizontalScrollBarSize = 0;

        /// <summary>スクロールバーの横幅プロパティ</summary>
        public double VerticalScrollbarWidth
        {
            // Holds the vertical scroll bar width. UserControl_Loaded first reads it from the
            // bar's Width, and every scroll change or region move replaces it with ActualWidth. A
            // value above 0 is then read as "the vertical bar is shown".
            get
            {
                return verticalScrollBarSize;
            }
            set
            {
                verticalScrollBarSize = value;
            }
        }

        /// <summary>スクロールバーの縦幅プロパティ</summary>
        public double HorizontalScrollbarHeight
        {
            // Holds the horizontal scroll bar height, filled the same way as the width above. A
            // value above 0 means horizontal scrolling is possible.
            get
            {
                return horizontalScrollBarSize;
            }
            set
            {
                horizontalScrollBarSize = value;
            }
        }

        /// <summary>
        /// ImageSource プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
          DependencyProperty.Register("ImageSource",
                                      typeof(BitmapSource),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(null,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageSourceChanged)));

        /// <summary>
        /// ImageSource プロパティです。
        /// </summary>
        public BitmapSource ImageSource
        {
            get { return (BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// ImageSource プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageSourceChanged(args);
        }

        private void OnImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageSource = (BitmapSource)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ImageSource"));
            // ScalingImageWidth and ScalingImageHeight are computed from ImageSource and have no
            // notification of their own, so they are announced here whenever the image changes.
            PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageWidth"));
            PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
        }



        /// <summary>
        /// ImageData プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageDataProperty =
          DependencyProperty.Register("ImageData",
                                      typeof(IImage),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(null,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageDataChanged)));

        /// <summary>
        /// ImageData プロパティです。
        /// </summary>
        public IImage ImageData
        {
            // The raw pixel buffer, kept apart from the displayed ImageSource. ClipImage reads it
            // through an unsafe pointer as 4-byte float pixels, with rows spaced by its Stride.
            get { return (IImage)GetValue(ImageDataProperty); }
            set
            {
                SetValue(ImageDataProperty, value);
            }
        }

        /// <summary>
        /// ImageData プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageDataChanged(args);
        }

        /// <summary>
        /// Left empty: a new ImageData raises no notification and redraws nothing. It is only read
        /// when a click clips a patch.
        /// </summary>
        private void OnImageDataChanged(DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// ResultImageSource プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ResultImageSourceProperty =
          DependencyProperty.Register("ResultImageSource",
                                      typeof(BitmapSource),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(null,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnResultImageSourceChanged)));

        /// <summary>
        /// ResultImageSource プロパティです。
        /// </summary>
        public BitmapSource ResultImageSource
        {
            get { return (BitmapSource)GetValue(ResultImageSourceProperty); }
            set { SetValue(ResultImageSourceProperty, value); }
        }

        /// <summary>
        /// ResultImageSource プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnResultImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnResultImageSourceChanged(args);
        }

        private void OnResultImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ResultImageSource = (BitmapSource)args.NewValue;
            // Tells the bindings on mainPanel that the result bitmap was replaced.
            PropertyChanged(this, new PropertyChangedEventArgs("ResultImageSource"));
        }






        /// <summary>
        /// IsResultVisible プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty IsResultVisibleProperty =
          DependencyProperty.Register("IsResultVisible",
                                      typeof(bool),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(true,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnIsResultVisibleChanged)));

        /// <summary>
        /// IsResultVisible プロパティです。
        /// </summary>
        public bool IsResultVisible
        {
            // Registered with a default of true.
            get { return (bool)GetValue(IsResultVisibleProperty); }
            set { SetValue(IsResultVisibleProperty, value); }
        }

        /// <summary>
        /// IsResultVisible プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnIsResultVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnIsResultVisibleChanged(args);
        }

        private void OnIsResultVisibleChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != args.OldValue)
            {
                this.IsResultVisible = (bool)args.NewValue;
                PropertyChanged(this, new PropertyChangedEventArgs("IsResultVisible"));
            }
        }






        /// <summary>
        /// ImageScale プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageScaleProperty =
          DependencyProperty.Register("ImageScale",
                                      typeof(double),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(0.5,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageScaleChanged)));

        /// <summary>
        /// ImageScale プロパティです。
        /// </summary>
        public double ImageScale
        {
            // The zoom factor, registered with a default of 0.5. Image_MouseWheel overwrites it
            // with the view model's scale value. scrollViewer_ScrollChanged divides offsets by it,
            // so a value of 0 would give infinite image coordinates.
            get { return (double)GetValue(ImageScaleProperty); }
            set { SetValue(ImageScaleProperty, value); }
        }

        /// <summary>
        /// ImageScale プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageScaleChanged(args);
        }

        private void OnImageScaleChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScale = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ImageScale"));
            // The two size properties are raised here as well, so bindings that combine them with
            // the new scale re-read them.
            PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageWidth"));
            PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
        }




        /// <summary>
        /// ScalingImageWidth プロパティです。
        /// </summary>
        public double ScalingImageWidth
        {
            // Returns the bitmap's Width in device-independent units without applying ImageScale,
            // or 0 when no image is set. ScrollChangeToMoveRegion divides by it to map image
            // coordinates onto the scroll extent.
            get { return (ImageSource == null) ? 0 : ImageSource.Width; }
        }

        /// <summary>
        /// ScalingImageHeight プロパティです。
        /// </summary>
        public double ScalingImageHeight
        {
            // Returns the bitmap's unscaled Height, or 0 without an image. It serves as the
            // vertical divisor in ScrollChangeToMoveRegion.
            get { return (ImageSource == null) ? 0 : ImageSource.Height; }
        }




        /// <summary>
        /// ImageScaleMin プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageScaleMinProperty =
          DependencyProperty.Register("ImageScaleMin",
                                      typeof(double),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(0.1,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageScaleMinChanged)));

        /// <summary>
        /// ImageScaleMin プロパティです。
        /// </summary>
        public double ImageScaleMin
        {
            // Registered with a default of 0.1. Image_MouseWheel resets it to 0.01 or 0.1 on every
            // wheel event, depending on the image size.
            get { return (double)GetValue(ImageScaleMinProperty); }
            set { SetValue(ImageScaleMinProperty, value); }
        }

        /// <summary>
        /// ImageScaleMin プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageScaleMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageScaleMinChanged(args);
        }

        private void OnImageScaleMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleMin = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMin"));
        }





        /// <summary>
        /// ImageScaleMax プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageScaleMaxProperty =
          DependencyProperty.Register("ImageScaleMax",
                                      typeof(double),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(10.0,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageScaleMaxChanged)));

        /// <summary>
        /// ImageScaleMax プロパティです。
        /// </summary>
        public double ImageScaleMax
        {
            // Registered with a default of 10.0 and exposed for two-way bindings.
            get { return (double)GetValue(ImageScaleMaxProperty); }
            set { SetValue(ImageScaleMaxProperty, value); }
        }

        /// <summary>
        /// ImageScaleMax プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageScaleMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageScaleMaxChanged(args);
        }

        private void OnImageScaleMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleMax = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMax"));
        }



        /// <summary>
        /// ImageScaleStep プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty ImageScaleStepProperty =
          DependencyProperty.Register("ImageScaleStep",
                                      typeof(double),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(0.05,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnImageScaleStepChanged)));

        /// <summary>
        /// ImageScaleStep プロパティです。
        /// </summary>
        public double ImageScaleStep
        {
            // Registered with a default of 0.05 and exposed for two-way bindings.
            get { return (double)GetValue(ImageScaleStepProperty); }
            set { SetValue(ImageScaleStepProperty, value); }
        }

        /// <summary>
        /// ImageScaleStep プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnImageScaleStepChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnImageScaleStepChanged(args);
        }

        private void OnImageScaleStepChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleStep = (double)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleStep"));
        }

        /// <summary>
        /// SaveWidth プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty SaveWidthProperty =
          DependencyProperty.Register("SaveWidth",
                                      typeof(int),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(30,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnSaveWidthChanged)));

        /// <summary>
        /// SaveWidth プロパティです。
        /// </summary>
        public int SaveWidth
        {
            // Side length of the clipped square, default 30. Both the move test and ClipImage use
            // SaveWidth / 2 with integer division, so 30 gives 15 and an odd 31 also gives 15.
            get { return (int)GetValue(SaveWidthProperty); }
            set { SetValue(SaveWidthProperty, value); }
        }

        /// <summary>
        /// SaveWidth プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnSaveWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnSaveWidthChanged(args);
        }

        private void OnSaveWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            this.SaveWidth = (int)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("SaveWidth"));
        }

        /// <summary>
        /// DisplayWidth プロパティです。このプロパティは依存関係プロパティとして実装されます。
        /// </summary>
        public static readonly DependencyProperty DisplayWidthProperty =
          DependencyProperty.Register("DisplayWidth",
                                      typeof(int),
                                      typeof(ImageViewMLFilter),
                                      new FrameworkPropertyMetadata(30,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     new PropertyChangedCallback(OnDisplayWidthChanged)));

        /// <summary>
        /// DisplayWidth プロパティです。
        /// </summary>
        public int DisplayWidth
        {
            // Side length of the on-screen marker, default 30. It only positions border1, so the
            // marker can differ in size from the clipped square.
            get { return (int)GetValue(DisplayWidthProperty); }
            set { SetValue(DisplayWidthProperty, value); }
        }

        /// <summary>
        /// DisplayWidth プロパティの変更通知を受け取ります。
        /// </summary>
        /// <param name="obj">このメソッドを呼び出したオブジェクト。</param>
        /// <param name="args">偏位値を比較します。</param>
        private static void OnDisplayWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnDisplayWidthChanged(args);
        }

        private void OnDisplayWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            this.DisplayWidth = (int)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("DisplayWidth"));
        }





        /// <summary>
        /// ScaleBarContainer プロパティ
        /// </summary>
        public static readonly DependencyProperty ScaleBarContainerProperty =
            DependencyProperty.Register("ScaleBarContainer",
                                        typeof(ObservableCollection<ScaleBarControlViewModel>),
                                        typeof(ImageViewMLFilter),
                                        new FrameworkPropertyMetadata(null,
                                                                       FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                        new PropertyChangedCallback(OnScaleBarContainerChanged)));
        /// <summary>
        /// ScaleBarContainer プロパティの値
        /// </summary>
        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            // Replacing the whole collection raises PropertyChanged. Adding or removing items is
            // reported by ObservableCollection itself.
            get { return (ObservableCollection<ScaleBarControlViewModel>)GetValue(ScaleBarContainerProperty); }
            set { SetValue(ScaleBarContainerProperty, value); }
        }

        /// <summary>DepentencyProperty._valueのプロパティChangedコールバックメソッド
        /// </summary>
        private static void OnScaleBarContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewMLFilter).OnScaleBarContainerChanged(args);
        }

        /// <summary>DepentencyProperty._valueのプロパティChangedコールバックメソッド
        /// </summary>
        private void OnScaleBarContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ScaleBarContainer = (ObservableCollection<ScaleBarControlViewModel>)args.NewValue;
            PropertyChanged(this, new PropertyChangedEventArgs("ScaleBarContainer"));
        }



        /// <summary>
        /// IsRectangleMode プロパティの値です。
        /// </summary>
        private bool isRectangleMode = false;

        /// <summary>
        /// IsRectangleMode プロパティです。
        /// </summary>
        public bool IsRectangleMode
        {
            // A plain field with no notification. It switches a left drag between panning the view
            // (false) and selecting a rectangle (true).
            get { return isRectangleMode; }
            set { isRectangleMode = value; }
        }

        /// <summary>
        /// CanClip プロパティの値です。
        /// </summary>
        private bool canClip = false;

        /// <summary>
        /// CanClip プロパティです。
        /// </summary>
        public bool CanClip
        {
            get { return canClip; }
            set
            {
                // Notifies on every assignment, repeats included, because Image_MouseMove assigns
                // it on each pointer move. ClipImage copies nothing while it is false.
                canClip = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CanClip"));
            }
        }
        #endregion

        #region インターフェースメソッド

        /// <summary>
        /// プロパティの変更を行った場合に使用します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        public void OnPropertyChanged(string name)
        {
            // The notification moves to the UI thread only on threads marked IsBackground while an
            // Application exists. There it is queued with BeginInvoke and raised later. Any other
            // thread, including a foreground non-UI thread, raises it directly.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action updatePropertyAction = () => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };

                Application.Current.Dispatcher.BeginInvoke(updatePropertyAction, null);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// NonSerialized targets the compiler-generated backing field of the event, so serializing
        /// the control does not try to serialize its subscribers.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        public void Dispose()
        {
            // Cleanup detaches the mouse and drag events, clears both DataContexts and clears
            // ImageSource. Any exception during these steps is swallowed, so finalization is still
            // suppressed afterwards.
            Action dispose = () =>
            {
                try
                {
                    this.ImageArea_MouseMove = null;
                    this.ImageArea_DragDrop = null;

                    this.mainPanel.DataContext = null;
                    this.DataContext = null;
                    this.ImageSource = null;
                }
                catch
                {
                }
                GC.SuppressFinalize(this);
            };

            // Uses the same thread rule as OnPropertyChanged. From a background thread the cleanup
            // is only queued, so Dispose returns before it has run.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Application.Current.Dispatcher.BeginInvoke(dispose, null);
            }
            else
            {
                dispose();
            }
        }

        #endregion

        #region 処理メソッド

        /// <summary>
        /// Loderedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // スクロールバーのサイズを取得する
            ScrollBar vertical = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            // The template has been applied by Loaded, so its named parts can be looked up. They
            // may be missing in a custom template, which the null checks allow. Width here is the
            // declared width and is replaced by ActualWidth on the first scroll change.
            if (vertical != null)
            {
                this.verticalScrollBarSize = vertical.Width;
            }

            ScrollBar horizontal = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            if (horizontal != null)
            {
                this.horizontalScrollBarSize = horizontal.Height;
            }
        }

        /// <summary>
        /// マウスホイールイベント
        /// 拡大縮小処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Both positions are captured before the scale changes. imagePosition is treated as an
            // unscaled image coordinate and multiplied by the new scale below, so the same image
            // point can be kept under the pointer.
            Point imagePosition = e.MouseDevice.GetPosition(imageArea);
            Point scrollPosition = e.MouseDevice.GetPosition(scrollViewer);

            var oldImageScale = this.ImageScale;

            // The longer side decides the limit. A 6000 by 4000 image gets a minimum of 0.01, and
            // a 4000 by 3000 image keeps 0.1.
            if (ImageSource.Width > ImageSource.Height ? ImageSource.Width > 5000 : ImageSource.Height > 5000)
            {
                this.ImageScaleMin = 0.01;
            }
            else
            {
                this.ImageScaleMin = 0.1;
            }

            // The scale step lives in the control's DataContext, which is cast to
            // ImageViewMLFilterSVMSegViewModel. e.Delta / 120 turns a standard notch of 120 into
            // +1 or -1. Integer division makes any delta smaller than 120 in size a step of 0.
            var viewModel = this.DataContext as ImageViewMLFilterSVMSegViewModel;
            viewModel.SetScaleKey(e.Delta / 120, false);
            ImageScale = viewModel.GetScaleValue();

            // If the view model returns the old scale, no scroll or event follows.
            if (oldImageScale != ImageScale)
            {
                var width = (this.ImageSource.Width * ImageScale);
                var height = (this.ImageSource.Height * ImageScale);


                var imgx = imagePosition.X * ImageScale;
                var imgy = imagePosition.Y * ImageScale;

                // The content point under the pointer minus the pointer's viewer position is the
                // offset that keeps it in place. Example: image point (200, 100) at a new scale of
                // 2 gives (400, 200). With the pointer at (150, 80) in the viewer, the offset
                // becomes (250, 120).
                var sx = imgx - scrollPosition.X;
                // The upper bound is the scaled width minus one, minus the viewport. With a width
                // of 2000 and a viewport of 800, the offset is capped at 1199. The lower bound of
                // 0 is checked first.
                var canScrollMaxWidth = (width - 1) - this.scrollViewer.ViewportWidth;
                if (sx < 0)
                {
                    sx = 0;
                }
                else if (sx > canScrollMaxWidth)
                {
                    sx = canScrollMaxWidth;
                }

                var sy = imgy - scrollPosition.Y;
                var canScrollMaxHeight = (height - 1) - this.scrollViewer.ViewportHeight;
                if (sy < 0)
                {
                    sy = 0;
                }
                else if (sy > canScrollMaxHeight)
                {
                    sy = canScrollMaxHeight;
                }

                this.scrollViewer.ScrollToHorizontalOffset(sx);
                this.scrollViewer.ScrollToVerticalOffset(sy);
                // Listeners get exactly the clamped offsets that were requested from the
                // ScrollViewer.
                ScrollChangedFromScaleChanged(sx, sy);
            }
            // Marking the wheel event handled stops the ScrollViewer from also scrolling by the
            // same notch.
            e.Handled = true;
        }


        private bool isMouseLeftDown = false;

        private bool isMouseMove = false;

        /// <summary>
        /// Counts move events during a press and stops at 5. isMouseMove turns true from the fourth
        /// move, so up to three small moves still count as a click for ClipImage.
        /// </summary>
        private int mouseMoveCount = 0;

        /// <summary>
        /// マウスボタン移動中イベント
        /// ImageAreaの座標取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // Counting runs only between left button down and up. Moves without a press leave the
            // click state alone.
            if (isMouseLeftDown)
            {
                if (mouseMoveCount < 5)
                {
                    mouseMoveCount++;
                }
                isMouseMove = mouseMoveCount > 3 ? true : false;
            }
            Point nowPoint = e.MouseDevice.GetPosition(imageArea);
            int x = (int)nowPoint.X;
            int y = (int)nowPoint.Y;

            // The position goes out on every move, pressed or not, before the drag and clip logic.
            ImageArea_MouseMove(x, y);
            // A move with the button released means no press is in progress. Clearing the press
            // points here stops the pan below even when the button-up event was not received.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                //クリックから離れた
                ResetPoint();
            }

            // In rectangle mode a drag never scrolls. The rectangle is sent on button up from
            // downPoint_Image instead.
            if (!isRectangleMode)
            {
                //スクロールバーのドラッグ処理
                if (this.downPoint_Scroll.HasValue && this.downPoint_Scroll_Offset.HasValue)
                {
                    Point nowPoint_scroll = e.MouseDevice.GetPosition(scrollViewer);
                    MoveScrollViewer(this.downPoint_Scroll_Offset.Value, this.downPoint_Scroll.Value, nowPoint_scroll);
                }
            }

            // The whole save square must lie at least one pixel inside the bitmap. Example: with
            // SaveWidth 30 on a 640 by 480 bitmap, x must satisfy 16 < x < 624 and y must satisfy
            // 16 < y < 464.
            if (1 < x - (SaveWidth / 2) &&
                x + (SaveWidth / 2) < this.ImageSource.PixelWidth - 1 &&
                1 < y - (SaveWidth / 2) &&
                y + (SaveWidth / 2) < this.ImageSource.PixelHeight - 1)
            {
                CanClip = true;
                // Moves border1's top-left corner DisplayWidth / 2 up and left of the pointer,
                // which centres the marker on it.
                Canvas.SetLeft(this.border1, x - (DisplayWidth / 2));
                Canvas.SetTop(this.border1, y - (DisplayWidth / 2));
            }
            else
            {
                CanClip = false;
            }
        }

        /// <summary>
        ///画像外にマウスがあるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears CanClip so a click cannot clip after the pointer leaves, and sends (-1, -1)
            // so listeners can tell the pointer is outside.
            CanClip = false;
            ImageArea_MouseMove(-1, -1);
        }

        private Dictionary<string, UIElement> canvasElementDic = new Dictionary<string, UIElement>();


        /// <summary>
        /// 座標移動
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void ChangeViewLocation(double? x, double? y)
        {
            // A null argument leaves that axis as it is. Values are absolute ScrollViewer offsets
            // in scaled content units, not image pixels.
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
        /// 移動量移動
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddViewLocationOffset(double? x, double? y)
        {
            // Shifts relative to the current offsets. For example, x = -50 moves the view 50
            // content units to the left.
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
        /// スクロールが変更した時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // With no image, listeners get two nulls and the scroll bar sizes are not refreshed.
            if (this.ImageSource == null)
            {
                ScrollChanged(null, null);
                return;
            }

            // ScrollChanged処理
            ScrollBar vertical = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            // ActualWidth is 0 while the bar is not shown, so the stored sizes work as visibility
            // flags in the branches below.
            this.verticalScrollBarSize = vertical.ActualWidth;

            ScrollBar horizontal = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            this.horizontalScrollBarSize = horizontal.ActualHeight;

            double imageX = 0;
            double imageY = 0;
            double imageExtentWidth = this.ImageSource.PixelWidth;
            double imageExtentHeight = this.ImageSource.PixelHeight;
            // With no horizontal bar the whole width is visible, so the image rect starts at 0 and
            // spans PixelWidth. Otherwise the offset and viewport are divided by ImageScale.
            // Example: offset 300 and viewport 800 at scale 2 give image x 150 and width 400.
            if (this.horizontalScrollBarSize > 0)
            {
                imageX = scrollViewer.HorizontalOffset / this.ImageScale;
                imageExtentWidth = scrollViewer.ViewportWidth / this.ImageScale;
            }
            if (this.verticalScrollBarSize > 0)
            {
                imageY = scrollViewer.VerticalOffset / this.ImageScale;
                imageExtentHeight = scrollViewer.ViewportHeight / this.ImageScale;
            }

            var scroll = new Rect(
                scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
            var image = new Rect(imageX, imageY, imageExtentWidth, imageExtentHeight);
            ScrollChanged(scroll, image);

        }

        /// <summary>
        /// スクロールバーを指定のrectが移動する
        /// </summary>
        /// <param name="rect"></param>
        public void ScrollChangeToMoveRegion(Rect rect)
        {
            // An empty Rect (Rect.Empty) is ignored and leaves the view unchanged.
            if (rect.IsEmpty)
            {
                return;
            }


            // ScrollChanged処理
            ScrollBar vertical = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            this.verticalScrollBarSize = vertical.ActualWidth;

            ScrollBar horizontal = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            this.horizontalScrollBarSize = horizontal.ActualHeight;

            // The region's centre, in the same image units as ScalingImageWidth and
            // ScalingImageHeight.
            var targetCenterX = rect.Left + (rect.Width / 2);
            var targetCenterY = rect.Top + (rect.Height / 2);

            if (this.horizontalScrollBarSize > 0)
            {
                // The centre is scaled by the ratio of the scroll extent to the image width, then
                // the viewport is centred on it. Example: centre x 500 on a 1000-wide image with
                // an extent of 2000 maps to 1000, and a viewport of 800 gives an offset of 600. An
                // axis without a visible bar is not scrolled.
                targetCenterX = targetCenterX / this.ScalingImageWidth * this.scrollViewer.ExtentWidth;
                var scrollOffsetX = targetCenterX - (this.scrollViewer.ViewportWidth / 2);
                scrollViewer.ScrollToHorizontalOffset(scrollOffsetX);
            }
            if (this.verticalScrollBarSize > 0)
            {
                targetCenterY = targetCenterY / this.ScalingImageHeight * this.scrollViewer.ExtentHeight;
                var scrollOffsetY = targetCenterY - (this.scrollViewer.ViewportHeight / 2);
                scrollViewer.ScrollToVerticalOffset(scrollOffsetY);
            }
        }




        //左クリック押された瞬間の座標
        private Point? downPoint_Image;
        //左クリック押された瞬間の座標
        private Point? downPoint_Scroll;

        /// <summary>
        /// All three press fields are set together on left button down and cleared together by
        /// ResetPoint. A pan runs only while both scroll fields hold values.
        /// </summary>
        private Point? downPoint_Scroll_Offset = null;

        /// <summary>
        ///マウス左クリックストトン押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a new click-or-drag: the move counter and flag restart from zero. The press
            // point is stored in image and viewer coordinates, and the current scroll offset is
            // kept so that panning can subtract pointer travel from it.
            isMouseLeftDown = true;
            isMouseMove = false;
            mouseMoveCount = 0;
            this.downPoint_Image = e.MouseDevice.GetPosition(imageArea);
            this.downPoint_Scroll = e.MouseDevice.GetPosition(scrollViewer);
            this.downPoint_Scroll_Offset = new Point(
                this.scrollViewer.HorizontalOffset, this.scrollViewer.VerticalOffset);
        }

        /// <summary>
        ///マウス左クリックストトン離した時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Rectangle mode uses the press and release points in imageArea coordinates. If the
            // press points were already cleared, no rectangle is sent.
            if (isRectangleMode && this.downPoint_Image.HasValue)
            {
                Point nowPoint = e.MouseDevice.GetPosition(imageArea);
                SendRectangleInfo(downPoint_Image.Value, nowPoint);
            }

            // The press points are cleared before clipping. ClipImage reads the pointer position
            // from e, not from the stored points.
            ResetPoint();
            // A press with at most three moves counts as a click and clips. This also happens in
            // rectangle mode, after the rectangle has been sent.
            if (isMouseLeftDown && !isMouseMove)
            {
                ClipImage(e);
            }
            isMouseLeftDown = false;
            isMouseMove = false;
        }

        #endregion

        #region 処理メソッド

        /// <summary>
        /// 矩形作成終了時の座標を送信
        /// 開始、終了座標の解析と範囲補正
        /// </summary>
        /// <param name="downPoint"></param>
        /// <param name="upPoint"></param>
        private void SendRectangleInfo(Point downPoint, Point upPoint)
        {
            // Each coordinate is rounded by adding 0.5 and truncating, which rounds to nearest for
            // non-negative values, and start and end are ordered per axis. Example: down (10.4,
            // 20.6) and up (3.7, 25.2) give sx 4, ex 10, sy 21, ey 25, so the rectangle is (4, 21,
            // 6, 4).
            int sx, ex;
            if (downPoint.X > upPoint.X)
            {
                sx = (int)(upPoint.X + 0.5);
                ex = (int)(downPoint.X + 0.5);
            }
            else
            {
                sx = (int)(downPoint.X + 0.5); ;
                ex = (int)(upPoint.X + 0.5);
            }

            int sy, ey;
            if (downPoint.Y > upPoint.Y)
            {
                sy = (int)(upPoint.Y + 0.5);
                ey = (int)(downPoint.Y + 0.5);
            }
            else
            {
                sy = (int)(downPoint.Y + 0.5);
                ey = (int)(upPoint.Y + 0.5);
            }

            // A zero span from a click or a very thin drag becomes 1, so the reported rectangle is
            // never empty.
            int width = (ex - sx) > 0 ? (ex - sx) : 1;
            int height = (ey - sy) > 0 ? (ey - sy) : 1;

            ImageArea_DragDrop(sx, sy, width, height);
        }

        /// <summary>
        /// スクロールバーを移動する
        /// </summary>
        /// <param name="offsetPoint">元々のスクロールバー位置</param>
        /// <param name="startPoint">ドラッグ開始時座標</param>
        /// <param name="movePoint">ドラッグ移動中座標</param>
        private void MoveScrollViewer(Point offsetPoint, Point startPoint, Point movePoint)
        {
            //スクロールバーが有効な時
            if (this.scrollViewer.ScrollableWidth > 0)
            {
                // The content follows the pointer. Dragging 40 units right from a saved offset of
                // 300 requests 260. An axis with nothing to scroll is left alone.
                var offsetX = movePoint.X - startPoint.X;
                this.scrollViewer.ScrollToHorizontalOffset(offsetPoint.X - offsetX);
            }
            if (this.scrollViewer.ScrollableHeight > 0)
            {
                var offsetY = movePoint.Y - startPoint.Y;
                this.scrollViewer.ScrollToVerticalOffset(offsetPoint.Y - offsetY);
            }
        }

        /// <summary>
        /// マウスを押していない状態に戻す
        /// </summary>
        private void ResetPoint()
        {
            // Clearing the press points stops any pan and keeps a later button up from sending a
            // rectangle.
            downPoint_Image = null;
            downPoint_Scroll = null;
            downPoint_Scroll_Offset = null;
        }

        /// <summary>
        /// 画像をクリップする
        /// </summary>
        public unsafe void ClipImage(MouseButtonEventArgs e)
        {
            // CanClip comes from the last move test, which checked the square against the bitmap
            // bounds.
            if (!this.CanClip) return;

            Point nowPoint = e.MouseDevice.GetPosition(imageArea);
            int cx = (int)nowPoint.X;
            int cy = (int)nowPoint.Y;

            // The square's top-left corner is SaveWidth / 2 left of and above the click. With a
            // click at (100, 60) and SaveWidth 30, the copy starts at (85, 45).
            int x = cx - (SaveWidth / 2);
            int y = cy - (SaveWidth / 2);
            // The destination is a new F32 image of SaveWidth by SaveWidth. Its own Stride is used
            // for the row steps below.
            var clip = new YImage(ImageType.F32, SaveWidth, SaveWidth);
            // Source address: x times 4 bytes plus y rows of ImageData.Stride. Each buffer then
            // advances by its own stride, so any row padding in either one is skipped.
            var img = (byte*)ImageData.ImageData + (x * 4) + (y * ImageData.Stride);
            var dst = (byte*)clip.ImageData;
            for (int yy = 0; yy < clip.Height; yy++)
            {
                var srcPtr = (float*)img;
                var dstPtr = (float*)dst;
                for (int xx = 0; xx < clip.Width; xx++)
                {
                    // Copies one float per pixel, clip.Width floats per row, for clip.Height rows.
                    dstPtr[xx] = srcPtr[xx];
                }
                img += ImageData.Stride;
                dst += clip.Stride;
            }
            // The new clip goes to ImageArea_ClipImage, and the control keeps no reference to it.
            ImageArea_ClipImage(clip);
        }


        #endregion
    }
}
