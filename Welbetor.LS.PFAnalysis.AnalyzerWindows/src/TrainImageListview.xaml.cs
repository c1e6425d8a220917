/*
 * Shows a list of training annotation files, forwards user gestures to host-supplied callbacks and
 * adapts its columns to the training mode. Double-click, Set ROI and Delete each pass the
 * TrainSettingViewModel DataContext and the selected AnnotationFileViewModel to one public
 * delegate field, so the host decides what happens. When the DataContext changes, semantic mode
 * hides the ROI menu item and takes out the last grid column, keeping it so another mode can put
 * it back.
 */
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for TrainImageListView.xaml
    /// </summary>
    public partial class TrainImageListView : UserControl
    {
        public TrainImageListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each callback starts as an empty lambda so the handlers can call it without a null
        /// check; the host replaces it by assignment, and assigning null would make the next
        /// gesture throw.
        /// </summary>
        public Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel> ListViewDobleClicked = new Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel>(
            (TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel annotationFile)
            =>
            { }
            );

        public Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel> ContextMenuSetROIClicked = new Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel>(
            (TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel annotationFile)
            =>
            { }
            );

        public Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel> ContextMenuDeleteTrainImageClicked = new Action<TrainSettingViewModel, TrainSettingInformationViewModel.AnnotationFileViewModel>(
            (TrainSettingViewModel trainVM, TrainSettingInformationViewModel.AnnotationFileViewModel annotationFile)
            =>
            { }
            );

        /// <summary>
        /// Non-null exactly while the last column is detached from the grid, so it is both the
        /// stored column and the flag that makes removal and restoration happen at most once each.
        /// </summary>
        private GridViewColumn removedLastColumn;

        /// <summary>
        /// In semantic segmentation mode the ROI menu item is hidden and the last grid column is
        /// removed once; a later context in another mode restores both.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var trainSettingVM = this.DataContext as TrainSettingViewModel;
            // A null or differently typed context leaves the menu item and columns as they were.
            if (trainSettingVM != null)
            {
                if (trainSettingVM.DeepLearningTrainMode == DeepLearningTrainModeType.Semantic)
                {
                    MenuItemSetROI.Visibility = Visibility.Collapsed;
                    if (removedLastColumn == null)
                    {
                        var lastColumn = (listView1.View as GridView).Columns.Last();
                        (listView1.View as GridView).Columns.Remove(lastColumn);
                        removedLastColumn = lastColumn;
                    }
                }
                else if (removedLastColumn != null)
                {
                    MenuItemSetROI.Visibility = Visibility.Visible;
                    (listView1.View as GridView).Columns.Add(removedLastColumn);
                    removedLastColumn = null;
                }
            }
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var trainSettingVM = this.DataContext as TrainSettingViewModel;
            var annotationFile = listView1.SelectedItem as TrainSettingInformationViewModel.AnnotationFileViewModel;
            // Unlike the menu handlers, this fires even with no selection, so the callback may
            // receive a null annotation file, or a null view model if the context is another type.
            ListViewDobleClicked(trainSettingVM, annotationFile);
        }

        private void MenuItem_SetROI_Click(object sender, RoutedEventArgs e)
        {
            if (listView1.SelectedItem != null)
            {
                var trainSettingVM = this.DataContext as TrainSettingViewModel;
                var annotationFile = listView1.SelectedItem as TrainSettingInformationViewModel.AnnotationFileViewModel;
                ContextMenuSetROIClicked(trainSettingVM, annotationFile);
            }
        }

        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (listView1.SelectedItem != null)
            {
                var trainSettingVM = this.DataContext as TrainSettingViewModel;
                var annotationFile = listView1.SelectedItem as TrainSettingInformationViewModel.AnnotationFileViewModel;
                ContextMenuDeleteTrainImageClicked(trainSettingVM, annotationFile);
            }
        }
    }
}
