/*
 * Subclasses XamDataChart and overrides its left-button press handler, which only passes the event
 * to the base chart.
 */
using Infragistics.Controls.Charts;
using Infragistics.Controls.Editors;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class SakashitaChart : XamDataChart
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Calling the base leaves the chart's default handling of the press unchanged.
            base.OnMouseLeftButtonDown(e);
        }
    }
}
