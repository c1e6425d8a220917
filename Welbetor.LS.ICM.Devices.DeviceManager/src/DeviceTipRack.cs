/*
 * Drives one motor axis of the TipRack by building keyword command strings and handing them to
 * MotorDeviceBase helpers. The BoardID and AxisCh overrides give the base class the board value 2
 * and axis value 1. Synchronous setters send through SetParameter. Synchronous getters read an int
 * through GetParameter and cast it to an enum where the interface expects one. Async members use
 * separate builders and SendAsync and return void, so no reply is handled here. Integer position
 * overloads cast to TipRackPosition and forward to the enum overloads, which build the actual
 * commands.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// TipRack個別デバイスドライバ
    /// </summary>
    public class DeviceTipRack : MotorDeviceBase, ITipRack
    {
        /// <summary>ボードID取得</summary>
        protected override int BoardID { get { return 2; } }

        /// <summary>軸数取得</summary>
        protected override int AxisCh { get { return 1; } }

        /// <summary>コンストラクタ</summary>
        public DeviceTipRack(RemoteDeviceSerial remote) : base(remote) { }

        #region ITipRack Members

        /// <summary>
        /// ポジション設定(番号)
        /// </summary>
        public void SetPosition(int posNumber)
        {
            // The cast makes no range check, so a number outside TipRackPosition's members is
            // still forwarded.
            TipRackPosition posEnum = (TipRackPosition)posNumber;
            // Both overloads share the POS command built in the enum version.
            SetPosition(posEnum);
        }

        /// <summary>
        /// ポジション設定(Enumで)
        /// </summary>
        public void SetPosition(TipRackPosition posEnum)
        {
            // "POS" and the enum's integer are joined by the base builder; SetParameter sends the
            // result and returns nothing.
            string command = CombineSetCommandStr("POS", (int)posEnum);
            SetParameter(command);
        }

        /// <summary>
        /// ポジション取得
        /// </summary>
        /// <returns>TipRackPosition型戻り値</returns>
        public TipRackPosition GetPosition()
        {
            // Only the keyword is passed here, unlike the TEACHPOS and POSPLS queries, which add a
            // position.
            string command = CombineGetCommandStr("POS");
            // The int reply is cast to TipRackPosition unchecked, so an unexpected value comes
            // back unnamed.
            return (TipRackPosition)GetParameter(command);
        }

        /// <summary>
        /// モータ回転速度設定
        /// </summary>
        /// <param name="speed">Motor Speed</param>
        public void SetSpeed(MotorSpeed speed)
        {
            // SPEED is sent as the MotorSpeed member's integer.
            string command = CombineSetCommandStr("SPEED", (int)speed);
            SetParameter(command);
        }

        /// <summary>
        /// モータ回転速度取得
        /// </summary>
        /// <returns>MotorSpeed型戻り値</returns>
        public MotorSpeed GetSpeed()
        {
            string command = CombineGetCommandStr("SPEED");
            // The reply is cast to MotorSpeed without validation.
            return (MotorSpeed)GetParameter(command);
        }

        /// <summary>
        /// 指定絶対座標にモータ移動
        /// </summary>
        /// <param name="absPulse">絶対座標パルス</param>
        public void SetMove(int absPulse)
        {
            // absPulse is passed unchanged as the MOVE value; this method enforces no bounds.
            string command = CombineSetCommandStr("MOVE", absPulse);
            SetParameter(command);
        }

        /// <summary>
        /// MOVE+での移動
        /// </summary>
        /// <param name="relativePulse">移動量</param>
        public void SetMovePlus(int relativePulse)
        {
            // Only the "MOVE+" keyword distinguishes this from SetMove; a negative relativePulse
            // is sent as given.
            string command = CombineSetCommandStr("MOVE+", relativePulse);
            SetParameter(command);
        }

        /// <summary>
        /// 目標到達パルス数を取得
        /// </summary>
        /// <returns>パルス数</returns>
        public int GetMove()
        {
            string command = CombineGetCommandStr("MOVE");
            // The MOVE query's result is returned as a raw int.
            return GetParameter(command);
        }

        /// <summary>
        /// モータのコイルの励磁制御
        /// </summary>
        public void SetCoff(MotorCoff coff)
        {
            // COFF carries the MotorCoff member's integer.
            string command = CombineSetCommandStr("COFF", (int)coff);
            SetParameter(command);
        }

        /// <summary>
        /// モータのコイルの励磁状態取得
        /// </summary>
        /// <returns>MotorCoff型戻り値</returns>
        public MotorCoff GetCoff()
        {
            string command = CombineGetCommandStr("COFF");
            // The reply is cast to MotorCoff with no check for a defined member.
            return (MotorCoff)GetParameter(command);
        }

        /// <summary>
        /// ティーチングポジション設定(Enumで)
        /// </summary>
        public void SetTeachPos(TipRackPosition posEnum)
        {
            // This TEACHPOS set command holds only the position number.
            string command = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            SetParameter(command);
        }

        /// <summary>
        /// ティーチングポジション設定(番号)
        /// </summary>
        public void SetTeachPos(int position)
        {
            // The cast lets any int through to the enum overload.
            TipRackPosition posEnum = (TipRackPosition)position;
            SetTeachPos(posEnum);
        }

        /// <summary>
        /// ティーチングポジション値取得
        /// </summary>
        /// <param name="posEnum">ポジション</param>
        /// <returns>ティーチングポジション値</returns>
        public int GetTeachPos(TipRackPosition posEnum)
        {
            // The position is an extra get-builder argument, so the reply is for that position,
            // returned as an int.
            string command = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            return GetParameter(command);
        }

        /// <summary>
        /// Sensor情報読み出し
        /// </summary>
        /// <returns>Sensorのイベント状態をリスト型で返す</returns>
        public List<string> GetSensor()
        {
            string command = CombineGetCommandStr("SENSOR");
            // SENSOR is read as a list of strings, not a number.
            return GetParameterStringList(command);
        }

        /// <summary>
        /// ﾊﾞｰｼﾞｮﾝ記録読み出し
        /// </summary>
        /// <returns>
        /// V1.00以降アルファベットも含む複数文字
        /// </returns>
        public string GetVersion()
        {
            // VER uses CombineGetVerCommandStr, a builder separate from CombineGetCommandStr.
            string command = CombineGetVerCommandStr("VER");
            // The version is kept as text, so any letters in it survive.
            return GetParameterString(command);
        }

        #endregion

        #region ITipRackAsync メンバー

        /// <summary>
        /// 非同期モードでポジション設定(Enumで)
        /// </summary>
        public void SetPositionAsync(TipRackPosition posEnum)
        {
            // The async builder and SendAsync are used; the method gives back no result.
            string command = CombineAsyncSetCommandStr("POS", (int)posEnum);
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードでポジション取得
        /// </summary>
        public void GetPositionAsync()
        {
            // The POS query is only sent; being void, the method cannot return the position.
            string command = CombineAsyncGetCommandStr("POS");
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードで指定絶対座標にモータ移動
        /// </summary>
        public void SetMoveAsync(int absPulse)
        {
            // The absolute MOVE goes out on the async path without a result.
            string command = CombineAsyncSetCommandStr("MOVE", absPulse);
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードでMOVE+での移動
        /// </summary>
        public void SetMovePlusAsync(int relativePulse)
        {
            // The relative MOVE+ is sent the same way, with nothing returned.
            string command = CombineAsyncSetCommandStr("MOVE+", relativePulse);
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードで目標パルス数取得
        /// </summary>
        public void GetMoveAsync()
        {
            // The MOVE query is sent; any reply is not read in this method.
            string command = CombineAsyncGetCommandStr("MOVE");
            SendAsync(command);
        }

        #endregion

        #region ICommand メンバー

        /// <summary>
        /// 原点からパルス数を取得
        /// </summary>
        /// <returns>パルス数</returns>
        public int GetPulseFromOrigin()
        {
            string command = CombineGetCommandStr("ORGCOR");
            // The ORGCOR value comes back as an unconverted int.
            return GetParameter(command);
        }

        /// <summary>
        /// プローブ下降スピード指令(出力Duty比)を設定
        /// </summary>
        /// <param name="intensity">指令(出力Duty比)</param>
        public void SetCPowerDS(int intensity)
        {
            // intensity is forwarded unchanged; no duty-ratio range is applied here.
            string command = CombineSetCommandStr("CPOWERDS", intensity);
            SetParameter(command);
        }

        /// <summary>
        /// プローブ下降スピード指令(出力Duty比)を取得
        /// </summary>
        /// <returns>出力Duty比</returns>
        public int GetCPowerDS()
        {
            string command = CombineGetCommandStr("CPOWERDS");
            // The CPOWERDS reading returns as a raw int.
            return GetParameter(command);
        }

        /// <summary>
        /// プローブ下降中の電流指令を設定
        /// </summary>
        /// <param name="intensity">指令</param>
        public void SetCPowerDM(int intensity)
        {
            // CPOWERDM receives intensity as passed.
            string command = CombineSetCommandStr("CPOWERDM", intensity);
            SetParameter(command);
        }

        /// <summary>
        /// プローブ下降中の電流指令を取得
        /// </summary>
        /// <returns>intensity</returns>
        public int GetCPowerDM()
        {
            string command = CombineGetCommandStr("CPOWERDM");
            return GetParameter(command);
        }

        /// <summary>
        /// 任意のポジション値の設定
        /// </summary>
        /// <param name="position">ポジション</param>
        /// <param name="pulse">パルス数</param>
        public void SetPositionPulse(TipRackPosition position,
                                     int pulse)
        {
            // The position comes before the pulse; reversing the arguments would swap what each
            // command slot holds.
            string command = CombineSetCommandStr("POSPLS",
                                                  (int)position,
                                                  pulse);
            SetParameter(command);
        }

        /// <summary>
        /// 任意のポジション値の取得
        /// </summary>
        /// <param name="position">ポジション</param>
        /// <returns>パルス数</returns>
        public int GetPositionPulse(TipRackPosition position)
        {
            // Only the position is passed, so the reply is that position's pulse count.
            string command = CombineGetCommandStr("POSPLS",
                                                  (int)position);
            return GetParameter(command);
        }

        #endregion
    }
}
