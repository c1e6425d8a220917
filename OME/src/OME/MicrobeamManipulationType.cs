using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  [System.FlagsAttribute()]
  public enum MicrobeamManipulationType
  {
    
    /// <remarks/>
    FRAP = 1,
    
    /// <remarks/>
    FLIP = 2,
    
    /// <remarks/>
    InverseFRAP = 4,
    
    /// <remarks/>
    Photoablation = 8,
    
    /// <remarks/>
    Photoactivation = 16,
    
    /// <remarks/>
    Uncaging = 32,
    
    /// <remarks/>
    OpticalTrapping = 64,
    
    /// <remarks/>
    Other = 128,
  }
}
