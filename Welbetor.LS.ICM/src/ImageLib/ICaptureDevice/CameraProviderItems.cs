/*
 * Names the cameras, grabbers and device interfaces that CameraParameter records select from.
 */
namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    // ReSharper disable once InconsistentNaming
    public class CameraProviderItems
    {
        /// <summary>
        /// Members take their position as value; XML stores the names, so renaming one breaks saved
        /// files, while GetHashCodes uses the numbers, so inserting or reordering members changes
        /// its results.
        /// </summary>
        public enum CameraName
        {
            C9100_13,
            C10600_10B,
            BU51LN,
            DUMMY,
            WEBCAM,
            NotAssigned,
            C4742_80_12AG,
            C9100_14,
            ORCA,
            Zyla_55,
            ORCA_Flash_40,
            ORCA_Fusion,
        };

        public enum GrabberName
        {
            AcapLib2,
            IPM_Win55,
            Sapera,
            DCAM,
            DUMMY,
            AndorSDK3,
        };

        public enum DeviceInterfaceType
        {
            CameraLink,
            DCAM,
            USB2,
            DUMMY,
            IEEE1394b_2002,
            AndorSDK3,
        };

        public enum DeviceInterfaceName
        {
            APX_3312,
            IPM5512_SCL,
            DALSA,
            DCAM,
            DUMMY,
            NotAssigned,
            IOI,
            AndorSDK3,
        };
    }
}
