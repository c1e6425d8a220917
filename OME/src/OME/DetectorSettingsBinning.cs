using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum DetectorSettingsBinning
  {
    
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
}
