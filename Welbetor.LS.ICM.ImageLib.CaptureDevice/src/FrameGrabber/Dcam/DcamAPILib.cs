/*
 * Provides the same camera interface as the IPC forwarder, but calls the native DCAM functions
 * in-process through DcamApiDll. Each wrapper passes its arguments and result straight through,
 * with nothing cached and no shared-memory copy. GetString is the one exception: it is built by
 * the DcamApi4Extentions helper rather than by a single native call. Connection and lifetime
 * members have nothing to manage: IsConnect returns true, and Restart and Dispose do nothing, so
 * code written against the interface can use either class.
 */
using System;
using System.Text;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.WindowsAPI;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    public class DcamAPILib : IDcamAPI, IDcamAPIServiceBase, IDisposable
    {
        /// <summary>
        /// The device count comes back in param for the caller. Unlike the IPC class, this class
        /// does not cache it, and IsConnect does not depend on it.
        /// </summary>
        public DCAMERR DcamAPI_Init(ref DCAMAPI_INIT param)
        {
            return DcamApiDll.dcamapi_init(ref param);
        }

        public DCAMERR DcamAPI_Uninit()
        {
            // Dispose does not make this call, so a caller that ran DcamAPI_Init has to call it
            // itself.
            return DcamApiDll.dcamapi_uninit();
        }

        public DCAMERR DcamDev_Open(ref DCAMDEV_OPEN param)
        {
            return DcamApiDll.dcamdev_open(ref param);
        }

        public DCAMERR DcamDev_Close(IntPtr h)
        {
            return DcamApiDll.dcamdev_close(h);
        }

        public DCAMERR DcamDev_GetString(IntPtr h, ref DCAMDEV_STRING param)
        {
            return DcamApiDll.dcamdev_getstring(h, ref param);
        }

        public DCAMERR DcamDev_ShowPanel(IntPtr h, int iKind)
        {
            return DcamApiDll.dcamdev_showpanel(h, iKind);
        }

        public DCAMERR DcamDev_GetCapability(IntPtr h, ref DCAMDEV_CAPABILITY param)
        {
            return DcamApiDll.dcamdev_getcapability(h, ref param);
        }

        /// <summary>
        /// framecount goes to the native allocator as given, with no local check.
        /// </summary>
        public DCAMERR DcamBuf_Alloc(IntPtr h, int framecount)
        {
            return DcamApiDll.dcambuf_alloc(h, framecount);
        }

        public DCAMERR DcamBuf_Release(IntPtr h, int iKind)
        {
            return DcamApiDll.dcambuf_release(h, iKind);
        }

        /// <summary>
        /// pFrame goes to the native function unchanged, so there is no shared-memory copy and no
        /// save and restore of buf as in the IPC class.
        /// </summary>
        public DCAMERR DcamBuf_LockFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            return DcamApiDll.dcambuf_lockframe(h, ref pFrame);
        }

        public DCAMERR DcamBuf_Attach(IntPtr h, ref DCAMBUF_ATTACH param)
        {
            return DcamApiDll.dcambuf_attach(h, ref param);
        }

        /// <summary>
        /// Same direct pass-through as DcamBuf_LockFrame, without any copy on this side.
        /// </summary>
        public DCAMERR DcamBuf_CopyFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            return DcamApiDll.dcambuf_copyframe(h, ref pFrame);
        }

        public DCAMERR DcamBuf_CopyMetadata(IntPtr h, ref DCAM_METADATAHDR hdr)
        {
            return DcamApiDll.dcambuf_copymetadata(h, ref hdr);
        }

        public DCAMERR DcamCap_Start(IntPtr h, int mode)
        {
            return DcamApiDll.dcamcap_start(h, mode);
        }

        public DCAMERR DcamCap_Stop(IntPtr h)
        {
            return DcamApiDll.dcamcap_stop(h);
        }

        public DCAMERR DcamCap_Status(IntPtr h, ref DCAMCAP_STATUS pStatus)
        {
            return DcamApiDll.dcamcap_status(h, ref pStatus);
        }

        public DCAMERR DcamCap_TransferInfo(IntPtr h, ref DCAMCAP_TRANSFERINFO param)
        {
            return DcamApiDll.dcamcap_transferinfo(h, ref param);
        }

        public DCAMERR DcamCap_Firetrigger(IntPtr h, int iKind)
        {
            return DcamApiDll.dcamcap_firetrigger(h, iKind);
        }

        public DCAMERR DcamCap_Record(IntPtr h, IntPtr hdcamrec)
        {
            return DcamApiDll.dcamcap_record(h, hdcamrec);
        }

        public DCAMERR DcamWait_Open(ref DCAMWAIT_OPEN param)
        {
            return DcamApiDll.dcamwait_open(ref param);
        }

        public DCAMERR DcamWait_Close(IntPtr hWait)
        {
            return DcamApiDll.dcamwait_close(hWait);
        }

        public DCAMERR DcamWait_Start(IntPtr hWait, ref DCAMWAIT_START param)
        {
            return DcamApiDll.dcamwait_start(hWait, ref param);
        }

        public DCAMERR DcamWait_Abort(IntPtr hWait)
        {
            return DcamApiDll.dcamwait_abort(hWait);
        }

        public DCAMERR DcamRec_OpenA(ref DCAMREC_OPEN param)
        {
            return DcamApiDll.dcamrec_openA(ref param);
        }

        public DCAMERR DcamRec_Status(IntPtr hdcamrec, ref DCAMREC_STATUS param)
        {
            return DcamApiDll.dcamrec_status(hdcamrec, ref param);
        }

        public DCAMERR DcamRec_Close(IntPtr hdcamrec)
        {
            return DcamApiDll.dcamrec_close(hdcamrec);
        }

        public DCAMERR DcamRec_LockFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame)
        {
            return DcamApiDll.dcamrec_lockframe(hdcamrec, ref pFrame);
        }

        public DCAMERR DcamRec_CopyFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame)
        {
            return DcamApiDll.dcamrec_copyframe(hdcamrec, ref pFrame);
        }

        public DCAMERR DcamRec_WriteMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamApiDll.dcamrec_writemetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_LockMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamApiDll.dcamrec_lockmetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_CopyMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr)
        {
            return DcamApiDll.dcamrec_copymetadata(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_LockMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr)
        {
            return DcamApiDll.dcamrec_lockmetadatablock(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_CopyMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr)
        {
            return DcamApiDll.dcamrec_copymetadatablock(hdcamrec, ref hdr);
        }

        public DCAMERR DcamRec_Pause(IntPtr hdcamrec)
        {
            return DcamApiDll.dcamrec_pause(hdcamrec);
        }

        public DCAMERR DcamRec_Resume(IntPtr hdcamrec)
        {
            return DcamApiDll.dcamrec_resume(hdcamrec);
        }

        public DCAMERR DcamProp_GetAttr(IntPtr h, ref DCAMPROP_ATTR param)
        {
            return DcamApiDll.dcamprop_getattr(h, ref param);
        }

        /// <summary>
        /// pValue is filled by the native call, and the result code alone tells whether it is
        /// valid.
        /// </summary>
        public DCAMERR DcamProp_GetValue(IntPtr h, int iProp, ref double pValue)
        {
            return DcamApiDll.dcamprop_getvalue(h, iProp, ref pValue);
        }

        public DCAMERR DcamProp_SetValue(IntPtr h, int iProp, double fValue)
        {
            return DcamApiDll.dcamprop_setvalue(h, iProp, fValue);
        }

        public DCAMERR DcamProp_SetGetValue(IntPtr h, int iProp, ref double pValue, int option)
        {
            return DcamApiDll.dcamprop_setgetvalue(h, iProp, ref pValue, option);
        }

        public DCAMERR DcamProp_QueryValue(IntPtr h, int iProp, ref double pValue, int option)
        {
            return DcamApiDll.dcamprop_queryvalue(h, iProp, ref pValue, option);
        }

        public DCAMERR DcamProp_GetNextId(IntPtr h, ref DCAMIDPROP iProp, int option)
        {
            return DcamApiDll.dcamprop_getnextid(h, ref iProp, option);
        }

        /// <summary>
        /// textbytes goes through unchanged, so it must match the capacity the caller gave text.
        /// </summary>
        public DCAMERR DcamProp_GetName(IntPtr h, int iProp, StringBuilder text, int textbytes)
        {
            return DcamApiDll.dcamprop_getname(h, iProp, text, textbytes);
        }

        public DCAMERR DcamProp_GetValueText(IntPtr h, ref DCAMPROP_VALUETEXT param)
        {
            return DcamApiDll.dcamprop_getvaluetext(h, ref param);
        }

        /// <summary>
        /// Hands this instance, the id and the handle to DcamApi4Extentions.GetString, and the text
        /// comes back through str.
        /// </summary>
        public DCAMERR GetString(DCAMIDSTR id, IntPtr hdcam, ref string str)
        {
            return DcamApi4Extentions.GetString(this, id, hdcam, ref str);
        }

        /// <summary>
        /// Always true, whatever the init result or device count; the IPC class checks both.
        /// </summary>
        public bool IsConnect()
        {
            return true;
        }

        /// <summary>
        /// The argument is ignored, since there is no process or proxy to restart.
        /// </summary>
        public void Restart(IDcamAPI DcamAPI = null)
        {
        }
        /// <summary>
        /// Releases nothing, because this class holds no process, proxy or mapping.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
