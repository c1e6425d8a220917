using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService.WSDLDocumentationTag
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [Serializable]
    public enum AllowedType
    {
        Long,
        Int,
        Short,
        Byte,
        unsignedLong,
        unsignedInt,
        unsignedShort,
        unsignedByte,
        Float,
        Double,
        Boolean,
        String,
        dateTime,
        Duration,
    }
}
