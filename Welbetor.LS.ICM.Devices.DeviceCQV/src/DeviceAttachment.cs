using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// 装置使用の装置（添付品）類取得用装置クラス
    ///
    /// Ver0.9.7 2016/10/03 [Edit]初版作成
    /// </summary>
    public class DeviceAttachment : MiscDeviceBase, IAttachment
    {
        #region " Constant or Static Filed "
        /// <summary> 
        /// ’：’ データの解析に使用する文字 
        /// </summary>
        protected static readonly char[] COLON = { ':' };
        #endregion

        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            // Prefix that identifies the attachment unit in every command.
            get { return "AT_"; }
        }

        #region " Constructors and Destructors "

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceAttachment(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        #region " IAttachment Methods "
        /// <summary>
        /// 添付品種別を取得します。
        /// </summary>
        /// <param name="ch">添付品チャネル</param>
        public int GetType(int ch)
        {
            string command = CombineGetCommandStr("TYPE", ch);
            return GetParameter(command);
        }

        /// <summary>
        /// プローブセンサ種別を取得する際、[プローブ種別、プローブの対物レンズNA情報、プローブセンサ形状]の順で取得します。
        /// </summary>
        /// <returns> 0=None, 1=YM10C-GL(immersion), 2=YM10C-GL(air), 4=YM10C-GF, 8=YM10C-GT, 
        /// 16=YM10(immersion), 32=YM10(air), 64=YM10-BO, 128=YM10-BTH, 256=XLPLN25XWMP2, 610=XLPLN25XWMP (which never exists). </returns>
        public int GetSensor()
        {
            // The reply is a string list whose first entry has the form "name:value".
            string command = CombineGetCommandStr("SENSOR", 1);
            var list = GetParameterStringList(command);
            // Throws if the list is empty, if the first entry has no colon, or if the text after
            // the first colon is not an integer. Text after a second colon is dropped.
            return int.Parse(list[0].Split(COLON)[1]);
        }
        #endregion
    }
}
