/*
 * Code-behind for a navigator control that only loads its XAML and exposes its DataContext as an
 * AssembleNavigatorViewModel.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for AssembleNavigator.xaml
    /// </summary>
    public partial class AssembleNavigator : UserControl
    {
        public AssembleNavigator()
        {
            InitializeComponent();
        }

        public AssembleNavigatorViewModel ViewModel
        {
            get
            {
                // Null when DataContext is unset or of another type.
                return this.DataContext as AssembleNavigatorViewModel;
            }
        }
    }
}
