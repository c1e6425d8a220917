using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum ChannelAcquisitionMode
  {
    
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
}
