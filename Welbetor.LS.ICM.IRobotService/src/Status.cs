using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.IRobotService
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [Serializable]
    public enum Status
    {
        Startup,
        Standby,
        Initializing,
        Idle,
        Paused,
        InError,
        Busy,
        ErrorHandling,
    }
}
