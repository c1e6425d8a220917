/*
 * Records a movie from a VTK render window control. Starting stores the output folder and control,
 * snapshots the active camera, creates a fresh movie writer from the options and captures the
 * first frame. Each later Take grabs the window in memory and appends it to the writer, and
 * stopping closes the writer. Resetting returns the camera to a default front view, re-renders and
 * drops both the writer and the control. The auto-play variants take the control as an argument
 * rather than depending on a started movie.
 */
using System;
using System.Runtime.InteropServices;
using Kitware.VTK;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{    public class VtkMovieMaker : IVtkMovieMaker
    {
        /// <summary>
        /// Set by StartMovie or the auto-play methods and cleared by Cleanup; Take and the camera
        /// methods do nothing while it is null.
        /// </summary>
        private RenderWindowControl _targetControl;

        private string _moviePath = string.Empty;

        /// <summary>
        /// Camera state read at start by FillCameraProperties and AutoPlayFillCameraProperties.
        /// </summary>
        private double[] _initialCameraPostion;

        private double[] _initialCameraViewupVector;

        private double[] _initialFocalPoint;

        private IMovieWriter _mfMovieWriter;
        
        public void Take()
        {
            if (_targetControl != null)
            {
                var frame = MovieHelper.GetMovieFrame(_targetControl.RenderWindow, _moviePath);
                try
                {
                    _mfMovieWriter.AddMovieFrame(frame);
                }
                catch (COMException)
                {
                    //Ignore this exception, just keep capturing.
                }
            }
        }

        public void StopMovie()
        {
            // Setting the field to null after Close makes repeated calls no-ops and keeps Cleanup
            // from disposing a writer that is already closed.
            if (_mfMovieWriter != null)
            {
                _mfMovieWriter.Close();
                _mfMovieWriter = null;
            }
        }
        
        public void ResetRenderer()
        {
            // Order matters: the camera is reset and rendered while the control is still set,
            // because Cleanup clears it.
            ResetCameraProperties();
            ForceReRender();
            Cleanup();
        }

        public void StartMovie(RenderWindowControl rwControl, VtkMovieCreationOptions option)
        {
            _moviePath = option.FolderLocation;
            _targetControl = rwControl;
            FillCameraProperties();
            InitializeMovieWriter(option);
            // Captures the first frame at once, so the movie begins with the scene as it was when
            // recording started. The control and writer must already be set at this point.
            Take();
        }

        private void ResetCameraProperties()
        {
            if (_targetControl == null)
                return;

            vtkRenderer renderer = _targetControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkCamera camera = renderer.GetActiveCamera();
            // Set values to make (0, 0, 0) origin appears in center of the render window
            camera.SetPosition(0.0, 0.0, 1.0);
            camera.SetFocalPoint(0.0, 0.0, 0.0);
            camera.SetViewUp(0.0, 1.0, 0.0);
            // ResetCamera keeps this view direction and moves the camera so that all visible props
            // fit in the view.
            renderer.ResetCamera();
            renderer.GetRenderWindow().Render();
        }

        private void Cleanup()
        {
            ((IDisposable)_mfMovieWriter)?.Dispose();
            _mfMovieWriter = null;
            _targetControl = null;
        }
        
        private void InitializeMovieWriter(VtkMovieCreationOptions movieOption)
        {
            ImageExportSetting movieExportSetting = MovieHelper.GetMovieSettingObject(movieOption);

            // Any previous writer is disposed before it is replaced, so repeated starts do not
            // leave two writers open.
            if (_mfMovieWriter == null)
            {
                _mfMovieWriter = MovieWriterMF.CreateMovieWriter(movieExportSetting);
            }
            else
            {
                ((IDisposable)_mfMovieWriter).Dispose();
                _mfMovieWriter = MovieWriterMF.CreateMovieWriter(movieExportSetting);                    
            }
        }

        private void FillCameraProperties()
        {
            if (_targetControl != null)
            {
                vtkCamera camera = _targetControl.RenderWindow.GetRenderers().GetFirstRenderer().GetActiveCamera();
                _initialFocalPoint = camera.GetFocalPoint();
                _initialCameraViewupVector = camera.GetViewUp();
                _initialCameraPostion = camera.GetPosition();
            }   
        }

        private void ForceReRender()
        {
            if (_targetControl != null)
            {
                _targetControl.RenderWindow.Render();
            }
        }

        /// <summary>
        /// Sets up the same default view as ResetCameraProperties, but first takes the given
        /// control; a null control clears _targetControl and nothing else happens.
        /// </summary>
        private void AutoPlayResetCameraProperties(RenderWindowControl rWC)
        {
            _targetControl = rWC;

            if (_targetControl == null)
                return;

            vtkRenderer renderer = _targetControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkCamera camera = renderer.GetActiveCamera();
            // Set values to make (0, 0, 0) origin appears in center of the render window
            camera.SetPosition(0.0, 0.0, 1.0);
            camera.SetFocalPoint(0.0, 0.0, 0.0);
            camera.SetViewUp(0.0, 1.0, 0.0);
            renderer.ResetCamera();
            renderer.GetRenderWindow().Render();
        }

        public void AutoPlayResetRenderer(RenderWindowControl rwControl)
        {
            AutoPlayResetCameraProperties(rwControl);
            ForceReRender();
            Cleanup();
        }

        public void AutoPlayFillCameraProperties(RenderWindowControl rwControl)
        {
            _targetControl = rwControl;
            if (_targetControl != null)
            {
                vtkCamera camera = _targetControl.RenderWindow.GetRenderers().GetFirstRenderer().GetActiveCamera();
                _initialFocalPoint = camera.GetFocalPoint();
                _initialCameraViewupVector = camera.GetViewUp();
                _initialCameraPostion = camera.GetPosition();
            }   
        }

        public void StopMovieWithOutSavingFile()
        {
            if (_mfMovieWriter != null)
            {
                // Errors from Close are swallowed and the finally block drops the writer reference
                // either way, so the caller can carry on.
                try
                {
                    _mfMovieWriter.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _mfMovieWriter = null;
                } 
            }
        }
    }
}
