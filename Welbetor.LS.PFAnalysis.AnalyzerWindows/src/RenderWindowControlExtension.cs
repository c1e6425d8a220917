/*
 * Finds the volume shown in a render control. It takes the first renderer of the control's window
 * and returns that renderer's last volume prop. It returns null when the window, the renderer or
 * the volume list is missing or empty.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class RenderWindowControlExtension
    {
        public static vtkVolume GetVolume(this RenderWindowControl rwc)
        {
            if (rwc.RenderWindow == null)
            {
                return null;
            }

            vtkRenderer maskRender = rwc.RenderWindow.GetRenderers().GetFirstRenderer();
            if (maskRender != null)
                return GetVolume(maskRender);

            return null;

        }

        private static vtkVolume GetVolume(this vtkRenderer renderer)
        {
            vtkVolume volume = null;
            var vols = renderer.GetVolumes();
            if (vols != null && vols.GetNumberOfItems() >= 1)
            {
                // The `as` cast gives null when the last prop is not a vtkVolume.
                volume = vols.GetLastProp() as vtkVolume;
            }
            return volume;
        }
    }
}
