/*
 * A WPF view model that reads four sample-rack height values from the handling device's attachment
 * and exposes them as bindable strings, along with a selected tab index and a plate image. The
 * constructor stores two device managers and loads the image. GetSensorValueCommand runs
 * GetSensorValue, which fills the height properties; each setter raises PropertyChanged so the
 * view refreshes. Open, Close and CheckConnection act on the remote devices of both managers,
 * implementing IComPortChangable.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Devices;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class SS2kSampleRackViewModel : ViewModelBase, IComPortChangable
    {
        #region ==================== const ====================

        /// <summary>
        /// Absolute pack URI, so the image is resolved from the EngineeringTool component's
        /// resources rather than from a file path.
        /// </summary>
        private readonly string PathPlate = "pack://application:,,,/EngineeringTool;component/Resources/Plate.png";

        #endregion ==================== const ====================

        #region ==================== 変数宣言 ====================

        private int selectedTabIndex;

        /// <summary>
        /// Heights are stored already formatted with "F2" in the current culture, so a reading of
        /// 12.5 is shown as "12.50".
        /// </summary>
        private string optionHeight;
        private string blockHeight;
        private string plateHeight;
        private string attatchmentHeight;
        private BitmapSource plateImage;

        #endregion ==================== 変数宣言 ====================

        #region ==================== コンストラクタ・デストラクタ ====================

        /// <summary>
        /// Neither manager is checked for null here, yet GetSensorValue, Open, Close and
        /// CheckConnection all dereference them.
        /// </summary>
        public SS2kSampleRackViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k)
        {
            DeviceManager = deviceManager;
            HandlingDeviceManager = deviceManagerSS2k;
            // The image is loaded once at construction and is only replaced if PlateImage is
            // assigned again.
            PlateImage = new BitmapImage(new Uri(PathPlate, UriKind.Absolute));
        }

        #endregion ==================== コンストラクタ・デストラクタ ====================


        #region ==================== プロパティ(パブリック) ====================

        public IDeviceManageable DeviceManager { get; set; }
        public IHandlingDeviceManageable HandlingDeviceManager { get; set; }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                // Setters here raise the change notification on every assignment, even when the
                // value is unchanged.
                selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        public string OptionHeight
        {
            get { return optionHeight; }
            set
            {
                optionHeight = value;
                this.RaisePropertyChanged("OptionHeight");
            }
        }

        public string BlockHeight
        {
            get { return blockHeight; }
            set
            {
                blockHeight = value;
                this.RaisePropertyChanged("BlockHeight");
            }
        }

        public string PlateHeight
        {
            get { return plateHeight; }
            set
            {
                plateHeight = value;
                this.RaisePropertyChanged("PlateHeight");
            }
        }

        public string AttatchmentHeight
        {
            get { return attatchmentHeight; }
            set
            {
                attatchmentHeight = value;
                this.RaisePropertyChanged("AttatchmentHeight");
            }
        }

        public BitmapSource PlateImage
        {
            get { return plateImage; }
            set
            {
                plateImage = value;
                this.RaisePropertyChanged("PlateImage");
            }
        }

        /// <summary>現在値取得</summary>
        private RelayCommand getSensorValueCommand;

        /// <summary>現在値取得コマンド</summary>
        public RelayCommand GetSensorValueCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always see the
                // same instance; its CanExecute always returns true.
                return getSensorValueCommand ?? (getSensorValueCommand = new RelayCommand(
                    () => { GetSensorValue(); },
                    () => { return true; })
                    );
            }
        }

        #endregion ==================== プロパティ(パブリック) ====================

        #region ==================== メソッド(プライベート) ====================

        private void GetSensorValue()
        {
            try
            {
                // Reads through the handling manager's attachment, not through DeviceManager.
                var att = HandlingDeviceManager.Attchment;

                // Assignments run in order, so if a later call throws, the earlier properties
                // already hold new values while the rest keep their old ones.
                OptionHeight = att.GetSampleRackType(SampleRackType.OragePlate).ToString("F2");
                BlockHeight = att.GetSampleRackType(SampleRackType.FourStepPlate).ToString("F2");
                PlateHeight = att.GetSampleRackType(SampleRackType.StandardPlate).ToString("F2");
                AttatchmentHeight = att.GetSampleRackType(SampleRackType.Undefined).ToString("F2");
            }
            catch (Exception e)
            {
                // The inner exception's message is preferred when present, giving the underlying
                // cause when the device layer wraps an error; otherwise the exception's own
                // message is shown.
                MessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, nameof(Exception), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        public bool CheckConnection()
        {
            // Delegates to the static check on SS2kFirmViewModel, passing both managers.
            return SS2kFirmViewModel.CheckConnection(DeviceManager, HandlingDeviceManager);
        }

        /// <summary>
        /// Close communication device
        /// </summary>
        public void Close()
        {
            // Each device is checked on its own, so the handling device is still closed even when
            // the first device was not open.
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.Close();
            }
            if (HandlingDeviceManager.RemoteDevice.IsOpened)
            {
                HandlingDeviceManager.RemoteDevice.Close();
            }
        }
        /// <summary>
        /// Open communication device
        /// </summary>
        public void Open()
        {
            // ReOpen is called only for devices not already open, so an already open connection is
            // left untouched.
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }
            if (!HandlingDeviceManager.RemoteDevice.IsOpened)
            {
                HandlingDeviceManager.RemoteDevice.ReOpen();
            }
        }
        #endregion ==================== メソッド(プライベート) ====================
    }
}
