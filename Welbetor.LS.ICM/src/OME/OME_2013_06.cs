namespace OME {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum ArcType {
        
        /// <remarks/>
        Hg,
        
        /// <remarks/>
        Xe,
        
        /// <remarks/>
        HgXe,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
    public enum BinDataCompression {
        
        /// <remarks/>
        zlib,
        
        /// <remarks/>
        bzip2,
        
        /// <remarks/>
        none,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum ChannelAcquisitionMode {
        
        /// <remarks/>
        WideField,
        
        /// <remarks/>
        LaserScanningConfocalMicroscopy,
        
        /// <remarks/>
        SpinningDiskConfocal,
        
        /// <remarks/>
        SlitScanConfocal,
        
        /// <remarks/>
        MultiPhotonMicroscopy,
        
        /// <remarks/>
        StructuredIllumination,
        
        /// <remarks/>
        SingleMoleculeImaging,
        
        /// <remarks/>
        TotalInternalReflection,
        
        /// <remarks/>
        FluorescenceLifetime,
        
        /// <remarks/>
        SpectralImaging,
        
        /// <remarks/>
        FluorescenceCorrelationSpectroscopy,
        
        /// <remarks/>
        NearFieldScanningOpticalMicroscopy,
        
        /// <remarks/>
        SecondHarmonicGenerationImaging,
        
        /// <remarks/>
        PALM,
        
        /// <remarks/>
        STORM,
        
        /// <remarks/>
        STED,
        
        /// <remarks/>
        TIRF,
        
        /// <remarks/>
        FSM,
        
        /// <remarks/>
        LCM,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum ChannelContrastMethod {
        
        /// <remarks/>
        Brightfield,
        
        /// <remarks/>
        Phase,
        
        /// <remarks/>
        DIC,
        
        /// <remarks/>
        HoffmanModulation,
        
        /// <remarks/>
        ObliqueIllumination,
        
        /// <remarks/>
        PolarizedLight,
        
        /// <remarks/>
        Darkfield,
        
        /// <remarks/>
        Fluorescence,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum ChannelIlluminationType {
        
        /// <remarks/>
        Transmitted,
        
        /// <remarks/>
        Epifluorescence,
        
        /// <remarks/>
        Oblique,
        
        /// <remarks/>
        NonLinear,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum DetectorSettingsBinning {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1x1")]
        Item1x1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2x2")]
        Item2x2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4x4")]
        Item4x4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8x8")]
        Item8x8,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum DetectorType {
        
        /// <remarks/>
        CCD,
        
        /// <remarks/>
        IntensifiedCCD,
        
        /// <remarks/>
        AnalogVideo,
        
        /// <remarks/>
        PMT,
        
        /// <remarks/>
        Photodiode,
        
        /// <remarks/>
        Spectroscopy,
        
        /// <remarks/>
        LifetimeImaging,
        
        /// <remarks/>
        CorrelationSpectroscopy,
        
        /// <remarks/>
        FTIR,
        
        /// <remarks/>
        EMCCD,
        
        /// <remarks/>
        APD,
        
        /// <remarks/>
        CMOS,
        
        /// <remarks/>
        EBCCD,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    [System.FlagsAttribute()]
    public enum ExperimentType {
        
        /// <remarks/>
        FP = 1,
        
        /// <remarks/>
        FRET = 2,
        
        /// <remarks/>
        TimeLapse = 4,
        
        /// <remarks/>
        FourDPlus = 8,
        
        /// <remarks/>
        Screen = 16,
        
        /// <remarks/>
        Immunocytochemistry = 32,
        
        /// <remarks/>
        Immunofluorescence = 64,
        
        /// <remarks/>
        FISH = 128,
        
        /// <remarks/>
        Electrophysiology = 256,
        
        /// <remarks/>
        IonImaging = 512,
        
        /// <remarks/>
        Colocalization = 1024,
        
        /// <remarks/>
        PGIDocumentation = 2048,
        
        /// <remarks/>
        FluorescenceLifetime = 4096,
        
        /// <remarks/>
        SpectralImaging = 8192,
        
        /// <remarks/>
        Photobleaching = 16384,
        
        /// <remarks/>
        SPIM = 32768,
        
        /// <remarks/>
        Other = 65536,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
    public enum ExternalCompression {
        
        /// <remarks/>
        zlib,
        
        /// <remarks/>
        bzip2,
        
        /// <remarks/>
        none,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum FilamentType {
        
        /// <remarks/>
        Incandescent,
        
        /// <remarks/>
        Halogen,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum FilterType {
        
        /// <remarks/>
        Dichroic,
        
        /// <remarks/>
        LongPass,
        
        /// <remarks/>
        ShortPass,
        
        /// <remarks/>
        BandPass,
        
        /// <remarks/>
        MultiPass,
        
        /// <remarks/>
        NeutralDensity,
        
        /// <remarks/>
        Tuneable,
        
        /// <remarks/>
        Other,
    }
}
