/*
 * Launches an external calibration program and blocks the main window until it exits, and also
 * opens, closes and checks the remote serial device held by DeviceManager. The start command
 * closes the serial port and locks the menu. It then starts the program by name and gives a modal
 * wait window a loop that polls a ProcessInstanceDetector for that name. A finally block releases
 * the menu, so it is unlocked after an early return or an exception too.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceManager;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class PDCTLauncherViewModel : ViewModelBase, IComPortChangable
    {
        public IDeviceManageable DeviceManager { get; set; } = null;

        private RelayCommand startProcessCommand;

        #region ComPortSettings
        /// <summary>
        /// Reopens only when the port is not already open, so repeated calls do nothing extra.
        /// </summary>
        public void Open()
        {
            if (!DeviceManager.RemoteDevice.IsOpened)
                DeviceManager.RemoteDevice.ReOpen();
        }

        public void Close()
        {
            if (DeviceManager.RemoteDevice.IsOpened)
                DeviceManager.RemoteDevice.Close();
        }

        /// <summary>
        /// Tests the link by asking the device for its system version, with the checker told to
        /// show a message box.
        /// </summary>
        public bool CheckConnection()
        {
            ComPortChecker comPortChecker = new ComPortChecker()
            {
                SerialDevice = DeviceManager.RemoteDevice,
                TryCommunication = () => DeviceManager.DeviceUtility.GetSystemVersion(),
                IsShowMessageBox = true,
            };

            return comPortChecker.CheckConnection();
        }
        #endregion

        public ICommand StartProcessCommand
        {
            get
            {
                // Created once on first access and cached, so every binding shares the same
                // command.
                if (startProcessCommand == null)
                {
                    startProcessCommand = new RelayCommand
                        (
                         () =>
                         {
                             try
                             {
                                 // Avoid to use serial port
                                 Close();

                                 // Main window can't be operated until PDCT exited
                                 EngineeringToolViewModel.Current.LockMenuItem();

                                 bool isAlive = true;

                                 const string processName = "PDCalibrationTool";
                                 string command = processName;
                                 // Process.Start returns null when no new process resource is
                                 // started; the command then skips the wait window, and the
                                 // finally block still unlocks the menu.
                                 if (Process.Start(command) == null)
                                     return;

                                 ProcessInstanceDetector detector = new ProcessInstanceDetector()
                                 {
                                     ProcessNames = new List<string> { processName }
                                 };

                                 // Runs inside the wait window and polls twice a second. Any
                                 // process with this name keeps the loop running, not only the one
                                 // just started.
                                 Action action = new Action(() =>
                                 {
                                     do
                                     {
                                         Thread.Sleep(500);
                                         isAlive = detector.Exists();
                                     } while (isAlive == true);
                                 });

                                 const string waitMsg = "Running PDCalibrationTool";

                                 // show wait window until PDCT exited
                                 WaitProgressWindow window = new WaitProgressWindow(System.Windows.Application.Current.MainWindow, waitMsg, false, "Working...");
                                 window.ShowDialog(action);
                             }
                             finally
                             {
                                 // Main window can be operated
                                 EngineeringToolViewModel.Current.ReleaseMenuItem();
                             }
                         },
                         () => { return true; }
                        );
                }
                return startProcessCommand;
            }
        }
    }
}
