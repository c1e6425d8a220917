/*
 * Runs the application's start-up: license activation, then a check of whether the admin tool must
 * first initialize or update the system settings, then logging, settings and protocol loading,
 * device and view-model wiring, and finally showing the main window. InitializeICM drives the
 * sequence and returns an EInitializeICMStatus. Each helper either hands back a status that ends
 * start-up early, or null or false to let it go on. Many steps write into shared singletons and
 * static delegates (MainViewModel.Current, Provider.Current, CameraAssignManager.Current,
 * ImageDatabase), so the order of the calls matters.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Welbetor.LS.ICM.ActionList.ActionListMaker;
using Welbetor.LS.ICM.ActivationView;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Function;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.OperationWindowICM.Commands;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.OperationWindowICM.Views;
using Welbetor.LS.ICM.Util;
using static Welbetor.LS.ICM.Util.CQ1AdminToolLauncher;
using Welbetor.LS.ICM.Util.IPC;

namespace Welbetor.LS.ICM.StartUpView
{
#pragma warning disable CS1591
    /// <summary>
    /// Stateless holder of the start-up steps; every member is static and the steps talk to each
    /// other only through their arguments, their return values and the shared singletons.
    /// </summary>
    public class LoaderICM
    {
        /// <summary>
        /// Chooses the wording of the admin tool confirmation and failure messages. Initialize is
        /// used when the system setting file is missing or the camera parameters fail to load;
        /// Update is used when the setting files or the loaded settings need refreshing.
        /// </summary>
        private enum EAdminRuinngMode
        {
            Initialize,
            Update,
        }

        /// <summary>
        /// アクティベーション処理を実行します
        /// </summary>
        /// <returns></returns>
        private static bool ActivateLicense(CQ1ArgumentModel argmodel)
        {
            // Captured by the callback below and read after Execute returns, so only a callback
            // raised before Execute returns can change the result.
            bool isDoingShutDown = false;

            var activationSettingCommand = new ActivationSettingCommandModel();

            // With a result, the three feature flags are overwritten with the license values and
            // the offline flags are only ever raised, never lowered. With no result, start-up ends
            // only when the callback also reports isShutDown.
            activationSettingCommand.ActivationCompleted = (actires , isShutDown) =>
            {
                if (actires != null)
                {
                    if (actires.UseOffline)
                    {
                        // Both offline flags become true together; a non-offline result leaves
                        // whatever the arguments set. ActivationOfflineMode later selects the file
                        // option passed to the admin tool.
                        argmodel.OfflineMode = argmodel.ActivationOfflineMode = actires.UseOffline;
                    }

                    //ライセンスで有効な技術が設定されていれば、そのまま反映
                    //ライセンスで有効な技術が削除されていない事も考慮して、
                    //ライセンスで無効な技術は走行時設定値を変えない。
                    argmodel.Fast100TimeLapsMode = actires.IsFast100Enabled;
                    argmodel.CEBrightFieldMode = actires.IsCEBrightFieldEnabled;
                    argmodel.ImagingRangeSearchMode = actires.IsImagingRangeSearchEnabled;
                }
                else
                {
                    if (isShutDown)
                    {
                        isDoingShutDown = true;
                    }
                }
            };

            // When CanExecute is false, no callback runs from here and false is returned, so
            // start-up carries on with the arguments unchanged.
            if (activationSettingCommand.CanExecute(true))
            {
                activationSettingCommand.Execute(true);
            }

            return isDoingShutDown;
        }

        /// <summary>
        /// AdminTool 起動を実行します
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="equipmentPath"></param>
        /// <returns></returns>
        private static EInitializeICMStatus InitializeAdminTool(string productName, CQ1ArgumentModel argmodel, EAdminRuinngMode mode, string equipmentPath = null)
        {
            // Set true in offline mode or when the equipment file exists. The missing-file branch
            // returns before this flag is read.
            bool isExistEquipmentXmlFile = false;
            // Starts as DoShutDown and only becomes AdiminAutoUpdateSuccess for the launcher
            // results listed below, so any other outcome ends start-up.
            EInitializeICMStatus rError = EInitializeICMStatus.DoShutDown;
            StringBuilder messageStrBuilder = new StringBuilder();

            // In offline mode the equipment file check is skipped, so equipmentPath may be null
            // there.
            if(argmodel.OfflineMode)
            {
                // オフライン
                isExistEquipmentXmlFile = true;
            }
            else
            {
                // File.Exists returns false for a null or empty path, so a missing path also takes
                // the warning-and-shutdown branch.
                if( File.Exists(equipmentPath) )
                {
                    isExistEquipmentXmlFile = true;
                }
                else
                {
                    messageStrBuilder.Clear();
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminToolMSG1);
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminToolMSG2);

                    MessageBox.Show(
                        messageStrBuilder.ToString(),
                        productName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                        );

                    rError = EInitializeICMStatus.DoShutDown;
                    return rError;
                }
            }

            messageStrBuilder.Clear();
            // The confirmation text depends on the mode; an unlisted mode leaves the message empty
            // but still asks.
            switch (mode)
            {
                case EAdminRuinngMode.Initialize:
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminTool_ClearMSG1);
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminTool_ClearMSG2);
                    break;
                case EAdminRuinngMode.Update:
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG1);
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG2);
                    break;
                default:
                    break;
            }
            // Yes is the default button. No, or closing the box, returns DoShutDown before the
            // admin tool is launched.
            MessageBoxResult result = MessageBox.Show(
                                            messageStrBuilder.ToString(),
                                            productName,
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Question,
                                            MessageBoxResult.Yes
                                            );
            if( result != MessageBoxResult.Yes )
            {
                rError = EInitializeICMStatus.DoShutDown;
                return rError;
            }

            bool isTimeout = false;
            bool isCanceled = false;
            Exception exception = null;
            try
            {
                // Keyed on ActivationOfflineMode, not OfflineMode. When not activation-offline,
                // the options ask for existing files to be hidden and moved; otherwise Mask is
                // passed.
                var equipmentOpenOption = (Setting8dot3Option?)null;
                //  オフライン設定されている場合、ファイルは移動しないようにオプションOFF
                if( !argmodel.ActivationOfflineMode )
                {
                    equipmentOpenOption = Setting8dot3Option.HideExistingIfMoved | Setting8dot3Option.MoveAvatedExisstingFile;
                }
                else
                {
                    equipmentOpenOption = Setting8dot3Option.Mask;
                }

                // isTimeout is filled in by the launcher. When it is true the returned code is
                // ignored and start-up ends.
                int adminToolResult = CQ1AdminToolLauncher.LaunchSilentMode(60000,ref isTimeout , equipmentOpenOption);

                if( !isTimeout )
                {
                    // Worked cases: a result of 2 or ERROR_SUCCESS gives AdiminAutoUpdateSuccess,
                    // 1 gives DoShutDown, and an unlisted value such as 5 keeps the initial
                    // DoShutDown.
                    switch (adminToolResult)
                    {
                        case 1:
                            rError = EInitializeICMStatus.DoShutDown;
                            break;

                        case CQ1AdminToolLauncher.ERROR_SUCCESS:
                        case 2:
                            rError = EInitializeICMStatus.AdiminAutoUpdateSuccess;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    rError = EInitializeICMStatus.DoShutDown;
                }
            }
            catch (Win32Exception win32exception)
            {
                // The exception is kept for the failure dialog below; rError stays DoShutDown
                // because the switch never ran.
                exception = win32exception;

                // This native code is treated as a cancellation, which only changes how much
                // exception text the dialog shows.
                if( win32exception.NativeErrorCode == 1223 )
                {
                    isCanceled = true;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Reached for every outcome except success: unlisted or failing result codes, timeouts
            // and exceptions. The user declining earlier has already returned.
            if( isExistEquipmentXmlFile && rError != EInitializeICMStatus.AdiminAutoUpdateSuccess )
            {
                // Fallback label, used only when the mode matches neither case.
                string strFunctionStatus = "Function";
                switch (mode)
                {
                    case EAdminRuinngMode.Initialize:
                        strFunctionStatus = Resources.StartUp_Loader_MSG_ModeFunction_Initialize;
                        break;
                    case EAdminRuinngMode.Update:
                        strFunctionStatus = Resources.StartUp_Loader_MSG_ModeFunction_Update;
                        break;
                }

                messageStrBuilder.Clear();
                messageStrBuilder.AppendLine(strFunctionStatus + Resources.StartUp_Loader_MSG_ModeFunction_IsFailed);

                if (isTimeout)
                {
                    messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_ModeFunction_IsFailed_Timeout);
                }

                // Example: a cancellation shows the detail prefix plus exception.Message, while
                // any other exception shows the full ToString, stack trace included.
                if (exception != null)
                {
                    if (isCanceled)
                    {
                        messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_ModeFunction_IsFailed_Detail + exception.Message);
                    }
                    else
                    {
                        messageStrBuilder.AppendLine(Resources.StartUp_Loader_MSG_ModeFunction_IsFailed_Detail + exception.ToString());
                    }

                }

                MessageBox.Show(
                    messageStrBuilder.ToString(),
                    productName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                    );
                // Whatever the cause, a shown failure ends start-up.
                rError = EInitializeICMStatus.DoShutDown;
            }

            return rError;
        }

        /// <summary>
        /// ICM の初期化を実施します
        /// </summary>
        /// <returns></returns>
        static public EInitializeICMStatus InitializeICM(CQ1ArgumentModel argsModel)
        {
            // During activation no main window exists yet, so explicit shutdown keeps the
            // application alive when the activation window closes. The null check allows running
            // without a WPF Application.
            if( Application.Current != null )
            {
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }

            // Activation View呼び出し
            var doingShutDown = ActivateLicense(argsModel);
            if (doingShutDown)
            {
                return EInitializeICMStatus.DoShutDown;
            }

            if( Application.Current != null )
            {
                // From here, closing the window that becomes Application.Current.MainWindow
                // (assigned after window.Show below) ends the application.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            }

            var appModel = new AppModel();

            // Dialog caption used until the deploy setting supplies a product name.
            var productName = "Warning";
            // Also sets the alarm define file. It returns null when DeploySetting.xml is missing
            // or fails to load, and productName then keeps "Warning".
            var currentDeploySetting = InitializeDeploySetting(ref productName);

            // システムセッティングが存在しなければ、
            if ( !File.Exists( SystemSetting.FilePath ) )
            {
                // With no system setting file, start-up goes no further here. The admin tool's
                // status is returned directly, so even a successful run yields
                // AdiminAutoUpdateSuccess rather than a started main window.
                return InitializeAdminTool(productName, argsModel, EAdminRuinngMode.Initialize ,System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(false) , "EquipmentConfiguration.xml"));
            }

            //  テンプレートファイル、設定値ファイルアップデートの必要性の判定
            //  判定基準
            //  　標準テンプレートアップデートの成否ファイルが削除されている or
            //  　設定ファイル数がシステムの数(4) より小さい。
            if( CheckUpdateSettingFiles() )
            {
                // Runs before LoadSettingFromFile, so only the path appModel exposes at
                // construction is available here.
                return InitializeAdminTool(productName, argsModel, EAdminRuinngMode.Update ,appModel.EquipmentConfigPath);
            }

            // ログを初期化する
            string message;
            // Registers the log-error handlers and writes the start entry; false means the system
            // log could not be opened, and start-up stops with that message.
            if (!InitializeLogger(out message))
            {
                MessageBox.Show(message, productName, MessageBoxButton.OK, MessageBoxImage.Error);
                return EInitializeICMStatus.DoShutDown;
            }

            // Null means continue. Any value is a shutdown, or the admin tool's status, and is
            // returned unchanged.
            var rSettingRes = LoadSystemSetteing(appModel, argsModel,currentDeploySetting,productName);
            if ( rSettingRes != null )
            {
                return rSettingRes.Value;
            }

            // Applied after the settings are loaded, so every argument whose Specify flag is set
            // overrides the value read from file.
            SetArgumentValue(argsModel, appModel);

            // Read after SetArgumentValue, so a maintenance-mode argument is already reflected in
            // the view model and in the notice below.
            appModel.MeasurementContextViewModel.IsMaintenanceMode = appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode;

            if (appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode)
            {
                MessageBox.Show(Resources.Global_MaintenanceModeMsg1 + Environment.NewLine + Resources.Global_MaintenanceModeMsg2,
                       Resources.StartUp_Loader_MSG_MaintenanceMode, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            Provider.Current.SuppressesTraceLog = appModel.SettingProvider.System.OtherSystemParameters.SuppressesTraceLog;
            var camMana = CameraAssignManager.Current;
            // The lambda reads appModel.Experiment on each call, so it follows whatever experiment
            // is current at that time.
            camMana.GetCurrentMeasurementSettingDelig = () => appModel.Experiment.CurrentImagingProtocol;

            camMana.UseDummyCamera = appModel.SettingProvider.User.DebugParameter.UseDummyCamera;
            camMana.AssignedCameraToChannel += ImagingProtocolProvider.UpdateTimelapseSeting;
            // A failure to load the camera parameters is treated like missing settings: the admin
            // tool runs in Initialize mode and its status is returned.
            try
            {
                camMana.LoadCameraParameterList();
            }
            catch
            {
                return InitializeAdminTool(productName,argsModel, EAdminRuinngMode.Initialize, appModel.EquipmentConfigPath);
            }

            // Keeps the number of system log files given by the system settings.
            Provider.Current.DeleteOldLog(appModel.SettingProvider.System.OtherSystemParameters.SystemLogFileSavingCount);

            //初期起動言語。言語変更時に更新
            var languageCode = appModel.SettingProvider.UsingLanguage.Value;
            // SingleOrDefault throws if two languages share the short name. An unknown code falls
            // back to the first defined language, and First throws if none are defined.
            var definedLang = Provider.Current.AlarmInfoLanguages.SingleOrDefault(l => l.ShortName == languageCode);
            Provider.Current.AlarmInfoLanguage = definedLang ?? Provider.Current.AlarmInfoLanguages.First();

            var userSetting = appModel.SettingProvider.User;
            // The root path is replaced by the folder DependExperimentFolder derives, recorded in
            // the history, and used for the default experiment.
            var dependExperimentFolder = Experiment.DependExperimentFolder(userSetting.UserFolderInfo.RootPath);
            userSetting.UserFolderInfo.AddRootPathHistory(dependExperimentFolder);
            userSetting.UserFolderInfo.RootPath = dependExperimentFolder;
            appModel.CreateDefaultExperiment(userSetting.UserFolderInfo.RootPath);

            // Loads or defaults the measurement protocol and pushes it into appModel after the
            // default experiment exists.
            LoadMeasurementProtocol(appModel);

            // Links the current measurement to the same context the view model wraps.
            appModel.Experiment.CurrentMeasurement.MeasurementContext = appModel.MeasurementContextViewModel.Source;
            var omeImageDescriptionMaker = new OMEImageDescriptionMaker(appModel.Experiment, appModel.MeasurementContextViewModel, appModel.SettingProvider.System, appModel.SettingProvider.System.OMEOptions.WritesOMEXMLToEachImageTag270);
            // Static hooks on ImageDatabase, so every image encoded afterwards gets its
            // descriptions from this maker and its experiment.
            ImageLib.Images.ImageDatabase.EncodeImageDescriptionOriginalDeligate = omeImageDescriptionMaker.GenImageDescriptionXMLForEachImage;
            ImageLib.Images.ImageDatabase.EncodeImageDescriptionDeligate = omeImageDescriptionMaker.GenOMEDescriptionForEachImage;
            // The status monitor learns which option units are mounted; these values may be
            // replaced in the SS2000 branch below.
            appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsTemperatureControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsTemperatureControlUnit;
            appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsHumidityControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsHumidityControlUnit;
            appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsCo2ControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsCO2ControlUnit;
            appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsEditableCO2Concentration = appModel.EquipmentProvider.OptionUnits.IsEditableCO2Concentration;
            appModel.MeasurementContextViewModel.EquipmentStatusMonitor.UseDummySerialDevice = appModel.SettingProvider.User.DebugParameter.UseDummySerialDevices;

            // For SS2000 handling machines, the CO2 flags on the main monitor follow the SC unit
            // instead, and the handling monitor receives the same unit flags.
            if (EnumExtendMethod.IsSS2000(appModel.EquipmentProvider.HandlingMachineType))
            {
                appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsCo2ControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsSCUnit;
                appModel.MeasurementContextViewModel.EquipmentStatusMonitor.IsEditableCO2Concentration = appModel.EquipmentProvider.OptionUnits.IsSCUnit;
                appModel.MeasurementContextViewModel.EquipmentStatusMonitor.UseDummySerialDevice = appModel.SettingProvider.User.DebugParameter.UseDummySerialDevices;

                appModel.MeasurementContextViewModel.HandlingEquipmentStatusMonitor.IsTemperatureControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsTemperatureControlUnit;
                appModel.MeasurementContextViewModel.HandlingEquipmentStatusMonitor.IsCo2ControlUnitMounted = appModel.EquipmentProvider.OptionUnits.IsSCUnit;
                appModel.MeasurementContextViewModel.HandlingEquipmentStatusMonitor.IsEditableCO2Concentration = appModel.EquipmentProvider.OptionUnits.IsSCUnit;
                appModel.MeasurementContextViewModel.HandlingEquipmentStatusMonitor.UseDummySerialDevice = appModel.SettingProvider.User.DebugParameter.UseDummySerialDevices;
            }

            // The stage is initialized after the device model objects, with the autofocus retry
            // parameters from system settings.
            var deviceManager = DeviceManagerFactory.Create(appModel.EquipmentProvider);
            deviceManager.InitDeviceModelObjects(appModel.EquipmentProvider.Config);
            deviceManager.InitDeviceModelStage(appModel.EquipmentProvider.Config, appModel.SettingProvider.System.AutoFocusRetryParameter);

            // The lens on the revolver is the one the Z positions, the autofocus and the images'
            // descriptions (the cursor's lens) use; a new lens makes the autofocus parameters sent
            // before invalid.
            deviceManager.MSRevolverModel.CurrentObjectiveLensChanged += (sender, arg) =>
            {
                // Keeps the Z motor wrapper and the cursor on the new lens, and marks that
                // autofocus parameters must be resent.
                ZPositionMotorWrap.CurrentObjectiveLensDevice = deviceManager.MSRevolverModel.CurrentObjectiveLens;
                appModel.MeasurementContextViewModel.FootPrintCursor.ObjectiveLens = deviceManager.MSRevolverModel.CurrentObjectiveLens;
                appModel.MeasurementContextViewModel.HasAFObjectiveLensChanged = true;
            };

            // Opening the lid makes the known stage position invalid and resets the sample door
            // history to NoOpen.
            appModel.MeasurementContextViewModel.EcquipmentStatus.GetStatusObject(EEcquipmentStatus.LidOpen).Entry += (sender, arg) =>
            {
                deviceManager.StageModel.InvalidateStagePosition();
                deviceManager.DeviceSampleLoader.SetSampleDoorOpenHistory(DoorHistory.NoOpen);
            };

            appModel.MeasurementContextViewModel.EquipmentSystemState.GetStatusObject(SystemState.IncubatorDoor).Entry += (sender, arg) =>
            {
                // Each of these events (incubator door state, measurement reset, door position
                // change) only invalidates the stage position, so the next move cannot rely on the
                // old position.
                deviceManager.StageModel.InvalidateStagePosition();
            };

            appModel.MeasurementContextViewModel.ProtocolStatus.GetStatusObject(EProtocolStatus.ResetMeasurementStatus).Entry += (sender, arg) =>
            {
                deviceManager.StageModel.InvalidateStagePosition();
            };

            appModel.MeasurementContextViewModel.IncubatorDoorPositionChanged += (oldPos, newPos) =>
            {
                deviceManager.StageModel.InvalidateStagePosition();
            };

            // The same device manager is passed again as IExtendedDeviceManageable; the cast gives
            // null when that interface is not implemented.
            var connectionManager = new ConnectionManager(deviceManager, HandlingDeviceManagerFactory.Create(appModel.EquipmentProvider), deviceManager as IExtendedDeviceManageable);
            MainViewModel.Current.ConnectionManagerViewModel.Source = connectionManager;
            MainViewModel.Current.ConnectionManagerViewModel.MeasurementContextViewModel = appModel.MeasurementContextViewModel;

            MainViewModel.Current.InitializeHandlingDeviceAccessor(appModel.EquipmentProvider , connectionManager);

            // Resolves a channel number against the current imaging protocol on each call. An
            // unknown number gives null, and duplicate numbers make SingleOrDefault throw.
            YCVImageWrapper.GetChannelFromChannelNumberDeleg =
                (chNo) => appModel.Experiment.CurrentImagingProtocol.ChannelList.SingleOrDefault((_ch)=> _ch.Number==chNo);

            MainViewModel.Current.MenuCommands.HasDebugMenuShow = appModel.SettingProvider.User.DebugParameter.HasDebugMenuShow;
            MainViewModel.Current.DeviceManager = deviceManager;
            MainViewModel.Current.ExtendedDeviceManager = deviceManager as IExtendedDeviceManageable;

            // Needs the equipment provider to choose its indicators; it is set before AppModel is
            // attached to MainViewModel.
            appModel.IndicatorController = MainViewModel.Current.GetIndicatorController(appModel.EquipmentProvider);

            // From here MainViewModel.Current.AppModel is the same object; CheckMaintenanceMode
            // and the log error handlers reach appModel through it.
            MainViewModel.Current.AppModel = appModel;

            // Alias objects let ActionListMaker reach the protocol through appModel and the
            // channel through the selected channel model, rather than through fixed instances.
            var protocolAlias = new AliasObject<ProtocolProvider>() { TargetObjectProvider = appModel };
            var channelAlias = new AliasObject<Channel>() { TargetObjectProvider = deviceManager.SelectedChannelModel };
            var al = new ActionListMaker(deviceManager, protocolAlias, appModel.Experiment, channelAlias ,
                appModel.SettingProvider, appModel.MeasurementContextViewModel , appModel.EquipmentProvider);

            // One acquisition object is shared by the main commands and the action list, and it
            // delivers images to the live view.
            var imageAcquisition = new ImageAcquisition(appModel.MeasurementContextViewModel, appModel.Experiment, appModel.SettingProvider, appModel.EquipmentProvider);
            MainViewModel.Current.MainCommands.ImageAcquisition = imageAcquisition;
            al.ImageAquisition = imageAcquisition;
            imageAcquisition.Deliverer.IsDelivarableToLiveImage = true;

            MainViewModel.Current.ActionListMaker = al;

            // The live images reach the viewer through the preview data, which the analysis also reads.
            var previewData = appModel.MeasurementContextViewModel.MeasurementPrevirewData;
            // Live images reach the viewer through this event. The same preview data is handed to
            // the analysis list maker.
            previewData.LiveImageUpdated += MainViewModel.Current.ViewerViewModel.OnLiveImageUpdated;
            var analysisListMaker = new AnalysisListMaker() { CurrentMeasurement = appModel.Experiment.CurrentMeasurement, PreviewData = previewData };
            MainViewModel.Current.AnalysisListMaker = analysisListMaker;

            // Checked only when the system setting enables it; a failed DPI check ends start-up
            // before any window is created.
            if (appModel.SettingProvider.System.OtherSystemParameters.IsCheckDisplayDPI && !DPIChecker.CheckSystemDPISetting())
            {
                var messageStrBuilder = new StringBuilder();
                messageStrBuilder.AppendLine( Resources.StartUp_Loader_MSG_DPIErrMSG1 );
                messageStrBuilder.AppendLine( Resources.StartUp_Loader_MSG_DPIErrMSG2 );
                messageStrBuilder.AppendLine( Resources.StartUp_Loader_MSG_DPIErrMSG3 );

                MessageBox.Show(
                    messageStrBuilder.ToString(),
                    Resources.StartUp_Loader_MSG_DPIErr,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                     );
                return EInitializeICMStatus.DoShutDown;
            }

            // The window closing and closed events go to MainViewModel; the system log error
            // handler later detaches OnClosing before closing the window.
            var window = new MainWindow();
            window.DataContext = MainViewModel.Current;
            window.Closing += MainViewModel.Current.OnClosing;
            window.Closed += MainViewModel.Current.OnClosed;

            // The status notice view model is linked to the commands, the context and the
            // timelapse conditions before Initialize is called.
            MainViewModel.Current.StatusNoticeViewModel.MainCommands = MainViewModel.Current.MainCommands;
            MainViewModel.Current.StatusNoticeViewModel.MeasurementContextViewModel = MainViewModel.Current.MeasurementContextViewModel;

            MainViewModel.Current.StatusNoticeViewModel.TimelapseConditionViewModel = MainViewModel.Current.TimelapsConditionViewModel;

            MainViewModel.Current.StatusNoticeViewModel.Initialize(appModel.TargetSearchMeasurementProvider);

            // Runs before the main window is shown, so the password dialog appears first and its
            // result decides the menu state.
            CheckMaintenanceMode(appModel);

            var appFolder = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Passes the process name and the executable's folder to ProcessUtil.KillAnyProcess
            // before the window appears.
            ProcessUtil.KillAnyProcess("FrameGrabber", appFolder);

            window.Show();
            // Once this is set, OnMainWindowClose applies and OccurredWriteSystemLogError_Main no
            // longer ignores errors.
            System.Windows.Application.Current.MainWindow = window;

            // WindowをまとめてCloseするために別途保持。WindowのActive状態とは独立。
            WindowManager.Current.MainWindow = window;
            // Alarms raised from here on are shown through the main window.
            MainViewModel.Current.ShowAlarmsBy(window.ShowAlarm);

            // Lets pending UI work, such as the first render of the window, run before the initial
            // window is opened.
            UIThreadUtil.DoEvents();

            MainViewModel.Current.ShowInitialWindow();

            // Post-processing can reset the measurement status and report progress through these
            // delegates; they are set before Initialize.
            appModel.PostprocessProvider.CloseMeasurementAct
                = MainViewModel.Current.MainCommands.ResetMeasurementStatusCommand.Execute;
            appModel.PostprocessProvider.ProgressAct
                = MainViewModel.Current.StatusNoticeViewModel.ProgressControlViewModel.ChangeProgress;
            appModel.PostprocessProvider.Initialize(appModel.SettingProvider.System.CellPathfinderSetting);

            //ライセンスの設定ボタンは機能無効でも使用可能とする
            MainViewModel.Current.MainCommands.ShowLicenseAgreementAct = AppNP.ShowLicenseAgreement;
            // The only path that returns InitalizeSuccess; every earlier return is a shutdown or
            // an admin tool status.
            return EInitializeICMStatus.InitalizeSuccess;
        }

        /// <summary>
        /// True when the template or configuration files need refreshing. Example: a template
        /// folder without "0008_*" files gives true and skips the second check. Otherwise, with 3
        /// xml files against a TotalCount of 4, it also gives true. A missing folder gives false
        /// for that check.
        /// </summary>
        private static bool CheckUpdateSettingFiles()
        {
            bool isNeedUpdateSettingFile = false;

            //  テンプレートファイルのアップデートの成否判定
            //  Standard テンプレートの存在の確認、Standard テンプレートの数が0
            //（アップデート中の不正終了を判定する為）必要性=true
            var templateFolderPath = FolderUtil.GetSystemTemplateApplicationFolder(false);
            if ( Directory.Exists( templateFolderPath ) )
            {
                // A template folder that exists but holds no matching file counts as an unfinished
                // update.
                isNeedUpdateSettingFile = Directory.GetFiles( templateFolderPath, "0008_*" ).Count() == 0 ;
            }

            //   system.xml収納 設定値ファイルの数のチェック、設定ファイル数がシステムの数(4) より小さい、必要性= true
            var configFolderPath = FolderUtil.GetSystemConfigurationContainer(false);
            // Skipped once the template check has already asked for an update.
            if( !isNeedUpdateSettingFile && Directory.Exists( configFolderPath ) )
            {
                var configFilePaths = Directory.GetFiles(configFolderPath,"*.xml");
                // The expected count comes from the default container information, not from the
                // files present.
                int systemCount =  ContainersInformation.GenDefault().TotalCount;
                isNeedUpdateSettingFile = (configFilePaths.Count() < systemCount);
            }
            return isNeedUpdateSettingFile;
        }

        /// <summary>
        /// システムセッティングをロードします
        /// </summary>
        /// <param name="appModel"></param>
        /// <param name="argsModel"></param>
        /// <returns></returns>
        private static EInitializeICMStatus? LoadSystemSetteing(AppModel appModel , CQ1ArgumentModel argsModel , DeploySetting currentDeploySetting , string productName)
        {
            // Null tells InitializeICM to continue start-up.
            EInitializeICMStatus? rRes = null;

            // Must run before any check below, since each one reads values this fills in.
            appModel.LoadSettingFromFile();

            // With no objective lenses configured, start-up ends with an error dialog and the
            // admin tool is not offered.
            if (appModel.EquipmentProvider.Config.ObjectiveLenses.Count == 0)
            {
                var msg = new StringBuilder();
                msg.AppendLine(Resources.StartUp_Loader_MSG_EquipmentErrMSG1);
                msg.AppendLine();
                msg.AppendLine(Resources.StartUp_Loader_MSG_EquipmentErrMSG2);
                msg.AppendLine(Resources.StartUp_Loader_MSG_EquipmentErrMSG3);

                MessageBox.Show(msg.ToString(), Resources.StartUp_Loader_MSG_EquipmentErr, MessageBoxButton.OK, MessageBoxImage.Error);

                rRes = EInitializeICMStatus.DoShutDown;
            }
            else if (
                (appModel.SettingProvider.System.DeploySetting == null)                 //deploy設定値が無い
                || !DeploySettingUtil.CheckDiffDeploy(appModel.SettingProvider.System.DeploySetting, currentDeploySetting)
                || (appModel.SettingProvider.System.ExternalControlSetting == null)      //externalcontrol設定値が無い
                || (appModel.SettingProvider.System.FileInformation.Version != "6.0")     //起動したICMのバージョンが   6.0と違う
            )
            {
                // Any one failing condition (no deploy setting, CheckDiffDeploy false, no external
                // control setting, or a file version other than "6.0") sends start-up to the admin
                // tool in Update mode, and its status is returned.
                rRes = InitializeAdminTool(productName,argsModel, EAdminRuinngMode.Update, appModel.EquipmentConfigPath);
            }

            return rRes;
        }

        /// <summary>
        /// メジャー測定プロトコルをファイルから読み込み、初期設定を行う。
        /// </summary>
        /// <param name="appModel"></param>
        private static void LoadMeasurementProtocol(AppModel appModel)
        {
            // The stored protocol must carry exactly this structure version; any other version is
            // replaced by the defaults.
            var structureVersion = "4.0";
            var messageProvider = Provider.Current;

            // 測定セッティングの読込
            var settingFolder = FolderUtil.GetUserSettingFolder();
            // The protocol file is read from the user setting folder; a failed load is logged with
            // that folder.
            var targetPath = System.IO.Path.Combine(settingFolder, "MeasurementProtocol.xml");
            var protocol = ProtocolProvider.LoadProtocol(targetPath);
            if (protocol == null)
            {//ロード失敗時には起動時の設定を使う
                messageProvider.WriteLog(new OperationLog { Information = "MeasurementSetting.Load() has failed." + settingFolder });
                protocol = appModel.FillDefaultMeasurementSetting();
            }

            else if (protocol.StructVersion != @structureVersion)
            {//バージョン不一致
                messageProvider.WriteLog(new OperationLog { Information = "File version mismatch at MeasurementSetting.Load() " + protocol.StructVersion + "!=" + structureVersion });
                protocol = appModel.FillDefaultMeasurementSetting();
            }
            else
            {
                //materialID、protocolNameが空文字や上限値を超えていた場合init値に戻す処理
                string rCorrectionList;
                // Returns false when corrections were needed. The listed corrections are logged
                // and the whole protocol falls back to the defaults; on true, the protocol passed
                // by ref is kept.
                if( !ProtocolProvider.CheckAndUpdateChannelAndAcquisitionSetting(
                        ref protocol ,
                        appModel.EquipmentProvider ,
                        appModel.SettingProvider.User ,
                        out rCorrectionList ) )
                {
                    messageProvider.WriteLog(
                        new OperationLog
                        {
                            Information
                            = "Measurement protocol [" + targetPath + "] contains " + rCorrectionList + "."
                        }
                       );
                    protocol = appModel.FillDefaultMeasurementSetting();
                }
            }

            // Applies the deploy setting's analysis flag and the maintenance flag to the protocol,
            // whether it was loaded or defaulted.
            MenuCommands.UpdateProtocolForAnalysisEnabled(protocol, appModel.SettingProvider.System.DeploySetting.AnalysisEnabled, appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode);

            // Only in maintenance mode are CVPP post-processes switched to the restricted file
            // move action.
            if (appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode)
            {
                //測定設定welbetor code逃がし対応
                UpdatePostProcessSettigForMaintenance(protocol);
            }

            // Taken from the loaded wells before they are cleared below.
            appModel.SettingProvider.StitchParameter = protocol.ImagingProtocol.Wells.StitchParameter;

            // The protocol keeps its other settings, but start-up begins with a Z bottom of 0, no
            // wells and no shared well setting.
            protocol.ImagingProtocol.ZSetting.BottomAbs_um = 0;
            protocol.ImagingProtocol.Wells.Clear();
            protocol.ImagingProtocol.Wells.SameSetting = null;

            // Hands the prepared protocol to appModel, which applies it to the measurement.
            appModel.OnMeasurementSettingUpdated(protocol);
        }

        /// <summary>
        /// メンテナンスモードとYKW Code逃がし対応
        /// </summary>
        /// <param name="measurementProtocol"></param>
        private static void UpdatePostProcessSettigForMaintenance(MeasurementProtocol measurementProtocol)
        {
            // A protocol without a post-process list is left unchanged.
            if (measurementProtocol.PostProcessList == null)
            {
                return;
            }
            // Entries found by type are checked again with a pattern, so anything else is skipped.
            var cVPPPostProcesses = measurementProtocol.PostProcessList.GetPostProcess(typeof(CVPPPostProcess));
            foreach (var postProcess in cVPPPostProcesses)
            {
                if (!(postProcess is CVPPPostProcess cVPPPostProcess))
                {
                    continue;
                }

                // Applied to each CVPP post-process in the list.
                cVPPPostProcess.FileMoveAction = CVPPFileMoveAction.DoOnlyYKWoCode;
            }
        }

        /// <summary>
        /// 状況に応じて、設定値を変更する
        /// </summary>
        /// <param name="appModel"></param>
        /// <param name="argsModel"></param>
        private static void SetArgumentValue(CQ1ArgumentModel argsModel , AppModel appModel)
        {
            // Each setting changes only when its Specify flag is set; otherwise the value loaded
            // from file stays.
            if (argsModel.SpecifyCOM)
            {
                appModel.SettingProvider.System.SerialCommunication.SerialPort = argsModel.COM;
            }

            if( argsModel.SpecifyMaintenanceMode )
            {
                appModel.SettingProvider.User.OtherUserParameters.AsMaintenanceMode = argsModel.MaintenanceMode;
                Provider.Current.WriteLog(new OperationLog { Information = "Application start in MaintenanceMode." });
            }

            if( argsModel.SpecifyOfflineMode )
            {
                appModel.SettingProvider.User.OtherUserParameters.IsOffLineViewerMode = argsModel.OfflineMode;
                Provider.Current.WriteLog(new OperationLog { Information = "Application start in OfflineMode." });
            }

            if( argsModel.SpecifyExteralControl )
            {
                int iProcID = 0;
                // TryParse leaves 0 when the text is not a number, so "abc" or null gives
                // ProcessID 0. ExternalControlSetting exists here because LoadSystemSetteing sends
                // a missing one to the admin tool.
                int.TryParse(argsModel.ProcessID , out iProcID);
                appModel.SettingProvider.System.ExternalControlSetting.ProcessID = iProcID;
                appModel.SettingProvider.System.ExternalControlSetting.PipeAddress = argsModel.PipeAddress;
                Provider.Current.WriteLog(new OperationLog { Information = "Application start in ExteralControl." });
            }

            if (argsModel.SpecifyFast100TimeLaps)
            {
                // The three feature flags come from the arguments, which the activation callback
                // may already have overwritten with license values.
                appModel.SettingProvider.User.OtherUserParameters.IsUsingFast100TimeLapseEnabled = argsModel.Fast100TimeLapsMode;
            }

            if (argsModel.SpecifyCEBrightField)
            {
                appModel.SettingProvider.User.OtherUserParameters.IsUsingCEBrightFieldEnabled = argsModel.CEBrightFieldMode;
            }

            if (argsModel.SpecifyImagingRangeSearch)
            {
                appModel.SettingProvider.User.OtherUserParameters.IsUsingImagingRangeSearchEnabled = argsModel.ImagingRangeSearchMode;
            }
        }

        /// <summary>
        /// deploy設定ファイルの読み込みを行います
        /// </summary>
        /// <param name="productName"></param>
        private static DeploySetting InitializeDeploySetting(ref string productName)
        {
            // Stays null when the file is missing or fails to load.
            DeploySetting rDeploySetting = null;

            // Read from the application startup folder rather than the system setting folder.
            var deploySettingFilePath = System.IO.Path.Combine(Util.FolderUtil.GetAppStartupFolder(), "DeploySetting.xml");
            if (File.Exists(deploySettingFilePath))
            {
                rDeploySetting = DeploySetting.Load(deploySettingFilePath);
                if (rDeploySetting != null)
                {
                    // Becomes the caption of later start-up dialogs.
                    productName = rDeploySetting.ProductName;

                    var deploySetting = rDeploySetting.ResourceSet;
                    foreach (var setting in deploySetting)
                    {
                        // The first resource named like EResourceFeature.AlmDef sets the alarm
                        // define file; the break ignores later duplicates.
                        if (setting.Name.Equals(EResourceFeature.AlmDef.ToString()))
                        {
                            FrameWorkService.Provider.AlarmDefineFile = setting.FileName;
                            break;
                        }
                    }
                }
            }

            return rDeploySetting;
        }

        /// <summary>
        /// 起動時のメンテナンスモードを判定します
        /// </summary>
        /// <param name="appModel"></param>
        private static void CheckMaintenanceMode(AppModel appModel)
        {
            //パスワードが入っていれば初回起動時にパスワードをチェック
            if (appModel.SettingProvider.System.DeploySetting.Password.Length != 0 && appModel.MeasurementContextViewModel.IsMaintenanceMode)
            {
                //パスワードウィンドウ
                var passWindow = new PasswordDialog();
                // The password is compared whenever ShowDialog returns a value. A mismatch turns
                // maintenance mode off on the AppModel assigned earlier, which is the same
                // appModel.
                if (passWindow.ShowDialog().HasValue)
                {
                    if (appModel.SettingProvider.System.DeploySetting.Password != passWindow.InputText)
                    {
                        MainViewModel.Current.AppModel.MeasurementContextViewModel.IsMaintenanceMode = false;
                        MessageBox.Show(Resources.StartUp_Loader_MSG_MaintenanceInformationMSG,
                                        Resources.StartUp_Loader_MSG_MaintenanceInformation,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Information);
                    }
                }
                // Closed explicitly after ShowDialog returns.
                passWindow.Close();
            }

            //メンテナンスに合わせてメンテナンスボタン押下
            var isMaintenanceVisible = false;  //Menuの表示状態
            var isAnalysisEnabled = false;      //Analysis項目が有効かどうか

            // Both values start false and are filled in by the command from the deploy setting.
            SwitchMaintenanceMenuVisibilityCommand.SetAnalysisDeploySetting(ref isMaintenanceVisible, ref isAnalysisEnabled);
            MainViewModel.Current.MenuCommands.IsMaintenanceMenuVisible = isMaintenanceVisible;
            MainViewModel.Current.MenuCommands.IsAnalysisEnabled = isAnalysisEnabled;

            //メニューを表示
            foreach (var regionAdjustView in MainViewModel.Current.ViewerViewModel.RegionAdjustViewModel.RegionItems)
            {
                // Each region item is shown only when the maintenance menu is visible.
                regionAdjustView.IsEye = isMaintenanceVisible;
            }

            // Automatic analysis is turned off only when the deploy setting disables analysis and
            // the maintenance menu is hidden.
            if (!appModel.SettingProvider.System.DeploySetting.AnalysisEnabled && !isMaintenanceVisible)
            {
                //解析自動実行をOFF
                MainViewModel.Current.ProtocolProvider.Analysis.UpdateExcuteAnalysis(appModel.SettingProvider.System.DeploySetting.AnalysisEnabled);
            }
        }

        /// <summary>
        /// ログ出力機能を初期化します
        /// </summary>
        /// <returns></returns>
        private static bool InitializeLogger(out string message)
        {
            // ハンドルされない例外時のイベントを登録
            Provider.Current.OccurredWriteSystemLogError += OccurredWriteSystemLogError;
            // Registered before the start entry is written, so a failure while writing it already
            // reaches these handlers.
            Provider.Current.OccurredWriteMeasurementLogError += OccurredWriteMeasurementLogError;

            // 開始ログ出力
            Provider.Current.WriteLog(new OperationLog { Information = "Start application. " + VersionInfoCollecter.GetAssemblyFileVersion("R") });

            // Null on success; otherwise the localized error text that InitializeICM shows before
            // shutting down.
            message = Provider.Current.IsOpenSystemLog ? null : Resources.Global_SystemLog_OpenErrorMSG;
            return Provider.Current.IsOpenSystemLog;
        }

        /// <summary>
        /// 例外発生時の処理
        /// </summary>
        /// <param name="exception"></param>
        private static void OccurredWriteSystemLogError(Exception exception)
        {
            // The handling runs through UIThreadUtil.ExecInSTAThread, since it stops measurement,
            // raises dialogs and closes the main window.
            UIThreadUtil.ExecInSTAThread(new Action(() => OccurredWriteSystemLogError_Main(exception)));
        }

        /// <summary>
        /// Same hand-off as for system log errors, but it leads to the measurement log handling.
        /// </summary>
        private static void OccurredWriteMeasurementLogError(Exception exception)
        {
            UIThreadUtil.ExecInSTAThread(new Action(() => OccurredWriteMeasurementLogError_Main(exception)));
        }

        /// <summary>
        /// 例外発生時の処理
        /// </summary>
        /// <param name="exception"></param>
        private static void OccurredWriteSystemLogError_Main(Exception exception)
        {
            // MainWindow is only set once the main window is shown, so errors raised earlier in
            // start-up end here.
            if (Application.Current.MainWindow == null)
            {//メイン画面が表示される前に発生したエラーについては無視する
                return;
            }

            // Stops any running measurement first; the error reported through the out value is
            // discarded.
            MainViewModel.Current?.StopMeasurementImmediately(out var _ex);

            //エラーダイアログ表示
            Provider.Current.RaiseError(
                AlarmDefines.SYSTEM_LOG_EXCEPTION
                , true
                , new[] { EDialogButton.OK }
                , (dialogButton) => { }
                , new[] { exception.Message }
                , null);

            // OnClosing is detached so that the Close below does not run the normal closing
            // handling.
            WindowManager.Current.MainWindow.Closing -= MainViewModel.Current.OnClosing;

            // シャットダウンのための設定
            MainViewModel.Current.TerminateProcess();

            // With OnMainWindowClose in effect, closing the main window ends the application.
            Application.Current.MainWindow.Close();
        }

        private static void OccurredWriteMeasurementLogError_Main(Exception exception)
        {
            // Read before the stop below, so the decision reflects the status at the moment of the
            // error.
            var mst = AppModel.CurrentInstance.MeasurementContextViewModel.MeasurementStatus.Status;

            // Measurement is stopped and the exception logged in every case.
            MainViewModel.Current.StopMeasurementImmediately(out var _ex);

            Provider.Current.WriteLog(new HandledException() { InnerException = exception });

            // When idle, the error is only logged. Any other status also raises the measurement
            // log alarm with the exception message.
            if (mst != EMeasurementStatus.Idle)// Readyでないなら非表示では無い。
            {
                Provider.Current.RaiseError(
                    AlarmDefines.MEASUREMENT_LOG_EXCEPTION
                    , false
                    , new EDialogButton[1]
                    , (dialogButton) => { }
                    , new[] { exception.Message }
                    , null);
            }
        }

#pragma warning restore CS1591
    }
}
