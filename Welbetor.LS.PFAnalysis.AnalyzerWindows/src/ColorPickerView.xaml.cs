/*
 * Code-behind for the color picker: it takes keyboard focus whenever the control becomes visible,
 * and a left-button press on its popup closes that popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ColorPickerView.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorPickerView : UserControl
    {
        public ColorPickerView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue;
        }

        private void SetColorButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged always reports a bool, so this cast is valid.
            if ((bool)e.NewValue)
            {
                this.Focus();
            }
        }

        private void colorPickerPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast to Popup, so this handler is meant to be attached to a Popup
            // element.
            var popup = sender as Popup;
            popup.IsOpen = false;
        }
    }
}
