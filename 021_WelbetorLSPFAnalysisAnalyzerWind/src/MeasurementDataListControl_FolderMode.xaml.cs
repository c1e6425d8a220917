using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// List of the measurements found in folder mode; a caller drops the columns it does not show.
    /// </summary>
    public partial class MeasurementDataListControl_FolderMode : UserControl
    {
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
    }
}
