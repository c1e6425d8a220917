/*
 * Code-behind for a modal channel-selection window whose view model is its DataContext; OK closes
 * with a true result, Cancel closes without setting one.
 */
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Utility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for SelectTrainChannelWindow.xaml
    /// </summary>
    public partial class SelectTrainChannelWindow : Window
    { 
        public SelectTrainChannelWindow()
        {
            InitializeComponent();
            this.Closed += Window_Closed;
        }

        public SelectTrainChanelWindowViewModel ViewModel
        {
            get
            {
                return this.DataContext as SelectTrainChanelWindowViewModel;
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

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so that ShowDialog returns true to the caller.
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so ShowDialog returns false.
            this.Close();
        }

    }
}
