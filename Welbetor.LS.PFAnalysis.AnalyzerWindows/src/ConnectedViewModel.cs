using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.RegionKit.Models;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary.Helper;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Connected View model class to implement connected views
    /// </summary>
    public class ConnectedViewModel : ViewModelBase
    {
        /// <summary>
        /// boolean value to check for TileProjection
        /// </summary>
        private bool isTileProjection;

        /// <summary>
        /// boolean value to check BinFactor change
        /// </summary>
        private bool _isChangeOfBinFactor;

        /// <summary>
        /// boolean value to check if to reset Connected view
        /// </summary>
        private bool _isResetOfConnectedView;
    
        /// <summary>
        /// Gets or sets a value indicating whether this instance is tile projection.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is tile projection; otherwise, <c>false</c>.
        /// </value>
        public bool IsTileProjection
        {
            get
            {
                return isTileProjection;
            }
            set
            {
                isTileProjection = value;
                RaisePropertyChanged(() => IsTileProjection);
            }
        }

        /// <summary>
        /// boolean value to check if the 2D projection is shown in the connected view.
        /// </summary>
        private bool _isTwoDProjectionConnectedView;

        /// <summary>
        /// int value to check which tool option chose.
        /// </summary>
        private int _ribbonItemIndex;

        /// <summary>
        /// boolean value to check if the axis is visible.
        /// </summary>
        private bool _isAxisVisible;

        /// <summary>
        /// boolean value to check Active Flag
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// boolean value to check SyncVisibility
        /// </summary>
        private bool _isSyncToolVisible;
        
        /// <summary>
        /// volume data shown in the connected view
        /// </summary>
        private VTKVolumeData _connectedVolumeData;

        /// <summary>
        /// boolean to check whether view model is initialized
        /// </summary>
        private bool _isVMInitialized;

        /// <summary>
        /// image scale for the first image.
        /// </summary>
        private double _imageScale = 1;

        /// <summary>
        /// image scale for the second image.
        /// </summary>
        private double _imageScaleTopRight = 1;

        /// <summary>
        /// pixel size for connected view.
        /// </summary>
        private double _connectedView_PixelSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectedViewModel"/> class.
        /// </summary>
        public ConnectedViewModel()
        {
            // Register the event to receive the generated channel volume data
            MessengerInstance.Register<ChannelVolumeDataGenerated>(this, OnChannelVolumeDataGenerated);

            // Register the event to receive the SyncVisibility changes
            MessengerInstance.Register<SyncVisibilityChanged>(this, OnSyncVisibilityChanged);

            // Register the event to receive the axis enable event.
            MessengerInstance.Register<AxisEnabledEvent>(this, OnAxisEnableEventReceived);

            // Register the event to receive the ribbon event.
            MessengerInstance.Register<RibbonItemChange>(this, OnRibbonItemChange);

            // Register the event to receive the TutorialEvent
            MessengerInstance.Register<ResetTutorialEvent>(this, OnTutorialReset);

            // Register the event to receive the DimensionAndProjectionConnectedView event
            MessengerInstance.Register<DimensionAndProjectionConnectedView>(this, OnTwoDProjectionConnectedView);

            // Register the event to receive the ResetConnectedViewEvent
            MessengerInstance.Register<ResetConnectedView>(this, OnResetOfConnectedView);

            // Register the event to receive the change of bin factor event
            MessengerInstance.Register<ChangeOfBinFactor>(this, OnChangeOfBinFactor);

            // Set the flag that the viewmodel is initialized.
            IsVMInitialized = true;
        }

        /// <summary>
        /// Called when change of bin factor.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnChangeOfBinFactor(ChangeOfBinFactor obj)
        {
            IsChangeOfBinFactor = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is change of bin factor.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is change of bin factor; otherwise, <c>false</c>.
        /// </value>
        public bool IsChangeOfBinFactor
        {
            get
            {
                return _isChangeOfBinFactor;
            }
            set
            {
                _isChangeOfBinFactor = value;
                RaisePropertyChanged(() => IsChangeOfBinFactor);
            }
        }

        /// <summary>
        /// Called when [reset of connected view].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnResetOfConnectedView(ResetConnectedView obj)
        {
            IsResetOfConnectedView = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is reset of connected view].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is reset of connected view]; otherwise, <c>false</c>.
        /// </value>
        public bool IsResetOfConnectedView
        {
            get
            {
                return _isResetOfConnectedView;
            }
            set
            {
                _isResetOfConnectedView = value;
                RaisePropertyChanged(() => IsResetOfConnectedView);
            }
        }

        /// <summary>
        /// Called when [two d projection connected view].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnTwoDProjectionConnectedView(DimensionAndProjectionConnectedView obj)
        {
            IsTwoDProjectionConnectedView = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is two d projection connected view].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is two d projection connected view]; otherwise, <c>false</c>.
        /// </value>
        public bool IsTwoDProjectionConnectedView
        {
            get
            {
                return _isTwoDProjectionConnectedView;
            }
            set
            {
                _isTwoDProjectionConnectedView = value;
                RaisePropertyChanged(() => IsTwoDProjectionConnectedView);
            }
        }

        /// <summary>
        /// Called when [tutorial reset].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnTutorialReset(ResetTutorialEvent obj)
        {
            // The setter disposes the held volume before the field is cleared.
            ConnectedVolumeData = null;
            // The pixel size is zeroed here because setting the volume to null does not clear it.
            ConnectedView_PixelSize = 0;
        }
        
        /// <summary>
        /// Called when [ribbon item change].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnRibbonItemChange(RibbonItemChange obj)
        {
            RibbonItemIndex = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating the ribbon item index.
        /// </summary>
        public int RibbonItemIndex
        {
            get
            {
                return _ribbonItemIndex;
            }
            set
            {
                _ribbonItemIndex = value;
                RaisePropertyChanged(() => RibbonItemIndex);
            }
        }

        /// <summary>
        /// method to switch axis on / off.
        /// </summary>
        /// <param name="obj">axis enable event.</param>
        private void OnAxisEnableEventReceived(AxisEnabledEvent obj)
        {
            IsAxisVisible = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is axis visible].
        /// </summary>
        public bool IsAxisVisible
        {
            get
            {
                return _isAxisVisible;
            }
            set
            {
                if (value != _isAxisVisible)
                {
                    _isAxisVisible = value;
                    RaisePropertyChanged(() => IsAxisVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
            }
        }

        /// <summary>
        /// Called when [sync visibility changed].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnSyncVisibilityChanged(SyncVisibilityChanged obj)
        {
            // The compare view is notified before this model's own flag changes.
            MessengerInstance.Send(new CompareViewSyncVisibilityChanged { Value = obj.Value });
            IsSyncToolVisible = obj.Value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SyncTool Visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SyncTool Visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSyncToolVisible
        {
            get { return _isSyncToolVisible; }
            set
            {
                _isSyncToolVisible = value;
                RaisePropertyChanged(() => IsSyncToolVisible);
            }
        }

        /// <summary>
        /// Called when [channel volume data is generated].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnChannelVolumeDataGenerated(ChannelVolumeDataGenerated obj)
        {
            ConnectedVolumeData = obj.Value;
        }

        /// <summary>
        /// Gets or sets the connected volume data.
        /// </summary>
        public VTKVolumeData ConnectedVolumeData
        {
            get
            {
                return _connectedVolumeData;
            }
            set
            {
                // The previous volume is disposed only when it is replaced by a different object;
                // assigning the same instance again keeps it alive.
                if (this._connectedVolumeData != null &&
                    this._connectedVolumeData != value)
                {
                    // If there is a volume data associated with the 
                    // previous channel, it needs to be disposed.
                    this._connectedVolumeData.Dispose();
                }

                // After the dispose, the old instance must not be used, because the field now
                // points to the new value.
                this._connectedVolumeData = value;
                RaisePropertyChanged(() => ConnectedVolumeData);

                // A null value leaves the pixel size unchanged; OnTutorialReset clears it
                // separately.
                if (ConnectedVolumeData != null)
                {
                    // Data for channel is set. Take over its pixel size
                    ConnectedView_PixelSize = ConnectedVolumeData.SpaceInX;
                }
            }
        }

        /// <summary>
        /// Method to reset the volume data of the connected view.
        /// </summary>
        public void Reset()
        {
            // IsActive is forced to true while the volume is cleared and then restored, so
            // anything bound to IsActive sees it set active during the clear.
            bool originalIsActiveFlag = this.IsActive;
            IsActive = true;
            // This disposes the current volume data through the property setter.
            ConnectedVolumeData = null;
            IsActive = originalIsActiveFlag;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is v model initialized.
        /// </summary>
        public bool IsVMInitialized
        {
            get
            {
                return _isVMInitialized;
            }
            set
            {
                // Once set to true in the constructor, later assignments of true raise nothing.
                if (this._isVMInitialized != value)
                {
                    this._isVMInitialized = value;
                    RaisePropertyChanged(() => IsVMInitialized);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Connected view pixel size.
        /// </summary>
        public double ConnectedView_PixelSize
        {
            get
            {
                return _connectedView_PixelSize;
            }
            set
            {
                _connectedView_PixelSize = value;
                RaisePropertyChanged(() => ConnectedView_PixelSize);
            }
        }

        /// <summary>
        /// Gets or sets a value for ImageScale of the first image.
        /// </summary>
        public double ImageScale
        {
            get
            {
                return _imageScale;
            }
            set
            {
                _imageScale = value;
                RaisePropertyChanged(() => ImageScale);
            }
        }

        /// <summary>
        /// Gets or sets a value for ImageScale of the second image.
        /// </summary>
        public double ImageScaleTopRight
        {
            get
            {
                return _imageScaleTopRight;
            }
            set
            {
                _imageScaleTopRight = value;
                RaisePropertyChanged(() => ImageScaleTopRight);
            }
        }

        /// <summary>
        /// method to handle tile projection
        /// </summary>
        /// <param name="isTileProjection">Sets a value indicating whether this instance is tile projection.</param>
        public void HandleOnTileProjection(bool isTileProjection)
        {
            IsTileProjection = isTileProjection;
            // Only turning tile projection on clears the volume; turning it off keeps the current
            // data.
            if (IsTileProjection)
            {
                Reset();
            }
        }
    }
}
