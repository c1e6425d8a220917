using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  [System.FlagsAttribute()]
  public enum ExperimentType
  {
    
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
}
