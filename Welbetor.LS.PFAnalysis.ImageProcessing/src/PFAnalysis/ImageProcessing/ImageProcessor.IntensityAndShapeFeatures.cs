/*
 * Computes per-object shape and intensity measurements for a labeled z-stack image, with one
 * result slot per object in ZstackLink order. Circularity and sphericity compare each object's
 * area or volume from GetArea or GetVolume with the smallest circle or sphere enclosing its
 * ZPolygon points. A randomized incremental search finds that circle or sphere, and its recursive
 * helper carries the boundary points, center and squared radius by ref. The intensity statistics,
 * counts, skeleton lengths and connectivity counts first validate the label image, and the
 * intensity image where one is used. They then delegate to OcvImageData or to per-object helpers
 * and copy the results into plain arrays. Most measurements have a return-value overload that
 * forwards to an out-parameter overload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;

using Welbetor.LS.PFAnalysis.Region;

using System.Windows.Media.Media3D;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Circularity for an object is its area divided by the area of its minimum enclosing
        /// circle, clamped to at most 1. The label image must be a single F32 image backed by
        /// OcvImageData, with a ZPolygon entry for each ZstackLink object. The center and points
        /// outputs return each circle's center and the boundary points that determined it.
        /// </summary>
        public void GetCircularity(IImageData imgLabel, out double[] circularity, out Point3D[] center, out List<Point3D>[] points)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            if (imgLabel.NumImages != 1)
            {
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", "imgLabel");
            }

            double[] area;
            // area[i] is paired with ZPolygon.Values[i] below, so both must follow the same object
            // order.
            this.GetArea(imgLabel, out area);

            OcvImageData ocvImgData = imgLabel as OcvImageData;

            // The output arrays have one slot per object, indexed like ZstackLink.
            circularity = new double[ocvImgData.ZstackLink.Count];
            center = new Point3D[ocvImgData.ZstackLink.Count];
            points = new List<Point3D>[ocvImgData.ZstackLink.Count];

            if (ocvImgData.ZstackLink != null)
            {
                for (int i = 0; i < ocvImgData.ZstackLink.Count; ++i)
                {
                    double sqradius;
                    Point3D pt;
                    List<Point3D> enclosingCirclePoints;
                    // An endCount of 3 stops the recursion once three boundary points fix a
                    // circle, so the four-point sphere case is never reached here.
                    this.GetMimimumEnclosingDisk(ocvImgData.ZPolygon.Values[i], 3, out sqradius, out pt, out enclosingCirclePoints);

                    double radius = Math.Sqrt(sqradius);
                    double area_minEncCircle = Math.PI * radius * radius;
                    // A single-point polygon gives radius 0. Using 0 instead of 1/0 then makes
                    // that object's circularity 0 rather than infinity.
                    double minEncCircle = (area_minEncCircle == 0) ? 0 : 1 / area_minEncCircle;
                    double circle = area[i] * minEncCircle;
                    // Example: radius 5 gives a circle area of about 78.54, so an area of 50
                    // yields about 0.637. Any ratio above 1, where the measured area exceeds the
                    // fitted circle, is capped at 1.
                    double circle1 = (circle > 1) ? 1 : circle;

                    circularity[i] = circle1;
                    center[i] = pt;
                    points[i] = enclosingCirclePoints;

                }

            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Convenience overload that returns the sphericity array and drops the center and
        /// boundary-point outputs.
        /// </summary>
        public double[] GetSphericity(IImageData imgLabel)
        {
            double[] sphericity;

            this.GetSphericity(imgLabel, out sphericity);

            return sphericity;

        }

        public void GetSphericity(IImageData imgLabel, out double[] sphericity)
        {

            Point3D[] center;
            List<Point3D>[] points;

            this.GetSphericity(imgLabel, out sphericity, out center, out points);

        }

        /// <summary>
        /// Sphericity is volume divided by the volume of the minimum enclosing sphere, clamped to
        /// at most 1. Unlike circularity, this method does not require NumImages to be 1.
        /// </summary>
        public void GetSphericity(IImageData imgLabel, out double[] sphericity, out Point3D[] center, out List<Point3D>[] points)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            double[] volume;
            this.GetVolume(imgLabel, out volume);

            OcvImageData ocvImgData = imgLabel as OcvImageData;

            sphericity = new double[ocvImgData.ZstackLink.Count];
            center = new Point3D[ocvImgData.ZstackLink.Count];
            points = new List<Point3D>[ocvImgData.ZstackLink.Count];

            if (ocvImgData.ZstackLink != null)
            {
                for (int i = 0; i < ocvImgData.ZstackLink.Count; ++i)
                {
                    double sqradius;
                    Point3D pt;
                    List<Point3D> enclosingSpherePoints;
                    // An endCount of 4 lets the recursion use up to four boundary points, so a
                    // full 3D sphere can be determined.
                    this.GetMimimumEnclosingDisk(ocvImgData.ZPolygon.Values[i], 4, out sqradius, out pt, out enclosingSpherePoints);

                    double radius = Math.Sqrt(sqradius);
                    double vol_minEncSphere = 4 * Math.PI * radius * radius * radius / 3;
                    // Example: radius 2 gives a sphere volume of about 33.51, so a volume of 20
                    // yields about 0.597. A zero-radius sphere gives 0 instead of a division by
                    // zero.
                    double minEncSphere = (vol_minEncSphere == 0) ? 0 : 1 / vol_minEncSphere;
                    double sph = volume[i] * minEncSphere;
                    double sph1 = (sph > 1) ? 1 : sph;

                    sphericity[i] = sph1;
                    center[i] = pt;
                    points[i] = enclosingSpherePoints;

                }

            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Finds the smallest circle or sphere around the points incrementally. It starts from the
        /// first two points and re-solves only when a point falls outside the current shape.
        /// Comparisons use the squared radius, so no square root is needed in the loops. The
        /// returned center and points are in the coordinates of the converted list, not of the
        /// input polygon.
        /// </summary>
        private void GetMimimumEnclosingDisk(List<Point3D> zPolygon, int endCount, out double sqradius, out Point3D center, out List<Point3D> points)
        {
            sqradius = -1;
            center = new Point3D(-1, -1, -1);
            points = new List<Point3D>();

            // Shuffling with fresh Guid keys puts the points in random order, which is what gives
            // the incremental method its expected linear running time.
            List<Point3D> pset = zPolygon.OrderBy(i => Guid.NewGuid()).ToList();

            List<Point3D> pset_pixelRate = this.ConvertZPolygonToZPolygonPixelRate(pset);

            //点が1個場合
            if (pset_pixelRate.Count == 1)
            {
                sqradius = 0;
                center = pset_pixelRate[0];
                points.Add(center);
                return;
            }

            //最初の2個を初期center
            Point3D A = pset_pixelRate[0];
            Point3D B = pset_pixelRate[1];
            // The first two points span the initial disk as a diameter. For example, A(0,0,0) and
            // B(4,0,0) give center (2,0,0) and sqradius 4. An empty polygon throws on
            // pset_pixelRate[0] before this point.
            center.X = (A.X + B.X) / 2;
            center.Y = (A.Y + B.Y) / 2;
            center.Z = (A.Z + B.Z) / 2;
            sqradius = ((A.X - center.X) * (A.X - center.X)) + ((A.Y - center.Y) * (A.Y - center.Y)) + ((A.Z - center.Z) * (A.Z - center.Z));
            points.Add(A);
            points.Add(B);

            if (pset_pixelRate.Count > 2)
            {
                // pset_check collects every point already processed. The recursion must re-enclose
                // exactly these points whenever a new outlier forces the shape to change.
                List<Point3D> pset_check = new List<Point3D>();
                pset_check.Add(A);
                pset_check.Add(B);

                for (int i = 2; i < pset_pixelRate.Count; i++)
                {
                    Point3D pSetPN = pset_pixelRate[i];
                    //pset中の点はcenterからの距離(sqradius)以下場合
                    if ((pSetPN.X - center.X) * (pSetPN.X - center.X) + (pSetPN.Y - center.Y) * (pSetPN.Y - center.Y) + (pSetPN.Z - center.Z) * (pSetPN.Z - center.Z) <= sqradius + 0.0001)
                    {
                        // The 0.0001 slack on the squared radius keeps points that sit on the
                        // boundary, apart from rounding error, from triggering a recomputation.
                        pset_check.Add(pSetPN);
                        continue;
                    }
                    //pset中の点はcenterからの距離(sqradius)以上場合
                    //pset中の点(P[N])と最初の2個をpsetに追加して、再帰で最小包囲円を求める
                    points.Clear();
                    // A point outside the current disk must lie on the boundary of the new minimum
                    // disk, so it becomes the only fixed boundary point before the recursion.
                    points.Add(pSetPN);
                    GetMimimumEnclosingDiskWithPoint(pset_check, endCount, ref sqradius, ref center, ref points);
                    // The outlier is inserted at the front because the helper pairs a single
                    // boundary point with pset[0]. The newest outlier is therefore tried first in
                    // later calls.
                    pset_check.Insert(0, pSetPN);
                }
            }
        }

        /// <summary>
        /// points holds the boundary points that must lie on the result. The helper builds the
        /// circle or sphere through them, then rescans pset. Each pset point outside that shape is
        /// added as a further boundary point, and the helper recurses with the points checked so
        /// far. The recursion ends when the number of boundary points reaches endCount.
        /// </summary>
        private void GetMimimumEnclosingDiskWithPoint(List<Point3D> pset, int endCount, ref double sqradius, ref Point3D center, ref List<Point3D> points)
        {
            Point3D A, B, C;
            int psetpointCount = points.Count;

            if (psetpointCount == 1 || psetpointCount == 2)
            {
                if (psetpointCount == 1)
                {
                    // With one fixed boundary point, pset[0] is taken as the second. This requires
                    // a non-empty pset, which the caller provides because pset_check already
                    // contains A and B.
                    points.Add(pset[0]);
                }
                A = points[0];
                B = points[1];
                //_pset中の点(P[N])と最初の2個をpsetに追加した場合
                center.X = (A.X + B.X) / 2;
                center.Y = (A.Y + B.Y) / 2;
                center.Z = (A.Z + B.Z) / 2;
            }
            else if (psetpointCount == 3)
            {
                A = points[0];
                B = points[1];
                C = points[2];
                // sqS_12, sqS_20 and sqS_01 are the squared lengths of the sides opposite A, B and
                // C.
                double sqS_12 = (B.X - C.X) * (B.X - C.X) + (B.Y - C.Y) * (B.Y - C.Y) + (B.Z - C.Z) * (B.Z - C.Z);
                double sqS_20 = (C.X - A.X) * (C.X - A.X) + (C.Y - A.Y) * (C.Y - A.Y) + (C.Z - A.Z) * (C.Z - A.Z);
                double sqS_01 = (A.X - B.X) * (A.X - B.X) + (A.Y - B.Y) * (A.Y - B.Y) + (A.Z - B.Z) * (A.Z - B.Z);
                // sqS_16 equals 16 times the squared triangle area. It is zero for collinear or
                // coincident points, where no unique circle exists, and the method then throws
                // instead of dividing.
                double sqS_16 = 2 * (sqS_12 * sqS_20 + sqS_20 * sqS_01 + sqS_01 * sqS_12) - (sqS_12 * sqS_12 + sqS_20 * sqS_20 + sqS_01 * sqS_01);
                if (sqS_16 == 0)
                {
                    throw new DivideByZeroException("sqS_16 == 0");
                }

                // The center is the circumcenter, written as squared-length barycentric weights.
                // Example: A(0,0,0), B(4,0,0) and C(0,3,0) give sqS_12=25, sqS_20=9, sqS_01=16 and
                // sqS_16=576. The weights are 0, 288 and 288, so the center is (2,1.5,0) and
                // sqradius is 6.25. This also works for three points in 3D, within their plane.
                center.X = (sqS_12 * (sqS_20 + sqS_01 - sqS_12) * A.X + sqS_20 * (sqS_01 + sqS_12 - sqS_20) * B.X + sqS_01 * (sqS_12 + sqS_20 - sqS_01) * C.X) / sqS_16;
                center.Y = (sqS_12 * (sqS_20 + sqS_01 - sqS_12) * A.Y + sqS_20 * (sqS_01 + sqS_12 - sqS_20) * B.Y + sqS_01 * (sqS_12 + sqS_20 - sqS_01) * C.Y) / sqS_16;
                center.Z = (sqS_12 * (sqS_20 + sqS_01 - sqS_12) * A.Z + sqS_20 * (sqS_01 + sqS_12 - sqS_20) * B.Z + sqS_01 * (sqS_12 + sqS_20 - sqS_01) * C.Z) / sqS_16;
            }
            else
            {
                A = points[0];
                B = points[1];
                C = points[2];
                Point3D D = points[3];

                // a..i are the differences P0-Pk and j, k, l are |P0|²-|Pk|². Requiring equal
                // distance to all four points gives the linear system 2(P0-Pk)·center =
                // |P0|²-|Pk|².
                double a = points[0].X - points[1].X;
                double b = points[0].X - points[2].X;
                double c = points[0].X - points[3].X;
                double d = points[0].Y - points[1].Y;
                double e = points[0].Y - points[2].Y;
                double f = points[0].Y - points[3].Y;
                double g = points[0].Z - points[1].Z;
                double h = points[0].Z - points[2].Z;
                double i = points[0].Z - points[3].Z;
                double j = points[0].X * points[0].X - points[1].X * points[1].X + points[0].Y * points[0].Y - points[1].Y * points[1].Y + points[0].Z * points[0].Z - points[1].Z * points[1].Z;
                double k = points[0].X * points[0].X - points[2].X * points[2].X + points[0].Y * points[0].Y - points[2].Y * points[2].Y + points[0].Z * points[0].Z - points[2].Z * points[2].Z;
                double l = points[0].X * points[0].X - points[3].X * points[3].X + points[0].Y * points[0].Y - points[3].Y * points[3].Y + points[0].Z * points[0].Z - points[3].Z * points[3].Z;
                // demon is the determinant of that 3x3 system. It is zero when the four points are
                // coplanar, and the method then throws DivideByZeroException.
                double demon = a * e * i + b * f * g + c * d * h - c * e * g - b * d * i - a * f * h;
                if (demon == 0)
                {
                    throw new DivideByZeroException("demon == 0");
                }

                // The coordinates come from Cramer's rule, and the extra /2 removes the factor 2
                // on the left-hand side of the system.
                center.X = (j * (e * i - f * h) + k * (f * g - d * i) + l * (d * h - e * g)) / 2 / demon;
                center.Y = (j * (c * h - b * i) + k * (a * i - c * g) + l * (b * g - a * h)) / 2 / demon;
                center.Z = (j * (b * f - c * e) + k * (c * d - a * f) + l * (a * e - b * d)) / 2 / demon;

            }

            // The radius is measured from A because every boundary point lies on the result by
            // construction.
            sqradius = (A.X - center.X) * (A.X - center.X) + (A.Y - center.Y) * (A.Y - center.Y) + (A.Z - center.Z) * (A.Z - center.Z);
            // Once endCount boundary points are fixed (3 for a circle, 4 for a sphere), the shape
            // is fully determined and no rescan happens.
            if (psetpointCount == endCount)
            {
                return;
            }

            List<Point3D> pset_check = new List<Point3D>();

            // When pset[0] was just taken as the second boundary point, it is recorded as checked
            // and skipped, so it is not tested against its own disk.
            int j1 = 0;
            if (psetpointCount == 1)
            {
                pset_check.Add(pset[0]);
                j1 = 1;
            }

            for (int j2 = j1; j2 < pset.Count; j2++)
            {
                Point3D pSetPN = pset[j2];
                if ((pSetPN.X - center.X) * (pSetPN.X - center.X) + (pSetPN.Y - center.Y) * (pSetPN.Y - center.Y) + (pSetPN.Z - center.Z) * (pSetPN.Z - center.Z) <= sqradius + 0.0001)
                {
                    pset_check.Add(pSetPN);
                    continue;
                }

                // Deeper recursion may have appended boundary points. These are trimmed back to
                // the ones fixed for this call before the new outlier is added. Example: with
                // psetpointCount 1 and points [P, pset[0]], the removal leaves [P], then adds the
                // outlier.
                int removeCount = points.Count - psetpointCount;
                if (removeCount > 0)
                {
                    points.RemoveRange(psetpointCount, removeCount);
                }

                points.Add(pSetPN);

                GetMimimumEnclosingDiskWithPoint(pset_check, endCount, ref sqradius, ref center, ref points);

                // The outlier moves to the front for the same reason as in the caller: later
                // single-point calls pair with it first.
                pset_check.Insert(0, pSetPN);
            }
        }

        /// <summary>
        /// Convenience overload that returns only the per-object sum.
        /// </summary>
        public double[] GetTotalIntensity(IImageData imgLabel, IImageData img)
        {
            double[] sum;

            this.GetTotalIntensity(imgLabel, img, out sum);

            return sum;
        }

        /// <summary>
        /// Sum, mean and standard deviation come from one shared computation. Each single-statistic
        /// overload computes all three and discards two, so a caller that needs several should call
        /// GetTotalMeanSdvIntensity once.
        /// </summary>
        public void GetTotalIntensity(IImageData imgLabel, IImageData img, out double[] sum)
        {
            double[] mean;
            double[] sdv;

            this.GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        public double[] GetMeanIntensity(IImageData imgLabel, IImageData img)
        {
            double[] mean;

            this.GetMeanIntensity(imgLabel, img, out mean);

            return mean;
        }

        public void GetMeanIntensity(IImageData imgLabel, IImageData img, out double[] mean)
        {
            double[] sum;
            double[] sdv;

            this.GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        public double[] GetSdvIntensity(IImageData imgLabel, IImageData img)
        {
            double[] sdv;

            this.GetSdvIntensity(imgLabel, img, out sdv);

            return sdv;
        }

        public void GetSdvIntensity(IImageData imgLabel, IImageData img, out double[] sdv)
        {
            double[] sum;
            double[] mean;

            this.GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        /// <summary>
        /// Both images must be F32 and match in width, height and image count. The per-label work
        /// is done by OcvImageData.GetSumMeanSdvIntensity using this processor's numThread.
        /// </summary>
        public void GetTotalMeanSdvIntensity(IImageData imgLabel, IImageData img, out double[] sum, out double[] mean, out double[] sdv)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }
            if (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)
            {
                throw new ArgumentException("Invalid Parameter (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)", "imgLabel, img");
            }

            OcvImageData ocvImgDataLabel = imgLabel as OcvImageData;
            OcvImageData ocvImgData = img as OcvImageData;

            if (ocvImgDataLabel.ZstackLink != null)
            {

                SortedList<LabelInfo, double> sumpixel;
                SortedList<LabelInfo, double> meanpixel;
                SortedList<LabelInfo, double> sdvpixel;

                ocvImgDataLabel.GetSumMeanSdvIntensity(ocvImgData, out sumpixel, out meanpixel, out sdvpixel, numThread);
                sum = new double[sumpixel.Count];
                mean = new double[meanpixel.Count];
                sdv = new double[sdvpixel.Count];


                // The SortedList values are copied in the sort order of their LabelInfo keys, so
                // index i in each output refers to the same label.
                for (int i = 0; i < sumpixel.Count; i++)
                {
                    sum[i] = sumpixel.Values[i];
                }
                for (int i = 0; i < meanpixel.Count; i++)
                {
                    mean[i] = meanpixel.Values[i];
                }
                for (int i = 0; i < sdvpixel.Count; i++)
                {
                    sdv[i] = sdvpixel.Values[i];
                }
                return;
            }
            else
            {
                // The outputs are set to empty arrays before the exception is thrown for a label
                // image without ZstackLink.
                sum = new double[0];
                mean = new double[0];
                sdv = new double[0];

                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Convenience overload that returns only the per-object minimum intensity.
        /// </summary>
        public double[] GetMinIntensity(IImageData imgLabel, IImageData img)
        {
            double[] min;

            this.GetMinIntensity(imgLabel, img, out min);

            return min;
        }

        /// <summary>
        /// Computes both extremes and discards the maximum.
        /// </summary>
        public void GetMinIntensity(IImageData imgLabel, IImageData img, out double[] min)
        {
            double[] max;
            this.GetMinMaxIntensity(imgLabel, img, out min, out max);
        }

        public double[] GetMaxIntensity(IImageData imgLabel, IImageData img)
        {
            double[] max;

            this.GetMaxIntensity(imgLabel, img, out max);

            return max;
        }

        /// <summary>
        /// Computes both extremes and discards the minimum.
        /// </summary>
        public void GetMaxIntensity(IImageData imgLabel, IImageData img, out double[] max)
        {
            double[] min;
            this.GetMinMaxIntensity(imgLabel, img, out min, out max);
        }

        /// <summary>
        /// Uses the same validation as the sum, mean and deviation path.
        /// OcvImageData.GetMinMaxIntensity produces SortedLists keyed by LabelInfo, and their
        /// values are copied in key order.
        /// </summary>
        public void GetMinMaxIntensity(IImageData imgLabel, IImageData img, out double[] min, out double[] max)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }
            if (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)
            {
                throw new ArgumentException("Invalid Parameter (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)", "imgLabel, img");
            }

            OcvImageData ocvImgDataLabel = imgLabel as OcvImageData;
            OcvImageData ocvImgData = img as OcvImageData;

            if (ocvImgDataLabel.ZstackLink != null)
            {
                SortedList<LabelInfo, double> minpixel;
                SortedList<LabelInfo, double> maxpixel;

                ocvImgDataLabel.GetMinMaxIntensity(ocvImgData, out minpixel, out maxpixel, numThread);
                min = new double[minpixel.Count];
                max = new double[maxpixel.Count];


                for (int i = 0; i < minpixel.Count; i++)
                {
                    min[i] = minpixel.Values[i];
                }
                for (int i = 0; i < maxpixel.Count; i++)
                {
                    max[i] = maxpixel.Values[i];
                }
                return;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public int GetCount(IImageData imgLabel)
        {
            int count;
            this.GetCount(imgLabel, out count);
            return count;
        }

        /// <summary>
        /// The object count is the number of ZstackLink entries, the same count that sizes the
        /// per-object arrays elsewhere in this class.
        /// </summary>
        public void GetCount(IImageData imgLabel, out int count1)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            OcvImageData ocvImgDataLabel = imgLabel as OcvImageData;

            count1 = 0;

            if (ocvImgDataLabel.ZstackLink != null)
            {
                count1 = ocvImgDataLabel.ZstackLink.Count;
                return;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public double[] GetSkeletonLength(IImageData imgLabel)
        {
            double[] length;
            this.GetSkeletonLength(imgLabel, out length);
            return length;
        }

        /// <summary>
        /// Produces one length per object, computed independently by GetObjectSkeletonLength in
        /// ZstackLink index order.
        /// </summary>
        public void GetSkeletonLength(IImageData imgLabel, out double[] length)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            OcvImageData ocvImgDataLabel = imgLabel as OcvImageData;

            if (ocvImgDataLabel.ZstackLink != null)
            {
                int nObject = ocvImgDataLabel.ZstackLink.Count;

                length = new double[nObject];

                for (int i = 0; i < nObject; i++)
                {
                    length[i] = GetObjectSkeletonLength(ocvImgDataLabel, i);
                }
                return;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Counts same-label neighbour pairs of the object's pixels along x, y and z, then scales
        /// each axis by pixelRate. The object is made of 2D labels spread over slices. The method
        /// scans each slice entry's bounding box directly in the 4-byte label buffers through
        /// pointers.
        /// </summary>
        private double GetObjectSkeletonLength(OcvImageData img, int objID)
        {
            unsafe
            {
                var skeletonLengthX = 0.0;
                var skeletonLengthY = 0.0;
                var skeletonLengthZ = 0.0;

                var objIdInfs = img.ZstackLink.Values[objID];
                int objIdInfCount = objIdInfs.Count;

                var fd = img.Feature2D;

                // zEnd is one slice below the object's lowest Z, and zStart one slice above its
                // highest. This padding means the z-1 and z+1 lookups for edge slices find empty
                // sets instead of missing keys. Example: Z from 3 to 5 creates keys 2 through 6.
                var zEnd = (int)img.ZMinXYZ.Values[objID].Z - 1;
                var zStart = (int)img.ZMaxXYZ.Values[objID].Z + 1;

                var zCheckSet = new Dictionary<int, HashSet<uint>>(zStart - zEnd + 1);
                for (int j = zEnd; j <= zStart; j++)
                {
                    zCheckSet[j] = new HashSet<uint>();
                }

                for (int i = 0; i < objIdInfCount; i++)
                {
                    var objIdInf = objIdInfs[i];
                    // A single slice can hold several 2D labels of the same object, so each slice
                    // keeps a set of labels.
                    zCheckSet[objIdInf.Z].Add(objIdInf.Label2D);
                }

                var check = new Dictionary<int, Func<uint, bool>>(zStart - zEnd + 1);
                for (int z = zEnd; z <= zStart; z++)
                {
                    var checkS = zCheckSet[z];
                    // When a slice has exactly one label, a plain equality test replaces the
                    // HashSet lookup in the inner loop.
                    if (checkS.Count == 1)
                    {
                        var label = checkS.First();
                        check[z] = (uint second) => (second == label);
                    }
                    else
                    {
                        check[z] = (uint second) => checkS.Contains(second);
                    }
                }

                for (int i = 0; i < objIdInfCount; i++)
                {
                    var objIdInf = objIdInfs[i];
                    var z = objIdInf.Z;
                    var label = objIdInf.Label2D;

                    // Each slice entry is scanned only inside its own bounding box, taken from
                    // Feature2D.
                    var minX = (int)fd.BlobsMinX[objIdInf];
                    var maxX = (int)fd.BlobsMaxX[objIdInf];
                    var minY = (int)fd.BlobsMinY[objIdInf];
                    var maxY = (int)fd.BlobsMaxY[objIdInf];

                    int step = img.OImage[z].WidthStep;
                    // Pixels are 4-byte labels, so minX is scaled by 4. WidthStep gives the byte
                    // length of a row.
                    var top = (byte*)img.OImage[z].ImageDataPtr + step * minY + 4 * minX;
                    var zMinusLayer = z - 1;
                    var zPlusLayer = z + 1;
                    var zMinusLayerSet = zCheckSet[zMinusLayer];
                    var zPlusLayerSet = zCheckSet[zPlusLayer];
                    // An empty set means the object is absent from that adjacent slice. The flag
                    // skips reading that slice, and the pointer is left as 0.
                    var zMinusFlag = zMinusLayerSet.Count > 0;
                    var zPlusFlag = zPlusLayerSet.Count > 0;
                    var zMinusTop = zMinusFlag ? (byte*)img.OImage[zMinusLayer].ImageDataPtr : (byte*)0;
                    var zPlusTop = zPlusFlag ? (byte*)img.OImage[zPlusLayer].ImageDataPtr : (byte*)0;
                    var zMinusCheck = check[zMinusLayer];
                    var zPlusCheck = check[zPlusLayer];

                    for (int y = minY; y <= maxY; y++)
                    {
                        var p = top;
                        // zOffset is the pixel's byte offset inside its slice. It is reused in the
                        // adjacent slices, which requires every slice to share the same WidthStep
                        // layout.
                        var zOffset = (int)(top - (byte*)img.OImage[z].ImageDataPtr);

                        for (int x = minX; x <= maxX; x++)
                        {
                            if (*(uint*)p == label)
                            {
                                // The x and y neighbour checks stay inside the bounding box and
                                // compare against this entry's own label.
                                if (x > minX && *((uint*)p - 1) == label)
                                {
                                    // Each adjacent pair is counted once from each of its two
                                    // pixels, so every pair adds 2 here.
                                    skeletonLengthX = skeletonLengthX + 1;
                                }
                                if (x < maxX && *((uint*)p + 1) == label)
                                {
                                    skeletonLengthX = skeletonLengthX + 1;
                                }
                                if (y > minY && *(uint*)(p - step) == label)
                                {
                                    skeletonLengthY = skeletonLengthY + 1;
                                }
                                if (y < maxY && *(uint*)(p + step) == label)
                                {
                                    skeletonLengthY = skeletonLengthY + 1;
                                }
                                // A z neighbour counts if the pixel at the same x,y in the
                                // adjacent slice carries any of the object's labels there. Because
                                // this check is symmetric between slices, those pairs are also
                                // counted twice.
                                if (zMinusFlag && zMinusCheck((*(uint*)(zMinusTop + zOffset))))
                                {
                                    skeletonLengthZ = skeletonLengthZ + 1;
                                }
                                if (zPlusFlag && zPlusCheck((*(uint*)(zPlusTop + zOffset))))
                                {
                                    skeletonLengthZ = skeletonLengthZ + 1;
                                }

                            }

                            p += 4;
                            zOffset += 4;

                        }

                        top += step;
                    }
                }
                // Dividing by 2 undoes the double counting. Example: three pixels in a row along x
                // give 4 counts, so with pixelRate.X 0.5 the length is 4*0.5/2 = 1.0.
                return skeletonLengthX * pixelRate.X / 2 + skeletonLengthY * pixelRate.Y / 2 + skeletonLengthZ * pixelRate.Z / 2;
            }
        }
        /// <summary>
        /// Convenience overload that returns one dictionary per object.
        /// </summary>
        public Dictionary<int, double>[] GetConnectivityNumberCount(IImageData imgLabel)
        {
            Dictionary<int, double>[] count;
            this.GetConnectivityNumberCount(imgLabel, out count);
            return count;
        }

        public void GetConnectivityNumberCount(IImageData imgLabel, out Dictionary<int, double>[] count)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            OcvImageData ocvImgDataLabel = imgLabel as OcvImageData;

            if (ocvImgDataLabel.ZstackLink != null)
            {
                var nObject = ocvImgDataLabel.ZstackLink.Count;

                count = new Dictionary<int, double>[nObject];

                for (int i = 0; i < nObject; i++)
                {
                    // Each object's dictionary comes from GetObjectConnectivityNumberCount, so
                    // slot i refers to ZstackLink index i.
                    count[i] = GetObjectConnectivityNumberCount(ocvImgDataLabel, i);
                }
                return;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }
    }
}
