using System;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.IRobotService
{
    // The SiLA ParameterSet document (SetParameters' paramsXML), written from its users in 044:
    // the set holds its parameters as an array, each parameter a name, a type and a value.

    [Serializable]
    [XmlRoot("ParameterSet", Namespace = "", IsNullable = false)]
    public class ParameterSet
    {
        [XmlElement("Parameter")]
        public Parameter[] Parameter { get; set; }
    }

    [Serializable]
    public class Parameter
    {
        /// <summary>
        /// The value, held in the element named by its type (String, Boolean, Double, ...).
        /// </summary>
        [XmlElement("Boolean", typeof(bool))]
        [XmlElement("Double", typeof(double))]
        [XmlElement("Int32", typeof(int))]
        [XmlElement("String", typeof(string))]
        public object Item { get; set; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public AllowedType parameterType { get; set; }
    }

    /// <summary>
    /// The value types a Parameter may declare.
    /// </summary>
    [Serializable]
    public enum AllowedType
    {
        Boolean,
        Double,
        Int32,
        String,
    }
}
