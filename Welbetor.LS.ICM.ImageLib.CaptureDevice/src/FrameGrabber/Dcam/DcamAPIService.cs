/*
 * Wraps the native DcamApiDll functions one-to-one, returning their DCAMERR codes unchanged, and
 * adds a shared-memory frame destination. OpenBuffer attaches to an existing named memory-mapped
 * file and keeps a raw pointer to its view. DcamBuf_LockFrame and DcamBuf_CopyFrame put that
 * pointer into the frame's buf field before each native call. CloseBuffer releases the pointer,
 * the view and the mapping. Before OpenBuffer succeeds and after CloseBuffer, the pointer is
 * IntPtr.Zero, and that is what the frame calls then pass as buf.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Used for Dcam Capture.
    /// </summary>
    public class DcamAPIService : IDcamAPIService, IDcamAPIServiceBase
    {
        public DCAMERR DcamAPI_Init(ref DCAMAPI_INIT param)
        {
            return DcamApiDll.dcamapi_init(ref param);
        }

        public DCAMERR DcamAPI_Uninit()
        {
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

        public DCAMERR DcamBuf_Alloc(IntPtr h, int framecount)
        {
            return DcamApiDll.dcambuf_alloc(h, framecount);
        }

        public DCAMERR DcamBuf_Release(IntPtr h, int iKind)
        {
            return DcamApiDll.dcambuf_release(h, iKind);
        }

        /// <summary>
        /// Whatever buf the caller set is replaced by the shared view pointer before the native
        /// call.
        /// </summary>
        public DCAMERR DcamBuf_LockFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            pFrame.buf = this.sharePointer;
            return DcamApiDll.dcambuf_lockframe(h, ref pFrame);
        }
        
        public DCAMERR DcamBuf_Attach(IntPtr h, ref DCAMBUF_ATTACH param)
        {
            return DcamApiDll.dcambuf_attach(h, ref param);
        }

        /// <summary>
        /// As in DcamBuf_LockFrame, buf is replaced with the shared view pointer, so the copy is
        /// requested into the shared view.
        /// </summary>
        public DCAMERR DcamBuf_CopyFrame(IntPtr h, ref DCAMBUF_FRAME pFrame)
        {
            pFrame.buf = this.sharePointer;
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
        /// The StringBuilder and textbytes are forwarded unchanged, so the caller sizes both.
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
        /// Delegates to DcamApi4Extentions.GetString with this instance as the service.
        /// </summary>
        public DCAMERR GetString(DCAMIDSTR id, IntPtr hdcam, ref string str)
        {
            return DcamApi4Extentions.GetString(this, id, hdcam, ref str);
        }

        /// <summary>
        /// Makes no native call and always returns true.
        /// </summary>
        public bool KeepAlive()
        {
            return true;
        }

        /// <summary>
        /// A null name returns true without touching the current mapping. Any exception while
        /// opening the mapping, creating the view or acquiring the pointer returns false after
        /// CloseBuffer has released whatever was already created.
        /// </summary>
        public bool OpenBuffer(string name)
        {
            bool result = true;

            if (name == null)
            {
                return result;
            }

            try
            {
                // OpenExisting only attaches: a mapping with this name must already exist,
                // otherwise it throws and the catch below returns false.
                this.mmf = MemoryMappedFile.OpenExisting(name);
                // With no arguments the accessor covers the whole mapping from offset 0.
                this.view = this.mmf.CreateViewAccessor();
                unsafe
                {
                    byte* point = (byte*)0;
                    // AcquirePointer adds a reference to the view handle, and CloseBuffer's
                    // ReleasePointer is its counterpart.
                    this.view.SafeMemoryMappedViewHandle.AcquirePointer(ref point);
                    this.sharePointer = new IntPtr(point);
                }
            }
            catch
            {
                result = false;
                this.CloseBuffer();
            }

            return result;
        }

        /// <summary>
        /// Each release step has its own try, so a failure in one still lets the later ones run,
        /// and a field is reset only after its step succeeds. With nothing open both checks fail
        /// and the method does nothing, so it can be called repeatedly.
        /// </summary>
        public void CloseBuffer()
        {
            if (this.view != null)
            {
                try
                {
                    // The pointer is released before the view is disposed because it was acquired
                    // on the view's handle.
                    this.view.SafeMemoryMappedViewHandle.ReleasePointer();
                    this.sharePointer = IntPtr.Zero;
                }
                catch
                {
                    ;
                }

                try
                {
                    this.view.Dispose();
                    this.view = null;
                }
                catch
                {
                    ;
                }
            }

            if (this.mmf != null)
            {
                try
                {
                    this.mmf.Dispose();
                    this.mmf = null;
                }
                catch
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Kept open for as long as the view and sharePointer are in use.
        /// </summary>
        private MemoryMappedFile mmf;

        private MemoryMappedViewAccessor view;

        /// <summary>
        /// Stays IntPtr.Zero until OpenBuffer acquires it, and returns to Zero after a successful
        /// ReleasePointer.
        /// </summary>
        private IntPtr sharePointer;
    }
}
