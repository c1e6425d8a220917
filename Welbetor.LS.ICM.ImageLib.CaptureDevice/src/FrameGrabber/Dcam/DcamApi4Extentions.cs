using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Helpers between the DCAM-API 4 calls and the older DCAM names the grabber code uses.
    /// </summary>
    internal static class DcamApi4Extentions
    {
        /// <summary>
        /// DCAM-API 4 reports success with a positive code; NONE (0), the starting value of the
        /// callers, counts as not done.
        /// </summary>
        public static bool Success(this DCAMERR err)
        {
            return (int)err > 0;
        }

        public static bool Failed(this DCAMERR err)
        {
            return !err.Success();
        }

        public static DCAMPROP.TRIGGERSOURCE Convert(DCAM_TRIGMODE mode)
        {
            return mode == DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE ? DCAMPROP.TRIGGERSOURCE.SOFTWARE : DCAMPROP.TRIGGERSOURCE.INTERNAL;
        }

        public static DCAM_TRIGMODE Convert(DCAMPROP.TRIGGERSOURCE source)
        {
            return source == DCAMPROP.TRIGGERSOURCE.SOFTWARE ? DCAM_TRIGMODE.DCAM_TRIGMODE_SOFTWARE : DCAM_TRIGMODE.DCAM_TRIGMODE_INTERNAL;
        }

        public static DCAM_PIXELTYPE Convert(DCAM_DATATYPE type)
        {
            return type == DCAM_DATATYPE.DCAM_DATATYPE_UINT16 ? DCAM_PIXELTYPE.MONO16 : DCAM_PIXELTYPE.NONE;
        }

        public static DCAM_DATATYPE Convert(DCAM_PIXELTYPE type)
        {
            return type == DCAM_PIXELTYPE.MONO16 ? DCAM_DATATYPE.DCAM_DATATYPE_UINT16 : DCAM_DATATYPE.DCAM_DATATYPE_NONE;
        }

        /// <summary>
        /// Reads a device string (model, camera id, ...) through the given API.
        /// </summary>
        public static DCAMERR GetString(IDcamAPIServiceBase api, DCAMIDSTR id, IntPtr hdcam, ref string str)
        {
            const int textBytes = 256;
            IntPtr text = Marshal.AllocHGlobal(textBytes);
            try
            {
                var param = new DCAMDEV_STRING { size = Marshal.SizeOf(typeof(DCAMDEV_STRING)), iString = (int)id, text = text, textbytes = textBytes };
                DCAMERR err = api.DcamDev_GetString(hdcam, ref param);
                if (err.Success())
                {
                    str = Marshal.PtrToStringAnsi(text);
                }
                return err;
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }
    }
}
