using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum DetectorType
  {
    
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
}
