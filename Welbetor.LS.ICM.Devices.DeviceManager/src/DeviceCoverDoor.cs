using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// カバードアー
    /// </summary>
    public class DeviceCoverDoor : MiscDeviceBase, ICoverDoorSS2K
    {
        protected override string DeviceID
        {
            // Prefix for the cover door; each method takes the door channel as an argument instead
            // of using the channel held in the base.
            get { return "CD_"; }
        }

        public DeviceCoverDoor(RemoteDeviceSerial remote)
            : base(remote)
        {

        }

        /// <summary>
        /// 通電を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public MotorCoff GetCoff(CoverDoorCh ch)
        {

            // 制御コマンド
            string commandStr = CombineGetCommandStr("COFF",  (int)ch);

            return (MotorCoff)GetParameter(commandStr);
        }

        /// <summary>
        /// カバードアーの現在位置を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetMove(CoverDoorCh ch)
        {

            // 制御コマンド
            string commandStr = CombineGetCommandStr("MOVE", (int)ch);

            // One value per channel; unlike the stage, no channel here is turned away.
            return GetParameter(commandStr);

        }

        /// <summary>
        /// カバードアーの位置情報を取得する
        /// </summary>
        /// <returns></returns>
        public CoverDoorPosition GetPosition(CoverDoorCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("POS", (int)ch);

            return (CoverDoorPosition)GetParameter(commandStr);
        }

        /// <summary>
        /// センサーの状態を取得する
        /// </summary>
        /// <param name="coverDoorCh"></param>
        /// <returns></returns>
        public List<string> GetSensor(CoverDoorCh coverDoorCh)
        {

            // 制御コマンド
            string commandStr = CombineGetCommandStr("SENSOR", (int)coverDoorCh);

            return GetParameterStringList(commandStr);
        }

        /// <summary>
        /// 速度情報の取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public MotorSpeed GetSpeed(CoverDoorCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("SPEED", (int)ch);

            return (MotorSpeed)GetParameter(commandStr);
        }

        /// <summary>
        /// バージョン情報を取得する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public string GetVersion(CoverDoorCh ch)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("VER", (int)ch);

            return GetParameterString(commandStr);
        }

        /// <summary>
        /// 通電を設定する
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="coff"></param>
        public void SetCoff(CoverDoorCh ch, MotorCoff coff)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("COFF", (int)ch, (int)coff);

            SetParameter(commandStr);
        }

        /// <summary>
        /// カバードアーを設定する(絶対値)
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="absPulse"></param>
        public void SetMove(CoverDoorCh ch, int absPulse)
        {

            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE", (int)ch, absPulse);

            // Any CoverDoorCh value is sent as it is, with no check of the kind the stage makes
            // for ALL.
            SetParameter(commandStr);
        }

        /// <summary>
        /// カバードアーを設定する（相対値を加算）
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="relativePulse"></param>
        public void SetMovePlus(CoverDoorCh ch, int relativePulse)
        {

            // 制御コマンド
            string commandStr = CombineSetCommandStr("MOVE+", (int)ch, relativePulse);

            // The offset is added on the controller to where the door is now.
            SetParameter(commandStr);
        }

        /// <summary>
        /// カバードアーの位置情報をセットする
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="position"></param>
        public void SetPosition(CoverDoorCh ch, CoverDoorPosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("POS", (int)ch, (int)position);

            SetParameter(commandStr);
        }

       

        /// <summary>
        /// 速度情報を設定する
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="speed"></param>
        public void SetSpeed(CoverDoorCh ch, MotorSpeed speed)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("SPEED", (int)ch, (int)speed);

            SetParameter(commandStr);
        }

        /// <summary>
        /// Teachingした値を取得する
        /// </summary>
        /// <param name="doorCh"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public int GetTeachPos(CoverDoorCh doorCh, CoverDoorPosition position)
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("TEACHPOS", (int)doorCh, (int)position);

            return GetParameter(commandStr);
        }

        /// <summary>
        /// Teachingした値を設定する
        /// </summary>
        /// <param name="doorCh"></param>
        /// <param name="position"></param>
        public void SetTeachPos(CoverDoorCh doorCh, CoverDoorPosition position)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("TEACHPOS", (int)doorCh, (int)position);

            // Teaches the door's current place as this position on the given channel, so move the
            // door there first.
            SetParameter(commandStr);
        }
    }
}
