/*
 * Opens a serial communication tool window whose view model is built either from saved settings or
 * from an existing remote device. The parameterless constructor reads the system settings and this
 * tool's own settings, then chooses real serial ports or the emulated test-site port. The second
 * constructor wraps a supplied RemoteDeviceSerial. Both constructors set the window icon from the
 * deploy resource list, and both may check the equipment configuration to see whether the machine
 * model is "ICM".
 */
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// Interaction logic for SerialComToolWindow.xaml
    /// </summary>
    public partial class SerialComToolWindow : Window
    {
        public SerialComToolWindow()
        {
            this.InitializeComponent();

            SystemSetting system = SystemSetting.Load(SystemSetting.FilePath);

            SerialComToolSetting setting = SerialComToolSetting.Load(FolderUtil.GetTool());
            // When no tool settings can be loaded, defaults are created and saved, so the next
            // launch finds a settings file.
            if (setting == null)
            {
                setting = new SerialComToolSetting();
                setting.Save(FolderUtil.GetTool());
            }

            string serialPort1 = null;
            string serialPort2 = null;
            int baudRate1;
            int baudRate2;
            string serialName1 = string.Empty;
            // For real hardware, port 1 comes from the system settings and port 2 comes from the
            // tool settings. In dummy mode, both ports point at the emulated port with the system
            // baud rate, and serialName1 stays empty.
            if (!setting.UseDummySerial)
            {

                serialPort1 = system.SerialCommunication.SerialPort;
                serialName1 = system.SerialCommunication.Name;
                baudRate1 = system.SerialCommunication.BaudRate;
                serialPort2 = setting.SerialPort2;
                baudRate2 = setting.BaudRate2;
            }
            else
            {
                serialPort1 = TestSiteEmulatedSerialPort.SpecialPortName;
                baudRate1 = system.SerialCommunication.BaudRate;
                serialPort2 = serialPort1;
                baudRate2 = baudRate1;
            }

            this.DataContext = new SerialComToolViewModel(serialPort1, serialName1, baudRate1, serialPort2, baudRate2, true, IsICMMachine(), false, this.Dispatcher, Lang.JP, true);

            this.Title = "SerialComTool";

            SetIcon();
        }

        public SerialComToolWindow(RemoteDeviceSerial remotoDevice, bool isGm = false)
        {
            this.InitializeComponent();
            this.Title = isGm ? "SerialComTool（GM）in MeasurementSoftware" : "SerialComTool in MeasurementSoftware";

            // The GM overload is given no machine-model flag, so IsICMMachine is read only for the
            // non-GM case.
            this.DataContext = isGm ? new SerialComToolViewModel(remotoDevice, true, this.Dispatcher) : new SerialComToolViewModel(remotoDevice, true, IsICMMachine(), this.Dispatcher);
            SetIcon();
        }

        private void SetIcon()
        {
            SystemSetting system = SystemSetting.Load(SystemSetting.FilePath);
            string appIcon = "CQAppIcon.ico";
            // Defaults to CQAppIcon.ico. If several resources are named Icon, the last one in the
            // list wins.
            foreach (var item in system.DeploySetting.ResourceSet)
            {
                if (item.Name == EResourceFeature.Icon.ToString())
                {
                    appIcon = item.FileName;
                }
            }
            ImageSourceConverter converter = new ImageSourceConverter();
            // Pack URI that loads the icon as a resource of the OperationWindowICM assembly.
            ImageSource imgSource = (ImageSource)converter.ConvertFromString(@"pack://application:,,,/../OperationWindowICM;component/Resources/" + appIcon);
            base.Icon = imgSource;
        }

        private bool IsICMMachine()
        {
            string equipmentPath = System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml");
            EquipmentConfiguration equipmentConfiguration = EquipmentConfiguration.Load(equipmentPath);
            // Returns true only when the model string equals "ICM" exactly, with matching case.
            if (equipmentConfiguration.ProductInformation.Model == "ICM") return true;
            else return false;
        }

    }
}
