using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace OME
{
  [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [SerializableAttribute]
  [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
  public enum LaserLaserMedium
  {
    
    /// <remarks/>
    Cu,
    
    /// <remarks/>
    Ag,
    
    /// <remarks/>
    ArFl,
    
    /// <remarks/>
    ArCl,
    
    /// <remarks/>
    KrFl,
    
    /// <remarks/>
    KrCl,
    
    /// <remarks/>
    XeFl,
    
    /// <remarks/>
    XeCl,
    
    /// <remarks/>
    XeBr,
    
    /// <remarks/>
    N,
    
    /// <remarks/>
    Ar,
    
    /// <remarks/>
    Kr,
    
    /// <remarks/>
    Xe,
    
    /// <remarks/>
    HeNe,
    
    /// <remarks/>
    HeCd,
    
    /// <remarks/>
    CO,
    
    /// <remarks/>
    CO2,
    
    /// <remarks/>
    H2O,
    
    /// <remarks/>
    HFl,
    
    /// <remarks/>
    NdGlass,
    
    /// <remarks/>
    NdYAG,
    
    /// <remarks/>
    ErGlass,
    
    /// <remarks/>
    ErYAG,
    
    /// <remarks/>
    HoYLF,
    
    /// <remarks/>
    HoYAG,
    
    /// <remarks/>
    Ruby,
    
    /// <remarks/>
    TiSapphire,
    
    /// <remarks/>
    Alexandrite,
    
    /// <remarks/>
    Rhodamine6G,
    
    /// <remarks/>
    CoumarinC30,
    
    /// <remarks/>
    GaAs,
    
    /// <remarks/>
    GaAlAs,
    
    /// <remarks/>
    EMinus,
    
    /// <remarks/>
    Other,
  }
}
