/*
 * Builds distance maps and skeletons for stacks of binary slices held as lists of OpenCV IplImage.
 * The 2D distance map applies OpenCV's distance transform to each slice separately. The 3D map
 * runs three separable passes: down the columns, along the rows, then across slices. Each
 * foreground voxel ends up holding its squared distance to the nearest background voxel, weighted
 * per axis by the squares of pixelRate, and the passes can also record that nearest background
 * voxel. Skeleton3Dv1 feeds the recorded points into a pairwise pruning test between face
 * neighbours. Skeleton3Dv2, which Skeleton3D calls, pads the distance map, collects border voxels
 * and repeatedly passes those that clear a 26-neighbour test to DeletePixelInSkeleton, lowest
 * distance first; public methods that create an image leave its release to the caller.
 */
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using XYRECT = System.Windows.Int32Rect;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>画像処理クラス</summary>
    public partial class ImageProcessor
    {
        #region AutoFaultRecognition
        /// <summary>
        /// Sets a dstImage pixel to 0xff where srcBinary is 0xff and the float in srcImage is at
        /// least the float in maxImage at that pixel; every other pixel stays 0. srcBinary and
        /// dstImage are read as one byte per pixel, srcImage and maxImage as 32-bit floats, and all
        /// four must cover srcBinary's width and height.
        /// </summary>
        private unsafe void FindMaximumImage_Base(IplImage srcBinary, IplImage srcImage,  IplImage maxImage, IplImage dstImage)
        {
            int w = srcBinary.Width;
            int h = srcBinary.Height;
            byte* pSrcBin = srcBinary.ImageDataPtr;
            int wsSrcBin = srcBinary.WidthStep;
            byte* pSrc = srcImage.ImageDataPtr;
            int wsSrc = srcImage.WidthStep;
            byte* pMaxImge = maxImage.ImageDataPtr;
            int wsMaxImg = maxImage.WidthStep;
            byte* pDst = dstImage.ImageDataPtr;
            int wsDst = dstImage.WidthStep;
            // Clearing first is needed because the loop only ever writes 0xff; pixels that fail
            // the test keep this zero.
            dstImage.SetZero();
            // The loop ends after h rows of dstImage, so the row count comes from srcBinary but
            // the stride from dstImage.
            byte* endDst = pDst + h * wsDst;
            while (pDst < endDst)
            {
                for (int i = 0; i < w; i++)
                {
                    // pSrc and pMaxImge are byte pointers to the row start, so they are cast to
                    // float* before adding i to reach the i-th float; equal values give a
                    // difference of 0, which still passes.
                    if (pSrcBin[i] == 0xff && *((float*)pSrc + i) - *((float*)pMaxImge + i) >= 0.0f)
                    {
                        pDst[i] = 0xff;
                    }
                }
                // Each image advances by its own widthStep, because the byte and float images have
                // different row strides and may carry row padding.
                pSrcBin += wsSrcBin;
                pSrc += wsSrc;
                pMaxImge += wsMaxImg;
                pDst += wsDst;
            }
        }
        #endregion
        /// <summary>
        /// 直線距離変換画像
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <returns>32bit float 画像.手動でRelease必要</returns>
        public IImageData DistanceImage(IImageData src)
        {
            // The result has the same size and slice count as src and belongs to the caller, who
            // must release it.
            IImageData dstImg = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DistanceImage(src, dstImg);
            }
            catch (AbortedException ex)
            {
                // On abort the partly filled image is released before rethrowing, so the caller
                // receives no image and nothing is left allocated.
                ReleaseIImageData(dstImg);
                throw ex;
            }
            return dstImg;
        }
        /// <summary>
        /// 直線距離変換画像
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <param name="dst">32bit float 画像.手動でRelease必要</param>
        public void DistanceImage(IImageData src, IImageData dst)
        {
            // src must be an 8-bit image and dst a 32-bit float image; the later cast to
            // OcvImageData expects both to be that implementation.
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            var srcImg = src as OcvImageData;
            var dstImg = dst as OcvImageData;

            try
            {
                // Slices are independent, so ParallelFor spreads the slice indices over numThread
                // workers, with isStoping as its stop check.
                ParallelFor(0, srcImg.OImage.Count, numThread,
                    () => { return isStoping; },
                    (i) =>
                       {
                           // Each slice gets OpenCV's Euclidean (L2) distance transform with a 5x5
                           // mask, so distances are measured within the slice only, never across
                           // slices.
                           Cv.DistTransform(srcImg.OImage[i], dstImg.OImage[i], DistanceType.L2, 5);
                       });
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 3次元直線距離変換画像
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <returns>32bit float 画像.手動でRelease必要</returns>
        public IImageData DistanceImage3D(IImageData src)
        {
            // Same ownership rule as DistanceImage: the caller releases the returned image, and it
            // is released here only on abort.
            IImageData dstImg = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DistanceImage3D(src, dstImg);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dstImg);
                throw ex;
            }
            return dstImg;
        }
        /// <summary>
        /// 3次元直線距離変換画像
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <param name="dst">32bit float 画像.手動でRelease必要</param>
        public void DistanceImage3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            // Passing null for the closest-point array makes all three passes skip their
            // closest-point bookkeeping.
            DistanceImage3D(src, dst, null);
        }
        /// <summary>
        /// Runs the separable passes into dst. When closestPoint is not null, it must be sized
        /// [width, height, slices], and it receives, for each voxel, the coordinates of the
        /// background voxel its distance was measured to.
        /// </summary>
        private void DistanceImage3D(IImageData src, IImageData dst, ClosestBackgroundPoint[,,] closestPoint)
        {
            var srcImg = src as OcvImageData;
            var dstImg = dst as OcvImageData;

            // Order matters: DistTransformY turns src into per-column squared distances in dst,
            // then the row pass and the slice pass each refine dst in place, using the previous
            // pass's values as their input.
            DistTransformY(srcImg.OImage, dstImg.OImage, closestPoint);
            DistTransformXY(dstImg.OImage, closestPoint);
            DistTransformXYZ(dstImg.OImage, closestPoint);
        }
        /// <summary>
        /// Column pass: each foreground pixel gets yCoef times the square of its row distance to
        /// the nearest zero pixel above or below. Columns with no zero pixel keep float.MaxValue,
        /// which the later passes treat as having no known distance. All-zero columns stay all 0.
        /// </summary>
        private unsafe void DistTransformY(List<IplImage> src, List<IplImage> dst, ClosestBackgroundPoint[,,] closestPoint)
        {//次元ごとに並列処理
            // yCoef is the squared row spacing, so the stored value is a squared physical distance
            // rather than a pixel count.
            float yCoef = (float)(pixelRate.Y * pixelRate.Y);
            // Slices are handled one after another; within a slice the columns run in parallel,
            // and each worker touches only its own column.
            for (int z = 0; z < src.Count; z++)
            {
                int imgWidth = src[z].Width;
                int imgHeight = src[z].Height;
                int srcWidthStep = src[z].WidthStep;
                byte* srcImagePointer = src[z].ImageDataPtr;
                int dstWidthStep = dst[z].WidthStep;
                byte* dstImagePointer = dst[z].ImageDataPtr;
                // The lambda captures zz, a copy of z made in this iteration, rather than the loop
                // variable itself.
                int zz = z;
                ParallelFor(0, imgWidth, numThread,
                    () => { return isStoping; },
                    (x) =>
                    {//列ごとに並列処理
                        // dst holds floats, so column x starts 4*x bytes in, while the byte source
                        // uses x directly; both pointers then move by their own widthStep per row.
                        byte* srcPointer = srcImagePointer + x;
                        byte* dstPointer = dstImagePointer + 4 * x;
                        int beforeVal = 0;
                        int j = 0;
                        int countNonzero = 0;
                        // The foreground run at the top of the column has no zero above it, so it
                        // is marked float.MaxValue until the upward pass finds the zero below.
                        for (; j < imgHeight; j++)
                        {
                            if (*srcPointer == 0)
                                break;

                            countNonzero++;
                            *(float*)dstPointer = float.MaxValue;
                            srcPointer += srcWidthStep;
                            dstPointer += dstWidthStep;
                        }
                        // Downward pass: beforeVal counts rows since the last zero pixel, so it is
                        // the distance to the nearest zero above, stored unsquared for now.
                        while (j < imgHeight)
                        {
                            if (*srcPointer == 0)
                            {
                                beforeVal = 0;
                            }
                            else
                            {
                                beforeVal++;
                                countNonzero++;
                            }

                            // Records the zero pixel that beforeVal was counted from: same column
                            // and slice, row j - beforeVal, which for a zero pixel is its own row.
                            if (closestPoint != null)
                            {
                                closestPoint[x, j, zz].x = x;
                                closestPoint[x, j, zz].y = j - beforeVal;
                                closestPoint[x, j, zz].z = zz;
                            }

                            *(float*)dstPointer = beforeVal;

                            srcPointer += srcWidthStep;
                            dstPointer += dstWidthStep;
                            j++;
                        }
                        // The upward pass runs only when the column has both foreground and
                        // background. All-foreground columns keep MaxValue unsquared, and
                        // all-background ones stay 0.
                        if (0 < countNonzero && countNonzero < imgHeight)
                        {
                            // Pixels below the last zero pixel have no zero beneath them, so their
                            // upward distance is final. This loop squares and scales them,
                            // stopping on that last zero pixel, whose 0 stays 0.
                            do
                            {
                                srcPointer -= srcWidthStep;
                                dstPointer -= dstWidthStep;
                                j--;
                                *(float*)dstPointer = yCoef * (*(float*)dstPointer) * (*(float*)dstPointer);
                            }
                            while (*srcPointer != 0);

                            beforeVal = 0;
                            // Upward pass: beforeVal now counts rows to the nearest zero below.
                            // Each foreground pixel keeps the smaller of the two directions,
                            // squared and scaled, and zero pixels are left at 0.
                            while (j > 0)
                            {
                                //対象最下位
                                srcPointer -= srcWidthStep;
                                dstPointer -= dstWidthStep;
                                j--;
                                if (*srcPointer == 0)
                                {
                                    beforeVal = 0;
                                }
                                else
                                {
                                    beforeVal++;
                                    float tmpVal;
                                    // When the zero below is strictly nearer, the closest point
                                    // switches to it; on a tie the value from above and its
                                    // recorded point are kept. Example with yCoef 1 on column
                                    // 1,1,0,1,1,1,0,1: the downward pass gives Max,Max,0,1,2,3,0,1
                                    // and the final values are 4,1,0,1,4,1,0,1.
                                    if (*(float*)dstPointer > beforeVal)
                                    {
                                        tmpVal = beforeVal;

                                        if (closestPoint != null)
                                        {
                                            closestPoint[x, j, zz].x = x;
                                            closestPoint[x, j, zz].y = j + beforeVal;
                                            closestPoint[x, j, zz].z = zz;
                                        }
                                    }
                                    else
                                    {
                                        tmpVal = *(float*)dstPointer;
                                    }
                                    *(float*)dstPointer = yCoef * tmpVal * tmpVal;
                                }
                            }
                        }
                    }
                    );
            }
        }
        /// <summary>
        /// Row pass, in place: for each row it builds the lower envelope of the parabolas
        /// xCoef*(x-q)^2 + value(q) over the columns q that hold a finite value. It then writes the
        /// envelope's height back, so each pixel gets the smallest sum of column distance and
        /// column-pass result. Pixels whose value is 0 are not rewritten, and a row with no finite
        /// value keeps MaxValue.
        /// </summary>
        private unsafe void DistTransformXY(List<IplImage> img, ClosestBackgroundPoint[,,] closestPoint)
        {
            float xCoef = (float)(pixelRate.X * pixelRate.X);
            for (int z = 0; z < img.Count; z++)
            {
                int imgWidth = img[z].Width;
                int imgHeight = img[z].Height;
                int imgWidthStep = img[z].WidthStep;
                byte* imgImagePointer = img[z].ImageDataPtr;
                // A single-column slice has nothing to combine along x, so its column result is
                // left as it is.
                if (imgWidth >= 2)
                {
                    ParallelFor(0, imgHeight, numThread,
                        () => { return isStoping; },
                        (y) =>
                        {
                            float* imgPointer = (float*)(imgImagePointer + imgWidthStep * y);
                            // Each row has its own stack holding the earlier envelope parabolas;
                            // each parabola carries the x (point) from which it is the lowest.
                            Stack<StackInfo> upStack = new Stack<StackInfo>(imgWidth);
                            int x = 0, countNonzero = 0;
                            StackInfo curInfo;
                            // Skips leading float.MaxValue pixels, which have no finite parabola
                            // to contribute.
                            while (x < imgWidth)
                            {
                                if (*imgPointer < float.MaxValue)
                                    break;
                                x++;
                                imgPointer++;
                            }
                            if (x < imgWidth)
                            {
                                //最初の 1を0が探す
                                curInfo = new StackInfo() { index = x, dist = *imgPointer, point = float.MinValue };
                                // countNonzero counts pixels whose value is exactly 0; below, it
                                // is compared with imgWidth so that rows which are entirely 0 are
                                // skipped.
                                if (*imgPointer == 0)
                                    countNonzero++;

                                x++;
                                imgPointer++;
                                while (x < imgWidth)
                                {
                                    if (*imgPointer < float.MaxValue)
                                    {
                                        float interPoint = float.MaxValue;
                                        // Finds where the new parabola at x overtakes the current
                                        // one. While that point is not past the current parabola's
                                        // own start, the current parabola is never lowest, so it
                                        // is dropped and the next one is popped from the stack.
                                        // The first parabola starts at float.MinValue, so the loop
                                        // stops on it.
                                        do
                                        {
                                            if (interPoint != float.MaxValue)
                                                curInfo = upStack.Pop();

                                            float disDiff = *imgPointer - curInfo.dist;
                                            // Crossing point s of xCoef(s-x)^2 + d_x and
                                            // xCoef(s-i)^2 + d_i, solved as (xCoef(x+i)(x-i) + d_x
                                            // - d_i) / (2 xCoef (x-i)); equal values give the
                                            // midpoint. Example with xCoef 1, i=1, d_i=4, x=3,
                                            // d_x=0: (8 - 4)/2/2 = 1, where both parabolas equal
                                            // 4.
                                            interPoint = (disDiff == 0) ? (x + curInfo.index) * 0.5f
                                                : ((xCoef * (x + curInfo.index) * (x - curInfo.index) + disDiff) / (x - curInfo.index)) / 2.0f / xCoef;
                                        }
                                        while (interPoint <= curInfo.point);
                                        // The surviving earlier parabola goes back on the stack,
                                        // and the new one becomes current, starting at interPoint.
                                        upStack.Push(curInfo);
                                        curInfo = new StackInfo() { index = x, dist = *imgPointer, point = interPoint };
                                        if (*imgPointer == 0)
                                            countNonzero++;

                                    }
                                    x++;
                                    imgPointer++;
                                }
                                // The rewrite pass is skipped when every pixel in the row is 0.
                                if (countNonzero < imgWidth)
                                {//上に戻っていくながら交点を求める
                                    while (x > 0)
                                    {
                                        x--;
                                        imgPointer--;
                                        // Walking x downward, parabolas are popped until the
                                        // current one starts at or below x, so curInfo is the
                                        // envelope member that is lowest at x.
                                        while (x < curInfo.point)
                                        {
                                            curInfo = upStack.Pop();
                                        }
                                        if (*imgPointer != 0)
                                        {
                                            // delta 0 means the pixel's own column is lowest, so
                                            // its value is already correct and is left untouched.
                                            int delta = x - curInfo.index;
                                            if (delta != 0)
                                            {
                                                *imgPointer = xCoef * delta * delta + curInfo.dist;
                                                if (closestPoint != null)
                                                {
                                                    // The nearest background point becomes that of the
                                                    // winning column: x is the column index, and y and z
                                                    // are copied from the entry recorded for that column
                                                    // in this row.
                                                    int zInd = curInfo.index;
                                                    closestPoint[x, y, z].x = zInd;
                                                    closestPoint[x, y, z].y = closestPoint[zInd, y, z].y;
                                                    closestPoint[x, y, z].z = closestPoint[zInd, y, z].z;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        );
                }
            }
        }
        /// <summary>
        /// Slice pass: applies the same lower-envelope method along z at each (x, y), across all
        /// slices, weighted by zCoef, which completes the squared 3D distance. All slices are
        /// expected to share the first slice's width and height.
        /// </summary>
        private unsafe void DistTransformXYZ(List<IplImage> img, ClosestBackgroundPoint[,,] closestPoint)
        {
            float zCoef = (float)(pixelRate.Z * pixelRate.Z);
            int imgDepth = img.Count;
            // With fewer than two slices there is nothing to combine along z.
            if (imgDepth < 2)
                return;

            int imgWidth = img.First().Width;
            int imgHeight = img.First().Height;
            ParallelFor(0, imgHeight, numThread,
                () => { return isStoping; },
                (y) =>
                {//線ごとに処理
                    // Per-row scratch: one pointer per slice into the current (x, y) position, and
                    // one stack reused for every x after Clear.
                    float*[] imgPointer = new float*[imgDepth];
                    Stack<StackInfo> upStack = new Stack<StackInfo>(imgDepth);
                    for (int x = 0; x < imgWidth; x++)
                    {
                        upStack.Clear();
                        int z = 0, countNonzero = 0;
                        StackInfo curInfo;
                        for (; z < imgDepth; z++)
                        {
                            // Pointers are set as the scan reaches each slice; together with the
                            // next loop they cover every slice whenever the backward pass runs.
                            imgPointer[z] = (float*)(img[z].ImageDataPtr + y * img[z].WidthStep + 4 * x);
                            if (*imgPointer[z] < float.MaxValue)
                                break;
                        }
                        if (z < imgDepth)
                        {
                            //最初の 1を0が探す
                            curInfo = new StackInfo() { index = z, dist = *imgPointer[z], point = float.MinValue };
                            if (*imgPointer[z] == 0)
                                countNonzero++;

                            z++;
                            for (; z < imgDepth; z++)
                            {
                                imgPointer[z] = (float*)(img[z].ImageDataPtr + y * img[z].WidthStep + 4 * x);
                                if (*imgPointer[z] < float.MaxValue)
                                {
                                    float interPoint = float.MaxValue;
                                    do
                                    {
                                        if (interPoint != float.MaxValue)
                                            curInfo = upStack.Pop();

                                        float disDiff = *imgPointer[z] - curInfo.dist;
                                        interPoint = (disDiff == 0) ? (z + curInfo.index) * 0.5f
                                            : ((zCoef * (z + curInfo.index) * (z - curInfo.index) + disDiff) / (z - curInfo.index)) / 2.0f / zCoef;
                                    }
                                    while (interPoint <= curInfo.point);
                                    upStack.Push(curInfo);
                                    curInfo = new StackInfo() { index = z, dist = *imgPointer[z], point = interPoint };
                                    if (*imgPointer[z] == 0)
                                        countNonzero++;

                                }
                            }
                            // As in the row pass, this is skipped when every value along z is 0,
                            // and values of 0 are never rewritten.
                            if (countNonzero < imgDepth)
                            {//上に戻っていくながら交点を求める
                                while (z > 0)
                                {
                                    z--;
                                    while (z < curInfo.point)
                                    {
                                        curInfo = upStack.Pop();
                                    }
                                    if (*imgPointer[z] != 0)
                                    {
                                        int delta = z - curInfo.index;
                                        if (delta != 0)
                                        {
                                            *imgPointer[z] = zCoef * delta * delta + curInfo.dist;
                                            if (closestPoint != null)
                                            {
                                                int zInd = curInfo.index;
                                                // Here the nearest point's x and y come from the
                                                // winning slice's entry at the same (x, y), and its
                                                // z becomes that slice.
                                                closestPoint[x, y, z].x = closestPoint[x, y, zInd].x;
                                                closestPoint[x, y, z].y = closestPoint[x, y, zInd].y;
                                                closestPoint[x, y, z].z = zInd;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                );
        }
        /// <summary>
        /// Returns the crossing point of a*(s-i)^2 + bi and a*(s-j)^2 + bj, the same formula the
        /// row and slice passes compute inline; equal bi and bj give the midpoint (i+j)/2.
        /// </summary>
        private float GetIntersectionPoint(int i, float bi, int j, float bj, float a)
        {
            float delta = bj - bi;
            if (delta == 0)
                return (j + i) * 0.5f;

            return ((a * (j + i) * (j - i) + delta) / (j - i)) / 2 / a;
        }
        /// <summary>
        /// 細線化画像（8bit)を返す
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <returns>8bit 2値画像。手動でRelease必要</returns>
        public IImageData Skeleton3D(IImageData src)
        {
            // Creates the 8-bit result, fills it with Skeleton3Dv2, and releases it again if that
            // aborts; on success the caller owns and must release it.
            IImageData dstImg = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                Skeleton3Dv2(src, dstImg);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dstImg);
                throw ex;
            }
            return dstImg;
        }
        /// <summary>
        /// 細線化画像（8bit)を返す
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <param name="dst">8bit 2値画像</param>
        public void Skeleton3Dv1(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            // The float distance image is only scratch here; the closest-point array, sized
            // [width, height, slices], is what the skeleton step needs.
            IImageData dIImg = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            ClosestBackgroundPoint[,,] closestPoint = new ClosestBackgroundPoint[src.Width, src.Height, src.NumImages];
            try
            {
                DistanceImage3D(src, dIImg, closestPoint);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                // Released in finally on both success and abort, because after DistanceImage3D
                // only closestPoint is used.
                ReleaseIImageData(dIImg);
            }

            var srcImg = src as OcvImageData;
            var dstImg = dst as OcvImageData;
            try
            {
                EuclideanSkeleton(srcImg.OImage, dstImg.OImage, closestPoint);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Marks a voxel in dst when its nearest background point and that of a face neighbour
        /// (left, above, or previous slice) are far enough apart. Each pair is tested once, from
        /// the later voxel of the pair, and either or both voxels may be marked.
        /// </summary>
        private unsafe void EuclideanSkeleton(List<IplImage> src, List<IplImage> dst, ClosestBackgroundPoint[,,] closestPoint)
        {
            float coX = (float)(pixelRate.X * pixelRate.X);
            float coY = (float)(pixelRate.Y * pixelRate.Y);
            float coZ = (float)(pixelRate.Z * pixelRate.Z);
            // cd is the constant margin in the pruning test: 1.5 for a stack of slices, 1.0 for a
            // single slice.
            float cd = (src.Count > 1) ? 1.5f : 1.0f;
            SkeletonPruningParam param = new SkeletonPruningParam()
            {
                closestPoint = closestPoint,
                coX = coX, coY = coY, coZ = coZ, cd = cd
            };
            for (int z = 0; z < src.Count; z++)
            {
                // Slice z is cleared just before its own pass; slice z-1 was cleared in the
                // previous iteration, so marks written into it through pLineDstCurB are kept.
                dst[z].SetZero();
                int w = src[z].Width;
                int h = src[z].Height;
                int wsSrc = src[z].WidthStep;
                byte* pSrcCur = src[z].ImageDataPtr;
                // For z = 0 the previous-slice pointers alias the current slice; they are read
                // only when z > 0.
                byte* pSrcCurB = (z > 0) ? src[z - 1].ImageDataPtr : src[z].ImageDataPtr;
                int wsDst = dst[z].WidthStep;
                byte* pDstCur = dst[z].ImageDataPtr;
                byte* pDstCurB = (z > 0) ? dst[z - 1].ImageDataPtr : dst[z].ImageDataPtr;
                for (int y = 0; y < h; y++)
                {
                    byte* pLineSrcCur = pSrcCur + y * wsSrc;
                    byte* pLineDstCur = pDstCur + y * wsDst;
                    // The previous slice is addressed with this slice's widthStep, so all slices
                    // must share one row stride.
                    byte* pLineSrcCurB = pSrcCurB + y * wsSrc;
                    byte* pLineDstCurB = pDstCurB + y * wsDst;
                    for (int x = 0; x < w; x++)
                    {
                        #region current channel
                        // A pair is tested only when at least one of its two voxels is foreground.
                        if (x > 0)
                        {
                            //左
                            if (*pLineSrcCur > 0 || pLineSrcCur[-1] > 0)
                            {
                                SkeletonPruning(x, y, z, x - 1, y, z, pLineDstCur, pLineDstCur - 1, param);
                            }
                        }
                        if (y > 0)
                        {
                            //同じ行上
                            if (*pLineSrcCur > 0 || pLineSrcCur[-wsSrc] > 0)
                            {
                                SkeletonPruning(x, y, z, x, y - 1, z, pLineDstCur, pLineDstCur - wsDst, param);
                            }
                        }
                        if (z > 0)
                        {
                            //前のチャンネル
                            if (*pLineSrcCur > 0 || *pLineSrcCurB > 0)
                            {
                                SkeletonPruning(x, y, z, x, y, z - 1, pLineDstCur, pLineDstCurB, param);
                            }
                        }
                        pLineSrcCur++;
                        pLineDstCur++;
                        pLineSrcCurB++;
                        pLineDstCurB++;
                        #endregion
                    }
                }
            }
        }
        /// <summary>
        /// Tests voxel (i,j,k) against neighbour (p,q,r) using their recorded nearest background
        /// points ci and cj. It can only write 0xff through ptrI and/or ptrJ.
        /// </summary>
        private unsafe void SkeletonPruning(int i, int j, int k, int p, int q, int r, byte* ptrI, byte* ptrJ, SkeletonPruningParam param)
        {
            ClosestBackgroundPoint ciBgPoint = param.closestPoint[i, j, k];
            ClosestBackgroundPoint cjBgPoint = param.closestPoint[p, q, r];
            float cx = ciBgPoint.x - cjBgPoint.x;
            float cy = ciBgPoint.y - cjBgPoint.y;
            float cz = ciBgPoint.z - cjBgPoint.z;
            // cSquaraDistance is the unweighted squared gap between the two nearest background
            // points.
            float cSquaraDistance = cx * cx + cy * cy + cz * cz;

            // Neighbours whose nearest background points coincide or are adjacent (squared gap of
            // 1 or less) mark nothing.
            if (cSquaraDistance > 1.0)
            {
                float e = (i - p) * cx + (j - q) * cy + (k - r) * cz;
                float lx = ciBgPoint.x + cjBgPoint.x - i - p;
                float ly = ciBgPoint.y + cjBgPoint.y - j - q;
                float lz = ciBgPoint.z + cjBgPoint.z - k - r;
                float lSquaraDistance = lx * lx + ly * ly + lz * lz;
                // e projects the gap onto the step between the two voxels, and l runs from the sum
                // of the voxel coordinates to the sum of the background points; the gap must
                // exceed 2e + |l| + cd. Example in one slice: i at (5,3,0), p at (4,3,0), ci
                // (9,3,0), cj (0,3,0) give a gap of 81, e = 9, l = (0,0,0) and cs = 19, so the
                // pair passes.
                float cs = 2.0f * e + (float)Math.Sqrt(lSquaraDistance) + param.cd;
                if (cSquaraDistance > cs)
                {
                    // The sign of the axis-weighted dot product of c and l picks the side: x >= 0
                    // marks the first voxel, x <= 0 marks the neighbour, and x exactly 0 marks
                    // both, as in the example above where l is zero.
                    float x = param.coX * cx * lx + param.coY * cy * ly + param.coZ * cz * lz;
                    if (x >= 0.0f)
                        *ptrI = 0xff;
                    if (x <= 0.0f)
                        *ptrJ = 0xff;
                }
            }
        }

        /// <summary>
        /// 細線化画像（8bit)を返す
        /// Sequential Euclidean Skeleton
        /// </summary>
        /// <param name="src">8bit 2値画像</param>
        /// <param name="dst">8bit 2値画像</param>
        public void Skeleton3Dv2(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8)
                throw new ArgumentException("Invalid Parameter", "dst");

            var srcImg = src as OcvImageData;
            var dstImg = dst as OcvImageData;

            // An input already flagged as a skeleton is copied slice by slice instead of being
            // thinned again.
            if (srcImg.IsSkeleton)
            {
                for (int z = 0; z < srcImg.OImage.Count; z++)
                {
                    Cv.Copy(srcImg.OImage[z], dstImg.OImage[z]);
                }
            }
            else
            {
                // Builds the 3D squared distance map as a new image owned by this method.
                IImageData dIImg = DistanceImage3D(src);
                try
                {
                    // Passed by ref because SequentialSkeleton swaps in a padded copy and releases
                    // the original, so the finally below releases the padded image.
                    SequentialSkeleton(ref dIImg, dst);
                }
                catch (AbortedException ex)
                {
                    throw ex;
                }
                finally
                {
                    ReleaseIImageData(dIImg);
                }
            }
            // The flag is set on both paths, so a later call on this output takes the copy branch.
            dstImg.IsSkeleton = true;
        }
        /// <summary>
        /// Thins the distance image into dst, handling voxels in rising order of distance, starting
        /// from the border that DetectInitialBorder finds. Each round sorts deletable border voxels
        /// into nine buckets by their neighbour sum for DeletePixelInSkeleton, keeps non-deletable
        /// ones as pending, and retests the pending ones afterwards.
        /// </summary>
        private void SequentialSkeleton(ref IImageData src, IImageData dst)
        {
            float min;
            float max;
            // Replaces src with a copy padded by one voxel on every side, with foreground values
            // raised by 20, and returns the smallest and largest raised values.
            ConvertDistanceImagePlus20(ref src, out min, out max);
            var imgTmp = src as OcvImageData;
            int widthStep = imgTmp.OImage.First().WidthStep;
            // The constant offsets are built from the first padded slice's row stride, so every
            // slice is expected to share it.
            ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(widthStep, 4);
            List<BorderParam> borderList = new List<BorderParam>();
            // borderList starts with the foreground voxels that touch background across a face.
            DetectInitialBorder(src, borderList);
            {
                // Each worker thread gets its own output list, nine buckets, 27-entry
                // neighbourhood buffer, counter and minimum, so the parallel passes fill no shared
                // list; the results are merged afterwards in thread order.
                List<BorderParam>[] borderLists = new List<BorderParam>[numThread];
                List<BorderParam>[][] sLists = new List<BorderParam>[numThread][];
                int[][] binNeighborList = new int[numThread][];
                int[] numNonDelList = new int[numThread];
                float[] minList = new float[numThread];
                for (int i = 0; i < numThread; i++)
                {
                    borderLists[i] = new List<BorderParam>();
                    sLists[i] = new List<BorderParam>[9] { new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>() };
                    binNeighborList[i] = new int[27];
                    numNonDelList[i] = 0;
                    minList[i] = max;
                }
                // sl gathers the buckets of all threads; bucket b holds voxels whose neighbour sum
                // Sx is 3b to 3b+2.
                List<BorderParam>[] sl = new List<BorderParam>[9] { new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>(), new List<BorderParam>() };
                int borderListCount = borderList.Count;
                int[] binNeighborORG = new int[27];
                int numNonDel = 0;
                // Repeats while some border entry is not pending or was found deletable on retest;
                // it ends once every entry left, possibly none, is pending and still not
                // deletable.
                do
                {
                    ParallelFor(0, numThread, numThread,
                     () => { return isStoping; },
                     (threadID) =>
                     {
                         // Each thread takes a contiguous range of borderList; with 10 entries and
                         // 4 threads the ranges are [0,2), [2,5), [5,7) and [7,10), covering every
                         // entry once.
                         int start = borderListCount * threadID / numThread;
                         int end = borderListCount * (threadID + 1) / numThread;
                         var bl = borderLists[threadID];
                         var sls = sLists[threadID];
                         var binaryNeighbor = binNeighborList[threadID];
                         bl.Clear();
                         for (int su = 0; su < 9; su++)
                         {
                             sls[su].Clear();
                         }
                         for (int ind = start; ind < end; ind++)
                         {
                             var borderParam = borderList[ind];
                             // Only entries at or below the current minimum distance that are not
                             // already pending are tested; all others fall through to bl and stay
                             // in the border list.
                             if (borderParam.distance <= min && !borderParam.pending)
                             {
                                 // A voxel that fails the test is marked pending and kept; the
                                 // second pass retests it after this round's deletions.
                                 if (!IsDeletable(borderParam, binaryNeighbor, constParam))
                                 {
                                     borderParam.pending = true;
                                 }
                                 else
                                 {
                                     // IsDeletable has just filled binaryNeighbor, so Sx sums its
                                     // 27 entries except index 9.
                                     int Sx = binaryNeighbor[0] + binaryNeighbor[1] + binaryNeighbor[2] +
                                              binaryNeighbor[3] + binaryNeighbor[4] + binaryNeighbor[5] +
                                              binaryNeighbor[6] + binaryNeighbor[7] + binaryNeighbor[8] +
                                              binaryNeighbor[10] + binaryNeighbor[11] + binaryNeighbor[12] +
                                              binaryNeighbor[13] + binaryNeighbor[14] + binaryNeighbor[15] +
                                              binaryNeighbor[16] + binaryNeighbor[17] + binaryNeighbor[18] +
                                              binaryNeighbor[19] + binaryNeighbor[20] + binaryNeighbor[21] +
                                              binaryNeighbor[22] + binaryNeighbor[23] + binaryNeighbor[24] +
                                              binaryNeighbor[25] + binaryNeighbor[26];
                                     // With Sx equal to 1 the voxel is neither queued in a bucket
                                     // nor kept in bl, so it leaves the border list without being
                                     // queued.
                                     if (Sx == 1)
                                     {
                                         continue;
                                     }
                                     // Sx is at most 26, so floor(Sx/3) gives a bucket from 0 to
                                     // 8; for example Sx 7 goes to bucket 2. Queued voxels also
                                     // leave borderList.
                                     int bi = (int)Math.Floor((double)Sx / 3);
                                     sls[bi].Add(borderParam);
                                     continue;
                                 }
                             }
                             bl.Add(borderParam);
                         }
                     });
                    // Merging in thread order keeps borderList in its earlier order, minus the
                    // queued and dropped entries.
                    borderList.Clear();
                    for (int threadID = 0; threadID < numThread; threadID++)
                    {
                        List<BorderParam> bl = borderLists[threadID];
                        List<BorderParam>[] sls = sLists[threadID];
                        borderList.AddRange(bl);
                        for (int su = 0; su < 9; su++)
                        {
                            sl[su].AddRange(sls[su]);
                        }
                    }
                    // The merged buckets are handed to DeletePixelInSkeleton together with the
                    // kept border list and the padded slices.
                    DeletePixelInSkeleton(borderList, sl, imgTmp.OImage, binNeighborORG, constParam);
                    // min is rebuilt: it starts at max and drops to the smallest distance among
                    // entries that are not pending after the retest.
                    min = max;
                    numNonDel = 0;
                    borderListCount = borderList.Count;
                    // Second pass: pending entries are retested against the image as it now
                    // stands. Those still not deletable are counted; the rest lose pending and
                    // join the minimum search.
                    ParallelFor(0, numThread, numThread,
                     () => { return isStoping; },
                     (threadID) =>
                     {
                         int start = borderListCount * threadID / numThread;
                         int end = borderListCount * (threadID + 1) / numThread;
                         var binaryNeighbor = binNeighborList[threadID];
                         minList[threadID] = max;
                         numNonDelList[threadID] = 0;
                         for (int ind = start; ind < end; ind++)
                         {
                             var borderParam = borderList[ind];
                             if (borderParam.pending)
                             {
                                 if (!IsDeletable(borderParam, binaryNeighbor, constParam))
                                 {
                                     numNonDelList[threadID]++;
                                     continue;
                                 }
                                 borderParam.pending = false;
                             }
                             if (minList[threadID] > borderParam.distance)
                             {
                                 minList[threadID] = borderParam.distance;
                             }
                         }
                     });
                    // Combines the per-thread minima and counts into the values that decide
                    // whether another round runs.
                    for (int threadId = 0; threadId < numThread; threadId++)
                    {
                        if (min > minList[threadId])
                        {
                            min = minList[threadId];
                        }
                        numNonDel += numNonDelList[threadId];
                    }
                } while (min < max || numNonDel != borderListCount);
            }
            // Writes the result into dst from the padded working image.
            ConvertBinaryImageOfResult(src, dst);
        }
        /// <summary>
        /// Replaces img with a float image one voxel larger on every side (width+2, height+2,
        /// slices+2). The first and last slices and each slice's outer rows and columns are 0, and
        /// each interior voxel copies the source voxel at (x-1, y-1, z-1), plus 20 when nonzero;
        /// for example, 2 becomes 22. Every foreground voxel thus ends above 20, which
        /// DetectInitialBorder's &gt; 20 test relies on. With no foreground, min and max stay
        /// float.MaxValue and float.MinValue.
        /// </summary>
        private unsafe void ConvertDistanceImagePlus20(ref IImageData img, out float min, out float max)
        {
            //boarder
            var imgTmp = img;
            var imgSkel = CreateIImageData(ImageType.F32, imgTmp.Width + 2, imgTmp.Height + 2, imgTmp.NumImages + 2);
            min = float.MaxValue;
            max = float.MinValue;
            var tmpO = imgTmp as OcvImageData;
            var skeO = imgSkel as OcvImageData;
            skeO.OImage[0].SetZero();
            skeO.OImage[skeO.NumImages - 1].SetZero();
            for (int z = 1; z < skeO.NumImages - 1; z++)
            {
                int imgWidth = skeO.OImage[z].Width;
                int imgHeight = skeO.OImage[z].Height;
                int skeWidthStep = skeO.OImage[z].WidthStep;
                byte* skePointer = skeO.OImage[z].ImageDataPtr;
                float* skelPointer = (float*)skePointer;
                float* skelPointer2 = (float*)(skePointer + skeWidthStep * (imgHeight - 1));
                // Zeroes the top and bottom rows of the slice across the full padded width.
                for (int x = 0; x < imgWidth; x++)
                {
                    *skelPointer = 0;
                    *skelPointer2 = 0;
                    skelPointer++;
                    skelPointer2++;
                }
                // Each interior row starts and ends with a zeroed padding column around the copied
                // values.
                for (int y = 1; y < imgHeight - 1; y++)
                {
                    int imgWidth2 = tmpO.OImage[z - 1].Width;
                    int imgHeight2 = tmpO.OImage[z - 1].Height;
                    int skeWidthStep2 = tmpO.OImage[z - 1].WidthStep;
                    // Source row y-1 of slice z-1 lines up with padded row y of slice z.
                    byte* skePointer2 = tmpO.OImage[z - 1].ImageDataPtr + skeWidthStep2 * (y - 1);
                    float* skelPointer3 = (float*)skePointer2;
                    float* skelPointer4 = (float*)(skePointer + skeWidthStep * y);
                    *skelPointer4 = 0;
                    skelPointer4++;
                    for (int x = 1; x < imgWidth - 1; x++)
                    {
                        // Only nonzero (foreground) distances are raised; background stays 0, so
                        // it can still be told apart.
                        if (*skelPointer3 != 0)
                        {
                            *skelPointer4 = *skelPointer3 + 20;
                            if (max < *skelPointer4)
                                max = *skelPointer4;

                            if (min > *skelPointer4)
                                min = *skelPointer4;
                        }
                        else
                        {
                            *skelPointer4 = 0;
                        }

                        skelPointer3++;
                        skelPointer4++;
                    }
                    *skelPointer4 = 0;
                }
            }
            // The caller's reference now points at the padded image, and the original is released
            // here, so the caller must not use the old one.
            img = imgSkel;
            ReleaseIImageData(imgTmp);
        }
        /// <summary>
        /// Adds to borderList every interior voxel of the padded image whose value is above 20 and
        /// that has a zero among its six face neighbours. Each entry stores pointers to the voxel
        /// and to the same position in the slices before and after, plus its distance, and the
        /// voxel's value is then set to 1.
        /// </summary>
        private unsafe void DetectInitialBorder(IImageData src, List<BorderParam> borderList)
        {
            var img = src as OcvImageData;
            int imgWidth = img.OImage.First().Width;
            int imgHeight = img.OImage.First().Height;
            int imgWidthStep = img.OImage.First().WidthStep;
            int imgDepth = img.OImage.Count;
            for (int z = 1; z < imgDepth - 1; z++)
            {
                // Pointers start at (1,1) in each slice, one row and one float in; the outermost
                // slices, rows and columns are padding and are skipped.
                byte* imgPointerP = img.OImage[z - 1].ImageDataPtr + imgWidthStep + 4;
                byte* imgPointerN = img.OImage[z + 1].ImageDataPtr + imgWidthStep + 4;
                byte* imgPointer = img.OImage[z].ImageDataPtr + imgWidthStep + 4;
                // imgPointers holds the up, left, centre, right and down positions in the current
                // slice.
                float*[] imgPointers = new float*[5];
                for (int y = 1; y < imgHeight - 1; y++)
                {
                    float* imgPointerTmpP = (float*)imgPointerP;
                    float* imgPointerTmpN = (float*)imgPointerN;
                    imgPointers[0] = (float*)(imgPointer - imgWidthStep);
                    imgPointers[1] = (float*)(imgPointer - 4);
                    imgPointers[2] = (float*)imgPointer;
                    imgPointers[3] = (float*)(imgPointer + 4);
                    imgPointers[4] = (float*)(imgPointer + imgWidthStep);
                    for (int x = 1; x < imgWidth - 1; x++)
                    {
                        // Values above 20 are foreground not yet marked; padding, background and
                        // marked voxels are all 20 or below.
                        if (*imgPointers[2] > 20.0f)
                        {
                            // A zero face neighbour in the previous slice, the next slice, or up,
                            // left, right or down in this slice makes this a border voxel. Marked
                            // voxels hold 1 rather than 0, so later voxels in this scan still see
                            // them as foreground.
                            if ((*imgPointerTmpP == 0) || (*imgPointerTmpN == 0) ||
                                (*imgPointers[0] == 0) || (*imgPointers[1] == 0) || (*imgPointers[3] == 0) || (*imgPointers[4] == 0))
                            {
                                borderList.Add(new BorderParam()
                                {
                                    imgPtrC = (byte*)imgPointers[2],
                                    imgPtrB = (byte*)imgPointerTmpP,
                                    imgPtrT = (byte*)imgPointerTmpN,
                                    x = x,
                                    y = y,
                                    z = z,
                                    distance = (float)(*imgPointers[2]),
                                    pending = false,
                                });
                                (*imgPointers[2]) = 1;
                            }
                        }
                        imgPointerTmpP++;
                        imgPointerTmpN++;
                        imgPointers[0]++;
                        // Shifts the window one column right: the old centre becomes left, the old
                        // right becomes centre, and the other pointers step by one float.
                        imgPointers[1] = imgPointers[2];
                        imgPointers[2] = imgPointers[3];
                        imgPointers[3]++;
                        imgPointers[4]++;
                    }
                    imgPointerP += imgWidthStep;
                    imgPointerN += imgWidthStep;
                    imgPointer += imgWidthStep;
                }
            }
        }
        /// <summary>
        /// Reads the 3x3 neighbourhoods in the previous, current and next slices as 0/1 values into
        /// binaryNeighbor, in entries 0-8, 9-17 and 18-26, using the offsets in neighbor9. It then
        /// applies checks built from the S, SL and H index tables. The filled buffer stays with the
        /// caller, which sums it after a true result.
        /// </summary>
        private unsafe bool IsDeletable(BorderParam borderParam, int[] binaryNeighbor, ConstParamInSequentialSkeleton constParam)
        {
            int[] neighbor9 = constParam.neighbor9;
            // Any value above 0 counts as 1, so voxels marked 1 by DetectInitialBorder still count
            // as set and padding counts as 0.
            for (int su = 0; su < 9; su++)
            {
                int ind = neighbor9[su];
                //back
                binaryNeighbor[su] = (*(float*)(borderParam.imgPtrB + ind)) > 0 ? 1 : 0;
                //current
                binaryNeighbor[su + 9] = (*(float*)(borderParam.imgPtrC + ind)) > 0 ? 1 : 0;
                //after
                binaryNeighbor[su + 18] = (*(float*)(borderParam.imgPtrT + ind)) > 0 ? 1 : 0;
            }
            //check1
            int chk1 = 0;
            int[] st = constParam.S;
            int[] sl = constParam.SL;
            // curG, bacG and afteG select entries 0-8 (filled from imgPtrB), 9-17 (from imgPtrC)
            // and 18-26 (from imgPtrT).
            int curG = 0;
            int bacG = 9;
            int afteG = 18;
            int n1 = 0;
            int n2 = 0;
            // n1 and n2 count, over the four S positions, how often a position is set in both the
            // curG and bacG groups, and in both the afteG and bacG groups.
            for (int su = 0; su < 4; su++)
            {
                int sNum = st[su];
                n1 += (binaryNeighbor[curG + sNum] * binaryNeighbor[bacG + sNum]);
                n2 += (binaryNeighbor[afteG + sNum] * binaryNeighbor[bacG + sNum]);
            }
            chk1 += binaryNeighbor[curG] * (1 - n1) + binaryNeighbor[afteG] * (1 - n2);
            for (int su = 0, slInd = 0; su < 4; su++, slInd += 3)
            {
                int lNum1 = sl[slInd];
                int lNum2 = sl[slInd + 1];
                int lNum3 = sl[slInd + 2];
                n1 = binaryNeighbor[curG] * binaryNeighbor[curG + lNum1] * binaryNeighbor[curG + lNum2] * binaryNeighbor[curG + lNum3];
                n2 = binaryNeighbor[afteG] * binaryNeighbor[afteG + lNum1] * binaryNeighbor[afteG + lNum2] * binaryNeighbor[afteG + lNum3];
                chk1 += (binaryNeighbor[bacG + lNum1] * (1 - binaryNeighbor[bacG + lNum2] * binaryNeighbor[bacG + lNum3] * (1 - n1 - n2)));
            }
            // The first check must total exactly 1; any other total means the voxel is not
            // deletable.
            if (chk1 != 1)
                return false;
            // chk2 adds six fixed entries: 0, 10, 12, 14, 16 and 18.
            int chk2 = binaryNeighbor[0] + binaryNeighbor[10] + binaryNeighbor[12] + binaryNeighbor[14] + binaryNeighbor[16] + binaryNeighbor[18];

            // A chk2 of three or less passes outright. Four passes unless CalculateSx gives 1.
            // Five fails when CalculateSx gives 1 and otherwise depends on
            // IsNonExistenceOfIsolatedPoint. Six goes to IsConnectedProjectiveGraph.
            if (chk2 <= 3)
                return true;//削除可能
            else if (chk2 == 4)
            {
                if (CalculateSx(binaryNeighbor, constParam) != 1)
                    return true;//削除可能
                else
                    return false;//削除不可
            }
            else if (chk2 == 5)
            {
                if (CalculateSx(binaryNeighbor, constParam) == 1)
                    return false;
                else
                    return IsNonExistenceOfIsolatedPoint(binaryNeighbor);
            }
            else
            {
                return IsConnectedProjectiveGraph(binaryNeighbor);
            }
        }
        /// <summary>
        /// Counts, over the four SL triples and the two H bases, the cases where the H base entry
        /// and its first and third SL entries are set, its second SL entry is clear, and all three
        /// SL entries are set in the bacG group (entries 9-17). Each term is 0 or 1, so the result
        /// lies between 0 and 8.
        /// </summary>
        private int CalculateSx(int[] n, ConstParamInSequentialSkeleton constParam)
        {
            int sx = 0;
            int[] h = constParam.H;
            int[] sl = constParam.SL;
            int bacG = 9;

            for (int su1 = 0, slInd = 0; su1 < 4; su1++, slInd += 3)
            {
                int lNum1 = sl[slInd];
                int lNum2 = sl[slInd + 1];
                int lNum3 = sl[slInd + 2];

                for (int su2 = 0; su2 < 2; su2++)
                {
                    int hNum = h[su2];
                    sx += (1 - n[hNum + lNum2]) * (n[hNum + lNum1]) * n[hNum + lNum3] * n[hNum] * n[bacG + lNum1] * n[bacG + lNum2] * n[bacG + lNum3];
                }
            }
            return sx;
        }
    }
}
