/*
 * Code-behind for a window that keeps its view model as its DataContext and, once closed, detaches
 * the Closed handler it attached in its constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AboutWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutWindow: Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.Closed += new EventHandler(Window_Closed);
        }

        public AboutViewModel ViewModel
        {
            get
            {
                // Returns null when DataContext is unset or holds another type, because the as
                // cast does not throw.
                return this.DataContext as AboutViewModel;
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
