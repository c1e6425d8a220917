/*
 * Hosts two WinForms charts inside a WPF user control and plots temperature and CO2 readings
 * against time for an environment inspection. When the DataContext changes, the view hands its
 * chart set-up and update methods to the view model and its model as delegates. The model then
 * calls the update methods, and those hand the work to the application dispatcher, which appends a
 * point and widens the axes on the UI thread. The init methods must run before any update, since
 * updates write to Series[0]. Tooltip handlers match a hovered point's index to the model's
 * per-sample lists, and a right click resets a chart's zoom.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// EnvironmentInspectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class EnvironmentInspectionView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public EnvironmentInspectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 環境点検VIEWMODEL
        /// </summary>
        public EnvironmentInspectionViewModel EnvironmentInspectionViewModel
        {
            get { return DataContext as EnvironmentInspectionViewModel; }
        }

        /// <summary>
        /// UserControl_DataContextChanged メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext is read through an as-cast, so it must be an
            // EnvironmentInspectionViewModel here, or these assignments throw on null. They run
            // again on every DataContext change, so the newest view model and model always point
            // back at this view.
            EnvironmentInspectionViewModel.InitChart = InitChart;
            EnvironmentInspectionViewModel.InitCO2Chart = InitCO2Chart;
            EnvironmentInspectionViewModel.EnvironmentInspectionModel.UpdateTempChart = UpdateTempChartAsync;
            EnvironmentInspectionViewModel.EnvironmentInspectionModel.UpdateCO2Chart = UpdateCO2ChartAsync;
            // The calibration parameters are fetched only when IsDeviceCQV is true, right after
            // the delegates are in place.
            if (EnvironmentInspectionViewModel.IsDeviceCQV)
            {
                EnvironmentInspectionViewModel.GetEnvironmentCalibrationParameter();
            }

		}

        /// <summary>
        /// 検査用の通信ポートを選ぶ(PortSettingView が選んだポートを SetComInfo に渡す)
        /// </summary>
        private void PortButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets this control's DataContext, so it works on the same view model, and
            // it is owned by the window holding this control. ShowDialog blocks until the dialog
            // closes.
            new PortSettingView(1, null, 115200, null) { DataContext = this.DataContext, Owner = Window.GetWindow(this) }.ShowDialog();
        }

        /// <summary>
        /// InitChart メソッド
        /// </summary>
        public void InitChart()
        {
            //温度
            this.ChartEMTemperature.Series.Clear();
            // Clearing first leaves exactly one series, which UpdateChart and the tooltip reach as
            // Series[0]. Its X values are DateTimes, which the chart stores as OLE Automation
            // dates.
            this.ChartEMTemperature.Series.Add(new Series()
            {
                Name = "Well Center",
                XValueType = ChartValueType.DateTime,
                ChartType = SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = MarkerStyle.Triangle
            });
            // Axis labels show only hours and minutes, while the cursor and the smallest scroll
            // step work in seconds.
            this.ChartEMTemperature.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            this.ChartEMTemperature.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            this.ChartEMTemperature.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSizeType = DateTimeIntervalType.Seconds;
            // Zoom on both axes, together with cursor selection, lets the user drag a range to
            // zoom in, and Chart_MouseDown undoes it on a right click.
            this.ChartEMTemperature.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            this.ChartEMTemperature.ChartAreas[0].AxisY.ScaleView.Zoomable = true;

            this.ChartEMTemperature.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            this.ChartEMTemperature.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            // The Y range goes back to its starting values, because UpdateChart only ever widens
            // it and never narrows it.
            ResetMinMaxOfChartAreas();
        }

        /// <summary>
        /// InitCO2Chart メソッド
        /// </summary>
        public void InitCO2Chart()
        {
            //CO2
            this.ChartEMCO2.Series.Clear();
            // The CO2 chart is set up the same way as the temperature chart, with a single series
            // that UpdateCO2Chart and the tooltip use as Series[0].
            this.ChartEMCO2.Series.Add(new Series()
            {
                Name = "CO2",
                XValueType = ChartValueType.DateTime,
                ChartType = SeriesChartType.Line,
                MarkerSize = 5,
                MarkerStyle = MarkerStyle.Triangle
            });
            this.ChartEMCO2.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            this.ChartEMCO2.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            this.ChartEMCO2.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSizeType = DateTimeIntervalType.Seconds;
            this.ChartEMCO2.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            this.ChartEMCO2.ChartAreas[0].AxisY.ScaleView.Zoomable = true;

            this.ChartEMCO2.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            this.ChartEMCO2.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            // The CO2 Y range is reset for the same reason as in InitChart.
            ResetMinMaxOfCO2ChartAreas();
        }

        /// <summary>
        /// ResetMinMaxOfChartAreas メソッド
        /// </summary>
        private void ResetMinMaxOfChartAreas()
        {
            // The starting temperature range is 10 to 50, and readings outside it push the bounds
            // outward from here.
            this.ChartEMTemperature.ChartAreas[0].AxisY.Minimum = 10d;
            this.ChartEMTemperature.ChartAreas[0].AxisY.Maximum = 50d;
        }

        /// <summary>
        /// ResetMinMaxOfCO2ChartAreas メソッド
        /// </summary>
        private void ResetMinMaxOfCO2ChartAreas()
        {
            // The starting CO2 range is 0 to 10, widened later by UpdateCO2Chart.
            this.ChartEMCO2.ChartAreas[0].AxisY.Minimum = 0d;
            this.ChartEMCO2.ChartAreas[0].AxisY.Maximum = 10d;
        }

        /// <summary>
        /// UpdateTempChartAsync メソッド
        /// </summary>
        /// <param name="time">time</param>
        /// <param name="v">v</param>
        public void UpdateTempChartAsync(DateTime time, float v)
        {
            // The lambda ignores its own parameters and uses the captured time and v. BeginInvoke
            // queues UpdateChart on the application dispatcher, so the caller returns at once,
            // even from a non-UI thread, and the chart is touched only on the UI thread.
            Action<DateTime, float> showChart = (a1, a2) => UpdateChart(time, v);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(showChart, time, v);
        }

        /// <summary>
        /// UpdateCO2ChartAsync メソッド
        /// </summary>
        /// <param name="time">time</param>
        /// <param name="v">v</param>
        public void UpdateCO2ChartAsync(DateTime time, float v)
        {
            // Same as UpdateTempChartAsync, but it queues UpdateCO2Chart.
            Action<DateTime, float> showChart = (a1, a2) => UpdateCO2Chart(time, v);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(showChart, time, v);
        }

        /// <summary>
        /// UpdateChart メソッド
        /// </summary>
        /// <param name="time">time</param>
        /// <param name="v">v</param>
        private void UpdateChart(DateTime time, float v)
        {
            // Any exception is swallowed, and the point may then be lost without notice, for
            // example when Series[0] does not exist because InitChart has not run yet.
            try
            {
                //温度更新
                this.ChartEMTemperature.Series[0].Points.AddXY(time, v);

                // The Y bounds are kept at least 10% beyond the newest value. For example, with v
                // = 48 and a maximum of 50, the value 48 + 4.8 = 52.8 is compared with 50 and
                // kept, then 0.5 is added to give 53.3, and the int cast truncates it to 53.
                double rate = 0.1;
                this.ChartEMTemperature.ChartAreas[0].AxisY.Minimum = (int)(Math.Min(this.ChartEMTemperature.ChartAreas[0].AxisY.Minimum, v - (v * rate)) - 0.5);
                this.ChartEMTemperature.ChartAreas[0].AxisY.Maximum = (int)(Math.Max(this.ChartEMTemperature.ChartAreas[0].AxisY.Maximum, v + (v * rate)) + 0.5);
                // The X range runs from the first point to the last one, so the whole history
                // stays in view. This relies on points being added in time order.
                this.ChartEMTemperature.ChartAreas[0].AxisX.Minimum = this.ChartEMTemperature.Series[0].Points[0].XValue;
                this.ChartEMTemperature.ChartAreas[0].AxisX.Maximum = this.ChartEMTemperature.Series[0].Points.Last().XValue;
            }

            catch (Exception)
            {
                //Do Nothing
            }
        }

        /// <summary>
        /// UpdateCO2Chart メソッド
        /// </summary>
        /// <param name="time">time</param>
        /// <param name="v">v</param>
        private void UpdateCO2Chart(DateTime time, float v)
        {
            // Any failure here is ignored, just as in UpdateChart.
            try
            {
                //CO2更新
                this.ChartEMCO2.Series[0].Points.AddXY(time, v);

                double rate = 0.1;
                // Rounding is to two decimals, not to whole numbers, because of the small 0 to 10
                // range. For example, with v = 9.5 the upper value is 10.45, which beats 10 and
                // becomes the new maximum. With v = 1 the lower value is 0.9, so the minimum stays
                // at 0.
                this.ChartEMCO2.ChartAreas[0].AxisY.Minimum = Math.Round(Math.Min(this.ChartEMCO2.ChartAreas[0].AxisY.Minimum, v - (v * rate)), 2, MidpointRounding.AwayFromZero);
                this.ChartEMCO2.ChartAreas[0].AxisY.Maximum = Math.Round(Math.Max(this.ChartEMCO2.ChartAreas[0].AxisY.Maximum, v + (v * rate)), 2, MidpointRounding.AwayFromZero);
                // As in UpdateChart, the X axis spans from the first CO2 point to the last.
                this.ChartEMCO2.ChartAreas[0].AxisX.Minimum = this.ChartEMCO2.Series[0].Points[0].XValue;
                this.ChartEMCO2.ChartAreas[0].AxisX.Maximum = this.ChartEMCO2.Series[0].Points.Last().XValue;
            }

            catch (Exception)
            {
                //Do Nothing
            }
        }

        /// <summary>
        /// Chart_GetToolTipText メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Chart_GetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {
            // The tooltip text depends on the chart element under the mouse. Gridlines, and any
            // element type not listed, leave the text unchanged.
            switch (e.HitTestResult.ChartElementType)
            {
                case ChartElementType.Axis:
                    e.Text = e.HitTestResult.Axis.Name;
                    break;

                case ChartElementType.DataPoint:
                    // PointIndex is used directly as an index into getTempData, so that list must
                    // line up one-to-one with the series points. A shorter list throws here, and
                    // no handler in this method catches it. X is turned back from its OLE
                    // Automation date and shown to the second. The temperature text reads
                    // Isconvergent1.
                    e.Text = "Index" + e.HitTestResult.PointIndex + System.Environment.NewLine + e.HitTestResult.Series.Name + System.Environment.NewLine + "X= " + DateTime.FromOADate((e.HitTestResult.Object as DataPoint).XValue).ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + System.Environment.NewLine + "Y= " + (e.HitTestResult.Object as DataPoint).YValues[0].ToString() + System.Environment.NewLine + "3σ= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getTempData[e.HitTestResult.PointIndex].ThreeSigma + System.Environment.NewLine + "|3σ1 - 3σ2|= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getTempData[e.HitTestResult.PointIndex].ThreeSigmaDif + System.Environment.NewLine + "IsConvergence= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getTempData[e.HitTestResult.PointIndex].Isconvergent1;
                    break;

                case ChartElementType.LegendArea:
                    e.Text = "Legend Area";
                    break;

                case ChartElementType.LegendItem:
                    e.Text = "Legend Item";
                    break;

                case ChartElementType.PlottingArea:
                    e.Text = "Plotting Area";
                    break;

                case ChartElementType.StripLines:
                    e.Text = "Strip Lines";
                    break;

                case ChartElementType.TickMarks:
                    e.Text = "Tick Marks";
                    break;

                case ChartElementType.Title:
                    e.Text = "Title";
                    break;

                case ChartElementType.Gridlines:
                    break;
            }
        }

        /// <summary>
        /// CO2Chart_GetToolTipText メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CO2Chart_GetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {
            // Same element switch as Chart_GetToolTipText, used for the CO2 chart.
            switch (e.HitTestResult.ChartElementType)
            {
                case ChartElementType.Axis:
                    e.Text = e.HitTestResult.Axis.Name;
                    break;

                case ChartElementType.DataPoint:
                    // The statistics come from getCO2Data by point index, so that list must line
                    // up with the CO2 series points.
                    e.Text = "Index" + e.HitTestResult.PointIndex + System.Environment.NewLine + e.HitTestResult.Series.Name + System.Environment.NewLine + "X= " + DateTime.FromOADate((e.HitTestResult.Object as DataPoint).XValue).ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + System.Environment.NewLine + "Y= " + (e.HitTestResult.Object as DataPoint).YValues[0].ToString() + System.Environment.NewLine + "3σ= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getCO2Data[e.HitTestResult.PointIndex].ThreeSigma + System.Environment.NewLine + "|3σ1 - 3σ2|= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getCO2Data[e.HitTestResult.PointIndex].ThreeSigmaDif + System.Environment.NewLine + "IsConvergence= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getCO2Data[e.HitTestResult.PointIndex].Isconvergent;
                    break;

                case ChartElementType.LegendArea:
                    e.Text = "Legend Area";
                    break;

                case ChartElementType.LegendItem:
                    e.Text = "Legend Item";
                    break;

                case ChartElementType.PlottingArea:
                    e.Text = "Plotting Area";
                    break;

                case ChartElementType.StripLines:
                    e.Text = "Strip Lines";
                    break;

                case ChartElementType.TickMarks:
                    e.Text = "Tick Marks";
                    break;

                case ChartElementType.Title:
                    e.Text = "Title";
                    break;

                case ChartElementType.Gridlines:
                    break;
            }
        }

        /// <summary>
        /// O2Chart_GetToolTipText メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void O2Chart_GetToolTipText(object sender, System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {
            // Same element switch again, with the per-point statistics taken from the O2 data.
            switch (e.HitTestResult.ChartElementType)
            {
                case ChartElementType.Axis:
                    e.Text = e.HitTestResult.Axis.Name;
                    break;

                case ChartElementType.DataPoint:
                    // The index into getO2Data comes from the hovered point, so the O2 list must
                    // have an entry for each plotted point.
                    e.Text = "Index" + e.HitTestResult.PointIndex + System.Environment.NewLine + e.HitTestResult.Series.Name + System.Environment.NewLine + "X= " + DateTime.FromOADate((e.HitTestResult.Object as DataPoint).XValue).ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + System.Environment.NewLine + "Y= " + (e.HitTestResult.Object as DataPoint).YValues[0].ToString() + System.Environment.NewLine + "3σ= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getO2Data[e.HitTestResult.PointIndex].ThreeSigma + System.Environment.NewLine + "|3σ1 - 3σ2|= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getO2Data[e.HitTestResult.PointIndex].ThreeSigmaDif + System.Environment.NewLine + "IsConvergence= " + EnvironmentInspectionViewModel.EnvironmentInspectionModel.getO2Data[e.HitTestResult.PointIndex].Isconvergent;
                    break;

                case ChartElementType.LegendArea:
                    e.Text = "Legend Area";
                    break;

                case ChartElementType.LegendItem:
                    e.Text = "Legend Item";
                    break;

                case ChartElementType.PlottingArea:
                    e.Text = "Plotting Area";
                    break;

                case ChartElementType.StripLines:
                    e.Text = "Strip Lines";
                    break;

                case ChartElementType.TickMarks:
                    e.Text = "Tick Marks";
                    break;

                case ChartElementType.Title:
                    e.Text = "Title";
                    break;

                case ChartElementType.Gridlines:
                    break;
            }
        }

        /// <summary>
        /// Chart_MouseDown メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Chart_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the right button acts here. ZoomReset(0) removes every saved zoom level on both
            // axes and returns to the full view set by the update methods.
            if (e.Button == MouseButtons.Right)
            {
                // The handler must be attached to a Chart, because a null from this as-cast throws
                // on the next line.
                var chart = sender as Chart;
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chart.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
        }

        /// <summary>
        /// CO2Chart_MouseDown メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CO2Chart_MouseDown(object sender, MouseEventArgs e)
        {
            // This works the same as Chart_MouseDown, for the CO2 chart.
            if (e.Button == MouseButtons.Right)
            {
                var chart = sender as Chart;
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chart.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
        }

        /// <summary>
        /// O2Chart_MouseDown メソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void O2Chart_MouseDown(object sender, MouseEventArgs e)
        {
            // This works the same as Chart_MouseDown, for whichever chart raises it.
            if (e.Button == MouseButtons.Right)
            {
                var chart = sender as Chart;
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chart.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
        }
    }
}
