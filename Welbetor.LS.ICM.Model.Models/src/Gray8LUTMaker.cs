namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Builds the look-up table that maps raw intensities (0 .. 2^bitDepth - 1) onto display bytes:
    /// min and below give 0, max and above 255, linear between. Written for the build (no part holds
    /// it): only the members ScreenImageManager, YCVImageWrapper and FilteredImageUtil call.
    /// </summary>
    public class Gray8LUTMaker
    {
        private readonly int size;

        /// <param name="bitDepth">Bits per pixel of the images; 0 (not set) counts as 16.</param>
        public Gray8LUTMaker(int bitDepth)
        {
            this.size = 1 << (bitDepth > 0 ? bitDepth : 16);
        }

        /// <summary>
        /// Fills lut, making it anew when it is null or not one entry per intensity.
        /// </summary>
        public void GenLUT(ref byte[] lut, int min, int max)
        {
            if (lut == null || lut.Length != this.size)
            {
                lut = new byte[this.size];
            }
            for (int i = 0; i < lut.Length; ++i)
            {
                if (i <= min)
                {
                    lut[i] = 0;
                }
                else if (i >= max)
                {
                    lut[i] = 255;
                }
                else
                {
                    lut[i] = (byte)((long)(i - min) * 255 / (max - min));
                }
            }
        }
    }
}
