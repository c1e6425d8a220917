/*
 * Rotates the volume shown in a VTK render window on a WPF DispatcherTimer, either while recording
 * a movie or as free-running auto-play. In movie mode, StartRotation starts recording through the
 * injected movie maker, and each tick turns the camera by 2 × speed degrees about the volume's
 * center and captures a frame. In auto-play mode the ticks only rotate. The axis is RotationAxis
 * (X, Y or Z) or, when that is empty, a line in the XY plane at the auto-play angle. Running flags
 * decide which tick handlers act, and Cleanup swaps in a new timer, which drops every handler.
 */
using Kitware.VTK;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab
{
    public class VtkMovieWithAutoRotation : IVtkMovieWithAutoRotation
    {
        /// <summary>
        /// Maps movie speed (1 to 3) to the tick interval in milliseconds; any other speed makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<int, int> _speedAndElapseTimeMap = new Dictionary<int, int>()
        {
            { 1, 6 }, { 2, 3 }, { 3, 1 }
        };

        /// <summary>
        /// Maps auto-play speed to the tick interval in milliseconds and adds speed 4 at 0.5 ms;
        /// speed 0 is mapped to 1 before the lookup.
        /// </summary>
        private static Dictionary<int, double> _speedAndElapseTimeMap2 = new Dictionary<int, double>()
        {
            { 1, 6.0 }, { 2, 3.0 }, { 3, 1.0 }, { 4, .5 }
        };

        private bool _isMovieRunning;
        private bool _isAutoPlayRunning;
        private readonly IVtkMovieMaker _vtkMovieMaker;
        private DispatcherTimer _timer;
        private RenderWindowControl _targetControl;
        private vtkVolume _volumeInSegment;
        /// <summary>
        /// Angle in degrees, within the XY plane, of the rotation axis used when RotationAxis is
        /// empty.
        /// </summary>
        private double _autoRotationAngle;
        /// <summary>
        /// Serves both as the interval key and as the step: each tick rotates 2 × _speed degrees.
        /// </summary>
        private int _speed = 1;

        public VtkMovieWithAutoRotation(IVtkMovieMaker vtkMovieMaker)
        {
            _vtkMovieMaker = vtkMovieMaker;
            _timer = new DispatcherTimer();
            _isMovieRunning = false;
            _isAutoPlayRunning = false;
        }

        /// <summary>
        /// Null or empty selects the angle-based axis, and "X", "Y" or "Z" selects a fixed axis.
        /// Any other value leaves the camera where it is, because the two translations cancel out.
        /// </summary>
        public string RotationAxis { get; set; }

        public void StartRotation(RenderWindowControl rwControl, VtkMovieCreationOptions option)
        {
            _targetControl = rwControl;
            _isMovieRunning = true;
            // Recording starts before the timer, so the movie maker captures its first frame
            // before any rotation.
            _vtkMovieMaker.StartMovie(rwControl, option);
            TriggerTimer(option as AutoRotationMovieOption);
        }

        public void StopRotation()
        {
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
            }
            // Renders once more so the window shows the last rotation; StopMovie then closes the
            // writer if one is open.
            ForceReRender();
            _vtkMovieMaker.StopMovie();

            _isMovieRunning = false;
            _isAutoPlayRunning = false;
        }

        public void Reset()
        {
            StopRotation();
            _vtkMovieMaker.ResetRenderer();
            Cleanup();
        }

        private void TriggerTimer(AutoRotationMovieOption option)
        {
            // Speed must be 1, 2 or 3; for example, speed 2 gives a 3 ms interval and 4° per tick.
            _speed = option.Speed;
            _timer.Interval = TimeSpan.FromMilliseconds(_speedAndElapseTimeMap[_speed]);
            // Detaching before attaching keeps a single OnTimerElapsed handler on a reused timer.
            _timer.Tick -= OnTimerElapsed;
            _timer.Tick += OnTimerElapsed;
            _timer.Start();
        }

        private void ForceReRender()
        {
            if (_targetControl != null)
            {
                _targetControl.RenderWindow.Render();
            }
        }

        private double[] GetOrigionalUpVector()
        {
            return new[] { 0.0, 1.0, 0.0 };
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            if (_timer != null && _timer.IsEnabled && _isMovieRunning)
            {
                // Rotates and captures only when the control reports a volume, so an empty scene
                // produces no frames.
                vtkVolume volume = _targetControl?.GetVolume();
                if (volume != null)
                {
                    SlightlyRotateScene();
                    _vtkMovieMaker.Take();
                }
            }
        }

        private void SlightlyRotateScene()
        {
            // The volume is looked up once and cached; Cleanup does not clear the cache, so later
            // sessions on this instance reuse it.
            if (_volumeInSegment == null && _targetControl != null)
            {
                _volumeInSegment = GetVolume(_targetControl);
            }

            if (_volumeInSegment == null)
            {
                // With no volume, the timer is stopped and replaced, which ends the current
                // rotation.
                Cleanup();
                return;
            }

            RotateScene(_volumeInSegment);
            ForceReRender();
        }

        private void Cleanup()
        {
            _timer.Stop();
            // A fresh timer carries no Tick handlers, so every start method must attach its
            // handler again.
            _timer = new DispatcherTimer();
            _targetControl = null;
        }

        private void RotateScene(vtkVolume volume)
        {
            ChangeCameraPositionAndDirection(_targetControl.RenderWindow, volume, _speed);
        }

        private void ChangeCameraPositionAndDirection(vtkRenderWindow renderWindow, vtkVolume volume, int angleStep)
        {
            vtkRenderer renderer = renderWindow.GetRenderers().GetFirstRenderer();
            vtkCamera camera = renderer.GetActiveCamera();

            var initialFocalPoint = camera.GetFocalPoint();
            var initialCameraPosition = camera.GetPosition();

            // Doubles the step; for example, speed 3 turns 6° per tick.
            vtkTransform transform = GetTransformObject(volume, angleStep * 2, camera);

            if (string.IsNullOrEmpty(RotationAxis))
            {
                camera.ApplyTransform(transform);
            }
            else
            {
                // With a fixed axis, only position and focal point move; the view-up is kept and
                // then made orthogonal below. For Z the transform is the identity, and the turn
                // has already come from camera.Roll inside GetTransformObject.
                var targetCp = transform.TransformPoint(initialCameraPosition[0], initialCameraPosition[1], initialCameraPosition[2]);
                var targetFp = transform.TransformPoint(initialFocalPoint[0], initialFocalPoint[1], initialFocalPoint[2]);

                camera.SetPosition(targetCp[0], targetCp[1], targetCp[2]);
                camera.SetFocalPoint(targetFp[0], targetFp[1], targetFp[2]);
            }

            camera.OrthogonalizeViewUp();
            // The clipping range is recomputed so the moved camera does not cut off the volume.
            renderer.ResetCameraClippingRange();
            renderWindow.Render();
        }

        private vtkTransform GetTransformObject(vtkVolume volume, int angleStep, vtkCamera camera)
        {
            vtkTransform xformComposite;
            if (string.IsNullOrEmpty(RotationAxis))
            {
                vtkTransform xform = vtkTransform.New();
                xform.Identity();
                // Translate, rotate, translate back: points are shifted so the volume center sits
                // at the origin, rotated, then shifted back, which gives a rotation about the
                // center.
                xform.Translate(volume.GetCenter()[0], volume.GetCenter()[1], volume.GetCenter()[2]);
                var normalizedLineCoefficients = NormalizedLineCoefficientsFromAngle(_autoRotationAngle);
                xform.RotateWXYZ(angleStep, normalizedLineCoefficients[0], normalizedLineCoefficients[1], normalizedLineCoefficients[2]);
                xform.Translate(-volume.GetCenter()[0], -volume.GetCenter()[1], -volume.GetCenter()[2]);
                return xform;
            }
            else
            {
                xformComposite = vtkTransform.New();
                xformComposite.Identity();
                xformComposite.Translate(volume.GetCenter()[0], volume.GetCenter()[1], volume.GetCenter()[2]);
                AddRotationTransformation(xformComposite, camera, angleStep);
                xformComposite.Translate(-volume.GetCenter()[0], -volume.GetCenter()[1], -volume.GetCenter()[2]);
            }
            return xformComposite;
        }

        private void AddRotationTransformation(vtkTransform transform, vtkCamera camera, int angleStep)
        {
            if (RotationAxis == "Y")
            {
                transform.RotateWXYZ(angleStep, 0, 1, 0);
            }
            else if (RotationAxis == "X")
            {
                transform.RotateWXYZ(angleStep, 1, 0, 0);
            }
            else if (RotationAxis == "Z")
            {
                // Roll turns the camera about its own view direction straight away, rather than
                // through the returned transform.
                camera.Roll(angleStep);
            }
        }

        private double[] NormalizedLineCoefficientsFromAngle(double angleInDegrees)
        {
            // Builds the unit vector (cos, sin, 0) of the line with slope tan(angle); for example,
            // 45° gives m = 1, norm = √2 and the axis (0.707, 0.707, 0). The x component is never
            // negative, so 135° gives (0.707, -0.707, 0), the same line traversed the other way.
            double m = System.Math.Tan(angleInDegrees * System.Math.PI / 180.0);
            double norm = System.Math.Sqrt(1 + (m * m));
            double xValue = 1 / norm;
            double yValue = m / norm;
            double[] lineCoefficients = { xValue, yValue, 0 };
            return lineCoefficients;
        }

        private vtkVolume GetVolume(RenderWindowControl rwC)
        {
            // Takes the first volume of the first renderer; the as-cast yields null when the
            // collection is empty or the object is not a vtkVolume.
            return rwC.RenderWindow.GetRenderers().GetFirstRenderer().GetVolumes().NewIterator().GetCurrentObject() as vtkVolume;
        }

        public void StartAutoPlay(RenderWindowControl rwControl, int AutoPlaySpeed, double angle)
        {
            _targetControl = rwControl;

            if (_targetControl != null)
            {
                // Speed 0 is treated as 1, and values above 4 make the map lookup throw.
                if (AutoPlaySpeed == 0)
                {
                    _speed = AutoPlaySpeed + 1;
                }
                else
                {
                    _speed = AutoPlaySpeed;
                }
                // The movie maker takes the control and records the starting camera; no writer is
                // created.
                _vtkMovieMaker.AutoPlayFillCameraProperties(_targetControl);
                _timer.Interval = TimeSpan.FromMilliseconds(_speedAndElapseTimeMap2[_speed]);
                _autoRotationAngle = angle;
                // The handler is detached before it is added, so repeated starts keep a single
                // handler per tick.
                _timer.Tick -= OnTimerElapsedForAutoPlay;
                _timer.Tick += OnTimerElapsedForAutoPlay;
                _timer.Start();
                _isAutoPlayRunning = true;
            }
        }

        private void OnTimerElapsedForAutoPlay(object sender, EventArgs e)
        {
            if (_isAutoPlayRunning)
            {
                SlightlyRotateScene();
            }
        }

        public void ResetAutoPlay(RenderWindowControl rwControl)
        {
            if (rwControl != null)
            {
                _targetControl = rwControl;
                StopRotation();
                _vtkMovieMaker.AutoPlayResetRenderer(_targetControl);
                Cleanup();
            }
        }

        public void AutoPlayOnSpeedChange(RenderWindowControl rwControl, int AutoPlaySpeed, double angle)
        {
            // StopRotation only stops the timer, so handlers attached earlier, such as
            // OnTimerElapsedForAutoPlay, stay attached and act again once the timer restarts with
            // the new interval.
            StopRotation();
            _targetControl = rwControl;
            if (_targetControl != null)
            {
                if (AutoPlaySpeed == 0)
                {
                    _speed = AutoPlaySpeed + 1;
                }
                else
                {
                    _speed = AutoPlaySpeed;
                }
                _timer.Interval = TimeSpan.FromMilliseconds(_speedAndElapseTimeMap2[_speed]);
                _isAutoPlayRunning = true;
                _timer.Tick -= OnTimerElapsedOnSpeedChange;
                _timer.Tick += OnTimerElapsedOnSpeedChange;
                _timer.Start();
            }
        }

        private void OnTimerElapsedOnSpeedChange(object sender, EventArgs e)
        {
            // Acts on the opposite condition to the auto-play handler: it rotates only while
            // _isAutoPlayRunning is false.
            if (!_isAutoPlayRunning)
            {
                SlightlyRotateScene();
            }
        }

        public void StopMovieOnTutorialReset()
        {
            // Handlers are detached only while the timer is running, so a stopped timer keeps its
            // subscriptions; _isAutoPlayRunning is left unchanged.
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Tick -= OnTimerElapsed;
                _timer.Tick -= OnTimerElapsedForAutoPlay;
                _timer.Tick -= OnTimerElapsedOnSpeedChange;
                _timer.Stop();
            }

            if (_isMovieRunning)
            {
                _isMovieRunning = false;
            }

            if (_vtkMovieMaker != null)
            {
                _vtkMovieMaker.StopMovieWithOutSavingFile();
            }
        }

        internal void StopAutoPlay()
        {
            StopRotation();
            _isAutoPlayRunning = false;
        }
    }
}
