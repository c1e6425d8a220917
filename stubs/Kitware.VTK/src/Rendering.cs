// Stand-in written for this project for Kitware ActiViz (Kitware.VTK): the scene objects that
// the 3D views call (renderer, window, camera, lights, props, mappers, properties). They keep
// their state and the camera works out its geometry as VTK does, but nothing is rendered: Render
// draws nothing and raises no event.
using System;
using System.Collections.Generic;

namespace Kitware.VTK
{
    public class vtkProp : vtkObject
    {
    }

    public class vtkProp3D : vtkProp
    {
        private readonly double[] _position = new double[3];
        private double[] _orientation = Matrix4.Identity();
        private vtkLinearTransform _userTransform;

        public void SetPosition(double x, double y, double z)
        {
            _position[0] = x;
            _position[1] = y;
            _position[2] = z;
            Modified();
        }

        public void RotateX(double angle)
        {
            _orientation = Matrix4.Multiply(_orientation, Matrix4.Rotation(angle, 1, 0, 0));
            Modified();
        }

        public void SetUserTransform(vtkLinearTransform transform)
        {
            _userTransform = transform;
            Modified();
        }

        /// <summary>The bounds of what the prop shows before it is placed; null when empty.</summary>
        internal virtual double[] GetLocalBounds() => null;

        /// <summary>The centre of the prop's bounds once it is placed (position, then rotation).</summary>
        public double[] GetCenter()
        {
            var local = GetLocalBounds();
            if (local == null)
            {
                return new double[3];
            }
            var matrix = Matrix4.Multiply(Matrix4.Translation(_position[0], _position[1], _position[2]), _orientation);
            if (_userTransform != null)
            {
                matrix = Matrix4.Multiply(_userTransform.Matrix, matrix);
            }
            var min = new[] { double.MaxValue, double.MaxValue, double.MaxValue };
            var max = new[] { double.MinValue, double.MinValue, double.MinValue };
            for (int corner = 0; corner < 8; corner++)
            {
                var p = Matrix4.TransformPoint(matrix, local[corner & 1], local[2 + ((corner >> 1) & 1)], local[4 + ((corner >> 2) & 1)]);
                for (int a = 0; a < 3; a++)
                {
                    min[a] = Math.Min(min[a], p[a]);
                    max[a] = Math.Max(max[a], p[a]);
                }
            }
            return new[] { (min[0] + max[0]) / 2, (min[1] + max[1]) / 2, (min[2] + max[2]) / 2 };
        }
    }

    public class vtkAbstractMapper : vtkAlgorithm
    {
    }

    public class vtkAbstractVolumeMapper : vtkAbstractMapper
    {
        /// <summary>The bounds of the input image, brought up to date.</summary>
        internal double[] GetInputBounds()
        {
            var inputs = GetInputs();
            return inputs.Count > 0 && inputs[0] is vtkImageData image ? image.GetBounds() : null;
        }
    }

    public class vtkVolumeMapper : vtkAbstractVolumeMapper
    {
        private int _blendMode;

        public void SetBlendModeToComposite()
        {
            _blendMode = 0;
            Modified();
        }

        public void SetBlendModeToMaximumIntensity()
        {
            _blendMode = 1;
            Modified();
        }
    }

    public class vtkGPUVolumeRayCastMapper : vtkVolumeMapper
    {
        private int _scalarOpacityRangeType;
        private bool _useJittering;
        private bool _autoAdjustSampleDistances = true;

        public static new vtkGPUVolumeRayCastMapper New() => new vtkGPUVolumeRayCastMapper();

        public void SetScalarOpacityRangeType(int type)
        {
            _scalarOpacityRangeType = type;
            Modified();
        }

        public void UseJitteringOn()
        {
            _useJittering = true;
            Modified();
        }

        public void AutoAdjustSampleDistancesOff()
        {
            _autoAdjustSampleDistances = false;
            Modified();
        }
    }

    public class vtkVolume : vtkProp3D
    {
        private vtkAbstractVolumeMapper _mapper;
        private vtkVolumeProperty _property;

        public static new vtkVolume New() => new vtkVolume();

        public void SetMapper(vtkAbstractVolumeMapper mapper)
        {
            _mapper = mapper;
            Modified();
        }

        public void SetProperty(vtkVolumeProperty property)
        {
            _property = property;
            Modified();
        }

        public vtkVolumeProperty GetProperty() => _property ?? (_property = new vtkVolumeProperty());

        public void Update() => _mapper?.Update();

        internal override double[] GetLocalBounds() => _mapper?.GetInputBounds();
    }

    /// <summary>Volumes drawn together by one mapper, each on its own input port.</summary>
    public class vtkMultiVolume : vtkVolume
    {
        private readonly Dictionary<int, vtkVolume> _volumes = new Dictionary<int, vtkVolume>();

