/*
 * Code-behind for a COM port settings control whose DataContext is expected to be a
 * COMPortSettingViewModel; the update button asks that view model to refresh its port list.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// COMPortSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class COMPortSettingControl : UserControl
    {
        public COMPortSettingControl()
        {
            InitializeComponent();
        }
        public COMPortSettingViewModel ViewModel
        {
            get { return this.DataContext as COMPortSettingViewModel; }
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.UpdateComPortList();
        }


    }

}
