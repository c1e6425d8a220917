using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// エンジニアリングツールのメイン画面ViewModel
    /// </summary>
    public class EngineeringToolViewModel : ViewModelBase
    {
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
