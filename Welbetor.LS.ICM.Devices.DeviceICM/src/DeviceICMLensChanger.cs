/*
 * Implements the revolver interface for the lens changer by forwarding position, move, speed,
 * sensor and COFF to integer parameters on channel 1, with PrimaryChar set to "LC_". Unlike the
 * stage, move commands return as soon as SetParameter does, with no added wait.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMLensChanger : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.IMSRevolver
    {
        public DeviceICMLensChanger(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "LC_"; }

        public int GetPos() { return GetParameter("POS", 1); }
        public void SetPos(int param) { SetParameter("POS", 1, param); }
        public int GetMove() { return GetParameter("MOVE", 1); }
        public void SetMove(int param) { SetParameter("MOVE", 1, param); }
        /// <summary>
        /// Sends MOVE+ rather than MOVE; the value is passed as given.
        /// </summary>
        public void SetMovePlus(int param) { SetParameter("MOVE+", 1, param); }
        public int GetSpeed() { return GetParameter("SPEED", 1); }
        public void SetSpeed(int param) { SetParameter("SPEED", 1, param); }
        public int GetSensor() { return GetParameter("SENSOR", 1); }
        public int GetCoff() { return GetParameter("COFF", 1); }
        public void SetCoff(int param) { SetParameter("COFF", 1, param); }
    }
}
