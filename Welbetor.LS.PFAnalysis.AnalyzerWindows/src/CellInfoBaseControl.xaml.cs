/*
 * Code-behind for a panel that hosts object, tracking and image child controls around one view
 * model taken from DataContext. A combo box selection rebuilds the columns of both list controls,
 * three toggle buttons show or hide their grid rows, and each child's selection or removal event
 * is forwarded to the matching view model method. Each handler dereferences the view model without
 * a check, so the DataContext must be a CellInfoBaseViewModel when events fire.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellInfoBaseControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellInfoBaseControl : UserControl
    {
        /// <summary>
        /// Null whenever DataContext is not a CellInfoBaseViewModel.
        /// </summary>
        public CellInfoBaseViewModel ViewModel
        {
            get { return this.DataContext as CellInfoBaseViewModel; }
        }

        public CellInfoBaseControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the property and discards the result, so no state changes here.
            _ = ViewModel;
        }

        private void ComboBox_Selected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stays null when nothing is selected or the item is not a TableInfo; the list
            // controls then get a GridView with no columns.
            TableInfo tableInfo = null;
            if((sender as ComboBox).SelectedItem != null)
            {
                tableInfo = (sender as ComboBox).SelectedItem as TableInfo;
            }

            // Both list controls get the same table so their columns match.
            CellInfoObjectControl1.ColumnInitialize(tableInfo);
            CellInfoTrackingObjectControl1.ColumnInitialize(tableInfo);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // A checked row takes a star share of the free height and an unchecked one collapses
            // to zero, so with two rows checked each gets half.
            RowDifinitionList.Height = toggleButtonList.IsChecked.Value ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            RowDifinitionChart.Height = toggleButtonChart.IsChecked.Value ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            RowDifinitionCellImage.Height = toggleButtonCellImage.IsChecked.Value ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
        }

        private void saveButtonCSV_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OutputFeatureCSV();
        }

        private void CellInfoObjectControl_SelectedChanged(List<IFeatureData> obj)
        {
            ViewModel.SelectObjects(obj);
        }

        private void CellInfoObjectControl_RemovedChanged(List<IFeatureData> obj)
        {
            ViewModel.RemoveObjects(obj);
        }

        private void CellInfoTrakcingControl_SelectedChanged(List<IFeatureData> obj)
        {
            ViewModel.SelectTrackingObjects(obj);
        }

        private void CellInfoTrackingObjectControl_RemovedChanged(List<IFeatureData> obj)
        {
            ViewModel.RemoveTrackingObjects(obj);
        }

        private void CellInfoImgObjectControl_SelectedChanged(List<IFeatureData> obj)
        {
            ViewModel.SelectImgObjects(obj);
        }

        /// <summary>
        /// Image-tracking selections go to the same view model method as image-object selections.
        /// </summary>
        private void CellInfoImgTrackingControl_SelectedChanged(List<IFeatureData> obj)
        {
            ViewModel.SelectImgObjects(obj);
        }
    }
}
