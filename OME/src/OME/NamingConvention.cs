using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
  public enum NamingConvention
  {
    
    /// <remarks/>
    letter,
    
    /// <remarks/>
    number,
  }
}
