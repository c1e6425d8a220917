/*
 * Dialog for choosing a serial port and baud rate for connection 1 or 2. The constructor fills the
 * two combo boxes and preselects values. The button applies the choice in a way that depends on
 * the DataContext's type, and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// PortSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class PortSettingView : Window
    {
        public RemoteDeviceSerial Remoto;
        /// <summary>
        /// Selects which view model connection the button replaces; it also appears in the title.
        /// </summary>
        public int Number;
        public PortSettingView(int number, string port, int baudRate, RemoteDeviceSerial remoto)
        {
            InitializeComponent();
            this.Title = "Port Setting " + number.ToString();
            this.Number = number;
            List<string> list = new List<string>();
            // The list holds the ports present when the window opens. The port argument is
            // preselected when present; otherwise the first one is.
            string[] names = SerialPort.GetPortNames();
            list.AddRange(names);
            // Only these two rates are offered; for any other baudRate nothing is preselected, and
            // unless the user picks a rate, the cast in Button_Click throws and the message box is
            // shown.
            List<int> baudRateList = new List<int>();
            baudRateList.Add(57600);
            baudRateList.Add(115200);
            CBPort.Items.Clear();
            CBPort.ItemsSource = list;
            CBBaudRate.Items.Clear();
            CBBaudRate.ItemsSource = baudRateList;
            if (list.Contains(port))
            {
                CBPort.SelectedItem = port;
            }
            else if (list.Count > 0)
            {
                CBPort.SelectedItem = list[0];
            }
            if (baudRateList.Contains(baudRate))
            {
                CBBaudRate.SelectedItem = baudRate;
            }

        }

        /// <summary>
        /// A SerialComToolViewModel gets a new RemoteDeviceSerial in slot 1 or 2, and any existing
        /// connection there is closed first. Any other Number does nothing. An
        /// EnvironmentInspectionViewModel only receives the port and rate through SetComInfo.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.DataContext is SerialComToolViewModel)
                {
                    SerialComToolViewModel vm = this.DataContext as SerialComToolViewModel;
                    if (Number == 1)
                    {
                        if (vm.Remoto1 != null)
                        {
                            vm.Remoto1.Close();
                            vm.Remoto1 = null;
                        }
                        vm.Remoto1 = new RemoteDeviceSerial(CBPort.SelectedItem as string, (int)CBBaudRate.SelectedItem);
                        // The new connection takes the view model's current tracing setting; slot
                        // 2 is also given the peer label "PEER".
                        vm.Remoto1.SerialClient.propIsTraceable = vm.IsTraceable;
                    }
                    else if (Number == 2)
                    {
                        if (vm.Remoto2 != null)
                        {
                            vm.Remoto2.Close();
                            vm.Remoto2 = null;
                        }
                        vm.Remoto2 = new RemoteDeviceSerial(CBPort.SelectedItem as string, (int)CBBaudRate.SelectedItem);
                        vm.Remoto2.SerialClient.propIsTraceable = vm.IsTraceable;
                        vm.Remoto2.SerialClient.Peer = "PEER";
                    }
                }
                else if (this.DataContext is EnvironmentInspectionViewModel)
                {

                    (this.DataContext as EnvironmentInspectionViewModel).SetComInfo(CBPort.SelectedItem as string, (int)CBBaudRate.SelectedItem);
                }
            }
            catch
            {
                // Any failure shows the same message, including an empty selection or a failure
                // inside RemoteDeviceSerial.
                MessageBox.Show("it doesn't open port");
            }
            finally
            {
                // The window closes after both success and failure.
                this.Close();
            }
        }
    }
}
