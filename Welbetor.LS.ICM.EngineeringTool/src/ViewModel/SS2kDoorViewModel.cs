/*
 * Manual control of one SS2k cover door motor: the user picks a door channel, and commands read or
 * set its pulse position, speed, excitation, taught positions, sensors and interlock through the
 * handling device manager's CoverDoor and Utility interfaces. Every device call targets
 * SelectedDoor, so after the door changes, ChangeSelectedDoor rereads all parameters.
 * GetAllParameters sets IsConnected, which together with SelectedCoff decides IsEnable for bound
 * controls. Position moves reread pulse, sensor and interlock afterwards, and a background task
 * polls sensor and interlock once a second while IsToggleClicked stays true. Open and Close touch
 * each device link only when its state needs changing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class SS2kDoorViewModel : ViewModelBase, IComPortChangable
    {
        // Field
        #region ・Connectivity

        private bool isConnected = false;

        #endregion

        #region ・Zone

        /// <summary>
        /// Maps each door channel to the label shown in the door picker; it is filled once in the
        /// constructor.
        /// </summary>
        private Dictionary<CoverDoorCh, string> doorList;
        /// <summary>
        /// Starts on the left door, so any read made before the user picks a door goes to TipRack.
        /// </summary>
        private CoverDoorCh selectedDoor = CoverDoorCh.TipRack;
        /// <summary>
        /// Keys are the numeric CoverDoorPosition values; the position commands receive one of
        /// these keys and cast it back to the enum.
        /// </summary>
        private Dictionary<int, string> positionList;

        #endregion

        #region ・Position

        /// <summary>
        /// Default jog step of 1000 pulses; MoveRelatively applies the sign, so this value is used
        /// as a magnitude.
        /// </summary>
        private int relativePulse = 1000;
        /// <summary>
        /// Holds the last pulse read from the device, or -1 after error code "30008".
        /// </summary>
        private int currentPulse = 0;
        /// <summary>
        /// Upper bound for the relative jog step; MoveRelatively itself does not apply it, so any
        /// limit on RelativePulse is enforced elsewhere.
        /// </summary>
        private int limitRelativePulse = 17880;

        #endregion

        #region ・Motor

        /// <summary>
        /// Local default until GetSpeed reads the device's value.
        /// </summary>
        private MotorSpeed selectedSpeed = MotorSpeed.Fast;
        /// <summary>
        /// Starting at CurrentOff means IsEnable depends only on IsConnected until GetCoff reads
        /// the real excitation state.
        /// </summary>
        private MotorCoff selectedCoff = MotorCoff.CurrentOff;

        #endregion

        #region ・Sensor

        /// <summary>
        /// Comma-joined sensor values written by GetSensor.
        /// </summary>
        private string sensorStatus = "";
        /// <summary>
        /// Either "Locked" or "Free" once GetInterlock has run; empty before the first read.
        /// </summary>
        private string interlockStatus = "";

        #endregion

        #region ・Others

        private string version = "";
        /// <summary>
        /// Loop condition of the polling task; clearing it ends the loop after the pass that is
        /// running, including its one-second sleep.
        /// </summary>
        private bool isToggleClicked = false;

        #endregion

        // Constructor
        public SS2kDoorViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k)
        {
            DeviceManager = deviceManager;
            HandlingDeviceManager = deviceManagerSS2k;

            // The tab in each label separates the door position from its loader name in the
            // display.
            var labelList = new Dictionary<CoverDoorCh, string>()
	        {
                {CoverDoorCh.TipRack, "Left \t: Tip Loader" },
                {CoverDoorCh.Incubator, "Center \t: Incubator Loader"},
                {CoverDoorCh.SampleRack, "Right \t: Collection Loader" },
	        };
            DoorList = labelList;
            // Builds the first position list so the position buttons have entries before any door
            // is chosen.
            InitPositionList();
        }

        #region  // Properties

        public IDeviceManageable DeviceManager { get; private set; }
        public IHandlingDeviceManageable HandlingDeviceManager { get; private set; }

        /// <summary>
        /// The setter also raises IsEnable, because IsEnable is computed from this value.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; RaisePropertyChanged("IsConnected"); RaisePropertyChanged("IsEnable"); }
        }

        public bool IsEnable
        {
            // Manual controls are enabled only while connected and with excitation OFF; both
            // setters raise IsEnable so bound controls refresh.
            get { return IsConnected && SelectedCoff == MotorCoff.CurrentOff; }
        }

        public Dictionary<CoverDoorCh, string> DoorList
        {
            get { return doorList; }
            set { doorList = value; RaisePropertyChanged("DoorList"); }
        }

        /// <summary>
        /// Changing the door only updates this field; nothing is reread from the device until
        /// ChangeSelectedDoor runs.
        /// </summary>
        public CoverDoorCh SelectedDoor
        {
            get { return selectedDoor; }
            set { selectedDoor = value; RaisePropertyChanged("SelectedDoor"); }
        }

        public Dictionary<int, string> PositionList
        {
            get { return positionList; }
            set { positionList = value; RaisePropertyChanged("PositionList"); }
        }

        /// <summary>
        /// Not clamped here, so whatever the binding supplies is sent as the step.
        /// </summary>
        public int RelativePulse
        {
            get { return relativePulse; }
            set { relativePulse = value; RaisePropertyChanged("RelativePulse"); }
        }

        public int CurrentPulse
        {
            get { return currentPulse; }
            set { currentPulse = value; RaisePropertyChanged("CurrentPulse"); }
        }

        public int LimitRelativePulse
        {
            get { return limitRelativePulse; }
            set { limitRelativePulse = value; RaisePropertyChanged("LimitRelativePulse"); }
        }

        public MotorSpeed SelectedSpeed
        {
            get { return selectedSpeed; }
            set { selectedSpeed = value; RaisePropertyChanged("SelectedSpeed"); }
        }

        /// <summary>
        /// Set both from the UI and from GetCoff; setting it sends nothing to the device,
        /// ChangeSelectedCoff does that.
        /// </summary>
        public MotorCoff SelectedCoff
        {
            get { return selectedCoff; }
            set { selectedCoff = value; RaisePropertyChanged("SelectedCoff"); RaisePropertyChanged("IsEnable"); }
        }

        public string SensorStatus
        {
            get { return sensorStatus; }
            set { sensorStatus = value; RaisePropertyChanged("SensorStatus"); }
        }

        public string InterlockStatus
        {
            get { return interlockStatus; }
            set { interlockStatus = value; RaisePropertyChanged("InterlockStatus"); }
        }

        public string Version
        {
            get { return version; }
            set { version = value; RaisePropertyChanged("Version"); }
        }

        /// <summary>
        /// Setting this to true does not start polling by itself; GetSensorContinuouslyCommand must
        /// run, and each run starts a separate polling task.
        /// </summary>
        public bool IsToggleClicked
        {
            get { return isToggleClicked; }
            set { isToggleClicked = value; RaisePropertyChanged("IsToggleClicked"); }
        }

        #endregion

        #region  // Commands

        private RelayCommand changeSelectedDoor;
        public RelayCommand ChangeSelectedDoor
        {
            get
            {
                // Rereads every parameter for the newly selected door, then rebuilds the position
                // list.
                return changeSelectedDoor ?? (changeSelectedDoor = new RelayCommand(
                    () => { GetAllParameters(); InitPositionList(); },
                    () => true));
            }
        }
        private RelayCommand changeSelectedSpeed;
        public RelayCommand ChangeSelectedSpeed
        {
            get
            {
                // Sends the current SelectedSpeed, so the binding must update SelectedSpeed before
                // this command runs.
                return changeSelectedSpeed ?? (changeSelectedSpeed = new RelayCommand(
                    () => { ChangeSpeed(); },
                    () => true));
            }
        }
        private RelayCommand changeSelectedCoff;
        public RelayCommand ChangeSelectedCoff
        {
            get
            {
                // Sends the current SelectedCoff; the setter has already raised IsEnable, so
                // controls follow the chosen value even if the device call then fails.
                return changeSelectedCoff ?? (changeSelectedCoff = new RelayCommand(
                    () => { ChangeCoff(); },
                    () => true));
            }
        }

        private RelayCommand searchOriginCommand;
        public RelayCommand SearchOriginCommand
        {
            get
            {
                return searchOriginCommand ?? (searchOriginCommand = new RelayCommand(
                    () => SearchOrigin(),
                    () => true));
            }
        }
        private RelayCommand relativeMoveMinusCommand;
        public RelayCommand RelativeMoveMinusCommand
        {
            get
            {
                return relativeMoveMinusCommand ?? (relativeMoveMinusCommand = new RelayCommand(
                    () => MoveRelatively(false),
                    () => true));
            }
        }
        private RelayCommand relativeMovePlusComand;
        public RelayCommand RelativeMovePlusCommand
        {
            get
            {
                return relativeMovePlusComand ?? (relativeMovePlusComand = new RelayCommand(
                     () => MoveRelatively(true),
                     () => true));
            }
        }
        private RelayCommand<int> setPositionCommand;
        public RelayCommand<int> SetPositionCommand
        {
            get
            {
                // The parameter is a PositionList key, e.g. the numeric value of a
                // CoverDoorPosition member.
                return setPositionCommand ?? (setPositionCommand = new RelayCommand<int>(
                    (int position) => SetPosition(position),
                    (int position) => true));
            }
        }
        private RelayCommand<int> setTeachPositionCommand;
        public RelayCommand<int> SetTeachPositionCommand
        {
            get
            {
                // Registering needs confirmation; Cancel leaves the device untouched. For position
                // 3 the prompt reads "...current position as #3 ?".
                return setTeachPositionCommand ?? (setTeachPositionCommand = new RelayCommand<int>(
                    (int position) => { if (MessageBox.Show("Do you want to register the current position as #" + position + " ?", "Caution", MessageBoxButton.OKCancel) == MessageBoxResult.OK) { SetTeachPosition(position); } },
                    (int position) => true));
            }
        }
        private RelayCommand getSensorContinuouslyCommand;
        public RelayCommand GetSensorContinuouslyCommand
        {
            get
            {
                // The loop runs on a thread-pool thread, so the status setters raise
                // PropertyChanged from that thread, not from the UI thread.
                return getSensorContinuouslyCommand ?? (getSensorContinuouslyCommand = new RelayCommand(
                    () => { Task.Run(() => GetSensorContinuously()); },
                    () => true));
            }
        }

        private RelayCommand checkConnectionCommand;
        public RelayCommand CheckConnectionCommand
        {
            get
            {
                // Only rereads the door parameters; unlike the public CheckConnection it does not
                // run the firmware connection check first.
                return checkConnectionCommand ?? (checkConnectionCommand = new RelayCommand(
                    () => GetAllParameters(),
                    () => true));
            }
        }

        #endregion

        #region  // Methods

        /// <summary>
        /// Runs in the constructor and on every door change; the keys do not depend on the door,
        /// but each call assigns a new dictionary and raises PositionList.
        /// </summary>
        private void InitPositionList()
        {
            // The list is built from every CoverDoorPosition value as a number-to-name map.
            PositionList = Enum.GetValues(typeof(CoverDoorPosition))
                    .Cast<CoverDoorPosition>()
                    .ToDictionary(key => (int)key, value => $"{value}");
            // The origin position is removed from the choices because SearchOrigin moves there on
            // its own command.
            PositionList.Remove((int)CoverDoorPosition.Origin);
            // Unknown may not exist as a distinct key, so it is removed only when present.
            if (PositionList.ContainsKey((int)CoverDoorPosition.Error))
            {
                PositionList.Remove((int)CoverDoorPosition.Error);
            }
        }

        private void SearchOrigin()
        {
            // Origin search is a move to the LeftClamp_RightClose position, with the same refresh
            // of pulse, sensor and interlock as any other position move.
            SetPosition((int)CoverDoorPosition.Origin);
        }

        /// <summary>
        /// Catches its own errors, so callers go on to the sensor and interlock reads even when the
        /// pulse read fails, and GetAllParameters can still set IsConnected to true.
        /// </summary>
        private void GetCurrentPulse()
        {
            try
            {
                CurrentPulse = HandlingDeviceManager.CoverDoor.GetMove(SelectedDoor);
            }
            catch (RemoteDeviceBaseCommandException exc)
            {
                // Error code "30008" is shown as a pulse of -1; any other device command error
                // leaves CurrentPulse as it was and shows no message.
                if (exc.Result.ErrorMessage == "30008")
                {
                    CurrentPulse = -1;
                }
            }
            catch (Exception ex)
            {
                // Any non-command error shows a dialog, preferring the inner exception's message,
                // and CurrentPulse keeps its old value.
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void MoveRelatively(bool isPositive)
        {
            // The minus direction negates the step, e.g. a step of 1000 moves by -1000 pulses.
            int pulse = ( isPositive ? RelativePulse : (-1) * RelativePulse );
            try
            {
                // Relative move by the signed pulse; if it throws, the rereads below are skipped
                // and the screen keeps the values from before the move.
                HandlingDeviceManager.CoverDoor.SetMovePlus(SelectedDoor, pulse);

                // After a move, pulse, sensor and interlock are read again so the screen shows the
                // state after the move.
                GetCurrentPulse();
                GetSensor();
                GetInterlock();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// The number is cast to CoverDoorPosition without a range check, so the device receives
        /// whatever key was passed.
        /// </summary>
        private void SetPosition(int positionNumber)
        {
            try
            {
                // Absolute move to a stored position; it is followed by the same pulse, sensor and
                // interlock rereads as a relative move.
                HandlingDeviceManager.CoverDoor.SetPosition(SelectedDoor, (CoverDoorPosition)positionNumber);

                GetCurrentPulse();
                GetSensor();
                GetInterlock();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void SetTeachPosition(int positionNumber)
        {
            try
            {
                // Stores the door's present position under the given number; nothing is reread
                // afterwards, since the door does not move.
                HandlingDeviceManager.CoverDoor.SetTeachPos(SelectedDoor, (CoverDoorPosition)positionNumber);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ChangeSpeed()
        {
            try
            {
                // Applies the speed to the selected door only; the other doors keep their own
                // settings.
                HandlingDeviceManager.CoverDoor.SetSpeed(SelectedDoor, SelectedSpeed);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// No try block here: an error propagates to GetAllParameters, which then marks the door as
        /// disconnected.
        /// </summary>
        private void GetSpeed()
        {
            SelectedSpeed = HandlingDeviceManager.CoverDoor.GetSpeed(SelectedDoor);
        }

        private void ChangeCoff()
        {
            try
            {
                // A failure shows a dialog, but SelectedCoff keeps the value the user chose, even
                // though the device may not have applied it.
                HandlingDeviceManager.CoverDoor.SetCoff(SelectedDoor, SelectedCoff);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void GetCoff()
        {
            // Setting SelectedCoff here also raises IsEnable, so the manual controls follow the
            // device's actual excitation state.
            SelectedCoff = HandlingDeviceManager.CoverDoor.GetCoff(SelectedDoor);
        }

        private void GetSensor()
        {
            // Not caught here; MoveRelatively, SetPosition and GetAllParameters catch for it,
            // while the polling loop does not.
            var sensors = HandlingDeviceManager.CoverDoor.GetSensor(SelectedDoor);
            // Sensor values are shown as one comma-separated line; an empty result gives an empty
            // string.
            SensorStatus = string.Join(", ", sensors);
        }

        private void GetVersion()
        {
            // The firmware version is read per door channel, so it is refreshed whenever the door
            // changes.
            Version = HandlingDeviceManager.CoverDoor.GetVersion(SelectedDoor);
        }

        private void GetAllParameters()
        {
            try
            {
                // Read order matters for error handling: the pulse read handles its own errors,
                // while a failure in any later read stops the remaining reads and jumps to the
                // catch block.
                GetCurrentPulse();
                GetSpeed();
                GetCoff();
                GetSensor();
                GetVersion();
                GetInterlock();

                // IsConnected becomes true only after every read succeeds; any failure marks the
                // door as disconnected.
                IsConnected = true;
            }
            catch (Exception ex)
            {
                // Clearing IsConnected also raises IsEnable, which disables the manual controls.
                IsConnected = false;
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void GetInterlock()
        {
            // Each door channel maps to the interlock sensor of its own number (centre door 1,
            // left door 2, right door 3); an unmapped channel falls back to no sensor (0).
            var cmd = SelectedDoor == CoverDoorCh.Incubator ? DigitalSensorID.InterlockDoor1
                              : SelectedDoor == CoverDoorCh.TipRack ? DigitalSensorID.InterlockDoor2
                              : SelectedDoor == CoverDoorCh.SampleRack ? DigitalSensorID.InterlockDoor3
                              : default(DigitalSensorID);
            // The interlock is read through Utility's digital sensors, not through the CoverDoor
            // interface.
            var status = HandlingDeviceManager.Utility.GetDigitalSensorStatus(cmd);

            // Only On reads as "Locked"; every other status is shown as "Free".
            InterlockStatus = (status == OnOff.ON ? "Locked" : "Free");
        }

        private void GetSensorContinuously()
        {
            // Exceptions here are not caught, so a device error ends the polling task without a
            // message.
            while(IsToggleClicked)
            {
                GetSensor();
                GetInterlock();

                // One-second polling period; each pass queries the device twice, for sensor and
                // interlock.
                Thread.Sleep(1000);
            }
        }

        #endregion

        #region  // Connect

        /// <summary>
        /// Rereads the door parameters only when the firmware check passes; on failure IsConnected
        /// keeps its previous value.
        /// </summary>
        public bool CheckConnection()
        {
            var result = SS2kFirmViewModel.CheckConnection(DeviceManager, HandlingDeviceManager);

            if(result)
            {
                GetAllParameters();
            }

            return result;
        }
        /// <summary>
        /// Closes each link only when it is open, so calling Close again makes no further close
        /// calls.
        /// </summary>
        public void Close()
        {
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.Close();
            }

            if (HandlingDeviceManager.RemoteDevice.IsOpened)
            {
                HandlingDeviceManager.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// Each link is reopened only when closed, so one that is already open is not interrupted.
        /// </summary>
        public void Open()
        {
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }

            if (!HandlingDeviceManager.RemoteDevice.IsOpened)
            {
                HandlingDeviceManager.RemoteDevice.ReOpen();
            }
        }

        #endregion
    }
}
