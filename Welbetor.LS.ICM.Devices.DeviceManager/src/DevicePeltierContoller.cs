/*
 * Maps the Peltier controller interface onto MiscDeviceBase commands: CTRLON switches automatic
 * control, TRGTTEMP sets or reads the target temperature as a float, STAT gives the status and
 * CPSW the conduction state. Each method builds one command string and sends it synchronously.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DevicePeltierContoller : MiscDeviceBase, IPeltierControl
    {
        protected override string DeviceID { get { return "PC_"; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DevicePeltierContoller(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetAutoControl(OnOff onOff)
        {
            var x = CombineSetCommandStr("CTRLON", ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetAutoControl()
        {
            var x = CombineGetCommandStr("CTRLON", ch);
            return (OnOff)GetParameter(x);
        }

        public void SetTargetTemp(float temp)
        {
            // The temperature is not range-checked here; it goes to the float overload of the
            // command builder as given.
            var x = CombineSetCommandStr("TRGTTEMP", ch, temp);
            SetParameter(x);
        }

        public float GetTargetTemp()
        {
            var x = CombineGetCommandStr("TRGTTEMP", ch);
            return GetParameterFloat(x);
        }

        public PeltierStatus GetStatus()
        {
            var x = CombineGetCommandStr("STAT", ch);
            // Casting an int to an enum never fails in C#, so an unknown status code arrives as an
            // unnamed PeltierStatus value.
            return (PeltierStatus)GetParameter(x);
        }

        public OnOff GetConduction()
        {
            var x = CombineGetCommandStr("CPSW", ch);
            return (OnOff)GetParameter(x);
        }
    }
}
