/*
 * Code-behind for a window whose view model is stored in and read back from its DataContext. The
 * constructor subscribes to Closed, and that handler unsubscribes itself, so the window keeps no
 * handler of its own after it has closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFImage;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AddBatchWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddBatchWindow : Window
    {
        public AddBatchWindow()
        {
            InitializeComponent();
            this.Closed += new EventHandler(Window_Closed);
        }

        public AddBatchControlViewModel ViewModel
        {
            get
            {
                // Yields null rather than throwing when DataContext is empty or holds a different
                // view model type.
                return this.DataContext as AddBatchControlViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }



        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Removing the handler inside itself is allowed because Closed is raised only once per
            // window.
            Closed -= Window_Closed;
        }
    }
}
