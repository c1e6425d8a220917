using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.ActionList.ActionListMaker;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Model.ViewModels.R104;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.OperationWindowICM.Commands;
using Welbetor.LS.ICM.OperationWindowICM.Views;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The main window's view model. LoaderICM fills it (app model, device managers, action list
    /// makers) before the main window is shown; the window's Closing and Closed end the program.
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        public static MainViewModel Current { get; } = new MainViewModel();

        public MainViewModel()
        {
            this.MainCommands = new MainCommands();
            this.MenuCommands = new MenuCommands();
        }

        private AppModel appModel;

        /// <summary>
        /// The app model; the time-lapse condition reads the current imaging protocol, its time-lapse
        /// setting and its selected channel through it. A container or attachment choice makes the
        /// protocol's wells.
        /// </summary>
        public AppModel AppModel
        {
            get { return this.appModel; }
            set
            {
                this.appModel = value;
                this.TimelapsConditionViewModel.MeasurementSettingAlias = new AliasObject<ImagingProtocol>() { TargetObjectProvider = value };
                this.TimelapsConditionViewModel.TimelapsConditionAlias = new AliasObject<TimelapsSetting>() { TargetObjectProvider = value };
                this.TimelapsConditionViewModel.SourceChannelDelg = () => this.ProtocolProvider.Imaging.SelectedChannel;
                this.TimelapsConditionViewModel.Initialize();
                this.InitializeZLimits(value.MeasurementContextViewModel);
                value.MeasurementContextViewModel.SampleContainerSelected += (context, container) => this.InitializeWells();
                value.MeasurementContextViewModel.AttachmentAttached += (context, e) => this.InitializeWells();
                this.InitializeWells();
            }
        }

        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get { return this.AppModel?.MeasurementContextViewModel; }
        }

        /// <summary>
        /// The current experiment's protocol.
        /// </summary>
        public ProtocolProvider ProtocolProvider
        {
            get { return this.AppModel?.Experiment.CurrentProtocol; }
        }

        public MainCommands MainCommands { get; }

        public MenuCommands MenuCommands { get; }

        public StatusNoticeViewModel StatusNoticeViewModel { get; } = new StatusNoticeViewModel();

        public ConnectionManagerViewModel ConnectionManagerViewModel { get; } = new ConnectionManagerViewModel();

        public ViewerViewModel ViewerViewModel { get; } = new ViewerViewModel();

        /// <summary>
        /// The time-lapse condition shown in the status bar.
        /// </summary>
        public TimelapseConditionViewModel TimelapsConditionViewModel { get; } = new TimelapseConditionViewModel();

        public AnalysisListMaker AnalysisListMaker { get; set; }

        public IDeviceManageable DeviceManager { get; set; }

        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        /// <summary>
        /// The handling unit's device manager; null on equipment without handling.
        /// </summary>
        public IHandlingDeviceManageable HandlingDeviceManager { get; private set; }

        public void InitializeHandlingDeviceAccessor(EquipmentProvider equipmentProvider, ConnectionManager connectionManager)
        {
            this.HandlingDeviceManager = equipmentProvider.HasHandling ? connectionManager.HandlingDeviceManager : null;
        }

        /// <summary>
        /// Only the CQV drives an indicator light; other equipment has none (null).
        /// </summary>
        public IndicatorController GetIndicatorController(EquipmentProvider equipmentProvider)
        {
            if (!equipmentProvider.IsCQV)
            {
                return null;
            }
            return new IndicatorControllerCQV() { ExtendedDeviceManager = this.ExtendedDeviceManager };
        }

        /// <summary>
        /// Stops the image acquisition at once, and the running measurement; a failure is handed
        /// back, not thrown.
        /// </summary>
        public void StopMeasurementImmediately(out Exception exception)
        {
            exception = null;
            try
            {
                this.MainCommands.ImageAcquisition?.AcquisitionExit();
                if (this.Recorder != null)
                {
                    this.StopRecording();
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        }

        private Action<AlarmBase, Action<EDialogButton>> showAlarm;

        /// <summary>
        /// Alarms raised anywhere (Provider.AlarmOccurred, there to tell the GUI) are shown by the
        /// given action, the main window's, which hands on the button chosen.
        /// </summary>
        public void ShowAlarmsBy(Action<AlarmBase, Action<EDialogButton>> show)
        {
            this.showAlarm = show;
            Provider.Current.AlarmOccurred -= this.OnAlarmOccurred;
            Provider.Current.AlarmOccurred += this.OnAlarmOccurred;
        }

        /// <summary>
        /// The alarm is shown; its callback gets the button chosen.
        /// </summary>
        public void OnAlarmOccurred(object sender, AlarmBase alarm)
        {
            this.showAlarm(alarm, alarm.DialogResultCallback ?? (button => { }));
        }

        /// <summary>
        /// The main window is closing: a running measurement is stopped first.
        /// </summary>
        public void OnClosing(object sender, CancelEventArgs e)
        {
            this.StopMeasurementImmediately(out var ex);
            if (ex != null)
            {
                Provider.Current.WriteLog(new HandledException() { Information = "Failed to stop the measurement on closing.", InnerException = ex });
            }
        }

        public void OnClosed(object sender, EventArgs e)
        {
            this.TerminateProcess();
        }

        /// <summary>
        /// Readies the shutdown: the devices are disconnected and the application ends with the main window.
        /// </summary>
        public void TerminateProcess()
        {
            this.RobotServiceHost?.Close();
            this.ConnectionManagerViewModel.Source?.PortClose();
            if (Application.Current != null)
            {
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            }
        }

        /// <summary>
        /// Brings the main window, shown just before, to the front and, unless the program is a
        /// viewer only (/OFF), connects to the devices and starts the external control. A failed
        /// connection is logged; the connect command tries again.
        /// </summary>
        public void ShowInitialWindow()
        {
            WindowManager.Current.MainWindow?.Activate();
            if (this.IsOffLineViewerMode)
            {
                return;
            }
            try
            {
                this.Connect();
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException() { Information = "Failed to connect to the devices.", InnerException = ex });
            }
            this.StartExternalControl();
        }
    }
}
