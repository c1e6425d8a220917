namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Sums the planes of a Z stack pixel by pixel in a wide accumulator, each plane after the first
    /// less its dark image or dark offset; SetSumImageToUshort clamps the sum into 0..65535.
    /// Written for the build (no part holds it): only the members ImageStackProjection calls.
    /// </summary>
    public class SumImageProjector
    {
        private readonly long[] sum;

        /// <summary>False when planes came in since the last SetSumImageToUshort.</summary>
        public bool IsCreatedLatestData { get; private set; }

        /// <param name="firstImage">The first plane; the sum starts from it as it is.</param>
        public SumImageProjector(ushort[] firstImage)
        {
            this.sum = new long[firstImage.Length];
            for (int i = 0; i < firstImage.Length; ++i)
            {
                this.sum[i] = firstImage[i];
            }
        }

        public void AddImage(ushort[] image, ushort[] darkImage)
        {
            for (int i = 0; i < this.sum.Length; ++i)
            {
                this.sum[i] += image[i] - darkImage[i];
            }
            this.IsCreatedLatestData = false;
        }

        public void AddImage(ushort[] image, int darkOffset)
        {
            for (int i = 0; i < this.sum.Length; ++i)
            {
                this.sum[i] += image[i] - darkOffset;
            }
            this.IsCreatedLatestData = false;
        }

        public void SetSumImageToUshort(ref ushort[] destination)
        {
            for (int i = 0; i < this.sum.Length; ++i)
            {
                long value = this.sum[i];
                destination[i] = value < 0 ? (ushort)0 : value > ushort.MaxValue ? ushort.MaxValue : (ushort)value;
            }
            this.IsCreatedLatestData = true;
        }
    }

    /// <summary>
    /// Minimum and maximum intensity projection of one plane into another, in place. Written for the
    /// build (no part holds it): only the members ImageStackProjection and
    /// SelectedProjectionImageConverter call.
    /// </summary>
    public static class Projection_ushort
    {
        public static void GetMinimumIntensityProjectedImage2Para(ushort[] projected, ushort[] image)
        {
            for (int i = 0; i < projected.Length; ++i)
            {
                if (image[i] < projected[i]) { projected[i] = image[i]; }
            }
        }

        public static void GetMaxmumIntensityProjectedImage2Para(ushort[] projected, ushort[] image)
        {
            for (int i = 0; i < projected.Length; ++i)
            {
                if (image[i] > projected[i]) { projected[i] = image[i]; }
            }
        }
    }
}
