/*
 * Code-behind for a thumbnail grid of cell images. When the DataContext changes, it gives the view
 * model a delegate that returns the ItemsControl. It also forwards the background and reload
 * buttons. A plain click on an image clears the earlier selection before selecting that image,
 * while a click with Ctrl or Shift held adds the image to the selection. After every click,
 * SelectedChanged reports the view model's whole selected list, which the host panel forwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellInfoImgObjectControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellInfoImgObjectControl : UserControl
    {
        #region プロパティ

        public CellInfoImgObjectViewModel ViewModel { get { return this.DataContext as CellInfoImgObjectViewModel; } }

        /// <summary>
        /// Starts with a no-op handler, so raising it needs no null check even with no subscribers.
        /// </summary>
        public event Action<List<IFeatureData>> SelectedChanged = items => { };

        #endregion

        public CellInfoImgObjectControl()
        {
            this.InitializeComponent();
        }

        // Get infomation of the key pressed
        private bool IsCtrlOrShiftKeyPressed => (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) == KeyStates.Down
                                                              || (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) ==
                                                              KeyStates.Down
                                                              || (Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) ==
                                                              KeyStates.Down
                                                              || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) ==
                                                              KeyStates.Down;

        #region Itemsコントローラ用
        /// <summary>
        /// Hands the view model a way to reach the thumbnail ItemsControl. This runs again for each
        /// new DataContext. Nothing is set when the DataContext is not a CellInfoImgObjectViewModel,
        /// as when it is cleared.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null) ViewModel.GetFrameworkElement = GetFrameworkElement;
        }
        #endregion

        private void BackgroudBlackRb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Background = Colors.Black;
        }

        private void BackgroudWhiteRb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Background = Colors.White;
        }

        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Reload();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as System.Windows.Controls.Image;
            // Each image's DataContext is its per-item ImageViewModel, not the control's view
            // model.
            var imageViewModel = (image.DataContext as CellInfoImgObjectViewModel.ImageViewModel);
            if (!IsCtrlOrShiftKeyPressed)
            {
                ViewModel.SetIsNotSelected();
            }
            // Clicking an image that is already selected leaves it selected; a click never
            // deselects.
            imageViewModel.IsSelected = true;
            // Reports the full selection, not only the clicked image.
            SelectedChanged(ViewModel.GetSelectedObjectDatas());
        }

        /// <summary>
        /// The view model reaches the ItemsControl through this method, after the
        /// DataContextChanged handler hands it over.
        /// </summary>
        public FrameworkElement GetFrameworkElement() { return itemsControl1; }
    }
}
