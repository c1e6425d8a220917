/*
 * Window code-behind that loads its XAML and detaches its Closed handler from within that handler
 * once the window has closed.
 */
using PFUtility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// EditGateChartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditGateChartWindow : Window
    {
        public EditGateChartWindow()
        {
            InitializeComponent();
            this.Closed += new System.EventHandler(this.Window_Closed);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // ここでイベントを解除
            this.Closed -= new System.EventHandler(this.Window_Closed);
        }
    }
}
