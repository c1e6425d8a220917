/*
 * Shows a processed "after" image in a scroll viewer and, optionally, a "before" image in a second
 * row whose scroll offsets are kept equal to the after viewer's. Left-button drags pan the after
 * viewer. The wheel changes the view model's scale and re-scrolls so the image point under the
 * cursor stays where it was. Each scroll change is reported through ScrollChanged as a viewport
 * rectangle plus the matching area in image pixels, or as nulls while there is no processed image
 * source. Mouse moves and leaves on either image are forwarded to the AdvancedViewerViewModel
 * found in DataContext, and most handlers do nothing while that is absent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ViewModel;
using Welbetor.LS.PFData.MetaData;



namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AdvancedViewerControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AdvancedViewerControl : UserControl , IScrollbarSize
    {
        #region Before image properties

        /// <summary>
        /// Toggling this collapses or restores the row holding the before image; it changes layout
        /// only, and the before viewer keeps following the after viewer's scrolling.
        /// </summary>
        public static readonly DependencyProperty IsBeforeShownProperty = DependencyProperty.Register
                                                         ("IsBeforeShown", typeof(bool), typeof(AdvancedViewerControl),
                                                         new PropertyMetadata(OnIsBeforeShownChanged));

        private static void OnIsBeforeShownChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AdvancedViewerControl).OnIsBeforeShownChanged(args);
        }

        private void OnIsBeforeShownChanged(DependencyPropertyChangedEventArgs args)
        {
            bool isShow = (bool)args.NewValue;
            if (isShow)
            {
                // Star sizing gives the row a share of the grid's remaining height; a height of
                // zero pixels hides it while its content stays in the tree.
                row2.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            }
            else
            {
                row2.Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            }
        }

        public bool IsBeforeShown
        {
            get { return (bool)GetValue(IsBeforeShownProperty); }
            set { SetValue(IsBeforeShownProperty, value); }
        }

        #endregion

        #region Scaliing properties

        /// <summary>
        /// The ratio is an integer step count rather than a factor; its change handler only records
        /// the after viewer's extent and offsets.
        /// </summary>
        public static readonly DependencyProperty ScalingRatioProperty = DependencyProperty.Register
                                                ("ScalingRatio", typeof(int), typeof(AdvancedViewerControl),
                                                new PropertyMetadata(OnScalingRatioChanged));

        private static void OnScalingRatioChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AdvancedViewerControl).OnScalingRatioChanged(args);
        }

        private void OnScalingRatioChanged(DependencyPropertyChangedEventArgs args)
        {
            ScalingRatioChanged((int)args.NewValue);
        }

        public int ScalingRatio
        {
            get { return (int)GetValue(ScalingRatioProperty); }
            set { SetValue(ScalingRatioProperty, value); }
        }

        #endregion

        public AdvancedViewerControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null whenever DataContext is unset or is not an AdvancedViewerViewModel, so callers
        /// check for null before use.
        /// </summary>
        public AdvancedViewerViewModel XViewerViewModel
        {
            get
            {
                return this.DataContext as AdvancedViewerViewModel;
            }
        }

        /// <summary>
        /// Sizes of the template scrollbars of whichever viewer last raised a scroll change with an
        /// image present, read back through the IScrollbarSize properties.
        /// </summary>
        double verticalScrollBarSize;
        double horizontalScrollBarSize;


        /// <summary>
        /// Drag state: set on left button down, cleared on button up or mouse leave; the points
        /// hold the mouse position relative to this control and the after viewer's offsets at the
        /// moment the drag began.
        /// </summary>
        bool scroolViewMouseDown;
        Point DragStartPos;
        Point DragStartScrollPos;

        /// <summary>
        /// Snapshot of the after viewer's extent and offsets taken by ScalingRatioChanged.
        /// </summary>
        double beforeExtexntWidth;
        double beforeExtexntHeight;
        double beforeHolizontalOffset;
        double beforeVerticalOffset;
        
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; the arguments are
        /// the viewport in scaled pixels and the same area in image pixels, or both null when there
        /// is nothing to show.
        /// </summary>
        public event Action<Rect?, Rect?> ScrollChanged = ( scrollViewer,imageArea )=> { };
        
        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XViewerViewModel.AddScaleBar();
        }
        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.XViewerViewModel.DeleteScaleBar();
        }

        #region IScrollbar

        public double VerticalScrollbarWidth
        {
            get
            {
                return this.verticalScrollBarSize;
            }
            set
            {
                this.verticalScrollBarSize = value;
            }
        }

        public double HorizontalScrollbarHeight
        {
            get
            {
                return this.horizontalScrollBarSize;
            }
            set { this.horizontalScrollBarSize = value; }
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// Panning proceeds only while the left button is held and the drag began through the down
        /// handler, so a press that started elsewhere does not scroll.
        /// </summary>
        private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!this.scroolViewMouseDown)
                    return;
                ScrollViewer scrollViewer = this.afterScrollViewer;
                // マウス現在位置
                Point position = Mouse.GetPosition(this);

                // The new offset is the starting offset minus how far the mouse moved: starting
                // offset 100 and mouse going from x 50 to x 80 gives 100 + 50 - 80 = 70, so the
                // content follows the cursor. Positions are relative to this control, not the
                // viewer, so scrolling does not shift the reference point.
                scrollViewer.ScrollToHorizontalOffset((this.DragStartScrollPos.X + this.DragStartPos.X) - position.X);
                scrollViewer.ScrollToVerticalOffset((this.DragStartScrollPos.Y + this.DragStartPos.Y) - position.Y);
            }

        }

        private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.scroolViewMouseDown = false;
            Mouse.Capture(null);
        }

        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScrollViewer scrollViewer = this.afterScrollViewer;
            this.scroolViewMouseDown = true;
            this.DragStartPos = Mouse.GetPosition(this);
            this.DragStartScrollPos.X = scrollViewer.HorizontalOffset;
            this.DragStartScrollPos.Y = scrollViewer.VerticalOffset;
            // Capturing the mouse keeps move and up events coming to the viewer when the cursor
            // leaves it mid-drag.
            Mouse.Capture((sender as ScrollViewer));
        }

        /// <summary>
        /// 拡大率を変更されたとき呼ぶ
        /// </summary>
        /// <param name="n"></param>
        private void ScalingRatioChanged(int n)
        {
            // Without a view model the snapshot is skipped.
            if (XViewerViewModel == null)
            {
                return;
            }

            double scale = Math.Pow(1.1, n);

            beforeExtexntWidth = afterScrollViewer.ExtentWidth;
            beforeExtexntHeight = afterScrollViewer.ExtentHeight;

            beforeHolizontalOffset = afterScrollViewer.HorizontalOffset;
            beforeVerticalOffset = afterScrollViewer.VerticalOffset;
        }

        // 拡大率を変更したためちがう人が実行した変更を反映する
        public event Action<double, double, double> ScrollChangedFromScaleChanged = (holizontalOffset, verticalOffset, scale) => { };

        /// <summary>
        /// Cursor position inside whichever viewer is under the mouse; both viewers share offsets,
        /// so either gives a position relative to the same visible area.
        /// </summary>
        System.Windows.Point viewPoint;
        private void scrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.XViewerViewModel != null && this.XViewerViewModel.ProcessedImage != null)
            {
                this.viewPoint = e.MouseDevice.GetPosition(afterScrollViewer);

                // The after viewer's position is the default; the before viewer is used only when
                // its row is shown and the mouse is over it.
                if (this.IsBeforeShown && beforeScrollViewer.IsMouseOver)
                {
                    this.viewPoint = e.MouseDevice.GetPosition(beforeScrollViewer);
                }
                // イメージを標準サイズに戻す
                ViewerBaseViewModel vm = (this.DataContext) as ViewerBaseViewModel;
                vm.ImageWidth = this.XViewerViewModel.ImageWidth;
                vm.ImageHeight = this.XViewerViewModel.ImageHeight;

                // One wheel notch reports a delta of 120, and integer division turns the delta
                // into whole scale steps: 240 gives +2, -120 gives -1, and a partial delta of 60
                // gives 0.
                vm.SetScaleKey(e.Delta / 120, false);

                // The scale read back from the view model becomes the shared scale that
                // ScrollViewer_ScrollChanged divides by.
                double currentScale = vm.GetScaleValue();
                this.XViewerViewModel.SharingScalingInfo.ScaleXY = currentScale;

                double afterExtexntWidth = this.XViewerViewModel.ImageWidth * currentScale;
                double afterExtexntHeight = this.XViewerViewModel.ImageHeight * currentScale;

                // InfoImageMouseX and InfoImageMouseY times the new scale give the cursor's
                // position inside the scaled extent; subtracting the cursor's viewport position
                // yields the offset that keeps that point under the cursor.
                double mousePosXinExtent = this.XViewerViewModel.InfoImageMouseX * currentScale;
                double mousePosYinExtent = this.XViewerViewModel.InfoImageMouseY * currentScale;

                double dstX = mousePosXinExtent - this.viewPoint.X;
                // Offsets are clamped to 0 through extent - 1 - viewport. Example: width 1000 at
                // scale 2 gives extent 2000; with viewport 800, maxX is 1199; mouse image x 300
                // becomes 600, and a viewport x of 200 gives dstX 400, inside the range.
                double maxX = afterExtexntWidth - 1 - this.afterScrollViewer.ViewportWidth;
                if (dstX < 0)
                {
                    dstX = 0;          
                }
                else if (dstX > maxX)
                {
                    dstX = maxX;
                }

                double dstY = mousePosYinExtent - this.viewPoint.Y;
                double maxY = afterExtexntHeight - 1 - this.afterScrollViewer.ViewportHeight;
                if (dstY < 0)
                {
                    dstY = 0;
                }
                else if (dstY > maxY)
                {
                    dstY = maxY;
                }

                this.afterScrollViewer.ScrollToHorizontalOffset(dstX);
                this.afterScrollViewer.ScrollToVerticalOffset(dstY);
                // Passes the clamped offsets and the new scale on so listeners can apply the same
                // view.
                this.ScrollChangedFromScaleChanged(dstX, dstY, currentScale);

                // Marking the event handled stops the viewer's own wheel scrolling from moving it
                // again.
                e.Handled = true;
            }

        }


        /// <summary>
        /// スクロール値、拡大倍率が変更されたときに呼ばれるメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            // Only the after viewer drives synchronisation by copying its offsets to the before
            // viewer; changes raised by the before viewer are not copied back.
            if (sv.Name == "afterScrollViewer")
            {
                this.beforeScrollViewer.ScrollToHorizontalOffset(this.afterScrollViewer.HorizontalOffset);
                this.beforeScrollViewer.ScrollToVerticalOffset(this.afterScrollViewer.VerticalOffset);
            }

            // With no view model or image source, listeners get nulls and the stored scrollbar
            // sizes stay unchanged.
            if (this.XViewerViewModel == null || this.XViewerViewModel.ProcessedImageSource == null)
            {
                this.ScrollChanged(null, null);
                return;
            }

            // PART_VerticalScrollBar and PART_HorizontalScrollBar are the standard ScrollViewer
            // template parts; a collapsed scrollbar has an actual size of 0.
            ScrollBar verticalScrollBar = sv.Template.FindName("PART_VerticalScrollBar", sv) as ScrollBar;
            this.verticalScrollBarSize = verticalScrollBar.ActualWidth;
            ScrollBar horizontalScrollBar = sv.Template.FindName("PART_HorizontalScrollBar", sv) as ScrollBar;
            this.horizontalScrollBarSize = horizontalScrollBar.ActualHeight;

            double imageX = 0;
            double imageY = 0;
            double imageWidth = this.XViewerViewModel.ProcessedImageSource.Width;
            double imageHeight = this.XViewerViewModel.ProcessedImageSource.Height;

            double scale = this.XViewerViewModel.SharingScalingInfo.ScaleXY;

            // A visible horizontal scrollbar means only part of the width is shown, so offset and
            // viewport are divided by the scale to get image pixels: offset 400 and viewport 800
            // at scale 2 give x 200 and width 400. Otherwise the whole image width is reported
            // from x 0.
            if (this.horizontalScrollBarSize > 0)
            {
                imageX = sv.HorizontalOffset / scale;
                imageWidth = sv.ViewportWidth / scale;
            }

            if (this.verticalScrollBarSize > 0)
            {
                imageY = sv.VerticalOffset / scale;
                imageHeight = sv.ViewportHeight / scale;
            }


            Rect scrollViewerRect = new Rect(sv.HorizontalOffset, sv.VerticalOffset,
                                             sv.ViewportWidth, sv.ViewportHeight);
            Rect imageRect = new Rect(imageX, imageY, imageWidth, imageHeight);

            this.ScrollChanged(scrollViewerRect, imageRect);
        }

        #endregion


        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.XViewerViewModel == null)
            {
                return;
            }

            // The position is relative to the after image and is passed along with that image's
            // Width and Height.
            Point position = Mouse.GetPosition(this.afterImage);
            this.XViewerViewModel.MouseMoveOnProcessedImage(position, this.afterImage.Width, this.afterImage.Height);
        }

        private void BeforeImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.XViewerViewModel == null)
            {
                return;
            }

            Point position = Mouse.GetPosition(this.beforeImage);
            this.XViewerViewModel.MouseMoveOnBeforeImage(position, this.beforeImage.Width, this.beforeImage.Height);
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.XViewerViewModel == null)
            {
                return;
            }

            this.XViewerViewModel.ImageMouseLeave();
            // Leaving the image also ends any drag and releases capture, so panning does not
            // resume when the cursor comes back with the button still held.
            this.scroolViewMouseDown = false;
            Mouse.Capture(null);
        }


        private void regionViewControl_Mouse_LeftClick(object arg1, RegionViewModel arg2)
        {

        }

        /// <summary>
        /// Each click moves ScaleKey by one step, down here and up in the plus handler; nothing
        /// happens without a view model.
        /// </summary>
        private void imageProperty_MinusButtonClick()
        {
            if (this.XViewerViewModel != null)
            {
                this.XViewerViewModel.ScaleKey -= 1;
            }
        }

        private void imageProperty_PlusButtonClick()
        {
            if (this.XViewerViewModel != null)
            {
                this.XViewerViewModel.ScaleKey += 1;
            }
        }


    }
}
