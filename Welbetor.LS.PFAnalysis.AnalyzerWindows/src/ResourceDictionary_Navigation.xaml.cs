/*
 * Moves the highlighted integer values of a ListBox between the unselected and selected lists of a
 * RangeNavigatorViewModel. Each button finds its ListBox through its Tag and the view model
 * through that ListBox's DataContext. It then calls RangeSettingControl.ExcahngeIndex and
 * refreshes the select mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for ResourceDictionary_Navigation.xaml
    /// </summary>
    public partial class ResourceDictionary_Navigation : ResourceDictionary
    {
        public ResourceDictionary_Navigation()
        {
            InitializeComponent();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the target ListBox, and its items must be int values,
            // because Cast<int> throws InvalidCastException once enumerated over anything else.
            ListBox listBox = (sender as FrameworkElement).Tag as ListBox;
            RangeNavigatorViewModel viewModel = listBox?.DataContext as RangeNavigatorViewModel;

            if (listBox != null && viewModel != null)
            {
                // Source is the unselected list and destination the selected list, with 0 as the
                // last argument.
                RangeSettingControl.ExcahngeIndex(listBox.SelectedItems.Cast<int>(), viewModel.UnselectedValueList, viewModel.SelectedValueList, 0);

                // Update SelectMode.
                viewModel.UpdateSelectMode();
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ListBox listBox = (sender as FrameworkElement).Tag as ListBox;
            RangeNavigatorViewModel viewModel = listBox?.DataContext as RangeNavigatorViewModel;

            if (listBox != null && viewModel != null)
            {
                // This is the same exchange in reverse, passing MinimumSelectedCount rather than 0
                // as the last argument.
                RangeSettingControl.ExcahngeIndex(listBox.SelectedItems.Cast<int>(), viewModel.SelectedValueList, viewModel.UnselectedValueList, viewModel.MinimumSelectedCount);

                // Update SelectMode.
                viewModel.UpdateSelectMode();                
            }
        }
    }
}
