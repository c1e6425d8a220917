/*
 * Code-behind for a well-range dialog whose buttons and shortcuts drive the view model. All and
 * Ctrl+A select every well, and Clear deselects them. OK writes the selection back through
 * UpdateSource before closing with true, while Cancel and Escape close with false. The window is
 * enlarged for plates of 384 wells or more, both when a view model with a container arrives and
 * when the container control reports its wells.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Region;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// RangeWellsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RangeWellsWindow : Window
    {
        public RangeWellsWindow()
        {
            this.InitializeComponent();
        }

        public RangeWellsViewModel ViewModel
        {
            get { return DataContext as RangeWellsViewModel; }
            set { DataContext = value; }
        }

        #region "Events"

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null && this.ViewModel.ContainerViewModel.Container != null)
            {
                this.InitialSize();
            }
        }

        /// <summary>
        /// Windowサイズを調整する
        /// </summary>
        private void InitialSize()
        {
            var well = this.ViewModel.ContainerViewModel.Container.Well;
            // Plates under 384 wells keep the size set in the XAML.
            if (well < 384)
            {
                return;
            }
            
            // The scale grows with well count: 384 wells gives 384 / 96 / 3 ≈ 1.33 and 1536 wells
            // about 5.33, so a 600-wide window would become 800 or 3200 before the screen cap.
            var rate = well / 96d / 3;
            // Each side is capped at the primary screen's bounds minus 150, so a 1920-wide screen
            // limits the width to 1770.
            var maxWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - 150;
            var maxHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 150;
            var newWidth = (int)(this.Width * rate);
            var newHeight = (int)(this.Height * rate);
            this.Width = maxWidth > newWidth ? newWidth : maxWidth;
            this.Height = maxHeight > newHeight ? newHeight : maxHeight;
        }

        private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata)
        {
            var vm = this.DataContext as RangeWellsViewModel;
            if ( vm != null )
            {
                // The control's well data is handed to the container view model before resizing,
                // so the size follows the container's well count.
                vm.ContainerViewModel.SetMeasurementWell(welldata);
                this.InitialSize();
            }
        }

        private void AllSelectButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ChangeAllValue(true);
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ChangeAllValue(false);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // UpdateSource runs only on this route, so Cancel and Escape never push the edited
            // selection to its source.
            this.ViewModel.UpdateSource();
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Either Ctrl key together with A selects all wells and consumes the key.
            if (((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down)
                && e.Key == Key.A)
            {
                this.ViewModel.ChangeAllValue(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        #endregion
    }
}
