/*
 * Hosts the 3D image tabs and keeps the view model informed of whether the view is on screen, so
 * it can suspend or resume its 3D viewer. Load, unload and visibility changes flow through
 * UpdateViewScreen into the view model. Data-set ready and reset events from the view model switch
 * the configuration view's layer flags between preset states. Each tab switch copies the child
 * views' render window controls into dependency properties that are two-way bound to same-named
 * view model properties. The snapshot button picks the grid of the selected tab as the capture
 * area.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for MultiImage3DViewControl.xaml
    /// </summary>
    public partial class MultiImage3DViewControl : UserControl
    {
        /// <summary>
        /// Null whenever DataContext is absent or of another type, so every use below either checks
        /// it or uses the null-conditional operator.
        /// </summary>
        public MultiImage3DViewModel ViewModel => DataContext as MultiImage3DViewModel;
        public MultiImage3DViewControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded bracket the control's life in the tree, so the view model's
            // on-screen flag and viewer suspension follow it.
            UpdateViewScreen(true);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UpdateViewScreen(false);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Visibility changes that arrive before Loaded are ignored; Loaded itself sets the
            // initial state.
            if (!this.IsLoaded) return;

            // NewValue is boxed, so its type is checked before it is unboxed to bool.
            if (e.NewValue?.GetType() == typeof(Boolean))
            {
                UpdateViewScreen((bool)e.NewValue);
            }
        }

        private void UpdateViewScreen(bool targetVal)
        {
            if (ViewModel != null)
            {
                // The flag is stored before the viewer update is called, so the update sees the
                // new state.
                ViewModel.IsViewOnTheScreen = targetVal;
            }

            ViewModel?.Update3DViewerWithSuspend(targetVal);
        }

        /// <summary>
        /// On reset all four layer flags are cleared before the config-ready event is raised, so
        /// listeners see one consistent state rather than a partial one.
        /// </summary>
        private void ViewModel_DataSetReset(object sender, EventArgs e)
        {
            if (_configurationSingleVolumeView != null && _configurationSingleVolumeView.ViewModel != null)
            {
                _configurationSingleVolumeView.ViewModel.IsChannelVolumeVisible = false;
                _configurationSingleVolumeView.ViewModel.IsMIPVisible = false;
                _configurationSingleVolumeView.ViewModel.IsLabelledVolumeVisibility = false;
                _configurationSingleVolumeView.ViewModel.IsRayCastVisible = false;
                _configurationSingleVolumeView.ViewModel.RaiseConfigReadyEvent();
            }

            if(ViewModel != null)
            {
                // Recomputed here because a data-set change can happen while the control is
                // hidden.
                ViewModel.IsViewOnTheScreen = IsOnTheScreen();
            }
        }

        private void ViewModel_DataSetReady(object sender, EventArgs e)
        {
            SetDefaultConfigStatus();
        }

        /// <summary>
        /// Default layer preset: the channel volume and MIP layers are shown, the labelled volume
        /// and ray-cast layers are hidden, and then the config-ready event is raised.
        /// </summary>
        private void SetDefaultConfigStatus()
        {
            if (_configurationSingleVolumeView != null && _configurationSingleVolumeView.ViewModel != null)
            {
                _configurationSingleVolumeView.ViewModel.IsChannelVolumeVisible = true;
                _configurationSingleVolumeView.ViewModel.IsMIPVisible = true;
                _configurationSingleVolumeView.ViewModel.IsLabelledVolumeVisibility = false;
                _configurationSingleVolumeView.ViewModel.IsRayCastVisible = false;

                _configurationSingleVolumeView.ViewModel.RaiseConfigReadyEvent();
            }

            if (ViewModel != null)
            {
                ViewModel.IsViewOnTheScreen = IsOnTheScreen();
            }
        }

        private void CheckConfigStatusForConnectedView()
        {
            // Acts only when the connected view control exists and has a view model; it then turns
            // on the channel volume flag of the configuration view.
            if (_connectedViewControl != null && _connectedViewControl.ViewModel != null)
            {
                _configurationSingleVolumeView.ViewModel.IsChannelVolumeVisible = true;
            }
        }

        /// <summary>
        /// A hidden control returns false at once. For a visible one the descendant check still
        /// runs, but the OR with IsVisible makes the result true.
        /// </summary>
        bool IsOnTheScreen()
        {
            if (!this.IsVisible)
            {
                return false;
			}

            return this.IsDescendantOf(Application.Current.MainWindow) || this.IsVisible;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(this.DataContext != null)
            {
                // Bindings are rebuilt on every non-null DataContext because CreateBinding fixes
                // the binding Source to the view model current at that moment.
                ConfigureBinding();

                if(ViewModel != null)
                {
                    // Removing the handlers before adding them means a repeated change to the same
                    // view model leaves exactly one subscription of each handler.
                    ViewModel.DataSetReady -= ViewModel_DataSetReady;
                    ViewModel.DataSetReset -= ViewModel_DataSetReset;
                    ViewModel.DataSetReady += ViewModel_DataSetReady;
                    ViewModel.DataSetReset += ViewModel_DataSetReset;
                }
            }
        }

        void CreateBinding(string sourceProperty
            , DependencyProperty dp
            , System.Windows.Data.BindingMode mode)
        {
            // Source is set explicitly instead of relying on DataContext inheritance, so a binding
            // keeps pointing at this view model until ConfigureBinding runs again.
            var binding = new System.Windows.Data.Binding(sourceProperty)
            {
                Mode = mode,
                Source = DataContext as MultiImage3DViewModel
            };

            System.Windows.Data.BindingOperations.SetBinding(this, dp, binding);
        }

        /// <summary>
        /// Each of the five render window properties defaults to null and holds a render window
        /// control taken from a child view on tab changes.
        /// </summary>
        public static readonly DependencyProperty TwoViewMIPRWCProperty = 
            DependencyProperty.Register
            ("TwoViewMIPRWC"
            , typeof(Kitware.VTK.RenderWindowControl), typeof(MultiImage3DViewControl)
            , new PropertyMetadata(null));
        public Kitware.VTK.RenderWindowControl TwoViewMIPRWC
        {
            get=> (Kitware.VTK.RenderWindowControl)GetValue(TwoViewMIPRWCProperty);
            set=>SetValue(TwoViewMIPRWCProperty, value);
        }

        public static readonly DependencyProperty FourViewMIPRWCProperty =
            DependencyProperty.Register
            ("FourViewMIPRWC"
            , typeof(Kitware.VTK.RenderWindowControl), typeof(MultiImage3DViewControl)
            , new PropertyMetadata(null));
        public Kitware.VTK.RenderWindowControl FourViewMIPRWC
        {
            get => (Kitware.VTK.RenderWindowControl)GetValue(FourViewMIPRWCProperty);
            set => SetValue(FourViewMIPRWCProperty, value);
        }

        public static readonly DependencyProperty TwoViewLabelledRWCProperty =
            DependencyProperty.Register
            ("TwoViewLabelledRWC"
            , typeof(Kitware.VTK.RenderWindowControl), typeof(MultiImage3DViewControl)
            , new PropertyMetadata(null));
        public Kitware.VTK.RenderWindowControl TwoViewLabelledRWC
        {
            get => (Kitware.VTK.RenderWindowControl)GetValue(TwoViewLabelledRWCProperty);
            set => SetValue(TwoViewLabelledRWCProperty, value);
        }

        public static readonly DependencyProperty FourViewLabelledRWCProperty =
            DependencyProperty.Register
            ("FourViewLabelledRWC"
            , typeof(Kitware.VTK.RenderWindowControl), typeof(MultiImage3DViewControl)
            , new PropertyMetadata(null));
        public Kitware.VTK.RenderWindowControl FourViewLabelledRWC
        {
            get => (Kitware.VTK.RenderWindowControl)GetValue(FourViewLabelledRWCProperty);
            set => SetValue(FourViewLabelledRWCProperty, value);
        }

        public static readonly DependencyProperty FourViewMixedRWCProperty =
            DependencyProperty.Register
            ("FourViewMixedRWC"
            , typeof(Kitware.VTK.RenderWindowControl), typeof(MultiImage3DViewControl)
            , new PropertyMetadata(null));
        public Kitware.VTK.RenderWindowControl FourViewMixedRWC
        {
            get => (Kitware.VTK.RenderWindowControl)GetValue(FourViewMixedRWCProperty);
            set => SetValue(FourViewMixedRWCProperty, value);
        }

        /// <summary>
        /// All five bindings are TwoWay, so setting one of the local properties writes the control
        /// into the view model property with the same name.
        /// </summary>
        void ConfigureBinding()
        {
            CreateBinding("TwoViewMIPRWC"
                , TwoViewMIPRWCProperty
                , System.Windows.Data.BindingMode.TwoWay);
            CreateBinding("TwoViewLabelledRWC"
                , TwoViewLabelledRWCProperty
                , System.Windows.Data.BindingMode.TwoWay);
            CreateBinding("FourViewMIPRWC"
                , FourViewMIPRWCProperty
                , System.Windows.Data.BindingMode.TwoWay);
            CreateBinding("FourViewLabelledRWC"
                , FourViewLabelledRWCProperty
                , System.Windows.Data.BindingMode.TwoWay);
            CreateBinding("FourViewMixedRWC"
                , FourViewMixedRWCProperty
                , System.Windows.Data.BindingMode.TwoWay);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab index 2 is treated as the connected view, index 1 as the compare view and index
            // 0 as the grid view, matching FindActiveControl.
            bool isConnectedViewActive = (sender as TabControl).SelectedIndex == 2;
            if (isConnectedViewActive)
            {
                CheckConfigStatusForConnectedView();
            }
            // The viewer is resumed before the connected view is marked active and its views are
            // loaded.
            ViewModel?.Update3DViewerWithSuspend(true);
            ViewModel.ConnectedViewModel.IsActive = isConnectedViewActive;
            if(ViewModel.ConnectedViewModel.IsActive)
            {
                _connectedViewControl.LoadViews();
            }

            // Reassigned on every tab switch, so the view model always receives the current child
            // controls through the two-way bindings.
            TwoViewMIPRWC = _singleVolumeView_c21._ssRenderWindowControl;
            TwoViewLabelledRWC = _singleVolumeView_c22._ssRenderWindowControl;
            FourViewMIPRWC= _singleVolumeView_c41._ssRenderWindowControl;
            FourViewLabelledRWC = _singleVolumeView_c42._ssRenderWindowControl;
            FourViewMixedRWC = _singleVolumeView_c43._ssRenderWindowControl;
            // Runs last, after the render window controls have reached the view model, because the
            // checks it calls look at the compare-view controls.
            if (NeedsSyncToolUpdateOfCompareView())
            {
                //We need to re-activate sync tool for Compare View
                ViewModel?.SetSyncToolOfCompareView();
            };   
        }

        private bool NeedsSyncToolUpdateOfCompareView()
        {
            // Only relevant when the Image3D tab index is 1. Compare index 0 checks the two-view
            // controls and index 1 checks the four-view controls; any other index returns false.
            if (ViewModel == null || ViewModel.SelectedIndexInImage3DTab != 1) return false;
            bool needsSyncToolUpdate = false;
            if (ViewModel.CompareViewSelectedIndex == 0)
            {
                // For example, with index 0 and CheckRequiredTwoViewControlOfCompareView returning
                // false, this returns true and the sync tool is set again.
                return !ViewModel.CheckRequiredTwoViewControlOfCompareView();
            }
            else if(ViewModel.CompareViewSelectedIndex == 1)
            {
                return !ViewModel.CheckRequiredFourViewControlOfCompareView();
            }
            return needsSyncToolUpdate;
        }

        private void OnSnapshotButtonClicked(object sender, RoutedEventArgs e)
        {
            var vm = this.ViewModel;
            if (vm is null) return;
            // The screen area is computed at click time, so it follows the tab that is selected at
            // that moment.
            vm.ReportSnapShotCommand.Execute(GetScreenAreaForSnapshot());
        }

        private ScreenRect GetScreenAreaForSnapshot()
        {
            var active = FindActiveControl();
            return SnapshotHelper.FindArea(this, active);
        }

        /// <summary>
        /// The result is null when no tab index from 0 to 2 is selected, for example -1 when
        /// nothing is selected.
        /// </summary>
        private FrameworkElement FindActiveControl()
        {
            FrameworkElement activeControl = null;
            if (tabControl1.SelectedIndex == 0)
            {
                activeControl = Grid11;
            }

            if (1 == tabControl1.SelectedIndex)
            {
                activeControl = CompareViewTab;
            }

            if (2 == tabControl1.SelectedIndex)
            {
                activeControl = ConnectedGrid;
            }

            return activeControl;
        }
    }
}
