/*
 * Aggregates per-blob 2D features into per-object 3D features, where each object is linked to a
 * list of 2D blob labels through a sorted link table. Every public method takes the same pair: a
 * 2D feature source that holds per-blob tables (area, coordinate sums, bounds, contours, intensity
 * statistics) and the link table. Each method walks the link table in key order and folds the
 * tables of every linked blob into one value per object. The results come back as new sorted lists
 * keyed by the same object label. The intensity method needs the 2D intensity tables to be filled
 * beforehand.
 */
#region using

using Welbetor.LS.ICM.Models.ModelData.Primitive;
using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.CPlusPlus;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

#endregion using

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Holds no fields, so the methods share no state and can be called in any order, apart from
    /// the intensity precondition.
    /// </summary>
    [Serializable]
    internal class OcvImageDataFeatureCalculator
    {
        /// <summary>
        /// vslblcfeature2D를 참조해서 zVoulme, zcentroid를 계산
        /// </summary>
        public void GetZVolumeCentroid(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, double> zVolume, out SortedList<LabelInfo, Point3D> zCentroid)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }

            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }

            // Sized to the link count because exactly one entry per linked object is added below.
            zVolume = new SortedList<LabelInfo, double>(zLink.Count);
            zCentroid = new SortedList<LabelInfo, Point3D>(zLink.Count);

            // Keys[i] and Values[i] of a SortedList refer to the same pair, so indexing both by i
            // pairs each object with its own blob list.
            for (int i = 0; i < zLink.Count; i++)
            {
                LabelInfo li = zLink.Keys[i];
                List<LabelInfo> blobLabels = zLink.Values[i];

                double sumVolume = 0, sumx = 0, sumy = 0, sumz = 0;
                for (int j = 0; j < blobLabels.Count; j++)
                {
                    // Area works as the weight: summing the per-blob coordinate sums and areas
                    // over all slices gives the totals for the whole 3D object.
                    sumVolume += fea2D.BlobsArea[blobLabels[j]];
                    sumx += fea2D.BlobsSumX[blobLabels[j]];
                    sumy += fea2D.BlobsSumY[blobLabels[j]];
                    sumz += fea2D.BlobsSumZ[blobLabels[j]];
                }
                zVolume.Add(li, sumVolume);
                // The centroid is the area-weighted mean. For example, blobs with areas 4 and 6
                // and SumX 8 and 30 give x = 38 / 10 = 3.8. An empty blob list makes sumVolume 0,
                // and 0/0 in double yields NaN rather than an exception.
                double x = (double)(sumx / sumVolume);
                double y = (double)(sumy / sumVolume);
                double z = (double)(sumz / sumVolume);
                Point3D p = new Point3D(x, y, z);
                zCentroid.Add(li, p);
            }
        }

        /// <summary>
        /// fea 2d로부터 min max xyz.간소화 
        /// </summary>
        public void GetZMinMaxXYZ(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, Point3D> zMinXYZ, out SortedList<LabelInfo, Point3D> zMaxXYZ)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }

            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }

            zMinXYZ = new SortedList<LabelInfo, Point3D>(zLink.Count);
            zMaxXYZ = new SortedList<LabelInfo, Point3D>(zLink.Count);

            for (int i = 0; i < zLink.Count; i++)
            {
                LabelInfo li = zLink.Keys[i];

                List<LabelInfo> blobLabels = zLink.Values[i];

                // Sentinel starts so that the first blob always replaces them. With an empty blob
                // list they pass through unchanged, giving a min of uint.MaxValue and int.MaxValue
                // and a max of 0 and int.MinValue.
                uint minx = uint.MaxValue, miny = uint.MaxValue;
                int minz = int.MaxValue;

                uint maxx = 0, maxy = 0;
                int maxz = int.MinValue;

                for (int j = 0; j < blobLabels.Count; j++)
                {
                    if (minx > fea2D.BlobsMinX[blobLabels[j]])
                    {
                        minx = fea2D.BlobsMinX[blobLabels[j]];
                    }
                    if (maxx < fea2D.BlobsMaxX[blobLabels[j]])
                    {
                        maxx = fea2D.BlobsMaxX[blobLabels[j]];
                    }

                    if (miny > fea2D.BlobsMinY[blobLabels[j]])
                    {
                        miny = fea2D.BlobsMinY[blobLabels[j]];
                    }
                    if (maxy < fea2D.BlobsMaxY[blobLabels[j]])
                    {
                        maxy = fea2D.BlobsMaxY[blobLabels[j]];
                    }

                    // Z bounds come from each blob label's own Z value, not from a feature table,
                    // so they span the slices the object touches.
                    if (minz > blobLabels[j].Z)
                    {
                        minz = blobLabels[j].Z;
                    }
                    if (maxz < blobLabels[j].Z)
                    {
                        maxz = blobLabels[j].Z;
                    }
                }

                // The uint and int bounds widen implicitly to double in Point3D.
                Point3D pmin = new Point3D(minx, miny, minz);
                zMinXYZ.Add(li, pmin);

                Point3D pmax = new Point3D(maxx, maxy, maxz);
                zMaxXYZ.Add(li, pmax);
            }
        }

        /// <summary>
        /// fea 2d로부터 zPolygon, zContourPolygon
        /// </summary>
        public void GetZPolygon(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, List<Point3D>> zPolygon, out SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> zContourPolygon)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }

            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }

            zPolygon = new SortedList<LabelInfo, List<Point3D>>(zLink.Count);

            zContourPolygon = new SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>>(zLink.Count);

            for (int i = 0; i < zLink.Count; i++)
            {
                LabelInfo li = zLink.Keys[i];
                List<LabelInfo> blobLabels = zLink.Values[i];

                // poly gathers every blob's contour points into one flat list in blob order. cPoly
                // keeps the same contours separated per blob.
                List<Point3D> poly = new List<Point3D>();
                SortedList<LabelInfo, List<Point3D>> cPoly = new SortedList<LabelInfo, List<Point3D>>(blobLabels.Count);
                for (int j = 0; j < blobLabels.Count; j++)
                {
                    List<Point3D> p = fea2D.BlobsContourPolygon[blobLabels[j]];

                    poly.AddRange(p);
                    // SortedList.Add throws ArgumentException if the same blob label appears twice
                    // in one object's list.
                    cPoly.Add(blobLabels[j], p);
                }
                zPolygon.Add(li, poly);
                zContourPolygon.Add(li, cPoly);
            }
        }

        /// <summary>
        /// fea 2d로부터 sum,mean,sdv,min,max.
        /// </summary>
        public void GetZSumMeanSdvMinMax(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, double> zSum, out SortedList<LabelInfo, double> zMean, out SortedList<LabelInfo, double> zSdv, out SortedList<LabelInfo, double> zMin, out SortedList<LabelInfo, double> zMax)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }

            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }

            // These four tables are filled by a separate intensity pass on fea2D, which the
            // messages name, so that pass must run before this method.
            if (fea2D.BlobsSumIntensity == null)
            {
                throw new ArgumentException("Execute fea2D.GetSumSqsumMinMaxIntensity(img, imgIntensity)", "fea2D");
            }

            if (fea2D.BlobsSqsumIntensity == null)
            {
                throw new ArgumentException("Execute fea2D.GetSumSqsumMinMaxIntensity(img, imgIntensity)", "fea2D");
            }

            if (fea2D.BlobsMinIntensity == null)
            {
                throw new ArgumentException("Execute fea2D.GetSumSqsumMinMaxIntensity(img, imgIntensity)", "fea2D");
            }

            if (fea2D.BlobsMaxIntensity == null)
            {
                throw new ArgumentException("Execute fea2D.GetSumSqsumMinMaxIntensity(img, imgIntensity)", "fea2D");
            }

            zSum = new SortedList<LabelInfo, double>(zLink.Count);
            zMean = new SortedList<LabelInfo, double>(zLink.Count);
            zSdv = new SortedList<LabelInfo, double>(zLink.Count);
            zMin = new SortedList<LabelInfo, double>(zLink.Count);
            zMax = new SortedList<LabelInfo, double>(zLink.Count);

            for (int i = 0; i < zLink.Count; i++)
            {
                LabelInfo li = zLink.Keys[i];
                List<LabelInfo> blobLabels = zLink.Values[i];

                double sumIntensity = 0;
                double sumSqsumIntensity = 0;
                // Sentinels are replaced by the first blob's values. Every object reaching the
                // output has at least one blob, because an empty list leaves nArea at 0 and throws
                // below.
                double minIntensity = double.MaxValue;
                double maxIntensity = double.MinValue;
                double nArea = 0;

                for (int j = 0; j < blobLabels.Count; j++)
                {
                    sumIntensity += fea2D.BlobsSumIntensity[blobLabels[j]];
                    sumSqsumIntensity += fea2D.BlobsSqsumIntensity[blobLabels[j]];

                    if (minIntensity > fea2D.BlobsMinIntensity[blobLabels[j]])
                    {
                        minIntensity = fea2D.BlobsMinIntensity[blobLabels[j]];
                    }

                    if (maxIntensity < fea2D.BlobsMaxIntensity[blobLabels[j]])
                    {
                        maxIntensity = fea2D.BlobsMaxIntensity[blobLabels[j]];
                    }

                    nArea += fea2D.BlobsArea[blobLabels[j]];
                }

                // A zero total area would make the mean a division by zero, so the whole call
                // fails instead of returning partial results.
                if (nArea == 0)
                {
                    throw new Exception("Object Detector Error");
                }

                // The mean per pixel is the summed intensity divided by the total area across all
                // linked blobs.
                double mean = (double)sumIntensity / nArea;
                // This is the n/(n-1) sample correction factor. It is forced to 0 when the total
                // area is 1, so a single-pixel object gets variance 0 instead of dividing by zero.
                double normalized_n_1 = nArea - 1 == 0 ? 0 : (double)1.0 / (nArea - 1);
                // The variance is computed from sums as (sqsum/n - mean²)·n/(n-1). For example,
                // pixels 2 and 4 give sum 6 and sqsum 20, so mean 3, 20/2 - 9 = 1, and 1·2·1 = 2,
                // giving sdv √2.
                double variance = (double)((sumSqsumIntensity / nArea - mean * mean) * nArea * normalized_n_1);
                // The sum-of-squares formula can go slightly negative from floating-point
                // cancellation, and Math.Sqrt of a negative value would return NaN.
                if (variance < 0)
                {
                    variance = 0;
                }
                double sdv = (double)System.Math.Sqrt(variance);

                zSum.Add(li, sumIntensity);
                zMean.Add(li, mean);
                zSdv.Add(li, sdv);
                zMin.Add(li, minIntensity);
                zMax.Add(li, maxIntensity);
            }
        }

        /// <summary>
        /// Takes no arguments and sets nothing. It exists only so the class can be instantiated.
        /// </summary>
        public OcvImageDataFeatureCalculator()
        {
        }
    }
}
