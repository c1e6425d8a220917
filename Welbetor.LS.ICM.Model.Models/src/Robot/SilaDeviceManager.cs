/*
 * Runs one SiLA device through its main state (StateManager) and, while a command runs, a
 * per-command substate (SubStateManager). Each command is screened by a Check… method, which Check
 * can combine through its checkact delegate with lock and request-ID rules. The matching command
 * method then changes state, calls SlaveDevice when device work is needed, and finishes in
 * AfterAct. AfterAct sends the reply through the EventSender, waits for it, and moves to the
 * caller's success or failure state, throwing InvalidOperationException on failure. StartUp must
 * run first because it creates StateManager, and Reset or LockDevice opens the event-receiver
 * proxy the sender uses. Pause cancels replies still in flight through ctslist, and CommandCount,
 * guarded by lockObject, lets Check and Abort refuse or wait for running commands.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Util.Service;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class SilaDeviceManager : IDisposable
    {
        /// <summary>
        /// SiLAデバイスクラスID
        /// </summary>
        public int DeviceClassID { get; set; }
        /// <summary>
        /// Reset時に更新されたリクエスト番号
        /// </summary>
        public int RequestID { get; private set; }
        /// <summary>
        /// Lock時に更新されたロックID
        /// </summary>
        public string LockID { get; private set; }
        /// <summary>
        /// Device情報機器ID
        /// </summary>
        public string DeviceID { get; private set; }
        /// <summary>
        /// PMSのID
        /// </summary>
        public string PMSID { get; private set; }
        /// <summary>
        /// ロックタイムアウト時間
        /// </summary>
        public TimeSpan LockTimeout { get; private set; }

        /// <summary>
        /// Builds every SiLAReturnValue this class sends or passes to AfterAct. It must be assigned
        /// before any command method runs, because none of them checks it for null.
        /// </summary>
        public ReturnValueMaker ReturnValueMaker { get; set; }
        /// <summary>
        /// 制御対象になるデバイス
        /// </summary>
        public IExternalDeviceControlable SlaveDevice { get; set; }
        /// <summary>
        /// デバイスの状態監視イベント受信者。プロキシ未登録時はnullになる
        /// </summary>
        public ServiceProxyManager<IEventService> EventReceiverServiceClient { get; private set; }
        /// <summary>
        /// デバイスのステータス状態を管理する管理者
        /// </summary>
        public SilaStateManager StateManager { get; private set; }
        /// <summary>
        /// デバイスのサブステータス状態を管理する管理者
        /// </summary>
        public SilaSubStateManager SubStateManager { get; private set; }

        /// <summary>
        /// Assigned only in StartUp, from its first argument.
        /// </summary>
        public Uri InternalServiceUri
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned in StartUp. GetDeviceIdentification appends "?wsdl" to it to build the Wsdl
        /// address.
        /// </summary>
        public Uri ServiceUri
        {
            get;
            private set;
        }

        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 現在伝送中のイベント送信者。nullの場合は何も伝送していない
        /// </summary>
        public EventSender CurrentEventSender { get; set; }
        /// <summary>
        /// デバイスの初期起動時に実行する
        /// </summary>
        public void StartUp(Uri internalUri, Uri serviceUri)
        {
            // This is the only place StateManager is created, so StartUp must come before any
            // other call that reads it. Calling StartUp again builds a fresh manager and
            // subscribes the handlers to that one.
            StateManager = new SilaStateManager();
            StateManager.ResettingEvent += OnResetting;
            StateManager.StanbyEvent += OnStanby;
            StateManager.InitializingEvent += OnInitializing;
            StateManager.IdleEvent += OnIdle;
            StateManager.PauseEvent += OnPause;
            StateManager.InErrorEvent += OnInError;
            StateManager.BusyEvent += OnBusy;
            StateManager.ErrorHandlingEvent += OnErrorHandling;
            // Runs after the handlers are attached, so any event ResetMgr raises already reaches
            // them.
            StateManager.ResetMgr();
            InternalServiceUri = internalUri;
            ServiceUri = serviceUri;
        }
        /// <summary>
        /// ロック状態のチェック
        /// </summary>
        /// <param name="lockID"></param>
        /// <returns></returns>
        private ReturnCodes CheckLockID(string lockID,bool isnullable)
        {
            // With isnullable set, a null or empty lockID is accepted while the device is
            // unlocked. Once it is locked, anything other than the stored LockID, including null,
            // yields Locked.
            if (isnullable)
            {
                //null許容時は空チェックを行わない
                if(IsLocked && lockID != LockID)
                {
                    return ReturnCodes.Locked;
                } else
                {
                    return ReturnCodes.Success;
                }
            }
            // In strict mode an empty or null lock ID is a ParameterError even when the device is
            // unlocked, because this test comes before the lock comparison.
            if (string.IsNullOrEmpty(lockID))
            {
                return ReturnCodes.ParameterError;
            }
            // Example: LockID is "A" and the caller sends "B", giving Locked. When IsLocked is
            // false, any non-empty value passes.
            if (IsLocked && lockID != LockID)
            {
                return ReturnCodes.Locked;
            }
            return ReturnCodes.Success;
        }
        /// <summary>
        /// リクエスト番号のチェック
        /// </summary>
        /// <param name="requestID"></param>
        /// <returns></returns>
        public bool CheckRequestID(int requestID)
        {
            // The upper bound can never fail for an int, so only zero and negative IDs are
            // rejected. For example, 0 or -5 return false and 1 returns true.
            if(requestID >= 1 && requestID <= int.MaxValue)
            {
                return true;
            } else
            {
                return false;
            }
        }
        /// <summary>
        /// デバイスIDのチェック
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        private bool CheckDeviceID(string deviceID)
        {
            // Only null is rejected. An empty string counts as valid, and the value is not
            // compared with DeviceID.
            if(deviceID == null)
            {
                return false;
            } else
            {
                return true;
            }
        }
        /// <summary>
        /// コマンド実行の前提条件をチェック
        /// </summary>
        /// <param name="requestID"></param>
        /// <param name="lockID"></param>
        /// <returns></returns>
        private ReturnCodes CanExecute(int requestID, string lockID, bool islockIDNullOK)
        {
            ReturnCodes code;
            // The lock check runs first. A call with a wrong lock ID and requestID 0 therefore
            // reports Locked rather than INVALID_REQUEST_ID.
            var lockCode = CheckLockID(lockID, islockIDNullOK);
            if (lockCode != ReturnCodes.Success)
            {
                code = lockCode;
            } else if(!CheckRequestID(requestID))
            {
                code = ReturnCodes.INVALID_REQUEST_ID;
            }
            else
            {
                code = ReturnCodes.Success;
            }
            return code;
        }

        #region DebugMethods
        /// <summary>
        /// サブステートの値を設定する（デバッグ用）
        /// </summary>
        /// <param name="state"></param>
        public void Debug_SetSubStateValue(Substate state,Substate? before)
        {
            // The manager created here is for debugging only. It holds one dummy
            // CommandDescription with AnyCommand's name and requestID 1, and it stays until OnIdle
            // drops it or AnyCommand replaces it.
            if (SubStateManager == null)
            {
                //Debug用の操作にのみ使用
                SubStateManager = new SilaSubStateManager();
                SubStateManager.ResetMgr();
                //dummyコマンドの配置＆ステートの追加
                CommandDescription cmdDesc = new CommandDescription()
                {
                    commandName = DEBUG_COMMAND_DESCRI_NAME,
                    currentState = state,
                    dataWaiting = 0,
                    queuePosition = 1,
                    requestID = 1,
                    startedAt = DateTime.Now,
                };
                SubStateManager.CommandDescriptions.Add(cmdDesc);
            }
            //switchを使って、該当するSilaSubStateManagerのイベントを発火する。
            switch (state)
            {
                case Substate.AsynchPaused:
                    // Passing through ResponseWaiting first means the state held before
                    // AsynchPaused is ResponseWaiting. That earlier state is what CheckDoContinue
                    // and DoContinue read as BeforeState to decide how to resume.
                    if (before == Substate.ResponseWaiting)
                    {
                        SubStateManager.ChangeState(this,new RobotStateEventArgs((int)Substate.ResponseWaiting));
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
                    } else if(before == Substate.PauseRequested)
                    {
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
                    } else if (before == null)
                    {
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
                    }
                    break;
                case Substate.InError:
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.InError));
                    break;
                case Substate.PauseRequested:
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
                    break;
                case Substate.ResponseWaiting:
                    // A paused response wait is rebuilt by going PauseRequested, then
                    // AsynchPaused, then back to ResponseWaiting. A before of Processing or null
                    // moves straight to ResponseWaiting.
                    if (before == Substate.AsynchPaused)
                    {
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.ResponseWaiting));
                    }
                    else if (before == null || before == Substate.Processing)
                    {
                        SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.ResponseWaiting));
                    }
                    break;
                default: break;
            }
        }
        /// <summary>
        /// インターロック状態を設定する（デバッグ用）
        /// </summary>
        /// <param name="val"></param>
        public void Debug_SetInterLockValue(bool val)
        {
            // Writes straight to the device. While the value is true, CheckAnyCommand returns
            // ParameterError unless isPassInterlock is set.
            SlaveDevice.IsInterLocked = val;
        }
        /// <summary>
        /// Delay after which the Resetting debug case returns the manager to its initial state.
        /// </summary>
        private readonly TimeSpan DEBUG_RESETING_TIMEOUT = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// resetting時に発行するとステータスイベントの動作確認に使用できる.他いろんな動作確認に使用してください
        /// </summary>
        /// <param name="state"></param>
        public void Debug_SetStateValue(State state)
        {
            //いったん初期化する
            StateManager.ResetMgr();
            // Every case starts from the reset state and walks through each earlier state in order
            // rather than jumping to the target. For example, InError goes Resetting, Standby,
            // Initializing, Idle, Busy, InError.
            switch (state)
            {
                case State.Resetting:

                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    //リセットを完了するかどうか100mSごとの動作確認
                    Task.Run(() => {
                        Stopwatch sw = Stopwatch.StartNew();
                        while (true)
                        {
                            if (sw.Elapsed > DEBUG_RESETING_TIMEOUT)
                            {
                                StateManager.ResetMgr();
                                break;
                            }
                            Thread.Sleep(100);
                        }
                    });
                    break;
                case State.Standby:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    break;
                case State.Initializing:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    break;
                case State.Idle:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Idle));
                    break;
                case State.Busy:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Idle));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Busy));
                    break;
                case State.Paused:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Idle));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Paused));
                    break;
                case State.InError:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Idle));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Busy));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.InError));
                    break;
                case State.ErrorHandling:
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Standby));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Idle));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Busy));
                    StateManager.ChangeState(this, new RobotStateEventArgs((int)State.ErrorHandling));
                    break;
                default:break;
            }
        }
        #endregion
        /// <summary>
        /// Set at the start of LockDevice and cleared by Unlock. CheckLockID compares lock IDs only
        /// while this is true.
        /// </summary>
        public bool IsLocked { get; private set; }

        #region Abort                                                                       
        /// <summary>
        /// Abortする前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckAbort()
        {
            // Abort is allowed only in Busy. Every other state, including Paused and
            // ErrorHandling, gives ConditionNotSatisfied.
            return new CheckResult()
            {
                Code = StateManager.ActiveState.State == State.Busy.ToString() ? ReturnCodes.Success : ReturnCodes.ConditionNotSatisfied,
            };
        }
        /// <summary>
        /// Read and written only through IsMandatoryCommandRunning under lockObject. Reset clears
        /// it.
        /// </summary>
        private bool isMandatoryCommandRunning = false;
        /// <summary>
        /// Abortを含む必須コマンドが実行されているかどうか
        /// </summary>
        public bool IsMandatoryCommandRunning
        {
            get
            {
                lock (lockObject)
                {
                    return isMandatoryCommandRunning;
                }
            }
            set
            {
                lock (lockObject)
                {
                    isMandatoryCommandRunning = value;
                }

            }
        }
        /// <summary>
        /// デバイスをAbortする
        /// </summary>
        public void Abort(EventSender sender)
        {
            // The device abort is issued before the wait, so running commands are waited for only
            // after the device has been told to stop. The loop then blocks this thread in 100 ms
            // steps until CommandCount reaches zero.
            var r = SlaveDevice.Abort();
            while (IsAnyCommandExecuting) //他コマンドの終了を待ちます
            {
                System.Threading.Thread.Sleep(100);
            }
            // The abort result is reported like any command result: success moves to Idle, and
            // failure moves to InError and throws.
            AfterAct(r, sender, State.Idle, State.InError);
        }
        #endregion
        /// <summary>
        /// Shared lock object for commandCount and isMandatoryCommandRunning.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// コマンド実行後の応答送信と状態遷移
        /// </summary>
        /// <returns></returns>
        private void AfterAct(SiLAReturnValue res, EventSender sender,State okState = State.Idle,State errorState = State.InError,bool isContinueProcessing = false)
        {
            // Starts as true, so any path not explicitly marked successful ends in errorState.
            var isError = true;
            string message = string.Empty;
            // While the reply is being sent, the token source sits in ctslist so Pause can cancel
            // it. It is removed in finally before the using block disposes it.
            using (var cts = new CancellationTokenSource())
            {
                Guid key = default(Guid);
                var token = cts.Token;
                try
                {
                    //cancellationTokenを非同期イベント送出終了待機前に寄せておく。（Cancellation対策）
                    ctslist.TryAdd(key, cts);
                    // Success, FinishedWithWarning and a return code equal to TIMEOUT_MS (1000)
                    // all count as a completed command whose answer goes out through
                    // SendResponseAsync. Any other code takes one of the error branches.
                    if (res.returnCode == (int)ReturnCodes.Success || res.returnCode == (int)ReturnCodes.FinishedWithWarning
                        || res.returnCode == TIMEOUT_MS
                        )
                    {
                        // Success is reported as AsynchronousCommandFinished. FinishedWithWarning
                        // or 1000 pass through as the ReturnCodes value with the same number.
                        var retcode = res.returnCode == (int)ReturnCodes.Success ? ReturnCodes.AsynchronousCommandFinished : (ReturnCodes)Enum.ToObject(typeof(ReturnCodes), res.returnCode);
                        // Without a command substate, for example in Initialize, LockDevice or
                        // Pause from Idle, the reply is sent and awaited with no substate change.
                        if (SubStateManager == null)
                        {
                            res = sender.SendResponseAsync(ReturnValueMaker.MakeReturnValue(retcode, res.message, res.duration), token).GetAwaiter().GetResult();

                        }
                        else
                        {
                            // Captured before the send starts, because the transition below, or a
                            // Pause arriving meanwhile, changes the active substate.
                            var before = SubStateManager.ActiveState.State;//切り替え前に保存しておく
                            var sendtask = sender.SendResponseAsync(ReturnValueMaker.MakeReturnValue(retcode, res.message, res.duration), token);
                            // For a fresh result, a command still in Processing moves to
                            // ResponseWaiting after the send starts but before it finishes. That
                            // is the substate in which Pause cancels the send; resumed work
                            // (isContinueProcessing) skips this step.
                            if (!isContinueProcessing)//再開処理でない場合は送出完了を待たずに遷移する
                            {
                                if (before == Substate.Processing.ToString())
                                {
                                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.ResponseWaiting));
                                }
                            }
                            // GetResult blocks until the send finishes. A cancellation or timeout
                            // inside it surfaces here and is routed to the catch blocks below.
                            res = sendtask.GetAwaiter().GetResult();
                        }

                        // At this point success depends on the receiver's reply, not on the device
                        // result. Any reply code other than Success counts as an error.
                        isError = res.returnCode != (int)ReturnCodes.Success;
                        if (isError)
                        {
                            message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_AnswerFromPMS;
                        }

                    }
                    else if (StateManager.ActiveState.State == State.Busy.ToString())
                    {
                        // A failing result while Busy is sent as an error event, and the main
                        // state then passes through ErrorHandling back to Busy. isError stays
                        // true, so the method still ends in errorState and throws.
                        string forward = string.Empty;
                        res = sender.SendErrorAsync(ReturnValueMaker.MakeReturnValue(res.returnCode, res.message, res.duration),
                            token, (st) => { forward = st; }).Result;
                        StateManager.ChangeState(this, new RobotStateEventArgs((int)State.ErrorHandling));
                        message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_RecovErrorableError;
                        StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Busy));
                    }
                    else
                    {
                        // A failing result in any state other than Busy is not sent at all. It
                        // only sets the message for the exception thrown below.
                        message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_ReturnCode;
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout from the send leaves isError true, so errorState is entered and
                    // the exception carries this message.
                    message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_TimeoutEXEC_exception;
                }
                catch (OperationCanceledException)
                {
                    //Pauseにより送信がキャンセルされた場合
                    if (SubStateManager != null)//伝送を中止しているだけ
                    {
                        // A send cancelled while a substate manager exists, as Pause does from
                        // ResponseWaiting, counts as success and leads to okState. Without a
                        // substate manager, the cancellation becomes an error with its own
                        // message.
                        isError = false;
                    }
                    else
                    {
                        message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_SubStateManager;
                    }
                }
                finally
                {
                    try
                    {
                        // Runs on every exit path, so a finished or failed send is not left in
                        // ctslist for a later Pause to cancel. If removal throws, its message
                        // replaces any earlier one.
                        ctslist.TryRemove(key, out CancellationTokenSource q);
                    }
                    catch
                    {
                        message = LocalizeResource.Properties.Resources.EXEC_SliaDevice_TryRemoveError;
                    }                
                }
            }
            // State changes happen only after the token source is disposed. The exception is
            // thrown after errorState is entered, and only when a message was set, so callers see
            // the new state even when this throws.
            if (!isError)
            {
                StateManager.ChangeState(this, new RobotStateEventArgs((int)okState));
            }
            else
            {
                StateManager.ChangeState(this, new RobotStateEventArgs((int)errorState));
                if (!string.IsNullOrEmpty(message))
                {
                    throw new InvalidOperationException(message);
                }
            }
        }
        #region DoContinue
        /// <summary>
        /// DoContinueを実行する前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckDoContinue()
        {
            var result = new CheckResult();
            var state = StateManager.ActiveState.State;
            // Paused can always be resumed. Busy can be resumed only when the substate is
            // AsynchPaused and was reached from PauseRequested or ResponseWaiting, the two paths
            // DoContinue knows how to undo. Busy without a substate manager falls to the last else
            // and is refused.
            if (state == State.Paused.ToString())
            {
                result.Code = ReturnCodes.Success;
            }
            else if (state == State.Busy.ToString() && SubStateManager != null)//コマンドが実行中
            {
                if (SubStateManager.ActiveState.State == Substate.AsynchPaused.ToString())
                {
                    if (SubStateManager.BeforeState.State == Substate.PauseRequested.ToString()
                        || SubStateManager.BeforeState.State == Substate.ResponseWaiting.ToString()
                        )
                    {
                        result.Code = ReturnCodes.Success;
                    }
                    else
                    {
                        result.Code = ReturnCodes.ConditionNotSatisfied;
                    }
                }
                else
                {
                    result.Code = ReturnCodes.ConditionNotSatisfied;
                }
            }
            else
            {
                result.Code = ReturnCodes.ConditionNotSatisfied;
            }
            return result;
        }
        /// <summary>
        /// デバイスの処理を再開する
        /// </summary>
        public void DoContinue(EventSender sender)
        {
            // The resume path is chosen by the substate held before AsynchPaused, not by the
            // active one.
            if (SubStateManager != null)
            {
                var ss = SubStateManager.BeforeState.State;
                // Work paused mid-processing goes back to Processing and the device itself is
                // resumed. isContinueProcessing=true stops AfterAct from switching to
                // ResponseWaiting, and success keeps the main state Busy.
                if (ss == Substate.PauseRequested.ToString()) //処理中に停止した場合は処理を再開
                {
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.Processing));
                    var r = SlaveDevice.DoContinue();
                    AfterAct(r, sender, State.Busy, State.InError,true);
                }
                else if (ss == Substate.ResponseWaiting.ToString())      //Waitingから停止した場合はWaitingに戻す
                {
                    // A response that was waiting to be sent is re-sent as a made-up Success,
                    // which AfterAct reports as AsynchronousCommandFinished. The device is not
                    // called.
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.ResponseWaiting));
                    AfterAct(ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "DoContine OK", TimeSpan.Zero), sender, State.Busy, State.InError,true);
                }
                else
                {
                    throw new InvalidOperationException(string.Format(LocalizeResource.Properties.Resources.EXEC_SliaDevice_DoContinueError, ss));
                }
            }
            else
            {
                // Covers a Paused device with no command substate, as left by Pause from Idle.
                // Only a Success reply is sent, the main state returns to Idle, and SlaveDevice is
                // not called.
                AfterAct(ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "DoContine OK", TimeSpan.Zero), sender,State.Idle,State.InError, true);
            }

        }
        #endregion
        #region GetDeviceIdentification
        /// <summary>
        /// デバイス情報を取得する
        /// </summary>
        public SiLA_DeviceIdentification GetDeviceIdentification(int requestID)
        {
            // Built from fixed interface and class version strings, DeviceClassID, an empty
            // sub-device class list and the SlaveDevice's own fields. When ServiceUri is null, the
            // null-conditional makes the concatenation give just "?wsdl".
            return new SiLA_DeviceIdentification()
            {
                Wsdl = ServiceUri?.ToString() + "?wsdl",
                SiLAInterfaceVersion = "1.2.01",
                SiLADeviceClass = DeviceClassID,
                SiLADeviceClassVersion = "0.3",
                SiLASubDeviceClass = new int[0],
                DeviceManufacturer = SlaveDevice.DeviceManufacturer,
                DeviceName = SlaveDevice.DeviceName,
                DeviceSerialNumber = SlaveDevice.DeviceSerialNumber,
                DeviceFirmwareVersion = SlaveDevice.DeviceFirmwareVersion,
            };
        }
        #endregion
        #region GetStatus                                                                  
        /// <summary>
        /// デバイスのステータスを取得する
        /// </summary>
        /// <returns></returns>
        public State GetStatus()
        {
            // The active state's name is matched against each State member's name. A name that
            // matches none of them leaves the result at Startup.
            var retState = State.Startup;
            string st = StateManager.ActiveState.State;
            foreach (State en in (Enum.GetValues(typeof(State))))
            {
                if (en.ToString() == st)
                {
                    retState = en;
                }
            }
            return retState;
        }
        #endregion
        #region GetSubStatus
        /// <summary>
        /// サブステータスを取得する
        /// </summary>
        /// <returns></returns>
        public CommandDescription[] GetSubStatus()
        {
            CommandDescription[] retstates = null;
            // Returns null in Startup, Standby and Idle, and in any other state when no command
            // substate exists. Otherwise it returns a new array of the current command
            // descriptions.
            switch (GetStatus())
            {
                case State.Startup: break;
                case State.Standby: break;
                case State.Idle: break;
                default: if (SubStateManager != null)
                    {
                        retstates = SubStateManager.CommandDescriptions.ToArray();
                    }
                    break;
            }
            return retstates;
        }
        #endregion
      

        

        #region Initialize                                                                
        /// <summary>
        /// デバイスを初期化する前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckInitialize()
        {
            // Initialization is accepted only from Standby, the state that a successful Reset
            // leads to.
            return new CheckResult()
            {
                Code = StateManager.ActiveState.State == State.Standby.ToString() ? ReturnCodes.Success : ReturnCodes.ConditionNotSatisfied,
            };
        }
        /// <summary>
        /// デバイスを初期化する
        /// </summary>
        public void Initialize(EventSender sender)
        {
            // No device call is made. The state goes to Initializing, a fixed Success result goes
            // through AfterAct, and the device moves to Idle, or to InError if the reply fails.
            StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Initializing));
            var res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "Initialize ok", TimeSpan.Zero);
            AfterAct(res, sender, State.Idle,State.InError, false);
        }
        #endregion
        #region LockDevice
        /// <summary>
        /// Nullを許容する整数値のチェック
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool CheckNullableInt(int? pos)
        {
            // null passes. Otherwise only values from 1 up pass, so 0 or -3 return false and 5
            // returns true.
            bool org = false;
            if (pos != null)
            {
                if (pos >= 1 && pos <= Int32.MaxValue)
                {
                    org = true;
                }
            }
            else
            {
                org = true;//Nullは受け入れる。
            }
            return org;
        }
        /// <summary>
        /// パラメータのチェック。コマンドの個別ロジック。Not null Unique制約以外。
        /// </summary>
        /// <param name="ps"></param>
        public SiLAReturnValue CheckParameter(ParameterSet ps)
        {
            // Command-specific parameter rules belong to the device, and its result is returned
            // unchanged.
            return SlaveDevice.CheckParameter(ps);
        }
        /// <summary>
        /// XMLのチェック
        /// </summary>
        /// <param name="paramxml"></param>
        /// <returns></returns>
        public bool CheckXML(string paramxml)
        {
            // True only for non-empty text that deserializes to a ParameterSet with at least one
            // Parameter. Any exception while deserializing or counting, including from a null
            // Parameter list, gives false.
            bool org = false;
            if (!string.IsNullOrEmpty(paramxml))
            {
                try
                {
                    var obj = IRobotService.Util.DeserializeXML(paramxml, typeof(ParameterSet));
                    if (obj is ParameterSet ret && ret.Parameter.Count() != 0)
                    {
                        org = true;
                    }
                }
                catch { }
            }
            return org;
        }
        /// <summary>
        /// URLのチェック
        /// </summary>
        /// <param name="uristr"></param>
        /// <returns></returns>
        public bool CheckURI(string uristr)
        {
            Uri dummy = null;
            return Uri.TryCreate(uristr, UriKind.Absolute, out dummy);
        }
        /// <summary>
        /// Durationの型チェック
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool CheckDuration(string data)
        {
            // An empty or null timeout is allowed. Anything else must parse as a duration string.
            if (string.IsNullOrEmpty(data))
            {
                return true;
            }
            TimeSpan dummy = TimeSpan.Zero;
            return IRobotService.Util.TryConvertFromDurationString(data, out dummy);
        }
        /// <summary>
        /// デバイスのロックを行う前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckLockDevice(string eventReceiverURI, string timeout)
        {
            // Parameters are checked before state, so a bad URI reports ParameterError even when
            // the state would also refuse. The lock itself is allowed only in Standby or
            // ErrorHandling.
            var result = new CheckResult();
            if (!CheckURI(eventReceiverURI))
            {
                result.Code = ReturnCodes.ParameterError;
            }
            else if (!CheckDuration(timeout))
            {
                result.Code = ReturnCodes.ParameterError;
            }

            else
            {
                string state = StateManager.ActiveState.State;
                result.Code = (state == State.Standby.ToString() || state == State.ErrorHandling.ToString())
                    ? ReturnCodes.Success : ReturnCodes.ConditionNotSatisfied;
            }

            return result;
        }
        /// <summary>
        /// デバイスをLockする
        /// </summary>
        public void LockDevice(string lockTimeout, string eventReceiverURI, string PMSId, EventSender sender)
        {
            // The steps run in this order: mark the device locked, open the event proxy for the
            // receiver URI, drop any earlier timer, read the timeout, start a one-shot timer, then
            // store the sender's lock ID.
            IsLocked = true;
            SetProxy(eventReceiverURI,sender);
            //1.既存のLockタイマーを破棄する。
            DisposeLockTimer();
            //2.LockTimeoutを設定
            LockTimeout = IRobotService.Util.ConvertFromDurationString(lockTimeout);
            //3.LockタイムアウトTimerのスタート
            TimerCallback action = (obj) =>
            {
                // When the timer fires, Unlock runs on a thread-pool thread. It clears the lock
                // without sending any reply or changing state.
                Unlock();
            };
            // A zero timeout starts no timer, so the lock lasts until UnlockDevice. A timeout that
            // converts to 30 s calls Unlock once, 30 s later, because the period is infinite.
            if (LockTimeout != TimeSpan.Zero)
            {
                locktimer = new System.Threading.Timer(action, null, LockTimeout, System.Threading.Timeout.InfiniteTimeSpan);
            }
            // The lock ID comes from the sender, not from a parameter. CheckLockID compares later
            // calls against it.
            LockID = sender.LockID;
            var res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "LockDevice ok", TimeSpan.Zero);
            // Locking never changes the main state: both the success and the failure target are
            // the current state, ErrorHandling or Standby. A failed reply still throws.
            if (StateManager.ActiveState.State == State.ErrorHandling.ToString())
            {
                AfterAct(res, sender, State.ErrorHandling, State.ErrorHandling,false);
            }
            else
            {
                AfterAct(res, sender, State.Standby, State.Standby, false);
            }
           
        }
        /// <summary>
        /// Stops a running lock timer without disposing it, so it cannot fire Unlock later. A null
        /// timer is ignored.
        /// </summary>
        private void InfiniteLockTimer()
        {
            if(locktimer!= null)
            {
                locktimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }
        #endregion
        #region Pause
        /// <summary>
        /// デバイスをPauseする前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckPause()
        {
            string data = StateManager.ActiveState.State;
            CheckResult result = new CheckResult();
            // Idle can be paused by moving straight to Paused.
            if (data == State.Idle.ToString())
            {
                result.Code = ReturnCodes.Success;
            } else if(data == State.ErrorHandling.ToString() || (data == State.Busy.ToString() && SubStateManager != null && SubStateManager.ActiveState.State == Substate.AsynchPaused.ToString()))
            {
                // ErrorHandling, or a command already in AsynchPaused, is reported as success with
                // isimmedeateryReturn and its message set.
                result.Code = ReturnCodes.Success;
                //エラーハンドリング中の即時Returnはプロトコルで明記されていないため、詳細グレーゾーンな部分は独自処理になる。
                result.isimmedeateryReturn = true;
                result.immedeatedyReturnMessage = "Pause returns immediatley with Code 1.";
            }
            else if (data == State.Busy.ToString() && SubStateManager != null)
            {
                // Inside a running command only Processing can be paused. ResponseWaiting or any
                // other substate is refused here, as is Busy without a substate manager.
                if(SubStateManager.ActiveState.State == Substate.Processing.ToString())
                {
                    result.Code = ReturnCodes.Success;
                }
                else
                {
                    result.Code = ReturnCodes.ConditionNotSatisfied;
                }
            }
            else
            {
                result.Code = ReturnCodes.ConditionNotSatisfied;
            }
            return result;
        }
        /// <summary>
        /// デバイスをPauseする
        /// </summary>
        public void Pause(EventSender sender)
        {
            string data = StateManager.ActiveState.State;
            // Pausing from Idle sends a Success reply and moves to Paused.
            if (data == State.Idle.ToString())
            {
                var res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "Pause OK", TimeSpan.Zero);
                AfterAct(res, sender, State.Paused, State.InError);
            }
            else if (data == State.Busy.ToString())//Busy相当    
            {
                // Reads SubStateManager without a null test, relying on CheckPause having passed
                // this Busy case only when a substate manager exists.
                string processingState = SubStateManager.ActiveState.State;
                if (processingState == Substate.Processing.ToString())//デバイスを停止
                {
                    // The substate passes PauseRequested before the device is paused and
                    // AsynchPaused after it. That sequence is what CheckDoContinue and DoContinue
                    // read when resuming with the device.
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
                    var r = SlaveDevice.Pause();
                    SubStateManager.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
                    AfterAct(r, sender, State.Busy, State.InError);
                }
                else if (processingState == Substate.ResponseWaiting.ToString())//送信待ちをキャンセルしSuccessとして返却
                {
                    // Cancelling every registered token source stops the reply another AfterAct is
                    // still sending. That AfterAct's OperationCanceledException handler counts the
                    // cancellation as success while a substate manager exists.
                    foreach(var cts in ctslist)
                    {
                        cts.Value.Cancel();
                    }
                    var res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "Pause OK", TimeSpan.Zero);
                    SubStateManager.ChangeState(this,new RobotStateEventArgs((int)Substate.AsynchPaused));
                    AfterAct(res, sender, State.Busy, State.InError);
                   
                }
                else
                {
                    // Any other substate is refused with an exception that names it.
                    throw new InvalidOperationException(string.Format(LocalizeResource.Properties.Resources.EXEC_SliaDevice_InvalidPauseSub,processingState));
                }

            }
            else
            {
                // Main states other than Idle and Busy, ErrorHandling included, end here with an
                // exception naming the state.
                throw new InvalidOperationException(string.Format(LocalizeResource.Properties.Resources.EXEC_SliaDevice_InvalidPause, data));
            }
        }
        #endregion
        #region Reset                                                                   
        /// <summary>
        /// デバイスをリセットする前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckReset(string deviceID, string eventReceiverURI, string timeout)
        {
            var result = new CheckResult();
            // The order of tests decides which error wins: a null deviceID reports DeviceNotFound
            // before any URI or timeout problem. Reset is allowed from every state except
            // Resetting itself.
            if (!CheckDeviceID(deviceID)){
                result.Code = ReturnCodes.DeviceNotFound;
            } else if (!CheckURI(eventReceiverURI))
            {
                result.Code = ReturnCodes.ParameterError;
            }
            else if (!CheckDuration(timeout))
            {
                result.Code = ReturnCodes.ParameterError;
            }
            else if (StateManager.ActiveState.State == State.Resetting.ToString())
            {
                result.Code = ReturnCodes.ConditionNotSatisfied;
            }
            else
            {
                result.Code = ReturnCodes.Success;
            }
            //デバイスのシリアルナンバーのチェックは行わない。
            return result;
        }
        /// <summary>
        /// URIのステータスイベント受信プロキシを設定
        /// </summary>
        /// <param name="uri"></param>
        private void SetProxy(string uri,EventSender sender)
        {
            // The empty using block disposes any earlier client before a new one replaces it, so
            // each Reset or LockDevice leaves only one client held.
            if(EventReceiverServiceClient != null)
            {
                using (EventReceiverServiceClient) { }
            }
            EventReceiverServiceClient = new ServiceProxyManager<IEventService>()
            {
                Address = uri,
                // The scheme picks the binding: the ExternalController hands its net.pipe host, a scheduler http or net.tcp.
                BindingMode = uri.StartsWith("net.pipe:") ? Util.Service.BindingCreator.BindingMode.NetNamedPipe
                    : uri.StartsWith("net.tcp:") ? Util.Service.BindingCreator.BindingMode.Tcp : Util.Service.BindingCreator.BindingMode.BasicHttp
            };
            // The client connects, and its service proxy is then handed to the sender.
            EventReceiverServiceClient.Connect();
            sender.Proxy = EventReceiverServiceClient.ServiceProxy;
            // The keep-alive reads EventReceiverServiceClient and DeviceID when it runs, not when
            // it is set. After Reset it therefore uses the device ID that Reset stores right after
            // this call.
            EventReceiverServiceClient.KeepAliveAct = () => {
                EventReceiverServiceClient.ServiceProxy.StatusEvent(DeviceID, ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "Status event from the device for keeping alive this connection.", TimeSpan.Zero), string.Empty);
            };
        }
        /// <summary>
        /// デバイスをResetする
        /// </summary>
        public void Reset(string eventReceiverUri,string deviceID,string pmsId,bool issimulationMode,EventSender sender)
        {
            //ステートをリセットしてからリセット中に変更
            StateManager.ResetMgr();
            // earlier and later hold the state names just after ResetMgr and just after the switch
            // to Resetting. Both go into the reply message, e.g. "Reset ok,<initial>,Resetting".
            string earlier = StateManager.ActiveState.State;
            StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Resetting));
            string later = StateManager.ActiveState.State;    
            SetProxy(eventReceiverUri,sender);
            // The sender's request ID becomes RequestID, which AnyCommand stamps on its command
            // description.
            RequestID = sender.RequestID;
            DeviceID = deviceID;
            PMSID = pmsId;
            // Clearing the mandatory flag and CommandCount means Check and Abort see no running
            // commands after a reset. The lock state and lock timer are kept.
            IsMandatoryCommandRunning = false;
            CommandCount = 0;
            SiLAReturnValue res;
            res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "Reset ok," + earlier + "," + later, TimeSpan.Zero);
            // Success moves to Standby, where Initialize, LockDevice and UnlockDevice become
            // allowed.
            AfterAct(res, sender,State.Standby,State.InError,false);
        }
        #endregion
        #region UnlockDevice                                                               
        /// <summary>
        /// デバイスのロック解除を行う前に呼ばれる前提条件を確認するメソッド
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckUnlockDevice()
        {
            // Same state rule as locking: only Standby or ErrorHandling.
            string state = StateManager.ActiveState.State;
            return new CheckResult()
            {
                Code = (state == State.Standby.ToString() || state == State.ErrorHandling.ToString())
                    ? ReturnCodes.Success : ReturnCodes.ConditionNotSatisfied,
            };
        }
        /// <summary>
        /// ロックを解除する
        /// </summary>
        public void UnlockDevice(EventSender sender)
        {
            // The lock is cleared before the reply is sent. As in LockDevice, the state stays
            // Standby or ErrorHandling whether or not the reply succeeds.
            Unlock();
            var res = ReturnValueMaker.MakeReturnValue(ReturnCodes.Success, "UnlockDevice OK", TimeSpan.Zero);
            if (StateManager.ActiveState.State == State.ErrorHandling.ToString())
            {
                AfterAct(res, sender, State.ErrorHandling, State.ErrorHandling,false);
            }
            else
            {
                AfterAct(res, sender, State.Standby, State.Standby,false);
            }
        }
        /// <summary>
        /// デバイスのロック解除を行う
        /// </summary>
        private void Unlock()
        {
            // Shared by UnlockDevice and the lock timer callback. The timer is only stopped here;
            // DisposeLockTimer disposes it later.
            LockID = null;
            LockTimeout = TimeSpan.Zero;
            InfiniteLockTimer();
            IsLocked = false;
        }
        #endregion
        #region Check
        /// <summary>
        /// デバイスのチェックを行うメソッド。これは他クラスからの独立性を維持するため。
        /// </summary>
        /// <param name="requestID"></param>
        /// <param name="lockID"></param>
        /// <param name="ismandatory"></param>
        /// <param name="islockIDNullOK"></param>
        /// <param name="checkact"></param>
        /// <returns></returns>
        public CheckResult Check(int requestID, string lockID, bool ismandatory, bool islockIDNullOK, Func<SilaDeviceManager, CheckResult> checkact)
        {
            var coincidenceckresult = new CheckResult();
            // Runs in three stages, each only if the one before gave Success: lock and request ID,
            // then the command's own checkact, then the queue rules for non-mandatory commands.
            coincidenceckresult.Code = CanExecute(requestID, lockID, islockIDNullOK);
            if (coincidenceckresult.Code == ReturnCodes.Success)//requestIDのチェック
            {
                coincidenceckresult = checkact(this);
                if (coincidenceckresult.Code == ReturnCodes.Success)
                {
                    // Mandatory commands pass as soon as checkact succeeds, even during a pause or
                    // while other commands run.
                    if (ismandatory)//必須コマンドはCheckのチェックを通過した時はスルー
                    {
                        coincidenceckresult.Code = ReturnCodes.Success;
                    }
                    else if (SubStateManager != null)
                    {
                        // When a substate manager exists, a non-mandatory command is refused with
                        // ConditionNotSatisfied while a command is paused or being paused. It gets
                        // CommandRejected while CommandCount is above zero, so a second command
                        // sent during AnyCommand's Processing is rejected. Without a manager,
                        // checkact's Success stands.
                        var state = SubStateManager.ActiveState.State;
                        if (state == Substate.AsynchPaused.ToString() || state == Substate.PauseRequested.ToString())
                        {
                            coincidenceckresult.Code = ReturnCodes.ConditionNotSatisfied;
                        }
                        else if (IsAnyCommandExecuting)
                        {
                            coincidenceckresult.Code = ReturnCodes.CommandRejected;
                        }
                        else
                        {
                            coincidenceckresult.Code = ReturnCodes.Success;
                        }
                    }
                }
            }
            return coincidenceckresult;
        }
        /// <summary>
        /// 非必須コマンドが呼ばれるかのチェックを行う。
        /// </summary>
        /// <returns></returns>
        public CheckResult CheckAnyCommand(bool isPassInterlock = false)
        {

            // Non-mandatory commands need Idle or Busy. A passing result is then turned into
            // ParameterError while the device reports an interlock, unless isPassInterlock is set.
            var state = StateManager.ActiveState.State;
            var consCheck = new CheckResult();
            consCheck.Code = (state == State.Idle.ToString() || state == State.Busy.ToString())
            ? ReturnCodes.Success : ReturnCodes.ConditionNotSatisfied;
            var commandCheck = consCheck;
            if (commandCheck.Code == ReturnCodes.Success && !isPassInterlock)//必須コマンド以外がInterLock中に実行された。
            {
                if (SlaveDevice.IsInterLocked)
                {
                    commandCheck.Code = ReturnCodes.ParameterError;
                }
            }
            return commandCheck;

        }
        #endregion
        #region Any command                                                              
        /// <summary>
        /// コマンドが実行中かどうか
        /// </summary>
        private bool IsAnyCommandExecuting
        {
            get
            {
                // True while at least one AnyCommand call is between its increment and its
                // finally. Reset can also set the count to zero.
                return CommandCount > 0;
            }
        }

        /// <summary>
        /// 実行コマンドのカウント数
        /// </summary>
        public int CommandCount 
        {
            get
            {
                lock (lockObject)
                {
                    return commandCount;
                }               
            }
            set
            {
                lock (lockObject)
                {
                    commandCount = value;
                }
            }
        }
        /// <summary>
        /// Backing field, read and written only through CommandCount under lockObject.
        /// </summary>
        private int commandCount;
        /// <summary>
        /// 非必須コマンドを実行する
        /// </summary>
        public void AnyCommand(Func<IExternalDeviceControlable, EventSender, SiLAReturnValue> func, EventSender sender)
        {
            SiLAReturnValue res = ReturnValueMaker.MakeReturnValue(ReturnCodes.NoData, "AnyCommand Unexecuted", TimeSpan.Zero);
            try
            {
                // Counted before anything else, so Check and Abort see the command as running from
                // the start. finally releases the count even when func or AfterAct throws.
                CommandCount++; //並列に実行される前にカウントしておく
                // Each call enters Busy and gets a fresh substate manager that replaces any
                // earlier one. That manager holds one description whose currentState is its
                // initial substate.
                StateManager.ChangeState(this, new RobotStateEventArgs((int)State.Busy));
                SubStateManager = new SilaSubStateManager();
                SubStateManager.ResetMgr();
                // If the state name does not parse, retst keeps Substate's default value.
                Enum.TryParse<Substate>(SubStateManager.ActiveState.State, out var retst);
                CommandDescription cmdDesc = new CommandDescription()
                {
                    commandName = DEBUG_COMMAND_DESCRI_NAME,
                    currentState = retst,
                    dataWaiting = 0,
                    queuePosition = 1,
                    requestID = RequestID,
                    startedAt = DateTime.Now,
                };
                SubStateManager.CommandDescriptions.Add(cmdDesc);

                // func runs the device work on this thread. Meanwhile Pause can move the substate,
                // and Check and CheckPause read it.
                res = func(SlaveDevice, sender);



                // Success returns to Idle, whose handler OnIdle drops the substate manager and
                // clears ctslist. A failure goes to InError and throws, and finally still
                // decrements the count.
                AfterAct(res, sender, State.Idle, State.InError);
            }
            finally
            {
                CommandCount--;
            }
        }
        #endregion
        #region StateManagerのたち上げメソッド
        /// <summary>
        /// The handlers below are subscribed in StartUp. Only OnIdle does any work.
        /// </summary>
        private void OnResetting(object sender, RobotStateEventArgs args)
        {
        }
        private void OnStanby(object sender, RobotStateEventArgs args)
        {
        }
        private void OnInitializing(object sender, RobotStateEventArgs args)
        {
        }
        private void OnIdle(object sender, RobotStateEventArgs args)
        {
            // Reaching Idle ends any command: pending token sources are forgotten and the substate
            // manager is dropped. Until the next AnyCommand, GetSubStatus returns null and Check
            // skips its substate rules.
            ctslist.Clear();
            SubStateManager = null;//サブレベルのステート削除
        }
        private void OnPause(object sender, RobotStateEventArgs args)
        {
        }
        private void OnInError(object sender, RobotStateEventArgs args)
        {
        }
        private void OnBusy(object sender, RobotStateEventArgs args)
        {
        }

        private void OnErrorHandling(object sender, RobotStateEventArgs args)
        {
        }
        #endregion
        #region dispose
        /// <summary>
        /// lockタイマーを破棄
        /// </summary>
        private void DisposeLockTimer()
        {
            if (locktimer!= null)
            {
                // The timer is stopped before it is disposed, so no Unlock callback is scheduled
                // afterward. The field is then nulled, so a second call does nothing.
                using(locktimer)
                {
                    InfiniteLockTimer();
                }
                locktimer = null;
            }
        }
        private System.Threading.Timer locktimer;
        /// <summary>
        /// EventReceiverServiceClientを破棄
        /// </summary>
        private void DisposeEventReceiverServiceClient()
        {
            if (EventReceiverServiceClient != null)
            {
                // The empty using block disposes the client. Nulling the property makes repeated
                // calls do nothing.
                using (EventReceiverServiceClient) { }
                EventReceiverServiceClient = null;
            }
        }
        /// <summary>
        /// Command name used both for the debug description and for every real AnyCommand
        /// description, so GetSubStatus shows "AnyCommand" either way.
        /// </summary>
        private const string DEBUG_COMMAND_DESCRI_NAME = "AnyCommand";

        /// <summary>
        /// Releases the lock timer and the event-receiver client. The state managers and ctslist
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            DisposeLockTimer();
            DisposeEventReceiverServiceClient();
        }
        #endregion
        /// <summary>
        /// タイムアウト時間
        /// </summary>
        private const int TIMEOUT_MS = 1000;

        /// <summary>
        /// Token sources of replies currently being sent. AfterAct adds and removes its own, Pause
        /// cancels all of them, and OnIdle clears the map.
        /// </summary>
        ConcurrentDictionary<Guid, CancellationTokenSource> ctslist = new ConcurrentDictionary<Guid, CancellationTokenSource>();
    }

}
