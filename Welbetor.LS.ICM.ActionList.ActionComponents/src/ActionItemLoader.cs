/*
 * Opens or closes the sample loader according to IsOpen and turns its failures into sequence
 * results. A device command error carrying the stage-motor-interlock code is logged and returned
 * as ErrRetry with its error code. Any other device command error raises a stage motor error and
 * aborts the sequence, and other exceptions are rethrown. ErrExec handles the interlock code by
 * showing an alarm with a Retry button and mapping the pressed button to a result.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemLoader : ActionItem
    {
        private bool isOpen;
        private StageModel stageModel;
        private ISampleLoadable deviceSampleLoader;

        /// <summary>
        /// Gets or sets opens from close, or closes from open the sample loader.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }

            set
            {
                isOpen = value;
            }
        }

        public StageModel StageModel
        {
            get
            {
                return this.stageModel;
            }

            set
            {
                this.stageModel = value;
            }
        }

        public ISampleLoadable DeviceSampleLoader
        {
            get
            {
                return this.deviceSampleLoader;
            }

            set
            {
                this.deviceSampleLoader = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionItemLoader()
        {
        }

        /// <summary>
        /// Execution processing.
        /// </summary>
        /// <param name="index">Execution order.</param>
        /// <returns>ExecResult</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                this.DeviceSampleLoader.Exec(this.IsOpen);
            }
            catch (RemoteDeviceBaseCommandException e)
            {
                // Only the interlock code is treated as recoverable; ErrCode in the result comes
                // from e.Result.ErrorCode, a separate field from the ErrorInfo.Code tested here.
                if (e.Result.ErrorInfo.Code == (int)AlarmDefines.StageMotorInterlock)
                {
                    Provider.Current.WriteLog(
                        new HandledException
                        {
                            Information = "Stage motor interlock error has occurred. Continue.",
                            InnerException = e
                        });

                    return new ExecResult
                    {
                        Result = EResult.ErrRetry,
                        ErrCode = e.Result.ErrorCode,
                        OccurredException = e
                    };
                }
                else
                {
                    // The exception message is passed as the dialog argument before the sequence
                    // is aborted.
                    Provider.Current.RaiseError(AlarmDefines.StageMotorError, true, null, null, new[] { e.Message }, null);
                    return new ExecResult
                    {
                        Result = EResult.AbortSequence,
                        ErrCode = e.Result.ErrorCode,
                        OccurredException = e
                    };
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return base.Exec();
        }

        /// <summary>
        /// Error exec.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <returns>ExecResult</returns>
        public override ExecResult ErrExec(int code)
        {
            // Codes other than the interlock return ExecResult.OK without any dialog.
            ExecResult ret = ExecResult.OK;
            if (code == (int)AlarmDefines.StageMotorInterlock)
            {
                // ret reflects the pressed button only if RaiseAlarm invokes the callback before
                // it returns; otherwise OK is returned.
                Provider.Current.RaiseAlarm(
                    (AlarmDefines)code,
                    true,
                    new[] { EDialogButton.Retry },
                    (btn) =>
                    {
                        switch (btn)
                        {
                            // Cancel maps to AbortSequence and Retry to ExecRetry; any other
                            // button leaves the result at OK.
                            case EDialogButton.Cancel:
                                ret = new ExecResult { Result = EResult.AbortSequence };
                                break;
                            case EDialogButton.Retry:
                                ret = new ExecResult { Result = EResult.ExecRetry };
                                break;
                            default:
                                break;
                        }
                    },
                    null,
                    null);
            }

            return ret;
        }
    }
}
