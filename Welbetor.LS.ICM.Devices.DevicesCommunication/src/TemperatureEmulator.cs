/*
 * Holds in-memory state that emulates temperature-control hardware: boards, sensors and heaters.
 * The constructor creates one emulator for each value of ThermoBoardID, ThermoSensorID and
 * SSRHeaterID, so every defined ID has an entry in the matching dictionary. Each emulator keeps
 * writable settings next to fixed actual values, and nothing here changes them over time.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// 温調のエミュレーター　薬液、レジスト含む
    /// </summary>
    public class TemperatureEmulator
    {
        public TemperatureEmulator()
        {
            BoardDic = new System.Collections.Generic.Dictionary<ThermoBoardID, ThermoBoardEmulator>();
            foreach (ThermoBoardID boardID in System.Enum.GetValues(typeof(ThermoBoardID)))
                BoardDic.Add(boardID, new ThermoBoardEmulator());
            SensorDic = new System.Collections.Generic.Dictionary<ThermoSensorID, ThermoSensorEmulator>();
            foreach (ThermoSensorID sensorID in System.Enum.GetValues(typeof(ThermoSensorID)))
                SensorDic.Add(sensorID, new ThermoSensorEmulator());
            HeaterDic = new System.Collections.Generic.Dictionary<SSRHeaterID, HeaterEmulator>();
            foreach (SSRHeaterID heaterID in System.Enum.GetValues(typeof(SSRHeaterID)))
                HeaterDic.Add(heaterID, new HeaterEmulator());
        }

        /// <summary>
        /// These are public fields, so callers can replace a whole dictionary as well as its
        /// entries.
        /// </summary>
        public System.Collections.Generic.Dictionary<ThermoBoardID, ThermoBoardEmulator> BoardDic;
        public System.Collections.Generic.Dictionary<ThermoSensorID, ThermoSensorEmulator> SensorDic;
        public System.Collections.Generic.Dictionary<SSRHeaterID, HeaterEmulator> HeaterDic;
    }

    public class ThermoBoardEmulator
    {
        public ThermoBoardEmulator()
        {
            // IntStdr starts at a random value in [0, 1) from a Random created for each board; the
            // other settings keep their initial values.
            IntStdr = (float)new System.Random().NextDouble();
        }
        #region Settings
        public int ReferenceCh { get; set; } = 1;
        public float RProof { get; set; }
        public float IntStdr { get; set; }
        public float OffsetTemp { get; set; }
        #endregion
        #region Actual Values
        /// <summary>
        /// The version strings are fixed and read-only.
        /// </summary>
        public string FirmVer { get; } = "1.00f";
        public string BoardRev { get; } = "1.00b";
        public string SlaveRev { get; } = "1.00s";
        #endregion
    }

    public class ThermoSensorEmulator
    {
        public ThermoSensorEmulator()
        {
        }

        #region Settings/Actual Values
        /// <summary>
        /// CurrentTemp is read-only and always 25, whatever the heater settings; AlarmTemp starts
        /// at 55 and can be changed.
        /// </summary>
        public float CurrentTemp { get; } = 25f;
        public float AlarmTemp { get; set; } = 55f;
        #endregion
    }

    public class HeaterEmulator
    {
        public HeaterEmulator()
        {
        }

        #region Settings
        public OnOff ManualCtrl { get; set; }
        public OnOff AutoCtrl { get; set; } = OnOff.ON;
        public float TargetTemp { get; set; } = 37.0f;
        public float MaxTargetTemp { get; set; } = 55.0f;
        /// <summary>
        /// Proportionnal band
        /// </summary>
        public float P { get; set; } = 0.15f;
        /// <summary>
        /// Integral coefficient
        /// </summary>
        public float I { get; set; } = 0.03f;
        /// <summary>
        /// Derivative coefficient
        /// </summary>
        public float D { get; set; } = 0.05f;
        #endregion

        #region Actual Values
        /// <summary>
        /// Bit has no setter or initializer, so it always holds the default OnOff value; CtrlRate
        /// and ActualTargetTemp are likewise fixed at 0.5 and 40.
        /// </summary>
        public OnOff Bit { get; }
        public float CoefA { get; set; }
        public float CoefB { get; set; }
        public float CtrlRate { get; } = 0.5f;
        public float ActualTargetTemp { get; } = 40f;
        #endregion
    }
}
