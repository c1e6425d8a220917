using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// エンジニアリングツールのメイン画面ViewModel
    /// </summary>
    public class EngineeringToolViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once at type initialization. Every panel ViewModel starts as null, and a null
        /// panel is left out of the menu by InitializeContent.
        /// </summary>
        private static readonly EngineeringToolViewModel current = new EngineeringToolViewModel();

        /// <summary>
        /// 現在のインスタンスを取得します。
        /// </summary>
        public static EngineeringToolViewModel Current
        {
            get { return current; }
        }

        /// <summary>
        /// 装置構成
        /// </summary>
        public EquipmentConfiguration Configration { get; set; }

        private FirmWritingToolViewModel firmWritingToolViewModel;
        /// <summary>
        /// ファーム書込ツール
        /// </summary>
        public FirmWritingToolViewModel FirmWritingToolViewModel
        {
            get { return firmWritingToolViewModel; }
            // Set raises PropertyChanged only when the reference changes. The panel properties
            // below follow the same rule.
            set { Set(() => FirmWritingToolViewModel, ref firmWritingToolViewModel, value); }
        }

        private CameraAdjustViewModel cameraAdjustViewModel;
        /// <summary>
        /// カメラ調整
        /// </summary>
        public CameraAdjustViewModel CameraAdjustViewModel
        {
            get { return cameraAdjustViewModel; }
            set { Set(() => CameraAdjustViewModel, ref cameraAdjustViewModel, value); }
        }

        private PDCTLauncherViewModel pdctLauncherViewModel;
        /// <summary>
        /// PDCalibrationTool 起動
        /// </summary>
        public PDCTLauncherViewModel PDCTLauncherViewModel
        {
            get { return pdctLauncherViewModel; }
            set { Set(() => PDCTLauncherViewModel, ref pdctLauncherViewModel, value); }
        }

        private SerialComToolViewModel serialComToolViewModel;
        /// <summary>
        /// シリアル通信コンソール
        /// </summary>
        public SerialComToolViewModel SerialComToolViewModel
        {
            get { return serialComToolViewModel; }
            set { Set(() => SerialComToolViewModel, ref serialComToolViewModel, value); }
        }

        private CommandServiceViewModel commandServiceViewModel;
        /// <summary>
        /// コマンドサービス
        /// </summary>
        public CommandServiceViewModel CommandServiceViewModel
        {
            get { return commandServiceViewModel; }
            set { Set(() => CommandServiceViewModel, ref commandServiceViewModel, value); }
        }

        private EnvironmentInspectionViewModel environmentInspectionViewModel;
        /// <summary>
        /// 環境検査
        /// </summary>
        public EnvironmentInspectionViewModel EnvironmentInspectionViewModel
        {
            get { return environmentInspectionViewModel; }
            set { Set(() => EnvironmentInspectionViewModel, ref environmentInspectionViewModel, value); }
        }

        private LaserPowerMonitorViewModel laserPowerMonitorViewModel;
        /// <summary>
        /// レーザーパワーモニタ・校正
        /// </summary>
        public LaserPowerMonitorViewModel LaserPowerMonitorViewModel
        {
            get { return laserPowerMonitorViewModel; }
            set { Set(() => LaserPowerMonitorViewModel, ref laserPowerMonitorViewModel, value); }
        }

        private VersionInfoViewModel versionInfoViewModel;
        /// <summary>
        /// バージョン情報
        /// </summary>
        public VersionInfoViewModel VersionInfoViewModel
        {
            get { return versionInfoViewModel; }
            set { Set(() => VersionInfoViewModel, ref versionInfoViewModel, value); }
        }

        private TemperatureInspectionViewModel temperatureInspectionViewModel;
        /// <summary>
        /// 温度検査
        /// </summary>
        public TemperatureInspectionViewModel TemperatureInspectionViewModel
        {
            get { return temperatureInspectionViewModel; }
            set { Set(() => TemperatureInspectionViewModel, ref temperatureInspectionViewModel, value); }
        }

        private WaterSupplyViewModel waterSupplyViewModel;
        /// <summary>
        /// 水浸(給水)
        /// </summary>
        public WaterSupplyViewModel WaterSupplyViewModel
        {
            get { return waterSupplyViewModel; }
            set { Set(() => WaterSupplyViewModel, ref waterSupplyViewModel, value); }
        }

        private CameraViewModel cameraViewModel;
        /// <summary>
        /// カメラ
        /// </summary>
        public CameraViewModel CameraViewModel
        {
            get { return cameraViewModel; }
            set { Set(() => CameraViewModel, ref cameraViewModel, value); }
        }

        private MotorViewModel motorViewModel;
        /// <summary>
        /// モーター
        /// </summary>
        public MotorViewModel MotorViewModel
        {
            get { return motorViewModel; }
            set { Set(() => MotorViewModel, ref motorViewModel, value); }
        }

        /// <summary>
        /// SS2000の画面群(SS2000ハンドリングの時だけ)
        /// </summary>
        public EngineeringToolSS2kViewModel SS2kViewModel { get; set; }

        /// <summary>
        /// Starts as an empty list so the menu binding has something before InitializeContent runs.
        /// </summary>
        private List<string> menuListItem = new List<string>();
        /// <summary>
        /// メニュー項目
        /// </summary>
        public List<string> MenuListItem
        {
            get { return menuListItem; }
            private set { Set(() => MenuListItem, ref menuListItem, value); }
        }

        private string selectedMenuItem;
        /// <summary>
        /// 選択中のメニュー項目。選択すると、その画面を表示します。
        /// </summary>
        public string SelectedMenuItem
        {
            get { return selectedMenuItem; }
            set
            {
                // Set returns true only for a different value. Reselecting the current item does
                // not reassign CurrentContent.
                if (Set(() => SelectedMenuItem, ref selectedMenuItem, value))
                {
                    CurrentContent = SelectNextContent(value);
                }
            }
        }

        private object currentContent;
        /// <summary>
        /// 表示中の画面のViewModel
        /// </summary>
        public object CurrentContent
        {
            get { return currentContent; }
            private set { Set(() => CurrentContent, ref currentContent, value); }
        }

        /// <summary>
        /// デバイスを初期化します。false で終了時の後始末(通信を閉じる)をします。
        /// </summary>
        public void InitializeDevice(IDeviceManageable deviceManager, EquipmentProvider equipmentProvider, bool isInitialize)
        {
            // With false, a null or already closed RemoteDevice is left untouched.
            if (isInitialize)
            {
                deviceManager.InitDeviceModelObjects(equipmentProvider.Config);
            }
            else if (deviceManager.RemoteDevice != null && deviceManager.RemoteDevice.IsOpened)
            {
                deviceManager.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// 生成済みの画面からメニューを作り、先頭の画面を表示します。
        /// 装置の画面はシリアル通信が開けた時だけ、温度検査はTORREVIKモードの時だけ、給水はCQの時だけ並びます。
        /// </summary>
        public void InitializeContent(bool isTORREVIKMode, bool isSerialOpen)
        {
            // The order of additions is the menu order, and the first surviving item is shown.
            // Configration must be set before this is called.
            var items = new List<string>();
            // Without an open serial port, only Camera and FirmWritingTool are offered here.
            if (isSerialOpen)
            {
                items.Add("SerialComTool");
                items.Add("VersionInfo");
                items.Add("CommandService");
                items.Add("LaserPowerMonitor");
                items.Add("CameraAdjust");
                items.Add("EnvironmentInspection");
                if (isTORREVIKMode)
                {
                    items.Add("TemperatureInspection");
                }
                items.Add("Motor");
                // The water-immersion unit is the CQ's: only the CQ's device manager holds its
                // devices (DeviceManagerFactory), so other machines are not offered the panel.
                if (Configration.MachineType.IsCQV())
                {
                    items.Add("WaterSupply");
                }
                items.Add("PDCTLauncher");
            }
            items.Add("Camera");
            items.Add("FirmWritingTool");
            // This runs before filtering, so any name left in the list is still dropped if no
            // ViewModel answers for it.
            EngineeringToolSS2kViewModel.RefreshMenuItemSS2000(items, Configration);

            // Names whose panel is null are removed, so every menu entry has content. The new list
            // always raises a change notification.
            MenuListItem = items.Where(o => SelectNextContent(o) != null).ToList();
            // An empty menu selects null. A null string falls to the default branch of
            // SelectNextContent.
            SelectedMenuItem = MenuListItem.FirstOrDefault();
        }

        /// <summary>
        /// 表示中の画面のデバイス処理を中止します。
        /// </summary>
        public void AbortDeviceOfCurrentContent()
        {
            (CurrentContent as EnvironmentInspectionViewModel)?.AbortDevice();
            (CurrentContent as MotorViewModel)?.AbortDevice();
        }

        /// <summary>
        /// メニュー項目の画面のViewModelを返します。該当がなければnull。
        /// </summary>
        private object SelectNextContent(string value)
        {
            // A name not listed here goes to SS2kViewModel. It yields null when SS2kViewModel is
            // null.
            switch (value)
            {
                case "SerialComTool": return SerialComToolViewModel;
                case "VersionInfo": return VersionInfoViewModel;
                case "CommandService": return CommandServiceViewModel;
                case "LaserPowerMonitor": return LaserPowerMonitorViewModel;
                case "CameraAdjust": return CameraAdjustViewModel;
                case "EnvironmentInspection": return EnvironmentInspectionViewModel;
                case "TemperatureInspection": return TemperatureInspectionViewModel;
                case "Motor": return MotorViewModel;
                case "WaterSupply": return WaterSupplyViewModel;
                case "PDCTLauncher": return PDCTLauncherViewModel;
                case "Camera": return CameraViewModel;
                case "FirmWritingTool": return FirmWritingToolViewModel;
                default: return SS2kViewModel?.SelectNextContentSS2k(value);
            }
        }

        /// <summary>
        /// Lock and Release do not count calls. A single Release unlocks the menu after any number
        /// of Locks.
        /// </summary>
        private bool isMenuEnabled = true;

        /// <summary>
        /// メニューが操作可能かを取得します。各パネルが処理中はロックされます。
        /// </summary>
        public bool IsMenuEnabled
        {
            get { return isMenuEnabled; }
            private set { Set(() => IsMenuEnabled, ref isMenuEnabled, value); }
        }

        /// <summary>
        /// メニューをロックします。
        /// </summary>
        public void LockMenuItem()
        {
            IsMenuEnabled = false;
        }

        /// <summary>
        /// メニューのロックを解除します。
        /// </summary>
        public void ReleaseMenuItem()
        {
            IsMenuEnabled = true;
        }
    }
}
