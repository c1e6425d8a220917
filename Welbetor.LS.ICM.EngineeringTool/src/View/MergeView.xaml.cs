/*
 * Code-behind for a view with five camera image panes and one single pane, each inside a
 * ScrollViewer, adding right-drag panning, mouse-wheel zoom about the viewport centre and pointer
 * tracking. Each pane has its own fields and thin handlers that pass that pane's ScrollViewer,
 * Image and state into shared Common helpers, so no drag or zoom state is shared between panes. A
 * wheel event changes the pane's Scale on the view model, snapshots the ScrollViewer's extent and
 * offsets, and raises a flag. The next ScrollChanged for that pane uses the snapshot to re-centre
 * the view and then clears the flag. Every handler reaches the view model through DataContext.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// MergeView.xaml の相互作用ロジック
    /// </summary>
    public partial class MergeView : UserControl
    {
        //マウスドラッグ 1カメ目
        private bool scroolViewMouseDown = false;
        /// <summary>
        /// Pointer position relative to this control when the right button went down. Together with
        /// DragStartScrollPos, the scroll offsets at that moment, it gives the pan offset on each
        /// move.
        /// </summary>
        private Point DragStartPos;
        private Point DragStartScrollPos;
        /// <summary>
        /// Zoom snapshot filled by imageSource_MouseWheelCommon: [0] extent width, [1] extent
        /// height, [2] horizontal offset, [3] vertical offset.
        /// </summary>
        double[] beforePram = new double[4];
        /// <summary>
        /// Set by a wheel zoom so that only the next ScrollChanged re-centres the view. It is
        /// cleared there, so the scrolls that the correction itself causes are not corrected again.
        /// </summary>
        private bool isWheelChanged = false;

        //マウスドラッグ 2カメ目
        private bool scroolViewMouseDown2 = false;
        /// <summary>
        /// Same roles as the pane 1 fields above, for pane 2; panes 3 to 5 and Single repeat the
        /// pattern with their own suffix.
        /// </summary>
        private Point DragStartPos2;
        private Point DragStartScrollPos2;
        double[] beforePram2 = new double[4];
        private bool isWheelChanged2 = false;
        //マウスドラッグ 3カメ目
        private bool scroolViewMouseDown3 = false;
        private Point DragStartPos3;
        private Point DragStartScrollPos3;
        double[] beforePram3 = new double[4];
        private bool isWheelChanged3 = false;
        //マウスドラッグ 4カメ目
        private bool scroolViewMouseDown4 = false;
        private Point DragStartPos4;
        private Point DragStartScrollPos4;
        double[] beforePram4 = new double[4];
        private bool isWheelChanged4 = false;
        //マウスドラッグ 5カメ目
        private bool scroolViewMouseDown5 = false;
        private Point DragStartPos5;
        private Point DragStartScrollPos5;
        double[] beforePram5 = new double[4];
        private bool isWheelChanged5 = false;
        //マウスドラッグ Single
        private bool scroolViewMouseDownSingle = false;
        private Point DragStartPosSingle;
        private Point DragStartScrollPosSingle;
        double[] beforePramSingle = new double[4];
        private bool isWheelChangedSingle = false;

        public MergeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Cast of DataContext, which is null when DataContext is not an ImageViewerViewModel, so
        /// every handler that uses it needs that view model to be set first.
        /// </summary>
        private ImageViewerViewModel ImageViewerViewModel
        { get { return this.DataContext as ImageViewerViewModel; } }

        //走査の始点を基準に、拡大・縮小中心を固定 1カメ目
        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            // The flag and points are copied in at event time, so they reflect the latest
            // right-button-down in pane 1.
            image_MouseMoveCommon(e, scroolViewMouseDown, imageScroll, DragStartScrollPos, DragStartPos, imageSource);
        }
        private void imageSource_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                // Each notch divides or multiplies Scale by 1.1, so one notch out and one notch in
                // return to the same scale up to rounding. A Delta of zero counts as zoom in.
                ImageViewerViewModel.Scale /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.Scale *= 1.1;
            }
            // The snapshot is meant to hold the pre-zoom extent and offsets, which
            // imageScroll_ScrollChangedCommon compares with the new extent.
            imageSource_MouseWheelCommon(imageScroll, beforePram);
            isWheelChanged = true;
        }
        private void imageScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a ScrollChanged that follows a wheel zoom re-centres; drags and plain scrolls
            // pass straight through.
            if (isWheelChanged)
            {
                imageScroll_ScrollChangedCommon(imageScroll, beforePram);
            }
            isWheelChanged = false;
            // Pane 1 and Single refresh HorizontalBarWidth on every scroll change, while panes 2
            // to 5 update it only through the zoom correction.
            ImageViewerViewModel.HorizontalBarWidth = imageScroll.ViewportWidth;
        }
        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown = true;
            Grid_MouseRightButtonDownCommon(imageScroll, ref DragStartScrollPos, ref DragStartPos);
            // Capturing the mouse keeps move and button-up events arriving if the pointer leaves
            // the pane during a drag.
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown = false;
            // Releases the capture taken on button down and ends panning for this pane.
            Mouse.Capture(null);
        }

        //走査の始点を基準に、拡大・縮小中心を固定 2カメ目
        private void image_MouseMove2(object sender, MouseEventArgs e)
        {
            image_MouseMoveCommon(e, scroolViewMouseDown2, imageScroll2, DragStartScrollPos2, DragStartPos2, imageSource2);
        }
        private void imageSource_MouseWheel2(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                ImageViewerViewModel.Scale2 /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.Scale2 *= 1.1;
            }
            imageSource_MouseWheelCommon(imageScroll2, beforePram2);
            isWheelChanged2 = true;
        }
        private void imageScroll_ScrollChanged2(object sender, ScrollChangedEventArgs e)
        {
            if (isWheelChanged2)
            {
                imageScroll_ScrollChangedCommon(imageScroll2, beforePram2);
            }
            isWheelChanged2 = false;
        }
        private void Grid_MouseRightButtonDown2(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown2 = true;
            Grid_MouseRightButtonDownCommon(imageScroll2, ref DragStartScrollPos2, ref DragStartPos2);
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUp2(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown2 = false;
            Mouse.Capture(null);
        }
        //走査の始点を基準に、拡大・縮小中心を固定　3カメ目
        private void image_MouseMove3(object sender, MouseEventArgs e)
        {
            image_MouseMoveCommon(e, scroolViewMouseDown3, imageScroll3, DragStartScrollPos3, DragStartPos3, imageSource3);
        }
        private void imageSource_MouseWheel3(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                ImageViewerViewModel.Scale3 /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.Scale3 *= 1.1;
            }
            imageSource_MouseWheelCommon(imageScroll3, beforePram3);
            isWheelChanged3 = true;
        }
        private void imageScroll_ScrollChanged3(object sender, ScrollChangedEventArgs e)
        {
            if (isWheelChanged3)
            {
                imageScroll_ScrollChangedCommon(imageScroll3, beforePram3);
            }
            isWheelChanged3 = false;
        }
        private void Grid_MouseRightButtonDown3(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown3 = true;
            Grid_MouseRightButtonDownCommon(imageScroll3, ref DragStartScrollPos3, ref DragStartPos3);
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUp3(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown3 = false;
            Mouse.Capture(null);
        }
        //走査の始点を基準に、拡大・縮小中心を固定　4カメ目 
        private void image_MouseMove4(object sender, MouseEventArgs e)
        {
            image_MouseMoveCommon(e, scroolViewMouseDown4, imageScroll4, DragStartScrollPos4, DragStartPos4, imageSource4);
        }
        private void imageSource_MouseWheel4(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                ImageViewerViewModel.Scale4 /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.Scale4 *= 1.1;
            }
            imageSource_MouseWheelCommon(imageScroll4, beforePram4);
            isWheelChanged4 = true;
        }
        private void imageScroll_ScrollChanged4(object sender, ScrollChangedEventArgs e)
        {
            if (isWheelChanged4)
            {
                imageScroll_ScrollChangedCommon(imageScroll4, beforePram4);
            }
            isWheelChanged4 = false;
        }
        private void Grid_MouseRightButtonDown4(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown4 = true;
            Grid_MouseRightButtonDownCommon(imageScroll4, ref DragStartScrollPos4, ref DragStartPos4);
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUp4(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown4 = false;
            Mouse.Capture(null);
        }
        //走査の始点を基準に、拡大・縮小中心を固定　5カメ目  
        private void image_MouseMove5(object sender, MouseEventArgs e)
        {
            image_MouseMoveCommon(e, scroolViewMouseDown5, imageScroll5, DragStartScrollPos5, DragStartPos5, imageSource5);
        }
        private void imageSource_MouseWheel5(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                ImageViewerViewModel.Scale5 /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.Scale5 *= 1.1;
            }
            imageSource_MouseWheelCommon(imageScroll5, beforePram5);
            isWheelChanged5 = true;
        }
        private void imageScroll_ScrollChanged5(object sender, ScrollChangedEventArgs e)
        {
            if (isWheelChanged5)
            {
                imageScroll_ScrollChangedCommon(imageScroll5, beforePram5);
            }
            isWheelChanged5 = false;
        }
        private void Grid_MouseRightButtonDown5(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown5 = true;
            Grid_MouseRightButtonDownCommon(imageScroll5, ref DragStartScrollPos5, ref DragStartPos5);
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUp5(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDown5 = false;
            Mouse.Capture(null);
        }
        //走査の始点を基準に、拡大・縮小中心を固定 共通
        private void image_MouseMoveCommon(MouseEventArgs EventArgs, bool isMouseDown, ScrollViewer scrollViewer, Point DragStartScrollPosition, Point  DragStartPosition, Image imageSrc)
        {
            // Panning needs both the button still held and this pane's own flag, so a drag started
            // in another pane does not move this one.
            if (EventArgs.RightButton == MouseButtonState.Pressed & isMouseDown)
            {
                //スクロールバーの移動
                Point pos = Mouse.GetPosition(this);
                // Offset = start offset + (start pointer − current pointer), so the content
                // follows the pointer: start offset 300, start X 100 and pointer now at 60 give
                // offset 340. The pointer is read relative to this control, not the scrolled
                // content, so the reference point stays put while scrolling.
                scrollViewer.ScrollToHorizontalOffset(DragStartScrollPosition.X + DragStartPosition.X - pos.X);
                scrollViewer.ScrollToVerticalOffset(DragStartScrollPosition.Y + DragStartPosition.Y - pos.Y);
            }
            //座標情報

            System.Windows.Point pt = Mouse.GetPosition(imageSrc);

            // Reports the pointer position in the image's own coordinates on every move, dragging
            // or not, together with the image's rendered size.
            ImageViewerViewModel.UpdatePosAndImage(pt, imageSrc.ActualWidth, imageSrc.ActualHeight);
        }
        private void imageSource_MouseWheelCommon(ScrollViewer scrollViewer, double[] beforePram)
        {
            beforePram[0] = scrollViewer.ExtentWidth;
            beforePram[1] = scrollViewer.ExtentHeight;
            beforePram[2] = scrollViewer.HorizontalOffset;
            beforePram[3] = scrollViewer.VerticalOffset;
        }
        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            // Tells the view model that the pointer has left an image.
            ImageViewerViewModel.UpdateOutRangePos();
        }
        private void imageScroll_ScrollChangedCommon(ScrollViewer scrollViewer, double[] beforePram)
        {
            // Keeps the viewport centre fixed. With r = new extent / old extent, new offset = old
            // offset × r + viewport × (r − 1) / 2. Example: extent 1000 → 1100 (r 1.1), offset 200
            // and viewport 400 give 220 + 20 = 240, so the content point at the centre (400 → 440)
            // stays centred.
            scrollViewer.ScrollToHorizontalOffset(beforePram[2] * scrollViewer.ExtentWidth / beforePram[0] + scrollViewer.ViewportWidth * (scrollViewer.ExtentWidth / beforePram[0] - 1) / 2);
            scrollViewer.ScrollToVerticalOffset(beforePram[3] * scrollViewer.ExtentHeight / beforePram[1] + scrollViewer.ViewportHeight * (scrollViewer.ExtentHeight / beforePram[1] - 1) / 2);
            // HorizontalBarWidth takes the viewport width of whichever pane was just zoomed.
            ImageViewerViewModel.HorizontalBarWidth = scrollViewer.ViewportWidth;
        }
        private void Grid_MouseRightButtonDownCommon(ScrollViewer scrollViewer, ref Point DragStartScrollPosition, ref Point DragStartPosition)
        {
            //右クリックダウン
            //スクロールバーの初期値
            DragStartPosition = Mouse.GetPosition(this);
            // The ref parameters write the start state back into the calling pane's own fields,
            // which later mouse moves read.
            DragStartScrollPosition.X = scrollViewer.HorizontalOffset;
            DragStartScrollPosition.Y = scrollViewer.VerticalOffset;
        }

        //走査の始点を基準に、拡大・縮小中心を固定 Single
        private void image_MouseMoveSingle(object sender, MouseEventArgs e)
        {
            image_MouseMoveCommon(e, scroolViewMouseDownSingle, imageScrollSingle, DragStartScrollPosSingle, DragStartPosSingle, imageSourceSingle);
        }
        private void imageSource_MouseWheelSingle(object sender, MouseWheelEventArgs e)
        {
            //1.1倍で拡大縮小
            if (e.Delta < 0)
            {   //縮小
                ImageViewerViewModel.ScaleSingle /= 1.1;
            }
            else
            {   //拡大
                ImageViewerViewModel.ScaleSingle *= 1.1;
            }
            imageSource_MouseWheelCommon(imageScrollSingle, beforePramSingle);
            isWheelChangedSingle = true;
        }
        private void imageScroll_ScrollChangedSingle(object sender, ScrollChangedEventArgs e)
        {
            if (isWheelChangedSingle)
            {
                imageScroll_ScrollChangedCommon(imageScrollSingle, beforePramSingle);
            }
            isWheelChangedSingle = false;
            // Mirrors pane 1: the Single pane also refreshes the bar width on every scroll change,
            // not only after a zoom.
            ImageViewerViewModel.HorizontalBarWidth = imageScrollSingle.ViewportWidth;
        }
        private void Grid_MouseRightButtonDownSingle(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDownSingle = true;
            Grid_MouseRightButtonDownCommon(imageScrollSingle, ref DragStartScrollPosSingle, ref DragStartPosSingle);
            // Same capture as the camera panes, so a Single-pane drag keeps receiving events
            // outside the image.
            Mouse.Capture(sender as ScrollViewer);
        }
        private void Grid_PreviewMouseRightButtonUpSingle(object sender, MouseButtonEventArgs e)
        {
            scroolViewMouseDownSingle = false;
            Mouse.Capture(null);
        }

        private void RadioButtonMulti_Checked(object sender, RoutedEventArgs e)
        {
            // ScrollableWidth is extent minus viewport, so 0.1 and 0.9 place a view near one edge:
            // pane 1 top-left, pane 2 top-right, pane 4 bottom-left, pane 5 bottom-right, and pane
            // 3 centred at 0.5. With ScrollableWidth 600, a factor of 0.9 gives offset 540.
            imageScroll.ScrollToHorizontalOffset(imageScroll.ScrollableWidth * 0.1);
            imageScroll.ScrollToVerticalOffset(imageScroll.ScrollableHeight * 0.1);
             
            imageScroll2.ScrollToHorizontalOffset(imageScroll2.ScrollableWidth * 0.9);
            imageScroll2.ScrollToVerticalOffset(imageScroll2.ScrollableHeight * 0.1);

            imageScroll4.ScrollToHorizontalOffset(imageScroll4.ScrollableWidth * 0.1);
            imageScroll4.ScrollToVerticalOffset(imageScroll4.ScrollableHeight * 0.9);
            
            imageScroll5.ScrollToHorizontalOffset(imageScroll5.ScrollableWidth * 0.9);
            imageScroll5.ScrollToVerticalOffset(imageScroll5.ScrollableHeight * 0.9);
            
            imageScroll3.ScrollToHorizontalOffset(imageScroll3.ScrollableWidth * 0.5);
            imageScroll3.ScrollToVerticalOffset(imageScroll3.ScrollableHeight * 0.5);

        }

        private void RadioButton_CheckedHorizontalBar(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an unset state counts as not single, and pane 1's
            // viewport width is used.
            if (RadioButtonSingle.IsChecked == true)
            {
                ImageViewerViewModel.HorizontalBarWidth = imageScrollSingle.ViewportWidth;
            }
            else
            {
                ImageViewerViewModel.HorizontalBarWidth = imageScroll.ViewportWidth;
            }
        }

    }
}
