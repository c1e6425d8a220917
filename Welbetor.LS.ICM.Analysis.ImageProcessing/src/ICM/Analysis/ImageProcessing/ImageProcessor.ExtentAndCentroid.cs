using System;
using Point = System.Windows.Media.Media3D.Point3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Get the Centroid Z coordinate of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="centroidZ">Z coordinate of the centroid.</param>
        public void GetCentroidZ(IImageData imgLabel, out double[] centroidZ)
        {
            // Only F32 label images are accepted. Null or any other type throws ArgumentException
            // before any per-object table is read.
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // One entry per object, in the order of ZCentroid.Values. An image with no objects
            // gives an empty array.
            centroidZ = new double[oImg.ZCentroid.Count];
            // The per-object tables are used only when ZstackLink is set. Without it the method
            // throws rather than returning unscaled or zero values.
            if (oImg.ZstackLink != null)
            {
                // Caculate Centroid Z
                for (int i = 0; i < oImg.ZCentroid.Count; i++)
                {
                    // ZCentroid holds voxel coordinates, and the Z pixel size turns them into
                    // physical units. For example, slice 4 with pixelRate.Z 0.5 gives 2.0.
                    centroidZ[i] = (pixelRate.Z * oImg.ZCentroid.Values[i].Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the Centroid of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public Point[] GetCentroidXYZ(IImageData imgLabel)
        {
            // Thin wrapper that returns the out result of the overload below. The same checks and
            // exceptions apply.
            GetCentroidXYZ(imgLabel, out Point[] centroid);
            return centroid;
        }

        /// <summary>
        /// Get the Centroid of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="centroid">Centroid of each image object.</param>
        public void GetCentroidXYZ(IImageData imgLabel, out Point[] centroid)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Result index i always describes the same object as ZCentroid.Values[i].
            centroid = new Point[oImg.ZCentroid.Count];
            if (oImg.ZstackLink != null)
            {
                // Caculate Centroid
                for (int i = 0; i < oImg.ZCentroid.Count; i++)
                {
                    // Each axis is scaled by its own pixel size because voxels need not be cubic.
                    // (10, 20, 3) with pixelRate (0.2, 0.2, 1.5) gives (2, 4, 4.5).
                    double X = (pixelRate.X * oImg.ZCentroid.Values[i].X);
                    double Y = (pixelRate.Y * oImg.ZCentroid.Values[i].Y);
                    double Z = (pixelRate.Z * oImg.ZCentroid.Values[i].Z);
                    centroid[i] = new Point(X, Y, Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMinX(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinX(imgLabel, out double[] minX);
            return minX;
        }

        /// <summary>
        /// Get the MinX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="minX">MinX of the image.</param>
        public void GetMinX(IImageData imgLabel, out double[] minX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Only the X component of ZMinXYZ is read. The Y and Z bounds come from GetMinY and
            // GetMinZ.
            minX = new double[oImg.ZMinXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // X index 12 with pixelRate.X 0.25 gives 3.0.
                    minX[i] = (pixelRate.X * oImg.ZMinXYZ.Values[i].X);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMinY(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinY(imgLabel, out double[] minY);
            return minY;
        }

        /// <summary>
        /// Get the MinY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="minY">MinY of the image.</param>
        public void GetMinY(IImageData imgLabel, out double[] minY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            minY = new double[oImg.ZMinXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // Y index 8 with pixelRate.Y 0.25 gives 2.0.
                    minY[i] = (pixelRate.Y * oImg.ZMinXYZ.Values[i].Y);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMinZ(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinZ(imgLabel, out double[] minZ);
            return minZ;
        }

        /// <summary>
        /// Get the MinZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="minZ">MinZ of the image.</param>
        public void GetMinZ(IImageData imgLabel, out double[] minZ)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            minZ = new double[oImg.ZMinXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // The Z bound is a slice index, so it is scaled by the slice spacing: slice 3
                    // with pixelRate.Z 2 gives 6.
                    minZ[i] = (pixelRate.Z * oImg.ZMinXYZ.Values[i].Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MaxX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMaxX(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxX(imgLabel, out double[] maxX);
            return maxX;
        }

        /// <summary>
        /// Get the MaxX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="maxX">MaxX of the image.</param>
        public void GetMaxX(IImageData imgLabel, out double[] maxX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // The bounds are inclusive voxel indices, as the <= loops in GetObjectToparea show.
            // The scaled max is therefore the start of the last voxel, not its far edge.
            maxX = new double[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    // MaxX 9 with pixelRate.X 0.5 gives 4.5, although that voxel extends to 5.0.
                    maxX[i] = (pixelRate.X * oImg.ZMaxXYZ.Values[i].X);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MaxY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMaxY(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxY(imgLabel, out double[] maxY);
            return maxY;
        }

        /// <summary>
        /// Get the MaxY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="maxY">MaxY of the image.</param>
        public void GetMaxY(IImageData imgLabel, out double[] maxY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            maxY = new double[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    maxY[i] = (pixelRate.Y * oImg.ZMaxXYZ.Values[i].Y);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MaxZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMaxZ(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxZ(imgLabel, out double[] maxZ);
            return maxZ;
        }

        /// <summary>
        /// Get the MaxZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="maxZ">MaxZ of the image.</param>
        public void GetMaxZ(IImageData imgLabel, out double[] maxZ)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            maxZ = new double[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    // Same inclusive-index rule as MaxX: the last slice index times the slice
                    // spacing.
                    maxZ[i] = (pixelRate.Z * oImg.ZMaxXYZ.Values[i].Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinXYZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public Point[] GetMinXYZ(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinXYZ(imgLabel, out Point[] min);
            return min;
        }

        /// <summary>
        /// Get the MinXYZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="min">MinXYZ of the image.</param>
        public void GetMinXYZ(IImageData imgLabel, out Point[] min)
        {
            // Both bounds are computed and the max array is discarded. GetMinMaxXYZ gives both in
            // one pass.
            GetMinMaxXYZ(imgLabel, out min, out Point[] _);
        }

        /// <summary>
        /// Get the MaxXYZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public Point[] GetMaxXYZ(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxXYZ(imgLabel, out Point[] max);
            return max;
        }

        /// <summary>
        /// Get the MaxXYZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="max">MaxXYZ of the image.</param>
        public void GetMaxXYZ(IImageData imgLabel, out Point[] max)
        {
            // Both bounds are computed and the min array is discarded.
            GetMinMaxXYZ(imgLabel, out Point[] _, out max);
        }

        /// <summary>
        /// Get the MinMaxXYZ of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="min">MinXYZ of the image.</param>
        /// <param name="max">MaxXYZ of the image.</param>
        public void GetMinMaxXYZ(IImageData imgLabel, out Point[] min, out Point[] max)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Each array is sized from its own table. min[i] and max[i] are read as the same
            // object, just as GetObjectToparea indexes ZMinXYZ, ZMaxXYZ and ZstackLink with one
            // objID.
            min = new Point[oImg.ZMinXYZ.Count];
            max = new Point[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // Each axis uses its own pixel size. Min (2, 4, 1) with pixelRate (0.5, 0.5,
                    // 2) gives (1, 2, 2).
                    double X = (pixelRate.X * oImg.ZMinXYZ.Values[i].X);
                    double Y = (pixelRate.Y * oImg.ZMinXYZ.Values[i].Y);
                    double Z = (pixelRate.Z * oImg.ZMinXYZ.Values[i].Z);
                    min[i] = new Point(X, Y, Z);
                }

                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    double X = (pixelRate.X * oImg.ZMaxXYZ.Values[i].X);
                    double Y = (pixelRate.Y * oImg.ZMaxXYZ.Values[i].Y);
                    double Z = (pixelRate.Z * oImg.ZMaxXYZ.Values[i].Z);
                    max[i] = new Point(X, Y, Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }

        }
    }

}
