using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication.CQV
{
    /// <summary>
    /// Emulated system utility board: objective lens types by lens number, serial number and
    /// system state.
    /// </summary>
    public class SystemUtilityEmulator
    {
        public Dictionary<int, ObjType> objLensType = new Dictionary<int, ObjType>();

        public string serialNumber = "";

        public SystemState SystemState { get; set; } = SystemState.Idle;
    }

    /// <summary>
    /// Emulated water immersion lens unit.
    /// </summary>
    public class WaterImmersionLensEmulator
    {
    }

    /// <summary>
    /// Emulated gas mixer.
    /// </summary>
    public class GasMixerEmulator
    {
    }

    /// <summary>
    /// Emulated motor boards; FirmVer[n - 1] is the version of board n.
    /// </summary>
    public class MotorBoardEmulator
    {
        public string[] FirmVer { get; } = { "1.00", "1.00", "1.00", "1.00", "1.00", "1.00", "1.00" };
    }

    /// <summary>
    /// Emulated motor axis: taught position number, absolute pulse and its settings.
    /// </summary>
    public class MotorCommandEmulator
    {
        public int Pos { get; set; }
        public int Pulse { get; set; }
        public int Speed { get; set; } = 3;
        public int Coff { get; set; }
        public int BacklashState { get; set; }
        public int BacklashPulse { get; set; }
        public int ResponseDelay { get; set; }
    }
}
