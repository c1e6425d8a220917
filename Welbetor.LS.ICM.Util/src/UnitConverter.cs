using System.Windows.Media.Media3D;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Converts between pixels and microns for one channel, from the lens, the camera cell size,
    /// the binning and the Z step.
    /// </summary>
    public class UnitConverter
    {
        public double LensMagnification { get; set; } = 1.0;

        public double LensMagnificationCoefficient { get; set; } = 1.0;

        public double LensImmersionRefractiveIndex { get; set; } = 1.0;

        public double HorizontalBinning { get; set; } = 1.0;

        public double HorizontalCellSize { get; set; } = 1.0;

        public double VerticalBinning { get; set; } = 1.0;

        public double VerticalCellSize { get; set; } = 1.0;

        /// <summary>Z step of the analysed slices, in microns (stage travel).</summary>
        public double ZRange { get; set; } = 1.0;

        public double MediumRefractiveIndex { get; set; } = 1.0;

        /// <summary>
        /// Microns per pixel: cell size times binning over the lens magnification; Z is the step
        /// corrected for the refractive indices.
        /// </summary>
        public Point3D GetMicronPerPixel()
        {
            double magnification = LensMagnification * LensMagnificationCoefficient;
            double x = magnification == 0 ? 0 : HorizontalCellSize * HorizontalBinning / magnification;
            double y = magnification == 0 ? 0 : VerticalCellSize * VerticalBinning / magnification;
            return new Point3D(x, y, GetCorrectZ(ZRange, LensImmersionRefractiveIndex, MediumRefractiveIndex));
        }

        public Point3D GetPixelPerMicron()
        {
            Point3D mpp = GetMicronPerPixel();
            return new Point3D(mpp.X == 0 ? 0 : 1 / mpp.X, mpp.Y == 0 ? 0 : 1 / mpp.Y, mpp.Z == 0 ? 0 : 1 / mpp.Z);
        }

        /// <summary>
        /// The depth in the medium for a stage travel z: the focus moves by z times the medium
        /// index over the immersion index.
        /// </summary>
        private static double GetCorrectZ(double z, double lensImmersionRefractiveIndex, double mediumRefractiveIndex)
        {
            return lensImmersionRefractiveIndex == 0 ? z : z * mediumRefractiveIndex / lensImmersionRefractiveIndex;
        }
    }
}
