/*
 * Shows training progress in a chart and lets the user stop training only through Cancel, since
 * the close box is disabled once the window has rendered. Setting the DataContext hands the view
 * model the chart's UpdateChart delegate, and closing marks the window closed, disposes the chart
 * and unsubscribes the handler.
 */
using System.Collections.Generic;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DeepImageThresholdTrainMonitorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DeepImageThresholdTrainMonitorWindow : Window
    {
        private bool isClosed = false;
        /// <summary>
        /// Set only by the Closed handler.
        /// </summary>
        public bool IsClosed { get { return this.isClosed; } }

        public DeepImageThresholdTrainMonitorViewModel ViewModel
        {
            get { return this.DataContext as DeepImageThresholdTrainMonitorViewModel; }
        }

        public DeepImageThresholdTrainMonitorWindow()
        {
            InitializeComponent();
            Closed += this.DeepImageThresholdTrainMonitorWindow_Closed;
        }
        public void Initialize(List<string> seriesNames)
        {
            this.chartControl.Initialize(seriesNames);
        }
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            WPFWindowStyleUtil.SetCloseBoxEnable(this, false);
        }

        /// <summary>
        /// Casts without a null check, so the new DataContext must be a
        /// DeepImageThresholdTrainMonitorViewModel.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as DeepImageThresholdTrainMonitorViewModel).UpdateChart = this.chartControl.UpdateChart;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Stop();

            // Avoids calling Close on a window that has already closed.
            if (!this.isClosed)
            {
                this.Close();
            }
        }

        private void DeepImageThresholdTrainMonitorWindow_Closed(object sender, System.EventArgs e)
        {
            this.isClosed = true;
            this.chartControl.Dispose();
            this.Closed -= this.DeepImageThresholdTrainMonitorWindow_Closed;
        }

    }
}
