/*
 * Holds the emulated state of an SS2k unit. It covers motors, cover doors, five solenoid valves, a
 * water supplier and a temperature controller. The constructor fills the door and valve
 * dictionaries, so the door members depend on it having run. Door history is read and written as
 * decimal-number strings converted to and from enums. Change notices go through
 * BindingWindowsDispatcher, which ICMEmurateParamsViewModel sets.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class SS2kEmulateParams : INotifyPropertyChanged
    {
        /// <summary>
        /// Each axis group follows the same pattern: Speed defaults to 3, Ver to "0.10", and the
        /// other numbers to 0.
        /// </summary>
        public int DispenserXPos { get; set; }
        public int DispenserXSpeed { get; set; } = 3;
        public int DispenserXPulse { get; set; }
        public int DispenserXCoff { get; set; }
        public string DispenserXVer { get; set; } = "0.10";
        public int DispenserYPos { get; set; }
        public int DispenserYSpeed { get; set; } = 3;
        public int DispenserYPulse { get; set; }
        public int DispenserYCoff { get; set; }
        public string DispenserYVer { get; set; } = "0.10";
        public int DispenserZPos { get; set; }
        public int DispenserZSpeed { get; set; } = 3;
        public int DispenserZPulse { get; set; }
        public int DispenserZCoff { get; set; }
        public string DispenserZVer { get; set; } = "0.10";
        public int SyringePos { get; set; }
        public int SyringeSpeed { get; set; } = 3;
        public int SyringePulse { get; set; }
        public int SyringeCoff { get; set; }
        public string SyringeVer { get; set; } = "0.10";
        public int SampleRackPos { get; set; }
        public int SampleRackSpeed { get; set; } = 3;
        public int SampleRackPulse { get; set; }
        public int SampleRackCoff { get; set; }
        public string SampleRackVer { get; set; } = "0.10";

        public int SampleRackTHPos { get; set; }
        public int SampleRackTHSpeed { get; set; } = 3;
        public int SampleRackTHPulse { get; set; }
        public int SampleRackTHCoff { get; set; }
        public string SampleRackTHVer { get; set; } = "0.10";
        
        public int TipRackPos { get; set; }
        public int TipRackSpeed { get; set; } = 3;
        public int TipRackPulse { get; set; }
        public int TipRackCoff { get; set; }
        public string TipRackVer { get; set; } = "0.10";
        public int TSHShutterPos { get; set; }
        public int TSHShutterSpeed { get; set; } = 3;
        public int TSHShutterPulse { get; set; }
        public int TSHShutterCoff { get; set; }
        public string TSHShutterVer { get; set; } = "0.10";
        public bool IsTipSet { get; set; }
        public float TipPressure { get; set; }
        public bool UseRegulator { get; set; }
        /// <summary>
        /// Holds only the TipRack, Incubator and SampleRack keys. Indexing any other channel throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<CoverDoorCh, CoverDoorEmulator> CoverDoor { get; set; }
        public Dictionary<SolenoidValveCh, OnOff> SolenoidValve { get; set; }
        public WaterSupplierEmulator WaterSupplier { get; set; }
        public TemperatureEmulator TempController { get; set; }
        public string LaserSensorPower { get; set; } = "0";
        public string LaserSensorDirection { get; set; } = "0";
        /// <summary>
        /// A door counts as open when its Position is 2.
        /// </summary>
        public bool IsTipRackDoorOpened
        {
            get
            {
                return CoverDoor[CoverDoorCh.TipRack].Position == 2;
            }
            set
            {
                CoverDoor[CoverDoorCh.TipRack].Position = IsTipRackDoorOpened ? 1 : 2;
                OnPropertyChanged("IsTipRackDoorOpened");
            }
        }
        public bool IsSampleRackDoorOpened
        {
            get
            {
                return CoverDoor[CoverDoorCh.SampleRack].Position == 2;
            }
            set
            {
                CoverDoor[CoverDoorCh.SampleRack].Position = IsSampleRackDoorOpened ? 1 : 2;
                OnPropertyChanged("IsSampleRackDoorOpened");
            }
        }
        
        /// <summary>
        /// Starts with a no-op handler, so the event begins non-null.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged =
            new System.ComponentModel.PropertyChangedEventHandler((sender, args) => { return; });
        /// <summary>
        /// Creates a separate CoverDoorEmulator for each door, so the doors never share state.
        /// </summary>
        public SS2kEmulateParams()
        {
            this.CoverDoor = new Dictionary<CoverDoorCh, CoverDoorEmulator>()
            {
                {CoverDoorCh.TipRack,new CoverDoorEmulator()},
                {CoverDoorCh.Incubator,new CoverDoorEmulator()},
                {CoverDoorCh.SampleRack,new CoverDoorEmulator()}
            };
            // All five valves start OFF.
            this.SolenoidValve = new Dictionary<SolenoidValveCh, OnOff>()
            {
                {SolenoidValveCh.Valve1,OnOff.OFF},
                {SolenoidValveCh.Valve2,OnOff.OFF},
                {SolenoidValveCh.Valve3,OnOff.OFF},
                {SolenoidValveCh.Valve4,OnOff.OFF},
                {SolenoidValveCh.Valve5,OnOff.OFF}
            };
            WaterSupplier = new WaterSupplierEmulator();
            TempController = new TemperatureEmulator();
        }
        /// <summary>
        /// Both strings are parsed as decimal integers, and int.Parse throws on anything else. The
        /// enum cast does not check the range, so an undefined history number is stored as it is. A
        /// channel number outside the three door keys throws KeyNotFoundException.
        /// </summary>
        public void UpdateDoorHist(string doorCh, string hist)
        {
            CoverDoorCh doorChEnum = (CoverDoorCh)int.Parse(doorCh);
            DoorHistory histEnum = (DoorHistory)int.Parse(hist);
            CoverDoor[doorChEnum].MoveHistory = histEnum;
        }
        public string GetDoorHist(string doorCh)
        {
            CoverDoorCh doorChEnum = (CoverDoorCh)int.Parse(doorCh);
            // Returns the history's numeric value as text, so a stored value of 3 becomes "3". The
            // channel is parsed the same way as in UpdateDoorHist.
            return ((int)CoverDoor[doorChEnum].MoveHistory).ToString("d");
        }

        /// <summary>
        /// Set when ICMEmurateParamsViewModel.BindingWindowsDispatcher is assigned.
        /// </summary>
        public Dispatcher BindingWindowsDispatcher { get; set; }

        private void OnPropertyChanged(string prmName)
        {
            Action<string> shootPropChanged = (name) =>
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            };
            // Runs the handlers synchronously on the dispatcher thread before returning.
            BindingWindowsDispatcher.Invoke(shootPropChanged, prmName);
        }
    }
}
