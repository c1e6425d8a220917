using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper
{
    /// <summary>
    /// Return codes of the Andor SDK3 (atcore.h) that the wrapper compares against.
    /// </summary>
    internal enum AT_ERROR
    {
        AT_SUCCESS = 0,
    }

    /// <summary>
    /// Handle of the SDK itself, for system features such as DeviceCount.
    /// </summary>
    internal enum ATCORE_HANDLE
    {
        AT_HANDLE_SYSTEM = AtDefinedValue.AT_HANDLE_SYSTEM,
    }

    /// <summary>
    /// The SDK return codes by name (CONNECTED is success), and their texts for the log.
    /// </summary>
    internal static class AtErrorCodes
    {
        public const int CONNECTED = 0;
        public const int NOT_IMPLEMENTED = 2;
        public const int READ_ONLY = 3;
        public const int NOT_READABLE = 4;
        public const int NOT_WRITABLE = 5;
        public const int NOT_AVAILABLE = 7;

        public static Dictionary<int, string> CreateErrorCodeDic()
        {
            return new Dictionary<int, string>
            {
                { CONNECTED, "AT_SUCCESS" },
                { 1, "AT_ERR_NOTINITIALISED" },
                { NOT_IMPLEMENTED, "AT_ERR_NOTIMPLEMENTED" },
                { READ_ONLY, "AT_ERR_READONLY" },
                { NOT_READABLE, "AT_ERR_NOTREADABLE" },
                { NOT_WRITABLE, "AT_ERR_NOTWRITABLE" },
                { 6, "AT_ERR_OUTOFRANGE" },
                { NOT_AVAILABLE, "AT_ERR_INDEXNOTAVAILABLE" },
                { 8, "AT_ERR_INDEXNOTIMPLEMENTED" },
                { 13, "AT_ERR_TIMEDOUT" },
                { 100, "AT_ERR_NODATA" },
            };
        }
    }
}
