/*
 * Switches the excitation light on or off for each channel that the channel change step has placed
 * in SelectedChannelModel.CurrentChannels. The constructors fix two flags, IsOpen and
 * IsUseShutter, which Exec then turns into device commands. For lasers, Exec drives the beam
 * combiner shutter and, when the laser has no ND filter, its power or intensity. For the lamp, it
 * drives the bright-field power and intensity, and for lasers it records the new emission state in
 * BeamModel. A shutter interlock error comes back as ErrRetry rather than as an exception, and
 * ErrExec then shows an alarm that resolves to a retry or an abort.
 */
using System;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Schema;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// 励起パワー変更シーケンス
    /// </summary>
    public class ActionItemExciterPower : ActionItem
    {
        /// <summary>
        /// 励起パワーのステータスを表す列挙型です。
        /// </summary>
        public enum ExciterPowerStatus
        {
            OFF,
            ON,
        }

        /// <summary>
        /// 機械式シャッタの使用有or無を表す列挙型です。
        /// </summary>
        public enum MechanicalShutter
        {
            UnUse,
            Use,
        }


        /// <summary>
        /// Beams is keyed by ch.LightSource.LightSourceIndex; Exec writes UnderEmission there after
        /// a laser is switched, and clears it to null when a laser or lamp command fails.
        /// </summary>
        private BeamModel beamModel;                            // レーザーモデル
        private IBeam deviceBeamCombiner;                       // デバイス 光源
        private IBrightField deviceBF;                          // デバイス ハロゲンランプ
        private IUtility deviceUtility;                         // デバイス IUtility
        /// <summary>
        /// When false, a laser with an ND filter gets no device command at all from Exec, and only
        /// its UnderEmission record is updated.
        /// </summary>
        private bool isUseShutter;
        /// <summary>
        /// True means switch the light on: shutter 1 rather than 0, legacy power 2 rather than 0,
        /// stored channel power rather than 0 intensity, and lamp power 1 rather than 0.
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// Exec only reads CurrentChannels from this model and never changes the selection.
        /// </summary>
        private SelectedChannelModel channelModel;              // チャンネルモデル

        public BeamModel BeamModel { get { return beamModel; } set { beamModel = value; } }
        public IBeam DeviceBeamCombiner { get { return deviceBeamCombiner; } set { deviceBeamCombiner = value; } }
        public IBrightField DeviceBF { get { return deviceBF; } set { deviceBF = value; } }
        public IUtility DeviceUtility { get { return deviceUtility; } set { deviceUtility = value; } }
        /// <summary>
        /// The setters are public, so the flags chosen by the constructor can be changed before
        /// Exec runs.
        /// </summary>
        public bool IsUseShutter { get { return isUseShutter; } set { isUseShutter = value; } }
        public bool IsOpen { get { return isOpen; } set { isOpen = value; } }
        public SelectedChannelModel ChannelModel { get { return channelModel; } set { channelModel = value; } }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ActionItemExciterPower() : this(ExciterPowerStatus.OFF, MechanicalShutter.UnUse)
        {
        }

        /// <summary>
        /// 励起パワーのステータスを表す列挙型のみを指定するコンストラクタ
        /// </summary>
        public ActionItemExciterPower(ExciterPowerStatus status) : this(status, MechanicalShutter.UnUse)
        {
        }

        /// <summary>
        /// 励起パワーのステータスと機械式シャッタの使用有無を指定するコンストラクタ
        /// </summary>
        public ActionItemExciterPower(ExciterPowerStatus status, MechanicalShutter mechanicalShutter)
        {
            // Any status other than OFF opens the light, and any shutter setting other than UnUse
            // enables shutter control; both flags default to false.
            if (status != ExciterPowerStatus.OFF)
            {
                this.IsOpen = true;
            }

            if (mechanicalShutter != MechanicalShutter.UnUse)
            {
                this.IsUseShutter = true;
            }
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // Only channels selected by the channel change step are switched, so this step depends
            // on CurrentChannels having been filled beforehand.
            foreach (var ch in this.ChannelModel.CurrentChannels)
            {
                // Light sources that are neither Laser nor Lamp are skipped, with no device call
                // and no model change.
                if (ch.LightSource.Type == LightSourceType.Laser)
                {
                    // Device calls use this target's LightSourceIndex, while BeamModel lookups use
                    // ch.LightSource.LightSourceIndex.
                    Laser lightSource = (Laser)ch.LightSource.Target;

                    // With an ND filter, only the shutter is switched and the laser power is not
                    // touched here.
                    if (lightSource.NDFilter != null)
                    {
                        // シャッタ制御
                        if (this.IsUseShutter)
                        {
                            // The shutter command takes 1 to open and 0 to close.
                            int value = this.IsOpen ? 1 : 0;
                            try
                            {
                                // SetSH failures take two paths: a
                                // RemoteDeviceBaseCommandException becomes a returned result, and
                                // any other exception is rethrown after UnderEmission is cleared.
                                this.DeviceBeamCombiner.SetSH(lightSource.LightSourceIndex, value);
                            }
                            catch (RemoteDeviceBaseCommandException remoteDeviceBaseCommandException)
                            {
                                // A shutter interlock error returns ErrRetry without throwing, so
                                // ErrExec can offer a retry; this return also skips the remaining
                                // channels and the UnderEmission update for this one.
                                if (remoteDeviceBaseCommandException.Result.ErrorInfo.Code == (int)AlarmDefines.MTFLOGIC_MTFMEASURE_006)
                                {
                                    // シャッタインターロックエラーの場合は処理を継続する。
                                    Provider.Current.WriteLog(new HandledException()
                                    {
                                        Information = "Shutter interlocked error has occurred. Continue.",
                                        InnerException = remoteDeviceBaseCommandException
                                    });
                                    // The interlock is detected from Result.ErrorInfo.Code, while
                                    // ErrCode in the returned result is filled from
                                    // Result.ErrorCode.
                                    return new ExecResult()
                                    {
                                        Result = EResult.ErrRetry,
                                        ErrCode = remoteDeviceBaseCommandException.Result.ErrorCode,
                                        OccurredException = remoteDeviceBaseCommandException
                                    };
                                }
                                else
                                {
                                    // それ以外は処理継続せず異常終了（シーケンス中止）
                                    return new ExecResult()
                                    {
                                        Result = EResult.AbortSequence,
                                        ErrCode = remoteDeviceBaseCommandException.Result.ErrorCode,
                                        OccurredException = remoteDeviceBaseCommandException
                                    };
                                }
                            }
                            catch (Exception ex)
                            {
                                // UnderEmission is cleared to null on an unexpected error because
                                // the emission state is then unknown.
                                this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = null;
                                // An unexpected error leaves this step as an exception and not as
                                // an ExecResult, so the caller's exception handling decides what
                                // happens next.
                                throw ex;
                            }
                        }
                    }
                    else
                    {
                        // NDフィルタ未設定のレーザはシャッタ制御に加えてSetPowerまたはSetIntensityを使用する
                        try
                        {
                            // シャッタ制御
                            if (this.IsUseShutter)
                            {
                                // This is the same shutter handling as the ND-filter branch; here
                                // an interlock return also skips the power switching below, so the
                                // laser's power is left as it was.
                                int value = this.IsOpen ? 1 : 0;
                                try
                                {
                                    this.DeviceBeamCombiner.SetSH(lightSource.LightSourceIndex, value);
                                }
                                catch (RemoteDeviceBaseCommandException remoteDeviceBaseCommandException)
                                {
                                    // Device command errors that are not the interlock return
                                    // AbortSequence without clearing UnderEmission; only the
                                    // generic catch clears it.
                                    if (remoteDeviceBaseCommandException.Result.ErrorInfo.Code == (int)AlarmDefines.MTFLOGIC_MTFMEASURE_006)
                                    {
                                        // シャッタインターロックエラーの場合は処理を継続する。
                                        Provider.Current.WriteLog(new HandledException()
                                        {
                                            Information = "Shutter interlocked error has occurred. Continue.",
                                            InnerException = remoteDeviceBaseCommandException
                                        });
                                        return new ExecResult()
                                        {
                                            Result = EResult.ErrRetry,
                                            ErrCode = remoteDeviceBaseCommandException.Result.ErrorCode,
                                            OccurredException = remoteDeviceBaseCommandException
                                        };
                                    }
                                    else
                                    {
                                        // それ以外は処理継続せず異常終了（シーケンス中止）
                                        return new ExecResult()
                                        {
                                            Result = EResult.AbortSequence,
                                            ErrCode = remoteDeviceBaseCommandException.Result.ErrorCode,
                                            OccurredException = remoteDeviceBaseCommandException
                                        };
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The rethrown exception is caught again by the outer handler,
                                    // which clears the same UnderEmission a second time and
                                    // rethrows.
                                    this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = null;
                                    throw ex;
                                }
                            }

                            // 光源制御
                            int laserType = this.beamModel.Beams[ch.LightSource.LightSourceIndex].LaserType;
                            // Legacy lasers are switched with SetPower, 2 for on and 0 for off;
                            // other lasers are switched off by setting intensity to 0 and on by
                            // restoring the channel's stored power.
                            if (this.deviceUtility.IsLegacyTypeLaser(laserType) == true)
                            {
                                // Legacy lasers ignore the channel's stored power; only the on or
                                // off level is sent.
                                int power = this.IsOpen ? 2 : 0;
                                this.DeviceBeamCombiner.SetPower(lightSource.LightSourceIndex, power);
                            }
                            else
                            {
                                // For example, opening a channel whose stored Power is 12.5 sends
                                // 12.5, and closing always sends 0 whatever the stored power is.
                                this.DeviceBeamCombiner.SetIntensity(lightSource.LightSourceIndex, this.IsOpen ? (float)ch.LightSource.Power : (float)0);
                            }
                        }
                        catch (Exception ex)
                        {
                            // This handler covers failures from SetPower and SetIntensity, and
                            // also exceptions rethrown by the inner shutter handler.
                            this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = null;
                            throw ex;
                        }
                    }

                    // 状態退避
                    this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = this.IsOpen;
                }
                else if (ch.LightSource.Type == LightSourceType.Lamp)
                {
                    // The lamp is switched only through DeviceBF and has no shutter step, so
                    // IsUseShutter has no effect here.
                    try
                    {
                        if (this.IsOpen)
                        {
                            // Power is switched on before the intensity is set; on closing, power
                            // goes to 0 first and then intensity goes to 0.
                            this.DeviceBF.SetPower(1);
                            // Adding 0.5 before the int cast rounds non-negative powers to the
                            // nearest step: 37.5 becomes 38 and 37.4 becomes 37.
                            this.DeviceBF.SetIntensity((int)(ch.LightSource.Power + 0.5M));
                        }
                        else
                        {
                            this.DeviceBF.SetPower(0);
                            this.DeviceBF.SetIntensity(0);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The bright-field lamp's failure clears UnderEmission through the
                        // channel's LightSourceIndex in BeamModel, so that index must exist in
                        // Beams or this handler itself throws.
                        this.BeamModel.Beams[ch.LightSource.LightSourceIndex].UnderEmission = null;
                        throw ex;
                    }
                }
            }

            // Reached only when no channel returned early, which means every laser or lamp command
            // in the loop succeeded.
            return base.Exec();
        }

        /// <summary>
        /// エラー時の実行処理
        /// シャッタインターロックエラーの場合はアラームを表示し、選択結果に従いリトライまたはシーケンス中止とする。
        /// </summary>
        /// <param name="code">エラーコード</param>
        /// <returns>実行結果</returns>
        public override ExecResult ErrExec(int code)
        {
            // Codes other than the shutter interlock return OK without showing any alarm.
            ExecResult result = ExecResult.OK;
            // Only the interlock code raises an alarm dialog, and the dialog is shown with a
            // single YES button.
            if (code == (int)AlarmDefines.MTFLOGIC_MTFMEASURE_006)
            {
                // YES retries and Cancel aborts the sequence; an unlisted answer leaves the result as
                // OK.
                Provider.Current.RaiseAlarm((AlarmDefines)code, true
                    , new EDialogButton[] { EDialogButton.YES }
                    , diaBtn =>
                    {
                        // The callback assigns to the captured local result, which ErrExec returns
                        // after RaiseAlarm returns.
                        switch (diaBtn)
                        {
                            case EDialogButton.YES:
                                result = new ExecResult()
                                {
                                    Result = EResult.ExecRetry
                                };
                                break;
                            // Cancel is mapped to AbortSequence, although it does not appear in
                            // the button array passed to RaiseAlarm.
                            case EDialogButton.Cancel:
                                result = new ExecResult()
                                {
                                    Result = EResult.AbortSequence
                                };
                                break;
                            default:
                                break;
                        }
                    }
                    , null, null);
            }

            return result;
        }
    }
}
