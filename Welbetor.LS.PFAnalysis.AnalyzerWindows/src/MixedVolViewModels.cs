namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using Kitware.VTK;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PFData.DataModels3D;
    using Welbetor.LS.PFData.DataModels3DHelper;


  /// <summary>
  /// Class representing Labelled Mixed volume view model
  /// </summary>
  public class TwoVolumesViewModelLabelled : SingleVolumeViewModel, IVolumeViewModel
  {
    /// <summary>
    /// Executes after Z Increment/Decrement/MoveTo operation is done
    /// </summary>
    public override void OnZStepChangeRecalculateData()
    {
      // In the labelled view a Z step rebuilds only the labelled volume data, not the channel
      // data.
      RecalculateLabelledVolumeData();
    }

    #region Events
    /// <summary>
    /// Called when [change in opacity for mixed volume].
    /// </summary>
    /// <param name="obj">The object.</param>
    protected override void OnChangeInOpacityForMixedVolume(ChangeInOpacityForMixedVolume obj)
    {
        DoNothing();
    }
    #endregion
    #region overridden Methods
    /// <summary>
    /// Registers for configuration view changes.
    /// </summary>
    protected override void RegisterForConfigurationViewChanges()
    {
        // The labelled mixed view ignores toolbar configuration messages, channel selection, and
        // contrast changes.
        DoNothing();
    }

    /// <summary>
    /// Registers for channel volume selection.
    /// </summary>
    protected override void RegisterForChannelVolumeSelection()
    {
        DoNothing();
    }

    /// <summary>
    /// Executes post initialize steps
    /// </summary>
    protected override void PostInit()
    {
        // False here means the region volume is assigned without forcing a region update.
        this.AssignRegionVolumeData(false);
    }
    /// <summary>
    /// Updates volume view.
    /// </summary>
    public override void UpdateView()
    {
        // The view rebuilds only when it is dirty and updates are not suspended.
        if (!this.IsSuspendUpdateView && base.IsDirtyVolume)
        {
            RecalculateLabelledVolumeData();
        }
    }

    /// <summary>
    /// Contrast settings change event handler
    /// </summary>
    /// <param name="settingProvider">The setting provider.</param>
    /// <param name="changeCh">if set to <c>true</c>[Contrast change for channel volume].</param>
    /// <param name="changeRegion">if set to <c>true</c>[Contrast change for region volume].</param>
    /// <param name="chNumber">The ch number.</param>
    public override void OnContrastSettingsChanged(ViewSettingProvider settingProvider,bool changeCh, bool changeRegion, int chNumber)
    {
        DoNothing();
    }

    /// <summary>
    /// When region settings changed.
    /// </summary>
    /// <param name="obj">The object.</param>
    public override void OnRegionSettingsChanged(RegionSettingsChanged obj)
    {
      // Region data is reassigned on every settings change. The update flag only decides whether
      // the region volume itself is recalculated.
      bool isRegionUpdate = IsRegionVolumeUpdateRequired();
      AssignRegionVolumeData(isRegionUpdate);
    }

    /// <summary>
    /// Handles the light change.
    /// </summary>
    protected override void HandleLightChange()
    {
        HandleLightChangedImp();
    }

    /// <summary>
    /// Handles the opacity change.
    /// </summary>
    protected override void HandleOpacityChanged()
    {
        HandleOpacityChangedImp();
    }
    #endregion

  }

  /// <summary>
  /// Class representing Mip Mixed volume view model
  /// </summary>
  public class TwoVolumesViewModelMip : SingleVolumeViewModel, IVolumeViewModel
  {
    /// <summary>
    /// Executes after Z Increment/Decrement/MoveTo operation is done
    /// </summary>
    public override void OnZStepChangeRecalculateData()
    {
      this.RecalculateChannelData();
    }

    #region Events
    /// <summary>
    /// Called when [change in opacity for mixed volume].
    /// </summary>
    /// <param name="obj">The object.</param>
    protected override void OnChangeInOpacityForMixedVolume(ChangeInOpacityForMixedVolume obj)
    {
        DoNothing();
    }
    #endregion
    #region overridden methods
    /// <summary>
    /// Registers for configuration view changes.
    /// </summary>
    protected override void RegisterForConfigurationViewChanges()
    {
        DoNothing();
    }

    /// <summary>
    /// Executes post initialize steps
    /// </summary>
    protected override void PostInit()
    {
        this.AssignChannelData();

    }
    /// <summary>
    /// Updates volume view.
    /// </summary>
    public override void UpdateView()
    {
        if (!this.IsSuspendUpdateView && base.IsDirtyVolume)
        {
          this.AssignChannelData();
        }
    }

    /// <summary>
    /// Contrast settings change event handler
    /// </summary>
    /// <param name="settingProvider">The setting provider.</param>
    /// <param name="changeCh">if set to <c>true</c>[Contrast change for channel volume].</param>
    /// <param name="changeRegion">if set to <c>true</c>[Contrast change for region volume].</param>
    /// <param name="chNumber">The ch number.</param>
    public override void OnContrastSettingsChanged(ViewSettingProvider settingProvider,bool changeCh, bool changeRegion, int chNumber)
    {
        // A contrast change rebuilds the channel volume data. IsUpdate is cleared so the new data
        // is not treated as a pending update.
        var channelPointer = this.GetVolumePointer(true);
        this.ChannelVolumeData = new VTKVolumeData(channelPointer, true, true);
        this.ChannelVolumeData.IsUpdate = false;
    }

    /// <summary>
    /// When region settings changed.
    /// </summary>
    /// <param name="obj">The object.</param>
    public override void OnRegionSettingsChanged(RegionSettingsChanged obj)
    {
        DoNothing();
    }

    /// <summary>
    /// Handles the light change.
    /// </summary>
    protected override void HandleLightChange()
    {
        DoNothing();
    }

    /// <summary>
    /// Handles the opacity change.
    /// </summary>
    protected override void HandleOpacityChanged()
    {
        DoNothing();
    }
    #endregion
  }
}
