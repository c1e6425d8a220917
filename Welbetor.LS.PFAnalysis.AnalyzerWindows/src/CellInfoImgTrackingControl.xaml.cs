/*
 * Shows a grid of per-track, per-time-point cell images or movie frames with ID and time captions.
 * It turns clicks on the cells into a selection reported through SelectedChanged, and renders the
 * view to a bitmap for export. When the DataContext changes, GetImage is handed to the view model,
 * which can then call back into this control to capture what is on screen. GetImage picks the snap
 * or movie layout from IsSnapView. The snap path captures each visible part separately with
 * GetRenderTargetBitmap and reassembles the parts in an off-screen Grid. Both capture paths write
 * the export size into the view model's ImageExportSetting, so that shared object carries the size
 * after a capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using Image = System.Windows.Controls.Image;
    /// <summary>
    /// CellInfoImgTrackingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellInfoImgTrackingControl : UserControl
    {
        #region プロパティ
        public CellInfoImgTrackingViewModel ViewModel { get { return this.DataContext as CellInfoImgTrackingViewModel; } }
        /// <summary>
        /// True while either Shift or either Ctrl key is down. It is read at click time, so a
        /// modified click skips the SetIsNotSelected call and only adds marks.
        /// </summary>
        bool IsCtrlOrShiftKeyPressed
        {
            get
            {
                return (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) == KeyStates.Down
                    || (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) == KeyStates.Down
                    || (Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down
                    || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down;
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check. Each raise passes
        /// the view model's current selected data rather than only the clicked item.
        /// </summary>
        public event Action<List<IFeatureData>> SelectedChanged = items => { };
        #endregion

        #region コンストラクタ
        public CellInfoImgTrackingControl()
        {
            InitializeComponent();
        }
        #endregion

        #region メソッド
        #region イベントハンドラ
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Gives the view model a way to render this control's visual tree, so export code in
            // the view model can produce the picture without referencing the control.
            ViewModel.GetImage=GetImage;
        }
        private void BackgroudBlackRb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Background = Colors.Black;
        }
        private void BackgroudWhiteRb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Background = Colors.White;
        }
        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Reload();
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each image cell's DataContext is its own ImageViewModel. Cells with no bitmap ignore
            // clicks and leave the selection unchanged.
            var vm = (sender as Image).DataContext as CellInfoImgTrackingViewModel.ImageViewModel;
            if (vm.BitmapSource == null)
            {
                return;
            }

            // Without Ctrl or Shift, SetIsNotSelected runs before this cell is marked. With either
            // key held, the click only sets marks on top of whatever is already marked.
            if (!IsCtrlOrShiftKeyPressed)
            {
                ViewModel.SetIsNotSelected();
            }
            vm.IsSelected = true;
            // Row indexes the ID captions and Column indexes the T captions. Single needs exactly
            // one caption per index and throws InvalidOperationException when there is none or a
            // duplicate. Marking both headers highlights the clicked cell's track and time point.
            ViewModel.CaptionsID.Single(caption => caption.Index == vm.Row).IsSelected = true;
            ViewModel.CaptionsT.Single(caption => caption.Index == vm.Column).IsSelected = true;
            SelectedChanged(ViewModel.GetSelectedObjectDatas());
        }
        private void Image2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Movie cells carry a MovieViewModel whose row and column come from its wrapped
            // ImageViewModel. Apart from that, the steps match the image click handler.
            var vm = (sender as Image).DataContext as CellInfoImgTrackingViewModel.MovieViewModel;
            if (vm.BitmapSource == null)
            {
                return;
            }

            if (!IsCtrlOrShiftKeyPressed)
            {
                ViewModel.SetIsNotSelected();
            }
            vm.IsSelected = true;
            ViewModel.CaptionsID.Single(caption => caption.Index == vm.ImageViewModel.Row).IsSelected = true;
            ViewModel.CaptionsT.Single(caption => caption.Index == vm.ImageViewModel.Column).IsSelected = true;
            SelectedChanged(ViewModel.GetSelectedObjectDatas());
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The main viewer's horizontal offset drives the time caption strip and its vertical
            // offset drives the track caption strip, keeping both headers lined up with the cells
            // as the user scrolls.
            var hOffset = MainScrollViewer.HorizontalOffset;
            var vOffset = MainScrollViewer.VerticalOffset;
            TimeScrollViewer.ScrollToHorizontalOffset(hOffset);
            TrackScrollViewer.ScrollToVerticalOffset(vOffset);
        }
        #endregion
        public BitmapSource GetImage()
        {
            // The previous status is saved here and put back after the capture, whichever layout
            // is used.
            var preStatus = ViewModel.StatusProvider.Status;
            ViewModel.StatusProvider.Status = SoftwareStatus.Processing;
            UIThreadUtil.DoEvents();
            BitmapSource image = null;
            
            if (ViewModel.IsSnapView)
            {
                image = GetImageForSnap();
            }
            else {
                image = GetImageForMovie();
            }

            ViewModel.StatusProvider.Status = preStatus;

            return image;
        }

        /// <summary>
        /// Each part of the view is captured at its own actual size, then the parts are placed in a
        /// three-by-three Grid. Row 0 holds the time text, row 1 the T captions and row 2 the
        /// images. Column 0 holds the track caption, column 1 the ID captions and column 2 the
        /// images. The last row and column are star-sized, so they take whatever the fixed sizes
        /// leave.
        /// </summary>
        private BitmapSource GetImageForSnap()
        {
            var imageExportSetting = ViewModel.ImageExportSetting;
            var imageItemControl = ImageItemControls;
            var imageRenderTaretBitmap = GetRenderTargetBitmap(imageExportSetting, imageItemControl);
            var tItemControl = captionTItemControl;
            var tRenderTaretBitmap = GetRenderTargetBitmap(imageExportSetting, tItemControl);
            var idItemControl = captionIDItemControl;
            var idRenderTaretBitmap = GetRenderTargetBitmap(imageExportSetting, idItemControl);
            var timeTextBlock = tbTime;
            var timeRenderTaretBitmap = GetRenderTargetBitmap(imageExportSetting, timeTextBlock);
            var tbID = this.tbID;
            var trackRenderTaretBitmap = new RenderTargetBitmap(
                (int)tbID.ActualHeight,
                (int)tbID.ActualWidth,
                imageExportSetting.DpiX,
                imageExportSetting.DpiY,
                imageExportSetting.Format);
            // Arrange is given the same swapped sides, so the caption's layout box matches the
            // bitmap it is drawn into.
            tbID.Arrange(new Rect(0, 0, tbID.ActualHeight, tbID.ActualWidth));
            trackRenderTaretBitmap.Render(tbID);

            // The caption bitmap was built with the rotated sides, so its Width is the caption's
            // on-screen width. For example, images 800 wide, ID captions 30 and the rotated
            // caption 16 give an export 846 pixels wide.
            imageExportSetting.ImageWidth = (int)imageRenderTaretBitmap.Width + (int)idRenderTaretBitmap.Width + (int)trackRenderTaretBitmap.Width;
            // Height example: images 600 tall, T captions 20 and time text 18 give 638 pixels.
            // Both sizes are stored on ImageExportSetting and then used for the final bitmap.
            imageExportSetting.ImageHeight = (int)imageRenderTaretBitmap.Height + (int)tRenderTaretBitmap.Height + (int)timeRenderTaretBitmap.Height;
            var grid = new Grid { Background = Brushes.White };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength((int)timeRenderTaretBitmap.Height) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength((int)tRenderTaretBitmap.Height) });
            grid.RowDefinitions.Add(new RowDefinition());
            // The first column holds the rotated Track ID caption, so it is sized from the caption
            // bitmap's Width, which is already the rotated width.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength((int)trackRenderTaretBitmap.Width) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength((int)idRenderTaretBitmap.Width) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var imageControl = new Image { Source = imageRenderTaretBitmap };
            var tControl = new Image { Source = tRenderTaretBitmap };
            var idControl = new Image { Source = idRenderTaretBitmap };
            // The time and track captions are pinned to the top-left of their cells, so they are
            // not centred when a cell is larger than its bitmap.
            var timeControl = new Image { Source = timeRenderTaretBitmap, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            var trackControl = new Image { Source = trackRenderTaretBitmap, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            Grid.SetColumn(imageControl, 2);
            Grid.SetRow(imageControl, 2);
            grid.Children.Add(imageControl);
            Grid.SetColumn(tControl, 2);
            Grid.SetRow(tControl, 1);
            grid.Children.Add(tControl);
            Grid.SetColumn(idControl, 1);
            Grid.SetRow(idControl, 2);
            grid.Children.Add(idControl);
            // timeControl gets no row and trackControl gets no column, so they fall into row 0 and
            // column 0 by default.
            Grid.SetColumn(timeControl, 2);
            grid.Children.Add(timeControl);
            Grid.SetRow(trackControl, 2);
            grid.Children.Add(trackControl);
            //特に何もする必要がなさそうだが書いておく。
            grid.Arrange(new Rect(0, 0, imageExportSetting.ImageWidth, imageExportSetting.ImageHeight));

            // Arrange followed by UpdateLayout gives the detached grid and its children their
            // positions before Render reads them.
            grid.UpdateLayout();

            var picture = new RenderTargetBitmap(imageExportSetting.ImageWidth,
                imageExportSetting.ImageHeight,
                imageExportSetting.DpiX,
                imageExportSetting.DpiY,
                imageExportSetting.Format);

            picture.Render(grid);
            return picture;
        }

        /// <summary>
        /// Captures one element at its ActualWidth and ActualHeight, truncated to whole pixels
        /// (799.6 becomes 799), using the export DPI and pixel format. The element is arranged at
        /// the origin before Render so the capture starts at its top-left corner.
        /// </summary>
        private static RenderTargetBitmap GetRenderTargetBitmap(ImageExportSetting imageExportSetting, FrameworkElement frameworkElement)
        {
            var renderTaretBitmap = new RenderTargetBitmap(
                (int)frameworkElement.ActualWidth,
                (int)frameworkElement.ActualHeight,
                imageExportSetting.DpiX,
                imageExportSetting.DpiY,
                imageExportSetting.Format);
            frameworkElement.Arrange(new Rect(0, 0, frameworkElement.ActualWidth, frameworkElement.ActualHeight));
            renderTaretBitmap.Render(frameworkElement);
            return renderTaretBitmap;
        }

        private BitmapSource GetImageForMovie()
        {
            // The movie view exports only the movie items control at its on-screen size, with no
            // caption strips. That size is also written back into ImageExportSetting.
            var imageExportSetting = ViewModel.ImageExportSetting;
            var imageItemControl = movieItemControls;
            imageExportSetting.ImageWidth = (int)imageItemControl.ActualWidth;
            imageExportSetting.ImageHeight = (int)imageItemControl.ActualHeight;
            
            var picture = new RenderTargetBitmap(imageExportSetting.ImageWidth,
                    imageExportSetting.ImageHeight,
                    imageExportSetting.DpiX,
                    imageExportSetting.DpiY,
                    imageExportSetting.Format);
            imageItemControl.Arrange(new Rect(0, 0, imageItemControl.ActualWidth, imageItemControl.ActualHeight));
            picture.Render(imageItemControl);
            return picture;
        }
        #endregion
    }
}
