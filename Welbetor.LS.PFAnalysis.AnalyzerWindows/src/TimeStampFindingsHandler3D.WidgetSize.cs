using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AdjustWidgetSize, which
    /// OnFontMenuItemClicked calls after a font change.
    /// </summary>
    public partial class TimeStampFindingsHandler3D
    {
        /// <summary>
        /// Fits the widget's border to the text at its current font: the text's bounding box in
        /// pixels (xmin, xmax, ymin, ymax) over the renderer's size gives Position2, the border
        /// size in normalized viewport units. Nothing changes while the text or the renderer has
        /// no size.
        /// </summary>
        private void AdjustWidgetSize(TimeStampTextActor actor, vtkTextWidget widget)
        {
            var bbox = GetTextBBox(actor);
            var size = _renderer.GetSize();
            double width = bbox[1] - bbox[0];
            double height = bbox[3] - bbox[2];
            if (width > 0 && height > 0 && size[0] > 0 && size[1] > 0)
            {
                widget.GetBorderRepresentation().SetPosition2(width / size[0], height / size[1]);
            }
        }
    }
}
