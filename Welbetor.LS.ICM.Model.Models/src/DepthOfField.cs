using System;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Optical slice thickness of a confocal image, for the OME metadata. Written from its caller
    /// (OMEMeasurementResultMaker); no part holds it.
    /// </summary>
    public static class DepthOfField
    {
        /// <summary>
        /// Axial FWHM of a pinhole confocal microscope, in um: the wave-optical term
        /// 0.88·λ / (n − √(n² − NA²)) and the geometric term √2·n·PH / NA, added in quadrature,
        /// where PH is the pinhole diameter projected onto the sample (pinhole / magnification).
        /// </summary>
        /// <param name="waveLength_um">Emission wavelength [um].</param>
        /// <param name="magnification">Objective magnification.</param>
        /// <param name="numericalAperture">Objective NA.</param>
        /// <param name="refractiveIndex">Refractive index of the immersion medium.</param>
        /// <param name="pinholeSize_um">Pinhole diameter [um].</param>
        public static double CalcOpticalSliceThickness(double waveLength_um, double magnification, double numericalAperture,
                                                       double refractiveIndex, double pinholeSize_um)
        {
            double n = refractiveIndex;
            double na = numericalAperture;
            double waveTerm = 0.88 * waveLength_um / (n - Math.Sqrt(n * n - na * na));
            double pinholeOnSample_um = pinholeSize_um / magnification;
            double geometricTerm = Math.Sqrt(2.0) * n * pinholeOnSample_um / na;
            return Math.Sqrt(waveTerm * waveTerm + geometricTerm * geometricTerm);
        }
    }
}
