namespace OME {
    using System.Xml.Serialization;

    // OME 2013-06 elements that the instrument model (OMEHelper, OMEMeasurementResultMaker)
    // builds: Image, Instrument and its parts, Plate/Well/WellSample, Screen,
    // Experiment, Experimenter and the XML annotations. Only the members the callers use, in the
    // schema's element and attribute names.

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Image {

        /// <summary>
        /// The date is written only when AcquisitionDateSpecified is true. A default DateTime left
        /// with the flag unset never appears.
        /// </summary>
        public System.DateTime AcquisitionDate { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcquisitionDateSpecified { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The serializer writes child elements in declaration order, and the schema sequence
        /// expects this order. Moving these properties breaks validation.
        /// </summary>
        public ObjectiveSettings ObjectiveSettings { get; set; }

        public StageLabel StageLabel { get; set; }

        public Pixels Pixels { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class ImageRef : Reference {

        /// <summary>
        /// The ID must equal the ID of an Image in the same document.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class ObjectiveSettings : Settings {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        /// <summary>
        /// The enum is written only when MediumSpecified is true. RefractiveIndex uses its own flag
        /// in the same way.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ObjectiveSettingsMedium Medium { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MediumSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float RefractiveIndex { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefractiveIndexSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Instrument {

        public Microscope Microscope { get; set; }

        /// <summary>
        /// Each array is written as repeated elements directly under Instrument, with no wrapper. A
        /// null or empty array writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("LightSource")]
        public LightSource[] LightSource { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Detector")]
        public Detector[] Detector { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Objective")]
        public Objective[] Objective { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("FilterSet")]
        public FilterSet[] FilterSet { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Filter")]
        public Filter[] Filter { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Dichroic")]
        public Dichroic[] Dichroic { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class Microscope : ManufacturerSpec {

        /// <summary>
        /// The Type enum is written only when TypeSpecified is set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MicroscopeType Type { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class Detector : ManufacturerSpec {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DetectorType Type { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }

        /// <summary>
        /// Zoom is omitted unless ZoomSpecified is true, so a Detector with no zoom leaves the
        /// attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Zoom { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZoomSpecified { get; set; }
    }

    /// <summary>
    /// A light source of the instrument; Item holds its kind (Laser or LightEmittingDiode).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class LightSource : ManufacturerSpec {

        /// <summary>
        /// The runtime type picks the element name, Laser or LightEmittingDiode. Any other object
        /// makes serialization throw.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Laser", typeof(Laser))]
        [System.Xml.Serialization.XmlElementAttribute("LightEmittingDiode", typeof(LightEmittingDiode))]
        public object Item { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class Laser {

        /// <summary>
        /// Type and Wavelength each need their Specified flag set to appear.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LaserType Type { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Wavelength { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WavelengthSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public partial class LightEmittingDiode {
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06", IsNullable=false)]
    public partial class Plate {

        public string Description { get; set; }

        /// <summary>
        /// Wells and acquisitions repeat directly under Plate, with no wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Well")]
        public Well[] Well { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("PlateAcquisition")]
        public PlateAcquisition[] PlateAcquisition { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// Rows, Columns and the well origin are each written only when their Specified flag is
        /// true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Rows { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RowsSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Columns { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnsSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float WellOriginX { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WellOriginXSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float WellOriginY { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WellOriginYSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public partial class Well {

        [System.Xml.Serialization.XmlElementAttribute("WellSample")]
        public WellSample[] WellSample { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        /// <summary>
        /// Column and Row have no Specified flag, so they are always written and default to 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Column { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Row { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public partial class WellSample {

        /// <summary>
        /// ImageRef sits in the OME namespace even though WellSample is in SPW. Dropping this
        /// Namespace changes the element name, and readers no longer find the reference.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
        public ImageRef ImageRef { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PositionX { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionXSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float PositionY { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionYSpecified { get; set; }

        /// <summary>
        /// Index is always written and defaults to 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Index { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public partial class WellSampleRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public partial class PlateAcquisition {

        public string Description { get; set; }

        /// <summary>
        /// Each entry should name the ID of a WellSample in this plate.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WellSampleRef")]
        public WellSampleRef[] WellSampleRef { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// StartTime and EndTime are each omitted unless their Specified flag is set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime StartTime { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartTimeSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime EndTime { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndTimeSpecified { get; set; }

        /// <summary>
        /// MaximumFieldCount is written only when MaximumFieldCountSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int MaximumFieldCount { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumFieldCountSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06", IsNullable=false)]
    public partial class Screen {

        /// <summary>
        /// The element is named PlateRef, although the class is ScreenPlateRef.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PlateRef")]
        public ScreenPlateRef[] PlateRef { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public partial class ScreenPlateRef : Reference {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Experiment {

        public string Description { get; set; }

        public ExperimenterRef ExperimenterRef { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class Experimenter {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        /// <summary>
        /// Experiments point at this element through the ID of their ExperimenterRef.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UserName { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06", IsNullable=false)]
    public partial class StructuredAnnotations {

        /// <summary>
        /// Only XMLAnnotation entries are accepted. Any other type in Items makes serialization
        /// throw.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("XMLAnnotation", typeof(XMLAnnotation))]
        public object[] Items { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
    public partial class XMLAnnotation {

        public string Description { get; set; }

        public XMLAnnotationValue Value { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        /// <summary>
        /// This is an ordinary attribute whose name happens to be Namespace. It is not the
        /// element's XML namespace.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Namespace { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
    public partial class XMLAnnotationValue {

        /// <summary>
        /// Child elements of any name are kept as XmlElement nodes and written back unchanged. A
        /// null array leaves Value empty.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }
}