        public void SetVolume(vtkVolume volume, int port)
        {
            _volumes[port] = volume;
            Modified();
        }
    }

    public class vtkPiecewiseFunction : vtkObject
    {
        private readonly SortedDictionary<double, double> _points = new SortedDictionary<double, double>();

        /// <summary>Adds (or replaces) a point and returns its index among the points.</summary>
        public int AddPoint(double x, double y)
        {
            _points[x] = y;
            Modified();
            int index = 0;
            foreach (var key in _points.Keys)
            {
                if (key == x)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        public void RemoveAllPoints()
        {
            _points.Clear();
            Modified();
        }
    }

    public class vtkVolumeProperty : vtkObject
    {
        private vtkPiecewiseFunction _scalarOpacity;
        private bool _shade;
        private double _ambient, _diffuse = 0.7, _specular, _specularPower = 10;
        private int _interpolationType;
        private int _independentComponents = 1;

        public void SetScalarOpacity(vtkPiecewiseFunction function)
        {
            _scalarOpacity = function;
            Modified();
        }

        public void ShadeOn()
        {
            _shade = true;
            Modified();
        }

        public void ShadeOff()
        {
            _shade = false;
            Modified();
        }

        public void SetAmbient(double value)
        {
            _ambient = value;
            Modified();
        }

        public void SetDiffuse(double value)
        {
            _diffuse = value;
            Modified();
        }

        public void SetSpecular(double value)
        {
            _specular = value;
            Modified();
        }

        public void SetSpecularPower(double value)
        {
            _specularPower = value;
            Modified();
        }

        public void SetInterpolationTypeToLinear()
        {
            _interpolationType = 1;
            Modified();
        }

        public void SetIndependentComponents(int value)
        {
            _independentComponents = value;
            Modified();
        }

        public void IndependentComponentsOff() => SetIndependentComponents(0);
    }

    public class vtkLight : vtkObject
    {
        private double _intensity = 1;
        private readonly double[] _ambientColor = new double[3];
        private int _lightType = 2;

        public static new vtkLight New() => new vtkLight();

        public void SetIntensity(double intensity)
        {
            _intensity = intensity;
            Modified();
        }

        public void SetAmbientColor(double r, double g, double b)
        {
            _ambientColor[0] = r;
            _ambientColor[1] = g;
            _ambientColor[2] = b;
            Modified();
        }

        public void SetLightTypeToHeadlight()
        {
            _lightType = 1;
            Modified();
        }
    }

    /// <summary>The camera's geometry, kept and worked out as VTK does.</summary>
    public class vtkCamera : vtkObject
    {
        private double[] _position = { 0, 0, 1 };
        private double[] _focalPoint = { 0, 0, 0 };
        private double[] _viewUp = { 0, 1, 0 };
        private int _parallelProjection;
        private double _parallelScale = 1;

        public void SetPosition(double x, double y, double z)
        {
            _position = new[] { x, y, z };
            Modified();
        }

        public void SetFocalPoint(double x, double y, double z)
        {
            _focalPoint = new[] { x, y, z };
            Modified();
        }

        public void SetViewUp(double x, double y, double z)
        {
            double len = Math.Sqrt(x * x + y * y + z * z);
            _viewUp = len == 0 ? _viewUp : new[] { x / len, y / len, z / len };
            Modified();
        }

        public double[] GetPosition() => (double[])_position.Clone();

        public double[] GetFocalPoint() => (double[])_focalPoint.Clone();

        public double[] GetViewUp() => (double[])_viewUp.Clone();

        public double GetDistance()
        {
            double dx = _focalPoint[0] - _position[0], dy = _focalPoint[1] - _position[1], dz = _focalPoint[2] - _position[2];
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public double[] GetDirectionOfProjection()
        {
            double d = GetDistance();
            return new[] { (_focalPoint[0] - _position[0]) / d, (_focalPoint[1] - _position[1]) / d, (_focalPoint[2] - _position[2]) / d };
        }

        /// <summary>Turns the view up about the direction of projection.</summary>
        public void Roll(double angle)
        {
            var dop = GetDirectionOfProjection();
            var up = Matrix4.TransformPoint(Matrix4.Rotation(angle, dop[0], dop[1], dop[2]), _viewUp[0], _viewUp[1], _viewUp[2]);
            SetViewUp(up[0], up[1], up[2]);
        }

        /// <summary>Makes the view up perpendicular to the direction of projection.</summary>
        public void OrthogonalizeViewUp()
        {
            var dop = GetDirectionOfProjection();
            double dot = _viewUp[0] * dop[0] + _viewUp[1] * dop[1] + _viewUp[2] * dop[2];
            SetViewUp(_viewUp[0] - dot * dop[0], _viewUp[1] - dot * dop[1], _viewUp[2] - dot * dop[2]);
        }

        /// <summary>Moves position, focal point and view up through the transform.</summary>
        public void ApplyTransform(vtkHomogeneousTransform transform)
        {
            var m = transform.Matrix;
            var position = Matrix4.TransformPoint(m, _position[0], _position[1], _position[2]);
            var focalPoint = Matrix4.TransformPoint(m, _focalPoint[0], _focalPoint[1], _focalPoint[2]);
            var upPoint = Matrix4.TransformPoint(m, _viewUp[0] + _position[0], _viewUp[1] + _position[1], _viewUp[2] + _position[2]);
            SetPosition(position[0], position[1], position[2]);
            SetFocalPoint(focalPoint[0], focalPoint[1], focalPoint[2]);
            SetViewUp(upPoint[0] - position[0], upPoint[1] - position[1], upPoint[2] - position[2]);
        }

        public void SetParallelProjection(int flag)
        {
            _parallelProjection = flag;
            Modified();
        }

        public void ParallelProjectionOn() => SetParallelProjection(1);

        public double GetParallelScale() => _parallelScale;
    }

    public class vtkViewport : vtkObject
    {
    }

    public class vtkRenderer : vtkViewport
    {
        private readonly vtkPropCollection _props = new vtkPropCollection();
        private readonly vtkVolumeCollection _volumes = new vtkVolumeCollection();
        private readonly vtkLightCollection _lights = new vtkLightCollection();
        private vtkCamera _camera;
        private bool _automaticLightCreation = true;
        internal vtkRenderWindow RenderWindow;

        public void AddActor(vtkProp prop) => AddViewProp(prop);

        public void AddVolume(vtkProp prop) => AddViewProp(prop);

        public void RemoveActor(vtkProp prop) => RemoveViewProp(prop);

        public void RemoveVolume(vtkProp prop) => RemoveViewProp(prop);

        public void RemoveAllViewProps()
        {
            _props.Items.Clear();
            _volumes.Items.Clear();
            Modified();
        }

        public vtkVolumeCollection GetVolumes() => _volumes;

        public void AddLight(vtkLight light)
        {
            _lights.Items.Add(light);
            Modified();
        }

        public void RemoveAllLights()
        {
            _lights.Items.Clear();
            Modified();
        }

        public vtkLightCollection GetLights() => _lights;

        public void AutomaticLightCreationOn()
        {
            // The flag is only stored: no light is ever added to GetLights here, whereas VTK makes
            // one on the first render of a renderer that has none.
            _automaticLightCreation = true;
            Modified();
        }

        public void AutomaticLightCreationOff()
        {
            _automaticLightCreation = false;
            Modified();
        }

        public vtkCamera GetActiveCamera() => _camera ?? (_camera = new vtkCamera());

        /// <summary>No prop is drawn, so there are no visible bounds to fit; the camera stays.</summary>
        public void ResetCamera()
        {
        }

        public void ResetCameraClippingRange()
        {
        }

        public vtkRenderWindow GetRenderWindow() => RenderWindow;

        /// <summary>Nothing is drawn in this stand-in.</summary>
        public void Render()
        {
        }

        /// <summary>
        /// This stub has no viewport, so the whole window size is returned, or (0, 0) with no
        /// window; VTK gives the renderer's share of the window in pixels.
        /// </summary>
        public int[] GetSize() => RenderWindow?.GetSize() ?? new int[2];

        private void AddViewProp(vtkProp prop)
        {
            if (prop != null && !_props.Items.Contains(prop))
            {
                _props.Items.Add(prop);
                if (prop is vtkVolume)
                {
                    _volumes.Items.Add(prop);
                }
                Modified();
            }
        }

        private void RemoveViewProp(vtkProp prop)
        {
            _props.Items.Remove(prop);
            _volumes.Items.Remove(prop);
            Modified();
        }
    }

    public class vtkWindow : vtkObject
    {
        internal readonly int[] Size = new int[2];

        public int[] GetSize() => (int[])Size.Clone();

        public int GetDPI() => 72;
    }

    public class vtkRenderWindow : vtkWindow
    {
        private readonly vtkRendererCollection _renderers = new vtkRendererCollection();
        private vtkRenderWindowInteractor _interactor;
        private int _multiSamples;

        internal void AddRenderer(vtkRenderer renderer)
        {
            renderer.RenderWindow = this;
            _renderers.Items.Add(renderer);
            Modified();
        }

        public vtkRendererCollection GetRenderers() => _renderers;

        public vtkRenderWindowInteractor GetInteractor() => _interactor;

        internal void SetInteractor(vtkRenderWindowInteractor interactor)
        {
            _interactor = interactor;
            interactor.RenderWindow = this;
            Modified();
        }

        public void SetMultiSamples(int samples)
        {
            _multiSamples = samples;
            Modified();
        }

        /// <summary>Nothing is drawn in this stand-in.</summary>
        public void Render()
        {
        }
    }
}
