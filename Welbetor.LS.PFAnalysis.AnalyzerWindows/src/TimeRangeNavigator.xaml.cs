/*
 * Code-behind for a navigator control that loads its XAML and exposes its DataContext as a
 * TimeRangeNavigatorViewModel, or null when the context is unset or of another type.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for TimeRangeNavigator.xaml
    /// </summary>
    public partial class TimeRangeNavigator : UserControl
    {
        public TimeRangeNavigator()
        {
            InitializeComponent();
        }

        public TimeRangeNavigatorViewModel ViewModel
        {
            get
            {
                return this.DataContext as TimeRangeNavigatorViewModel;
            }
        }
    }
}
