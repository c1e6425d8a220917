/*
 * Declares the contracts for 3D image views in the analyzer window, plus the enums that select
 * viewer tabs and machine-learning filter modes. IMultiImage3DViewModel holds a collection of
 * IImage3DViewBaseViewModel items in ImageVMs and returns one of them as the current view or a
 * list of the showed ones. Both view-model interfaces expose a Z range, a Z step, contrast and
 * image-location view models, and a ViewSetting_UpdateViewSettingParameter method with the same
 * signature. Each single view keeps a dictionary of region-update actions keyed by
 * ViewerTabSelection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// A single 3D image view. Dispose is declared as a plain method rather than through
    /// IDisposable, so code holding this interface type must call it explicitly, and a using
    /// statement will not accept it.
    /// </summary>
    public interface IImage3DViewBaseViewModel
    {
        MeasurementBlock Block { get; set; }
        int CameraViewpointMoveX { get; set; }
        int CameraViewpointMoveY { get; set; }
        Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo { get; set; }
        ContrastSettingViewModel3D ContrastSettingViewModel { get; set; }
        bool DoCreateImaging { get; set; }
        FieldMapViewModel FieldMapViewModel { get; set; }
        bool ForceRender { get; set; }
        float FOV { get; set; }
        /// <summary>
        /// Get-only, so callers can add or replace entries in the dictionary but cannot swap the
        /// dictionary itself. The action takes three ints, while UpdateRegionSetting takes two, so
        /// the two are not interchangeable.
        /// </summary>
        Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> DataBaseRegionUpdateDic { get; }
        int F_Current { get; set; }
        int F_Max { get; set; }
        /// <summary>
        /// Read-only, unlike Z_Min, so callers can move only F_Max and F_Current. T_Min below
        /// follows the same rule.
        /// </summary>
        int F_Min { get; }
        int ImageHeight { get; set; }
        Visibility ImageLocationControlVisibility { get; set; }
        ImageLocationParameterViewModel ImageLocationParameterViewModel { get; set; }
        double ImageScale { get; set; }
        int ImageSlice { get; set; }
        ImageSource ImageSource { get; set; }
        Visibility ImageViewPropertyControlVisibility { get; set; }
        int ImageWidth { get; set; }
        float ImageZScale { get; set; }
        Action InitializeIsCurrent { get; set; }
        string IntensityInfo { get; set; }
        bool IsCurrent { get; set; }
        bool IsEnabledT { get; set; }
        bool IsSyncModeFromUpdateImage { get; set; }
        bool IsUpdateImage { get; set; }
        /// <summary>
        /// Nullable, so callers must handle the null case before comparing this with
        /// MaxVolumeCount, which is also nullable.
        /// </summary>
        int? LoadVolumeCount { get; set; }
        string LocationStr { get; set; }
        int? MaxVolumeCount { get; set; }
        int Number { get; set; }
        string PixelSize { get; }
        RegionControlViewModel RegionControlViewModel { get; set; }
        int RotateMoveX { get; set; }
        int RotateMoveY { get; set; }
        ScrollBarVisibility ScrollBarVisibility { get; set; }
        Action<Rect> ScrollChangeToMoveRegion { get; set; }
        int SelectedWellID { get; set; }
        MeasurementWell SelectWell { get; set; }
        bool ShowLoadImageProgress { get; }
        float SliceDistance { get; set; }
        SoftwareStatusProvider StatusProvider { get; }
        int T_Current { get; set; }
        int T_Max { get; set; }
        int T_Min { get; }
        int ViewMax_ZIndex { get; set; }
        ZTargetEnum ViewZImageType { get; set; }
        float VolumeIntensity { get; set; }
        float VolumeOpacity { get; set; }
        int WindowHeight { get; }
        WindowItemProvider WindowItemProvider { get; }
        int WindowWidth { get; }
        int ZStep { get; set; }
        int Z_Max { get; set; }
        int Z_Min { get; set; }
        /// <summary>
        /// Handlers receive the same types, in the same order, as the ChangeLocation parameters:
        /// well, timepoint, field, z and operation type.
        /// </summary>
        event Action<MeasurementWell, int, int, int, ImageLocationControl.OperationType> Change_Location;
        event Action CurrentChanged;
        /// <summary>
        /// The sender is typed as the concrete Image3DViewBaseViewModel, not this interface, so
        /// subscribers depend on that class.
        /// </summary>
        event Action<Image3DViewBaseViewModel, double, int, int> ImageScale_Changed;
        event Action<List<JumpInfoItem>> JumpInfoItems_Changed;
        event Action<int, int> ZMinMax_Changed;
        event Action<object, EventArgs> ZStep_Changed;
        void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type);
        void Dispose();
        Rect GetRectOfHighlightedRegion();
        /// <summary>
        /// Both defaults are true. With C# optional parameters, a call through this interface takes
        /// its defaults from this declaration, not from the implementing class.
        /// </summary>
        void Initialize(bool isReset = true, bool updateImage = true);
        void JumpFromChart(JumpInfoItem jumpInfos);
        void MoveToSingleRegion(Rect rect);
        void Reset();
        void ResetPosition();
        void SelectedRegion(RegionViewModel vm);
        void SetIsCurrentFalse();
        void SetMouseInfo(int x, int y);
        void SetRegionViewModel();
        void Stop3DViewer();
        void UpdateImageForcedForJumpFromChart(int t, int f, int w, int z);
        void UpdateRegionSetting(RegionSourceViewModel regionSource, int zIndex, int timepoint);
        void UpdateRotation(int angle);
        void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber);
    }

    /// <summary>
    /// A labelled machine-learning class item, with its display colour, name, caption, integer
    /// label and sample images. IsCaptionError is a settable flag and does not compute itself from
    /// Caption.
    /// </summary>
    public interface IMLClass
    {
        System.Action UpdateCaptionAction { get; set; }
        ObservableCollection<MLCommonSampleImage> SampleViews { get; set; }
        System.Windows.Media.Color Color { get; set; }
        string Name { get; set; }
        string Caption { get; set; }
        int Label { get; set; }
        bool IsCaptionError { get; set; }
    }

    /// <summary>
    /// Unlike the single-view interface, this one inherits IDisposable, so it works with a using
    /// statement.
    /// </summary>
    public interface IMultiImage3DViewModel : IDisposable
    {
        AccountProvider AccountProvider { get; }
        SingleAnalysisProvider Analyzer { get; }
        int Angle { get; set; }
        AutoAnalysisProvider AutoAnalysisProvider { get; }
        int AutoPlaySpeed { get; set; }
        ICommand AutoRotatePlayCommand { get; }
        BatchJobProvider BatchJobProvider { get; }
        ContrastSettingViewModel3D ContrastSettingViewModel { get; set; }
        Func<Tuple<FrameworkElement, Int32Rect>> GetFrameworkElement { get; set; }
        ImageLocationParameterViewModel ImageLocationParameterViewModel { get; set; }
        /// <summary>
        /// Settable, so replacing the collection leaves any CollectionChanged subscribers still
        /// attached to the old instance, and they stop seeing changes.
        /// </summary>
        ObservableCollection<IImage3DViewBaseViewModel> ImageVMs { get; set; }
        int Interval { get; set; }
        bool IsAutoPlaying { get; set; }
        bool IsControlEnable { get; set; }
        bool IsHideBar { get; set; }
        bool IsHideProperty { get; set; }
        bool IsScaleSync { get; set; }
        LogProvider Logger { get; }
        int MainPanelGridColumnSpanOfImageViewer { get; }
        Thickness Margin { get; set; }
        ICommand RecognizeCommand { get; }
        RegionViewSettingControlViewModel RegionViewSettingViewModel { get; set; }
        ICommand ReportMovieCommand { get; }
        ICommand ReportSnapShotCommand { get; }
        ICommand ResetPositionCommand { get; }
        ICommand SaveViewSettingCommand { get; }
        int SelectedIndex { get; set; }
        SettingProvider SettingProvider { get; }
        bool ShowViewSetting { get; set; }
        SoftwareStatusProvider StatusProvider { get; }
        /// <summary>
        /// These are ints here but floats on IImage3DViewBaseViewModel, so moving a value between
        /// the two needs a conversion.
        /// </summary>
        int VolumeIntensity { get; set; }
        int VolumeOpacity { get; set; }
        int VolumeSlice { get; set; }
        WindowItemProvider WindowItemProvider { get; }
        int ZStep { get; set; }
        int Z_Max { get; set; }
        int Z_Min { get; set; }
        event Action<List<JumpInfoItem>> JumpInfoItems_Changed;

        void BarClosing();

        void BarOpening();

        void CheckControlEnable();

        /// <summary>
        /// Returns a single item typed as the view interface, while the next method returns a list
        /// of them.
        /// </summary>
        IImage3DViewBaseViewModel GetCurrentImageViewBaseViewModel();

        List<IImage3DViewBaseViewModel> GetShowedImageViewBaseViewModels();

        /// <summary>
        /// A HashSet, so each well appears at most once, whatever the number of views that show it.
        /// </summary>
        HashSet<MeasurementWell> GetShowWellList();

        void Initialize(bool isReset = true, bool updateImage = true);

        void InitializeIsCurrent();

        void JumpFromCellChart(List<JumpInfoItem> jumpInfos);

        /// <summary>
        /// The label is nullable, so a jump can be requested without one. The well is given by
        /// column and row here, but by ID in MainWindowCursor_ChangeWell.
        /// </summary>
        void JumpFromThumbnailImageView(int? label, int wellCol, int wellRow, int t, int f, int z);

        void JumpFromTrackingChart(List<JumpInfoItem> jumpInfos);

        void MainWindowCursor_ChangeField(int field);

        void MainWindowCursor_ChangeTime(int time);

        void MainWindowCursor_ChangeWell(int wellID);

        void MainWindowCursor_ChangeZ(int z);

        void Reset();

        void Stop();

        void StopAutoPlay();

        void Update(int time);

        void UpdateRegionViewModel();

        void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj);

        void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber);
    }

    /// <summary>
    /// Exposes scrollbar thickness values as settable doubles.
    /// </summary>
    public interface IScrollbarSize
    {
        double HorizontalScrollbarHeight { get; set; }
        double VerticalScrollbarWidth { get; set; }
    }

    /// <summary>
    /// Used as the key type of DataBaseRegionUpdateDic. Members take implicit values starting at 0,
    /// so inserting a member shifts the numbers of the ones after it.
    /// </summary>
    public enum ViewerTabSelection
    {
        ImageView,
        ZStack,
        Channel,
        Area,
        WellPlate,
        ThreeD,
        Thumbnail,
        PastMap,
        Measurement,
        // ImageViewerViewModel's fallback when no tab is selected.
        RegionManager,
    }

    /// <summary>
    /// Has the same three members as MLFilterDeepSegMode, but the two are separate types with no
    /// implicit conversion. An explicit cast maps them by position: Paint is 0, Region 1 and
    /// Preview 2.
    /// </summary>
    public enum MLFilterDeepSSDMode
    {
        Paint,
        Region,
        Preview,
    }

    /// <summary>
    /// Paint-tool choice for the DeepSSD filter. Move shares position 2 with Move in
    /// MLFilterDeepSegPaintMode, but the members at position 1 differ.
    /// </summary>
    public enum MLFilterDeepSSDPaintMode
    {
        PaintFreeHand,
        PaintStamp,
        Move,
    }

    public enum MLFilterDeepSegMode
    {
        Paint,
        Region,
        Preview,
    }

    /// <summary>
    /// Paint-tool choice for the DeepSeg filter. Its middle member differs from that of the DeepSSD
    /// paint enum, so a cast by position does not carry the same meaning between the two.
    /// </summary>
    public enum MLFilterDeepSegPaintMode
    {
        PaintFreeHand,
        PaintPolygion,
        Move,
    }

}
