using System.ServiceModel;
using System.ServiceModel.Configuration;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// This class describes interface for Internal Command Service for Robot, ZPipe-API, and Stacker.
    /// </summary>
    [ServiceContract]
    public interface IInternalCommandService : ICommandService, ICommandServiceV2, ICommandServiceV1
    {
        /// <summary>
        /// This command lock external device using lockID.
        /// </summary>
        [OperationContract]
        SiLAReturnValue InternalLockDevice(int requestID, string lockID, string lockTimeout, string internalAddr, string eventReceiverURI, string PMSId);

        /// <summary>
        /// This command clears all parameters and runtime data to start a new process.
        /// </summary>
        [OperationContract]
        SiLAReturnValue InternalReset(int requestID, string lockID, string deviceId, string internalAddr, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode);

        /// <summary>
        /// This method checks whether connected ExternalDevice is valid.
        /// </summary>
        /// <param name="canexecute"></param>
        /// <returns></returns>
        [OperationContract]
        SiLAReturnValue ServiceCanExecute(ref bool canexecute);

        /// <summary>
        /// This method notifies device exit.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        SiLAReturnValue ApplicationExit();


        /// <summary>
        /// This method Gets ExternalControlArguments structure.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [OperationContract]
        SiLAReturnValue GetExternalControlArguments(ref string args);

        /// <summary>
        /// This method checks whether failing fast connection or not.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        [OperationContract]
        SiLAReturnValue CheckURI(string uri);

        /// <summary>
        /// Polling Service for Monitor external device alive.
        /// </summary>
        /// <returns>this program is tareted or not</returns>
        [OperationContract]
        bool KeepAlive();
    }
}
