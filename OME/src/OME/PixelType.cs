using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum PixelType
  {
    
    /// <remarks/>
    int8,
    
    /// <remarks/>
    int16,
    
    /// <remarks/>
    int32,
    
    /// <remarks/>
    uint8,
    
    /// <remarks/>
    uint16,
    
    /// <remarks/>
    uint32,
    
    /// <remarks/>
    @float,
    
    /// <remarks/>
    bit,
    
    /// <remarks/>
    @double,
    
    /// <remarks/>
    complex,
    
    /// <remarks/>
    [System.Xml.Serialization.XmlEnumAttribute("double-complex")]
    doublecomplex,
  }
}
