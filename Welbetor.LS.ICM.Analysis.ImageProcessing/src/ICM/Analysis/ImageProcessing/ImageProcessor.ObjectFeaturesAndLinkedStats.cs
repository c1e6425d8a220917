/*
 * Computes per-object measurements on labeled 32-bit float image stacks whose 3D objects are
 * described by ZstackLink, aggregates per-node feature arrays onto link trees, computes image-wide
 * mean, standard deviation and excess kurtosis, and finds a minimum enclosing sphere for 3D points
 * by recursion. Many getters come as a pair of overloads: the one that returns a value calls the
 * out-parameter one, which checks for F32 images, casts to OcvImageData and throws
 * ArgumentException when ZstackLink is null. Sum, mean and deviation come from one combined call,
 * as do min and max, and junction and branch counts both reduce the per-object connectivity
 * dictionaries. The Linked methods place values through trees.TreeFromNodeIIDDic, so a source
 * feature array must be indexed like that dictionary's keys. The two-image kurtosis first picks an
 * intensity threshold from a sampled histogram of one image, then takes the fourth moment of the
 * other image over the pixels above it.
 */
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Media.Media3D;
using System.Threading.Tasks;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// 画像処理クラス(参照型)
    /// </summary>
    public partial class ImageProcessor
    {
        // -------------------- public --------------------

        # region Minimum Enclosing Disk With Point

        /// <summary>
        /// 3D最小包含円を生成
        /// </summary>
        /// <param name="pset"></param>
        /// <param name="endCount"></param>
        /// <param name="sqradius"></param>
        /// <param name="center"></param>
        /// <param name="points"></param>
        private void GetMimimumEnclosingDiskWithPoint(List<Point3D> pset, int endCount, ref double sqradius, ref Point3D center, ref List<Point3D> points)
        {
            // Recursive enclosing-sphere search over pset. The points list holds the boundary
            // (support) points fixed so far, and center and sqradius are shared with the caller
            // through ref, so the sphere found by a deeper call replaces the caller's. The first
            // block builds the sphere through the support points alone. Then, unless endCount
            // support points are already fixed, each pset point outside that sphere becomes a new
            // support point and the routine recurses on the points seen so far.
            Point3D p0, p1, p3, p4;
            // pointsCnt is taken before the block below may append pset[0], so it still counts
            // only the support points the caller passed in.
            int pointsCnt = points.Count;
            {
                // One or two support points: the sphere has them as a diameter. With one point,
                // pset[0] is used as the second, so pset must not be empty here; e.g. (0,0,0) and
                // (2,0,0) give center (1,0,0) and, below, sqradius 1.
                if ((pointsCnt == 1) || (pointsCnt == 2))
                {
                    if (pointsCnt == 1)
                    {
                        points.Add(pset[0]);
                    }
                    p0 = points[0];
                    p1 = points[1];
                    center.X = (p0.X + p1.X) / 2;
                    center.Y = (p0.Y + p1.Y) / 2;
                    center.Z = (p0.Z + p1.Z) / 2;
                }
                else if (pointsCnt == 3)
                {
                    p0 = points[0];
                    p1 = points[1];
                    p4 = points[2];
                    // Three points, with p4 as the third: L_23, L_31 and L_12 are the squared side
                    // lengths opposite p0, p1 and p4.
                    double L_23 = (p1.X - p4.X) * (p1.X - p4.X) + (p1.Y - p4.Y) * (p1.Y - p4.Y) + (p1.Z - p4.Z) * (p1.Z - p4.Z);
                    double L_31 = (p4.X - p0.X) * (p4.X - p0.X) + (p4.Y - p0.Y) * (p4.Y - p0.Y) + (p4.Z - p0.Z) * (p4.Z - p0.Z);
                    double L_12 = (p0.X - p1.X) * (p0.X - p1.X) + (p0.Y - p1.Y) * (p0.Y - p1.Y) + (p0.Z - p1.Z) * (p0.Z - p1.Z);
                    // This is the Heron form 2(ab+bc+ca)−(a²+b²+c²) on squared lengths, which
                    // equals 16 times the squared triangle area, so it is 0 exactly when the three
                    // points are collinear.
                    double sqS_16 = 2 * (L_23 * L_31 + L_31 * L_12 + L_12 * L_23) - (L_23 * L_23 + L_31 * L_31 + L_12 * L_12);
                    if (sqS_16 == 0)
                    {
                        // 回転による直線検出アルゴリズムにより、外部で直線検出されている前提の例外スロー
                        throw new DivideByZeroException(nameof(sqS_16) + " == 0");
                    }
                    // Circumcenter in barycentric form: each point is weighted by its opposite
                    // squared side times (sum of the other two minus itself), over 16S². For
                    // example, (0,0,0), (2,0,0), (0,2,0) give lengths 8, 4, 4, weights 0, 32, 32,
                    // sqS_16 64 and center (1,1,0), then sqradius 2.
                    center.X = (L_23 * (L_31 + L_12 - L_23) * p0.X + L_31 * (L_12 + L_23 - L_31) * p1.X + L_12 * (L_23 + L_31 - L_12) * p4.X) / sqS_16;
                    center.Y = (L_23 * (L_31 + L_12 - L_23) * p0.Y + L_31 * (L_12 + L_23 - L_31) * p1.Y + L_12 * (L_23 + L_31 - L_12) * p4.Y) / sqS_16;
                    center.Z = (L_23 * (L_31 + L_12 - L_23) * p0.Z + L_31 * (L_12 + L_23 - L_31) * p1.Z + L_12 * (L_23 + L_31 - L_12) * p4.Z) / sqS_16;
                }
                else
                {
                    // Otherwise the first four support points define the sphere. Setting |c−p0|² =
                    // |c−pk|² for k = 1..3 gives three linear equations 2(p0−pk)·c = |p0|²−|pk|²,
                    // where P, Q and R hold the coordinate differences and C the right-hand sides.
                    p0 = points[0];
                    p1 = points[1];
                    p4 = points[2];
                    p3 = points[3];
                    double P_01 = points[0].X - points[1].X;
                    double P_02 = points[0].X - points[2].X;
                    double P_03 = points[0].X - points[3].X;
                    double Q_01 = points[0].Y - points[1].Y;
                    double Q_02 = points[0].Y - points[2].Y;
                    double Q_03 = points[0].Y - points[3].Y;
                    double R_01 = points[0].Z - points[1].Z;
                    double R_02 = points[0].Z - points[2].Z;
                    double R_03 = points[0].Z - points[3].Z;
                    double C_01 = points[0].X * points[0].X - points[1].X * points[1].X +
                                  points[0].Y * points[0].Y - points[1].Y * points[1].Y +
                                  points[0].Z * points[0].Z - points[1].Z * points[1].Z;
                    double C_02 = points[0].X * points[0].X - points[2].X * points[2].X +
                                  points[0].Y * points[0].Y - points[2].Y * points[2].Y +
                                  points[0].Z * points[0].Z - points[2].Z * points[2].Z;
                    double C_03 = points[0].X * points[0].X - points[3].X * points[3].X +
                                  points[0].Y * points[0].Y - points[3].Y * points[3].Y +
                                  points[0].Z * points[0].Z - points[3].Z * points[3].Z;
                    // D_4 is the determinant of the 3×3 difference matrix. It is 0 when the four
                    // points are coplanar, where no unique sphere center exists.
                    double D_4 = P_01 * Q_02 * R_03 +
                                 P_02 * Q_03 * R_01 +
                                 P_03 * Q_01 * R_02 -
                                 P_03 * Q_02 * R_01 -
                                 P_02 * Q_01 * R_03 -
                                 P_01 * Q_03 * R_02;
                    if (D_4 == 0)
                    {
                        // 回転による直線検出アルゴリズムにより、外部で直線検出されている前提の例外スロー
                        throw new DivideByZeroException("demon == 0");
                    }
                    // Cramer's rule: each coordinate is the determinant with its column replaced
                    // by C, divided by D_4. The extra /2 comes from the factor 2 in the equations.
                    center.X = (C_01 * (Q_02 * R_03 - Q_03 * R_02) +
                                C_02 * (Q_03 * R_01 - Q_01 * R_03) +
                                C_03 * (Q_01 * R_02 - Q_02 * R_01)) / 2 / D_4;
                    center.Y = (C_01 * (P_03 * R_02 - P_02 * R_03) +
                                C_02 * (P_01 * R_03 - P_03 * R_01) +
                                C_03 * (P_02 * R_01 - P_01 * R_02)) / 2 / D_4;
                    center.Z = (C_01 * (P_02 * Q_03 - P_03 * Q_02) +
                                C_02 * (P_03 * Q_01 - P_01 * Q_03) +
                                C_03 * (P_01 * Q_02 - P_02 * Q_01)) / 2 / D_4;
                }
                // The squared radius is measured to the first support point, which lies on the
                // sphere by construction in each branch above.
                sqradius = (p0.X - center.X) * (p0.X - center.X) +
                           (p0.Y - center.Y) * (p0.Y - center.Y) +
                           (p0.Z - center.Z) * (p0.Z - center.Z);
                // With endCount support points fixed, the sphere is fully determined, so no pset
                // points are examined at this level.
                if (pointsCnt == endCount)
                {
                    return;
                }
            }

            // tmpPoints gathers the points already handled at this level. It is the set passed
            // down when a later point falls outside and has to lie on the boundary.
            List<Point3D> tmpPoints = new List<Point3D>();
            int idx = 0;
            // With one support point, pset[0] was already used as the second point above, so it
            // starts the handled set and the scan begins at index 1.
            if (pointsCnt == 1)
            {
                tmpPoints.Add(pset[0]);
                idx = 1;
            }
            for (int i = idx; i < pset.Count; i++)
            {
                Point3D p = pset[i];
                // Squared distances are compared with no square root, and the tolerance is added
                // to the squared radius rather than to the radius.
                if (((p.X - center.X) * (p.X - center.X) +
                     (p.Y - center.Y) * (p.Y - center.Y) +
                     (p.Z - center.Z) * (p.Z - center.Z)) <= sqradius + 0.0001)  // 0.0001は、点座標と円の中心座標の差分誤差を吸収
                {
                    tmpPoints.Add(p);
                    continue;
                }

                // Deeper calls append their own support points to the shared list. Before p is
                // added, the list is cut back to the points this level owns.
                int delSize = points.Count - pointsCnt;
                if (delSize > 0)
                {
                    points.RemoveRange(pointsCnt, delSize);
                }
                // p lies outside the current sphere, so the smallest sphere over p and the handled
                // points must have p on its boundary. The recursive call overwrites center and
                // sqradius with that sphere, and later points at this level are tested against it.
                points.Add(p);
                GetMimimumEnclosingDiskWithPoint(tmpPoints, endCount, ref sqradius, ref center, ref points);
                // p moves to the front of the handled set, so later recursive calls meet it first.
                tmpPoints.Insert(0, p);
            }

            return;
        }

        #endregion

        #region 画像特徴量計算群

        /// <summary>
        /// 輝度特徴量の総和計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <returns>ラベル別総和配列</returns>
        public double[] GetTotalIntensity(IImageData imgLabel, IImageData img)
        {
            double[] sum = null;
            GetTotalIntensity(imgLabel, img, out sum);
            return sum;
        }

        /// <summary>
        /// 輝度特徴量の総和計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="sum">ラベル別総和配列</param>
        public void GetTotalIntensity(IImageData imgLabel, IImageData img, out double[] sum)
        {
            // The full sum, mean and deviation pass runs even when only the sum is wanted. A
            // caller needing several of the three can call GetTotalMeanSdvIntensity once instead.
            double[] mean = null;
            double[] sdv = null;
            GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        /// <summary>
        /// 輝度特徴量の平均計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <returns>ラベル別平均配列</returns>
        public double[] GetMeanIntensity(IImageData imgLabel, IImageData img)
        {
            double[] mean = null;
            GetMeanIntensity(imgLabel, img, out mean);
            return mean;
        }

        /// <summary>
        /// 輝度特徴量の平均計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="mean">ラベル別平均配列</param>
        public void GetMeanIntensity(IImageData imgLabel, IImageData img, out double[] mean)
        {
            double[] sum = null;
            double[] sdv = null;
            // Same combined pass as the sum; only the mean is kept.
            GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        /// <summary>
        /// 輝度特徴量の標準偏差計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <returns>ラベル別標準偏差配列</returns>
        public double[] GetSdvIntensity(IImageData imgLabel, IImageData img)
        {
            double[] sdv = null;
            GetSdvIntensity(imgLabel, img, out sdv);
            return sdv;
        }

        /// <summary>
        /// 輝度特徴量の標準偏差計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="sdv">ラベル別標準偏差配列</param>
        public void GetSdvIntensity(IImageData imgLabel, IImageData img, out double[] sdv)
        {
            double[] sum = null;
            double[] mean = null;
            // Same combined pass; only the deviation is kept.
            GetTotalMeanSdvIntensity(imgLabel, img, out sum, out mean, out sdv);
        }

        /// <summary>
        /// 輝度特徴量の総和、平均、標準偏差計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="sum">ラベル別総和配列</param>
        /// <param name="mean">ラベル別平均配列</param>
        /// <param name="sdv">ラベル別標準偏差配列</param>
        public void GetTotalMeanSdvIntensity(IImageData imgLabel, IImageData img,
                                         out double[] sum, out double[] mean, out double[] sdv)
        {
            // Both images must be F32 and equal in width, height and plane count before any
            // per-label value is computed.
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }
            else if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(img));
            }
            else if (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)
            {
                throw new ArgumentException("Invalid Parameter " +
                                            "(imgLabel.Width != img.Width " +
                                            "|| imgLabel.Height != img.Height " +
                                            "|| imgLabel.NumImages != img.NumImages)",
                                            nameof(imgLabel) + ", " + nameof(img));
            }

            OcvImageData oImgLabel = imgLabel as OcvImageData;
            OcvImageData oImg = img as OcvImageData;

            // Per-object results come from the label image's own GetSumMeanSdvIntensity, run with
            // this processor's numThread setting, as lists keyed by LabelInfo.
            if (oImgLabel.ZstackLink != null)
            {
                SortedList<LabelInfo, double> sumList = null;
                SortedList<LabelInfo, double> meanList = null;
                SortedList<LabelInfo, double> sdvList = null;
                oImgLabel.GetSumMeanSdvIntensity(oImg, out sumList, out meanList, out sdvList, numThread);
                // Values are copied in the SortedList's key order, so index i is the i-th
                // LabelInfo in sorted order. The three arrays line up wherever the three lists
                // hold the same keys.
                sum = new double[sumList.Count];
                mean = new double[meanList.Count];
                sdv = new double[sdvList.Count];
                for (int i = 0; i < sumList.Count; ++i)
                {
                    sum[i] = sumList.Values[i];
                }
                for (int i = 0; i < meanList.Count; ++i)
                {
                    mean[i] = meanList.Values[i];
                }
                for (int i = 0; i < sdvList.Count; ++i)
                {
                    sdv[i] = sdvList.Values[i];
                }

            }
            else
            {
                sum = new double[0];
                mean = new double[0];
                sdv = new double[0];
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 輝度特徴量の最小計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <returns>ラベル別最小配列</returns>
        public double[] GetMinIntensity(IImageData imgLabel, IImageData img)
        {
            double[] min = null;
            GetMinIntensity(imgLabel, img, out min);
            return min;
        }

        /// <summary>
        /// 輝度特徴量の最小計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="min">ラベル別最小配列</param>
        public void GetMinIntensity(IImageData imgLabel, IImageData img, out double[] min)
        {
            double[] max = null;
            // Same combined min/max pass; only the minimum is kept.
            GetMinMaxIntensity(imgLabel, img, out min, out max);
        }

        /// <summary>
        /// 輝度特徴量の最大計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <returns>ラベル別最大配列</returns>
        public double[] GetMaxIntensity(IImageData imgLabel, IImageData img)
        {
            double[] max = null;
            GetMaxIntensity(imgLabel, img, out max);
            return max;
        }

        /// <summary>
        /// 輝度特徴量の最大計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="max">ラベル別最大配列</param>
        public void GetMaxIntensity(IImageData imgLabel, IImageData img, out double[] max)
        {
            double[] min = null;
            // Same combined min/max pass; only the maximum is kept.
            GetMinMaxIntensity(imgLabel, img, out min, out max);
        }

        /// <summary>
        /// 輝度特徴量の最小最大計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="img">分析対象画像</param>
        /// <param name="min">ラベル別最小配列</param>
        /// <param name="max">ラベル別最大配列</param>
        public void GetMinMaxIntensity(IImageData imgLabel, IImageData img, out double[] min, out double[] max)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }
            else if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(img));
            }
            else if (imgLabel.Width != img.Width || imgLabel.Height != img.Height || imgLabel.NumImages != img.NumImages)
            {
                throw new ArgumentException("Invalid Parameter " +
                                           "(imgLabel.Width != img.Width " +
                                           "|| imgLabel.Height != img.Height " +
                                           "|| imgLabel.NumImages != img.NumImages)",
                                           nameof(imgLabel) + ", " + nameof(img));
            }


            OcvImageData oImgLabel = imgLabel as OcvImageData;
            OcvImageData oImg = img as OcvImageData;

            if (oImgLabel.ZstackLink != null)
            {
                SortedList<LabelInfo, double> minList = null;
                SortedList<LabelInfo, double> maxList = null;

                // Per-label minimum and maximum come from the label image itself and are copied in
                // sorted key order, as in the sum/mean/deviation path.
                oImgLabel.GetMinMaxIntensity(oImg, out minList, out maxList, numThread);
                min = new double[minList.Count];
                max = new double[maxList.Count];
                for (int i = 0; i < minList.Count; ++i)
                {
                    min[i] = minList.Values[i];
                }
                for (int i = 0; i < maxList.Count; ++i)
                {
                    max[i] = maxList.Values[i];
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 個数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <returns>個数</returns>
        public Int32 GetCount(IImageData imgLabel)
        {
            Int32 count1 = 0;
            GetCount(imgLabel, out count1);
            return count1;
        }

        /// <summary>
        /// 個数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="count1">個数</param>
        public void GetCount(IImageData imgLabel, out Int32 count1)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            OcvImageData oImgLabel = imgLabel as OcvImageData;
            count1 = 0;
            if (oImgLabel.ZstackLink != null)
            {
                // The result is the number of ZstackLink entries, each a group of per-plane 2D
                // labels, not the number of 2D labels.
                count1 = oImgLabel.ZstackLink.Count;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 骨格長さ計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <returns>長さ配列</returns>
        public double[] GetSkeletonLength(IImageData imgLabel)
        {
            double[] length = null;
            GetSkeletonLength(imgLabel, out length);
            return length;
        }

        /// <summary>
        /// 骨格長さ計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="length">長さ配列</param>
        public void GetSkeletonLength(IImageData imgLabel, out double[] length)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            OcvImageData oImgLabel = imgLabel as OcvImageData;

            if (oImgLabel.ZstackLink != null)
            {
                // One length per ZstackLink entry, in the same entry order that
                // GetObjectSkeletonLength uses as objID.
                int blbNum = oImgLabel.ZstackLink.Count;
                length = new double[blbNum];

                for (int i = 0; i < blbNum; ++i)
                {
                    length[i] = GetObjectSkeletonLength(oImgLabel, i);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 骨格長さ計算
        /// </summary>
        /// <param name="img">ラベル画像</param>
        /// <param name="objID">オブジェクトID</param>
        /// <returns>骨格長さ</returns>
        private double GetObjectSkeletonLength(OcvImageData img, int objID)
        {
            // Measures an object's length by counting same-object neighbour pairs inside each
            // member blob, then scaling each count by the pixel size on its axis. lenH counts x
            // neighbours, lenW y neighbours, and lenD neighbours in the planes above and below.
            double lenH = 0;
            double lenW = 0;
            double lenD = 0;

            // lblLst lists the (Z, Label2D) pairs whose 2D blobs make up object objID.
            var lblLst = img.ZstackLink.Values[objID];
            int max = lblLst.Count;

            // Pixels are 4 bytes wide, so step is the byte stride between horizontal neighbours.
            // Each pixel is read as a raw 32-bit uint and compared with the 2D label.
            int step = 4;
            var ocvF = img.Feature2D;
            // The Z range is widened by one plane on each side so the up and down lookups below
            // also find entries for the object's first and last planes. These padding planes get
            // empty sets.
            int minZ = (int)img.ZMinXYZ.Values[objID].Z - 1;
            int maxZ = (int)img.ZMaxXYZ.Values[objID].Z + 1;

            //存在ピクセルチェック用のラベルを保存
            var checkLabels = new Dictionary<int, HashSet<uint>>(maxZ - minZ + 1);
            for (int z = minZ; z <= maxZ; ++z)
            {
                checkLabels[z] = new HashSet<uint>();
            }


            for (int i = 0; i < max; ++i)
            {
                var lbl = lblLst[i];
                // Labels are grouped per plane in a set, which allows several blobs of one object
                // on the same plane.
                checkLabels[lbl.Z].Add(lbl.Label2D);
            }

            // Per-plane membership tests. A plane with exactly one label gets a plain equality
            // check instead of a hash lookup.
            var checkFuncs = new Dictionary<int, Func<uint, bool>>(maxZ - minZ + 1);
            for (int z = minZ; z <= maxZ; ++z)
            {
                var checkS = checkLabels[z];
                if (checkS.Count == 1)
                {
                    //片方が1のみであれば、処理を高速化
                    uint label = checkS.First();
                    bool check(uint v)
                    {
                        return v == label;
                    }
                    checkFuncs[z] = check;
                }
                else
                {
                    // Planes with several labels, or none, test set membership. The empty-set
                    // version is never called because checkUpAny and checkDownAny guard it.
                    bool check(uint v)
                    {
                        return checkS.Contains(v);
                    }
                    checkFuncs[z] = check;
                }
            }

            for (int i = 0; i < max; ++i)
            {
                var lbl = lblLst[i];

                int zz = lbl.Z;
                uint lblVal = lbl.Label2D;

                // The scan covers only this blob's bounding box from Feature2D, looked up by the
                // same LabelInfo.
                int minX = (int)ocvF.BlobsMinX[lbl];
                int maxX = (int)ocvF.BlobsMaxX[lbl];

                int minY = (int)ocvF.BlobsMinY[lbl];
                int maxY = (int)ocvF.BlobsMaxY[lbl];

                //ウォークスタートアドレスを格納
                int wStep = img.OImage[zz].WidthStep;
                // offset is the byte position of the box's top-left pixel. The same offset
                // addresses the same (x, y) in the neighbouring planes, which relies on those
                // planes sharing this WidthStep.
                int offset = wStep * minY + step * minX;
                unsafe
                {
                    byte* addr0 = img.OImage[zz].ImageDataPtr;

                    int up = zz - 1;
                    int down = zz + 1;
                    HashSet<uint> contarinsUp = checkLabels[up];
                    HashSet<uint> contarinsDown = checkLabels[down];
                    bool checkUpAny = contarinsUp.Count > 0;
                    bool checkDownAny = contarinsDown.Count > 0;
                    // A neighbouring plane's pointer is taken only when that plane holds part of
                    // the object, so a padding plane's image is never accessed.
                    byte* addrUp = checkUpAny ? img.OImage[up].ImageDataPtr : null;
                    byte* addrDown = checkDownAny ? img.OImage[down].ImageDataPtr : null;
                    var checkUp = checkFuncs[up];
                    var checkDown = checkFuncs[down];

                    for (int h = minY; h <= maxY; ++h)
                    {
                        byte* walk = addr0 + offset;
                        // walk is the pointer within this plane, and walk3d is the matching byte
                        // offset reused for the planes above and below. Both advance together.
                        int walk3d = offset;
                        for (int w = minX; w <= maxX; ++w)
                        {
                            // 高速化用にラベル値の2進数画像への変換処理を排除する
                            if (*(uint*)(walk) == lblVal)
                            {
                                // Neighbours are checked only inside the bounding box, since a
                                // pixel outside it cannot carry this blob's label. Each pair is
                                // counted once from each side, which the final halving undoes.
                                if (w > minX && *(uint*)(walk - step) == lblVal)
                                {
                                    lenH += 1.0;
                                }
                                if (w < maxX && *(uint*)(walk + step) == lblVal)
                                {
                                    lenH += 1.0;
                                }

                                if (h > minY && *(uint*)(walk - wStep) == lblVal)
                                {
                                    lenW += 1.0;
                                }
                                if (h < maxY && *(uint*)(walk + wStep) == lblVal)
                                {
                                    lenW += 1.0;
                                }

                                // The pixel at the same (x, y) one plane up or down counts if it
                                // carries any 2D label of this object on that plane, so blobs with
                                // different labels still join in z.
                                if (checkUpAny)
                                {
                                    uint v = *(uint*)(addrUp + walk3d);
                                    if (checkUp(v))
                                    {
                                        lenD += 1.0;
                                    }
                                }

                                if (checkDownAny)
                                {
                                    uint v = *(uint*)(addrDown + walk3d);
                                    if (checkDown(v))
                                    {
                                        lenD += 1.0;
                                    }
                                }

                            }
                            walk += step;
                            walk3d += step;
                        }
                        offset += wStep;
                    }
                }
            }

            // Each count is halved because every adjacency is seen from both of its pixels, then
            // scaled by the pixel size on its axis. For example, a horizontal run of three pixels
            // gives lenH 1+2+1 = 4, which becomes 2·pixelRate.X.
            return ((lenH * pixelRate.X / 2.0) + (lenW * pixelRate.Y / 2.0) + (lenD * pixelRate.Z / 2.0));

        }

        /// <summary>
        /// 連結数別の点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <returns>ラベル別連結数点数配列</returns>
        public Dictionary<int, double>[] GetConnectivityNumberCount(IImageData imgLabel)
        {
            Dictionary<int, double>[] count = null;
            GetConnectivityNumberCount(imgLabel, out count);
            return count;
        }

        /// <summary>
        /// 連結数別の点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="count">ラベル別連結数点数配列</param>
        public void GetConnectivityNumberCount(IImageData imgLabel, out Dictionary<int, double>[] count)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            OcvImageData oImgLabel = imgLabel as OcvImageData;

            if (oImgLabel.ZstackLink != null)
            {
                // One dictionary per ZstackLink entry, from GetObjectConnectivityNumberCount. The
                // junction and branch counts below both reduce these dictionaries by their int
                // keys.
                int blbNum = oImgLabel.ZstackLink.Count;
                count = new Dictionary<int, double>[blbNum];

                for (int i = 0; i < blbNum; ++i)
                {
                    count[i] = GetObjectConnectivityNumberCount(oImgLabel, i);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 分岐点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <returns>ラベル別分岐点数配列</returns>
        public double[] GetJunctionCount(IImageData imgLabel)
        {
            double[] count = null;
            GetJunctionCount(imgLabel, out count);
            return count;
        }

        /// <summary>
        /// 分岐点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="count">ラベル別分岐点数配列</param>
        public void GetJunctionCount(IImageData imgLabel, out double[] count)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            // The dictionaries are computed first. That call also throws when ZstackLink is null,
            // so the check below mainly sets the array size.
            var c = GetConnectivityNumberCount(imgLabel);

            OcvImageData oImgLabel = imgLabel as OcvImageData;
            if (oImgLabel.ZstackLink != null)
            {
                int blbNum = oImgLabel.ZstackLink.Count;
                count = new double[blbNum];

                for (int i = 0; i < blbNum; ++i)
                {
                    foreach (var x in c[i])
                    {
                        // Points whose key is 3 or more are summed as junctions; e.g. {1:4, 2:10,
                        // 3:2, 4:1} gives 3.
                        if (x.Key >= 3)
                        {
                            count[i] += x.Value;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 枝点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <returns>ラベル別枝点数配列</returns>
        public double[] GetBranchCount(IImageData imgLabel)
        {
            double[] count = null;
            GetBranchCount(imgLabel, out count);
            return count;
        }

        /// <summary>
        /// 枝点数計算
        /// </summary>
        /// <param name="imgLabel">ラベル画像</param>
        /// <param name="count">ラベル別枝点数配列</param>
        public void GetBranchCount(IImageData imgLabel, out double[] count)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            var c = GetConnectivityNumberCount(imgLabel);

            OcvImageData oImgLabel = imgLabel as OcvImageData;
            if (oImgLabel.ZstackLink != null)
            {
                int blbNum = oImgLabel.ZstackLink.Count;
                count = new double[blbNum];

                for (int i = 0; i < blbNum; ++i)
                {
                    // The branch count is the key-1 value minus 2 when it exceeds 1, else 0; e.g.
                    // 5 gives 3 and 1 gives 0. Indexing with [1] expects key 1 to be present in
                    // each dictionary.
                    double v = c[i][1];
                    if (v > 1)
                    {
                        count[i] = v - 2;
                    }
                    else
                    {
                        count[i] = 0;
                    }
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }


        #endregion

        #region Linkツリー内ノード特徴量統合

        public double[] LinkedSort(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // There is one output slot per tree, and each source index kvp.Key is written into its
            // tree's IndexID slot. Trees with no source stay 0, and when several sources map to
            // one tree, the last one enumerated wins.
            var outFeature = new double[trees.TreeFromLinkIIDDic.Count];

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                var from = kvp.Value;
                outFeature[from.IndexID] = sourceFeature[kvp.Key];
            }

            return outFeature;
        }

        // 渡されたパスに従って何ブランチあるか数えます
        public int[] LinkedCount(LinkTrees trees, string targetNodeName)
        {
            // Unlike the other Linked methods, this counts nodes by walking each tree along the
            // stored path for targetNodeName. It writes each result at the tree's dictionary key,
            // which is taken as its slot index.
            var path = trees.NodePath[targetNodeName];
            var retLinkCounts = new int[trees.TreeFromLinkIIDDic.Count];

            foreach (var treeKVP in trees.TreeFromLinkIIDDic)
            {
                var node = treeKVP.Value.GetNode(path);
                retLinkCounts[treeKVP.Key] = node.IndexIndices.Count();
            }

            return retLinkCounts;
        }

        public double[] LinkedAverage(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // The mean is sum over count per tree, with 0 where the count is 0; e.g. sum 9 over 3
            // nodes gives 3. The sum is placed by IndexID and the count by dictionary key, so the
            // two must agree for each tree.
            var countsS = LinkedSum(trees, targetNodeName, sourceFeature);
            var countsC = LinkedCount(trees, targetNodeName);

            double[] outFeature = new double[countsS.Length];
            for (int ii = 0; ii < countsS.Length; ++ii)
            {
                outFeature[ii] = countsC[ii] == 0 ? 0 : countsS[ii]
                                                    / (double)countsC[ii];
            }

            return outFeature;
        }

        // 重複値は合算します
        public double[] LinkedSum(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // Slots for trees that receive no source value remain 0.
            var outFeature = new double[trees.TreeFromLinkIIDDic.Count];

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                var from = kvp.Value;
                outFeature[from.IndexID] += sourceFeature[kvp.Key];
            }

            return outFeature;
        }
        public double[] LinkedMin(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            var outFeature = new double[trees.TreeFromLinkIIDDic.Count];
            // Trees with a nonzero count start at double.MaxValue, so the first value always
            // replaces it. Trees with count 0 report 0.
            var pncnts = LinkedCount(trees, targetNodeName);
            for (int ii = 0; ii < outFeature.Length; ii++)
            {
                outFeature[ii] = pncnts[ii] == 0 ? 0 : double.MaxValue;
            }

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                var from = kvp.Value;
                if (outFeature[from.IndexID] > sourceFeature[kvp.Key])
                {
                    outFeature[from.IndexID] = sourceFeature[kvp.Key];
                }
            }

            return outFeature;
        }

        // 重複値について最大値のみを取ります
        public double[] LinkedMax(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            var outFeature = new double[trees.TreeFromLinkIIDDic.Count];
            // double.MinValue is the most negative double, so any source value replaces it. Trees
            // with count 0 report 0.
            var pncnts = LinkedCount(trees, targetNodeName);
            for (int ii = 0; ii < outFeature.Length; ii++)
            {
                outFeature[ii] = pncnts[ii] == 0 ? 0 : double.MinValue;
            }

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                var from = kvp.Value;
                if (outFeature[from.IndexID] < sourceFeature[kvp.Key])
                {
                    outFeature[from.IndexID] = sourceFeature[kvp.Key];
                }
            }

            return outFeature;
        }

        // 重複値について平均値を求めた後同様に標準偏差を求めます
        public double[] LinkedSD(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // Sum, sum of squares and count are built per tree in one pass, then the sample
            // variance ((Σx²/n) − mean²)·n/(n−1) is taken. For values 1, 2, 3 this is 14/3 − 4 =
            // 0.667, times 3/2 = 1, so the deviation is 1.
            var pnsqs = new double[trees.TreeFromLinkIIDDic.Count];
            var pns = new double[pnsqs.Length];
            var pncnts = new int[pnsqs.Length];

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                double value = sourceFeature[kvp.Key];
                pnsqs[kvp.Value.IndexID] += value * value;
                pns[kvp.Value.IndexID] += value;
                pncnts[kvp.Value.IndexID] += 1;
            }

            var outFeature = new double[pnsqs.Length];
            for (int i = 0; i < pnsqs.Length; ++i)
            {
                var cnt = pncnts[i];
                // With fewer than two values there is no sample deviation, so the slot keeps its
                // default 0.
                if (cnt < 2)
                {
                    continue;
                }
                else
                {
                    double knum = 1.0 / (cnt - 1);
                    double mean = pns[i] / cnt;
                    double value = ((pnsqs[i] / cnt) - (mean * mean)) * cnt * knum;

                    outFeature[i] = Math.Sqrt(value);
                }
            }

            return outFeature;
        }

        // 重複値について中央値を求め計算します
        public double[] LinkedMedian(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // Each tree's values go into their own list, which is then sorted to take the middle.
            // With an even count the two middle values are averaged; e.g. 4, 1, 3, 2 sorts to 1,
            // 2, 3, 4 and gives 2.5. Trees with no values give 0.
            var sets = new List<double>[trees.TreeFromLinkIIDDic.Count];
            for (int i = 0; i < sets.Length; ++i)
            {
                sets[i] = new List<double>();
            }

            foreach (var kvp in trees.TreeFromNodeIIDDic[targetNodeName])
            {
                sets[kvp.Value.IndexID].Add(sourceFeature[kvp.Key]);
            }

            var outFeature = new double[trees.TreeFromLinkIIDDic.Count];
            for (int i = 0; i < sets.Length; ++i)
            {
                var set = sets[i];
                if (set.Count == 0)
                {
                    continue;
                }
                else if (set.Count == 1)
                {
                    outFeature[i] = set[0];
                }
                else
                {
                    set.Sort();
                    var half = set.Count / 2;
                    outFeature[i] = (set.Count % 2) == 1 ? set[half] : (set[half - 1] + set[half]) / 2.0;
                }
            }

            return outFeature;
        }

        #endregion

        #region Kurtosis Method Expansion


        /// <summary>
        /// 画像の平均と標準偏差を得る
        /// </summary>
        /// <param name="imgLabel">画像データ</param>
        /// <returns>平均と標準偏差</returns>
        public unsafe Tuple<double, double> GetMeanAndSdvIntensity(IImageData imgLabel)
        {
            // Mean and sample standard deviation over every pixel of every plane. Each plane's
            // rows are split into ranges processed in parallel; each range sums locally and then
            // adds into sum and sqsum under lockObj, so one thread at a time updates the shared
            // totals.
            OcvImageData oImg = imgLabel as OcvImageData;
            if (oImg == null || oImg.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            int width = oImg.Width;
            int h = oImg.Height;
            double sum = 0.0;
            double sqsum = 0.0;
            object lockObj = new object();
            foreach (var image in oImg.OImage)
            {
                int widthStep = image.WidthStep;
                // Planes run one after another, because Parallel.ForEach returns only once all row
                // ranges of the current plane are done.
                Parallel.ForEach(Partitioner.Create(0, h), (range, loopState) =>
                {
                    double localSum = 0.0;
                    double localSqsum = 0.0;
                    // Each range starts at its own first row. Rows advance by WidthStep because a
                    // row can hold more bytes than width floats.
                    byte* pw = image.ImageDataPtr + widthStep * range.Item1;
                    for (int i = range.Item1; i < range.Item2; ++i)
                    {
                        float* pimg = (float*)pw;
                        for (int j = 0; j < width; ++j)
                        {
                            float tmp = *pimg;
                            localSum += tmp;
                            localSqsum += (tmp * tmp);
                            ++pimg;
                        }
                        pw += widthStep;
                    }
                    lock (lockObj)
                    {
                        sum += localSum;
                        sqsum += localSqsum;
                    }
                });
            }

            // num is the pixel count over all planes. The n/(n−1) factor gives a sample estimate,
            // and a single pixel gives knum 0 and so std 0.
            double num = width * h * oImg.OImage.Count;
            double mean = sum / num;
            double knum = num - 1 == 0 ? 0 : 1 / (num - 1);
            double tmp2 = ((sqsum / num) - (mean * mean)) * num * knum;
            if (tmp2 < 0)
            {
                // 浮動小数点数の丸め誤差を考慮し0以下の値になった場合0に補正する
                tmp2 = 0;
            }
            double std = Math.Sqrt(tmp2);

            return new Tuple<double, double>(mean, std);
        }



        /// <summary>
        /// 尖度を計算する
        /// 0：正規分布の場合の尖度は0（正規分布）
        /// <0：正規分布より尖度が低い（なだらかな分布）
        /// ＞0：正規分布より尖度が高い（尖った分布=小さなノイズに強くなり5以上は特性劣化する傾向がある）
        /// </summary>
        /// <param name="maxGrayValue">前スライスの最大輝度値</param>
        /// <param name="imgLabel">対象SUB画像</param>
        /// <returns>尖度</returns>
        public double GetKurtosis(IImageData imgLabel, float maxGrayValue)
        {
            OcvImageData oImg = imgLabel as OcvImageData;
            if (oImg == null || oImg.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            }

            double mean = 0.0;
            double dev = 0.0;
            // GetTruncatedImage returns a new image along with the mean and deviation used below.
            // GetSubMeanTotalPower is then applied to it about that mean with argument 4, and the
            // image is released before returning.
            OcvImageData o_image = GetTruncatedImage(imgLabel, maxGrayValue, oImg, out mean, out dev);

            double sum_mean_Total_power = GetSubMeanTotalPower(o_image, mean, 4);

            int width = oImg.Width;
            int height = oImg.Height;

            // Excess kurtosis, m4/σ⁴ − 3, so a normal distribution gives 0. The divisor is the
            // total pixel count across all planes.
            double kurtosis = dev > 0 ? ((sum_mean_Total_power / (height * width * (double)oImg.NumImages * (dev * dev * dev * dev))) - 3) : 0.0;
            ReleaseIImageData(o_image);
            return kurtosis;
        }

        /// <summary>
        /// カーテシスの計算を行う。
        /// </summary>
        /// <param name="sub">有効マーカー抽出画像</param>
        /// <param name="sobel">SOBEL画像</param>
        /// <param name="ratio">データ集積比率</param>
        /// <param name="step">ヒストグラム集積間引きステップ</param>
        /// <param name="maxGrayValue">最大輝度値</param>
        /// <returns>カーテシス</returns>
        public unsafe double GetKurtosis(IImageData sub, IImageData sobel, double ratio = 0.01, int step = 2, float maxGrayValue = 65535)
        {
            // Excess kurtosis of the sobel image, restricted to pixels whose sub value is at or
            // above a threshold picked so that roughly the top ratio of sampled sub values lie
            // above it. The mean and standard deviation come from all sobel pixels; the
            // fourth-power sum and its count num cover only the selected pixels.
            OcvImageData subImage = sub as OcvImageData;
            OcvImageData o_sobel = sobel as OcvImageData;
            if (subImage == null || subImage.Type != ImageType.F32 || o_sobel == null || o_sobel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag");
            }
            // Both images must match in size and plane count because the same plane, row and
            // column index both at once.
            if (subImage.Width != o_sobel.Width || subImage.Height != o_sobel.Height || subImage.NumImages != o_sobel.NumImages)
            {
                throw new ArgumentException("Invalid Parameter", "subImage or sobel imag size");
            }
            ///　尖度ヒストグラム作成とその閾値算出.
            double kurtosis_max_value = GetKurtosisBaseToCreateHistogramAndThresold(subImage, maxGrayValue, step, ratio);

            Tuple<double, double> tuple = GetMeanAndSdvIntensity(sobel);
            double mean = tuple.Item1;
            double std = tuple.Item2;
            double num = 0.0;
            double sum_mean = 0.00;
            double val = 0.0;
            for (int index = 0; index < subImage.OImage.Count; ++index)
            {
                IplImage sub_image = subImage.OImage[index];
                byte* sub_pw = sub_image.ImageDataPtr;
                int sub_widthStep = sub_image.WidthStep;
                IplImage intens_image = o_sobel.OImage[index];
                byte* int_pw = intens_image.ImageDataPtr;
                int int_widthStep = intens_image.WidthStep;
                int width = sub_image.Width;
                int height = sub_image.Height;
                for (int h = 0; h < height; ++h)
                {
                    // Row pointers advance by each image's own WidthStep, so the two images may
                    // differ in row padding.
                    float* Imain_pimg = (float*)sub_pw;
                    float* Iint_pimg = (float*)int_pw;
                    for (int w = 0; w < width; ++w)
                    {
                        float subValue = Imain_pimg[w];
                        float intens = Iint_pimg[w];
                        // Pixels below the histogram threshold are skipped; only the rest add to
                        // the fourth-power sum and to num.
                        if (subValue < kurtosis_max_value) continue;
                        val = intens - mean; sum_mean += (double)(val * val * val * val);
                        num += 1.0;
                    }
                    sub_pw += sub_widthStep;
                    int_pw += int_widthStep;
                }
            }
            // The selected pixels' fourth-power sum is divided by num·std⁴ and 3 is subtracted. A
            // flat sobel image (std 0) gives 0.
            return std > 0 ? (sum_mean / (num * std * std * std * std)) - 3 : 0;
        }

        private static unsafe int GetKurtosisBaseToCreateHistogramAndThresold(OcvImageData o_image, float maxGrayValue, int step, double ratio)
        {
            // Builds an integer histogram of the image over bins 0..maxGrayValue, sampling every
            // step-th row and column. Values below 0, at or above maxGrayValue+1, or NaN are left
            // out, and fractional values fall into the bin of their truncated integer.
            int loop = (int)maxGrayValue + 1;
            int[] tmp = new int[(int)maxGrayValue + 1];
            int total = 0;
            for (int index = 0; index < o_image.OImage.Count; ++index)
            {
                IplImage image = o_image.OImage[index];
                byte* pw = image.ImageDataPtr;
                int width = image.Width;
                int widthStep = image.WidthStep;
                int height = image.Height;
                for (int h = 0; h < height; h += step)
                {
                    float* pimg = (float*)pw;
                    for (int w = 0; w < width; w += step)
                    {
                        float gray = pimg[w];
                        if (gray >= 0 && gray < loop)
                        {
                            ++tmp[(int)gray];
                            total += 1;
                        }
                    }
                    // The row pointer skips step rows at a time, matching the sampling of h.
                    pw += widthStep * step;
                }
            }

            int max_gray = 0;
            int total_tmp = 0;
            // Walking bins from the top, the first gray level where the running count exceeds
            // total·ratio is returned. For example, 10000 samples with ratio 0.01 give threshold
            // 100, so the result is the highest level with more than 100 samples at or above it.
            // With no samples the running count never exceeds 0, and the result is 0.
            int threshold = (int)(total * ratio);
            for (int i = (int)maxGrayValue; i >= 0; --i)
            {
                total_tmp += tmp[i];
                if (total_tmp > threshold)
                {
                    max_gray = i;
                    break;
                }
            }
            return max_gray;
        }


        #endregion
    }
}
