/*
 * Lists the dock manager panes. ImageViewer is fixed at 0 and each later member counts up by one,
 * so inserting a member shifts every value after it.
 */
using GalaSoft.MvvmLight;

using Infragistics.Windows.DataVisualization.Primitives;
using Infragistics.Controls.Charts;

using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    public enum DockManagerContent
    {
        ImageViewer = 0,
        Map,
        WellTable,
        FeatureTable,
        GateTable,
        ThumbnailChart1,
        ThumbnailChart2,
        ThumbnailChart3,
        GateChart,
        Dose,
        Log,
        Information,
        CellSampler,
        CellSamplerInformation,
    }
}
