using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// ファーム書込ツールViewModelクラス
    /// </summary>
    public class FirmWritingToolViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// ハンドリング装置
        /// </summary>
        protected IHandlingDeviceManageable HandlingDevice { get; private set; }

        /// <summary>
        /// 拡張デバイス(シリアル接続が無いときは null)
        /// </summary>
        protected IExtendedDeviceManageable DeviceManageable { get; private set; }

        /// <summary>
        /// The flags are fixed at construction.
        /// </summary>
        protected bool IsSS2000 { get; private set; }

        protected bool IsCQV { get; private set; }

        protected bool IsYMGMode { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FirmWritingToolViewModel(IHandlingDeviceManageable handlingDevice, IExtendedDeviceManageable deviceManageable, bool isSS2000 = false, bool isCQV = false, bool isYMGMode = false)
        {
            this.HandlingDevice = handlingDevice;
            // May be null when there is no serial connection.
            this.DeviceManageable = deviceManageable;
            this.IsSS2000 = isSS2000;
            this.IsCQV = isCQV;
            this.IsYMGMode = isYMGMode;
        }

        /// <summary>
        /// 開く
        /// </summary>
        public virtual void Open()
        {
            // ReOpen runs only for a closed port. Calling Open on an open port does nothing.
            // HandlingDevice and its RemoteDevice must be non-null.
            if (!this.HandlingDevice.RemoteDevice.IsOpened)
            {
                this.HandlingDevice.RemoteDevice.ReOpen();
            }
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public virtual void Close()
        {
            // Only an open port is closed, so repeated calls do nothing.
            if (this.HandlingDevice.RemoteDevice.IsOpened)
            {
                this.HandlingDevice.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// ポートが開いているかを確認する
        /// </summary>
        public bool CheckConnection()
        {
            return this.HandlingDevice.RemoteDevice.IsOpened;
        }

        /// <summary>
        /// Lets subclasses raise a change notification by property name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
