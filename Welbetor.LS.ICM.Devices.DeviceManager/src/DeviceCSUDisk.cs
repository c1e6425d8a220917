using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// CSUモーターの個別制御
    /// </summary>
    public class DeviceCSUDisk:MiscDeviceBase,ICSUunit
    {
        protected override string DeviceID
        {
            // Prefix for the spinning-disk motor, which uses the channel held in the base.
            get { return "CSU_"; }
        }

        public DeviceCSUDisk(RemoteDeviceSerial remote)
            :base(remote)
        {

        }

        /// <summary>
        /// ms値を取得する
        /// </summary>
        /// <returns></returns>
        public int  GetMS()
        {
            // 制御コマンド
            string commandStr = CombineGetCommandStr("MS", this.ch);

            return GetParameter(commandStr);
        }
        /// <summary>
        /// ms値を設定する
        /// </summary>
        /// <param name="ms"></param>
        public void SetMS(int ms)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MS", this.ch, ms);

            SetParameter(commandStr);
        }

        /// <summary>
        /// ms値を追加設定する
        /// </summary>
        /// <param name="msPlus"></param>
        public void SetMSPlus(int msPlus)
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MS+", this.ch, msPlus);

            // This sends the relative "MS+" command, so the controller adds the increment to its
            // current value.
            SetParameter(commandStr);
        }

        /// <summary>
        /// ディスクを回転する
        /// </summary>
        public void Run()
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MSRUN", this.ch);

            // A set command with no value; it starts the disk spinning.
            SetParameter(commandStr);
        }

        /// <summary>
        /// ディスクの回転を停止する
        /// </summary>
        public void Stop()
        {
            // 制御コマンド
            string commandStr = CombineSetCommandStr("MSSTOP", this.ch);

            SetParameter(commandStr);
        }
    }
}
