/*
 * Sends a robot command's response or error event through IEventService on a worker task, and logs
 * each one first. Both send methods go through RunTask, which waits for the call in one-second
 * slices and checks the cancellation token between slices. It throws a TimeoutException once the
 * slice count derived from Timeout_ms runs out.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class EventSender
    {
        private const int TIMEOUT_SPAN_MS = 1000;
        private int timeOut_ms;
        /// <summary>
        /// Slice count for RunTask, set only through the Timeout_ms setter.
        /// </summary>
        private int TryCount;

        public EventSender(IEventService service, int reqId, string lockID)
        {
            Proxy = service;
            RequestID = reqId;
            LockID = lockID;
            Data = string.Empty;
            // Goes through the setter, so 60000 ms also sets TryCount to 60.
            Timeout_ms = (int)TimeSpan.FromSeconds(60).TotalMilliseconds;
        }
        public IEventService Proxy { get; set; }
        public int RequestID { get; private set; }
        public string LockID { get; private set; }
        public string Data;
        public int Timeout_ms
        {
            get
            {
                return timeOut_ms;
            }
            set
            {
                // Integer division drops the remainder: 2500 ms gives 2 slices, and anything below
                // 1000 gives 0, so the first timed-out slice throws.
                TryCount = value / TIMEOUT_SPAN_MS;
                timeOut_ms = value;
            }
        }


        public Task<SiLAReturnValue> SendResponseAsync(SiLAReturnValue ret, CancellationToken ct)
        {
            return RunTask(() =>
            {
                AddLog_Response(RequestID, ret, Data);
                return Proxy.ResponseEvent(RequestID, ret, Data);
            }, ct);

        }

        /// <summary>
        /// IEventService takes IEventServiceV2's ErrorEvent, so its proxy casts. The text the
        /// controller returns by ref is passed to continuationTask.
        /// </summary>
        public Task<SiLAReturnValue> SendErrorAsync(SiLAReturnValue ret, CancellationToken ct, Action<string> continuationTask)
        {
            return RunTask(() =>
            {
                AddLog_Error(RequestID, ret);
                var ad = string.Empty;
                // A Proxy that does not implement IEventServiceV2 throws InvalidCastException
                // here, and the exception surfaces through the returned task.
                var _IEventServiceV2 = (IEventServiceV2)Proxy;
                var ret2 = _IEventServiceV2.ErrorEvent(RequestID, ret, ref ad);
                continuationTask.Invoke(ad);
                return ret2;

            }, ct);
        }


        private void AddLog_Response(int id, SiLAReturnValue ret, string data)
        {
            AddLog("RobotCommand Response. ", id, ret, data);
        }

        private void AddLog_Error(int id, SiLAReturnValue ret)
        {
            AddLog("RobotCommand Error. ", id, ret, null);
        }

        private void AddLog(string prefix, int id, SiLAReturnValue ret, string data)
        {
            try
            {
                var sb = new System.Text.StringBuilder();
                sb.Append($"{prefix}");
                ReturnCodes rc = (ReturnCodes)Enum.ToObject(typeof(ReturnCodes), ret.returnCode);
                sb.Append($"{rc.ToString()}({ret.returnCode.ToString()}), ");
                if (!String.IsNullOrEmpty(ret.message))
                {
                    sb.Append($"{LocalizeResource.Properties.Resources.SilaDeviceManager_AddLog_Message}{ret.message}, ");
                }
                if (!string.IsNullOrEmpty(data))
                {
                    sb.Append($"{LocalizeResource.Properties.Resources.SilaDeviceManager_AddLog_Data}{data}, ");
                }
                // Every segment ends in ", " and the code segment is always present, so cutting
                // the last two characters drops the trailing separator.
                Welbetor.LS.ICM.FrameWorkService.Provider.Current.WriteLog(new OperationLog
                {
                    Information = sb.ToString(0, sb.Length - 2)
                });
            }
            catch (Exception ex)
            {
                // Catching here keeps a logging failure from stopping the send, because AddLog
                // runs before the proxy call.
                Welbetor.LS.ICM.FrameWorkService.Provider.Current.WriteLog(new TraceLog { Information = ex.ToString() });
            }
        }

        private Task<SiLAReturnValue> RunTask(Func<SiLAReturnValue> func, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                int currTryCount = 0;
                // The call runs on its own task so that waiting can stop on timeout or
                // cancellation; the call itself keeps running.
                Task<SiLAReturnValue> t = Task.Run(() => func.Invoke(), ct);
                while (true)
                {

                    ct.ThrowIfCancellationRequested();

                    currTryCount++;
                    // If the call threw, Wait rethrows it as an AggregateException, which faults
                    // the outer task.
                    if (t.Wait(TIMEOUT_SPAN_MS) == false)
                    {
                        // With TryCount 60, the 60th timed-out slice throws, about 60 s after the
                        // start.
                        if (currTryCount >= TryCount)
                            throw new TimeoutException(LocalizeResource.Properties.Resources.EXEC_SliaDevice_EventSender);
                    }
                    else
                    {
                        break;
                    }
                }
                return t.Result;

            }, ct);
        }

    }
}
