/*
 * Hosts a Windows Forms chart inside a WPF control to plot training loss per iteration, with one
 * line series per name. Initialize must run once before UpdateChart, which appends points by
 * series name on the UI thread, and Dispose detaches the tooltip handler that Initialize attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using WF = System.Windows.Forms.DataVisualization.Charting;
    using SDT = System.Drawing;
    /// <summary>
    /// DeepImageThresholdTrainChartControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DeepImageThresholdTrainChartControl : UserControl, IDisposable
    {
        /// <summary>
        /// Series keyed by name, filled by Initialize and looked up by UpdateChart; an unknown key
        /// in UpdateChart throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, WF.Series> seriesDic = new Dictionary<string, WF.Series>();
        public DeepImageThresholdTrainChartControl()
        {
            InitializeComponent();
        }

        public void Initialize(List<string> seriesNames)
        {
            // Assumes the hosted child is a Chart with at least one chart area, since
            // ChartAreas[0] is used throughout.
            WF.Chart windowsChart1 = (WF.Chart)this.windowsFormsHost1.Child;
            foreach (var key in seriesNames)
            {
                var series = new WF.Series();
                // 線グラフを設定します
                series.ChartType = WF.SeriesChartType.Line;
                // マーカ形状の設定
                series.MarkerStyle = WF.MarkerStyle.Circle;
                series.Name = key;
                // Dictionary.Add throws on a repeated name, so seriesNames must be distinct and
                // Initialize must not run twice with the same names.
                this.seriesDic.Add(key, series);
                windowsChart1.Series.Add(series);
            }
            var legend1 = new WF.Legend();
            //左下にレジェンドを表示するオプション
            legend1.DockedToChartArea = windowsChart1.ChartAreas[0].Name;
            legend1.Docking = WF.Docking.Bottom;
            legend1.Alignment = SDT.StringAlignment.Near;
            // False keeps the legend outside the plot of chart area 0.
            legend1.IsDockedInsideChartArea = false;
            windowsChart1.Legends.Add(legend1);

            //ツールチップの表示
            windowsChart1.GetToolTipText += this.Chart1_GetToolTipText;

            //マウスでズーム可能にする
            ////X軸
            windowsChart1.ChartAreas[0].CursorX.IsUserEnabled = true;
            // Cursor selection together with Zoomable lets a mouse drag along the X axis zoom into
            // that range.
            windowsChart1.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            // ズームを有効にする
            windowsChart1.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            // スクロールバーをグラフエリアの内部に入れる
            windowsChart1.ChartAreas[0].AxisX.ScrollBar.IsPositionedInside = true;
            ////Y軸
            windowsChart1.ChartAreas[0].CursorY.Interval = 0.01;
            // Y selections move in steps of the 0.01 interval set above.
            windowsChart1.ChartAreas[0].CursorY.IsUserEnabled = true;
            windowsChart1.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            // ズームを有効にする
            windowsChart1.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            // スクロールバーをグラフエリアの内部に入れる
            windowsChart1.ChartAreas[0].AxisY.ScrollBar.IsPositionedInside = true;
        }
        private void Chart1_GetToolTipText(object sender, WF.ToolTipEventArgs e)
        {
            // Tooltip text is set only for data points; hovering elsewhere leaves it unchanged.
            if (e.HitTestResult.ChartElementType == WF.ChartElementType.DataPoint)
            {
                int i = e.HitTestResult.PointIndex;

                var output = e.HitTestResult.Series.Points[i];
                string name = e.HitTestResult.Series.Name;
                // A point at X=120, Y=0.0123456 in series "train" gives "train Iteration=120,
                // Loss=0.012346".
                e.Text = string.Format(name + " Iteration={0:F0}, Loss={1:F6}", output.XValue, output.YValues[0]);
            }
        }

        public void UpdateChart(string key, int iter, float loss)
        {
            // Invoke runs synchronously on the application dispatcher, so a background training
            // loop can call this and waits until the point is added.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                seriesDic[key].Points.AddXY(iter, loss);
            });
        }

        public void Dispose()
        {
            WF.Chart windowsChart1 = (WF.Chart)this.windowsFormsHost1.Child;
            windowsChart1.GetToolTipText -= this.Chart1_GetToolTipText;
        }
    }
}
