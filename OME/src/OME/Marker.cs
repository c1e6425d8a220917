using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/ROI/2013-06")]
  public enum Marker
  {
    
    /// <remarks/>
    Arrow,
    
    /// <remarks/>
    Circle,
    
    /// <remarks/>
    Square,
  }
}
