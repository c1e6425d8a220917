/*
 * Code-behind for a navigator control that loads its XAML and exposes its DataContext as a
 * ZRangeNavigatorViewModel, or null otherwise.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for ZRangeNavigator.xaml
    /// </summary>
    public partial class ZRangeNavigator : UserControl
    {
        public ZRangeNavigator()
        {
            InitializeComponent();
        }

        public ZRangeNavigatorViewModel ViewModel
        {
            get
            {
                return this.DataContext as ZRangeNavigatorViewModel;
            }
        }
    }
}
