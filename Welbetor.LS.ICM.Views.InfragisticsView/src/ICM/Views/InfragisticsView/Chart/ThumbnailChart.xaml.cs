/*
 * Code-behind for a WPF user control that shows a chart thumbnail and lets its view model drive
 * the layout. When the DataContext becomes a ThumbnailChartViewModel, the control hands that view
 * model delegates for measuring the main grid and resizing the chart grids. It also passes a
 * callback that draws a range rectangle on the chart. Size changes, list selections and mouse
 * enter/leave events are forwarded to the child chart or recorded as flags on the view model.
 * GetCaptureImage renders the whole main grid into a bitmap.
 */
using Infragistics;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Menus;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Resources;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Dialog;
using Welbetor.LS.ICM.Model;
using Welbetor.LS.ICM.Views.InfragisticsView.Data;
using Welbetor.LS.ICM.Views.InfragisticsView.SliceVisualizer;
using Color = System.Windows.Media.Color;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// ThumbnailChart.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbnailChart : UserControl
    {
        private Action<int, int, int, string, string, long, long> dataBaseAccessToImageViewerFromScatter;
        /// <summary>
        /// Yields null whenever DataContext is not a ThumbnailChartViewModel; the mouse handlers
        /// below dereference it directly, so they rely on the view model already being set.
        /// </summary>
        public ThumbnailChartViewModel ThumnailChartViewModel => DataContext as ThumbnailChartViewModel;
        public ThumbnailChart()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds a seven-argument callback assigned from outside; what its arguments mean is
        /// settled by the code that sets and invokes it.
        /// </summary>
        public Action<int, int,int, string, string, long, long> DataBaseAccessToImageViewerFromScatter
        {
            get 
            { 
                return this.dataBaseAccessToImageViewerFromScatter;
            }
            set 
            { 
                this.dataBaseAccessToImageViewerFromScatter = value; 
            }
        }

        private Action<int, int?, int?, string, List<ObjectData>> dataBaseAccessToImageViewerFromHistogram;
        /// <summary>
        /// Same pattern as the scatter callback, but for a histogram source, with nullable bounds
        /// and a list of objects.
        /// </summary>
        public Action<int, int?, int?, string, List<ObjectData>> DataBaseAccessToImageViewerFromHistogram
        {
            get 
            {
                return this.dataBaseAccessToImageViewerFromHistogram; 
            }
            set 
            {
                this.dataBaseAccessToImageViewerFromHistogram = value;
            }
        }


        /// <summary>
        /// サムネイル画像をキャプチャします。
        /// </summary>
        public RenderTargetBitmap GetCaptureImage()
        {
            Visual targetVisual = null;
            double width = 0, height = 0;

            width = MainGrid.ActualWidth;
            height = MainGrid.ActualHeight;
            targetVisual = MainGrid;

            // ActualWidth and ActualHeight are 0 before the first layout pass, and
            // RenderTargetBitmap cannot be created with a zero size, so null is returned instead.
            if (width == 0 || height == 0) return null;
            // The casts truncate, so a 400.7 x 300.2 grid becomes a 400 x 300 bitmap; at 96 DPI
            // one device-independent unit maps to one pixel.
            RenderTargetBitmap rtb = new RenderTargetBitmap((Int32)width, (Int32)height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(targetVisual);

            return rtb;
        }

        /// <summary>
        /// ユーザーコントロールのDataContext変更時に呼び出されます。
        /// thumbnailchartのThumnailChartViewModelをデータコンテキストとして登録します。
        /// </summary>
        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            ThumbnailChartViewModel vm = this.DataContext as ThumbnailChartViewModel;
            // A DataContext of any other type leaves whatever wiring a previous view model
            // received untouched.
            if (vm == null)
            {
                return;
            }

            // These delegates let the view model query and set view sizes without holding a
            // reference to the control.
            vm.GetMainGridSize = GetMainGridSize;
            vm.SetChartSize = SetChartSize;
            // The child chart gets its own view model rather than inheriting this control's
            // DataContext.
            chartThumbnail.DataContext = vm.ChartThumbnailVM;
            // The extraction tool gets a back-reference plus two callbacks, so it can draw a range
            // rectangle on this chart and read the current X column name.
            vm.ExtractionToolViewModel.ThumbnailChartViewModel = vm;
            vm.ExtractionToolViewModel.ShowRectInChartAction = this.showRectInChart;
            vm.ExtractionToolViewModel.GetSelectedXColumnNameFunc = vm.GetSelectedXColumnName;

        }

        /// <summary>
        /// ユーザーコントロールのメインレイアウトのサイズ変更イベントが発火した時、
        /// 自動でキャンバスをメインレイアウトのサイズに合わせます。
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reserves 30 units of width and 60 of height around the chart: a 500 x 400 grid
            // resizes the chart to 470 x 340, and a grid 30 wide or narrower causes no resize.
            if (this.MainGrid.ActualWidth - 30 > 0 && this.MainGrid.ActualHeight - 60 > 0)
            {
                chartThumbnail.ChartThumbnailVM.Resize(new Size(this.MainGrid.ActualWidth - 30, this.MainGrid.ActualHeight - 60));
            }
        }

        /// <summary>
        /// カラーピッカーの色変更イベントハンドラ。
        /// </summary>
        private void MinColorPicker_SelectedColorChanged(object sender, SelectedColorChangedEventArgs e)
        {
        }

        /// <summary>
        /// ChartGrid,XAxisGrid,objectGrid,YAxisGridのサイズを変更します。
        /// </summary>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        public void SetChartSize(double w, double h)
        {
            // Clamping matters because WPF throws when Width or Height is set to a negative
            // number.
            if (w < 0) w = 0;
            if (h < 0) h = 0;
            this.ChartGrid.Width = w;
            this.ChartGrid.Height = h;

            // The X axis and object grids track only the chart width, and the Y axis grid tracks
            // only its height, so they stay aligned with the chart edges.
            this.XAxisGrid.Width = w;
            this.objectGrid.Width = w;

            this.YAxisGrid.Height = h;
        }
        private void showRectInChart(double minValue,double maxValue)
        {
            // Passed to the extraction tool view model as its ShowRectInChartAction; it only
            // forwards the range to the child chart.
            this.chartThumbnail.ShowRectInChart(minValue,maxValue);
        }

        /// <summary>
        /// ユーザーコントロールのメインのメインレイアウトの
        /// サイズ(バーコードなどの情報領域を含まない)を計算します。
        /// </summary>
        public Size GetMainGridSize()
        {
            // Uses the same 30/60 margins as MainGrid_SizeChanged, so the size the view model
            // reads matches the size the chart was resized to.
            if (this.MainGrid.ActualWidth - 30 > 0 &&
                this.MainGrid.ActualHeight - 60 > 0)
            {
                return new Size(this.MainGrid.ActualWidth - 30,
                    this.MainGrid.ActualHeight - 60);
            }
            // Returns an empty Size (0 x 0) when the grid is too small for the margins.
            return new Size();
        }

        /// <summary>
        /// Fieldリスト上で、選択状態に変更があるとき、呼ばれます。
        /// </summary>
        private void ListView_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as System.Windows.Controls.ListView).Items.Count == 0)
            {
                return;
            }
            // A pure deselection adds nothing, so there is nothing to forward.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            // Only the first newly selected item is used; an item of another type would make this
            // cast throw.
            FieldIndexCounter fic = (FieldIndexCounter)e.AddedItems[0];
            if (fic != null)
            {
                this.chartThumbnail.Selected_ThumbnailChart_FieldCounter(fic);
            }
        }

        /// <summary>
        /// Wellリスト上で、選択状態に変更があるとき、呼ばれます。
        /// </summary>
        private void ListView_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as System.Windows.Controls.ListView).Items.Count == 0)
            {
                return;
            }
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            // As with the field list, only the first added item is forwarded, and it must be a
            // WellIndexCounter.
            WellIndexCounter wic = (WellIndexCounter)e.AddedItems[0];

            if (wic != null)
            {
                this.chartThumbnail.Selected_ThumbnailChart_WellCounter(wic);
            }
        }

        private void GridXAxis_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void GridXAxis_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void objectGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The On and Out flags are written as an opposite pair in both the enter and leave
            // handlers, so after either event they disagree.
            this.ThumnailChartViewModel.IsOnMouseObjectGrid = true;
            this.ThumnailChartViewModel.IsOutMouseObjectGrid = false;

        }

        private void objectGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.ThumnailChartViewModel.IsOnMouseObjectGrid = false;
            this.ThumnailChartViewModel.IsOutMouseObjectGrid = true;
        }

        private void XAxisGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Same paired-flag scheme as the object grid, but for the X axis area.
            this.ThumnailChartViewModel.IsOnMouseXAxisGrid = true;
            this.ThumnailChartViewModel.IsOutMouseXAxisGrid = false;
        }

        private void XAxisGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.ThumnailChartViewModel.IsOnMouseXAxisGrid = false;
            this.ThumnailChartViewModel.IsOutMouseXAxisGrid = true;
        }

        private void YAxisGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Same paired-flag scheme for the Y axis area.
            this.ThumnailChartViewModel.IsOnMouseYAxisGrid = true;
            this.ThumnailChartViewModel.IsOutMouseYAxisGrid = false;
        }

        private void YAxisGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.ThumnailChartViewModel.IsOnMouseYAxisGrid = false;
            this.ThumnailChartViewModel.IsOutMouseYAxisGrid = true;
        }
    }
}
