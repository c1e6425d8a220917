using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// List of the measurements found in folder mode; a caller drops the columns it does not show.
    /// </summary>
    public partial class MeasurementDataListControl_FolderMode : UserControl
    {
        /// <summary>
        /// Raised with the measurement of the row that was double-clicked.
        /// </summary>
        public event Action<MeasurementDataListItemViewModel> ItemDoubleClick = item => { };

        public MeasurementDataListControl_FolderMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes a column (openDataColumn, hasExDataColumn, ...) from the list.
        /// </summary>
        public void RemoveColumn(DataGridColumn column)
        {
            this.grid.Columns.Remove(column);
        }

        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ItemDoubleClick(((DataGridRow)sender).Item as MeasurementDataListItemViewModel);
        }
    }
}
