namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// 撮像デバイスです。
    /// カメラの素子の種類を表します。
    /// </summary>
    public enum EImagingDevice
    {
        EMCCD,
        Cooled_CCD,
        /// <summary>
        /// Placeholder device type for running without camera hardware.
        /// </summary>
        DUMMY,
        sCMOS,
        AC_AF,
        CV1k2,
        FITStar,
        PIVCamera,
        Unknown,
        // The colour camera's device (the engineering tool finds it in the camera's information text).
        TIS,
    }
    
}
