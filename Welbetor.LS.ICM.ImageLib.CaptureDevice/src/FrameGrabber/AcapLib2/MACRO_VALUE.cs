namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// API 共通ドメインマクロ/定数定義
    /// </summary>
    enum MACRO_VALUE : int
    {
        APX3312_CAM = 1, /* Camera number                                          */
        /// <summary>
        /// This is the board count limit passed to or expected by the native library.
        /// </summary>
        MAX_BOARD = 8,   /* Maximum board number                                   */
        MAX_BOARD_NAME = 16, /* Board name                                             */
    }
}
