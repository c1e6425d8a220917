/*
 * User control code-behind that only loads its XAML and exposes the GridView of
 * measurementListView, which is null when that list view's View is not a GridView.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ServerResultJobListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ServerResultJobListControl : UserControl
    {
        public ServerResultJobListControl()
        {
            this.InitializeComponent();
        }

        public GridView MeasurementListGridView
        {
            get { return this.measurementListView.View as GridView; }
        }
    }
}
