namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Holds only nested enums. Members are saved to XML by name and parsed back with Enum.Parse,
    /// so renaming or removing one breaks existing files. GetHashCodes uses their numeric values,
    /// so inserting a member shifts the values of those after it.
    /// </summary>
    public class CameraProviderItems
    {
        public CameraProviderItems()
        {
        }

        /// <summary>
        /// Camera name.
        /// </summary>
        public enum CameraName
        {
            /// <summary>
            /// C9100-13 camera.
            /// </summary>
            C9100_13,

            /// <summary>
            /// C10600-10B camera.
            /// </summary>
            C10600_10B,

            /// <summary>
            /// BU-51LN camera.
            /// </summary>
            BU51LN,

            DUMMY,
            /// <summary>
            /// WEBCAM.
            /// </summary>
            WEBCAM,
            /// <summary>
            /// Numeric values follow declaration order, so a new member is appended rather than
            /// inserted to keep existing values.
            /// </summary>
            NotAssigned,
            C4742_80_12AG,

            /// <summary>
            /// C9100-14 camera.
            /// </summary>
            C9100_14,

            ORCA,

            Zyla_55,

            ORCA_Flash_40,

            ORCA_Fusion,
            // Appended (ModelData names it); appending keeps the numeric values of the others.
            Andor_Ultra897,
            MicroscopeCamera,
            ORCA_Flash_4_0,
            VN_101,
            Zyla_5_5,
            ICMCapture,
            ICMCaptureTACmos,
            CV8000_Capture1,
            OrcaFlash4,
            CL0010,
            CL0011,
            DCAM0008,
            DCAM0009,
            XIMEA0000,
            ANDOR10,
            ZMotorControlFeatureComputeCamera,
            ZMotorControlOrcaVirtual,
            // The engineering tool's dummy camera (its parameters are read from "iSightReadDummy.xml").
            iSightReadDummy,
        }

        /// <summary>
        /// Grabber name.
        /// </summary>
        public enum GrabberName
        {
            /// <summary>
            /// AcapLib2.
            /// </summary>
            AcapLib2,

            /// <summary>
            /// IPM_Win55.
            /// </summary>
            IPM_Win55,

            /// <summary>
            /// Sapera.
            /// </summary>
            Sapera,

            /// <summary>
            /// DCAM.
            /// </summary>
            DCAM,

            DUMMY,

            AndorSDK3,
            // Appended (ModelData names it); appending keeps the numeric values of the others.
            Nbit1,
            CsViewer,
            EasyGrabberNone,
            MicroEnable_V,
            DCAMGRABBER,
            ANDORSDK3GRABBER,
            IMAGINGGRABBER,
            ASAHIGRABBER,
        }

        /// <summary>
        /// Interface type.
        /// </summary>
        public enum DeviceInterfaceType
        {
            /// <summary>
            /// CameraLink.
            /// </summary>
            CameraLink,

            /// <summary>
            /// DCAM.
            /// </summary>
            DCAM,

            /// <summary>
            /// USB2.
            /// </summary>
            USB2,

            DUMMY,

            IEEE1394b_2002,

            AndorSDK3,

            // Appended (ModelData names it); appending keeps the numeric values of the others.
            NBitCameraLink,
            CameraLinkMicroEnable,
            None,
            CAMERALINK,
        }

        /// <summary>
        /// Interface name.
        /// </summary>
        public enum DeviceInterfaceName
        {
            /// <summary>
            /// APX-3312.
            /// </summary>
            APX_3312,

            /// <summary>
            /// IPM5512-SCL.
            /// </summary>
            IPM5512_SCL,

            /// <summary>
            /// DALSA.
            /// </summary>
            DALSA,

            /// <summary>
            /// DCAM.
            /// </summary>
            DCAM,

            /// <summary>
            /// DUMMY.
            /// </summary>
            DUMMY,

            NotAssigned,

            /// <summary>
            /// IOI.
            /// </summary>
            IOI,

            AndorSDK3,
            // Appended (ModelData names it); appending keeps the numeric values of the others.
            Base1N1bytes,
            EasyCameraSoft,
            FGFramework,
            Symphony,
            IL_PLAYNE2MMF,
            ASAHI_ARAVIS,
            SYNERGY,
        }

        /// <summary>
        /// DarkOffsetType
        /// </summary>
        public enum DarkOffsetType
        {
            /// <summary>
            /// As value 0 it is the default of an uninitialised field; CameraAccessor also starts
            /// with Fixed.
            /// </summary>
            Fixed = 0,    // Fixed value
            SumForBinning, // Total value for binning
            LowerLimit, // Lower limit value
            Add,
            AcquiredType,
            SoftwarePixelSummation,
        }
    }
}
