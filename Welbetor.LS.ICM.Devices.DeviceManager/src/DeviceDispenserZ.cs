/*
 * Drives one motor axis of the Dispenser-Z by building keyword command strings and passing them to
 * MotorDeviceBase helpers. The BoardID and AxisCh overrides give the base class the board value 8
 * and axis value 1. Synchronous setters send through SetParameter. Synchronous getters read an int
 * through GetParameter and cast it to an enum where needed. Async members use separate builders
 * and SendAsync and return void. Beyond the position, motion, coil, teach, sensor, version and
 * power members, this driver also sets and reads a pressing mode through the PHOPE keyword, using
 * OnOff values. Integer position overloads cast to DispenserZPosition and forward to the enum
 * versions.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Dispenser-Z個別デバイスドライバ
    /// </summary>
    public class DeviceDispenserZ : MotorDeviceBase, IDispenserZ
    {
        /// <summary>ボードID取得</summary>
        protected override int BoardID { get { return 8; } }

        /// <summary>軸数取得</summary>
        protected override int AxisCh { get { return 1; } }

        /// <summary>コンストラクタ</summary>
        public DeviceDispenserZ(RemoteDeviceSerial remote) : base(remote) { }

        #region IDispenserZ メンバー

        /// <summary>
        /// ポジション指定(番号で)
        /// </summary>
        public void SetPosition(int posNumber)
        {
            // The cast does not check the number against DispenserZPosition's members, so any int
            // is forwarded.
            DispenserZPosition posEnum = (DispenserZPosition)posNumber;
            // Both SetPosition overloads end in this one POS command path.
            SetPosition(posEnum);
        }

        /// <summary>
        /// ポジション設定(Enumで)
        /// </summary>
        public void SetPosition(DispenserZPosition posEnum)
        {
            // "POS" and the enum's integer are combined by the base builder, then sent by
            // SetParameter with nothing returned.
            string command = CombineSetCommandStr("POS", (int)posEnum);
            SetParameter(command);
        }

        /// <summary>
        /// ポジション取得
        /// </summary>
        /// <returns>DispenserZPosition型戻り値</returns>
        public DispenserZPosition GetPosition()
        {
            // The keyword is the only argument here, while TEACHPOS and POSPLS queries also pass a
            // position.
            string command = CombineGetCommandStr("POS");
            // The int reply is cast to DispenserZPosition unchecked; an unexpected number becomes
            // an unnamed enum value.
            return (DispenserZPosition)GetParameter(command);
        }

        /// <summary>
        /// モータ回転速度設定
        /// </summary>
        /// <param name="speed">Motor Speed</param>
        public void SetSpeed(MotorSpeed speed)
        {
            // SPEED carries the MotorSpeed member as an integer.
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
            // absPulse is sent as given; this method applies no bounds.
            string command = CombineSetCommandStr("MOVE", absPulse);
            SetParameter(command);
        }

        /// <summary>
        /// MOVE+での移動
        /// </summary>
        /// <param name="relativePulse">移動量</param>
        public void SetMovePlus(int relativePulse)
        {
            // Only the "MOVE+" keyword sets this apart from SetMove; a negative relativePulse goes
            // out unchanged.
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
            // The MOVE query returns its int unconverted.
            return GetParameter(command);
        }

        /// <summary>
        /// モータのコイルの励磁制御
        /// </summary>
        public void SetCoff(MotorCoff coff)
        {
            // COFF is sent with the MotorCoff member's integer value.
            string command = CombineSetCommandStr("COFF", (int)coff);
            SetParameter(command);
        }

        /// <summary>
        /// モータのコイル励磁状態取得
        /// </summary>
        /// <returns>MotorCoff型戻り値</returns>
        public MotorCoff GetCoff()
        {
            string command = CombineGetCommandStr("COFF");
            // The reply is cast to MotorCoff with no check that it is defined.
            return (MotorCoff)GetParameter(command);
        }

        /// <summary>
        /// ティーチングポジション設定(Enumで)
        /// </summary>
        public void SetTeachPos(DispenserZPosition posEnum)
        {
            // This TEACHPOS command holds only the position number, with no pulse argument.
            string command = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            SetParameter(command);
        }

        /// <summary>
        /// ティーチングポジション設定(番号)
        /// </summary>
        public void SetTeachPos(int position)
        {
            // Any int passes the cast, whether or not it is a defined member.
            DispenserZPosition posEnum = (DispenserZPosition)position;
            SetTeachPos(posEnum);
        }

        /// <summary>
        /// ティーチングポジション値取得
        /// </summary>
        /// <param name="posEnum">ポジション</param>
        /// <returns>ティーチングポジション値</returns>
        public int GetTeachPos(DispenserZPosition posEnum)
        {
            // The position is passed as an extra argument, so the reply is that position's teach
            // value, returned as an int.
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
            // SENSOR is read as a list of strings rather than a number.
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
            // VER has its own builder, CombineGetVerCommandStr, separate from the other getters'
            // builder.
            string command = CombineGetVerCommandStr("VER");
            // The version stays a string, so letters in it are kept.
            return GetParameterString(command);
        }

        #endregion

        #region IDispenserZAsync メンバー

        /// <summary>
        /// 非同期モードでポジション設定(Enumで)
        /// </summary>
        public void SetPositionAsync(DispenserZPosition posEnum)
        {
            // The async builder and SendAsync are used; the method returns nothing.
            string command = CombineAsyncSetCommandStr("POS", (int)posEnum);
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードでポジション取得
        /// </summary>
        public void GetPositionAsync()
        {
            // The POS query is only sent; the void method cannot return the position.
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
            // The relative MOVE+ is sent the same way, with no result.
            string command = CombineAsyncSetCommandStr("MOVE+", relativePulse);
            SendAsync(command);
        }

        /// <summary>
        /// 非同期モードで目標パルス数取得
        /// </summary>
        public void GetMoveAsync()
        {
            // The MOVE query is sent; any reply is not read here.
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
            // The ORGCOR reading is returned as a raw int.
            return GetParameter(command);
        }

        /// <summary>
        /// プレッシングモードの設定
        /// </summary>
        public void SetPressingMode(OnOff onOff)
        {
            // PHOPE is the keyword behind the pressing mode; the OnOff member is sent as its
            // integer value.
            string command = CombineSetCommandStr("PHOPE", (int)onOff);
            SetParameter(command);
        }

        /// <summary>
        /// プレッシングモードの取得
        /// </summary>
        /// <returns>OnOff</returns>
        public OnOff GetPressingMode()
        {
            // The query passes PHOPE alone, with no extra argument.
            string command = CombineGetCommandStr("PHOPE");
            // The int reply is cast to OnOff unchecked, so a value other than a defined member
            // comes back unnamed.
            return (OnOff)GetParameter(command);
        }

        /// <summary>
        /// プローブ下降スピード指令(出力Duty比)を設定
        /// </summary>
        /// <param name="intensity">指令(出力Duty比)</param>
        public void SetCPowerDS(int intensity)
        {
            // intensity is forwarded unchanged, with no duty-ratio range applied here.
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
            // The CPOWERDS value returns as a plain int.
            return GetParameter(command);
        }

        /// <summary>
        /// プローブ下降中の電流指令を設定
        /// </summary>
        /// <param name="intensity">指令</param>
        public void SetCPowerDM(int intensity)
        {
            // CPOWERDM receives intensity exactly as passed.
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
        public void SetPositionPulse(DispenserZPosition position,
                                     int pulse)
        {
            // The position comes first and the pulse second; reversing them would swap what each
            // command slot carries.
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
        public int GetPositionPulse(DispenserZPosition position)
        {
            // Only the position is passed, so the reply is that position's pulse count.
            string command = CombineGetCommandStr("POSPLS",
                                                  (int)position);
            return GetParameter(command);
        }

        #endregion
    }
}
