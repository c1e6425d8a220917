/*
 * Static conversions shared by the autofocus code: Z motor pulses to and from millimetres or
 * microns through ZPositionMotorWrap.MicronParPulse, and the cover glass refractive index, which
 * falls back to the glass constant when the sample stores zero.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AFCalcUtil
    {

        /// <summary>
        /// カバーガラスの屈折率を取得します。
        /// </summary>
        /// <param name="sample">試料サンプル</param>
        /// <returns>屈折率</returns>
        public static decimal GetRefractiveIndex(SampleContainer sample)
        {
            return sample.CoverGlassRefractiveIndex == decimal.Zero
                ? Welbetor.LS.ICM.Models.ModelData.RefractiveIndexes.Glass
                : sample.CoverGlassRefractiveIndex;
        }

        public static decimal PulseToMm(int pls)
        {
            return pls * ZPositionMotorWrap.MicronParPulse / 1000;
        }

        public static int MmToPulse(decimal mm)
        {
            // The int cast truncates toward zero, so a fractional pulse count is dropped rather
            // than rounded.
            return (int)(mm / ZPositionMotorWrap.MicronParPulse * 1000);
        }

        /// <summary>
        /// Micron to pulse
        /// </summary>
        public static int UmToPulse(decimal um)
        {
            return (int)(um / ZPositionMotorWrap.MicronParPulse);
        }
    }
}
