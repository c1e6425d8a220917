/*
 * Provides filtering and shift estimation for single-channel 32-bit float image stacks, built on
 * OpenCvSharp. Threshold and erosion run one OpenCV call per slice through ParallelFor, using the
 * shared numThread count and isStoping stop check. The median filter ranks every pixel of a
 * mirror-padded copy, stores the ranks in an integer image, and has each worker thread sweep its
 * band of rows in alternating directions while keeping a three-level histogram of the window's
 * ranks. NormalizeImage chains Gaussian, subtraction, division, erosion and dilation into a local
 * rescaling. The correlation methods multiply DFT spectra and take the peak of the inverse as an
 * x/y shift. Each overload that returns an image allocates the result and then calls the overload
 * that fills a caller-supplied image.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using ImageData = Welbetor.LS.ICM.Analysis.ImageProcessing;
namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Erodes every slice of src into the matching slice of dst with a square maskSize ×
        /// maskSize rectangle, so each output pixel is the minimum of its neighbourhood.
        /// </summary>
        public void ErosionImage(IImageData src, int maskSize, IImageData dst)
        {

            if (src == null || src.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            // The mask must be odd and between 3 and 1001, so the anchor can sit on a whole centre
            // pixel.
            if ((maskSize % 2 == 0) || (maskSize < 3) || (maskSize > 1001))
                throw new ArgumentException("Invalid Parameter", "maskSize");
            if (dst == null || dst.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            // The anchor is at maskSize / 2 on both axes, for example (2, 2) for a 5 × 5 mask,
            // which centres the rectangle on the output pixel.
            OpenCvSharp.IplConvKernel kernel = Cv.CreateStructuringElementEx(maskSize, maskSize, maskSize / 2, maskSize / 2, ElementShape.Rect);

            try
            {
                // Slices are independent, so each worker erodes a whole slice; all workers share
                // one kernel, which is only released in the finally block after the loop has
                // returned or thrown.
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                     i => { Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel); });
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on abort, so the native structuring element is freed on both
                // paths.
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>
        /// メディアンフィルタ処理を行う
        /// TPによる高速ソート、HGによる高速ソート、並列処理を導入
        /// </summary>

        public IImageData MedianImage(IImageData src, int maskSize)
        {
            // The result always matches src in width, height and slice count, and is F32 whatever
            // the source holds.
            IImageData dst = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                MedianImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                // On abort the half-filled result is released before rethrowing, so the caller
                // never receives it.
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Uses the same argument rules as ErosionImage.
        /// </summary>
        public void MedianImage(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if ((maskSize % 2 == 0) || (maskSize < 3) || (maskSize > 1001))
                throw new ArgumentException("Invalid Parameter", "maskSize");
            if (dst == null || dst.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData m_src = src as OcvImageData;
            OcvImageData m_dst = dst as OcvImageData;

            // Slices are filtered one after another, because MedianFilter already splits each
            // slice across numThread workers.
            for (int i = 0; i < m_src.OImage.Count; i++)
            {
                MedianFilter(m_src.OImage[i], m_dst.OImage[i], maskSize);
            }
        }

        /// <summary>
        /// メディアンフィルタ処理を行う
        /// TPによる高速ソート、HGによる高速ソート、並列処理を導入
        /// </summary>
        private unsafe void MedianFilter(IplImage src, IplImage dst, int maskSize)
        {
            // Computes a constant-time-per-pixel median: pixels are replaced by their global rank,
            // and each window's median rank is found in a three-level histogram, then mapped back
            // to a value through the sorted array.
            if (src == null || src.Depth != BitDepth.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Depth != BitDepth.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            // For maskSize 5: r = 2, med = 5, cmp = 12. The window holds 25 pixels, and the median
            // is the one whose running count first exceeds 12, the 13th smallest.
            int r = (maskSize - 1) / 2;
            int med = 2 * r + 1;
            int cmp = 2 * (r * r + r);

            // Returns the mirror-padded slice as (x, y, value) entries, one per padded pixel.
            ImageValue[] srcVal = GetImageValue(src, r);      // img4_en_asc
            // After sorting, an entry's index is its rank. Ties end up in arbitrary order, but
            // tied entries share one value, so the chosen median value is the same.
            Array.Sort(srcVal, (x, y) => x.value.CompareTo(y.value));

            // Padded by r on every side, so any window centred on a real pixel lies fully inside;
            // each 4-byte element will hold a rank.
            IplImage ordIm = Cv.CreateImage(new CvSize(src.Width + 2 * r, src.Height + 2 * r), BitDepth.S32, 1);  // img2_ord
            // Fills ordIm with ranks. srcVal stays alive because rank → value lookup happens
            // later.
            GenerateOrdinalImage(srcVal, ordIm);
            int ordWidthStep = ordIm.WidthStep;
            int ordWidth = ordIm.Width;
            int ordHeight = ordIm.Height;
            byte* ordImgPtr = ordIm.ImageDataPtr;

            int dstWidthStep = dst.WidthStep;
            int dstWidth = dst.Width;
            int dstHeight = dst.Height;
            byte* dstImgPtr = dst.ImageDataPtr;

            // Each of the numThread workers owns a horizontal band of output rows and its own
            // histogram, so workers never share mutable state. They only write disjoint dst rows.
            ParallelFor(0, numThread, numThread, () => isStoping,
                threadID =>
                {
                    // For dstHeight 100 and numThread 4, thread 1 gets rows 25 to 49. Integer
                    // division makes the bands cover every row exactly once.
                    int StartY = dstHeight * threadID / numThread;
                    int EndY = dstHeight * (threadID + 1) / numThread;

                    // (2)横方向ヒストグラムの推定処理を行う
                    HierarichicalHG hg = new HierarichicalHG(ordWidth * ordHeight);

                    byte* ptrEX;
                    
                    // Seeds the histogram with the first med - 1 ordinal rows of the band,
                    // restricted to med - 1 columns, leaving one row and one column for the main
                    // loop to add.
                    ptrEX = ordImgPtr + StartY * ordWidthStep;
                    // Even rows are swept left to right and odd rows right to left. The seed block
                    // is therefore placed at the left edge for an even start row and at the right
                    // edge, columns dstWidth to ordWidth, for an odd one.
                    if (StartY % 2 == 0)
                    {
                        for (int j = 0; j < med - 1; j++)
                        {
                            hg.AddX(ptrEX, 0, med - 1);
                            ptrEX += ordWidthStep;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < med - 1; j++)
                        {
                            hg.AddX(ptrEX, dstWidth, ordWidth);
                            ptrEX += ordWidthStep;
                        }
                    }

                    byte* ptrRS;
                    // Points at the first output row of this thread's band; it advances one dst
                    // row per iteration.
                    ptrRS = dstImgPtr + StartY * dstWidthStep;


                    // (3)順方向および逆方向の走査によるメディアン処理と，ヒストグラム ジャンプ処理を行う．
                    for (int j = StartY; j < EndY; j++)
                    {
                        // Output is written as floats. Column i of dst corresponds to the window
                        // whose top-left ordinal pixel is (i, j).
                        float* resultptr = (float*)ptrRS;

                        // The histogram now covers ordinal rows j+1 to j+med-1 (an odd row ends
                        // with j+1 to j+med-1 at the left columns). Adding row med-1+j completes
                        // the med rows for this output row.
                        if (j % 2 == 0)
                        {
                            ptrEX = ordImgPtr + (med - 1 + j) * ordWidthStep;
                            hg.AddX(ptrEX, 0, med - 1);
                            for (int i = 0; i < dstWidth; i++)
                            {
                                // Adds the column that enters on the right (ordinal column
                                // med-1+i, 4 bytes per rank), making the window a full med × med
                                // square.
                                ptrEX = ordImgPtr + j * ordWidthStep + (med - 1 + i) * 4;
                                hg.AddY(ptrEX, ordWidthStep, 0, med);
                                // s1 counts ranks at or below the bucket being examined. s2 and s3
                                // become the top and middle bytes of the median rank.
                                int s1 = 0, s2 = 0, s3 = 0;
                                // Scans the top-byte buckets until the running count would pass
                                // cmp; s2 is the first bucket that does, and s1 is rolled back to
                                // the count before it.
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    s1 += hg.HGcoarse0[idx];
                                    if (s1 > cmp)
                                    {
                                        s1 -= hg.HGcoarse0[idx];
                                        break;
                                    }
                                    else
                                        ++s2;
                                }
                                // Within top bucket s2, scans the middle-byte buckets the same way
                                // to find s3.
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    s1 += hg.HGcoarse1[s2, idx];
                                    if (s1 > cmp)
                                    {
                                        s1 -= hg.HGcoarse1[s2, idx];
                                        break;
                                    }
                                    else
                                        ++s3;
                                }
                                // Ranks fit in three bytes because GetImageValue caps the padded
                                // pixel count at 2^24. idx2 starts at the first rank whose top two
                                // bytes are s2 and s3.
                                int idx2 = (s2 << 16) + (s3 << 8);
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    // Each set fine flag is one rank present in the window. The
                                    // flag that takes the count past cmp is the median rank.
                                    if (hg.HGfine[idx2])
                                    {
                                        s1++;
                                        if (s1 > cmp)
                                        {
                                            // srcVal is sorted ascending, so the entry at index
                                            // idx2 holds the pixel value of that rank.
                                            float tempdouble = srcVal[idx2].value;
                                            resultptr[i] = tempdouble;
                                            break;
                                        }
                                    }
                                    idx2++;
                                }
                                // Removes the leftmost column of the window (ordinal column i),
                                // leaving med - 1 columns ready for the next step.
                                ptrEX = ordImgPtr + j * ordWidthStep + i * 4;
                                hg.SubY(ptrEX, ordWidthStep, 0, med);
                            }
                            // After the last column, columns dstWidth to ordWidth remain. Dropping
                            // row j's part of them leaves an (med-1) × (med-1) block at the right
                            // edge, where the next, odd, row starts.
                            ptrEX = ordImgPtr + j * ordWidthStep;
                            hg.SubX(ptrEX, dstWidth, ordWidth);
                        }
                        else
                        {
                            ptrEX = ordImgPtr + (med - 1 + j) * ordWidthStep;
                            // Mirrors the even case: completes the right-edge block with row
                            // med-1+j, then sweeps leftward.
                            hg.AddX(ptrEX, dstWidth, ordWidth);
                            for (int i = dstWidth - 1; i >= 0; i--)
                            {
                                // Going right to left, the entering column is ordinal column i,
                                // the window's left edge.
                                ptrEX = ordImgPtr + j * ordWidthStep + i * 4;
                                hg.AddY(ptrEX, ordWidthStep, 0, med);
                                int s1 = 0, s2 = 0, s3 = 0;
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    s1 += hg.HGcoarse0[idx];
                                    if (s1 > cmp)
                                    {
                                        s1 -= hg.HGcoarse0[idx];
                                        break;
                                    }
                                    else
                                        ++s2;
                                }
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    s1 += hg.HGcoarse1[s2, idx];
                                    if (s1 > cmp)
                                    {
                                        s1 -= hg.HGcoarse1[s2, idx];
                                        break;
                                    }
                                    else
                                        ++s3;
                                }
                                int idx2 = (s2 << 16) + (s3 << 8);
                                for (int idx = 0; idx < 256; ++idx)
                                {
                                    if (hg.HGfine[idx2])
                                    {
                                        s1++;
                                        if (s1 > cmp)
                                        {
                                            float tempdouble = srcVal[idx2].value;
                                            resultptr[i] = tempdouble;
                                            break;
                                        }
                                    }
                                    idx2++;
                                }
                                // Removes the window's right edge, ordinal column med-1+i, as the
                                // window moves left.
                                ptrEX = ordImgPtr + j * ordWidthStep + (med - 1 + i) * 4;
                                hg.SubY(ptrEX, ordWidthStep, 0, med);

                            }
                            // Leaves the left-edge block of rows j+1 onward for the following even
                            // row.
                            ptrEX = ordImgPtr + j * ordWidthStep;
                            hg.SubX(ptrEX, 0, med - 1);
                        }
                        ptrRS += dstWidthStep;
                    }
                });
            // Freed only after ParallelFor returns, since every worker reads through ordImgPtr.
            ordIm.Dispose();
        }

        /// <summary>
        /// Builds a (width+2r) × (height+2r) array in row-major order. Each entry records its
        /// padded coordinates and a value mirrored from the nearest edge, edge pixel included.
        /// </summary>
        unsafe private ImageValue[] GetImageValue(IplImage img, int r)
        {
            // Keeps the padded pixel count within 2^24, the limit of the three-byte rank split in
            // MedianFilter.
            if ((long)(img.Width + 2 * r) * (long)(img.Height + 2 * r) > (long)1024 * 1024 * 16)
                throw new ArgumentException("Invalid Parameter (Size Over)", "img, r");

            int wd = img.Width;
            int wdstep = img.WidthStep;
            int ht = img.Height;
            byte* ptr = img.ImageDataPtr;

            int newW = wd + 2 * r;
            // Indexed as y * newW + x. The interior is filled first because the border steps copy
            // from it.
            ImageValue[] pos = new ImageValue[((long)newW * (long)(ht + 2 * r))];
            int offset = newW * r;
            //画像コピー
            for (int j = r; j < ht + r; j++)
            {
                float* ptr_f = (float*)ptr;
                // Starts r entries into padded row j, where the image's first pixel belongs.
                // offset advances one padded row per source row.
                int newp = offset + r;
                for (int i = r; i < wd + r; i++)
                {
                    pos[newp].x = i;
                    pos[newp].y = j;
                    pos[newp].value = ptr_f[i - r];
                    newp++;
                }
                ptr += wdstep;
                offset += newW;
            }
            //左右の画素を埋める処理
            offset = newW * r;
            // Left and right borders are filled for interior rows only. The top and bottom steps
            // then copy whole padded rows, which fills the corners.
            for (int j = r; j < ht + r; j++)
            {
                int l_ptr = offset;
                int r_ptr = offset + wd + r;
                for (int i = 0; i < r; i++)
                {
                    int n;
                    float tempf;

                    // Left column i takes source column r-1-i. For r = 2, column 0 gets source
                    // column 1 and column 1 gets source column 0, giving 1 0 | 0 1 2. Min clamps
                    // when the image is narrower than r.
                    n = Math.Min(r - 1 - i, wd - 1);
                    tempf = pos[offset + n + r].value;
                    pos[l_ptr].x = i;
                    pos[l_ptr].y = j;
                    pos[l_ptr].value = tempf;
                    l_ptr++;

                    // Right padding column i takes source column wd-1-i, mirroring the last
                    // columns outward. Max keeps the index at 0 or above for narrow images.
                    n = Math.Max(wd - 1 - i, 0);
                    tempf = pos[offset + n + r].value;
                    pos[r_ptr].x = i + wd + r;
                    pos[r_ptr].y = j;
                    pos[r_ptr].value = tempf;
                    r_ptr++;
                }
                offset += newW;
            }
            //上下の画素を埋める処理
            int u_ptr = 0;
            // The first bottom padding row, placed immediately after the last interior row.
            int d_ptr = newW * (ht + r);
            for (int j = 0; j < r; j++)
            {
                int n;
                float tempf;

                // Top row j copies interior row r-1-j and bottom row j copies interior row ht-1-j,
                // both full padded width including the already-filled side columns.
                n = Math.Min(r - 1 - j, ht - 1);
                int u_src = newW * (n + r);
                n = Math.Max(ht - 1 - j, 0);
                int d_src = newW * (n + r);
                for (int i = 0; i < newW; i++)
                {
                    tempf = pos[u_src].value;
                    pos[u_ptr].x = i;
                    pos[u_ptr].y = j;
                    pos[u_ptr].value = tempf;
                    u_src++;
                    u_ptr++;

                    tempf = pos[d_src].value;
                    pos[d_ptr].x = i;
                    pos[d_ptr].y = j + ht + r;
                    pos[d_ptr].value = tempf;
                    d_src++;
                    d_ptr++;
                }
            }
            return pos;
        }


        /// <summary>
        /// Writes each sorted entry's index into ordIm at that entry's (x, y). Every padded
        /// coordinate appears exactly once, so every pixel receives a distinct rank.
        /// </summary>
        unsafe private void GenerateOrdinalImage(ImageValue[] val, IplImage img)
        {
            int wdstep = img.WidthStep;
            byte* ptr = img.ImageDataPtr;
            for (int i = 0; i < val.Length; i++)
            {
                int n = val[i].x;
                int j = val[i].y;
                int* ptr_int = (int*)(ptr + j * wdstep);

                // ordIm's width equals the padded width, so the x stored by GetImageValue is a
                // valid column.
                ptr_int[n] = i;
            }
        }

        /// <summary>
        ///  (NI Visionの "Threshold""Truncate"と同様)
        /// </summary>
        public IImageData ThresholdTruncation(IImageData src, double threshold)
        {
            // Allocates an F32 result the size of src. On abort it is released before the
            // exception is passed on.
            IImageData dst = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                ThresholdTruncation(src, threshold, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Clips each slice in parallel. Values above threshold become threshold and the rest are
        /// unchanged, per OpenCV's truncate mode. The 255 maximum plays no part in this mode.
        /// </summary>
        public void ThresholdTruncation(IImageData src, double threshold, IImageData dst)
        {
            if (src == null || src.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.Trunc); });

        }


        /// <summary>
        /// （NI Visionの "Threshold""To Zero"と同様)
        /// </summary>
        public IImageData ThresholdToZero(IImageData src, double threshold)
        {
            // Same allocate-then-fill pattern as ThresholdTruncation.
            IImageData dst = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                ThresholdToZero(src, threshold, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// In parallel per slice, OpenCV's to-zero mode keeps values above threshold and sets all
        /// others to 0. The 255 argument is not used by this mode.
        /// </summary>
        public void ThresholdToZero(IImageData src, double threshold, IImageData dst)
        {
            if (src == null || src.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255, ThresholdType.ToZero); });
        }

        /// <summary>
        /// ご指定いただいたマスクサイズによって、画像ボケよってボケた画像の輝度値を帳消しにするような正規化処理。
        /// </summary>
        public IImageData NormalizeImage(IImageData src, int maskSize)
        {
            // Allocates the result and releases it on abort, like the other wrappers.
            IImageData dst = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                NormalizeImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// Applies the same argument rules as the filters; maskSize sets both the Gaussian blur and
        /// the erosion/dilation neighbourhoods.
        /// </summary>
        public void NormalizeImage(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if ((maskSize % 2 == 0) || (maskSize < 3) || (maskSize > 1001))
                throw new ArgumentException("Invalid Parameter", "maskSize");
            if (dst == null || dst.Type != ImageData.ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "dst");

            // Seven full-size F32 temporaries are allocated up front. Each is released as soon as
            // no later step reads it.
            IImageData nr_image_blur = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_abs = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_abs_max = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_abs_min = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_add = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_add_max = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            IImageData nr_image_div = CreateIImageData(ImageData.ImageType.F32, src.Width, src.Height, src.NumImages);
            // Subtracting the blurred image from src leaves the detail that the blur removed.
            Gaussian(src, maskSize, nr_image_blur);
            SubImage(src, nr_image_blur, nr_image_abs);
            ReleaseIImageData(nr_image_blur);
            // The difference is divided by src itself, giving a value relative to the local
            // brightness.
            DivImage(nr_image_abs, src, nr_image_add);
            // Erosion and dilation of the ratio give its neighbourhood minimum and the
            // DilationImage counterpart over the same square mask.
            ErosionImage(nr_image_add, maskSize, nr_image_abs_min);
            DilationImage(nr_image_add, maskSize, nr_image_abs_max);
            // nr_image_abs is reused here: its earlier contents were consumed at the DivImage call
            // above.
            SubImage(nr_image_abs_max, nr_image_abs_min, nr_image_abs);
            SubImage(nr_image_add, nr_image_abs_min, nr_image_add_max);
            ReleaseIImageData(nr_image_abs_max);
            ReleaseIImageData(nr_image_abs_min);
            // The ratio's offset from its local minimum is divided by the spread between the two
            // neighbourhood results.
            DivImage(nr_image_add_max, nr_image_abs, nr_image_div);
            ReleaseIImageData(nr_image_abs);
            ReleaseIImageData(nr_image_add_max);
            // The local rescaled value is multiplied by 256 into dst.
            MulSImage(nr_image_div, 256, dst);
            ReleaseIImageData(nr_image_add);
            ReleaseIImageData(nr_image_div);
        }


        /// <summary>
        /// 絶対方向の相互相関（Cross-Correlation）と同様。
        /// Cross-Correlationとはパターンマッチングの手法です。
        /// Cross-Correlation は直交する方向と斜め方向の相関を計算できるといった特徴があります。
        /// </summary>
        Point3D CalculateCrossCorrelation(CvMat src1, CvMat src2)
        {
            // Estimates the shift between two float matrices. It zero-pads both to a fast DFT
            // size, multiplies the first spectrum by the conjugate of the second, inverts the
            // product and takes the peak position.
            CvMat corr = null;
            CvMat dft1 = null;
            CvMat dft2 = null;

            // The peak is unwrapped into a signed displacement, with negative shifts represented
            // as offsets from the end.
            int dx, dy;     //Circshift後の変位量

            try
            {
                //相関計算用画像 相関したときの領域を確保
                int w = src1.Rows + src2.Rows - 1;
                // The full linear correlation spans rows1 + rows2 - 1 by cols1 + cols2 - 1, so
                // padding to at least this size stops wrapped lags from overlapping.
                int h = src1.Cols + src2.Cols - 1;
                corr = Cv.CreateMat(w, h, MatrixType.F32C1);

                //dftの高速化
                int mw = Cv.GetOptimalDFTSize(w);
                // GetOptimalDFTSize rounds up to a size with small prime factors, so both
                // transforms run fast.
                int mh = Cv.GetOptimalDFTSize(h);
                dft1 = Cv.CreateMat(mw, mh, MatrixType.F32C1);
                dft2 = Cv.CreateMat(mw, mh, MatrixType.F32C1);

                // The two forward transforms write separate buffers, so they can run at the same
                // time.
                Parallel.Invoke(
                    () => DFT(src1, dft1),
                    () => DFT(src2, dft2));

                //スペクトラム
                Cv.MulSpectrums(dft1, dft2, dft1, MulSpectrumsFlag.ConjB);

                //逆変換
                IDFT(dft1, corr, src1, src2);

                //最大位置検索
                CvPoint Point, Point2;
                // Point2 receives the location of the maximum, which is the best alignment.
                Cv.MinMaxLoc(corr, out Point, out Point2);

                // Columns below src1.Cols are non-negative lags. Higher columns hold negative
                // lags: with both widths 100, corr has 199 columns, so a peak at X = 195 gives dx
                // = -4.
                dx = Point2.X < src1.Cols ? (Point2.X) : (Point2.X - corr.Cols);
                dy = Point2.Y < src1.Rows ? (Point2.Y) : (Point2.Y - corr.Rows);
                return new Point3D(dx, dy, 0);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released in the finally block, so the native matrices are freed on success and
                // on exceptions.
                Cv.ReleaseMat(corr);
                Cv.ReleaseMat(dft1);
                Cv.ReleaseMat(dft2);
            }

        }
        //CvMatをDFTする
        void DFT(CvMat src, CvMat dst)
        {
            // Places src in the top-left corner of the larger dst buffer and transforms dst in
            // place.
            CvMat tmp;

            // 画像領域をコピーして
            Cv.GetSubRect(dst, out tmp, new CvRect(0, 0, src.Cols, src.Rows));
            Cv.Copy(src, tmp);

            // 余りの画像変換領域があれば 0 クリア
            if (dst.Cols > src.Cols)
            {
                // Only the columns right of src inside src's rows are zeroed. Rows below src.Rows
                // are excluded by the nonzeroRows argument of the transform instead.
                Cv.GetSubRect(dst, out tmp, new CvRect(src.Cols, 0, dst.Cols - src.Cols, src.Rows));
                Cv.Zero(tmp);
            }
            // Passing src.Rows tells OpenCV that later input rows are zero, so their uncleared
            // contents do not affect the spectrum.
            Cv.DFT(dst, dst, DFTFlag.None, src.Rows);
        }

        /// <summary>
        /// Inverts the product spectrum in place and copies its four corner regions into dst, so
        /// circularly wrapped negative lags follow the non-negative ones.
        /// </summary>
        void IDFT(CvMat src, CvMat dst, CvMat src1, CvMat src2)
        {
            Cv.DFT(src, src, DFTFlag.InverseScale);

            // s1size holds the non-negative lag extent (src1 columns, rows); s2size holds the
            // negative lag extent (src2 size minus 1). ssize is where the negative lags start at
            // the end of the padded buffer.
            int[] s1size = new[] { src1.Width, src1.Height };
            int[] s2size = new[] { src2.Width - 1, src2.Height - 1 };
            int[] ssize = new[] { src.Width - s2size[0], src.Height - s2size[1] };

            //領域ごとにコピー
            //(++)
            CvMat tmp, tmp2;
            // Copies the non-negative lags in both axes unchanged to the top-left of dst.
            Cv.GetSubRect(src, out tmp, new CvRect(0, 0, s1size[0], s1size[1]));
            Cv.GetSubRect(dst, out tmp2, new CvRect(0, 0, s1size[0], s1size[1]));
            Cv.Copy(tmp, tmp2);
            // (-+)
            if (s2size[0] > 0)
            {
                // Copies negative x lags from the right end of the buffer to just after the
                // non-negative ones. It is skipped when src2 is one column wide.
                Cv.GetSubRect(src, out tmp, new CvRect(ssize[0], 0, s2size[0], s1size[1]));
                Cv.GetSubRect(dst, out tmp2, new CvRect(s1size[0], 0, s2size[0], s1size[1]));
                Cv.Copy(tmp, tmp2);
            }
            // (+-)
            if (s2size[1] > 0)
            {
                // Handles negative y lags the same way, and then the corner where both lags are
                // negative.
                Cv.GetSubRect(src, out tmp, new CvRect(0, ssize[1], s1size[0], s2size[1]));
                Cv.GetSubRect(dst, out tmp2, new CvRect(0, s1size[1], s1size[0], s2size[1]));
                Cv.Copy(tmp, tmp2);
                // (- -)
                if (s2size[0] > 0)
                {
                    Cv.GetSubRect(src, out tmp, new CvRect(ssize[0], ssize[1], s2size[0], s2size[1]));
                    Cv.GetSubRect(dst, out tmp2, new CvRect(s1size[0], s1size[1], s2size[0], s2size[1]));
                    Cv.Copy(tmp, tmp2);
                }
            }
        }



        /// <summary>
        /// Converts both 16-bit images to float matrices, then measures their shift with the CvMat
        /// overload.
        /// </summary>
        public Point3D CalculateCrossCorrelation(YCVImage src1, YCVImage src2)
        {
            CvMat cvMat1 = null;
            CvMat cvMat2 = null;

            try
            {
                //CvMatに変換
                cvMat1 = ConvertYCVImageToCvMat(src1, src1.Width, src1.Height);
                cvMat2 = ConvertYCVImageToCvMat(src2, src2.Width, src2.Height);

                return CalculateCrossCorrelation(cvMat1, cvMat2);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Both converted matrices are released in the finally block, whether or not the
                // correlation succeeds.
                Cv.ReleaseMat(cvMat1);
                Cv.ReleaseMat(cvMat2);
            }
        }

        /// <summary>
        /// Returns one shift per slice, in slice order, pairing slice i of stack1 with slice i of
        /// stack2. stack2 needs at least as many slices as stack1.
        /// </summary>
        public List<Point3D> CalculatieCrossCorrelationSlices(ImageStack<YCVImage> stack1, ImageStack<YCVImage> stack2)
        {
            List<Point3D> res = new List<Point3D>();
            for (int i = 0; i < stack1.Count; ++i)
            {
                res.Add(CalculateCrossCorrelation(stack1[i], stack2[i]));
            }
            return res;
        }
        //ushortからfloatにキャストしながらcvMatに格納する
         unsafe CvMat ConvertYCVImageToCvMat(YCVImage src, int width, int height)
        {
            // The caller owns the returned height × width float matrix.
            CvMat retMat = Cv.CreateMat(height, width, MatrixType.F32C1);

            // Source rows are src.Width ushort elements long, with no padding between them;
            // destination rows advance by the matrix step in bytes.
            int srcStride = src.Width;
            int dstStep = retMat.Step;
            // Pinning stops the garbage collector from moving src.data while it is read through a
            // raw pointer. The handle is freed after the copy.
            GCHandle gcHandle = GCHandle.Alloc(src.data, GCHandleType.Pinned);
            ushort* ptr = (ushort*)gcHandle.AddrOfPinnedObject().ToPointer();
            byte* retMatPtr = (byte*)retMat.Data.ToPointer() ;


            for (int y = 0; y < retMat.Rows; ++y)
            {
                var ush = ptr;
                var ptr_float = (float*)retMatPtr;
                for (int x = 0; x < retMat.Cols; ++x)
                {
                    *ptr_float = *ush;
                    // Each ushort is widened to float, so every 16-bit value is kept exactly.
                    ush += 1;
                    ptr_float += 1;
                }
                ptr += srcStride;
                retMatPtr  += dstStep;
            }
            gcHandle.Free();
            return retMat;
        }



        /// <summary>
        /// 畳込み
        /// </summary>
        public Point3D Convolve(IImageData src1, IImageData src2)
        {
            // Measures one shift shared by all slices. Each slice pair is processed the same way
            // as the correlation above, and the peak positions are averaged.
            int src1_w = src1.Width;
            int src1_h = src1.Height;
            int src2_w = src2.Width;
            int src2_h = src2.Height;
            //src1,2とも画像が16bitだけど、畳み込みを行うとなぜか32bitになる
            IImageData dst = CreateIImageData(ImageData.ImageType.F32, src1_w + src2_w - 1, src1_h + src2_h - 1, src1.NumImages);

            // dst is used only to hold each slice's result while the peak is searched, and is
            // released before returning.
            OcvImageData m_src1 = src1 as OcvImageData;
            OcvImageData m_src2 = src2 as OcvImageData;
            OcvImageData m_dst = dst as OcvImageData;

            // One peak position per slice, sized from src1's slice count.
            int[] max_x = new int[src1.NumImages];
            int[] max_y = new int[src1.NumImages];

            for (int i = 0; i < m_src1.OImage.Count; ++i)
            {
                // The padded DFT size depends only on the image sizes, so it is the same for every
                // slice.
                int h = Cv.GetOptimalDFTSize(src1_h + src2_h - 1);
                int w = Cv.GetOptimalDFTSize(src1_w + src2_w - 1);
                CvMat pA = Cv.CreateMat(h, w, MatrixType.F32C1);
                CvMat pB = Cv.CreateMat(h, w, MatrixType.F32C1);
                CvMat pC;
                Cv.GetSubRect(pA, out pC, new CvRect(0, 0, src1_w, src1_h));
                Cv.Copy(m_src1.OImage[i], pC);
                // Zeroes the columns right of the copied slice in its rows. Rows below are
                // excluded by the nonzeroRows argument src1_h of the next transform.
                Cv.GetSubRect(pA, out pC, new CvRect(src1_w, 0, pA.Cols - src1_w, src1_h));
                Cv.Zero(pC);
                // Both forward transforms scale their output. Scaling changes the magnitude of the
                // result but not where the maximum is.
                Cv.DFT(pA, pA, DFTFlag.Scale, src1_h);
                Cv.GetSubRect(pB, out pC, new CvRect(0, 0, src2_w, src2_h));
                Cv.Copy(m_src2.OImage[i], pC);
                Cv.GetSubRect(pB, out pC, new CvRect(src2_w, 0, pB.Cols - src2_w, src2_h));
                Cv.Zero(pC);
                Cv.DFT(pB, pB, DFTFlag.Scale, src2_h);
                // The first spectrum is multiplied by the conjugate of the second.
                Cv.MulSpectrums(pA, pB, pA, MulSpectrumsFlag.ConjB);
                // The last argument limits the inverse to the output rows that are later copied.
                Cv.DFT(pA, pA, DFTFlag.InverseScale, m_dst.OImage[i].Height);

                // Copies only the top-left region, the size of dst, with no rearrangement of
                // wrapped lags.
                Cv.GetSubRect(pA, out pC, new CvRect(0, 0, m_dst.OImage[i].Width, m_dst.OImage[i].Height));
                Cv.Copy(pC, m_dst.OImage[i]);
                Cv.ReleaseMat(pA);
                Cv.ReleaseMat(pB);


                CvPoint min_loc;
                CvPoint max_loc;
                Cv.MinMaxLoc(m_dst.OImage[i], out min_loc, out max_loc);
                max_x[i] = max_loc.X;
                max_y[i] = max_loc.Y;
            }

            // Averages the peaks and truncates toward zero. Peaks at X 10, 11 and 11 give sx = 10.
            int sx = (int)max_x.Average();
            int sy = (int)max_y.Average();
            int sz = 0;
            // Peaks at or beyond the first image's extent are turned into negative shifts by
            // subtracting dst's size.
            if (sx >= src1_w) sx = sx - dst.Width;
            if (sy >= src1_h) sy = sy - dst.Height;

            // Only the averaged shift is returned, with z always 0.
            ReleaseIImageData(dst);

            return new Point3D(sx, sy, sz);
        }


        /// <summary>
        /// 畳込み
        /// </summary>
        public IplImage Convolve2(IplImage src1, IplImage src2)
        {
            // Transforms two single images the same way as Convolve, but returns the top-left
            // (w1+w2-1) × (h1+h2-1) region of the inverse instead of a peak.
            int src1_w = src1.Width;
            int src1_h = src1.Height;
            int src2_w = src2.Width;
            int src2_h = src2.Height;
            // The caller owns this F32 image and must release it.
            IplImage ret_img = Cv.CreateImage(new CvSize(src1_w + src2_w - 1, src1_h + src2_h - 1), BitDepth.F32, 1);

            // Padding to optimal DFT sizes at least as large as the full result keeps wrapped lags
            // from overlapping it.
            int h = Cv.GetOptimalDFTSize(src1_h + src2_h - 1);
            int w = Cv.GetOptimalDFTSize(src1_w + src2_w - 1);
            CvMat pA = Cv.CreateMat(h, w, MatrixType.F32C1);
            CvMat pB = Cv.CreateMat(h, w, MatrixType.F32C1);
            CvMat pC;
            Cv.GetSubRect(pA, out pC, new CvRect(0, 0, src1_w, src1_h));
            Cv.Copy(src1, pC);
            Cv.GetSubRect(pA, out pC, new CvRect(src1_w, 0, pA.Cols - src1_w, src1_h));
            Cv.Zero(pC);
            Cv.DFT(pA, pA, DFTFlag.Scale, src1_h);
            Cv.GetSubRect(pB, out pC, new CvRect(0, 0, src2_w, src2_h));
            Cv.Copy(src2, pC);
            Cv.GetSubRect(pB, out pC, new CvRect(src2_w, 0, pB.Cols - src2_w, src2_h));
            Cv.Zero(pC);
            Cv.DFT(pB, pB, DFTFlag.Scale, src2_h);
            // The first spectrum is multiplied by the conjugate of the second, as in Convolve.
            Cv.MulSpectrums(pA, pB, pA, MulSpectrumsFlag.ConjB);
            Cv.DFT(pA, pA, DFTFlag.InverseScale, ret_img.Height);
            Cv.GetSubRect(pA, out pC, new CvRect(0, 0, ret_img.Width, ret_img.Height));
            Cv.Copy(pC, ret_img);

            // The padded work matrices are released, and only the copied region survives in
            // ret_img.
            Cv.ReleaseMat(pA);
            Cv.ReleaseMat(pB);
            return ret_img;
        }




    }


}
