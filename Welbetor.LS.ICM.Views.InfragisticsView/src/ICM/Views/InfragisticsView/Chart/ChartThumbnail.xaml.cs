/*
 * Displays one small chart per item of itemControl, using the Scatter, Pie or Histogram template
 * chosen by ThumbnailMode, and turns mouse gestures on the scatter and histogram charts into
 * object selections. Mouse-down records a start position, or the hovered point or bin, and sets a
 * drag flag. Mouse-move maps pixel positions to axis values and draws a gray InfoStrip over the
 * chosen range. Mouse-up gathers the matching ObjectData into ChartThumbnailVM.SelectedObjectData,
 * asks the ancestor ThumbnailChart to show the images, and resets the flags. The hovered point or
 * bin comes from DataContextChanged handlers on StackPanels and is kept in fields shared by the
 * handlers, and each chart's series are built in code when the chart raises Loaded.
 */
using Infragistics.Controls.Charts;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Interactions;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Scheduling;
using IGDataChart.Custom.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Views.InfragisticsView.BaseView;
using Welbetor.LS.ICM.Views.Util;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// ChartThumbnail.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartThumbnail : UserControl
    {
        /// <summary>
        /// Whenever ThumbnailMode changes, OnTargetChanged swaps itemControl's ItemTemplate; the
        /// callback is not raised for the initial value, so the constructor sets the starting
        /// template itself.
        /// </summary>
        public static readonly DependencyProperty ThumbnailModeProperty = DependencyProperty.Register("ThumbnailMode", typeof(ThumbnailMode), typeof(ChartThumbnail), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTargetChanged)));
        public ChartThumbnail()
        {
            InitializeComponent();
            // Until ThumbnailMode is first assigned, the scatter template is in use.
            itemControl.ItemTemplate = (DataTemplate)(Resources["Scatter"]);
        }
        public ThumbnailMode ThumbnailMode
        {
            get { return (ThumbnailMode)GetValue(ThumbnailModeProperty); }
            set { SetValue(ThumbnailModeProperty, value); }
        }

        /// <summary>
        /// Maps the new mode to a resource key: Scatter and Pie pick their own templates, and every
        /// other mode value falls through to "Histogram".
        /// </summary>
        private static void OnTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChartThumbnail ctrl = sender as ChartThumbnail;
            ThumbnailMode mode = ctrl.ThumbnailMode;
            if (mode == ThumbnailMode.Scatter)
            {
                ctrl.itemControl.ItemTemplate = (DataTemplate)(ctrl.Resources["Scatter"]);
            }
            else if (mode == ThumbnailMode.Pie)
            {
                ctrl.itemControl.ItemTemplate = (DataTemplate)(ctrl.Resources["Pie"]);
            }
            else
            {
                ctrl.itemControl.ItemTemplate = (DataTemplate)(ctrl.Resources["Histogram"]);
            }
        }

        /// <summary>
        /// Yields null when the DataContext is not a ChartThumbnailVM; the mouse handlers use the
        /// result without a null check.
        /// </summary>
        public ChartThumbnailVM ChartThumbnailVM
        {
            get
            {
                return this.DataContext as ChartThumbnailVM;
            }
        }

        private void UserControl_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {

        }

        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void XamDataChart_RefreshCompleted_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Records the ObjectData under the pointer. A null DataContext or a null Item clears
        /// pointedObjectData, and a non-null Item is unboxed to ObjectData, which throws if it
        /// holds another type.
        /// </summary>
        private void StackPanel_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StackPanel).DataContext == null)
            {
                pointedObjectData = null;
                return;
            }           
            var item = ((sender as StackPanel).DataContext as Infragistics.Controls.Charts.DataContext).Item;
            if (item != null)
            {
                pointedObjectData = (ObjectData)item;
            }
            else
            {
                pointedObjectData = null;
            }
        }

        /// <summary>
        /// ObjectData is a value type held as Nullable; null means no scatter point is under the
        /// pointer, which sends the scatter mouse handlers down their area-drag or reset branches.
        /// </summary>
        private ObjectData? pointedObjectData;

        /// <summary>
        /// public HistFeature histFeature
        /// </summary>
        /// <param name="sender">受信オブジェクト</param>
        /// <param name="e">変更イベント</param>
        private void StackPanel_DataContextChanged_2(object sender, DependencyPropertyChangedEventArgs e)
        {

            //マウスのポインター下にある StackPanelの DataContextが null の場合
            if ((sender as StackPanel).DataContext == null) {

                // Unlike StackPanel_DataContextChanged_1, a null DataContext leaves histFeature
                // and indexHistFeatureData as they were.
                return;

            }



            // Recovers the series index from the fragment's ValueMemberPath.
            // AddStackedFragmentSeries sets paths such as "Data[2].Count", and stripping "Data["
            // and "].Count" leaves "2", which parses to 2; any other path shape makes Int32.Parse
            // throw.
            if (((Infragistics.Controls.Charts.DataContext)
                    (sender as StackPanel).DataContext).Item != null) {

                //マウスのポインター下にある StackPanelの DataContextの Item
                histFeature = (HistFeature)(((Infragistics.Controls.Charts.DataContext)
                    (sender as StackPanel).DataContext).Item);

                //マウスのポインター下にある StackPanelの DataContextの Seriesの
                //ValueMemberPathから"Data["と"].Count"を除いた後に
                //indexHistFeatureDataを数値変換して代入する
                string temp = ((Infragistics.Controls.Charts.ColumnFragment)
                    (((Infragistics.Controls.Charts.DataContext)
                    (sender as StackPanel).DataContext).Series)).ValueMemberPath.Replace("Data[", "").Replace("].Count", "");
                // StackedColumnSeries_MouseLeftButtonDown_1 uses this index with histFeature.Data,
                // so the two fields are always assigned together.
                indexHistFeatureData = Int32.Parse(temp);
                
            }
            else {
                //マウスのポインター下にある StackPanelの DataContextの Item が null の場合
                histFeature = null;
                indexHistFeatureData = null;
            
            }

        }

        /// <summary>
        /// Clears the hovered bin when its panel leaves the tree, so a later mouse-down does not
        /// start a histogram drag from a bin that is no longer shown.
        /// </summary>
        private void StackPanel_Unloaded_1(object sender, RoutedEventArgs e)
        {
            histFeature = null;
            indexHistFeatureData = null;
        }
        /// <summary>
        /// isScatterDrag lasts from mouse-down to mouse-up. scatterMoveCounter counts the moves in
        /// between, and the gesture is treated as an area drag only after more than two moves, so a
        /// small jitter during a click still counts as a click.
        /// </summary>
        bool isScatterDrag = false;
        int scatterMoveCounter = 0;
        /// <summary>
        /// Fixes startPoint in data coordinates. It uses the hovered point's own X and Y values
        /// when there is one; otherwise it clears this chart's highlight and converts the click
        /// position through the axes.
        /// </summary>
        private void HighDensityScatter_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            isScatterDrag = true;
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
            if (pointedObjectData != null)
            {
                ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
                // The DataDic values under XMemberName and YMemberName must implement
                // IConvertible, or the cast throws.
                startPoint = new Point(((IConvertible)pointedObjectData.Value.DataDic[item.XMemberName]).ToDouble(null), ((IConvertible)pointedObjectData.Value.DataDic[item.YMemberName]).ToDouble(null));
            }
            else
            {
                item.NotOutstandChart();
                // Finds the axis by exact runtime type; SingleOrDefault throws if the chart holds
                // two NumericXAxis instances and yields null if it holds none.
                NumericXAxis xaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericXAxis)).SingleOrDefault() as NumericXAxis;
                NumericYAxis yaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericYAxis)).SingleOrDefault() as NumericYAxis;
                var viewportRect = GetViewportRect(xaxis);
                Rect windowRect = chart.WindowRect;
                // The position is taken relative to the first series so it is in the plot area's
                // frame. GetUnscaledValue then maps it through the zoom window and viewport: on a
                // linear axis from 0 to 100, with a 200-pixel viewport and the full window, pixel
                // 50 maps to 25.
                Point p = e.GetPosition(chart.Series[0]);
                // 軸にあわせてスケーリング実施
                double newXValue = xaxis.GetUnscaledValue(p.X, new ScalerParams(windowRect, viewportRect));
                double newYValue = yaxis.GetUnscaledValue(p.Y, new ScalerParams(windowRect, viewportRect));

                startPoint = new Point(newXValue, newYValue);

            }


        }

        /// <summary>
        /// Redraws the selection rectangle while a scatter drag is in progress, using the current
        /// pointer position as endPoint.
        /// </summary>
        private void HighDensityScatter_MouseMove(object sender, MouseEventArgs e)
        {
            if (isScatterDrag)
            {
                scatterMoveCounter++;
                // After a mouse-down, the first and second moves only count (counter 1 and 2);
                // from the third move on, the rectangle is drawn.
                if (scatterMoveCounter > 2)
                {
                    XamDataChart chart = sender as XamDataChart;
                    ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
                    NumericXAxis xaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericXAxis)).SingleOrDefault() as NumericXAxis;
                    NumericYAxis yaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericYAxis)).SingleOrDefault() as NumericYAxis;

                    var viewportRect = GetViewportRect(xaxis);
                    Rect windowRect = chart.WindowRect;
                    // Uses the same pixel-to-data conversion as the mouse-down handler, so
                    // startPoint and endPoint share one coordinate space.
                    Point p = e.GetPosition(chart.Series[0]);
                    // 軸にあわせてスケーリング実施
                    double newXValue = xaxis.GetUnscaledValue(p.X, new ScalerParams(windowRect, viewportRect));
                    double newYValue = yaxis.GetUnscaledValue(p.Y, new ScalerParams(windowRect, viewportRect));

                    endPoint = new Point(newXValue, newYValue);

                    // Orders the corners so X runs from the smaller to the larger value, while
                    // StartY gets the larger Y and EndY the smaller one.
                    double startx = startPoint.X <= endPoint.X ? startPoint.X : endPoint.X;
                    double starty = startPoint.Y <= endPoint.Y ? endPoint.Y : startPoint.Y;
                    double endx = startPoint.X <= endPoint.X ? endPoint.X : startPoint.X;
                    double endy = startPoint.Y <= endPoint.Y ? startPoint.Y : endPoint.Y;

                    // Both elements are looked up by name in the chart's namescope and are used
                    // without a null check, so the scatter template must define them.
                    IGDataChart.Custom.Behaviors.InfoStrip infoStrip = chart.FindName("infoStripScatter") as IGDataChart.Custom.Behaviors.InfoStrip;
                    ChartInfoStripsBehavior chartInfoStripsBehavior = chart.FindName("chartInfoStripsBehaviorScatter") as ChartInfoStripsBehavior;
                    infoStrip.StartX = startx;
                    infoStrip.StartY = starty;
                    infoStrip.EndX = endx;
                    infoStrip.EndY = endy;
                    infoStrip.Fill = Brushes.Gray;
                    chartInfoStripsBehavior.RefreshStrips();


                    // Hides the highlight lines while the rectangle is being dragged.
                    item.HighlightVisibilityX = Visibility.Collapsed;
                    item.HighlightVisibilityY = Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Ends a scatter gesture in one of three ways: an area drag selects every point inside the
        /// rectangle; a click on a point selects that point; anything else clears the selection.
        /// </summary>
        private void HighDensityScatter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;

            ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
            // Requires the control to sit inside a ThumbnailChart whose DataContext is a
            // ThumbnailChartViewModel; both are used without null checks.
            ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;

            // Removes the highlight from every other component chart in this thumbnail, so at most
            // this chart stays highlighted.
            foreach (var temp in viewModel.ChartThumbnailVM.ChartConponentVMs)
            {
                if (item != temp)
                {
                    temp.NotOutstandChart();
                }
            }

            if (isScatterDrag && scatterMoveCounter > 2)
            {
                // Here starty is the smaller Y and endy the larger, giving a proper box for the
                // containment test below.
                double startx = startPoint.X <= endPoint.X ? startPoint.X : endPoint.X;
                double starty = startPoint.Y <= endPoint.Y ? startPoint.Y : endPoint.Y;
                double endx = startPoint.X <= endPoint.X ? endPoint.X : startPoint.X;
                double endy = startPoint.Y <= endPoint.Y ? endPoint.Y : startPoint.Y;

                List<ObjectData> specifiedObjectdataList = new List<ObjectData>();
                // Iterates over a snapshot of AllData.
                foreach (var data in item.AllData.ToList())
                {
                    double xvalue = ((IConvertible)data.DataDic[item.XMemberName]).ToDouble(null);
                    double yvalue = ((IConvertible)data.DataDic[item.YMemberName]).ToDouble(null);
                    // The bounds are strict, so points on an edge are left out. For example, with
                    // corners (1,5) and (3,2) the box is 1<x<3, 2<y<5: (2,4) is selected and (3,4)
                    // is not.
                    if (xvalue > startx && xvalue < endx && yvalue > starty && yvalue < endy)
                    {
                        specifiedObjectdataList.Add(data);
                    }
                }
                // Replaces the previous selection with a new list instance.
                ChartThumbnailVM.SelectedObjectData = specifiedObjectdataList;
                string tablename = viewModel.SelectedTableInfo.SourceName;


                if (specifiedObjectdataList.Count != 0)
                {
                    // In ObjectDisplayPerCell mode no well is passed; otherwise the first selected
                    // object's WellID is used, and its TimePoint is the only time point sent.
                    int? wellid = viewModel.ShowMode != DisplayMode.ObjectDisplayPerCell ? specifiedObjectdataList.First().WellID : default(int?);
                    thumbnailChart.DataBaseAccessToImageViewerFromHistogram(specifiedObjectdataList.First().TimePoint, wellid, null, tablename,specifiedObjectdataList);
                    item.OutstandChartScatter(specifiedObjectdataList.First().TimePoint, wellid, specifiedObjectdataList);
                }
                else
                {
                    // An empty rectangle still calls OutstandChartScatter, with zero for both time
                    // point and well.
                    item.OutstandChartScatter(0, 0);
                }
            }
            else if (isScatterDrag && pointedObjectData != null)
            {
                //ビューアで単一ObjectData表示
                string mode = viewModel.SelectedTableInfo.SourceName;
                // A click on a single point opens that object in the viewer, highlights it, hides
                // the strip by making it transparent, clears the multi-cell information and makes
                // that one object the selection.
                string seriesname = viewModel.SelectedTableInfo.Name;
                thumbnailChart.DataBaseAccessToImageViewerFromScatter(pointedObjectData.Value.TimePoint, pointedObjectData.Value.WellID, pointedObjectData.Value.FieldIndex, mode, seriesname, pointedObjectData.Value.ObjectNumber,pointedObjectData.Value.ID);
                item.OutstandChart(pointedObjectData.Value.TimePoint, pointedObjectData.Value.WellID, pointedObjectData.Value.ID);
                IGDataChart.Custom.Behaviors.InfoStrip infoStrip = chart.FindName("infoStripScatter") as IGDataChart.Custom.Behaviors.InfoStrip;
                ChartInfoStripsBehavior chartInfoStripsBehavior = chart.FindName("chartInfoStripsBehaviorScatter") as ChartInfoStripsBehavior;
                infoStrip.Fill = Brushes.Transparent;
                chartInfoStripsBehavior.RefreshStrips();
                viewModel.ClearMultiCellSelectedInformation();
                ChartThumbnailVM.SelectedObjectData = new List<ObjectData>() { pointedObjectData.Value };
            }
            else
            {
                // Neither a drag nor a hit point: the highlight and multi-cell information are
                // cleared.
                if(item != null)
                {
                    item.NotOutstandChart();
                }
                viewModel.ClearMultiCellSelectedInformation();
                if(ChartThumbnailVM.SelectedObjectData != null)
                {
                    // Empties the existing list in place rather than replacing it, so any other
                    // holder of the same list instance also sees it empty.
                    ChartThumbnailVM.SelectedObjectData.Clear();
                }
                
            }

            // The flags are reset on every path, so the next mouse-down starts a fresh gesture.
            isScatterDrag = false;
            scatterMoveCounter = 0;
        }

        /// <summary>
        /// startPoint is set on mouse-down and endPoint on each counted move; endPoint is read only
        /// after more than two moves, so by then it has been set during the current drag.
        /// </summary>
        Point startPoint, endPoint;
        /// <summary>
        /// Set only when mouse-down lands on a histogram bin; cleared on mouse-up.
        /// </summary>
        bool isHistogramDrag = false;

        /// <summary>
        /// histFeature and indexHistFeatureData describe the bin fragment under the pointer;
        /// startHistFeature and endHistFeature are the first and latest bins of the current
        /// histogram drag.
        /// </summary>
        HistFeature histFeature;
        int? indexHistFeatureData;
        HistFeature startHistFeature;
        HistFeature endHistFeature;


        /// <summary>
        /// Starts a histogram drag only when a bin is under the pointer; a click elsewhere clears
        /// the highlight, the per-well multi-cell information and the strip.
        /// </summary>
        private void StackedColumnSeries_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
            ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
            ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;

            if (histFeature != null)
            {
                isHistogramDrag = true;
                //選択した場所のエリアを取得
                var clickHistFeature = histFeature.Data[indexHistFeatureData.Value];
                NumericXAxis xaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericXAxis)).SingleOrDefault() as NumericXAxis;
                NumericYAxis yaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericYAxis)).SingleOrDefault() as NumericYAxis;
                var viewportRect = GetViewportRect(xaxis);
                Rect windowRect = chart.WindowRect;
                Point p = e.GetPosition(chart.Series[0]);
                // 軸にあわせてスケーリング実施
                double newXValue = xaxis.GetUnscaledValue(p.X, new ScalerParams(windowRect, viewportRect));
                double newYValue = yaxis.GetUnscaledValue(p.Y, new ScalerParams(windowRect, viewportRect));

                // Picks the bin whose open range (RangeMin, RangeMax) contains the clicked X. An X
                // exactly on a boundary matches no bin and gives null, and overlapping bins make
                // SingleOrDefault throw.
                startHistFeature = item.HistFeatures.Where(item => item.RangeMin<newXValue&&item.RangeMax>newXValue).SingleOrDefault();
                // Start and end begin as the same bin, so a click without any movement selects
                // just that bin.
                endHistFeature = startHistFeature;

            }
            else
            {
                item.NotOutstandChart();
                thumbnailChart.ThumnailChartViewModel.ShowMultiCellSelectedInfomationPerWell(null);
                IGDataChart.Custom.Behaviors.InfoStrip infoStrip = chart.FindName("infoStrip") as IGDataChart.Custom.Behaviors.InfoStrip;
                ChartInfoStripsBehavior chartInfoStripsBehavior = chart.FindName("chartInfoStripsBehavior") as ChartInfoStripsBehavior;
                infoStrip.Fill = Brushes.Transparent;
                chartInfoStripsBehavior.RefreshStrips();
            }
        }
        /// <summary>
        /// Stretches the histogram strip to the bin now under the pointer while a drag is in
        /// progress.
        /// </summary>
        private void StackedColumnSeries_MouseMove(object sender, MouseEventArgs e)
        {
            if (isHistogramDrag)
            {
                XamDataChart chart = sender as XamDataChart;
                ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
                NumericXAxis xaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericXAxis)).SingleOrDefault() as NumericXAxis;
                NumericYAxis yaxis = chart.Axes.Where(item => item.GetType() == typeof(NumericYAxis)).SingleOrDefault() as NumericYAxis;

                var viewportRect = GetViewportRect(xaxis);
                Rect windowRect = chart.WindowRect;
                Point p = e.GetPosition(chart.Series[0]);
                // 軸にあわせてスケーリング実施
                double newXValue = xaxis.GetUnscaledValue(p.X, new ScalerParams(windowRect, viewportRect));
                double newYValue = yaxis.GetUnscaledValue(p.Y, new ScalerParams(windowRect, viewportRect));

                // A pointer outside every bin, or on a boundary, leaves the previous end bin and
                // the strip unchanged.
                var n = item.HistFeatures.Where(item => item.RangeMin < newXValue && item.RangeMax > newXValue).SingleOrDefault();
                if (n == null)
                {
                    return;
                }
                endHistFeature = n;
                IGDataChart.Custom.Behaviors.InfoStrip infoStrip = chart.FindName("infoStrip") as IGDataChart.Custom.Behaviors.InfoStrip;
                ChartInfoStripsBehavior chartInfoStripsBehavior = chart.FindName("chartInfoStripsBehavior") as ChartInfoStripsBehavior;
                // The strip always runs from the lower bin's RangeMin to the higher bin's
                // RangeMax. For example, starting on bin 10–20 (middle 15) and moving to bin 0–10
                // (middle 5) gives a strip from 0 to 20.
                if (startHistFeature.RangeMiddle < endHistFeature.RangeMiddle)
                {
                    infoStrip.StartX = startHistFeature.RangeMin;
                    infoStrip.EndX = endHistFeature.RangeMax;
                }
                else
                {
                    infoStrip.StartX = endHistFeature.RangeMin;
                    infoStrip.EndX = startHistFeature.RangeMax;
                }

                infoStrip.Fill = Brushes.Gray;
                chartInfoStripsBehavior.RefreshStrips();
            }
        }

        /// <summary>
        /// Builds the viewport used for pixel-to-value conversion from the axis's rendered size
        /// with its origin at zero.
        /// </summary>
        private Rect GetViewportRect(Axis axis)
        {
            double viewportTop = 0d;
            double viewportHeight = axis.ActualHeight;
            double viewportLeft = 0d;
            double viewportWidth = axis.ActualWidth - viewportLeft;

            double actualViewportHeight = viewportHeight - viewportTop;
            // Before layout, when the width or height is not positive, Rect.Empty is returned
            // instead of a degenerate rectangle.
            if ((viewportWidth > 0) && (actualViewportHeight > 0))
            {
                return new Rect(viewportLeft, viewportTop, viewportWidth, actualViewportHeight);
            }
            return Rect.Empty;
        }
        /// <summary>
        /// Ends a histogram drag: every bin whose middle lies between the start and end bins, both
        /// included, contributes all of its objects to the selection.
        /// </summary>
        private void StackedColumnSeries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
            ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
            ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;

            if (isHistogramDrag)
            {
                List<ObjectData> objectdatas = new List<ObjectData>();
                List<HistFeature> specifiedHistFeatures;
                //指定した範囲のStrackFragmentを取得
                if (startHistFeature.RangeMiddle < endHistFeature.RangeMiddle)
                {
                    // Uses a snapshot of HistFeatures filtered by RangeMiddle, so the selected
                    // bins do not depend on the drag direction.
                    specifiedHistFeatures = item.HistFeatures.ToList().Where(item => item.RangeMiddle >= startHistFeature.RangeMiddle && item.RangeMiddle <= endHistFeature.RangeMiddle).ToList();
                }
                else
                {
                    specifiedHistFeatures = item.HistFeatures.ToList().Where(item => item.RangeMiddle >= endHistFeature.RangeMiddle && item.RangeMiddle <= startHistFeature.RangeMiddle).ToList();
                }
                

                //上記指定範囲StrackFragmentのdataを全取得
                foreach (var specifiedHistFeature in specifiedHistFeatures)
                {
                    // Each bin's Data holds one object collection per series index, matching the
                    // "Data[i]" paths, and all of them are flattened into one list.
                    foreach (var datas in specifiedHistFeature.Data.ToList())
                    {
                        objectdatas.AddRange(datas);
                    }
                }
                // Replaces the selection with the flattened list.
                ChartThumbnailVM.SelectedObjectData = objectdatas;

                string tablename = viewModel.SelectedTableInfo.SourceName;

                // Uses the first collected object for the well and the time point, so the chosen
                // bins must hold at least one object; First throws on an empty list.
                int? wellid = viewModel.ShowMode != DisplayMode.ObjectDisplayPerCell ? objectdatas.First().WellID : default(int?);
                thumbnailChart.DataBaseAccessToImageViewerFromHistogram(objectdatas.First().TimePoint, wellid, null, tablename,objectdatas);
                item.OutstandChartHistogram(objectdatas.First().TimePoint, wellid, objectdatas);
            }
            else
            {
                if(item != null)
                {
                    item.NotOutstandChart();
                }
            }
            // Only the drag flag is reset here; the start and end bins are overwritten by the next
            // mouse-down that hits a bin.
            isHistogramDrag = false;
        }

        /// <summary>
        /// Opens the objects of one field in the viewer. In ObjectDisplayPerCell mode the first
        /// component chart is used; otherwise the chart whose RealCol and RealRow match the
        /// counter's well. When no chart matches, nothing happens.
        /// </summary>
        public void Selected_ThumbnailChart_FieldCounter(FieldIndexCounter fieldIndexCounter)
        {
            ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
            ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;
            ChartConponentViewModel item;
            if(viewModel.ShowMode == DisplayMode.ObjectDisplayPerCell && this.ChartThumbnailVM.ChartConponentVMs.Count != 0)
            {
                item = this.ChartThumbnailVM.ChartConponentVMs[0];
            }
            else
            {
                item = this.ChartThumbnailVM.ChartConponentVMs.Where(item => fieldIndexCounter.WellInfo.Column == item.RealCol && fieldIndexCounter.WellInfo.Row == item.RealRow).SingleOrDefault();
            }
            if (item != null)
            {
                string tablename = viewModel.SelectedTableInfo.SourceName;
                List<ObjectData> objectdatas = fieldIndexCounter.Objectdatas;
                // Unlike the well variant, this call passes the counter's field index, so the
                // viewer is limited to that field.
                thumbnailChart.DataBaseAccessToImageViewerFromHistogram(objectdatas.First().TimePoint, objectdatas.First().WellID, fieldIndexCounter.FIndex, tablename, objectdatas);
            }
        }

        /// <summary>
        /// Same lookup as Selected_ThumbnailChart_FieldCounter, but it opens all fields of the well
        /// by passing null as the field index.
        /// </summary>
        public void Selected_ThumbnailChart_WellCounter(WellIndexCounter wellIndexCounter)
        {
            ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
            ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;
            ChartConponentViewModel item;
            if (viewModel.ShowMode == DisplayMode.ObjectDisplayPerCell && this.ChartThumbnailVM.ChartConponentVMs.Count != 0)
            {
                item = this.ChartThumbnailVM.ChartConponentVMs[0];
            }
            else
            {
                item = this.ChartThumbnailVM.ChartConponentVMs.Where(item => wellIndexCounter.WellInfo.Column == item.RealCol && wellIndexCounter.WellInfo.Row == item.RealRow).SingleOrDefault();
            }
            if (item != null)
            {
                string tablename = viewModel.SelectedTableInfo.SourceName;
                List<ObjectData> objectdatas = wellIndexCounter.Objectdatas;

                thumbnailChart.DataBaseAccessToImageViewerFromHistogram(objectdatas.First().TimePoint, objectdatas.First().WellID, null, tablename,objectdatas);

            }
        }
        /// <summary>
        /// Each scatter chart builds its series when it loads, once its container and named
        /// template parts exist.
        /// </summary>
        private void XamDataChart_Scatter_Loaded_1(object sender, RoutedEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
            AddHighDensityScatterSeries(item);
        }
        /// <summary>
        /// Each histogram chart builds its fragment series when it loads.
        /// </summary>
        private void XamDataChart_Histogram_Loaded_1(object sender, RoutedEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            ChartConponentViewModel item = chart.DataContext as ChartConponentViewModel;
            AddStackedFragmentSeries(item);
        }


        /// <summary>
        /// Walks up the visual tree starting at the given element itself and returns the first
        /// match, or null on reaching the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }


        /// <summary>
        /// Adds one HighDensityScatterSeries per data set of the component, bound to item.Data[i]
        /// and item.Color[i], to that component's chart.
        /// </summary>
        private void AddHighDensityScatterSeries(ChartConponentViewModel item)
        {
            int numberOfhistfeature = item.NumberOfSeries;
            // item.Index is one-based: Index 1 maps to container 0.
            ContentPresenter c = this.itemControl.ItemContainerGenerator.ContainerFromIndex(item.Index - 1) as ContentPresenter;
            DataTemplate myDataTemplate = c.ContentTemplate;
            XamDataChart dataChart = (XamDataChart)myDataTemplate.FindName("xamDataChart", c);
            NumericXAxis xAxis = (NumericXAxis)myDataTemplate.FindName("scatterXAxis", c);
            NumericYAxis yAxis = (NumericYAxis)myDataTemplate.FindName("scatterYAxis", c);
            // A chart that already holds three or more series is left as it is, which stops a
            // repeated Loaded from adding the series again.
            if (dataChart.Series.Count >= 3)
            {
                return;
            }
            dataChart.DataContext = item;
            for (int i = 0; i < numberOfhistfeature; i++)
            {
                HighDensityScatterSeries highDensityScatter;
                // A single data set uses the resource with a tooltip; with several data sets, the
                // plain resource is used and an overlay series is added after the loop.
                if(numberOfhistfeature == 1)
                {
                     highDensityScatter = this.FindResource("highDensityScatterWithToolTip") as HighDensityScatterSeries;
                }
                else
                {
                     highDensityScatter = this.FindResource("highDensityScatter") as HighDensityScatterSeries;
                }
                
                highDensityScatter.XAxis = xAxis;
                highDensityScatter.YAxis = yAxis;

                // The series items follow item.Data[i] and its minimum heat color follows
                // item.Color[i] through one-way bindings.
                var binding = new Binding("Data[" + i.ToString() + "]");
                binding.Source = item;
                binding.Mode = BindingMode.OneWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                highDensityScatter.SetBinding(Series.ItemsSourceProperty, binding);

                var binding2 = new Binding("Color[" + i.ToString() + "]");
                binding2.Source = item;
                binding2.Mode = BindingMode.OneWay;
                binding2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                highDensityScatter.SetBinding(HighDensityScatterSeries.HeatMinimumColorProperty, binding2);


                // Inserting at position 0 reverses the order: with three data sets the series end
                // up as [2, 1, 0] ahead of any series the template already declared.
                dataChart.Series.Insert(0, highDensityScatter);
            }

            if(numberOfhistfeature != 1)
            {
                HighDensityScatterSeries temp = this.FindResource("overlayhighDensityScatterForTooltip") as HighDensityScatterSeries;
                temp.DataContext = item;
                temp.XAxis = xAxis;
                temp.YAxis = yAxis;
                // The overlay goes directly after the data series, at index numberOfhistfeature,
                // and before any series the template declared.
                dataChart.Series.Insert(numberOfhistfeature, temp);
            }
          
        }

        /// <summary>
        /// Adds one StackedFragmentSeries per data set to the template's StackedColumnSeries and
        /// also records each fragment in item.StackedSeriesCollection.
        /// </summary>
        private void AddStackedFragmentSeries(ChartConponentViewModel item)
        {
            int numberOfhistfeature = item.NumberOfSeries;
            ContentPresenter c = this.itemControl.ItemContainerGenerator.ContainerFromIndex(item.Index - 1) as ContentPresenter;
            DataTemplate myDataTemplate = c.ContentTemplate;
            XamDataChart dataChart = (XamDataChart)myDataTemplate.FindName("xamDataChart", c);
            CategoryXAxis xAxis = (CategoryXAxis)myDataTemplate.FindName("histgramXAxis", c);
            NumericYAxis yAxis = (NumericYAxis)myDataTemplate.FindName("histgramYAxis", c);
            StackedColumnSeries stackedColumnSeries = (StackedColumnSeries)myDataTemplate.FindName("stackedColumnSeries", c);

            if (stackedColumnSeries == null)
            {
                return;
            }

            // Fragments already present mean the series were built on an earlier Loaded, so none
            // are added.
            if (stackedColumnSeries.Series.Count != 0)
            {
                return;
            }

            for (int i = 0; i < numberOfhistfeature; i++)
            {

                StackedFragmentSeries stackedFragmentSeries =
                 this.FindResource("stackedFragmentSeries")
                  as StackedFragmentSeries;

                // The "Data[i].Count" path is the one StackedFragmentSeries hover parsing turns
                // back into the index i.
                stackedFragmentSeries.ValueMemberPath = "Data[" + i.ToString() + "].Count";
                stackedFragmentSeries.Title = "Row " + item.RealRow.ToString() + ",Row " + item.RealCol.ToString();
                stackedFragmentSeries.Brush = new SolidColorBrush(item.Color[i]);

                // Inserting at position 0 puts the fragments in reverse order of i, while
                // StackedSeriesCollection keeps them in order of i.
                stackedColumnSeries.Series.Insert(0, stackedFragmentSeries);

                item.StackedSeriesCollection.Add(stackedFragmentSeries);
            }

        }

        /// <summary>
        /// Draws a gray band from minValue to maxValue on every chart for the scatter and histogram
        /// modes; in any other mode it returns at the first container without drawing.
        /// </summary>
        public void ShowRectInChart(double minValue, double maxValue)
        {
            int count = this.itemControl.ItemContainerGenerator.Items.Count();
            for (int i = 0; i < count; i++)
            {
                ContentPresenter c = this.itemControl.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                XamDataChart dataChart = (XamDataChart)c.ContentTemplate.FindName("xamDataChart", c);
                IGDataChart.Custom.Behaviors.InfoStrip infoStrip;
                ChartInfoStripsBehavior chartInfoStripsBehavior;
                if (this.ThumbnailMode == ThumbnailMode.Scatter)
                {
                    infoStrip = dataChart.FindName("infoStripScatter") as IGDataChart.Custom.Behaviors.InfoStrip;
                    chartInfoStripsBehavior = dataChart.FindName("chartInfoStripsBehaviorScatter") as ChartInfoStripsBehavior;
                }
                else if (this.ThumbnailMode == ThumbnailMode.Histogram)
                {
                    infoStrip = dataChart.FindName("infoStrip") as IGDataChart.Custom.Behaviors.InfoStrip;
                    chartInfoStripsBehavior = dataChart.FindName("chartInfoStripsBehavior") as ChartInfoStripsBehavior;
                }
                else
                {
                    return;
                }

                //SimpleStripのデフォルトだと、Yに対しても反映されてしまうため、使用不可

                //矩形描画をスクロール対応
                infoStrip.StartX = minValue;
                infoStrip.StartY = double.NaN;
                infoStrip.EndX = maxValue;
                infoStrip.EndY = double.NaN;
                infoStrip.Fill = Brushes.Gray;
                chartInfoStripsBehavior.RefreshStrips();

                // This runs inside the loop, so the viewer request is repeated once per chart,
                // each time with the same current selection; SelectedObjectData must be non-null
                // and non-empty, or First throws.
                ThumbnailChart thumbnailChart = FindAnchestor<ThumbnailChart>(this);
                ThumbnailChartViewModel viewModel = thumbnailChart.DataContext as ThumbnailChartViewModel;
                string tablename = viewModel.SelectedTableInfo.SourceName;
                int? wellid = viewModel.ShowMode != DisplayMode.ObjectDisplayPerCell ? this.ChartThumbnailVM.SelectedObjectData.First().WellID : default(int?);
                thumbnailChart.DataBaseAccessToImageViewerFromHistogram(this.ChartThumbnailVM.SelectedObjectData.First().TimePoint, wellid, null, tablename, this.ChartThumbnailVM.SelectedObjectData);
            }
        }
    }
}
