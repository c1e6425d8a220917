/*
 * Opens and closes individual solenoid valves through MiscDeviceBase using the POS command, one
 * synchronous command per call.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;


namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceSolenoidValve : MiscDeviceBase, ISolenoidValve
    {
        protected override string DeviceID { get { return "SV_"; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceSolenoidValve(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetPosition(SolenoidValveCh ch, OnOff onOff)
        {
            // The caller's SolenoidValveCh is cast to int and sent in place of the inherited ch,
            // so one instance can address whichever channel is passed.
            var x = CombineSetCommandStr("POS", (int)ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetPosition(SolenoidValveCh ch)
        {
            var x = CombineGetCommandStr("POS", (int)ch);
            return (OnOff)GetParameter(x);
        }
    }
}
