namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// ERROR_NO(3313用)
    /// </summary>
    enum ERROR_NO_3313 : int
    {
        /// <summary>
        /// These codes share their low bytes with the other board's list only up to 0x0D, after
        /// which the two lists diverge.
        /// </summary>
        ACL_3313_NO_ERROR = 0,   /* No error                     */
        /// <summary>
        /// Codes for this board lie in the 0xF4xx range.
        /// </summary>
        ACL_3313_DRIVER_ERROR = 0xF401,   /* Driver error                 */

        ACL_3313_INVALID_PARAM = 0xF402,   /* Invalid paramenter           */
        ACL_3313_NO_DEVICE = 0xF403,   /* No device                    */
        ACL_3313_EVENT_ERROR = 0xF404,   /* Event error                  */
        ACL_3313_INVALID_HANDLE = 0xF405,   /* Invalid handle               */
        ACL_3313_INVALID_CAPTURE = 0xF406,   /* Invalid capture              */
        ACL_3313_CAPTURE_RUNNING = 0xF407,   /* Capture is running           */
        ACL_3313_TIME_OUT = 0xF408,   /* Wait timeout                 */
        ACL_3313_INSUFFICIENT_CONFIG = 0xF409,   /* Insufficient setup           */
        ACL_3313_NOT_CONNECTED_CAMERA = 0xF40A,   /* Camera is not connected (4M board) */
        ACL_3313_NULL_POINTER_ERROR = 0xF40B,   /* DLL getting a null pointer */
        ACL_3313_X_SIZE_ERROR = 0xF40C,   /* xsize error */
        ACL_3313_Y_SIZE_ERROR = 0xF40D,   /* ysize error */
        /// <summary>
        /// BITSHIFT and TAPNUM exist only here, so every code from SET_BUFFER_ERROR onward is
        /// shifted by two compared with the other board's list.
        /// </summary>
        ACL_3313_BITSHIFT_ERROR = 0xF40E,   /* quantization error */
        ACL_3313_TAPNUM_ERROR = 0xF40F,   /* TapNumber error */
        ACL_3313_SET_BUFFER_ERROR = 0xF410,  /* Socket Write Error */
        ACL_3313_CAMERA_KIND_ERROR = 0xF411,   /* Camera type error */
        ACL_3313_GRAB_ABORT = 0xF412,  /* *GrabAbort error */
        ACL_3313_CH_NOT_OPENED = 0xF413, /* Tcp is not Open */
        ACL_3313_FIFO_ERROR = 0xF414,  /* FIFO full error */
        ACL_3313_DMA_ERROR = 0xF415,   /* DMA transfer error */
        ACL_3313_GET_REGISTRY_KEY_ERROR = 0xF416,  /* can not get a registry key */

        ACL_3313_DLL_DRIVER_ERROR = 0xF417,  /* DLL-Driver communication error */
        ACL_3313_INTERNAL_LIBRARY_ERROR = 0xF418,  /* DLL internal error */

        /* UNKNOWN ERROR */
        ACL_3313_UNKNOWN_ERROR = 0xF419,  /* Unclassified Library Internal Error */

        /* 64bit OSではご使用いただけません。 */
        ACL_3313_NOT_USED_64BITOS = 0xF41A,   /* Not use 64bit OS */

        /// <summary>
        /// 0xF4FF sits apart from the sequential codes as the top value of the range.
        /// </summary>
        ACL_3313_NOT_SUPPORT = 0xF4FF   /* FPGA not supported */
    };
}
