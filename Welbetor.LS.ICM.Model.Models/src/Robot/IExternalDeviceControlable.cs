using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// This class describes a interface for controling external devices
    /// </summary>
    public interface IExternalDeviceControlable
    {
        /// <summary>
        /// This command interrupts processing of the currently executed Method
        /// and terminates as reversible of the current processing. 
        /// Robot based on the information set by the failure of the mode,
        /// remove the acceptance records. 
        /// Communication status of the device will be Transparent.
        /// </summary>
        /// <returns></returns>
        SiLAReturnValue Abort();

        /// <summary>
        /// Robot will restart withdrawn after the pause of the notification.
        /// </summary>
        /// <returns></returns>
        SiLAReturnValue DoContinue();

        /// <summary>
        /// This command will interrupt the processing of the currently executed method. 
        /// State of the device device controls the Transparent at the boundary.
        /// </summary>
        /// <returns></returns>
        SiLAReturnValue Pause();

        /// <summary>
        /// The external device will be closed a front door.
        /// Actual control process can implement to this, each device depending on the control relation.
        /// </summary>
        /// <returns></returns>
        SiLAReturnValue CloseDoor();

        /// <summary>
        /// Whether this external device have specific method name.
        /// </summary>
        /// <param name="methodName">the method name for check</param>
        /// <returns>silaerror code</returns>
        SiLAReturnValue CheckMethodName(string methodName);

        /// <summary>
        /// Whether the parameter to be used when executing a specified method is valid.
        /// </summary>
        /// <param name="methodName">the method name to be checked</param>
        /// <returns>result to be checked</returns>
        SiLAReturnValue CheckMethodParameter(string methodName);

        /// <summary>
        /// Execute a specified method.
        /// </summary>
        /// <param name="methodName">the method name to be checked</param>
        /// <param name="data">the architecture dependent return value to be checked</param>
        /// <returns></returns>
        SiLAReturnValue ExecuteMethod(string methodName, ref string data);

        /// <summary>
        /// Get a parameter composition information of the device.
        /// </summary>
        /// <param name="data">the architecture dependent return value to be checked</param>
        /// <returns></returns>
        SiLAReturnValue GetParameters(ref string data);

        /// <summary>
        /// The external device will be Open a front door.
        /// Actual control process can implement to this, each device depending on the control relation.
        /// </summary>
        SiLAReturnValue OpenDoor();

        /// <summary>
        /// Whether this Parameter name and value is valid.
        /// </summary>
        /// <param name="paramset">the parameter set to be checked</param>
        /// <returns>result to be generated</returns>
        SiLAReturnValue CheckParameter(ParameterSet paramset);

        /// <summary>
        /// Reset holding parameter
        /// </summary>
        void ResetHoldingParamerter();
        /// <summary>
        /// Set parameter value.
        /// </summary>
        /// <param name="param">the parameter set to be applied</param>
        /// <returns>the architecture dependent return value to be generated</returns>
        SiLAReturnValue SetParameters(ParameterSet param);

        /// <summary>
        /// Gets an ReturnValueMaker instance
        /// </summary>
        ReturnValueMaker ReturnValueMaker { get; set; }

        /// <summary>
        /// Gets an interlocked state of the transfer device
        /// </summary>
        bool IsInterLocked { get; set; }

        /// <summary>
        /// Queries connected external device's status.
        /// </summary>
        /// <returns>can execute device or not</returns>
        bool CanExecuteDevice();

        /// <summary>
        /// Notifies application exit to the external device.
        /// </summary>
        void ApplicationExit();

        /// <summary>
        /// Gets ExternalControlArguments structure.
        /// </summary>
        /// <returns></returns>
        string GetExternalControlArguments();

        /// <summary>
        /// Gets ManufacturerName information.
        /// </summary>
        string DeviceManufacturer { get; }

        /// <summary>
        /// Gets DeviceType information.
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets DeviceSerialNumber of this device.
        /// </summary>
        string DeviceSerialNumber { get; }


        /// <summary>
        /// Gets DeviceFirmwareVersion of this device.
        /// </summary>
        string DeviceFirmwareVersion { get; }
    }
}
