using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.IRobotService.ResponseType
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [Serializable]
    [XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType
    {
        Boolean,

        Byte,

        DateTime,

        Duration,

        Float32,

        Float64,

        Int32,

        Int64,

        Short,

        String,

        unsignedByte,

        unsignedInt,

        unsignedLong,

        unsignedShort,
    }
}
