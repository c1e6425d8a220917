/*
 * Code-behind for a navigator control; ViewModel reads the DataContext and returns null when
 * nothing, or something of another type, is bound.
 */
using System.Windows;
using System.Windows.Controls;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class AnalysisDimensionNavigator : UserControl
    {
        public AnalysisDimensionNavigator()
        {
            InitializeComponent();
        }

        public AnalysisDimensionNavigatorViewModel ViewModel
        {
            get { return DataContext as AnalysisDimensionNavigatorViewModel; }
        }
    }
}
