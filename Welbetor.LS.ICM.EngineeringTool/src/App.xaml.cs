/*
 * Starts the engineering tool as a WPF application. If another instance is already running, it
 * brings that one forward and shuts down. Otherwise it loads the system, equipment, user,
 * calibration and tool settings, writing defaults where a tool setting file cannot be loaded. It
 * then opens the serial link, and only when that link opens does it build the device manager and
 * the device-driven view models before showing the main window. Camera windows open later when the
 * camera view model asks for them, one per configured camera port in position order, and each is
 * wired into the serial and command-service view models by camera number. Closing the last camera
 * window releases the camera devices, and closing the main window stops cameras and devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.EngineeringTool.View;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Const & Readonly Members

        /// <summary>
        /// Pixel offsets from the work area's top-left corner where the main window is placed at
        /// startup; the left value is also passed as the second argument to GetCameraWithRetry for
        /// each camera window.
        /// </summary>
        private const int window_left_offset = 20;
        private const int window_top_offset = 40;
        #endregion

        #region Private Member Variables

        /// <summary>
        /// カメラウィンドウ一覧
        /// </summary>
        private Dictionary<string, CameraToolWindow> camToolWindows = new Dictionary<string, CameraToolWindow>();

        /// <summary>
        /// Reads the shared Current instance on every access instead of keeping its own reference,
        /// so every handler here works with the same main view model.
        /// </summary>
        private ViewModel.EngineeringToolViewModel engineeringToolViewModel
        {
            get { return ViewModel.EngineeringToolViewModel.Current; }
        }

        //カメラ設定を確定するために必要な値
        private EquipmentConfiguration eqConfig;
        /// <summary>
        /// Set at the very end of Application_Startup, together with eqConfig and isDummyCamera.
        /// OnCreateCameraToolWindow forwards these three fields, so until startup finishes they
        /// hold null or false.
        /// </summary>
        private EquipmentProvider eqProvider;
        /// <summary>
        /// Becomes true only when the first command-line argument is exactly "/TORREVIK". It then
        /// selects JP language, adds the temperature inspection view model and shows the pinhole
        /// menu in each camera window.
        /// </summary>
        private bool isTORREVIKMode = false;
        /// <summary>
        /// Taken from CameraToolSetting.UseDummyCamera, which is a different flag from the user
        /// DebugParameter.UseDummyCamera passed to LoadEquipmentFiles.
        /// </summary>
        private bool isDummyCamera;

        /// <summary>
        /// Backing field for EquipmentProvider. Startup calls static EquipmentProvider helpers
        /// first and only later stores a new instance here, so the Is…Machine helpers see null
        /// until that point.
        /// </summary>
        private EquipmentProvider equipmentProvider;
        public EquipmentProvider EquipmentProvider
        {
            get { return equipmentProvider; }
            set { equipmentProvider = value; }
        }

        /// <summary>
        /// Loaded in startup for the current machine type and camera name, then handed to every
        /// CameraToolViewModel.
        /// </summary>
        private AdjustmentParameter adjustmentParameter;
        public AdjustmentParameter AdjustmentParameter
        {
            get { return adjustmentParameter; }
            set { adjustmentParameter = value; }
        }
        #endregion

        /// <summary>
        /// 操作ツール名称を取得します。
        /// </summary>
        public const string ProgramName = "EngineeringTool";

        #region 各種ファイルパス
        /// <summary>
        /// システム設定ファイルパスを取得します。
        /// </summary>
        public string SystemSettingPath
        {
            // Every path property combines its folder and file name on each read, so it always
            // follows what FolderUtil returns at that moment.
            get { return System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "SystemSetting.xml"); }
        }

        /// <summary>
        /// 装置構成ファイルパスを取得します。
        /// </summary>
        public string EquipmentConfigPath
        {
            // Startup and the Is…Machine helpers build this same path inline rather than reading
            // this property.
            get { return System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"); }
        }

        /// <summary>
        /// ユーザー設定ファイルパスを取得します。
        /// </summary>
        public string UserSettingPath
        {
            // Startup reads this file with ReadAndCreateDefaultFile, passing true.
            get { return System.IO.Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"); }
        }

        /// <summary>
        /// フラットフィールド調整パラメータファイルパスを取得します。
        /// </summary>
        public string FlatFieldCalibrationParameterPath
        {
            // The flat-field parameters read from here go into
            // SettingProvider.FlatFieldCalibrationParameter.
            get { return System.IO.Path.Combine(FolderUtil.GetCalibrationSettingFolder(), "FlatFieldCalibrationParameter.xml"); }
        }

        /// <summary>
        /// 調整パラメータファイルパスを取得します。
        /// </summary>
        public string AdjustmentParameterPath
        {
            // Read through EquipmentProvider.LoadAdjustmentParameter with the machine type and
            // camera name, so the stored list is filtered down to one entry.
            get { return System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "AdjustmentParameter.xml"); }
        }

        /// <summary>
        /// カメラ校正パラメータファイルパスを取得します。
        /// </summary>
        public string CameraCalibrationParameterPath
        {
            // When the list loaded from this file is empty, startup fills it with zero image
            // shifts and saves it back here.
            get { return System.IO.Path.Combine(FolderUtil.GetCalibrationFolder(), "CameraCalibrationList.xml"); }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Assigned once during startup. Camera windows read User.ImageCompressParameter from it,
        /// so it must be set before the first camera window opens.
        /// </summary>
        public SettingProvider SettingProvider
        {
            get;
            set;
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// The steps run in a fixed order: settings load first, the device manager is built before
        /// the view models that take it, and Application.Current.MainWindow is set only after the
        /// main window is shown.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // A failure while applying the theme is ignored, so styling problems never stop
                // startup.
                WPFStyleUtil.SetDefaultCQ1Themes();
            }
            catch
            {
            }

            // With OnMainWindowClose, closing the main window ends the application even while
            // camera windows are still open.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            //既存のプロセスがあったら、閉じる
            if (PrevProcessInstance.Exists())
            {
                // In this branch no device manager has been created yet, so AbortSystem skips its
                // InitializeDevice step before the shutdown is requested.
                PrevProcessInstance.ActivatePrevious();
                AbortSystem();
                AppShutDown();
            }
            else
            {
                //スリープ防止
                try
                {
                    // A failure to prevent sleep is ignored, and the tool keeps starting.
                    SleepPreventer.PreventSleep();
                }
                catch
                {
                }

                // Registered only when this is the first instance;
                // CurrentDomain_UnhandledException then reports the exception through
                // ErrorReporter.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                //起動時にパラメータを与えたら、YGMモードで起動する
                if (e.Args != null && e.Args.Length > 0)
                {
                    // Only Args[0] is compared, as a case-sensitive exact match; any other or
                    // later argument leaves the mode off.
                    if (e.Args[0] == "/TORREVIK") { isTORREVIKMode = true; }
                }

                #region システム設定

                var systemSettingFolder = FolderUtil.GetSystemSettingFolder(true);

                SystemSetting ss = null;
                try
                {
                    // A missing or unreadable system setting file ends the tool.
                    // Application.Shutdown returns to the caller, so the return is needed to stop
                    // the rest of startup from running.
                    ss = SystemSetting.Load(SystemSetting.FilePath);
                }
                catch (Exception)
                {
                    MessageBox.Show("It can't find SystemSetting.xml." + Environment.NewLine + "You need to use AdministrationTool before using EngineeringTool." + Environment.NewLine + "It will force a shutdown");
                    AbortSystem();
                    AppShutDown();
                    return;
                }

                var toolFolder = FolderUtil.GetTool();

                // 通信設定
                Welbetor.LS.ICM.EngineeringTool.Model.SerialComToolSetting CommuSetting = Welbetor.LS.ICM.EngineeringTool.Model.SerialComToolSetting.Load(toolFolder);
                // A null from Load means no usable file exists. A default is built and saved so
                // the next start finds one. The camera tool, command service and motor settings
                // below follow the same pattern.
                if (CommuSetting == null)
                {
                    CommuSetting = new Welbetor.LS.ICM.EngineeringTool.Model.SerialComToolSetting();
                    CommuSetting.Save(toolFolder); //作成し直す
                }

                var cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The language is OFF unless TORREVIK mode selects JP.
                var setLanguage = Welbetor.LS.ICM.EngineeringTool.Model.Lang.OFF;
                

                // Language stays OFF in normal mode; only TORREVIK mode passes JP to the serial
                // tool view model.
                if (isTORREVIKMode == true)
                { setLanguage = Welbetor.LS.ICM.EngineeringTool.Model.Lang.JP; }

                var serialComToolViewModel = CreateSerialComToolViewModel(ss, CommuSetting, setLanguage,isTORREVIKMode);
                bool isSerialOpen = false;
                // Remoto1 being null is taken to mean the port did not open. Startup still
                // continues, but isSerialOpen stays false, which later skips the device manager
                // and every device view model.
                if (serialComToolViewModel.Remoto1 == null)
                {
                    ShowWarningMsgBox("It failed to open serial port.");
                }
                else
                {
                    isSerialOpen = true;
                }


                #endregion

                #region 装置構成の生成
                // Read directly from disk here. The camera name derived from its port list picks
                // the matching entries from the laser calibration list and the adjustment
                // parameter file.
                var eq = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
                CameraProviderItems.CameraName cameraNameEnumKey = EquipmentProvider.GetCurrentCameraName(eq.CameraPortInfos);
                var laserCalibrationList = EquipmentProvider.LoadLaserCalibrationList(System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml"), eq.MachineType, cameraNameEnumKey, true);
                // Writes the selected laser calibration into eq, the same instance that is later
                // passed to the command service, laser power and motor view models and kept as
                // eqConfig.
                EquipmentProvider.SetLaserCalibrationParameter(eq, laserCalibrationList);

                // Takes SystemSetting.CurrentSetting for the setting provider rather than the
                // local ss loaded above.
                var systemSetting = Welbetor.LS.ICM.Models.ModelData.Schema.SystemSetting.CurrentSetting;
                var userSetting = ICMSchemaUtil.ReadAndCreateDefaultFile<UserSetting>(UserSettingPath, true);

                var flatFieldCalibrationParameter = ICMSchemaUtil.ReadAndCreateDefaultFile<FlatFieldCalibrationParameter>(FlatFieldCalibrationParameterPath, true);

                CameraCalibrationList cameraCalibrationParameterList = ICMSchemaUtil.ReadAndCreateDefaultFile<CameraCalibrationList>(CameraCalibrationParameterPath, true);

                #region Camera天秤対応
                // An empty list gets one zero image shift per camera port, numbered from 1, and is
                // saved at once. For example, two ports produce UpdateImageShiftValue(1, 0, 0) and
                // UpdateImageShiftValue(2, 0, 0).
                if (cameraCalibrationParameterList.Count == 0)
                {
                    for (int index = 0; index < eq.CameraPortInfos.Count; index++)
                    {
                        cameraCalibrationParameterList.UpdateImageShiftValue(index + 1, 0, 0);
                    }

                    cameraCalibrationParameterList.Save(CameraCalibrationParameterPath);
                }
                #endregion

                var cameraToolSetting = CameraToolSetting.Load(toolFolder);
                if (cameraToolSetting == null)
                {
                    cameraToolSetting = new CameraToolSetting();
                    cameraToolSetting.Save(toolFolder); //作成し直す
                }


                var commandServiceSetting = CommandServiceSetting.Load(toolFolder);
                if (commandServiceSetting == null)
                {
                    // The default command service setting depends on the machine type:
                    // GenDefaultCQV for CQV machines, GenDefault otherwise.
                    commandServiceSetting = Welbetor.LS.ICM.Models.ModelData.Schema.EnumExtendMethod.IsCQV(eq.MachineType) ? CommandServiceSetting.GenDefaultCQV() : CommandServiceSetting.GenDefault();
                    commandServiceSetting.Save(toolFolder); //作成し直す
                }

                var motorSetting = MotorSetting.Load(toolFolder);
                if (motorSetting == null)
                {
                    motorSetting = MotorSetting.GenDefault();
                    motorSetting.Save(toolFolder);
                }

                // Stored on the App so that CreateCameraToolWindow can pass it to each camera view
                // model.
                this.AdjustmentParameter = EquipmentProvider.LoadAdjustmentParameter(AdjustmentParameterPath, eq.MachineType, cameraNameEnumKey, true);

                // Only the system, user and flat-field settings go into the provider; the tool
                // setting files stay as local variables.
                SettingProvider sp = new SettingProvider()
                {
                    System = systemSetting,
                    User = userSetting,
                    FlatFieldCalibrationParameter = flatFieldCalibrationParameter,
                };

                SettingProvider = sp;
                #endregion
                #region モジュールの生成

                // A new provider instance replaces the static-helper use above. It loads from this
                // App's path properties, with the user debug dummy-camera flag and the system Z
                // positions.
                this.EquipmentProvider = new EquipmentProvider();
                this.EquipmentProvider.LoadEquipmentFiles(
                     this.EquipmentConfigPath,
                     FolderUtil.GetSystemConfigurationAttachment(),
                     FolderUtil.GetSystemConfigurationContainer(true),
                     FolderUtil.GetUserConfigurationContainer(),
                    System.IO.Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml"),
                    System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "AutoFocusParameterList.xml"),
                    System.IO.Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml"),
                    sp.User.DebugParameter.UseDummyCamera,
                    sp.System.ZPositions,
                    false); //軸指定での開始はしない(ツールもこのまま)

                // Created whether or not the serial port opened; the firmware writing view model
                // and the SS2000 view model both take it.
                handlingDeviceManager = HandlingDeviceManagerFactory.Create(this.EquipmentProvider);

                EngineeringToolViewModel etvm = engineeringToolViewModel;
                CommandServiceViewModel csViewModel = null;
                // Configration is loaded again from disk, so it is a separate object from eq and
                // does not carry the laser calibration applied above.
                etvm.Configration = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));

                // Read from the new provider's MachineType. It decides the CQV paths for the
                // environment, firmware and SS2000 view models.
                bool isConnectCQV = EnumExtendMethod.IsCQV(EquipmentProvider.MachineType);

                if (isSerialOpen)
                {
                    // Device objects are created on the opened serial link; the user debug flag
                    // chooses dummy serial devices.
                    this.deviceManager = DeviceManagerFactory.Create(EquipmentProvider);
                    this.deviceManager.CreateDeviceObjects(serialComToolViewModel.Remoto1, sp.User.DebugParameter.UseDummySerialDevices);
                    this.deviceManager.ConnectOtherDevice();
                    // IsSS2000 now reads EquipmentProvider.Config because the provider exists, and
                    // an SS2000 handling machine gets ResultIndex 2 on its remote device.
                    if (IsSS2000() == true)
                    {
                        this.deviceManager.RemoteDevice.ResultIndex = 2;
                    }

                    // Passing true here is matched by AbortSystem, which calls InitializeDevice
                    // with false on shutdown.
                    etvm.InitializeDevice(this.deviceManager, EquipmentProvider, true);

                    // csViewModel is non-null only on this path. SetCameraToolEvent treats a
                    // non-null CommandServiceViewModel as the sign that the device view models
                    // exist.
                    csViewModel = new CommandServiceViewModel(eq, this.deviceManager, commandServiceSetting);
                    etvm.VersionInfoViewModel = new VersionInfoViewModel(this.deviceManager, EnumExtendMethod.IsSS2000(this.EquipmentProvider.HandlingMachineType));
                    etvm.SerialComToolViewModel = serialComToolViewModel;
                    etvm.CameraAdjustViewModel = new CameraAdjustViewModel();
                    etvm.LaserPowerMonitorViewModel = new LaserPowerMonitorViewModel(eq, this.deviceManager, Dispatcher);
                    etvm.CommandServiceViewModel = csViewModel;
                    etvm.WaterSupplyViewModel = new WaterSupplyViewModel(this.deviceManager);
                    // The temperature panel is built only in TORREVIK mode.
                    if (isTORREVIKMode == true)
                    {
                        // Outside TORREVIK mode, TemperatureInspectionViewModel is not assigned
                        // here.
                        etvm.TemperatureInspectionViewModel = new TemperatureInspectionViewModel(this.deviceManager);
                    }
                    // Receives whether the machine is CQV, the serial tool's dummy flag for the
                    // environment monitor, and the provider's environment calibration.
                    etvm.EnvironmentInspectionViewModel = new EnvironmentInspectionViewModel(this.deviceManager, isConnectCQV, CommuSetting.UseDummySerialForEMT, this.EquipmentProvider.EnvironmentCalibration);
                    etvm.MotorViewModel = new MotorViewModel(EquipmentProvider, eq, motorSetting, this.deviceManager);
                    etvm.PDCTLauncherViewModel = new PDCTLauncherViewModel() { DeviceManager = this.deviceManager };
                }

                // Always created, sized by the number of camera ports. Its CreateCameraTool event
                // is the only route here to opening camera windows.
                engineeringToolViewModel.CameraViewModel = new CameraViewModel(eq.CameraPortInfos.Count());
                engineeringToolViewModel.CameraViewModel.CreateCameraTool += new EventHandler<EventArgs>(OnCreateCameraToolWindow);

                // Always created. When the serial port did not open, deviceManager is null, and
                // the as cast also yields null for a manager that is not
                // IExtendedDeviceManageable. The SS2000 flag is true only for non-CQV machines.
                engineeringToolViewModel.FirmWritingToolViewModel =
                    new FirmWritingToolViewModelFTD(handlingDeviceManager,
                    this.deviceManager as IExtendedDeviceManageable,
                    EnumExtendMethod.IsSS2000(EquipmentProvider.HandlingMachineType) && !isConnectCQV, isConnectCQV, isTORREVIKMode);

                // The SS2000 view model needs all four: an open serial port, SS2000 handling, a
                // handling device manager, and a non-CQV machine.
                if (isSerialOpen && EnumExtendMethod.IsSS2000(EquipmentProvider.HandlingMachineType) == true && this.handlingDeviceManager != null && isConnectCQV == false)
                {
                    engineeringToolViewModel.SS2kViewModel = new EngineeringToolSS2kViewModel();
                    engineeringToolViewModel.SS2kViewModel.InitializeSSkViewModel(this.deviceManager, handlingDeviceManager, equipmentProvider, SettingProvider, serialComToolViewModel);
                }
                // Content is built with the mode and serial status, so the main view can reflect a
                // closed port.
                this.engineeringToolViewModel.InitializeContent(isTORREVIKMode, isSerialOpen);

                EngineeringToolView etv = new EngineeringToolView();
                // Places the main window at the default offsets, or clamps it to the work area.
                SetWindowSizeAndLocation(etv, window_left_offset, window_top_offset);
                etv.DataContext = etvm;
                etv.Closed += new EventHandler(MainWindow_Closed);
                etv.Show();

                // Set after Show; CreateCameraToolWindow later calls MainWindow.Activate on this
                // window.
                Application.Current.MainWindow = etv;

                #endregion

                // Captured last, so a camera window request only finds this state once every
                // earlier startup step has succeeded.
                eqConfig = eq;
                eqProvider = this.equipmentProvider;
                isDummyCamera = cameraToolSetting.UseDummyCamera;
            }
        }

        /// <summary>
        /// ツールの起動時に使用します。
        /// </summary>
        /// <param name="window"></param>
        private void SetWindowSizeAndLocation(Window window, int offsetLeft = window_left_offset, int offsetTop = window_top_offset)
        {
            // For example, with a work area 1920 wide, a 1900-wide window at Left 20 reaches
            // exactly 1920 and stays put. A 1910-wide window reaches 1930, so it is moved to Left
            // 0 and narrowed to 1920. Height is handled the same way.
            window.Left = offsetLeft;
            window.Top = offsetTop;

            if (SystemParameters.WorkArea.Width < window.Width + window.Left)
            {
                window.Left = 0.0d;
                window.Width = SystemParameters.WorkArea.Width;
            }
            if (SystemParameters.WorkArea.Height < window.Height + window.Top)
            {
                window.Top = 0.0d;
                window.Height = SystemParameters.WorkArea.Height;
            }
        }

        /// <summary>
        /// メインウィンドウより、カメラウィンドウを作るイベント。
        /// </summary>
        /// <param name="sender"></param>
        private void OnCreateCameraToolWindow(Object sender, EventArgs args)
        {
            // Forwards the state captured at startup rather than reading current settings.
            CreateCameraToolWindow(isTORREVIKMode, eqConfig, eqProvider, isDummyCamera);
        }

        /// <summary>
        /// カメラウィンドウの生成
        /// </summary>
        /// <param name="isTORREVIKMode"></param>
        /// <param name="eq"></param>
        private void CreateCameraToolWindow(bool isTORREVIKMode, EquipmentConfiguration eq, EquipmentProvider eqProvider, bool useDummy)
        {
            int offset = 0;
            // Static count that is rewritten on each request from the configured number of ports.
            CameraUtility.equipmentConfigCameraCount = eq.CameraPortInfos.Count;

            // Ports are handled in ascending CameraPosition.Position order, and each gets the key
            // "Camera" followed by its position, e.g. "Camera2". Keys already in camToolWindows
            // are skipped, so a repeated request only opens windows that are missing.
            foreach (CameraPortInformation info in eq.CameraPortInfos.OrderBy(camera => camera.CameraParameter.CameraPosition.Position))
            {
                bool isSuccess = false;
                string serial = "Camera" + info.CameraParameter.CameraPosition.Position.ToString();
                // Taken from the CameraParameterKey text and shown only in the window title.
                string serialNumber = GetSerialNumber(info.CameraParameterKey);
                CameraAccessor cam = null;
                CameraParameter cameraParameter = null;

                if (camToolWindows.ContainsKey(serial))
                {
                    offset += 30;
                }
                else
                {
                    try
                    {
                        //カメラウィンドウが0個(=初めてカメラウィンドウを開きに来た場合)の場合、パラメータリストをロード
                        if (camToolWindows.Count == 0)
                        {
                            // The parameter list is reloaded only when no camera window is open,
                            // that is, on the first request or after every window has closed.
                            CameraAssignManager.Current.LoadCameraParameterList();
                        }

                        // In dummy mode every port uses a generated parameter from the user
                        // setting folder, with a file name built from the enum name plus ".xml",
                        // instead of the port's own parameter.
                        if (!useDummy) //Dummyカメラでなければ
                        {
                            //カメラパラメータを設定
                            cameraParameter = info.CameraParameter;
                        }
                        else //Dummyカメラならば
                        {
                            //ダミーカメラのパラメータを生成する
                            string dummyImageFilePath = CameraProviderItems.CameraName.iSightReadDummy.ToString() + ".xml";
                            cameraParameter = CameraParameterFactory.CreateDummyCameraParameter(FolderUtil.GetUserSettingFolder(),
                                dummyImageFilePath);
                        }

                        //カメラの起動はこっちで行なうので、文字列としてカメラ設定を保持してアクセスする(ここでカメラを起動)
                        cam = CameraAssignManager.Current.GetCameraWithRetry(cameraParameter, window_left_offset);
                        // Set only after GetCameraWithRetry returns, so an exception from either
                        // branch above leaves it false.
                        isSuccess = true;
                    }
                    catch
                    {
                        // A failure shows a warning and closes all cameras through
                        // CameraAssignManager, including any opened earlier in this loop. The loop
                        // then moves on to the next port.
                        ShowWarningMsgBox("It failed to initialize the camera.");
                        AbortCameraDevice();
                    }
                    if (isSuccess)
                    {
                        // The camera counts as color when its Information text contains the name
                        // of EImagingDevice.TIS.
                        bool isColor = cam.IProperty.Information.Contains(EImagingDevice.TIS.ToString());

                        // A new list copied from the camera's available binnings, handed to the
                        // view model.
                        List<int> list = new List<int>(cam.IProperty.AvailableBinnings);

                        //ImageCompressParameterから変換して持ってくるやつ
                        TiffCompressOption compOption = SettingProvider.User.ImageCompressParameter.GetTiffCompressOption();
                        // The compression option comes from the user setting held in
                        // SettingProvider, which startup must have set.
                        CameraToolViewModel cstvm = new CameraToolViewModel(cam, cameraParameter, isColor, list, Dispatcher, eqProvider, AdjustmentParameter, compOption, isTORREVIKMode);

                        // The camera number is the port position. SetCameraToolEvent wires only
                        // numbers 1 and 2 into the serial and command service view models; other
                        // numbers only join the image viewer list.
                        cstvm.CameraNumber = info.CameraParameter.CameraPosition.Position;
                        cstvm.Serial = serial;

                        // カメラの通信用メソッド登録/解除
                        SetCameraToolEvent(cstvm);

                        //ピンホール版はイレギュラーな対応
                        if (isTORREVIKMode == true)
                        { cstvm.SpecialMenuPinholeVisibility = Visibility.Visible; }

                        // The window is bound to its view model, and its Closed handler undoes the
                        // wiring made above.
                        CameraToolWindow cameraWindow = new CameraToolWindow();
                        cameraWindow.DataContext = cstvm;

                        {
                            //カメラウィンドウが閉じたら
                            cameraWindow.Closed += new EventHandler(CameraWindow_Closed);

                            //カメラ番号、シリアル番号表示
                            cameraWindow.Title += String.Format(
                                        String.Format("{0} (SN : {1})",
                                        info.CameraParameter.CameraPosition.Position, serialNumber));

                            // The window is shown before it is registered, so the key is added
                            // only for windows that opened.
                            cameraWindow.Show();
                            camToolWindows.Add(serial, cameraWindow);

                            // Counts windows handled in this call, both existing and new.
                            offset += 30;
                        }
                    }
                }
            }

            //子ウィンドウ生成後アクティベート
            MainWindow.Activate();
        }

        #region カメラウィンドウの通信メソッド周りの処理

        /// <summary>
        /// カメラの通信用メソッドを設定/解除。
        /// </summary>
        /// <param name="cameraToolViewModel">カメラビューモデル</param>
        private void SetCameraToolEvent(CameraToolViewModel cameraToolViewModel, bool isEnabled = true)
        {
            // With isEnabled true, the view model is wired into the slot for its camera number.
            // With false, that slot is cleared, the window is removed from camToolWindows, and the
            // image viewer list is rebuilt from the windows that remain.
            if (isEnabled)
            {
                // カメラウィンドウが追加される側
                if (cameraToolViewModel.CameraNumber == 1)
                {
                    CheckCameraTool(cameraToolViewModel);
                }
                else if (cameraToolViewModel.CameraNumber == 2)
                {
                    CheckCameraTool2(cameraToolViewModel);
                }

                // 既にメインウィンドウが生成されていること
                if (engineeringToolViewModel.CommandServiceViewModel != null)
                {
                    // Runs only when CommandServiceViewModel exists, which happens only when the
                    // serial port opened. Otherwise the camera window works on its own and is not
                    // added to the image viewer.
                    engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.CameraToolViewModels.Add(cameraToolViewModel);
                    engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.UpdateBinningList();
                    cameraToolViewModel.ChangeState += engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.OnCameraToolChangeStatus;
                }
            }
            else
            {
                // Clearing runs by camera number, whether or not the slot still points at this
                // view model.
                if (cameraToolViewModel.CameraNumber == 1)
                {
                    SetNullCameraTool(cameraToolViewModel);
                }
                else if (cameraToolViewModel.CameraNumber == 2)
                {
                    SetNullCameraTool2(cameraToolViewModel);
                }

                if (engineeringToolViewModel.CameraViewModel != null)
                {
                    // Removing the key here is what lets CameraWindow_Closed find an empty
                    // dictionary when the last window closes.
                    camToolWindows.Remove(cameraToolViewModel.Serial);
                    cameraToolViewModel.ChangeState -= engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.OnCameraToolChangeStatus;
                    // The list is cleared and refilled from the remaining windows' DataContext,
                    // rather than removing a single entry.
                    engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.CameraToolViewModels.Clear();

                    // 残りのカメラウィンドウがある場合は、それも反映する。
                    engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.CameraToolViewModels.AddRange(
                        camToolWindows.Values.Select(o => o.DataContext as CameraToolViewModel));
                    // The viewer status is refreshed after the rebuild; the add path refreshes the
                    // binning list instead.
                    engineeringToolViewModel.CameraViewModel.ImageViewerViewModel.UpdateStatus();
                }
            }
        }

        // レイアウト図
        // EngineeringTool : EngineeringToolView
        // └ EngineeringToolViewModel
        // 　└ SerialComToolViewModel : SerialComToolView

        /// <summary>
        /// カメラ1設定用メソッド。
        /// </summary>
        private void CheckCameraTool(CameraToolViewModel cameraToolViewModel)
        {
            // Points the serial tool's first camera slot at this view model's pre-snap, post-snap
            // and save-snap methods. A later camera with number 1 overwrites these assignments.
            if (engineeringToolViewModel.SerialComToolViewModel != null)
            {
                var sc = engineeringToolViewModel.SerialComToolViewModel;
                // カメラチェック時のメソッド呼び出し
                sc.StartCameraOccypy = cameraToolViewModel.PreProcessSaveSnapFromAdjustmentWindow;
                sc.ReleaseCameraOccypy = cameraToolViewModel.PostProcessSaveSnapFromAdjustmentWindow;
                sc.CameraSnapSave = cameraToolViewModel.SaveSnapFromAdjustmentWindow;
            }
            if (engineeringToolViewModel.CommandServiceViewModel != null)
            {
                // CameraBase
                engineeringToolViewModel.CommandServiceViewModel.CameraSnapBase = cameraToolViewModel.SnapFromAdjustmentWindow;
                // The link runs both ways: the command service snaps through the camera, and the
                // camera asks the command service for the current objective lens.
                cameraToolViewModel.GetCurrentObjectLens = engineeringToolViewModel.CommandServiceViewModel.GetCurrentObjectLens;
            }
        }

        /// <summary>
        /// カメラ2設定用メソッド。
        /// </summary>
        private void CheckCameraTool2(CameraToolViewModel cameraToolViewModel)
        {
            // The same wiring as CheckCameraTool, but into the second-camera members.
            if (engineeringToolViewModel.SerialComToolViewModel != null)
            {
                var sc = engineeringToolViewModel.SerialComToolViewModel;
                // カメラチェック時のメソッド呼び出し
                sc.StartCameraOccypy2 = cameraToolViewModel.PreProcessSaveSnapFromAdjustmentWindow;
                sc.ReleaseCameraOccypy2 = cameraToolViewModel.PostProcessSaveSnapFromAdjustmentWindow;
                sc.CameraSnapSave2 = cameraToolViewModel.SaveSnapFromAdjustmentWindow;
            }
            if (engineeringToolViewModel.CommandServiceViewModel != null)
            {
                // CameraBase
                engineeringToolViewModel.CommandServiceViewModel.CameraSnapBase2 = cameraToolViewModel.SnapFromAdjustmentWindow;
                cameraToolViewModel.GetCurrentObjectLens = engineeringToolViewModel.CommandServiceViewModel.GetCurrentObjectLens;
            }
        }

        /// <summary>
        /// カメラ1用メソッドをnullで上書き。
        /// </summary>
        private void SetNullCameraTool(CameraToolViewModel cameraToolViewModel)
        {
            // Nulls the first-camera delegates so the serial and command service view models no
            // longer call into a closed window.
            if (engineeringToolViewModel.SerialComToolViewModel != null)
            {
                var sc = engineeringToolViewModel.SerialComToolViewModel;
                // カメラチェック時のメソッド呼び出し
                sc.StartCameraOccypy = null;
                sc.ReleaseCameraOccypy = null;
                sc.CameraSnapSave = null;
            }
            if (engineeringToolViewModel.CommandServiceViewModel != null)
            {
                // CameraBase
                engineeringToolViewModel.CommandServiceViewModel.CameraSnapBase = null;
                cameraToolViewModel.GetCurrentObjectLens = null;
            }
        }

        /// <summary>
        /// カメラ2用メソッドをnullで上書き。
        /// </summary>
        private void SetNullCameraTool2(CameraToolViewModel cameraToolViewModel)
        {
            // Nulls the second-camera delegates in the same way.
            if (engineeringToolViewModel.SerialComToolViewModel != null)
            {
                var sc = engineeringToolViewModel.SerialComToolViewModel;
                // カメラチェック時のメソッド呼び出し
                sc.StartCameraOccypy2 = null;
                sc.ReleaseCameraOccypy2 = null;
                sc.CameraSnapSave2 = null;
            }
            if (engineeringToolViewModel.CommandServiceViewModel != null)
            {
                // CameraBase
                engineeringToolViewModel.CommandServiceViewModel.CameraSnapBase2 = null;
                cameraToolViewModel.GetCurrentObjectLens = null;
            }
        }

        #endregion


        private void ShowWarningMsgBox(string reason)
        {
            // Always adds the advice to reset EquipmentConfiguration.xml with AdministrationTool,
            // also for serial-port and camera failures.
            var builder = new StringBuilder();
            builder.AppendLine(reason);
            builder.AppendLine("You should reset EquipmentConfiguration.xml by using AdministrationTool.");

            MessageBox.Show(builder.ToString(),
                ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// ツールのモードメニューと通信設定のViewModelを生成。
        /// </summary>
        private SerialComToolViewModel CreateSerialComToolViewModel(SystemSetting sys, EngineeringTool.Model.SerialComToolSetting Setting, EngineeringTool.Model.Lang lang,bool isTORREVIKMode)
        {
            // 通信設定
            string portName;
            // In real mode the port, name and baud rate come from the system setting and the
            // second port from the tool setting. In dummy mode the name stays empty, and the
            // second port and baud rate copy the first.
            string exPortName;
            string name = string.Empty;
            int baudRate;
            int exBaudRate;

            if (!Setting.UseDummySerial)
            {
                // 実機
                portName = sys.SerialCommunication.SerialPort;
                name = sys.SerialCommunication.Name;
                baudRate = sys.SerialCommunication.BaudRate;
                exPortName = Setting.SerialPort2;
                exBaudRate = Setting.BaudRate2;
            } 
            else
            {
                // ICM上は、イレギュラーケースだが暫定で切り替え。
                if (this.IsCQVMachine() && !this.IsSS2000())
                {
                    // These machine checks run before EquipmentProvider is created, so each helper
                    // loads EquipmentConfiguration.xml from disk. CQV without SS2000 is tested
                    // first, then CQ series without SS2000, then CQ series with SS2000; anything
                    // else gets the generic emulated port.
                    portName = TestSiteEmulatedSerialPort.CQV_SpecialPortName;
                }
                else if(this.IsICMMachine() && !this.IsSS2000())
                {
                    portName = TestSiteEmulatedSerialPort.ICM_SpecialPortName;
                }
                else if(this.IsICMMachine() && this.IsSS2000())
                {
                    portName = TestSiteEmulatedSerialPort.SS2K_SpecialPortName;
                }
                else
                {
                    portName = TestSiteEmulatedSerialPort.SpecialPortName;
                }
                
                // The baud rate still comes from the system setting in dummy mode.
                baudRate = sys.SerialCommunication.BaudRate;
                exPortName = portName;
                exBaudRate = baudRate;
            }

            // The IsICMMachine result is passed alongside fixed true and false flags, the
            // dispatcher, the language and the mode.
            var vm = new Welbetor.LS.ICM.EngineeringTool.ViewModel.SerialComToolViewModel(
                portName, name, baudRate, exPortName, exBaudRate, true, IsICMMachine(), false, Dispatcher, lang, isTORREVIKMode); 

            return vm;
        }

        /// <summary>
        /// ICM機種であるか
        /// </summary>
        private bool IsICMMachine()
        {
            // Uses the provider's Config when available, otherwise the file on disk. The result is
            // EnumExtendMethod.IsCQSeries for the machine type.
            EquipmentConfiguration eq = null;
            if (EquipmentProvider != null)
            {
                eq = EquipmentProvider.Config;
            }

            if (eq == null)
            {
                eq = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            }
            return Welbetor.LS.ICM.Models.ModelData.Schema.EnumExtendMethod.IsCQSeries(eq.MachineType);
        }

        /// <summary>
        /// CQV機種であるか
        /// </summary>
        private bool IsCQVMachine()
        {
            // The same lookup as IsICMMachine, returning IsCQV for the machine type.
            EquipmentConfiguration eq = null;
            if (EquipmentProvider != null)
            {
                eq = EquipmentProvider.Config;
            }

            if (eq == null)
            {
                eq = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            }
            return EnumExtendMethod.IsCQV(eq.MachineType);
        }

        /// <summary>
        /// ハンドリングにSS2000を使用する機種であるか
        /// </summary>
        private bool IsSS2000()
        {
            // The same lookup, but it tests HandlingMachineType instead of MachineType.
            EquipmentConfiguration eq = null;
            if (EquipmentProvider != null)
            {
                eq = EquipmentProvider.Config;
            }

            if (eq == null)
            {
                eq = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            }
            return EnumExtendMethod.IsSS2000(eq.HandlingMachineType);
        }

        /// <summary>
        /// カメラおよび外部デバイスを停止します。
        /// </summary>
        private void AbortSystem()
        {
            // Cameras are closed with the shutdown flag set, then the current content's devices
            // are aborted. InitializeDevice with false runs only when a device manager was
            // created.
            AbortCameraDevice(true);

            if (engineeringToolViewModel != null)
            {
                engineeringToolViewModel.AbortDeviceOfCurrentContent();

                if (deviceManager != null)
                {
                    engineeringToolViewModel.InitializeDevice(deviceManager, EquipmentProvider, false);
                }
            }
        }
        /// <summary>
        /// Application.Shutdown only requests the end, so callers still need to return on their
        /// own.
        /// </summary>
        private void AppShutDown()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// メインウィンドウが閉じられた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Closing the main window also ends the application because of OnMainWindowClose, and
            // this handler stops the devices first.
            AbortSystem();
        }

        /// <summary>
        /// カメラウィンドウが閉じられた時。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraWindow_Closed(object sender, EventArgs e)
        {
            // The view model is unwired before the handler is detached, and that unwiring also
            // removes the window from camToolWindows.
            if (sender is CameraToolWindow cameraWindow)
            {
                if (cameraWindow.DataContext is CameraToolViewModel cameraToolViewModel)
                {
                    // カメラウィンドウの通信用メソッドを非設定
                    SetCameraToolEvent(cameraToolViewModel, false);
                }
                cameraWindow.Closed -= CameraWindow_Closed;
            }

            //カメラウィンドウが全て閉じられたら
            if (camToolWindows.Count == 0)
            {
                // Once the last window has closed, the cameras are released without the shutdown
                // flag, so the next request can open them again.
                AbortCameraDevice(false);
            }
        }

        /// <summary>
        /// カメラデバイスの中止時に呼ばれる
        /// </summary>
        /// <param name="isCameraShutdown"></param>
        private void AbortCameraDevice(bool isCameraShutdown = false)
        {
            // Every camera is closed, not only the one belonging to the window that triggered the
            // call.
            if (CameraAssignManager.Current != null)
            {
                CameraAssignManager.Current.CloseAllCamera();
                CameraAssignManager.Current.AbortDeviceInterface(isCameraShutdown);
            }
        }

        #endregion

        #region Private Member Variables
        /// <summary>
        /// Stays null when the serial port fails to open, which AbortSystem and the firmware view
        /// model allow for.
        /// </summary>
        private IDeviceManageable deviceManager;
        private IHandlingDeviceManageable handlingDeviceManager;

        ErrorReporterForTool errorReporter;
        /// <summary>
        /// Created on first use, with messages capped at 1000 characters.
        /// </summary>
        private ErrorReporterForTool ErrorReporter
        {
            get
            {
                if (this.errorReporter == null)
                {
                    this.errorReporter = new ErrorReporterForTool() { MaxMessageLength = 1000 };
                }
                return this.errorReporter;
            }
        }

        /// <summary>
        /// シリアルナンバーを取得
        /// </summary>
        /// <param name="cameraInformation"></param>
        /// <returns></returns>
        private string GetSerialNumber(string cameraInformation)
        {
            // 読み込んだカメラ情報のシリアル番号のみを抽出
            string[] cameraInfoArray = cameraInformation.Split(',');
            // Splits the key on commas and returns the first piece containing "S.No." with every
            // occurrence of that text removed. For example, "A,S.No.1234,B" gives "1234". If no
            // piece matches, it returns an empty string; spaces around the number are kept.
            string cameraSerialNumber = "";
            string serialNumber = "S.No.";

            for (int index = 0; index < cameraInfoArray.Length; index++)
            {
                if (cameraInfoArray[index].Contains(serialNumber))
                {
                    cameraSerialNumber = cameraInfoArray[index].Replace(serialNumber, "");
                    break;
                }
            }
            return cameraSerialNumber;
        }
        #endregion

        #region Event Handler

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running after a UI-thread
            // exception, once it has been shown and saved.
            e.Handled = true;
            ErrorReporter.ShowAndSaveMessageExeption(e.Exception, "DispatcherUnhandledException", ProgramName);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This handler cannot keep the process alive. If ExceptionObject is not an Exception,
            // the as cast passes null to the reporter.
            ErrorReporter.ShowAndSaveMessageExeption(e.ExceptionObject as Exception, "CurrentDomain_UnhandledException", ProgramName);
        }
    }
    #endregion
}
