/*
 * Hosts the 3D image view. The constructor builds one Image3DViewBaseControl. When the data
 * context becomes an IMultiImage3DViewModel with the 3D viewer option enabled, the child gets the
 * first entry of ImageVMs as its data context, and GetFrameworkElemnt is registered on the view
 * model. Changing tabs clears Grid11, marks the first image view model as current, and puts the
 * child back into Grid11 only for the intensity image tab. GetFrameworkElemnt reports the child's
 * imagePanel with a rectangle of its rendered pixel size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Show;
using Welbetor.LS.PF.UIStyle;
using Microsoft.Win32;
using Welbetor.LS.PFImage.Drawing;
using System.Windows.Threading;
using Welbetor.LS.PFImage;
using Welbetor.LS.PFUtility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MultiImage3DViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiImage3DViewControl : UserControl
    {
        public IMultiImage3DViewModel ViewModel { get { return DataContext as IMultiImage3DViewModel; } }

        /// <summary>
        /// Holds the child views. The constructor puts exactly one control in it, and every other
        /// method uses index 0 or loops up to 1, so that count and these indexes must stay matched.
        /// </summary>
        List<Image3DViewBaseControl> ImageViewBaseControlList = new List<Image3DViewBaseControl>();

        public MultiImage3DViewControl()
        {
            InitializeComponent();
         
            for (int i = 0; i < 1; i++)
            {
                var ImageViewBaseControl = new Image3DViewBaseControl();              
                ImageViewBaseControlList.Add(ImageViewBaseControl);
            }
        }

       

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {        
            foreach (var item in ImageViewBaseControlList)
            {             
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (var item in ImageViewBaseControlList)
            {             
            }
        }

        /// <summary>
        /// Returns at once when ViewModel is null, as when the context is cleared or of another
        /// type. When the 3D viewer is off, the child keeps no data context.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null || !ViewModel.SettingProvider.ActivateOptionSetting.Enable3DViewer)
            {
                return;
            }

            // Lets the view model obtain the rendered image panel and its size through this
            // control.
            ViewModel.GetFrameworkElement = GetFrameworkElemnt;
            for (int i = 0; i < 1; i++)
            {
                // Pairs child i with ImageVMs[i], so ImageVMs must hold at least one item by the
                // time the data context is set.
                ImageViewBaseControlList[i].DataContext = ViewModel.ImageVMs[i];
            }
        }

        private void imageView_ScrollChangedFromScaleChanged(double arg1, double arg2)
        {
            if (!this.ViewModel.IsScaleSync)
            {
                return;
            }

            foreach (var item in GetShowedImageBaseControl())
            {
            }
        }

        public Tuple<FrameworkElement, Int32Rect> GetFrameworkElemnt()
        {
            // The offsets stay 0, so the rectangle always starts at the panel's top-left corner.
            double dpiScaleX = 0;
            double dpiScaleY = 0;
            double offsetX = 0;
            double offsetY = 0;
            FrameworkElement image = ImageViewBaseControlList[0].imagePanel;
            // Width and height are multiplied by the layout transform's X and Y scale and then
            // truncated: an ActualWidth of 400 under a scale of 1.5 gives a rectangle 600 pixels
            // wide.
            dpiScaleX = image.ActualWidth * image.LayoutTransform.Value.M11;
            dpiScaleY = image.ActualHeight * image.LayoutTransform.Value.M22;
            return new Tuple<FrameworkElement, Int32Rect>(ImageViewBaseControlList[0].imagePanel, new Int32Rect((int)offsetX, (int)offsetY, (int)dpiScaleX, (int)dpiScaleY));
        }


        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as System.Windows.Controls.TabControl;
            
            // Clearing first keeps the child from being added to Grid11 twice, which a WPF panel
            // rejects for an element that is already its child.
            Grid11.Children.Clear();
            // InitializeIsCurrent runs first, and then the first image view model is marked
            // current.
            ViewModel.InitializeIsCurrent();
            ViewModel.ImageVMs[0].IsCurrent = true;
            
            // On any other tab, Grid11 stays empty.
            if (tabControl.SelectedIndex == (int)MultiImageViewerModel.ImageViewTab.IntensityImageViewer)
            {                
                Grid11.Children.Add(ImageViewBaseControlList[0]);
            }
        }

        private List<Image3DViewBaseControl> GetShowedImageBaseControl()
        {
            if (ViewModel.SelectedIndex == (int)MultiImageViewerModel.ImageViewTab.IntensityImageViewer)
            {
                return new List<Image3DViewBaseControl>() { ImageViewBaseControlList[0] };                
            }
            // Returns null, not an empty list, when another tab is selected.
            return null;
        }
     

        private void ContrastSettingControl_ClickColorButton(object arg1, RoutedEventArgs arg2)
        {
            // A color button click resets the contrast settings to their defaults through the view
            // model.
            this.ViewModel.ContrastSettingViewModel.SetDefault();
        }
    }

    // BinningFactorChangedEvent: built from 008 BinningFactorChangedEvent.cs (the same class).
}
