using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Region;
using Point = System.Windows.Media.Media3D.Point3D;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    // Members the image analyzer calls; the feature getters,
    // ErodeRegion(src, size), GetCircularity(imgLabel), GetDiameter, GetSurfacearea and Pruning3D
    // follow the ICM ImageProcessor, which holds the same members.
    public partial class ImageProcessor
    {
        /// <summary>
        /// 収縮フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <returns>処理結果データ</returns>
        public IImageData ErodeRegion(IImageData src, int size)
        {
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ErodeRegion(src, size, dst);
            }
            catch (AbortedException ex)
            {
                this.ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        public IImageData LabelingSixConnected(IImageData src)
        {
            // Result is F32 but stores uint labels bit for bit. On abort the buffer is released
            // before the exception is rethrown.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                LabelingSixConnected(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        public void LabelingSixConnected(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData srcOData = src as OcvImageData;
            OcvImageData dstOData = dst as OcvImageData;

            try
            {
                uint maxLabelIndex;
                LabelingSixConnectedBase(srcOData.OImage, dstOData.OImage, out maxLabelIndex);

                dstOData.Feature2D = new OcvImageDataFeature2D();
                var allLabelInfoList = new Dictionary<uint, List<LabelInfo>>();
                // Pre-creates one list per final label 1..maxLabelIndex, so the feature builder
                // can index every label. When maxLabelIndex is 0 no list is made.
                for (uint i = 1; i < maxLabelIndex + 1; i++)
                {
                    allLabelInfoList[i] = new List<LabelInfo>();
                }

                CreateFeature2DFromIplImageWithIndex(ref dstOData, ref allLabelInfoList);

                dstOData.RepLabel = new SortedList<LabelInfo, LabelInfo>();
                dstOData.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();

                SetRepLabelAndZstackLink(ref dstOData, allLabelInfoList);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
        }

        public double[] GetCentroidX(IImageData imgLabel)
        {
            GetCentroidX(imgLabel, out double[] centroidX);
            return centroidX;
        }

        public void GetCentroidX(IImageData imgLabel, out double[] centroidX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            centroidX = new double[ocvImg.ZCentroid.Count];
            double pixelRateX = pixelRate.X;
            if (ocvImg.ZstackLink != null)
            {
                for (int i = 0; i < ocvImg.ZCentroid.Count; i++)
                {
                    // Centroids are stored in pixel units and scaled only by the X rate here.
                    centroidX[i] = pixelRateX * ocvImg.ZCentroid.Values[i].X;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public double[] GetCentroidY(IImageData imgLabel)
        {
            GetCentroidY(imgLabel, out double[] centroidY);
            return centroidY;
        }

        public void GetCentroidY(IImageData imgLabel, out double[] centroidY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            centroidY = new double[ocvImg.ZCentroid.Count];
            double pixelRateY = pixelRate.Y;
            if (ocvImg.ZstackLink != null)
            {
                for (int i = 0; i < ocvImg.ZCentroid.Count; i++)
                {
                    centroidY[i] = pixelRateY * ocvImg.ZCentroid.Values[i].Y;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public double[] GetCentroidZ(IImageData imgLabel)
        {
            GetCentroidZ(imgLabel, out double[] centroidZ);
            return centroidZ;
        }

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
        /// Get the Diameter of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetDiameter(IImageData imgLabel)
        {
            GetDiameter(imgLabel, out double[] diameter);
            return diameter;
        }

        /// <summary>
        /// Get the Diameter and the two points of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="diameter">Diameter of the image object.</param>
        public void GetDiameter(IImageData imgLabel, out double[] diameter)
        {
            GetDiameter(imgLabel, out diameter, out Tuple<Point, Point>[] _);
        }

        /// <summary>
        /// Get the Diameter and the two points of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="diameter">Diameter of the image object.</param>
        /// <param name="points">Two points that make up the diameter.</param>
        public void GetDiameter(IImageData imgLabel, out double[] diameter, out Tuple<Point, Point>[] points)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Results go into locals and are copied to the out parameters after the loop, because
            // a lambda cannot capture out parameters.
            double[] l_diameter = new double[oImg.ZstackLink.Count];
            Tuple<Point, Point>[] l_points = new Tuple<Point, Point>[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetDiameter
                int _loopCount = oImg.ZPolygon.Count;
                // Each objID writes only its own slot, so iterations share no results. The loop
                // runs over ZPolygon.Count while the arrays are sized by ZstackLink.Count, so the
                // two tables must hold the same number of objects.
                ParallelFor(0, _loopCount, numThread, () => isStoping, objID =>
                {
                    // Squared distances are compared, and the square root is taken once per
                    // object.
                    GetObjectSquareDiameter(oImg.ZPolygon.Values[objID], out double sqDiam, out Tuple<Point, Point> pts);
                    l_diameter[objID] = Math.Sqrt(sqDiam);
                    l_points[objID] = pts;
                });
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
            diameter = l_diameter;
            points = l_points;
        }

        /// <summary>
        /// Finds the largest distance in physical units among per-slice convex hull vertices. Any
        /// farthest pair of the object lies on such vertices, so interior points cannot change the
        /// result.
        /// </summary>
        private void GetObjectSquareDiameter(List<Point> zPolygon, out double sqdiam, out Tuple<Point, Point> points)
        {
            // An empty polygon leaves these -1 sentinels. The caller's square root of -1 then
            // yields NaN.
            sqdiam = -1;
            points = new Tuple<Point, Point>(new Point(-1, -1, -1), new Point(-1, -1, -1));

            var convex = GenerateConvexHull(zPolygon);
            // The hull is built in voxel coordinates and then scaled. Scaling each axis by a
            // positive factor keeps hull vertices as hull vertices.
            var hull = ConvertZPolygonToZPolygonPixelRate(convex);
            // A single point gives diameter 0, with that point as both ends.
            if (hull.Count == 1)
            {
                sqdiam = 0;
                points = new Tuple<Point, Point>(hull[0], hull[0]);
                return;
            }
            // Every pair of hull vertices is checked. The strict < keeps the first pair found when
            // distances tie.
            for (int i = 0; i < hull.Count - 1; i++)
            {
                for (int j = i + 1; j < hull.Count; j++)
                {
                    var p1 = hull[i];
                    var p2 = hull[j];
                    // Full 3D squared distance: (0,0,0) and (3,4,0) give 25, so the diameter is 5.
                    double dist = (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y) + (p1.Z - p2.Z) * (p1.Z - p2.Z);
                    if (sqdiam < dist)
                    {
                        sqdiam = dist;
                        points = new Tuple<Point, Point>(p1, p2);
                    }
                }
            }
        }

        /// <summary>
        /// Groups points by slice and builds a separate 2D hull per slice. The result is the
        /// concatenation of those hulls, in dictionary order, not one 3D hull.
        /// </summary>
        private List<Point> GenerateConvexHull(List<Point> zPolygon)
        {
            Dictionary<int, List<Point>> poly = new Dictionary<int, List<Point>>();
            for (int i = 0; i < zPolygon.Count; i++)
            {
                // Z is truncated to pick the slice, so 2.7 falls into slice 2.
                int z = (int)zPolygon[i].Z;
                if (poly.ContainsKey(z))
                {
                    poly[z].Add(zPolygon[i]);
                }
                else
                {
                    poly[z] = new List<Point> { zPolygon[i] };
                }
            }

            List<Point> hulls = new List<Point>();
            foreach (var pts in poly.Values)
            {
                hulls.AddRange(ConvexHullMonotoneChain(pts));
            }

            return hulls;
        }

        /// <summary>
        /// Monotone-chain hull in X and Y only; Z is ignored. Lists of fewer than four points are
        /// returned as a copy, so collinear triples are kept as they are.
        /// </summary>
        private List<Point> ConvexHullMonotoneChain(List<Point> polygon)
        {
            if (polygon.Count < 4)
                return new List<Point>(polygon);

            // Sorts the given list in place. The lists built by GenerateConvexHull are its own, so
            // the caller's polygon keeps its order.
            polygon.Sort(new ConvexHullComparison());

            int n = polygon.Count;
            int k = 0;
            // The lower and upper passes together never push more than 2n points.
            Point[] res = new Point[2 * n];

            for (int i = 0; i < n; i++)
            {
                // A turn value of <= 0 pops the point, so only strict left turns stay. This drops
                // collinear points along an edge.
                while (k >= 2 && CrossProductZ(res[k - 2], res[k - 1], polygon[i]) <= 0)
                    k--;
                res[k++] = polygon[i];
            }

            // t keeps the upper pass from popping into the finished lower hull.
            int t = k + 1;
            for (int i = n - 2; i >= 0; i--)
            {
                while (k >= t && CrossProductZ(res[k - 2], res[k - 1], polygon[i]) <= 0)
                    k--;
                res[k++] = polygon[i];
            }

            // The upper pass ends by pushing the start point again, so the last entry is dropped.
            List<Point> hull = new List<Point>(k - 1);
            for (int i = 0; i < k - 1; i++)
                hull.Add(res[i]);
            return hull;
        }

        /// <summary>
        /// Z component of (a - o) x (b - o) in the XY plane. It is positive for a left turn and
        /// zero when collinear: o(0,0), a(1,0), b(0,1) gives 1.
        /// </summary>
        private double CrossProductZ(Point o, Point a, Point b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        /// <summary>
        /// Get the Surface Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetSurfacearea(IImageData imgLabel)
        {
            GetSurfacearea(imgLabel, out double[] surfacearea);
            return surfacearea;
        }

        /// <summary>
        /// Get the Surface Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="surfacearea">Surface area of each image object.</param>
        public void GetSurfacearea(IImageData imgLabel, out double[] surfacearea)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            GetLateralarea(imgLabel, out double[] lateralarea);
            OcvImageData oImg = imgLabel as OcvImageData;
            surfacearea = new double[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetToparea
                for (int objID = 0; objID < oImg.ZstackLink.Count; objID++)
                {
                    double toparea = GetObjectToparea(oImg, objID);
                    // Top and bottom caps are both taken as the projected XY area. Lateral 44 and
                    // top 6 give 56.
                    double area = lateralarea[objID] + (toparea * 2);
                    surfacearea[objID] = area;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Projected XY area: counts (x, y) columns of the bounding box in which at least one slice
        /// holds this object, then multiplies by the pixel area.
        /// </summary>
        private unsafe double GetObjectToparea(OcvImageData img, int objID)
        {
            int _min_x_, _min_y_, _min_z_, _max_x_, _max_y_, _max_z_;
            _min_x_ = (int)img.ZMinXYZ.Values[objID].X;
            _min_y_ = (int)img.ZMinXYZ.Values[objID].Y;
            _min_z_ = (int)img.ZMinXYZ.Values[objID].Z;
            _max_x_ = (int)img.ZMaxXYZ.Values[objID].X;
            _max_y_ = (int)img.ZMaxXYZ.Values[objID].Y;
            _max_z_ = (int)img.ZMaxXYZ.Values[objID].Z;
            LabelInfo l = img.ZstackLink.Keys[objID];
            uint count = 0;
            for (int y = _min_y_; y <= _max_y_; y++)
            {
                for (int x = _min_x_; x <= _max_x_; x++)
                {
                    for (int z = _min_z_; z <= _max_z_; z++)
                    {
                        // The row starts WidthStep bytes per row from ImageDataPtr. Then x indexes
                        // 4-byte pixels within that row.
                        var pixelData = *((uint*)(img.OImage[z].ImageDataPtr + img.OImage[z].WidthStep * y) + x);
                        // 0 and uint.MaxValue are skipped and are never looked up in RepLabel.
                        if (pixelData != 0 && pixelData != uint.MaxValue)
                        {
                            // The slice-local label is mapped through RepLabel, so parts of the
                            // object in different slices all compare equal to l.
                            LabelInfo _l = img.RepLabel[new LabelInfo(z, pixelData)];
                            if (l.Equals(_l))
                            {
                                count++;
                                // One hit is enough for the column. The break keeps a column from
                                // counting once per slice.
                                break;
                            }
                        }
                    }
                }
            }
            // 50 columns with pixelRate 0.2 x 0.2 give 2.0.
            return count * pixelRate.X * pixelRate.Y;
        }

        /// <summary>
        /// Get the Circularity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetCircularity(IImageData imgLabel)
        {
            GetCircularity(imgLabel, out double[] circularity);
            return circularity;
        }

        /// <summary>
        /// Get the Circularity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="circularity">Circularity of each image object.</param>
        public void GetCircularity(IImageData imgLabel, out double[] circularity)
        {
            GetCircularity(imgLabel, out circularity, out Point[] _, out List<Point>[] _);
        }

        /// <summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <returns>プルーニング処理した骨格画像</returns>
        public IImageData Pruning3D(IImageData src, double length)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                Pruning3D(src, length, dst, null);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        ///<summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <param name="dst">出力画像 (入力にプルーニング処理した骨格画像を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        /// <param name="getSkeLength">画素間距離を取得するための関数</param>
        public void Pruning3D(IImageData src, double length, IImageData dst, Func<IImageData, double[]> getSkeLength = null)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");      

            // dst receives the skeleton first. Pruning then works on dst in place.
            Skeleton3Dv2(src, dst);

            // Removing junctions splits the skeleton into separate branches. Labelling them with
            // 6-connectivity gives each branch its own label for measuring length. The unlabelled
            // copy is no longer needed once labelled, so it is released right away.
            IImageData skeleton = TwoOrLessConnectivityPoint3D(dst);
            IImageData labeled = LabelingSixConnected(skeleton);
            ReleaseIImageData(skeleton);

            try
            {
                // When the caller passes null, this instance's GetSkeletonLength is used.
                if(getSkeLength == null)
                    getSkeLength = GetSkeletonLength;

                // dst is passed by ref, so Pruning3DBase can replace the image it refers to.
                Pruning3DBase(ref dst, labeled, length, getSkeLength);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(labeled);
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点と分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>つながり数が2以下の点の情報を持つ画像</returns>
        public IImageData TwoOrLessConnectivityPoint3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                TwoOrLessConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点と分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <param name="dst">出力画像 (入力に行き止まりの点と分岐点を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void TwoOrLessConnectivityPoint3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                int width = iplimage.WidthStep;

                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // Values below 3 keep both end points and line points, and drop junctions.
                Func<int, bool> judge = (x) => x < 3;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// Removes from the skeleton dst (U8) every end branch shorter than length. labeled holds
        /// the skeleton's segments without junction points; a segment is an end branch when one
        /// of its voxels has a single skeleton neighbour (26-neighbourhood) and another touches a
        /// junction point (a skeleton voxel of no segment). getSkeLength gives the segment lengths.
        /// </summary>
        private unsafe void Pruning3DBase(ref IImageData dst, IImageData labeled, double length, Func<IImageData, double[]> getSkeLength)
        {
            OcvImageData o_dst = dst as OcvImageData;
            OcvImageData o_lbl = labeled as OcvImageData;
            double[] segmentLength = getSkeLength(labeled);

            var voxels = new List<int>();
            for (int i = 0; i < o_lbl.ZstackLink.Count; i++)
            {
                if (isStoping) throw new AbortedException(MethodBase.GetCurrentMethod().Name);
                if (segmentLength[i] >= length) continue;

                voxels.Clear();
                bool hasEndPoint = false;
                bool touchesJunction = false;
                foreach (LabelInfo label in o_lbl.ZstackLink.Values[i])
                {
                    int z = label.Z;
                    for (int y = (int)o_lbl.Feature2D.BlobsMinY[label]; y <= (int)o_lbl.Feature2D.BlobsMaxY[label]; y++)
                    {
                        for (int x = (int)o_lbl.Feature2D.BlobsMinX[label]; x <= (int)o_lbl.Feature2D.BlobsMaxX[label]; x++)
                        {
                            if (LabelAt(o_lbl, x, y, z) != label.Label2D) continue;
                            voxels.Add(x); voxels.Add(y); voxels.Add(z);
                            int neighbors = 0;
                            for (int zz = Math.Max(z - 1, 0); zz <= Math.Min(z + 1, o_dst.NumImages - 1); zz++)
                                for (int yy = Math.Max(y - 1, 0); yy <= Math.Min(y + 1, o_dst.Height - 1); yy++)
                                    for (int xx = Math.Max(x - 1, 0); xx <= Math.Min(x + 1, o_dst.Width - 1); xx++)
                                    {
                                        if ((xx == x && yy == y && zz == z) || SkeletonAt(o_dst, xx, yy, zz) == 0) continue;
                                        neighbors++;
                                        if (LabelAt(o_lbl, xx, yy, zz) == 0) touchesJunction = true;
                                    }
                            if (neighbors == 1) hasEndPoint = true;
                        }
                    }
                }
                if (!(hasEndPoint && touchesJunction)) continue;
                for (int v = 0; v < voxels.Count; v += 3)
                {
                    IplImage plane = o_dst.OImage[voxels[v + 2]];
                    *(plane.ImageDataPtr + voxels[v + 1] * plane.WidthStep + voxels[v]) = 0;
                }
            }
        }

        private static unsafe uint LabelAt(OcvImageData img, int x, int y, int z)
        {
            IplImage plane = img.OImage[z];
            return ((uint*)(plane.ImageDataPtr + y * plane.WidthStep))[x];
        }

        private static unsafe byte SkeletonAt(OcvImageData img, int x, int y, int z)
        {
            IplImage plane = img.OImage[z];
            return *(plane.ImageDataPtr + y * plane.WidthStep + x);
        }

        /// <summary>
        /// Labels the whole image as one object: label 1 on every pixel of every slice.
        /// </summary>
        public IImageData GridWholeLabeling(IImageData src)
        {
            return GridTileLabeling(src, Math.Max(src.Width, src.Height));
        }

        /// <summary>
        /// Spreads squares of gridLength pixels over the image, from the top left corner, and labels
        /// each square (the same label on every slice); squares at the right and bottom edges may be
        /// cut.
        /// </summary>
        public unsafe IImageData GridTileLabeling(IImageData src, int gridLength)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            OcvImageData dstOData = dst as OcvImageData;
            int columns = (src.Width + gridLength - 1) / gridLength;
            int rows = (src.Height + gridLength - 1) / gridLength;
            foreach (IplImage image in dstOData.OImage)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    uint* line = (uint*)(image.ImageDataPtr + y * image.WidthStep);
                    for (int x = 0; x < image.Width; x++)
                    {
                        line[x] = (uint)((y / gridLength) * columns + x / gridLength + 1);
                    }
                }
            }

            dstOData.Feature2D = new OcvImageDataFeature2D();
            var allLabelInfoList = new Dictionary<uint, List<LabelInfo>>();
            for (uint i = 1; i < columns * rows + 1; i++)
            {
                allLabelInfoList[i] = new List<LabelInfo>();
            }
            CreateFeature2DFromIplImageWithIndex(ref dstOData, ref allLabelInfoList);
            dstOData.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            dstOData.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            SetRepLabelAndZstackLink(ref dstOData, allLabelInfoList);
            return dst;
        }

        /// <summary>
        /// Total of the Peak energy (PeakEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalPeakScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, PeakEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Peak energy (PeakEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanPeakScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, PeakEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        /// <summary>
        /// Total of the Hole energy (HoleEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalHoleScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, HoleEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Hole energy (HoleEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanHoleScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, HoleEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        /// <summary>
        /// Total of the Ridge energy (RidgeEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalRidgeScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, RidgeEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Ridge energy (RidgeEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanRidgeScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, RidgeEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        /// <summary>
        /// Total of the Valley energy (ValleyEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalValleyScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, ValleyEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Valley energy (ValleyEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanValleyScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, ValleyEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        /// <summary>
        /// Total of the Edge energy (EdgeEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalEdgeScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, EdgeEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Edge energy (EdgeEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanEdgeScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, EdgeEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        /// <summary>
        /// Total of the Saddle energy (SaddleEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetTotalSaddleScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, SaddleEnergy(img, maskSize, isRoundZero), GetTotalIntensity);
        }

        /// <summary>
        /// Mean of the Saddle energy (SaddleEnergy of img) over each object of imgLabel.
        /// </summary>
        public double[] GetMeanSaddleScore(IImageData imgLabel, IImageData img, int maskSize, bool isRoundZero)
        {
            return GetEnergyScore(imgLabel, SaddleEnergy(img, maskSize, isRoundZero), GetMeanIntensity);
        }

        private double[] GetEnergyScore(IImageData imgLabel, IImageData energy, Func<IImageData, IImageData, double[]> measure)
        {
            try
            {
                return measure(imgLabel, energy);
            }
            finally
            {
                ReleaseIImageData(energy);
            }
        }
    }
}
