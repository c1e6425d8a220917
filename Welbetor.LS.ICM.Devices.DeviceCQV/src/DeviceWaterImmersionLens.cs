/*
 * Controls a water immersion objective lens unit over a serial link by turning each get or set
 * call into a command string and sending it through the base class. Each command string is built
 * from a keyword, a channel and any values. Getters and setters come in pairs that share a
 * keyword, such as SETUP, FILLSTATE or SYRVOL, so a value written by a setter is read back with
 * the same keyword and channel. Channels come from enum values cast to int (a lens or a syringe),
 * or are fixed at 1 for unit-wide settings. The setup and action-mode calls pass a five-minute
 * timeout, while all other calls use the overloads without a timeout argument. The only state kept
 * locally is a flag recording that a non-NONE action mode has been requested.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    public class DeviceWaterImmersionLens : MiscDeviceBase, IWaterImmersionLens
    {
        /// <summary>
        /// Becomes true the first time SetActionMode is asked for any mode other than NONE; nothing
        /// in this class clears it, so only the public setter can reset it.
        /// </summary>
        private bool historyOfWaterSuply;
        protected override string DeviceID
        {
            // Fixed identifier string this unit hands to the base class through the DeviceID
            // override.
            get { return "WIL_"; }
        }
        /// <summary>
        /// Lets callers read the flag and also clear it, since SetActionMode only ever sets it.
        /// </summary>
        public bool HistoryOfWaterSuply
        {
            get { return historyOfWaterSuply; }
            set { historyOfWaterSuply = value; }
        }

        /// <summary>
        /// 300 × 1000 = 300000 ms; passed only by GetSetupState, SetSetupState and SetActionMode,
        /// the calls here that give an explicit timeout.
        /// </summary>
        private int specific_timeout_ms = 300 * 1000; // 5分間

        public DeviceWaterImmersionLens( RemoteDeviceSerial remoteDevice )
            : base( remoteDevice )
        {
        }

        /// <summary>
        /// 水浸対物レンズ セットアップ状態の取得
        /// </summary>
        public WILCondition GetSetupState()
        {
            // Setup is unit-wide, so the channel is fixed at 1.
            var commandStr = CombineGetCommandStr( "SETUP", 1 );
            // The integer reply is cast to WILCondition without a range check, so a code with no
            // matching name comes back as an unnamed enum value; the same holds for every enum
            // cast on a reply in this class.
            return (WILCondition)GetParameterWithTimeout( commandStr, specific_timeout_ms );
        }

        /// <summary>
        /// 水浸対物レンズ セットアップ状態の設定
        /// </summary>
        public void SetSetupState( WILCondition condition )
        {
            // The enum is sent as its underlying integer, so the device's codes must match
            // WILCondition's numeric values.
            var commandStr = CombineSetCommandStr( "SETUP", 1, (int)condition );
            SetParameter( commandStr, specific_timeout_ms );
        }

        /// <summary>
        /// 水浸対物レンズ セットアップ自動制御設定の取得
        /// </summary>
        public OnOff GetAutoSetupState()
        {
            var commandStr = CombineGetCommandStr( "AUTOSETUP", 1 );
            // Uses the overload without a timeout, unlike the SETUP pair above.
            return (OnOff)GetParameter( commandStr );
        }

        /// <summary>
        /// 水浸対物レンズ セットアップ自動制御設定の設定
        /// </summary>
        public void SetAutoSetupState( OnOff autoSetup )
        {
            var commandStr = CombineSetCommandStr( "AUTOSETUP", 1, (int)autoSetup );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 水浸対物レンズ 動作モードの設定
        /// </summary>
        public void SetActionMode( WIL objLens, WILActionMode actionMode )
        {
            // The flag is raised before the command is sent, so it stays true even if sending does
            // not complete; the second test only avoids rewriting a value that is already true.
            if( actionMode != WILActionMode.NONE && !historyOfWaterSuply )
            {
                historyOfWaterSuply = true;
            }

            // The lens selects the channel and the mode is the single value; for example, a lens
            // cast to 2 with a mode cast to 1 sends CTRLMODE on channel 2 with value 1.
            var commandStr = CombineSetCommandStr( "CTRLMODE", (int)objLens, (int)actionMode );
            SetParameter( commandStr, specific_timeout_ms );
        }

        /// <summary>
        /// 水浸対物レンズ 動作状態の取得
        /// </summary>
        public WILState GetState( WIL objLens )
        {
            // FILLSTATE is addressed per WIL lens, unlike SETUP, AUTOSETUP and EJECTOR, which
            // always use channel 1.
            var commandStr = CombineGetCommandStr( "FILLSTATE", (int)objLens );
            return (WILState)GetParameter( commandStr );
        }

        /// <summary>
        /// 水浸対物レンズ 動作状態の制御
        /// </summary>
        public void SetState( WIL objLens, WILState state )
        {
            var commandStr = CombineSetCommandStr( "FILLSTATE", (int)objLens, (int)state );
            SetParameter( commandStr );
        }

        /// <summary>
        /// シリンジポジションのリセット閾値の取得
        /// </summary>
        public int GetPositionResetThreshold( Syringe syringe )
        {
            // The syringe is the channel and the threshold comes back as the raw integer; no unit
            // or range is applied here.
            var commandStr = CombineGetCommandStr( "SYRRSTTHRESH", (int)syringe );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// シリンジポジションのリセット閾値の設定
        /// </summary>
        public void SetPositionResetThreshold( Syringe syringe, int resetThreshold )
        {
            var commandStr = CombineSetCommandStr( "SYRRSTTHRESH", (int)syringe, resetThreshold );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 水潅流時間間隔の取得
        /// </summary>
        public int GetWateringTimeInterval( WILMgnification lens )
        {
            // FILLINTVL, EJECTINTVL and EJECTDURAT are keyed by WILMgnification rather than by the
            // WIL lens used for CTRLMODE and FILLSTATE.
            var commandStr = CombineGetCommandStr( "FILLINTVL", (int)lens );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 水潅流時間間隔の設定
        /// </summary>
        public void SetWateringTimeInterval( WILMgnification lens, int interval )
        {
            // The interval is sent unchanged; any range limit is left to the device.
            var commandStr = CombineSetCommandStr( "FILLINTVL", (int)lens, interval );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 排水時間間隔の取得
        /// </summary>
        public int GetWaterDisposalTimeInterval( WILMgnification lens )
        {
            var commandStr = CombineGetCommandStr( "EJECTINTVL", (int)lens );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 排水時間間隔の設定
        /// </summary>
        public void SetWaterDisposalTimeInterval( WILMgnification lens, int interval )
        {
            var commandStr = CombineSetCommandStr( "EJECTINTVL", (int)lens, interval );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 排水時間の取得
        /// </summary>
        public int GetWaterDisposalDurations( WILMgnification lens )
        {
            var commandStr = CombineGetCommandStr( "EJECTDURAT", (int)lens );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 排水時間の設定
        /// </summary>
        public void SetWaterDisposalDurations( WILMgnification lens, int durations )
        {
            // The duration goes out as given, on the same lens channel that
            // GetWaterDisposalDurations reads.
            var commandStr = CombineSetCommandStr( "EJECTDURAT", (int)lens, durations );
            SetParameter( commandStr );
        }

        /// <summary>
        /// シリンジの動作量の取得
        /// </summary>
        public int GetSyringeMovement( Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode )
        {
            // The extra parameters follow the syringe channel in a fixed order, lens then action
            // mode; SetSyringeMovement adds its value as a third entry, so reads and writes
            // address the same slot.
            var paramList = new List<int>();
            paramList.Add( (int)lens );
            paramList.Add( (int)actionMode );

            var commandStr = CombineGetCommandStr( "SYRVOL", (int)syringe, paramList );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// シリンジの動作量の設定
        /// </summary>
        public void SetSyringeMovement( Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode, int movement )
        {
            var paramList = new List<int>();
            paramList.Add( (int)lens );
            paramList.Add( (int)actionMode );
            // The movement must be added last, after lens and mode, to match the layout
            // GetSyringeMovement reads.
            paramList.Add( movement );

            var commandStr = CombineSetCommandStr( "SYRVOL", (int)syringe, paramList );
            SetParameter( commandStr );
        }

        /// <summary>
        /// シリンジの目標速度の取得
        /// </summary>
        public MotorSpeed GetSyringeSpeed( Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode )
        {
            // Same lens-then-mode layout as SYRVOL, with the reply cast to MotorSpeed.
            var paramList = new List<int>();
            paramList.Add( (int)lens );
            paramList.Add( (int)actionMode );

            var commandStr = CombineGetCommandStr( "SYRSPEED", (int)syringe, paramList );
            return (MotorSpeed)GetParameter( commandStr );
        }

        /// <summary>
        /// シリンジの目標速度の設定
        /// </summary>
        public void SetSyringeSpeed( Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode, MotorSpeed speed )
        {
            var paramList = new List<int>();
            paramList.Add( (int)lens );
            paramList.Add( (int)actionMode );
            // The speed is sent as its enum's integer value and must come after lens and mode.
            paramList.Add( (int)speed );

            var commandStr = CombineSetCommandStr( "SYRSPEED", (int)syringe, paramList );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 水浸対物レンズ ループ回数の取得
        /// </summary>
        public int GetLoopCount( WILMgnification lens, WILSyringeActionMode actionMode )
        {
            // Here the lens is the channel and the action mode is the one extra parameter;
            // SetLoopCount places the count after the mode.
            var commandStr = CombineGetCommandStr( "CTRLLOOP", (int)lens, (int)actionMode );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 水浸対物レンズ ループ回数の設定
        /// </summary>
        public void SetLoopCount( WILMgnification lens, WILSyringeActionMode actionMode, int loopCount )
        {
            var commandStr = CombineSetCommandStr( "CTRLLOOP", (int)lens, (int)actionMode, loopCount );
            SetParameter( commandStr );
        }

        /// <summary>
        /// ループ時間間隔の取得
        /// </summary>
        public int GetLoopTimeInterval( WILMgnification lens, WILSyringeActionMode actionMode )
        {
            // LOOPINTVL uses the same lens channel plus mode addressing as CTRLLOOP.
            var commandStr = CombineGetCommandStr( "LOOPINTVL", (int)lens, (int)actionMode );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// ループ時間間隔の設定
        /// </summary>
        public void SetLoopTimeInterval( WILMgnification lens, WILSyringeActionMode actionMode, int timeInterval )
        {
            var commandStr = CombineSetCommandStr( "LOOPINTVL", (int)lens, (int)actionMode, timeInterval );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 吸引オン/オフ状態の取得
        /// </summary>
        public OnOff GetEjectorState()
        {
            // Suction is unit-wide, so the channel is fixed at 1.
            var commandStr = CombineGetCommandStr( "EJECTOR", 1 );
            return (OnOff)GetParameter( commandStr );
        }

        /// <summary>
        /// 吸引オン/オフ状態の設定
        /// </summary>
        public void SetEjectorState( OnOff ejectorState )
        {
            var commandStr = CombineSetCommandStr( "EJECTOR", 1, (int)ejectorState );
            SetParameter( commandStr );
        }

        /// <summary>
        /// シリンジリセットの実行
        /// </summary>
        public void ExecSyringeReset( Syringe syringe )
        {
            // A set command with a channel only and no value, so it triggers an action instead of
            // storing a setting.
            var commandStr = CombineSetCommandStr( "RSTSYR", (int)syringe );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 給水シリンジ始動開始ディレイの取得
        /// </summary>
        public int GetWaterSupplySyrineStartupDelay( WILMgnification lens, WILSyringeActionMode actionMode )
        {
            // SPLYSYRDLY shares the lens channel plus mode addressing of CTRLLOOP, and the delay
            // is read as a raw integer.
            var commandStr = CombineGetCommandStr( "SPLYSYRDLY", (int)lens, (int)actionMode );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 給水シリンジ始動開始ディレイの設定
        /// </summary>
        public void SetWaterSupplySyrineStartupDelay( WILMgnification lens, WILSyringeActionMode actionMode, int delayTime )
        {
            var commandStr = CombineSetCommandStr( "SPLYSYRDLY", (int)lens, (int)actionMode, delayTime );
            SetParameter( commandStr );
        }

        /// <summary>
        /// 終了ディレイの取得
        /// </summary>
        public int GetEndDelay( WILMgnification lens, WILSyringeActionMode actionMode )
        {
            var commandStr = CombineGetCommandStr( "ENDDLY", (int)lens, (int)actionMode );
            return GetParameter( commandStr );
        }

        /// <summary>
        /// 終了ディレイの設定
        /// </summary>
        public void SetEndDelay( WILMgnification lens, WILSyringeActionMode actionMode, int delayTime )
        {
            // The delay goes out unchanged as the value after the mode, mirroring GetEndDelay.
            var commandStr = CombineSetCommandStr( "ENDDLY", (int)lens, (int)actionMode, delayTime );
            SetParameter( commandStr );
        }
    }
}
