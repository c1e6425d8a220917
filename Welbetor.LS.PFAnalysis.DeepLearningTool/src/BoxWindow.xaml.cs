/*
 * Lets the user mark rectangular objects on an image, with the view model's answer image laid over
 * it. The constructor builds a BoxWindowViewModel from the target directory and makes it the
 * DataContext, and almost every handler forwards to it. The image view reports mouse events as
 * image coordinates. A left click asks the view model for the object under the pointer and draws
 * or clears a yellow outline, a drag hands a rectangle to Paint, and a move updates the location
 * info. The Delete button and the Delete key remove the current location, and other keys go to the
 * view model's common key handler. Closing the window disposes the view model.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAI.DeepLearning;
using Welbetor.LS.PFAnalysis.ImageProcessor.Impl;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// BoxWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BoxWindow : Window
    {
        /// <summary>
        /// Key under which the highlight outline is stored on the image view; AddRectangle and
        /// RemoveCanvasItem must use the same name so a later click can clear the outline.
        /// </summary>
        private readonly string rectangle_CanvasItem_name = "SelectedRectangle";
        /// <summary>
        /// Kept so it can be passed on when the training window is opened.
        /// </summary>
        private bool isDebug;

        public BoxWindow(string targetDirctory, bool isDebug)
        {
            this.InitializeComponent();
            // Must come before the lines below, because the BoxWindowViewModel property reads
            // DataContext and would return null until it is set.
            this.DataContext = new BoxWindowViewModel(targetDirctory);
            // The answer overlay (the window's resource) lies on the image view's canvas, so it
            // scrolls and zooms with the image; the highlight rectangle is added above it.
            var answerImage = (System.Windows.Controls.Image)this.FindResource("answerImage");
            answerImage.DataContext = this.DataContext;
            // The overlay is placed at (0,0) and sized to the view model's image width and height,
            // so it covers the same area as the image.
            this.imageViewControl1.AddImage("AnswerImage", 0, 0, this.BoxWindowViewModel.ImageWidth, this.BoxWindowViewModel.ImageHeight, ref answerImage);
            this.isDebug = isDebug;
            this.debugMenu1.Visibility = isDebug ? Visibility.Visible : Visibility.Collapsed;
            // Window_Closed disposes the view model and then removes itself from this event.
            this.Closed += Window_Closed;
        }

        /// <summary>
        /// The as-cast yields null if DataContext holds another type, and every handler below
        /// dereferences the result without a check.
        /// </summary>
        public BoxWindowViewModel BoxWindowViewModel { get { return this.DataContext as BoxWindowViewModel; } }

        //save
        private void Button_SaveAnnotation_Click(object sender, RoutedEventArgs e)
        {
            this.BoxWindowViewModel.SaveAnnoation();
        }

        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            // The outline is cleared together with the location so that no outline stays on a
            // deleted object.
            this.BoxWindowViewModel.DeleteCurrentLocation();
            imageViewControl1.RemoveCanvasItem(rectangle_CanvasItem_name);
        }

        private void MenuItem_MakeAnnotationManul_Click(object sender, RoutedEventArgs e)
        {
            // The converter window opens modeless with this window as its owner, so it stays above
            // this window and closes with it.
            BoxConverterWindow converterWindow = new BoxConverterWindow()
            {
                Owner = this
            };
            converterWindow.Show();
        }

        //exit
        private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuItem_SaveMergeImage_Click(object sender, RoutedEventArgs e)
        {
            var dialog = TrainFolderUtil.GetSelectFolderWindow();

            // The folder dialog is a WinForms one, so its result is compared with the WinForms
            // DialogResult; nothing is saved unless the user confirms with OK.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.BoxWindowViewModel.SaveMergeImageSequence(dialog.SelectedPath);
            }
        }

        //Operation1
        private void MenuItem_ChangeOneColor_Click(object sender, RoutedEventArgs e)
        {
            this.BoxWindowViewModel.ShowChangeOneColorWindow(this, false);
        }

        //Operation2
        private void MenuItem_ChangeOneColorSequence_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same view-model call as the single-image item; only the boolean differs,
            // true here and false there.
            this.BoxWindowViewModel.ShowChangeOneColorWindow(this, true);
        }

        //Operation3
        private void MenuItem_EditObjectSizeSequence_Click(object sender, RoutedEventArgs e)
        {
            this.BoxWindowViewModel.EditObjectSize();
        }

        //training
        private void MenuItem_Start_training_Click(object sender, RoutedEventArgs e)
        {
            // The paint window passes true, false, false for the first three flags; the last
            // argument forwards the debug flag.
            this.BoxWindowViewModel.OpenTrainWindow(false, true, true, isDebug);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

            // Delete returns early, so CommonKeyDownProcess never receives it; this path updates
            // only the view model and leaves the canvas outline in place.
            if (e.Key == Key.Delete)
            {
                this.BoxWindowViewModel.DeleteCurrentLocation();
                return;
            }

            this.BoxWindowViewModel.CommonKeyDownProcess(e);
        }

        //this method is called when mouse is left downed  by the imageView
        private void ImageViewControl_ImageArea_MouseLeftDown(int arg1, int arg2)
        {
            // The view model returns Int32Rect.Empty when no object lies under the clicked point.
            var rect = this.BoxWindowViewModel.SearchObjectUnderMouse(arg1, arg2);

            // A click on empty space removes any outline left by an earlier click.
            if (rect == Int32Rect.Empty)
            {
                imageViewControl1.RemoveCanvasItem(rectangle_CanvasItem_name);
                return;
            }

            // The outline has a transparent fill and a yellow stroke of width 2, drawn at the
            // bounds of the object that was found.
            imageViewControl1.AddRectangle(rectangle_CanvasItem_name, rect.X, rect.Y, rect.Width, rect.Height,
                System.Windows.Media.Colors.Transparent, true, 2, System.Windows.Media.Colors.Yellow);
        }

        //this method is called when drag and drop occurs on the imageView
        private void ImageViewControl_ImageArea_DragDrop(int arg1, int arg2, int arg3, int arg4)
        {
            // The third and fourth values are the drag's extents; both must be at least 5, so a 10
            // by 3 drag fails the second test and nothing is painted.
            if (arg3 < 5 || arg4 < 5)
            {
                return;
            }

            this.BoxWindowViewModel.Paint(arg1, arg2, arg3, arg4);
        }

        private void ImageViewControl_ImageArea_MouseMove(int arg1, int arg2)
        {
            this.BoxWindowViewModel.UpdateMouseLocationInfo(arg1, arg2);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The view model is disposed first, and the handler then unhooks itself so it cannot
            // run a second time.
            this.BoxWindowViewModel.Dispose();
            this.Closed -= Window_Closed;
        }
    }
}
