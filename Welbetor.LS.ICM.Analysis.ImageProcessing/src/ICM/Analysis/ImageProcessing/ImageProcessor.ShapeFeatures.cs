using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Point = System.Windows.Media.Media3D.Point3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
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
        /// Returns a new list scaled per axis from voxel to physical units. The input list is not
        /// changed.
        /// </summary>
        private List<Point> ConvertZPolygonToZPolygonPixelRate(List<Point> zPolygon)
        {
            List<Point> _zPolygon = new List<Point>(zPolygon.Count);
            for (int i = 0; i < zPolygon.Count; i++)
            {
                Point p = new Point(pixelRate.X * zPolygon[i].X, pixelRate.Y * zPolygon[i].Y, pixelRate.Z * zPolygon[i].Z);
                _zPolygon.Add(p);
            }
            return _zPolygon;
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
        /// Get the Coutour Length of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetContlength(IImageData imgLabel)
        {
            GetContlength(imgLabel, out double[] contlength);
            return contlength;
        }

        /// <summary>
        /// Get the Coutour Length of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="contlength">Coutour length of each image object.</param>
        public void GetContlength(IImageData imgLabel, out double[] contlength)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            if (imgLabel.NumImages != 1)
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", nameof(imgLabel));
            // Lateral area is pixelRate.Z times the summed slice perimeters. With the Z rate set
            // to 1 it yields just the perimeter sum, and the rate is put back afterwards.
            double _piexelZ = pixelRate.Z;
            pixelRate.Z = 1;
            GetLateralarea(imgLabel, out contlength);
            // ================================================
            pixelRate.Z = _piexelZ;
        }

        /// <summary>
        /// Get the Lateral Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetLateralarea(IImageData imgLabel)
        {
            GetLateralarea(imgLabel, out double[] lateralarea);
            return lateralarea;
        }

        /// <summary>
        /// Get the Lateral Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="lateralarea">Lateral area of each image object.</param>
        public void GetLateralarea(IImageData imgLabel, out double[] lateralarea)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            lateralarea = new double[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetLateralarea
                for (int objID = 0; objID < oImg.ZstackLink.Count; objID++)
                {
                    // Each slice's contour perimeter is treated as a band one slice thick.
                    // Perimeters 10 and 12 with pixelRate.Z 2 give 44.
                    lateralarea[objID] = pixelRate.Z * GetObjectContlength(oImg.ZContourPolygon.Values[objID]);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Sums the closed XY perimeter of every slice contour in physical units, ignoring Z in
        /// distances. A slice with fewer than two points adds 0.
        /// </summary>
        private double GetObjectContlength(SortedList<LabelInfo, List<Point>> zContourPolygon)
        {
            double contlen = 0;
            for (int z = 0; z < zContourPolygon.Count; z++)
            {
                List<Point> _zcontPoly = ConvertZPolygonToZPolygonPixelRate(zContourPolygon.Values[z]);
                double _tmpCor = 0;
                if (_zcontPoly.Count > 1)
                {
                    for (int i = 0; i < _zcontPoly.Count - 1; i++)
                    {
                        var p1 = _zcontPoly[i];
                        var p2 = _zcontPoly[i + 1];
                        var sqDist = (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
                        _tmpCor += Math.Sqrt(sqDist);
                    }
                    // Closing edge from the last point back to the first. A two-point contour
                    // therefore counts its segment twice.
                    var p3 = _zcontPoly[_zcontPoly.Count - 1];
                    var p4 = _zcontPoly[0];
                    var sqDist2 = (p3.X - p4.X) * (p3.X - p4.X) + (p3.Y - p4.Y) * (p3.Y - p4.Y);
                    _tmpCor += Math.Sqrt(sqDist2);
                }
                contlen += _tmpCor;
            }
            return contlen;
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
        /// Get the Circularity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="circularity">Circularity of each image object.</param>
        /// <param name="center">Center of minimum enclosing circle.</param>
        /// <param name="points">Points that make up the minimum enclosing circle.</param>
        public void GetCircularity(IImageData imgLabel, out double[] circularity, out Point[] center, out List<Point>[] points)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            if (imgLabel.NumImages != 1)
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", nameof(imgLabel));
            // ================================================
            GetArea(imgLabel, out double[] area);
            OcvImageData oImg = imgLabel as OcvImageData;
            circularity = new double[oImg.ZstackLink.Count];
            center = new Point[oImg.ZstackLink.Count];
            points = new List<Point>[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetCircularity
                for (int objID = 0; objID < oImg.ZstackLink.Count; objID++)
                {
                    // Smallest enclosing circle of the object's polygon points, in physical units.
                    GetMimimumEnclosingDisk(oImg.ZPolygon.Values[objID], 3, out double sqRadius, out Point ctr, out List<Point> pts);
                    var radius = Math.Sqrt(sqRadius);
                    var circleArea = Math.PI * radius * radius;
                    // A zero-radius circle, from a single point, gives circularity 0 instead of a
                    // division by zero.
                    var invCircle = circleArea == 0 ? 0 : 1 / circleArea;
                    var circ = area[objID] * invCircle;
                    // Area 3.0 in a circle of radius 1 (about 3.14) gives about 0.95. Results are
                    // capped at 1.
                    var c = circ > 1 ? 1 : circ;
                    circularity[objID] = c;
                    center[objID] = ctr;
                    points[objID] = pts;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }
        /// <summary>
        /// Get the Sphericity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetSphericity(IImageData imgLabel)
        {
            GetSphericity(imgLabel, out double[] sphericity);
            return sphericity;
        }

        /// <summary>
        /// Get the Sphericity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="sphericity">Sphericity of each image object.</param>
        public void GetSphericity(IImageData imgLabel, out double[] sphericity)
        {
            GetSphericity(imgLabel, out sphericity, out Point[] _, out List<Point>[] _);
        }

        /// <summary>
        /// Get the Sphericity of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="sphericity">Sphericity of each image object.</param>
        /// <param name="center">Center of minimum enclosing sphere.</param>
        /// <param name="points">Points that make up the minimum enclosing sphere.</param>
        public void GetSphericity(IImageData imgLabel, out double[] sphericity, out Point[] center, out List<Point>[] points)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            GetVolume(imgLabel, out double[] volume);
            OcvImageData oImg = imgLabel as OcvImageData;
            sphericity = new double[oImg.ZstackLink.Count];
            center = new Point[oImg.ZstackLink.Count];
            points = new List<Point>[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetSphericity
                for (int objID = 0; objID < oImg.ZstackLink.Count; objID++)
                {
                    GetMimimumEnclosingDisk(oImg.ZPolygon.Values[objID], 4, out double sqRadius, out Point ctr, out List<Point> pts);
                    var radius = Math.Sqrt(sqRadius);
                    // Sphere volume is 4/3 pi r^3. With r = 1 that is about 4.19, and an object
                    // volume of 2.0 gives about 0.48.
                    var circleVolume = 4 * Math.PI * radius * radius * radius / 3;
                    var invCircle = circleVolume == 0 ? 0 : 1 / circleVolume;
                    var circ = volume[objID] * invCircle;
                    var c = circ > 1 ? 1 : circ;
                    sphericity[objID] = c;
                    center[objID] = ctr;
                    points[objID] = pts;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

    }
}
