/*
 * Computes 3D skeletons of binary volumes held as lists of OpenCV image slices, by two routes. The
 * first, Skeleton3Dv1, fills a closest-background-point array through DistanceImage3D.
 * EuclideanSkeleton then compares the closest points of every face-adjacent voxel pair and marks
 * skeleton voxels. The second, Skeleton3D and Skeleton3Dv2, pads a float distance image, lists its
 * border voxels and peels deletable ones in rounds of increasing distance, re-testing topology
 * with IsDeletable and its helpers before each removal. DistTransformXY and DistTransformXYZ are
 * lower-envelope-of-parabolas passes along x and along z that can also update closest points, and
 * the heavy loops split work through ParallelFor while polling isStoping.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Replaces every value in each row with the row minimum of xCoef*(x-i)^2 + value(i), taken
        /// over the row's finite pixels i. Pixels holding float.MaxValue add no parabola of their
        /// own, but they are still overwritten with the envelope value. Rows are independent, so
        /// each slice is split by row across ParallelFor and every row builds its own stack. When
        /// closestPoint is given, a changed pixel takes the winning column as x and copies y and z
        /// from the winner's entry.
        /// </summary>
        private unsafe void DistTransformXY(List<IplImage> img, ClosestBackgroundPoint[,,] closestPoint)
        {
            var xCoef = (float)(pixelRate.X * pixelRate.X);

            for (int z = 0; z < img.Count; z++)
            {
                var imgWidth = img[z].Width;
                var height = img[z].Height;
                var imgWidthStep = img[z].WidthStep;
                var imgImagePointer = img[z].ImageDataPtr;

                // A row shorter than two pixels has nothing to propagate, so the slice is skipped.
                if (imgWidth < 2) continue;

                Func<bool> exitFunc = () => { return isStoping; };
                Action<int> act = new Action<int>((y) =>
                {
                    float* imgImagePointer2 = (float*)(imgImagePointer + imgWidthStep * y);
                    // The stack holds the parabolas still on the lower envelope beneath the
                    // current one in info. Each has a point, the abscissa from which it becomes
                    // the minimum. Capacity imgWidth suffices because each pixel is pushed at most
                    // once.
                    Stack<StackInfo> stack = new Stack<StackInfo>(imgWidth);
                    int x = 0;

                    // Scan x to the right
                    StackInfo info;
                    int zeroCount = 0;
                    // Skips leading MaxValue pixels; the first finite pixel becomes the first
                    // parabola. If all are MaxValue, x reaches imgWidth and the row is left
                    // untouched.
                    while (x < imgWidth)
                    {
                        if (*imgImagePointer2 < float.MaxValue)
                            break;
                        x++;
                        imgImagePointer2++;
                    }

                    if (x < imgWidth)
                    {
                        // The first parabola's range starts at float.MinValue, so the leftward
                        // rescan, which compares integer x against point, can never pop past it.
                        info = new StackInfo { index = x, dist = *imgImagePointer2, point = float.MinValue };
                        // zeroCount counts zero-valued finite pixels. If the whole row is zero the
                        // rescan is skipped, since no value could change.
                        if (*imgImagePointer2 == 0.0f) zeroCount++;
                        x++;
                        imgImagePointer2++;
                        while (x < imgWidth)
                        {
                            if (*imgImagePointer2 < float.MaxValue)
                            {
                                // tmp starts at MaxValue so the first pass compares against info
                                // without popping. Later passes pop the previous survivor whenever
                                // the new parabola overtakes info at or before info's own start,
                                // which means info is hidden.
                                float tmp = float.MaxValue;
                                do
                                {
                                    if (tmp != float.MaxValue)
                                        info = stack.Pop();
                                    float dist1 = *imgImagePointer2 - info.dist;
                                    // Intersection of xCoef*(s-i)^2+f(i) and xCoef*(s-x)^2+f(x): s
                                    // = (xCoef*(x^2-i^2) + f(x)-f(i)) / (2*xCoef*(x-i)), and equal
                                    // values give the midpoint. Example with xCoef 1, i=2, f(i)=0,
                                    // x=5, f(x)=9: 0.5*(1*7*3+9)/3/1 = 5, where both parabolas
                                    // equal 9.
                                    tmp = (dist1 == 0) ? 0.5f * (x + info.index) : 0.5f * (xCoef * (x + info.index) * (x - info.index) + dist1) / (x - info.index) / xCoef;
                                }
                                while (tmp <= info.point);
                                // The surviving previous parabola goes back on the stack, and the
                                // parabola at x becomes info with its range starting at tmp.
                                stack.Push(info);
                                info = new StackInfo { index = x, dist = *imgImagePointer2, point = tmp };
                                if (*imgImagePointer2 == 0.0f) zeroCount++;
                            }
                            x++;
                            imgImagePointer2++;
                        }
                        if (zeroCount < imgWidth)
                        {
                            // Rescan x to the left
                            while (x > 0)
                            {
                                // Walks from the last pixel back to 0, popping while x lies left
                                // of where info begins. The remaining info is therefore the
                                // envelope minimum at x.
                                x--;
                                imgImagePointer2--;
                                while (x < info.point)
                                {
                                    info = stack.Pop();
                                }
                                // Zero pixels keep both their value and their closest point.
                                if (*imgImagePointer2 == 0.0f) continue;
                                int xDiff = x - info.index;
                                // xDiff of 0 means the pixel is its own minimum, so its value and
                                // closest point stay as they are.
                                if (xDiff != 0)
                                {
                                    *imgImagePointer2 = xCoef * xDiff * xDiff + info.dist;
                                    if (closestPoint != null)
                                    {
                                        closestPoint[x, y, z].x = info.index;
                                        // y and z come from the winning pixel's entry, which
                                        // carries forward what earlier passes stored there.
                                        closestPoint[x, y, z].y = closestPoint[info.index, y, z].y;
                                        closestPoint[x, y, z].z = closestPoint[info.index, y, z].z;
                                    }
                                }
                            }
                        }
                    }
                });

                // Rows 0..height-1 are spread over numThread workers, with exitFunc reporting
                // isStoping.
                ParallelFor(0, height, numThread, exitFunc, act);
            }
        }

        /// <summary>
        /// Runs the same lower-envelope pass along z for every (x, y) column, weighted by
        /// pixelRate.Z squared. Each voxel is read as a float at byte offset y*WidthStep + 4*x of
        /// its slice. Width and height come from the first slice, so every slice is read with that
        /// size. Work is split by row y, and each worker walks its row's columns, reusing one
        /// pointer array and one stack. A changed voxel's closest point takes the winning slice as
        /// z and copies x and y from that slice's entry.
        /// </summary>
        private unsafe void DistTransformXYZ(List<IplImage> img, ClosestBackgroundPoint[,,] closestPoint)
        {
            var zCoef = (float)(pixelRate.Z * pixelRate.Z);
            var imgDepth = img.Count;

            // A single slice has no z-neighbours to propagate from.
            if (imgDepth < 2) return;

            var imgWidth = img.First().Width;
            var height = img.First().Height;

            Func<bool> exitFunc = () => { return isStoping; };
            Action<int> act = new Action<int>((y) =>
            {
                // One pointer per slice, filled as the forward scan reaches each slice. The rescan
                // only runs after the forward scan has reached imgDepth, so every pointer it reads
                // is set.
                float*[] imgImagePointer = new float*[imgDepth];
                Stack<StackInfo> stack = new Stack<StackInfo>(imgDepth);
                int zeroCount;
                for (int x = 0; x < imgWidth; x++)
                {
                    // Cleared for each column because the rescan leaves the bottom parabolas on
                    // the stack.
                    stack.Clear();
                    int _z = 0;
                    StackInfo info;
                    zeroCount = 0;
                    while (_z < imgDepth)
                    {
                        imgImagePointer[_z] = (float*)(img[_z].ImageDataPtr + y * img[_z].WidthStep + 4 * x);
                        if (*imgImagePointer[_z] < float.MaxValue)
                            break;
                        _z++;
                    }

                    if (_z < imgDepth)
                    {
                        // Starting at float.MinValue keeps the rescan from popping below this
                        // first parabola.
                        info = new StackInfo { index = _z, dist = *imgImagePointer[_z], point = float.MinValue };
                        if (*imgImagePointer[_z] == 0.0f) zeroCount++;
                        _z++;
                        while (_z < imgDepth)
                        {
                            imgImagePointer[_z] = (float*)(img[_z].ImageDataPtr + y * img[_z].WidthStep + 4 * x);
                            if (*imgImagePointer[_z] < float.MaxValue)
                            {
                                float tmp = float.MaxValue;
                                do
                                {
                                    if (tmp != float.MaxValue)
                                        info = stack.Pop();
                                    float dist1 = *imgImagePointer[_z] - info.dist;
                                    // Same intersection as the row pass, with zCoef. Example with
                                    // zCoef 4, index 0 value 0, _z=1 value 4: 0.5*(4*1*1+4)/1/4 =
                                    // 1.
                                    tmp = (dist1 == 0) ? 0.5f * (_z + info.index) : 0.5f * (zCoef * (_z + info.index) * (_z - info.index) + dist1) / (_z - info.index) / zCoef;
                                }
                                while (tmp <= info.point);
                                stack.Push(info);
                                info = new StackInfo { index = _z, dist = *imgImagePointer[_z], point = tmp };
                                if (*imgImagePointer[_z] == 0.0f) zeroCount++;
                            }
                            _z++;
                        }
                        // Columns that are zero in every slice are skipped.
                        if (zeroCount < imgDepth)
                        {
                            while (_z > 0)
                            {
                                _z--;
                                while (_z < info.point)
                                {
                                    info = stack.Pop();
                                }
                                if (*imgImagePointer[_z] == 0.0f) continue;
                                int zDiff = _z - info.index;
                                if (zDiff != 0)
                                {
                                    *imgImagePointer[_z] = zCoef * zDiff * zDiff + info.dist;
                                    if (closestPoint != null)
                                    {
                                        // x and y come from the winning slice's entry at the same
                                        // (x, y), so closest points found by earlier passes carry
                                        // along z.
                                        closestPoint[x, y, _z].x = closestPoint[x, y, info.index].x;
                                        closestPoint[x, y, _z].y = closestPoint[x, y, info.index].y;
                                        closestPoint[x, y, _z].z = info.index;
                                    }
                                }
                            }
                        }
                    }
                }
            });

            // Parallel over rows; each worker handles every column in its row.
            ParallelFor(0, height, numThread, exitFunc, act);
        }

        /// <summary>
        /// Returns where a*(s-i)^2+bi meets a*(s-j)^2+bj; both transforms write this same formula
        /// inline. Equal offsets give the midpoint, e.g. i=1, j=4 gives 2.5. With unequal offsets
        /// it divides by (j-i) and by a.
        /// </summary>
        private unsafe float GetIntersectionPoint(int i, float bi, int j, float bj, float a)
        {
            float b = bj - bi;
            if (b == 0)
                return 0.5f * (j + i);
            else
                return 0.5f * (a * (j + i) * (j - i) + b) / (j - i) / a;
        }

        /// <summary>
        /// Allocates a U8 output the size of src and fills it through Skeleton3Dv2. On
        /// AbortedException the output is released before rethrowing, so an aborted run leaves no
        /// image behind. A returned image belongs to the caller.
        /// </summary>
        public IImageData Skeleton3D(IImageData src)
        {
            IImageData sk = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

            try
            {
                Skeleton3Dv2(src, sk);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(sk);
                throw ex;
            }
            return sk;
        }

        /// <summary>
        /// Requires U8 src and dst. DistanceImage3D fills a float distance image and a
        /// closest-background-point array indexed [x, y, z] at src's size. The distance image is
        /// released at once, since only the closest points are used afterwards. src and dst are
        /// used as OcvImageData for their slice lists.
        /// </summary>
        public void Skeleton3Dv1(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");
            IImageData dist = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            var info2 = new ClosestBackgroundPoint[src.Width, src.Height, src.NumImages];
            try
            {
                DistanceImage3D(src, dist, info2);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success, abort or any other exception, so the temporary distance image
                // never outlives this call.
                ReleaseIImageData(dist);
            }

            var srcO = src as OcvImageData;
            var dstO = dst as OcvImageData;
            try
            {
                EuclideanSkeleton(srcO.OImage, dstO.OImage, info2);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Visits every voxel and considers its neighbours at x-1, y-1 and z-1, so each
        /// face-adjacent pair is seen once. A pair goes to SkeletonPruning when either voxel is
        /// foreground in src, and SkeletonPruning may set one or both dst voxels to 255. Each dst
        /// slice is cleared at the start of its own iteration. Marks written into dst[z-1] while
        /// slice z is processed therefore land after that slice was cleared and are kept.
        /// </summary>
        private unsafe void EuclideanSkeleton(List<IplImage> src, List<IplImage> dst, ClosestBackgroundPoint[,,] closestPoint)
        {
            // Squared spacing per axis. These weigh only the rf sign test; the distance tests work
            // in index units.
            var coX = (float)(pixelRate.X * pixelRate.X);
            var coY = (float)(pixelRate.Y * pixelRate.Y);
            var coZ = (float)(pixelRate.Z * pixelRate.Z);
            // The tolerance added to the pruning threshold: 1.5 for volumes, 1.0 for a single
            // slice.
            var cd = src.Count > 1 ? 1.5f : 1.0f;
            SkeletonPruningParam param = new SkeletonPruningParam { closestPoint = closestPoint, coX = coX, coY = coY, coZ = coZ, cd = cd };

            for (var z = 0; z < src.Count; z++)
            {
                dst[z].SetZero();
                var width = src[z].Width;
                var height = src[z].Height;
                var widthstep = src[z].WidthStep;
                byte* imageDataPointer = src[z].ImageDataPtr;
                // For z = 0 the back pointers alias the current slice but are read only when z >
                // 0.
                byte* imageDataPointerBack = (z > 0) ? src[z - 1].ImageDataPtr : src[z].ImageDataPtr;
                var widthstepDst = dst[z].WidthStep;
                byte* imageDataPointerDst = dst[z].ImageDataPtr;
                byte* imageDataPointerDstBack = (z > 0) ? dst[z - 1].ImageDataPtr : dst[z].ImageDataPtr;
                for (var y = 0; y < height; y++)
                {
                    byte* imageDataPointer2 = imageDataPointer + y * widthstep;
                    byte* imageDataPointerDst2 = imageDataPointerDst + y * widthstepDst;
                    // The back row is addressed with src[z]'s and dst[z]'s steps, so slices must
                    // share row step.
                    byte* imageDataPointer2Back = imageDataPointerBack + y * widthstep;
                    byte* imageDataPointerDstBack2 = imageDataPointerDstBack + y * widthstepDst;
                    for (var x = 0; x < width; x++)
                    {
                        if (x > 0)
                            if ((*imageDataPointer2 > 0) || (*(imageDataPointer2 - 1) > 0))
                                SkeletonPruning(x, y, z, x - 1, y, z, imageDataPointerDst2, imageDataPointerDst2 - 1, param);
                        if (y > 0)
                            if ((*imageDataPointer2 > 0) || (*(imageDataPointer2 - widthstep) > 0))
                                SkeletonPruning(x, y, z, x, y - 1, z, imageDataPointerDst2, imageDataPointerDst2 - widthstepDst, param);
                        if (z > 0)
                            if ((*imageDataPointer2 > 0) || (*imageDataPointer2Back > 0))
                                SkeletonPruning(x, y, z, x, y, z - 1, imageDataPointerDst2, imageDataPointerDstBack2, param);

                        imageDataPointer2++;
                        imageDataPointerDst2++;
                        imageDataPointer2Back++;
                        imageDataPointerDstBack2++;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the closest background points of voxel I=(i,j,k) and its face neighbour
        /// J=(p,q,r). fCo is the squared index distance between those two points, and pairs with
        /// fCo &lt;= 1 are skipped. Exactly one of i-p, j-q, k-r is 1, so t is the closest-point
        /// difference along the step from J to I. h is the sum of both closest points minus both
        /// voxel positions, and rc is its squared length.
        /// </summary>
        private unsafe void SkeletonPruning(int i, int j, int k, int p, int q, int r, byte* ptrI, byte* ptrJ, SkeletonPruningParam param)
        {
            var closestPointi = param.closestPoint[i, j, k];
            var closestPointj = param.closestPoint[p, q, r];
            float xCo = closestPointi.x - closestPointj.x;
            float yCo = closestPointi.y - closestPointj.y;
            float zCo = closestPointi.z - closestPointj.z;
            float fCo = xCo * xCo + yCo * yCo + zCo * zCo;
            if (fCo > 1.0f)
            {
                var t = ((i - p) * xCo + (j - q) * yCo + (k - r) * zCo);
                float xhCo = closestPointi.x + closestPointj.x - i - p;
                float yhCo = closestPointi.y + closestPointj.y - j - q;
                float zhCo = closestPointi.z + closestPointj.z - k - r;
                var rc = xhCo * xhCo + yhCo * yhCo + zhCo * zhCo;
                var cd2 = 2.0f * t + (float)Math.Sqrt(rc) + param.cd;
                // Example: I=(5,0,0), J=(4,0,0), closest points (5,3,0) and (4,-3,0). The
                // difference is (1,6,0), so fCo is 37 and t is 1. h is (0,0,0), so rc is 0, and
                // with cd 1.5, cd2 is 3.5. Since 37 > 3.5 the pair qualifies, and rf comes out 0.
                if (fCo > cd2)
                {
                    var rf = param.coX * xCo * xhCo + param.coY * yCo * yhCo + param.coZ * zCo * zhCo;
                    // The sign of rf, a dot product of the difference with h weighted by squared
                    // spacing, picks the voxel to mark. When rf is exactly 0, as in the example,
                    // both are marked.
                    if (rf >= 0.0f)
                        *ptrI = 255;
                    if (rf <= 0.0f)
                        *ptrJ = 255;
                }
            }
        }

        /// <summary>
        /// Requires U8 src and dst. SequentialSkeleton swaps dist for its padded copy through ref,
        /// and ConvertDistanceImagePlus20 has by then released the original. The finally block
        /// therefore releases whatever dist refers to at that point.
        /// </summary>
        public void Skeleton3Dv2(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");
            IImageData dist = DistanceImage3D(src);
            try
            {
                SequentialSkeleton(ref dist, dst);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(dist);
            }
        }

        /// <summary>
        /// Peels the padded distance image in rounds. Each round takes non-pending border entries
        /// whose distance is &lt;= min and tests them in parallel with IsDeletable. Deletable ones
        /// are bucketed by neighbour count and removed one at a time by DeletePixelInSkeleton, then
        /// pending entries are re-tested and min is recomputed. Voxel values encode state: 0 is
        /// background, 1.0 is foreground already in the list, and anything above 20 is foreground
        /// not yet listed.
        /// </summary>
        private unsafe void SequentialSkeleton(ref IImageData src, IImageData dst)
        {
            IImageData srcPlus = src;
            // Pads by one voxel on every side and lifts nonzero distances by 20; min and max are
            // the lifted foreground extremes.
            ConvertDistanceImagePlus20(ref srcPlus, out float min, out float max);
            // Hands the padded image back to the caller, which releases it.
            src = srcPlus;
            var src2 = srcPlus as OcvImageData;
            var img = src2.OImage;
            var widthStep = img.First().WidthStep;
            // 4 is the byte size of one float voxel.
            ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(widthStep, 4);
            List<BorderParam> borderList = new List<BorderParam>();
            DetectInitialBorder(srcPlus, borderList);
            // Each worker writes only its own lists and neighbour buffer. The lists are merged in
            // thread order after each ParallelFor.
            List<BorderParam>[] borderLists = new List<BorderParam>[numThread];
            List<BorderParam>[][] sLists = new List<BorderParam>[numThread][];
            int[][] binNeighborList = new int[numThread][];
            int[] numNonDelList = new int[numThread];
            float[] minList = new float[numThread];
            for (int i = 0; i < numThread; i++)
            {
                borderLists[i] = new List<BorderParam>();
                // Nine buckets suffice because the neighbour count is at most 26, and 26/3 is 8.
                sLists[i] = new List<BorderParam>[] { new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>() };
                binNeighborList[i] = new int[27];
                numNonDelList[i] = 0;
                minList[i] = max;
            }
            var sList = new List<BorderParam>[] { new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>() };
            var borderListCount = borderList.Count;
            var binNeighbor = new int[27];
            int numNonDel;
            // Rounds repeat while some non-blocked entry lies below max or some entry is not a
            // blocked pending one. An empty list ends the loop: min stays max and both counts are
            // zero.
            do
            {
                Func<bool> exitFunc = () => { return isStoping; };
                Action<int> action = new Action<int>((threadID) =>
                {
                    // Contiguous shares of the list. Example: 10 entries over 4 threads gives
                    // [0,2), [2,5), [5,7) and [7,10).
                    int from = borderListCount * threadID / numThread;
                    int to = borderListCount * (threadID + 1) / numThread;
                    var borderLists_threadID = borderLists[threadID];
                    var sLists_threadID = sLists[threadID];
                    var binNeighborList_threadID = binNeighborList[threadID];
                    borderLists_threadID.Clear();
                    for (int i2 = 0; i2 < 9; i2++)
                        sLists_threadID[i2].Clear();
                    for (int i = from; i < to; i++)
                    {
                        var borderParam = borderList[i];
                        // Only the current lowest layer is tried; pending entries wait for the
                        // re-test in action2.
                        if (borderParam.distance <= min && !borderParam.pending)
                        {
                            if (IsDeletable(borderParam, binNeighborList_threadID, ref constParam) == false)
                            {
                                // Not deletable yet, so it is marked pending and falls through to
                                // stay in the list.
                                borderParam.pending = true;
                            }
                            else
                            {
                                // Counts foreground among the 26 flags other than entry 9, using
                                // the buffer IsDeletable has just filled.
                                var binNeighborNum = binNeighborList_threadID[0] + binNeighborList_threadID[1] +
                                                     binNeighborList_threadID[2] + binNeighborList_threadID[3] +
                                                     binNeighborList_threadID[4] + binNeighborList_threadID[5] +
                                                     binNeighborList_threadID[6] + binNeighborList_threadID[7] +
                                                     binNeighborList_threadID[8] + binNeighborList_threadID[10] +
                                                     binNeighborList_threadID[11] + binNeighborList_threadID[12] +
                                                     binNeighborList_threadID[13] + binNeighborList_threadID[14] +
                                                     binNeighborList_threadID[15] + binNeighborList_threadID[16] +
                                                     binNeighborList_threadID[17] + binNeighborList_threadID[18] +
                                                     binNeighborList_threadID[19] + binNeighborList_threadID[20] +
                                                     binNeighborList_threadID[21] + binNeighborList_threadID[22] +
                                                     binNeighborList_threadID[23] + binNeighborList_threadID[24] +
                                                     binNeighborList_threadID[25] + binNeighborList_threadID[26];
                                // With a single neighbour the entry leaves the list without being
                                // deleted. The voxel stays foreground as an end point.
                                if (binNeighborNum == 1)
                                    continue;
                                // Example: 14 neighbours go to bucket 4. Lower buckets are deleted
                                // first.
                                var sIndex = binNeighborNum / 3;
                                sLists_threadID[sIndex].Add(borderParam);
                                continue;
                            }
                        }
                        borderLists_threadID.Add(borderParam);
                    }
                });
                ParallelFor(0, numThread, numThread, exitFunc, action);
                // Rebuilds the list from the workers' kept entries. Deletable candidates now sit
                // only in sList.
                borderList.Clear();
                for (int threadID = 0; threadID < numThread; threadID++)
                {
                    var borderLists_threadID = borderLists[threadID];
                    var sLists_threadID = sLists[threadID];
                    borderList.AddRange(borderLists_threadID);
                    for (int i2 = 0; i2 < 9; i2++)
                        sList[i2].AddRange(sLists_threadID[i2]);
                }

                // Deletion runs sequentially because each removal changes later candidates'
                // neighbourhoods and appends newly exposed border voxels to borderList.
                DeletePixelInSkeleton(borderList, sList, img, binNeighbor, ref constParam);
                min = max;
                numNonDel = 0;
                borderListCount = borderList.Count;
                // Each worker re-tests the pending entries in its share. Those still blocked are
                // counted and left out of the minimum. The rest have pending cleared and
                // contribute their distance to the worker's own minimum.
                Action<int> action2 = new Action<int>((threadID) =>
                {
                    int from = borderListCount * threadID / numThread;
                    int to = borderListCount * (threadID + 1) / numThread;
                    var binNeighborList_threadID = binNeighborList[threadID];
                    unsafe
                    {
                        // Pins this worker's own slots; no two workers write the same element, and
                        // the slots are combined after ParallelFor.
                        fixed (float* minList_j_ptr = &minList[threadID])
                        fixed (int* numNonDelList_j_ptr = &numNonDelList[threadID])
                        {
                            *minList_j_ptr = max;
                            *numNonDelList_j_ptr = 0;
                            for (int i = from; i < to; i++)
                            {
                                var borderParam = borderList[i];
                                if (borderParam.pending)
                                {
                                    if (IsDeletable(borderParam, binNeighborList_threadID, ref constParam) == false)
                                    {
                                        *numNonDelList_j_ptr = *numNonDelList_j_ptr + 1;
                                        continue;
                                    }
                                    borderParam.pending = false;
                                }
                                if (*minList_j_ptr > borderParam.distance)
                                    *minList_j_ptr = borderParam.distance;
                            }
                        }
                    }
                });
                ParallelFor(0, numThread, numThread, exitFunc, action2);
                // Reduces the per-thread minima and blocked counts for the loop condition.
                for (int j = 0; j < numThread; j++)
                {
                    if (min > minList[j])
                        min = minList[j];
                    numNonDel += numNonDelList[j];
                }

            } while (min < max || numNonDel != borderListCount);

            // Writes the outcome into dst from the padded working image.
            ConvertBinaryImageOfResult(srcPlus, dst);
        }

        /// <summary>
        /// Builds an F32 image larger by 2 in width, height and slice count. Its outer shell is
        /// zero, and each interior voxel (i,j,z) comes from source voxel (i-1,j-1,z-1), with
        /// nonzero values raised by 20. img is replaced by the padded copy and the source is
        /// released. min and max cover the raised foreground; with no foreground, min stays
        /// MaxValue and max MinValue. Example: 2.5 becomes 22.5, and 0 stays 0.
        /// </summary>
        private unsafe void ConvertDistanceImagePlus20(ref IImageData img, out float min, out float max)
        {
            var src = img;
            var dst = CreateIImageData(ImageType.F32, src.Width + 2, src.Height + 2, src.NumImages + 2);
            min = float.MaxValue;
            max = float.MinValue;
            var srcO = src as OcvImageData;
            var dstO = dst as OcvImageData;
            // The first and last slices of the padding are entirely zero.
            dstO.OImage[0].SetZero();
            dstO.OImage[dstO.NumImages - 1].SetZero();
            for (var z = 1; z < dstO.NumImages - 1; z++)
            {
                var dWidth = dstO.OImage[z].Width;
                var dHeight = dstO.OImage[z].Height;
                var dWidthStep = dstO.OImage[z].WidthStep;
                byte* dImagePointer = dstO.OImage[z].ImageDataPtr;
                float* imgImagePointer2 = (float*)dImagePointer;
                var imgImagePointer2End = (float*)(dImagePointer + dWidthStep * (dHeight - 1));
                // Zeroes the first and last rows of this slice.
                for (var i = 0; i < dWidth; i++)
                {
                    *imgImagePointer2 = 0.0f;
                    *imgImagePointer2End = 0.0f;
                    imgImagePointer2++;
                    imgImagePointer2End++;
                }
                var sWidthStep = srcO.OImage[z - 1].WidthStep;
                for (var j = 1; j < dHeight - 1; j++)
                {
                    int y = j - 1;
                    float* buff2Pointer = (float*)(srcO.OImage[z - 1].ImageDataPtr + sWidthStep * y);
                    float* dPointerY = (float*)(dImagePointer + dWidthStep * (j + 0));
                    *dPointerY = 0.0f;
                    dPointerY++;
                    for (var i = 1; i < dWidth - 1; i++)
                    {
                        // Adding 20 keeps every distance above 20, so neither the 1.0 list marker
                        // nor 0 background can be mistaken for an unlisted voxel.
                        if (*buff2Pointer != 0.0f)
                        {
                            *dPointerY = *buff2Pointer + 20.0f;
                            if (max < *dPointerY)
                                max = *dPointerY;
                            if (min > *dPointerY)
                                min = *dPointerY;
                        }
                        else
                            *dPointerY = 0.0f;
                        buff2Pointer++;
                        dPointerY++;
                    }
                    *dPointerY = 0.0f;
                }
            }

            img = dst;
            ReleaseIImageData(src);
        }

        /// <summary>
        /// Scans the interior of the padded image. Any voxel above 20 with a zero among its six
        /// face neighbours is appended as a BorderParam and overwritten with 1.0. The entry stores
        /// pointers to the same (x, y) in slices z-1, z and z+1, its padded coordinates and its
        /// raised distance. Width, height and step are taken from the first slice for all slices.
        /// </summary>
        private unsafe void DetectInitialBorder(IImageData img, List<BorderParam> borderList)
        {
            var imgData = img as OcvImageData;
            var width = imgData.OImage.First().Width;
            var height = imgData.OImage.First().Height;
            var widthstep = imgData.OImage.First().WidthStep;
            var imgNumImg = imgData.OImage.Count;

            for (int z = 1; z < imgNumImg - 1; z++)
            {
                // widthstep + 4 bytes starts each slice at padded (1,1).
                byte* imgImagePointerBack = imgData.OImage[z - 1].ImageDataPtr + widthstep + 4;
                byte* imgImagePointerNext = imgData.OImage[z + 1].ImageDataPtr + widthstep + 4;
                byte* imgImagePointer = imgData.OImage[z + 0].ImageDataPtr + widthstep + 4;

                float*[] imgImagePointer2 = new float*[5];

                for (int y = 1; y < height - 1; y++)
                {
                    float* imgImagePointerBack2 = (float*)imgImagePointerBack;
                    float* imgImagePointerNext2 = (float*)imgImagePointerNext;
                    // Five pointers cover the row above, left, centre, right and the row below.
                    imgImagePointer2[0] = (float*)(imgImagePointer - widthstep);
                    imgImagePointer2[1] = (float*)(imgImagePointer - 4);
                    imgImagePointer2[2] = (float*)(imgImagePointer + 0);
                    imgImagePointer2[3] = (float*)(imgImagePointer + 4);
                    imgImagePointer2[4] = (float*)(imgImagePointer + widthstep);
                    for (int x = 1; x < width - 1; x++)
                    {
                        if (*imgImagePointer2[2] > 20.0f)
                        {
                            if ((*imgImagePointerBack2 == 0.0f) || (*imgImagePointerNext2 == 0.0f) ||
                            (*imgImagePointer2[0] == 0.0f) || (*imgImagePointer2[1] == 0.0f) ||
                            (*imgImagePointer2[3] == 0.0f) || (*imgImagePointer2[4] == 0.0f))
                            {
                                // The 1.0 marker is nonzero, so later voxels' zero tests still see
                                // this voxel as foreground.
                                borderList.Add(new BorderParam { imgPtrC = (byte*)imgImagePointer2[2], imgPtrB = (byte*)imgImagePointerBack2, imgPtrT = (byte*)imgImagePointerNext2, x = x, y = y, z = z, distance = *imgImagePointer2[2], pending = false });
                                *imgImagePointer2[2] = 1.0f;
                            }
                        }
                        imgImagePointerBack2++;
                        imgImagePointerNext2++;

                        imgImagePointer2[0]++;
                        // Slides the cross one voxel right: left takes the old centre and centre
                        // takes the old right.
                        imgImagePointer2[1] = imgImagePointer2[2];
                        imgImagePointer2[2] = imgImagePointer2[3];
                        imgImagePointer2[3]++;
                        imgImagePointer2[4]++;
                    }
                    imgImagePointerBack += widthstep;
                    imgImagePointerNext += widthstep;
                    imgImagePointer += widthstep;
                }
            }
        }

        /// <summary>
        /// Fills 27 flags in binaryNeighbor: entries 0-8 from imgPtrB's slice, 9-17 from imgPtrC's
        /// and 18-26 from imgPtrT's, each at the byte offsets in constParam.neighbor9. Any value
        /// above 0 counts as 1. Callers read these flags after a true result, so the array also
        /// serves as output. Deletion requires Sx to equal 1, then depends on how many of entries
        /// 0, 10, 12, 14, 16 and 18 are set.
        /// </summary>
        private unsafe bool IsDeletable(BorderParam borderParam, int[] binaryNeighbor, ref ConstParamInSequentialSkeleton constParam)
        {
            fixed (int* binNeighPointer = &binaryNeighbor[0])
            fixed (int* constParam_neighbor9_ptr = &constParam.neighbor9[0])
            {
                int* binNeighPointer_b = binNeighPointer;
                int* binNeighPointer_c = binNeighPointer + 9;
                int* binNeighPointer_t = binNeighPointer + 18;
                int* constParam_neighbor9_ptr2 = constParam_neighbor9_ptr;
                for (int j = 0; j < 9; j++)
                {
                    *binNeighPointer_b = *(float*)(borderParam.imgPtrB + *constParam_neighbor9_ptr2) > 0.0f ? 1 : 0;
                    *binNeighPointer_c = *(float*)(borderParam.imgPtrC + *constParam_neighbor9_ptr2) > 0.0f ? 1 : 0;
                    *binNeighPointer_t = *(float*)(borderParam.imgPtrT + *constParam_neighbor9_ptr2) > 0.0f ? 1 : 0;
                    binNeighPointer_b++;
                    binNeighPointer_c++;
                    binNeighPointer_t++;
                    constParam_neighbor9_ptr2++;
                }
            }

            var Sx = 0;

            fixed (int* binNeighPointer = &binaryNeighbor[0])
            fixed (int* binNeighPointer09 = &binaryNeighbor[9])
            fixed (int* binNeighPointer18 = &binaryNeighbor[18])
            fixed (int* sPointer = &constParam.S[0])
            fixed (int* slPointer = &constParam.SL[0])
            {
                int* pointer2 = sPointer;
                int v = 0;
                int v2 = 0;
                for (int j = 0; j < 4; j++)
                {
                    // v sums S positions set in both the first plane and the centre plane; v2 does
                    // the same for the third plane. Entry 0 then adds (1-v) and entry 18 adds
                    // (1-v2). Example: entry 0 set with no shared S positions adds 1.
                    v += binNeighPointer[*pointer2] * binNeighPointer09[*pointer2];
                    v2 += binNeighPointer18[*pointer2] * binNeighPointer09[*pointer2];
                    pointer2++;
                }
                Sx += *binNeighPointer * (1 - v) + *binNeighPointer18 * (1 - v2);
                pointer2 = slPointer;
                for (int j = 0; j < 4; j++)
                {
                    int* pointer42 = binNeighPointer + *(pointer2);
                    int* pointer43 = binNeighPointer + *(pointer2 + 1);
                    int* pointer44 = binNeighPointer + *(pointer2 + 2);
                    v = *binNeighPointer * *pointer42 * *pointer43 * *pointer44;
                    int* pointer62 = binNeighPointer18 + *(pointer2);
                    int* pointer63 = binNeighPointer18 + *(pointer2 + 1);
                    int* pointer64 = binNeighPointer18 + *(pointer2 + 2);
                    v2 = *binNeighPointer18 * *pointer62 * *pointer63 * *pointer64;
                    int* pointer52 = binNeighPointer09 + *(pointer2);
                    int* pointer53 = binNeighPointer09 + *(pointer2 + 1);
                    int* pointer54 = binNeighPointer09 + *(pointer2 + 2);
                    // For each SL triple (a,b,c) this adds centre[a]*(1 -
                    // centre[b]*centre[c]*(1-v-v2)). With b and c set and v=v2=0 the term is 0.
                    // With v=1 and v2=0 the term is centre[a].
                    Sx += *pointer52 * (1 - *pointer53 * *pointer54 * (1 - v - v2));
                    pointer2 += 3;
                }
            }

            if (Sx != 1)
                return false;
            // Three or fewer of these six set means deletable. Four needs CalculateSx != 1. Five
            // needs CalculateSx != 1 and IsNonExistenceOfIsolatedPoint. Six goes to
            // IsConnectedProjectiveGraph.
            int numBinN = binaryNeighbor[0] + binaryNeighbor[10] + binaryNeighbor[12] + binaryNeighbor[14] + binaryNeighbor[16] + binaryNeighbor[18];
            if (numBinN <= 3) return true;
            if (numBinN == 4)
                return (CalculateSx(binaryNeighbor, ref constParam) != 1);
            if (numBinN == 5)
            {
                if (CalculateSx(binaryNeighbor, ref constParam) == 1)
                    return false;
                return IsNonExistenceOfIsolatedPoint(binaryNeighbor);
            }
            return IsConnectedProjectiveGraph(binaryNeighbor);
        }

        /// <summary>
        /// For each SL triple (a,b,c) and each offset h in constParam.H, adds 1 when entry h is set
        /// and centre-plane entries a, b and c are all set. The nine entries starting at index h
        /// must also have a and c set but b clear. The result is a count between 0 and 8.
        /// </summary>
        private unsafe int CalculateSx(int[] n, ref ConstParamInSequentialSkeleton constParam)
        {
            var retVal = 0;
            fixed (int* nPointer = &n[0])
            fixed (int* nPointer09 = &n[9])
            fixed (int* hPointer = &constParam.H[0])
            fixed (int* slPointer = &constParam.SL[0])
            {
                int* pointer3 = slPointer;
                for (int j = 0; j < 4; j++)
                {
                    int* pointer4 = hPointer;
                    for (int k = 0; k < 2; k++)
                    {
                        retVal += (1 - (nPointer + *pointer4)[pointer3[1]]) * (nPointer + *pointer4)[*pointer3] * (nPointer + *pointer4)[pointer3[2]]
                                    * nPointer[*pointer4] * nPointer09[*pointer3] * nPointer09[pointer3[1]] * nPointer09[pointer3[2]];
                        pointer4++;
                    }
                    pointer3 += 3;
                }
            }
            return retVal;
        }

        /// <summary>
        /// a, b and c address entries 0, 9 and 18. The result is false when entry 9 is clear. It is
        /// also false when a listed set flag has every one of its listed partner products at zero.
        /// Example: b[1] set while a0*a[1], c0*c[1], b[8]*b[7] and b[2]*b[3] are all zero returns
        /// false. If every test finds a partner, the result is true.
        /// </summary>
        private unsafe bool IsNonExistenceOfIsolatedPoint(int[] n)
        {
            fixed (int* a = &n[0])
            fixed (int* b = &n[9])
            fixed (int* c = &n[18])
            {
                if (*b == 0)
                    return false;
                if (*a != 0)
                    if (a[1] * b[1] + a[3] * b[3] + a[5] * b[5] + a[7] * b[7] == 0)
                        return false;
                if (*c != 0)
                    if (c[1] * b[1] + c[3] * b[3] + c[5] * b[5] + c[7] * b[7] == 0)
                        return false;
                if (b[1] != 0)
                    if (*a * a[1] + *c * c[1] + b[8] * b[7] + b[2] * b[3] == 0)
                        return false;
                if (b[3] != 0)
                    if (*a * a[3] + *c * c[3] + b[2] * b[1] + b[4] * b[5] == 0)
                        return false;
                if (b[5] != 0)
                    if (*a * a[5] + *c * c[5] + b[4] * b[3] + b[6] * b[7] == 0)
                        return false;
                if (b[7] != 0)
                    if (*a * a[7] + *c * c[7] + b[6] * b[5] + b[8] * b[1] == 0)
                        return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a 6x6 0/1 adjacency matrix whose off-diagonal cells are single flags, and
        /// evaluates AN + AN^2 + AN^3 + AN^4 + AN^5 in nested form. Entries are non-negative, so a
        /// cell is nonzero exactly when some walk of 1 to 5 steps joins the two nodes. Five steps
        /// span any connected 6-node graph, so the result is true exactly when the graph is
        /// connected. Example: flags 1, 3, 5 and 7 all clear leave row 0 zero, giving false.
        /// </summary>
        private unsafe bool IsConnectedProjectiveGraph(int[] n)
        {
            var mA = (int[])new int[]
            {
                1,  0,  0,  0,  0,  0,
                0,  1,  0,  0,  0,  0,
                0,  0,  1,  0,  0,  0,
                0,  0,  0,  1,  0,  0,
                0,  0,  0,  0,  1,  0,
                0,  0,  0,  0,  0,  1
            }.Clone();
            var matA = Cv.Mat<int>(6, 6, MatrixType.S32C1, mA);
            CvMat matAt = Cv.CreateMat(6, 6, MatrixType.S32C1);
            var mAN = new int[]
            {
                0, n[1], n[3], n[7], n[5], 0,
                n[1], 0, n[11], n[17], 0, n[19],
                n[3], n[11], 0, 0, n[13], n[21],
                n[7], n[17], 0, 0, n[15], n[25],
                n[5], 0, n[13], n[15], 0, n[23],
                0, n[19], n[21], n[25], n[23], 0
            };
            var matAN = Cv.Mat<int>(6, 6, MatrixType.S32C1, mAN);
            matAt = matAN * (matA + matAN * (matA + matAN * (matA + matAN * (matA + matAN))));
            var matAnP = matAt.DataInt32;
            int i;
            bool retVal = true;
            // Any zero cell means two nodes, or a node with itself, have no joining walk.
            for (i = 0; i < 36; i++)
                if (*(matAnP++) == 0)
                {
                    retVal = false;
                    break;
                }
            Cv.ReleaseMat(matAN);
            Cv.ReleaseMat(matAt);
            Cv.ReleaseMat(matA);
            return retVal;
        }

        /// <summary>
        /// Works through the buckets in ascending order, re-testing each candidate. A blocked one
        /// becomes pending and returns to borderList. An end point is dropped from tracking but
        /// stays foreground. Any other is set to 0, and each face neighbour above 20 is appended
        /// with shifted pointers and marked 1.0. Each bucket is cleared once processed.
        /// </summary>
        private unsafe void DeletePixelInSkeleton(List<BorderParam> borderList, List<BorderParam>[] sList, List<IplImage> img, int[] binNeighbor, ref ConstParamInSequentialSkeleton constParam)
        {
            int widthStep = constParam.widthStep;
            int numByte = constParam.numByte;
            for (int s_i = 0; s_i < 9; s_i++)
            {
                var sListsi = sList[s_i];
                for (int s_j = 0; s_j < sListsi.Count; s_j++)
                {
                    BorderParam borderParam = sListsi[s_j];
                    // Re-tested because deletions earlier in this pass may have changed the
                    // neighbourhood.
                    if (IsDeletable(borderParam, binNeighbor, ref constParam) == false)
                    {
                        borderParam.pending = true;
                        borderList.Add(borderParam);
                        continue;
                    }
                    var nonZeroCount = 0;
                    fixed (int* binNeighPointer = &binNeighbor[0])
                    {
                        int* binNeighPointer2 = binNeighPointer;
                        // Counts nonzero flags other than entry 9, stopping at 2 since only "more
                        // than one" matters.
                        for (int i = 0; (i < 9) && (nonZeroCount < 2); i++)
                        {
                            nonZeroCount += *(binNeighPointer2++);
                        }
                        binNeighPointer2 = binNeighPointer + 10;
                        for (int i = 10; (i < 27) && (nonZeroCount < 2); i++)
                        {
                            nonZeroCount += *(binNeighPointer2++);
                        }
                    }
                    // With one neighbour or none the voxel is kept and not re-listed.
                    if (nonZeroCount <= 1) continue;
                    *(float*)borderParam.imgPtrC = 0.0f;
                    byte* ptrB = borderParam.imgPtrB;
                    byte* ptrC = borderParam.imgPtrC;
                    byte* ptrT = borderParam.imgPtrT;
                    var pendingX = borderParam.x;
                    var pendingY = borderParam.y;
                    var pendingZ = borderParam.z;

                    // ptrCx and ptrCx1 step one row (y-1, y+1); ptrCy and ptrCy1 step one float
                    // (x-1, x+1).
                    var ptrCx = ptrC - widthStep;
                    var ptrCy = ptrC - numByte;
                    var ptrCy1 = ptrC + numByte;
                    var ptrCx1 = ptrC + widthStep;
                    // The byte offset of (x, y) within any slice, added to the base of slice z-2
                    // or z+2.
                    int widthStepAdd = widthStep * pendingY + numByte * pendingX;
                    // The padded first slice is all zero, so a z-1 neighbour above 20 implies z-1
                    // >= 1 and slice z-2 exists. The same reasoning covers z+2 below.
                    if (*(float*)ptrB > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = img[pendingZ - 2].ImageDataPtr + widthStepAdd, imgPtrC = ptrB, imgPtrT = ptrC, x = pendingX, y = pendingY, z = pendingZ - 1, distance = *(float*)ptrB, pending = false });
                        *(float*)ptrB = 1.0f;
                    }
                    if (*(float*)ptrT > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrC, imgPtrC = ptrT, imgPtrT = img[pendingZ + 2].ImageDataPtr + widthStepAdd, x = pendingX, y = pendingY, z = pendingZ + 1, distance = *(float*)ptrT, pending = false });
                        *(float*)ptrT = 1.0f;
                    }
                    if (*(float*)ptrCx > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB - widthStep, imgPtrC = ptrCx, imgPtrT = ptrT - widthStep, x = pendingX, y = pendingY - 1, z = pendingZ, distance = *(float*)ptrCx, pending = false });
                        *(float*)ptrCx = 1.0f;
                    }
                    if (*(float*)ptrCy > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB - numByte, imgPtrC = ptrCy, imgPtrT = ptrT - numByte, x = pendingX - 1, y = pendingY, z = pendingZ, distance = *(float*)ptrCy, pending = false });
                        *(float*)ptrCy = 1.0f;
                    }
                    if (*(float*)ptrCy1 > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB + numByte, imgPtrC = ptrCy1, imgPtrT = ptrT + numByte, x = pendingX + 1, y = pendingY, z = pendingZ, distance = *(float*)ptrCy1, pending = false });
                        *(float*)ptrCy1 = 1.0f;
                    }
                    if (*(float*)ptrCx1 > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB + widthStep, imgPtrC = ptrCx1, imgPtrT = ptrT + widthStep, x = pendingX, y = pendingY + 1, z = pendingZ, distance = *(float*)ptrCx1, pending = false });
                        *(float*)ptrCx1 = 1.0f;
                    }
                }
                // Emptied so the next round starts with empty buckets.
                sList[s_i].Clear();
            }
        }
    }
}
