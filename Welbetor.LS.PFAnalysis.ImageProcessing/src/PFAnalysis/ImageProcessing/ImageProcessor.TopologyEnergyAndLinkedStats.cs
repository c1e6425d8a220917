/*
 * Computes per-object topology and shape features from an F32 label stack whose objects are linked
 * across Z slices through ZstackLink and Feature2D bounding boxes. It also maps per-node feature
 * arrays onto link trees and back, and builds the kernels for the peak, hole and saddle
 * texture-energy filters. The topology code rebuilds each 2D label of an object as a padded
 * three-plane binary volume and tallies a connectivity number for every foreground voxel; junction
 * and branch counts are read from such tallies. Compactness and anisometry accept only a
 * single-plane image and are derived from contour length, area and central second moments. Each
 * energy method validates its inputs, builds a kernel set, runs TextureFilter and then disposes
 * the kernels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region 特性(分岐数)

        /// <summary>
        /// Returns, for one object, how many foreground voxels got each connectivity number from -6
        /// to 6. The tally is summed over every 2D label of the object; each label is scored
        /// against the object's labels on the slices directly below and above it.
        /// </summary>
        private unsafe Dictionary<int, double> GetObjectConnectivityNumberCount(OcvImageData img, int objID)
        {
            #region conn
            // Keys run from -6 to 6 and all start at zero; if a computed value falls outside that
            // range, the indexer in the tally step throws KeyNotFoundException.
            var ConnectivityNumberCount = new Dictionary<int, double>(13)
            { { -6, 0 },{ -5, 0 },{ -4, 0 },{ -3, 0 },{ -2, 0 },{ -1, 0 },{ 0, 0 },
            { 1, 0 },{ 2, 0 },{ 3, 0 },{ 4, 0 },{ 5, 0 },{ 6, 0 } };
            // Holds the 27 neighbourhood bits: indices 0-8 come from plane 0, 9-17 from plane 1
            // and 18-26 from plane 2. It is reused for every voxel, and all 27 entries are
            // rewritten before each use.
            int[] k = new int[27];
            #endregion

            var labelInfos = img.ZstackLink.Values[objID];
            int labelCount = labelInfos.Count;
            var f2d = img.Feature2D;
            unsafe
            {
                unsafe
                {
                    #region 前処理
                    byte*[] p = new byte*[3];
                    Func<uint, bool>[] sFuncs = new Func<uint, bool>[3];

                    Point3D min = img.ZMinXYZ.Values[objID];
                    // The slice range is widened by one on each side so that checkSet[z - 1] and
                    // checkSet[z + 1] exist for every slice of the object, including its first and
                    // last.
                    int minZ = (int)min.Z - 1;
                    Point3D max = img.ZMaxXYZ.Values[objID];
                    int maxZ = (int)max.Z + 1;
                    Dictionary<int, HashSet<uint>> checkSet =
                        new Dictionary<int, HashSet<uint>>(maxZ - minZ + 1);
                    for (int i = minZ; i <= maxZ; i++)
                    {
                        checkSet[i] = new HashSet<uint>();
                    }
                    // Groups the object's 2D labels by slice so that neighbouring planes can test
                    // membership in any of them.
                    for (int i = 0; i < labelCount; i++)
                    {
                        var info = labelInfos[i];
                        checkSet[info.Z].Add(info.Label2D);
                    }
                    for (int labelNo = 0; labelNo < labelCount; labelNo++)
                    {
                        var info = labelInfos[labelNo];
                        int z = info.Z;
                        uint label = info.Label2D;

                        int minX = (int)f2d.BlobsMinX[info];
                        int maxX = (int)f2d.BlobsMaxX[info];
                        int minY = (int)f2d.BlobsMinY[info];
                        int maxY = (int)f2d.BlobsMaxY[info];
                        // Label pixels are 4-byte uints, so the column offset is minX * 4. The
                        // same offset and this slice's row stride are also used to read the slices
                        // above and below.
                        int width = img.OImage[z].WidthStep;
                        int offset = width * minY + sizeof(uint) * minX;
                        p[1] = img.OImage[z].ImageDataPtr + offset;

                        int zB = z - 1;
                        int zT = z + 1;
                        HashSet<uint> checkSetB = checkSet[zB];
                        HashSet<uint> checkSetT = checkSet[zT];
                        // A neighbouring slice is read only if it lies inside the stack and holds
                        // at least one label of this object; otherwise its pointer stays null.
                        bool isUseB = zB >= 0 && checkSetB.Count > 0;
                        bool isUseT = zT < img.NumImages && checkSetT.Count > 0;
                        p[0] = isUseB ? img.OImage[zB].ImageDataPtr + offset : null;
                        p[2] = isUseT ? img.OImage[zT].ImageDataPtr + offset : null;
                        // The centre plane matches only this 2D label, while the outer planes
                        // match any label of the object on that slice.
                        sFuncs[1] = (l) => l == label;
                        // With exactly one label on the slice, a direct compare replaces the hash
                        // lookup.
                        if (checkSetB.Count == 1)
                        {
                            uint lb = checkSetB.First();
                            sFuncs[0] = (l) => l == lb;
                        }
                        else
                        {
                            sFuncs[0] = (l) => checkSetB.Contains(l);
                        }

                        if (checkSetT.Count == 1)
                        {
                            uint lb = checkSetT.First();
                            sFuncs[2] = (l) => l == lb;
                        }
                        else
                        {
                            sFuncs[2] = (l) => checkSetT.Contains(l);
                        }

                        // Three U8 planes, each the bounding box plus a one-pixel zero border on
                        // every side. For example, x from 10 to 14 gives a width of 5 + 2 = 7.
                        var simg = CreateIImageData(ImageType.U8, maxX - minX + 3, maxY - minY + 3, 3) as OcvImageData;
                        int swidth = simg.OImage.First().Width;
                        int sheight = simg.OImage.First().Height;
                        int numImg = simg.OImage.Count;
                        int spwidth = simg.OImage.First().WidthStep;

                        #region 枠作り
                        for (int j = 0; j < numImg; j++)
                        {
                            var blob = p[j];
                            // A plane whose source pointer is null is zeroed as a whole, so it
                            // adds nothing to the neighbourhood.
                            if ((void*)blob != (void*)IntPtr.Zero)
                            {
                                var dptr = simg.OImage[j].ImageDataPtr;
                                var s = dptr;
                                // Fills the top and bottom border rows with zero.
                                byte* e = dptr + (spwidth * (sheight - 1));
                                for (int x = 0; x < swidth; ++x)
                                {
                                    *s = 0; s++;
                                    *e = 0; e++;
                                }
                                dptr = dptr + spwidth;
                                // For each interior row, the first and last bytes stay zero and
                                // the bytes between hold 1 where the source pixel passes the
                                // plane's predicate.
                                for (int y = 1; y < sheight - 1; ++y)
                                {
                                    var bl = (uint*)blob;
                                    var sd = dptr;
                                    *sd = 0; sd++;
                                    for (int x = 1; x < swidth - 1; ++x)
                                    {
                                        *sd = (byte)(sFuncs[j](*bl) ? 1 : 0); sd++; bl++;
                                    }
                                    *sd = 0;
                                    // The source advances by the source image's row stride, while
                                    // the destination advances by the padded image's stride.
                                    blob = blob + width;
                                    dptr = dptr + spwidth;
                                }
                            }
                            else
                            {
                                simg.OImage[j].SetZero();
                            }
                        }
                        #endregion

                        /* この段階では simg は枠付きバイナリ画像になっている。 */

                        #region ConnectivityNumber処理
                        var conf = new ConstParamInSequentialSkeleton(spwidth,1);
                        var neighbor9 = conf.neighbor9;
                        var S = conf.S;
                        var SL = conf.SL;
                        // Each pointer starts at (1,1), the first non-border pixel. This lets the
                        // neighbor9 offsets reach one pixel out on every side without leaving the
                        // padded buffer.
                        byte* ptr0 = simg.OImage[0].ImageDataPtr + spwidth + 1;//上段
                        byte* ptr1 = simg.OImage[1].ImageDataPtr + spwidth + 1;//中
                        byte* ptr2 = simg.OImage[2].ImageDataPtr + spwidth + 1;//下段
                        for (int y = 1; y < sheight - 1; y++)
                        {
                            var dst0 = ptr0;
                            var dst1 = ptr1;
                            var dst2 = ptr2;
                            for (int x = 1; x < swidth - 1; x++)
                            {
                                // Only foreground voxels of the centre plane (this label) are
                                // scored.
                                if (*dst1 > 0)
                                {
                                    int yx1p0, yx1p1, ycon8, CN;
                                    for (int i = 0; i < 9; i++)
                                    {
                                        int ii = neighbor9[i];
                                        // Every voxel is reduced to 0 or 1 before the formula is
                                        // applied.
                                        k[i] = *(dst0 + ii) <= 0 ? 0 : 1;
                                        k[i + 9] = *(dst1 + ii) <= 0 ? 0 : 1;
                                        k[i + 18] = *(dst2 + ii) <= 0 ? 0 : 1;
                                    }

                                    //CN計算
                                    int p0 = 0;
                                    int p1 = 9;
                                    int p2 = 18;
                                    // Both accumulators sum products over the four S offsets,
                                    // pairing the centre plane with the lower plane and then with
                                    // the upper plane.
                                    yx1p0 = 0;   // init
                                    yx1p1 = 0;   // init
                                    for (int i = 0; i < 4; i++)
                                    {
                                        int j = S[i];
                                        yx1p0 = yx1p0 + k[p0 + j] * k[p1 + j];
                                        yx1p1 = yx1p1 + k[p2 + j] * k[p1 + j];
                                    }
                                    // The first term comes from index 0 of the lower and upper
                                    // planes, each weighted by one minus the matching sum above.
                                    ycon8 = k[p0] * (1 - yx1p0) + k[p2] * (1 - yx1p1);
                                    int SLi = 0;
                                    // Adds one term for each of four SL index triples, stepping
                                    // SLi by 3. Each term combines one centre-plane bit with the
                                    // product of the other two centre-plane bits and the
                                    // outer-plane products.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        int SLi0 = SL[SLi];
                                        int SLi1 = SL[SLi + 1];
                                        int SLi2 = SL[SLi + 2];
                                        yx1p0 = k[p0] * k[p0 + SLi0] * k[p0 + SLi1] * k[p0 + SLi2];
                                        yx1p1 = k[p2] * k[p2 + SLi0] * k[p2 + SLi1] * k[p2 + SLi2];
                                        ycon8 = ycon8 + k[p1 + SLi0] * (1 - k[p1 + SLi1] * k[p1 + SLi2] * (1 - yx1p0 - yx1p1));
                                        SLi = SLi + 3;
                                    }
                                    CN = ycon8;
                                    
                                    // The voxel's result is added to the object's running tally.
                                    ConnectivityNumberCount[CN] = ConnectivityNumberCount[CN] + 1;

                                }
                                ++dst0; ++dst1; ++dst2;
                            }
                            ptr0 = ptr0 + spwidth; ptr1 = ptr1 + spwidth; ptr2 = ptr2 + spwidth;
                        };
                        #endregion

                        // The padded image is created and released once per 2D label. Only the
                        // dictionary carries results across labels.
                        ReleaseIImageData(simg);

                    }
                    #endregion

                    return ConnectivityNumberCount;
                }
            }
        }

        public double[] GetJunctionCount(IImageData imgLabel)
        {
            double[] result;
            // Convenience wrapper that returns the out array.
            GetJunctionCount(imgLabel, out result);
            return result;
        }
        public void GetJunctionCount(IImageData imgLabel, out double[] count)
        {
            // Throws ArgumentException unless the image is non-null and F32. A missing ZstackLink
            // is checked only after the connectivity tallies have been computed.
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            Dictionary<int, double>[] ConnectivityNumberCount = GetConnectivityNumberCount(imgLabel);
            var img = imgLabel as OcvImageData;
            if (img.ZstackLink != null)
            {
                int objCount = img.ZstackLink.Count;
                count = new double[objCount];

                for (int objID = 0; objID < objCount; objID++)
                {
                    foreach (KeyValuePair<int, double> item in ConnectivityNumberCount[objID])
                    {
                        // Sums the voxels whose connectivity number is 3 or more. For example,
                        // tallies {3:2, 4:1, 1:5} give 3.
                        if (item.Key >= 3)
                        {
                            count[objID] = count[objID] + item.Value;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }
        public double[] GetBranchCount(IImageData imgLabel)
        {
            double[] result;
            // Convenience wrapper that returns the out array.
            GetBranchCount(imgLabel, out result);
            return result;
        }
        public void GetBranchCount(IImageData imgLabel, out double[] count)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            Dictionary<int, double>[] connectivityNumberCount = GetConnectivityNumberCount(imgLabel);
            var img = imgLabel as OcvImageData;
            if (img.ZstackLink != null)
            {
                int objectCount = img.ZstackLink.Count;
                count = new double[objectCount];
                for (int objID = 0; objID < objectCount; objID++)
                {
                    // The result is the number of voxels with connectivity number 1 minus 2,
                    // floored at 0. For example, 5 such voxels give 3, while 2 or fewer give 0.
                    double ccn1 = connectivityNumberCount[objID][1];
                    if (ccn1 > 1)
                    {
                        count[objID] = ccn1 - 2;
                    }
                    else
                    {
                        count[objID] = 0;
                    }

                }

            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }
        #endregion

        #region 特性（Compactness）

        public double[] GetCompactness(IImageData imgLabel)
        {
            double[] result;
            // Convenience wrapper that returns the out array.
            GetCompactness(imgLabel, out result);
            return result;
        }
        public void GetCompactness(IImageData imgLabel, out double[] compactness)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            // Only a single-plane image is accepted.
            if (imgLabel.NumImages != 1)
            {
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", "imgLabel");
            }
            

            var img = imgLabel as OcvImageData;
            if (img.ZstackLink != null)
            {
                // The contour-length array is reused and overwritten in place with the compactness
                // values.
                compactness = GetContlength(imgLabel);
                double[] area = GetArea(imgLabel);
                int objectCount = img.ZstackLink.Count;
                for (int i = 0; i < objectCount; i++)
                {
                    double L = compactness[i];
                    double A = area[i];
                    // A zero area makes the result 0 instead of dividing by zero.
                    double invA = A == 0 ? 0 : 1 / A;
                    // The constant is 1/(4π), so the value is L²/(4πA). A circle of radius r has L
                    // = 2πr and A = πr², which gives 1.
                    compactness[i] = L * L * 0.07957747154594766788 * invA;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public double[] GetAnisometry(IImageData imgLabel)
        {
            double[] result;
            // Convenience wrapper that returns the out array.
            GetAnisometry(imgLabel, out result);
            return result;
        }
        public void GetAnisometry(IImageData imgLabel, out double[] anisometry)
        {
            double sqrt2 = Math.Sqrt(2.0);
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            if (imgLabel.NumImages != 1)
            {
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", "imgLabel");
            }
            
            var img = imgLabel as OcvImageData;
            if (img.ZstackLink != null)
            {
                int objectCount = img.ZstackLink.Count;
                anisometry = new double[objectCount];
                for (int j = 0; j < objectCount; j++)
                {
                    double x;
                    double y;
                    double xy;
                    GetNormalizedSecondMoment(img, j, out x, out y, out xy);

                    // w2 is the square-root term of the eigenvalues of the 2x2 moment matrix; lbd1
                    // and lbd2 are twice those eigenvalues. For example, x=4, y=1 and xy=0 give
                    // w=9, lbd1=8 and lbd2=2.
                    double w = (x - y) * (x - y) + 4 * xy * xy;
                    // Rounding can make w, lbd1 or lbd2 slightly negative, so each is clamped to 0
                    // before Math.Sqrt.
                    if (w < 0)
                    {
                        w = 0;
                    }
                    double w2 = Math.Sqrt(w);
                    double lbd1 = x + y + w2;
                    double lbd2 = x + y - w2;
                    if (lbd1 < 0)
                    {
                        lbd1 = 0;
                    }
                    if (lbd2 < 0)
                    {
                        lbd2 = 0;
                    }
                    // Each axis is sqrt(2·lbd). With the example above this gives 4 and 2, so the
                    // anisometry is 2.
                    double lagMaxInertiaAxis = sqrt2 * Math.Sqrt(lbd1);
                    double lagMinInertiaAxis = sqrt2 * Math.Sqrt(lbd2);
                    // A zero minor axis yields an anisometry of 0 rather than infinity.
                    double invLagMinInertiaAxis = lagMinInertiaAxis == 0 ? 0 : 1 / lagMinInertiaAxis;

                    anisometry[j] = lagMaxInertiaAxis * invLagMinInertiaAxis;

                }

            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// 正規化2次モーメント
        /// </summary>
        private unsafe void GetNormalizedSecondMoment(OcvImageData img, int objID, out double M20, out double M02, out double M11)
        {
            // Accumulates the raw sums of 1, x, y, xy, x² and y² over every pixel of every 2D
            // label of the object, across all slices; z itself is ignored.
            M20 = 0; M02 = 0; M11 = 0;
            List<LabelInfo> labelInfos = img.ZstackLink.Values[objID];
            int labelCount = labelInfos.Count;
            double s00 = 0, s10 = 0, s01 = 0, s11 = 0, s20 = 0, s02 = 0;

            OcvImageDataFeature2D f2d = img.Feature2D;

            for (int i = 0; i < labelCount; i++)
            {
                var info = labelInfos[i];
                int z = info.Z;
                uint label = info.Label2D;

                int minX = (int)f2d.BlobsMinX[info];
                int maxX = (int)f2d.BlobsMaxX[info];
                int minY = (int)f2d.BlobsMinY[info];
                int maxY = (int)f2d.BlobsMaxY[info];

                int width = img.OImage[z].WidthStep;
                byte* p = img.OImage[z].ImageDataPtr + width * minY + sizeof(uint) * minX;
                // Scans the label's bounding box and counts only pixels whose value equals this 2D
                // label.
                for (int y = minY; y <= maxY; y++)
                {
                    var p2 = (uint*)p;
                    for (int x = minX; x <= maxX; x++)
                    {
                        if (*p2 == label)
                        {
                            double xx = (double)x;
                            double yy = (double)y;
                            s00++;
                            s10 += xx;
                            s01 += yy;
                            s11 += xx * yy;
                            s20 += xx * xx;
                            s02 += yy * yy;
                        }
                        p2++;
                    }
                    p = p + width;
                }
            }

            // invS00 is 1/n², or 0 when no pixel was found.
            double invS00 = s00 == 0 ? 0 : 1 / (s00 * s00);

            // Central moment is mean(x²) − mean(x)². For example, pixels at x=0 and x=2 give
            // s00=2, s10=2 and s20=4, so M20 = 2 − 1 = 1.
            M20 = s20 / s00 - s10 * s10 * invS00;
            M02 = s02 / s00 - s01 * s01 * invS00;
            M11 = s11 / s00 - s10 * s01 * invS00;

        }
        #endregion

        #region 特性（連結木特性）
        /// <summary>
        /// Copies each node's value into the slot of its tree's ObjectID. Trees without a node keep
        /// 0, and when several nodes share a tree the last one enumerated wins.
        /// </summary>
        public double[] LinkedSort(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            double[] dst = new double[trees.TreeIDDic.Count];
            foreach( KeyValuePair<int,LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName]){
                dst[i.Value.ObjectID] = sourceFeature[i.Key];
            }
            return dst;
        }

        public Array LinkedSplit(Array indices, LinkTrees trees, string splitTargetObject, Array sourceFeature)
        {
            // An int[] goes to the integer overload; any other array is passed as double[].
            if (sourceFeature is int[])
            {
                return LinkedSplit(indices, trees, splitTargetObject, sourceFeature as int[]);
            }
            else
            {
                return LinkedSplit(indices, trees, splitTargetObject, sourceFeature as double[]);
            }
        }
        /// <summary>
        /// The reverse of LinkedSort: every node of each link of the target object receives its
        /// tree's value. Only the length of indices is used, to size the result.
        /// </summary>
        public double[] LinkedSplit(Array indices, LinkTrees trees, string splitTargetObject, double[] sourceFeature)
        {
            double[] dst = new double[indices.Length];
            foreach (LinkNodeInfo i in trees.LinkNodeInfoOfObject[splitTargetObject])
            {
                foreach(KeyValuePair<int,LinkTree> j in trees.TreeFromNodeIDDic[i.LinkName])
                {
                    dst[j.Key] = sourceFeature[j.Value.ObjectID];
                }
            }
            return dst;
        }
        public int[] LinkedSplit(Array indices, LinkTrees trees, string splitTargetObject, int[] sourceFeature)
        {
            // Same mapping as the double overload, for integer features.
            int[] dst = new int[indices.Length];
            foreach (LinkNodeInfo i in trees.LinkNodeInfoOfObject[splitTargetObject])
            {
                foreach (KeyValuePair<int, LinkTree> j in trees.TreeFromNodeIDDic[i.LinkName])
                {
                    dst[j.Key] = sourceFeature[j.Value.ObjectID];
                }
            }
            return dst;
        }

        public int[] LinkedCount(LinkTrees trees, string targetNodeName)
        {
            // Looks up the node path of the link once, then counts the ObjectIndices of that node
            // in every tree. Results are indexed by the tree key in TreeIDDic.
            var path = trees.LinkNodeInfoOfLink[targetNodeName].NodePath;
            int[] dst = new int[trees.TreeIDDic.Count];
            foreach (KeyValuePair<int,LinkTree> i in trees.TreeIDDic)
            {
                var node = i.Value.GetNode(path);
                dst[i.Key] = node.ObjectIndices.Count();
            }
            return dst;
        }
        public double[] LinkedAverage(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // The sum is built from TreeFromNodeIDDic and the count from the tree node path, so
            // the two are expected to cover the same nodes. A tree with a count of 0 gets 0.
            var sum = LinkedSum(trees, targetNodeName, sourceFeature);
            var count = LinkedCount(trees, targetNodeName);
            double[] dst = new double[sum.Length];
            for (int i = 0; i < sum.Length; i++)
            {
                dst[i] = count[i] == 0 ? 0 : sum[i] / count[i];
            }
            return dst;
        }

        public double[] LinkedSum(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            // Adds each node's value into its tree's slot; trees with no nodes stay 0.
            double[] dst = new double[trees.TreeIDDic.Count];
            foreach (KeyValuePair<int, LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName])
            {
                dst[i.Value.ObjectID] += sourceFeature[i.Key];
            }
            return dst;
        }
        public double[] LinkedMin(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            double[] dst = new double[trees.TreeIDDic.Count];
            var counts = LinkedCount(trees, targetNodeName);
            for(int i=0;i<dst.Length;i++)
            {
                // Trees with members start at double.MaxValue so any value replaces it; empty
                // trees report 0 rather than MaxValue.
                dst[i] = counts[i] == 0 ? 0 : double.MaxValue;
            }
            foreach (KeyValuePair<int, LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName])
            {
                if (dst[i.Value.ObjectID] > sourceFeature[i.Key])
                {
                    dst[i.Value.ObjectID] = sourceFeature[i.Key];
                }
            }
            return dst;
        }
        public double[] LinkedMax(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            double[] dst = new double[trees.TreeIDDic.Count];
            var counts = LinkedCount(trees, targetNodeName);
            for (int i = 0; i < dst.Length; i++)
            {
                // Same seeding as LinkedMin, using double.MinValue, so empty trees report 0.
                dst[i] = counts[i] == 0 ? 0 : double.MinValue;
            }
            foreach (KeyValuePair<int, LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName])
            {
                if (dst[i.Value.ObjectID] < sourceFeature[i.Key])
                {
                    dst[i.Value.ObjectID] = sourceFeature[i.Key];
                }
            }
            return dst;
        }
        public double[] LinkedSD(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            double[] sumSq = new double[trees.TreeIDDic.Count];
            double[] sum = new double[sumSq.Length];
            int[] counts = new int[sumSq.Length];
            // Collects the sum, the sum of squares and the count per tree in a single pass.
            foreach (KeyValuePair<int, LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName])
            {
                double s = sourceFeature[i.Key];
                sumSq[i.Value.ObjectID] += s * s;
                sum[i.Value.ObjectID] += s;
                counts[i.Value.ObjectID]++;
            }
            double[] dst = new double[sumSq.Length];
            for (int i = 0; i < sumSq.Length; i++)
            {
                int count = counts[i];
                if (count >= 2)
                {
                    double invCount1 = 1.0 / (count - 1.0);
                    double meanX = sum[i] / (double)count;
                    // Sample variance with an n−1 divisor: (Σx²/n − mean²)·n/(n−1), clamped at 0
                    // against rounding. For example, values 1 and 3 give (5 − 4)·2 = 2, so the SD
                    // is √2. Trees with fewer than 2 values stay 0.
                    double s = (sumSq[i] / (double)count - meanX * meanX) * (double)count * invCount1;
                    if (s < 0)
                    {
                        s = 0;
                    }
                    dst[i] = Math.Sqrt(s);
                }
            }
            return dst;
        }
        public double[] LinkedMedian(LinkTrees trees, string targetNodeName, double[] sourceFeature)
        {
            var list = new List<double>[trees.TreeIDDic.Count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new List<double>();
            }
            // Groups node values per tree before taking medians.
            foreach (KeyValuePair<int, LinkTree> i in trees.TreeFromNodeIDDic[targetNodeName])
            {
                list[i.Value.ObjectID].Add(sourceFeature[i.Key]);
            }
            double[] dst = new double[trees.TreeIDDic.Count];
            for (int i = 0; i < list.Length; i++)
            {
                var l = list[i];
                // An empty tree gives 0, and a single value is returned without sorting.
                if (l.Count == 0)
                {
                    continue;
                }
                else if (l.Count == 1)
                {
                    dst[i] = l[0];
                    continue;
                }
                l.Sort();
                int h = l.Count / 2;
                // For an even count the two middle values are averaged. For example, 3,1,2,5 sorts
                // to 1,2,3,5 with h=2, giving (2+3)/2 = 2.5.
                dst[i] = l.Count % 2 == 0 ? (l[h - 1] + l[h]) / 2.0 : l[h];
            }
            return dst;
        }
        #endregion

        #region テクスチャ特徴

        #region ピーク & テクスチャエネルギー

        /// <summary>
        /// Peak & Texture Energy
        /// </summary>
        public IImageData PeakEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Allocates an F32 output the size of the source. If the filter throws
            // AbortedException, the output is released before the exception is rethrown.
            IImageData ret = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                PeakEnergy(src, maskSize, ret, isRoundZero);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(ret);
                throw e;
            }
            return ret;
        }


        public void PeakEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // The mask size must be odd and lie between 3 and 1001.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            var ks = CreatePeakKernel(maskSize);

            // Kernels are disposed only after TextureFilter returns, since it reads them.
            TextureFilter(src, maskSize, dst, ks, isRoundZero);

            int kCount = ks.Length;
            for (int kNo = 0; kNo < kCount; kNo++)
            {
                ks[kNo].Dispose();
            }

        }

        /// <summary>
        /// TextureFilterで使用するマトリクスを作成
        /// </summary>
        private CvMat[] CreatePeakKernel(int maskSize)
        {
            #region 初期フィルタ
            // A single kernel holds the outer product of a raised-cosine profile, t(i) =
            // (sin(2π(i+0.5)/n − π/2) + 1)/2, which peaks at the centre. For n=3 the profile is
            // 0.25, 1, 0.25 and the kernel sum is 2.25.
            int mn = 1;
            CvMat[] ks = InitializeKernel(mn, maskSize, maskSize);
            decimal sum = 0;
            for (int i = 0; i < maskSize; i++)
            {
                // The sum is accumulated in decimal, and each cell is stored as a float.
                decimal tiSin = ((decimal)Math.Sin((double)(6.28318530717958M * (i + 0.5M) / maskSize - 1.570796326794895M)) + 1)*0.5M;
                for (int j = 0; j < maskSize; j++)
                {
                    decimal tjSin = ((decimal)Math.Sin((double)(6.28318530717958M * (j + 0.5M) / maskSize - 1.570796326794895M)) + 1)*0.5M;
                    decimal value = tiSin * tjSin;
                    ks[0][i, j] = (float)value;
                    sum += value;
                }
            }
            // The kernel is passed to SubKernel together with the sum of all its cells.
            SubKernel(ks[0], maskSize, sum);
            #endregion
            return ks;
        }

        #endregion

        #region HoleEnergy

        /// <summary>
        /// Hole エネルギー
        /// </summary>
        public IImageData HoleEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Same allocate, run and release-on-abort pattern as PeakEnergy.
            IImageData ret = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                HoleEnergy(src, maskSize, ret, isRoundZero);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(ret);
                throw e;
            }
            return ret;
        }

        public void HoleEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // The mask size must be odd and lie between 3 and 1001.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            var ks = CreateHoleKernel(maskSize);

            int kCount = ks.Length;

            TextureFilter(src, maskSize, dst, ks, isRoundZero);

            for (int kNo = 0; kNo < kCount; kNo++)
            {
                ks[kNo].Dispose();
            }
        }

        /// <summary>
        /// TextureFilterで使用するマトリクスを作成
        /// </summary>
        public CvMat[] CreateHoleKernel(int maskSize)
        {
            #region 初期フィルタ
            // Each cell is 1 minus the peak profile product, so the centre is low and the edges
            // are high. For n=3 the centre is 0, the edge middles 0.75 and the corners 0.9375, for
            // a sum of 6.75.
            int mn = 1;
            CvMat[] ks = InitializeKernel(mn, maskSize, maskSize);
            decimal sum = 0;
            for (int i = 0; i < maskSize; i++)
            {
                decimal tiSin = ((decimal)Math.Sin((double)(6.28318530717958M * (i + 0.5M) / maskSize - 1.570796326794895M)) + 1)*0.5M;
                for (int j = 0; j < maskSize; j++)
                {
                    decimal tjSin = ((decimal)Math.Sin((double)(6.28318530717958M * (j + 0.5M) / maskSize - 1.570796326794895M)) + 1)*0.5M;
                    decimal value = decimal.One - tiSin * tjSin;
                    ks[0][i, j] = (float)value;
                    sum += value;
                }
            }
            SubKernel(ks[0], maskSize, sum);
            #endregion
            return ks;

        }

        #endregion

        #region Saddle Energy

        /// <summary>
        /// Saddle エネルギー
        /// </summary>
        public IImageData SaddleEnergy(IImageData src, int maskSize, bool isRoundZero)
        {
            // Same allocate, run and release-on-abort pattern as PeakEnergy.
            IImageData ret = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                SaddleEnergy(src, maskSize, ret, isRoundZero);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(ret);
                throw e;
            }
            return ret;
        }

        public void SaddleEnergy(IImageData src, int maskSize, IImageData dst, bool isRoundZero)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // The mask size must be odd and lie between 3 and 1001.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            var ks = CreateSaddleKernel(maskSize);

            int kCount = ks.Length;

            // Runs the shared texture filter with the saddle kernels, then disposes each of them.
            TextureFilter(src, maskSize, dst, ks, isRoundZero);

            for (int kNo = 0; kNo < kCount; kNo++)
            {
                ks[kNo].Dispose();
            }
        }
        #endregion
        #endregion

    }
}
