/*
 * Dialog code-behind that sends each button click to the GpuSettingViewModel found in the
 * DataContext: add, remove or auto-fill GPU items, add or remove ports, and reset all numbers. OK
 * and Cancel set DialogResult to true or false and then close, so the code that opened the dialog
 * reads the outcome from ShowDialog. The window sizes itself to its content and detaches its own
 * Closed handler once it has closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// GPU_AdministrationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GPU_AdministrationWindow : Window
    {
        public GPU_AdministrationWindow()
        {
            this.InitializeComponent();
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            this.Closed += GPU_AdministrationWindow_Closed;
        }

        /// <summary>
        /// The DataContext is cast again on every read and gives null when it is not a
        /// GpuSettingViewModel, so every click handler below needs that view model set before the
        /// buttons are used.
        /// </summary>
        public GpuSettingViewModel GpuSettingViewModel { get { return this.DataContext as GpuSettingViewModel; } }

        private void plusButton_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.AddGPUItem();
        }

        private void auto_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.GetAutoGPUData();
        }

        private void minus_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.RemoveSelectedGPUItem();
        }

        private void portPlusButton_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.AddPort();
        }

        private void PortMinusButton_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.RemoveSelectedPortItem();
        }

        private void allReset_Click(object sender, RoutedEventArgs e)
        {
            this.GpuSettingViewModel.AllResetNum();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // False from Cancel and true from OK let the code that showed the dialog tell the two
            // apart after it closes.
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void GPU_AdministrationWindow_Closed(object sender, EventArgs e)
        {
            this.Closed -= GPU_AdministrationWindow_Closed;
        }
    }
}
