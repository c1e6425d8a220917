/*
 * Bundles a widget-hit flag, a vtkTextWidget and an int IsActorHit value so they can be returned
 * together.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    internal class FindResult
    {
        internal bool IsWidgetHit { get; set; }
        internal vtkTextWidget Widget { get; set; }
        internal int IsActorHit { get; set; }
    }
}
