using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.IO.Ports;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// COMPortSettingControl のビューモデル
    /// </summary>
    public class COMPortSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// PCにあるCOMポート名の一覧
        /// </summary>
        public ObservableCollection<string> ComPortList { get; } = new ObservableCollection<string>();

        /// <summary>
        /// COMポート名の一覧を読み直す
        /// </summary>
        public void UpdateComPortList()
        {
            this.ComPortList.Clear();
            foreach (var name in SerialPort.GetPortNames())
            {
                this.ComPortList.Add(name);
            }
        }
    }
}
