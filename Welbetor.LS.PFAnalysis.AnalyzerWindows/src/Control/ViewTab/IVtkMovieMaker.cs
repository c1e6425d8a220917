/*
 * Declares the contract for a movie recorder on a VTK render window control: start it with
 * creation options, call Take for each frame, stop with or without saving the file, and reset
 * renderer or camera state.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public interface IVtkMovieMaker
    {
        void StartMovie(RenderWindowControl rwControl, VtkMovieCreationOptions option);
        void StopMovie();
        void ResetRenderer();
        void Take();   
        void AutoPlayResetRenderer(RenderWindowControl rwControl);
        void AutoPlayFillCameraProperties(RenderWindowControl rwControl);

        void StopMovieWithOutSavingFile();
    }
}
