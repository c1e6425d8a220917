/*
 * Relays device commands from an external scheduler to a controller, reached through a proxy that
 * ConnectionManagerHolder holds and that is read again on each call. Most commands cast that proxy
 * to ICommandServiceV1 and pass their arguments and results through unchanged. LockDevice and
 * Reset first have the controller check the scheduler's event receiver URI. They then connect this
 * bridge to that receiver and give the controller this bridge's own event host address. Reset and
 * RestartSoftware can stop the controller process, relaunch it through the resume file, and
 * rebuild the proxy at the old address, setting IsResumeMode in the shared holder first.
 */
using System;
using System.Threading.Tasks;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Util.Service;
using System.Timers;
using System.Diagnostics;
using System.IO;

namespace Welbetor.LS.ICM.ExternalController
{
    /// <summary>
    /// PCからのdeviceコマンドを定義してController用のシステムに渡す処理
    /// サービス自体はDevice -> Service、対応するProxyはService->Controller
    /// </summary>
    public class SilaDeviceService : ICommandService, ICommandServiceV2
    {
        /// <summary>
        /// Read from the shared holder on every access, so once Reset or RestartSoftware rebuilds
        /// the internal control connection, later commands reach the new proxy without this class
        /// keeping any reference.
        /// </summary>
        public IInternalCommandService DeviceControler
        {
            get { return ConnectionManagerHolder.Instance.InternalDeviceControl.ServiceProxy; }
        }

        public SiLAReturnValue Abort(int requestID, string lockID)
        {
            // The cast to ICommandServiceV1 selects that interface's member, and the controller's
            // return value, error codes included, goes back to the caller unchanged.
            return ((ICommandServiceV1)this.DeviceControler).Abort(requestID, lockID);
        }

        public SiLAReturnValue DoContinue(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).DoContinue(requestID, lockID);
        }

        public SiLAReturnValue GetDeviceIdentification(int requestID, out SiLA_DeviceIdentification deviceDescription)
        {
            return ((ICommandServiceV1)this.DeviceControler).GetDeviceIdentification(requestID, out deviceDescription);
        }

        public SiLAReturnValue GetStatus(int requestID, out string deviceId, out State state, out CommandDescription[] subStates, out bool locked, out string PMSId, out DateTime currentTime)
        {
            // All six out values come straight from the controller call; this method neither adds
            // to nor checks them.
            return ((ICommandServiceV1)this.DeviceControler).GetStatus(requestID, out deviceId, out state, out subStates, out locked, out PMSId, out currentTime);
        }

