// Stand-in for the Hamamatsu DCAM-API 4 declarations that the camera code calls: the structures
// and ids it passes, and DcamApiDll, whose entry points answer as a system with no camera
// attached (dcamapi_init finds no device; every call on a handle fails with NOCAMERA).
using System;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    public enum DCAMIDPROP
    {
        TRIGGERSOURCE = 0x00100110,
        EXPOSURETIME = 0x001F0110,
        READOUTSPEED = 0x00400110,
        BINNING = 0x00401110,
        SUBARRAYHPOS = 0x00402110,
        SUBARRAYHSIZE = 0x00402120,
        SUBARRAYVPOS = 0x00402130,
        SUBARRAYVSIZE = 0x00402140,
        SUBARRAYMODE = 0x00402150,
        TIMING_READOUTTIME = 0x00403010,
        SENSORTEMPERATURE = 0x00200310,
        DEFECTCORRECT_MODE = 0x00470010,
        HOTPIXELCORRECT_LEVEL = 0x00470020,
        IMAGE_WIDTH = 0x00420210,
        IMAGE_HEIGHT = 0x00420220,
        IMAGE_PIXELTYPE = 0x00420270,
        BUFFER_PIXELTYPE = 0x00420270 + 0x10000,
    }

    public enum DCAMIDSTR
    {
        BUS = 0x04000101,
        CAMERAID = 0x04000102,
        VENDOR = 0x04000103,
        MODEL = 0x04000104,
        CAMERAVERSION = 0x04000105,
        DRIVERVERSION = 0x04000106,
    }

    public static class DCAMPROP
    {
        public enum TRIGGERSOURCE
        {
            INTERNAL = 1,
            EXTERNAL = 2,
            SOFTWARE = 3,
            MASTERPULSE = 4,
        }
    }

    public enum DCAMBUF_ATTACHKIND
    {
        FRAME = 0,
    }

    public struct DCAMAPI_INIT
    {
        public int size;
        public int iDeviceCount;

        public DCAMAPI_INIT(int _)
        {
            // The size field stays zero here, whereas the library's constructor sets it to the
            // marshalled size of the structure.
            this = default(DCAMAPI_INIT);
        }
    }

    public struct DCAMDEV_OPEN
    {
        public int size;
        public int index;
        public IntPtr hdcam;

        public DCAMDEV_OPEN(int index)
        {
            this = default(DCAMDEV_OPEN);
            this.index = index;
        }
    }

    public struct DCAMDEV_STRING
    {
        public int size;
        public int iString;
        public IntPtr text;
        public int textbytes;
    }

    public struct DCAMBUF_FRAME
    {
        public int size;
        public int iFrame;
        public IntPtr buf;
        public int rowbytes;
        public int width;
        public int height;

        public DCAMBUF_FRAME(int iFrame)
        {
            this = default(DCAMBUF_FRAME);
            this.iFrame = iFrame;
        }
    }

    public struct DCAMCAP_TRANSFERINFO
    {
        public int nFrameCount;

        public DCAMCAP_TRANSFERINFO(int iKind)
        {
            // The kind argument is dropped and the size stays zero; the library's structure stores
            // both.
            this = default(DCAMCAP_TRANSFERINFO);
        }
    }

    public struct DCAMWAIT_OPEN
    {
        public int size;
        public IntPtr hwait;
        public IntPtr hdcam;
    }

    public struct DCAMWAIT_START
    {
        public int size;
        public int eventhappened;
        public int eventmask;
        public int timeout;
    }

    /// <summary>
    /// This and the following recording, metadata and property structures have no fields here,
    /// while the library's carry fields that start with their size.
    /// </summary>
    public struct DCAMREC_OPEN
    {
    }

    public struct DCAMREC_STATUS
    {
    }

    public struct DCAMREC_FRAME
    {
    }

    public struct DCAM_METADATAHDR
    {
    }

    public struct DCAM_METADATABLOCKHDR
    {
    }

    public struct DCAMPROP_ATTR
    {
    }

    public struct DCAMPROP_VALUETEXT
    {
    }

    /// <summary>
    /// The dcamapi.dll entry points. No camera is attached: init reports zero devices and every
    /// call that needs a device fails with NOCAMERA.
    /// </summary>
    public static class DcamApiDll
    {
        private const DCAMERR NoCamera = DCAMERR.NOCAMERA;

        public static DCAMERR dcamapi_init(ref DCAMAPI_INIT param) { param.iDeviceCount = 0; return NoCamera; }
        public static DCAMERR dcamapi_uninit() { return DCAMERR.SUCCESS; }
        public static DCAMERR dcamdev_open(ref DCAMDEV_OPEN param) { return NoCamera; }
        public static DCAMERR dcamdev_close(IntPtr h) { return NoCamera; }
        public static DCAMERR dcamdev_getstring(IntPtr h, ref DCAMDEV_STRING param) { return NoCamera; }
        public static DCAMERR dcamdev_showpanel(IntPtr h, int iKind) { return NoCamera; }
        public static DCAMERR dcamdev_getcapability(IntPtr h, ref DCAMDEV_CAPABILITY param) { return NoCamera; }
        public static DCAMERR dcambuf_alloc(IntPtr h, int framecount) { return NoCamera; }
        public static DCAMERR dcambuf_release(IntPtr h, int iKind) { return NoCamera; }
        public static DCAMERR dcambuf_lockframe(IntPtr h, ref DCAMBUF_FRAME pFrame) { return NoCamera; }
        public static DCAMERR dcambuf_attach(IntPtr h, ref DCAMBUF_ATTACH param) { return NoCamera; }
        public static DCAMERR dcambuf_copyframe(IntPtr h, ref DCAMBUF_FRAME pFrame) { return NoCamera; }
        public static DCAMERR dcambuf_copymetadata(IntPtr h, ref DCAM_METADATAHDR hdr) { return NoCamera; }
        public static DCAMERR dcamcap_start(IntPtr h, int mode) { return NoCamera; }
        public static DCAMERR dcamcap_stop(IntPtr h) { return NoCamera; }
        public static DCAMERR dcamcap_status(IntPtr h, ref DCAMCAP_STATUS pStatus) { return NoCamera; }
        public static DCAMERR dcamcap_transferinfo(IntPtr h, ref DCAMCAP_TRANSFERINFO param) { return NoCamera; }
        public static DCAMERR dcamcap_firetrigger(IntPtr h, int iKind) { return NoCamera; }
        public static DCAMERR dcamcap_record(IntPtr h, IntPtr hdcamrec) { return NoCamera; }
        public static DCAMERR dcamwait_open(ref DCAMWAIT_OPEN param) { return NoCamera; }
        public static DCAMERR dcamwait_close(IntPtr hWait) { return NoCamera; }
        public static DCAMERR dcamwait_start(IntPtr hWait, ref DCAMWAIT_START param) { return NoCamera; }
        public static DCAMERR dcamwait_abort(IntPtr hWait) { return NoCamera; }
        public static DCAMERR dcamrec_openA(ref DCAMREC_OPEN param) { return NoCamera; }
        public static DCAMERR dcamrec_status(IntPtr hdcamrec, ref DCAMREC_STATUS param) { return NoCamera; }
        public static DCAMERR dcamrec_close(IntPtr hdcamrec) { return NoCamera; }
        public static DCAMERR dcamrec_lockframe(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame) { return NoCamera; }
        public static DCAMERR dcamrec_copyframe(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame) { return NoCamera; }
        public static DCAMERR dcamrec_writemetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr) { return NoCamera; }
        public static DCAMERR dcamrec_lockmetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr) { return NoCamera; }
        public static DCAMERR dcamrec_copymetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr) { return NoCamera; }
        public static DCAMERR dcamrec_lockmetadatablock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr) { return NoCamera; }
        public static DCAMERR dcamrec_copymetadatablock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr) { return NoCamera; }
        public static DCAMERR dcamrec_pause(IntPtr hdcamrec) { return NoCamera; }
        public static DCAMERR dcamrec_resume(IntPtr hdcamrec) { return NoCamera; }
        public static DCAMERR dcamprop_getattr(IntPtr h, ref DCAMPROP_ATTR param) { return NoCamera; }
        public static DCAMERR dcamprop_getvalue(IntPtr h, int iProp, ref double pValue) { return NoCamera; }
        public static DCAMERR dcamprop_setvalue(IntPtr h, int iProp, double fValue) { return NoCamera; }
        public static DCAMERR dcamprop_setgetvalue(IntPtr h, int iProp, ref double pValue, int option) { return NoCamera; }
        public static DCAMERR dcamprop_queryvalue(IntPtr h, int iProp, ref double pValue, int option) { return NoCamera; }
        public static DCAMERR dcamprop_getnextid(IntPtr h, ref DCAMIDPROP iProp, int option) { return NoCamera; }
        public static DCAMERR dcamprop_getname(IntPtr h, int iProp, StringBuilder text, int textbytes) { return NoCamera; }
        public static DCAMERR dcamprop_getvaluetext(IntPtr h, ref DCAMPROP_VALUETEXT param) { return NoCamera; }
    }
}

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    // Older DCAM-API (version 3) names that the code still uses.
    public enum DCAM_DATATYPE
    {
        DCAM_DATATYPE_NONE = 0,
        DCAM_DATATYPE_UINT16 = 0x00000002,
    }

    public enum DCAM_EVENT
    {
        DCAM_EVENT_FRAMEEND = 0x0002,
        DCAM_EVENT_VVALIDBEGIN = 0x0008,
    }

    public struct DCAM_SIZE
    {
        public int cx;
        public int cy;
    }
}
