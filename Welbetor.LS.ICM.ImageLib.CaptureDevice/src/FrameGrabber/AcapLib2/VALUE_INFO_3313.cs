using System;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// API ゲット・セット情報IDドメインマクロ/定数定義
    /// </summary>
    enum VALUE_INFO_3313 : int
    {
        /// <summary>
        /// IDs for this board use 0x4xxx. Several of them match IDs in the 0x3xxx board list by
        /// name but not by value.
        /// </summary>
        ACL_3313_EXPRESS_LINK = 0x4001, /* Express Link */
        ACL_3313_FPGA_VERSION = 0x4002, /* FPGA version (ReadOnly) */
        ACL_3313_HIGH_CLIP = 0x4003, /* High clip */
        ACL_3313_TAP_ARRANGE = 0x4004, /* Tap arrange */
        ACL_3313_TAP_DIRECTION = 0x4005, /* Tap direction */
        ACL_3313_ARRANGE_XSIZE = 0x4006, /* Tap arrange x size */
        ACL_3313_LVAL_DELAY = 0x4007, /* L-Val term delay */
        ACL_3313_LINE_REVERSE = 0x4008, /* L-Val reverse */

        /// <summary>
        /// Marked obsolete, at 0x4020.
        /// </summary>
        ACL_3313_IMAGE_PTR = 0x4020 /* Buffer information [Obsolete] */
    };
}
