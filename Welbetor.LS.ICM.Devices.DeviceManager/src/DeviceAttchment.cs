/*
 * Wraps an attachment power controller reached through a RemoteDeviceSerial that the caller passes
 * in. Each query builds a get-command string from a keyword and a number, then reads the reply as
 * an integer, a string or a float through the base class helpers.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;

using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// アタッチメント用にIL-ICMで製作した電源制御器
    /// </summary>
    public class DeviceAttchment : MiscDeviceBase, IAttachmentSS2K
    {
        protected override string DeviceID
        {
            get
            {
                return "AT_";
            }
        }
        public DeviceAttchment(RemoteDeviceSerial remote) : base(remote)
        {
        }
        /// <summary>
        /// アタッチメントの種類を取得
        /// </summary>
        public int GetAttachnmentType(AttachmentCh attachmentCh)
        {
            // The enum value is cast to its int and used as the numeric argument of the TYPE
            // query. For example, an AttachmentCh member whose value is 1 sends 1.
            string commandStr = CombineGetCommandStr("TYPE", (int)attachmentCh);
            return GetParameter(commandStr);
        }
        /// <summary>
        /// センサの種類
        /// </summary>
        public string GetSensor()
        {
            string commandStr = CombineGetCommandStr("SENSOR", ch);
            return GetParameterString(commandStr);
        }
        public float GetSampleRackType(SampleRackType sampleRackType)
        {
            string commandStr = CombineGetCommandStr("SRTYPE", (int)sampleRackType);
            return GetParameterFloat(commandStr);
        }
    }
}
