/*
 * Lets the user paint a segmentation image over a picture, with the view model's answer image
 * overlaid on the image view. The constructor creates a PaintWindowViewModel from the target
 * directory and makes it the DataContext, and the menu, button and key handlers forward to it.
 * While the pointer is over the image view, a yellow square follows it. The square is sized by the
 * view model's SampleDisplayWidth and centred on the pointer; it is added on mouse enter, moved on
 * every mouse move and removed on mouse leave. F7 and F8 change the point size, and closing the
 * window disposes the view model.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAI.DeepLearning;
using Welbetor.LS.PFAnalysis.ImageProcessor.Impl;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// PaintWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PaintWindow : Window
    {
        /// <summary>
        /// Canvas key for the cursor square, shared by the enter, move and leave handlers.
        /// </summary>
        private readonly string rectangle_name_on_ImageViewControl = "Rectangle";
        private bool isDebug;

        public PaintWindow(string targetDirctory, bool isDebug)
        {
            this.InitializeComponent();
            // Set before the PaintWindowViewModel property is read on the lines below, since that
            // property casts DataContext.
            this.DataContext = new PaintWindowViewModel(targetDirctory);
            // The answer overlay (the window's resource) lies on the image view's canvas, so it
            // scrolls and zooms with the image; the cursor square is added above it.
            var answerImage = (System.Windows.Controls.Image)this.FindResource("answerImage");
            answerImage.DataContext = this.DataContext;
            // The overlay is sized to the view model's image dimensions and anchored at the
            // origin.
            this.imageControlView.AddImage("AnswerImage", 0, 0, this.PaintWindowViewModel.ImageWidth, this.PaintWindowViewModel.ImageHeight, ref answerImage);

            this.isDebug = isDebug;
            this.debugMenu1.Visibility = isDebug ? Visibility.Visible : Visibility.Collapsed;
            this.Closed += Window_Closed;
        }

        public PaintWindowViewModel PaintWindowViewModel { get { return this.DataContext as PaintWindowViewModel; } }

        //save
        private void Button_SaveTrainImage_Click(object sender, RoutedEventArgs e)
        {
            this.PaintWindowViewModel.SaveSegmentationImage();
        }

        private void MenuItem_SaveMergeImage_Click(object sender, RoutedEventArgs e)
        {
            var dialog = TrainFolderUtil.GetSelectFolderWindow();

            // The merged sequence is written only when the WinForms folder dialog ends with OK.
            if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.PaintWindowViewModel.SaveMergeImageSequence(dialog.SelectedPath);
            }
        }

        //Operation1
        private void MenuItem_ChangeOneColor_Click(object sender, RoutedEventArgs e)
        {
           this.PaintWindowViewModel.ShowChangeOneColorWindow(this, false);
        }

        //Operation2
        private void MenuItem_ChangeOneColorSequence_Click(object sender, RoutedEventArgs e)
        {
            // The same call as Operation1, with true instead of false.
            this.PaintWindowViewModel.ShowChangeOneColorWindow(this, true);
        }

        //Operation3
        private void MenuItem_EditObjectSizeSequence_Click(object sender, RoutedEventArgs e)
        {
            this.PaintWindowViewModel.EditObjectSize();
        }

        private void MenuItem_WeightmapSeauence_Click(object sender, RoutedEventArgs e)
        {
            this.PaintWindowViewModel.MakeWeightmapSequence();
        }

        //training
        private void MenuItem_Start_training_Click(object sender, RoutedEventArgs e)
        {
            // The box window passes false, true, true for these flags; the debug flag stored by
            // the constructor is forwarded.
            this.PaintWindowViewModel.OpenTrainWindow(true, false, false, this.isDebug);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F7 and F8 return early, so the common key handler never sees them.
            if(e.Key == Key.F7)
            {
                this.PaintWindowViewModel.DownPointSize();
                return;
            }

            if (e.Key == Key.F8)
            {
                this.PaintWindowViewModel.UpPointSize();
                return;
            }

            this.PaintWindowViewModel.CommonKeyDownProcess(e);
        }

        //this method is called when mouse moved  by the imageView
        private void ImageViewControl_ImageArea_MouseMove(int arg1, int arg2)
        {
            // displayWidth is a double, so halving keeps fractions: with a width of 15 and the
            // pointer at (100, 50), the square's corner goes to (92.5, 42.5), which centres it on
            // the pointer.
            double displayWidth = this.PaintWindowViewModel.SampleDisplayWidth;
            this.imageControlView.MoveCanvasItems(this.rectangle_name_on_ImageViewControl, arg1 - displayWidth / 2, arg2 - displayWidth / 2);
            // The square is moved before the location info is updated.
            this.PaintWindowViewModel.UpdateMouseLocationInfo(arg1, arg2);
        }

        private void imageControlView_MouseEnter(object sender, MouseEventArgs e)
        {
            double displayWidth = this.PaintWindowViewModel.SampleDisplayWidth;
            // The square is added at (0,0) with a side of SampleDisplayWidth read at this moment,
            // and the first mouse move brings it under the pointer.
            this.imageControlView.AddRectangle(this.rectangle_name_on_ImageViewControl, 0, 0, displayWidth, displayWidth, Colors.Transparent, true, 2, Colors.Yellow);
        }

        private void imageControlView_MouseLeave(object sender, MouseEventArgs e)
        {
            // Removing the square on leave lets the next enter add it again under the same name.
            this.imageControlView.RemoveCanvasItem(this.rectangle_name_on_ImageViewControl);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposes the view model, then unhooks the handler.
            this.PaintWindowViewModel.Dispose();
            this.Closed -= Window_Closed;
        }
    }
}
