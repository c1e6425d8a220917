/*
 * Settings window code-behind that exposes its DataContext as a ChartSettingViewModelBase through
 * VM. When the setting control's DataContext changes and the view model hides the data tab, the
 * window moves the tab control to its second tab.
 */
using PFProvider;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// CellChartViewSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CellChartViewSettingWindow : Window
    {
        public CellChartViewSettingWindow()
        {
            InitializeComponent();
            this.Closed += new System.EventHandler(this.Window_Closed);
        }

        public ChartSettingViewModelBase VM
        {
            get { return DataContext as ChartSettingViewModelBase; }
            set { DataContext = value; }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // ここでイベントを解除
            this.Closed -= new System.EventHandler(this.Window_Closed);
        }

        private void CellChartSettingControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!VM.IsDataTabVisible)
            {
                // Index 1 is the second tab; when the data tab is visible, the current selection
                // is left unchanged.
                tabControl1.SelectedIndex = 1;
            }
        }
    }
}
