/*
 * Provides a base window that lays out up to four ML common-region image viewers in one of three
 * tab layouts and keeps them in step with a training-image list. Derived windows first call
 * MakeImageControlInstace to build the four controls. They then call SetDataContextToImageControls
 * once the DataContext holds an AssembleMLCommonRegionViewModel, and call SetImageControlToGrid
 * whenever the tab changes. Double-click and context-menu handlers pick the viewer chosen by a
 * toggle button, point it at an annotation's lot, sheet, layer and shot indices, and refresh the
 * views. While scale sync is on, scale-driven scroll changes are mirrored across the visible
 * viewers, and DeleteEventOnAssembleMLCommonRegionWindow removes those subscriptions.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleMLCommonRegionWindow : Window
    {
        /// <summary>
        /// Fixed number of viewers; the largest layout (tab index 2) uses all four.
        /// </summary>
        protected const int Max_ImageCount = 4;
        /// <summary>
        /// Filled by MakeImageControlInstace; every other member indexes it directly, so it must
        /// hold Max_ImageCount controls before they run.
        /// </summary>
        protected List<ImageViewMLCommonRegionControl> ImageViewrControlList = new List<ImageViewMLCommonRegionControl>();

        public AssembleMLCommonRegionViewModel AssembleMLCommonRegionViewModel
        {
            // Returns null unless the DataContext is an AssembleMLCommonRegionViewModel; the
            // members below dereference it, so the DataContext must be set before they are called.
            get { return this.DataContext as AssembleMLCommonRegionViewModel; }
        }

        protected void MakeImageControlInstace()
        {
            for (int i = 0; i < Max_ImageCount; i++)
            {
                var control = new ImageViewMLCommonRegionControl();
                ImageViewrControlList.Add(control);
                //スケール値の変更イベントを発行した時に画素割合も合わせて発行するように変更
                control.imageView.ScrollChangedFromScaleChanged += imageView_ScrollChangedFromScaleChanged;
            }
        }

        protected void SetDataContextToImageControls()
        {
            for (int i = 0; i < Max_ImageCount; i++)
            {
                // Pairs viewer i with ImageVMs[i], so ImageVMs needs at least four entries and
                // MakeImageControlInstace must already have run.
                ImageViewrControlList[i].DataContext = this.AssembleMLCommonRegionViewModel.ImageVMs[i];
            }
        }

        protected List<ImageViewMLCommonRegionControl> GetShowedImageBaseControl()
        {
            // Maps the layout index to the viewers on screen: 0 gives one, 1 gives two, 2 gives
            // all four, matching SetImageControlToGrid; any other index yields null.
            if (this.AssembleMLCommonRegionViewModel.SelectedIndex == 0)
            {
                return new List<ImageViewMLCommonRegionControl>()
                {
                    ImageViewrControlList[0],
                };
            }
            else if (this.AssembleMLCommonRegionViewModel.SelectedIndex == 1)
            {
                return new List<ImageViewMLCommonRegionControl>()
                {
                    ImageViewrControlList[0],
                    ImageViewrControlList[1],
                };
            }
            else if (this.AssembleMLCommonRegionViewModel.SelectedIndex == 2)
            {
                return new List<ImageViewMLCommonRegionControl>()
                {
                    ImageViewrControlList[0],
                    ImageViewrControlList[1],
                    ImageViewrControlList[2],
                    ImageViewrControlList[3],
                };
            }
            return null;
        }

        protected void SetImageControlToGrid(TabControl tabControl, Grid Grid11, Grid Grid21, Grid Grid22, Grid Grid31, Grid Grid32, Grid Grid33, Grid Grid34)
        {
            // All grids are emptied before placing controls because a WPF element can have only
            // one parent; moving viewer 0 from Grid11 to Grid21 without this would throw.
            Grid11.Children.Clear();
            Grid21.Children.Clear();
            Grid22.Children.Clear();
            Grid31.Children.Clear();
            Grid32.Children.Clear();
            Grid33.Children.Clear();
            Grid34.Children.Clear();

            // Tab 0 uses a single pane, tab 1 two panes and tab 2 four panes; other indices leave
            // every grid empty.
            if (tabControl.SelectedIndex == 0)
            {
                Grid11.Children.Add(ImageViewrControlList[0]);
            }
            else if (tabControl.SelectedIndex == 1)
            {
                Grid21.Children.Add(ImageViewrControlList[0]);
                Grid22.Children.Add(ImageViewrControlList[1]);
            }
            else if (tabControl.SelectedIndex == 2)
            {
                Grid31.Children.Add(ImageViewrControlList[0]);
                Grid32.Children.Add(ImageViewrControlList[1]);
                Grid33.Children.Add(ImageViewrControlList[2]);
                Grid34.Children.Add(ImageViewrControlList[3]);
            }
        }

        #region overload
        protected void TrainImageListView1_MouseDoubleClick(TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel vm)
        {
            // PressedToggleButtonNumber is one-based, so button 3 selects
            // ImageViewrControlList[2]; valid values are 1 to 4.
            int pressedNum = trainVM.InformationVM.PressedToggleButtonNumber - 1;
            var container = ImageViewrControlList[pressedNum];
            var imageVM = container.DataContext as ImageViewMLCommonRegionViewModel;
            SetLocation(vm, imageVM);
            // Only the chosen viewer is refreshed here, whereas the context-menu handlers redraw
            // every viewer that has an image.
            imageVM.UpdateImage();
        }

        protected void TrainImageListView1_ContextMenuSetROIClick(TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel vm)
        {
            int pressedNum = trainVM.InformationVM.PressedToggleButtonNumber - 1;
            var container = ImageViewrControlList[pressedNum];
            var imageVM = container.DataContext as ImageViewMLCommonRegionViewModel;
            // SetROI receives the result of Clone on the image currently shown, not the ViewImage
            // instance itself.
            var image = imageVM.ViewImage.Clone();
            trainVM.InformationVM.SetROI(vm, image);
            SetLocation(vm, imageVM);           
            // After the ROI is set and the location moved, every viewer with an image is redrawn.
            UpdateImage();
        }
        protected void SetLocation(TrainSettingInformationViewModel.AnnotationFileViewModel vm, ImageViewMLCommonRegionViewModel imageVM)
        {
            int lotNumber, sheetNumber, layerNumber, xShot, yShot;
            // The annotation's five indices are packed into one tuple in lot, sheet, layer, xShot,
            // yShot order for SetIndex.
            vm.GetIndexValue(out lotNumber, out sheetNumber, out layerNumber, out xShot, out yShot);
            imageVM.SetIndex(new Tuple<int, int, int, int, int>(lotNumber, sheetNumber, layerNumber, xShot, yShot));
        }


        protected void TrainImageListView1_ContextMenuDeleteTrainImageClick(TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel vm)
        {
            #region delete from files
            HashSet<long> ids = vm.GetObjectIDs();
            // The predicate is true for sample images whose ObjectID is not among this
            // annotation's IDs; it is handed to DeleteImages as the filter over the class's
            // samples.
            Func<MLCommonSampleImage, bool> expression = (item) =>
                {
                    return !ids.Contains(item.ObjectID);
                };
            this.AssembleMLCommonRegionViewModel.EditMLCommonClassViewModel.DeleteImages(expression);
            #endregion
            // The annotation entry is removed from the training information only after the sample
            // images have been filtered, and then all viewers are redrawn.
            trainVM.InformationVM.DeleteTrainImage(vm);
            UpdateImage();
        }

        protected void UpdateImage()
        {
            foreach (var imageVM in ImageViewrControlList)
            {
                var container = imageVM.DataContext as ImageViewMLCommonRegionViewModel;
                // Viewers with no image loaded are skipped.
                if (container.ViewImage != null)
                {
                    container.UpdateImage();
                }
            }            
        }
        #endregion overload

        #region event
        protected void imageView_ScrollChangedFromScaleChanged(double arg1, double arg2)
        {
            // With sync off the scrolling viewer moves alone; with it on, every visible viewer,
            // including the one that raised the event, gets the same horizontal and vertical
            // offsets arg1 and arg2.
            if (AssembleMLCommonRegionViewModel.IsScaleSync)
            {
                foreach (var container in GetShowedImageBaseControl())
                {
                    var scrollViewer = container.imageView.scrollViewer;
                    scrollViewer.ScrollToHorizontalOffset(arg1);
                    scrollViewer.ScrollToVerticalOffset(arg2);
                }
            }
        }
        protected void DeleteEventOnAssembleMLCommonRegionWindow()
        {
            //スケール値の変更イベントを発行した時に画素割合も合わせて発行するように変更
            foreach (var container in ImageViewrControlList)
            {
                // Undoes the subscription made in MakeImageControlInstace so the viewers no longer
                // reference this window's handler.
                container.imageView.ScrollChangedFromScaleChanged -= imageView_ScrollChangedFromScaleChanged;
            }        
        }        
        #endregion event
    }
}
