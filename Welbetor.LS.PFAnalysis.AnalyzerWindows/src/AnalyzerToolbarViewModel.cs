namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Input;

  using CommonLib;

  using GalaSoft.MvvmLight;
  using GalaSoft.MvvmLight.CommandWpf;

  using Kitware.VTK;

  using Welbetor.LS.PFAnalysis.Provider;
  using Welbetor.LS.PFData.DataModels3D;
  using Welbetor.LS.PFData.DataModels3DHelper;

  /// <summary>
  ///   Navigation mode event argument. 
  /// </summary>
  public class NavigationEnabledEvent
  {
    /// <summary>
    ///   Gets or sets a value indicating whether navigation is enabled or disabled. 
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  ///   Shading on/off event argument.
  /// </summary>
  public class ShadingOnEventArgs
  {
    /// <summary>
    ///   Gets or sets a value indicating whether shading is on or off.
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This event indicates the request to unCheck cropping Tool.
  /// </summary>
  public class UnCheckCroppingTool
  {
    /// <summary>
    /// Gets or sets a value indicating whether to disable Cropping checked state
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This event indicates the request to unCheck clipping Tool.
  /// </summary>
  public class UnCheckClippingTool
  {
    /// <summary>
    /// Gets or sets a value indicating whether to disable Clipping checked state
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  /// Request to reset the tutorial.
  /// </summary>
  public class ResetTutorial
  {
    /// <summary>
    /// Gets or sets a value indicating whether the first visit state is restored.
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  /// Ribbon item change event.
  /// </summary>
  public class RibbonItemChange
  {
    /// <summary>
    /// Gets or sets a value indicating ribbon item
    /// </summary>
    public int Value { get; set; }
  }

  /// <summary>
  /// Single volume configuration view model. This is use as a View Configuration collection model  which decides the availablity and behaviour of tools.
  /// </summary>
  public class SingleVolumeConfigViewModel : ViewModelBase
  {
    private bool isAxisToolChecked; // Variable defines checked/unchecked state of axis Tool

    private bool isNavigationFeatureChecked; // Variable defines checked/unchecked state of Navigation Feature

    private bool isAutoPlayOn; // Variable defines status of the AutoPlay.
    private bool isMovieOn; // Variable defines status of the Movie.

    private double labelledVolumeOpacity = 1.0; // Variable defines the opacity of the labelled volume.

    /// <summary>
    /// Stays true until the compare or connected tab is first entered, or until a tutorial reset
    /// sets it again. While true, entering those tabs forces region sync on, and binning completion
    /// skips the connected view reset.
    /// </summary>
    private bool isFirstTime = true; // Checks if transparency/connected is visited for first time to enable volume labelling sync toggle button

    private bool _isVolumeTabSelected;
    private bool _isConnectedTabActive;
    private RelayCommand<bool> _navigationCheckedUncheckCommand;
    private RelayCommand<bool> _axisCheckedUncheckCommand;
    private bool _isMixedVolumeActive;
    private bool _isChannelVolumeVisible;
    private bool _isRayCastVisible;
    private bool isShadingOn;
    private RelayCommand<bool> shadingOnOffCommand;
    private bool _isMIPVisible;

    // Set as nullable because at the time of configViewModel creation, the correct labelled volume data is not present for comparison.
    private bool? _isLabelledVolumeVisible;

    private bool _isResetVisibility;

    private double labelledVolumeLight = 0.5; // Variable defines the amount of light projected on the labelled volume.
    private IVolumeViewConfig _config;
    #region Methods
    /// <summary>
    /// Initializes a new instance of the <see cref="SingleVolumeConfigViewModel"/> class.
    /// </summary>
    public SingleVolumeConfigViewModel()
    {
      // The handlers are registered before the config instance is assigned. A message that arrives
      // that early and reaches a setter which writes _config would fail.
      MessengerInstance.Register<RequestToChangeVisibility>(this, this.OnVisibilityChangeRequest);
      MessengerInstance.Register<TabSelectionChanged>(this, OnTabSelectionChanged);
      MessengerInstance.Register<ResetTutorial>(this, OnResetTutorial);
      
      InitConfigInstance();
      MessengerInstance.Register<UnCheckCroppingTool>(this, this.OnUnCheckCroppingTool);
      MessengerInstance.Register<UnCheckClippingTool>(this, this.OnUnCheckClippingTool);
      MessengerInstance.Register<IsStartAutoPlayChanged>(this, OnAutoPlayStartStop);
      MessengerInstance.Register<IsStartMovieChanged>(this, OnMovieStartStop);
      MessengerInstance.Register<IsStopMovieChanged>(this, OnMovieStop);
      MessengerInstance.Register<CleanUpRequestedOnAnalyzerCompleted>(this, OnAnalyzerCompleted);
      MessengerInstance.Register<BinningCompleted>(this, OnBinningCompletion);
    }

    /// <summary>
    /// On the volume tab sync is always disabled. Elsewhere the button follows SyncState, and the
    /// connected view is reset only once the first visit has been handled.
    /// </summary>
    private void OnBinningCompletion(BinningCompleted obj)
    {
        if (IsVolumeTabSelected)
        {
            IsSyncEnable = false;
            return;
        }
        if (SyncState)
        {
            IsSyncEnable = true;
        }
        else
        {
            IsSyncEnable = false;
        }

        if (!isFirstTime)
        {
            MessengerInstance.Send<ResetConnectedView>(new ResetConnectedView { Value = true });
        }
    }

    private void OnAnalyzerCompleted(CleanUpRequestedOnAnalyzerCompleted obj)
    {
        CleanClipCropAndNavigation();
    }

    private void OnMovieStop(IsStopMovieChanged obj)
    {
      IsMovieOn = false;
    }

    /// <summary>
    ///   Movie start/stop event receiver. 
    /// </summary>
    /// <param name="obj">Event args (boolean value stall)</param>
    /// <remarks>If movie channel button is Disabled makes it Enabled and vice versa.</remarks>
    private void OnMovieStartStop(IsStartMovieChanged obj)
    {
      // Movie and autoplay exclude each other, so starting the movie clears autoplay. A stop
      // message with false changes only the movie flag.
      if (obj.Value)
      {
        IsAutoPlayOn = false;
      }

      IsMovieOn = obj.Value;
    }

    /// <summary>
    ///   AutoPlay start/stop event receiver. 
    /// </summary>
    /// <param name="obj">Event args (boolean value stall)</param>
    /// <remarks>If AutoPlay channel button is Disabled makes it Enabled and vice versa.</remarks>
    private void OnAutoPlayStartStop(IsStartAutoPlayChanged obj)
    {
      IsAutoPlayOn = obj.Value;
      if (IsAutoPlayOn)
      {
        IsMovieOn = false;
      }
    }

    /// <summary>
    ///   Resets the tutorial event handler.
    /// </summary>
    /// <param name="obj">The object.</param>
    private void OnResetTutorial(ResetTutorial obj)
    {
        // A tutorial reset can bring back first-visit behaviour, so the next compare or connected
        // tab selection turns sync on again.
        isFirstTime = obj.Value;
        CleanClipCropAndNavigation();
    }

    /// <summary>
    /// Cleans the clip crop and navigation.
    /// </summary>
    private void CleanClipCropAndNavigation()
    {
      // Cropping and clipping go through their setters, so each sends its own visibility message.
      // Navigation is messaged here because its setter sends nothing.
      DisableClippingAndCroppingIfEnabled();
      if (IsNavigationFeatureChecked)
      {
        IsNavigationFeatureChecked = false;
        MessengerInstance.Send(new NavigationEnabledEvent { Value = false });
      }

      if (this.IsAxisToolChecked)
      {
        UncheckAxisTool();
      }

      UndoReset();
      UndoSyncToolCheckBox();
    }

    /// <summary>
    /// Undoes the synchronize tool checkbox.
    /// </summary>
    private void UndoSyncToolCheckBox()
    {
      this.IsSyncEnable = false;
    }

    /// <summary>
    /// Undoes the reset.
    /// </summary>
    private void UndoReset()
    {
      this.IsResetVisibility = false;
    }

    /// <summary>
    /// Unchecks the axis tool.
    /// </summary>
    private void UncheckAxisTool()
    {
      // The command is created lazily by its getter, so this null check is always false. The flag
      // is cleared before execution so listeners see the unchecked state.
      if (this.AxisCheckedUnCheckedCommand != null)
      {
        if (this.IsAxisToolChecked == true)
        {
          this.IsAxisToolChecked = false;
          this.AxisCheckedUnCheckedCommand.Execute(false);
        }
      }
    }

    /// <summary>
    /// Disables the clipping and cropping if enabled.
    /// </summary>
    private void DisableClippingAndCroppingIfEnabled()
    {
      if (IsCroppingEnable)
      {
        IsCroppingEnable = false;
      }

      if (IsClippingEnable)
      {
        IsClippingEnable = false;
      }
    }

    /// <summary>
    /// Handles the OnTabSelectionChanged event of the config view model.
    /// </summary>
    /// <param name="obj">The TabSelectionChanged object.</param>
    private void OnTabSelectionChanged(TabSelectionChanged obj)
    {
      // Tab numbers: 0 is the volume tab, 1 and 2 are the compare and connected tabs, and 2 alone
      // is the connected tab.
      IsVolumeTabSelected = obj.NewValue == 0;
      IsConnectedTabActive = obj.NewValue == 2;

      if (obj.NewValue == 1 || obj.NewValue == 2)
      {
        IsCompareAndConnectedView = true;
        // First visit: sync is switched on and remembered as the user choice. Later visits restore
        // the stored SyncState.
        if (this.isFirstTime)
        {
          this.IsSyncEnable = true;
          this.SyncState = true;
          this.isFirstTime = false;
          return;
        }

        this.IsSyncEnable = this.SyncState;
        return;
      }

      this.IsCompareAndConnectedView = false;
      this.IsSyncEnable = false;
    }

    /// <summary>
    /// Initials the  IVolumeViewConfig instance.
    /// </summary>
    private void InitConfigInstance()
    {
        _config = VolumeViewConfig.Instance;
    }

    /// <summary>
    /// Gets or sets the a value indicating axis tool state.
    /// </summary>
    public bool IsAxisToolChecked
    {
      get
      {
        return this.isAxisToolChecked;
      }

      set
      {
        if (value != this.isAxisToolChecked)
        {
          this.isAxisToolChecked = value;
          this.RaisePropertyChanged("IsAxisToolChecked");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating navigation state.
    /// </summary>
    public bool IsNavigationFeatureChecked
    {
      get
      {
        return this.isNavigationFeatureChecked;
      }

      set
      {
        if (value != this.isNavigationFeatureChecked)
        {
          this.isNavigationFeatureChecked = value;
          this.RaisePropertyChanged("IsNavigationFeatureChecked");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether AutoPlay is in process or not.
    /// </summary>
    /// <remarks>This value in turn controls of AutoPlay Channel button is Enabled/Disabled.</remarks>
    public bool IsAutoPlayOn
    {
      get
      {
        return this.isAutoPlayOn;
      }

      set
      {
        if (value != this.isAutoPlayOn)
        {
          this.isAutoPlayOn = value;
          this.RaisePropertyChanged("IsAutoPlayOn");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether Movie is in process or not.
    /// </summary>
    /// <remarks>This value in turn controls of Movie Channel button is Enabled/Disabled.</remarks>
    public bool IsMovieOn
    {
      get
      {
        return this.isMovieOn;
      }

      set
      {
        if (this.isMovieOn != value)
        {
          this.isMovieOn = value;
          this.RaisePropertyChanged("IsMovieOn");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the labelled volume opacity
    /// </summary>
    public double LabelledVolumeOpacity
    {
      get
      {
        return this.labelledVolumeOpacity;
      }

      set
      {
        if (value != this.labelledVolumeOpacity)
        {
          this.labelledVolumeOpacity = value;
          this.RaisePropertyChanged("LabelledVolumeOpacity");
          this.MessengerInstance.Send(new LabelledVolumeOpacityChanged { Value = value });
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the labelled volume shading.
    /// </summary>
    public double LabelledVolumeLight
    {
      get
      {
        return this.labelledVolumeLight;
      }

      set
      {
        if (value != this.labelledVolumeLight)
        {
          this.labelledVolumeLight = value;
          this.RaisePropertyChanged("LabelledVolumeLight");
          this.MessengerInstance.Send(new LabelledVolumeLightChanged { Value = value });
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether volume tab is selected or not.
    /// </summary>
    /// <remarks>This is used to decide the default ConnectedCompare mode.</remarks>
    public bool IsVolumeTabSelected
    {
      get
      {
        return this._isVolumeTabSelected;
      }

      // There is no change check, so every tab selection raises PropertyChanged, even when the
      // value is the same.
      set
      {
        this._isVolumeTabSelected = value;
        this.RaisePropertyChanged("IsVolumeTabSelected");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether ConnectedCompare tab is active or not.
    /// </summary>
    /// <remarks>The value in turn used for deciding region sync button is visible or not.</remarks>
    public bool IsConnectedTabActive
    {
      get
      {
        return this._isConnectedTabActive;
      }

      set
      {
        if (value != this._isConnectedTabActive)
        {
          this._isConnectedTabActive = value;
          this.RaisePropertyChanged("IsConnectedTabActive");
        }
      }
    }

    /// <summary>
    /// Gets the Navigation UnChecked Command.
    /// </summary>
    /// <value>The Navigation UnChecked Command. </value>
    public RelayCommand<bool> NavigationCheckedUnCheckedCommand
    {
      get
      {
        // Navigation can run only while at least one of the channel and labelled volumes is
        // visible. With both hidden the command is disabled.
        return this._navigationCheckedUncheckCommand
               ?? (this._navigationCheckedUncheckCommand = new RelayCommand<bool>((param) => { this.MessengerInstance.Send(new NavigationEnabledEvent { Value = param }); }, (param) => { return new List<bool> { IsChannelVolumeVisible, IsLabelledVolumeVisibility }.Any(b => b == true); }));
      }
    }

    /// <summary>
    /// This event is to indicate that all the initial load works are completed.
    /// </summary>
    public void RaiseConfigReadyEvent()
    {
      MessengerInstance.Send(new ConfigReadyEvent());
    }

    /// <summary>
    /// Gets the Axis UnChecked Command.
    /// </summary>
    /// <value>The Axis UnChecked Command.</value>
    public RelayCommand<bool> AxisCheckedUnCheckedCommand
    {
      get
      {
        return this._axisCheckedUncheckCommand
               ?? (this._axisCheckedUncheckCommand = new RelayCommand<bool>(
                   (param) => { this.MessengerInstance.Send(new AxisEnabledEvent { Value = param }); },
                   (param) => { return true; }));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether mixed volumes are active,
    /// ChannelVolume, LabelledVolume or Both are visible.
    /// </summary>
    /// <remarks>When any value from ChannelVolume and LabelledVolume Visibility it will get enabled.</remarks>
    public bool IsMixedVolumeActive
    {
      get
      {
        return this._isMixedVolumeActive;
      }

      set
      {
          this._isMixedVolumeActive = value;
        this.RaisePropertyChanged("IsMixedVolumeActive");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to display ChannelVolumeVisibilty.
    /// </summary>
    public bool IsChannelVolumeVisible
    {
      get
      {
        return this._isChannelVolumeVisible;
      }

      set
      {
       if(this._isChannelVolumeVisible!=value)
       {
          // The mixed state is computed from the incoming value before the field is stored,
          // because the helper receives both flags explicitly.
          this.ChangeMixedVolumeActivePropertyState(value, IsLabelledVolumeVisibility);
          this._isChannelVolumeVisible = value;
         _config.IsChannelVisible = value;
         this.RaisePropertyChanged("IsChannelVolumeVisible");
         this.MessengerInstance.Send(new ChannelVolumeVisibilityChanged { Value = value });
       }
      }
    }

    /// <summary>
    /// Changes the MixedVolumeActive property state. Display opacity slider based on the IsMixedVolumeActive state
    /// </summary>
    /// <param name="isChannelVisible">if set to <c>true</c> the channel volume is visible.</param>
    /// <param name="isLabelledVisible">if set to <c>true</c> the labelled volume is visible.</param>
    private void ChangeMixedVolumeActivePropertyState(bool isChannelVisible, bool isLabelledVisible)
    {
      var result = new List<bool> { isChannelVisible, isLabelledVisible };
      // True only when both volumes are visible. With one or neither visible the mixed opacity
      // slider is hidden.
      IsMixedVolumeActive = result.TrueForAll(b => b);
    }

    /// <summary>
    /// Gets or sets a value indicating whether to display RayCastVisibilty.
    /// </summary>
    public bool IsRayCastVisible
    {
      get
      {
        return this._isRayCastVisible;
      }

      set
      {
       if(this._isRayCastVisible!=value)
       {
        this._isRayCastVisible = value;
        // Ray cast and MIP are kept as opposites. The recursive set stops because the other setter
        // then finds its own field already holds the matching value, so the change check fails.
        this.IsMIPVisible = !value;
         _config.IsRayCastActive = value;
        this.RaisePropertyChanged("IsRayCastVisible");
        this.MessengerInstance.Send(new RayCastVisibilityChanged { Value = value });
      }
      }
    }
    /// <summary>
    /// Gets or sets a value indicating whether to display ShadingVisibility.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is shading on; otherwise, <c>false</c>.
    /// </value>
    public bool IsShadingOn
    {
      get
      {
          return this.isShadingOn;
      }

      set
      {
        if (value != this.isShadingOn)
        {
          this.isShadingOn = value;
          this.RaisePropertyChanged("IsShadingOn");
          this.MessengerInstance.Send(new ShadingOnEventArgs { Value = value });
        }
      }
    }
    /// <summary>
    /// Gets the shading on off command.
    /// </summary>
    /// <value>
    /// The shading on off command.
    /// </value>
    public ICommand ShadingOnOffCommand
    {
        get
        {
            return this.shadingOnOffCommand
                   ?? (this.shadingOnOffCommand = new RelayCommand<bool>(
                       (sc) =>
                       {
                           this.IsShadingOn = sc;
                       },
                       (sc) => 
                       {
                          // Shading can be toggled only when the channel volume is shown in ray
                          // cast mode.
                          return IsRayCastVisible && IsChannelVolumeVisible;
                       }));
            
        }
    }

    /// <summary>
    /// MIP display visibility.
    /// </summary>
    public bool IsMIPVisible
    {
      get
      {
        return this._isMIPVisible;
      }

      set
      {
       if(value != this._isMIPVisible)
       {
         this._isMIPVisible = value;
         this.IsRayCastVisible = !value;
         _config.IsMIPActive = value;
         // Shading has no effect in MIP mode, so it is forced off, which sends its own message.
         if (value)
         {
             IsShadingOn = false;
         }
         this.RaisePropertyChanged("IsMIPVisible");
         
         this.MessengerInstance.Send(new MipVisibilityChanged { Value = value });
       }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to display LabelledVolumeVisibility.
    /// </summary>
    public bool IsLabelledVolumeVisibility
    {
      get
      {
        // Before the first assignment the volume counts as hidden.
        if (!_isLabelledVolumeVisible.HasValue)
        {
          return false;
        }
        return this._isLabelledVolumeVisible.Value;
      }

      set
      {
        if (!_isLabelledVolumeVisible.HasValue || this._isLabelledVolumeVisible.Value != value)
        {
          this.ChangeMixedVolumeActivePropertyState(IsChannelVolumeVisible, value);
          this._isLabelledVolumeVisible = value;
              _config.IsLabelledActive = value;
          this.RaisePropertyChanged("IsLabelledVolumeVisibility");
          this.MessengerInstance.Send(new LabelledVolumeVisibilityChanged(value));
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to display Reset Visibility.
    /// </summary>
    public bool IsResetVisibility
    {
      get
      {
        return this._isResetVisibility;
      }

      // There is no change check, so each assignment rewrites the config and sends a message even
      // when the value is unchanged.
      set
      {
        this._isResetVisibility = value;
        _config.IsResetActive = value;
        this.RaisePropertyChanged("IsResetVisibility");
        this.MessengerInstance.Send(new ResetVisibilityChanged { Value = value });
      }
    }

    /// <summary>
    /// Called when channel of volume data is changed.
    /// </summary>
    /// <param name="obj">Requesting object.</param>
    private void OnVisibilityChangeRequest(RequestToChangeVisibility obj)
    {
        IsChannelVolumeVisible = obj.NewValue;
    }

    private bool _isCroppingEnable;
    private bool _isClippingEnable;
    private bool _syncState;
    private bool _isSyncEnable;
    private double _channelVolumeOpacity=1.0;

    /// <summary>
    /// Gets or sets a value indicating whether Cropping tool is in checked state or not
    /// </summary>
    /// <value>
    ///   <c>true</c> if [is cropping activated]; otherwise, <c>false</c>.
    /// </value>
    public bool IsCroppingEnable
    {
      get
      {
        return this._isCroppingEnable;
      }

      set
      {
        if (value != this._isCroppingEnable)
        {
          this._isCroppingEnable = value;
                _config.IsCroppingActive = value;
          this.RaisePropertyChanged("IsCroppingEnable");
          this.MessengerInstance.Send(new CroppingVisibilityChanged { Value = value });
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether Clipping tool is in checked state or not
    /// </summary>
    /// <value>
    ///   <c>true</c> if [is clipping activated]; otherwise, <c>false</c>.
    /// </value>
    public bool IsClippingEnable
    {
      get
      {
        return this._isClippingEnable;
      }

      set
      {
        if (value != this._isClippingEnable)
        {
          this._isClippingEnable = value;
              _config.IsClippingActive = value;
          this.RaisePropertyChanged("IsClippingEnable");
          this.MessengerInstance.Send(new ClippingVisibilityChanged { Value = value });
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether region sync state.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [synchronize state]; otherwise, <c>false</c>.
    /// </value>
    public bool SyncState
    {
      get
      {
        return this._syncState;
      }

      set
      {
        this._syncState = value;
        this.RaisePropertyChanged("SyncState");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether region sync button is Enable/Disable
    /// </summary>
    /// <value>
    ///   <c>true</c> if [is synchronize enable]; otherwise, <c>false</c>.
    /// </value>
    public bool IsSyncEnable
    {
      get
      {
        return this._isSyncEnable;
      }

      set
      {
        if (value != this._isSyncEnable)
        {
          this._isSyncEnable = value;
              _config.IsSyncActive = value;
          this.RaisePropertyChanged("IsSyncEnable");
          this.MessengerInstance.Send(new SyncVisibilityChanged { Value = value });
        }
      }
    }
    /// <summary>
    /// Handles the On UnCheck Cropping Tool.
    /// </summary>
    /// <param name="obj">The object.</param>
    private void OnUnCheckCroppingTool(UnCheckCroppingTool obj)
    {
      IsCroppingEnable = false;
    }
    /// <summary>
    /// Handles the On UnCheck Clipping Tool.
    /// </summary>
    /// <param name="obj">The object.</param>
    private void OnUnCheckClippingTool(UnCheckClippingTool obj)
    {
      IsClippingEnable = false;
    }

    /// <summary>
    /// Updates this instance on region settings change
    /// </summary>
    internal void RequestToUpdateOnRegionSettingsChange()
    {
      this.MessengerInstance.Send(new RegionSettingsChanged());
    }

    /// <summary>
    /// Gets or sets the channel volume opacity.
    /// </summary>
    /// <value>
    /// The channel volume opacity.
    /// </value>
    public double ChannelVolumeOpacity
    {
        get
        {
            return this._channelVolumeOpacity;
        }

        // Every assignment is broadcast, including repeats. Mixed volume listeners receive the raw
        // value.
        set
        {
            this._channelVolumeOpacity = value;
            this.RaisePropertyChanged("ChannelVolumeOpacity");
            this.MessengerInstance.Send(new ChangeInOpacityForMixedVolume(){Value = value});
        }
    }

    private bool _isCompareAndConnectedView;
    /// <summary>
    /// Gets or sets a value indicating whether is compare and connected view.
    /// </summary>
    /// <value>
    ///   <c>true</c> if is compare and connected view; otherwise, <c>false</c>.
    /// </value>
    public bool IsCompareAndConnectedView
    {
        get
        {
            return _isCompareAndConnectedView;
        }

        set
        {
            _isCompareAndConnectedView = value;
            this.RaisePropertyChanged("IsCompareAndConnectedView");
        }
    }

    #endregion
  }
}
