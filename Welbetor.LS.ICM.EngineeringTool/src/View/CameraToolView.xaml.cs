/*
 * Drives a zoomable, pannable camera image. Mouse movement over the image sends the pointer
 * position and the image's rendered size to the view model. The wheel changes the view model's
 * Scale by a factor of 1.1, and the next ScrollChanged shifts the offsets so the point at the
 * viewport centre stays centred. A right-button drag scrolls the viewer. In
 * ObjectiveMagnificationCorrection mode a left-button drag draws Rectange1, pushes its bounds to
 * OMCRect on each move, and runs CalcMagCorrection on release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// CameraToolView.xaml の相互作用ロジック
    /// </summary>
    public partial class CameraToolView : UserControl
    {
        public CameraToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pointer position (relative to this control) and scroll offsets, recorded at right-button
        /// down; panning measures every later move against these fixed starting values.
        /// </summary>
        private Point DragStartPos;
        private Point DragStartScrollPos;

        /// <summary>
        /// Scroll state recorded at each wheel step; ScrollChanged reads the extents and offsets to
        /// rescale the view after the zoom.
        /// </summary>
        private double beforeExtexntWidth, beforeExtexntHeight;
        private double beforeScrollableWidth, beforeScrollableHeight;
        private double beforeHolizontalOffset, beforeVerticalOffset;


        /// <summary>
        /// Drag anchor in imageSource coordinates; isDrawRectangel is true from a left-button press
        /// in correction mode until the left button is released.
        /// </summary>
        private Point rectangleStartPoint;
        private bool isDrawRectangel;

        /// <summary>
        /// Read from DataContext on each access; the handlers dereference it directly, so they
        /// require the DataContext to be a CameraToolViewModel.
        /// </summary>
        private CameraToolViewModel CameraToolViewModel { get { return this.DataContext as CameraToolViewModel; } }

        /// <summary>
        /// scroolViewMouseDown limits panning to drags that began with a right-button press here;
        /// isWheelChanged marks that the next ScrollChanged must apply the zoom correction.
        /// </summary>
        private bool scroolViewMouseDown;
        private bool isWheelChanged;

        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is taken relative to imageSource and sent together with the element's
            // rendered size, so it is in the image element's layout space.
            Point nowPos = Mouse.GetPosition(imageSource);
            CameraToolViewModel.UpdatePosAndImage(nowPos, imageSource.ActualWidth, imageSource.ActualHeight);
        }

        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            CameraToolViewModel.UpdateOutRangePos();
        }

        private void BackgroundPopup_Opened(object sender, EventArgs e)
        {
            CameraToolViewModel.EditBackgroudNoise = CameraToolViewModel.BackgroudNoise;
        }


        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative delta zooms out and any other value zooms in, so two zoom-in steps take
            // Scale from 1.0 to 1.1 to 1.21.
            if (e.Delta < 0)
            {
                CameraToolViewModel.Scale /= 1.1;
            }
            else
            {
                CameraToolViewModel.Scale *= 1.1;
            }
            ScrollViewer scrollViewer = mainScrollViewer;

            // なんかIsMouseDirectlyOverがうまく動いてなくて拡大縮小の中心が二転三転する
            // うまく抽出できないからフラグ建てて対応するわ
            isWheelChanged = true;
            // Layout has not yet run for the new Scale, so these values are still the pre-zoom
            // extent and offsets.
            beforeExtexntWidth = scrollViewer.ExtentWidth;
            beforeExtexntHeight = scrollViewer.ExtentHeight;
            beforeScrollableWidth = scrollViewer.ScrollableWidth;
            beforeScrollableHeight = scrollViewer.ScrollableHeight;
            beforeHolizontalOffset = scrollViewer.HorizontalOffset;
            beforeVerticalOffset = scrollViewer.VerticalOffset;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && scroolViewMouseDown)
            {
                ScrollViewer scrollViewer = mainScrollViewer;
                Point nowPos = Mouse.GetPosition(this);
                // The new offset is the start offset plus how far the pointer has moved back from
                // its start, so dragging 30 px left scrolls 30 px right.
                scrollViewer.ScrollToHorizontalOffset(DragStartScrollPos.X + DragStartPos.X - nowPos.X);
                scrollViewer.ScrollToVerticalOffset(DragStartScrollPos.Y + DragStartPos.Y - nowPos.Y);
            }

            // The left and top edges are the smaller of the anchor and the current point, and the
            // size is their absolute difference, so the drag can go in any direction: anchor
            // (100,50) and pointer (40,80) give left 40, top 50, width 60, height 30.
            if (e.LeftButton == MouseButtonState.Pressed && isDrawRectangel)
            {
                Point nowPos = Mouse.GetPosition(imageSource);
                if (rectangleStartPoint.X > nowPos.X)
                {
                    Canvas.SetLeft(Rectange1, nowPos.X);
                }
                else
                {
                    Canvas.SetLeft(Rectange1, rectangleStartPoint.X);
                }
                Rectange1.Width = Math.Abs(rectangleStartPoint.X - nowPos.X);

                if (rectangleStartPoint.Y > nowPos.Y)
                {
                    Canvas.SetTop(Rectange1, nowPos.Y);
                }
                else
                {
                    Canvas.SetTop(Rectange1, rectangleStartPoint.Y);
                }
                Rectange1.Height = Math.Abs(rectangleStartPoint.Y - nowPos.Y);



                // The placement is read back so that OMCRect matches what is drawn; it is updated
                // on every move, not only on release.
                var l = Canvas.GetLeft(Rectange1);
                var t = Canvas.GetTop(Rectange1);
                Rect rect = new Rect(l, t, Rectange1.Width, Rectange1.Height);
                CameraToolViewModel.OMCRect = rect;
            }
        }

        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScrollViewer scrollViewer = mainScrollViewer;
            scroolViewMouseDown = true;
            DragStartPos = Mouse.GetPosition(this);
            DragStartScrollPos.X = scrollViewer.HorizontalOffset;
            DragStartScrollPos.Y = scrollViewer.VerticalOffset;
            // Capturing the mouse keeps MouseMove events coming when the pointer leaves the
            // viewer; capture is released at right-button up.
            Mouse.Capture(sender as ScrollViewer);
        }

        private void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown = false;
            Mouse.Capture(null);
        }

        private void mainScrollViewer_ScrollChanged_1(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (isWheelChanged)
            {
                // With r = new extent / old extent, offset' = offset·r + viewport·(r−1)/2, which
                // keeps the centre at the same fraction: extent 1000→1100, offset 200, viewport
                // 400 gives 220 + 20 = 240, and the centre moves from 400/1000 to 440/1100, both
                // 0.4.
                scrollViewer.ScrollToHorizontalOffset(beforeHolizontalOffset * scrollViewer.ExtentWidth / beforeExtexntWidth +
                    scrollViewer.ViewportWidth * (scrollViewer.ExtentWidth / beforeExtexntWidth - 1) / 2);
                scrollViewer.ScrollToVerticalOffset(beforeVerticalOffset * scrollViewer.ExtentHeight / beforeExtexntHeight +
                    scrollViewer.ViewportHeight * (scrollViewer.ExtentHeight / beforeExtexntHeight - 1) / 2);
            }
            // The flag is cleared on every ScrollChanged, including the one raised by the ScrollTo
            // calls above, so only the first event after a wheel step is corrected.
            isWheelChanged = false;
        }


        private System.Windows.Media.Imaging.RenderTargetBitmap GetRenderTargetBitmapFromThisControl()
        {
            // Captures the whole control at 96 dpi; the size is the rendered size truncated to
            // whole pixels.
            var bmp = new System.Windows.Media.Imaging.RenderTargetBitmap((int)this.ActualWidth, (int)this.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(this);
            return bmp;
        }


        /// <summary>
        /// Hands the view model callbacks into the colour gauge, the histogram control and the
        /// bitmap capture, so it can refresh those controls without referencing the view; the
        /// callbacks are set again on each DataContext change.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CameraToolViewModel.UpdateColorGage = ColorGauge.Initialize;
            CameraToolViewModel.UpdateHistogram = histogramControl.Initialize;
            CameraToolViewModel.UpdateHistgramLine = histogramControl.InitializeLine;
            CameraToolViewModel.GetControlRenderTargetBitmap = GetRenderTargetBitmapFromThisControl;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left press outside correction mode does nothing; resetting the size to 0 clears
            // the previous rectangle before the new drag.
            if (CameraToolViewModel.CameraShowMode == CameraShowMode.ObjectiveMagnificationCorrection)
            {
                isDrawRectangel = true;
                rectangleStartPoint = Mouse.GetPosition(imageSource);
                Rectange1.Width = 0;
                Rectange1.Height = 0;
            }
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CameraToolViewModel.CameraShowMode == CameraShowMode.ObjectiveMagnificationCorrection)
            {
                if (isDrawRectangel)
                {
                    // The flag is cleared before the calculation, so the drawing ends even when
                    // CalcMagCorrection throws.
                    isDrawRectangel = false;
                    try
                    {
                        // Any exception from the calculation is reported to the user as a corner
                        // lying on a tick line or a rectangle that is too small, and the rectangle
                        // stays as drawn.
                        CameraToolViewModel.CalcMagCorrection();
                    }
                    catch 
                    {
                        MessageBox.Show("長方形の角が目盛のライン上にあるか、長方形が小さすぎます。" +
                           "再度、やり直してください。" + Environment.NewLine +
                           "The corners of the rectangle is on the line of the tick or the rectangle is too small. " +
                           "Please reset rectangle. ");

                        return;
                    }
                }
            }
        }

        private void Rectange1_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {

        }
    }
}
