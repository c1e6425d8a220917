using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Cover Door Unit 装置クラス
    /// </summary>
    public class DeviceCoverDoor : MiscDeviceBase, ICoverDoor
    {
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            // Prefix that identifies the cover door unit in every command.
            get { return "CD_"; }
        }

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceCoverDoor(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        /// <summary>
        /// 開閉部位置決め状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>0:クローズ位置、1:オープン位置、2:停止位置</returns>
        public int GetPos(int ch)
        {
            var command = this.CombineGetCommandStr("POS", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// 開閉部位置決め状態を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="pos">0:クローズ位置、1:オープン位置、2:停止位置</param>
        public void SetPos(int ch, int pos)
        {
            var command = this.CombineSetCommandStr("POS", ch, pos);
            this.SetParameter(command);
        }

        /// <summary>
        /// 開閉部移動速度を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>高速=0、通常=1、低速=2</returns>
        public int GetSpeed(int ch)
        {
            var command = this.CombineGetCommandStr("SPEED", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// 開閉部移動速度を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="speed">高速=0、通常=1、低速=2</param>
        public void SetSpeed(int ch, int speed)
        {
            var command = this.CombineSetCommandStr("SPEED", ch, speed);
            this.SetParameter(command);
        }

        /// <summary>
        /// 開閉部位置決め状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>0:クローズ位置、1:オープン位置、2:停止位置</returns>
        public int GetMove(int ch)
        {
            var command = this.CombineGetCommandStr("MOVE", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// 開閉部位置決め状態を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="move">0:クローズ位置、1:オープン位置、2:停止位置</param>
        public void SetMove(int ch, int move)
        {
            var command = this.CombineSetCommandStr("MOVE", ch, move);
            this.SetParameter(command);
        }

        /// <summary>
        /// 停止位置を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="movePlus">開閉部を指定した方向に回転</param>
        public void SetMovePlus(int ch, int movePlus)
        {
            // Relative move. The value is sent with the MOVE+ command rather than the absolute
            // MOVE.
            var command = this.CombineSetCommandStr("MOVE+", ch, movePlus);
            this.SetParameter(command);
        }

        /// <summary>
        /// 開閉部ポジションの教示位置送りを取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>開閉部ポジションの教示位置送り</returns>
        public int GetTeachingPos(int ch)
        {
            var command = this.CombineGetCommandStr("TEACHPOS", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// 開閉部ポジションの教示位置送りを設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="pos">開閉部ポジションの教示位置送り</param>
        public void SetTeachingPos(int ch, int pos)
        {
            var command = this.CombineSetCommandStr("TEACHPOS", ch, pos);
            this.SetParameter(command);
        }

        /// <summary>
        /// Cover Door検出器種別を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>プローブセンサ形状情報</returns>
        public int GetSensor(int ch)
        {
            var command = this.CombineGetCommandStr("SENSOR", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// Cover Door検出器補正係数を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>補正係数</returns>
        public int GetCoff(int ch)
        {
            var command = this.CombineGetCommandStr("COFF", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// Cover Door検出器補正係数を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="coff">補正係数</param>
        public void SetCoff(int ch, int coff)
        {
            var command = this.CombineSetCommandStr("COFF", ch, coff);
            this.SetParameter(command);
        }
    }
}
