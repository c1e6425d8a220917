using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The device jobs of the main window: the connection to the device set, the environment
    /// control, the sample container and attachment on the stage, and the Z limits they give.
    /// </summary>
    public partial class MainViewModel
    {
        private RelayCommand connectCommand;
        private RelayCommand setEnvironmentCommand;

        /// <summary>Viewer only (/OFF): the program does not connect to the devices.</summary>
        public bool IsOffLineViewerMode
        {
            get { return this.AppModel?.SettingProvider.User.OtherUserParameters.IsOffLineViewerMode ?? false; }
        }

        public bool IsConnected
        {
            get { return this.MeasurementContextViewModel?.EcquipmentStatus.Status == EEcquipmentStatus.Connected; }
        }

        /// <summary>
        /// Connects to the device set on the serial port of the system setting (/COM overrides it; the
        /// user setting's dummy devices take the emulated port), initializes the devices and gives the
        /// channels their cameras.
        /// </summary>
        public RelayCommand ConnectCommand
        {
            get
            {
                return this.connectCommand ?? (this.connectCommand = new RelayCommand(this.Connect, () => !this.IsOffLineViewerMode && !this.IsConnected));
            }
        }

        private void Connect()
        {
            var settings = this.AppModel.SettingProvider;
            var equipment = this.AppModel.EquipmentProvider;
            var serial = settings.System.SerialCommunication;
            this.ConnectionManagerViewModel.Source.InitSerialDevice(settings.User.DebugParameter.UseDummySerialDevices, serial.SerialPort, serial.BaudRate, equipment);
            this.ActionListMaker.MakeInitializeDevice(equipment, equipment.OptionUnits.IsTemperatureControlUnit, false).Exec();

            var context = this.MeasurementContextViewModel;
            context.EcquipmentStatus.Status = EEcquipmentStatus.Connected;
            var state = this.ConnectionManagerViewModel.Source.GetSystemStatus();
            if (state.HasValue)
            {
                context.EquipmentSystemState.Status = state.Value;
            }
            if (this.HandlingDeviceManager != null)
            {
                context.IncubatorDoorPosition = this.HandlingDeviceManager.CoverDoor.GetPosition(CoverDoorCh.Incubator);
            }
            CameraAssignManager.Current.AssignCameraToEachChannel(null);
            // The lens on the revolver, which the imaging lists and the Z positions take (the item sets the revolver model's lens).
            this.ActionListMaker.MakeReadObjectiveLens(lens => { }, equipment.OptionUnits.IsTemperatureControlUnit).Exec();
        }

        /// <summary>
        /// Turns the protocol's lens in before imaging when the revolver holds another one: the imaging lists take the
        /// revolver's lens.
        /// </summary>
        private void ChangeToProtocolLens()
        {
            var lens = this.ProtocolProvider.Imaging.SelectedObjectiveLens;
            if (!object.Equals(lens, this.DeviceManager.MSRevolverModel.CurrentObjectiveLens))
            {
                this.ActionListMaker.MakeChangeObjectiveLens(lens, this.AppModel.EquipmentProvider.OptionUnits.IsTemperatureControlUnit).Exec();
            }
        }

        /// <summary>The environment controller of the protocol's cover and table and the attachment on the stage, on the connected devices.</summary>
        public IEnvironmentController EnvironmentController { get; private set; }

        /// <summary>
        /// Sets the temperature and the CO2 of the current protocol's environment setting on the
        /// devices (on the open link).
        /// </summary>
        public RelayCommand SetEnvironmentCommand
        {
            get
            {
                return this.setEnvironmentCommand ?? (this.setEnvironmentCommand = new RelayCommand(this.SetEnvironment, () => this.ConnectionManagerViewModel.Source?.IsOpened == true));
            }
        }

        private void SetEnvironment()
        {
            var controller = this.GetEnvironmentController();
            var environment = this.ProtocolProvider.MeasurementProtocol.MeasurementTarget.EnvironmentSetting;
            var temperature = environment.TemperatureControlParameter;
            if (temperature.DoControl)
            {
                controller.SetTemperature((float)temperature.TargetValue);
            }
            this.ActionListMaker.MakeActionListTemperature(temperature.DoControl).Exec();

            var co2 = environment.Co2ControlParameter;
            if (co2 != null && co2.DoCo2Control)
            {
                var concentration = controller.GetControlConcentration_pct((int)co2.GasflowValue, (double)co2.TargetCO2Value);
                this.ActionListMaker.MakeSetCO2Gasflow((int)co2.GasflowValue, (float)concentration).Exec();
            }
        }

        /// <summary>The attachment type whose table the environment controller holds.</summary>
        private int environmentControllerAttachmentType;

        /// <summary>
        /// The controller of the attachment on the stage (the protocol's attachment type until one
        /// is chosen); another attachment takes its own table.
        /// </summary>
        private IEnvironmentController GetEnvironmentController()
        {
            var info = this.ProtocolProvider.Imaging.EnvironmentProtocol.EnvironmentControlInfo;
            var attachment = this.MeasurementContextViewModel.AttachmentProvider.Attachment;
            var attachmentType = attachment != null ? (int)attachment.AttachmentType : info.AttachmentType;
            if (this.EnvironmentController != null && this.environmentControllerAttachmentType == attachmentType)
            {
                return this.EnvironmentController;
            }
            var result = EnvironmentControllerProvidor.Instace.GetController(new EnvironmentControllerGetterArgments
            {
                CoverType = info.CoverType,
                AttachmentType = attachmentType,
                EnvironmentControlTableType = info.EnvironmentControlTableType,
            });
            if (result.HasError || result.HasWarning)
            {
                Provider.Current.WriteLog(new OperationLog { Information = result.Message });
            }
            var controller = result.Controller;
            controller.TemperatureControllerDevice = this.DeviceManager.DeviceTemperatureControl2;
            controller.UtilityDevice = this.DeviceManager.DeviceUtility;
            if (this.ExtendedDeviceManager != null)
            {
                controller.TemperatureControlHeater = this.ExtendedDeviceManager.DeviceTemperatureControlHeater;
                controller.TemperatureControlBoard = this.ExtendedDeviceManager.DeviceTemperatureControlBoard;
                controller.TemperatureContorolSensor = this.ExtendedDeviceManager.DeviceTemperatureContorolSensor;
            }
            this.environmentControllerAttachmentType = attachmentType;
            return this.EnvironmentController = controller;
        }

        /// <summary>The sample containers of the system and the user, for the choice on the stage.</summary>
        public IEnumerable<SampleContainer> SampleContainers
        {
            get
            {
                var containers = this.AppModel.EquipmentProvider.ContainersInformation;
                return containers.WellPlates.Cast<SampleContainer>().Concat(containers.Dishes).Concat(containers.Dish60mms)
                    .Concat(containers.PreparedSlides).Concat(containers.CoverGlassChambers);
            }
        }

        private List<Well> wells = new List<Well>();

        /// <summary>
        /// The wells of the container on the stage, made for the attachment and the machine type when
        /// either is chosen; the user enables those to measure.
        /// </summary>
        public List<Well> Wells
        {
            get { return this.wells; }
            private set { this.wells = value; this.RaisePropertyChanged(nameof(Wells)); }
        }

        /// <summary>
        /// The well that Snap and Live take: the protocol's current well (the list's deselection,
        /// when its wells are made again, keeps it).
        /// </summary>
        public Well CurrentWell
        {
            get { return this.ProtocolProvider?.Imaging.Protocol.CurrentWell; }
            set
            {
                if (value != null)
                {
                    this.ProtocolProvider.Imaging.Protocol.CurrentWell = value;
                }
                this.RaisePropertyChanged(nameof(CurrentWell));
            }
        }

        /// <summary>
        /// Makes the protocol's wells for the chosen container on the chosen attachment and its
        /// adapter, none enabled; until both are chosen there are none. The wells share the
        /// protocol's same-setting well, which takes the protocol's area for no area chosen (its one
        /// field, at the well's centre) when it has none.
        /// </summary>
        private void InitializeWells()
        {
            var context = this.MeasurementContextViewModel;
            if (context.SelectedSampleContainer == null || context.AttachmentProvider.Attachment == null)
            {
                this.Wells = new List<Well>();
                return;
            }
            var imaging = this.ProtocolProvider.Imaging;
            imaging.InitializeWells(context.SelectedSampleContainer, context.AttachmentProvider, this.AppModel.EquipmentProvider.MachineType);
            var sameSetting = imaging.Protocol.Wells.SameSetting;
            if (sameSetting.Areas.Count == 0)
            {
                sameSetting.Areas.Add((Area)imaging.Protocol.OneArea.Clone());
            }
            this.Wells = imaging.Protocol.Wells.ToList();
            this.RaisePropertyChanged(nameof(CurrentWell));
        }

        /// <summary>The holder on the stage, with the adapter chosen; the attachment provider tells the context, which tells the protocol.</summary>
        public Attachment SelectedAttachment
        {
            get { return this.MeasurementContextViewModel?.AttachmentProvider.Attachment; }
            set { this.MeasurementContextViewModel.AttachmentProvider.SetAttachment(value, this.SelectedAdditionalAttachment); }
        }

        /// <summary>The adapters for dishes, slides and chambers on the holder, after none (a plate).</summary>
        public IEnumerable<AdditionalAttachment> AdditionalAttachments
        {
            get { return new AdditionalAttachment[] { null }.Concat(this.AppModel.EquipmentProvider.AttachmentsInformation.AdditionalAttachmentList); }
        }

        /// <summary>The adapter on the holder (none for a plate), attached with the holder.</summary>
        public AdditionalAttachment SelectedAdditionalAttachment
        {
            get { return this.MeasurementContextViewModel?.AttachmentProvider.AdditionalAttachment; }
            set { this.MeasurementContextViewModel.AttachmentProvider.SetAttachment(this.SelectedAttachment, value); }
        }

        /// <summary>
        /// The Z limits of the measurement for the lens on the revolver, the attachment and the sample
        /// container, within the Z motor's top limit for them.
        /// </summary>
        private void InitializeZLimits(Model.ViewModels.MeasurementContextViewModel context)
        {
            Func<LensMovingRangeCalculator> calculator = () => new LensMovingRangeCalculator
            {
                ZMotorTopLimitOnAF = this.AppModel.EquipmentProvider.GetZMotorTopLimitOnAF(context.AttachmentProvider, context.SelectedSampleContainer),
            };
            Func<ObjectiveLens> lens = () => this.DeviceManager.MSRevolverModel.CurrentObjectiveLens;
            Position range, minimumOffset;
            context.GetZ0PosMOrg = () => calculator().GetBottomMOrg(lens(), context.AttachmentProvider, context.SelectedSampleContainer);
            context.GetAfSerchTopLimitMOrg = () => calculator().GetAFTopLimMOrg(lens(), context.AttachmentProvider, context.SelectedSampleContainer, out range, out minimumOffset);
            context.GetLensTopLimitMOrg = () => calculator().GetTopMOrg(lens(), context.AttachmentProvider, context.SelectedSampleContainer, out range, null);
        }
    }
}
