using System;
using System.Windows.Media;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// 波長(nm)を表示色にする
    /// </summary>
    public static class WaveLengthToColor
    {
        private const double GAMMA = 0.8;

        /// <summary>
        /// 可視域(380-780nm)の波長の色。可視域の外は黒
        /// 380-420nm と 700-780nm は端に向かって暗くなる
        /// </summary>
        public static Color GetColorFromWavelengthRaw(int waveLength)
        {
            // Example: 470 nm gives g = 30/50 = 0.6 and b = 1, with factor 1. After gamma this
            // becomes (0, 169, 255).
            double r = 0.0, g = 0.0, b = 0.0;
            if (waveLength >= 380 && waveLength < 440)
            {
                r = -(waveLength - 440) / (440.0 - 380.0);
                b = 1.0;
            }
            else if (waveLength >= 440 && waveLength < 490)
            {
                g = (waveLength - 440) / (490.0 - 440.0);
                b = 1.0;
            }
            else if (waveLength >= 490 && waveLength < 510)
            {
                g = 1.0;
                b = -(waveLength - 510) / (510.0 - 490.0);
            }
            else if (waveLength >= 510 && waveLength < 580)
            {
                r = (waveLength - 510) / (580.0 - 510.0);
                g = 1.0;
            }
            else if (waveLength >= 580 && waveLength < 645)
            {
                r = 1.0;
                g = -(waveLength - 645) / (645.0 - 580.0);
            }
            else if (waveLength >= 645 && waveLength <= 780)
            {
                r = 1.0;
            }

            double factor;
            // 700 nm is still at full brightness, and dimming starts at 701 over an 80 nm span.
            // 780 nm ends at 0.3, not black. Only values outside 380–780 get factor 0.
            if (waveLength >= 380 && waveLength < 420)
                factor = 0.3 + 0.7 * (waveLength - 380) / (420.0 - 380.0);
            else if (waveLength >= 420 && waveLength < 701)
                factor = 1.0;
            else if (waveLength >= 701 && waveLength <= 780)
                factor = 0.3 + 0.7 * (780 - waveLength) / (780.0 - 700.0);
            else
                factor = 0.0;

            return Color.FromRgb(ToByte(r, factor), ToByte(g, factor), ToByte(b, factor));
        }

        /// <summary>
        /// 波長を可視域(380-780nm)に収めてからの色。可視域の外も端の色になり、黒にならない
        /// </summary>
        public static Color GetColorFromWavelengthLimit(int waveLength)
        {
            // Clamped to 380–780. Example: 300 shows as 380 and 900 shows as 780.
            return GetColorFromWavelengthRaw(Math.Min(Math.Max(waveLength, 380), 780));
        }

        private static byte ToByte(double value, double factor)
        {
            // A gamma of 0.8 lifts mid values: 0.5 becomes 0.5^0.8 ≈ 0.574, which is 146. A zero
            // channel stays 0.
            return value == 0.0 ? (byte)0 : (byte)Math.Round(255.0 * Math.Pow(value * factor, GAMMA));
        }
    }
}
