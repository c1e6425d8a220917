/*
 * Runs a motor aging test from a panel with five device checkboxes and a repeat count. Pressing
 * the aging button copies the checkbox states and count on the UI thread. It then starts a
 * ProgressDialog worker that moves the chosen devices to starting positions and hands them to
 * ExecuteAgingProcess. That method repeats each selected back-and-forth move and updates the
 * dialog's status and progress. After the dialog closes, ShowAgingResult reports the count. The
 * Checked and Unchecked handlers keep the button enabled only while at least one box is ticked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    public partial class MotorView
    {
        public MotorView()
        {
            InitializeComponent();
            // The count starts at 1, so an untouched count runs exactly one cycle.
            this.numAtt.Value = 1;
            CheckBox_Initialize();
        }

        public MotorView VM
        {
            get
            {
                return this.DataContext as MotorView;
            }
        }

        /// <summary>
        /// Takes a snapshot so the worker thread reads plain bools instead of WPF controls, which
        /// belong to the UI thread; an indeterminate (null) checkbox counts as false.
        /// </summary>
        private Dictionary<string, bool> GetCheckBoxStatus()
        {
            return new Dictionary<string, bool>
            {
                { "chkOpt", chkboxOPT.IsChecked.GetValueOrDefault() },
                { "chkStg", chkboxSTAGE.IsChecked.GetValueOrDefault() },
                { "chkLns", chkboxLENS.IsChecked.GetValueOrDefault() },
                { "chkMic", chkboxMicroscope.IsChecked.GetValueOrDefault() },
                { "chkFW", chkboxFilterWheel.IsChecked.GetValueOrDefault() }
            };
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ButtonAging_Click(object sender, RoutedEventArgs e)
        {
            var checkBoxStatus = GetCheckBoxStatus();
            // Read here, on the UI thread, before the worker starts.
            int numAttValue = (int)this.numAtt.Value;
            MotorViewModel vm = this.DataContext as MotorViewModel;

            ProgressDialog pdialog = new ProgressDialog("Aging is in progress.", true, true);
            pdialog.Owner = Window.GetWindow(this);
            pdialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // RunWorkerThread shows the dialog modally and blocks until the worker ends. It
            // returns true only if the work completed without an error or cancellation.
            var ret = pdialog.RunWorkerThread((worker, args) =>
            {
                var bworker = (BackgroundWorker)worker;
                pdialog.UpdateStatus(string.Format("Count：1/{0}", numAttValue));

                int xPulse = 0;
                int yPulse = 0;
                if (checkBoxStatus["chkStg"])
                {
                    // Centers the stage first. The pulse position read back then serves as the
                    // midpoint of the stage swing in the loop.
                    vm.DeviceManager.DeviceStage.SetPos(0, IStage_Pos.Center_Origin);
                    var xyPulse = vm.DeviceManager.DeviceStage.GetMove(0);
                    xPulse = xyPulse[0];
                    yPulse = xyPulse[1];
                }

                if (checkBoxStatus["chkMic"])
                {
                    // Puts the Z motor and revolver into known positions before the repeated
                    // moves.
                    vm.DeviceManager.DeviceZMotor.SetPos(IZMotor_Pos.Cleaning);
                    ((IMSRevolver)vm.ExtendedDeviceManager.DeviceMSRevolverExtended).SetPos(1);
                }

                IFilterWheelCH fwChMax = 0;
                if (checkBoxStatus["chkFW"])
                {
                    // Chooses how many filter wheel channels to cycle. When GetMotorExist(22)
                    // returns 0, only CH1 is used; otherwise the enum value CH2 sets the inner
                    // loop bound.
                    fwChMax = vm.DeviceManager.DeviceUtility.GetMotorExist(22)==0 ? IFilterWheelCH.CH1 : IFilterWheelCH.CH2;
                }

                // The returned iteration count becomes dialog.Result for ShowAgingResult.
                args.Result = ExecuteAgingProcess(pdialog, checkBoxStatus, bworker, vm, numAttValue, xPulse, yPulse, fwChMax);

            });
            ShowAgingResult(ret, pdialog);
        }

        /// <summary>
        /// Cancellation is checked between device groups, so a Stop request takes effect only after
        /// the current group's moves finish.
        /// </summary>
        public int ExecuteAgingProcess(ProgressDialog pdialog, Dictionary<string, bool> checkBoxStatus, BackgroundWorker bworker, MotorViewModel vm, int numAttValue, int xPulse, int yPulse, IFilterWheelCH fwChMax)
        {
            int i = 1;
            int percentage = 0;
            // The loop reassigns i from 0, so the value 1 set above is never used.
            for (i = 0; i < numAttValue; i++)
            {
                pdialog.UpdateStatus(string.Format("Count：{0}/{1}", i + 1, numAttValue));
                // Example: with a count of 3, the first pass gives (1/3)*100 = 33 after
                // truncation.
                percentage = (int)(((double)(i + 1) / numAttValue) * 100);
                pdialog.UpdateProgress(percentage);

                if (bworker.CancellationPending)
                {
                    break;
                }

                if (checkBoxStatus["chkOpt"])
                {
                    vm.ExtendedDeviceManager.DeviceDiskRefuge.SetPosition(1);
                    Thread.Sleep(100);
                    vm.ExtendedDeviceManager.DeviceDiskRefuge.SetPosition(2);
                    Thread.Sleep(100);
                }

                if (bworker.CancellationPending)
                    break;

                if (checkBoxStatus["chkStg"])
                {
                    // Swings diagonally around the centered position. With center (1000, 2000),
                    // the stage goes to (271000, -178000) and then to (-269000, 182000).
                    vm.DeviceManager.DeviceStage.SetMove(0, xPulse + 270000, yPulse - 180000);
                    Thread.Sleep(100);
                    vm.DeviceManager.DeviceStage.SetMove(0, xPulse - 270000, yPulse + 180000);
                    Thread.Sleep(100);
                }

                if (bworker.CancellationPending)
                    break;

                if (checkBoxStatus["chkLns"])
                {
                    ((IMSRevolver)vm.ExtendedDeviceManager.DeviceMSRevolverExtended).SetPos(6);
                    Thread.Sleep(100);
                    ((IMSRevolver)vm.ExtendedDeviceManager.DeviceMSRevolverExtended).SetPos(1);
                    Thread.Sleep(100);
                }

                if (bworker.CancellationPending)
                    break;

                if (checkBoxStatus["chkMic"])
                {
                    // Moves the Z motor between 255000 and 0 on each pass.
                    vm.DeviceManager.DeviceZMotor.SetMove(255000);
                    Thread.Sleep(100);
                    vm.DeviceManager.DeviceZMotor.SetMove(0);
                    Thread.Sleep(100);
                }

                if (bworker.CancellationPending)
                    break;

                if (checkBoxStatus["chkFW"])
                {
                    for (int j = 0; j < (int)fwChMax; j++)
                    {
                        // Steps each channel through positions 1, 4 and 7. Channels are numbered
                        // from 1, hence j + 1.
                        vm.ExtendedDeviceManager.DeviceFWExtended.SetPos((IFilterWheelCH)(j + 1), 1);
                        Thread.Sleep(100);
                        vm.ExtendedDeviceManager.DeviceFWExtended.SetPos((IFilterWheelCH)(j + 1), 4);
                        Thread.Sleep(100);
                        vm.ExtendedDeviceManager.DeviceFWExtended.SetPos((IFilterWheelCH)(j + 1), 7);
                        Thread.Sleep(100);
                    }
                }
            }
            // After a full run, i equals numAttValue. After a break, i equals the number of passes
            // that fully completed.
            return i;
        }

        public void ShowAgingResult(bool dret, ProgressDialog dialog)
        {
            // Result is set only when the worker finished without an error or cancellation, so the
            // int cast is reached only in that case.
            if (dret)
            {
                int re = (int)dialog.Result;
                MessageBox.Show(string.Format("Finished aging. (Aging Count : {0})", re),
                    "Aging", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }


        private void CheckBox_Initialize()
        {
            // All boxes start checked, so the aging button starts usable.
            chkboxOPT.IsChecked = true;
            chkboxSTAGE.IsChecked = true;
            chkboxLENS.IsChecked = true;
            chkboxMicroscope.IsChecked = true;
            chkboxFilterWheel.IsChecked = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateStartButtonState();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateStartButtonState();
        }

        private void UpdateStartButtonState()
        {
            // Any single checked box enables the button; with none checked it is disabled.
            btnAging.IsEnabled = chkboxOPT.IsChecked.GetValueOrDefault() ||
                                  chkboxSTAGE.IsChecked.GetValueOrDefault() ||
                                  chkboxLENS.IsChecked.GetValueOrDefault() ||
                                  chkboxMicroscope.IsChecked.GetValueOrDefault() ||
                                  chkboxFilterWheel.IsChecked.GetValueOrDefault();
        }

    }
}
