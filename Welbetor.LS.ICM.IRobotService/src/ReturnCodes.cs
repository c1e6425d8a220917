namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// Return codes of SiLAReturnValue.returnCode, written from their users in 020 and 044.
    /// 1 is success (020 tests returnCode != 1); a finished asynchronous command reports 3.
    /// </summary>
    public enum ReturnCodes
    {
        Success = 1,
        AsynchronousCommandAccepted = 2,
        AsynchronousCommandFinished = 3,
        DEVICE_BUSY_ERROR = 4,
        Locked = 5,
        INVALID_REQUEST_ID = 6,
        INVALID_COMMAND = 9,
        CommandRejected = 10,
        ParameterError = 11,
        FinishedWithWarning = 12,
        ConditionNotSatisfied = 13,

        // Device-specific codes.
        Error = 1000,
        DEVICE_ERROR = 1001,
        EXCEPTION = 1002,
        EXTERNAL_CONTROL_ERROR = 1003,
        DeviceNotFound = 1004,
        NoData = 1005,
        NotDefineHandled = 1006,
        RUNNING = 1007,
        NA = 1008,
        UnknownError = 1009,
    }
}
