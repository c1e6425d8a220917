using System;
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    // The SiLA command contracts, written from their implementers (SilaDeviceService in 020,
    // SilaInternalDeviceService in 044) and callers: only the operations they implement and call.

    /// <summary>
    /// The SiLA device commands of the first interface version. Callers that hold a service of
    /// several versions cast to this one to pick these operations.
    /// </summary>
    [ServiceContract]
    public interface ICommandServiceV1
    {
        [OperationContract]
        SiLAReturnValue Abort(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue DoContinue(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue GetDeviceIdentification(int requestID, out SiLA_DeviceIdentification deviceDescription);

        [OperationContract]
        SiLAReturnValue GetStatus(int requestID, out string deviceId, out State state, out CommandDescription[] subStates, out bool locked, out string PMSId, out DateTime currentTime);

        [OperationContract]
        SiLAReturnValue Initialize(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue LockDevice(int requestID, string lockID, string lockTimeout, string eventReceiverURI, string PMSId);

        [OperationContract]
        SiLAReturnValue Pause(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue Reset(int requestID, string lockID, string deviceId, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode);

        [OperationContract]
        SiLAReturnValue UnlockDevice(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue CloseDoor(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue ExecuteMethod(int requestID, string lockID, string methodName, int? priority);

        [OperationContract]
        SiLAReturnValue GetParameters(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue OpenDoor(int requestID, string lockID);

        [OperationContract]
        SiLAReturnValue PrepareForInput(int requestID, string lockID, int? position);

        [OperationContract]
        SiLAReturnValue PrepareForOutput(int requestID, string lockID, int? position);

        [OperationContract]
        SiLAReturnValue SetParameters(int requestID, string lockID, string paramsXML);
    }

    /// <summary>
    /// The SiLA device command service.
    /// </summary>
    [ServiceContract]
    public interface ICommandService : ICommandServiceV1
    {
    }

    /// <summary>
    /// Commands added in the second interface version.
    /// </summary>
    [ServiceContract]
    public interface ICommandServiceV2
    {
        [OperationContract]
        SiLAReturnValue RestartSoftware();
    }
}
