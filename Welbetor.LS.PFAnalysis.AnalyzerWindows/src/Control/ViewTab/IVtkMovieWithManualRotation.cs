/*
 * Declares a movie recorder that the user rotates, with calls to start on a control, stop, and
 * reset.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public interface IVtkMovieWithManualRotation
    {
        void Reset();
        void StartMovie(RenderWindowControl rwControl, VtkMovieCreationOptions option);
        void StopMovie();
    }
}
