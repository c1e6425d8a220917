/*
 * Exposes the gas mixer's CO2, N2 and O2 control switches, MFC target and pump switch as integer
 * get/set pairs on channel 1, with PrimaryChar set to "GM_". Each setter forwards its argument
 * unchanged and each getter queries the device directly; no state is kept in this class, so
 * reading back after a write is how a caller sees the device's value.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMGasMixer : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.ICM.IGasMixser
    {
        public DeviceICMGasMixer(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "GM_"; }

        public int GetCo2ControlOn() { return GetParameter("CO2CTRLON", 1); }
        public void SetCo2ControlOn(int control) { SetParameter("CO2CTRLON", 1, control); }

        public int GetN2ControlOn() { return GetParameter("N2CTRLON", 1); }
        public void SetN2ControlOn(int control) { SetParameter("N2CTRLON", 1, control); }

        public int GetO2ControlOn() { return GetParameter("O2CTRLON", 1); }
        public void SetO2ControlOn(int control) { SetParameter("O2CTRLON", 1, control); }

        public int GetMFCTarget() { return GetParameter("MFCTRGT", 1); }
        public void SetMFCTarget(int value) { SetParameter("MFCTRGT", 1, value); }

        public int GetPumpOn() { return GetParameter("PUMPON", 1); }
        public void SetPumpOn(int pump) { SetParameter("PUMPON", 1, pump); }
    }
}
