/*
 * Combines per-slice 2D blob features into per-object 3D features. Each method takes fea2D and a
 * zLink map from an object's key label to the labels of its blobs in the individual slices. It
 * walks zLink in key order, looks each linked label up in fea2D's per-blob tables, and accumulates
 * the results into new SortedLists that use the same keys. Null arguments throw
 * ArgumentNullException. The two intensity methods also need fea2D's intensity tables to be filled
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Region;
using System.Windows;
using System.Windows.Media.Media3D;


namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 3D特徴量計算
    /// </summary>
	[Serializable()]
    class OcvImageDataFeatureCalculator
    {
        /// <summary>
        /// 重心
        /// </summary>
        /// <param name="fea2D">2D特徴量</param>
        /// <param name="zLink">z軸方向のリンクリスト</param>
        /// <param name="zVolume">体積結果（z軸方向）</param>
        /// <param name="zCentroid">重心結果（z軸方向）</param>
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
            // Capacity is preset to the number of objects; each object gets exactly one entry.
            // Because zLink is itself a SortedList, its keys are unique and Add cannot collide.
            zVolume = new SortedList<LabelInfo, double>(zLink.Count);
            zCentroid = new SortedList<LabelInfo, Point3D>(zLink.Count);
            for (int i = 0; i < zLink.Count; i++)
            {

                // Keys[i] and Values[i] pair up positionally, so this loop visits objects in
                // sorted key order.
                LabelInfo key = zLink.Keys[i];
                List<LabelInfo> value = zLink.Values[i];
                double v = 0.0;
                double x = 0.0, y = 0.0, z = 0.0;
                // Volume is the total blob area over all slices. The centroid is each coordinate
                // sum divided by that area. Example: two slices with area 10 and 30 and SumX 50
                // and 450 give v = 40 and cx = 500 / 40 = 12.5.
                for (int zIndex = 0; zIndex < value.Count; zIndex++)
                {
                    v += fea2D.BlobsArea[value[zIndex]];
                    x += fea2D.BlobsSumX[value[zIndex]];
                    y += fea2D.BlobsSumY[value[zIndex]];
                    z += fea2D.BlobsSumZ[value[zIndex]];
                }
                //　体積計算
                zVolume.Add(key, v);

                //　重心計算
                double cx = (x / v);
                // An empty link list leaves v = 0, so these divisions give NaN coordinates rather
                // than throwing.
                double cy = (y / v);
                double cz = (z / v);
                Point3D c = new Point3D(cx, cy, cz);
                zCentroid.Add(key, c);
            }
        }

        /// <summary>
        /// 最大最小領域
        /// </summary>
        /// <param name="fea2D">2D特徴量</param>
        /// <param name="zLink">z軸方向のリンクリスト</param>
        /// <param name="zMinXYZ">最小領域（z軸方向）</param>
        /// <param name="zMaxXYZ">最大領域（z軸方向）</param>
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

                LabelInfo key = zLink.Keys[i];
                List<LabelInfo> value = zLink.Values[i];
                // Minimums start at the largest value and maximums at the smallest, so the first
                // blob always replaces them. An empty link list keeps these seeds, which gives a
                // min point of (uint.MaxValue, uint.MaxValue, int.MaxValue) and a max point of (0,
                // 0, int.MinValue).
                uint minX = uint.MaxValue, minY = uint.MaxValue;
                int minZ = int.MaxValue;
                uint maxX = 0, maxY = 0;
                int maxZ = int.MinValue;
                for (int zIndex = 0; zIndex < value.Count; zIndex++)
                {
                    if (minX > fea2D.BlobsMinX[value[zIndex]]) { minX = fea2D.BlobsMinX[value[zIndex]]; }
                    if (maxX < fea2D.BlobsMaxX[value[zIndex]]) { maxX = fea2D.BlobsMaxX[value[zIndex]]; }

                    if (minY > fea2D.BlobsMinY[value[zIndex]]) { minY = fea2D.BlobsMinY[value[zIndex]]; }
                    if (maxY < fea2D.BlobsMaxY[value[zIndex]]) { maxY = fea2D.BlobsMaxY[value[zIndex]]; }

                    // The z extent comes from each linked LabelInfo's own Z (its slice) and not
                    // from a fea2D table. X and Y come from the blob bounding boxes.
                    if (minZ > value[zIndex].Z) { minZ = value[zIndex].Z; }
                    if (maxZ < value[zIndex].Z) { maxZ = value[zIndex].Z; }
                }

                //　最小領域計算
                Point3D minP = new Point3D((double)minX, (double)minY, (double)minZ);
                // The integer bounds are stored as doubles in Point3D, one min point and one max
                // point per object.
                zMinXYZ.Add(key, minP);

                //　最大領域計算
                Point3D maxP = new Point3D((double)maxX, (double)maxY, (double)maxZ);
                zMaxXYZ.Add(key, maxP);
            }
        }

        /// <summary>
        /// z軸方向4結合抽出線分
        /// </summary>
        /// <param name="fea2D">2D特徴量</param>
        /// <param name="zLink">z軸方向のリンクリスト</param>
        /// <param name="zPolygon">z軸方向4結合抽出線分</param>
        /// <param name="zContourPolygon">z軸方向4結合抽出線分</param>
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

                LabelInfo key = zLink.Keys[i];
                List<LabelInfo> value = zLink.Values[i];

                //　z軸方向4結合抽出線分
                List<Point3D> p = new List<Point3D>();

                //　z軸方向4結合抽出線分
                SortedList<LabelInfo, List<Point3D>> cp = new SortedList<LabelInfo, List<Point3D>>(value.Count);
                for (int zIndex = 0; zIndex < value.Count; zIndex++)
                {
                    //　z軸方向4結合抽出線分
                    List<Point3D> polygon = fea2D.BlobsContourPolygon[value[zIndex]];
                    // AddRange appends the points themselves to the flat list, so p is a new list
                    // and not one of fea2D's lists.
                    p.AddRange(polygon);

                    //　z軸方向4結合抽出線分
                    cp.Add(value[zIndex], polygon);
                }

                //　z軸方向4結合抽出線分
                zPolygon.Add(key, p);

                //　z軸方向4結合抽出線分
                zContourPolygon.Add(key, cp);
            }
        }

        /// <summary>
        /// Sum,SQSum,Min,Max
        /// </summary>
        /// <param name="fea2D">2D特徴量</param>
        /// <param name="zLink">z軸方向のリンクリスト</param>
        /// <param name="zSum">強度×面積（z軸方向）</param>
        /// <param name="zMean">強度平均（z軸方向）</param>
        /// <param name="zSdv">強度標準偏差（z軸方向）</param>
        /// <param name="zMin">強度最小値（z軸方向）</param>
        /// <param name="zMax">強度最大値（z軸方向）</param>
        public void GetZSumMeanSdvMinMax(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, double> zSum,out SortedList<LabelInfo, double> zMean, out SortedList<LabelInfo, double> zSdv, out SortedList<LabelInfo, double> zMin, out SortedList<LabelInfo, double> zMax)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }
            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }
            // All four per-blob intensity tables must be filled first. If any of them is missing,
            // the method throws before any output is built.
            if ((fea2D.BlobsSumIntensity == null) ||
                (fea2D.BlobsSqsumIntensity == null) ||
                (fea2D.BlobsMinIntensity == null) ||
                (fea2D.BlobsMaxIntensity == null))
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

                LabelInfo key = zLink.Keys[i];
                List<LabelInfo> value = zLink.Values[i];
                double Sum = 0.0, Sqsum = 0.0;
                // double.MinValue is the most negative double, so any real maximum replaces it.
                double Min = double.MaxValue, Max = double.MinValue;
                double A = 0.0;
                for (int zIndex = 0; zIndex < value.Count; zIndex++)
                {
                    //　sum計算
                    Sum += fea2D.BlobsSumIntensity[value[zIndex]];
                    Sqsum += fea2D.BlobsSqsumIntensity[value[zIndex]];
                    if (Min > fea2D.BlobsMinIntensity[value[zIndex]]) { Min = fea2D.BlobsMinIntensity[value[zIndex]]; }
                    if (Max < fea2D.BlobsMaxIntensity[value[zIndex]]) { Max = fea2D.BlobsMaxIntensity[value[zIndex]]; }
                    // 面積の計算
                    A += fea2D.BlobsArea[value[zIndex]];
                }
                // 平均
                if (A == 0)
                {
                    throw new Exception("Object Detector Error");
                }
                double Mean = Sum / A;
                //　標準偏差
                double fn = (A - 1) == 0 ? 0 : 1 / (A - 1);
                // Sample variance from the running sums: (Sqsum/A − Mean²)·A/(A−1). Example: two
                // pixels with intensities 2 and 4 give A = 2, Sum = 6, Sqsum = 20, Mean = 3, 20/2
                // − 9 = 1, Var = 1·2·1 = 2 and Sdv ≈ 1.414.
                double Var = ((Sqsum / A - Mean * Mean) * A * fn);
                // Floating-point rounding can leave a tiny negative value when all intensities are
                // equal. Clamping it keeps Math.Sqrt from returning NaN.
                if (Var < 0.0)
                {
                    Var = 0.0;
                }
                double Sdv = Math.Sqrt(Var);

                // zSum is the raw intensity total over all pixels of the object, not divided by
                // the area.
                zSum.Add(key, Sum);
                zMean.Add(key, Mean);
                zSdv.Add(key, Sdv);
                zMin.Add(key, Min);
                zMax.Add(key, Max);
            }
        }

        /// <summary>
        /// Sum,Mean
        /// </summary>
        /// <param name="fea2D">2D特徴量</param>
        /// <param name="zLink">z軸方向のリンクリスト</param>
        /// <param name="zSum">強度×面積（z軸方向）</param>
        /// <param name="zMean">強度平均（z軸方向）</param>
        public void GetZSumMean(OcvImageDataFeature2D fea2D, SortedList<LabelInfo, List<LabelInfo>> zLink, out SortedList<LabelInfo, double> zSum, out SortedList<LabelInfo, double> zMean)
        {
            if (fea2D == null)
            {
                throw new ArgumentNullException("fea2D", "No Label Image");
            }
            if (zLink == null)
            {
                throw new ArgumentNullException("zLink", "No Label Image");
            }
            // Only the sum-intensity table is needed here. The min, max and square-sum tables may
            // still be null.
            if (fea2D.BlobsSumIntensity == null)
            {
                throw new ArgumentException("Execute fea2D.GetSumIntensity(img, imgIntensity)", "fea2D");
            }
            zSum = new SortedList<LabelInfo, double>(zLink.Count);
            zMean = new SortedList<LabelInfo, double>(zLink.Count);
            for (int i = 0; i < zLink.Count; i++)
            {

                LabelInfo key = zLink.Keys[i];
                List<LabelInfo> value = zLink.Values[i];
                double Sum = 0.0;
                // A is the object's total pixel count across its slices; it is the divisor for the
                // mean.
                double A = 0.0;
                for (int zIndex = 0; zIndex < value.Count; zIndex++)
                {
                    //　sum計算
                    Sum += fea2D.BlobsSumIntensity[value[zIndex]];
                    // 面積の計算
                    A += fea2D.BlobsArea[value[zIndex]];
                }
                // 平均
                if (A == 0)
                {
                    throw new Exception("Object Detector Error");
                }
                // Mean intensity per pixel. Example: slice sums 300 and 500 with areas 10 and 30
                // give 800 / 40 = 20.
                double Mean = Sum / A;
                zSum.Add(key, Sum);
                zMean.Add(key, Mean);
            }
        }
    }
}
