/*
 * Drives the bright field unit's white light. Power and intensity each map to one get or set
 * command on channel 1 through the MiscDeviceBase helpers, and nothing is cached locally, so each
 * call is a device exchange. The detector position, move, correction-coefficient and sensor
 * members throw NotSupportedException, so callers through IBrightField cannot rely on them for
 * this unit.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Bright Field Unit 装置クラス
    /// </summary>
    public class DeviceBrightField : MiscDeviceBase, IBrightField
    {
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            get { return "BF_"; }
        }

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceBrightField(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        /// <summary>
        /// 白色光カレント出力状態を取得します
        /// </summary>
        public int GetPower()
        {
            var command = this.CombineGetCommandStr("POWER", 1);
            // The power state comes back as a raw integer; this class does not interpret it.
            return this.GetParameter(command);
        }

        /// <summary>
        /// 白色光カレント出力状態を設定します
        /// </summary>
        public void SetPower(int param)
        {
            var command = this.CombineSetCommandStr("POWER", 1, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// 白色光光量[0.1%]を取得します
        /// </summary>
        /// <returns>Intensity.の値</returns>
        public int GetIntensity()
        {
            var command = this.CombineGetCommandStr("INTENSITY", 1);
            // The reply is in 0.1% steps, so 500 stands for 50% and 1000 for 100%.
            return this.GetParameter(command);
        }

        /// <summary>
        /// 白色光光量[0.1%]を設定します
        /// </summary>
        /// <param name="param">Intensity.の値</param>
        public void SetIntensity(int param)
        {
            // The value is sent as given, with no local range check.
            var command = this.CombineSetCommandStr("INTENSITY", 1, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// 白色光光量検出器位置を設定します
        /// </summary>
        public void SetPos(int pos)
        {
            // From here to the end of the class, each member throws instead of sending a command.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器位置決め状態を取得します
        /// </summary>
        public int GetMove()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器駆動位置を設定します
        /// </summary>
        public void SetMove(int move)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器駆動位置(相対値)を設定します
        /// </summary>
        public void SetMovePlus(int movePlus)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器補正係数を取得します
        /// </summary>
        /// <returns>補正係数</returns>
        public int GetCoff()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器補正係数を設定します
        /// </summary>
        /// <param name="coff">補正係数</param>
        public void SetCoff(int coff)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 白色光光量検出器種別を取得します
        /// </summary>
        public int GetSensor()
        {
            throw new NotSupportedException();
        }
    }
}
