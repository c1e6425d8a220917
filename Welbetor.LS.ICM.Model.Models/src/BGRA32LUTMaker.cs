namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Builds the pseudo-colour look-up table (one BGRA32 entry per raw intensity) for
    /// RGBMaker.SingleGray16ToColor24: black up to min, then blue, green and red over the quarters
    /// of min..max, red from max on (the ramp of the analysis viewer's pseudo-colour table).
    /// Written for the build (no part holds it): only the members YCVImageWrapper calls.
    /// </summary>
    public class BGRA32LUTMaker
    {
        private readonly int size;

        /// <param name="bitDepth">Bits per pixel of the images; 0 (not set) counts as 16.</param>
        public BGRA32LUTMaker(int bitDepth)
        {
            this.size = 1 << (bitDepth > 0 ? bitDepth : 16);
        }

        public uint[] GenLUT(int min, int max)
        {
            var lut = new uint[this.size];
            double quarter = (max - min) / 4.0;
            for (int i = 0; i < lut.Length; ++i)
            {
                double blue, green, red;
                if (i <= min)
                {
                    blue = green = red = 0.0;
                }
                else if (i >= max)
                {
                    blue = green = 0.0;
                    red = 1.0;
                }
                else
                {
                    double t = i - min;
                    blue = t <= quarter ? 1.0 : t <= 2 * quarter ? 1.0 - (t - quarter) / quarter : 0.0;
                    green = t <= quarter ? t / quarter : t <= 3 * quarter ? 1.0 : 1.0 - (t - 3 * quarter) / quarter;
                    red = t <= 2 * quarter ? 0.0 : t <= 3 * quarter ? (t - 2 * quarter) / quarter : 1.0;
                }
                lut[i] = 0xFF000000u | ((uint)(red * 255 + 0.5) << 16) | ((uint)(green * 255 + 0.5) << 8) | (uint)(blue * 255 + 0.5);
            }
            return lut;
        }
    }
}
