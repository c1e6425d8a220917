/*
 * Runs the activation flow. It builds an ActivationSettingViewModel from the shared folder path
 * and the assembly file version, initializes it, shows ActivationDialog when needed, and reports
 * the outcome through ActivationCompleted. The callback receives the activated PFActivationCode,
 * or null, together with a flag that asks for a forced shutdown. The view model is disposed after
 * the callback returns.
 */
using System;
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class ActivationSettingCommandModel
    {
        #region 
        private string shareActivationPath;
        public string ShareActivationPath { get { return shareActivationPath; } set { shareActivationPath = value; } }
        #endregion
        #region 
        /// <summary>
        /// Allowed only for the initial run. Any call with false returns false.
        /// </summary>
        public bool CanExecute(bool isinitial)
        {
            bool ret = false;
            if (isinitial)
            {
                ret = true;
            }
            return ret;
        }
        public void Execute(bool isinitial, bool isNoWindow = false)
        {
            string LICENSE_FORMAT = "yyyyMMdd'T'HHmmss";
            // A run that is not the initial one forces the dialog to be shown.
            using (var licenseVm = new ActivationSettingViewModel { IsForceShowDialog = !isinitial, Version = Welbetor.LS.PF.Utility.VersionInfoCollecter.AssemblyFileVersion, InfoFolderPath = ShareActivationPath, LICENSE_FORMAT = LICENSE_FORMAT })
            {
                try
                {
                    licenseVm.Initialize();
                }
                catch (Exception ex)
                {
                    // An initialization error is shown to the user but does not stop the flow; the
                    // outcome then depends on what the view model holds.
                    MessageBox.Show(ex.ToString());
                }
                PFActivationCode code = null;
                bool isForceShutDown = false;
                if (licenseVm.IsShowDialog && !isNoWindow)
                {
                    // The initial run gets no owner window, while later runs are owned by the main
                    // window.
                    var dialog = new ActivationDialog { Owner = isinitial ? null : System.Windows.Application.Current.MainWindow, DataContext = licenseVm, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    System.Nullable<bool> result = dialog.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        if (licenseVm.ActivatedResult != null && licenseVm.ActivatedResult is PFActivationCode)
                        {
                            code = licenseVm.ActivatedResult as PFActivationCode;
                        }
                        else
                        {
                            isForceShutDown = true;
                        }
                    }
                    else if (result.HasValue && !result.Value)
                    {
                        // Cancel forces a shutdown only on the initial run. Otherwise the callback
                        // gets a null code and false.
                        if (isinitial)
                        {
                            isForceShutDown = true;
                        }
                    }
                    else
                    {
                        // A dialog result with no value is treated as a failure.
                        isForceShutDown = true;
                    }
                }
                else
                {
                    // With no dialog shown (not needed, or isNoWindow), success depends only on
                    // the result that Initialize left behind.
                    if (licenseVm.ActivatedResult != null && licenseVm.ActivatedResult is PFActivationCode)
                    {
                        code = licenseVm.ActivatedResult as PFActivationCode;
                    }
                    else
                    {
                        isForceShutDown = true;
                    }
                }

                ActivationCompleted(code, isForceShutDown);
            }

        }

        /// <summary>
        /// Defaults to a no-op so Execute can invoke it without a null check. Assign it before
        /// calling Execute to react to the outcome.
        /// </summary>
        public Action<PFActivationCode, bool> ActivationCompleted = (code, isforceShutDown) => { };

        #endregion
    }
}
