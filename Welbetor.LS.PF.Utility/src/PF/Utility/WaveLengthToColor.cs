using System.Windows.Media;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// 波長(nm)を表示色にする
    /// Written for the build (no part holds it): what the analyzer's colour picker and wavelength converter call;
    /// the colour is the ICM one (Welbetor.LS.ICM.Util.WaveLengthToColor, visible range 380-780nm, black outside).
    /// </summary>
    public class WaveLengthToColor
    {
        public static Color GetColorFromWavelength(int waveLength)
        {
            return Welbetor.LS.ICM.Util.WaveLengthToColor.GetColorFromWavelengthRaw(waveLength);
        }

        public Color GetColorFromWavelengthI(int waveLength)
        {
            return GetColorFromWavelength(waveLength);
        }
    }
}
