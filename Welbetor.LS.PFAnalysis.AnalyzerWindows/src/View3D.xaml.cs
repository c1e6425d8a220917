/*
 * Hit-tests a display position in a renderer with a prop picker, with depth 0, and reports what
 * lies under it in a FindResult: either which text widget's border box was hit, or whether the
 * prop is a border representation or a text actor.
 */
using Kitware.VTK;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    internal static class PropFinder
    {
        internal static FindResult Find(int[] clickedPosition, vtkRenderer renderer, List<vtkTextWidget> widgets)
        {
            var pointPicker = new vtkPropPicker();

            pointPicker.Pick(clickedPosition[0], clickedPosition[1], 0, renderer);

            var hitProp = pointPicker.GetViewProp();
            // Each widget's border representation is compared to the picked prop. SingleOrDefault
            // throws if two widgets share it and yields null when none matches.
            var hitWidget = widgets.Any(w => w.GetBorderRepresentation() == hitProp);

            return new FindResult
            { IsWidgetHit = hitWidget, Widget = widgets.SingleOrDefault(w => w.GetBorderRepresentation() == hitProp) };
        }

        internal static FindResult FindActor(int[] clickedPosition, vtkRenderer renderer)
        {
            var propPicker = new vtkPropPicker();
            propPicker.Pick(clickedPosition[0], clickedPosition[1], 0, renderer);
            var hitProp = propPicker.GetViewProp();
            int isActorHit = 0;
            if (hitProp != null)
            {
                // IsA returns 1 for the named class or a subclass. isActorHit stays 0 when nothing
                // is picked or neither class matches.
                isActorHit = hitProp.IsA("vtkBorderRepresentation");
                if (isActorHit != 1)
                {
                    isActorHit = hitProp.IsA("vtkOpenGLTextActor");
                }
            }
            return new FindResult
            {
                IsActorHit = isActorHit
            };
        }
    }
}
