/*
 * Code-behind for a single-volume configuration panel. It creates its own
 * SingleVolumeConfigViewModel and binds the light, channel, labelled and 3D tool panels to it. The
 * inherited DataContext is used only for the z-range panel and, through a MultiImage3DViewModel
 * cast, for the contrast reset. Boolean dependency properties set from outside pass channel, MIP,
 * ray-cast and labelled-volume visibility into the view model, or drive the sync and axis check
 * boxes directly. Labelled-volume visibility is kept in step with the region settings control.
 * Turning it on while every region is hidden shows the first region, and hiding every region turns
 * it off.
 */
using System;
using System.Linq;
using System.Windows;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for SingleVolumeConfigView.xaml
    /// </summary>
    public partial class SingleVolumeConfigView
    {
        #region Constructors

        public SingleVolumeConfigView()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it sets DataContext on named elements
            // that InitializeComponent creates.
            OverrideViewModel();
        }

        private void OverrideViewModel()
        {
            // The null checks in the visibility callbacks cover changes that arrive before this
            // assignment.
            ViewModel = new SingleVolumeConfigViewModel();
            _lightSection.DataContext = ViewModel;
            _channelStackPanel.DataContext = ViewModel;
            _labelledStackPanel.DataContext = ViewModel;
            _3DToolsStackPanel.DataContext = ViewModel;
            // Waits for the first non-null DataContext; the handler then unsubscribes itself.
            DataContextChanged += SingleVolumeConfigView_DataContextChanged;
        }
        #endregion Constructors
        public bool IsResetAxisTool
        {
            get { return (bool)GetValue(IsResetAxisToolProperty); }
            set { SetValue(IsResetAxisToolProperty, value); }
        }
        /// <summary>
        /// Works as a one-shot trigger. Setting it to true unchecks the axis box, and the callback
        /// puts the value back to false so the next true is a change again. For example, true leads
        /// to the box being unchecked and false being set; that runs the callback again with false,
        /// which does nothing.
        /// </summary>
        public static readonly DependencyProperty IsResetAxisToolProperty =
               DependencyProperty.Register("IsResetAxisTool",
                                            typeof(bool),
                                            typeof(SingleVolumeConfigView),
                                            new PropertyMetadata(false,
                (o, e) => { (o as SingleVolumeConfigView)?.OnIsResetAxisToolChanged(); }));

        private void OnIsResetAxisToolChanged()
        {
            if (IsResetAxisTool)
            {
                _axisCheckBox.IsChecked = false;
                IsResetAxisTool = false;
            }
        }

        #region DependencyProperty (IsChannelVolumeVisible)

        /// <summary>
        /// WPF raises change callbacks only when the value actually changes, so the default false
        /// is never pushed to the view model.
        /// </summary>
        public static readonly DependencyProperty IsChannelVolumeVisibleProperty =
               DependencyProperty.Register("IsChannelVolumeVisible",
                                            typeof(bool),
                                            typeof(SingleVolumeConfigView),
                                            new FrameworkPropertyMetadata(false,
                (o, e) => { (o as SingleVolumeConfigView)?.OnChannelVisibilityChanged(e); }));

        /// <summary>
        ///  Channel Visibility
        /// </summary>
        public bool IsChannelVolumeVisible
        {
            get { return (bool)GetValue(IsChannelVolumeVisibleProperty); }
            set { SetValue(IsChannelVolumeVisibleProperty, value); }
        }

        private void OnChannelVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsChannelVolumeVisible = (bool)e.NewValue;
            }
        }

        #endregion DependencyProperty

        /// <summary>
        /// ViewModel of of SingleVolumeConfigView
        /// </summary>
        public SingleVolumeConfigViewModel ViewModel { get; private set; }


        #region DependencyProperty (IsMipVolumeVisible)

        public static readonly DependencyProperty IsMipVolumeVisibleProperty =
               DependencyProperty.Register("IsMipVolumeVisible",
                                            typeof(bool),
                                            typeof(SingleVolumeConfigView),
                                            new FrameworkPropertyMetadata(false,
                (o, e) => { (o as SingleVolumeConfigView)?.OnMipVisibilityChanged(e); }));

        /// <summary>
        /// MIP Visibility
        /// </summary>
        public bool IsMipVolumeVisible
        {
            get { return (bool)GetValue(IsMipVolumeVisibleProperty); }
            set { SetValue(IsMipVolumeVisibleProperty, value); }
        }

        private void OnMipVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsMIPVisible = (bool)e.NewValue;
            }
        }

        #endregion DependencyProperty

        #region DependencyProperty (IsRayCastVolumeVisible)

        public static readonly DependencyProperty IsRayCastVolumeVisibleProperty =
               DependencyProperty.Register("IsRayCastVolumeVisible",
                                            typeof(bool),
                                            typeof(SingleVolumeConfigView),
                                            new FrameworkPropertyMetadata(false,
                (o, e) => { (o as SingleVolumeConfigView)?.OnRayCastVisibilityChanged(e); }));

        /// <summary>
        /// RayCast Visibility
        /// </summary>
        public bool IsRayCastVolumeVisible
        {
            get { return (bool)GetValue(IsRayCastVolumeVisibleProperty); }
            set { SetValue(IsRayCastVolumeVisibleProperty, value); }
        }

        private void OnRayCastVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsRayCastVisible = (bool)e.NewValue;
            }
        }
        #endregion DependencyProperty


        #region DependencyProperty (IsSyncToolVisible)

        /// <summary>
        /// Unlike the other visibility properties, this one sets the Sync check box directly.
        /// Setting IsChecked in code does not raise Click, so Sync_Click and SyncState are not
        /// updated by this path.
        /// </summary>
        public static readonly DependencyProperty IsSyncToolVisibleProperty =
               DependencyProperty.Register("IsSyncToolVisible",
                typeof(bool),
                typeof(SingleVolumeConfigView),
                new FrameworkPropertyMetadata(false,
                (o, e) =>
                {
                    (o as SingleVolumeConfigView)?.OnIsSyncToolVisibilityChanged(e);
                }));

        private void OnIsSyncToolVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool, and Equals compares its value. Together the two checks
            // copy the new value into the box.
            if (e.NewValue.Equals(true))
            {
                Sync.IsChecked = true;
            }

            if (e.NewValue.Equals(false))
            {
                Sync.IsChecked = false;
            }
        }

        /// <summary>
        /// Sync Visibility
        /// </summary>
        public bool IsSyncToolVisible
        {
            get { return (bool)GetValue(IsSyncToolVisibleProperty); }
            set { SetValue(IsSyncToolVisibleProperty, value); }
        }

        #endregion DependencyProperty

        #region DependencyProperty (IsLabelledVolumeVisible)

        public static readonly DependencyProperty IsLabelledVolumeVisibleProperty =
               DependencyProperty.Register("IsLabelledVolumeVisible",
                                            typeof(bool),
                                            typeof(SingleVolumeConfigView),
                                            new FrameworkPropertyMetadata(false,
                (o, e) => { (o as SingleVolumeConfigView)?.OnLabelledVolumeVisibilityChanged(e); }));

        /// <summary>
        ///  Region Volume Visibility
        /// </summary>
        public bool IsLabelledVolumeVisible
        {
            get { return (bool)GetValue(IsLabelledVolumeVisibleProperty); }
            set { SetValue(IsLabelledVolumeVisibleProperty, value); }
        }

        /// <summary>
        /// The view model gets the new value first. When it is true and every region in the
        /// selected target is hidden, the first region is shown so the labelled volume is not
        /// empty. In gate mode the first gate is shown too.
        /// </summary>
        private void OnLabelledVolumeVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsLabelledVolumeVisibility = (bool)e.NewValue;
                if (ViewModel.IsLabelledVolumeVisibility)
                {
                    if (_regionViewSettingControl?.ViewModel?.SelectedTarget?.RegionViewSettingList != null)
                    {
                        // All returns true for an empty list. In that case FirstOrDefault below
                        // gives null and nothing is made visible.
                        if (_regionViewSettingControl.ViewModel.SelectedTarget.RegionViewSettingList.All(vm => (!vm.IsVisible)))
                        {
                            {
                                if (_regionViewSettingControl.ViewModel.SelectedTarget.ViewMode == RegionViewModeType.Gate)
                                {
                                    // Gate mode uses GateViewSettingList, which is separate from
                                    // the region list checked above.
                                    var gateSettingViewModel = _regionViewSettingControl.ViewModel.SelectedTarget.GateViewSettingList.FirstOrDefault();
                                    // The gate list may be empty in gate mode.
                                    if (gateSettingViewModel != null && !gateSettingViewModel.IsVisible)
                                    {
                                        gateSettingViewModel.IsVisible = true;
                                    }
                                }
                                var regionSettingViewModel = _regionViewSettingControl.ViewModel.SelectedTarget.RegionViewSettingList.FirstOrDefault();
                                if (regionSettingViewModel != null)
                                {
                                    regionSettingViewModel.IsVisible = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The check box handlers only set the dependency property; its change callback does the
        /// work.
        /// </summary>
        private void OnLabelledVolumeChecked(object sender, RoutedEventArgs e)
        {
            IsLabelledVolumeVisible = true;
        }

        private void OnLabelledVolumeUnChecked(object sender, RoutedEventArgs e)
        {
            IsLabelledVolumeVisible = false;
        }
        /// <summary>
        /// Sets the flag to true on every click; nothing here clears it.
        /// </summary>
        private void ResetClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.IsResetVisibility = true;
        }

        /// <summary>
        /// Acts on the inherited DataContext, not on ViewModel, and does nothing when that context
        /// is not a MultiImage3DViewModel.
        /// </summary>
        private void ContrastSettingControl_ClickColorButton(object arg1, RoutedEventArgs arg2)
        {
            var dataContext = DataContext as MultiImage3DViewModel;
            dataContext?.ContrastSettingViewModel.SetDefault();
        }

        /// <summary>
        /// Loaded can run more than once. Removing the handler before adding it keeps exactly one
        /// subscription. The current region state is then applied straight away.
        /// </summary>
        private void _regionViewSettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_regionViewSettingControl.ViewModel != null)
            {
                _regionViewSettingControl.ViewModel.UpdateAnalysisViewSetting -= OnRegionViewSettingsChanged;
                _regionViewSettingControl.ViewModel.UpdateAnalysisViewSetting += OnRegionViewSettingsChanged;

                HideLabelledVolumeIfAllInputRegionsAreHidden();
            }
        }

        /// <summary>
        /// The three bool arguments are not used. A refresh is requested only while the picker's
        /// static colour-changed flag is set. The hide check runs on every settings change.
        /// </summary>
        private void OnRegionViewSettingsChanged(RegionViewSettingControlViewModel arg1, bool arg2, bool arg3,
            bool arg4)
        {
            if (InfraColorPicker.isColorChanged)
            {
                ViewModel.RequestToUpdateOnRegionSettingsChange();
            }

            HideLabelledVolumeIfAllInputRegionsAreHidden();
        }

        /// <summary>
        /// This runs only toward false, so it cannot trigger the branch in
        /// OnLabelledVolumeVisibilityChanged that shows regions. An empty region list counts as all
        /// hidden.
        /// </summary>
        private void HideLabelledVolumeIfAllInputRegionsAreHidden()
        {
            if (_regionViewSettingControl?.ViewModel?.SelectedTarget?.RegionViewSettingList != null)
            {
                if (_regionViewSettingControl.ViewModel.SelectedTarget.RegionViewSettingList.All(vm => (!vm.IsVisible)))
                {
                    // Goes through the dependency property, so the change callback also passes
                    // false to ViewModel.IsLabelledVolumeVisibility.
                    IsLabelledVolumeVisible = false;
                }
            }
        }

        #endregion DependencyProperty
        /// <summary>
        /// Only the first non-null DataContext reaches the z-range panel, because the handler is
        /// removed here and later context changes are not forwarded.
        /// </summary>
        private void SingleVolumeConfigView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                { DataContextChanged -= SingleVolumeConfigView_DataContextChanged; }
                _zRangeStackPanel.DataContext = DataContext;
            }
        }

        /// <summary>
        /// Copies the user's click state into the view model. Changes made through
        /// IsSyncToolVisible do not come through here.
        /// </summary>
        private void Sync_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SyncState = Sync.IsChecked.Value;
        }
    }
}
