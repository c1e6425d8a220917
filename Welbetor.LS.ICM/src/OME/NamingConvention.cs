namespace OME {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.openmicroscopy.org/Schemas/SPW/2013-06")]
    public enum NamingConvention {
        
        /// <remarks/>
        letter,
        
        /// <remarks/>
        number,
    }
}
