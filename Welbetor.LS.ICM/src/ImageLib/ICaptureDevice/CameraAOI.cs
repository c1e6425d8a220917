/*
 * Plain data holder for a camera area of interest: an on/off flag plus the rectangle's size and
 * top-left offset.
 */
namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    public class CameraAOI
    {
        #region Public プロパティ

        public bool UseAOI { get; set; }

        public int AoiHeight { get; set; }

        public int AoiWidth { get; set; }

        public int AoiLeft { get; set; }

        public int AoiTop { get; set; }
        
        #endregion Public プロパティ
    }
}
