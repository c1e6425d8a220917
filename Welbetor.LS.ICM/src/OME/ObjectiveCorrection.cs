namespace OME {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.openmicroscopy.org/Schemas/OME/2013-06")]
    public enum ObjectiveCorrection {
        
        /// <remarks/>
        UV,
        
        /// <remarks/>
        PlanApo,
        
        /// <remarks/>
        PlanFluor,
        
        /// <remarks/>
        SuperFluor,
        
        /// <remarks/>
        VioletCorrected,
        
        /// <remarks/>
        Achro,
        
        /// <remarks/>
        Achromat,
        
        /// <remarks/>
        Fluor,
        
        /// <remarks/>
        Fl,
        
        /// <remarks/>
        Fluar,
        
        /// <remarks/>
        Neofluar,
        
        /// <remarks/>
        Fluotar,
        
        /// <remarks/>
        Apo,
        
        /// <remarks/>
        PlanNeofluar,
        
        /// <remarks/>
        Other,
    }
}
