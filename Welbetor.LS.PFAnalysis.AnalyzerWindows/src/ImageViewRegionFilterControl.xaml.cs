using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewRegionFilterControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewRegionFilterControl : UserControl
    {
        public ImageViewRegionFilterViewModel ViewModel
        {
            get { return this.DataContext as ImageViewRegionFilterViewModel; }
            set { this.DataContext = value; }
        }

        public ImageViewRegionFilterControl()
        {
            this.InitializeComponent();
        }

        private void RegionDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedRegion != null)
            {
                ViewModel.DeleteRegion(ViewModel.SelectedRegion);
                ViewModel.SelectedRegion = null;
            }
        }

        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddScaleBar();
        }

        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.DeleteScaleBar();
        }

        private void imageView_ImageArea_MouseMove(int arg1, int arg2)
        {
            ViewModel.UpdateMouseLocationInfo(arg1, arg2);
        }

        private void imagePanel_MouseLeave(object sender, MouseEventArgs e)
        {
            RegionCanvas regionCanvas = ViewModelBase.FindVisualChild<RegionCanvas>(this);
            if (regionCanvas != null && regionCanvas.Width > 0 && regionCanvas.Height > 0)
            {
                regionCanvas.Canvas_MouseLeave(sender, e);
            }
        }

        private void imageView_ImageArea_MouseRightBottonDown()
        {
            Point position = Mouse.GetPosition(imagePanel);
            IInputElement input = imagePanel.InputHitTest(position);
            if ((input.GetType() == typeof(Polygon)))
            {
                ViewModel.IsRegionDeleteMenu = true;
                var region = (input as FrameworkElement).DataContext as RegionShapeViewModelBase;
                ViewModel.SelectedRegion = region;
            }
            else
            {
                ViewModel.IsRegionDeleteMenu = false;
            }
        }

        public static IEnumerable<T> FindChildren<T>(DependencyObject depObj, Boolean descendant = true) where T : class
        {
            int count = VisualTreeHelper.GetChildrenCount(depObj);
            foreach (var i in RangeEnumerator(0, count - 1))
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child == null) continue;

                if (child is T)
                    yield return child as T;

                if (descendant)
                {
                    count = VisualTreeHelper.GetChildrenCount(child);
                    if (count > 0)
                        foreach (var childOfChild in FindChildren<T>(child, descendant))
                            yield return childOfChild;
                }
            }
        }

        public static IEnumerable<int> RangeEnumerator(int start, int end)
        {
            for (int i = start; i <= end; i++)
                yield return i;
        }

        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            this.ViewModel.ChangeLocation(well, timepoint, field, z, type);
        }

        private void imageProperty_MinusButtonClick()
        {
            if (ViewModel != null)
                ViewModel.ScaleKey -= 1;
        }

        private void imageProperty_PlusButtonClick()
        {
            if (ViewModel != null)
                ViewModel.ScaleKey += 1;
        }
    }
}
