namespace Correction
{
    /// <summary>
    /// Result of a dark-frame evaluation: CameraOfBadPixel when the bad-pixel count reaches
    /// DarkCorrection.WarningCameraOfBadPixelCount.
    /// </summary>
    public enum DarkImageResult
    {
        Success,
        CameraOfBadPixel,
    }
}
