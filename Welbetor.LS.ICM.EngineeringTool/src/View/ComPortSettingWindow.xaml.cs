using System;
using System.Windows;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// ComPortSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ComPortSettingWindow : Window
    {
        /// <summary>
        /// OKボタンが押されたときに呼ばれます。
        /// </summary>
        public Action OkButtonPushed { get; set; }

        public ComPortSettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The port list is refreshed on every load. Nothing happens if the DataContext is not a
        /// ComPortSettingWrapperViewModel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ComPortSettingWrapperViewModel)?.ComPortSettingViewModel?.UpdateComPortList();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs before Close, while the window is still open.
            OkButtonPushed?.Invoke();
            this.Close();
        }
    }
}
