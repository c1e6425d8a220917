using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System;

namespace OME
{
  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
  public enum BinDataCompression
  {
    
    /// <remarks/>
    zlib,
    
    /// <remarks/>
    bzip2,
    
    /// <remarks/>
    none,
  }

  /// <remarks/>
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/BinaryFile/2013-06")]
  public enum ExternalCompression
  {
    
    /// <remarks/>
    zlib,
    
    /// <remarks/>
    bzip2,
    
    /// <remarks/>
    none,
  }
}
