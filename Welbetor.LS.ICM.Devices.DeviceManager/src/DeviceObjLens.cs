/*
 * Drives the objective lens motor over the remote serial link held by the base class. Each method
 * joins a keyword with this.ch and, for setters, one int value. It then either sends the command
 * through SetParameter or returns the reply from GetParameter, GetParameterString or
 * GetParameterStringList. ObjLensPosition selects named positions, whose taught values are read or
 * set with TEACHPOS, while MOVE and MOVE+ move by pulse. The int overloads cast to the enum and
 * forward, so both routes share one command path.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// 対物レンズの個別制御
    /// </summary>
    public class DeviceObjLens : MiscDeviceBase, IObjLens
    {
        /// <summary>
        /// No state beyond what MiscDeviceBase holds; remote is passed straight through.
        /// </summary>
        public DeviceObjLens(RemoteDeviceSerial remote)
            : base(remote)
        {

        }

        /// <summary>
        /// Returns "ZM_" to MiscDeviceBase; each device class here returns a different prefix.
        /// </summary>
        protected override string DeviceID
        {
            get { return "ZM_"; }
        }

        #region IObjLens メンバ

        /// <summary>
        /// 現在の位置情報を取得する。
        /// </summary>
        /// <returns></returns>
        public ObjLensPosition GetPosition()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("POS", this.ch);

            // The int reply becomes ObjLensPosition by an unchecked cast, so an unknown number
            // yields an unnamed enum value.
            return (ObjLensPosition)GetParameter(commandStr);
        }

        /// <summary>
        /// ポジションへ移動させる
        /// </summary>
        /// <param name="position"></param>
        public void SetPosition(ObjLensPosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("POS", this.ch, (int)position);

            SetParameter(commandStr);
        }


        /// <summary>
        /// C# enum casts do not validate, so any int passed here is sent as it is.
        /// </summary>
        public void SetPosition(int position)
        {
            SetPosition((ObjLensPosition)position);
        }


        /// <summary>
        /// ステージのTeachingされていPosition情報を取得する
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public int GetTeachPos(ObjLensPosition position)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("TEACHPOS", this.ch, (int)position);

            // The position number goes after the channel, giving one taught int per
            // ObjLensPosition.
            return this.GetParameter(commandStr);
        }

        /// <summary>
        /// TEACHPOS here carries just the position number, with no coordinate.
        /// </summary>
        public void SetTeachPos(ObjLensPosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("TEACHPOS", this.ch, (int)position);

            this.SetParameter(commandStr);
        }

        public void SetTeachPos(int position)
        {
            this.SetTeachPos((ObjLensPosition)position);
        }

        /// <summary>
        /// ステージを絶対座標へ移動させる
        /// </summary>
        /// <param name="absPulse"></param>
        public void SetMove(int absPulse)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE", this.ch, absPulse);

            // MOVE is absolute. The relative form is SetMovePlus with MOVE+, and GetMove reads
            // back with MOVE.
            this.SetParameter(commandStr);
        }

        #endregion

        #region IMotorDriver メンバ

        /// <summary>
        /// ステージを相対座標へ移動させる
        /// </summary>
        /// <param name="relativePulse"></param>
        public void SetMovePlus(int relativePulse)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE+", this.ch, relativePulse);

            this.SetParameter(commandStr);
        }

        /// <summary>
        /// 現在位置を取得する
        /// </summary>
        /// <returns></returns>
        public int GetMove()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("MOVE", this.ch);

            return this.GetParameter(commandStr);
        }

        /// <summary>
        /// ステージの速度を設定する
        /// </summary>
        /// <param name="speed"></param>
        public void SetSpeed(MotorSpeed speed)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("SPEED", this.ch, (int)speed);

            this.SetParameter(commandStr);
        }


        /// <summary>
        /// ステージの速度情報を取得する
        /// </summary>
        /// <returns></returns>
        public MotorSpeed GetSpeed()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("SPEED", this.ch);

            // Unchecked cast of the reply to MotorSpeed.
            return (MotorSpeed)GetParameter(commandStr);
        }

        /// <summary>
        /// センサーの状態を取得する
        /// </summary>
        /// <returns></returns>
        public List<string> GetSensor()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("SENSOR", this.ch);

            // The sensor reply comes back as a list of strings, left unparsed here.
            return this.GetParameterStringList(commandStr);
        }


        /// <summary>
        /// The COFF value is the enum's integer, and GetCoff reads it back under the same keyword.
        /// </summary>
        public void SetCoff(MotorCoff coff)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("COFF", this.ch, (int)coff);

            this.SetParameter(commandStr);
        }

        public MotorCoff GetCoff()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("COFF", this.ch);

            return (MotorCoff)GetParameter(commandStr);
        }
        #endregion

        /// <summary>
        /// モーターのバージョン情報を取得する
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("VER", this.ch);

            // Returned as text from GetParameterString.
            return this.GetParameterString(commandStr);
        }
    }
}
