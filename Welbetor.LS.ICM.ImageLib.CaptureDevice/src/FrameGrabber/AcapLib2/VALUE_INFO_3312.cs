using System;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// API ゲット・セット情報IDドメインマクロ/定数定義(3312用)
    /// </summary>
    enum VALUE_INFO_3312 : int
    {
        /// <summary>
        /// IDs for this board use 0x3xxx. They are passed to get/set calls in place of the common
        /// 0x1xxx IDs.
        /// </summary>
        ACL_3312_CAMERA_STATE = 0x3001, /* Camera status(0:Middle of shutter, 1:Middle of transfer.) */
        ACL_3312_STATUS_REG = 0x3002, /* Status register */
        ACL_3312_ENCODER_REG = 0x3003, /* Encoder count */
        ACL_3312_BOARD_RECONFIG = 0x3004, /* Board reconfiguration */
        ACL_3312_MEMORY_RESET = 0x3005, /* Memory reset */
        ACL_3312_EXPRESS_LINK = 0x3006, /* Express Link */
        ACL_3312_FPGA_VERSION = 0x3007, /* FPGA version (ReadOnly) */

        /// <summary>
        /// The name says obsolete, and it sits at 0x3020, apart from the sequential IDs.
        /// </summary>
        ACL_3312_IMAGE_PTR = 0x3020 /* Buffer information [Obsolete] */
    };
}
