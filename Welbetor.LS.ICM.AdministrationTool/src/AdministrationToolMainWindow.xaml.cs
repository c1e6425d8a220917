using Welbetor.LS.ICM.CommonDataBase.InterfaceBench;
using System.Windows;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// AdministrationToolMainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AdministrationToolMainWindow : Window
    {
        public AdministrationToolMainWindow()
        {
            InitializeComponent();
        }

        public AdministrationToolMainViewModel ViewModel
        {
            get { return this.DataContext as AdministrationToolMainViewModel; }
        }

        /// <summary>
        /// Fixes the width at the laid-out value, then lets only the height follow the content.
        /// Within the window's size limits, growing content changes the height, never the width.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 幅設定
            Width = this.ActualWidth;

            // 高さはMin、Max以内で自動
            SizeToContent = SizeToContent.Height;
        }

        /// <summary>
        /// Probes the ports for the units of the COM port check tab; the tab shows the port each
        /// unit answered on.
        /// </summary>
        private void CheckCOMPortButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.COMPortCheckerViewModel.ShowCheckCOMPortDialog();
        }

        private void DeviceManagerButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.COMPortCheckerViewModel.ShowDeviceManager();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="result"></param>
        public void OnClose(bool result)
        {
            // The result argument is not used; the window is only closed.
            Close();
        }
    }
}
