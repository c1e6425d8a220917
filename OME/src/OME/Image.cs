namespace OME {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Pixels : object, System.ComponentModel.INotifyPropertyChanged {
        
        private Channel[] channelField;
        
        private object[] itemsField;
        
        private Plane[] planeField;
        
        private AnnotationRef[] annotationRefField;
        
        private string idField;
        
        private PixelsDimensionOrder dimensionOrderField;
        
        private PixelType typeField;
        
        private int significantBitsField;
        
        private bool significantBitsFieldSpecified;
        
        private bool interleavedField;
        
        private bool interleavedFieldSpecified;
        
        private bool bigEndianField;
        
        private bool bigEndianFieldSpecified;
        
        private int sizeXField;
        
        private int sizeYField;
        
        private int sizeZField;
        
        private int sizeCField;
        
        private int sizeTField;
        
        private float physicalSizeXField;
        
        private bool physicalSizeXFieldSpecified;
        
        private float physicalSizeYField;
        
        private bool physicalSizeYFieldSpecified;
        
        private float physicalSizeZField;
        
        private bool physicalSizeZFieldSpecified;
        
        private float timeIncrementField;
        
        private bool timeIncrementFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("Channel")]
        public Channel[] Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
                this.RaisePropertyChanged("Channel");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BinData", typeof(BinData), Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
        [System.Xml.Serialization.XmlElementAttribute("MetadataOnly", typeof(object))]
        [System.Xml.Serialization.XmlElementAttribute("TiffData", typeof(TiffData))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
                this.RaisePropertyChanged("Items");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Plane")]
        public Plane[] Plane {
            get {
                return this.planeField;
            }
            set {
                this.planeField = value;
                this.RaisePropertyChanged("Plane");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AnnotationRef", Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
        public AnnotationRef[] AnnotationRef {
            get {
                return this.annotationRefField;
            }
            set {
                this.annotationRefField = value;
                this.RaisePropertyChanged("AnnotationRef");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PixelsDimensionOrder DimensionOrder {
            get {
                return this.dimensionOrderField;
            }
            set {
                this.dimensionOrderField = value;
                this.RaisePropertyChanged("DimensionOrder");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PixelType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SignificantBits {
            get {
                return this.significantBitsField;
            }
            set {
                this.significantBitsField = value;
                this.RaisePropertyChanged("SignificantBits");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignificantBitsSpecified {
            get {
                return this.significantBitsFieldSpecified;
            }
            set {
                this.significantBitsFieldSpecified = value;
                this.RaisePropertyChanged("SignificantBitsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Interleaved {
            get {
                return this.interleavedField;
            }
            set {
                this.interleavedField = value;
                this.RaisePropertyChanged("Interleaved");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterleavedSpecified {
            get {
                return this.interleavedFieldSpecified;
            }
            set {
                this.interleavedFieldSpecified = value;
                this.RaisePropertyChanged("InterleavedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BigEndian {
            get {
                return this.bigEndianField;
            }
            set {
                this.bigEndianField = value;
                this.RaisePropertyChanged("BigEndian");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BigEndianSpecified {
            get {
                return this.bigEndianFieldSpecified;
            }
            set {
                this.bigEndianFieldSpecified = value;
                this.RaisePropertyChanged("BigEndianSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SizeX {
            get {
                return this.sizeXField;
            }
            set {
                this.sizeXField = value;
                this.RaisePropertyChanged("SizeX");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SizeY {
            get {
                return this.sizeYField;
            }
            set {
                this.sizeYField = value;
                this.RaisePropertyChanged("SizeY");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SizeZ {
            get {
                return this.sizeZField;
            }
            set {
                this.sizeZField = value;
                this.RaisePropertyChanged("SizeZ");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SizeC {
            get {
                return this.sizeCField;
            }
            set {
                this.sizeCField = value;
                this.RaisePropertyChanged("SizeC");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SizeT {
            get {
                return this.sizeTField;
            }
            set {
                this.sizeTField = value;
                this.RaisePropertyChanged("SizeT");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PhysicalSizeX {
            get {
                return this.physicalSizeXField;
            }
            set {
                this.physicalSizeXField = value;
                this.RaisePropertyChanged("PhysicalSizeX");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhysicalSizeXSpecified {
            get {
                return this.physicalSizeXFieldSpecified;
            }
            set {
                this.physicalSizeXFieldSpecified = value;
                this.RaisePropertyChanged("PhysicalSizeXSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PhysicalSizeY {
            get {
                return this.physicalSizeYField;
            }
            set {
                this.physicalSizeYField = value;
                this.RaisePropertyChanged("PhysicalSizeY");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhysicalSizeYSpecified {
            get {
                return this.physicalSizeYFieldSpecified;
            }
            set {
                this.physicalSizeYFieldSpecified = value;
                this.RaisePropertyChanged("PhysicalSizeYSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PhysicalSizeZ {
            get {
                return this.physicalSizeZField;
            }
            set {
                this.physicalSizeZField = value;
                this.RaisePropertyChanged("PhysicalSizeZ");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhysicalSizeZSpecified {
            get {
                return this.physicalSizeZFieldSpecified;
            }
            set {
                this.physicalSizeZFieldSpecified = value;
                this.RaisePropertyChanged("PhysicalSizeZSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float TimeIncrement {
            get {
                return this.timeIncrementField;
            }
            set {
                this.timeIncrementField = value;
                this.RaisePropertyChanged("TimeIncrement");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeIncrementSpecified {
            get {
                return this.timeIncrementFieldSpecified;
            }
            set {
                this.timeIncrementFieldSpecified = value;
                this.RaisePropertyChanged("TimeIncrementSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Channel : object, System.ComponentModel.INotifyPropertyChanged {
        
        private LightSourceSettings lightSourceSettingsField;

        private DetectorSettings detectorSettingsField;

        private FilterSetRef filterSetRefField;

        private AnnotationRef[] annotationRefField;

        private LightPath lightPathField;

        private string idField;

        private string nameField;

        private int samplesPerPixelField;

        private bool samplesPerPixelFieldSpecified;

        private ChannelIlluminationType illuminationTypeField;

        private bool illuminationTypeFieldSpecified;

        private float pinholeSizeField;

        private bool pinholeSizeFieldSpecified;

        private ChannelAcquisitionMode acquisitionModeField;

        private bool acquisitionModeFieldSpecified;

        private ChannelContrastMethod contrastMethodField;

        private bool contrastMethodFieldSpecified;

        private int excitationWavelengthField;

        private bool excitationWavelengthFieldSpecified;

        private int emissionWavelengthField;

        private bool emissionWavelengthFieldSpecified;

        private string fluorField;

        private float nDFilterField;

        private bool nDFilterFieldSpecified;

        private int pockelCellSettingField;

        private bool pockelCellSettingFieldSpecified;

        private int colorField;

        public Channel() {
            this.colorField = -1;
        }

        public LightSourceSettings LightSourceSettings {
            get {
                return this.lightSourceSettingsField;
            }
            set {
                this.lightSourceSettingsField = value;
                this.RaisePropertyChanged("LightSourceSettings");
            }
        }
        
        public DetectorSettings DetectorSettings {
            get {
                return this.detectorSettingsField;
            }
            set {
                this.detectorSettingsField = value;
                this.RaisePropertyChanged("DetectorSettings");
            }
        }
        
        public FilterSetRef FilterSetRef {
            get {
                return this.filterSetRefField;
            }
            set {
                this.filterSetRefField = value;
                this.RaisePropertyChanged("FilterSetRef");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AnnotationRef", Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
        public AnnotationRef[] AnnotationRef {
            get {
                return this.annotationRefField;
            }
            set {
                this.annotationRefField = value;
                this.RaisePropertyChanged("AnnotationRef");
            }
        }
        
        public LightPath LightPath {
            get {
                return this.lightPathField;
            }
            set {
                this.lightPathField = value;
                this.RaisePropertyChanged("LightPath");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SamplesPerPixel {
            get {
                return this.samplesPerPixelField;
            }
            set {
                this.samplesPerPixelField = value;
                this.RaisePropertyChanged("SamplesPerPixel");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SamplesPerPixelSpecified {
            get {
                return this.samplesPerPixelFieldSpecified;
            }
            set {
                this.samplesPerPixelFieldSpecified = value;
                this.RaisePropertyChanged("SamplesPerPixelSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChannelIlluminationType IlluminationType {
            get {
                return this.illuminationTypeField;
            }
            set {
                this.illuminationTypeField = value;
                this.RaisePropertyChanged("IlluminationType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IlluminationTypeSpecified {
            get {
                return this.illuminationTypeFieldSpecified;
            }
            set {
                this.illuminationTypeFieldSpecified = value;
                this.RaisePropertyChanged("IlluminationTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PinholeSize {
            get {
                return this.pinholeSizeField;
            }
            set {
                this.pinholeSizeField = value;
                this.RaisePropertyChanged("PinholeSize");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PinholeSizeSpecified {
            get {
                return this.pinholeSizeFieldSpecified;
            }
            set {
                this.pinholeSizeFieldSpecified = value;
                this.RaisePropertyChanged("PinholeSizeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChannelAcquisitionMode AcquisitionMode {
            get {
                return this.acquisitionModeField;
            }
            set {
                this.acquisitionModeField = value;
                this.RaisePropertyChanged("AcquisitionMode");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcquisitionModeSpecified {
            get {
                return this.acquisitionModeFieldSpecified;
            }
            set {
                this.acquisitionModeFieldSpecified = value;
                this.RaisePropertyChanged("AcquisitionModeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChannelContrastMethod ContrastMethod {
            get {
                return this.contrastMethodField;
            }
            set {
                this.contrastMethodField = value;
                this.RaisePropertyChanged("ContrastMethod");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastMethodSpecified {
            get {
                return this.contrastMethodFieldSpecified;
            }
            set {
                this.contrastMethodFieldSpecified = value;
                this.RaisePropertyChanged("ContrastMethodSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ExcitationWavelength {
            get {
                return this.excitationWavelengthField;
            }
            set {
                this.excitationWavelengthField = value;
                this.RaisePropertyChanged("ExcitationWavelength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcitationWavelengthSpecified {
            get {
                return this.excitationWavelengthFieldSpecified;
            }
            set {
                this.excitationWavelengthFieldSpecified = value;
                this.RaisePropertyChanged("ExcitationWavelengthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int EmissionWavelength {
            get {
                return this.emissionWavelengthField;
            }
            set {
                this.emissionWavelengthField = value;
                this.RaisePropertyChanged("EmissionWavelength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmissionWavelengthSpecified {
            get {
                return this.emissionWavelengthFieldSpecified;
            }
            set {
                this.emissionWavelengthFieldSpecified = value;
                this.RaisePropertyChanged("EmissionWavelengthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Fluor {
            get {
                return this.fluorField;
            }
            set {
                this.fluorField = value;
                this.RaisePropertyChanged("Fluor");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float NDFilter {
            get {
                return this.nDFilterField;
            }
            set {
                this.nDFilterField = value;
                this.RaisePropertyChanged("NDFilter");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NDFilterSpecified {
            get {
                return this.nDFilterFieldSpecified;
            }
            set {
                this.nDFilterFieldSpecified = value;
                this.RaisePropertyChanged("NDFilterSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PockelCellSetting {
            get {
                return this.pockelCellSettingField;
            }
            set {
                this.pockelCellSettingField = value;
                this.RaisePropertyChanged("PockelCellSetting");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PockelCellSettingSpecified {
            get {
                return this.pockelCellSettingFieldSpecified;
            }
            set {
                this.pockelCellSettingFieldSpecified = value;
                this.RaisePropertyChanged("PockelCellSettingSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
                this.RaisePropertyChanged("Color");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class DetectorSettings : Settings {
        
        private string idField;
        
        private float offsetField;
        
        private bool offsetFieldSpecified;
        
        private float gainField;
        
        private bool gainFieldSpecified;
        
        private float voltageField;
        
        private bool voltageFieldSpecified;
        
        private float zoomField;
        
        private bool zoomFieldSpecified;
        
        private float readOutRateField;
        
        private bool readOutRateFieldSpecified;
        
        private DetectorSettingsBinning binningField;
        
        private bool binningFieldSpecified;
        
        private int integrationField;
        
        private bool integrationFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
                this.RaisePropertyChanged("Offset");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OffsetSpecified {
            get {
                return this.offsetFieldSpecified;
            }
            set {
                this.offsetFieldSpecified = value;
                this.RaisePropertyChanged("OffsetSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Gain {
            get {
                return this.gainField;
            }
            set {
                this.gainField = value;
                this.RaisePropertyChanged("Gain");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GainSpecified {
            get {
                return this.gainFieldSpecified;
            }
            set {
                this.gainFieldSpecified = value;
                this.RaisePropertyChanged("GainSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Voltage {
            get {
                return this.voltageField;
            }
            set {
                this.voltageField = value;
                this.RaisePropertyChanged("Voltage");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VoltageSpecified {
            get {
                return this.voltageFieldSpecified;
            }
            set {
                this.voltageFieldSpecified = value;
                this.RaisePropertyChanged("VoltageSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Zoom {
            get {
                return this.zoomField;
            }
            set {
                this.zoomField = value;
                this.RaisePropertyChanged("Zoom");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZoomSpecified {
            get {
                return this.zoomFieldSpecified;
            }
            set {
                this.zoomFieldSpecified = value;
                this.RaisePropertyChanged("ZoomSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ReadOutRate {
            get {
                return this.readOutRateField;
            }
            set {
                this.readOutRateField = value;
                this.RaisePropertyChanged("ReadOutRate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadOutRateSpecified {
            get {
                return this.readOutRateFieldSpecified;
            }
            set {
                this.readOutRateFieldSpecified = value;
                this.RaisePropertyChanged("ReadOutRateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DetectorSettingsBinning Binning {
            get {
                return this.binningField;
            }
            set {
                this.binningField = value;
                this.RaisePropertyChanged("Binning");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BinningSpecified {
            get {
                return this.binningFieldSpecified;
            }
            set {
                this.binningFieldSpecified = value;
                this.RaisePropertyChanged("BinningSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Integration {
            get {
                return this.integrationField;
            }
            set {
                this.integrationField = value;
                this.RaisePropertyChanged("Integration");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IntegrationSpecified {
            get {
                return this.integrationFieldSpecified;
            }
            set {
                this.integrationFieldSpecified = value;
                this.RaisePropertyChanged("IntegrationSpecified");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class FilterSetRef : Reference {
        
        private string idField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class LightPath : object, System.ComponentModel.INotifyPropertyChanged {
        
        private FilterRef[] excitationFilterRefField;
        
        private DichroicRef dichroicRefField;
        
        private FilterRef[] emissionFilterRefField;
        
        [System.Xml.Serialization.XmlElementAttribute("ExcitationFilterRef")]
        public FilterRef[] ExcitationFilterRef {
            get {
                return this.excitationFilterRefField;
            }
            set {
                this.excitationFilterRefField = value;
                this.RaisePropertyChanged("ExcitationFilterRef");
            }
        }
        
        public DichroicRef DichroicRef {
            get {
                return this.dichroicRefField;
            }
            set {
                this.dichroicRefField = value;
                this.RaisePropertyChanged("DichroicRef");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EmissionFilterRef")]
        public FilterRef[] EmissionFilterRef {
            get {
                return this.emissionFilterRefField;
            }
            set {
                this.emissionFilterRefField = value;
                this.RaisePropertyChanged("EmissionFilterRef");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class DichroicRef : Reference {
        
        private string idField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
    }
}
