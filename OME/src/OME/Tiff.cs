namespace OME {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06", IsNullable=false)]
    public partial class ImagingEnvironment : object, System.ComponentModel.INotifyPropertyChanged {
        
        private float temperatureField;
        
        private bool temperatureFieldSpecified;
        
        private float airPressureField;
        
        private bool airPressureFieldSpecified;

        private float humidityField;

        private bool humidityFieldSpecified;

        private float cO2PercentField;

        private bool cO2PercentFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Temperature {
            get {
                return this.temperatureField;
            }
            set {
                this.temperatureField = value;
                this.RaisePropertyChanged("Temperature");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TemperatureSpecified {
            get {
                return this.temperatureFieldSpecified;
            }
            set {
                this.temperatureFieldSpecified = value;
                this.RaisePropertyChanged("TemperatureSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float AirPressure {
            get {
                return this.airPressureField;
            }
            set {
                this.airPressureField = value;
                this.RaisePropertyChanged("AirPressure");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AirPressureSpecified {
            get {
                return this.airPressureFieldSpecified;
            }
            set {
                this.airPressureFieldSpecified = value;
                this.RaisePropertyChanged("AirPressureSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Humidity {
            get {
                return this.humidityField;
            }
            set {
                this.humidityField = value;
                this.RaisePropertyChanged("Humidity");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HumiditySpecified {
            get {
                return this.humidityFieldSpecified;
            }
            set {
                this.humidityFieldSpecified = value;
                this.RaisePropertyChanged("HumiditySpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float CO2Percent {
            get {
                return this.cO2PercentField;
            }
            set {
                this.cO2PercentField = value;
                this.RaisePropertyChanged("CO2Percent");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CO2PercentSpecified {
            get {
                return this.cO2PercentFieldSpecified;
            }
            set {
                this.cO2PercentFieldSpecified = value;
                this.RaisePropertyChanged("CO2PercentSpecified");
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
    public partial class StageLabel : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string nameField;
        
        private float xField;
        
        private bool xFieldSpecified;
        
        private float yField;
        
        private bool yFieldSpecified;
        
        private float zField;
        
        private bool zFieldSpecified;
        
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
        public float X {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
                this.RaisePropertyChanged("X");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XSpecified {
            get {
                return this.xFieldSpecified;
            }
            set {
                this.xFieldSpecified = value;
                this.RaisePropertyChanged("XSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
                this.RaisePropertyChanged("Y");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YSpecified {
            get {
                return this.yFieldSpecified;
            }
            set {
                this.yFieldSpecified = value;
                this.RaisePropertyChanged("YSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Z {
            get {
                return this.zField;
            }
            set {
                this.zField = value;
                this.RaisePropertyChanged("Z");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZSpecified {
            get {
                return this.zFieldSpecified;
            }
            set {
                this.zFieldSpecified = value;
                this.RaisePropertyChanged("ZSpecified");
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
}
