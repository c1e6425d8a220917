/*
 * Code-behind for a user control that only loads its XAML layout in the constructor and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for SelectTrainChannelControl.xaml
    /// </summary>
    public partial class SelectTrainChannelControl : UserControl
    {
        public SelectTrainChannelControl()
        {
            InitializeComponent();
        }
    }
}
