/*
 * Starts a WPF calibration tool. Startup applies a theme and hands off to an already running
 * instance if one exists. It then loads system, serial-tool, equipment, laser-calibration, user
 * and flat-field settings, builds the equipment provider, opens the serial port, creates and
 * connects devices, and finally shows the main window bound to a view model and initializes it.
 * The checked failures along this path jump to one shared label that runs AbortSystem and then
 * shuts the application down. Uncaught exceptions from the dispatcher and the AppDomain go to a
 * lazily created error reporter.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.PDCalibrationTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class  App : System.Windows.Application
    {
        /// <summary>
        /// Null until Application_Startup assigns it, so instance members used in
        /// CreateSerialComObj depend on that assignment happening first.
        /// </summary>
        private EquipmentProvider equipmentProvider;
        private const string ProgramName = "PDCalibrationTool";

        private PDCalibrationToolViewModel pDCalibrationToolViewModel { get; set; }

        public EquipmentProvider EquipmentProvider
        {
            get { return this.equipmentProvider; }
            set { this.equipmentProvider = value; }
        }

        public string SystemSettingPath
        {
            // Recomputed on every read, so it follows the folder that FolderUtil returns at that
            // moment.
            get { return Path.Combine(FolderUtil.GetSystemSettingFolder(true), "SystemSetting.xml"); }
        }

        public string EquipmentConfigPath
        {
            get { return Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"); }
        }

        public string UserSettingPath
        {
            get { return Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"); }
        }

        public string FlatFieldCalibrationParameterPath
        {
            get { return Path.Combine(FolderUtil.GetCalibrationSettingFolder(), "FlatFieldCalibrationParameter.xml"); }
        }

        public SettingProvider SettingProvider { get; set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // A theme failure is swallowed so startup continues with default styling.
                WPFStyleUtil.SetDefaultCQ1Themes();
            }
            catch { }

            // The process ends when the window assigned to MainWindow below closes, which is why
            // MainWindow_Closed is the normal exit path.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // A second launch only brings the existing instance forward and then shuts itself down
            // before any settings or devices are touched.
            if (PrevProcessInstance.Exists())
            {
                PrevProcessInstance.ActivatePrevious(1);                
                goto LAST_ACTION;
            }

            // Registered after the single-instance check, so exceptions during the file loading
            // and device setup below are reported.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            string SystemSettingDir = FolderUtil.GetSystemSettingFolder(true);
            SystemSetting sys;

            try
            {
                // Without this file the tool cannot pick a serial port, so a load failure ends
                // startup with a message.
                sys = SystemSetting.Load(Path.Combine(SystemSettingDir, "SystemSetting.xml"));
            }
            catch (Exception exSystemSetting)
            {
                MessageBox.Show(
                    "It can't find SystemSetting.xml." + Environment.NewLine +
                    "You need to use AdministrationTool before using PDCalibrationTool." + Environment.NewLine +
                    "It will force a shutdown");
                goto LAST_ACTION;
            }

            SerialComToolSetting serialSetting = SerialComToolSetting.Load(FolderUtil.GetPDCalibrationTool());
            // A null result means no stored tool setting, so defaults are written back and the
            // next start finds a file.
            if (serialSetting == null)
            {
                serialSetting = new SerialComToolSetting();
                serialSetting.Save(FolderUtil.GetPDCalibrationTool());
            }

            EquipmentConfiguration equipmentConfigurationSetting =
                EquipmentConfiguration.Load(Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));

            ImageLib.ICaptureDevice.CameraProviderItems.CameraName cameraName = EquipmentProvider.GetCurrentCameraName(equipmentConfigurationSetting.CameraPortInfos);
            LaserCalibrationList laserCalInfo = EquipmentProvider.LoadLaserCalibrationList(Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml"),
                                                                                           equipmentConfigurationSetting.MachineType, cameraName, true);
            EquipmentProvider.SetLaserCalibrationParameter(equipmentConfigurationSetting, laserCalInfo);

            // The settings bundle takes the static CurrentSetting, while the serial port below is
            // chosen from the locally loaded sys.
            var systemSetting = SystemSetting.CurrentSetting;

            UserSetting userSetting = ICMSchemaUtil.ReadAndCreateDefaultFile<UserSetting>(UserSettingPath, true);
            FlatFieldCalibrationParameter flatFieldCalibrationParameter = ICMSchemaUtil.ReadAndCreateDefaultFile<FlatFieldCalibrationParameter>(FlatFieldCalibrationParameterPath, true);

            // Must be assigned before LoadEquipmentFiles, which reads the dummy-camera flag and Z
            // positions through it.
            SettingProvider = new SettingProvider()
            {
                System = systemSetting,
                User = userSetting,
                FlatFieldCalibrationParameter = flatFieldCalibrationParameter
            };

            EquipmentProvider = new EquipmentProvider();
            EquipmentProvider.LoadEquipmentFiles(EquipmentConfigPath,
                                                 FolderUtil.GetSystemConfigurationAttachment(),
                                                 FolderUtil.GetSystemConfigurationContainer(true),
                                                 FolderUtil.GetUserConfigurationContainer(),
                                                 Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml"),
                                                 Path.Combine(FolderUtil.GetSystemCondition(), "AutoFocusParameterList.xml"),
                                                 Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml"),
                                                 SettingProvider.User.DebugParameter.UseDummyCamera,
                                                 SettingProvider.System.ZPositions,
                                                 false, null, null);

            // A null here means the port constructor threw; CreateSerialComObj has already shown
            // the port name, and this adds a second message telling the user to reset the
            // equipment configuration.
            RemoteDeviceSerial serialComObj = CreateSerialComObj(sys, serialSetting);
            if (serialComObj == null)
            {
                ShowErrMsgBox("It failed to open serial port.");
                goto LAST_ACTION;
            }

            IDeviceManageable deviceManager = DeviceManagerFactory.Create(EquipmentProvider);
            // Dummy serial devices come from the user debug parameter, which is separate from the
            // UseDummySerial flag that chose the port.
            deviceManager.CreateDeviceObjects(serialComObj, SettingProvider.User.DebugParameter.UseDummySerialDevices);
            deviceManager.ConnectOtherDevice();

            if (EquipmentProvider.HandlingMachineType.IsSS2000())
            {
                // Changed only for the SS2000 handling machine type; other types keep the object's
                // own value.
                serialComObj.ResultIndex = 2;
            }

            this.pDCalibrationToolViewModel = new PDCalibrationToolViewModel(EquipmentProvider, equipmentConfigurationSetting, deviceManager);


            // The window is shown before Initalize so that a failure message can use it as its
            // owner.
            MainWindow window = new MainWindow();
            window.DataContext = this.pDCalibrationToolViewModel;
            window.Closed += new EventHandler(MainWindow_Closed);
            window.Show();
            Application.Current.MainWindow = window;

            Exception ex;
            if (!this.pDCalibrationToolViewModel.Initalize(out ex))
            {
                // Initalize may fail without giving an exception, in which case the message
                // carries no reason line.
                string errorReason = (ex == null) ? "" : ex.Message;
                MessageBox.Show(Application.Current.MainWindow, "Initialization failed." + Environment.NewLine + errorReason, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                goto LAST_ACTION;
            }
            // Success returns here and skips the shutdown label.
            return;

        // Shared by every checked failure: the single-instance exit, missing system settings, the
        // serial port and initialization.
        LAST_ACTION:
            AbortSystem();
            AppShutDown();
        }
        private void ShowErrMsgBox(string reason)
        {
            // The message is the given reason followed by a fixed instruction line, each ending
            // with a newline.
            StringBuilder reasonLines = new StringBuilder();
            reasonLines.AppendLine(reason);
            reasonLines.AppendLine("You should reset EquipmentConfiguration.xml by using AdministrationTool.");
            MessageBox.Show(reasonLines.ToString());
        }
        //PDシリアル
        private RemoteDeviceSerial CreateSerialComObj(SystemSetting sys, SerialComToolSetting Setting)
        {
            // The real port comes from the system setting unless the tool setting asks for a dummy
            // serial port. In that case an emulated port name is chosen by machine type, checking
            // ICM first, then CQV, then falling back to the generic one. The baud rate always
            // comes from the system setting.
            string localPort;
            int localBaudRate;
            if (!Setting.UseDummySerial)
            {
                localPort = sys.SerialCommunication.SerialPort;
                localBaudRate = sys.SerialCommunication.BaudRate;
            }
            else
            {
                if (EquipmentProvider.MachineType.IsICM())
                {
                    localPort = TestSiteEmulatedSerialPort.ICM_SpecialPortName;
                }
                else if (EquipmentProvider.MachineType.IsCQV())
                {
                    localPort = TestSiteEmulatedSerialPort.CQV_SpecialPortName;
                }
                else
                {
                    localPort = TestSiteEmulatedSerialPort.SpecialPortName;
                }

                localBaudRate = sys.SerialCommunication.BaudRate;
            }

            RemoteDeviceSerial serial = null;
            try
            {
                serial = new RemoteDeviceSerial(localPort, localBaudRate);
                // Turns off tracing on the underlying client right after the port opens.
                serial.SerialClient.propIsTraceable = false;
            }
            catch
            {
                // Any exception while opening is reported with the port name and turned into a
                // null return for the caller to check.
                MessageBox.Show("Serial-com tool can not open serial port." + Environment.NewLine + "Port name: " + localPort);
                serial = null;
            }

            return serial;
        }

        /// <summary>
        /// Invoked from both exit paths: the startup failure label and the main window closing.
        /// </summary>
        private void AbortSystem()
        {
        }
        private void AppShutDown()
        {
            // Needed on the failure paths because no main window may exist there to trigger
            // OnMainWindowClose.
            Application.Current.Shutdown();
        }
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Only runs the abort step; ShutdownMode.OnMainWindowClose ends the application itself
            // once this window closes.
            AbortSystem();
        }





        private ErrorReporterForTool errorReporter;
        private ErrorReporterForTool ErrorReporter
        {
            get
            {
                // Created on first use by either exception handler, with reported messages limited
                // to 1000 characters.
                if (this.errorReporter == null)
                {
                    this.errorReporter = new ErrorReporterForTool();
                    this.errorReporter.MaxMessageLength = 1000;
                }
                return this.errorReporter;
            }
        }

        /// <summary>
        ///         デバッグ時にキャッチされなかった例外を無視して処理を継続するために
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the UI thread running after the report instead
            // of ending the application.
            e.Handled = true;
            this.ErrorReporter.ShowAndSaveMessageExeption(e.Exception, "DispatcherUnhandledException", ProgramName);
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is cast with as, so a thrown object that is not an Exception reaches
            // the reporter as null. This event cannot mark the exception handled, so reporting is
            // all it does.
            this.ErrorReporter.ShowAndSaveMessageExeption(e.ExceptionObject as Exception, "CurrentDomain_UnhandledException", ProgramName);
        }
    }
}
