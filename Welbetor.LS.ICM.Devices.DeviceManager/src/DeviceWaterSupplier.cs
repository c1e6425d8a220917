/*
 * Controls a water supplier through MiscDeviceBase: PUMP switches the pump, CTRLON automatic
 * control, INTERVAL the automatic interval and TIME the supply duration. Each method sends one
 * synchronous command. PUMP, CTRLON and INTERVAL include ch, while TIME takes a supply channel
 * from the caller.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceWaterSupplier : MiscDeviceBase, IWaterSupplier
    {
        protected override string DeviceID { get { return "WS_"; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceWaterSupplier(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetWaterPump(OnOff onOff)
        {
            var x = CombineSetCommandStr("PUMP", ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetWaterPump()
        {
            var x = CombineGetCommandStr("PUMP", ch);
            return (OnOff)GetParameter(x);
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

        public void SetAutoSupplyInterval(int interval)
        {
            // The interval is passed through unchecked, so zero or negative values reach the
            // device as given.
            var x = CombineSetCommandStr("INTERVAL", ch, interval);
            SetParameter(x);
        }

        public int GetAutoSupplyInterval()
        {
            var x = CombineGetCommandStr("INTERVAL", ch);
            return GetParameter(x);
        }

        public void SetDurationOfAutoSupply(WaterSupplyCh supplyCh, int duration)
        {
            // The WaterSupplyCh argument replaces ch here, so durations are set per supply channel
            // rather than through the instance's ch.
            var x = CombineSetCommandStr("TIME", (int)supplyCh, duration);
            SetParameter(x);
        }

        public int GetDurationOfAutoSupply(WaterSupplyCh supplyCh)
        {
            var x = CombineGetCommandStr("TIME", (int)supplyCh);
            // The duration comes back as the raw integer reply for that supply channel.
            return GetParameter(x);
        }
    }
}
