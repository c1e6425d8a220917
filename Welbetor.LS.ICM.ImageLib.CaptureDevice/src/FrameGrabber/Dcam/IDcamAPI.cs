using System;
using System.ServiceModel;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// The DCAM-API calls, served in process (DcamAPILib), by the grabber host (DcamAPIService)
    /// and forwarded to it (DcamAPIIPC).
    /// </summary>
    [ServiceContract]
    public interface IDcamAPIServiceBase
    {
        /// <summary>
        /// Every operation returns the API's DCAMERR. Ref arguments are both input and result, and
        /// as a WCF contract their changed values travel back to the caller.
        /// </summary>
        [OperationContract]
        DCAMERR DcamAPI_Init(ref DCAMAPI_INIT param);

        [OperationContract]
        DCAMERR DcamAPI_Uninit();

        /// <summary>
        /// Handles (h, hWait, hdcamrec) are plain IntPtr values. Across processes they mean
        /// something only to the process that opened them, so callers pass them back unchanged.
        /// </summary>
        [OperationContract]
        DCAMERR DcamDev_Open(ref DCAMDEV_OPEN param);

        [OperationContract]
        DCAMERR DcamDev_Close(IntPtr h);

        [OperationContract]
        DCAMERR DcamDev_GetString(IntPtr h, ref DCAMDEV_STRING param);

        [OperationContract]
        DCAMERR DcamDev_ShowPanel(IntPtr h, int iKind);

        [OperationContract]
        DCAMERR DcamDev_GetCapability(IntPtr h, ref DCAMDEV_CAPABILITY param);

        /// <summary>
        /// framecount is the number of frames in the buffer the API allocates for capture.
        /// </summary>
        [OperationContract]
        DCAMERR DcamBuf_Alloc(IntPtr h, int framecount);

        [OperationContract]
        DCAMERR DcamBuf_Release(IntPtr h, int iKind);

        [OperationContract]
        DCAMERR DcamBuf_LockFrame(IntPtr h, ref DCAMBUF_FRAME pFrame);

        [OperationContract]
        DCAMERR DcamBuf_Attach(IntPtr h, ref DCAMBUF_ATTACH param);

        /// <summary>
        /// CopyFrame fills the caller's buffer named in the DCAMBUF_FRAME, while LockFrame points
        /// the frame at the API's own buffer.
        /// </summary>
        [OperationContract]
        DCAMERR DcamBuf_CopyFrame(IntPtr h, ref DCAMBUF_FRAME pFrame);

        [OperationContract]
        DCAMERR DcamBuf_CopyMetadata(IntPtr h, ref DCAM_METADATAHDR hdr);

        [OperationContract]
        DCAMERR DcamCap_Start(IntPtr h, int mode);

        [OperationContract]
        DCAMERR DcamCap_Stop(IntPtr h);

        [OperationContract]
        DCAMERR DcamCap_Status(IntPtr h, ref DCAMCAP_STATUS pStatus);

        [OperationContract]
        DCAMERR DcamCap_TransferInfo(IntPtr h, ref DCAMCAP_TRANSFERINFO param);

        [OperationContract]
        DCAMERR DcamCap_Firetrigger(IntPtr h, int iKind);

        [OperationContract]
        DCAMERR DcamCap_Record(IntPtr h, IntPtr hdcamrec);

        [OperationContract]
        DCAMERR DcamWait_Open(ref DCAMWAIT_OPEN param);

        [OperationContract]
        DCAMERR DcamWait_Close(IntPtr hWait);

        [OperationContract]
        DCAMERR DcamWait_Start(IntPtr hWait, ref DCAMWAIT_START param);

        [OperationContract]
        DCAMERR DcamWait_Abort(IntPtr hWait);

        [OperationContract]
        DCAMERR DcamRec_OpenA(ref DCAMREC_OPEN param);

        [OperationContract]
        DCAMERR DcamRec_Status(IntPtr hdcamrec, ref DCAMREC_STATUS param);

        [OperationContract]
        DCAMERR DcamRec_Close(IntPtr hdcamrec);

        [OperationContract]
        DCAMERR DcamRec_LockFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame);

        [OperationContract]
        DCAMERR DcamRec_CopyFrame(IntPtr hdcamrec, ref DCAMREC_FRAME pFrame);

        [OperationContract]
        DCAMERR DcamRec_WriteMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr);

        [OperationContract]
        DCAMERR DcamRec_LockMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr);

        [OperationContract]
        DCAMERR DcamRec_CopyMetadata(IntPtr hdcamrec, ref DCAM_METADATAHDR hdr);

        [OperationContract]
        DCAMERR DcamRec_LockMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr);

        [OperationContract]
        DCAMERR DcamRec_CopyMetadataBlock(IntPtr hdcamrec, ref DCAM_METADATABLOCKHDR hdr);

        [OperationContract]
        DCAMERR DcamRec_Pause(IntPtr hdcamrec);

        [OperationContract]
        DCAMERR DcamRec_Resume(IntPtr hdcamrec);

        [OperationContract]
        DCAMERR DcamProp_GetAttr(IntPtr h, ref DCAMPROP_ATTR param);

        [OperationContract]
        DCAMERR DcamProp_GetValue(IntPtr h, int iProp, ref double pValue);

        [OperationContract]
        DCAMERR DcamProp_SetValue(IntPtr h, int iProp, double fValue);

        [OperationContract]
        DCAMERR DcamProp_SetGetValue(IntPtr h, int iProp, ref double pValue, int option);

        [OperationContract]
        DCAMERR DcamProp_QueryValue(IntPtr h, int iProp, ref double pValue, int option);

        [OperationContract]
        DCAMERR DcamProp_GetNextId(IntPtr h, ref DCAMIDPROP iProp, int option);

        [OperationContract]
        DCAMERR DcamProp_GetName(IntPtr h, int iProp, StringBuilder text, int textbytes);

        [OperationContract]
        DCAMERR DcamProp_GetValueText(IntPtr h, ref DCAMPROP_VALUETEXT param);

        /// <summary>
        /// The string id comes before the handle here, unlike in the other calls.
        /// </summary>
        [OperationContract]
        DCAMERR GetString(DCAMIDSTR id, IntPtr hdcam, ref string str);

    }

    /// <summary>
    /// The contract of the grabber host: frames are written into the shared memory named by
    /// OpenBuffer.
    /// </summary>
    [ServiceContract]
    public interface IDcamAPIService : IDcamAPIServiceBase
    {
        [OperationContract]
        bool KeepAlive();

        /// <summary>
        /// The name must match the shared memory from which the client reads the frames.
        /// </summary>
        [OperationContract]
        bool OpenBuffer(string name);

        [OperationContract]
        void CloseBuffer();
    }

    /// <summary>
    /// One DCAM-API instance as DcamSdk holds it.
    /// </summary>
    public interface IDcamAPI : IDcamAPIServiceBase, IDisposable
    {
        bool IsConnect();

        void Restart(IDcamAPI DcamAPI = null);
    }
}
