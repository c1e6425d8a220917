/*
 * Shows training progress in a WinForms chart hosted in a WindowsFormsHost. The chart has a line
 * series of loss against iteration and a dashed cyan indicator series. Whenever the DataContext
 * changes, the window hands its UpdateChart method to the TrainMonitorViewModel. UpdateChart
 * marshals each (iteration, loss) pair onto the application dispatcher before it touches the
 * series. OK and Cancel set DialogResult, call Stop with true or false, and close the window, with
 * isClosed guarding the Close call. Closing removes the chart tooltip handler and the Closed
 * handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// TrainMonitorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TrainMonitorWindow : Window
    {
        /// <summary>
        /// Set by both buttons before they call Close and by the Closed handler, so IsClosed is
        /// true however the window was closed.
        /// </summary>
        private bool isClosed;
        public TrainMonitorViewModel ViewModel { get { return this.DataContext as TrainMonitorViewModel; } }
        public bool IsClosed { get { return this.isClosed; } }
        /// <summary>
        /// The loss series; the tooltip handler compares series by reference against this field to
        /// pick the text format.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series seriesline = new System.Windows.Forms.DataVisualization.Charting.Series();
        /// <summary>
        /// The indicator series; its points are supplied through ViewModel.AddLine.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Series indicatorline = new System.Windows.Forms.DataVisualization.Charting.Series();
        public TrainMonitorWindow()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because Initialize reads
            // windowsFormsHost1.Child, which exists only once the XAML is loaded.
            Initialize();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.SetCloseBoxEnable(false);
        }

        /// <summary>
        /// The new DataContext must be a TrainMonitorViewModel; if it is null or of another type,
        /// the cast gives null and the assignment below throws.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as TrainMonitorViewModel).UpdateChart = UpdateChart;
        }

        //チャートの初期化
        public void Initialize()
        {
            //サイズ調整
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            //閉じる時にイベントを外す
            this.Closed += TrainMonitorWindow_Closed;

            // The host's child is expected to be a Chart; the cast throws otherwise.
            var chart = (System.Windows.Forms.DataVisualization.Charting.Chart)this.windowsFormsHost1.Child;

            //each Line
            seriesline.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            // Circle markers give each loss point a visible hit target for the tooltip.
            seriesline.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
            chart.Series.Add(seriesline);

            // Allow user selection for Cursor, Axis and Chart elements
            chart.GetToolTipText += this.Chart1_GetToolTipText;

            //X axis
            chart.ChartAreas[0].CursorX.IsUserEnabled = true; //enable cursor move use liner
            chart.ChartAreas[0].CursorX.IsUserSelectionEnabled = true; //enable mouse drag
            chart.ChartAreas[0].AxisX.ScaleView.Zoomable = true; //enable mouse drag
            chart.ChartAreas[0].AxisX.ScrollBar.IsPositionedInside = true; //enable mouse drag

            //Y axis
            chart.ChartAreas[0].CursorY.Interval = 0.01;
            chart.ChartAreas[0].CursorY.IsUserEnabled = true; //enable cursor move use liner
            chart.ChartAreas[0].CursorY.IsUserSelectionEnabled = true; //enable mouse drag
            chart.ChartAreas[0].AxisY.ScaleView.Zoomable = true; //enable mouse drag
            chart.ChartAreas[0].AxisY.ScrollBar.IsPositionedInside = true; //enable mouse drag

            //indicator Linear
            indicatorline.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            indicatorline.BorderWidth = 3;
            indicatorline.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            indicatorline.Color = System.Drawing.Color.Cyan;
            chart.Series.Add(indicatorline);
        }

        private void Chart1_GetToolTipText(object sender,
                System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs e)
        {
            // Tooltips are filled only for data points. For example, a loss point at iteration
            // 1200 with loss 0.0345 shows " Iteration=1200, Loss=0.034500".
            if (e.HitTestResult.ChartElementType ==
                    System.Windows.Forms.DataVisualization.Charting.ChartElementType.DataPoint && e.HitTestResult.Series == seriesline)
            {
                // get data point index
                int i = e.HitTestResult.PointIndex;
                // get data point
                System.Windows.Forms.DataVisualization.Charting.DataPoint dp = e.HitTestResult.Series.Points[i];
                // format tool tip message
                e.Text = string.Format(" Iteration={0:F0}, Loss={1:F6}", dp.XValue, dp.YValues[0]);
            }
            else if (e.HitTestResult.ChartElementType ==
                 System.Windows.Forms.DataVisualization.Charting.ChartElementType.DataPoint && e.HitTestResult.Series == indicatorline)

            {
                // get data point index
                int i = e.HitTestResult.PointIndex;
                // get data point
                System.Windows.Forms.DataVisualization.Charting.DataPoint dp = e.HitTestResult.Series.Points[i];
                // format tool tip message
                e.Text = string.Format($"Indicator Line\n" + $"Loss={dp.YValues[0]:F2}");
            }
        }

        //チャートにデータを追加する
        private void UpdateChart(int iter, float loss)
        {
            // Invoke is synchronous, so the caller, which may be a training thread, waits until
            // the UI thread has updated both series.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The indicator is updated for this iteration before the loss point is appended.
                ViewModel.AddLine(this.indicatorline, iter);
                seriesline.Points.AddXY(iter, loss);
            }));
        }

        //OKボタンの処理
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; the isClosed check below
            // keeps Close from running on a window already closed.
            this.DialogResult = true;
            this.ViewModel.Stop(true);
            if (!this.isClosed)
            {
                this.isClosed = true;
                this.Close();
            }
        }

        //Cancelボタンの処理
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            // Stop receives false for Cancel and true for OK.
            this.ViewModel.Stop(false);
            if (!this.isClosed)
            {
                this.isClosed = true;
                this.Close();
            }
        }

        //閉じた時のイベント
        void TrainMonitorWindow_Closed(object sender, EventArgs e)
        {
            // Marks the window closed even when it is closed by some path other than OK or Cancel.
            this.isClosed = true;
            var chart = (System.Windows.Forms.DataVisualization.Charting.Chart)this.windowsFormsHost1.Child;
            // Removing the tooltip handler stops the chart from holding a reference to this
            // window.
            chart.GetToolTipText -= this.Chart1_GetToolTipText;
            this.Closed -= TrainMonitorWindow_Closed;
        }
    }
}
