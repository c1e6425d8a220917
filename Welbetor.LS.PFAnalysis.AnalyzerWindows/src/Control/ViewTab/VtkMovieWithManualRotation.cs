/*
 * Records a movie of a VTK render window while the user moves the view. StartMovie passes the
 * control and options to the injected IVtkMovieMaker and then subscribes to the interactor's
 * interaction and mouse-wheel events. Each of those events calls Take. StopMovie unsubscribes,
 * renders once and stops the maker, and Reset also resets the renderer and clears the control.
 */
using System.Linq;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public class VtkMovieWithManualRotation : IVtkMovieWithManualRotation
    {
        private readonly IVtkMovieMaker _vtkMovieMaker;        
        private RenderWindowControl _targetControl;

        public VtkMovieWithManualRotation(IVtkMovieMaker vtkMovieMaker)
        {
            _vtkMovieMaker = vtkMovieMaker;
        }

        public void StartMovie(RenderWindowControl rwControl, VtkMovieCreationOptions option)
        {
            // The control is stored first because ListenToUserInteractionEvent and StopMovie both
            // reach the interactor through it.
            _targetControl = rwControl;
            _vtkMovieMaker.StartMovie(rwControl, option);
            ListenToUserInteractionEvent();
        }

        public void StopMovie()
        {
            // StartMovie must have run first, because the interactor is read through the stored
            // control.
            var interactor = _targetControl.RenderWindow.GetInteractor();
            interactor.InteractionEvt -= OnUserInteractingWithVolume;
            interactor.MouseWheelBackwardEvt -= OnZoomIn;
            interactor.MouseWheelForwardEvt -= OnZoomOut;
            ForceReRender();
            _vtkMovieMaker.StopMovie();
        }

        public void Reset()
        {
            // StopMovie runs before Cleanup so the handlers are detached while the control is
            // still set.
            StopMovie();
            _vtkMovieMaker.ResetRenderer();
            Cleanup();
        }

        private void ListenToUserInteractionEvent()
        {
            var interactor = _targetControl.RenderWindow.GetInteractor();
            interactor.InteractionEvt += OnUserInteractingWithVolume;
            interactor.MouseWheelBackwardEvt += OnZoomIn;
            interactor.MouseWheelForwardEvt += OnZoomOut;
        }

        private void OnZoomOut(vtkObject sender, vtkObjectEventArgs e)
        {
             _vtkMovieMaker.Take();
        }

        private void OnZoomIn(vtkObject sender, vtkObjectEventArgs e)
        {
            _vtkMovieMaker.Take();
        }

        private void OnUserInteractingWithVolume(vtkObject sender, vtkObjectEventArgs e)
        {
            _vtkMovieMaker.Take();
        }

        private void ForceReRender()
        {
            if (_targetControl != null)
            {
                _targetControl.RenderWindow.Render();
            }
        }

        private void Cleanup()
        {
            _targetControl = null;
        }

        /// <summary>
        /// Captures one frame on demand, apart from the interaction and mouse-wheel events.
        /// </summary>
        public void AddFrame()
        {
            _vtkMovieMaker.Take();
        }        
    }
}
