using System;
using System.Windows;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// 起動時のライセンス認証を実行し、結果を ActivationCompleted で返す
    /// </summary>
    public class ActivationSettingCommandModel
    {
        /// <summary>
        /// ライセンス情報のフォルダ
        /// </summary>
        public string ShareActivationPath { get; set; }

        /// <summary>
        /// Only an initial call can execute.
        /// </summary>
        public bool CanExecute(bool isinitial)
        {
            return isinitial;
        }

        /// <summary>
        /// isinitial means the startup check: Cancel then forces shutdown. isNoWindow skips the
        /// dialog and uses whatever Initialize produced.
        /// </summary>
        public void Execute(bool isinitial, bool isNoWindow = false)
        {
            using (var licenseVm = new ActivationSettingViewModel { IsForceShowDialog = !isinitial, Version = Util.VersionInfoCollecter.AssemblyVersion, InfoFolderPath = ShareActivationPath })
            {
                licenseVm.Initialize();

                CQVActivationCode code = null;
                bool isForceShutDown = false;
                if (licenseVm.IsShowDialog && !isNoWindow)
                {
                    bool? result = ShowDialog(licenseVm, isinitial);
                    // OK without a code forces shutdown; Cancel forces it only on the initial
                    // call; a null result always forces it.
                    if (result == true)
                    {
                        code = licenseVm.ActivatedResult;
                        isForceShutDown = code == null;
                    }
                    else
                    {
                        isForceShutDown = !result.HasValue || isinitial;
                    }
                }
                else
                {
                    code = licenseVm.ActivatedResult;
                    isForceShutDown = code == null;
                }

                ActivationCompleted(code, isForceShutDown);
            }
        }

        private static bool? ShowDialog(ActivationSettingViewModel licenseVm, bool isinitial)
        {
            var dialog = new ActivationDialog { Owner = isinitial ? null : Application.Current.MainWindow, DataContext = licenseVm, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Called once per Execute: the usable code, or null and whether to shut down.
        /// </summary>
        public Action<CQVActivationCode, bool> ActivationCompleted = (code, isforceShutDown) => { };
    }
}
