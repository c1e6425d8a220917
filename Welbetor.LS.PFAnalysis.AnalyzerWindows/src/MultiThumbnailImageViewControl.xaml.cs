/*
 * Code-behind for a panel of thumbnail images, each shown in its own ScrollViewer. It supports
 * zooming with the mouse wheel around the cursor, panning by dragging, and copying one viewer's
 * scroll offsets to the others while the view model's IsScaleSync is on. In the Well view type the
 * offsets go to all thumbnails; in other view types they go only to thumbnails in the same row.
 * The wheel handler sets isMouseWeel so that scrollViewer1_ScrollChanged ignores the scroll events
 * its own offset changes cause, and a mouse move or mouse down on a viewer clears the flag.
 * Double-clicks and the four context-menu items pass a label and the clicked thumbnail to the view
 * model's JumpToImageView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.Commands;
using Welbetor.LS.PF.ControlLibrary.Model;
using Welbetor.LS.PFAnalysis.Checker;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility.Converter;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class MultiThumbnailImageViewControl : UserControl
    {
        /// <summary>
        /// Null whenever DataContext is not a MultiThumbnailImageViewModel. The event handlers
        /// below read its members directly, so they expect that type to be set.
        /// </summary>
        public MultiThumbnailImageViewModel ViewModel
        {
            get { return DataContext as MultiThumbnailImageViewModel; }
        }

        /// <summary>
        /// Drag state captured on a left-button press: the press point in the image, the press
        /// point in the ScrollViewer, and the viewer's offsets at that moment. ResetPoint clears
        /// all three once a move arrives with the button up.
        /// </summary>
        Point? downPoint_Image = null;
        Point? downPoint_Scroll = null;
        Point? downPoint_Scroll_Offset = null;

        /// <summary>
        /// True after a wheel zoom has scrolled the viewers, so the ScrollChanged events those
        /// scrolls raise do not start another sync. A mouse move or a mouse down on a viewer sets
        /// it back to false.
        /// </summary>
        bool isMouseWeel = false;
 
        public MultiThumbnailImageViewControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hands the view model a way to reach screenShotRegion, the grid holding the row
            // information and the thumbnails. Nothing is set if the new DataContext is not a
            // MultiThumbnailImageViewModel.
            if (ViewModel != null)
            {
                ViewModel.GetFrameworkElement = GetFrameworkElemnt;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
 
        private void imageView_ScrollChangedFromScaleChanged(double arg1, double arg2)
        {
            if(!ViewModel.IsScaleSync)
            {
                return;
            }
        }

        /// <summary>
        /// Hands back screenShotRegion; DataContextChanged gives this method to the view model as
        /// GetFrameworkElement.
        /// </summary>
        public FrameworkElement GetFrameworkElemnt()
        {
            return screenShotRegion;
        }

        #region マウスイベント＿画像内操作

        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            FrameworkElement image = sender as FrameworkElement;
            // Expects the image's parent's parent in the visual tree to be the thumbnail's
            // ScrollViewer; the drag handlers make the same assumption.
            ScrollViewer scrollView = (((image as FrameworkElement).Parent as FrameworkElement).Parent as ScrollViewer);
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = (image as FrameworkElement).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
            // The cursor in the image element's own coordinates, which are multiplied by the new
            // scale below, and the cursor in the viewport, which is the point the zoom keeps
            // fixed.
            Point mousePosition = e.MouseDevice.GetPosition(sender as IInputElement);
            Point viewMousePopsition = e.MouseDevice.GetPosition(scrollView);

            double oldScale = vm.Scale;
            double delta = 0.4; // or any other amount
            // One wheel notch (e.Delta = 120) changes the scale by 0.4, for example from 1.0 to
            // 1.4, and a notch back (-120) returns it to 1.0.
            double newScale = vm.Scale + (delta * e.Delta) / 120;

            // Keeps the scale between 1 and 10.
            if(newScale>10)
            {
                vm.Scale = 10;
            }
            else if(newScale < 1)
            {
                vm.Scale = 1;
            }
            else
            {
                vm.Scale = newScale;
            }


            // Already at a limit: the scale does not change, nothing scrolls, and the event is
            // marked handled.
            if(oldScale == vm.Scale)
            {
                e.Handled = true;
                return;
            }

            // Size of the image as displayed at the new scale, used to bound the offsets.
            var widthImage = vm.BitmapSource.Width * vm.Scale;
            var heightImage = vm.BitmapSource.Height * vm.Scale;

            double mousePositionDisplayedWidth = mousePosition.X * vm.Scale;
            double mousePositionDisplayedHeight = mousePosition.Y * vm.Scale;

            // Chooses the offset that keeps the image point under the cursor in the same viewport
            // position. For example, image x 50 at scale 2 is displayed at 100, and with the
            // cursor at viewport x 30 the offset becomes 70. The result is then limited to between
            // 0 and the displayed width minus 1 minus the viewport width.
            double xMove = mousePositionDisplayedWidth - viewMousePopsition.X;
            double xCheck = (widthImage - 1.0) - scrollView.ViewportWidth;
            if(xMove < 0)
            {
                xMove = 0;
            }
            else if(xMove > xCheck)
            {
                xMove = xCheck;
            }

            double yMove = mousePositionDisplayedHeight - viewMousePopsition.Y;
            double yCheck = heightImage - 1 - scrollView.ViewportHeight;
            if (yMove < 0)
            {
                yMove = 0;
            }
            else if (yMove > yCheck)
            {
                yMove = yCheck;
            }

            // Set before scrolling so the ScrollChanged events raised by the calls below are
            // skipped.
            isMouseWeel = true;

            scrollView.ScrollToHorizontalOffset(xMove);
            scrollView.ScrollToVerticalOffset(yMove);

            // Sends the offsets to every thumbnail, whatever the view type, when IsScaleSync is
            // on.
            SyncScrollViewerOffsetALL(xMove, yMove);

            e.Handled = true;
        }

        /// <summary>
        /// Starts a drag by recording where it began and the scroll offsets at that moment.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement image = sender as FrameworkElement;
            ScrollViewer scrollView = (((image as FrameworkElement).Parent as FrameworkElement).Parent as ScrollViewer);
            downPoint_Image = e.MouseDevice.GetPosition(image);
            downPoint_Scroll = e.MouseDevice.GetPosition(scrollView);
            downPoint_Scroll_Offset = new Point(scrollView.HorizontalOffset, scrollView.VerticalOffset);
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            isMouseWeel = false;

            FrameworkElement image = sender as FrameworkElement;
            ScrollViewer scrollView = (((image as FrameworkElement).Parent as FrameworkElement).Parent as ScrollViewer);

            Point mousePosition = e.MouseDevice.GetPosition(image);

            // Once the button is released, the drag state is cleared, so the check below stops
            // panning.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                ResetPoint();
            }

            if (downPoint_Scroll != null && downPoint_Scroll_Offset != null)
            {
                Point mousePositionControl = e.MouseDevice.GetPosition(scrollView);
                MoveScrollViewer(scrollView, downPoint_Scroll_Offset.Value, downPoint_Scroll.Value, mousePositionControl);
            }
        }
        #endregion

        #region スクロールビューワーのイベント

        /// <summary>
        /// Handles scrolls from dragging or from the scroll bars; scrolls caused by a wheel zoom
        /// are skipped while isMouseWeel is set.
        /// </summary>
        private void scrollViewer1_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isMouseWeel)
            {
                return;
            }

            ScrollViewer scrollViewer = (ScrollViewer)sender;

            if (ViewModel.SelectedViewType == MultiThumbnailImageViewModel.ETViewType.Well)
            {
                SyncScrollViewerOffsetALL(e.HorizontalOffset, e.VerticalOffset);
            }
            else
            {
                // In the non-Well view types only viewers in the same row as the scrolled
                // thumbnail follow it.
                MultiThumbnailImageViewModel.ThumbnailViewModel vm = scrollViewer.DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
                SyncScrollViewerOffsetRow(vm, e.HorizontalOffset, e.VerticalOffset);
            }
        }

        private void scrollViewer1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMouseWeel = false;
        }

        #endregion

        #region 便利メソド

        /// <summary>
        /// The new offset is the offset at press time minus how far the cursor has moved, so the
        /// content follows the cursor. For example, a press offset of 200 and a move of 30 to the
        /// right give 170. An axis with nothing to scroll is left alone.
        /// </summary>
        private void MoveScrollViewer(ScrollViewer scrollViewer, Point offsetPoint, Point startPoint, Point movePoint)
        {
            if (scrollViewer.ScrollableWidth > 0)
            {
                var deltaX = movePoint.X - startPoint.X;
                scrollViewer.ScrollToHorizontalOffset(offsetPoint.X - deltaX);
            }

            if (scrollViewer.ScrollableHeight > 0)
            {
                var deltaY = movePoint.Y - startPoint.Y;
                scrollViewer.ScrollToVerticalOffset(offsetPoint.Y - deltaY);
            }
        }

        private void ResetPoint()
        {
            downPoint_Image = null;
            downPoint_Scroll = null;
            downPoint_Scroll_Offset = null;
        }

        /// <summary>
        /// シンクロバーが全体が動くマウスに反応して動いた場合
        /// </summary>
        private void SyncScrollViewerOffsetALL(double holizontalOffset, double verticalOffset)
        {
            // Nothing is synced unless scale sync is switched on.
            if(!ViewModel.IsScaleSync)
            {
                return;
            }

            for (int i = 0; i < ViewModel.ImageVMs.Count; i++)
            {
                // Finds the template's "scrollViewer1" inside each item's generated container and
                // gives it the same offsets. The viewer that started the scroll is set as well.
                ContentPresenter contentPresenter = (ContentPresenter)itemControl1.ItemContainerGenerator.ContainerFromIndex(i);
                ScrollViewer scrollViewer =(ScrollViewer) contentPresenter.ContentTemplate.FindName("scrollViewer1", contentPresenter);
                scrollViewer.ScrollToHorizontalOffset(holizontalOffset);
                scrollViewer.ScrollToVerticalOffset(verticalOffset);
            }
        }

        private void SyncScrollViewerOffsetRow(MultiThumbnailImageViewModel.ThumbnailViewModel vm, double holizontalOffset, double verticalOffset)
        {
            
            if (!ViewModel.IsScaleSync)
            {
                return;
            }

            // A viewer without a ThumbnailViewModel context has no row, so nothing is synced.
            if (vm == null)
            {
                return;
            }

            for (int i = 0; i < ViewModel.ImageVMs.Count; i++)
            {
                ContentPresenter contentPresenter = (ContentPresenter)itemControl1.ItemContainerGenerator.ContainerFromIndex(i);
                ScrollViewer scrollViewer = (ScrollViewer)contentPresenter.ContentTemplate.FindName("scrollViewer1", contentPresenter);
                var vm2 = scrollViewer.DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
                // Matches rows by comparing ThumbnailKey.Row with the source thumbnail's row.
                if (vm2.ThumbnailKey.Row == vm.ThumbnailKey.Row)
                {
                    scrollViewer.ScrollToHorizontalOffset(holizontalOffset);
                    scrollViewer.ScrollToVerticalOffset(verticalOffset);
                }
            }
        }

        private void scrollViewer1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = ((ScrollViewer)sender).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;

            // In the Well view type the jump carries no label. In other types the label is the
            // 1-based row, so row 0 gives label 1.
            if (ViewModel.SelectedViewType == MultiThumbnailImageViewModel.ETViewType.Well)
            {
                JumpToImage(null, vm);
            }
            else
            {
                JumpToImage((vm.ThumbnailKey.Row + 1), vm);
            }
        }

        private void MenuItem_Click1(object sender, RoutedEventArgs e)
        {
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = ((System.Windows.Controls.MenuItem)sender).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
            // Each context-menu item passes a fixed label from 1 to 4, whatever row the thumbnail
            // is in.
            JumpToImage(1, vm);
        }
        private void MenuItem_Click2(object sender, RoutedEventArgs e)
        {
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = ((System.Windows.Controls.MenuItem)sender).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
            JumpToImage(2, vm);
        }
        private void MenuItem_Click3(object sender, RoutedEventArgs e)
        {
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = ((System.Windows.Controls.MenuItem)sender).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
            JumpToImage(3, vm);
        }
        private void MenuItem_Click4(object sender, RoutedEventArgs e)
        {
            MultiThumbnailImageViewModel.ThumbnailViewModel vm = ((System.Windows.Controls.MenuItem)sender).DataContext as MultiThumbnailImageViewModel.ThumbnailViewModel;
            JumpToImage(4, vm);
        }

        /// <summary>
        /// Every double-click and menu jump goes through here to the view model.
        /// </summary>
        private void JumpToImage(int? label, MultiThumbnailImageViewModel.ThumbnailViewModel vm)
        {
            ViewModel.JumpToImageView(label, vm);
        }

        #endregion
    }
}
