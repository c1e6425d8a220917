/*
 * Reads and sets the port of a solenoid-valve channel under the "SV_" device prefix. Both calls
 * send the channel as its enum integer, and SetPos also sends the port integer in the same
 * command.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
    

    public class DeviceSolenoidValve : MiscDeviceBase, ISolenoidValve
    {
        /// <summary>
        /// The same kind of prefix appears written directly before the command name in the
        /// temperature board's ExecuteUniqueCommand.
        /// </summary>
        protected override string DeviceID { get { return "SV_"; } }

        #region constructor

        public DeviceSolenoidValve(RemoteDeviceSerial remoteDevice) : base(remoteDevice) {}

        #endregion

        #region ISolenoidValve メンバ

        public SolenoidValvePort GetPos(SolenoidValveCh ch)
        {
            var cmd = this.CombineGetCommandStr("POS", (int)ch);
            // The reply is cast without validation, so an integer outside SolenoidValvePort is
            // returned as a raw value.
            return (SolenoidValvePort)this.GetParameter(cmd);
        }

        public void SetPos(SolenoidValveCh ch, SolenoidValvePort port)
        {
            var cmd = this.CombineSetCommandStr("POS", (int)ch, (int)port);
            this.SetParameter(cmd);
        }

        #endregion
    }
}
