/*
 * Window code-behind that loads its XAML and detaches its Closed handler from within that handler
 * once the window has closed.
 */
using System;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Interaction logic for CellChartWindow.xaml
    /// </summary>
    public partial class CellChartWindow : Window
    {
        public CellChartWindow()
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
