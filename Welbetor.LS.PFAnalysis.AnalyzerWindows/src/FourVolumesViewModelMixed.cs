using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// View model for the band following the pattern in Connect View  - View model to control updates required when
    /// separations are performed.
    /// </summary>
    public class FourVolumesViewModelMixed : SingleVolumeViewModel, IVolumeViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FourVolumesViewModelMixed"/> class.
        /// </summary>
        public FourVolumesViewModelMixed()
        {
            MessengerInstance.Register<ConfigReadyEvent>(this, OnConfigReady);
        }

        /// <summary>
        /// called when [configuration ready].
        /// </summary>
        /// <param name="obj">message object</param>
        private void OnConfigReady(ConfigReadyEvent obj)
        {            
            // Both false: a plain mixed-volume refresh, without a region-volume update.
            UpdateMixedVolume(false, false);
        }
        
        /// <summary>
        /// Method to execute when Z step is changed and 
        /// data needs to be recalculated.
        /// </summary>
        public override void OnZStepChangeRecalculateData()
        {
            UpdateMixedVolume(false, false);
        }

        /// <summary>
        /// Method to Handle the change in Opacity for mixed volume.
        /// </summary>
        /// <param name="obj">ChangeInOpacityForMixedVolume.</param>
        protected override void OnChangeInOpacityForMixedVolume(ChangeInOpacityForMixedVolume obj)
        {
            MixedVolumeOpacity = obj.Value;
            HandleChangeInMixedVolumeOpacity();
        }

        /// <summary>
        /// Method to not register for configuration view changes.
        /// </summary>
        protected override void RegisterForConfigurationViewChanges()
        {
            // This override suppresses registration for configuration view changes; the mixed view
            // refreshes on ConfigReadyEvent instead.
            DoNothing();
        }

        /// <summary>
        /// Called to update the view.
        /// All active display windows should listen for this message to release
        /// and regenerate their data. 
        /// </summary>
        public override void UpdateView()
        {
            // Update channel volume if it is dirty and if the UpdateView is not suspended.
            if (!IsSuspendUpdateView && IsDirtyVolume)
            {
                // Update the mixed volume
                UpdateMixedVolume(false, false);                                                          
            }
        }

        /// <summary>
        /// Method to Handle the changes in contrast settings
        /// </summary>
        /// <param name="settingProvider">The ViewSettingProvider.</param>
        /// <param name="changeCh">if set to <c>true</c> [change ch].</param>
        /// <param name="changeRegion">if set to <c>true</c> [change region].</param>
        /// <param name="chNumber">The ch number.</param>
        public override void OnContrastSettingsChanged(ViewSettingProvider settingProvider, bool changeCh, bool changeRegion, int chNumber)
        {
            // The second argument is true only for contrast changes; the settings, channel and
            // region arguments are ignored here.
            UpdateMixedVolume(false, true);            
        }

        /// <summary>
        /// Method to change the opacity
        /// </summary>
        /// <param name="obj">The object.</param>
        public override void OnRegionSettingsChanged(RegionSettingsChanged obj)
        {
            // A region-volume update is requested only when labelled data is present with a width
            // above zero and at least two Z layers.
            UpdateMixedVolume(IsRegionVolumeUpdateRequiredForMixedVolume(), false);
        }

        /// <summary>
        /// Method to check whether a region volume update is required or not.
        /// </summary>
        /// <returns>True, if the volume update is required otherwise false.</returns>
        protected bool IsRegionVolumeUpdateRequiredForMixedVolume()
        {
            bool isRegionVolumeUpdateRequired = false;
            // The null-conditional checks make a missing ZIndexImageDataMap compare as false, so
            // the result is then false rather than an exception.
            if (MixedVolumeData != null &&
                       MixedVolumeData.LabelledData != null &&
                       MixedVolumeData.LabelledData?.Width > 0 &&
                       MixedVolumeData.LabelledData?.ZIndexImageDataMap?.Count >= 2)      // Num of Z-layer is vary when region edit during batch mode.
            {
                // Update the RegionVolume
                isRegionVolumeUpdateRequired = true;
            }
            else
            {
                isRegionVolumeUpdateRequired = false;
            }

            return isRegionVolumeUpdateRequired;
        }

        /// <summary>
        /// Method to handle the light change
        /// </summary>
        protected override void HandleLightChange()
        {
            // Light changes are delegated to the mixed-volume handling rather than the base
            // behaviour.
            HandleMixedVolumeForLightChange();
        }

        /// <summary>
        /// Handles the opacity changed.
        /// </summary>
        protected override void HandleOpacityChanged()
        {
            HandleLightOrOpacityChangeOfLabelledVolume();
        }

        /// <summary>
        /// Registers for channel volume selection.
        /// </summary>
        protected override void RegisterForChannelVolumeSelection()
        {
            // This view listens to MIP and raycast visibility, and any change fully rebuilds the
            // mixed volume.
            MessengerInstance.Register<MipVisibilityChanged>(this, OnMipChanged);
            MessengerInstance.Register<RayCastVisibilityChanged>(this, OnRaycastChanged);
        }

        /// <summary>
        /// Method to handle raycast change event
        /// </summary>
        /// <param name="obj">RayCastVisibilityChanged message</param>
        private void OnRaycastChanged(RayCastVisibilityChanged obj)
        {
            UpdateMixedVolume(false, false);
        }

        /// <summary>
        /// Method to handle Mip change event
        /// </summary>
        /// <param name="obj">MipVisibilityChanged message</param>
        private void OnMipChanged(MipVisibilityChanged obj)
        {
            UpdateMixedVolume(false, false);
        }
    }
}
