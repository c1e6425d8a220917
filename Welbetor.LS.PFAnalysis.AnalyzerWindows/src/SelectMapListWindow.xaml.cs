/*
 * Code-behind for a window showing two list views bound through its view model; outside
 * segmentation mode the constructor drops the final column from both grids, and closing only
 * detaches the Closed handler.
 */
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for SelectMapListWindow.xaml
    /// </summary>
    public partial class SelectMapListWindow : Window
    { 
        public SelectMapListWindow(bool isSegmentation)
        {
            InitializeComponent();
            this.Closed += Window_Closed;
            // Must follow InitializeComponent, since the columns come from the XAML; the removal
            // happens once per instance and is never undone.
            if (isSegmentation == false)
            {
                var lastColumn = (ListView1.View as GridView).Columns.Last();
                (ListView1.View as GridView).Columns.Remove(lastColumn);
                var lastColumn2 = (ListView2.View as GridView).Columns.Last();
                (ListView2.View as GridView).Columns.Remove(lastColumn2);
            }
        }

        public SelectMapListWindowViewModel ViewModel
        {
            get
            {
                return this.DataContext as SelectMapListWindowViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Closed -= Window_Closed;
        }
    }
}
