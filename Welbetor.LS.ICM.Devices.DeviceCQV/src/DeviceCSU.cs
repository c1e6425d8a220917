/*
 * Controls the CSU unit over the shared serial device. SetMS sets the AF measurement time
 * absolutely within MIN_MS..MAX_MS, SetMSPlus shifts it by a delta, and GetMS reads it back. Run
 * and Stop send commands that carry no value. A SetMS value outside the range raises
 * ArgumentOutOfRangeException with a localized message before anything is sent. The
 * disk-mechanism, sensor and coefficient members throw NotSupportedException without contacting
 * the device.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.LocalizeResource.Properties;
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// CSU Unit 装置クラス
    /// </summary>
    public class DeviceCSU : MiscDeviceBase, ICSU
    {
        #region " Constant or Static Filed "
        /// <summary> AF 計測時間 最小値 (ms) </summary>
        private const int MIN_MS = 1500;
        /// <summary> AF 計測時間 最大値 (ms) </summary>
        private const int MAX_MS = 4000;
        #endregion

        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            get { return "CSU_"; }
        }

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceCSU(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        /// <summary>
        /// AF計測時間(ms)を取得します
        /// </summary>
        public int GetMS()
        {
            var command = this.CombineGetCommandStr("MS", 1);
            return this.GetParameter(command);
        }

        /// <summary>
        /// AF計測時間(ms)を設定します
        /// </summary>
        public void SetMS(int param)
        {
            // Both bounds are inclusive: 1500 and 4000 are sent, while 1499 or 4001 throw and
            // nothing reaches the device.
            if (MIN_MS <= param && param <= MAX_MS)
            {
                var command = this.CombineSetCommandStr("MS", 1, param);
                this.SetParameter(command);
            }
            else
            {
                // The localized format string receives the rejected value, the minimum and the
                // maximum, in that order.
                throw new System.ArgumentOutOfRangeException(string.Format(Resources.EXEC_DeviceCSU_InvalidValue, param, MIN_MS, MAX_MS));
            }
        }

        /// <summary>
        /// AF計測時間(ms)を設定します（設定値は現在値からの差分）
        /// </summary>
        public void SetMSPlus(int param)
        {
            // The delta is sent without the MIN_MS/MAX_MS check that SetMS applies, so any limit
            // on the resulting time is left to the device.
            var command = this.CombineSetCommandStr("MS+", 1, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// CSU動作開始を送信します
        /// </summary>
        public void Run()
        {
            // Built from the command name and channel 1 only, with no value argument.
            var command = this.CombineSetCommandStr("MSRUN", 1);
            this.SetParameter(command);
        }

        /// <summary>
        /// CSU動作停止を送信します
        /// </summary>
        public void Stop()
        {
            // Uses a separate command name, MSSTOP, rather than a value on MSRUN.
            var command = this.CombineSetCommandStr("MSSTOP", 1);
            this.SetParameter(command);
        }

        /// <summary>
        /// CSU内ディスク機構種別を取得します
        /// </summary>
        public int GetUnitType()
        {
            // From here down, each member throws NotSupportedException and sends nothing.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 先行デスク(ch1) 後塵式ディスク(ch2)の機構種別を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        public int GetDiskType(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構のディスク原点状態を取得します
        /// </summary>
        public int GetDiskPos()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構のディスクポジションを設定します
        /// </summary>
        /// <param name="pos">ポジション</param>
        public void SetDiskPos(int pos)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構によるディスクポジションの移動状態を取得します
        /// </summary>
        public int GetDiskMove()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構によるディスクポジションの移動を指示します
        /// </summary>
        /// <param name="move">ディスクポジション指定番号</param>
        public void SetDiskMove(int move)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構によるディスクポジションの移動を指示します（設定値は現在位置からの差分）
        /// </summary>
        /// <param name="movePlus">ディスクポジション指定番号</param>
        public void SetDiskMovePlus(int movePlus)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// フィルターのTURBO状態を取得します
        /// </summary>
        public int GetSensor()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構のディスク補正係数を取得します
        /// </summary>
        public int GetCoff()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CSUディスク機構のディスク補正係数を設定します
        /// </summary>
        /// <param name="coff">補正係数</param>
        public void SetCoff(int coff)
        {
            throw new NotSupportedException();
        }
    }
}
