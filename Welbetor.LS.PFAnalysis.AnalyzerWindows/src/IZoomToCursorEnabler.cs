/*
 * Declares zoom-to-cursor control on a vtkRenderer: query the zoom factor, zoom in or out to a
 * factor, reset, and enable or disable it. ZoomValueChanged reports each new value as a double.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public delegate void ZoomValueEventHandler(object sender, double zoomValue);

    public interface IZoomToCursorEnabler
    {
        event ZoomValueEventHandler ZoomValueChanged;

        double QueryZoomFactor();

        void RequestToZoomIn(double finalZoomFactor);      

        void RequestToZoomOut(double toBeZoomFactor);

        void ResetZoomFactor();

        void SetRenderer(vtkRenderer renderer);

        void SetOperationEnableOrDisable(bool isEnable);
    }
}
