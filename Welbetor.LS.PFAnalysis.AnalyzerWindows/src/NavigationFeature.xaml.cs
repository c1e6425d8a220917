/*
 * Drives a small navigation view that mirrors the volume shown in an outer render window and draws
 * a rectangle marking the part of the outer view that is currently visible. Assigning
 * OutWindowControl captures the outer interactor style, hooks its mouse-move and interaction
 * events, and rebuilds the small view with the volume, its lighting, an inert camera style and a
 * non-resizable border widget. Outer pans and rotations copy the outer camera's orientation into
 * the small camera. They also map the outer viewport corners through world space into small-view
 * pixels to place the rectangle. Light intensity is two-way bound to the view model and fed into
 * the small view's volume property and headlight.
 */
using Kitware.mummy.Runtime;
using Kitware.VTK;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for NavigationFeature.xaml
    /// </summary>
    public partial class NavigationFeature : UserControl
    {
        /// <summary>
        /// The default of 0.5 matches the initial value of _lightIntensity. Every change, including
        /// values pushed from the view model through the two-way binding, runs
        /// OnLightIntensityChanged.
        /// </summary>
        public static readonly DependencyProperty LightIntensityProperty =
              DependencyProperty.Register(
                  "LightIntensity", typeof(double), typeof(NavigationFeature),
                  new PropertyMetadata(0.5, (o, e) =>
                  {
                      (o as NavigationFeature)?.OnLightIntensityChanged();
                  }));

        /// <summary>
        /// No change callback is registered, so a new thickness is only read when Init rebuilds the
        /// border widget.
        /// </summary>
        public static readonly DependencyProperty NavRectBorderThicknessProperty =
               DependencyProperty.Register(
                   "NavRectBorderThickness", typeof(float), typeof(NavigationFeature),
                   new PropertyMetadata(0.5f));

        /// <summary>
        /// The colour channels are passed to VTK as fractions of 255, not as raw byte values.
        /// </summary>
        public static readonly DependencyProperty NavigationRectColorProperty =
              DependencyProperty.Register(
                  "NavigationRectColor", typeof(Color), typeof(NavigationFeature),
                  new PropertyMetadata(Colors.LawnGreen, (o, e) =>
                  {
                      (o as NavigationFeature)?.OnNavigationRectColorChange();
                  }));

        /// <summary>
        /// Setting a control runs OnOutWindowControlValueChanged, which hooks the outer view and
        /// rebuilds the small one. Setting null also fires the callback, but it then does nothing.
        /// </summary>
        public static readonly DependencyProperty OutWindowControlProperty =
               DependencyProperty.Register(
                   "OutWindowControl", typeof(RenderWindowControl), typeof(NavigationFeature),
                   new PropertyMetadata(null, (o, e) =>
                   {
                       (o as NavigationFeature)?.OnOutWindowControlValueChanged();
                   }));

        /// <summary>
        /// Interactor style of the outer window, captured when OutWindowControl is set. OnMouseMove
        /// treats null as not attached and returns early.
        /// </summary>
        private vtkInteractorStyleTrackballCamera _outRendererInteractorStyle;
        /// <summary>
        /// Init disposes this widget and replaces it with a fresh one on each rebuild.
        /// </summary>
        private vtkBorderWidget _borderWidget = vtkBorderWidget.New();
        /// <summary>
        /// A single style instance is reused across Init calls, which is why its no-op handlers are
        /// removed before being added again.
        /// </summary>
        private vtkInteractorStyleTrackballCamera _smallRendererStyle = new vtkInteractorStyleTrackballCamera();
        /// <summary>
        /// Cached copy of LightIntensity, so that lights created later in ChangeLight start at the
        /// current value.
        /// </summary>
        private double _lightIntensity = 0.5;

        private NavigationFeatureViewModel viewModel = new NavigationFeatureViewModel();

        public NavigationFeature()
        {
            InitializeComponent();
            // Binds to the view model instance held at construction time; assigning ViewModel
            // later does not move this binding.
            CreateBinding("LightIntensity", LightIntensityProperty, BindingMode.TwoWay);
        }

        public void OnResetStatus()
        {
            if (OutWindowControl == null)
            {
                return;
            }
            // This must run before the style is cleared below, because unsubscribing dereferences
            // _outRendererInteractorStyle.
            UnSbscribeEventsOnOutRenderer();
            RemoveVolume();
            // Clearing the property fires its change callback, which does nothing when the value
            // is null.
            OutWindowControl = null;
            _outRendererInteractorStyle = null;
        }

        private void CreateBinding(string sourceProperty, DependencyProperty dp, BindingMode mode)
        {
            Binding b = new Binding(sourceProperty)
            {
                Mode = mode,
                Source = ViewModel
            };
            BindingOperations.SetBinding(this, dp, b);
        }

        public double LightIntensity
        {
            get => (double)GetValue(LightIntensityProperty);
            set => SetValue(LightIntensityProperty, value);
        }

        private void OnLightIntensityChanged()
        {
            _lightIntensity = LightIntensity;

            // Only a vtkMultiVolume shown in the small view reacts: the value becomes the volume
            // property's specular coefficient and, through UpdateLighting, the headlight
            // intensity. For other volume types only the cached value changes.
            if (_smallRenderWindowControl != null && _smallRenderWindowControl.RenderWindow != null)
            {
                var volume = _smallRenderWindowControl.GetVolume();
                if (volume != null)
                {
                    var multiVolume = volume as vtkMultiVolume;
                    if (multiVolume != null)
                    {
                        multiVolume.GetProperty().SetSpecular(_lightIntensity);
                        multiVolume.GetProperty().Modified();
                        multiVolume.Modified();
                        multiVolume.Update();
                        UpdateLighting();
                    }
                }
            }
        }

        private void UpdateLighting()
        {
            vtkRenderer rendererLittle = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            if (rendererLittle != null)
            {
                // InitTraversal resets the collection iterator so GetNextItem yields the first
                // light. For a multi-volume, ChangeLight left exactly one light there: the
                // headlight.
                rendererLittle.GetLights().InitTraversal();
                var nextLight = rendererLittle.GetLights().GetNextItem();
                if (nextLight != null)
                {
                    nextLight.SetIntensity(_lightIntensity);
                    nextLight.Modified();
                    _smallRenderWindowControl.RenderWindow.Render();
                }
            }
        }

        public NavigationFeatureViewModel ViewModel
        {
            get => viewModel;
            set => viewModel = value;
        }

        public float NavRectBorderThickness
        {
            get => (float)GetValue(NavRectBorderThicknessProperty);
            set => SetValue(NavRectBorderThicknessProperty, value);
        }

        public Color NavigationRectColor
        {
            get => (Color)GetValue(NavigationRectColorProperty);
            set => SetValue(NavigationRectColorProperty, value);
        }

        private void OnNavigationRectColorChange()
        {
            var borderRepresentation = _borderWidget?.GetBorderRepresentation();
            if (borderRepresentation != null)
            {
                // Channels are scaled into VTK's 0 to 1 range, for example 255 becomes 1.0 and 128
                // becomes about 0.502.
                borderRepresentation.SetBorderColor(NavigationRectColor.R / 255.0, NavigationRectColor.G / 255.0, NavigationRectColor.B / 255.0);
                borderRepresentation.Modified();
                _smallRenderWindowControl.RenderWindow?.Render();
            }
        }

        public RenderWindowControl OutWindowControl
        {
            get { return (RenderWindowControl)GetValue(OutWindowControlProperty); }
            set { SetValue(OutWindowControlProperty, value); }
        }

        public void UpdateVolume()
        {
            // This rebuilds the small view only when an outer control is set, then re-renders the
            // small renderer either way.
            FillVolume();
            RefreshSmallRenderer();
        }

        public void UpdateNavigationControlOnVolumeChange()
        {
            OnOutWindowControlValueChanged();
        }

        private void OnOutWindowControlValueChanged()
        {
            if (OutWindowControl != null)
            {
                var interactor = OutWindowControl.RenderWindow.GetInteractor();
                // The outer window's interactor style must be a trackball-camera style; the
                // explicit cast throws otherwise.
                _outRendererInteractorStyle = (vtkInteractorStyleTrackballCamera)interactor.GetInteractorStyle();
                // Subscription removes the handlers first, so repeated calls through
                // UpdateNavigationControlOnVolumeChange do not stack duplicate handlers.
                SubscribeEventsOnOutRenderer();
                FillVolume();
            }
        }

        private void UnSbscribeEventsOnOutRenderer()
        {
            _outRendererInteractorStyle.MouseMoveEvt -= OnMouseMove;
            _outRendererInteractorStyle.InteractionEvt -= InteractorStyle_InteractionEvt;
        }

        private void FillVolume()
        {
            if (OutWindowControl != null)
            {
                Init();
            }
        }

        private void Init()
        {
            // Every rebuild disposes the old widget and creates a new one, so the settings below
            // are reapplied each time.
            _borderWidget?.Dispose();
            _borderWidget = new vtkBorderWidget();
            // Installing the shared style with its empty handlers leaves the small view without
            // mouse interaction of its own.
            _smallRenderWindowControl.RenderWindow.GetInteractor().SetInteractorStyle(_smallRendererStyle);
            var rendererLittle = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();

            SubscribesOnSmallRenderer();

            // Showing the volume removes all view props from the small renderer, so the border
            // widget is switched on only after this call.
            ShowVolumeInSmallRenderer();

            var renderWindowInteractor = _smallRenderWindowControl.RenderWindow.GetInteractor();
            _borderWidget.SetInteractor(renderWindowInteractor);
            var borderRep = (vtkBorderRepresentation)_borderWidget.GetRepresentation();
            // With resizing and selection off, the user cannot resize or pick the rectangle; only
            // UpdateNavigationRect moves it.
            _borderWidget.ResizableOff();
            borderRep.SetBorderColor(NavigationRectColor.R / 255.0, NavigationRectColor.G / 255.0, NavigationRectColor.B / 255.0);
            borderRep.SetBorderThickness(NavRectBorderThickness);
            borderRep.SetMinimumSize(1, 1);
            borderRep.Modified();

            _borderWidget.SelectableOff();
            _borderWidget.EnabledOn();
            // The border property's line width is fixed at 0.5, separately from the thickness set
            // from NavRectBorderThickness above.
            _borderWidget.GetBorderRepresentation().GetBorderProperty().SetLineWidth(0.5f);
            _borderWidget.On();
            _borderWidget.Modified();

            // This arms the one-shot end-of-render handler. Removing it first avoids a double
            // subscription when Init runs again before the handler has fired.
            rendererLittle.EndEvt -= SmallRendererEndEvent;
            rendererLittle.EndEvt += SmallRendererEndEvent;
        }

        public void RemoveVolume()
        {
            _borderWidget.Off();
            _borderWidget.Modified();
            RemoveVolumeFromSmallRenderer();
        }

        private void SubscribesOnSmallRenderer()
        {
            // A VTK interactor style runs observers instead of its default behaviour for events
            // that have observers. These empty handlers therefore suppress rotate, pan, zoom and
            // wheel actions in the small view.
            _smallRendererStyle.RightButtonPressEvt -= NoOperation;
            _smallRendererStyle.LeftButtonPressEvt -= NoOperation;
            _smallRendererStyle.MouseMoveEvt -= NoOperation;
            _smallRendererStyle.MiddleButtonPressEvt -= NoOperation;
            _smallRendererStyle.MouseWheelForwardEvt -= NoOperation;
            _smallRendererStyle.MouseWheelBackwardEvt -= NoOperation;

            _smallRendererStyle.RightButtonPressEvt += NoOperation;
            _smallRendererStyle.LeftButtonPressEvt += NoOperation;
            _smallRendererStyle.MouseMoveEvt += NoOperation;
            _smallRendererStyle.MiddleButtonPressEvt += NoOperation;
            _smallRendererStyle.MouseWheelForwardEvt += NoOperation;
            _smallRendererStyle.MouseWheelBackwardEvt += NoOperation;
        }

        private void SubscribeEventsOnOutRenderer()
        {
            _outRendererInteractorStyle.MouseMoveEvt -= OnMouseMove;
            _outRendererInteractorStyle.InteractionEvt -= InteractorStyle_InteractionEvt;
            _outRendererInteractorStyle.MouseMoveEvt += OnMouseMove;
            _outRendererInteractorStyle.InteractionEvt += InteractorStyle_InteractionEvt;
        }

        /// <summary>
        /// Because this method observes MouseMoveEvt, the outer style no longer runs its own
        /// mouse-move logic by itself, so the branches below call OnMouseMove on it explicitly.
        /// </summary>
        private void OnMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
            if (_outRendererInteractorStyle == null)
            {
                return;
            }

            var rendererBig = OutWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            rendererBig.GetActiveCamera().GetParallelScale();

            // In the pan state the rectangle is repositioned and the outer view rendered first;
            // then the style performs its pan step.
            if (_outRendererInteractorStyle.GetState() == 2)
            {
                OnPanMovement(rendererBig);
                _outRendererInteractorStyle.OnMouseMove();
            }

            // In the rotate state only the style's rotation step runs here; the small view catches
            // up through InteractionEvt.
            if (_outRendererInteractorStyle.GetState() == 1)
            {
                _outRendererInteractorStyle.OnMouseMove();
            }

            if (_smallRenderWindowControl.RenderWindow != null)
            {
                _smallRenderWindowControl.RenderWindow.Render();
            }

            // In pan or rotate state the style's OnMouseMove already ran inside the branch, so it
            // runs here only in other states.
            int state = _outRendererInteractorStyle.GetState();
            if (state != 1 && state != 2)
            {
                _outRendererInteractorStyle.OnMouseMove();
            }
        }

        private void OnPanMovement(vtkRenderer renderer_big)
        {
            UpdateNavigationRect();
            renderer_big.GetRenderWindow().Render();
        }

        private void InteractorStyle_InteractionEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            // Only the rotate state acts: the outer camera is forced to parallel projection and
            // its orientation is mirrored into the small view.
            if (vtkInteractorStyleTrackballCamera.SafeDownCast(sender).GetState() == 1)
            {
                EnableParellelProjection(OutWindowControl);

                OnRotation();
            }
        }

        private void OnRotation()
        {
            if (_smallRenderWindowControl.RenderWindow != null)
            {
                CopyRotationToSmallRenderer();

                UpdateNavigationRect();

                if (_smallRenderWindowControl.RenderWindow != null)
                {
                    _smallRenderWindowControl.RenderWindow.Render();
                }
            }
        }

        private void EnableParellelProjection(RenderWindowControl rc)
        {
            vtkRenderer ren = rc.RenderWindow.GetRenderers().GetFirstRenderer();
            ren.GetActiveCamera().ParallelProjectionOn();
            ren.GetRenderWindow().Render();
        }

        private void UpdateNavigationRect()
        {
            if (OutWindowControl == null)
            {
                return;
            }
            // The rectangle stands for the outer view's visible area. Its bottom-left and
            // top-right viewport corners are unprojected to world points through the outer
            // renderer, then projected into pixel positions of the small renderer.
            vtkRenderer renderer_big = OutWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            double[] viewPoint = renderer_big.GetActiveCamera().GetFocalPoint();

            if (_smallRenderWindowControl.RenderWindow != null)
            {
                var coordinate = new vtkCoordinate();
                coordinate.SetCoordinateSystemToWorld();
                coordinate.SetValue(viewPoint[0], viewPoint[1], viewPoint[2]);
                vtkRenderer renderer_little = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
                if (_borderWidget != null)
                {
                    double[] bottomLeft = GetWindowBottomLeftCoordinate(renderer_big);
                    int[] windowBottomLeftInSmallRendererViewPort = GetPointWithRespectTo(renderer_little, bottomLeft[0], bottomLeft[1], bottomLeft[2]);

                    double[] topRight = GetWindowTopRightCoordinate(renderer_big);
                    int[] windowTopRightInSmallRendererViewPort = GetPointWithRespectTo(renderer_little, topRight[0], topRight[1], topRight[2]);

                    vtkBorderRepresentation borderRepresentation = _borderWidget.GetBorderRepresentation();
                    // Both corners are set in viewport pixels of the small renderer, matching the
                    // integer values computed above.
                    borderRepresentation.GetPositionCoordinate().SetCoordinateSystemToViewport();
                    borderRepresentation.SetPosition(windowBottomLeftInSmallRendererViewPort[0], windowBottomLeftInSmallRendererViewPort[1]);

                    borderRepresentation.GetPosition2Coordinate().SetCoordinateSystemToViewport();
                    // For example, corners mapping to (40,30) and (120,90) give a position of
                    // (40,30) and a Position2 of (80,60): a width and height, not the top-right
                    // corner itself.
                    int widthToCover = windowTopRightInSmallRendererViewPort[0] - windowBottomLeftInSmallRendererViewPort[0];
                    int heightToCover = windowTopRightInSmallRendererViewPort[1] - windowBottomLeftInSmallRendererViewPort[1];
                    borderRepresentation.SetPosition2(widthToCover, heightToCover);
                    renderer_little.GetRenderWindow().Render();
                }
            }
        }

        private int[] GetPointWithRespectTo(vtkRenderer smallRenderer, double x, double y, double z)
        {
            vtkCoordinate coordinate = new vtkCoordinate();
            coordinate.SetCoordinateSystemToWorld();
            coordinate.SetValue(x, y, z);
            // The world point is projected through the small renderer's camera and returned as
            // integer pixel coordinates in its viewport.
            return coordinate.GetComputedViewportValue(smallRenderer);
        }

        private double[] GetWindowBottomLeftCoordinate(vtkRenderer renderer)
        {
            var coordinate = new vtkCoordinate();
            coordinate.SetCoordinateSystemToViewport();
            // Viewport (0,0) is the renderer's lower-left corner; GetComputedWorldValue unprojects
            // it through the renderer's active camera.
            coordinate.SetValue(0, 0);
            return coordinate.GetComputedWorldValue(renderer);
        }

        private double[] GetWindowTopRightCoordinate(vtkRenderer renderer)
        {
            int[] rendererSize = renderer.GetSize();
            var coordinate = new vtkCoordinate();
            coordinate.SetCoordinateSystemToViewport();
            // A renderer sized 800 by 600 yields viewport (800,600), the opposite corner from
            // (0,0).
            coordinate.SetValue(rendererSize[0], rendererSize[1]);
            return coordinate.GetComputedWorldValue(renderer);
        }

        /// <summary>
        /// Runs after the small renderer finishes a render and then unsubscribes itself, so each
        /// arming by Init or UpdateSmallRenderer syncs the camera and rectangle once, after the
        /// freshly reset small camera has rendered.
        /// </summary>
        private void SmallRendererEndEvent(vtkObject sender, vtkObjectEventArgs e)
        {
            if (OutWindowControl != null)
            {
                CopyRotationToSmallRenderer();

                UpdateNavigationRect();

                _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer().EndEvt -= SmallRendererEndEvent;

                RefreshSmallRenderer();
            }
        }

        private void RefreshSmallRenderer()
        {
            if (_smallRenderWindowControl.RenderWindow != null)
            {
                var rendererSmall = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
                rendererSmall.Render();
            }
        }

        private void NoOperation(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        private void ShowVolumeInSmallRenderer()
        {
            vtkRenderer renderer = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();

            ShowVolumeIn(_smallRenderWindowControl);
            // ShowVolumeIn has already reset the camera; the small view is then switched to an
            // orthographic projection.
            renderer.GetActiveCamera().ParallelProjectionOn();
            renderer.GetRenderWindow().Render();
        }

        public void Reset3DTool()
        {
            if (_smallRenderWindowControl != null && _smallRenderWindowControl.RenderWindow != null)
            {
                _smallRenderWindowControl.RenderWindow.Render();
            }
        }

        private void UpdateSmallRenderer()
        {
            vtkRenderer rendererLittle = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            if (rendererLittle != null)
            {
                rendererLittle.EndEvt -= SmallRendererEndEvent;
                rendererLittle.EndEvt += SmallRendererEndEvent;
            }
        }

        /// <summary>
        /// The volume always comes from OutWindowControl whatever rc is passed, so OutWindowControl
        /// must be set; FillVolume checks this before Init.
        /// </summary>
        private void ShowVolumeIn(RenderWindowControl rc)
        {
            if (rc != null && rc.RenderWindow != null)
            {
                vtkRenderer renderer = rc.RenderWindow.GetRenderers().GetFirstRenderer();

                // This clears any previously shown volume. If GetVolume returns null, the view
                // stays empty but is still camera-reset and rendered.
                renderer.RemoveAllViewProps();

                var volume = OutWindowControl.GetVolume();

                if (volume != null)
                {
                    ChangeLight(renderer, volume);
                    renderer.AddVolume(volume);
                }

                renderer.ResetCamera();
                rc.RenderWindow.Render();
            }
        }

        private void ChangeLight(vtkRenderer renderer, vtkVolume volume)
        {
            // A multi-volume gets automatic lighting switched off and replaced by one white
            // headlight at the cached intensity, which OnLightIntensityChanged later adjusts. Any
            // other volume returns to VTK's automatic light creation.
            if (volume is vtkMultiVolume)
            {
                renderer.AutomaticLightCreationOff();
                renderer.RemoveAllLights();
                vtkLight light = vtkLight.New();
                light.SetLightTypeToHeadlight();
                light.SetAmbientColor(1, 1, 1);
                light.SetIntensity(_lightIntensity);
                light.Modified();

                renderer.AddLight(light);
            }
            else
            {
                renderer.AutomaticLightCreationOn();
            }
        }

        /// <summary>
        /// Only orientation is copied: the small camera keeps its own focal point and distance and
        /// is placed against the outer direction of projection. For example, focal point (0,0,0),
        /// distance 10 and direction (0,0,-1) give position (0,0,10).
        /// </summary>
        private void CopyRotationToSmallRenderer()
        {
            vtkRenderer rendererBig = OutWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkRenderer rendererSmall = _smallRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkCamera cameraNormal = rendererBig.GetActiveCamera();
            vtkCamera cameraNavigation = rendererSmall.GetActiveCamera();
            double[] normal = cameraNormal.GetDirectionOfProjection();
            double[] viewUp = cameraNormal.GetViewUp();
            double dist = cameraNavigation.GetDistance();
            double[] focalPoint = cameraNavigation.GetFocalPoint();
            double[] position = new double[]
            { focalPoint[0] - dist * normal[0],
              focalPoint[1] - dist * normal[1],
              focalPoint[2] - dist * normal[2] };
            cameraNavigation.SetPosition(position[0], position[1], position[2]);
            cameraNavigation.SetViewUp(viewUp[0], viewUp[1], viewUp[2]);
            // Moving the camera changes depth extents, so the clipping range is recomputed to keep
            // the volume from being cut.
            rendererSmall.ResetCameraClippingRange();
        }

        private void RemoveVolumeFromSmallRenderer()
        {
            if (_smallRenderWindowControl != null && _smallRenderWindowControl.RenderWindow != null)
            {
                vtkRenderWindow renderWindow = _smallRenderWindowControl.RenderWindow;
                vtkRenderer renderer = renderWindow.GetRenderers().GetFirstRenderer();
                renderer.RemoveAllViewProps();
                renderWindow.Render();
            }
        }

        public void OnZoomChange()
        {
            if (_smallRenderWindowControl != null && _smallRenderWindowControl.RenderWindow != null)
            {
                if (OutWindowControl?.RenderWindow != null)
                {
                    // This re-arms the one-shot end handler and forces parallel projection on the
                    // outer camera before the rectangle is resized to the new zoom.
                    UpdateSmallRenderer();
                    EnableParellelProjection(OutWindowControl);
                    UpdateNavigationRect();
                    RefreshSmallRenderer();
                }
            }
        }

        public void OnReposition()
        {
            // Runs the same sync as a rotation, then repositions the rectangle and renders the
            // small renderer.
            OnRotation();
            UpdateNavigationRect();
            RefreshSmallRenderer();
        }
    }
}
