/*
 * A user control that shows one, two or four image views in a layout chosen by a tab control,
 * reusing the same four ImageViewBaseControl instances for every layout. When the DataContext
 * changes, each view is bound to the matching entry of ViewModel.ImageVMs, each view model gets
 * its view's ScrollChangeToMoveRegion, and the view model gets a callback that returns the element
 * and area to capture for the current layout. Switching tabs detaches all views and places the
 * ones needed into that tab's grids. When scale sync is on, a scroll offset reported by one view
 * is copied to every view shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class MultiImageViewControl : UserControl
    {
        public MultiImageViewModel ViewModel => DataContext as MultiImageViewModel;

        /// <summary>
        /// Index i of this list pairs with ViewModel.ImageVMs[i]; there are always exactly four
        /// entries.
        /// </summary>
        private List<ImageViewBaseControl> ImageViewBaseControlList = new List<ImageViewBaseControl>();

        public MultiImageViewControl()
        {
            InitializeComponent();

            // The views are built in code rather than in XAML, so the same instances can be moved
            // between the tab grids without losing their state.
            for (int _i = 0; _i < 4; _i++)
            {
                var imageView = new ImageViewBaseControl();
                ImageViewBaseControlList.Add(imageView);
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var imageView in ImageViewBaseControlList)
            {
                // Subscribing on Loaded and unsubscribing on Unloaded keeps the handler from being
                // attached twice across repeated load and unload cycles.
                imageView.imageView.ScrollChangedFromScaleChanged += imageView_ScrollChangedFromScaleChanged;
            }
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var imageView in ImageViewBaseControlList)
            {
                imageView.imageView.ScrollChangedFromScaleChanged -= imageView_ScrollChangedFromScaleChanged;
            }
        }

        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Expects the new DataContext to be a MultiImageViewModel; every view model member
            // used in this control goes through this cast. A cleared context has nothing to bind.
            if (ViewModel == null) return;
            // The view model can then call GetFrameworkElemnt to learn what to capture for the
            // layout currently shown.
            ViewModel.GetFrameworkElement = GetFrameworkElemnt;

            for (int _i = 0; _i < 4; _i++)
            {
                // This requires ImageVMs to have at least four entries.
                ImageViewBaseControlList[_i].DataContext = ViewModel.ImageVMs[_i];
                ViewModel.ImageVMs[_i].ScrollChangeToMoveRegion = ImageViewBaseControlList[_i].imageView.ScrollChangeToMoveRegion;
            }
        }

        /// <summary>
        /// arg1 is applied as the horizontal offset and arg2 as the vertical offset. The view that
        /// raised the event is also in the list and gets the same offsets.
        /// </summary>
        private void imageView_ScrollChangedFromScaleChanged(double arg1, double arg2)
        {
            if (!ViewModel.IsScaleSync) return; // スケールシンクがoffならスルー

            // Which views count as shown comes from ViewModel.SelectedIndex.
            foreach(var imageView in GetShowedImageBaseControl())
            {
                imageView.imageView.scrollViewer.ScrollToHorizontalOffset(arg1);
                imageView.imageView.scrollViewer.ScrollToVerticalOffset(arg2);
            }
        }

        /// <summary>
        /// On the first tab this returns the first view's mainPanel and the rectangle the image
        /// occupies inside it. On any other tab it returns the whole grid (Grid20 or Grid30) with
        /// Int32Rect.Empty.
        /// </summary>
        public Tuple<System.Windows.FrameworkElement, System.Windows.Int32Rect> GetFrameworkElemnt()
        {
            if (tabControl1.SelectedIndex == 0)
            {
                double imageActulaSizeWidth = 0;
                double imageActulaSizeHeight = 0;
                double marginWidth = 0;
                double marginHeight = 0;

                var sv = ImageViewBaseControlList[0].imageView.scrollViewer;
                var canvas = ImageViewBaseControlList[0].imageView.canvas;
                // With no horizontal scrolling, the whole image fits. Its drawn width is the
                // canvas width times the scale in LayoutTransform (M11), and the margin is half
                // the leftover space. Example: an 800 px viewport and a 500 px canvas at scale 1.2
                // give 600 px and a margin of 100. Otherwise the image fills the viewport and the
                // margin is 0.
                if (sv.ScrollableWidth == 0)
                {
                    imageActulaSizeWidth = canvas.Width * canvas.LayoutTransform.Value.M11;
                    marginWidth = (sv.ViewportWidth - imageActulaSizeWidth) / 2;
                }
                else
                {
                    imageActulaSizeWidth = sv.ViewportWidth;
                    marginWidth = 0;
                }
                if (sv.ScrollableHeight == 0)
                {
                    // The height uses the same rule as the width, with M22 as the vertical scale.
                    imageActulaSizeHeight = canvas.Height * canvas.LayoutTransform.Value.M22;
                    marginHeight = (sv.ViewportHeight - imageActulaSizeHeight) / 2;
                }
                else
                {
                    imageActulaSizeHeight = sv.ViewportHeight;
                    marginHeight = 0;
                }

                // The int casts truncate, so 100.7 becomes 100.
                return new Tuple<System.Windows.FrameworkElement, System.Windows.Int32Rect>(
                    ImageViewBaseControlList[0].imageView.mainPanel,
                    new System.Windows.Int32Rect((int)marginWidth, (int)marginHeight, (int)imageActulaSizeWidth, (int)imageActulaSizeHeight));
            }
            else if (tabControl1.SelectedIndex == 1)
            {
                return new Tuple<System.Windows.FrameworkElement, System.Windows.Int32Rect>(Grid20, System.Windows.Int32Rect.Empty);
            }
            else
            {
                return new Tuple<System.Windows.FrameworkElement, System.Windows.Int32Rect>(Grid30, System.Windows.Int32Rect.Empty);
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = sender as TabControl;

            // All seven grids are emptied first, because a WPF element can have only one visual
            // parent; adding a view still held by another grid would throw.
            Grid11.Children.Clear();
            Grid21.Children.Clear();
            Grid22.Children.Clear();
            Grid31.Children.Clear();
            Grid32.Children.Clear();
            Grid33.Children.Clear();
            Grid34.Children.Clear();

            // After any layout change, the first image becomes the current one.
            ViewModel.InitializeIsCurrent();
            ViewModel.ImageVMs[0].IsCurrent = true;

            if (tab.SelectedIndex == 0)
            {
                Grid11.Children.Add(ImageViewBaseControlList[0]);
            }
            else if (tab.SelectedIndex == 1)
            {
                Grid21.Children.Add(ImageViewBaseControlList[0]);
                Grid22.Children.Add(ImageViewBaseControlList[1]);
            }
            else if (tab.SelectedIndex == 2)
            {
                Grid31.Children.Add(ImageViewBaseControlList[0]);
                Grid32.Children.Add(ImageViewBaseControlList[1]);
                Grid33.Children.Add(ImageViewBaseControlList[2]);
                Grid34.Children.Add(ImageViewBaseControlList[3]);
            }
        }

        private List<ImageViewBaseControl> GetShowedImageBaseControl()
        {
            if (ViewModel.SelectedIndex == 0)
            {
                return new List<ImageViewBaseControl>() { ImageViewBaseControlList[0] };
            }
            else if (ViewModel.SelectedIndex == 1)
            {
                return new List<ImageViewBaseControl>() { ImageViewBaseControlList[0], ImageViewBaseControlList[1] };
            }
            else if (ViewModel.SelectedIndex == 2)
            {
                return new List<ImageViewBaseControl>()
                {
                    ImageViewBaseControlList[0],
                    ImageViewBaseControlList[1],
                    ImageViewBaseControlList[2],
                    ImageViewBaseControlList[3],
                };
            }
            else
            {
                // For any index other than 0, 1 or 2, no list is built and null is returned.
                return null;
            }
        }

        /// <summary>
        /// ClickColorButton(ボタンクリック時)のイベントハンドラ
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void ContrastSettingControl_ClickColorButton(object arg1, System.Windows.RoutedEventArgs arg2)
        {
            // The color button resets the contrast settings to their defaults.
            ViewModel.ContrastSettingViewModel.SetDefault();
        }
    }
}
