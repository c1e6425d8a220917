/*
 * Dialog for assembling detection settings and imaging methods into an algorithm, with previews in
 * four AdvancedViewerControl instances. When the DataContext is set, the viewers are bound to the
 * preview pane's viewer view models. Each tab change moves the same instances into that tab's
 * grids. Scrolling caused by zooming in one viewer is copied to all of them. Closing is gated:
 * unless DialogResult is true, the user is asked to confirm discarding changes and the settings
 * are then rolled back. After the window closes, the viewers' bindings are released.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFImage;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleAlgorithmWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AssembleAlgorithmWindow : Window
    {
        /// <summary>
        /// Last accepted tab index, used to put the selection back while the histogram view is
        /// open.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// The four viewers are created once and reparented among the tab grids, so their bindings
        /// and state stay the same across tab changes.
        /// </summary>
        private List<AdvancedViewerControl> subControlList = new List<AdvancedViewerControl>();
        public AssembleAlgorithmWindow()
        {
            InitializeComponent();
            for (int i = 0; i < 4; i ++)
            {
                AdvancedViewerControl subControl = new AdvancedViewerControl();
                subControlList.Add(subControl);
            }
        }

        public AssembleAlgorithmViewModel ViewModel
        {
            get
            {
                return this.DataContext as AssembleAlgorithmViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Pairs view models with viewers in enumeration order, so the first view model drives
            // subControlList[0], which every tab layout shows.
            int imageIndex = 0;
            foreach (AdvancedViewerViewModel advancedViewerVM in ViewModel.AdvancedPreviewPaneViewModel.AdvancedViewerViewModels)
            {
                subControlList[imageIndex].DataContext = advancedViewerVM;
                subControlList[imageIndex].IsBeforeShown = false;
                subControlList[imageIndex].ScrollChangedFromScaleChanged += new Action<double, double, double>(imageView_ScrollChangedFromScaleChanged);

                // The path is resolved against each viewer's own view model, and TwoWay lets a
                // zoom made in the control write back to SharingScalingInfo.ScalingRatio.
                Binding binding = new Binding("SharingScalingInfo.ScalingRatio")
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Mode = BindingMode.TwoWay
                };
                subControlList[imageIndex].SetBinding(AdvancedViewerControl.ScalingRatioProperty, binding);
                imageIndex++;
            }
        }
        /// <summary>
        /// arg1 and arg2 are the horizontal and vertical offsets; they are applied to every viewer,
        /// including the one that raised the event, so all after-images stay aligned.
        /// </summary>
        private void imageView_ScrollChangedFromScaleChanged(double arg1, double arg2, double arg3)
        {
            foreach (AdvancedViewerControl subImageView in subControlList)
            {
                subImageView.afterScrollViewer.ScrollToHorizontalOffset(arg1);
                subImageView.afterScrollViewer.ScrollToVerticalOffset(arg2);
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            // Assigning SelectedIndex raises SelectionChanged again, and that call takes this
            // branch again with the same index.
            if (ViewModel.FeatureFilterHistogramViewModel.IsShow)
            {
                tabControl.SelectedIndex = selectedIndex;
                return;
            }
            selectedIndex = tabControl.SelectedIndex;
            // Every grid is cleared before any viewer is added, because a WPF element can have
            // only one parent, and adding a viewer still held by another grid throws
            // InvalidOperationException.
            Grid11.Children.Clear();
            Grid21.Children.Clear();
            Grid22.Children.Clear();
            Grid31.Children.Clear();
            Grid32.Children.Clear();
            Grid33.Children.Clear();
            Grid34.Children.Clear();
            Grid41.Children.Clear();
            // Reset here so that only tab 3 shows the before image.
            subControlList[0].IsBeforeShown = false;
            // Tab 0 uses one viewer, tab 1 uses two, tab 2 uses all four, and tab 3 uses viewer 0
            // with the before image shown; any other index leaves all grids empty.
            if (tabControl.SelectedIndex == 0)
            {
                Grid11.Children.Add(subControlList[0]);
            }
            else if (tabControl.SelectedIndex == 1)
            {
                Grid21.Children.Add(subControlList[0]);
                Grid22.Children.Add(subControlList[1]);
            }
            else if (tabControl.SelectedIndex == 2)
            {
                Grid31.Children.Add(subControlList[0]);
                Grid32.Children.Add(subControlList[1]);
                Grid33.Children.Add(subControlList[2]);
                Grid34.Children.Add(subControlList[3]);
            }
            else if (tabControl.SelectedIndex == 3)
            {
                subControlList[0].IsBeforeShown = true;
                Grid41.Children.Add(subControlList[0]);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Loads the original image for the currently selected detection setting once the
            // window has first rendered, if the command allows it in the current state.
            if (ViewModel.AdvancedPreviewPaneViewModel.ShowOriginalImageCommand.CanExecute(null))
            {
                var odsVM = ViewModel.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel;
                ViewModel.AdvancedPreviewPaneViewModel.ShowOriginalImageCommand.Execute(odsVM);
            }
            ViewModel.SetCanOtherWindowButtonParameterSetProperty();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            WPFWindowStyleUtil.SetCloseBoxEnable(this, !ViewModel.ToFixTheErrors);   //トラブル対応時はConfigAlgoWindowを閉じれないようにする
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            //ここで押されたFollowingObjectDetect/MethodのTabはつかみ、
            //「Next」ボタンが押されたときに、そのタブを選択する。
            var mItem = sender as FrameworkElement;
            if (mItem != null)
            {
                if (mItem.DataContext is Tuple<string, System.Windows.Input.ICommand>)
                {
                    ViewModel.SelectedNextCommand = mItem.DataContext as Tuple<string, System.Windows.Input.ICommand>;
                }
            }
            // The selected tab index tells the command which detection setting the next step
            // belongs to; DialogResult true then makes Window_Closing skip the discard prompt and
            // the rollback.
            ViewModel.NextClickCommand.Execute(tabControl_ObjectDetectSetting.SelectedIndex);
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// The method under the pointer becomes its group's selected one, after which the group's Add inserts.
        /// </summary>
        private void Method_MouseEnter(object sender, MouseEventArgs e)
        {
            // Assumes the sender's DataContext is an ImagingMethodViewModel.
            ImagingMethodViewModel im = (sender as FrameworkElement).DataContext as ImagingMethodViewModel;
            im.NotifyOnSelected(im);
        }

        /// <summary>
        /// WPF raises Click before it runs the button's command (OKClickCommand, which commits the edited settings), so
        /// DialogResult true set here closes the window without the discard confirmation and rollback of Window_Closing.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // needCheck is false only when DialogResult is true (DialogResult.Equals(false) is
            // then false). A null or false DialogResult gives true, so Cancel, the close box and
            // Alt+F4 all take the confirmation and rollback path.
            bool needCheck = (DialogResult.HasValue && DialogResult.Value) ? DialogResult.Equals(false) : true;
            bool isOK = true;
            // The prompt appears only when the detection settings differ from their previous
            // state.
            if (needCheck && ViewModel.CheckObjectDetectionSettingChange())
            {
                isOK = MessageBox.Show(this, "Would you like to close the window ?\r\n" + "" +
                    "The algorithm will not be saved.", AppProvider.Current.SoftwareName,
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            }
            // Closing is refused when neither OK nor Cancel can currently execute, or when the
            // user pressed Cancel in the prompt.
            if ((!ViewModel.OKClickCommand.CanExecute(null) && !ViewModel.CancelClickCommand.CanExecute(null))
                || !isOK)
            {
                e.Cancel = true;
                return;
            }
            if (needCheck)
            {
                // Rolls the settings back to their previous state; this runs only after the close
                // has been accepted.
                ViewModel.RorebackFromPreviousWhenCancelAndClose();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            foreach(var sub in subControlList)
            {
                // Releases the TwoWay ScalingRatio bindings that Window_DataContextChanged set up
                // on each viewer.
                System.Windows.Data.BindingOperations.ClearAllBindings(sub);
            }
        }
    }
}
