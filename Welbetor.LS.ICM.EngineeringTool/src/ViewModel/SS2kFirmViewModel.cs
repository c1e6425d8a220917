/*
 * Lets the user put each of twelve motor-board slaves into a firmware-update boot mode, and opens,
 * closes and checks the two remote device connections this requires. Every ModeCanN setter hands
 * its property name and value to SetBootMode. SetBootMode sends the mode to the handling device's
 * utility, raises a change notification and, for Updating, shows a blocking reboot prompt. It then
 * stores Normal, so each property reads back as Normal once its setter finishes.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class SS2kFirmViewModel : GalaSoft.MvvmLight.ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Prompt text for slave ch, so ch 3 gives a message naming Motor Board #3; caption below
        /// builds the title the same way.
        /// </summary>
        Func<int, string> message = (int ch) => { return "Please reboot after update Motor Board #" + ch + " .\nWhen reboot and finish initializing, click 'OK'."; };
        Func<int, string> caption = (int ch) => { return "Motor Board #" + ch + " is ready."; };

        public SS2kFirmViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable handlingDevice)
        {
            DeviceManager = deviceManager;
            HandlingDeviceManager = handlingDevice;
        }
        public IDeviceManageable DeviceManager { get; set; }
        public IHandlingDeviceManageable HandlingDeviceManager { get; set; }

        SlaveMode modeCan1;
        /// <summary>
        /// The numeric suffix of each ModeCanN name is the slave number sent to the device, because
        /// SetBootMode parses it out of nameof.
        /// </summary>
        public SlaveMode ModeCan1
        {
            get => this.modeCan1;
            set => modeCan1 = SetBootMode(nameof(ModeCan1), value);
        }

        SlaveMode modeCan2;
        public SlaveMode ModeCan2
        {
            get => modeCan2;
            set => modeCan2 = SetBootMode(nameof(ModeCan2), value);
        }

        SlaveMode modeCan3;
        public SlaveMode ModeCan3
        {
            get => modeCan3;
            set => modeCan3 = SetBootMode(nameof(ModeCan3), value);
        }

        SlaveMode modeCan4;
        public SlaveMode ModeCan4
        {
            get => modeCan4;
            set => modeCan4 = SetBootMode(nameof(ModeCan4), value);
        }

        SlaveMode modeCan5;
        public SlaveMode ModeCan5
        {
            get => modeCan5;
            set => modeCan5 = SetBootMode(nameof(ModeCan5), value);
        }

        SlaveMode modeCan6;
        public SlaveMode ModeCan6
        {
            get => modeCan6;
            set => modeCan6 = SetBootMode(nameof(ModeCan6), value);
        }

        SlaveMode modeCan7;
        public SlaveMode ModeCan7
        {
            get => modeCan7;
            set => modeCan7 = SetBootMode(nameof(ModeCan7), value);
        }

        SlaveMode modeCan8;
        public SlaveMode ModeCan8
        {
            get => modeCan8;
            set => modeCan8 = SetBootMode(nameof(ModeCan8), value);
        }

        SlaveMode modeCan9;
        public SlaveMode ModeCan9
        {
            get => modeCan9;
            set => modeCan9 = SetBootMode(nameof(ModeCan9), value);
        }

        SlaveMode modeCan10;
        public SlaveMode ModeCan10
        {
            get => modeCan10;
            set => modeCan10 = SetBootMode(nameof(ModeCan10), value);
        }

        SlaveMode modeCan11;
        public SlaveMode ModeCan11
        {
            get => modeCan11;
            set => modeCan11 = SetBootMode(nameof(ModeCan11), value);
        }

        SlaveMode modeCan12;
        public SlaveMode ModeCan12
        {
            get => modeCan12;
            set => modeCan12 = SetBootMode(nameof(ModeCan12), value);
        }

        /// <summary>
        /// Tracing "ModeCan12": removing "ModeCan" leaves "12", which parses to slave 12. The mode
        /// is sent for that slave before notification and any prompt. MessageBox.Show is modal, so
        /// the setter returns only after the user clicks OK.
        /// </summary>
        SlaveMode SetBootMode(string propName, SlaveMode mode)
        {
            // The name must be "ModeCan" followed only by digits, or int.Parse throws
            // FormatException before anything is sent.
            var slaveNo = int.Parse(propName.Replace("ModeCan", ""));
            HandlingDeviceManager.Utility.SetSlaveUpdateMode(slaveNo, mode);
            RaisePropertyChanged(propName);
            if (mode == SlaveMode.Updating)
            {
                System.Windows.MessageBox.Show(
                    message(slaveNo),
                    caption(slaveNo),
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information
                );
            }
            // Returning Normal in every case resets the backing field, so the bound control goes
            // back to Normal after the prompt.
            return SlaveMode.Normal;
        }

        /// <summary>
        /// Returns true only when both managers and both RemoteDevice values are non-null and open.
        /// The null-conditional chain turns any null into false instead of an exception.
        /// </summary>
        public static bool CheckConnection(IDeviceManageable deviceManager, IHandlingDeviceManageable handlingDeviceManager)
        {
            var ret = false;
            if (deviceManager?.RemoteDevice?.IsOpened == true
                && handlingDeviceManager?.RemoteDevice?.IsOpened == true)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Instance form, checking the two managers held by this view model.
        /// </summary>
        public bool CheckConnection() => CheckConnection(DeviceManager, HandlingDeviceManager);

        /// <summary>
        /// Closes each device only if it is open, DeviceManager first. Unlike CheckConnection, this
        /// expects both managers and their RemoteDevice to be non-null.
        /// </summary>
        public void Close()
        {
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
        /// Calls ReOpen only on devices not already open, so devices that are already open are left
        /// as they are.
        /// </summary>
        public void Open()
        {
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }
            if (!HandlingDeviceManager.RemoteDevice.IsOpened)
            {
                HandlingDeviceManager.RemoteDevice.ReOpen();
            }
        }
    }
}
