/*
 * Declares managed counterparts for a native camera API: a callback delegate carrying a UInt32
 * event value, enums for the capture sequence, start mode, capture status and error codes, and two
 * structures for buffer attachment and device capability. None of these types holds state. The
 * structures' field order and packing must match the native layout, because interop copies them
 * field by field.
 */
using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    #region Delegate

    //
    // ハンドルしたいイベントを引数で指定できます。
    //
    internal delegate void CallBackDelegate(UInt32 ulEvent);

    #endregion



    #region DCAM enum

    /// <summary>
    /// Only the first member has a number, so each later member counts up by one: USE_ATTACHBUFFER
    /// is 1 and FIRETRIGGER is 6. Inserting a member shifts every value after it.
    /// </summary>
    internal enum CAPTURING_SEQUENCE
    {
        DATAFRAMES = 0,
        USE_ATTACHBUFFER,
        SEQUENCE,
        SNAP,
        IDLE,
        PLAY,
        FIRETRIGGER
    }

    public enum DCAMCAP_START
    {
        /// <summary>
        /// Values are explicit and not ordinal; SEQUENCE is -1, so a value of this enum cannot
        /// serve as an array index.
        /// </summary>
        SEQUENCE = -1,
        SNAP = 0
    }

    public enum DCAMCAP_STATUS
    {
        /// <summary>
        /// Explicit values from 0 to 4 let a raw integer status be cast straight to this enum.
        /// </summary>
        ERROR = 0,
        BUSY = 1,
        READY = 2,
        STABLE = 3,
        UNSTABLE = 4
    }

    /// <summary>
    /// Backed by uint because most members, such as BUSY at 0x80000101, exceed Int32.MaxValue. A
    /// signed int result must be converted with an unchecked cast; for example, -2147483391 becomes
    /// 0x80000101.
    /// </summary>
    public enum DCAMERR : uint
    {
        /// <summary>
        /// NONE (0) and SUCCESS (1) are distinct members, so a result compared with only one of
        /// them will not match the other.
        /// </summary>
        NONE = 0,

        SUCCESS = (uint)0x00000001,
        INSTALLATIONINPROGRESS = (uint)0x80000F00,

        BUSY = (uint)0x80000101,
        ABORT = (uint)0x80000102,
        NOTREADY = (uint)0x80000103,
        NOTSTABLE = (uint)0x80000104,
        UNSTABLE = (uint)0x80000105,
        NOTBUSY = (uint)0x80000107,
        /// <summary>
        /// Every value is explicit, so listing order has no effect: TIMEOUT (0x80000106) sits after
        /// NOTBUSY (0x80000107) without changing either value.
        /// </summary>
        TIMEOUT = (uint)0x80000106,
        EXCLUDED = (uint)0x80000110,
        LOSTFRAME = (uint)0x80000301,
        COOLINGTROUBLE = (uint)0x80000302,
        NOTRIGGER = (uint)0x80000303,
        TEMPERATURE_TROUBLE = (uint)0x80000304,
        TOOFREQUENTTRIGGER = (uint)0x80000305,
        MISSINGFRAME_TROUBLE = (uint)0x80000F06,
        INVALIDIMAGE = (uint)0x80000321,

        NORESOURCE = (uint)0x80000201,
        NOMEMORY = (uint)0x80000203,
        NOMODULE = (uint)0x80000204,
        NODRIVER = (uint)0x80000205,
        NOCAMERA = (uint)0x80000206,
        NOGRABBER = (uint)0x80000207,
        NOCOMBINATION = (uint)0x80000208,
        UNREACH = (uint)0x80000F01,
        NOTIMPLEMENT = (uint)0x80000F02,
        UNLOADED = (uint)0x80000F04,
        THRUADAPTER = (uint)0x80000F05,
        NOTSUPPORT = (uint)0x80000F03,
        NOCONNECTION = (uint)0x80000F07,
        FAILOPEN = (uint)0x80001001,
        INVALIDMODULE = (uint)0x80000211,
        INVALIDCOMMPORT = (uint)0x80000212,
        FAILOPENBUS = (uint)0x81001001,
        FAILOPENCAMERA = (uint)0x82001001,
        FRAMEGRABBER_NEEDS_FIRMWAREUPDATE = (uint)0x80001002,

        INVALIDCAMERA = (uint)0x80000806,
        INVALIDHANDLE = (uint)0x80000807,
        INVALIDPARAM = (uint)0x80000808,
        INVALIDVALUE = (uint)0x80000821,
        OUTOFRANGE = (uint)0x80000822,
        NOTWRITABLE = (uint)0x80000823,
        NOTREADABLE = (uint)0x80000824,
        INVALIDPROPERTYID = (uint)0x80000825,
        NEWAPIREQUIRED = (uint)0x80000826,
        WRONGHANDSHAKE = (uint)0x80000827,
        NOPROPERTY = (uint)0x80000828,
        INVALIDCHANNEL = (uint)0x80000829,
        INVALIDVIEW = (uint)0x8000082A,
        INVALIDSUBARRAY = (uint)0x8000082B,
        ACCESSDENY = (uint)0x8000082C,
        NOVALUETEXT = (uint)0x8000082D,
        WRONGPROPERTYVALUE = (uint)0x8000082E,
        DISHARMONY = (uint)0x80000830,
        FRAMEBUNDLESHOULDBEOFF = (uint)0x80000832,
        INVALIDFRAMEINDEX = (uint)0x80000833,
        INVALIDSESSIONINDEX = (uint)0x80000834,
        NOCORRECTIONDATA = (uint)0x80000838,
        CHANNELDEPENDENTVALUE = (uint)0x80000839,
        VIEWDEPENDENTVALUE = (uint)0x8000083A,
        INVALIDCALIBSETTING = (uint)0x8000083E,
        LESSSYSTEMMEMORY = (uint)0x8000083F,

        FAILREADCAMERA = (uint)0x83001002,
        FAILWRITECAMERA = (uint)0x83001003,
        CONFLICTCOMMPORT = (uint)0x83001004,
        OPTICS_UNPLUGGED = (uint)0x83001005,
        FAILCALIBRATION = (uint)0x83001006,

        INVALIDMEMBER_3 = (uint)0x84000103,
        INVALIDMEMBER_5 = (uint)0x84000105,
        INVALIDMEMBER_7 = (uint)0x84000107,
        INVALIDMEMBER_8 = (uint)0x84000108,
        INVALIDMEMBER_9 = (uint)0x84000109,

        FAILEDOPENRECFILE = (uint)0x84001001,
        INVALIDRECHANDLE = (uint)0x84001002,
        FAILEDWRITEDATA = (uint)0x84001003,
        FAILEDREADDATA = (uint)0x84001004,
        NOWRECORDING = (uint)0x84001005,
        WRITEFULL = (uint)0x84001006,
        ALREADYOCCUPIED = (uint)0x84001007,
        TOOLARGEUSERDATASIZE = (uint)0x84001008,

        NOIMAGE = (uint)0x84001804,

        INVALIDWAITHANDLE = (uint)0x84002001,
        NEWRUNTIMEREQUIRED = (uint)0x84002002,
        VERSIONMISMATCH = (uint)0x84002003,
        RUNAS_FACTORYMODE = (uint)0x84002004,


        IMAGE_UNKNOWNSIGNATURE = (uint)0x84003001,
        IMAGE_NEWRUNTIMEREQUIRED = (uint)0x84003002,
        IMAGE_ERRORSTATUSEXIST = (uint)0x84003003,
        IMAGE_HEADERCORRUPTED = (uint)0x84004004,
        IMAGE_BROKENCONTENT = (uint)0x84004005,

        /// <summary>
        /// These two members bound a range of codes. A code between them that is not itself a
        /// member fails Enum.IsDefined and prints as a number from ToString.
        /// </summary>
        INITOPTION_COLLISION_BASE = (uint)0xA401C000,
        INITOPTION_COLLISION_MAX = (uint)0xA401FFFF,
        APIINIT_INITOPTIONBYTES = (uint)0xA4010003,
        APIINIT_INITOPTION = (uint)0xA4010004,

        UNKNOWNMSGID = (uint)0x80000801,
        UNKNOWNSTRID = (uint)0x80000802,
        UNKNOWNPARAMID = (uint)0x80000803,
        UNKNOWNBITSTYPE = (uint)0x80000804,
        UNKNOWNDATATYPE = (uint)0x80000805
    }

    #endregion


    #region DCAM Structures

    /// <summary>
    /// With a pointer field and Pack = 8, on 64-bit buffer lands at offset 8 and buffercount at
    /// offset 16, so Marshal.SizeOf gives 24. On 32-bit the fields are 4 bytes apart and the size
    /// is 16. The size field should hold that Marshal.SizeOf result.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DCAMBUF_ATTACH
    {
        public Int32 size;      // [in] size of this structure
        public Int32 iKind;     // [in] property value of DCAM_IDPROP_BUFFER_***
        public IntPtr buffer;  // [in] top array of pointer to buffer
        public Int32 buffercount;   // [in] buffer count
    }

    /// <summary>
    /// Four Int32 fields with no padding, so Marshal.SizeOf is 16 on both 32-bit and 64-bit. The
    /// reserved fields are kept so the layout matches the native structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DCAMDEV_CAPABILITY
    {
        public Int32 size;
        public Int32 reserved;   // reserved for backward compatiblity
        public Int32 capflag;
        public Int32 reserved2;  // reserved for backward compatiblity
    }

    #endregion
}
