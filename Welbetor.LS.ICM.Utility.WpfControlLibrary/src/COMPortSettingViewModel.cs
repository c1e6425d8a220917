using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO.Ports;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// COMPortSettingControl のビューモデル
    /// </summary>
    public class COMPortSettingViewModel : ViewModelBase
    {
        private COMPort selectComPort;

        public COMPortSettingViewModel()
        {
        }

        /// <summary>
        /// 設定中のCOMポートを指定して作成する
        /// </summary>
        public COMPortSettingViewModel(COMPort comPort)
        {
            this.selectComPort = comPort;
        }

        /// <summary>
        /// 選択中のCOMポート
        /// </summary>
        public COMPort SelectComPort
        {
            get { return selectComPort; }
            set { Set(() => SelectComPort, ref selectComPort, value); }
        }

        /// <summary>
        /// COMポートの一覧を読み直したときに発生する
        /// </summary>
        public event Action UpdatedComPortList;

        /// <summary>
        /// PCにあるCOMポートの一覧を取得する
        /// </summary>
        public static IEnumerable<COMPort> GetComPortList()
        {
            return SerialPort.GetPortNames().Select(name => new COMPort { Name = name, Caption = name }).ToList();
        }

        /// <summary>
        /// PCにあるCOMポートの一覧(表示名は書き換えられる)
        /// </summary>
        public ObservableCollection<COMPort> ComPortList { get; } = new ObservableCollection<COMPort>();

        /// <summary>
        /// COMポート名の一覧を読み直す
        /// </summary>
        public void UpdateComPortList()
        {
            // Clear makes the combo box (SelectedItem, TwoWay) write null into SelectComPort: the
            // chosen port is kept as the new list's item of the same name, or as it was.
            var chosen = this.SelectComPort;
            this.ComPortList.Clear();
            foreach (var port in GetComPortList())
            {
                this.ComPortList.Add(port);
            }
            this.SelectComPort = this.ComPortList.FirstOrDefault(port => port.Name == chosen?.Name) ?? chosen;
            UpdatedComPortList?.Invoke();
        }
    }
}
