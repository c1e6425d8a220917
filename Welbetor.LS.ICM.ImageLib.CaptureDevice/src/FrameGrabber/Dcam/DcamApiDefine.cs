using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Pixel type codes written to the IMAGE_PIXELTYPE property and read back from
    /// BUFFER_PIXELTYPE; values must match the SDK's codes exactly because they cross the interop
    /// boundary as raw numbers.
    /// </summary>
    internal enum DCAM_PIXELTYPE
    {
        /// <summary>
        /// Zero means no conversion; a read-back of an unknown code still casts through
        /// Enum.ToObject without throwing, so callers may see values outside this list.
        /// </summary>
        NONE = 0x00000000,      /* unconverted */
        MONO8 = 0x00000001,      /* Mono, 8bit */
        MONO16 = 0x00000002,      /* Mono, 16bit */
    }

    /// <summary>
    /// Legacy trigger modes kept for callers; DcamSetTriggerMode and DcamGetTriggerMode map them to
    /// and from the TRIGGERSOURCE property rather than sending these numbers directly.
    /// </summary>
    public enum DCAM_TRIGMODE
    {
        DCAM_TRIGMODE_INTERNAL = INTERNAL,
        DCAM_TRIGMODE_SOFTWARE = 0x0020,
        /// <summary>
        /// A mode for inputting rectangular pulse signal from external. It is used for specifying arbitrary timing externally by setting trigger polarity to negative. <br/>
        /// 1.Read out scan starts after input of external trigger signal. After that, when DCAMCAP_START_SEQUENCE, it will be waiting for the input of the trigger signal from the outside before the next read scan starts.<br/>
        /// 2.When the next external trigger signal is input, the exposure time will be counted from the fast trigger, and readout scan will be executed after a half of readout speed(time to read 1-line data in vertical direction) from the input of the trigger signal. After that, exposure and readout scan are repeated in the same manner.(In addition, it will be waiting for the input of the trigger signal from the outside even before the next read scan begins.)
        /// </summary>
        NORMAL = 0x0001, /// normal trigger mode

        /// <summary>
        /// It is used to repeatedly generate light emitting signals to external devices using exposure time signals (HOUT) and multiple scan signals.
        /// </summary>
        PIV = 0x0004, /// From 0.2 use Dcamprop HOUT_TRIGGERPOLARITY and HOUT_TRIGGERTIMES

        /// <summary>
        /// A mode for inputting rectangular pulse signal from external. It is used when the polarity of the trigger is set to "positive", the period of the trigger signal is determined from outside, and the timing of the exposure time is adjusted to that.<br/>
        /// 1.Read out scan starts after input of external trigger signal. After that, when DCAMCAP_START_SEQUENCE, it will be waiting for the input of the trigger signal from the outside before the next read scan starts.<br/>
        /// 2.When the next external trigger signal is input, the exposure time will be counted from the fast trigger, and readout scan will be executed after (exposure time)-(a half of (readout speed/line readout time)) from the input of the trigger signal. After that, exposure and readout scan are repeated in the same manner.
        /// </summary>
        SYNCREADOUT = 0x0005, /// No deference from normal triger From 0.2 use Dcamprop TRIGGER_SOURCE=EXTERNAL TRIGGERACTIVE=SYNCREADOUT

        /// <summary>
        /// A mode for using internal timing generator. The necessary time is automatically calculated (Free Run / Internal Trigger). It becomes the Free Run state at the time of start of the acquisition, and the acquisition operation will end when stopped by DCAMCAP_STOP.
        /// </summary>
        INTERNAL = 0x0007, /// From 0.2 use Dcamprop TRIGGER_SOURCE=INTERNAL

        /// <summary>
        /// Output-trigger variant of PIV; the numeric values are not contiguous, so never iterate
        /// or index by them.
        /// </summary>
        PIVOUTPUTTRIGGER = 0x0011, /// From 0.2 use Dcamprop TRIGGERSOURCE + HOUT_TRIGGERPOLARITY + HOUT_TRIGGERTIMES
    }
}
