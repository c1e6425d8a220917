/*
 * Exposes a native camera control library to managed code in two parallel forms: AtCore declares
 * the raw P/Invoke entry points, and IAtCoreService restates nearly the same calls as a WCF
 * service contract. In that contract, buffer pointers travel as Int64 addresses, and it adds
 * buffer-setup and keep-alive operations. The int-returning calls report a status that is compared
 * with AtCore.AT_SUCCESS. A camera is named by the handle AT_Open returns and a setting by a
 * feature string from AtFeatures; enumerated settings take option strings from the nested
 * AtFeatures classes. AtDefinedValue holds the handle, boolean and timeout constants these calls
 * exchange.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ServiceModel;
#pragma warning disable 1591 // Ignore missing XML comment warnings
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper
{
    /// <summary>
    /// Every import uses StdCall and the library named in DLL_NAME. The DLL is loaded on the first
    /// call to any of these methods, so a missing DLL surfaces then as a DllNotFoundException
    /// rather than at startup.
    /// </summary>
    public static class AtCore
    {
        /// <summary>
        /// The only status treated as success; callers compare the int result of each import here,
        /// and of each int operation of IAtCoreService, against this value.
        /// </summary>
        public const int AT_SUCCESS = 0;

        /// <summary>
        /// Resolved through the normal Windows DLL search order, so the file must sit beside the
        /// executable or on the search path.
        /// </summary>
        private const string DLL_NAME = "atcore.dll";

        /// <summary>
        /// Takes no handle because it acts on the library as a whole; the handle-based calls come
        /// after it, and AT_FinaliseLibrary undoes it once the handles are closed.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_InitialiseLibrary();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_FinaliseLibrary();

        /// <summary>
        /// On success handle receives the value that later calls take as hndl; until then a handle
        /// variable can hold AtDefinedValue.AT_HANDLE_UNINITIALISED (-1) so an unopened camera can
        /// be told apart.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Open(int deviceIndex, out int handle);

        /// <summary>
        /// Releases a handle obtained from AT_Open; the same value should not be passed to other
        /// calls afterwards.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Close(int hndl);

        /// <summary>
        /// The delegate is marshalled to a native function pointer, and that pointer does not keep
        /// the managed delegate alive. The caller must hold a reference to the same
        /// FeatureCallbackDelegate instance until it is unregistered, or the garbage collector may
        /// collect it while native code can still call it. context is an opaque IntPtr that the
        /// callback signature also receives.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_RegisterFeatureCallback(int hndl, string fearure, FeatureCallbackDelegate evCallback, IntPtr context);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_UnregisterFeatureCallback(int hndl, string feature, FeatureCallbackDelegate evCallback, IntPtr context);

        /// <summary>
        /// These four queries report flags through an out int rather than a bool, to be compared
        /// with AtDefinedValue.AT_TRUE (1) and AT_FALSE (0). Checking AT_IsImplemented first lets
        /// code skip features a given camera does not have.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsImplemented(int hndl, string feature, out int implemented);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadOnly(int hndl, string feature, out int readOnly);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadable(int hndl, string feature, out int readable);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsWritable(int hndl, string feature, out int writable);

        /// <summary>
        /// Integer features are 64-bit on both sides of the call. AT_GetIntMin and AT_GetIntMax
        /// give the range a value should lie in before AT_SetInt, for example reading the AOIWidth
        /// limits before writing a width.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetInt(int hndl, string feature, Int64 value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetInt(int hndl, string feature, out Int64 value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMax(int hndl, string feature, out Int64 maxValue);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMin(int hndl, string feature, out Int64 minValue);

        /// <summary>
        /// Float features follow the same pattern as the integer ones, with double values and
        /// AT_GetFloatMin/AT_GetFloatMax bounds, for example for ExposureTime or FrameRate.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetFloat(int hndl, string feature, double value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloat(int hndl, string feature, out double value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMax(int hndl, string feature, out double maxValue);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMin(int hndl, string feature, out double minValue);

        /// <summary>
        /// Booleans cross as int: pass AtDefinedValue.AT_TRUE or AT_FALSE here, and read
        /// AT_GetBool's out value against the same two constants.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetBool(int hndl, string feature, int value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetBool(int hndl, string feature, out int value);

        /// <summary>
        /// An enumerated feature can be set by an index in the range reported by AT_GetEnumCount,
        /// or through AT_SetEnumString by one of the option strings in AtFeatures. An index is
        /// positional in the camera's list, while the string form does not depend on that ordering.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumIndex(int hndl, string feature, int value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumString(int hndl, string feature, string enumString);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumIndex(int hndl, string feature, out int value);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumCount(int hndl, string feature, out int count);

        /// <summary>
        /// Both checks take an index in the range from AT_GetEnumCount and answer through an out
        /// int flag compared with AT_TRUE. Together with AT_GetEnumStringByIndex, they let code
        /// walk every option of a feature.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexAvailable(int hndl, string feature, int index, out int available);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexImplemented(int hndl, string feature, int index, out int implemented);

        /// <summary>
        /// With CharSet.Unicode the StringBuilder is marshalled as a wide-character buffer of its
        /// capacity and copied back after the call. stringLength tells the native side how many
        /// characters it may write, so it should not exceed enumString.Capacity.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumStringByIndex(int hndl, string feature, int index, StringBuilder enumString, int stringLength);

        /// <summary>
        /// Runs a command feature such as AcquisitionStart, AcquisitionStop or SoftwareTrigger,
        /// which carries no value.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Command(int hndl, string feature);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetString(int hndl, string feature, string value);

        /// <summary>
        /// Same buffer rule as AT_GetEnumStringByIndex: size the StringBuilder from
        /// AT_GetStringMaxLength. For example, a reported maximum of 64 gives new StringBuilder(64)
        /// with stringLength 64.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetString(int hndl, string feature, StringBuilder value, int stringLength);

        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetStringMaxLength(int hndl, string feature, out int maxStringLength);

        /// <summary>
        /// Hands the library a caller-owned buffer of ptrSize bytes, which the library holds only
        /// by its raw address. The memory must therefore stay allocated and must not move (pinned
        /// or unmanaged) while the library may still use it.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_QueueBuffer(int hndl, IntPtr ptr, int ptrSize);

        /// <summary>
        /// Waits up to timeout for a filled buffer and returns its address in ptr and its size in
        /// ptrSize. Passing AtDefinedValue.AT_INFINITE removes the limit.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_WaitBuffer(int hndl, out IntPtr ptr, ref int ptrSize, uint timeout);

        /// <summary>
        /// Drops the buffers still queued through AT_QueueBuffer for this handle.
        /// </summary>
        [DllImport(DLL_NAME, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Flush(int hndl);

        /// <summary>
        /// Receives a handle, a feature name and the context given at registration, and returns an
        /// IntPtr. AtDefinedValue.AT_CALLBACK_SUCCESS (0) is the defined success value, returned as
        /// new IntPtr(AtDefinedValue.AT_CALLBACK_SUCCESS).
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate IntPtr FeatureCallbackDelegate(int hndl, string feature, IntPtr context);
    }

    /// <summary>
    /// The AtCore operations restated as a WCF contract, without the feature-callback registration.
    /// Out and ref parameters come back in the reply message, which is why AT_GetString and
    /// AT_GetEnumStringByIndex take their StringBuilder by ref so the caller sees the filled text.
    /// </summary>
    [ServiceContract]
    public interface IAtCoreService
    {
        [OperationContract]
        int AT_InitialiseLibrary();

        [OperationContract]
        int AT_FinaliseLibrary();

        /// <summary>
        /// The handle returned here is the value the service's other operations take as hndl, just
        /// as with AtCore.AT_Open.
        /// </summary>
        [OperationContract]
        int AT_Open(int deviceIndex, out int handle);

        [OperationContract]
        int AT_Close(int hndl);

        [OperationContract]
        int AT_IsImplemented(int hndl, string feature, out int implemented);

        [OperationContract]
        int AT_IsReadOnly(int hndl, string feature, out int readOnly);

        [OperationContract]
        int AT_IsReadable(int hndl, string feature, out int readable);

        [OperationContract]
        int AT_IsWritable(int hndl, string feature, out int writable);

        [OperationContract]
        int AT_SetInt(int hndl, string feature, Int64 value);

        [OperationContract]
        int AT_GetInt(int hndl, string feature, out Int64 value);

        [OperationContract]
        int AT_GetIntMax(int hndl, string feature, out Int64 maxValue);

        [OperationContract]
        int AT_GetIntMin(int hndl, string feature, out Int64 minValue);

        [OperationContract]
        int AT_SetFloat(int hndl, string feature, double value);

        [OperationContract]
        int AT_GetFloat(int hndl, string feature, out double value);

        [OperationContract]
        int AT_GetFloatMax(int hndl, string feature, out double maxValue);

        [OperationContract]
        int AT_GetFloatMin(int hndl, string feature, out double minValue);

        [OperationContract]
        int AT_SetBool(int hndl, string feature, int value);

        [OperationContract]
        int AT_GetBool(int hndl, string feature, out int value);

        [OperationContract]
        int AT_SetEnumIndex(int hndl, string feature, int value);

        [OperationContract]
        int AT_SetEnumString(int hndl, string feature, string enumString);

        [OperationContract]
        int AT_GetEnumIndex(int hndl, string feature, out int value);

        [OperationContract]
        int AT_GetEnumCount(int hndl, string feature, out int count);

        [OperationContract]
        int AT_IsEnumIndexAvailable(int hndl, string feature, int index, out int available);

        [OperationContract]
        int AT_IsEnumIndexImplemented(int hndl, string feature, int index, out int implemented);

        [OperationContract]
        int AT_GetEnumStringByIndex(int hndl, string feature, int index, ref StringBuilder enumString, int stringLength);

        [OperationContract]
        int AT_Command(int hndl, string feature);

        [OperationContract]
        int AT_SetString(int hndl, string feature, string value);

        [OperationContract]
        int AT_GetString(int hndl, string feature, ref StringBuilder value, int stringLength);

        [OperationContract]
        int AT_GetStringMaxLength(int hndl, string feature, out int maxStringLength);

        /// <summary>
        /// Buffers are named by Int64 addresses instead of IntPtr. An address only has meaning
        /// inside the process that owns the memory, so values passed here should come from the ptrs
        /// array that CreateBuffers returns.
        /// </summary>
        [OperationContract]
        int AT_QueueBuffer(int hndl, System.Int64 addr, int ptrSize);

        /// <summary>
        /// The filled buffer's address comes back as an Int64 in the reply;
        /// AtDefinedValue.AT_INFINITE still works as timeout because the parameter stays uint.
        /// </summary>
        [OperationContract]
        int AT_WaitBuffer(int hndl, out System.Int64 addr, ref int ptrSize, uint timeout);

        [OperationContract]
        int AT_Flush(int hndl);

        /// <summary>
        /// Requests bufcount buffers of imageSizeBytes bytes each and reports success as a bool
        /// rather than a status. mmfname and ptrs are out arrays carried back in the reply, and
        /// ptrs holds Int64 values of the type AT_QueueBuffer takes. The ImageSizeBytes feature
        /// comes from AT_GetInt as Int64 and must be narrowed to int for this parameter.
        /// </summary>
        [OperationContract]
        bool CreateBuffers(int hndl, int imageSizeBytes, int bufcount, out string[] mmfname, out long[] ptrs);

        /// <summary>
        /// Takes no handle or names, so what it releases is decided by the service's own record
        /// rather than by anything the client passes.
        /// </summary>
        [OperationContract]
        void DeleteBuffers();

        /// <summary>
        /// Returns a bool rather than a status, so a client can call it periodically to see that
        /// the service still answers. A broken channel shows up as a WCF communication exception,
        /// not as a false result.
        /// </summary>
        [OperationContract]
        bool KeepAlive();
    }

    /// <summary>
    /// Constants exchanged through the AtCore parameters and callback rather than returned as call
    /// statuses.
    /// </summary>
    internal static class AtDefinedValue
    {
        public const int AT_CALLBACK_SUCCESS = 0;
        /// <summary>
        /// The largest uint value, matching the uint timeout parameter of AT_WaitBuffer. Being
        /// uint, it cannot be passed where an int is expected without a cast.
        /// </summary>
        public const uint AT_INFINITE = 0xFFFFFFFF;
        public const int AT_TRUE = 1;
        public const int AT_FALSE = 0;
        /// <summary>
        /// Sentinel for a handle variable that AT_Open has not yet filled; it is distinct from
        /// AT_HANDLE_SYSTEM (1).
        /// </summary>
        public const int AT_HANDLE_UNINITIALISED = -1;
        public const int AT_HANDLE_SYSTEM = 1;
    }

    /// <summary>
    /// Feature names passed as the feature argument of AtCore and IAtCoreService, so spelling and
    /// case must stay exactly as written. Because they are const, each value is compiled into the
    /// calling code.
    /// </summary>
    internal static class AtFeatures
    {
        public const string AccumulateCount = "AccumulateCount";
        public const string AcquisitionStart = "AcquisitionStart";
        public const string AcquisitionStop = "AcquisitionStop";
        public const string AOIBinning = "AOIBinning";
        public const string AOIHBin = "AOIHBin";
        public const string AOIHeight = "AOIHeight";
        public const string AOILeft = "AOILeft";
        public const string AOIStride = "AOIStride";
        public const string AOITop = "AOITop";
        public const string AOIVBin = "AOIVBin";
        public const string AOIWidth = "AOIWidth";
        public const string AuxiliaryOutSource = "AuxiliaryOutSource";
        public const string BaselineLevel = "BaselineLevel";
        public const string BitDepth = "BitDepth";
        public const string BufferOverflowEvent = "BufferOverflowEvent";
        public const string BytesPerPixel = "BytesPerPixel";
        public const string CameraAcquiring = "CameraAcquiring";
        public const string CameraDump = "CameraDump";
        public const string CameraModel = "CameraModel";
        public const string ControllerID = "ControllerID";
        public const string CycleMode = "CycleMode";
        public const string DeviceCount = "DeviceCount";
        public const string ElectronicShutteringMode = "ElectronicShutteringMode";
        public const string EventEnable = "EventEnable";
        public const string EventsMissedEvent = "EventsMissedEvent";
        public const string EventSelector = "EventSelector";
        public const string ExposureTime = "ExposureTime";
        public const string ExposureEndEvent = "ExposureEndEvent";
        public const string ExposureStartEvent = "ExposureStartEvent";
        public const string FanSpeed = "FanSpeed";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string FrameCount = "FrameCount";
        public const string FrameRate = "FrameRate";
        public const string FullAOIControl = "FullAOIControl";
        public const string ImageSizeBytes = "ImageSizeBytes";
        public const string InterfaceType = "InterfaceType";
        public const string IOInvert = "IOInvert";
        public const string IOSelector = "IOSelector";
        public const string LUTIndex = "LUTIndex";
        public const string LUTValue = "LUTValue";
        public const string MaxInterfaceTransferRate = "MaxInterfaceTransferRate";
        public const string MetadataEnable = "MetadataEnable";
        public const string MetadataFrame = "MetadataFrame";
        public const string MetadataTimestamp = "MetadataTimestamp";
        public const string Overlap = "Overlap";
        public const string PixelCorrection = "PixelCorrection";
        public const string PixelEncoding = "PixelEncoding";
        public const string PixelHeight = "PixelHeight";
        public const string PixelReadoutRate = "PixelReadoutRate";
        public const string PixelWidth = "PixelWidth";
        /// <summary>
        /// [Obsolete] makes every reference to this name raise a compiler warning; the string value
        /// itself is unchanged.
        /// </summary>
        [Obsolete]
        public const string PreAmpGain = "PreAmpGain";
        [Obsolete]
        public const string PreAmpGainChannel = "PreAmpGainChannel";
        [Obsolete]
        public const string PreAmpGainControl = "PreAmpGainControl";
        [Obsolete]
        public const string PreAmpGainSelector = "PreAmpGainSelector";
        public const string ReadoutTime = "ReadoutTime";
        public const string RowNExposureEndEvent = "RowNExposureEndEvent";
        public const string RowNExposureStartEvent = "RowNExposureStartEvent";
        public const string SensorCooling = "SensorCooling";
        public const string SensorHeight = "SensorHeight";
        public const string SensorTemperature = "SensorTemperature";
        public const string SensorWidth = "SensorWidth";
        public const string SerialNumber = "SerialNumber";
        public const string SimplePreAmpGainControl = "SimplePreAmpGainControl";
        public const string SoftwareTrigger = "SoftwareTrigger";
        public const string SoftwareVersion = "SoftwareVersion";
        public const string SpuriousNoiseFilter = "SpuriousNoiseFilter";
        public const string SynchronousTriggering = "SynchronousTriggering";
        [Obsolete]
        public const string TargetSensorTemperature = "TargetSensorTemperature";
        public const string TemperatureControl = "TemperatureControl";
        public const string TemperatureStatus = "TemperatureStatus";
        public const string TimestampClock = "TimestampClock";
        public const string TimestampClockFrequency = "TimestampClockFrequency";
        public const string TimestampClockReset = "TimestampClockReset";
        public const string TriggerMode = "TriggerMode";

        /// <summary>
        /// Option strings for the AOIBinning enumerated feature, for use with AT_SetEnumString; the
        /// separator is a lowercase letter x.
        /// </summary>
        public static class AOIBinningAvailableOptions
        {
            public const string _1x1 = "1x1";
            public const string _2x2 = "2x2";
            public const string _3x3 = "3x3";
            public const string _4x4 = "4x4";
            public const string _8x8 = "8x8";
        }

        public static class AuxiliaryOutSourceAvailableOptions
        {
            public const string FireRow1 = "FireRow1";
            public const string FireRowN = "FireRowN";
            public const string FireAll = "FireAll";
            public const string FireAny = "FireAny";
        }

        public static class BitDepthAvailableOptions
        {
            /// <summary>
            /// The option text contains a space, as in "11 Bit", and must be sent exactly as
            /// written, which is why the member names differ from the values.
            /// </summary>
            public const string _11Bit = "11 Bit";
            public const string _12Bit = "12 Bit";
            public const string _16Bit = "16 Bit";
        }

        public static class CycleModeAvailableOptions
        {
            public const string Fixed = "Fixed";
            public const string Continuous = "Continuous";
        }
        public static class ElectronicShutteringModeAvailableOptions
        {
            public const string Rolling = "Rolling";
            public const string Global = "Global";
        }

        public static class EventSelectorAvailableOptions
        {
            public const string ExposureEndEvent = "ExposureEndEvent";
            public const string ExposureStartEvent = "ExposureStartEvent";
            public const string RowNExposureEndEvent = "RowNExposureEndEvent";
            public const string RowNExposureStartEvent = "RowNExposureStartEvent";
            public const string EventsMissedEvent = "EventsMissedEvent";
            public const string BufferOverflowEvent = "BufferOverflowEvent";
        }

        public static class FanSpeedAvailableOptions
        {
            public const string Off = "Off";
            public const string Low = "Low";
            public const string On = "On";
        }

        public static class IOSelectorAvailableOptions
        {
            public const string Fire_1 = "Fire 1";
            public const string Fire_N = "Fire N";
            public const string Aux_Out_1 = "Aux Out 1";
            public const string Arm = "Arm";
            public const string External_Trigger = "External Trigger";
            [Obsolete]
            public const string Fire_N_and_1 = "Fire N and 1";
        }

        public static class InterfaceTypeAvailableOptions
        {
            public const string USB2 = "USB2";
            public const string CL_3_Tap = "CL 3 Tap";
            public const string CL_2x5_Tap = "CL 2x5 Tap";
            public const string CL_10_Tap = "CL 10 Tap";
        }

        public static class PixelCorrectionAvailableOptions
        {
            public const string Raw = "Raw";
        }

        /// <summary>
        /// Options are grouped by the camera names in the nested class names, so code should not
        /// assume every string here is accepted. AT_GetEnumStringByIndex and
        /// AT_IsEnumIndexImplemented let code check what the open camera lists.
        /// </summary>
        public static class PixelEncodingAvailableOptions
        {
            public static class NeoZylaAndSimCamOptions
            {
                public const string Mono12 = "Mono12";
                public const string Mono12Packed = "Mono12Packed";
                public const string Mono16 = "Mono16";
                public const string Mono32 = "Mono32";
            }
            public static class SimCamOnlyOptions
            {
                public const string Mono8 = "Mono8";
                public const string RGB8Packed = "RGB8Packed";
                public const string Mono12Coded = "Mono12Coded";
                public const string Mono12CodedPacked = "Mono12CodedPacked";
                public const string Mono22Parallel = "Mono22Parallel";
                public const string Mono22PackedParallel = "Mono22PackedParallel";
            }
        }

        public static class PixelReadoutRateAvailableOptions
        {
            public const string _280MHz = "280 MHz";
            [Obsolete]
            public const string _200MHz = "200 MHz";
            public const string _100MHz = "100 MHz";
            public const string _550MHz = "550 MHz";
        }

        /// <summary>
        /// Marked obsolete at class level, so referring to any option inside raises a warning.
        /// SimplePreAmpGainControlAvailableOptions holds its strings without that attribute.
        /// </summary>
        [Obsolete]
        public static class PreAmpGainAvailableOptions
        {
            public const string x1 = "x1";
            public const string x2 = "x2";
            public const string x10 = "x10";
            public const string x30 = "x30";
        }

        [Obsolete]
        public static class PreAmpGainChannelAvailableOptions
        {
            public const string High = "High";
            public const string Low = "Low";
            public const string Both = "Both";
        }

        [Obsolete]
        public static class PreAmpGainControlAvailableOptions
        {
            public const string Gain_1_11_bit = "Gain 1 (11 bit)";
            public const string Gain_2_11_bit = "Gain 2 (11 bit)";
            public const string Gain_3_11_bit = "Gain 3 (11 bit)";
            public const string Gain_4_11_bit = "Gain 4 (11 bit)";
            public const string Gain_1_Gain_3_16_bit = "Gain 1 Gain 3 (16 bit)";
            public const string Gain_1_Gain_4_16_bit = "Gain 1 Gain 4 (16 bit)";
            public const string Gain_2_Gain_3_16_bit = "Gain 2 Gain 3 (16 bit)";
            public const string Gain_2_Gain_4_16_bit = "Gain 2 Gain 4 (16 bit)";
        }

        [Obsolete]
        public static class PreAmpGainSelectorAvailableOptions
        {
            public const string High = "High";
            public const string Low = "Low";
        }

        public static class SimplePreAmpGainControlAvailableOptions
        {
            /// <summary>
            /// These values include parentheses, hyphens and an ampersand, so they cannot be
            /// derived from the member names and must stay verbatim.
            /// </summary>
            public const string _11_bit_high_well_capacity = "11-bit (high well capacity)";
            public const string _11_bit_low_noise = "11-bit (low noise)";
            public const string _16_bit_low_noise_and_high_well_capacity = "16-bit (low noise & high well capacity)";
        }

        public static class TemperatureStatusAvailableOptions
        {
            public const string CoolerOff = "Cooler Off";
            public const string Stabilised = "Stabilised";
            public const string Cooling = "Cooling";
            public const string Drift = "Drift";
            public const string NotStabilised = "Not Stabilised";
            public const string Fault = "Fault";
        }

        /// <summary>
        /// Grouped like the pixel encodings; values such as "External Start" contain spaces that
        /// the member names drop.
        /// </summary>
        public static class TriggerModeAvailableOptions
        {
            public static class NeoZylaAndSimCamOptions
            {
                public const string Internal = "Internal";
                public const string Software = "Software";
                public const string External = "External";
                public const string ExternalStart = "External Start";
                public const string ExternalExposure = "External Exposure";
            }
            public static class SimCamOnlyOptions
            {
                public const string Advanced = "Advanced";
            }
        }
    }
}
#pragma warning restore 1591 // Restore warnings back for the following source
