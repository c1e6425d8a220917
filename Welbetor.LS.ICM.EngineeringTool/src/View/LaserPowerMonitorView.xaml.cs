/*
 * Hosts a Windows Forms chart that plots laser power calibration results as two line series
 * against a percentage X axis. When the DataContext is set, the view hands its chart methods to
 * the view model as delegates, so the view model drives drawing through InitChart and UpdateChart.
 * InitChart must run before UpdateChart, because UpdateChart writes into Series[0] and Series[1],
 * which only InitChart creates. Each UpdateChart call is queued on the application dispatcher and
 * widens the Y axis to fit the new points. Right-clicking the chart undoes zooming, and tooltips
 * describe the element under the mouse.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Model.Models;
using ToolTipEventArgs = System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// Interaction logic for LaserPowerMonitorView.xaml
    /// </summary>
    public partial class LaserPowerMonitorView : UserControl
    {
        public LaserPowerMonitorView()
        {
            this.InitializeComponent();
            // Zoom and cursor selection are enabled on both axes of the single chart area, so
            // users can drag out a region to zoom into.
            this.ChartCalibration.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            this.ChartCalibration.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            this.ChartCalibration.ChartAreas[0].CursorX.IsUserEnabled = true;
            this.ChartCalibration.ChartAreas[0].CursorY.IsUserEnabled = true;
            this.ChartCalibration.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            this.ChartCalibration.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            ResetMinMaxOfChartAreas();
            this.ChartCalibration.ChartAreas[0].AxisY.LabelStyle.Format = "F2";

        }

        private void ResetMinMaxOfChartAreas()
        {
            // X stays fixed at 0 to 100, matching the "%" shown in point tooltips. Y starts at
            // 0..0 so that UpdateChart's min/max logic grows the range from zero outward as points
            // arrive.
            this.ChartCalibration.ChartAreas[0].AxisX.Minimum = 0;
            this.ChartCalibration.ChartAreas[0].AxisX.Maximum = 100;
            this.ChartCalibration.ChartAreas[0].AxisY.Minimum = 0;
            this.ChartCalibration.ChartAreas[0].AxisY.Maximum = 0;
        }


        public LaserPowerMonitorViewModel LaserPowerMonitorViewModel
        {
            get
            {
                return this.DataContext as LaserPowerMonitorViewModel;
            }
        }

        /// <summary>
        /// Runs on every DataContext change, so a newly assigned view model is wired to this chart
        /// as well.
        /// </summary>
        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            LaserPowerMonitorViewModel.UpdateChart = new System.Action<float, float, float>(UpdateChart);
            LaserPowerMonitorViewModel.MassUpdate = new System.Action<List<ResultOfMeasuringLaserPower>>(UpdateChartFromCSV);
            LaserPowerMonitorViewModel.InitChart = new System.Action(InitChart);
        }

        private void Chart_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            switch (e.HitTestResult.ChartElementType)
            {
                case ChartElementType.Axis:
                    // Element types without a case here leave the tooltip text as the chart
                    // supplied it.
                    e.Text = e.HitTestResult.Axis.Name;
                    break;

                case ChartElementType.DataPoint:
                    // A point shows its index, its series name, X as a percentage and Y to two
                    // decimals in mW, for example "X= 40%" and "Y= 12.35mW".
                    e.Text = "Index" + e.HitTestResult.PointIndex + System.Environment.NewLine + e.HitTestResult.Series.Name + System.Environment.NewLine + "X= " + (e.HitTestResult.Object as DataPoint).XValue + "%" + System.Environment.NewLine + "Y= " + (e.HitTestResult.Object as DataPoint).YValues[0].ToString("F2") + "mW";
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
            }
        }

        private void Chart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                var senderChart = sender as Chart;
                // ZoomReset(0) undoes every stored zoom step and returns both axes to their full
                // range.
                senderChart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                senderChart.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
        }

        public void InitChart()
        {
            // Series order matters: UpdateChart writes the ideal value to index 0 and the measured
            // output to index 1.
            this.ChartCalibration.Series.Clear();
            this.ChartCalibration.Series.Add(new Series() { Name = "Ideal Straight Line", XValueType = ChartValueType.Auto, ChartType = SeriesChartType.Line, MarkerSize = 5, MarkerStyle = MarkerStyle.Triangle });
            this.ChartCalibration.Series.Add(new Series() { Name = "Linear Output Value", XValueType = ChartValueType.Auto, ChartType = SeriesChartType.Line, MarkerSize = 5, MarkerStyle = MarkerStyle.Triangle });
            ResetMinMaxOfChartAreas();
        }

        public void UpdateChartFromCSV(List<ResultOfMeasuringLaserPower> data)
        {

        }

        /// <summary>
        /// Called through the view model's UpdateChart delegate. It queues its work with
        /// BeginInvoke, so callers on other threads can use it and return before the point is
        /// drawn.
        /// </summary>
        public void UpdateChart(float x, float y1, float y2)
        {
            System.Action<float, float, float> a = new System.Action<float, float, float>((x1, y_1, y_2) =>
            {
                this.ChartCalibration.Series[0].Points.AddXY(x, y1);
                this.ChartCalibration.Series[1].Points.AddXY(x, y2);

                // Each bound moves out by 10% of its own value. For y1=10 and y2=12, Minimum stays
                // min(0, 11)=0 and Maximum becomes max(0, 13.2)=13.2. For a negative value of -5
                // the minimum becomes -5.5, so the padding also points away from zero.
                float miny = System.Math.Min(y1, y2);
                float maxy = System.Math.Max(y1, y2);
                double f = 0.1;
                this.ChartCalibration.ChartAreas[0].AxisY.Minimum = System.Math.Min(this.ChartCalibration.ChartAreas[0].AxisY.Minimum, miny + miny * f);
                this.ChartCalibration.ChartAreas[0].AxisY.Maximum = System.Math.Max(this.ChartCalibration.ChartAreas[0].AxisY.Maximum, maxy + maxy * f);
            });

            Application.Current.Dispatcher.BeginInvoke(a, x, y1, y2);
        }


    }
}
