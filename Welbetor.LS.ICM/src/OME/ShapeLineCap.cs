namespace OME {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/ROI/2013-06")]
    public enum ShapeLineCap {
        
        /// <remarks/>
        Butt,
        
        /// <remarks/>
        Line,
        
        /// <remarks/>
        Square,
    }
}
