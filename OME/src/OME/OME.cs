namespace OME {
    using System.Xml.Serialization;
    using System.ComponentModel;

    // The OME 2013-06 root and the base and reference types that the other OME files name but no
    // part holds. Only the members the callers use, in the schema's element and attribute names.

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class OME {

        /// <summary>
        /// Which element name is written depends on each entry's runtime type, and an entry of any
        /// type not listed here makes serialization throw. Plate, Screen and StructuredAnnotations
        /// are qualified with the SPW and SA namespaces, so changing those Namespace values makes
        /// existing files stop reading into these types.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BinaryOnly", typeof(OMEBinaryOnly))]
        [System.Xml.Serialization.XmlElementAttribute("Experiment", typeof(Experiment))]
        [System.Xml.Serialization.XmlElementAttribute("Experimenter", typeof(Experimenter))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(Image))]
        [System.Xml.Serialization.XmlElementAttribute("Instrument", typeof(Instrument))]
        [System.Xml.Serialization.XmlElementAttribute("Plate", typeof(Plate), Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
        [System.Xml.Serialization.XmlElementAttribute("Screen", typeof(Screen), Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
        [System.Xml.Serialization.XmlElementAttribute("StructuredAnnotations", typeof(StructuredAnnotations), Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
        public object[] Items { get; set; }

        /// <summary>
        /// A null string leaves the attribute out of the output.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Creator { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class OMEBinaryOnly {

        /// <summary>
        /// Like the other string attributes here, this is written only when it is not null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MetadataFile { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID { get; set; }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DichroicRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FilterSetRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FilterRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExperimenterRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExperimenterGroupRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DatasetRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChannelRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectRef))]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public abstract partial class Reference : object, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// The base of the reference types. Only members typed as this base need their derived type
        /// listed in the XmlInclude attributes above it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot leave the call with null.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DetectorSettings))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LightSourceSettings))]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public abstract partial class Settings : object, System.ComponentModel.INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Objective))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FilterSet))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Filter))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Dichroic))]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public abstract partial class ManufacturerSpec : object, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// These four strings are shared by every derived part, and a null one is omitted from the
        /// output.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Manufacturer { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Model { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SerialNumber { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LotNumber { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
    public partial class AnnotationRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class ExperimenterRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class ExperimenterGroupRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class FilterRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class LightSourceSettings : Settings {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        /// <summary>
        /// The serializer writes Attenuation only when AttenuationSpecified is true, and sets that
        /// flag to true when it reads the attribute. A value assigned without setting the flag is
        /// silently dropped.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Attenuation { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AttenuationSpecified { get; set; }

        /// <summary>
        /// Wavelength follows the same rule through WavelengthSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Wavelength { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WavelengthSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class Plane {

        /// <summary>
        /// TheZ, TheT and TheC have no Specified partner, so all three are always written. One that
        /// is never assigned is written as 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TheZ { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TheT { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TheC { get; set; }

        /// <summary>
        /// Each position and the exposure time is written only when its Specified flag is set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ExposureTime { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExposureTimeSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PositionX { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionXSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PositionY { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionYSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PositionZ { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionZSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class TiffData {

        /// <summary>
        /// A null UUID leaves the child element out.
        /// </summary>
        public TiffDataUUID UUID { get; set; }

        /// <summary>
        /// IFD and the First indices are always written, and 0 is used when they are unset.
        /// PlaneCount appears only when PlaneCountSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int IFD { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int FirstZ { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int FirstT { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int FirstC { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PlaneCount { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlaneCountSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class TiffDataUUID {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileName { get; set; }

        /// <summary>
        /// The UUID string becomes the element's text content, and FileName becomes an attribute on
        /// that same element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
    public partial class BinData {

        /// <summary>
        /// The initializer makes a new BinData declare none. No Specified flag or default-value
        /// attribute exists, so the attribute is always written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BinDataCompression Compression { get; set; } = BinDataCompression.none;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BigEndian { get; set; }

        /// <summary>
        /// Nothing here derives Length from Value, so callers must set both.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long Length { get; set; }

        /// <summary>
        /// The bytes are written as base64 text, four characters for every three bytes. For
        /// example, 1024 bytes become 1368 characters.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute(DataType="base64Binary")]
        public byte[] Value { get; set; }
    }
}
