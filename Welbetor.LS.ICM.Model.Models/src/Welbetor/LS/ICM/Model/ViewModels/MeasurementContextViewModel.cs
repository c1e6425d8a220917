using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.ViewModels
{
    /// <summary>
    /// Wraps the MeasurementContext of the running measurement for binding, together with the
    /// equipment and recording statuses and the current foot print cursor.
    /// </summary>
    public class MeasurementContextViewModel : ViewModelBase
    {
        private MeasurementContext source;

        private StatusManager<EEcquipmentStatus> ecquipmentStatus = new StatusManager<EEcquipmentStatus>();
        private StatusManager<ERecordingMode> recordingMode = new StatusManager<ERecordingMode>();
        private StatusManager<EMeasurementStatus> measurementStatus = new StatusManager<EMeasurementStatus>();
        private StatusManager<WILCondition> waterImmersionLensStatus = new StatusManager<WILCondition>();
        private StatusManager<SystemState> equipmentSystemState = new StatusManager<SystemState>();
        private StatusManager<EProtocolStatus> protocolStatus = new StatusManager<EProtocolStatus>();
        private StatusManager<EHandlingProtocolStatus> handlingProtocolStatus = new StatusManager<EHandlingProtocolStatus>();
        private EquipmentStatusMonitor equipmentStatusMonitor = new EquipmentStatusMonitor();
        private EquipmentStatusMonitor handlingEquipmentStatusMonitor = new EquipmentStatusMonitor();
        private AFPeaks afErrorPeaks;
        private AFPeaks afContinuousPeaks;
        private FootPrintCursor footPrintCursor = new FootPrintCursor();
        private MeasurementPrevirewData measurementPrevirewData;

        public event EventHandler AttachmentAttached = delegate { };
        public event EventHandler AdditionalAttachmentAttached = delegate { };
        public event EventHandler CollectionAttachmentAttached = delegate { };
        public event EventHandler CollectionSampleContainerSelected = delegate { };
        public event Action<MeasurementContextViewModel, SampleContainer> SampleContainerSelected = delegate { };
        /// <summary>The incubator door (the SS2000 cover door CoverDoorCh.Incubator) moved: old and new position.</summary>
        public event Action<Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.CoverDoorPosition, Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.CoverDoorPosition> IncubatorDoorPositionChanged = delegate { };

        public MeasurementContextViewModel(MeasurementContext source)
        {
            this.source = source;
            // The holder and its adapter are attached together (AttachmentProvider.SetAttachment).
            source.LoadedAttachment.AttachedAttachmentAndAddtionalAttachment += () => { AttachmentAttached(this, EventArgs.Empty); AdditionalAttachmentAttached(this, EventArgs.Empty); };
            source.LoadedCollectionAttachment.SelectedAttachmentChanged += (sender, e) => CollectionAttachmentAttached(this, EventArgs.Empty);
        }

        public MeasurementContext Source
        {
            get { return source; }
        }

        public StatusManager<EEcquipmentStatus> EcquipmentStatus
        {
            get { return ecquipmentStatus; }
        }

        public StatusManager<ERecordingMode> RecordingMode
        {
            get { return recordingMode; }
        }

        public StatusManager<EMeasurementStatus> MeasurementStatus
        {
            get { return measurementStatus; }
        }

        public bool IsMaintenanceMode { get; set; }

        /// <summary>The preview spans every well (map preview) rather than one area.</summary>
        public bool IsMultiWellMapMode { get; set; }

        /// <summary>When set, the action lists are built without field and area autofocus.</summary>
        public bool SkipsAutoFocus { get; set; }

        /// <summary>The objective lens changed since the last autofocus (its parameters are invalid); cleared after an autofocus.</summary>
        public bool HasAFObjectiveLensChanged { get; set; }

        /// <summary>The sample container's condition changed since the last autofocus; cleared after an autofocus.</summary>
        public bool HasAFSampleContainerConditionChanged { get; set; }

        /// <summary>The settings of the running program (AppModel's).</summary>
        public SettingProvider SettingProvider
        {
            get { return AppModel.CurrentInstance?.SettingProvider; }
        }

        public FootPrintCursor FootPrintCursor
        {
            get { return footPrintCursor; }
        }

        /// <summary>
        /// Preview state of the run: the live images ImageDeliverer hands on and the preview areas.
        /// Made on first use (it holds WPF image types).
        /// </summary>
        public MeasurementPrevirewData MeasurementPrevirewData
        {
            get { return measurementPrevirewData ?? (measurementPrevirewData = new MeasurementPrevirewData()); }
        }

        public AttachmentProvider AttachmentProvider
        {
            get { return source.LoadedAttachment; }
        }

        public CollectionAttachmentProvider CollectionAttachmentProvider
        {
            get { return source.LoadedCollectionAttachment; }
        }

        /// <summary>The sample container on the stage; a new one invalidates the autofocus parameters.</summary>
        public SampleContainer SelectedSampleContainer
        {
            get { return source.SelectedSampleContainer; }
            set
            {
                source.SelectedSampleContainer = value;
                HasAFSampleContainerConditionChanged = true;
                SampleContainerSelected(this, value);
                RaisePropertyChanged(nameof(SelectedSampleContainer));
            }
        }

        public HandlingSampleContainer SelectedCollectionSampleContainer
        {
            get { return source.SelectedCollectionSampleContainer; }
            set
            {
                source.SelectedCollectionSampleContainer = value;
                CollectionSampleContainerSelected(this, EventArgs.Empty);
                RaisePropertyChanged(nameof(SelectedCollectionSampleContainer));
            }
        }

        private Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.CoverDoorPosition incubatorDoorPosition;

        /// <summary>Position of the incubator door (SS2000) as last read from the device.</summary>
        public Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.CoverDoorPosition IncubatorDoorPosition
        {
            get { return incubatorDoorPosition; }
            set
            {
                var old = incubatorDoorPosition;
                incubatorDoorPosition = value;
                if (old != value)
                {
                    IncubatorDoorPositionChanged(old, value);
                }
            }
        }

        public EGasketType CoverGlassChamberGasketType { get; set; }

        public string FirmwareVersion
        {
            get { return source.FirmwareVersion; }
        }

        public string ProductID
        {
            get { return source.ProductID; }
        }

        public string SerialNumber
        {
            get { return source.SerialNumber; }
        }

        public StatusManager<SystemState> EquipmentSystemState
        {
            get { return equipmentSystemState; }
        }

        public StatusManager<EProtocolStatus> ProtocolStatus
        {
            get { return protocolStatus; }
        }

        public StatusManager<EHandlingProtocolStatus> HandlingProtocolStatus
        {
            get { return handlingProtocolStatus; }
        }

        /// <summary>Option units of the instrument that the equipment status shows.</summary>
        public EquipmentStatusMonitor EquipmentStatusMonitor
        {
            get { return equipmentStatusMonitor; }
        }

        /// <summary>Option units of the handling unit (SS2000) that its status shows.</summary>
        public EquipmentStatusMonitor HandlingEquipmentStatusMonitor
        {
            get { return handlingEquipmentStatusMonitor; }
        }

        /// <summary>Lens top limit of the measurement (the MeasurementContext's).</summary>
        public Func<Position> GetLensTopLimitMOrg
        {
            get { return source.GetLensTopLimitMOrg; }
            set { source.GetLensTopLimitMOrg = value; }
        }

        /// <summary>Autofocus search top limit of the measurement (the MeasurementContext's).</summary>
        public Func<Position> GetAfSerchTopLimitMOrg
        {
            get { return source.GetAfSerchTopLimitMOrg; }
            set { source.GetAfSerchTopLimitMOrg = value; }
        }

        /// <summary>Sample stage origin of the measurement (the MeasurementContext's).</summary>
        public Func<Position> GetZ0PosMOrg
        {
            get { return source.GetZ0PosMOrg; }
            set { source.GetZ0PosMOrg = value; }
        }

        public StatusManager<WILCondition> WaterImmersionLensStatus
        {
            get { return waterImmersionLensStatus; }
        }

        /// <summary>
        /// When the water-immersion lens was last filled; DateTime.MaxValue while it is not filled.
        /// </summary>
        public DateTime WaterLensFillTime { get; set; } = DateTime.MaxValue;

        /// <summary>Peaks of the last autofocus that failed, for the autofocus view.</summary>
        public AFPeaks AFErrorPeaks
        {
            get { return afErrorPeaks; }
            private set { Set(ref afErrorPeaks, value); }
        }

        /// <summary>Peaks of the latest autofocus of a continuous autofocus, for the autofocus view.</summary>
        public AFPeaks AFContinuousPeaks
        {
            get { return afContinuousPeaks; }
            private set { Set(ref afContinuousPeaks, value); }
        }

        /// <summary>Focus curve points of the last soft focus, for the soft focus view.</summary>
        public List<Point> SFPoints { get; private set; }

        /// <summary>Points of the last soft focus that the curve fit left out.</summary>
        public List<Point> SFCutOffPoints { get; private set; }

        /// <summary>Centre (focus position) the last soft focus found.</summary>
        public double SFCenter { get; private set; }

        /// <summary>Coefficients of the curve fit of the last soft focus (null for the simple fit).</summary>
        public double[] SFMatrix { get; private set; }

        /// <summary>Debug text of the fit's linear solve (null for the simple fit).</summary>
        public string SFDebugText { get; private set; }

        public void AFErrorDetect(AFPeaks peaks)
        {
            AFErrorPeaks = peaks;
        }

        public void AFContinuouslyDetect(AFPeaks peaks)
        {
            AFContinuousPeaks = peaks;
        }

        /// <summary>
        /// Takes the result of a soft focus; the view is told through one SFPoints change after
        /// all values are set.
        /// </summary>
        public void GetSFData(List<Point> points, List<Point> cutOffPoints, double center, double[] matrix, string debugText)
        {
            SFCutOffPoints = cutOffPoints;
            SFCenter = center;
            SFMatrix = matrix;
            SFDebugText = debugText;
            SFPoints = points;
            RaisePropertyChanged(nameof(SFPoints));
        }
    }

    /// <summary>
    /// Which option units an equipment status shows (set by the loader from the equipment).
    /// </summary>
    public class EquipmentStatusMonitor : ViewModelBase
    {
        public bool IsTemperatureControlUnitMounted { get; set; }

        public bool IsHumidityControlUnitMounted { get; set; }

        public bool IsCo2ControlUnitMounted { get; set; }

        public bool IsEditableCO2Concentration { get; set; }

        public bool UseDummySerialDevice { get; set; }
    }
}
