/*
 * Holds one emulator per control device (temperature, system utility, water immersion lens, gas
 * mixer, motor board) and a dictionary of motor command emulators keyed by board and axis, all
 * created in the constructor. Property change notifications are sent through a WPF Dispatcher,
 * which callers must assign before any notification is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication.CQV
{
    public class CQVEmulateParams : INotifyPropertyChanged
    {
        #region Control Device

        /// <summary>
        /// Temperature Controller
        /// </summary>
        public TemperatureEmulator TempController { get; set; }

        /// <summary>
        /// System Utility
        /// </summary>
        public SystemUtilityEmulator SystemUtility;

        /// <summary>
        /// Water Immersion Lens
        /// </summary>
        public WaterImmersionLensEmulator WaterImmersionLens { get; set; }

        /// <summary>
        /// Gas Mixer
        /// </summary>
        public GasMixerEmulator GaxMixer;

        /// <summary>
        /// Motor Board
        /// </summary>
        public MotorBoardEmulator MotorBoard;

        /// <summary>
        /// Motor Command Module
        /// </summary>
        public Dictionary<Tuple<MotorBoardID, AxisNum>, MotorCommandEmulator> MotorCommandDic =
            new Dictionary<Tuple<MotorBoardID, AxisNum>, MotorCommandEmulator>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CQVEmulateParams()
        {
            TempController = new TemperatureEmulator();
            SystemUtility = new SystemUtilityEmulator();
            WaterImmersionLens = new WaterImmersionLensEmulator();
            GaxMixer = new GasMixerEmulator();
            MotorBoard = new MotorBoardEmulator();

            // Adds an entry for every board and axis pair. For example, 8 boards and 2 axes would
            // give 16 entries.
            foreach (MotorBoardID boardId in Enum.GetValues(typeof(MotorBoardID)))
            {
                foreach (AxisNum axisNum in Enum.GetValues(typeof(AxisNum)))
                {
                    MotorCommandDic.Add(new Tuple<MotorBoardID, AxisNum>(boardId, axisNum),
                        new MotorCommandEmulator());
                }
            }

            // Remove not used Objective and Wheel Motor
            MotorCommandDic.Remove(new Tuple<MotorBoardID, AxisNum>(MotorBoardID.Board4, AxisNum.Axis2));
            // Removal by a freshly built tuple works because Tuple compares its items by value.
            // Remove returns false without throwing if the pair is absent, so the dictionary ends
            // with three fewer entries than the full board × axis count.
            MotorCommandDic.Remove(new Tuple<MotorBoardID, AxisNum>(MotorBoardID.Board5, AxisNum.Axis2));
            MotorCommandDic.Remove(new Tuple<MotorBoardID, AxisNum>(MotorBoardID.Board7, AxisNum.Axis2));
        }

        #endregion

        #region Event

        /// <summary>
        /// Notify properties
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        /// <summary>
        /// Notify Dispatcher
        /// </summary>
        public Dispatcher BindingWindowsDispatcher { get; set; }

        /// <summary>
        /// Notify Property Change
        /// </summary>
        private void OnPropertyChanged(string prmName)
        {
            Action<string> act = name =>
            {
                // PropertyChanged starts as an empty delegate, so it is never null here and needs
                // no check.
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            };

            // BindingWindowsDispatcher must already be set, or this line throws
            // NullReferenceException. Invoke runs the handlers synchronously on the dispatcher's
            // thread and blocks the caller until they finish.
            BindingWindowsDispatcher.Invoke(act, prmName);
        }
    }
}
