namespace OME {
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Xml;
    using System;
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class Objective : ManufacturerSpec {
    
    private string idField;
    
    private ObjectiveCorrection correctionField;
    
    private bool correctionFieldSpecified;
    
    private ObjectiveImmersion immersionField;
    
    private bool immersionFieldSpecified;
    
    private float lensNAField;
    
    private bool lensNAFieldSpecified;
    
    private float nominalMagnificationField;
    
    private bool nominalMagnificationFieldSpecified;
    
    private float calibratedMagnificationField;
    
    private bool calibratedMagnificationFieldSpecified;
    
    private float workingDistanceField;
    
    private bool workingDistanceFieldSpecified;
    
    private bool irisField;
    
    private bool irisFieldSpecified;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
            RaisePropertyChanged("ID");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ObjectiveCorrection Correction {
        get {
            return this.correctionField;
        }
        set {
            this.correctionField = value;
            RaisePropertyChanged("Correction");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CorrectionSpecified {
        get {
            return this.correctionFieldSpecified;
        }
        set {
            this.correctionFieldSpecified = value;
            RaisePropertyChanged("CorrectionSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ObjectiveImmersion Immersion {
        get {
            return this.immersionField;
        }
        set {
            this.immersionField = value;
            RaisePropertyChanged("Immersion");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ImmersionSpecified {
        get {
            return this.immersionFieldSpecified;
        }
        set {
            this.immersionFieldSpecified = value;
            RaisePropertyChanged("ImmersionSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float LensNA {
        get {
            return this.lensNAField;
        }
        set {
            this.lensNAField = value;
            RaisePropertyChanged("LensNA");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool LensNASpecified {
        get {
            return this.lensNAFieldSpecified;
        }
        set {
            this.lensNAFieldSpecified = value;
            RaisePropertyChanged("LensNASpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float NominalMagnification {
        get {
            return this.nominalMagnificationField;
        }
        set {
            this.nominalMagnificationField = value;
            RaisePropertyChanged("NominalMagnification");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool NominalMagnificationSpecified {
        get {
            return this.nominalMagnificationFieldSpecified;
        }
        set {
            this.nominalMagnificationFieldSpecified = value;
            RaisePropertyChanged("NominalMagnificationSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float CalibratedMagnification {
        get {
            return this.calibratedMagnificationField;
        }
        set {
            this.calibratedMagnificationField = value;
            RaisePropertyChanged("CalibratedMagnification");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CalibratedMagnificationSpecified {
        get {
            return this.calibratedMagnificationFieldSpecified;
        }
        set {
            this.calibratedMagnificationFieldSpecified = value;
            RaisePropertyChanged("CalibratedMagnificationSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float WorkingDistance {
        get {
            return this.workingDistanceField;
        }
        set {
            this.workingDistanceField = value;
            RaisePropertyChanged("WorkingDistance");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool WorkingDistanceSpecified {
        get {
            return this.workingDistanceFieldSpecified;
        }
        set {
            this.workingDistanceFieldSpecified = value;
            RaisePropertyChanged("WorkingDistanceSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool Iris {
        get {
            return this.irisField;
        }
        set {
            this.irisField = value;
            RaisePropertyChanged("Iris");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool IrisSpecified {
        get {
            return this.irisFieldSpecified;
        }
        set {
            this.irisFieldSpecified = value;
            RaisePropertyChanged("IrisSpecified");
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class FilterSet : ManufacturerSpec {
    
    private FilterRef[] excitationFilterRefField;
    
    private DichroicRef dichroicRefField;
    
    private FilterRef[] emissionFilterRefField;
    
    private string idField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ExcitationFilterRef")]
    public FilterRef[] ExcitationFilterRef {
        get {
            return this.excitationFilterRefField;
        }
        set {
            this.excitationFilterRefField = value;
            RaisePropertyChanged("ExcitationFilterRef");
        }
    }
    
    /// <remarks/>
    public DichroicRef DichroicRef {
        get {
            return this.dichroicRefField;
        }
        set {
            this.dichroicRefField = value;
            RaisePropertyChanged("DichroicRef");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("EmissionFilterRef")]
    public FilterRef[] EmissionFilterRef {
        get {
            return this.emissionFilterRefField;
        }
        set {
            this.emissionFilterRefField = value;
            RaisePropertyChanged("EmissionFilterRef");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
            RaisePropertyChanged("ID");
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class Filter : ManufacturerSpec {
    
    private TransmittanceRange transmittanceRangeField;
    
    private FilterType typeField;
    
    private bool typeFieldSpecified;
    
    private string filterWheelField;
    
    private string idField;
    
    /// <remarks/>
    public TransmittanceRange TransmittanceRange {
        get {
            return this.transmittanceRangeField;
        }
        set {
            this.transmittanceRangeField = value;
            RaisePropertyChanged("TransmittanceRange");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public FilterType Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
            RaisePropertyChanged("Type");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TypeSpecified {
        get {
            return this.typeFieldSpecified;
        }
        set {
            this.typeFieldSpecified = value;
            RaisePropertyChanged("TypeSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FilterWheel {
        get {
            return this.filterWheelField;
        }
        set {
            this.filterWheelField = value;
            RaisePropertyChanged("FilterWheel");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
            RaisePropertyChanged("ID");
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class TransmittanceRange : System.ComponentModel.INotifyPropertyChanged {
    
    private int cutInField;
    
    private bool cutInFieldSpecified;
    
    private int cutOutField;
    
    private bool cutOutFieldSpecified;
    
    private int cutInToleranceField;
    
    private bool cutInToleranceFieldSpecified;
    
    private int cutOutToleranceField;
    
    private bool cutOutToleranceFieldSpecified;
    
    private float transmittanceField;
    
    private bool transmittanceFieldSpecified;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int CutIn {
        get {
            return this.cutInField;
        }
        set {
            this.cutInField = value;
            RaisePropertyChanged("CutIn");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CutInSpecified {
        get {
            return this.cutInFieldSpecified;
        }
        set {
            this.cutInFieldSpecified = value;
            RaisePropertyChanged("CutInSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int CutOut {
        get {
            return this.cutOutField;
        }
        set {
            this.cutOutField = value;
            RaisePropertyChanged("CutOut");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CutOutSpecified {
        get {
            return this.cutOutFieldSpecified;
        }
        set {
            this.cutOutFieldSpecified = value;
            RaisePropertyChanged("CutOutSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int CutInTolerance {
        get {
            return this.cutInToleranceField;
        }
        set {
            this.cutInToleranceField = value;
            RaisePropertyChanged("CutInTolerance");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CutInToleranceSpecified {
        get {
            return this.cutInToleranceFieldSpecified;
        }
        set {
            this.cutInToleranceFieldSpecified = value;
            RaisePropertyChanged("CutInToleranceSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int CutOutTolerance {
        get {
            return this.cutOutToleranceField;
        }
        set {
            this.cutOutToleranceField = value;
            RaisePropertyChanged("CutOutTolerance");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CutOutToleranceSpecified {
        get {
            return this.cutOutToleranceFieldSpecified;
        }
        set {
            this.cutOutToleranceFieldSpecified = value;
            RaisePropertyChanged("CutOutToleranceSpecified");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Transmittance {
        get {
            return this.transmittanceField;
        }
        set {
            this.transmittanceField = value;
            RaisePropertyChanged("Transmittance");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TransmittanceSpecified {
        get {
            return this.transmittanceFieldSpecified;
        }
        set {
            this.transmittanceFieldSpecified = value;
            RaisePropertyChanged("TransmittanceSpecified");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName) {
        var propertyChanged = PropertyChanged;
        if (propertyChanged != null) {
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class Dichroic : ManufacturerSpec {
    
    private string idField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
            RaisePropertyChanged("ID");
        }
    }
}
}
