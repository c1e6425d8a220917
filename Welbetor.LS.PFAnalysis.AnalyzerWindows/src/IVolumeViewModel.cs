/*
 * Declares the view model behind one 3D volume view. It holds contrast, location and region child
 * view models, display and scroll state, the current T, F, well and Z range, and scale, opacity
 * and intensity values. Owners connect through Action-typed callback properties and through zoom,
 * pan and rotation events. They drive it with calls for initialization, reset, binning changes,
 * setting changes and stopping any running movie or auto-play.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface IVolumeViewModel
    {       
        ContrastSettingViewModel3D ContrastSettingViewModel { get; set; }
        ImageLocationParameterViewModel ImageLocationParameterViewModel { get; set; }      
        ScrollBarVisibility ScrollBarVisibility { get; set; }
        Visibility ImageLocationControlVisibility { get; set; }
        Visibility ImageViewPropertyControlVisibility { get; set; }
        float SliceDistance { get; set; }
        bool ForceRender { get; set; }
        float VolumeIntensity { get; set; }
        float VolumeOpacity { get; set; }
        int ZStep { get; set; }
        double ImageScale { get; set; }
        RegionControlViewModel RegionControlViewModel { get; }
        bool IsCurrent { get; }
        int T_Current { get; set; }
        bool IsSyncModeFromUpdateImage { get; set; }
        MeasurementWell SelectWell { get; set; }
        int F_Current { get; set; }
        int SelectedWellID { get; set; }
        /// <summary>
        /// These callbacks are properties rather than events, so assigning one replaces any handler
        /// set before it.
        /// </summary>
        Action<SingleVolumeViewModel, double, int, int> ImageScale_Changed { get; set; }
        Action<int, int> ZMinMax_Changed { get; set; }
        Action<object, EventArgs> ZStep_Changed { get; set; }
        int Number { get; set; }
        Action InitializeIsCurrent { get; set; }
        bool IsSuspendUpdateView { get; set; }
        bool IsDirtyVolume { get; }       
        void UpdateView();
        void ResetPosition();
        void Initialize(bool isReset, bool isUpdate);        
        void UpdateFieldIsSelected();
        void SetIsCurrentFalse();
        void Reset();
        void SetRegionViewModel();
        void OnContrastSettingsChanged(Provider.ViewSettingProvider settingProvider, bool changeCh, bool changeRegion, int chNumber);
        /// <summary>
        /// Callers may pass only the field index, in which case changeValue defaults to false.
        /// </summary>
        void UpdateField(int field, bool changeValue = false);
        void OnZStepChangeRecalculateData();
        int Z_Min { get; set; }
        int Z_Max { get; set; }
        void OnRegionSettingsChanged(RegionSettingsChanged obj);        
        void OnAnalyzerCompleted(int currentBinningFactor);
        event EventHandler<ZoomChangedEventArgs> ZoomChanged;
        void StopMovieIfRunning();
        void StopAutoPlayIfRunning();
        void UpdateBinning(int currentBinningFactor);
        void HandleBinningChangeOnLoad();
        void PreviewDatasetReady();
        void OnUpdateViewSettingParameter(Provider.ViewSettingProvider arg1, bool arg2, bool arg3, bool arg4, int arg5);
        void HandleOnTileProjection();
        /// <summary>
        /// PanCompleted and RotationCompleted carry plain EventArgs, while ZoomChanged carries
        /// ZoomChangedEventArgs.
        /// </summary>
        event EventHandler PanCompleted;
        event EventHandler RotationCompleted;
    }
}
