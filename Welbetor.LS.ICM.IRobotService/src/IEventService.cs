using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    // The SiLA event contracts, written from their implementer (EventReceiverService2 in 020) and
    // callers (EventSender in 044): only the operations they use.

    /// <summary>
    /// The events every version of the receiver takes.
    /// </summary>
    [ServiceContract]
    public interface IEventServiceBase
    {
        [OperationContract]
        SiLAReturnValue DataEvent(int requestID, string datavalue);

        [OperationContract]
        SiLAReturnValue StatusEvent(string deviceID, SiLAReturnValue returnValue, string eventDescription);

        [OperationContract]
        SiLAReturnValue ResponseEvent(int requestID, SiLAReturnValue returnValue, string responseData);
    }

    /// <summary>
    /// The receiver the instrument's event client calls and the bridge hosts: it takes V2's
    /// ErrorEvent, which EventSender reaches by casting its proxy to IEventServiceV2.
    /// </summary>
    [ServiceContract]
    public interface IEventService : IEventServiceV2
    {
    }

    /// <summary>
    /// First version: the receiver hands the chosen continuation task back as an out parameter.
    /// </summary>
    [ServiceContract]
    public interface IEventServiceV1 : IEventServiceBase
    {
        [OperationContract]
        SiLAReturnValue ErrorEvent(int requestID, SiLAReturnValue returnValue, out string continuationTask);
    }

    /// <summary>
    /// Second version: the continuation task goes out with the error and comes back by ref.
    /// </summary>
    [ServiceContract]
    public interface IEventServiceV2 : IEventServiceBase
    {
        [OperationContract]
        SiLAReturnValue ErrorEvent(int requestID, SiLAReturnValue returnValue, ref string continuationTask);
    }
}
