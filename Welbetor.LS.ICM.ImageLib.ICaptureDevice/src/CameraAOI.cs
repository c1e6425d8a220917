using System;

using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Class that displays camera AOI content.
    /// </summary>
    public class CameraAOI
    {
        /// <summary>
        /// Gets or sets a value indicating whether the AOI is used.
        /// </summary>
        public Boolean UseAOI { get; set; }

        /// <summary>
        /// Gets or sets the height of the AOI.
        /// </summary>
        public Int32 AoiHeight { get; set; }

        /// <summary>
        /// Gets or sets the AOI width.
        /// </summary>
        public Int32 AoiWidth { get; set; }

        /// <summary>
        /// Gets or sets the position of the left end of the AOI.
        /// </summary>
        public Int32 AoiLeft { get; set; }

        /// <summary>
        /// Gets or sets the position of the upper end of the AOI.
        /// </summary>
        public Int32 AoiTop { get; set; }

        /// <summary>
        /// Initializes a new instance of the CameraAoi class.
        /// </summary>
        public CameraAOI()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CameraAoi class.
        /// </summary>
        /// <param name="description">Image Description.</param>
        public CameraAOI(ImageDescription description)
        {
            // An AOI built from an image description is always marked as used.
            UseAOI = true;
            AoiHeight = description.RoiRectHeight;
            AoiWidth = description.RoiRectWidth;
            AoiLeft = description.RoiRectX;
            AoiTop = description.RoiRectY;
        }

        /// <summary>
        /// Convert to System.Drawing.Rectangle structure.
        /// </summary>
        /// <returns>System.Drawing.Rectangle</returns>
        public System.Drawing.Rectangle ToRectangle()
        {
            // Rectangle takes x, y, width and height, so left and top become the location.
            return new System.Drawing.Rectangle(AoiLeft, AoiTop, AoiWidth, AoiHeight);
        }

        /// <summary>
        /// Convert to ORCA ROI.
        /// </summary>
        public void ToOrcaROI(int binning)
        {
            // Divides in place with integer division, so each call divides again and remainders
            // are dropped. Example: width 2048 with binning 3 becomes 682. A binning of 0 throws
            // DivideByZeroException.
            AoiHeight /= binning;
            AoiWidth /= binning;
            AoiLeft /= binning;
            AoiTop /= binning;
        }

    }
}