        public SiLAReturnValue Initialize(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).Initialize(requestID, lockID);
        }

        /// <summary>
        /// Gives the CheckURI result when its code is not 1, an UnknownError value when anything
        /// throws, and otherwise whatever InternalLockDevice returns.
        /// </summary>
        public SiLAReturnValue LockDevice(int requestID, string lockID, string lockTimeout, string eventReceiverURI, string PMSId)
        {
            {
                // Runs on a pool thread and blocks for the result. This keeps the WCF call context
                // off the work that opens new channels.
                return Task.Run(() =>
                {
                    try
                    {
                        var result = this.DeviceControler.CheckURI(eventReceiverURI);
                        // Return code 1 means the controller accepted the URI. Any other result is
                        // returned to the scheduler as is.
                        if (result.returnCode != 1)
                        {
                            return result;
                        }

                        ConnectionManagerHolder.Instance.ConnectToExternalEventReceiver(eventReceiverURI,
                            (ex) =>
                            {
                                // Rethrowing means a connection failure is caught below and
                                // reported as an error return value.
                                throw ex;
                            }
                        );

                        // The controller is given the private pipe address of this bridge's event
                        // host, so its events come back through here and are relayed to the
                        // scheduler's URI.
                        return this.DeviceControler.InternalLockDevice(requestID, lockID, lockTimeout, ConnectionManagerHolder.Instance.InternalEventReceiverHost.BaseAddress, eventReceiverURI, PMSId);
                    }
                    catch (Exception ex)
                    {
                        // Device class 4 is the same value that RestartSoftware puts in the return
                        // values it builds itself.
                        ReturnValueMaker maker = new ReturnValueMaker { DeviceClassID = 4 };
                        // The message is built by ExceptionUtil from the exception and its inner
                        // exceptions, and the duration is zero.
                        return maker.MakeReturnValue(ReturnCodes.UnknownError, ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString(), TimeSpan.Zero);
                    }
                }).Result;
            }
        }

        public SiLAReturnValue Pause(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).Pause(requestID, lockID);
        }

        /// <summary>
        /// The event receiver is reconnected before the controller is restarted, so the error path
        /// below can still report status to the scheduler.
        /// </summary>
        private SiLAReturnValue ResetInternal(int requestID, string lockID, string deviceId, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode, bool force = false)
        {
            // The whole reset runs on a pool thread while the caller blocks on Result, as in
            // LockDevice, and exceptions from its steps are turned into a return value by the
            // catch below.
            return Task.Run(() =>
            {
                try
                {
                    // This is the same URI check and event receiver connection as in LockDevice,
                    // and a code other than 1 ends the reset before any process is touched.
                    var result = this.DeviceControler.CheckURI(eventReceiverURI);
                    if (result.returnCode != 1)
                    {
                        return result;
                    }

                    ConnectionManagerHolder.Instance.ConnectToExternalEventReceiver(eventReceiverURI,
                        (ex) =>
                        {
                            throw ex;
                        }
                    );

                    // Externalからのリセットに対応した時間
                    TimeSpan timeoutInterval = TimeSpan.FromSeconds(30);

                    // isTimeout is given the canNotExecute flag from the query below. It is true
                    // only when that query finishes within 30 s and the controller set the flag,
                    // and only true skips the restart block.
                    bool isTimeout = false;
                    string modeArg = string.Empty;
                    // Both queries run on their own task so that a stalled controller cannot hold
                    // the reset beyond timeoutInterval. If Wait gives up, the task goes on running
                    // in the background.
                    var timeoutTask = Task.Run(() =>
                    {
                        bool canNotExecute = false;
                        string arg = string.Empty;
                        try
                        {
                            // Any failure or a timeout leaves canNotExecute false, and that does
                            // restart the controller.
                            this.DeviceControler.ServiceCanExecute(ref canNotExecute);
                            this.DeviceControler.GetExternalControlArguments(ref arg);
                        }
                        catch
                        {
                        }

                        return new Tuple<bool, string>(canNotExecute, arg);
                    });
                    {
                        // If the query times out, modeArg stays empty. Reset still relaunches with
                        // an empty argument, unlike RestartSoftware.
                        if (timeoutTask.Wait(timeoutInterval))
                        {
                            // Example: if the query returns (true, "m") within 30 s, the restart
                            // is skipped; if it returns (false, "m"), the controller is stopped
                            // and relaunched with "m" as its first argument.
                            isTimeout = timeoutTask.Result.Item1;
                            modeArg = timeoutTask.Result.Item2;
                        }
                    }

                    // Controllerからのリセットの場合はResumeを動作させないようにする
                    if(!isTimeout)
                    {
                        // アプリケーションからリセットAPIを呼び出された場合は再起動処理を行わない
                        ConnectionManagerHolder.Instance.IsResumeMode = true;

                        // The first reset targets the parent process. Later resets target the
                        // process launched by the previous reset.
                        using (Process controller = ConnectionManagerHolder.Instance.ResumedProcess ?? ParentProcessWaiter.GetParentProcess())
                        {
                            ProcessStartInfo info = controller.StartInfo;

                            using (Process current = Process.GetCurrentProcess())
                            {
                                // It is forced to Normal before the backup is taken, so the
                                // restored priority is always Normal.
                                current.PriorityClass = ProcessPriorityClass.Normal;
                                ProcessPriorityClass backup = current.PriorityClass;
                                // The process runs at AboveNormal while the old controller is shut
                                // down and drops back before the new one is launched.
                                current.PriorityClass = ProcessPriorityClass.AboveNormal;
                                // The address and error handler are captured before the proxy is
                                // disposed, so the reconnect reuses them.
                                string addr = ConnectionManagerHolder.Instance.InternalDeviceControl.Address;
                                Action<Exception> errorAct = ConnectionManagerHolder.Instance.InternalDeviceControl.ErrorAct;
                                // ApplicationExit runs on its own task and its errors are
                                // swallowed, so a failing call still leads on to the abort,
                                // dispose and kill steps.
                                Task task = Task.Run(() =>
                                {
                                    try
                                    {
                                        this.DeviceControler.ApplicationExit();
                                    }
                                    catch
                                    {
                                    }
                                });
                                {
                                    // The exit request gets up to 30 s. If it times out, or the
                                    // process is still alive 30 s later, the process is killed.
                                    bool isUnAcceptable = !task.Wait(timeoutInterval);
                                    // Abort and then Dispose let go of the channel to the old
                                    // controller before this code waits on its process.
                                    ConnectionManagerHolder.Instance.AbortInternalDeviceControl();
                                    ConnectionManagerHolder.Instance.DisposeInternalDeviceControl();
                                    // Example: if the exit request times out at 30 s, the
                                    // short-circuit kills the process at once. If the request
                                    // returns after 5 s but the process lingers, it gets up to 30
                                    // s more, so about 35 s pass before the kill.
                                    if (isUnAcceptable || !controller.WaitForExit((int)timeoutInterval.TotalMilliseconds))
                                    {
                                        controller.Kill();
                                        // After Kill, WaitForExit with no timeout blocks until the
                                        // process is gone, so the relaunch cannot overlap it.
                                        controller.WaitForExit();
                                    }
                                }
                                current.PriorityClass = backup;

                                ProcessLauncher launcher = new ProcessLauncher();
                                // Each argument is wrapped in double quotes; with modeArg m,
                                // process ID 1234 and address A, args reads "m" "1234" "A".
                                string args =
                                    "\"" + modeArg + "\"" + " " +
                                    "\"" + current.Id + "\"" + " " +
                                    "\"" + addr + "\"";
                                launcher.TryLaunch(ConnectionManagerHolder.Instance.ResumeFilePath, args, runtimePriority: ProcessPriorityClass.Normal);
                                ConnectionManagerHolder.Instance.ResumedProcess = launcher.Process;
                                // The proxy is rebuilt at the same address, which the relaunched
                                // controller is expected to serve.
                                ConnectionManagerHolder.Instance.ConnectToInternalDeviceControl(addr, errorAct);
                            }
                        }
                    }

                    // InternalReset runs whether or not the controller was restarted, and after a
                    // restart it goes to the proxy rebuilt above. Like LockDevice, it passes this
                    // bridge's event host address.
                    return this.DeviceControler.InternalReset(requestID, lockID, deviceId, ConnectionManagerHolder.Instance.InternalEventReceiverHost.BaseAddress, eventReceiverURI, PMSId, errorHandlingTimeout, simulationMode);
                }
                catch (Exception ex)
                {
                    ReturnValueMaker maker = new ReturnValueMaker { DeviceClassID = 4 };
                    var message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex);
                    // Status is pushed to the scheduler only when the V2 version check passes. A
                    // V1 connection gets only the return value.
                    if (EventReceiverService2.Proxy != null)
                    {
                        // The status event carries the same error value that is returned below,
                        // and an empty string as its last argument.
                        EventReceiverService2.Proxy.StatusEvent(deviceId, maker.MakeReturnValue(ReturnCodes.UnknownError, message.ToString(), TimeSpan.Zero), string.Empty);
                    }
                    return maker.MakeReturnValue(ReturnCodes.UnknownError, message.ToString(), TimeSpan.Zero);
                }
            }).Result;
        }

        public SiLAReturnValue Reset(int requestID, string lockID, string deviceId, string eventReceiverURI, string PMSId, string errorHandlingTimeout, bool simulationMode)
        {
            // This forwards every argument to ResetInternal and leaves force at its default of
            // false.
            return this.ResetInternal(requestID, lockID, deviceId, eventReceiverURI, PMSId, errorHandlingTimeout, simulationMode);
        }

        public SiLAReturnValue UnlockDevice(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).UnlockDevice(requestID, lockID);
        }

        public SiLAReturnValue CloseDoor(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).CloseDoor(requestID, lockID);
        }

        public SiLAReturnValue ExecuteMethod(int requestID, string lockID, string methodName, int? priority)
        {
            // This is a pass-through like the other V1 commands; a null priority here, or a null
            // position in the Prepare methods, is passed on as is.
            return ((ICommandServiceV1)this.DeviceControler).ExecuteMethod(requestID, lockID, methodName, priority);
        }

        public SiLAReturnValue GetParameters(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).GetParameters(requestID, lockID);
        }

        public SiLAReturnValue OpenDoor(int requestID, string lockID)
        {
            return ((ICommandServiceV1)this.DeviceControler).OpenDoor(requestID, lockID);
        }

        public SiLAReturnValue PrepareForInput(int requestID, string lockID, int? position)
        {
            return ((ICommandServiceV1)this.DeviceControler).PrepareForInput(requestID, lockID, position);
        }

        public SiLAReturnValue PrepareForOutput(int requestID, string lockID, int? position)
        {
            return ((ICommandServiceV1)this.DeviceControler).PrepareForOutput(requestID, lockID, position);
        }

        public SiLAReturnValue SetParameters(int requestID, string lockID, string paramsXML)
        {
            return ((ICommandServiceV1)this.DeviceControler).SetParameters(requestID, lockID, paramsXML);
        }

        /// <summary>
        /// iRobot機器だけは入力ロードレベランなど、ソフトウェアを再起動する必要がある。
        /// ACC超えのためSiLAには定義しない。
        /// </summary>
        /// <returns></returns>
        public SiLAReturnValue RestartSoftware()
        {
            // Unlike Reset, this restart checks no URI, asks only for the launch argument, does
            // not read canNotExecute and always restarts once an argument arrives.
            TimeSpan timeoutTime = TimeSpan.FromSeconds(30);

            // ACC超えのためiRobotのみ設定追加
            string modeArg = string.Empty;
            // The query is bounded by the same 30 s; an exception inside it leaves myArg empty.
            Task<string> timeoutTask = Task.Run(() =>
            {
                string myArg = string.Empty;
                try
                {
                    this.DeviceControler.GetExternalControlArguments(ref myArg);
                }
                catch { }
                return myArg;
            });
            {
                // Example: if the controller does not answer within 30 s, modeArg stays empty and
                // the method returns 2001 below without touching any process.
                if (timeoutTask.Wait(timeoutTime))
                {
                    modeArg = timeoutTask.Result;
                }
            }

            // 起動引数が取得できなかった場合は再起動せずにエラーを返す
            if (string.IsNullOrEmpty(modeArg))
            {
                // This error value is built here directly rather than through ReturnValueMaker,
                // with device class 4 as in Reset.
                return new SiLAReturnValue
                {
                    returnCode = 2001,
                    message = "modeArg is an empty string",
                    duration = IRobotService.Util.ConvertToDuraionString(TimeSpan.Zero),
                    deviceClass = 4
                };
            }

            // アプリケーションからリスタートAPIを呼び出された場合は再起動処理を行わない
            ConnectionManagerHolder.Instance.IsResumeMode = true;

            // The process to stop is chosen as in Reset: the last relaunched one if any, otherwise
            // the parent process.
            using (Process controller = ConnectionManagerHolder.Instance.ResumedProcess ?? ParentProcessWaiter.GetParentProcess())
            {
                ProcessStartInfo info = controller.StartInfo;
                // Read before Kill, because MainModule is not available once the process has
                // exited.
                string rootDir = Path.GetDirectoryName(controller.MainModule.FileName);

                using (Process current = Process.GetCurrentProcess())
                {
                    // As in Reset, the priority is set to Normal before the backup, raised for the
                    // shutdown, and restored before the launch.
                    current.PriorityClass = ProcessPriorityClass.Normal;
                    ProcessPriorityClass backup = current.PriorityClass;
                    current.PriorityClass = ProcessPriorityClass.AboveNormal;
                    string addr = ConnectionManagerHolder.Instance.InternalDeviceControl.Address;
                    Action<Exception> errorAct = ConnectionManagerHolder.Instance.InternalDeviceControl.ErrorAct;
                    // There is no ApplicationExit request here: the proxy is dropped and the
                    // controller is killed straight away.
                    ConnectionManagerHolder.Instance.AbortInternalDeviceControl();
                    ConnectionManagerHolder.Instance.DisposeInternalDeviceControl();
                    controller.Kill();
                    controller.WaitForExit();
                    // Once the controller has exited, ProcessUtil.KillAnyProcess is called with
                    // the name FrameGrabber and the controller's folder, before the relaunch.
                    ProcessUtil.KillAnyProcess("FrameGrabber", rootDir);
                    current.PriorityClass = backup;

                    ProcessLauncher launcher = new ProcessLauncher();

                    string args =
                         "\"" + modeArg + "\"" + " " +
                         "\"" + current.Id + "\"" + " " +
                         "\"" + addr + "\"";
                    // This uses the same quoted argument layout as Reset, but modeArg is never
                    // empty at this point, because of the check above.
                    launcher.TryLaunch(ConnectionManagerHolder.Instance.ResumeFilePath, args, runtimePriority: ProcessPriorityClass.Normal);
                    ConnectionManagerHolder.Instance.ResumedProcess = launcher.Process;
                    // The proxy is rebuilt at the old address, so later commands through
                    // DeviceControler go to the relaunched controller.
                    ConnectionManagerHolder.Instance.ConnectToInternalDeviceControl(addr, errorAct);
                }
            }

            // Returns success as soon as the launch is requested. It does not wait for the new
            // controller to come up.
            var retVal = new SiLAReturnValue
            {
                returnCode = 1,
                message = "",
                duration = IRobotService.Util.ConvertToDuraionString(TimeSpan.Zero),
                deviceClass = 4
            };

            // Exceptions from MainModule, Kill or the launch are not caught in this method, unlike
            // in Reset, so they reach the caller.
            return retVal;
        }
    }
}
