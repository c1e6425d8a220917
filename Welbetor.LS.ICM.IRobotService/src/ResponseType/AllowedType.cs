using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService.ResponseType
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [Serializable]
    public enum AllowedType
    {
        Boolean,
        DateTime,
        Float32,
        Float64,
        Byte,
        Short,
        Int32,
        Int64,
        unsignedByte,
        unsignedShort,
        unsignedInt,
        unsignedLong,
        String,
        Duration,
    }
}
