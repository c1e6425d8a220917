/*
 * Provides frequency-domain local phase filtering, convolution, signed logarithmic scaling, Hough
 * circle detection and fixed or Otsu thresholding over float images. Each public operation checks
 * its IImageData arguments, treats them as OcvImageData, and hands each entry of their OImage list
 * to a private _Main routine through ParallelFor, together with numThread and the isStoping flag.
 * The overloads that return a result allocate the destination first, and release it and rethrow if
 * an AbortedException escapes. Several routines read and write pixel buffers directly through
 * unsafe pointers, treating every row as 32-bit floats whose stride is WidthStep / 4.
 */
using System;
using System.Linq;
using OpenCvSharp;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// ImageProcessor class
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// LocalPhaseFilter Main
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="alpfa">alpfa parameter</param>
        /// <param name="beta">beta parameter</param>
        /// <param name="dst">destination</param>
        private void LocalPhaseFilter_Main(IplImage src, double alpfa, double beta, IplImage dst)
        {
            // The method runs one frequency-domain pipeline: the spectrum of the boundary-extended
            // image is scaled by the real part of the kernel spectrum, then three inverse
            // transforms give h (plain), h1 (x pass) and h2 (y pass). CalcLocalPhase turns h1 and
            // h2 into dst. Each inverse result is cut back to the source width and height, so dst
            // must be a single-channel float image of that size.
            int width = src.Width;
            int height = src.Height;
            int widthStep = src.WidthStep;
            //add oddboundary to avoid discontinious problem
            IplImage oddImage = MakeImageWithOddBoundaryCondition(src, width, height);
            //Calculate DFT
            CvMat dftImage = dft(oddImage);
            // Every later buffer and kernel is built at the spectrum's size so that Cv.Mul can
            // combine them element by element.
            int dftWidth = dftImage.Width;
            int dftHeight = dftImage.Height;
            //Divide input image into Real part and Imaginary part
            IplImage dftR = Cv.CreateImage(new CvSize(dftWidth, dftHeight), BitDepth.F32, 1);
            IplImage dftI = Cv.CreateImage(new CvSize(dftWidth, dftHeight), BitDepth.F32, 1);
            // The real and imaginary planes are kept separately because the x and y passes both
            // need the filtered imaginary plane unchanged.
            Cv.Split(dftImage, dftR, dftI, null, null);
            // The extended image is needed only as input to the forward transform.
            oddImage.Dispose();

            //create MB kernel
            CvMat MBKernel = CreateMellorBradyKernelAndIFFTShift(dftWidth, dftHeight, alpfa, beta);
            //DFT of MB kernel
            CvMat MBImage = DFT(MBKernel);
            // The kernel spectrum is split so that its real plane can act as a per-frequency gain.
            int MBWidth = MBImage.Width;
            int MBHeight = MBImage.Height;
            //Divide MB into Real part and Imaginary part
            IplImage MBR = Cv.CreateImage(new CvSize(MBWidth, MBHeight), BitDepth.F32, 1);
            IplImage MBI = Cv.CreateImage(new CvSize(MBWidth, MBHeight), BitDepth.F32, 1);
            Cv.Split(MBImage, MBR, MBI, null, null);
            // Only MBR carries on from here, and MBI survives only as a scratch buffer.
            MBImage.Dispose();
            MBKernel.Dispose();

            //Re(DFTed image)
            Cv.Mul(dftR, MBR, dftR);
            //Im(DFTed image)
            Cv.Mul(dftI, MBR, dftI);
            // Both planes are now scaled by the same real gain, so MBR is no longer needed.
            MBR.Dispose();

            //Merge DFT image
            Cv.Merge(dftR, dftI, null, null, dftImage);
            //Calc Inverse DFT
            IplImage iDft1 = idft(dftImage);
            //Clip image
            IplImage h = ClipImage(iDft1, width, height);
            // ClipImage copies the data it needs, so the full inverse result can be disposed at
            // once.
            iDft1.Dispose();

            //Create odd x kernel
            CvMat h1k = CreateQuadratureOddXKernelAndIFFTShift(dftWidth, dftHeight);
            // Writes into MBI, whose kernel values are not needed, so no extra buffer is
            // needed. dftR and dftI keep the filtered spectrum for the y pass below.
            Cv.Mul(dftI, h1k, MBI);
            // The spectrum sent to idft keeps the filtered real plane and takes the filtered
            // imaginary plane multiplied by x / r as its imaginary part.
            h1k.Dispose();
            //Merge DFT image
            Cv.Merge(dftR, MBI, null, null, dftImage);
            //Calc Inverse DFT
            IplImage iDft2 = idft(dftImage);
            //Clip image
            IplImage h1 = ClipImage(iDft2, width, height);
            iDft2.Dispose();
            
            //Create odd y kernel
            CvMat h2k = CreateQuadratureOddYKernelAndIFFTShift(dftWidth, dftHeight);
            // This pass matches the x pass but uses y / r. It reads dftI, which the x pass did not
            // change, and overwrites the scratch plane MBI again.
            Cv.Mul(dftI, h2k, MBI);
            h2k.Dispose();
            //Merge DFT image
            Cv.Merge(dftR, MBI, null, null, dftImage);
            //Calc Inverse DFT
            IplImage iDft3 = idft(dftImage);
            //Clip image
            IplImage h2 = ClipImage(iDft3, width, height);
            iDft3.Dispose();

            //Dispose
            dftR.Dispose();
            dftI.Dispose();
            // dftImage is reused as the merge target for all three inverse transforms, so it can
            // be released only after the last one.
            dftImage.Dispose();
            MBI.Dispose();

            //Calc local phase
            CalcLocalPhase(h1, h2, dst);

            //Dispose
            h.Dispose();
            // h, h1 and h2 are separate images allocated by ClipImage and are released here.
            h1.Dispose();
            h2.Dispose();
        }

        /// <summary>
        /// Builds a real filter of the spectrum's size, already laid out with the zero coordinate
        /// at index [0,0]. For each cell at distance d from the origin, h = 1 / d^(alpha + 2*beta)
        /// and Ph = 1 / d^(alpha + beta). Each is scaled to sum to 1, and the result is h minus Ph.
        /// The origin cell stays 0 in both.
        /// </summary>
        private CvMat CreateMellorBradyKernelAndIFFTShift(int maskSizeX, int maskSizeY, double alpha, double beta)
        {
            CvMat h = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
            CvMat Ph = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
            h.SetZero();
            Ph.SetZero();

            // With order fixed at 1, alpha = 1 and beta = 1 give pwH = 3 and pwPh = 2.
            int order = 1;

            //Matrix center
            int cx = maskSizeX / 2;
            int cy = maskSizeY / 2;

            //Filter parameter
            double pwH = alpha + beta * (order + 1);
            double pwPh = alpha + beta * order;

            //Total sum
            float sumH = 0.0f;
            float sumPh = 0.0f;

            for (int j = 0; j < maskSizeY; j++)
            {
                // Indices in the second half wrap to negative coordinates. For maskSizeY = 8, j =
                // 0..3 gives y = 0..3 and j = 4..7 gives y = -4..-1, so the origin sits at row 0
                // and no shift is needed later.
                int y = j < maskSizeY / 2 ? j : -(maskSizeY - j);
                for (int i = 0; i < maskSizeX; i++)
                {
                    int x = i < maskSizeX / 2 ? i : -(maskSizeX - i);
                    float calcH = 0.0f;
                    float calcPH = 0.0f;

                    //Calc only except center
                    if (x != 0 || y != 0)
                    {
                        // With a zero exponent every non-origin cell gets 1, which avoids
                        // computing Math.Pow with exponent 0.
                        double d = Math.Sqrt(x * x + y * y);
                        //H(u,v)
                        calcH = pwH == 0 ? 1.0f : (float)(1.0 / Math.Pow(d, pwH));
                        //P_H(u,v)
                        calcPH = pwPh == 0 ? 1.0f : (float)(1.0 / Math.Pow(d, pwPh));
                    }
                    //Set value
                    h[j, i] = calcH;
                    Ph[j, i] = calcPH;
                    //Sum value
                    sumH += calcH;
                    sumPh += calcPH;
                }
            }

            //Divide kernel by sum value;
            DivideKernel(h, maskSizeX, maskSizeY, sumH);
            // Normalising before the subtraction makes both parts sum to 1. If a sum is 0,
            // DivideKernel leaves that matrix unchanged.
            DivideKernel(Ph, maskSizeX, maskSizeY, sumPh);
            //Calcurate total kernel;
            CvMat kernel = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
            kernel.SetZero();
            for (int j = 0; j < maskSizeY; j++)
            {
                for (int i = 0; i < maskSizeX; i++)
                {
                    // Because the two normalised parts each sum to 1, the kernel entries sum to
                    // about 0.
                    float value = (float)(h[j, i] - Ph[j, i]);
                    kernel[j, i] = value;
                }
            }
            
            return kernel;
        }

        /// <summary>
        /// Fills each cell with x / r, the horizontal component of the unit direction from the
        /// wrapped origin. The origin cell is left at 0 so that no division by zero occurs.
        /// </summary>
        private CvMat CreateQuadratureOddXKernelAndIFFTShift(int maskSizeX, int maskSizeY)
        {
            CvMat kernel = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
            kernel.SetZero();
            //Matrix center
            int cx = maskSizeX / 2;
            int cy = maskSizeY / 2;
            for (int j = 0; j < maskSizeY; j++)
            {
                int y = j < maskSizeY / 2 ? j : -(maskSizeY - j);
                int y2 = y * y;
                for (int i = 0; i < maskSizeX; i++)
                {
                    int x = i < maskSizeX / 2 ? i : -(maskSizeX - i);
                    if (x != 0 || y != 0)
                    {
                        int x2 = x * x;
                        // For an 8 by 8 mask, the cell at i = 1, j = 7 has x = 1 and y = -1, so it
                        // holds 1 / sqrt(2), about 0.707.
                        kernel[j, i] = x / Math.Sqrt(x2 + y2);
                    }
                }
            }
            return kernel;
        }

        /// <summary>
        /// Same layout as the x kernel, but each cell holds y / r. The cell at i = 1, j = 7 of an 8
        /// by 8 mask holds about -0.707.
        /// </summary>
        private CvMat CreateQuadratureOddYKernelAndIFFTShift(int maskSizeX, int maskSizeY)
        {
            CvMat kernel = new CvMat(maskSizeY, maskSizeX, MatrixType.F32C1);
            kernel.SetZero();
            //Matrix center
            int cx = maskSizeX / 2;
            int cy = maskSizeY / 2;
            for (int j = 0; j < maskSizeY; j++)
            {
                int y = j < maskSizeY / 2 ? j : -(maskSizeY - j);
                int y2 = y * y;
                for (int i = 0; i < maskSizeX; i++)
                {
                    int x = i < maskSizeX / 2 ? i : -(maskSizeX - i);
                    if (x != 0 || y != 0)
                    {
                        int x2 = x * x;
                        kernel[j, i] = y / Math.Sqrt(x2 + y2);
                    }
                }
            }
            return kernel;
        }

        /// <summary>
        /// Returns a new float image that holds a copy of the top-left width by height region of
        /// src. The caller owns the copy, and src can be disposed independently.
        /// </summary>
        private IplImage ClipImage(IplImage src, int width, int height)
        {
            IplImage dst = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);
            CvMat head;
            Cv.GetSubRect(src, out head, new CvRect(0, 0, width, height));
            Cv.Copy(head, dst);

            return dst;
        }

        /// <summary>
        /// Writes atan(h2 / h1) for each pixel, which gives values in [-pi/2, pi/2]. Width and
        /// height come from h1, so h2 and dst must be at least that large.
        /// </summary>
        private unsafe void CalcLocalPhase(IplImage h1, IplImage h2, IplImage dst)
        {
            int width = h1.Width;
            int height = h1.Height;
            float* ph1 = (float*)h1.ImageDataPtr;
            float* ph2 = (float*)h2.ImageDataPtr;
            float* dstPtr = (float*)dst.ImageDataPtr;
            // WidthStep is in bytes, so dividing by 4 turns it into a float index stride. Each
            // image keeps its own stride.
            int ph1WidthStep = h1.WidthStep / 4;
            int ph2WidthStep = h2.WidthStep / 4;
            int dstWidthStep = dst.WidthStep / 4;
            for (int k = 0; k < height; k++)
            {
                int kph1 = ph1WidthStep * k;
                int kph2 = ph2WidthStep * k;
                int kdst = dstWidthStep * k;
                for (int i = 0; i < width; i++)
                {
                    float d1 = ph1[kph1 + i];
                    float d2 = ph2[kph2 + i];
                    // A zero h1 gives a quotient of plus or minus infinity, and the result becomes
                    // plus or minus pi/2. If both values are zero the quotient is NaN, and so is
                    // the stored phase.
                    float local = (float)Math.Atan(d2 / d1);
                    dstPtr[kdst + i] = local;
                }
            }
        }

        private void PhaseOnlyCorrelation()
        { }

        /// <summary>
        /// Applies the same kernel to each image in src and writes the result to the image with the
        /// same index in dst. Both src and dst must be F32, and the kernel must not be null.
        /// </summary>
        public void ConvolutionImage(IImageData src, CvMat kernel, IImageData dst)
        {
            // type check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            if ((kernel == null))
            { throw new ArgumentException("Invalid Parameter", "kernel"); }
            if ((dst == null) || (dst.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            // The per-index loop reads OImage from both objects, so they are expected to be
            // OcvImageData with matching image counts.
            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            // ParallelFor runs the lambda for each index from 0 to the source image count, passing
            // numThread and the isStoping callback.
            ParallelFor(
                0,
                o_src.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    ConvolutionImage_Main(o_src.OImage[i], kernel, o_dst.OImage[i]);
                }));

        }

        /// <summary>
        /// Allocates an F32 destination with src's dimensions and image count, then fills it
        /// through the overload that takes a destination.
        /// </summary>
        public IImageData ConvolutionImage(IImageData src, CvMat kernel)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ConvolutionImage(src, kernel, dst);
            }
            catch (AbortedException ex)
            {
                // On abort the partly filled destination is released before the exception is
                // rethrown, so the caller never gets it.
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        private void ConvolutionImage_Main(IplImage src, CvMat kernel, IplImage dst)
        {
            // OpenCV's Filter2D computes correlation, so the kernel is applied without flipping.
            // The anchor (-1, -1) puts it at the kernel centre.
            Cv.Filter2D(src, dst, kernel, new CvPoint(-1, -1));
        }

        /// <summary>
        /// Scales every nonzero entry by 1 / value in place. A value of 0 returns at once and
        /// leaves the kernel unchanged.
        /// </summary>
        private void DivideKernel(CvMat kernel, int maskSizeX, int maskSizeY, float value)
        {
            if (value == 0.0f)
            { return; }

            for (int j = 0; j < maskSizeY; j++)
            {
                for (int i = 0; i < maskSizeX; i++)
                {
                    if (kernel[j, i] != 0)
                    { kernel[j, i] = kernel[j, i] / value; }
                }
            }
        }

        /// <summary>
        /// log-mode operation
        /// </summary>
        /// <param name="src1">input signal1</param>
        /// <param name="src2">input signal2</param>
        /// <param name="baseNumber">log base number : positive integer</param>
        /// <param name="dst"></param>
        public void LogImage(IImageData src1, IImageData src2, int baseNumber, IImageData dst)
        {
            // type check
            if ((src1 == null) || (src1.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src1"); }
            if ((src2 == null) || (src2.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src2"); }
            // The base must be an integer of at least 2, which keeps the logarithm base positive
            // and not equal to 1.
            if (baseNumber < 2)
            { throw new ArgumentException("Invalid Parameter", "baseNumber"); }
            if ((dst == null) || (dst.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src1 = src1 as OcvImageData;
            var o_src2 = src2 as OcvImageData;
            var o_dst = dst as OcvImageData;

            ParallelFor(
                0,
                o_src1.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    // Each pair of source images with the same index yields one output image.
                    LogImage_Main(o_src1.OImage[i], o_src2.OImage[i], baseNumber, o_dst.OImage[i]);
                }));

        }

        /// <summary>
        /// The output dimensions and image count are taken from src1, so src2 must match them.
        /// </summary>
        public IImageData LogImage(IImageData src1, IImageData src2, int baseNumber)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src1.Width, src1.Height, src1.NumImages);
            try
            {
                LogImage(src1, src2, baseNumber, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Maps each pixel to ref2 + sign(v) * log_b(|v|), where v = ref1 - ref2. Differences are
        /// compressed logarithmically around src2, and a difference of exactly 0 returns ref2.
        /// </summary>
        private unsafe void LogImage_Main(IplImage src1, IplImage src2, int baseNumber, IplImage dst)
        {
            int width = src1.Width;
            int height = src1.Height;
            // The row stride of src1 indexes all three buffers, so src2 and dst must share src1's
            // size and layout.
            int widthStep = src1.WidthStep / 4;
            float* src1ptr = (float*)src1.ImageDataPtr;
            float* src2ptr = (float*)src2.ImageDataPtr;
            float* dstptr = (float*)dst.ImageDataPtr;
            for (int k = 0; k < height; k++)
            {
                int kwidth = k * widthStep;
                for (int i = 0; i < width; i++)
                {
                    float ref1 = src1ptr[kwidth + i];
                    float ref2 = src2ptr[kwidth + i];
                    // With ref1 = 10, ref2 = 2 and base 10, v = 8 and the output is 2 + 0.903 =
                    // 2.903. For 0 < |v| < 1 the logarithm is negative, so v = 0.5 gives 2 -
                    // 0.301.
                    float v = ref1 - ref2;
                    if (v > 0.0f)
                    {
                        float d = (float)Math.Log(v, baseNumber);
                        dstptr[kwidth + i] = d + ref2;
                    }
                    else if (v < 0.0f)
                    {
                        float d = (float)Math.Log(-v, baseNumber);
                        dstptr[kwidth + i] = -d + ref2;
                    }
                    else
                    {
                        // An exact zero difference is handled here because the logarithm of 0 is
                        // not finite.
                        dstptr[kwidth + i] = ref2;
                    }
                }
            }

        }

        /// <summary>
        /// log mode operation by single signal
        /// </summary>
        /// <param name="src"></param>
        /// <param name="baseNumber"></param>
        /// <param name="baseValue"></param>
        /// <param name="dst"></param>
        public void LogSImage(IImageData src, int baseNumber, float baseValue , IImageData dst)
        {
            ///input check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            if (baseNumber < 2)
            { throw new ArgumentException("Invalid Parameter", "baseNumber"); }
            if ((dst == null) || (dst.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            ParallelFor(
                0,
                o_src.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    LogSImage_Main(o_src.OImage[i], baseNumber, baseValue, o_dst.OImage[i]);
                }));

        }

        public IImageData LogSImage(IImageData src, int baseNumber, float baseValue)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                LogSImage(src, baseNumber, baseValue, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Works like LogImage_Main but uses the constant baseValue as the reference instead of a
        /// second image. With baseValue = 100 and base 2, a pixel of 108 gives 100 + 3 = 103, and a
        /// pixel of 92 gives 100 - 3 = 97.
        /// </summary>
        private unsafe void LogSImage_Main(IplImage src , int baseNumber, float baseValue, IplImage dst)
        {
            int width = src.Width;
            int height = src.Height;
            int widthStep = src.WidthStep / 4;
            float* srcptr = (float*)src.ImageDataPtr;
            float* dstptr = (float*)dst.ImageDataPtr;
            for (int k = 0; k < height; k++)
            {
                int kwidth = k * widthStep;
                for (int i = 0; i < width; i++)
                {
                    // The stride comes from src and also indexes dst, so the two must share the
                    // same layout.
                    float v = srcptr[kwidth + i] - baseValue;
                    if (v > 0.0f)
                    {
                        float d = (float)Math.Log(v, baseNumber);
                        dstptr[kwidth + i] = d + baseValue;
                    }
                    else if (v < 0.0f)
                    {
                        float d = (float)Math.Log(-v, baseNumber);
                        dstptr[kwidth + i] = -d + baseValue;
                    }
                    else
                    {
                        dstptr[kwidth + i] = baseValue;
                    }
                }
            }
        }

        public void HoughCircles(IImageData src, int minRadius , int maxRadius , IImageData dst)
        {
            // type check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            // -1 is accepted as the lowest value for either radius, and maxRadius must not be
            // below minRadius.
            if ((minRadius < -1) || (maxRadius < minRadius))
            { throw new ArgumentException("Invalid Parameter", "minRadius"); }
            if (maxRadius < -1)
            { throw new ArgumentException("Invalid Parameter", "maxRadius"); }
            if ((dst == null) || (dst.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            ParallelFor(
                0,
                o_src.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    // Each source image is searched on its own, and the circles found are painted
                    // into the destination image with the same index.
                    HoughCircles_Main(o_src.OImage[i], minRadius, maxRadius, o_dst.OImage[i]);
                }));
        }

        /// <summary>
        /// The destination is F32 with src's dimensions. Circles are drawn into it with the value
        /// 255.
        /// </summary>
        public IImageData HoughCircles(IImageData src, int minRadius, int maxRadius)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                HoughCircles(src, minRadius, maxRadius, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Converts the float image to 8 bits, runs the gradient Hough transform, and paints each
        /// detected circle as a filled disk of 255 in dst. Pixels outside every disk are not
        /// written, so dst keeps whatever values it held there.
        /// </summary>
        private unsafe void HoughCircles_Main(IplImage src, int minRadius, int maxRadius, IplImage dst)
        {

            // Cv.HoughCircles works on an 8-bit single-channel image, so the floats are first
            // scaled into the range 0 to 255.
            IplImage gray = ConvertFloat32ToGray8(src);

            // The minimum distance between centres is twice the minimum radius, but at least 1.
            // The accumulator threshold is that value but never below 10.
            int houghForCenter = Math.Max(minRadius * 2, 1);
            // minRadius = 8 gives a minimum centre distance of 16 and an accumulator threshold of
            // 16. minRadius = 3 gives 6 and 10, and minRadius = -1 gives 1 and 10.
            int houghForCenterMax = houghForCenter > 10 ? houghForCenter : 10;
            CvMemStorage storage = Cv.CreateMemStorage(0);
            // The arguments are: accumulator resolution 1 (the same as the image), minimum centre
            // distance, upper Canny threshold 100, accumulator threshold, then the radius range.
            CvSeq<CvCircleSegment> circles = Cv.HoughCircles(gray, storage, HoughCirclesMethod.Gradient,
                1, houghForCenter, 100, houghForCenterMax, minRadius, maxRadius);

            int width = dst.Width;
            int hegith = dst.Height;
            int widthStep = dst.WidthStep/4;
            float* dstptr = (float*)dst.ImageDataPtr;

            for (int i = 0; i < circles.Total; i++)
            {
                CvCircleSegment circle = circles[i].Value;
                // Adding 0.5 before the integer cast rounds non-negative centre coordinates to the
                // nearest pixel.
                CvPoint center = new CvPoint((int)(circle.Center.X+0.5), (int)(circle.Center.Y+0.5));
                int radius = (int)circle.Radius;
                // The 0.5 margin includes edge pixels. For a radius of 2.0, radius2 = 4.5, so the
                // offset (2, 0) with squared distance 4 is painted, while (2, 1) with 5 is not.
                float radius2 = circle.Radius* circle.Radius+0.5f;

                // make rect of drawing area
                int matrixSize = radius * 2 + 1;
                int xStart = center.X - radius;
                int yStart = center.Y - radius;

                // The offset of the square's top row is computed once and advanced by widthStep
                // for each row j.
                int yStartOffset = yStart * widthStep;

                // make buff at using radius as position 
                for (int j = 0; j < matrixSize; j++)
                {
                    // prepare y position
                    if((yStart + j > -1)&&(yStart + j < hegith))
                    {
                        int yPosition = j - radius;
                        // Rows and columns outside the image are skipped by the bounds tests, so
                        // circles near the border are clipped rather than written out of range.
                        int yStepPosition = widthStep * j + yStartOffset;

                        for (int k = 0; k < matrixSize; k++)
                        {
                            // prepare x position
                            if ((xStart + k > -1) && (xStart + k < width))
                            {
                                int xPosition = k - radius;

                                // draw
                                if ((xPosition * xPosition + yPosition * yPosition) < radius2)
                                {
                                    // Overlapping circles simply write 255 again, so drawing order
                                    // does not matter.
                                    dstptr[(yStepPosition + (k + xStart))] = 255.0f; 
                                }
                            }
                        }
                    }
                }
            }

            // The sequence lives in storage, so it is disposed before the storage.
            circles.Dispose();
            gray.Dispose();
            storage.Dispose();

        }

        /// <summary>
        /// Scales a float image linearly from its own minimum and maximum to bytes 0 to 255, and
        /// returns a new U8 image that the caller must dispose.
        /// </summary>
        private unsafe IplImage ConvertFloat32ToGray8(IplImage src)
        {
            int width = src.Width;
            int height = src.Height;
            int srcWidthStep = src.WidthStep / 4;
            float* srcptr = (float*)src.ImageDataPtr;

            IplImage dst = new IplImage(width, height, BitDepth.U8, 1);
            byte* dstptr = (byte*)dst.ImageDataPtr;
            int dstWidthstep = dst.WidthStep;
            double min;
            double max;

            // The whole image's minimum and maximum set the scale, so one outlier compresses every
            // other value.
            src.MinMaxLoc(out min, out max);

            //-Convert data.
            double rateConvertData = (max - min) / 255.0;
            // With min = 10 and max = 20, rateConvertData = 10 / 255, and v = 15 maps to 127.5,
            // which is truncated to 127. If max equals min, every pixel meets v <= min and becomes
            // 0, so the zero rate is never used as a divisor.
            for (int y = 0; y < height; y++)
            {
                int iy = srcWidthStep * y;
                int oy = dstWidthstep * y;
                for (int x = 0; x < width; x++)
                {
                    float v = srcptr[iy + x];
                    if (v <= min)
                    {
                        dstptr[oy + x] = (byte)0;
                    }
                    else if (v >= max)
                    {
                        dstptr[oy + x] = (byte)255;
                    }
                    else
                    {
                        //-(v - min)
                        //-255.0
                        //-max - min
                        dstptr[oy + x] = (byte)((v - min) / rateConvertData);
                    }
                }
            }
            return dst;
        }

        /// <summary>
        /// Returns the forward complex DFT of a real single-channel matrix, zero-padded to OpenCV's
        /// optimal size. The result is a two-channel float matrix that the caller owns.
        /// </summary>
        public static CvMat DFT(CvMat matrix)
        {
            //Matrix size
            int width = matrix.Width;
            int height = matrix.Height;

            //Make Complex matrix whose imaginary part is zero.
            CvMat complexImage = Cv.CreateMat(height, width, MatrixType.F32C1);
            // The real input and a zeroed imaginary plane are merged into two channels, which
            // forms the complex input that Cv.DFT expects.
            CvMat doubleImage = Cv.CreateMat(height, width, MatrixType.F32C2);
            Cv.Zero(complexImage);
            Cv.Merge(matrix, complexImage, null, null, doubleImage);
            complexImage.Dispose();

            //Get DFT optimal size
            int dftPadHeight = Cv.GetOptimalDFTSize(height);
            // GetOptimalDFTSize rounds up to a length whose only prime factors are 2, 3 and 5. For
            // example, 100 stays 100 and 101 becomes 108.
            int dftPadWidth = Cv.GetOptimalDFTSize(width);

            //Copy data to DFT optimal mat
            CvMat padded = Cv.CreateMat(dftPadHeight, dftPadWidth, MatrixType.F32C2);
            CvMat doubleImageRect;
            Cv.GetSubRect(padded, out doubleImageRect, new CvRect(0, 0, matrix.Width, matrix.Height));
            // The data goes to the top-left corner, and the rest of the matrix is still
            // uninitialised at this point.
            Cv.Copy(doubleImage, doubleImageRect, null);

            //Data in outside of rect will be 0
            if (padded.Cols > matrix.Width)
            {
                // Only the padding to the right of the data rows is zeroed. Rows below them are
                // excluded by the nonzero-row count passed to Cv.DFT.
                Cv.GetSubRect(padded, out doubleImageRect, new CvRect(matrix.Width, 0, padded.Cols - matrix.Width, matrix.Height));
                Cv.Zero(doubleImageRect);
            }

            //Calc and return
            Cv.DFT(padded, padded, DFTFlag.Forward, doubleImage.Height);
            doubleImage.Dispose();
            // The transform is done in place, so the padded matrix itself is the result.
            return padded;
        }

        //make matrix with odd boundary condition
        //【1 2 3】 => 【1 2 3 3 2 1】
        //【4 5 6】 => 【4 5 6 6 5 4】
        //【7 8 9】 => 【7 8 9 9 8 7】
        //           【7 8 9 9 8 7】
        //           【4 5 6 6 5 4】
        //           【1 2 3 3 2 1】
        // width,heigth is src image size. return image size is twice of src image
        private CvMat MakeMatrixWithOddBoundaryCondition(CvMat src, int width, int height)
        {
            //make matrix with mirror image condition
            CvMat ret = Cv.CreateMat(height * 2, width * 2, MatrixType.F32C1);

            // Three flipped copies of src are placed next to the original, so every edge of ret
            // meets a mirror of itself.
            CvMat srcx = Cv.CreateMat(height, width, MatrixType.F32C1);
            CvMat srcy = Cv.CreateMat(height, width, MatrixType.F32C1);
            CvMat srcxy = Cv.CreateMat(height, width, MatrixType.F32C1);

            // FlipMode.Y mirrors left to right, FlipMode.X mirrors top to bottom, and FlipMode.XY
            // does both.
            Cv.Flip(src, srcx, FlipMode.Y);
            Cv.Flip(src, srcy, FlipMode.X);
            Cv.Flip(src, srcxy, FlipMode.XY);

            CvMat retRect;

            //set matrix element 
            Cv.GetSubRect(ret, out retRect, new CvRect(0, 0, width, height));
            // The original goes top-left, the left-right mirror top-right, the top-bottom mirror
            // bottom-left and the double mirror bottom-right.
            Cv.Copy(src, retRect);
            Cv.GetSubRect(ret, out retRect, new CvRect(width, 0, width, height));
            Cv.Copy(srcx, retRect);
            Cv.GetSubRect(ret, out retRect, new CvRect(0, height, width, height));
            Cv.Copy(srcy, retRect);
            Cv.GetSubRect(ret, out retRect, new CvRect(width, height, width, height));
            Cv.Copy(srcxy, retRect);
            srcx.Dispose();
            srcy.Dispose();
            srcxy.Dispose();

            return ret;
        }

        /// <summary>
        /// Thresholding by up-limit
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="threshold">threashold value</param>
        /// <returns></returns>
        public IImageData Threshold(IImageData src, double threshold)
        {
            // The threshold output is U8, unlike the other operations here, which write F32.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                Threshold(src, threshold, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Thresholding by up-limit
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="threshold">threashold value</param>
        /// <param name="dst">destination</param>
        public void Threshold(IImageData src, double threshold, IImageData dst)
        {
            // type check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            // The source must be F32 and the destination U8. Cv.Threshold writes 8-bit results
            // into dst.
            if ((dst == null) || (dst.Type != ImageType.U8))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            // With ThresholdType.Binary, a pixel becomes 255 when it is greater than threshold and
            // 0 otherwise.
            ParallelFor(
                0, 
                o_src.OImage.Count, 
                numThread, 
                () => isStoping, 
                new Action<int>((i) =>
                    { Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255.0d, ThresholdType.Binary); }));
        }

        /// <summary>
        /// Thresholding by otsu-method
        /// </summary>
        /// <param name="src">source</param>
        /// <returns></returns>
        public IImageData ThresholdOtsu(IImageData src)
        {
            // The destination is a U8 image with src's dimensions, one per source image.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThresholdOtsu(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Thresholding by otsu-method
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="dst">destination</param>
        public void ThresholdOtsu(IImageData src, IImageData dst)
        {
            // type check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            if ((dst == null) || (dst.Type != ImageType.U8))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            ParallelFor(
                0,
                o_src.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    // Each image gets its own threshold, computed from a histogram with bins 0 to
                    // 65535.
                    int threshold = OtsuMethod(o_src.OImage[i], 65535);
                    Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255.0d, ThresholdType.Binary);
                }));
        }

        /// <summary>
        /// Thresholding by otsu-method
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="userThreshold">user threshold</param>
        /// <returns>destination</returns>
        public IImageData ThresholdOtsu(IImageData src, double userThreshold)
        {
            // 出力用画像を作成する
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThresholdOtsu(src, userThreshold, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Thresholding by otsu-method
        /// </summary>
        /// <param name="src">source</param>
        /// <param name="userThreshold">user threshold</param>
        /// <param name="dst">destination</param>
        public void ThresholdOtsu(IImageData src, double userThreshold, IImageData dst)
        {
            // type check
            if ((src == null) || (src.Type != ImageType.F32))
            { throw new ArgumentException("Invalid Parameter", "src"); }
            if ((dst == null) || (dst.Type != ImageType.U8))
            { throw new ArgumentException("Invalid Parameter", "dst"); }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            ParallelFor(
                0,
                o_src.OImage.Count,
                numThread,
                () => isStoping,
                new Action<int>((i) =>
                {
                    int threshold = OtsuMethod(o_src.OImage[i], 65535);
                    // The Otsu threshold acts as a lower bound: the user value is used only when
                    // it is higher than the Otsu result.
                    double th = userThreshold > threshold ? userThreshold : threshold;
                    Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], th, 255.0d, ThresholdType.Binary);
                }));
        }

        /// <summary>
        /// Calcurate threshold
        /// </summary>
        /// <param name="img">source</param>
        /// <param name="maxGrayLevel">which is upper limit</param>
        /// <returns></returns>
        private int OtsuMethod(IplImage img, int maxGrayLevel)
        {
            // A step of 1 samples every pixel of each row.
            return OtsuMethod(img, maxGrayLevel, 1);
        }
        private int OtsuMethod(IplImage img, int maxGrayLevel, int step)
        {
            // The histogram has one bin per integer level from 0 to maxGrayLevel inclusive.
            int grayLevelCount = maxGrayLevel + 1;
            int[] histogram = new int[grayLevelCount];
            int pixCount = 0;

            //Calc histgram
            unsafe
            {
                // Point to the image array
                byte* ptr = img.ImageDataPtr;

                // Note that width is measured in pixel units
                // Note that step is measured in 4 byte (a float) units 
                int width = img.Width;
                // WidthStep is in bytes, which is why the byte pointer ptr is advanced by it at
                // the end of each row.
                int widthStep = img.WidthStep;
                int height = img.Height;
                for (int y = 0; y < height; y++)
                {
                    float* pptr = (float*)ptr;
                    for (int x = 0; x < width; x += step)
                    {
                        float v = pptr[x];
                        // Values that are negative or at least maxGrayLevel + 1 are neither binned
                        // nor counted. Accepted values are truncated, so 3.9 goes into bin 3.
                        if (v >= 0.0f && v < grayLevelCount)
                        {
                            int k = (int)v;
                            histogram[k]++;
                            pixCount++;
                        }
                    }
                    ptr += widthStep;
                }
            }
                
            //-Initialize
            int loBound = maxGrayLevel;
            // loBound is the first nonempty bin below maxGrayLevel, or maxGrayLevel if none is
            // found.
            for (int i = 0; i < maxGrayLevel; i++)
            {
                if (histogram[i] != 0)
                {
                    loBound = i;
                    break;
                }
            }
            int upBound = 0;
            // upBound is the last nonempty bin searched down from maxGrayLevel to 1, or 0 if none
            // is found.
            for (int i = maxGrayLevel; i > 0; i--)
            {
                if (histogram[i] != 0)
                {
                    upBound = i;
                    break;
                }
            }
            double grayAve = 0.0;
            for (int i = loBound; i < upBound + 1; i++)
            {
                if (histogram[i] != 0)
                {
                    grayAve += (double)histogram[i] * i;
                }
            }
            // grayAve is the mean level of the counted pixels.
            grayAve = grayAve / pixCount;

            double p1 = 0.0;
            double sum2 = 0.0;
            double max = 0.0;
            // If no threshold raises the between-class variance above 0, upBound is returned.
            int ans = upBound;

            // Example: bins 0 and 2 each hold 2 pixels, so pixCount = 4 and the mean is 1. At T =
            // 0, p1 = 0.5 and sum2 = 0, so m = 0.5 and sb2 = 0.25 / 0.25 = 1, which gives ans = 0.
            // Empty bin 1 is skipped, so the binary threshold then keeps pixels above 0.
            for (int T = loBound; T < upBound; T++)
            {
                if (histogram[T] != 0)
                {
                    double p = (double)histogram[T] / pixCount;
                    p1 += p;
                    sum2 += p * T;
                    double m = grayAve * p1 - sum2;
                    // This is the between-class variance (mean * omega - mu)^2 / (omega * (1 -
                    // omega)). The loop stops below upBound, so p1 stays below 1 and the
                    // denominator is not zero.
                    double sb2 = m * m / (p1 * (1.0 - p1));
                    if (max < sb2)
                    {
                        max = sb2;
                        ans = T;
                    }
                }
            }

            //result
            return ans;
        }
    }
}
