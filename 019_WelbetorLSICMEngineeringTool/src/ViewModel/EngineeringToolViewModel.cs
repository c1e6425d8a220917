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
