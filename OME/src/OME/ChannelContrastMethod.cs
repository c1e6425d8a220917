using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum ChannelContrastMethod
  {
    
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
}
