/*
 * Carries a call's result as code, message, duration text and device class.
 */
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    public struct SiLAReturnValue
    {
        public int returnCode;
        
        public string message;
        
        public string duration;
        
        public int deviceClass;
    }
}
