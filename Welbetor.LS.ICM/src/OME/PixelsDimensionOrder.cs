namespace OME {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum PixelsDimensionOrder {
        
        /// <remarks/>
        XYZCT,
        
        /// <remarks/>
        XYZTC,
        
        /// <remarks/>
        XYCTZ,
        
        /// <remarks/>
        XYCZT,
        
        /// <remarks/>
        XYTCZ,
        
        /// <remarks/>
        XYTZC,
    }
}
