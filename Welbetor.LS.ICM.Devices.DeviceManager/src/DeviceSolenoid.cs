/*
 * Switches a solenoid through MiscDeviceBase: POS sets or reads its OnOff state, and SENSOR
 * returns the sensor reply as a single string. Each call sends one synchronous command that
 * includes ch.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;


namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceSolenoid : MiscDeviceBase, ISolenoid
    {
        protected override string DeviceID { get { return "SL_"; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceSolenoid(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetPosition(OnOff onOff)
        {
            var x = CombineSetCommandStr("POS", ch, (int)onOff);
            SetParameter(x);
        }

        public OnOff GetPosition()
        {
            var x = CombineGetCommandStr("POS", ch);
            // The integer reply is cast to OnOff without validation, so a code outside the enum
            // passes through unnamed.
            return (OnOff)GetParameter(x);
        }

        /// <summary>
        /// onであったonSensor、offであったoffSensorを返す
        /// </summary>
        public string GetSensor()
        {
            var x = CombineGetCommandStr("SENSOR", ch);
            return GetParameterString(x);
        }
    }
}
