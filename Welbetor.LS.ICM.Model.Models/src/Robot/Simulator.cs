/*
 * Stands in for a device. Each command returns a result with code NotDefineHandled, the text
 * "Simulator: " plus the command's name, and a zero duration, and does nothing else.
 * ReturnValueMaker must be set before any command runs; setting it also hands it to the
 * MethodInfoChecker, so both build results the same way. Device identity comes from assembly
 * attributes and from the current AppModel's measurement context.
 */
using System;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class Simulator : IExternalDeviceControlable
    {
        private ReturnValueMaker returnValueMaker;
        private MethodInfoChecker methodInfoChecker = new MethodInfoChecker();

        private const string HEADER = "Simulator: ";

        private SiLAReturnValue MakeSimulatedReturnValue(string message)
        {
            // Each caller passes its own name from GetCurrentMethod, so Pause() yields "Simulator:
            // Pause"; with no ReturnValueMaker set, this call throws NullReferenceException.
            return this.ReturnValueMaker.MakeReturnValue(ReturnCodes.NotDefineHandled, HEADER + message, IRobotService.Util.ConvertToDuraionString(TimeSpan.Zero));
        }

        #region IExternalDeviceControlable member

        public SiLAReturnValue Abort()
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue DoContinue()
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue Pause()
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue CloseDoor()
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// The ref data is left as it was passed in, and methodName is not checked.
        /// </summary>
        public SiLAReturnValue ExecuteMethod(string methodName, ref string data)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue GetParameters(ref string data)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue OpenDoor()
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue SetParameters(ParameterSet param)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public ReturnValueMaker ReturnValueMaker
        {
            get
            {
                return this.returnValueMaker;
            }
            set
            {
                this.returnValueMaker = value;
                // Keeping both on one maker makes the checker's results match the ones built here.
                this.methodInfoChecker.ReturnValueMaker = value;
            }
        }

        public MethodInfoChecker MethodInfoChecker
        {
            get
            {
                return this.methodInfoChecker;
            }
        }

        public bool CanExecuteDevice()
        {
            // Always true, so callers never see the simulator as unavailable.
            return true;
        }

        public void ApplicationExit()
        {
            // nop
        }

        public string GetExternalControlArguments()
        {
            return string.Empty;
        }

        public string DeviceManufacturer
        {
            get { return Util.VersionInfoCollecter.AssemblyCompany; }
        }

        public string DeviceName
        {
            get { return Util.VersionInfoCollecter.AssemblyProduct; }
        }

        public string DeviceSerialNumber
        {
            // Read on each access from the current AppModel, so it follows the measurement
            // context's serial number.
            get { return AppModel.CurrentInstance.MeasurementContextViewModel.SerialNumber; }
        }

        public string DeviceFirmwareVersion
        {
            get { return AppModel.CurrentInstance.MeasurementContextViewModel.FirmwareVersion; }
        }

        public bool IsInterLocked
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the simulated result without looking at methodName; the two checks below do the
        /// same with their arguments.
        /// </summary>
        public SiLAReturnValue CheckMethodName(string methodName)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue CheckMethodParameter(string methodName)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public SiLAReturnValue CheckParameter(ParameterSet paramset)
        {
            return MakeSimulatedReturnValue(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Clears the parameters held by the MethodInfoChecker; the simulated commands here do not
        /// use it.
        /// </summary>
        public void ResetHoldingParamerter()
        {
            this.MethodInfoChecker.ResetParamHolder();
        }

        #endregion
    }
}
