namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// API イベントドメインマクロ/定数定義
    /// </summary>
    enum EVENT_VALUE : long
    {
        /// <summary>
        /// These values are single bits, so several events can be ORed into one mask. For example,
        /// GRABSTART | FRAMEEND gives 3.
        /// </summary>
        ACL_INT_GRABSTART = 1,               /* Grab Cycle Start Interrupt (1) */
        ACL_INT_FRAMEEND = 2,               /* Frame End Interrupt        (2) */
        ACL_INT_GRABEND = 4,               /* Grab End Interrupt         (4) */
        ACL_INT_DIO_1 = 64,              /* DI/O Interrup 1            (40h)*/
        ACL_INT_DIO_2 = 128,              /* DI/O Interrup 2           (80h)*/
        /// <summary>
        /// 32768 is 0x8000, the highest bit used here.
        /// </summary>
        ACL_INT_ABORT = 32768,            /* Abort Interrrupt          (8000H)*/
    }
}
