/*
 * Plots temperature data on three Windows Forms chart controls: two channels over time, a sigma
 * series and a channel-1-minus-2 difference. When the DataContext changes, the view hands its
 * InitChart, UpdateChart and UpdateChartFromCSV methods to the view model and its model as
 * delegates, so the model side can push data without knowing the view. The update methods marshal
 * their work onto the application dispatcher, so they may be called from other threads. InitChart
 * must run before any point is added, because the updates address series by position rather than
 * by name. Tooltip and right-click handlers add inspection and zoom reset on the charts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// TemperatureInspectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class TemperatureInspectionView : UserControl
    {
        /// <summary>
        /// All three charts get identical axis and cursor settings, so zooming and selecting behave
        /// the same on each.
        /// </summary>
        public TemperatureInspectionView()
        {
            InitializeComponent();

            // チャートの初期化
            ChartTemperature.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            // Zoomable on both axes, together with the user-selection cursors set next, lets a
            // mouse drag select a range and zoom into it.
            ChartTemperature.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            ChartTemperature.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            // IsUserEnabled shows the cursor lines, and IsUserSelectionEnabled allows dragging out
            // a range with them.
            ChartTemperature.ChartAreas[0].CursorX.IsUserEnabled = true;
            ChartTemperature.ChartAreas[0].CursorY.IsUserEnabled = true;
            ChartTemperature.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            ChartTemperature.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            // The X values are times, so cursor positions snap in seconds rather than in raw
            // OLE-date units, where 1.0 is a whole day.
            ChartTemperature.ChartAreas[0].CursorX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;
            // Sets the smallest scroll and zoom step on the time axis to seconds, so a zoom can
            // still narrow down to a second even though labels show only hours and minutes.
            ChartTemperature.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSizeType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;

            // Sigma chart: same setup as the temperature chart.
            ChartSigma.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            ChartSigma.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            ChartSigma.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            ChartSigma.ChartAreas[0].CursorX.IsUserEnabled = true;
            ChartSigma.ChartAreas[0].CursorY.IsUserEnabled = true;
            ChartSigma.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            ChartSigma.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            ChartSigma.ChartAreas[0].CursorX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;
            ChartSigma.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSizeType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;

            // Difference chart: same setup again, so its time axis behaves like the other two.
            ChartDiff.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            ChartDiff.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            ChartDiff.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            ChartDiff.ChartAreas[0].CursorX.IsUserEnabled = true;
            ChartDiff.ChartAreas[0].CursorY.IsUserEnabled = true;
            ChartDiff.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            ChartDiff.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            ChartDiff.ChartAreas[0].CursorX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;
            ChartDiff.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSizeType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds;
        }

        /// <summary>
        /// Uses an as-cast, so this is null whenever the DataContext is unset or is some other
        /// type.
        /// </summary>
        public ViewModel.TemperatureInspectionViewModel TemperatureInspectionViewModel
        {
            get { return this.DataContext as ViewModel.TemperatureInspectionViewModel; }
        }

        /// <summary>
        /// ViewModelが変更されたらイベントを登録する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Plain assignment replaces any earlier delegate, so after each DataContext change the
            // model calls into this view only. The model's point-by-point and bulk-load callbacks
            // are both routed here.
            TemperatureInspectionViewModel.TemperatureInspectionModel.UpdateChart = new Action<DateTime, float, float>(UpdateChart);
            TemperatureInspectionViewModel.TemperatureInspectionModel.MassUpdate = new Action<List<Model.TempDataBase>>(UpdateChartFromCSV);
            // Lets the view model clear and recreate the series, for example before a new run,
            // without touching the chart controls.
            TemperatureInspectionViewModel.InitChart = new Action(InitChart);
        }

        /// <summary>
        /// IX-Axixにマウスが乗るとX値、Y値を表示させるイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_GetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {
            // Builds the hover text by the kind of chart element under the mouse; element kinds
            // not listed leave the text unchanged.
            switch (e.HitTestResult.ChartElementType)
            {
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.Axis: e.Text = e.HitTestResult.Axis.Name; break;
                // The chart stores DateTime X values as OLE Automation dates, so FromOADate turns
                // them back into times. The quoted separators in the format string are literal, so
                // the date layout does not depend on culture. Example: a point on CURRENTTEMP_1
                // shows its index, the series name, X as a full date with seconds and Y as the
                // first Y value.
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.DataPoint: e.Text = "Index" + e.HitTestResult.PointIndex.ToString() + Environment.NewLine + e.HitTestResult.Series.Name + Environment.NewLine + "X= " + DateTime.FromOADate((e.HitTestResult.Object as System.Windows.Forms.DataVisualization.Charting.DataPoint).XValue).ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + Environment.NewLine + "Y= " + (e.HitTestResult.Object as System.Windows.Forms.DataVisualization.Charting.DataPoint).YValues[0].ToString(); break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.LegendArea: e.Text = "Legend Area"; break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.LegendItem: e.Text = "Legend Item"; break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.PlottingArea: e.Text = "Plotting Area"; break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.StripLines: e.Text = "Strip Lines"; break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.TickMarks: e.Text = "Tick Marks"; break;
                case System.Windows.Forms.DataVisualization.Charting.ChartElementType.Title: e.Text = "Title"; break;
            }
        }

        /// <summary>
        /// ChartのView域をリセットするイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button resets; left-button drags are left to the cursor selection,
            // which does the zooming.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Windows.Forms.DataVisualization.Charting.Chart chart = sender as System.Windows.Forms.DataVisualization.Charting.Chart;
                // ZoomReset(0) pops every stored zoom level and returns the axis to its full view,
                // not just to the previous zoom.
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chart.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
        }


        /// <summary>
        /// Rebuilds the series from scratch, dropping all plotted points. The add order matters:
        /// the update methods write channel 1 to index 0 and channel 2 to index 1 on the
        /// temperature chart, and to index 0 on the other two.
        /// </summary>
        public void InitChart()
        {
            ChartTemperature.Series.Clear();
            ChartTemperature.Series.Add(new System.Windows.Forms.DataVisualization.Charting.Series()
            {
                Name = "CURRENTTEMP_1",
                XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime,
                ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Triangle,
            });

            ChartTemperature.Series.Add(new System.Windows.Forms.DataVisualization.Charting.Series()
            {
                Name = "CURRENTTEMP_2",
                XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime,
                ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Triangle,
            });

            // One series each on the sigma and difference charts; their names appear in the
            // data-point tooltips.
            ChartSigma.Series.Clear();
            ChartSigma.Series.Add(new System.Windows.Forms.DataVisualization.Charting.Series()
            {
                Name = "ThreeSigma_1",
                XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime,
                ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Triangle,
            });

            ChartDiff.Series.Clear();
            ChartDiff.Series.Add(new System.Windows.Forms.DataVisualization.Charting.Series()
            {
                Name = "Diff1-2",
                XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime,
                ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Triangle,
            });
        }

        /// <summary>
        /// CSVファイルから温度モニタ情報のグラフ化
        /// </summary>
        /// <param name="data"></param>
        public void UpdateChartFromCSV(List<Model.TempDataBase> data)
        {
            //Set the property on the Dispatcher for cross thread manipulation
            Application.Current.Dispatcher.Invoke(new Action<List<Model.TempDataBase>>(
                    (a1) =>
                    {
                        // Runs InitChart first, so a CSV load replaces what is shown instead of
                        // appending to it. Invoke is synchronous, so the caller waits until the
                        // whole list is plotted.
                        InitChart();

                        // Each record always adds one point to both temperature series, but the
                        // sigma and difference series get a point only when that value is present.
                        // Those two series can therefore have fewer points than the temperature
                        // series.
                        foreach (var item in a1)
                        {
                            ChartTemperature.Series[0].Points.AddXY(item.Time, item.Temp1);
                            ChartTemperature.Series[1].Points.AddXY(item.Time, item.Temp2);

                            if (item.ThreeSigma.HasValue)
                            {
                                // The value is checked with HasValue before it is passed, so a
                                // null never reaches the chart as a point value.
                                ChartSigma.Series[0].Points.AddXY(item.Time, item.ThreeSigma);
                            }
                            if (item.Diff12.HasValue)
                            {
                                ChartDiff.Series[0].Points.AddXY(item.Time, item.Diff12);
                            }
                        }

                        // The X range comes from the first and last channel-1 points, which
                        // assumes the list is in time order. An empty list leaves the axes as they
                        // are.
                        if (ChartTemperature.Series[0].Points.Count == 0)
                        {
                            // Leaves only the lambda; the series were already cleared by
                            // InitChart, so an empty file shows empty charts.
                            return;
                        }
                        ChartTemperature.ChartAreas[0].AxisX.Minimum = ChartTemperature.Series[0].Points[0].XValue;
                        ChartTemperature.ChartAreas[0].AxisX.Maximum = ChartTemperature.Series[0].Points[ChartTemperature.Series[0].Points.Count - 1].XValue;

                        // The sigma and difference charts copy the temperature chart's X range, so
                        // all three line up in time. Example: with temperature points from 10:00
                        // to 12:00, all three show 10:00–12:00, even if the first sigma value
                        // comes later.
                        ChartSigma.ChartAreas[0].AxisX.Maximum = ChartTemperature.ChartAreas[0].AxisX.Maximum;
                        ChartSigma.ChartAreas[0].AxisX.Minimum = ChartTemperature.ChartAreas[0].AxisX.Minimum;

                        ChartDiff.ChartAreas[0].AxisX.Maximum = ChartTemperature.ChartAreas[0].AxisX.Maximum;
                        ChartDiff.ChartAreas[0].AxisX.Minimum = ChartTemperature.ChartAreas[0].AxisX.Minimum;

                    }
                    ), data);
        }

        /// <summary>
        /// グラフの描画
        /// </summary>
        /// <param name="t"></param>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        public void UpdateChart(DateTime t, float d1, float d2)
        {
            //Set the property on the Dispatcher for cross thread manipulation
            Application.Current.Dispatcher.BeginInvoke(new Action<DateTime, float, float>(
                    (a1, a2, a3) =>
                    {
                        // BeginInvoke queues this and returns at once, so a sampling thread does
                        // not wait for drawing; points are added in queue order. Only the
                        // temperature series grow here. Any axis limits set by a CSV load stay in
                        // force, and the series must already exist from InitChart.
                        ChartTemperature.Series[0].Points.AddXY(t, d1);
                        ChartTemperature.Series[1].Points.AddXY(t, d2);
                    }
                    ), t, d1, d2);
        }
    }
}
