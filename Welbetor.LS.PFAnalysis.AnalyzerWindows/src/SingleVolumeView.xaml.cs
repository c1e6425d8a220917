/*
 * Hosts a VTK render window inside a WPF user control and turns view-model bindings into 3D volume
 * rendering. Dependency properties are bound to the view model in ConfigureBinding. Their change
 * callbacks build a VolumesData list from the channel, region, mixed or highlight data, pick an
 * IVolumeCreator from a factory, and then either update the current actor in place or swap in a
 * new actor and refit the camera. The interactor style, timestamp menu and zoom-to-cursor enabler
 * are set up lazily once the render control has been published to the view model. Several boolean
 * properties act as one-shot triggers that their callbacks clear after handling. The shared
 * VolumeViewConfig singleton is read throughout, and is changed briefly whenever a channel-only or
 * region-only creator is needed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Kitware.VTK;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.WPF.Helper;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Control.ViewTab;
using Point = System.Windows.Point;
using System.Windows.Automation.Peers;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Utility;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class SingleVolumeView : UserControl, IVolumeView
    {
        /// <summary>
        /// Works as a one-shot trigger. Setting it to true runs the reset, and the handler sets it
        /// back to false, which propagates to the view model through the two-way binding.
        /// </summary>
        public static readonly DependencyProperty ResetStatusProperty = DependencyProperty.Register("ResetStatus",
typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false, (o, e) => (o as SingleVolumeView)?.OnResetStatusChanged()));
        /// <summary>
        /// Bound two-way to the view model's ResetStatus. Reading and writing go through the
        /// dependency property, so each write that changes the value runs OnResetStatusChanged.
        /// </summary>
        public bool ResetStatus
        {
            get => (bool)GetValue(ResetStatusProperty);
            set => SetValue(ResetStatusProperty, value);
        }

        /// <summary>
        /// The callback runs on every change, including the false that it writes back at the end.
        /// On that second pass ResetStatus is false, so nothing happens. With a true value the
        /// order is: timestamps are cleared (All display only), clipping and cropping are reset,
        /// navigation is reset (All only), zoom goes back to its default, and then the trigger is
        /// cleared.
        /// </summary>
        private void OnResetStatusChanged()
        {
            if (ResetStatus)
            {
                if (_menuProvider != null)
                {
                    if (DisplayType.Equals(VolumeDisplayTypes.All))
                        _menuProvider.ClearAllTimeStamps();
                }
                ResetToolsToDefaultStatus();
                if (DisplayType.Equals(VolumeDisplayTypes.All))
                    ResetNavigationControlStatus();
                _zoomToCursorEnabler?.ResetZoomFactor();
                ResetStatus = false;
            }
        }
        /// <summary>
        /// The navigation control resets itself first. Turning EnableNavigationFeature off then
        /// runs OnEnabledNavigationFeatureChanged, where IsNavigationControlUpdateRequired now
        /// returns false, so no volume is refilled into the navigation control.
        /// </summary>
        private void ResetNavigationControlStatus()
        {
            if (_navFeatureControl != null)
            {
                _navFeatureControl.OnResetStatus();
                EnableNavigationFeature = false;
            }
        }
        /// <summary>
        /// Both tools are reset without checking RenderWindow, unlike the public ResetCropping and
        /// ResetClipping further down, which skip the call when no render window exists.
        /// </summary>
        private void ResetToolsToDefaultStatus()
        {
            ClippingTool.ClippingToolInstance.ResetClipping(_ssRenderWindowControl, ViewModel);
            CroppingTool.CroppingToolInstance.ResetCropping(_ssRenderWindowControl, ViewModel);
        }
        /// <summary>
        /// One wait-window service per view. ShowWaitWindowAsync shows it over _outerGrid, and
        /// CloseWaitWindow hides it after each volume build and on the highlight failure paths.
        /// </summary>
        private WaitWindowService _waitWindowHandler = new WaitWindowService();
        /// <summary>
        /// Adds the axis widget to the render control and removes it again, following IsAxisShown.
        /// </summary>
        private AxisTool _axisTool = new AxisTool();

        /// <summary>
        /// Becomes true once ConfigureZoomToCursorFeature has created the enabler. Later calls then
        /// return at once, so the enabler and its event subscription are created only once per
        /// view.
        /// </summary>
        private bool _isConfiguredZoomToCursorFeature = false;
        /// <summary>
        /// Zoom range for the spinner, from 1x to 32x.
        /// </summary>
        private static readonly decimal MinZoomValue = decimal.One;
        private static readonly decimal MaxZoomValue = 32;
        /// <summary>
        /// Created by ChangeInteractorStyle on its first call and handed to the zoom-to-cursor
        /// enabler. It is null before that, which is why OnStyleMouseMove checks it.
        /// </summary>
        private vtkInteractorStyleTrackballCamera _interactorStyle;
        /// <summary>
        /// Null until ConfigureZoomToCursorFeature runs. For that reason the zoom callers below
        /// either use null-conditional calls or test it before use.
        /// </summary>
        private IZoomToCursorEnabler _zoomToCursorEnabler = null;
        /// <summary>
        /// Set when IsAxisShown changes while no renderer exists. AddVolumeToRenderer replays the
        /// request, and OnAxisVisibilityChanged clears the flag once the state has been applied.
        /// </summary>
        private bool _isPendingAxisShow = false;
        /// <summary>
        /// Holds the host visibility saved when leaving a protocol or view tab, and restores it on
        /// return. Before the first save it holds the enum default, Visible.
        /// </summary>
        private Visibility _oldVisibilityState;
        /// <summary>
        /// Guards ConfigureTimeStampMenu so that the menu is attached to the render control only
        /// once.
        /// </summary>
        private bool isMenuConfigured = false;
        /// <summary>
        /// Created with the view. It serves the reset path, the menu attach in
        /// ConfigureTimeStampMenu and the timestamp refresh in OnLocationChanged.
        /// </summary>
        private ITimestampMenuProvider _menuProvider = new TimeStampFindingsHandler3D();
        /// <summary>
        /// Bindings are not created here. They are built in SingleVolumeView_DataContextChanged
        /// once a view model is present. The zoom spinner is limited to the same 1 to 32 range that
        /// the zoom constants define.
        /// </summary>
        public SingleVolumeView()
        {
            InitializeComponent();
            DataContextChanged += SingleVolumeView_DataContextChanged;
            _zoomFactorUI.NumericText.Min = MinZoomValue;
            _zoomFactorUI.NumericText.Max = MaxZoomValue;
        }

        /// <summary>
        /// Bound two-way to the view model's EnableNavigation property. A change refills or
        /// refreshes the navigation control when the other prerequisites hold.
        /// </summary>
        public static readonly DependencyProperty EnableNavigationFeatureProperty = DependencyProperty.Register(nameof(EnableNavigationFeature),
typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false, (o, e) => (o as SingleVolumeView)?.OnEnabledNavigationFeatureChanged()));
        public bool EnableNavigationFeature
        {
            get => (bool)GetValue(EnableNavigationFeatureProperty);
            set => SetValue(EnableNavigationFeatureProperty, value);
        }

        private void OnEnabledNavigationFeatureChanged()
        {
            UpdateNavigationControl();
        }

        private void UpdateNavigationControl()
        {
            if (IsNavigationControlUpdateRequired())
                FillVolumeToNavigatationControl();
        }

        /// <summary>
        /// Returns true only when navigation is enabled, the display type is All and the render
        /// control already holds a volume. In a compare view, whose display type is not All, it
        /// returns false, so none of the navigation calls guarded by it run.
        /// </summary>
        private bool IsNavigationControlUpdateRequired()
        {
            bool isFillPrerequisite = false;
            // The ?. makes volume null when there is no render control, so the All check below
            // also fails in that case.
            vtkVolume volume = _ssRenderWindowControl?.GetVolume();
            if (EnableNavigationFeature)
            {
                if (DisplayType.Equals(VolumeDisplayTypes.All) && volume != null)
                    isFillPrerequisite = true;
            }
            return isFillPrerequisite;
        }

        /// <summary>
        /// On the first fill the render control is attached to the navigation control. After that
        /// the navigation control is only told that the volume has changed.
        /// </summary>
        private void FillVolumeToNavigatationControl()
        {
            if (_navFeatureControl.OutWindowControl == null)
                _navFeatureControl.OutWindowControl = _ssRenderWindowControl;
            else
                _navFeatureControl.UpdateNavigationControlOnVolumeChange();
        }

        /// <summary>
        /// Null whenever DataContext is missing or is not a SingleVolumeViewModel.
        /// </summary>
        public SingleVolumeViewModel ViewModel => DataContext as SingleVolumeViewModel;

        /// <summary>
        /// Detaches only the volume that the render control reports through GetVolume, then renders
        /// so the cleared view shows at once. Lights and any other props in the renderer are left
        /// in place.
        /// </summary>
        private void RemoveVolumeFromRenderer()
        {
            vtkRenderer render = null;
            var rwc = _ssRenderWindowControl;
            if (rwc.RenderWindow == null)
                return;
            if (rwc != null)
                render = rwc.RenderWindow.GetRenderers().GetFirstRenderer();
            if (render != null)
            {
                vtkVolume tempVol = _ssRenderWindowControl.GetVolume();
                if (tempVol != null)
                    render.RemoveActor(tempVol);
                render.GetRenderWindow().Render();
            }
        }

        /// <summary>
        /// The volume is shown first. Writing SingleVolumeViewRWC afterwards pushes the render
        /// control to the view model through its OneWayToSource binding.
        /// </summary>
        private void OnChannelVolumeDataChanged(DependencyPropertyChangedEventArgs e)
        {
            ShowChannelData(e);
            SingleVolumeViewRWC = _ssRenderWindowControl;
        }

        /// <summary>
        /// There is no change callback. The value is copied into the view model when DataContext
        /// changes, and the volume paths read it on each build to choose factories and behaviour.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType",
typeof(VolumeDisplayTypes), typeof(SingleVolumeView), new PropertyMetadata(VolumeDisplayTypes.Invalid));
        /// <summary>
        /// Static, so all instances share it. It records the display type of the view that last
        /// received highlight data, or whose header was pressed while the view model reported no
        /// slider movement.
        /// </summary>
        public static VolumeDisplayTypes CurrentDisplayType = VolumeDisplayTypes.Invalid;

        /// <summary>
        /// The list is rebuilt from the current channel and region properties, not from the event
        /// argument, so a channel change hands both volumes to the creator together. The wait
        /// window is closed here and again by ShowVolume.
        /// </summary>
        private void ShowChannelData(DependencyPropertyChangedEventArgs e)
        {
            VolumesData list = CreateVolumesList();
            ShowVolume(list);
            CloseWaitWindow();
        }

        public VolumeDisplayTypes DisplayType
        {
            get => (VolumeDisplayTypes)GetValue(DisplayTypeProperty);
            set => SetValue(DisplayTypeProperty, value);
        }

        /// <summary>
        /// Passed to the compare-view factory so that creator selection can depend on which compare
        /// pane this is. It is also copied into the view model on DataContext change.
        /// </summary>
        public static readonly DependencyProperty TypeUsedInCompareViewProperty =
    DependencyProperty.Register("TypeUsedInCompareView",
typeof(CompareViewType),
typeof(SingleVolumeView),
new PropertyMetadata(CompareViewType.None));

        public CompareViewType TypeUsedInCompareView
        {
            get => (CompareViewType)GetValue(TypeUsedInCompareViewProperty);
            set => SetValue(TypeUsedInCompareViewProperty, value);
        }

        /// <summary>
        /// The creator is chosen before the try block. Only the build and render steps in
        /// ShowVolumeImp are covered by the finally.
        /// </summary>
        private void ShowVolume(VolumesData list)
        {
            IVolumeCreator volumeCreator = GetVolumeCreatorProxy(list);
            try
            {
                ShowVolumeImp(list, volumeCreator);
            }
            finally
            {
                // A volume that fails to build still closes the wait window.
                CloseWaitWindow();
            }
        }

        /// <summary>
        /// Internal, so other classes in the assembly can also dismiss this view's wait window.
        /// </summary>
        internal void CloseWaitWindow()
        {
            _waitWindowHandler.Hide();
        }

        private void ShowVolumeImp(VolumesData list, IVolumeCreator creator)
        {
            // Projection modes that are not volumetric (2D, slice, tile) leave nothing in the 3D
            // renderer, so any existing volume is removed and no volume is built.
            if (ViewModel.ProjectionType.ToString() == "TwoD" ||
                ViewModel.ProjectionType.ToString() == "Slice" ||
                ViewModel.FProjectionType.ToString() == "Tile")
            {
                RemoveVolumeFromRenderer();
                return;
            }

            // An update path runs when any entry is flagged IsUpdate with at least two slices. The
            // existing actor is refreshed in place instead of being rebuilt, so the camera is not
            // reset.
            if (list.Any(v => v != null && v.IsUpdate && v.NumberOfZSlices >= 2))
            {
                // Update receives the whole list, including entries not flagged IsUpdate. The
                // actor already in the renderer is refreshed, so a render is all that is needed
                // afterwards.
                creator.Update(list);
                // A ribbon tab switch may have hidden the host. An update makes it visible again
                // before rendering.
                if (_ssWinFromHost.Visibility != Visibility.Visible)
                    _ssWinFromHost.Visibility = Visibility.Visible;
                UpdateRenderer();
                // The navigation control refreshes its copy of the volume only when
                // IsNavigationControlUpdateRequired holds.
                UpdateNavigationControlVolume();
            }
            else
            {

                // Interactor style, timestamp menu and zoom-to-cursor are set up here once the
                // render control is published. Each of these methods guards itself, so repeated
                // calls have no further effect.
                if (SingleVolumeViewRWC != null)
                {
                    // Rewrites the property with the same control. The block is entered only after
                    // a change handler has already published the render control.
                    SingleVolumeViewRWC = _ssRenderWindowControl;
                    _ssWinFromHost.Visibility = Visibility.Visible;
                    ChangeInteractorStyle();
                    ConfigureTimeStampMenu();
                    ConfigureZoomToCursorFeature();

                }

                // A volume needs positive width and at least two Z slices to be renderable.
                // Otherwise the view and the navigation control are cleared.
                if (IsAnyDataValid(list))
                {
                    // Create returns a new actor. AddVolumeToRenderer removes the previous volume,
                    // adds this one and fits the camera to it.
                    vtkVolume volumeActor = creator.Create(list);
                    AddVolumeToRenderer(volumeActor, list);
                    UpdateNavigationControl();
                    // ResetVolume then also resets zoom and orientation, and raises pan and
                    // rotation events, so a freshly loaded volume starts from the default view.
                    ResetVolume();
                }
                else
                {
                    RemoveVolumeFromRenderer();
                    // The navigation control drops its volume only while it is visible, whatever
                    // the display type or navigation flag.
                    RemoveVolumeFromNavControlIfRequired();
                }
            }
        }

        /// <summary>
        /// Writing ImageScale reaches the spinner and, through the two-way binding,
        /// CurrentZoomFactor. The enabler is then also reset directly, because it is null-checked
        /// separately and may not exist yet.
        /// </summary>
        private void ResetZoomFactor()
        {
            ViewModel.ImageScale = 1.0;
            if (_zoomToCursorEnabler != null)
            {
                this._zoomToCursorEnabler.ResetZoomFactor();
            }
        }

        /// <summary>
        /// The timestamp menu is attached only once, and only for the "All" display type.
        /// </summary>
        private void ConfigureTimeStampMenu()
        {
            // Returns until the render control has been published, so the menu is never attached
            // to an unpublished control.
            if (SingleVolumeViewRWC == null)
                return;

            if (!isMenuConfigured)
            {
                // For other display types the flag stays false, so later calls test the display
                // type again.
                if (DisplayType.Equals(VolumeDisplayTypes.All))
                {
                    _menuProvider.AttachMenuOn(_ssRenderWindowControl, _ssWinFromHost);
                    isMenuConfigured = true;
                }
            }
        }

        /// <summary>
        /// This runs once per view. The enabler needs the trackball style created in
        /// ChangeInteractorStyle, so that method must run first. Perspective projection is forced
        /// because zoom-to-cursor works through the camera.
        /// </summary>
        private void ConfigureZoomToCursorFeature()
        {
            if (_isConfiguredZoomToCursorFeature)
                return;
            if (this._ssRenderWindowControl.RenderWindow == null)
                return;

            // The enabler gets the shared trackball style and the window's interactor, and then
            // the first renderer, whose camera it drives.
            vtkRenderWindowInteractor interactor = _ssRenderWindowControl.RenderWindow.GetInteractor();
            this._zoomToCursorEnabler = new ZoomToCursorEnabler(this._interactorStyle, interactor);
            this._zoomToCursorEnabler.ZoomValueChanged += OnZoomValueChangedFromEnabler;
            var renderer = _ssRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkCamera cam = renderer.GetActiveCamera();
            cam.SetParallelProjection(0);
            _zoomToCursorEnabler.SetRenderer(renderer);
            this._isConfiguredZoomToCursorFeature = true;
        }

        /// <summary>
        /// Receives zoom changes made with the mouse through the enabler. Writing CurrentZoomFactor
        /// carries the value to ImageScale and the spinner. The navigation control is then told
        /// about the zoom if navigation is active.
        /// </summary>
        private void OnZoomValueChangedFromEnabler(object sender, double zoomValue)
        {
            this.CurrentZoomFactor = zoomValue;
            if (IsNavigationControlUpdateRequired())
            {
                this._navFeatureControl.OnZoomChange();
            }
        }

        /// <summary>
        /// Nothing is shown for a view that is not loaded or not visible.
        /// </summary>
        private void ShowWaitWindowAsync()
        {
            if (!this.IsLoaded || !this.IsOnTheScreen())
                return;

            _waitWindowHandler.Show(_outerGrid);
        }

        private bool IsOnTheScreen()
        {
            SingleVolumeView view = this;
            if (!view.IsVisible)
                return false;

            return this.IsDescendantOf(Application.Current.MainWindow) || view.IsVisible;
        }

        /// <summary>
        /// A single trackball style is created and reused. MouseMoveEvt is hooked so that compare
        /// views can raise pan and rotation events for synchronisation.
        /// </summary>
        private void ChangeInteractorStyle()
        {
            // Only the first call creates and installs the style. Later calls return here, so
            // MouseMoveEvt is subscribed only once.
            if (_interactorStyle != null)
                return;
            _interactorStyle = vtkInteractorStyleTrackballCamera.New();
            vtkRenderWindowInteractor interactor =
                this._ssRenderWindowControl.RenderWindow.GetInteractor();

            _interactorStyle.MouseMoveEvt += OnStyleMouseMove;
            interactor.SetInteractorStyle(this._interactorStyle);
        }

        /// <summary>
        /// Returns without forwarding the move when no style or no render window exists.
        /// </summary>
        private void OnStyleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this._interactorStyle == null)
                return;
            if (_ssRenderWindowControl.RenderWindow == null)
                return;

            if (!DisplayType.Equals(VolumeDisplayTypes.All))
            {
                // State 2 is taken as pan and state 1 as rotation. The events are raised only
                // outside the "All" display type, before the style's own OnMouseMove moves the
                // camera.
                if (this._interactorStyle.GetState() == 2)
                {
                    ViewModel?.RaisePanCompletedEvent();
                }
                if (this._interactorStyle.GetState() == 1)
                {
                    ViewModel?.RaiseRotationEvent();
                }
            }
            _interactorStyle.OnMouseMove();
        }

        /// <summary>
        /// Unlike FillVolumeToNavigatationControl, this only refreshes the volume that the
        /// navigation control already holds.
        /// </summary>
        private void UpdateNavigationControlVolume()
        {
            if (IsNavigationControlUpdateRequired())
                _navFeatureControl.UpdateVolume();
        }

        /// <summary>
        /// Gated only on the navigation control's visibility, not on EnableNavigationFeature or the
        /// display type.
        /// </summary>
        private void RemoveVolumeFromNavControlIfRequired()
        {
            if (this._navFeatureControl.IsVisible)
                _navFeatureControl.RemoveVolume();
        }

        /// <summary>
        /// For example, suppose DisplayType is MIXED and the pair has a region volume with one Z
        /// slice. The mixed check fails. If the channel volume has five entries in
        /// ZIndexImageDataMap, the compare factory is asked for a MIP creator. If the channel
        /// volume had only one entry, FakeVolumeCreator would be returned. Creators that are not
        /// MixedVolumeCreator are returned exactly as the factory produced them.
        /// </summary>
        private IVolumeCreator GetVolumeCreatorProxy(VolumesData list)
        {
            IVolumeCreator volumeCreator = null;
            volumeCreator = (DisplayType == VolumeDisplayTypes.All) ? GetVolumeCreatorInstance() : GetVolumeCreatorInstanceForCompareView();
            // When the factory returns a mixed creator but the pair is not a valid two-volume set,
            // this falls back to a creator that draws only the channel volume (list[0]). The
            // fallback is used only if that channel volume has at least two Z slices; otherwise
            // FakeVolumeCreator is kept.
            if (volumeCreator.GetType().Equals(typeof(MixedVolumeCreator)))
            {
                if (IsValidDataFromMixedVolume(list) == false)
                {
                    volumeCreator = new FakeVolumeCreator();
                    // Only a two-entry list can reach the channel-only fallback. Any other length
                    // keeps FakeVolumeCreator.
                    if (list.Count == 2)
                    {
                        if (DisplayType.Equals(VolumeDisplayTypes.MIXED) || DisplayType.Equals(VolumeDisplayTypes.All))
                        {
                            if (CheckIfChannelVolumeIsValid(list[0]))
                            {
                                if (DisplayType.Equals(VolumeDisplayTypes.MIXED))
                                {
                                    volumeCreator = CompareViewVolumeFactory.
                                              Instance.GetVolumeCreator(VolumeDisplayTypes.MIP, GetVolumeConfigObject(), TypeUsedInCompareView);
                                }
                                else if (DisplayType.Equals(VolumeDisplayTypes.All))
                                {
                                    // The shared config singleton is switched to "labelled off"
                                    // just long enough for the factory to pick a channel-only
                                    // creator, then restored. The restore must follow the factory
                                    // call, or other views would see the changed flag.
                                    var config = GetVolumeConfigObject();
                                    var isChannelVisible = config.IsLabelledActive;
                                    config.IsLabelledActive = false;
                                    volumeCreator = VolumeCreatorFactory.Instance.GetVolumeCreator(config);
                                    config.IsLabelledActive = isChannelVisible;
                                }

                            }

                        }
                    }
                }
            }
            return volumeCreator;
        }

        /// <summary>
        /// Counts slices by the entries in ZIndexImageDataMap, whereas IsAnyDataValid uses
        /// NumberOfZSlices. Null data, a width of zero or less, a missing map, or fewer than two
        /// entries all give false.
        /// </summary>
        private bool CheckIfChannelVolumeIsValid(VTKVolumeData data)
        {
            if (data != null)
            {
                if (data.Width <= 0)
                    return false;
                if (data.ZIndexImageDataMap == null)
                    return false;
                if (data.ZIndexImageDataMap.Count < 2)
                    return false;
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For example, a list of one volume, or of three, is never a valid mixed set, whatever its
        /// contents.
        /// </summary>
        private bool IsValidDataFromMixedVolume(VolumesData list)
        {
            // A valid mixed set means exactly two non-null volumes, each with positive width and
            // at least two Z slices. ZIndexImageDataMap is read without a null check here, unlike
            // in CheckIfChannelVolumeIsValid.
            return list.Count == 2 ? list.All(data => data != null && data.Width > 0 && data.ZIndexImageDataMap.Count >= 2) : false;
        }

        /// <summary>
        /// The compare factory receives the display type and TypeUsedInCompareView as well as the
        /// shared config. Two compare panes with the same display type may therefore get different
        /// creators.
        /// </summary>
        private IVolumeCreator GetVolumeCreatorInstanceForCompareView()
        {
            return CompareViewVolumeFactory.Instance.
                 GetVolumeCreator(DisplayType, GetVolumeConfigObject(), TypeUsedInCompareView);
        }

        /// <summary>
        /// For the All display type, the choice of creator depends only on the flags in the shared
        /// config.
        /// </summary>
        private IVolumeCreator GetVolumeCreatorInstance()
        {
            return VolumeCreatorFactory.Instance.GetVolumeCreator(GetVolumeConfigObject());
        }

        /// <summary>
        /// Looser than IsValidDataFromMixedVolume, since one usable entry is enough. For example, a
        /// channel volume with width 512 and 30 slices next to a null region volume passes. A list
        /// with only zero-width entries fails.
        /// </summary>
        private bool IsAnyDataValid(VolumesData list)
        {
            return list.Any(v => v != null && v.Width > 0 && v.NumberOfZSlices >= 2);
        }

        /// <summary>
        /// Redraws after an in-place update without touching the camera, so the user's current view
        /// is kept.
        /// </summary>
        private void UpdateRenderer()
        {
            _ssRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer().GetRenderWindow().Render();

        }

        /// <summary>
        /// Returns the process-wide config singleton, so a flag changed here is seen by every view
        /// until it is restored.
        /// </summary>
        private IVolumeViewConfig GetVolumeConfigObject()
        {
            return VolumeViewConfig.Instance;
        }


        /// <summary>
        /// Lighting is replaced with a single headlight, so the lighting follows the camera while
        /// rotating. Its intensity comes from the labelled data when present, and 1.0 otherwise.
        /// </summary>
        private void AddVolumeToRenderer(vtkVolume volumeActor, VolumesData list)
        {
            vtkRenderer render = null;
            var rwc = _ssRenderWindowControl;
            if (rwc != null)
                render = rwc.RenderWindow.GetRenderers().GetFirstRenderer();
            if (render != null)
            {
                // Automatic light creation is switched off so that VTK does not add its own
                // default light on top of the single headlight added below.
                render.AutomaticLightCreationOff();
                render.RemoveAllLights();

                // The previous volume is removed before the new one is added, so the renderer
                // holds at most one volume from this view.
                RemoveVolumeFromRenderer();
                var light = vtkLight.New();
                light.SetLightTypeToHeadlight();
                light.SetAmbientColor(1, 1, 1);
                if (list.LabelledData != null)
                    light.SetIntensity(list.LabelledData.LightIntensity);
                else
                    light.SetIntensity(1.0f);
                light.Modified();
                render.AddLight(light);

                // The volume is added only after the previous one has been removed and the new
                // light is in place.
                render.AddVolume(volumeActor);
                // GetActiveCamera creates a camera when the renderer has none, so ResetCamera
                // always has one to fit to the new bounds.
                render.GetActiveCamera();
                render.ResetCamera();
                // Setting multisampling to zero disables multisample anti-aliasing on the render
                // window before the first render of the new volume.
                rwc.RenderWindow.SetMultiSamples(0);
                rwc.RenderWindow.Render();
                vtkRenderWindowInteractor interactor = render.GetRenderWindow()?.GetInteractor();
                if (interactor != null)
                {
                    // The handler is removed before it is added, so repeated volume loads attach
                    // the click handler only once.
                    interactor.LeftButtonPressEvt -= OnMouseLeftButtonClick;
                    interactor.LeftButtonPressEvt += OnMouseLeftButtonClick;
                }
                // Axis visibility may have changed before a renderer existed. The pending request
                // is applied now.
                if (_isPendingAxisShow)
                {
                    OnAxisVisibilityChanged();
                }
            }

        }

        private void AddAxisToView(RenderWindowControl rwc)
        {
            _axisTool.AddAxisWidget(rwc);
        }

        /// <summary>
        /// Bindings are built first, then the view model receives DisplayType and
        /// TypeUsedInCompareView. Each new DataContext rebuilds the bindings against the new view
        /// model, because SetBinding replaces any earlier binding on the same property. A null
        /// DataContext leaves the existing bindings in place.
        /// </summary>
        private void SingleVolumeView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ConfigureBinding();
                ViewModel.DisplayType = DisplayType;
                ViewModel.TypeUsedInCompareView = TypeUsedInCompareView;
            }
        }

        #region RegionVolumeData
        /// <summary>
        /// The default value is a single empty VTKVolumeData instance shared by every
        /// SingleVolumeView through the metadata. Region data is therefore not null until a binding
        /// supplies null.
        /// </summary>
        public static readonly DependencyProperty RegionVolumeDataProperty = DependencyProperty.Register("RegionVolumeData",
           typeof(VTKVolumeData),
           typeof(SingleVolumeView),
           new FrameworkPropertyMetadata(new VTKVolumeData(), (o, e) => (o as SingleVolumeView)?.OnRegionVolumeDataChanged(e)));

        public VTKVolumeData RegionVolumeData
        {
            get => (VTKVolumeData)GetValue(RegionVolumeDataProperty);
            set => SetValue(RegionVolumeDataProperty, value);
        }

        /// <summary>
        /// The render control is published before the build, so the setup block in ShowVolumeImp
        /// runs on this call. The wait window is closed only by the finally in ShowVolume.
        /// </summary>
        private void OnRegionVolumeDataChanged(DependencyPropertyChangedEventArgs e)
        {
            SingleVolumeViewRWC = _ssRenderWindowControl;
            VolumesData list = CreateVolumesList();
            ShowVolume(list);
        }

        /// <summary>
        /// The channel volume is entry 0 and the region volume entry 1. GetVolumeCreatorProxy, the
        /// highlight reset and the clipping calls rely on that order.
        /// </summary>
        private VolumesData CreateVolumesList()
        {
            return new VolumesData(ChannelVolumeData, RegionVolumeData, false, (false));
        }

        /// <summary>
        /// Bindings are created against the view model after DataContext is set, because Source is
        /// captured once when each binding is created. SingleVolumeViewRWC is OneWayToSource so
        /// that the view model receives the render control.
        /// </summary>
        private void ConfigureBinding()
        {
            // Data inputs are bound OneWay. Most flags are TwoWay, so the one-shot triggers this
            // view clears are also cleared in the view model.
            CreateBinding(nameof(ChannelVolumeData), ChannelVolumeDataProperty, BindingMode.OneWay);
            CreateBinding(nameof(IsLabelledVolumeVisibile), IsLabelledVolumeVisibileProperty, BindingMode.TwoWay);

            CreateBinding(nameof(IsCroppingToolVisible), IsCroppingToolVisibleProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsClippingToolVisible), IsClippingToolVisibleProperty, BindingMode.TwoWay);

            CreateBinding(nameof(SingleVolumeViewRWC), SingleVolumeViewRWCProperty, BindingMode.OneWayToSource);
            CreateBinding(nameof(RegionVolumeData), RegionVolumeDataProperty, BindingMode.OneWay);
            CreateBinding(nameof(MixedVolumeData), MixedVolumeDataProperty, BindingMode.TwoWay);
            // Some source names differ from the view's own property names: EnableNavigation,
            // IsVMInitialized, EnabledAxisInRenderer and ImageScale are view-model names.
            CreateBinding("EnableNavigation", EnableNavigationFeatureProperty, BindingMode.TwoWay);
            CreateBinding(nameof(SelectedRibbonIndex), SelectedRibbonIndexProperty, BindingMode.TwoWay);
            CreateBinding("IsVMInitialized", IsVMReadyProperty, BindingMode.TwoWay);
            CreateBinding(nameof(HighlightVolume), HighlightVolumeDataProperty, BindingMode.TwoWay);
            CreateBinding(nameof(ShowWaitWindow), ShowWaitWindowProperty, BindingMode.TwoWay);
            CreateBinding(nameof(TabData), TabDataProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsResetHighlightVolume), IsResetHighlightVolumeProperty, BindingMode.TwoWay);
            CreateBinding("EnabledAxisInRenderer", IsAxisShownProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsResetMovieAutoplay), IsResetMovieAutoplayProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsResetClippingCropping), IsResetClippingCroppingProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsMovieStarted), IsMovieStartedVisibleProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsAutoPlayStarted), IsAutoPlayStartedVisibleProperty, BindingMode.TwoWay);
            CreateBinding("ImageScale", CurrentZoomFactorProperty, BindingMode.TwoWay);
            CreateBinding(nameof(ResetStatus), ResetStatusProperty, BindingMode.TwoWay);
            CreateBinding(nameof(BinningFactor), BinningFactorProperty, BindingMode.TwoWay);
            CreateBinding(nameof(PauseWaitWindow), PauseWaitWindowProperty, BindingMode.TwoWay);
        }
        #endregion

        #region BinningFactor
        /// <summary>
        /// Default 1 and no change callback. The view only carries the value through its binding.
        /// </summary>
        public static readonly DependencyProperty BinningFactorProperty = DependencyProperty.Register("BinningFactor",
            typeof(int), typeof(SingleVolumeView), new PropertyMetadata((int)1));
        public int BinningFactor
        {
            get => (int)GetValue(BinningFactorProperty);
            set => SetValue(BinningFactorProperty, value);
        }
        #endregion

        #region IsResetClippingCropping
        public static readonly DependencyProperty IsResetClippingCroppingProperty = DependencyProperty.Register("IsResetClippingCropping",
  typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false,
  (o, e) => (o as SingleVolumeView)?.OnResetClippingCropping()));

        public bool IsResetClippingCropping
        {
            get => (bool)GetValue(IsResetClippingCroppingProperty);
            set => SetValue(IsResetClippingCroppingProperty, value);
        }

        /// <summary>
        /// One-shot trigger. It is always cleared after being handled, even when the navigation
        /// condition does not hold.
        /// </summary>
        private void OnResetClippingCropping()
        {
            if (IsResetClippingCropping && EnableNavigationFeature && DisplayType == VolumeDisplayTypes.All)
            {
                _navFeatureControl.Reset3DTool();
            }
            // Writing false re-enters this callback. With the false value the condition fails, and
            // writing false again changes nothing, so the re-entry ends there.
            IsResetClippingCropping = false;
        }
        #endregion

        #region IsResetMovieAutoplay
        public static readonly DependencyProperty IsResetMovieAutoplayProperty = DependencyProperty.Register("IsResetMovieAutoplay",
typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false,
(o, e) => (o as SingleVolumeView)?.OnResetMovieAutoplay()));

        public bool IsResetMovieAutoplay
        {
            get => (bool)GetValue(IsResetMovieAutoplayProperty);
            set => SetValue(IsResetMovieAutoplayProperty, value);
        }

        /// <summary>
        /// Here the trigger is cleared on the view model, and the two-way binding carries the false
        /// back into this property.
        /// </summary>
        private void OnResetMovieAutoplay()
        {
            if (IsResetMovieAutoplay && EnableNavigationFeature && DisplayType == VolumeDisplayTypes.All)
            {
                ResetVolume();
            }
            ViewModel.IsResetMovieAutoplay = false;
        }
        #endregion

        #region IsAxisShown
        public static readonly DependencyProperty IsAxisShownProperty = DependencyProperty.Register("IsAxisShown",
typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false,
(o, e) => (o as SingleVolumeView)?.OnAxisVisibilityChanged()));

        public bool IsAxisShown
        {
            get => (bool)GetValue(IsAxisShownProperty);
            set => SetValue(IsAxisShownProperty, value);
        }

        /// <summary>
        /// With no renderer yet, the request is remembered and replayed by AddVolumeToRenderer.
        /// </summary>
        private void OnAxisVisibilityChanged()
        {
            // Renderer is null while the render control has no RenderWindow. The request is then
            // kept and applied later by AddVolumeToRenderer.
            if (Renderer == null)
            {
                _isPendingAxisShow = true;
                return;
            }
            if (IsAxisShown)
            {
                ShowAxisInRenderer();
            }
            else
            {
                HideAxisFromRenderer();
            }
            Renderer?.GetRenderWindow().Render();
            _isPendingAxisShow = false;
        }

        private void HideAxisFromRenderer()
        {
            this._axisTool.RemoveAxisWidget(_ssRenderWindowControl);
        }

        private void ShowAxisInRenderer()
        {
            this.AddAxisToView(_ssRenderWindowControl);
        }
        #endregion

        #region ShowWaitWindow
        public static readonly DependencyProperty ShowWaitWindowProperty = DependencyProperty.Register("ShowWaitWindow",
        typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false,
        (o, e) => (o as SingleVolumeView)?.HandleWaitWindow()));

        public bool ShowWaitWindow
        {
            get => (bool)GetValue(ShowWaitWindowProperty);
            set => SetValue(ShowWaitWindowProperty, value);
        }
        #endregion
        #region PauseWaitWindow
        public static readonly DependencyProperty PauseWaitWindowProperty = DependencyProperty.Register("PauseWaitWindow",
typeof(bool), typeof(SingleVolumeView), new PropertyMetadata(false,
(o, e) => (o as SingleVolumeView)?.HandlePuaseStateOfWaitWindow()));

        public bool PauseWaitWindow
        {
            get => (bool)GetValue(PauseWaitWindowProperty);
            set => SetValue(PauseWaitWindowProperty, value);
        }
        #endregion

        /// <summary>
        /// Each change maps directly to the service: true pauses it and false resumes it.
        /// </summary>
        private void HandlePuaseStateOfWaitWindow()
        {
            if(PauseWaitWindow)
                _waitWindowHandler.PauseService();
            else
                _waitWindowHandler.ResumeService();
        }

        /// <summary>
        /// One-shot trigger. The wait window is shown only when the view is loaded and visible, and
        /// the flag is then cleared.
        /// </summary>
        private void HandleWaitWindow()
        {
            if (ShowWaitWindow)
            {
                ShowWaitWindowAsync();
                // Clearing the flag re-enters HandleWaitWindow, which then finds it false and does
                // nothing.
                ShowWaitWindow = false;
            }
        }

        #region IsVMReady
        /// <summary>
        /// Bound to the view model's IsVMInitialized. It has no callback and is read only by
        /// OnRibbonIndexChanged.
        /// </summary>
        public static readonly DependencyProperty IsVMReadyProperty = DependencyProperty.Register("IsVMReady",
            typeof(bool), typeof(SingleVolumeView),
            new PropertyMetadata(false));

        public bool IsVMReady
        {
            get => (bool)GetValue(IsVMReadyProperty);
            set => SetValue(IsVMReadyProperty, value);
        }
        #endregion

        #region SelectedRibbonIndex
        /// <summary>
        /// Default -1. The callback fires only on an actual change of index, and it receives both
        /// the old and the new index in its event arguments.
        /// </summary>
        public static readonly DependencyProperty SelectedRibbonIndexProperty = DependencyProperty.Register("SelectedRibbonIndex",
            typeof(int), typeof(SingleVolumeView), new PropertyMetadata(-1,
            (o, e) => (o as SingleVolumeView)?.OnRibbonIndexChanged(e)));
        public int SelectedRibbonIndex
        {
            get => (int)GetValue(SelectedRibbonIndexProperty);
            set => SetValue(SelectedRibbonIndexProperty, value);
        }

        /// <summary>
        /// Tab switches save the host visibility and hide the WinForms host. The airspace rule in
        /// WPF would otherwise let the native render window draw over other tabs. When returning,
        /// the saved visibility is restored. Switches between the protocol tab and the view tab are
        /// ignored.
        /// </summary>
        private void OnRibbonIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!IsVMReady)
                return;

            if (Image3DLayoutHelper.IsViewChangeFromProtocolToView(e) || Image3DLayoutHelper.IsViewChangeFromViewToProtocol(e))
                return;

            if (Image3DLayoutHelper.WasOlderTabAProtocolOrViewTab(e))
            {
                _oldVisibilityState = _ssWinFromHost.Visibility;
                StopMovie();
                _ssWinFromHost.Visibility = Visibility.Hidden;
            }

            else if (Image3DLayoutHelper.IsNewTabProtocolOrView(e))
            {
                // If the host was already hidden when it was last left, any running movie is
                // stopped again before the saved state is restored.
                if (_oldVisibilityState == Visibility.Hidden)
                    StopMovie();
                _ssWinFromHost.Visibility = _oldVisibilityState;
            }
        }

        /// <summary>
        /// Only the All display type stops a movie, and only while IsMovieStarted is true.
        /// </summary>
        private void StopMovie()
        {
            if (DisplayType.Equals(VolumeDisplayTypes.All))
            {
                if (IsMovieStarted)
                {
                    StopMovieOperation();
                }
            }
        }

        private void StopMovieOperation()
        {
            ViewModel.StopMovieOperationOnRibbionIndexChanged();
        }

        #endregion
        #region MixedVolumeData
        /// <summary>
        /// Default null. A new value is rendered directly, without being merged with the channel or
        /// region data.
        /// </summary>
        public static readonly DependencyProperty MixedVolumeDataProperty = DependencyProperty.Register("MixedVolumeData",
 typeof(VolumesData), typeof(SingleVolumeView), new PropertyMetadata(null,
 (o, e) => (o as SingleVolumeView)?.OnMixedVolumeDataChanged(e)));

        public VolumesData MixedVolumeData
        {
            get => (VolumesData)GetValue(MixedVolumeDataProperty);
            set => SetValue(MixedVolumeDataProperty, value);
        }

        /// <summary>
        /// Null values are ignored, so clearing the mixed data leaves the last volume on screen.
        /// The list from the view model is shown as it arrives, not rebuilt from the channel and
        /// region properties.
        /// </summary>
        private void OnMixedVolumeDataChanged(DependencyPropertyChangedEventArgs e)
        {
            VolumesData newData = e.NewValue as VolumesData;
            if (newData == null)
                return;
            ShowVolume(newData);
            CloseWaitWindow();
        }
        #endregion

        private void CreateBinding(string sourceProperty, DependencyProperty dp, BindingMode mode)
        {
            Binding binding = new Binding(sourceProperty)
            {
                Mode = mode,
                Source = DataContext as SingleVolumeViewModel
            };

            BindingOperations.SetBinding(this, dp, binding);
        }

        #region IsLabelledVolumeVisibile
        /// <summary>
        /// No change callback. It only mirrors the view-model value.
        /// </summary>
        public static readonly DependencyProperty IsLabelledVolumeVisibileProperty = DependencyProperty.Register("IsLabelledVolumeVisibile",
typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false)));
        public bool IsLabelledVolumeVisibile
        {
            get => (bool)GetValue(IsLabelledVolumeVisibileProperty);
            set => SetValue(IsLabelledVolumeVisibileProperty, value);
        }
        #endregion
        #region IsCroppingToolVisible
        public static readonly DependencyProperty IsCroppingToolVisibleProperty = DependencyProperty.Register("IsCroppingToolVisible",
typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false,
    (o, e) => (o as SingleVolumeView)?.OnCroppingToolVisibilityChanged(e))));

        public bool IsCroppingToolVisible
        {
            get => (bool)GetValue(IsCroppingToolVisibleProperty);
            set => SetValue(IsCroppingToolVisibleProperty, value);
        }

        /// <summary>
        /// e.NewValue is a boxed bool, so Equals compares values, and exactly one of the two
        /// branches runs per change.
        /// </summary>
        private void OnCroppingToolVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
                CroppingToolEnable();
            if (e.NewValue.Equals(false))
                CroppingToolDisable();
        }
        #endregion
        #region IsClippingToolVisible
        public static readonly DependencyProperty IsClippingToolVisibleProperty = DependencyProperty.Register("IsClippingToolVisible",
typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false,
    (o, e) => (o as SingleVolumeView)?.OnClippingToolVisibilityChanged(e))));
        public bool IsClippingToolVisible
        {
            get => (bool)GetValue(IsClippingToolVisibleProperty);
            set => SetValue(IsClippingToolVisibleProperty, value);
        }
        private void OnClippingToolVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
                ClippingToolEnable();
            if (e.NewValue.Equals(false))
                ClippingToolDisable();
        }
        #endregion
        #region SingleVolumeViewRWC
        /// <summary>
        /// OneWayToSource binding: the view writes the render control and the view model reads it.
        /// ShowVolumeImp treats a non-null value as meaning that the control has been published.
        /// </summary>
        public static readonly DependencyProperty SingleVolumeViewRWCProperty = DependencyProperty.Register("SingleVolumeViewRWC",
            typeof(RenderWindowControl), typeof(SingleVolumeView), new PropertyMetadata(null));
        public RenderWindowControl SingleVolumeViewRWC
        {
            get => (RenderWindowControl)GetValue(SingleVolumeViewRWCProperty);
            set => SetValue(SingleVolumeViewRWCProperty, value);



        }
        #endregion

        #region ChannelVolumeData
        /// <summary>
        /// Like the region property, the default is a shared empty VTKVolumeData instance, so
        /// channel data is not null before the binding sets it.
        /// </summary>
        public static readonly DependencyProperty ChannelVolumeDataProperty = DependencyProperty.Register("ChannelVolumeData",
                                       typeof(VTKVolumeData),
                                       typeof(SingleVolumeView),
                                       new FrameworkPropertyMetadata(new VTKVolumeData(), (o, e) => (o as SingleVolumeView)?.OnChannelVolumeDataChanged(e)));
        public VTKVolumeData ChannelVolumeData
        {
            get => (VTKVolumeData)GetValue(ChannelVolumeDataProperty);
            set => SetValue(ChannelVolumeDataProperty, value);
        }

        #endregion
        #region Cropping Tool Methods
        /// <summary>
        /// The stop handler is subscribed on every enable, even when no render window exists and
        /// cropping was not started.
        /// </summary>
        public void CroppingToolEnable()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                CroppingTool.CroppingToolInstance.Cropping(_ssRenderWindowControl, this.ViewModel);
            }
            CroppingTool.CroppingToolInstance.CroppingStopped += StopCropping;
        }
        public void CroppingToolDisable()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                CroppingTool.CroppingToolInstance.RemoveCropping(_ssRenderWindowControl);
            }
        }

        /// <summary>
        /// Setting IsCroppingToolVisible to false runs OnCroppingToolVisibilityChanged, which calls
        /// CroppingToolDisable. The two-way binding also clears the view-model flag, and one
        /// subscription is then removed.
        /// </summary>
        private void StopCropping()
        {
            this.IsCroppingToolVisible = false;
            CroppingTool.CroppingToolInstance.CroppingStopped -= StopCropping;
        }

        #endregion
        #region Clipping Tool Methods
        /// <summary>
        /// Clipping is applied once for each non-null volume, channel first and then region. With
        /// the shared default instances, both calls run until the bindings supply real data or
        /// null.
        /// </summary>
        public void ClippingToolEnable()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                if (ChannelVolumeData != null)
                    ClippingTool.ClippingToolInstance.Clipping(_ssRenderWindowControl, ViewModel, ChannelVolumeData);
                if (RegionVolumeData != null)
                    ClippingTool.ClippingToolInstance.Clipping(_ssRenderWindowControl, ViewModel, RegionVolumeData);
            }
            ClippingTool.ClippingToolInstance.ClippingStopped += StopClipping;
        }

        /// <summary>
        /// Like StopCropping: clearing the property runs ClippingToolDisable through the callback,
        /// and then the handler is unsubscribed.
        /// </summary>
        private void StopClipping()
        {
            this.IsClippingToolVisible = false;
            ClippingTool.ClippingToolInstance.ClippingStopped -= StopClipping;
        }

        public void ClippingToolDisable()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                ClippingTool.ClippingToolInstance.RemoveClipping(_ssRenderWindowControl);
            }
        }




        #endregion
        #region Cropping And Clipping Reset Method
        /// <summary>
        /// Public reset entry points that do nothing when the render control has no render window
        /// yet.
        /// </summary>
        public void ResetCropping()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                CroppingTool.CroppingToolInstance.ResetCropping(_ssRenderWindowControl, this.ViewModel);
            }

        }
        public void ResetClipping()
        {
            if (_ssRenderWindowControl.RenderWindow != null)
            {
                ClippingTool.ClippingToolInstance.ResetClipping(_ssRenderWindowControl, this.ViewModel);
            }

        }
        #endregion

        #region ZoomFactor
        /// <summary>
        /// Bound two-way to the view model's ImageScale, default 1. Its callback turns each change
        /// into a zoom-in or zoom-out request.
        /// </summary>
        public static readonly DependencyProperty CurrentZoomFactorProperty = DependencyProperty.Register(
            "CurrentZoomFactor",
            typeof(double),
            typeof(SingleVolumeView),
            new PropertyMetadata((double)1,
            (o, e) => (o as SingleVolumeView)?.OnCurrentZoomFactorChanged(e)));
        public double CurrentZoomFactor
        {
            get => (double)GetValue(CurrentZoomFactorProperty);
            set => SetValue(CurrentZoomFactorProperty, value);
        }

        /// <summary>
        /// Zoom direction comes from comparing the old and new factor. Equal values produce no
        /// request, which prevents feedback loops with OnZoomValueChangedFromEnabler.
        /// </summary>
        private void OnCurrentZoomFactorChanged(DependencyPropertyChangedEventArgs e)
        {
            // The values round-trip through strings. If parsing fails, TryParse writes 0 rather
            // than keeping 1.0. For example, a change from 2 to 4 requests zoom in to 4, and a
            // change from 4 to 1 requests zoom out to 1.
            double oldZoomValue = 1.0;
            double.TryParse(e.OldValue.ToString(), out oldZoomValue);
            double newZoomValue = 1.0;
            double.TryParse(e.NewValue.ToString(), out newZoomValue);
            if (newZoomValue == oldZoomValue)
                return;

            if (newZoomValue > oldZoomValue)
            {
                _zoomToCursorEnabler?.RequestToZoomIn(newZoomValue);
            }
            else
            {
                _zoomToCursorEnabler?.RequestToZoomOut(newZoomValue);
            }
        }
        #endregion
        
        /// <summary>
        /// First renderer of the render window, or null before a window exists.
        /// </summary>
        private vtkRenderer Renderer
        {
            get
            {
                var renderWindow = _ssRenderWindowControl.RenderWindow;
                if (renderWindow != null)
                    return renderWindow.GetRenderers().GetFirstRenderer();
                return null;
            }
        }

        /// <summary>
        /// Runs on every left press on the interactor. Nothing happens unless cell info applies and
        /// a volume is shown. A new vtkVolumePicker is made per click, and a nonzero Pick result at
        /// the event's display position means something was hit.
        /// </summary>
        private void OnMouseLeftButtonClick(vtkObject sender, vtkObjectEventArgs e)
        {
            if (IsForCellInforFeature())
            {
                if (_ssRenderWindowControl.RenderWindow == null)
                    return;
                vtkRenderer render = _ssRenderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
                vtkVolume volume = _ssRenderWindowControl.GetVolume();

                if (volume != null)
                {
                    int[] mouseClickLocation = ((vtkRenderWindowInteractor)sender).GetEventPosition();
                    vtkVolumePicker picker = new vtkVolumePicker();
                    if (picker.Pick(mouseClickLocation[0], mouseClickLocation[1], 0, render) != 0)
                    {
                        GetRegionID(picker, volume);
                    }
                }
            }
        }


        /// <summary>
        /// Cell info is available in the "All" display only when labelled data is active and the
        /// channel is hidden, or always in the labelled display type.
        /// </summary>
        private bool IsForCellInforFeature()
        {
            // For example, in the All display with the channel visible and labels active, the
            // result is false and clicks do nothing.
            bool isValid = false;
            if (DisplayType.Equals(VolumeDisplayTypes.All))
            {
                var config = GetVolumeConfigObject();
                bool isChannelVisible = false;
                bool isLabelledActive = false;
                if (config != null)
                {
                    isChannelVisible = config.IsChannelVisible;
                    isLabelledActive = config.IsLabelledActive;
                }
                if (!isChannelVisible && isLabelledActive)
                    isValid = true;
            }
            else if (DisplayType.Equals(VolumeDisplayTypes.Lebelled))
                isValid = true;
            return isValid;
        }

        private void LogIfHitVolume(vtkCellPicker picker, double SpaceInZ, vtkVolume volume)
        {
            if (picker.GetViewProp() == volume)
            {
                // Same spacing-based slice computation as GetRegionID, but without the +1 offset.
                var zPos = Math.Ceiling(picker.GetMapperPosition()[2] / SpaceInZ);
            }
        }

        public static readonly DependencyProperty MouseMoveXProperty = DependencyProperty.Register("MouseMoveX",
   typeof(int), typeof(SingleVolumeView), new PropertyMetadata(0));

        #region MouseMoveX
        public int MouseMoveX
        {
            get => (int)GetValue(MouseMoveXProperty);
            set => SetValue(MouseMoveXProperty, value);
        }
        #endregion

        public static readonly DependencyProperty MouseMoveYProperty = DependencyProperty.Register("MouseMoveY",
              typeof(int), typeof(SingleVolumeView), new PropertyMetadata(0));
        #region MouseMoveY
        public int MouseMoveY
        {
            get => (int)GetValue(MouseMoveYProperty);
            set => SetValue(MouseMoveYProperty, value);
        }
        #endregion


        public static readonly DependencyProperty MouseMoveZIndexProperty = DependencyProperty.Register("MouseMoveZIndex",
                 typeof(int), typeof(SingleVolumeView), new PropertyMetadata(0));
        #region MouseMoveZIndex
        public int MouseMoveZIndex
        {
            get => (int)GetValue(MouseMoveZIndexProperty);
            set => SetValue(MouseMoveZIndexProperty, value);
        }
        #endregion

        #region Tab index
        public static readonly DependencyProperty TabDataProperty = DependencyProperty.Register("TabData",
                 typeof(int), typeof(SingleVolumeView), new PropertyMetadata(null));
        public int TabData
        {
            get => (int)GetValue(TabDataProperty);
            set => SetValue(TabDataProperty, value);
        }
        #endregion

        #region HighlightVolume
        public static readonly DependencyProperty HighlightVolumeDataProperty = DependencyProperty.Register("HighlightVolume",
                typeof(VolumesData),
                typeof(SingleVolumeView),
                new FrameworkPropertyMetadata(null, (o, e) => (o as SingleVolumeView)?.OnHighlightDataChanged()));

        public VolumesData HighlightVolume
        {
            get => (VolumesData)GetValue(HighlightVolumeDataProperty);
            set => SetValue(HighlightVolumeDataProperty, value);
        }

        /// <summary>
        /// Records this view's display type in the shared static before drawing, so other code sees
        /// which view took the highlight.
        /// </summary>
        private void OnHighlightDataChanged()
        {
            CurrentDisplayType = DisplayType;
            ShowHighLightVolume(HighlightVolume);
        }

        /// <summary>
        /// Unlike ShowVolumeImp, there is no projection-type check and no navigation update. The
        /// wait window is closed after a successful update or create, and before any exception from
        /// the creator is rethrown.
        /// </summary>
        private void ShowHighLightVolume(VolumesData list, IVolumeCreator volumeCreator = null)
        {
            // An explicit creator overrides the highlight factory. The reset path uses this to
            // redraw the plain volume.
            var creator = volumeCreator != null ? volumeCreator : HighlightVolumeFactory.Instance.GetCreator(GetVolumeConfigObject());
            if (list.Any(v => v != null && v.IsUpdate && v.NumberOfZSlices >= 2))
            {
                try
                {
                    creator.Update(list);
                }
                catch
                {
                    CloseWaitWindow();
                    throw;
                }
                UpdateRenderer();
                CloseWaitWindow();
            }
            else
            {
                if (IsAnyDataValid(list))
                {
                    vtkVolume volume = null;
                    if (list.Any(v => v != null))
                    {
                        try
                        {
                            volume = creator.Create(list);
                        }
                        catch
                        {
                            CloseWaitWindow();
                            throw;
                        }
                    }
                    // The host is made visible before the new actor is added and rendered.
                    _ssWinFromHost.Visibility = Visibility.Visible;
                    AddVolumeToRenderer(volume, list);
                    CloseWaitWindow();
                }
                else
                {
                    // Unlike ShowVolumeImp, the navigation control keeps its volume on this path.
                    RemoveVolumeFromRenderer();
                }
            }
        }

        /// <summary>
        /// For the "All" display type, a location change with no pending operation updates the
        /// timestamp overlay and redraws.
        /// </summary>
        private void OnLocationChanged(MeasurementWell arg1, int arg2, int arg3,
            int arg4, OperationType arg5)
        {
            // Reacts only in the All display type and only when the operation type is None.
            // ViewModel.GetTimeSpan supplies the value that the timestamp overlay shows before the
            // redraw.
            if (DisplayType.Equals(VolumeDisplayTypes.All) && arg5.Equals(OperationType.None))
            {
                if (_ssRenderWindowControl.RenderWindow != null)
                {
                    var timeSpan = ViewModel.GetTimeSpan();
                    _menuProvider.UpdateTimeStamp(timeSpan);
                    _ssRenderWindowControl.RenderWindow.Render();
                }
            }
        }

        #endregion

        #region IsResetHighlightVolume

        public static readonly DependencyProperty IsResetHighlightVolumeProperty = DependencyProperty.Register("IsResetHighlightVolume",
            typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false,
            (o, e) => (o as SingleVolumeView)?.OnIsResetHighlightVolumeChanged(e))));

        public bool IsResetHighlightVolume
        {
            get => (bool)GetValue(IsResetHighlightVolumeProperty);
            set => SetValue(IsResetHighlightVolumeProperty, value);
        }

        /// <summary>
        /// Rebuilds the plain volume after highlighting. When a channel volume exists it is shown
        /// with labelled rendering temporarily off. Otherwise, the region volume is shown with
        /// channel rendering temporarily off. The shared config flag is restored afterwards.
        /// </summary>
        private void OnIsResetHighlightVolumeChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only a true value acts. Clearing the flag inside a branch re-enters this callback
            // with false, which does nothing.
            if (e.NewValue.Equals(true))
            {
                var volumesData = CreateVolumesList();
                if (volumesData.Count() > 0)
                {
                    if (volumesData.Any(x => x != null))
                    {
                        if (volumesData[0] != null)
                        {
                            // Clearing IsUpdate makes ShowHighLightVolume take the create path, so
                            // a new plain actor replaces the highlighted one instead of updating
                            // it.
                            volumesData[0].IsUpdate = false;

                            var config = GetVolumeConfigObject();
                            var isLabelledActive = config.IsLabelledActive;
                            config.IsLabelledActive = false;
                            var volumeCreator = VolumeCreatorFactory.Instance.GetVolumeCreator(config);
                            ShowHighLightVolume(volumesData, volumeCreator);
                            ResetVolume();
                            IsResetHighlightVolume = false;

                            // Restored only after the volume has been drawn and ResetVolume has
                            // run, so the factory and drawing both see labelled rendering off.
                            config.IsLabelledActive = isLabelledActive;
                        }
                        else if (volumesData.Count() == 2 && volumesData[1] != null)
                        {
                            volumesData[1].IsUpdate = false;
                            var config = GetVolumeConfigObject();
                            var isChannelVisible = config.IsChannelVisible;
                            config.IsChannelVisible = false;
                            var volumeCreator = VolumeCreatorFactory.Instance.GetVolumeCreator(config);
                            ShowHighLightVolume(volumesData, volumeCreator);
                            ResetVolume();
                            IsResetHighlightVolume = false;

                            config.IsChannelVisible = isChannelVisible;
                        }

                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Active crop or clip boxes are reset before the camera reset, so both return to their
        /// initial state together.
        /// </summary>
        private void OnRepositionButtonClicked(object sender, RoutedEventArgs e)
        {
            if (IsCroppingToolVisible)
            {
                var cropping = CroppingTool.CroppingToolInstance;
                if(cropping != null && _ssRenderWindowControl.RenderWindow != null)
                    cropping.ResetCropping(_ssRenderWindowControl, ViewModel);
            }
                
            if (IsClippingToolVisible)
            {
                var clipping = ClippingTool.ClippingToolInstance;
                if(clipping != null && _ssRenderWindowControl.RenderWindow != null)
                    clipping.ResetClipping(_ssRenderWindowControl, ViewModel);
            }
                
            ResetVolume();
        }
        #region IsMovieStarted
        /// <summary>
        /// Bound to the view model's IsMovieStarted. Its callback locks or unlocks zoom.
        /// </summary>
        public static readonly DependencyProperty IsMovieStartedVisibleProperty = DependencyProperty.Register("IsMovieStarted",
typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false,
    (o, e) => (o as SingleVolumeView)?.IsMovieStartedVisibilityChanged(e))));
        public bool IsMovieStarted
        {
            get => (bool)GetValue(IsMovieStartedVisibleProperty);
            set => SetValue(IsMovieStartedVisibleProperty, value);
        }

        /// <summary>
        /// Zoom is locked only while a movie runs in auto mode.
        /// </summary>
        private void IsMovieStartedVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel.IsAutoMode && IsMovieStarted)
            {
                _zoomToCursorEnabler?.SetOperationEnableOrDisable(false);
                _zoomFactorUI.IsEnabled = false;
            }
            else
            {
                _zoomToCursorEnabler?.SetOperationEnableOrDisable(true);
                _zoomFactorUI.IsEnabled = true;
            }
        }

        #endregion
        #region IsAutoPlayStarted
        public static readonly DependencyProperty IsAutoPlayStartedVisibleProperty = DependencyProperty.Register("IsAutoPlayStarted",
typeof(bool), typeof(SingleVolumeView), (new FrameworkPropertyMetadata(false,
    (o, e) => (o as SingleVolumeView)?.IsAutoPlayStartedVisibilityChanged(e))));
        public bool IsAutoPlayStarted
        {
            get => (bool)GetValue(IsAutoPlayStartedVisibleProperty);
            set => SetValue(IsAutoPlayStartedVisibleProperty, value);
        }

        /// <summary>
        /// Zoom is disabled for the whole autoplay, whatever the auto mode. Whichever of this
        /// callback and the movie callback runs last decides the zoom state.
        /// </summary>
        private void IsAutoPlayStartedVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            bool isOperationEnabled = !IsAutoPlayStarted;
            _zoomToCursorEnabler?.SetOperationEnableOrDisable(isOperationEnabled);
            _zoomFactorUI.IsEnabled = isOperationEnabled;
        }

        /// <summary>
        /// Resets the zoom and then places the camera on the +Z axis looking at the origin with Y
        /// up, before ResetCamera fits the volume to the view. Linked views are notified through
        /// the pan and rotation events.
        /// </summary>
        private void ResetVolume()
        {
            if (_ssRenderWindowControl.GetVolume() != null)
            {
                //reset zoom factor
                ResetZoomFactor();

                vtkRenderer renderer = _ssRenderWindowControl.RenderWindow?.GetRenderers().GetFirstRenderer();
                if(renderer != null)
                  {
                    vtkCamera camera = renderer.GetActiveCamera();
                    // A position of (0,0,1) with the focal point at the origin gives a view
                    // direction of -Z. ResetCamera then moves the camera along that direction to
                    // fit the bounds.
                    camera.SetPosition(0.0, 0.0, 1.0);
                    camera.SetFocalPoint(.0, .0, .0);
                    camera.SetViewUp(0.0, 1.0, 0.0);
                    renderer.ResetCamera();
                    renderer.GetRenderWindow().Render();
                    if (ViewModel != null)
                    {
                        ViewModel.RaisePanCompletedEvent();
                        ViewModel.RaiseRotationEvent();
                    }
                    if (IsNavigationControlUpdateRequired())
                    {
                        this._navFeatureControl.OnReposition();
                    }
                }
            }
        }
        /// <summary>
        /// Like ResetVolume, but keeps the current camera orientation and only refits it.
        /// </summary>
        private void ResizeVolume()
        {
            if (_ssRenderWindowControl.GetVolume() != null)
            {
                //reset zoom factor
                ResetZoomFactor();

                vtkRenderer renderer = _ssRenderWindowControl.RenderWindow?.GetRenderers().GetFirstRenderer();
                if (renderer != null)
                {
                   renderer.ResetCamera();
                    renderer.GetRenderWindow().Render();
                    if (IsNavigationControlUpdateRequired())
                    {
                        this._navFeatureControl.OnReposition();
                    }
                }
            }
        }
        #endregion

        #region Mouse Click Evt
        /// <summary>
        /// The picker passed in is the vtkVolumePicker from the click handler, typed through its
        /// vtkCellPicker base.
        /// </summary>
        private void GetRegionID(vtkCellPicker picker, vtkVolume volume)
        {
            double bestZSpacing = FindZSpace(volume);
            int regionID = 0;

            LogIfHitVolume(picker, bestZSpacing, volume);

            MouseMoveX = picker.GetCellIJK()[0];
            MouseMoveY = picker.GetCellIJK()[1];
            // Converts the picked mapper Z position into a 1-based slice index by dividing by the
            // corrected Z spacing and adding one. For example, a mapper Z of 7.5 with spacing 2.5
            // gives ceil(3 + 1) = 4.
            MouseMoveZIndex = (int)(Math.Ceiling(picker.GetMapperPosition()[2] / bestZSpacing + 1.0));

            SingleVolumeViewModel vm = this.DataContext as SingleVolumeViewModel;


            VTKVolumeData data = null;
            var config = GetVolumeConfigObject();
            if (DisplayType.Equals(VolumeDisplayTypes.All))
            {

                if (config.IsLabelledActive)
                    data = RegionVolumeData;
            }
            else if (DisplayType.Equals(VolumeDisplayTypes.Lebelled))
            {
                data = RegionVolumeData;
            }

            if (data == null)
                return;

            // Region lookup uses the labelled volume's Height and Width. Data is set only when the
            // labelled volume is the one shown, so with no labelled data the method returns before
            // this point.
            regionID = vm.ProcessVolumeCellHit(MouseMoveX, MouseMoveY, MouseMoveZIndex, data.Height, data.Width);
            // For example, with a slice index of 2 in a ten-slice volume, the retries try 0
            // (skipped, below 1), then 1, 3 and 4, stopping at the first positive ID.
            if (regionID == -1)
            {
                // If the exact slice hits no region (-1), the lookup retries the two slices above
                // and below, in the order -2, -1, +1, +2. Only indexes from 1 to NumberOfZSlices
                // are tried, and the loop stops at the first positive region ID.
                foreach (var z in new[] { MouseMoveZIndex - 2, MouseMoveZIndex - 1, MouseMoveZIndex + 1, MouseMoveZIndex + 2 })
                {
                    if (regionID == -1 && z >= 1 && z <= data.NumberOfZSlices)
                        regionID = vm.ProcessVolumeCellHit(MouseMoveX, MouseMoveY, z, data.Height, data.Width);
                    if (regionID > 0)
                        break;
                }
            }
        }

        /// <summary>
        /// Z spacing for the click-to-slice conversion. A multi-volume takes the spacing of the
        /// first mixed entry; otherwise the region volume's spacing is used, and 1.0 is the
        /// fallback.
        /// </summary>
        private double FindZSpace(vtkVolume volume)
        {
            double bestZSpacing = 1.0;
            // MixedVolumeData is indexed without a null check here, so this branch relies on mixed
            // data having been set whenever a vtkMultiVolume is rendered.
            if (volume is vtkMultiVolume)
                bestZSpacing = MixedVolumeData[0].CorrectedZSpace;
            else if (RegionVolumeData != null)
                bestZSpacing = RegionVolumeData.CorrectedZSpace;
            return bestZSpacing;
        }
        #endregion
        #region ImageScale

        /// <summary>
        /// The spinner value is compared with the enabler's actual zoom within a 0.0001 tolerance,
        /// so rounding in the two-way binding does not trigger a redundant zoom.
        /// </summary>
        private void OnZoomFactorControlValueChanged(object sender, EventArgs e)
        {
            var renderWindow = _ssRenderWindowControl.RenderWindow;
            if (renderWindow == null || this._zoomToCursorEnabler == null)
                return;

            // For example, an ImageScale of 2.00005 against a current zoom of 2.0 differs by
            // 0.00005, which is within tolerance, so nothing happens. A value of 2.5 against 2.0
            // requests zoom in.
            double newZoomValue = this.ViewModel.ImageScale;
            double oldZoomValue = _zoomToCursorEnabler.QueryZoomFactor();
            if (CompareDoubleValues(newZoomValue, oldZoomValue, 0.0001))
                return;

            if (newZoomValue > oldZoomValue)
            {
                _zoomToCursorEnabler.RequestToZoomIn(newZoomValue);
            }
            else
            {
                _zoomToCursorEnabler.RequestToZoomOut(newZoomValue);
            }

            // Renders after the request so the new zoom shows at once.
            renderWindow.Render();
        }

        /// <summary>
        /// Inclusive check: a difference exactly equal to the tolerance counts as equal.
        /// </summary>
        public bool CompareDoubleValues(double a, double b, double tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }
        #endregion
        private void _headerGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Header presses update the shared current display type unless the view model reports
            // that the slider moved.
            if (!ViewModel.IsSliderMoved)
            {
                CurrentDisplayType = DisplayType;
            }
        }

        /// <summary>
        /// A running movie is stopped when the host area resizes.
        /// </summary>
        private void OnWindowsFormsHostGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                StopMovie();
            }
        }

        /// <summary>
        /// The volume is refitted on resize only at zoom 1.0, so a zoom the user has set is not
        /// lost.
        /// </summary>
        private void _canvasHostingWinFormsHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                // For example, at zoom 2.0 a resize leaves the camera alone. At exactly 1.0,
                // ResizeVolume refits the volume and resets the zoom again.
                if (ViewModel.ImageScale == 1.0)
                {
                    ResizeVolume();
                }
            }
        }
    }
}
