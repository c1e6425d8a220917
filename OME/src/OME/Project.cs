namespace OME {
    using System.Xml.Serialization;
    using System.ComponentModel;
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class Project : System.ComponentModel.INotifyPropertyChanged {
    
    private string descriptionField;
    
    private ExperimenterRef experimenterRefField;
    
    private ExperimenterGroupRef experimenterGroupRefField;
    
    private DatasetRef[] datasetRefField;
    
    private AnnotationRef[] annotationRefField;
    
    private string nameField;
    
    private string idField;
    
    /// <remarks/>
    public string Description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
            RaisePropertyChanged("Description");
        }
    }
    
    /// <remarks/>
    public ExperimenterRef ExperimenterRef {
        get {
            return this.experimenterRefField;
        }
        set {
            this.experimenterRefField = value;
            RaisePropertyChanged("ExperimenterRef");
        }
    }
    
    /// <remarks/>
    public ExperimenterGroupRef ExperimenterGroupRef {
        get {
            return this.experimenterGroupRefField;
        }
        set {
            this.experimenterGroupRefField = value;
            RaisePropertyChanged("ExperimenterGroupRef");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("DatasetRef")]
    public DatasetRef[] DatasetRef {
        get {
            return this.datasetRefField;
        }
        set {
            this.datasetRefField = value;
            RaisePropertyChanged("DatasetRef");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("AnnotationRef", Namespace="http://www.openmicroscopy.org/Schemas/SA/2013-06")]
    public AnnotationRef[] AnnotationRef {
        get {
            return this.annotationRefField;
        }
        set {
            this.annotationRefField = value;
            RaisePropertyChanged("AnnotationRef");
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
            RaisePropertyChanged("Name");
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
public class DatasetRef : Reference {
    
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class ChannelRef : Reference {
    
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
public class ProjectRef : Reference {
    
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
