/*
 * Drives the two-axis incubator stage over the remote serial link held by the base class. Unlike
 * the single-axis devices here, every method takes a StageCh, whose integer value becomes the
 * channel argument of the command built by CombineGetCommandStr or CombineSetCommandStr.
 * StageCh.ALL addresses both axes at once. Reads of MOVE and TEACHPOS go through
 * GetParameterIntList and return lists whatever the channel, and GetSpeed reads through it too,
 * returning a list of MotorSpeed. Moves to ALL go through the overloads that take an X and a Y
 * value, and the one-value move overloads reject ALL.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// インキュベーターステージ
    /// </summary>
    public class DeviceInubatorStage : MiscDeviceBase, IStageIncubatorSS2K
    {
        /// <summary>
        /// Returns "ST_" to MiscDeviceBase; each device class here returns its own prefix.
        /// </summary>
        protected override string DeviceID
        {
            get { return "ST_"; }
        }

        public DeviceInubatorStage(RemoteDeviceSerial remote)
            : base(remote)
        {

        }

        /// <summary>
        /// 位置情報取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public StagePosition GetPosition(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("POS", (int)ch);

            // The reply is cast to StagePosition without checking that it is a defined member.
            return (StagePosition)GetParameter(commandStr);
        }
       
        /// <summary>
        /// ポジションをセットする
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="position"></param>
        public void SetPosition(StageCh ch, StagePosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("POS", (int)ch, (int)position);

            // POS is sent with whichever StageCh the caller gives, ALL included; there is no guard
            // here like the one on SetMove.
            SetParameter(commandStr);

        }
        /// <summary>
        /// ポジションへ移動させる
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="positionNumber"></param>
        public void SetPosition(StageCh ch, int positionNumber)
        {
            // The int overload casts and forwards, so both overloads build the same POS command.
            // The cast does not check the number.
            this.SetPosition(ch, (StagePosition)positionNumber);

        }

        /// <summary>
        /// 現在位置を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public List<int> GetMove(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("MOVE", (int)ch);

            // Reads through GetParameterIntList, so the result is a list whatever channel is asked
            // for; callers pick the entry they need.
            return this.GetParameterIntList(commandStr);
        }
        
        /// <summary>
        /// A single absPulse cannot address both axes, so StageCh.ALL is rejected with
        /// ArgumentException before any command is built. Use the two-value overload for both axes
        /// instead.
        /// </summary>
        public void SetMove(StageCh ch, int absPulse)
        {
            if( ch == StageCh.ALL)
            {
                throw new ArgumentException(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_SS2kD3_FirstArgument);
            }

            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE", (int)ch, absPulse);

            this.SetParameter(commandStr);
        }
 
        /// <summary>
        /// Always addresses StageCh.ALL and appends X, then Y. For example, (100, 200) produces a
        /// MOVE command with channel (int)StageCh.ALL followed by 100 and 200.
        /// </summary>
        public void SetMove(int absPulseX, int absPulseY)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE", (int)StageCh.ALL, absPulseX, absPulseY);

            this.SetParameter(commandStr);
        }

        /// <summary>
        /// ステージを相対移動させる
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="relativePulse"></param>
        public void SetMovePlus(StageCh ch, int relativePulse)
        {
            // Same ALL check as SetMove; the relative move for both axes is the two-value overload
            // below.
            if (ch == StageCh.ALL)
            {
                throw new ArgumentException(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_SS2kD3_FirstArgument);
            }

            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE+", (int)ch, relativePulse);

            this.SetParameter(commandStr);
        }

        /// <summary>
        /// Sends MOVE+ for both axes with X before Y, mirroring SetMove(int, int).
        /// </summary>
        public void SetMovePlus(int relativePulseX, int relativePulseY)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE+", (int)StageCh.ALL, relativePulseX, relativePulseY);

            this.SetParameter(commandStr);
        }

        /// <summary>
        /// 速度情報の取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public List<MotorSpeed> GetSpeed(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("SPEED", (int)ch);

            // Enumerable.Cast unboxes each int as MotorSpeed, which works only when the enum's
            // underlying type is int. ToList runs the cast at once, so a mismatch would throw
            // InvalidCastException here.
            return this.GetParameterIntList(commandStr).Cast<MotorSpeed>().ToList();
        }

        /// <summary>
        /// 速度情報を設定する
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="speed"></param>
        public void SetSpeed(StageCh ch, MotorSpeed speed)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("SPEED", (int)ch, (int)speed);

            // One speed value is sent even when ch is StageCh.ALL; only the move methods check for
            // ALL.
            this.SetParameter(commandStr);
        }

        /// <summary>
        /// センサ状態を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public List<string> GetSensor(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("SENSOR", (int)ch);

            return this.GetParameterStringList(commandStr);
        }

        /// <summary>
        /// 通電設定取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public MotorCoff GetCoff(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("COFF", (int)ch);

            return (MotorCoff)GetParameter(commandStr);
        }

        public void SetCoff(StageCh ch, MotorCoff coff)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("COFF", (int)ch, (int)coff);

            this.SetParameter(commandStr);
        }


        /// <summary>
        /// TeachingのPosition情報
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public List<int> GetTeachPos(StageCh ch, StagePosition position)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("TEACHPOS", (int)ch, (int)position);

            // The position number follows the channel, and the taught value comes back as a list
            // of ints, as in GetMove.
            return this.GetParameterIntList(commandStr);
        }

        public void SetTeachPos(StageCh ch, StagePosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("TEACHPOS", (int)ch, (int)position);

            this.SetParameter(commandStr);
        }

        /// <summary>
        /// Casts and forwards to the StagePosition overload, so both overloads send the same
        /// TEACHPOS command.
        /// </summary>
        public void SetTeachPos(StageCh ch, int positionNumber)
        {
            this.SetTeachPos(ch, (StagePosition)positionNumber);
        }

        public string GetVersion(StageCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("VER", (int)ch);

            return this.GetParameterString(commandStr);
        }

    }

}
