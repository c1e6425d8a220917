/*
 * Displays a bitmap inside a scroll viewer with a stepped zoom and a canvas of named overlay
 * shapes, and reports mouse and scroll activity to listeners. Wheel input moves an integer scale
 * key through a fixed key-to-scale table, writes the result to ImageScale, then re-scrolls so the
 * image point under the cursor stays under it. Left-button down records anchor points that the
 * mouse-move and button-up handlers consume: outside rectangle mode a drag pans the view, and in
 * rectangle mode the release raises ImageArea_DragDrop with a normalized rectangle. Overlay items
 * live both in the canvas children and in a name-keyed dictionary, and each Insert method first
 * removes any item already stored under the same name. The constructor points mainPanel's
 * DataContext at the control itself, so property changes reach the XAML bindings through
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ImageViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>コンストラクタ.
        /// </summary>
        public ImageViewControl()
        {
            InitializeComponent();
            // Bindings declared under mainPanel resolve against this control's own properties,
            // such as ImageSource, ImageScale and ScalingImageWidth, which is why the change
            // handlers below raise PropertyChanged by name.
            this.mainPanel.DataContext = this;
        }

        /// <summary>デストラクタ.
        /// </summary>
        ~ImageViewControl()
        {
            // The finalizer funnels into Dispose, whose cleanup action ends with
            // GC.SuppressFinalize.
            this.Dispose();
        }

        #region 「ImageSourceProperty」DependencyPropertyを登録
        /// <summary>表示する画像
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource ImageSource
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)this.GetValue(ImageSourceProperty); }
            set { this.SetValue(ImageSourceProperty, value); }
        }
        /// <summary>
        /// The change callback is the static OnImageSourceChanged, which casts the instance and
        /// forwards to the private overload of the same name.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(System.Windows.Media.Imaging.BitmapSource),
            typeof(ImageViewControl),
            new PropertyMetadata(OnImageSourceChanged)
        );
        #endregion

        /// <summary>縦スクロールバーの横幅を、Loaded と ScrollChanged で更新する.
        /// </summary>
        /// <remarks>
        /// 縦スクロールバーがなければ 0 になる。
        /// 縦スクロールバーがあれば、縦スクロールバーの横幅（＝縦スクロールバーの幅）。
        /// </remarks>
        private double verticalScrollBarSize = 0;

        /// <summary>横スクロールバーの縦幅を、Loaded と ScrollChanged で更新する.
        /// </summary>
        /// <remarks>
        /// 横スクロールバーがなければ 0 になる。
        /// 横スクロールバーがあれば、横スクロールバーの縦幅（＝横スクロールバーの高さ）。
        /// </remarks>
        private double horizontalScrollBarSize = 0;

        /// <summary>「 ImageSourceProperty」 が変化した.
        /// </summary>
        /// <remarks>
        /// DependencyProperty:ImageSourceProperty　の変化は、
        /// 入力側 ImageSource プロパティの変化とみなす。
        /// </remarks>
        /// <param name="obj">インスタンス</param>
        /// <param name="args">変化した値</param>
        static void OnImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControl).OnImageSourceChanged(args);
        }

        /// <summary>「ImageSource プロパティ」が変化した.
        /// </summary>
        /// <param name="args"></param>
        private void OnImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            // The new bitmap is written back as the current value, then ImageSource and both size
            // properties are announced, because the size getters read ImageSource and change with
            // it.
            this.SetCurrentValue(ImageSourceProperty, (System.Windows.Media.Imaging.BitmapSource)args.NewValue);
            // No null check is needed because PropertyChanged starts with an empty delegate; the
            // event is raised directly here rather than through OnPropertyChanged, so no
            // dispatcher marshalling takes place.
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageSource"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
        }

        /// <summary>画像上でマウスが動いた
        /// </summary>
        /// <remarks>
        /// CS_OnMouseMove_ImageRectangle1_V1
        /// </remarks>
        public event Action<int, int> ImageArea_MouseMove = delegate { };

        /// <summary>画像上でマウスの左ボタンが押された（画像上の座標）.
        /// </summary>
        public event Action<int, int> ImageArea_MouseLeftDown = delegate { };

        /// <summary>画像上にマウスドロッグしてから、リリースされたタイミング.
        /// </summary>
        /// <remarks>
        /// CS_OnDrop_ImageRectangle1_V1
        /// </remarks>
        public event Action<int, int, int, int> ImageArea_DragDrop = delegate { };

        #region 「ImageScaleProperty」DependencyPropertyを登録
        /// <summary>
        /// 画像の拡大率
        /// float とかではなく double です
        /// </summary>
        public double ImageScale
        {
            get { return (double)this.GetValue(ImageScaleProperty); }
            set { this.SetValue(ImageScaleProperty, value); }
        }
        /// <summary>
        /// The default of 0.5 equals scaleDic[-2], the starting value of scaleKey, so key and scale
        /// agree before any wheel input.
        /// </summary>
        public static readonly DependencyProperty ImageScaleProperty = DependencyProperty.Register(
            "ImageScale",
            typeof(double),
            typeof(ImageViewControl),
            new PropertyMetadata(0.5d, OnImageScaleChanged)
        );
        static void OnImageScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControl).OnImageScaleChanged(args);
        }

        private void OnImageScaleChanged(DependencyPropertyChangedEventArgs args)
        {
            // Same pattern as the image handler: the new scale is announced together with
            // ScalingImageWidth and ScalingImageHeight so bound sizes re-evaluate.
            this.SetCurrentValue(ImageScaleProperty, (double)args.NewValue);
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScale"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
        }

        /// <summary>画像横幅.
        /// </summary>
        /// <remarks>ZZMAGNIFYWIDTH</remarks>
        public double ScalingImageWidth
        {
            get
            {
                // With no image both sizes are 0; otherwise the getter returns the bitmap size in
                // device-independent units, and ImageScale does not enter the calculation.
                if (this.ImageSource == null) { return 0; }
                return this.ImageSource.Width;
            }
        }

        /// <summary>画像縦幅.
        /// </summary>
        /// <remarks>ZZMAGNIFYHEIGHT</remarks>
        public double ScalingImageHeight
        {
            get
            {
                if (this.ImageSource == null) { return 0; }
                return this.ImageSource.Height;
            }
        }
        #endregion

        #region 「ImageScaleMinProperty」DependencyPropertyを登録
        /// <summary>
        /// 画像の最小拡大率
        /// </summary>
        public double ImageScaleMin
        {
            get { return (double)this.GetValue(ImageScaleMinProperty); }
            set { this.SetValue(ImageScaleMinProperty, value); }
        }
        /// <summary>
        /// Default minimum scale is 0.1; Image_MouseWheel overwrites this value on every wheel
        /// event according to the image size.
        /// </summary>
        public static readonly DependencyProperty ImageScaleMinProperty = DependencyProperty.Register(
            "ImageScaleMin",
            typeof(double),
            typeof(ImageViewControl),
            new PropertyMetadata(0.1d, OnImageScaleMinChanged)
        );
        static void OnImageScaleMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControl).OnImageScaleMinChanged(args);
        }

        private void OnImageScaleMinChanged(DependencyPropertyChangedEventArgs args)
        {
            // Like the other scale settings, the callback only writes the value back and announces
            // its own name; it does not touch scaleKey.
            this.SetCurrentValue(ImageScaleMinProperty, (double)args.NewValue);
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMin"));
        }
        #endregion

        #region 「ImageScaleMaxProperty」DependencyPropertyを登録
        /// <summary>画像の最大拡大率
        /// </summary>
        public double ImageScaleMax
        {
            get { return (double)this.GetValue(ImageScaleMaxProperty); }
            set { this.SetValue(ImageScaleMaxProperty, value); }
        }
        public static readonly DependencyProperty ImageScaleMaxProperty = DependencyProperty.Register(
            "ImageScaleMax",
            typeof(double),
            typeof(ImageViewControl),
            new PropertyMetadata(10d, OnImageScaleMaxChanged)
        );
        static void OnImageScaleMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControl).OnImageScaleMaxChanged(args);
        }

        private void OnImageScaleMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.SetCurrentValue(ImageScaleMaxProperty, (double)args.NewValue);
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMax"));
        }
        #endregion
        #region 「ImageScaleStepProperty」DependencyPropertyを登録
        /// <summary>
        /// 画像の拡大・縮小の単位
        /// </summary>
        public double ImageScaleStep
        {
            get { return (double)this.GetValue(ImageScaleStepProperty); }
            set { this.SetValue(ImageScaleStepProperty, value); }
        }
        /// <summary>
        /// Default step is 0.05; its callback follows the same write-back and notify pattern as
        /// ImageScaleMin and ImageScaleMax.
        /// </summary>
        public static readonly DependencyProperty ImageScaleStepProperty = DependencyProperty.Register(
            "ImageScaleStep",
            typeof(double),
            typeof(ImageViewControl),
            new PropertyMetadata(0.05d, OnImageScaleStepChanged)
        );
        static void OnImageScaleStepChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewControl).OnImageScaleStepChanged(args);
        }

        private void OnImageScaleStepChanged(DependencyPropertyChangedEventArgs args)
        {
            this.SetCurrentValue(ImageScaleStepProperty, (double)args.NewValue);
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleStep"));
        }
        #endregion


        /// <summary>ビューコントロール上の四角形自動選択モードか否か、
        /// </summary>
        /// <remarks>
        /// ・自動選択を行う画面でビューコントロールを利用する場合はtrue。
        ///   この時、自動領域選択の操作（ドラッグドロップしたらイベントを実行）。
        /// ・そうでない時はfalse。
        ///   この時はinitialValueがfalseで未設定のまま利用されるのでOK
        /// </remarks>
        private bool isRectangleMode = false;

        /// <summary>「IsShowImageRectangle.」ビューコントロール上の四角形自動選択モードか否か
        /// </summary>
        public bool IsRectangleMode
        {
            get
            {
                // The mode is read at mouse-move and button-up time, so switching it during a drag
                // takes effect at the next event.
                return this.isRectangleMode;
            }

            set
            {
                this.isRectangleMode = value;
            }
        }

        /// <summary>
        /// Maps integer zoom keys to scale factors. Keys run without gaps from -13 to 11, and key 0
        /// is 1.0. One wheel notch moves one key, for example from -2 (0.5) up to -1 (0.75) or down
        /// to -3 (0.33). GetScaleValue indexes the table directly, so scaleKey has to stay inside
        /// this key range.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, double> scaleDic = new System.Collections.Generic.Dictionary<int, double>
        {
            { -13, 0.010d },
            { -12, 0.014d },
            { -11, 0.021d },
            { -10, 0.031d },
            { -09, 0.042d },
            { -08, 0.062d },
            { -07, 0.083d },
            { -06, 0.125d },
            { -05, 0.167d },
            { -04, 0.250d },
            { -03, 0.330d },
            { -02, 0.500d },
            { -01, 0.750d },
            { 00, 1.000d },
            { 01, 1.250d },
            { 02, 1.500d },
            { 03, 2.000d },
            { 04, 3.000d },
            { 05, 4.000d },
            { 06, 6.000d },
            { 07, 8.000d },
            { 08, 12.000d },
            { 09, 16.000d },
            { 10, 24.000d },
            { 11, 32.000d }
        };

        /// <summary>
        /// Current zoom key; it starts at -2 (0.5), matching the default of ImageScale.
        /// </summary>
        private int scaleKey = -2;
        /// <summary>
        /// Base Z-index that is added to each overlay's zindexOffset: the Add methods pass 0 and so
        /// place items at 5, while an offset of -2 gives 3.
        /// </summary>
        private int defaultZIndexOffset = 5;
        /// <summary>
        /// Lower bound for scaleKey, reset to -13 or -6 by the wheel handler according to image
        /// size. C# has no octal literals, so -013 is -13 and 011 is 11.
        /// </summary>
        private int scaleMinKey = -013;
        /// <summary>
        /// Upper bound used by SetScaleKey; it equals the highest key in scaleDic.
        /// </summary>
        private int scaleMaxKey = 011;

        public int ScaleMin
        {
            get
            {
                // The lower key bound is the current scaleMinKey, so it follows whatever the most
                // recent wheel event chose.
                return this.GetScaleKeyMinMax().Item1;
            }
        }

        public int ScaleMax
        {
            get
            {
                // The upper key bound comes from the last entry enumerated from scaleDic (11 with
                // this initializer), not from scaleMaxKey.
                return this.GetScaleKeyMinMax().Item2;
            }
        }

        public int ScaleKey
        {
            get
            {
                return this.scaleKey;
            }
            set
            {
                // Assigning the key it already holds does nothing, so no scale update or
                // notification follows. Clamping runs after the assignment: with ScaleMin at -6,
                // setting -9 stores -6 and ImageScale becomes 0.125.
                if (this.scaleKey != value)
                {
                    this.scaleKey = value;
                    if (this.ScaleKey < this.ScaleMin) { this.scaleKey = this.ScaleMin; }
                    if (this.ScaleMax < this.ScaleKey) { this.scaleKey = this.ScaleMax; }
                    // Writing ImageScale goes through the dependency property, so its change
                    // callback raises the notifications for bindings.
                    this.ImageScale = this.GetScaleValue();
                }
            }
        }

        /// <summary>ビューコントロールが、ローディング完了した.
        /// </summary>
        /// <remarks>
        /// CS_Ctor_ImageViewControl_V1
        /// </remarks>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">EventArgs of Loaded event</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The template parts are looked up by their standard names to record the scroll bar
            // sizes at load. scrollViewer_ScrollChanged later refreshes the same fields from
            // ActualWidth and ActualHeight.
            ScrollBar vsb = (ScrollBar)this.scrollViewer.Template.FindName("PART_VerticalScrollBar", this.scrollViewer);
            verticalScrollBarSize = vsb.Width;
            ScrollBar hsb = (ScrollBar)this.scrollViewer.Template.FindName("PART_HorizontalScrollBar", this.scrollViewer);
            horizontalScrollBarSize = hsb.Height;
        }
        /// <summary>画像領域上でマウスホイールが動かされた
        /// </summary>
        /// <remarks>
        /// CS_OnMouseWheel_ImageRectangle1_V1
        /// </remarks>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">rEventArgs Of mouse wheel event　が動いた向きと距離が入ったイベントオブジェクト</param>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Both positions are captured before the zoom changes: one in image-area coordinates,
            // the other relative to the visible viewport.
            System.Windows.Point mousePointInImage = e.MouseDevice.GetPosition(this.imageArea);
            System.Windows.Point mousePointInScroll = e.MouseDevice.GetPosition(this.scrollViewer);

            // The old scale lets the scroll correction below run only when the zoom actually
            // changed, and not when the key is already at a bound.
            double oldValue = this.ImageScale;

            // The larger image side chooses the zoom floor. A 6000×4000 image allows keys down to
            // -13 (scale 0.010), while a 3000×2000 image stops at -6 (0.125). ImageScaleMin is set
            // alongside so bindings can show the floor.
            if ((ImageSource.Width > ImageSource.Height ? ImageSource.Width : ImageSource.Height) > 5000)
            {
                this.ImageScaleMin = 0.01d;
                this.scaleMinKey = -13;
            }
            else
            {
                this.ImageScaleMin = 0.1d;
                this.scaleMinKey = -6;
            }
            // Integer division turns the wheel delta into key steps: a standard notch of ±120
            // moves one key and ±240 moves two, while a delta under 120 in magnitude moves none.
            // SetScaleKey clamps the result to the current key range.
            this.SetScaleKey(e.Delta / 120);
            this.ImageScale = this.GetScaleValue();

            if (oldValue != this.ImageScale)
            {
                // Content size at the new zoom, used for the upper clamp of the scroll offsets.
                double newImageWidth = this.ImageSource.Width * this.ImageScale;
                double newImageHeight = this.ImageSource.Height * this.ImageScale;
                // The image-area point times the new scale gives that point's content position at
                // the new zoom. Subtracting the cursor's viewport position gives the offset that
                // keeps the same point under the cursor. Example: x 200 at scale 2 lies at 400,
                // and with the cursor at 150 the new horizontal offset is 250.
                double offUpLeftX = mousePointInImage.X * this.ImageScale;
                double offUpLeftY = mousePointInImage.Y * this.ImageScale;
                double toImageLeft = offUpLeftX - mousePointInScroll.X;
                // The offset is clamped between 0 and the new content width minus one minus the
                // viewport width. With a content width of 1000 and a viewport of 400, the limit is
                // 599.
                double scrollMarginHorizontal = newImageWidth - 1 - this.scrollViewer.ViewportWidth;
                if (toImageLeft < 0)
                {
                    toImageLeft = 0;
                }
                else if (scrollMarginHorizontal < toImageLeft)
                {
                    toImageLeft = scrollMarginHorizontal;
                }
                // The same calculation and clamp, applied to the vertical axis with heights.
                double toImageTop = offUpLeftY - mousePointInScroll.Y;
                double scrollMarginVertical = newImageHeight - 1 - this.scrollViewer.ViewportHeight;
                if (toImageTop < 0)
                {
                    toImageTop = 0;
                }
                else if (scrollMarginVertical < toImageTop)
                {
                    toImageTop = scrollMarginVertical;
                }
                // Both offsets are applied only after both are computed, so neither axis reads the
                // other axis's new offset.
                this.scrollViewer.ScrollToHorizontalOffset(toImageLeft);
                this.scrollViewer.ScrollToVerticalOffset(toImageTop);
            }
            // Marks the wheel event as handled so it does not also scroll the viewer.
            e.Handled = true;
        }

        /// <summary>ビューのスケールキーを変更する.
        /// </summary>
        /// <remarks>CS_SetImageScaleValue_ImageViewControl_V1</remarks>
        /// <param name="delta">デルタ値</param>
        /// <param name="suspendChangeEvent">イベント停止用か否か</param>
        private void SetScaleKey(int delta, bool suspendChangeEvent = false)
        {
            int oldValue = this.scaleKey;
            // The key is shifted by delta and clamped to [scaleMinKey, scaleMaxKey]. Example: key
            // -5 with delta -3 gives -8, which becomes -6 when the floor is -6.
            this.scaleKey += delta;
            if (this.scaleKey < this.scaleMinKey)
            {
                this.scaleKey = this.scaleMinKey;
            }
            if (this.scaleKey > this.scaleMaxKey)
            {
                this.scaleKey = this.scaleMaxKey;
            }
            // ImageScale is written only when the key actually moved, so a wheel turn at a bound
            // produces no change notification.
            if (oldValue != this.scaleKey)
            {
                this.ImageScale = this.GetScaleValue();
            }
        }

        /// <summary>
        /// 最小拡大率と最大拡大率の一覧
        /// </summary>
        /// <remarks>CS_GetMinMaxOfKeyValue_ImageViewControl_V1</remarks>
        /// <returns>Tuple(Item1は最小拡大率、Item2は最大率)</returns>
        private Tuple<int, int> GetScaleKeyMinMax()
        {
            // Item1 follows scaleMinKey; Item2 is the last key of scaleDic.
            return new Tuple<int, int>(this.scaleMinKey, this.scaleDic.Last().Key);
        }

        /// <summary>ビューのスケール変更値から実データのスケール値を取得する.
        /// </summary>
        /// <remarks>
        /// CS_GetScaleValue_ImageViewControl_V1
        /// scaleKey　が連動している、scaleValue（スケールの数値）を求める
        /// </remarks>
        /// <returns>変更値</returns>
        private double GetScaleValue()
        {
            // A direct indexer lookup; a key outside the table would throw KeyNotFoundException,
            // which is why every writer of scaleKey clamps first.
            return this.scaleDic[this.scaleKey];
        }

        /// <summary>ビューのイメージ上でマウスが動いた.
        /// </summary>
        /// <remarks>
        /// CS_OnMouseMove_ImageRectangle1_V1
        /// </remarks>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point pointInImage = e.MouseDevice.GetPosition(this.imageArea);

            // The position is truncated toward zero before ImageArea_MouseMove is raised. That
            // event fires on every move regardless of button state or mode.
            int imageX = (int)pointInImage.X;
            int imageY = (int)pointInImage.Y;
            this.ImageArea_MouseMove(imageX, imageY);

            // Clearing the anchors while the left button is up ends a pan whose release never
            // reached Image_MouseLeftButtonUp. A later pressed move then does nothing until a new
            // button-down.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // ボタンが離されていれば、ドラッグ位置をリセットする。
                this.ResetPoint();
            }
            // Panning needs both the viewport point and the scroll offsets captured at
            // button-down. In rectangle mode the drag only selects, and the view stays where it
            // is.
            if (isRectangleMode == false && this.downPoint_Scroll != null && this.downPoint_Scroll_Offset != null)
            {

                // ドラッグした分だけスクロールする
                System.Windows.Point pointInScroll = e.MouseDevice.GetPosition(this.scrollViewer);
                // Each move is measured from the original press point, not from the previous move,
                // so pointer movement does not accumulate rounding from step to step.
                MoveScrollViewer(this.downPoint_Scroll_Offset.Value, this.downPoint_Scroll.Value, pointInScroll);
            }
        }

        /// <summary>指定座標へビューのスクロールバーの値を設定する。
        /// </summary>
        /// <remarks>CS_ChangeViewLocation_ImageViewControl_V1</remarks>
        /// <param name="x">x座標（横）</param>
        /// <param name="y">y座標（縦）</param>
        public void ChangeViewLocation(double? x, double? y)
        {
            // Each axis is optional: null leaves that offset untouched, and a value is an absolute
            // offset in scroll-viewer units.
            if (x.HasValue)
            {
                this.scrollViewer.ScrollToHorizontalOffset(x.Value);
            }
            if (y.HasValue)
            {
                this.scrollViewer.ScrollToVerticalOffset(y.Value);
            }
        }

        /// <summary>指定されたオフセットだけビューコントロールのスクロールを移動する。
        /// </summary>
        /// <remarks>CS_AddViewLocationOffset_ImageViewControl_V1</remarks>
        /// <param name="x">x座標（横）</param>
        /// <param name="y">y座標（縦）</param>
        public void AddViewLocationOffset(double? x, double? y)
        {
            // The relative counterpart: null skips the axis, and a value is added to the current
            // offset, so 100 with an offset of 250 scrolls to 350.
            if (x.HasValue)
            {
                this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset + x.Value);
            }
            if (y.HasValue)
            {
                this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset + y.Value);
            }
        }

        /// <summary>ビューのスクロールバーの状態が変わった.
        /// </summary>
        /// <remarks>CS_OnScrollChanged_ImageViewControl_V1</remarks>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // With no image there is nothing to map, so listeners receive two null rectangles and
            // the scroll bar sizes are not refreshed.
            if (this.ImageSource == null)
            {
                this.ScrollChanged(null, null);
                return;
            }
            // ActualWidth and ActualHeight are used because a collapsed bar reports 0, and that 0
            // decides below whether the axis counts as scrolled.
            ScrollBar vsb = (ScrollBar)this.scrollViewer.Template.FindName("PART_VerticalScrollBar", this.scrollViewer);
            verticalScrollBarSize = vsb.ActualWidth;
            ScrollBar hsb = (ScrollBar)this.scrollViewer.Template.FindName("PART_HorizontalScrollBar", this.scrollViewer);
            horizontalScrollBarSize = hsb.ActualHeight;

            double left = 0;
            double top = 0;

            double width = ImageSource.Width;   // 画像の横幅（デバイス非依存単位）.
            double height = ImageSource.Height; // 画像の縦幅（デバイス非依存単位）.
            // When a horizontal bar is shown, the visible part is converted to image units by
            // dividing by the scale: offset 300 and viewport 400 at scale 2 give left 150 and
            // width 200. Without the bar, the whole image width is reported starting from 0.
            if (0 < horizontalScrollBarSize)
            {
                left = this.scrollViewer.HorizontalOffset / ImageScale;
                width = this.scrollViewer.ViewportWidth / ImageScale;
            }
            if (0 < verticalScrollBarSize)
            {
                top = this.scrollViewer.VerticalOffset / ImageScale;
                height = this.scrollViewer.ViewportHeight / ImageScale;
            }
            // The first rectangle stays in scroll-viewer units, which are the offsets
            // ChangeViewLocation(double, double) accepts; the second is the visible region in
            // image units.
            Rect scrollViewerRect = new Rect(this.scrollViewer.HorizontalOffset, this.scrollViewer.VerticalOffset,
                this.scrollViewer.ViewportWidth, this.scrollViewer.ViewportHeight);
            Rect imageViewerRect = new Rect(left, top, width, height);

            ScrollChanged(scrollViewerRect, imageViewerRect);
        }

        /// <summary>
        /// Scrolls to the given offsets (those ScrollChanged reports in its first rectangle), so another view can
        /// follow this one.
        /// </summary>
        public void ChangeViewLocation(double horizontalOffset, double verticalOffset)
        {
            this.scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            this.scrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        // 画像上をクリックしたとき
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Three anchors are captured for the gesture: the image-area point for a selection
            // rectangle, and the viewport point and scroll offsets for panning.
            this.downPoint_Image = e.MouseDevice.GetPosition(this.imageArea);
            this.downPoint_Scroll = e.MouseDevice.GetPosition(this.scrollViewer);
            this.downPoint_Scroll_Offset = new System.Windows.Point(this.scrollViewer.HorizontalOffset, this.scrollViewer.VerticalOffset);
            // Listeners get the press position in image-area coordinates, truncated to ints, in
            // every mode.
            this.ImageArea_MouseLeftDown((int)this.downPoint_Image.Value.X, (int)this.downPoint_Image.Value.Y);
        }

        // 画像上をリリースしたとき
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A rectangle is sent only in rectangle mode and only while a button-down anchor still
            // exists. The anchors are cleared afterwards in every mode.
            if (isRectangleMode && downPoint_Image != null)
            {
                System.Windows.Point upPointInImage = e.MouseDevice.GetPosition(this.imageArea);
                SendRectangleInfo(downPoint_Image.Value, upPointInImage);
            }
            // リリース時で共通にした。
            ResetPoint();
        }

        // 二点の値を情報に格納したうえでイベントを発火させる。
        /// <summary>
        /// DragDropされた四角形の情報をプロパティーに格納し、
        /// イベントを発火させる.
        /// </summary>
        /// <remarks>
        /// CS_OnDrop_ImageRectangle1_V1
        /// </remarks>
        /// <param name="downPoint">ドラックした開始場所</param>
        /// <param name="upPoint">リリースされた場所</param>
        private void SendRectangleInfo(System.Windows.Point downPoint, System.Windows.Point upPoint)
        {
            int left;
            int right;
            // The corners are ordered so that left ≤ right whichever way the drag went, and each
            // coordinate is rounded by adding 0.5 and truncating.
            if (downPoint.X > upPoint.X)
            {
                left = (int)(upPoint.X + 0.5);
                right = (int)(downPoint.X + 0.5);
            }
            else
            {
                left = (int)(downPoint.X + 0.5);
                right = (int)(upPoint.X + 0.5);
            }
            int top;
            int bottom;
            if (downPoint.Y > upPoint.Y)
            {
                top = (int)(upPoint.Y + 0.5);
                bottom = (int)(downPoint.Y + 0.5);
            }
            else
            {
                top = (int)(downPoint.Y + 0.5);
                bottom = (int)(upPoint.Y + 0.5);
            }
            // A zero span becomes 1, so a click without movement still reports a 1×1 rectangle.
            // Example: down (10.6, 20.2) and up (3.4, 25.9) give left 3, right 11, top 20 and
            // bottom 26, so width 8 and height 6.
            int width = 0 < right - left ? right - left : 1;
            int height = 0 < bottom - top ? bottom - top : 1;
            this.ImageArea_DragDrop(left, top, width, height);
        }

        // ビューコントロールのスクロールビューを 開始座標の移動分ずらす
        /// <summary>
        /// 矩形選択以外のスクロールさせたいとき
        ///  ビューコントロールのスクロールビューをドラッグしてスクロールを移動させる
        /// </summary>
        /// <remarks>
        /// CS_LtoR_ImageViewControl_V1
        /// 
        /// </remarks>
        /// <param name="offsetPoint">Point of previous scroll offset</param>
        /// <param name="startPoint">Point of previous start</param>
        /// <param name="movePoint">Point of current move</param>
        private void MoveScrollViewer(System.Windows.Point offsetPoint, System.Windows.Point startPoint, System.Windows.Point movePoint)
        {
            // An axis moves only when it has room to scroll. The new offset is the offset at the
            // press minus the pointer movement, so the content follows the pointer: offset 100,
            // press at x 50 and pointer now at 80 scroll to 70.
            if (0 < this.scrollViewer.ScrollableWidth)
            {
                double xMove = movePoint.X - startPoint.X;
                this.scrollViewer.ScrollToHorizontalOffset(offsetPoint.X - xMove);
            }
            if (0 < this.scrollViewer.ScrollableHeight)
            {
                double yMove = movePoint.Y - startPoint.Y;
                this.scrollViewer.ScrollToVerticalOffset(offsetPoint.Y - yMove);
            }
        }

        // 画像 のドラッグに関係する位置情報のリセットを共通化する。
        /// <summary>
        /// 画像 のドラッグに関係する位置情報のリセットを共通化する。
        /// </summary>
        /// <remarks>
        /// CS_ComonSebi_ImageViewControl_V1
        /// </remarks>
        private void ResetPoint()
        {
            // Clearing all three anchors ends both panning and any pending rectangle.
            this.downPoint_Image = null;
            this.downPoint_Scroll = null;
            this.downPoint_Scroll_Offset = null;
        }

        #region 「四角形データ類」

        /// <summary>
        /// Anchors captured at left-button down, where null means no gesture is active. The image
        /// point feeds SendRectangleInfo; the viewport point and offsets feed MoveScrollViewer.
        /// </summary>
        private System.Windows.Point? downPoint_Image = null;
        private System.Windows.Point? downPoint_Scroll = null;
        private System.Windows.Point? downPoint_Scroll_Offset = null;

        #endregion「四角形データ類」


        /// <summary>枠線を設置する。
        /// </summary>
        /// <remarks>CS_SetImageFrame_ImageViewControl_V1</remarks>
        /// <param name="name">枠線の名前.</param>
        /// <param name="x">x座標(左)</param>
        /// <param name="y">y座標(上)</param>
        /// <param name="width">枠の横幅</param>
        /// <param name="height">枠の縦幅</param>
        /// <param name="thickness">枠線の太さ</param>
        /// <param name="color">枠の色</param>
        public void AddBorder(string name, double x, double y, double width, double height, double thickness, System.Windows.Media.Color color)
        {
            // Each Add method is its Insert counterpart with Z-index offset 0, which gives Z-index
            // 5.
            this.InsertBorder(0, name, x, y, width, height, thickness, color);
        }

        /// <summary>枠線を、指定した位置に設置する
        /// </summary>
        /// <remarks>CS_InsertImageFrame_ImageViewControl_V1</remarks>
        /// <param name="zindexOffset">Z-Index</param>
        /// <param name="name">枠線の名前.</param>
        /// <param name="x">x座標(左).</param>
        /// <param name="y">y座標(上).</param>
        /// <param name="width">枠の横幅.</param>
        /// <param name="height">枠の縦幅.</param>
        /// <param name="thickness">枠線の太さ.</param>
        /// <param name="color">枠の色.</param>
        public void InsertBorder(int zindexOffset, string name, double x, double y, double width, double height,
            double thickness, System.Windows.Media.Color color)
        {
            // Removing any item of the same name first lets a repeat call replace it. Without this
            // step, the dictionary Add below would throw on the duplicate key while the old
            // element stayed on the canvas.
            this.RemoveCanvasItem(name);

            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            border.Width = width;
            border.Height = height;
            // The border draws only an outline in the given colour and thickness; x and y place
            // its top-left corner in canvas coordinates.
            border.BorderBrush = new System.Windows.Media.SolidColorBrush(color);
            border.BorderThickness = new System.Windows.Thickness(thickness);
            System.Windows.Controls.Canvas.SetLeft(border, x);
            System.Windows.Controls.Canvas.SetTop(border, y);
            System.Windows.Controls.Panel.SetZIndex(border, this.defaultZIndexOffset + zindexOffset);
            this.canvas.Children.Add(border);
            // Each item is held in both the canvas and canvasElementDic, and every later lookup,
            // move or removal by name goes through the dictionary.
            this.canvasElementDic.Add(name, border);
        }

        /// <summary>四角形（ベタ塗り）を設置する。
        /// </summary>
        /// <remarks>CS_SetImageRectangle_ImageViewControl_V1</remarks>
        /// <param name="name">矩形の名前.</param>
        /// <param name="x">x座標（左）.</param>
        /// <param name="y">y座標（上）.</param>
        /// <param name="width">横幅.</param>
        /// <param name="height">縦幅.</param>
        /// <param name="color">色.</param>
        public void AddRectangle(string name, double x, double y, double width, double height,
            System.Windows.Media.Color color)
        {
            this.InsertRectangle(0, name, x, y, width, height, color);
        }

        /// <summary>四角形（塗り、枠線あり・なし）を設置する。
        /// </summary>
        /// <param name="name">矩形の名前.</param>
        /// <param name="x">x座標（左）.</param>
        /// <param name="y">y座標（上）.</param>
        /// <param name="width">横幅.</param>
        /// <param name="height">縦幅.</param>
        /// <param name="fillColor">塗りの色.</param>
        /// <param name="isBorder">枠線を付けるか否か.</param>
        /// <param name="thickness">枠線の太さ.</param>
        /// <param name="borderColor">枠線の色.</param>
        public void AddRectangle(string name, double x, double y, double width, double height,
            System.Windows.Media.Color fillColor, bool isBorder, double thickness, System.Windows.Media.Color borderColor)
        {
            // The filled rectangle is inserted first and then fetched by name to add the stroke;
            // the cast holds because InsertRectangle has just stored a Rectangle under that name.
            this.InsertRectangle(0, name, x, y, width, height, fillColor);
            if (isBorder)
            {
                System.Windows.Shapes.Rectangle rectangle = (System.Windows.Shapes.Rectangle)this.canvasElementDic[name];
                rectangle.Stroke = new System.Windows.Media.SolidColorBrush(borderColor);
                rectangle.StrokeThickness = thickness;
            }
        }

        /// <summary>ビューに四角形（ベタ塗り）を設置する
        /// </summary>
        /// <remarks>CS_InsertImageRectangle_ImageViewControl_V1</remarks>
        /// <param name="zindexOffset">Z-Index</param>
        /// <param name="name">矩形の名前</param>
        /// <param name="x">x座標（左）.</param>
        /// <param name="y">y座標（上）.</param>
        /// <param name="width">横幅.</param>
        /// <param name="height">縦幅.</param>
        /// <param name="color">色.</param>
        public void InsertRectangle(int zindexOffset, string name, double x, double y, double width, double height,
            System.Windows.Media.Color color)
        {
            // The same replace-by-name rule as InsertBorder applies before the filled rectangle is
            // created.
            this.RemoveCanvasItem(name);

            System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.Width = width;
            rectangle.Height = height;
            rectangle.Fill = new System.Windows.Media.SolidColorBrush(color);
            System.Windows.Controls.Canvas.SetLeft(rectangle, x);
            System.Windows.Controls.Canvas.SetTop(rectangle, y);
            System.Windows.Controls.Panel.SetZIndex(rectangle, this.defaultZIndexOffset + zindexOffset);
            this.canvas.Children.Add(rectangle);
            this.canvasElementDic.Add(name, rectangle);
        }


        /// <summary>円をビューに設置する。
        /// </summary>
        /// <remarks>CS_SetImageCircle_ImageViewControl_V1</remarks>
        /// <param name="name">円の名前.</param>
        /// <param name="centerX">円の中心のx座標.</param>
        /// <param name="centerY">円の中心のy座標.</param>
        /// <param name="width">円の横幅.</param>
        /// <param name="height">円の縦幅.</param>
        /// <param name="color">円の色.</param>
        public void AddCircle(string name, double centerX, double centerY, double width, double height,
            System.Windows.Media.Color color)
        {
            this.InsertCircle(0, name, centerX, centerY, width, height, color);
        }

        /// <summary>円を、指定した位置に設置する。
        /// </summary>
        /// <remarks>CS_InsertImageCircle_ImageViewControl_V1</remarks>
        /// <param name="zindexOffset">Z-Index</param>
        /// <param name="name">円の名前.</param>
        /// <param name="centerX">円の中心のx座標.</param>
        /// <param name="centerY">円の中心のy座標.</param>
        /// <param name="width">円の横幅.</param>
        /// <param name="height">円の縦幅.</param>
        /// <param name="color">円の色.</param>
        public void InsertCircle(int zindexOffset, string name, double centerX, double centerY, double width, double height,
            System.Windows.Media.Color color)
        {
            this.RemoveCanvasItem(name);

            System.Windows.Shapes.Ellipse ellipse = new System.Windows.Shapes.Ellipse();
            ellipse.Width = width;
            ellipse.Height = height;
            ellipse.Fill = new System.Windows.Media.SolidColorBrush(color);
            // The centre is converted to a top-left position: centre x 100 with width 40 places
            // the left edge at 80.
            System.Windows.Controls.Canvas.SetLeft(ellipse, centerX-(width/2));
            System.Windows.Controls.Canvas.SetTop(ellipse, centerY-(height/2));
            System.Windows.Controls.Panel.SetZIndex(ellipse, this.defaultZIndexOffset + zindexOffset);
            this.canvas.Children.Add(ellipse);
            this.canvasElementDic.Add(name, ellipse);
        }

        /// <summary>任意のサイズで画像を、ビューコントロールに設置する。
        /// </summary>
        /// <remarks>ZA_1AD90D_V1</remarks>
        /// <param name="name">設置する画像の名前</param>
        /// <param name="x">座標（左）</param>
        /// <param name="y">座標（上）</param>
        /// <param name="width">画像の横幅</param>
        /// <param name="height">画像の縦幅</param>
        /// <param name="image">対象画像。</param>
        public void AddImage(string name, double x, double y, double width, double height, ref System.Windows.Controls.Image image)
        {
            this.InsertImage(0, name, x, y, width, height, ref image);
        }

        /// <summary>ビューコントロールに、任意のサイズで画像を設置する。
        /// </summary>
        /// <remarks>CS_InsertImage_ImageViewControl_V1</remarks>
        /// <param name="zindexOffset">Z-Index</param>
        /// <param name="name">名前（キー）</param>
        /// <param name="x">座標（左）.</param>
        /// <param name="y">座標（上）.</param>
        /// <param name="width">画像の横幅</param>
        /// <param name="height">画像の縦幅</param>
        /// <param name="image">対象画像</param>
        public void InsertImage(int zindexOffset, string name, double x, double y, double width, double height, ref System.Windows.Controls.Image image)
        {
            // The caller's own Image element is positioned and added, so it must not already
            // belong to another parent panel, or the Add below throws.
            this.RemoveCanvasItem(name);

            // xとｙで座標決める。
            System.Windows.Controls.Canvas.SetLeft(image, x);
            System.Windows.Controls.Canvas.SetTop(image, y);

            System.Windows.Controls.Panel.SetZIndex(image, this.defaultZIndexOffset + zindexOffset);
            this.canvas.Children.Add(image);
            this.canvasElementDic.Add(name, image);
        }

        /// <summary>ビューに設置した項目のコレクション
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.UIElement> canvasElementDic
            = new System.Collections.Generic.Dictionary<string, System.Windows.UIElement>();

        /// <summary>ビューコントロールから、指定したキーでコレクションから設置したオブジェクトを取得する。
        /// </summary>
        /// <remarks>CS_GetCanvasItem_ImageViewControl_V1</remarks>
        /// <param name="name">Key</param>
        /// <returns>取得したデータ</returns>
        public System.Windows.UIElement GetCanvasItem(string name)
        {
            // An unknown name gives null instead of throwing.
            if (this.canvasElementDic.ContainsKey(name))
            {
                return this.canvasElementDic[name];
            }
            return null;
        }

        /// <summary>ビューコントロールのキー項目を、指定した座標（左上）へ移動する。
        /// </summary>
        /// <param name="name">移動する項目名.</param>
        /// <param name="x">x座標（左）.</param>
        /// <param name="y">y座標（上）.</param>
        public void MoveCanvasItems(string name, double x, double y)
        {
            // An unknown name is ignored. x and y set the top-left canvas position, so a circle
            // moved here is placed by its corner, not its centre.
            if (this.canvasElementDic.ContainsKey(name))
            {
                System.Windows.Controls.Canvas.SetLeft(this.canvasElementDic[name], x);
                System.Windows.Controls.Canvas.SetTop(this.canvasElementDic[name], y);
            }
        }

        /// <summary>ビューコントロールのキー項目を廃棄する。
        /// </summary>
        /// <remarks>CS_RemoveCanvasItem_ImageViewControl_V1</remarks>
        /// <param name="name">廃棄する項目名.</param>
        public void RemoveCanvasItem(string name)
        {
            // The item is removed from both the canvas and the dictionary; an unknown name does
            // nothing.
            if (this.canvasElementDic.ContainsKey(name))
            {
                this.canvas.Children.Remove(this.canvasElementDic[name]);
                this.canvasElementDic.Remove(name);
            }
        }

        /// <summary>ビューコントロールを初期化する
        /// </summary>
        /// <remarks>CS_ResetCanvas_ImageViewControl_V1</remarks>
        public void ResetCanvas()
        {
            // Only elements registered through the Insert methods are removed, and any other
            // canvas children stay. The dictionary is cleared after the loop because it cannot
            // change while being enumerated.
            foreach(KeyValuePair<string, System.Windows.UIElement> item in this.canvasElementDic)
            {
                this.canvas.Children.Remove(item.Value);
            }
            this.canvasElementDic.Clear();
        }

        /// <summary>ビューコントロールから座標値で指定した項目キーを取得する。
        /// </summary>
        /// <remarks>CS_GetCanvasItemName_ImageViewControl_V1</remarks>
        /// <param name="x">x座標.</param>
        /// <param name="y">y座標.</param>
        /// <param name="nameList">ビューコントロール上の指定した座標にある全項目のキー.</param>
        /// <param name="elementList">ビューコントロール上の指定した座標にある全項目.</param>
        /// <returns>True(要素あり)、False(要素なし)</returns>
        public bool GetCanvasItemNameFromPoint(int x, int y,
            out System.Collections.Generic.List<string> nameList,
            out System.Collections.Generic.List<System.Windows.IInputElement> elementList)
        {
            elementList = new System.Collections.Generic.List<System.Windows.IInputElement>();
            nameList = new System.Collections.Generic.List<string>();

            // InputHitTest returns the topmost hit-testable element at that canvas point, or null
            // when nothing is there.
            System.Windows.IInputElement canvasItem = this.canvas.InputHitTest(new System.Windows.Point(x, y));
            if (canvasItem == null)
            {
                return false;
            }

            //// ビューコントロール上の座標から、それにマッチする項目を探す。
            foreach (KeyValuePair<string, System.Windows.UIElement> item in this.canvasElementDic)
            {
                // The hit element itself has to be a registered item, and the loop stops at the
                // first match, so each list holds at most one entry. A hit on an unregistered
                // element returns false with empty lists.
                if (item.Value == canvasItem)
                {
                    nameList.Add(item.Key);
                    elementList.Add(canvasItem);
                    break; // LOOPを抜ける。
                }
            }
            return 0 < nameList.Count;
        }

        /// <summary>ビューコントロールのキャプチャーを取得する。
        /// </summary>
        /// <remarks>CS_GetScreenShot_ImageViewControl_V1</remarks>
        /// <returns>Fail(null)、Success(ビューコントロールのキャプチャー)</returns>
        public System.Windows.Media.Imaging.BitmapSource GetScreenshot()
        {
            try
            {
                // The bitmap size is canvas.Width and canvas.Height truncated to ints, at 96 dpi.
                // The canvas is painted into a DrawingVisual through a VisualBrush, and that
                // visual is rendered into the bitmap.
                System.Windows.Media.Imaging.RenderTargetBitmap bitmap_Render
                    = new System.Windows.Media.Imaging.RenderTargetBitmap(
                        (int)this.canvas.Width, (int)this.canvas.Height,
                        96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();
                using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    System.Windows.Media.VisualBrush visualBrush = new System.Windows.Media.VisualBrush(this.canvas);
                    drawingContext.DrawRectangle(
                        visualBrush, null,
                        new System.Windows.Rect(new System.Windows.Point(), new System.Windows.Size((int)this.canvas.Width, (int)this.canvas.Height)));
                }

                bitmap_Render.Render(drawingVisual);
                return bitmap_Render;
            }
            catch
            {
                // Any exception during creation or rendering yields null.
                return null;
            }
        }

        /// <summary>プロパティ変更イベント
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>プロパティ変更後処理
        /// </summary>
        /// <param name="name">.</param>
        public void OnPropertyChanged(string name)
        {
            // On a background thread, while an Application exists, the notification is queued on
            // the application dispatcher and runs after this call returns; otherwise it is raised
            // immediately on the calling thread.
            if (System.Windows.Application.Current != null &&
                System.Threading.Thread.CurrentThread.IsBackground)
            {
                System.Action action = new System.Action(() => { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); });
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>ビューコントロールリソースを解放する。
        /// </summary>
        public void Dispose()
        {
            // Cleanup is wrapped in one action so it can be sent to the dispatcher under the same
            // thread rule as OnPropertyChanged. Exceptions inside are swallowed, and
            // SuppressFinalize runs either way.
            Action disposeMethod = new Action(() =>
            {
                try
                {
                    this.ImageArea_MouseMove = null;
                    this.ImageArea_MouseLeftDown = null;
                    this.ImageArea_DragDrop = null;
                    this.mainPanel.DataContext = null;
                    this.DataContext = null;
                    // Clearing ImageSource goes through its dependency property callback, so
                    // bindings are told the image is gone before the overlays are removed.
                    this.ImageSource = null;
                    this.ResetCanvas();
                }
                catch { }
                GC.SuppressFinalize(this);
            });
            // On a background thread the cleanup is only queued, and Dispose returns before it has
            // run.
            if (System.Windows.Application.Current != null &&
                System.Threading.Thread.CurrentThread.IsBackground)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(disposeMethod);
            }
            else
            {
                disposeMethod();
            }
        }

        /// <summary>
        /// Raised from scrollViewer_ScrollChanged with the viewport in scroll units and the visible
        /// area in image units, or with two nulls when there is no image. The empty delegate lets
        /// it be raised without a null check.
        /// </summary>
        public event System.Action<Rect?, Rect?> ScrollChanged = delegate { };
    }
}
