/*
 * Receives status, data, response and error events from the controller and relays each call
 * unchanged to the outbound event proxy held by the static ConnectionManager. The downstream
 * return value goes back to the controller.
 */
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.ExternalController
{
    /// <summary>
    /// Controllerのイベントを受け取って外部に送信する処理
    /// サービス自体はController -> Service、対応するProxyはService->Device
    /// </summary>
    public class EventReceiverService2 : IEventService, IEventServiceV2
    {

        public static IEventServiceBase Proxy
        {
            // The proxy is resolved from ConnectionManagerHolder on every call, so it follows any
            // proxy replacement. It throws if the manager or its ExternalEventReceiver is null
            // when an event arrives.
            get { return ConnectionManagerHolder.Instance.ExternalEventReceiver.ServiceProxy; }
        }
        
        public static bool IsV2Version
        {
            get { return ConnectionManagerHolder.Instance.IsV2Version; }
        }

        public SiLAReturnValue DataEvent(int requestID, string datavalue)
        {
            return Proxy.DataEvent(requestID, datavalue);
        }

        public SiLAReturnValue StatusEvent(string deviceID, SiLAReturnValue returnValue, string eventDescription)
        {
            return Proxy.StatusEvent(deviceID, returnValue, eventDescription);
        }

        public SiLAReturnValue ResponseEvent(int requestID, SiLAReturnValue returnValue, string responseData)
        {
            return Proxy.ResponseEvent(requestID, returnValue, responseData);
        }

        public SiLAReturnValue ErrorEvent(int requestID, SiLAReturnValue returnValue, ref string continuationTask)
        {
            // V2 passes continuationTask by ref and V1 by out. With V1 the caller's incoming value
            // is therefore not sent, and it is overwritten with the receiver's value. The flag
            // matches the proxy type built in ConnectToExternalEventReceiver.
            if (IsV2Version)
            {
                return (Proxy as IEventServiceV2).ErrorEvent(requestID, returnValue, ref continuationTask);
            }
            else
            {
                return (Proxy as IEventServiceV1).ErrorEvent(requestID, returnValue, out continuationTask);
            }
        }
    }
}
