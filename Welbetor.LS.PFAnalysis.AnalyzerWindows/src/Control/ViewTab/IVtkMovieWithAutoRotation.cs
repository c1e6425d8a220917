/*
 * Declares a movie recorder that rotates the view around a settable RotationAxis string, with
 * start, stop, reset and tutorial-reset stop calls.
 */
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public interface IVtkMovieWithAutoRotation
    {
        string RotationAxis { get; set; }
        void Reset();
        void StartRotation(RenderWindowControl rwControl, VtkMovieCreationOptions option);               
        void StopRotation();
        void StopMovieOnTutorialReset();
    }
}
