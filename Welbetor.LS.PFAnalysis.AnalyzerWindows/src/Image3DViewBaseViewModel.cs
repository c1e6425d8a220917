/*
 * Renders a 3D view of the Z-stack for the selected well, field and timepoint with Direct3D 11
 * through SlimDX, and shows the result in WPF through a D3DImage wrapper exposed as ImageSource.
 * The constructor creates the device, effect, index buffer, rasterizer states and a completion
 * query, then starts a background loop that sleeps on renderEvent. UpdateImage runs inline or on
 * the thread pool: GetVolumeData composes every chosen slice into one unmanaged BGRA buffer,
 * UpdateVolume turns it into a 3D texture, and InitViewItem sizes the cube vertex buffer and
 * render targets. Each frame Render_Main applies the queued pan and rotation to the camera and
 * draws the cube in two passes, first into a float offscreen texture and then into the shared
 * texture. The GraphicsDevice lock serializes drawing and loading, and updateImageLockObject,
 * loadImageEvent and stopUpdateImageEvent let a new load or Stop3DViewer interrupt a running one.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using SlimDX;
    using Matrix = SlimDX.Matrix;
    using SlimDX.Direct3D11;
    using SlimDX.DXGI;
    using PFDataModel = Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PF.ControlLibrary;
    using Welbetor.LS.PF.Common;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PF.Utility;
    using Welbetor.LS.PFAnalysis.Region;
    using System.Threading;
    using System.Windows.Interop;
    using Welbetor.LS.PFAnalysis.Image;
    using System.Threading.Tasks;
    using System.IO;
    using System.Runtime.InteropServices;

   
    #region 3D Overlayer Image Viewer ViewModel

    /// <summary>
    /// Dispose must be called to release the Direct3D device, the D3DImage wrapper and the three
    /// wait handles, and calling it also ends the background render loop.
    /// </summary>
    public class Image3DViewBaseViewModel : ViewModelBase, IDisposable, IImage3DViewBaseViewModel
    {
        #region Definition

        #region 定数

        /// <summary>
        /// Lower bound for ImageZScale and the value GetZScale returns when image size data is
        /// missing or the channel has fewer than two Z slices, so the cube never collapses to zero
        /// depth.
        /// </summary>
        private const float smallZScale = 0.01f;
        /// <summary>
        /// Relative path to the precompiled effect; InitD3D checks it with File.Exists and, when
        /// absent, leaves GraphicsDevice null so every GPU path in this class returns early.
        /// </summary>
        private const string effectFileName = "CPEffect.fxo";
        /// <summary>
        /// Passed to GetImageDic as resizeVal for every slice loaded into the volume.
        /// </summary>
        private const int resizeImage = 1280;
        /// <summary>
        /// Target number of slices; SetZStep divides Z_Max by it, so Z_Max 250 gives a step of
        /// ceil(2.5) = 3.
        /// </summary>
        private const int numImages = 100;

        #endregion

        #region フィールド

        /// <summary>
        /// Created and disposed on the UI thread in InitViewItem; its back buffer is SharedTexture
        /// and it is published as ImageSource.
        /// </summary>
        private PF.Utility.D3DImageSlimDX D3DImageContainer = null;
        // DeviceResource
        private SlimDX.Direct3D11.Device GraphicsDevice = null;
        /// <summary>
        /// Culls front faces; set for the Technique1 pass that writes into Tech1Buffer.
        /// </summary>
        private RasterizerState FrontRasterizerState = null;
        /// <summary>
        /// Culls back faces; set for the Technique2 pass that writes into SharedTexture.
        /// </summary>
        private RasterizerState BackRasterizerState = null;
        private Effect CPEffect = null;
        /// <summary>
        /// The Tag holds the double Z scale the cube was built with, which InitVertexBuffer1
        /// compares to decide whether to rebuild.
        /// </summary>
        private SlimDX.Direct3D11.Buffer VertexBuffer1 = null;
        private SlimDX.Direct3D11.Buffer IndexBuffer1 = null;
        private InputLayout VertexLayout1 = null;
        /// <summary>
        /// Created with the Shared option and B8G8R8A8 format so it can serve as the D3DImage back
        /// buffer; MainRenderTargetView draws into it.
        /// </summary>
        private Texture2D SharedTexture = null;
        /// <summary>
        /// Float RGBA offscreen target written by the first pass and bound to the effect variable
        /// Tech1Buffer for reading in the second pass.
        /// </summary>
        private Texture2D Tech1Buffer = null;
        /// <summary>
        /// Width x height x slice BGRA volume; recreated when any dimension changes, otherwise
        /// overwritten in place by UpdateVolume_Main.
        /// </summary>
        private Texture3D VolumeBuffer = null;
        private RenderTargetView MainRenderTargetView = null;
        private RenderTargetView Tech1RenderTarget = null;
        private ShaderResourceView Tech1BufferShaderResourceView = null;
        private ShaderResourceView VolumeBufferShaderResourceView = null;
        /// <summary>
        /// Event query ended after each frame; Render_Main polls it to wait for the GPU, and Render
        /// tests it before drawing again.
        /// </summary>
        private SlimDX.Direct3D11.Query RenderCompleteQuery = null;

        /// <summary>
        /// Lets the first wake of the render loop draw even when ForceRender is false; Render_Main
        /// clears it.
        /// </summary>
        private bool firstRender = true;
        /// <summary>
        /// Number of update requests blocked while a running load is told to stop; while above
        /// zero, further requests return at once, and stopUpdateImageEvent is set only when it is
        /// back to zero.
        /// </summary>
        private int waitUpdateVolumeCount = 0;

        /// <summary>
        /// Camera state: the target starts at the centre of the unit cube, and the eye is placed at
        /// camTarget - camDir * camDistance, so with distance -5 and direction (0,0,1) the eye
        /// starts at (0.5, 0.5, 5.5).
        /// </summary>
        private Vector3 camTarget = new Vector3(0.5f, 0.5f, 0.5f);
        private Vector3 camDir = new Vector3(0f, 0f, 1f);
        private Vector3 camUp = new Vector3(0f, -1f, 0f);
        private int camDistance = -5;

        /// <summary>
        /// Auto-reset, so each Set wakes the render loop exactly once.
        /// </summary>
        private AutoResetEvent renderEvent = new AutoResetEvent(false);
        /// <summary>
        /// Starts signaled; StopUpdateImage resets it when it interrupts a running load, and
        /// UpdateImage_Main's finally sets it, releasing the request that waits on it.
        /// </summary>
        private AutoResetEvent loadImageEvent = new AutoResetEvent(true);
        /// <summary>
        /// Manual-reset and initially set; UpdateImage resets it before the work starts and the
        /// last finishing update sets it, which is what Stop3DViewer waits for.
        /// </summary>
        private ManualResetEvent stopUpdateImageEvent = new ManualResetEvent(true);

        /// <summary>
        /// Guards isStop, doCreateImaging and waitUpdateVolumeCount, which the UI thread,
        /// thread-pool updates and Stop3DViewer all touch.
        /// </summary>
        private object updateImageLockObject = new object();
        /// <summary>
        /// Guards RotateMoveX and RotateMoveY between UpdateRotation adding to them and Render_Main
        /// taking and zeroing them.
        /// </summary>
        private object rotateLockObject = new object();

        private bool isCurrent = false;
        private int number;
        /// <summary>
        /// The IsCurrent setter invokes this delegate unconditionally, so it must be assigned
        /// before IsCurrent is set; Dispose sets it back to null.
        /// </summary>
        private Action initializeIsCurrent;
        private ImageLocationParameterViewModel imageLocationParameterViewModel;
        private PFDataModel.MeasurementBlock block;
        private Tuple<PFDataModel.SampleContainer, List<PFDataModel.MeasurementWell>> containerInfo;
        private PFDataModel.MeasurementWell selectWell;
        #endregion

        #endregion

        #region プロパティ

        #region Provider

        /// <summary>
        /// Read from the global AppProvider on every access; its ViewMeasurement supplies the
        /// block, protocol, images and view settings used throughout.
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        #endregion

        #region Provider

        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        #endregion

        #region IsCurrent

        /// <summary>
        /// The setter runs InitializeIsCurrent before storing the value, then notifies and raises
        /// CurrentChanged even when the value did not change.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                this.InitializeIsCurrent();
                isCurrent = value;
                RaisePropertyChanged("IsCurrent");

                CurrentChanged();
            }
        }

        #endregion

        #region Number

        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
                RaisePropertyChanged("Number");
            }
        }

        #endregion

        #region InitializeIsCurrent

        public Action InitializeIsCurrent
        {
            get
            {
                return initializeIsCurrent;
            }
            set
            {
                initializeIsCurrent = value;
            }
        }

        #endregion

        #region ImageLocationParameterViewModel

        public ImageLocationParameterViewModel ImageLocationParameterViewModel
        {
            get
            {
                return imageLocationParameterViewModel;
            }
            set
            {
                imageLocationParameterViewModel = value;
                RaisePropertyChanged("ImageLocationParameterViewModel");
            }
        }

        #endregion

        #region Block

        public PFDataModel.MeasurementBlock Block
        {
            get
            {
                return block;
            }
            set
            {
                block = value;
                RaisePropertyChanged("Block");
            }
        }

        #endregion

        #region ContainerInfo

        public Tuple<PFDataModel.SampleContainer, List<PFDataModel.MeasurementWell>> ContainerInfo
        {
            get
            {
                return containerInfo;
            }
            set
            {
                containerInfo = value;
                RaisePropertyChanged("ContainerInfo");
            }
        }

        #endregion

        #region FieldMapViewModel

        public FieldMapViewModel FieldMapViewModel
        {
            get
            {
                return fieldMapViewModel;
            }
            set
            {
                fieldMapViewModel = value;
                RaisePropertyChanged("FieldMapViewModel");
            }
        }

        #endregion

        #region SelectWell

        /// <summary>
        /// Also notifies SelectedWellID because that property is derived from this one.
        /// </summary>
        public PFDataModel.MeasurementWell SelectWell
        {
            get
            {
                return selectWell;
            }
            set
            {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
                RaisePropertyChanged("SelectedWellID");
            }
        }

        #endregion

        /// <summary>
        /// Returns 0 when no well is selected; the setter does nothing without ContainerInfo.
        /// </summary>
        public int SelectedWellID
        {
            get { return SelectWell == null ? 0 : SelectWell.WellID; }
            set
            {
                if(containerInfo == null)
                {
                    return;
                }

                // Looks the well up by ID in the container's well list only when the ID differs;
                // an unknown ID yields null, and two wells sharing the ID make SingleOrDefault
                // throw.
                if(SelectWell == null || SelectWell.WellID != value)
                {
                    SelectWell = containerInfo.Item2.SingleOrDefault(item => item.WellID == value);
                }
            }
        }


        #region Fmin Fmax Fcurrent

        /// <summary>
        /// F_Min, T_Min, F_Max and T_Max return the stored value only while no well is selected;
        /// with a selection they read the block or well instead.
        /// </summary>
        private int f_Min = 1;
        /// <summary>
        /// 開始視野
        /// </summary>
        public int F_Min
        {
            get
            {
                if (selectWell == null)
                {
                    return f_Min;
                }

                return block.FMin;
            }
        }

        #endregion

        #region Tmin Tmax Tcurrent

        private int t_Min = 1;
        /// <summary>
        /// 開始タイムポイント
        /// </summary>
        public int T_Min
        {
            get
            {
                if (selectWell == null)
                {
                    return t_Min;
                }

                return block.TMin;
            }
        }

        #endregion

        #region Zmin Zmax

        /// <summary>
        /// Z_Min and Z_Max each raise ZMinMax_Changed with both current bounds, so setting them one
        /// after the other fires it twice.
        /// </summary>
        private int z_Min = 1; // 最小スライスピッチ
        /// <summary>
        /// 開始Zスライス
        /// </summary>
        public int Z_Min
        {
            get { return z_Min; }
            set
            {
                z_Min = value;
                RaisePropertyChanged("Z_Min");

                this.ZMinMax_Changed(z_Min, z_Max);
            }
        }

        private int f_Max = 1;
        /// <summary>
        /// 終了視野
        /// </summary>
        public int F_Max
        {
            // With a well selected the well's FieldCount wins and the value stored by the setter
            // is ignored.
            get
            {
                if (selectWell == null)
                {
                    return f_Max;
                }

                return selectWell.FieldCount;
            }
            set
            {
                f_Max = value;
                RaisePropertyChanged("F_Max");
            }
        }

        private int t_Max = 1;
        /// <summary>
        /// 終了タイムポイント
        /// </summary>
        public int T_Max
        {
            // With a well selected this returns block.TMax regardless of what the setter stored.
            get
            {
                if (selectWell == null)
                {
                    return t_Max;
                }

                return block.TMax;
            }
            set
            {
                t_Max = value;
                RaisePropertyChanged("T_Max");
            }
        }

        private int z_Max = 1;
        /// <summary>
        /// 終了スライス
        /// </summary>
        public int Z_Max
        {
            get { return z_Max; }
            set
            {
                z_Max = value;
                RaisePropertyChanged("Z_Max");

                this.ZMinMax_Changed(z_Min, z_Max);
            }
        }

        private int f_Current = 1;

        public int F_Current
        {
            get { return f_Current; }
            set
            {
                // Raises change notification only for a real change.
                if (f_Current != value)
                {
                    f_Current = value;
                    RaisePropertyChanged("F_Current");
                }
            }
        }

        private int t_Current = 1;
        public int T_Current
        {
            get { return t_Current; }
            set
            {
                if (t_Current != value)
                {
                    t_Current = value;
                    RaisePropertyChanged("T_Current");
                }
            }
        }

        #endregion

        #region IsEnableT

        private bool isEnabledT = true;

        public bool IsEnabledT
        {
            get { return isEnabledT; }
            set
            {
                isEnabledT = value;
                RaisePropertyChanged("IsEnabledT");
            }
        }

        #endregion

        #region IsSyncModeFromUpdateImage

        /// <summary>
        /// Passed as isSync to UpdateImage by Initialize, ChangeLocation and
        /// ViewSetting_UpdateViewSettingParameter, and while true the load progress is hidden.
        /// </summary>
        private bool isSyncModeFromUpdateImage = false;
        public bool IsSyncModeFromUpdateImage
        {
            get { return isSyncModeFromUpdateImage; }
            set
            {
                isSyncModeFromUpdateImage = value;
                RaisePropertyChanged("IsSyncModeFromUpdateImage");
            }
        }

        #endregion

        #region ShouldStopUpdateImage

        /// <summary>
        /// Stop request flag: set by Stop3DViewer or StopUpdateImage, polled by GetVolumeData and
        /// UpdateVolume, which then throw StopException, and cleared in UpdateImage_Main's finally.
        /// </summary>
        private bool isStop = false;
        /// <summary>
        /// Locks on every access; StopUpdateImage uses the field directly because its caller
        /// already holds the same lock.
        /// </summary>
        private bool IsStop
        {
            get
            {
                lock (updateImageLockObject)
                {
                    return isStop;
                }
            }
            set
            {
                lock (updateImageLockObject)
                {
                    isStop = value;
                }
            }
        }

        #endregion

        #region DoCreateImaging

        /// <summary>
        /// True while UpdateImage_Main is loading; StopUpdateImage interrupts only when it is set.
        /// </summary>
        private bool doCreateImaging = false;
        public bool DoCreateImaging
        {
            get
            {
                lock (updateImageLockObject)
                {
                    return doCreateImaging;
                }
            }
            set
            {
                lock (updateImageLockObject)
                {
                    doCreateImaging = value;
                }
                // Notifications are raised outside the lock so bound UI code does not run while it
                // is held.
                RaisePropertyChanged("DoCreateImaging");
                RaisePropertyChanged("ShowLoadImageProgress");
            }
        }

        #endregion

        #region IsUpdateImage

        /// <summary>
        /// UpdateImage_Main returns at once while this is false; Initialize clears it during setup
        /// and restores it afterwards.
        /// </summary>
        private bool isUpdateImage = true;
        public bool IsUpdateImage
        {
            get
            {
                return isUpdateImage;
            }
            set
            {
                isUpdateImage = value;
                RaisePropertyChanged("IsUpdateImage");
            }
        }

        #endregion

        #region MaxProgressValue

        /// <summary>
        /// Set to null at the start of each update and then to the number of Z indices, so the
        /// progress display stays hidden until the total is known.
        /// </summary>
        private int? maxVolumeCount = 0;
        public int? MaxVolumeCount
        {
            get { return maxVolumeCount; }
            set
            {
                maxVolumeCount = value;
                RaisePropertyChanged("MaxVolumeCount");
                RaisePropertyChanged("ShowLoadImageProgress");
            }
        }
        #endregion
        #region ProgressValue

        private int? loadVolumeCount = 0;
        public int? LoadVolumeCount
        {
            get
            {
                return loadVolumeCount;
            }
            set
            {
                loadVolumeCount = value;
                RaisePropertyChanged("LoadVolumeCount");
                RaisePropertyChanged("ShowLoadImageProgress");
            }
        }
        #endregion

        /// <summary>
        /// True only for an asynchronous load in progress whose two counts are both non-null.
        /// </summary>
        public bool ShowLoadImageProgress
        {
            get
            {
                if (!this.IsSyncModeFromUpdateImage && DoCreateImaging)
                {
                    return (LoadVolumeCount.HasValue && MaxVolumeCount.HasValue);
                }

                return false;
            }
        }

        #region WindowWidth

        /// <summary>
        /// No code in this class changes the width or height, so both render targets are 2000 x
        /// 2000 and InitViewItem's size checks succeed once they exist.
        /// </summary>
        private int windowWidth = 2000;

        public int WindowWidth
        {
            get { return windowWidth; }
        }

        #endregion

        #region WindowHeight

        private int windowHeight = 2000;

        public int WindowHeight
        {
            get { return windowHeight; }
        }

        #endregion

        #region ImageSource
        /// <summary>
        /// 表示画像
        /// </summary>
        private ImageSource imageSource = null;
        /// <summary>
        /// The setter disposes the previous source when it is IDisposable before storing the new
        /// one.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return imageSource;
            }
            set
            {
                if (imageSource != null && imageSource is IDisposable)
                {
                    (ImageSource as IDisposable).Dispose();
                }
                this.imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }

        #endregion

        #region ImageWidth

        private int imageWidth = 0;
        public int ImageWidth
        {
            get { return imageWidth; }
            set
            {
                imageWidth = value;
                RaisePropertyChanged("ImageWidth");
            }
        }

        #endregion

        #region ImageHeight

        private int imageHeight = 0;
        public int ImageHeight
        {
            get { return imageHeight; }
            set
            {
                imageHeight = value;
                RaisePropertyChanged("ImageHeight");
            }
        }

        #endregion

        #region ImageSlice

        /// <summary>
        /// Number of slices in the current volume; Render_Main passes it to the shader as
        /// ZSliceCount.
        /// </summary>
        private int imageSlice = 0;
        public int ImageSlice
        {
            get { return imageSlice; }
            set
            {
                imageSlice = value;
                RaisePropertyChanged("ImageSlice");
            }
        }

        #endregion

        #region ImageScale

        /// <summary>
        /// スライスステップサイズ
        /// </summary>
        private int zStep = 1;

        /// <summary>
        /// A changed value starts an asynchronous reload but raises no PropertyChanged; SetZStep
        /// writes the field directly to avoid that reload.
        /// </summary>
        public int ZStep
        {
            get { return zStep; }
            set
            {
                if (zStep != value)
                {
                    zStep = value;
                    // Zスライスの更新
                    UpdateImage(false);
                }
            }
        }

        /// <summary>
        /// Largest Z index being loaded; GetVolumeData places slices relative to it so this Z lands
        /// in slot 0.
        /// </summary>
        private int viewMax_ZIndex = 0;
        public int ViewMax_ZIndex
        {
            get { return viewMax_ZIndex; }
            set
            {
                viewMax_ZIndex = value;
                RaisePropertyChanged("ViewMax_ZIndex");
            }
        }

        /// <summary>
        /// The getter clamps to smallZScale, so a computed scale of 0 (a single slice) reads as
        /// 0.01; the setter stores the raw value.
        /// </summary>
        private float imageZScale = smallZScale;
        public float ImageZScale
        {
            get
            {
                return (imageZScale > smallZScale ? imageZScale : smallZScale);
            }
            set
            {
                imageZScale = value;
                RaisePropertyChanged("ImageZScale");
            }
        }

        #endregion

        #region FOV

        /// <summary>
        /// Vertical field of view in radians for PerspectiveFovLH; ResetPosition restores 0.3.
        /// </summary>
        private float fOV = 0.3f;
        public float FOV
        {
            get { return fOV; }
            set { fOV = value; }
        }

        #endregion

        #region VolumeOpacity

        private float volumeOpacity = 0.7f;
        public float VolumeOpacity
        {
            get { return volumeOpacity; }
            set { volumeOpacity = value; }
        }

        #endregion

        #region VolumeIntensity

        private float volumeIntensity = 1;
        public float VolumeIntensity
        {
            get { return volumeIntensity; }
            set { volumeIntensity = value; }
        }

        #endregion

        #region SliceDistance

        /// <summary>
        /// Offset along the camera direction from the eye to the point sent to the shader as
        /// SlicePos.
        /// </summary>
        private float sliceDistance = 0f;
        public float SliceDistance
        {
            get { return sliceDistance; }
            set { sliceDistance = value; }
        }

        #endregion

        #region RotateMoveX

        /// <summary>
        /// Accumulated by UpdateRotation under rotateLockObject and consumed then zeroed by
        /// Render_Main.
        /// </summary>
        private int rotateMoveX = 0;
        public int RotateMoveX
        {
            get { return rotateMoveX; }
            set { rotateMoveX = value; }
        }

        #endregion
        #region RotateMoveY

        private int rotateMoveY = 0;
        public int RotateMoveY
        {
            get { return rotateMoveY; }
            set { rotateMoveY = value; }
        }

        #endregion

        #region CameraViewpointMoveX

        /// <summary>
        /// カメラ座標移動（X軸）
        /// </summary>
        private int cameraViewpointMoveX = 0;
        /// <summary>
        /// Pan deltas read and zeroed by Render_Main on the render thread; the lengths are divided
        /// by 2000 to get the move in cube units.
        /// </summary>
        public int CameraViewpointMoveX
        {
            get { return cameraViewpointMoveX; }
            set { cameraViewpointMoveX = value; }
        }

        #endregion

        #region CameraViewpointMoveY

        /// <summary>
        /// カメラ座標移動（Y軸）
        /// </summary>
        private int cameraViewpointMoveY = 0;
        public int CameraViewpointMoveY
        {
            get { return cameraViewpointMoveY; }
            set { cameraViewpointMoveY = value; }
        }

        #endregion

        #region ForceRender

        /// <summary>
        /// After the first frame the render loop draws only while this is true; UpdateRotation,
        /// ResetPosition and a finished update set it, and Render_Main and Stop3DViewer clear it.
        /// </summary>
        private bool forceRender = false;
        public bool ForceRender
        {
            get { return forceRender; }
            set { forceRender = value; }
        }

        #endregion

        #region ImageLocationControlVisibility

        /// <summary>
        /// 視野選択コントールの表示可否
        /// </summary>
        private Visibility imageLocationControlVisibility = System.Windows.Visibility.Hidden;
        public Visibility ImageLocationControlVisibility
        {
            get
            {
                return imageLocationControlVisibility;
            }
            set
            {
                imageLocationControlVisibility = value;
                RaisePropertyChanged("ImageLocationControlVisibility");
            }
        }

        #endregion
        #region ScrollBarVisibility

        private System.Windows.Controls.ScrollBarVisibility scrollBarVisibility = ScrollBarVisibility.Auto;

        public System.Windows.Controls.ScrollBarVisibility ScrollBarVisibility
        {
            get { return scrollBarVisibility; }
            set
            {
                scrollBarVisibility = value;
                RaisePropertyChanged("ScrollBarVisibility");
            }
        }

        #endregion

        #region ImageViewPropertyControlVisibility

        /// <summary>
        /// 画像表示物コントールの表示可否
        /// </summary>
        private Visibility imageViewPropertyControlVisibility = Visibility.Hidden;

        public Visibility ImageViewPropertyControlVisibility
        {
            get
            {
                return imageViewPropertyControlVisibility;
            }
            set
            {
                imageViewPropertyControlVisibility = value;
                RaisePropertyChanged("ImageViewPropertyControlVisibility");
            }
        }

        #endregion

        #region ContrastSettingViewModel
        /// <summary>
        /// コントラスト設定のViewModel
        /// </summary>
        private ContrastSettingViewModel3D contrastSettingViewModel = null;

        public ContrastSettingViewModel3D ContrastSettingViewModel
        {
            get { return contrastSettingViewModel; }
            set
            {
                contrastSettingViewModel = value;
            }
        }

        #endregion

        #region ViewImageSourceDic

        /// <summary>
        /// The setter disposes every previous image's Info, and its Data when present, before
        /// replacing the dictionary; assigning null releases them.
        /// </summary>
        private Dictionary<int, PFAnalysis.Model.ImageData> viewImageSourceDic = null;
        public Dictionary<int, PFAnalysis.Model.ImageData> ViewImageSourceDic
        {
            get
            {
                return this.viewImageSourceDic;
            }
            set
            {
                if (this.viewImageSourceDic != null)
                {
                    foreach (var image in this.viewImageSourceDic.Values)
                    {
                        image.Info.Dispose();
                        if (image.Data != null)
                        {
                            image.Data.Dispose();
                        }
                    }
                }
                this.viewImageSourceDic = value;
                RaisePropertyChanged("ViewImageSourceDic");
            }
        }
        #endregion

        #region ImageScale

        /// <summary>
        /// On change, forwards the scale to the region overlay and raises ImageScale_Changed with
        /// the current image width and height.
        /// </summary>
        private double imageScale = 0.5;
        public double ImageScale
        {
            get
            {
                return this.imageScale;
            }
            set
            {
                if (this.imageScale != value)
                {
                    this.imageScale = value;
                    RaisePropertyChanged("ImageScale");

                    this.RegionControlViewModel.Scale = value;

                    this.ImageScale_Changed(this, value, this.ImageWidth, this.ImageHeight);
                }
            }
        }

        #endregion
        
        #region PixelSize

        /// <summary>
        /// Computed on each read; Initialize raises its change notification after loading a block.
        /// </summary>
        public string PixelSize
        {
            get
            {
                return this.GetPixelSizeWithUnit();
            }
        }
        #endregion
                #region IntensityInfo

        private string intensityInfo = null;
        public string IntensityInfo
        {
            get
            {
                return this.intensityInfo;
            }
            set
            {
                this.intensityInfo = value;
                this.RaisePropertyChanged("IntensityInfo");
            }
        }

        #endregion
        #region MousePosition

        /// <summary>
        /// Placeholder shown while the mouse is outside the image; SetMouseInfo switches between it
        /// and "x, y".
        /// </summary>
        private string locationStr = "---, ---";
        public string LocationStr
        {
            get
            {
                return this.locationStr;
            }
            set
            {
                this.locationStr = value;
                this.RaisePropertyChanged("LocationStr");
            }
        }

        #endregion

        #region DataBaseRegionUpdateDic

        /// <summary>
        /// Built on first access with a single ImageView entry; the job index argument is not
        /// forwarded.
        /// </summary>
        private Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> dataBaseRegionUpdateDic = null;
        public Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> DataBaseRegionUpdateDic
        {
            get
            {
                if (this.dataBaseRegionUpdateDic == null)
                {
                    this.dataBaseRegionUpdateDic = new Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>>()
                    {
                        { ViewerTabSelection.ImageView, (regionSource, jobIndex, zIndex, timepoint) =>
                            {
                                this.UpdateRegionSetting(regionSource, zIndex, timepoint);
                            }
                        }
                    };
                }

                return this.dataBaseRegionUpdateDic;
            }
        }

        #endregion

        #region RegionControlViewModel

        private RegionControlViewModel regionControlViewModel = new RegionControlViewModel();

        /// <summary>
        /// RecviewRegoinpanel
        /// </summary>
        public RegionControlViewModel RegionControlViewModel
        {
            get
            {
                return this.regionControlViewModel;
            }
            set
            {
                this.regionControlViewModel = value;
                this.RaisePropertyChanged("RegionControlViewModel");
            }
        }
        /// <summary>
        /// Calls ScrollChangeToMoveRegion, which must have been assigned; Dispose clears it.
        /// </summary>
        public void MoveToSingleRegion(Rect rect)
        {
            this.ScrollChangeToMoveRegion(rect);
        }
        public Action<Rect> ScrollChangeToMoveRegion { get; set; }

        #endregion
        #region ViewType

        private ZTargetEnum viewZImageType = ZTargetEnum.INTENSITY;

        /// <summary>
        /// Set by Initialize from the protocol's Z target; TwoD makes SetZRange pin the range to
        /// 1..1.
        /// </summary>
        public ZTargetEnum ViewZImageType
        {
            get
            {
                return viewZImageType;
            }
            set
            {
                viewZImageType = value;
            }
        }

        #endregion

        /// <summary>
        /// Every event here starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<PFDataModel.MeasurementWell, int, int, int, ImageLocationControl.OperationType> Change_Location = (well, timepoint, field, z, type) => { };

        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();

        #region デジタルズーム１（オーバーオール表示用）
        public event Action<Image3DViewBaseViewModel, double, int, int> ImageScale_Changed = (Image3DViewBaseViewModel vm, double scale, int width, int heiht) => { };
        #endregion

        #region Jump Region

        public event Action<List<PFAnalysis.Model.JumpInfoItem>> JumpInfoItems_Changed = (item) => { };

        #endregion

        /// <summary>
        /// zStepの取れる最大、最小が変わった際に発火するイベント
        /// </summary>
        public event Action<int, int> ZMinMax_Changed = (min, max) => { };
        /// <summary>
        /// zstep が変更されたことを示すイベント
        /// </summary>
        public event Action<object, EventArgs> ZStep_Changed = (sender, e) => { };

        /// <summary>
        /// カレントが変更されたときに発火するイベント
        /// </summary>
        public event Action CurrentChanged = () => { };
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Image3DViewBaseViewModel()
        {
            // If the effect file is missing, InitD3D returns early and the instance works without
            // a device.
            InitD3D();
        }

        #endregion

        #region パブリック関数

        #region セットアップ

        /// <summary>
        /// 画像表示の初期化をおこなう
        /// </summary>
        /// <param name="isReset">情報の初期化をおこなうか</param>
        /// <param name="updateImage">画像の更新をおこなうか</param>
        public void Initialize(bool isReset = true, bool updateImage = true)
        {
            // Updates are disabled while state is rebuilt so any UpdateImage_Main that runs
            // meanwhile returns early; the finally restores the previous setting.
            bool temp = this.IsUpdateImage;
            this.IsUpdateImage = false;
            try
            {
                // グラフパネルのセットアップ
                Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                if(block != null)
                {
                    // The container and its wells are paired so SelectedWellID can look wells up
                    // in Item2.
                    this.ContainerInfo = new Tuple<PFDataModel.SampleContainer, List<PFDataModel.MeasurementWell>>(
                        WindowItemProvider.ViewMeasurement.Source.SampleContainer, block.WellList);

                    if (isReset)
                    {
                        // A reset selects the block's first well, or none when the block has no
                        // wells.
                        SelectWell = Block.WellList.Count > 0 ? block.WellList.First() : null;
                    }

                    T_Max = Block.TMax;
                }
                else
                {
                    // Without a block, selection and container are cleared and the time range
                    // falls back to 1.
                    ContainerInfo = null;
                    SelectWell = null;
                    T_Max = 1;
                }

                if (selectWell != null)
                {
                    F_Max = SelectWell.FieldCount;
                }

                if(isReset)
                {
                    F_Current = 1;
                    T_Current = 1;
                }

                // A protocol without Source maps to the enum value 0; otherwise the channel
                // setting's Z target is used.
                this.ViewZImageType = (ZTargetEnum)(WindowItemProvider.ViewMeasurement.Protocol.Source == null ? 0 :  (int)WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget);
                // The Z range must be set before the step because SetZStep derives the step from
                // Z_Max.
                SetZRange();
                SetZStep(numImages);

                this.RegionControlViewModel.Reset();

                this.RaisePropertyChanged("PixelSize");

                // 視野選択の初期化
                var ignoreFieldList = this.ImageLocationParameterViewModel == null ? null : this.ImageLocationParameterViewModel.GetIgnoreFieldList(SelectWell);
                // ChangeField is passed as the field map's callback so a field picked there
                // updates F_Current.
                this.FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, SelectWell, ignoreFieldList, F_Current, FieldMapViewModel.EMode.Single, this.ChangeField);
                ResetPosition();
            }
            finally
            {
                // The finally restores IsUpdateImage and starts the update even when setup throws.
                UIThreadUtil.DoEvents();

                IsUpdateImage = temp;
                if(updateImage)
                {
                    UpdateImage(IsSyncModeFromUpdateImage);
                }
            }
        }

        #endregion

        #region 3D描画初期化

        private void InitD3D()
        {
            // リソースファイルの確認
            if (!File.Exists(effectFileName))
            {
                // No effect file means no device, no buffers and no render loop.
                return;
            }

            // Requests a hardware device at feature level 11_0 with BGRA support.
            GraphicsDevice = new SlimDX.Direct3D11.Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport, new SlimDX.Direct3D11.FeatureLevel[] { SlimDX.Direct3D11.FeatureLevel.Level_11_0 });

            byte[] shaderBytecode = System.IO.File.ReadAllBytes(effectFileName);
            // The file holds compiled effect bytecode; the DataStream wraps the array as readable,
            // not writable.
            using (var stream = new SlimDX.DataStream(shaderBytecode, true, false))
            using (var bytecode = new SlimDX.D3DCompiler.ShaderBytecode(stream))
                this.CPEffect = new Effect(GraphicsDevice, bytecode);

            // The index buffer depends on nothing, so it is built once here; the vertex buffer
            // waits for the Z scale.
            InitIndexBuffer1();

            // The input layout is validated against the Technique1 Pass1 signature.
            this.VertexLayout1 = new InputLayout(GraphicsDevice, this.CPEffect.GetTechniqueByName("Technique1").GetPassByName("Pass1").Description.Signature, VertexContents.VertexElements);

            this.FrontRasterizerState = RasterizerState.FromDescription(
                                                                    GraphicsDevice,
                                                                    new RasterizerStateDescription()
                                                                    {
                                                                        CullMode = CullMode.Front,
                                                                        FillMode = FillMode.Solid,
                                                                    });
            this.BackRasterizerState = RasterizerState.FromDescription(
                                                                   GraphicsDevice,
                                                                   new RasterizerStateDescription()
                                                                   {
                                                                       CullMode = CullMode.Back,
                                                                       FillMode = FillMode.Solid,
                                                                   });

            // An Event query reports when the GPU has finished the commands issued before End.
            RenderCompleteQuery = new SlimDX.Direct3D11.Query(GraphicsDevice, new SlimDX.Direct3D11.QueryDescription(SlimDX.Direct3D11.QueryType.Event, QueryFlags.None));

            // The render loop runs on its own task and blocks on renderEvent until GraphicsDevice
            // becomes null.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Render();
            });
        }

        /// <summary>
        /// Returns true only when a new buffer was built, which tells InitViewItem to rebind input
        /// state.
        /// </summary>
        private bool InitVertexBuffer1(double z_scale = 1)
        {
            // The stored Tag is unboxed as double and compared exactly with the requested scale.
            if (this.VertexBuffer1 != null && (double)VertexBuffer1.Tag == z_scale)
            {
                return false;
            }

            if (this.VertexBuffer1 != null)
            {
                this.VertexBuffer1.Dispose();
            }
            // The cube spans 0..1 in X and Y and is centred on 0.5 in Z with depth z_scale; 0.2
            // gives Z from 0.4 to 0.6.
            float zSclaeMin = (float)(0.5 - z_scale / 2);
            float zSclaeMax = (float)(0.5 + z_scale / 2);

            // Eight corners whose Color repeats the position; the index buffer refers to them by
            // this order.
            this.VertexBuffer1 = DirectXHelper.CreateBuffer(
                                                            GraphicsDevice,
                                                            BindFlags.VertexBuffer,
                                                            new VertexContents[]{
                                                                             new VertexContents(){Position = new Vector3(0, 1, zSclaeMin), Color = new Vector3(0, 1, zSclaeMin)},
                                                                             new VertexContents(){Position = new Vector3(1, 1, zSclaeMin), Color = new Vector3(1, 1, zSclaeMin)},
                                                                             new VertexContents(){Position = new Vector3(1, 1, zSclaeMax), Color = new Vector3(1, 1, zSclaeMax)},
                                                                             new VertexContents(){Position = new Vector3(0, 1, zSclaeMax), Color = new Vector3(0, 1, zSclaeMax)},
                                                                             new VertexContents(){Position = new Vector3(0, 0, zSclaeMin), Color = new Vector3(0, 0, zSclaeMin)},
                                                                             new VertexContents(){Position = new Vector3(1, 0, zSclaeMin), Color = new Vector3(1, 0, zSclaeMin)},
                                                                             new VertexContents(){Position = new Vector3(1, 0, zSclaeMax), Color = new Vector3(1, 0, zSclaeMax)},
                                                                             new VertexContents(){Position = new Vector3(0, 0, zSclaeMax), Color = new Vector3(0, 0, zSclaeMax)}});

            this.VertexBuffer1.Tag = z_scale;

            return true;
        }

        /// <summary>
        /// Twelve triangles, two per cube face, 36 16-bit indices, matching the R16_UInt format and
        /// the DrawIndexed(36) calls.
        /// </summary>
        private void InitIndexBuffer1()
        {
            this.IndexBuffer1 = DirectXHelper.CreateBuffer(
                                                           GraphicsDevice,
                                                           BindFlags.IndexBuffer,
                                                           new short[]{
                                        3,1,0, //Face 0
                                        2,1,3, //Face 1
                                        0,5,4, //Face 2
                                        1,5,0, //Face 3
                                        3,4,7, //Face 4
                                        0,4,3, //Face 5
                                        1,6,5, //Face 6
                                        2,6,1, //Face 7
                                        2,7,6, //Face 8
                                        3,7,2, //Face 9
                                        6,4,5, //Face A
                                        7,4,6, //Face B
                                    });
        }

        /// <summary>
        /// Runs after each volume update under the GraphicsDevice lock and builds only what is
        /// missing or the wrong size.
        /// </summary>
        private void InitViewItem()
        {
            if (this.GraphicsDevice == null)
            {
                return;
            }

            // Input-assembler bindings persist on the immediate context, so they are reissued only
            // when the vertex buffer was replaced.
            if (this.InitVertexBuffer1(this.ImageZScale))
            {
                GraphicsDevice.ImmediateContext.InputAssembler.InputLayout = this.VertexLayout1;
                GraphicsDevice.ImmediateContext.InputAssembler.SetVertexBuffers(0, new SlimDX.Direct3D11.VertexBufferBinding(this.VertexBuffer1, VertexContents.SizeInBytes, 0));
                GraphicsDevice.ImmediateContext.InputAssembler.SetIndexBuffer(this.IndexBuffer1, Format.R16_UInt, 0);
                this.GraphicsDevice.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            }

            // The old D3DImage wrapper is detached and disposed on the UI thread, since D3DImage
            // belongs to the dispatcher thread, before the texture behind it is freed.
            if (this.SharedTexture == null || this.SharedTexture.Description.Width != WindowWidth || this.SharedTexture.Description.Height != WindowHeight)
            {
                ViewModelBase.ExecInSTAThread((Action)(() =>
                {
                    if (this.D3DImageContainer != null)
                    {
                        ImageSource = null;
                        ((D3DImage)this.D3DImageContainer).IsFrontBufferAvailableChanged -= new DependencyPropertyChangedEventHandler(OnIsFrontBufferAvailableChanged);
                        this.D3DImageContainer.Dispose();
                    }
                }));

                if (this.MainRenderTargetView != null)
                {
                    this.MainRenderTargetView.Dispose();
                }
                if (this.SharedTexture != null)
                {
                    this.SharedTexture.Dispose();
                }

                // Shared so the D3DImage wrapper can use it as its back buffer; it is bound as
                // both render target and shader resource.
                this.SharedTexture = new Texture2D(GraphicsDevice, new Texture2DDescription()
                {
                    BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                    Format = Format.B8G8R8A8_UNorm,
                    Width = this.WindowWidth,
                    Height = this.WindowHeight,
                    MipLevels = 1,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Default,
                    OptionFlags = ResourceOptionFlags.Shared,
                    CpuAccessFlags = CpuAccessFlags.None,
                    ArraySize = 1
                });

                this.MainRenderTargetView = new RenderTargetView(GraphicsDevice, this.SharedTexture);
                
                // A new wrapper is created on the UI thread, subscribed to front-buffer changes,
                // given the new texture and published as ImageSource before per-frame rendering
                // starts.
                ViewModelBase.ExecInSTAThread((Action)(() =>
                {
                    this.D3DImageContainer = new PF.Utility.D3DImageSlimDX();
                    ((D3DImage)this.D3DImageContainer).IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(OnIsFrontBufferAvailableChanged);
                    this.D3DImageContainer.SetBackBufferSlimDX(this.SharedTexture);

                    ImageSource = this.D3DImageContainer;
                    BeginRenderingScene();
                }));
            }

            // Rebuilt with its view and shader resource view whenever the size differs, disposing
            // the old three first.
            if (this.Tech1Buffer == null || this.Tech1Buffer.Description.Width != WindowWidth || this.Tech1Buffer.Description.Height != WindowHeight)
            {
                if (this.Tech1RenderTarget != null)
                {
                    this.Tech1RenderTarget.Dispose();
                }
                if (this.Tech1BufferShaderResourceView != null)
                {
                    this.Tech1BufferShaderResourceView.Dispose();
                }
                if (this.Tech1Buffer != null)
                {
                    this.Tech1Buffer.Dispose();
                }

                this.Tech1Buffer = new Texture2D(GraphicsDevice, new Texture2DDescription()
                {
                    BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                    Format = Format.R32G32B32A32_Float,
                    Width = this.WindowWidth,
                    Height = this.WindowHeight,
                    MipLevels = 1,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Default,
                    CpuAccessFlags = CpuAccessFlags.None,
                    ArraySize = 1
                });

                // テクスチャのShaderResourceView作る
                ShaderResourceViewDescription shaderResourceViewDescription = new ShaderResourceViewDescription()
                {
                    ArraySize = 1,
                    Dimension = ShaderResourceViewDimension.Texture2D,
                    ElementCount = 1,
                    Flags = ShaderResourceViewExtendedBufferFlags.None,
                    Format = this.Tech1Buffer.Description.Format,
                    MipLevels = 1,
                    MostDetailedMip = 0
                };

                // Binds the offscreen texture to the effect so the second pass can read what the
                // first wrote.
                this.Tech1BufferShaderResourceView = new ShaderResourceView(GraphicsDevice, this.Tech1Buffer, shaderResourceViewDescription);
                this.CPEffect.GetVariableByName("Tech1Buffer").AsResource().SetResource(this.Tech1BufferShaderResourceView);

                this.Tech1RenderTarget = new RenderTargetView(GraphicsDevice, this.Tech1Buffer);

                // Sets the first-pass target and a viewport covering the whole window size;
                // Render_Main switches targets per pass, and the viewport stays.
                GraphicsDevice.ImmediateContext.OutputMerger.SetTargets(this.Tech1RenderTarget);
                GraphicsDevice.ImmediateContext.Rasterizer.SetViewports(new SlimDX.Direct3D11.Viewport(0, 0, WindowWidth, WindowHeight, 0.0f, 1.0f));
            }
        }

        #endregion

        #region 3Dviewer

        /// <summary>
        /// 3D Viewerを停止
        /// </summary>
        public void Stop3DViewer()
        {
            // Runs the stop sequence inside a modal, topmost wait window owned by this view's
            // window.
            WaitTimeWindow window = new WaitTimeWindow();
            window.Owner = GetTargetWindow(this);
            window.Topmost = true;
            window.Title = "Stop 3D Viewer";

            // 3D Viewerを終了
            Action run = () =>
            {
                // Sets the stop flag polled by the loading loops and cancels any pending redraw
                // before waiting.
                IsStop = true;
                this.ForceRender = false;
                // Blocks until no update is running; the event starts set, so with nothing loading
                // this returns at once.
                stopUpdateImageEvent.WaitOne();

                // The 3D texture is dropped after the flag is cleared so the next update starts
                // from an empty volume.
                IsStop = false;

                // 3Dデータを破棄
                this.Dispose3DTextureItem();
            };

            window.ShowDialog(run);
        }

        #endregion

        #endregion

        #region 画像更新

        /// <summary>
        /// 画像を更新する
        /// </summary>
        /// <param name="isSync">画像の更新処理を同期しておこなうか</param>
        private void UpdateImage(bool isSync = false)
        {
            // Reset before queuing so Stop3DViewer waits even if the queued work has not started
            // yet.
            this.stopUpdateImageEvent.Reset();
            // Requests are collapsed: a running load is interrupted, one request waits for it, and
            // extras arriving meanwhile are dropped since the waiting one reads the selection when
            // it runs.
            Action<object> update = (context) =>
            {
                bool isStopWait = false;

                lock (this.updateImageLockObject)
                {
                    // Another request is already waiting for the running load to stop, so this one
                    // is dropped.
                    if (this.waitUpdateVolumeCount > 0)
                    {
                        return;
                    }

                    // Returns true only when a load is running, in which case this request counts
                    // itself as a waiter.
                    isStopWait = StopUpdateImage();

                    if (isStopWait)
                    {
                        this.waitUpdateVolumeCount++;
                    }
                }

                if (isStopWait)
                {
                    // Released by UpdateImage_Main's finally once the interrupted load has
                    // unwound.
                    this.loadImageEvent.WaitOne();

                    lock (this.updateImageLockObject)
                    {
                        this.waitUpdateVolumeCount--;
                    }
                }

                if (this.GraphicsDevice != null)
                {
                    // Holding the device lock keeps the render loop and other updates from using
                    // GPU resources during the load.
                    lock (this.GraphicsDevice)
                    {
                        UpdateImage_Main();

                        lock (this.updateImageLockObject)
                        {
                            // Only the last finishing request signals, so Stop3DViewer does not
                            // resume while another one is still queued.
                            if (this.waitUpdateVolumeCount == 0)
                            {
                                this.stopUpdateImageEvent.Set();
                            }
                        }
                    }
                }
            };

            if (isSync)
            {
                update(null);
            }
            else
            {
                // Asynchronous requests run on the thread pool, and the caller returns
                // immediately.
                ThreadPool.QueueUserWorkItem(new WaitCallback(update));
            }
        }

        /// <summary>
        /// The caller holds updateImageLockObject; it interrupts only a running load not already
        /// stopping, and resets loadImageEvent so the waiter blocks until that load finishes.
        /// </summary>
        private bool StopUpdateImage()
        {
            bool isStopWait = false;
            if (this.doCreateImaging && !this.isStop)
            {
                this.isStop = true;
                this.loadImageEvent.Reset();
                isStopWait = true;
            }

            return isStopWait;
        }

        /// <summary>
        /// 画像を更新する
        /// </summary>
        private void UpdateImage_Main()
        {
            // Nothing is loaded while updates are suspended or no device exists.
            if (!this.IsUpdateImage || this.GraphicsDevice == null)
            {
                return;
            }

            try
            {
                // Nulling the counts hides the progress until GetVolumeData knows the slice total.
                this.MaxVolumeCount = null;
                this.LoadVolumeCount = null;
                this.DoCreateImaging = true;
                // Flushes queued GPU work before the volume texture is replaced; the volume is
                // updated first because InitViewItem sizes the cube from the ImageZScale that
                // UpdateVolume sets.
                this.GraphicsDevice.ImmediateContext.Flush();
                // ボリュームの更新
                UpdateVolume();
                // 視点の更新
                InitViewItem();
            }
            catch (PFDataModel.StopException)
            {
                // NOP
            }
            catch (Exception ex)
            {
                // Any other failure is logged and swallowed, so the finally still resets the
                // flags.
                AppProvider.Current.Logger.Write(null, AlarmInfoDictionary.GetLogObject(LogDefineEnum.UNHANDLED_EXCEPTION, ex));
            }
            finally
            {
                // Under the lock: loading ends, a redraw is requested only when the load was not
                // stopped, the stop flag is cleared for the next request, and a waiting request is
                // released.
                lock (this.updateImageLockObject)
                {
                    DoCreateImaging = false;

                    if (IsStop == false) this.ForceRender = true;
                    IsStop = false;
                    this.loadImageEvent.Set();
                }
            }
        }

        #region ボリュームの更新

        /// <summary>
        /// Fetches the volume, publishes its size and Z scale, then clears, recreates or overwrites
        /// the 3D texture; the unmanaged buffer is freed in every case.
        /// </summary>
        private void UpdateVolume()
        {
            int width, height, slice;
            double zScale;
            IntPtr volumeData = IntPtr.Zero;

            try
            {
                // The returned buffer is owned here and freed in the finally.
                volumeData = this.GetVolumeData(resizeImage, out width, out height, out slice, out zScale);

                this.ImageWidth = width;
                this.ImageHeight = height;
                this.ImageSlice = slice;
                this.ImageZScale = (float)zScale;

                // No data or a stop request drops the texture and clears the view to opaque black
                // (SlimDX Color4 takes alpha first).
                if (volumeData == IntPtr.Zero || this.IsStop)
                {
                    this.Dispose3DTextureItem();
                    if (this.MainRenderTargetView != null)
                    {
                        this.GraphicsDevice.ImmediateContext.ClearRenderTargetView(this.MainRenderTargetView, new Color4(1, 0, 0, 0));
                    }
                }
                else if (this.VolumeBuffer == null || this.VolumeBuffer.Description.Width != width || this.VolumeBuffer.Description.Height != height || this.VolumeBuffer.Description.Depth != slice)
                {
                    // 3Dデータの初期化
                    this.Dispose3DTextureItem();
                    // A first volume or a size change needs a new texture; same-size data falls
                    // through to an in-place overwrite.
                    this.InitVolumeData(volumeData, width, height, slice);
                }
                else
                {
                    // 3Dデータの更新
                    UpdateVolume_Main(volumeData, width, height, slice);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Texture creation and UpdateSubresource copy the data, so the buffer can be freed
                // here.
                if (volumeData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(volumeData);
                }
                // A stop requested during the upload still surfaces as StopException after the
                // buffer is freed.
                if (this.IsStop)
                {
                    throw new PFDataModel.StopException();
                }
            }
        }

        private void InitVolumeData(IntPtr volumeData, int width, int height, int slice)
        {
            // Four bytes per voxel: 1280 x 1024 x 10 slices is 52,428,800 bytes.
            int szData = width * height * slice * 4;

            // 3Dデータ用のリソース作成
            Texture3DDescription desc = new Texture3DDescription()
                                            {
                                                Width = width,
                                                Height = height,
                                                Depth = slice,
                                                OptionFlags = ResourceOptionFlags.None,
                                                CpuAccessFlags = CpuAccessFlags.None,
                                                BindFlags = BindFlags.ShaderResource,
                                                Usage = ResourceUsage.Default,
                                                Format = Format.B8G8R8A8_UNorm,
                                                MipLevels = 1,
                                            };

            using (DataStream stream = new DataStream(volumeData, szData, false, false))
            {
                // Row pitch is 4 x width and slice pitch 4 x width x height, matching the tightly
                // packed buffer from GetVolumeData.
                this.VolumeBuffer = new Texture3D(GraphicsDevice, desc, new DataBox(4 * width, 4 * width * height, stream));
            }

            // 画像リソースの作成
            this.VolumeBufferShaderResourceView = new ShaderResourceView(GraphicsDevice, this.VolumeBuffer);

            // ３DデータをUVとして登録
            this.CPEffect.GetVariableByName("VolumeBuffer").AsResource().SetResource(this.VolumeBufferShaderResourceView);
        }

        /// <summary>
        /// Overwrites the whole texture from the same packed layout; the device lock is reentrant
        /// for the caller that already holds it.
        /// </summary>
        private void UpdateVolume_Main(IntPtr volumeData, int width, int height, int slice)
        {
            int szData = width * height * slice * 4;
            using (DataStream stream = new DataStream(volumeData, szData, false, false))
            {
                try
                {
                    lock (GraphicsDevice)
                    {
                        this.GraphicsDevice.ImmediateContext.UpdateSubresource(new DataBox(4 * width, 4 * width * height, stream), this.VolumeBuffer, 0);
                    }
                }
                catch (Exception)
                {
                    //NOP
                }
            }
        }

        #endregion

        #region ボリューム用データ取得

        /// <summary>
        /// Returns an AllocHGlobal buffer of slices laid out from highest Z down, or IntPtr.Zero
        /// with all outputs 0 when there is no source, no well or no slice with images.
        /// </summary>
        private IntPtr GetVolumeData(int resizeVal, out int width, out int height, out int slice, out double zScale)
        {
            width = 0;
            height = 0;
            slice = 0;
            zScale = 0;

            var imgLenth = 0;

            IntPtr volumeData = System.IntPtr.Zero;


            if (this.WindowItemProvider.ViewMeasurement.Source == null || this.SelectWell == null)
            {
                return volumeData;
            }

            // Snapshots the selection so changes made during the load do not mix slices from
            // different locations.
            var well = this.SelectWell;
            int field = this.F_Current;
            int time = this.T_Current;
            int step = this.ZStep;
            int min = this.Z_Min;
            int max = this.Z_Max;
            var i = 0;
            var checkZIndexList = GetCheckZIndex(min, max, step);
            // Records the largest Z and the slice total so offsets and progress can be computed
            // before any image arrives.
            this.ViewMax_ZIndex = checkZIndexList.Max();
            this.MaxVolumeCount = checkZIndexList.Count();
            this.LoadVolumeCount = 0;
            // Assigning null disposes the previous load's first-slice images.
            this.ViewImageSourceDic = null;
            // Contrast settings are computed from the first loaded slice and reused for every
            // later slice.
            Tuple<List<IScreenImageParameter>, List<int>> contrastParam = null;

            // Walks the Zs until one returns images; Zs with no images are skipped and their slots
            // keep the zero fill.
            for (; i < checkZIndexList.Count; i++)
            {
                if (this.IsStop)
                {
                    if (volumeData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(volumeData);
                    }
                    throw new PFDataModel.StopException();
                }

                int z = checkZIndexList[i];
                var imageDic = WindowItemProvider.ViewMeasurement.GetImageDic(well.Well.Column, well.Well.Row, field, time, z, resizeVal, false);

                if (imageDic != null && imageDic.Count > 0)
                {
                    var firstInfo = imageDic.FirstOrDefault();

                    width = firstInfo.Value.Data.Width;
                    height = firstInfo.Value.Data.Height;
                    slice = checkZIndexList.Count;
                    // The first image fixes width, height and Z scale for the whole volume, and
                    // the slice count is the number of Zs requested, not loaded.
                    zScale = this.GetZScale(firstInfo.Key, slice, width, height, firstInfo.Value.Info.Size);

                    // Bytes per slice: 1280 x 960 gives 4,915,200.
                    imgLenth = width * height * 4;
                    int buffSize = imgLenth * slice;
                    // The buffer is allocated only once, on the first Z that returns images, and
                    // it is sized from that image. Later slices are assumed to have the same width
                    // and height. The caller frees the buffer with FreeHGlobal. On stop, or when
                    // a later slice fails to load, this method frees it itself before throwing.
                    volumeData = Marshal.AllocHGlobal(buffSize);
                    // Zeroing the buffer leaves any slot never filled as all-zero pixels.
                    YImage.memset(volumeData, 0, buffSize);

                    // Slot = ceil((max - z) / step); for Z 1..11 step 3 the list holds 1, 4, 7, 10
                    // and 11, which map to slots 4, 3, 2, 1 and 0.
                    int index = (int)Math.Ceiling((double)(this.ViewMax_ZIndex - z) / step);

                    this.SetColorImageInPtr(imageDic, new IntPtr(volumeData.ToInt64() + imgLenth * index), ref contrastParam);
                    // 初回ロード時の情報を格納
                    i++;
                    // The first slice's dictionary is kept as ViewImageSourceDic rather than
                    // disposed; the loop index was advanced so the second loop starts at the next
                    // Z.
                    ViewImageSourceDic = imageDic;
                    this.LoadVolumeCount = LoadVolumeCount + 1;
                    break;
                }
            }

            // When the first loop found nothing, i equals the count here and the buffer stays
            // IntPtr.Zero.
            while (i < checkZIndexList.Count)
            {
                if (this.IsStop)
                {
                    if (volumeData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(volumeData);
                    }
                    throw new PFDataModel.StopException();
                }

                int z = checkZIndexList[i];
                try
                {
                    // 一時的に直接呼ぶ
                    var imageDic = WindowItemProvider.ViewMeasurement.GetImageDic(well.Well.Column, well.Well.Row, field, time, z, resizeVal, false);
                    // Same slot formula as the first slice, so each Z lands in its own layer
                    // regardless of load order.
                    int index = (int)Math.Ceiling((double)(this.ViewMax_ZIndex - z) / step);
                    SetColorImageInPtr(imageDic, new IntPtr(volumeData.ToInt64() + imgLenth * index), ref contrastParam);
                    // Each later slice's images are disposed once composited into the buffer.
                    MeasurementDataProvider.DisposeImageDic(imageDic);
                }
                catch
                {
                    // On failure the buffer is freed before rethrowing, since the caller never
                    // receives it.
                    Marshal.FreeHGlobal(volumeData);
                    throw;
                }
                // Progress advances after each Z, including ones whose images were missing.
                this.LoadVolumeCount = LoadVolumeCount + 1;
                i++;
            }

            return volumeData;
        }

        /// <summary>
        /// Composites one Z's channel images into a BGRA slice at dst; contrast parameters are
        /// created on first use and reused through the ref argument.
        /// </summary>
        private void SetColorImageInPtr(Dictionary<int, PFAnalysis.Model.ImageData> imageDic, IntPtr dst, ref Tuple<List<IScreenImageParameter>, List<int>> contrastParam)
        {
            if (contrastParam == null)
            {
                contrastParam = GetContrastParameter(imageDic);
            }

            var images = new List<IImage>();
            // Images are gathered in the parameter list's channel order; channels absent from this
            // slice are skipped.
            foreach (var chnumber in contrastParam.Item2)
            {
                if (imageDic.ContainsKey(chnumber))
                {
                    images.Add(imageDic[chnumber].Data);
                }
            }

            ScreenImageManager.SetImageData(dst, images, contrastParam.Item1, ScreenImageManager.OutputFormat.BGRA);
        }

        /// <summary>
        /// First updates each channel's contrast view model from these images on the UI thread,
        /// then builds parameters for the visible channels present in the images.
        /// </summary>
        private Tuple<List<IScreenImageParameter>, List<int>> GetContrastParameter(Dictionary<int, PFAnalysis.Model.ImageData> imageDic)
        {
            ChannelSetting chSetting = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
            var channelViewSettingList = this.WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(chSetting, this.block, true);
            // コントラストの取得
            foreach (var item in channelViewSettingList)
            {
                if (imageDic.ContainsKey(item.Item1.VirtualCh.Number))
                {
                    // Matches the channel's presentation view model by number; channels without
                    // one keep their stored contrast.
                    var prmVM = this.ContrastSettingViewModel.ChannelImagePresentationParams.SingleOrDefault(prm => prm.ChannelNumber == item.Item1.VirtualCh.Number);
                    if (prmVM != null)
                    {
                        ViewModelBase.ExecInSTAThread((Action)(() =>
                        {
                            prmVM.SetImageData(imageDic[item.Item1.VirtualCh.Number]);

                            // Auto channels take minimum and maximum contrast from the view model;
                            // manual ones refresh their histogram instead.
                            if (item.Item2.IsAuto)
                            {
                                int[] contrast = prmVM.GetContrast(item);
                                item.Item2.MinContrast = contrast[0];
                                item.Item2.MaxContrast = contrast[1];
                            }
                            else
                            {
                                prmVM.UpdateHistogram();
                                // ヒストグラム描画用だが、ここではコントラストの初期化に利用する
                                prmVM.UpdateHistogramPlotPoints();
                            }
                        }));
                    }
                }
            }
            var contrastParams = new List<IScreenImageParameter>();
            var vchNos = new List<int>();
            foreach (var item in channelViewSettingList)
            {
                // Only channels that are visible and present in this image set contribute a
                // parameter and a channel number, keeping both lists the same length.
                if (imageDic.ContainsKey(item.Item1.VirtualCh.Number) && item.Item2.IsVisible)
                {
                    // Auto channels are rendered with gamma 1; manual ones use their configured
                    // gamma.
                    contrastParams.Add(new ScreenImageParameter()
                    {
                        MinContrast = item.Item2.MinContrast,
                        MaxContrast = item.Item2.MaxContrast,
                        Gamma = item.Item2.IsAuto ? 1 : item.Item2.GammaValue,
                        Color = item.Item2.Color,
                        Mode = (int)item.Item2.ViewMode
                    });
                    vchNos.Add(item.Item1.VirtualCh.Number);
                }
            }

            return new Tuple<List<IScreenImageParameter>, List<int>>(contrastParams, vchNos);
        }

        /// <summary>
        /// Lists minZ, minZ+step, ... below maxZ, always appends maxZ, then orders by distance from
        /// the mean; step must be positive when minZ &lt; maxZ.
        /// </summary>
        private List<int> GetCheckZIndex(int minZ, int maxZ, int step)
        {
            var ret = new List<int>();
            double ave = 0;
            for (int i = minZ; i < maxZ; i += step)
            {
                ret.Add(i);
                ave += i;
            }

            // maxZ is added even when the step misses it, and when minZ >= maxZ it is the only
            // entry.
            ret.Add(maxZ);
            ave += maxZ;
            ave /= ret.Count;

            // OrderBy is stable, so Z 1..10 step 3 gives [1, 4, 7, 10], mean 5.5, loaded as 4, 7,
            // 1, 10.
            return ret.OrderBy(item => Math.Abs(item - ave)).ToList();
        }

        /// <summary>
        /// 画像サイズからビュポートのスケールを取得
        /// </summary>
        private double GetZScale(int chNumber, int slice, int imageWidth, int imageHeight, PFDataModel.ImageSize size)
        {
            // Returns the volume's physical depth divided by its larger physical side, falling
            // back to smallZScale when size data or Z slices are missing.
            if (size == null)
            {
                return (double)smallZScale;
            }

            var channel = ProtocolProvider.GetCanUseChannel(this.WindowItemProvider.ViewMeasurement.Protocol.Source, this.WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList)
                                      .SingleOrDefault(ch => ch.VirtualCh.Number == chNumber);
            if (channel == null || channel.MetaCh.ZScliceCount < 2)
            {
                return (double)smallZScale;
            }
            var sampleContainer = this.WindowItemProvider.ViewMeasurement.Source.SampleContainer;

            // An immersion refractive index of 0 makes the factor 0, which drives the result to 0
            // and the ImageZScale getter to its floor.
            double refrect = channel.MetaCh.ObjectiveLens.ImmersionRefractiveIndex == 0 ? 0 : 1 / channel.MetaCh.ObjectiveLens.ImmersionRefractiveIndex;
            // Depth = (slices - 1) x Z step x medium index / immersion index; 11 slices of 2 at
            // equal indices give 20.
            double realSlice = slice == 1 ? 0 : (channel.MetaCh.ZScliceCount - 1) * channel.MetaCh.ZStep * sampleContainer.MediumRefractiveIndex * refrect;

            double pixlSize = this.GetPixelSizeinUM();
            double ratio = (size is ResizeImageSize) ? ((size as ResizeImageSize).WidthRatio + (size as ResizeImageSize).HeightRatio) / 2 : 1f;
            // The larger side is scaled back to source pixels by the average resize ratio: 1280 at
            // ratio 0.5 and 0.2 per pixel gives 512, so 20 / 512 is about 0.039.
            double p = ((imageWidth > imageHeight) ? imageWidth : imageHeight) / ratio * pixlSize ;

            return realSlice / p ;
        }

        /// <summary>
        /// Prefers the pixel size for the edit protocol's channel setting; any exception reading it
        /// falls back to the block's per-micron value.
        /// </summary>
        private double GetPixelSizeinUM()
        {
            double value = 0;
            PFDataModel.MeasurementBlock block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            ChannelSetting chSetting = null;
            try
            {
                chSetting = this.GetChannelSetting();
            }
            catch
            {
            }
            if (chSetting == null)
            {
                value = MeasurementDataProvider.GetPixelSizePerMicro(block);
            }
            else
            {
                value = MeasurementDataProvider.GetPixelSize(block, chSetting);
            }

            return value;
        }

        /// <summary>
        /// Null when there is no edit protocol or it has no Source.
        /// </summary>
        private ChannelSetting GetChannelSetting()
        {
            if (this.WindowItemProvider.EditProtocol == null || this.WindowItemProvider.EditProtocol.Source == null) return null;

            return this.WindowItemProvider.EditProtocol.Source.ChannelSetting;
        }

        #endregion

        #region 描画

        /// <summary>
        /// WPF reports front-buffer loss and recovery through this event; per-frame rendering stops
        /// and restarts to match.
        /// </summary>
        private void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.D3DImageContainer == null) return;

            if (((D3DImage)this.D3DImageContainer).IsFrontBufferAvailable)
            {
                BeginRenderingScene();
            }
            else
            {
                StopRenderingScene();
            }
        }
        /// <summary>レンダリング開始</summary>
        private void BeginRenderingScene()
        {
            // The handler is removed before adding so it is never attached twice, and the back
            // buffer is set again after the front buffer returns.
            if (((D3DImage)this.D3DImageContainer).IsFrontBufferAvailable)
            {
                CompositionTarget.Rendering -= this.OnRendering;
                this.D3DImageContainer.SetBackBufferSlimDX(this.SharedTexture);
                CompositionTarget.Rendering += this.OnRendering;
            }
        }

        /// <summary>レンダリング停止</summary>
        private void StopRenderingScene()
        {
            CompositionTarget.Rendering -= this.OnRendering;
        }

        /// <summary>
        /// Called on every WPF frame; it wakes the render loop only on the first frame or while a
        /// redraw is pending.
        /// </summary>
        private void OnRendering(object sender, EventArgs e)
        {
            RenderStart();
        }
        /// <summary>強制レンダリングさせる</summary>
        private void ForceRenderStart()
        {
            // Marks a redraw pending and signals immediately instead of waiting for the next WPF
            // frame.
            ForceRender = true;
            RenderStart();
        }
        /// <summary>レンダリング開始</summary>
        private void RenderStart()
        {
            if (this.firstRender || this.ForceRender)
            {
                renderEvent.Set();
            }
        }

        /// <summary>
        /// Sleeps until signaled, exits when the device is gone, and after the first frame draws
        /// only when a redraw is pending and the previous frame's query has completed.
        /// </summary>
        private void Render()
        {
            do
            {
                // シグナル状態待機
                // シグナル状態になったら、リセットオートイベントが非シグナル状態に戻る
                renderEvent.WaitOne();

                // DisposeD3D nulls the device and then signals, so this is how the loop ends.
                if (this.GraphicsDevice == null) return;

                lock (this.GraphicsDevice)
                {
                    if (!this.firstRender)
                    {
                        // Inside the do-while, continue jumps to the device check and back to
                        // waiting.
                        if (!this.ForceRender || !this.GraphicsDevice.ImmediateContext.GetData<bool>(this.RenderCompleteQuery))
                        {
                            continue;
                        }
                    }

                    Render_Main();
                }
            } while (this.GraphicsDevice != null);
        }

        /// <summary>
        /// 画面を更新
        /// </summary>
        private void Render_Main()
        {
            //回転？移動？の処理
            this.firstRender = false;
            // Clearing ForceRender first lets a request that arrives during this frame schedule
            // another one.
            this.ForceRender = false;
            int tempCameraViewpointMoveX = this.CameraViewpointMoveX;
            int tempCameraViewpointMoveY = this.CameraViewpointMoveY;
            this.CameraViewpointMoveX = 0;
            this.CameraViewpointMoveY = 0;

            // The pan direction is camUp rotated about camDir by atan2(x, y); a move of (0, 100)
            // gives direction camUp, length 100 / 2000 = 0.05.
            double theta = Math.Atan2(tempCameraViewpointMoveX, tempCameraViewpointMoveY);
            Vector3 move = Vector4Extensions.ToVector3(Vector3.Transform(camUp, Quaternion.RotationAxis(camDir, (float)theta)));
            float fMove =(float) Math.Sqrt((tempCameraViewpointMoveX * tempCameraViewpointMoveX) + (tempCameraViewpointMoveY * tempCameraViewpointMoveY))/2000;

            this.camTarget += move * fMove;

            int tempRotateMoveX = 0;
            int tempRotateMoveY = 0;
            lock (rotateLockObject)
            {
                tempRotateMoveX = this.RotateMoveX;
                tempRotateMoveY = this.RotateMoveY;
                this.RotateMoveX = 0;
                this.RotateMoveY = 0;
            }

            // The rotation axis is camUp turned about camDir by atan2(-y, x), and the angle is the
            // move length / 400 radians, so (10, 0) turns about camUp by 0.025.
            double rotateTheta = Math.Atan2(-tempRotateMoveY, tempRotateMoveX);
            Vector3 axis = Vector4Extensions.ToVector3(Vector3.Transform(this.camUp, Quaternion.RotationAxis(camDir, (float)rotateTheta)));
            float angle = (float)Math.Sqrt((tempRotateMoveX * tempRotateMoveX)+(tempRotateMoveY * tempRotateMoveY)) / 400;
            Quaternion rotateMove = Quaternion.RotationAxis(axis, angle);

            // Both direction and up turn by the same quaternion, keeping them perpendicular.
            this.camDir = Vector4Extensions.ToVector3(Vector3.Transform(this.camDir, rotateMove));
            this.camUp = Vector4Extensions.ToVector3(Vector3.Transform(this.camUp, rotateMove));

            //レンダリング
            Vector3 camYDirX = -camDir * camDistance + camTarget;
            // The eye sits at camTarget - camDir x camDistance, five units along camDir from the
            // target; the projection aspect is height over width, with near 0.1 and far 100.
            Matrix ViewMat = Matrix.LookAtLH(camYDirX, this.camTarget, this.camUp);
            Matrix ProjectMat = Matrix.PerspectiveFovLH(FOV, (float)ImageHeight / (float)ImageWidth, 0.1f, 100.0f);

            this.CPEffect.GetVariableByName("ViewProjectionMatrix").AsMatrix().SetMatrix(ViewMat * ProjectMat);
            this.CPEffect.GetVariableByName("Opacity").AsScalar().Set(this.VolumeOpacity);
            this.CPEffect.GetVariableByName("Intensity").AsScalar().Set(this.VolumeIntensity);
            this.CPEffect.GetVariableByName("CameraDir").AsVector().Set(this.camDir);
            this.CPEffect.GetVariableByName("SlicePos").AsVector().Set(camYDirX + camDir * this.SliceDistance);
            this.CPEffect.GetVariableByName("ZScale").AsScalar().Set(this.ImageZScale);
            this.CPEffect.GetVariableByName("ZSliceCount").AsScalar().Set(this.ImageSlice);

            // First pass: front faces culled, Technique1 drawn into the cleared float target.
            this.GraphicsDevice.ImmediateContext.Rasterizer.State = this.FrontRasterizerState;
            this.GraphicsDevice.ImmediateContext.ClearRenderTargetView(this.Tech1RenderTarget, new Color4(1, 0, 0, 0));
            this.GraphicsDevice.ImmediateContext.OutputMerger.SetTargets(this.Tech1RenderTarget);

            this.CPEffect.GetTechniqueByName("Technique1").GetPassByName("Pass1").Apply(GraphicsDevice.ImmediateContext);
            GraphicsDevice.ImmediateContext.DrawIndexed(36, 0, 0);

            // Second pass: back faces culled, Technique2 drawn into the shared texture, reading
            // Tech1Buffer bound in InitViewItem.
            this.GraphicsDevice.ImmediateContext.Rasterizer.State = this.BackRasterizerState;
            this.GraphicsDevice.ImmediateContext.ClearRenderTargetView(this.MainRenderTargetView, new Color4(1, 0, 0, 0));
            this.GraphicsDevice.ImmediateContext.OutputMerger.SetTargets(this.MainRenderTargetView);

            this.CPEffect.GetTechniqueByName("Technique2").GetPassByName("Pass1").Apply(GraphicsDevice.ImmediateContext);
            GraphicsDevice.ImmediateContext.DrawIndexed(36, 0, 0);

            // The thread polls the query every 10 ms until the GPU is done, so WPF is never told
            // to present a half-drawn texture.
            GraphicsDevice.ImmediateContext.End(this.RenderCompleteQuery);

            //GPUが実行を完了するまで待機する
            while (!GraphicsDevice.ImmediateContext.GetData<bool>(this.RenderCompleteQuery))
            {
                System.Threading.Thread.Sleep(10);
            }
            // Invalidation runs on the UI thread because the D3DImage belongs to it.
            ViewModelBase.ExecInSTAThread((Action)(() =>
            {
                if (this.D3DImageContainer != null)
                {
                    this.D3DImageContainer.InvalidateD3DImage();
                }
            }));

            // A fresh query is issued so Render's check on the next wake has an event to test.
            GraphicsDevice.ImmediateContext.End(this.RenderCompleteQuery);
        }


        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="angle">角度</param>
        public void UpdateRotation(int angle)
        {
            // Converts an angle in degrees into a 10-unit rotation step: 0 adds (10, 0), 45 adds
            // (7, 7) after truncation, 90 adds (0, 10).
            int speed = 10;
            double radian = angle * Math.PI / 180d;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            lock (rotateLockObject)
            {
                this.RotateMoveX += (int)(speed * cos);
                this.RotateMoveY += (int)(speed * sin);
            }

            ForceRender = true;
        }


        /// <summary>
        /// カメラ座標位置の初期化
        /// </summary>
        public void ResetPosition()
        {
            // Without a device there is nothing to redraw, so the camera is left unchanged.
            if (this.GraphicsDevice != null)
            {
                this.camTarget.X = 0.5f;
                this.camTarget.Y = 0.5f;
                this.camTarget.Z = 0.5f;
                this.camDir.X = 0f;
                this.camDir.Y = 0f;
                this.camDir.Z = 1f;
                this.camUp.X = 0f;
                this.camUp.Y = -1f;
                this.camUp.Z = 0f;
                this.FOV = 0.3f;

                ForceRender = true;
            }
        }

        #endregion

        #region D4D/3Dデータ破棄

        /// <summary>
        /// D3Dリソースを破棄する
        /// </summary>
        private void DisposeD3D()
        {
            // Runs under the device lock so neither the render loop nor a load can use a resource
            // being released.
            if (this.GraphicsDevice == null) return;

            lock (this.GraphicsDevice)
            {
                Dispose3DTextureItem();

                if (this.VertexBuffer1 != null)
                {
                    this.VertexBuffer1.Dispose();
                    this.VertexBuffer1 = null;
                }
                if (this.VertexLayout1 != null)
                {
                    this.VertexLayout1.Dispose();
                    this.VertexLayout1 = null;
                }
                if (this.IndexBuffer1 != null)
                {
                    this.IndexBuffer1.Dispose();
                    this.IndexBuffer1 = null;
                }
                if (this.CPEffect != null)
                {
                    this.CPEffect.Dispose();
                    this.CPEffect = null;
                }
                if (this.MainRenderTargetView != null)
                {
                    this.MainRenderTargetView.Dispose();
                    this.MainRenderTargetView = null;
                }
                if (this.Tech1RenderTarget != null)
                {
                    this.Tech1RenderTarget.Dispose();
                    this.Tech1RenderTarget = null;
                }
                if (this.Tech1Buffer != null)
                {
                    this.Tech1Buffer.Dispose();
                    this.Tech1Buffer = null;
                }
                if (this.Tech1BufferShaderResourceView != null)
                {
                    this.Tech1BufferShaderResourceView.Dispose();
                    this.Tech1BufferShaderResourceView = null;
                }
                if (this.FrontRasterizerState != null)
                {
                    this.FrontRasterizerState.Dispose();
                    this.FrontRasterizerState = null;
                }
                if (this.BackRasterizerState != null)
                {
                    this.BackRasterizerState.Dispose();
                    this.BackRasterizerState = null;
                }
                if (this.SharedTexture != null)
                {
                    this.SharedTexture.Dispose();
                    this.SharedTexture = null;
                }
                if (this.RenderCompleteQuery != null)
                {
                    this.RenderCompleteQuery.Dispose();
                    this.RenderCompleteQuery = null;
                }
                if (this.GraphicsDevice != null)
                {
                    this.GraphicsDevice.Dispose();
                    this.GraphicsDevice = null;
                }
                // Signaling after the device is nulled wakes the render loop so it sees null and
                // returns; ForceRenderStart is used when the wrapper exists, otherwise the event
                // is set directly.
                if (this.D3DImageContainer != null)
                {
                    ForceRenderStart();
                }
                else
                {
                    this.renderEvent.Set();
                }
            }
        }

        /// <summary>
        /// 3D画像描画用Textureを破棄する
        /// </summary>
        private void Dispose3DTextureItem()
        {
            // The shader resource view is released before the texture it views.
            if (this.VolumeBufferShaderResourceView != null)
            {
                this.VolumeBufferShaderResourceView.Dispose();
                this.VolumeBufferShaderResourceView = null;
            }
            if (this.VolumeBuffer != null)
            {
                this.VolumeBuffer.Dispose();
                this.VolumeBuffer = null;
            }
        }

        #endregion

        /// <summary>
        /// Clears the flag and notifies without running InitializeIsCurrent or raising
        /// CurrentChanged.
        /// </summary>
        public void SetIsCurrentFalse()
        {
            isCurrent = false;
            RaisePropertyChanged("IsCurrent");
        }

        #endregion

        #region プライベート関数

        #region ZStep設定

        /// <summary>
        /// Zステップサイズ(最大面数)を設定
        /// </summary>
        private void SetZStep(double numImages)
        {
            // The step is ceil(Z_Max / numImages): Z_Max 100 gives 1 and Z_Max 101 gives 2; the
            // field is written directly so no reload starts.
            this.zStep = (int)Math.Ceiling(Z_Max / numImages);
            this.ZStep_Changed(this, null);
        }

        #endregion

        #region ZRange設定

        /// <summary>
        /// TwoD pins the range to 1..1; otherwise the block's range is used when a well is
        /// selected, and the current values are kept when none is.
        /// </summary>
        private void SetZRange()
        {
            switch (this.ViewZImageType)
            {
                case ZTargetEnum.TwoD:
                    Z_Min = 1;
                    Z_Max = 1;
                    break;
                default:
                    // Z_Max is set before Z_Min, so listeners first see the old minimum with the
                    // new maximum.
                    Z_Max = (selectWell == null) ? z_Max : block.ZMax;
                    Z_Min = (selectWell == null) ? z_Min : block.ZMin;
                    break;
            }
        }

        #endregion

        #region pixelsize取得

        private string GetPixelSizeWithUnit()
        {
            double size = 0.0d;
            if (this.WindowItemProvider.ViewMeasurement.MeasurementBlock != null)
            {
                // Formatted to two decimals with the unit; without a block the text reads 0.00.
                var chSetting = this.WindowItemProvider.EditProtocol.Source.ChannelSetting;
                size = MeasurementDataProvider.GetPixelSize(this.Block, chSetting);
            }

            return size.ToString("0.00") + " μm/pixel";
        }

        #endregion

        #region 視野変更内容の状態更新

        /// <summary>
        /// 視野変更内容を、自身のウィンドウの選択状態に反映させます
        /// </summary>
        /// <param name="well">変更後のウェル</param>
        /// <param name="timepoint">変更後のタイムポイント</param>
        /// <param name="field">変更後の視野</param>
        /// <param name="z">変更後のｚ</param>
        public void ChangeLocation(PFDataModel.MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Only differing values are assigned, avoiding needless notifications.
            if (this.SelectWell != well)
            {
                this.SelectWell = well;
            }

            if (this.T_Current != timepoint)
            {
                this.T_Current = timepoint;
            }

            if (this.F_Current != field)
            {
                this.F_Current = field;
            }

            // Well and Z changes refresh the field map with the well's ignore list; a field change
            // only moves its selection.
            if (type == ImageLocationControl.OperationType.Z || type == ImageLocationControl.OperationType.Well)
            {
                var ignoreFieldList = this.SelectWell == null || this.ImageLocationParameterViewModel == null ? null : this.ImageLocationParameterViewModel.GetIgnoreFieldList(well);

                this.FieldMapViewModel.UpdateSelectWell(well, ignoreFieldList, F_Current);
            }
            else if (type == ImageLocationControl.OperationType.Field)
            {
                this.FieldMapViewModel.SelectField(F_Current, true);
            }

            // zだけ変更のときは更新処理さない
            if (type != ImageLocationControl.OperationType.Z)
            {
                // The whole Z-stack is already in the volume, so a Z-only change needs no reload.
                UpdateImage(IsSyncModeFromUpdateImage);
            }

            // Raised for every change type, after any reload has been started.
            Change_Location(well, timepoint, field, z, type);
        }

        internal void ChangeRangeSetting(AnalysisRangeSetting setting)
        {
        }

        /// <summary>
        /// Callback from the field map; a call with changeVal false leaves F_Current unchanged.
        /// </summary>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            if (changeVal)
            {
                this.F_Current = fieldIndex;
            }
        }

        /// <summary>
        /// Only channel changes reload the volume; region changes and the channel number are not
        /// used here.
        /// </summary>
        public void ViewSetting_UpdateViewSettingParameter(Welbetor.LS.PFAnalysis.Provider.ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber)
        {
            if (changeCh)
            {
                UpdateImage(IsSyncModeFromUpdateImage);
            }
        }

        #endregion

        #region グラフからのジャンプ

        /// <summary>
        /// チャートからの呼出処理
        /// </summary>
        /// <param name="t"></param>
        /// <param name="f"></param>
        /// <param name="w"></param>
        public void UpdateImageForcedForJumpFromChart(int t, int f, int w, int z)
        {
        }

        #endregion

        #region マウス移動時の処理

        /// <summary>
        /// マウス情報を表示する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetMouseInfo(int x, int y)
        {
            // Coordinates show only inside 0..width-1 and 0..height-1; with width 1280, x = 1280
            // shows the placeholder and clears the intensity text.
            if (x > -1 && x < this.ImageWidth && y > -1 && y < this.ImageHeight)
            {
                this.LocationStr = x + ", " + y;
            }
            else
            {
                this.LocationStr = "---, ---";
                this.IntensityInfo = null;
            }
        }

        #endregion

        #region 画像上のマウス選択をチャネルビューにジャンプ
        public void SelectedRegion(RegionViewModel vm)
        {
        }
        #endregion

        #region 画像表示物領域にジャンプ

        /// <summary>
        /// 画像領域表示物にジャンプ
        /// </summary>
        /// <param name="jumpInfos"></param>
        public void JumpFromChart(JumpInfoItem jumpInfos)
        {
        }

        #endregion

        #region 写真撮影
        /// <summary>
        /// 写真撮影
        /// </summary>
        public Rect GetRectOfHighlightedRegion()
        {
            return this.RegionControlViewModel.GetRectOfHighlightedRegion();
        }

        #endregion

        #region 画像表示物の再描画

        /// <summary>画像表示物の再描画</summary>
        public void SetRegionViewModel()
        {
        }

        /// <summary>
        /// Passes the current image size so region overlays scale to the loaded volume.
        /// </summary>
        public void UpdateRegionSetting(RegionSourceViewModel regionSource, int zIndex, int timepoint)
        {
            var viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;

            this.RegionControlViewModel.UpdateRegionSource(regionSource, viewSetting, this.ImageWidth, this.ImageHeight, zIndex, timepoint);
        }

        internal RegionsViewModel CreateRegionViewModelList(List<YRegions> regionsArray, int targetZIndex)
        {
            var viewRegionSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;

            return RegionControlViewModel.CreateRegionViewModelList(viewRegionSetting, regionsArray, targetZIndex);
        }

        #endregion

        /// <summary>
        /// Same as a full reset: the first well is selected, field and time return to 1, and the
        /// volume reloads.
        /// </summary>
        public void Reset()
        {
            Initialize(true, true);
        }

        #region IDisposable メンバ

        /// <summary>
        /// The per-frame hook is removed before the GPU resources go, DisposeD3D ends the render
        /// loop, and the wait handles are disposed last.
        /// </summary>
        public void Dispose()
        {
            this.RegionControlViewModel.Reset();

            this.InitializeIsCurrent = null;
            this.ScrollChangeToMoveRegion = null;
            this.ImageLocationParameterViewModel = null;
            this.ViewImageSourceDic = null;

            this.StopRenderingScene();
            this.DisposeD3D();
            if (this.D3DImageContainer != null)
            {
                this.D3DImageContainer.Dispose();
                this.D3DImageContainer = null;
            }

            this.renderEvent.Dispose();
            this.renderEvent = null;
            this.loadImageEvent.Dispose();
            this.loadImageEvent = null;
            this.stopUpdateImageEvent.Dispose();
            this.stopUpdateImageEvent = null;
        }

        #endregion
        #endregion
    }

    #endregion
}
