using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum ArcType
  {
    
    /// <remarks/>
    Hg,
    
    /// <remarks/>
    Xe,
    
    /// <remarks/>
    HgXe,
    
    /// <remarks/>
    Other,
  }
}
