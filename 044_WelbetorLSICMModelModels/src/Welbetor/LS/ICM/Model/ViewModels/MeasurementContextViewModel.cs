using System;
using GalaSoft.MvvmLight;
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
        private FootPrintCursor footPrintCursor = new FootPrintCursor();
        private MeasurementPrevirewData measurementPrevirewData;

        public event EventHandler AttachmentAttached = delegate { };
        public event EventHandler AdditionalAttachmentAttached = delegate { };
        public event EventHandler CollectionAttachmentAttached = delegate { };
        public event EventHandler CollectionSampleContainerSelected = delegate { };
        public event Action<MeasurementContextViewModel, SampleContainer> SampleContainerSelected = delegate { };

        public MeasurementContextViewModel(MeasurementContext source)
        {
            this.source = source;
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

        public SampleContainer SelectedSampleContainer
        {
            get { return source.SelectedSampleContainer; }
        }

        public HandlingSampleContainer SelectedCollectionSampleContainer
        {
            get { return source.SelectedCollectionSampleContainer; }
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
    }
}
