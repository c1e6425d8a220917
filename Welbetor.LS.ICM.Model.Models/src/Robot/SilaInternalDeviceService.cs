/*
 * Exposes the robot's device commands by forwarding each call to the shared SilaDeviceManager
 * returned by SilaDeviceProvider.GetDevice(). State-changing commands (Abort, DoContinue,
 * Initialize, lock, Pause, Reset, unlock) go through RunTask. RunTask checks the request and, on
 * success, starts the action on a background task and answers RUNNING at once. Other commands go
 * through RunAnyCommand, which wraps a call on the slave device in the manager's AnyCommand.
 * ExecuteMethod, PrepareForInput/Output and SetParameters first pre-check the request and validate
 * their arguments before delegating. The manager's IsMandatoryCommandRunning flag and
 * CurrentEventSender, and the debugger field, are shared between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Reflection;
using System.Threading;

using Welbetor.LS.ICM.Util.Service;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// 外部にコマンド送信する場合に使用されるクラス
    /// Robot
    /// </summary>
    public class SilaInternalDeviceService : IInternalCommandService
    {
        /// <summary>
        /// Holds optional override values for the device manager. SetParameter parses them from a
        /// parameter array by position, and SendValue later pushes whichever ones were set into
        /// mgr.
        /// </summary>
        private class SilaDebuger
        {
            /// <summary>
            /// Must be assigned before SetParameter or SendValue is called, because both use it;
            /// SetParameters assigns it right after creating the instance.
            /// </summary>
            public SilaDeviceManager mgr;

            /// <summary>
            /// ExecuteMethod compares the requested method name with this constant, and
            /// SetParameters compares the first parameter's name with DEBUG_SETVALUE_PARAMETER_0.
            /// The other three names describe positions 1 to 3, which SetParameter reads by index
            /// rather than by name.
            /// </summary>
            public const string DEBUG_SETVALUE_METHODNAME = "Debug_SetValue";
            public const string DEBUG_SETVALUE_PARAMETER_0 = "debugTestIsInterlock";
            public const string DEBUG_SETVALUE_PARAMETER_1 = "debugTestState";
            public const string DEBUG_SETVALUE_PARAMETER_2 = "debugTestSubState";
            public const string DEBUG_SETVALUE_PARAMETER_3 = "debugTestBeforeSubState";

            /// <summary>
            /// Null means "not supplied"; SendValue skips any field that is still null, so a call
            /// that sets only the interlock leaves the manager's state untouched.
            /// </summary>
            public IRobotService.State? debugState;
            public IRobotService.Substate? debugSubState;
            public IRobotService.Substate? debugBeforeSubState;
            public bool? debugIsInterlocked;

            /// <summary>
            /// A parameter array must hold 1 to 4 items; e.g. 0 or 5 items makes SetParameter
            /// return INVALID_COMMAND without storing anything.
            /// </summary>
            private const int MIN_PARAM_COUNT = 1;
            private const int MAX_PARAM_COUNT = 4;
            /// <summary>
            /// Array positions: index 0 is the interlock flag, 1 the state, 2 the substate and 3
            /// the substate before it, matching the order of the DEBUG_SETVALUE_PARAMETER_n names.
            /// </summary>
            private const int ID_SET_INTLOCK = 0;
            private const int ID_SET_STATUS = 1;
            private const int ID_SET_SUBSTATUS = 2;
            private const int ID_SET_B_SUBSTATUS = 3;

            /// <summary>
            /// テスト用再実行
            /// </summary>
            /// <returns></returns>
            public IRobotService.SiLAReturnValue SendValue()
            {
                // Values are applied in a fixed order: state first, then substate, then interlock.
                if (debugState != null)
                {
                    mgr.Debug_SetStateValue(debugState.Value);
                }
                if(debugSubState != null)
                {
                    // The "before" substate is passed as a nullable and can still be null here,
                    // when only three parameters were supplied.
                    mgr.Debug_SetSubStateValue(debugSubState.Value, debugBeforeSubState);
                }
                if (debugIsInterlocked != null)
                {
                    mgr.Debug_SetInterLockValue(debugIsInterlocked.Value);
                }

                // Always reports Success with zero estimate once the stored values have been
                // applied.
                return mgr.ReturnValueMaker.MakeReturnValue(
                    (int)IRobotService.ReturnCodes.Success,
                    "Debug_SetValue SendValue",
                    TimeSpan.Zero);
            }

            /// <summary>
            /// テスト用パラメーター取得
            /// </summary>
            /// <param name="prms"></param>
            /// <returns></returns>
            public IRobotService.SiLAReturnValue SetParameter(IRobotService.Parameter[] prms)
            {
                string description = "Debug_SetValue SetParameter";
                // This INVALID_COMMAND value is the result for every rejection below; values
                // parsed before a rejected item stay stored in the fields.
                IRobotService.SiLAReturnValue retVal = mgr.ReturnValueMaker.MakeReturnValue(
                    (int)IRobotService.ReturnCodes.INVALID_COMMAND,
                    description,
                    TimeSpan.Zero);

                // 受け取った値の個数チェック
                int count = prms.Count();
                if(MIN_PARAM_COUNT > count || count > MAX_PARAM_COUNT)
                {
                    return retVal;
                }

                // 数値個ループさせ、順に値を格納する。
                for(int i = 0; i < count; ++i)
                {
                    // Item is an object. Index 0 must hold a boxed bool, and indices 1 to 3 must
                    // hold strings, or the matching setter returns false.
                    object obj = prms[i].Item; // クラス名は"System.String"になっている。
                    // The switch goes by position, so e.g. three items set the interlock, the
                    // state and the substate, and leave the before-substate null.
                    switch(i)
                    {
                        case ID_SET_STATUS:
                            if(!SetState(obj))
                            {
                                return retVal;
                            }
                            break;

                        case ID_SET_SUBSTATUS:
                            if (!SetSubState(obj))
                            {
                                return retVal;
                            }
                            break;

                        case ID_SET_B_SUBSTATUS:
                            if (!SetBeforeSubState(obj))
                            {
                                return retVal;
                            }
                            break;

                        case ID_SET_INTLOCK:
                            if (!SetInterlock(obj))
                            {
                                return retVal;
                            }
                            break;

                        default:
                            break;
                    }
                }

                return mgr.ReturnValueMaker.MakeReturnValue(
                    (int)IRobotService.ReturnCodes.Success,
                    description,
                    TimeSpan.Zero);
            }

            private bool SetState(object obj)
            {
                bool ret = false;

                // The result of TryParse is not checked. A string that names no member leaves the
                // enum's default value in the out variable, which is then stored, and the method
                // still returns true.
                if(obj is string)
                {
                    IRobotService.State debugState;
                    Enum.TryParse((obj as string), out debugState);
                    this.debugState = debugState;
                    ret = true;
                }
                
                return ret;
            }

            private bool SetSubState(object obj)
            {
                bool ret = false;

                // Same rule as SetState: any string is accepted, and an unparseable one stores the
                // Substate default.
                if (obj is string)
                {
                    IRobotService.Substate debugSubState;
                    Enum.TryParse((obj as string), out debugSubState);
                    this.debugSubState = debugSubState;
                    ret = true;
                }

                return ret;
            }

            private bool SetBeforeSubState(object obj)
            {
                bool ret = false;

                // Same rule as SetSubState; the value ends up as the second argument of
                // Debug_SetSubStateValue.
                if (obj is string)
                {
                    IRobotService.Substate debugBeforeSubState;
                    Enum.TryParse((obj as string), out debugBeforeSubState);
                    this.debugBeforeSubState = debugBeforeSubState;
                    ret = true;
                }

                return ret;
            }

            private bool SetInterlock(object obj)
            {
                bool ret = false;

                // Only a boxed bool passes; a string such as "true" is rejected and makes
                // SetParameter fail.
                if (obj is bool)
                {
                    debugIsInterlocked = (bool)obj;
                    ret = true;
                }

                return ret;
            }

        } // End debug

        /// <summary>
        /// Replaced by a new instance on each debug SetParameters call and read by ExecuteMethod.
        /// ExecuteMethod with the debug method name relies on a debug SetParameters call having set
        /// it first.
        /// </summary>
        SilaDebuger debugger;

        /// <summary>
        /// Device Management Feature
        /// abort commandexecutionu
        /// It is a command to abort the Command discription in the SubState on the line (SOV) when the device is in Error crisis status.
        /// </summary> 
        public IRobotService.SiLAReturnValue Abort(int reqID, string lockID)
        {
            // Runs as a mandatory command (RunTask's default) and passes true for islockIDNullOK.
            // CheckAbort decides whether the request is accepted, and Abort runs later on a
            // background task with the event sender.
            return this.RunTask(reqID, lockID, true, dev =>
            { 
                return dev.CheckAbort(); 
            }, (dev, snd) =>
            { 
                dev.Abort(snd); 
            }, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Continue the Command
        /// Allows users to continue executing commands given to the device.
        /// </summary>
        public IRobotService.SiLAReturnValue DoContinue(int reqID, string lockID)
        {
            // Same pattern as Abort: check synchronously, then continue asynchronously under the
            // mandatory-command flag.
            return this.RunTask(reqID, lockID, true, dev =>
            { 
                return dev.CheckDoContinue(); 
            }, (dev, snd) =>
            { 
                dev.DoContinue(snd); 
            }, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// The command to start the device and return it to idle state. Always in thread 
        /// </summary>
        public IRobotService.SiLAReturnValue Initialize(int reqID, string lockID)
        {
            // Initialization runs on the background task started by RunTask, so this call returns
            // RUNNING before the device actually reaches idle.
            return this.RunTask(reqID, lockID, true, dev =>
            {
                return dev.CheckInitialize();
            },(dev, snd) =>
            {
                dev.Initialize(snd);
            }, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Lock the device
        /// Lock 
        /// </summary>
        public IRobotService.SiLAReturnValue InternalLockDevice(int reqID, string lockID, string lockTimeout,
            string internalAddr, string eventReceiverURI, string PMSId)
        {
            // Passes false for islockIDNullOK, unlike Abort or Initialize. The lock timeout and
            // event receiver URI are validated in the check step, and the internal address and PMS
            // id are used only by the action.
            return this.RunTask(reqID, lockID, false, dev =>
            { 
                return dev.CheckLockDevice(eventReceiverURI, lockTimeout); 
            }, (dev, snd) => 
            {
                dev.LockDevice(lockTimeout, internalAddr, PMSId, snd); 
            }, MethodBase.GetCurrentMethod().Name);
        }

        public IRobotService.SiLAReturnValue LockDevice(int reqID, string lockID, string lockTimeout,
            string eventReceiverURI, string PMSId)
        {
            // The public overload supplies eventReceiverURI both as the internal address and as
            // the event receiver URI.
            return this.InternalLockDevice(reqID, lockID, lockTimeout, eventReceiverURI, eventReceiverURI, PMSId);
        }

        /// <summary>
        /// Pause it while executing the device.
        /// </summary>
        public IRobotService.SiLAReturnValue Pause(int reqID, string lockID)
        {
            return this.RunTask(reqID, lockID, true, dev =>
            {
                return dev.CheckPause();
            }, (dev, snd) =>
            {
                dev.Pause(snd);
            }, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Allow users to reset the device from any error state back to Idle state.
        /// Reset 
        /// </summary>
        public IRobotService.SiLAReturnValue InternalReset(int reqID, string lockID,
            string deviceId, string internalAddr, string eventReceiverURI, 
            string PMSId, string errorHandlingTimeout, bool simulationMode)
        {
            // The default value is returned only if an exception escapes RunTask; in that case
            // just its message is filled in.
            IRobotService.SiLAReturnValue curVal = new IRobotService.SiLAReturnValue();
            try
            {
                curVal = this.RunTask(reqID, lockID, true, dev =>
                {
                    return dev.CheckReset(deviceId, eventReceiverURI, errorHandlingTimeout);
                }, (dev, snd) =>
                {
                    // On the background task, the slave device is reset with the simulation flag
                    // before the manager's own Reset runs.
                    SilaDeviceProvider.ResetSlaveDevice(simulationMode);
                    dev.Reset(internalAddr, deviceId, PMSId, simulationMode, snd);
                }, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                string message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
                curVal.message = message;
            }

            return curVal;
        }

        public IRobotService.SiLAReturnValue Reset(int reqID, string lockID,
            string deviceId, string eventReceiverURI,
            string PMSId, string errorHandlingTimeout, bool simulationMode)
        {
            // As with LockDevice, the event receiver URI doubles as the internal address.
            return InternalReset(reqID, lockID,
                deviceId, eventReceiverURI, eventReceiverURI,
                PMSId, errorHandlingTimeout, simulationMode);
        }

        /// <summary>
        /// Unlock the device
        /// Unlock 
        /// </summary>
        public IRobotService.SiLAReturnValue UnlockDevice(int reqID, string lockID)
        {
            // Like locking, this passes false for islockIDNullOK.
            return this.RunTask(reqID, lockID, false, dev =>
            { 
                return dev.CheckUnlockDevice(); 
            }, (dev, snd) => 
            { 
                dev.UnlockDevice(snd); 
            }, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// door closed
        /// </summary>
        public IRobotService.SiLAReturnValue CloseDoor(int reqID, string lockID)
        {
            // Passes isPassInterlock = true to the any-command check, whereas OpenDoor passes
            // false.
            return this.RunAnyCommand(reqID, lockID, (slave, snd) =>
            {
                return slave.CloseDoor();
            }, MethodBase.GetCurrentMethod().Name, true);
        }

        /// <summary>
        /// Sends a request to the Device to carry out an Internal process.
        /// </summary>
        /// <param name="reqID"></param>
        /// <param name="lockID"></param>
        /// <param name="methodName"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public IRobotService.SiLAReturnValue ExecuteMethod(int reqID, string lockID,
             string methodName, int? priority)
        {
            // ExecuteMethod InvalidCommand
            SilaDeviceManager device = SilaDeviceProvider.GetDevice();
            // Default INVALID_COMMAND result, reused for a failed priority check and as the object
            // that receives an exception message.
            var ReturnValue = device.ReturnValueMaker.MakeReturnValue(
                    (int)IRobotService.ReturnCodes.INVALID_COMMAND,
                    "ExecuteMethod InvalidCommand",
                    TimeSpan.Zero);

            var retVal = ReturnValue;
            try
            {
                // The debug method name skips every request check and applies values stored
                // earlier by a debug SetParameters call.
                if (methodName == SilaDebuger.DEBUG_SETVALUE_METHODNAME)
                {
                    return debugger.SendValue();
                }

                // Only the PrepareForInput and PrepareForOutput method names ask the any-command
                // check to pass the interlock; the same flag is forwarded to RunAnyCommand below.
                bool isPassInterlock =
                    methodName == IRobotService.EMethodName.PrepareForInput.ToString() ||
                    methodName == IRobotService.EMethodName.PrepareForOutput.ToString();

                // This pre-check runs synchronously so that name, parameter and priority
                // validation happen only for an accepted request. RunAnyCommand repeats the same
                // check inside RunTask before the method actually runs.
                CheckResult chkRes = device.Check(reqID, lockID, false, true, dev =>
                {
                    return dev.CheckAnyCommand(isPassInterlock);
                });

                if (chkRes.Code == IRobotService.ReturnCodes.Success)
                {
                    // The method name, then its parameters, must each return Success before the
                    // priority is checked; the first failing result is returned as is.
                    retVal = device.SlaveDevice.CheckMethodName(methodName);
                    if (retVal.returnCode == (int)IRobotService.ReturnCodes.Success)
                    {
                        retVal = device.SlaveDevice.CheckMethodParameter(methodName);
                        if (retVal.returnCode == (int)IRobotService.ReturnCodes.Success)
                        {
                            if (device.CheckNullableInt(priority))
                            {
                                retVal = this.RunAnyCommand(reqID, lockID, (slave, snd) =>
                                {
                                    // The slave method writes its output into the event sender's
                                    // Data field by reference.
                                    return slave.ExecuteMethod(methodName, ref snd.Data);
                                }, methodName, isPassInterlock);
                            }
                            else
                            {
                                //priority チェック失敗。
                                retVal = ReturnValue;
                                retVal.message += " priority error";
                            }
                        }
                    }

                    return retVal;
                }
                else
                {
                    // A rejected pre-check returns the check's own code instead of
                    // INVALID_COMMAND.
                    return device.ReturnValueMaker.MakeReturnValue(
                        chkRes.Code,
                        "ExecuteMethod not success",
                        TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Used by the client to get the current device configuration parameters.
        /// </summary>
        /// <param name="reqID"></param>
        /// <param name="lockID"></param>
        /// <returns></returns>
        public IRobotService.SiLAReturnValue GetParameters(int reqID, string lockID)
        {
            return this.RunAnyCommand(reqID, lockID, (slave, snd) =>
            {
                return slave.GetParameters(ref snd.Data);
            }, MethodBase.GetCurrentMethod().Name, false);
        }

        /// <summary>
        /// door open 
        /// </summary>
        public IRobotService.SiLAReturnValue OpenDoor(int reqID, string lockID)
        {
            return this.RunAnyCommand(reqID, lockID, (slave, snd) =>
            {
                return slave.OpenDoor();
            }, MethodBase.GetCurrentMethod().Name, false);
        }

        /// <summary>
        /// Prepare for input
        /// </summary>
        public IRobotService.SiLAReturnValue PrepareForInput(int requestID, string lockID, int? position)
        {
            // Same structure as ExecuteMethod. After the pre-check, a valid position leads to
            // OpenDoor, which runs its own check and background task; the position value itself is
            // not forwarded.
            SilaDeviceManager device = SilaDeviceProvider.GetDevice();
            var ReturnValue = device.ReturnValueMaker.MakeReturnValue(
                (int)IRobotService.ReturnCodes.INVALID_COMMAND,
                "PrepareForInput InvalidCommand",
                TimeSpan.Zero);

            var retVal = ReturnValue;
            try
            {
                CheckResult chkRes = device.Check(requestID, lockID, false, true, dev =>
                {
                    return dev.CheckAnyCommand(false);
                });

                if (chkRes.Code != IRobotService.ReturnCodes.Success)
                {
                    return device.ReturnValueMaker.MakeReturnValue(
                        chkRes.Code,
                        "PrepareForInput not success",
                        TimeSpan.Zero);
                }

                // CheckNullableInt decides whether the optional position is acceptable; if it is
                // not, the INVALID_COMMAND result gets " position error" appended.
                if (device.CheckNullableInt(position))
                {
                    retVal = this.OpenDoor(requestID, lockID);
                }
                else
                {
                    //position チェック失敗。
                    retVal = ReturnValue;
                    retVal.message += " position error";
                }
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Prepare for output 
        /// </summary>
        public IRobotService.SiLAReturnValue PrepareForOutput(int requestID, string lockID, int? position)
        {
            // Mirrors PrepareForInput but closes the door, which also runs its any-command check
            // with isPassInterlock = true.
            SilaDeviceManager device = SilaDeviceProvider.GetDevice();
            var ReturnValue = device.ReturnValueMaker.MakeReturnValue(
                (int)IRobotService.ReturnCodes.INVALID_COMMAND,
                "PrepareForOutput InvalidCommand",
                TimeSpan.Zero);

            var retVal = ReturnValue;
            try
            {
                CheckResult chkRes = device.Check(requestID, lockID, false, true, dev =>
                {
                    return dev.CheckAnyCommand(false);
                });

                if (chkRes.Code != IRobotService.ReturnCodes.Success)
                {
                    return device.ReturnValueMaker.MakeReturnValue(
                        chkRes.Code,
                        "PrepareForOutput not success",
                        TimeSpan.Zero);
                }

                if (device.CheckNullableInt(position))
                {
                    retVal = this.CloseDoor(requestID, lockID);
                }
                else
                {
                    //position チェック失敗。
                    retVal = ReturnValue;
                    retVal.message += " position error";
                }
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }
            return retVal;
        }

        /// <summary>
        /// set parameter
        /// </summary>
        public IRobotService.SiLAReturnValue SetParameters(int reqID, string lockID, string paramsXML)
        {
            // Validates the XML, deserializes it into a ParameterSet, and then either fills the
            // debugger or checks the parameters and sends them to the slave device.
            SilaDeviceManager device = SilaDeviceProvider.GetDevice();
            var ReturnValue = device.ReturnValueMaker.MakeReturnValue(
                (int)IRobotService.ReturnCodes.INVALID_COMMAND,
                "SetParameters InvalidCommand",
                TimeSpan.Zero);

            var retVal = ReturnValue;
            try
            {
                CheckResult chkRes = device.Check(reqID, lockID, false, true, dev =>
                {
                    return dev.CheckAnyCommand(false);
                });

                if (chkRes.Code != IRobotService.ReturnCodes.Success)
                {
                    return device.ReturnValueMaker.MakeReturnValue(
                        chkRes.Code,
                        "SetParameters not success",
                        TimeSpan.Zero);
                }

                // CheckXML gates deserialization; a rejected string returns INVALID_COMMAND with "
                // paramXML error." appended.
                if (device.CheckXML(paramsXML))
                {
                    IRobotService.ParameterSet mdata = null;
                    var msg = IRobotService.Util.DeserializeXML(paramsXML, typeof(IRobotService.ParameterSet));
                    mdata = msg as IRobotService.ParameterSet;


                    // First() needs at least one parameter. An empty set throws, and the catch
                    // below puts the exception text into the INVALID_COMMAND result.
                    if (mdata.Parameter.First().name == SilaDebuger.DEBUG_SETVALUE_PARAMETER_0) // Debug_SetValue()
                    {
                        // The debug path stores values only; it calls neither CheckParameter nor
                        // the slave device, and its result comes straight from SetParameter.
                        debugger = new SilaDebuger();
                        debugger.mgr = device;
                        retVal = debugger.SetParameter(mdata.Parameter);
                    }
                    else
                    {
                        // The parameter set must pass the manager's check before it is handed to
                        // the slave device on a background task.
                        retVal = device.CheckParameter(mdata);
                        if (retVal.returnCode == (int)IRobotService.ReturnCodes.Success)
                        {
                            retVal = this.RunAnyCommand(reqID, lockID, (slave, snd) =>
                            {
                                return slave.SetParameters(mdata);
                            }, MethodBase.GetCurrentMethod().Name, false);
                        }
                    }
                }
                else
                {
                    //paramsXml チェック失敗。
                    retVal = ReturnValue;
                    retVal.message += " paramXML error.";
                }
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Device Identification Feature
        /// GetDevice Identification
        /// </summary>
        public IRobotService.SiLAReturnValue GetDeviceIdentification(
            int requestID, out IRobotService.SiLA_DeviceIdentification deviceDescription)
        {
            // Only the request ID is checked here, with no lock ID. On an invalid ID,
            // deviceDescription keeps its default value and the code is INVALID_REQUEST_ID.
            IRobotService.SiLAReturnValue retVal = new IRobotService.SiLAReturnValue();
            deviceDescription = default(IRobotService.SiLA_DeviceIdentification);

            try
            {
                SilaDeviceManager mgr = SilaDeviceProvider.GetDevice();

                IRobotService.ReturnCodes ret = mgr.CheckRequestID(requestID)
                    ? IRobotService.ReturnCodes.Success
                    : IRobotService.ReturnCodes.INVALID_REQUEST_ID;

                if (ret == IRobotService.ReturnCodes.Success)
                {
                    deviceDescription = mgr.GetDeviceIdentification(requestID);
                }

                // The returned value carries only the code, with no message.
                retVal = new IRobotService.SiLAReturnValue()
                {
                    returnCode = (int)ret
                };
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Device Management Feature
        /// GetStatus / SubState
        /// </summary>
        public IRobotService.SiLAReturnValue GetStatus(int requestID,
            out string deviceId, out IRobotService.State state, out IRobotService.CommandDescription[] subStates,
            out bool locked, out string PMSId, out DateTime currentTime)
        {
            IRobotService.SiLAReturnValue retVal = new IRobotService.SiLAReturnValue();
            // Every out parameter gets a default first, so callers always receive assigned values
            // even when the request ID is invalid or an exception occurs.
            deviceId = string.Empty;
            state = IRobotService.State.None;
            subStates = new IRobotService.CommandDescription[0];
            locked = false;
            PMSId = string.Empty;
            currentTime = DateTime.MinValue;

            try
            {
                SilaDeviceManager mgr = SilaDeviceProvider.GetDevice();
                IRobotService.ReturnCodes ret = mgr.CheckRequestID(requestID)
                    ? IRobotService.ReturnCodes.Success
                    : IRobotService.ReturnCodes.INVALID_REQUEST_ID;

                if (ret == IRobotService.ReturnCodes.Success)
                {
                    deviceId = mgr.DeviceID;
                    locked = mgr.IsLocked;
                    PMSId = mgr.PMSID;
                    // Uses the local clock of the service host.
                    currentTime = DateTime.Now;

                    // State
                    state = mgr.GetStatus();
                    // SubState
                    subStates = mgr.GetSubStatus();
                }
                // The retVal local is returned only from the exception path below.
                return new IRobotService.SiLAReturnValue()
                {
                    returnCode = (int)ret
                };
            }
            catch (Exception ex)
            {
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }

            return retVal;
        }

        /// <summary>
        /// 外部装置が動作しているか確認するコマンド
        /// コマンド自体はロック不要で動作してよい
        /// </summary>
        /// <param name="reqID"></param>
        /// <param name="lockID"></param>
        /// <returns></returns>
        private IRobotService.SiLAReturnValue RunAnyCommand(int reqID, string lockID,
            Func<IExternalDeviceControlable, EventSender, IRobotService.SiLAReturnValue> func,
            string commandName, bool isPassInterlock = false)
        {
            // Any-commands accept a null lock ID and run as non-mandatory. They are refused while
            // a mandatory command runs, but they do not set the busy flag, so several can run at
            // the same time.
            return this.RunTask(reqID, lockID, true, dev =>
            {
                return dev.CheckAnyCommand(isPassInterlock);
            }, (dev, snd) =>
            {
                dev.AnyCommand(func, snd);
            }, commandName,false);
        }

        /// <summary>
        /// 同じような処理が多いので纏めて呼び出す。
        /// </summary>
        private IRobotService.SiLAReturnValue RunTask(int requestID, string lockID, bool islockIDNullOK, 
            Func<SilaDeviceManager, CheckResult> checkact,
            Action<SilaDeviceManager, EventSender> act, 
            string commandName,
            bool isMandatory = true)
        {
            // Shared pipeline for asynchronous commands: build an event sender, check the request,
            // start the action on the thread pool, answer at once, then log the result.
            SilaDeviceManager device;
            EventSender sender;
           
            // A default CheckResult supplies the initial return code; if an exception occurs
            // before the final assignment, the catch overwrites it with EXCEPTION.
            CheckResult chkRes = new CheckResult();
            string continueTask = string.Empty;

            IRobotService.SiLAReturnValue retVal = new IRobotService.SiLAReturnValue()
                { returnCode = (int)chkRes.Code };

            try
            {
                device = SilaDeviceProvider.GetDevice();
                // Without an event receiver client, the sender is created with a null proxy.
                sender = device.EventReceiverServiceClient == null ?
                    new EventSender(null, requestID, lockID) :
                    new EventSender(device.EventReceiverServiceClient.ServiceProxy, requestID, lockID);

                // Each call replaces the manager's current sender, even if its check later fails.
                device.CurrentEventSender = sender;

                chkRes = device.Check(requestID, lockID, isMandatory, islockIDNullOK, checkact);
                if (chkRes.Code == IRobotService.ReturnCodes.Success)
                {
                    // The check can ask for an immediate answer; the action is then skipped and
                    // the check's message becomes the reply text.
                    if (chkRes.isimmedeateryReturn == false)
                    {
                        if (device.IsMandatoryCommandRunning == false)
                        {
                            // The flag is set before the task starts, so a following mandatory or
                            // any-command call sees the device as busy until the finally block
                            // clears it.
                            device.IsMandatoryCommandRunning = isMandatory;
                            //非同期でちょっと待たせる。
                            Task.Run(() =>
                            {
                                try
                                {
                                    act(device, sender);
                                }
                                catch (Exception ex)
                                {
                                    using (var cancellationTokenSource = new CancellationTokenSource())
                                    {
                                        var cancellationToken = cancellationTokenSource.Token;
                                        string errorContinueTask = string.Empty;
                                        // An exception from the action is reported through the
                                        // event sender as DEVICE_ERROR with the exception text.
                                        // Reading .Result makes the background task wait for the
                                        // send to finish.
                                        var ret = sender.SendErrorAsync(
                                            device.ReturnValueMaker.MakeReturnValue(IRobotService.ReturnCodes.DEVICE_ERROR, 
                                                                                    ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString(), 
                                                                                    TimeSpan.Zero), 
                                            cancellationToken, 
                                            (str) => errorContinueTask = str).Result;
                                    }
                                }
                                finally
                                {
                                    // 実行中フラグを落とす
                                    device.IsMandatoryCommandRunning = false;
                                }
                            });

                            // WCF中断用に先にDONE以外の戻り値を返す
                            chkRes.Code = IRobotService.ReturnCodes.RUNNING;
                        }
                        else
                        {
                            //他のマンダトリーコマンドが動作中なので待たせる
                            chkRes.Code = IRobotService.ReturnCodes.DEVICE_BUSY_ERROR;
                            // The busy reply carries this text and DEVICE_BUSY_ERROR, and the
                            // action does not run.
                            continueTask = "mandatory command running.";
                        }
                    }
                    else
                    {
                        continueTask = chkRes.immedeatedyReturnMessage;
                    }
                }
                else
                {
                    continueTask = "check result error, please confirm requestID, lockID, anycommand execution.";
                }

                // The reply combines the final code, the explanatory text (empty after a normal
                // start) and the check's time estimate.
                retVal = device.ReturnValueMaker.MakeReturnValue(chkRes.Code, continueTask, chkRes.Estimate);
            }
            catch (Exception ex)
            {
                retVal.returnCode = (int)IRobotService.ReturnCodes.EXCEPTION;
                retVal.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }

            try
            {
                // A logging failure is swallowed so that it cannot change the reply.
                this.WriteLog("RunTask", commandName, requestID, lockID, ref retVal);
            }
            catch { }

            return retVal;
        }

        #region IService のコマンド
        /// <summary>
        /// サービスが動いているか確認するコマンド
        /// </summary>
        public IRobotService.SiLAReturnValue ServiceCanExecute(ref bool canexecute)
        {
            // Stays false if GetDevice or CanExecuteDevice throws; TryExec then returns EXCEPTION.
            bool tempval = false;
            var retVal = this.TryExec(() =>
            {
                tempval = SilaDeviceProvider.GetDevice().SlaveDevice.CanExecuteDevice();
            }
            );
            canexecute = tempval;

            return retVal;
        }

        /// <summary>
        /// 外部装置を終了させるためのコマンド
        /// </summary>
        public IRobotService.SiLAReturnValue ApplicationExit()
        {
            return this.TryExec(() =>
            {
                // The exit runs on a separate task, so this returns Success as soon as the task is
                // queued, and exceptions inside it never reach TryExec.
                Task.Run(() =>
                {
                    SilaDeviceProvider.GetDevice().SlaveDevice.ApplicationExit();
                });
            }
            );
        }
        /// <summary>
        /// 外部装置によって操作されるアプリケーションのパスを取得する
        /// 引数は"path"
        /// </summary>
        public IRobotService.SiLAReturnValue GetExternalControlArguments(ref string args)
        {
            // Stays empty if reading the arguments throws.
            string tempstr = string.Empty;
            var retVal = this.TryExec(() =>
            {
                tempstr = SilaDeviceProvider.GetDevice().SlaveDevice.GetExternalControlArguments();
            }
            );

            args = tempstr;

            return retVal;
        }

        /// <summary>
        /// サービスがSiLAと通信できるか(生きてるか)確認するコマンド
        /// </summary>
        /// <returns></returns>
        public bool KeepAlive()
        {
            // Answers without touching the device, so it shows only that this service responds.
            return true;
        }
        #endregion

        #region 独自のコマンド
        /// <summary>
        /// 文字列チェック
        /// </summary>
        public IRobotService.SiLAReturnValue CheckURI(string uri)
        {
            // Uses the Func overload of TryExec, so the manager's own reply (INVALID_COMMAND or
            // Success with the URI in the text) is returned as is.
            return this.TryExec(() =>
            {
                SilaDeviceManager mgr = SilaDeviceProvider.GetDevice();
                if (mgr.CheckURI(uri) == false)
                {
                    return mgr.ReturnValueMaker.MakeReturnValue(
                        IRobotService.ReturnCodes.INVALID_COMMAND,
                        "uri[" + uri + "] is not valie uri.",
                        TimeSpan.Zero);
                }
                return mgr.ReturnValueMaker.MakeReturnValue(
                        IRobotService.ReturnCodes.Success,
                        "uri[" + uri + "] is check ok.",
                        TimeSpan.Zero);
            });
        }

        #endregion

        #region プライベート関数
        private IRobotService.SiLAReturnValue TryExec(Action act)
        {
            string message = string.Empty;
            // The initial EXTERNAL_CONTROL_ERROR is always overwritten: with Success if the action
            // completes and with EXCEPTION if it throws.
            IRobotService.SiLAReturnValue error = new IRobotService.SiLAReturnValue()
                    { returnCode = (int)IRobotService.ReturnCodes.EXTERNAL_CONTROL_ERROR };
            try
            {
                act();
                error.returnCode = (int)IRobotService.ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                error.returnCode = (int)IRobotService.ReturnCodes.EXCEPTION;
                error.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }
            return error;
        }
        /// <summary>
        /// When act throws, error is still the initial object, so the EXCEPTION code and message
        /// are set on it.
        /// </summary>
        private IRobotService.SiLAReturnValue TryExec(Func<IRobotService.SiLAReturnValue> act)
        {
            string message = string.Empty;
            IRobotService.SiLAReturnValue error = new IRobotService.SiLAReturnValue()
                    { returnCode = (int)IRobotService.ReturnCodes.EXTERNAL_CONTROL_ERROR };
            try
            {
                error = act();
            }
            catch (Exception ex)
            {
                error.returnCode = (int)IRobotService.ReturnCodes.EXCEPTION;
                error.message = ExceptionUtil.MakeExceptionAndInnerExceptionMessage(ex).ToString();
            }
            return error;
        }

        private void WriteLog(string methodName, string commandName, int requestID, string lockID, ref IRobotService.SiLAReturnValue retval)
        {
            StringBuilder sb = new StringBuilder();
            // Each part ends with ", ". The request ID part is always present, so the trailing two
            // characters can be cut safely.
            if (commandName != null) sb.Append(LocalizeResource.Properties.Resources.WcfRobotService_WriteLog_Command + commandName + ", ");
            sb.Append(LocalizeResource.Properties.Resources.WcfRobotService_WriteLog_RequestID + requestID.ToString() + ", ");
            if (lockID != null) sb.Append(LocalizeResource.Properties.Resources.WcfRobotService_WriteLog_LockID + lockID + ", ");

            string msg = retval.returnCode.ToString();
            try
            {
                // Enum.ToObject also accepts codes that are not defined members, and their
                // ToString gives the number; the catch falls back to the raw number.
                msg = ((IRobotService.ReturnCodes)Enum.ToObject
                    (typeof(IRobotService.ReturnCodes), retval.returnCode)).ToString();
            }
            catch
            {
                msg = retval.returnCode.ToString();
            }
            sb.Append("returnCode:" + msg + ", ");
            // A null or empty message is left out of the log line.
            if (retval.message != null && retval.message != "") sb.Append(LocalizeResource.Properties.Resources.WcfRobotService_WriteLog_Message + retval.message + ", ");
            // Drops the final ", "; e.g. a line ending "returnCode:RUNNING, " becomes
            // "returnCode:RUNNING".
            var msgs = sb.ToString(0, sb.Length - 2);

            Provider.Current.WriteLog(new TraceLog()
            {
                ClassName = this.GetType().ToString(),
                MethodName = methodName,
                Information = msgs,
            });
        }
        #endregion

        /// <summary>
        /// Robot V2
        /// ソフト再起動要求（常に正常終了を返す）
        /// </summary>
        /// <returns></returns>
        public IRobotService.SiLAReturnValue RestartSoftware()
        {
            // Does not touch the device and always returns Success.
            return new IRobotService.SiLAReturnValue()
            {
                returnCode = (int)IRobotService.ReturnCodes.Success
            };
        }

    } // c className
}
