namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// ERROR_NO的に用いる値(3312用)
    /// </summary>
    enum ERROR_NO_3312 : int
    {
        /// <summary>
        /// Success is 0 here, while ACL_RTN_OK in the common codes is 1, so the two conventions
        /// must not be mixed when checking results.
        /// </summary>
        ACL_3312_NO_ERROR = 0,   /* No error                     */
        /// <summary>
        /// Codes for this board all lie in the 0xF3xx range, so the high byte tells them apart from
        /// the common 0xF1xx/0xF2xx codes and the 0xF4xx codes of the other board.
        /// </summary>
        ACL_3312_DRIVER_ERROR = 0xF301,   /* Driver error                 */

        ACL_3312_INVALID_PARAM = 0xF302,   /* Invalid paramenter           */
        ACL_3312_NO_DEVICE = 0xF303,   /* No device                    */
        ACL_3312_EVENT_ERROR = 0xF304,   /* Event error                  */
        ACL_3312_INVALID_HANDLE = 0xF305,   /* Invalid handle               */
        ACL_3312_INVALID_CAPTURE = 0xF306,   /* Invalid capture              */
        ACL_3312_CAPTURE_RUNNING = 0xF307,   /* Capture is running           */
        ACL_3312_TIME_OUT = 0xF308,   /* Wait timeout                 */
        ACL_3312_INSUFFICIENT_CONFIG = 0xF309,   /* Insufficient setup           */
        ACL_3312_NOT_CONNECTED_CAMERA = 0xF30A,   /* Camera is not connected (4M board) */
        ACL_3312_NULL_POINTER_ERROR = 0xF30B,   /* DLL getting a null pointer */
        ACL_3312_X_SIZE_ERROR = 0xF30C,   /* xsize error */
        ACL_3312_Y_SIZE_ERROR = 0xF30D,   /* ysize error */
        /// <summary>
        /// After this point the numbering differs from the other board's list. This board has no
        /// BITSHIFT or TAPNUM codes, so SET_BUFFER_ERROR is 0xF30E here and 0xF410 there.
        /// </summary>
        ACL_3312_SET_BUFFER_ERROR = 0xF30E,  /* Socket Write Error */
        ACL_3312_CAMERA_KIND_ERROR = 0xF30F, /* Camera type error */
        ACL_3312_GRAB_ABORT = 0xF310,  /* *GrabAbort error */
        ACL_3312_CH_NOT_OPENED = 0xF311, /* Tcp is not Open */
        ACL_3312_FIFO_ERROR = 0xF312,  /* FIFO full error */
        ACL_3312_DMA_ERROR = 0xF313,   /* DMA transfer error */
        ACL_3312_GET_REGISTRY_KEY_ERROR = 0xF314,  /* can not get a registry key */
        /// <summary>
        /// CAM1 and CAM2 codes exist only for this board.
        /// </summary>
        ACL_3312_NOT_CONNECTED_CAM1 = 0xF315,  /* CAM1 is not connected (4M board) */
        ACL_3312_NOT_CONNECTED_CAM2 = 0xF316,  /* CAM2 is not connected (4M board) */
        ACL_3312_POCL_STATUS_ERROR = 0xF317,  /* POCL Status is error */

        ACL_3312_DLL_DRIVER_ERROR = 0xF318,  /* DLL-Driver communication error */
        ACL_3312_INTERNAL_LIBRARY_ERROR = 0xF319,  /* DLL internal error */

        /* UNKNOWN ERROR */
        ACL_3312_UNKNOWN_ERROR = 0xF31A,  /* Unclassified Library Internal Error */

        /* 64bit OSではご使用いただけません。 */
        ACL_3312_NOT_USED_64BITOS = 0xF31B,   /* Not use 64bit OS */

        /// <summary>
        /// 0xF3FF sits apart from the sequential codes as the top value of the range.
        /// </summary>
        ACL_3312_NOT_SUPPORT = 0xF3FF    /* FPGA not supported */
    };
}
