namespace Welbetor.LS.BTS.Schema {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class ShelfInformation {
        
        private ShelfData[] shelfDataField;
        
        private decimal versionField;
        
        /// <remarks/>
        public ShelfInformation() {
            this.versionField = ((decimal)(1.0m));
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ShelfData")]
        public ShelfData[] ShelfData {
            get {
                return this.shelfDataField;
            }
            set {
                this.shelfDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "1.0")]
        public decimal Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class ShelfData {
        private int colField;
        
        private int rowField;
        
        private string shelfField;
        
        private string idField;
        
        private string nameField;
        
        private string groupNameField;
        
        private string productIDField;
        
        private string productNameField;
        
        private string productFullPathField;
        
        private string informationNameField;
        
        private string informationFullPathField;
        
        private string usageField;
        
        private int statusField;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Col {
            get {
                return this.colField;
            }
            set {
                this.colField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Row {
            get {
                return this.rowField;
            }
            set {
                this.rowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Shelf {
            get {
                return this.shelfField;
            }
            set {
                this.shelfField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string GroupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ProductID {
            get {
                return this.productIDField;
            }
            set {
                this.productIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ProductName {
            get {
                return this.productNameField;
            }
            set {
                this.productNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ProductFullPath {
            get {
                return this.productFullPathField;
            }
            set {
                this.productFullPathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string InformationName {
            get {
                return this.informationNameField;
            }
            set {
                this.informationNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string InformationFullPath {
            get {
                return this.informationFullPathField;
            }
            set {
                this.informationFullPathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Usage {
            get {
                return this.usageField;
            }
            set {
                this.usageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class UsedFileList {
        
        private UsedFile[] usedFileField;
        
        private decimal versionField;
        
        /// <remarks/>
        public UsedFileList() {
            this.versionField = ((decimal)(1.0m));
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("UsedFile")]
        public UsedFile[] UsedFile {
            get {
                return this.usedFileField;
            }
            set {
                this.usedFileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "1.0")]
        public decimal Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class UsedFile {
        private string pathField;

        private string nameField;
        
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class SchedulerSetting {
        private OptimizeSetting[] optimizeSettingField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OptimizeSetting")]
        public OptimizeSetting[] OptimizeSetting {
            get {
                return this.optimizeSettingField;
            }
            set {
                this.optimizeSettingField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class OptimizeSetting {
        private int sampleStayMaxField;

        private int scheduleMaxField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int SampleStayMax {
            get {
                return this.sampleStayMaxField;
            }
            set {
                this.sampleStayMaxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int ScheduleMax {
            get {
                return this.scheduleMaxField;
            }
            set {
                this.scheduleMaxField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class CellSearchData {
        
        private CellSearchWell[] cellSearchWellField;
        
        private decimal versionField;
        
        /// <remarks/>
        public CellSearchData() {
            this.versionField = ((decimal)(1.0m));
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CellSearchWell")]
        public CellSearchWell[] CellSearchWell {
            get {
                return this.cellSearchWellField;
            }
            set {
                this.cellSearchWellField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "1.0")]
        public decimal Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class CellSearchWell {
        
        private CellSearchPoint[] cellSearchPointField;
        
        private int columnField;
        
        private int rowField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CellSearchPoint")]
        public CellSearchPoint[] CellSearchPoint {
            get {
                return this.cellSearchPointField;
            }
            set {
                this.cellSearchPointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Column {
            get {
                return this.columnField;
            }
            set {
                this.columnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Row {
            get {
                return this.rowField;
            }
            set {
                this.rowField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class CellSearchPoint {
        
        private double xField;
        
        private double yField;
        
        private int countField;
        
        private bool countFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double X {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double Y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Count {
            get {
                return this.countField;
            }
            set {
                this.countField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CountSpecified {
            get {
                return this.countFieldSpecified;
            }
            set {
                this.countFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class DispenseData {
        
        private DispenseRecord[] dispenseRecordField;
        
        private decimal versionField;
        
        /// <remarks/>
        public DispenseData() {
            this.versionField = ((decimal)(1.0m));
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DispenseRecord")]
        public DispenseRecord[] DispenseRecord {
            get {
                return this.dispenseRecordField;
            }
            set {
                this.dispenseRecordField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "1.0")]
        public decimal Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.welbetor.co.jp/BTS/BTSSchema/1.0", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public partial class DispenseRecord {
        private System.DateTime timeField;
        
        private int columnField;
        
        private bool columnFieldSpecified;
        
        private int rowField;
        
        private bool rowFieldSpecified;
        
        private int timePointField;
        
        private bool timePointFieldSpecified;
        
        private int sourcePlateIndexField;
        
        private bool sourcePlateIndexFieldSpecified;
        
        private int sourceWellColumnField;
        
        private bool sourceWellColumnFieldSpecified;
        
        private int sourceWellRowField;
        
        private bool sourceWellRowFieldSpecified;
        
        private double sourceVolumeField;
        
        private bool sourceVolumeFieldSpecified;
        
        private double liquidSurfaceDetectionField;
        
        private bool liquidSurfaceDetectionFieldSpecified;
        
        private double aspirateVolumeField;
        
        private bool aspirateVolumeFieldSpecified;
        
        private double destinationVolumeField;
        
        private bool destinationVolumeFieldSpecified;
        
        private double dispenseVolumeField;
        
        private bool dispenseVolumeFieldSpecified;
        
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public System.DateTime Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Column {
            get {
                return this.columnField;
            }
            set {
                this.columnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnSpecified {
            get {
                return this.columnFieldSpecified;
            }
            set {
                this.columnFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int Row {
            get {
                return this.rowField;
            }
            set {
                this.rowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RowSpecified {
            get {
                return this.rowFieldSpecified;
            }
            set {
                this.rowFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int TimePoint {
            get {
                return this.timePointField;
            }
            set {
                this.timePointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimePointSpecified {
            get {
                return this.timePointFieldSpecified;
            }
            set {
                this.timePointFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int SourcePlateIndex {
            get {
                return this.sourcePlateIndexField;
            }
            set {
                this.sourcePlateIndexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SourcePlateIndexSpecified {
            get {
                return this.sourcePlateIndexFieldSpecified;
            }
            set {
                this.sourcePlateIndexFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int SourceWellColumn {
            get {
                return this.sourceWellColumnField;
            }
            set {
                this.sourceWellColumnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SourceWellColumnSpecified {
            get {
                return this.sourceWellColumnFieldSpecified;
            }
            set {
                this.sourceWellColumnFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int SourceWellRow {
            get {
                return this.sourceWellRowField;
            }
            set {
                this.sourceWellRowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SourceWellRowSpecified {
            get {
                return this.sourceWellRowFieldSpecified;
            }
            set {
                this.sourceWellRowFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double SourceVolume {
            get {
                return this.sourceVolumeField;
            }
            set {
                this.sourceVolumeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SourceVolumeSpecified {
            get {
                return this.sourceVolumeFieldSpecified;
            }
            set {
                this.sourceVolumeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double LiquidSurfaceDetection {
            get {
                return this.liquidSurfaceDetectionField;
            }
            set {
                this.liquidSurfaceDetectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LiquidSurfaceDetectionSpecified {
            get {
                return this.liquidSurfaceDetectionFieldSpecified;
            }
            set {
                this.liquidSurfaceDetectionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double AspirateVolume {
            get {
                return this.aspirateVolumeField;
            }
            set {
                this.aspirateVolumeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AspirateVolumeSpecified {
            get {
                return this.aspirateVolumeFieldSpecified;
            }
            set {
                this.aspirateVolumeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double DestinationVolume {
            get {
                return this.destinationVolumeField;
            }
            set {
                this.destinationVolumeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DestinationVolumeSpecified {
            get {
                return this.destinationVolumeFieldSpecified;
            }
            set {
                this.destinationVolumeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double DispenseVolume {
            get {
                return this.dispenseVolumeField;
            }
            set {
                this.dispenseVolumeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DispenseVolumeSpecified {
            get {
                return this.dispenseVolumeFieldSpecified;
            }
            set {
                this.dispenseVolumeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
