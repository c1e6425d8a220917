/*
 * Get/Set pairs of int settings for a gas mixer: separate CO2, N2 and O2 control flags, an MFC
 * target and a pump flag.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public interface IGasMixser
    {
        int GetCo2ControlOn();
        void SetCo2ControlOn(int control);

        int GetN2ControlOn();
        void SetN2ControlOn(int control);

        int GetO2ControlOn();
        void SetO2ControlOn(int control);

        int GetMFCTarget();
        void SetMFCTarget(int value);

        int GetPumpOn();
        void SetPumpOn(int pump);
    }
}
