/*
 * Computes a forward 2-D discrete Fourier transform of a single-channel image and its inverse with
 * OpenCV. DFT copies the image into an optimally sized real plane, pairs it with a zero imaginary
 * plane and transforms the merged two-channel matrix in place. IDFT overwrites such a matrix with
 * its inverse and returns the scaled real part at the padded size, so callers crop it back to the
 * original size.
 */
using System;
using OpenCvSharp;

namespace Welbetor.LS.DPC
{
    internal class FFT
    {
        /// <summary>
        /// 给定实信号做FFT
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        internal static CvMat DFT(IplImage img)
        {
            //获取最佳扩充尺寸，opencv里使用快速傅里叶变换的尺寸需要是2、3、5的整数倍，这样才能利用其快速算法，提高效率
            int optimalRows = Cv.GetOptimalDFTSize(img.Height);
            int optimalCols = Cv.GetOptimalDFTSize(img.Width);

            //对原图像进行边界扩展，得到傅里叶变换最佳尺寸图像。DFT要求输入图像尺寸和输出图像尺寸相等。扩充尺寸用0填充
            CvMat real = Cv.CreateMat(optimalRows, optimalCols, MatrixType.F32C1);
            CvMat imaginary = Cv.CreateMat(optimalRows, optimalCols, MatrixType.F32C1);

            if (real.Cols > img.Width)
            {
                CvMat padded;
                // The sub-rectangle is a view into real, covering only the padding columns beside
                // the image rows.
                Cv.GetSubRect(real, out padded, new CvRect(img.Width, 0, real.Cols - img.Width, img.Height));
                Cv.Zero(padded);
            }

            Cv.Zero(imaginary);
            //新生成的图像尺寸为实数部分为扩展后的图像，虚数部分全为0
            CvMat fftImg;
            Cv.GetSubRect(real, out fftImg, new CvRect(0, 0, img.Width, img.Height));
            Cv.Copy(img, fftImg, null);

            //合并复数矩阵，被处理的图像是实数图像，所以但这个复数矩阵的虚数部分全为0
            CvMat merge = Cv.CreateMat(optimalRows, optimalCols, MatrixType.F32C2);
            Cv.Merge(real, imaginary, null, null, merge);

            //傅里叶正变换
            Cv.ReleaseMat(real);
            Cv.ReleaseMat(imaginary);
            // Passing img.Height as the nonzero-row count lets OpenCV skip the rows below the
            // image.
            Cv.DFT(merge, merge, DFTFlag.None, img.Height);

            //图像频谱
            return merge;
        }

        /// <summary>
        /// 给定频率信号做反FFT
        /// </summary>
        /// <param name="dft"></param>
        /// <returns></returns>
        internal static IplImage IDFT(CvMat dft)
        {
            //获取最佳扩充尺寸，opencv里使用快速傅里叶变换的尺寸需要是2、3、5的整数倍，这样才能利用其快速算法，提高效率
            int optimalRows = Cv.GetOptimalDFTSize(dft.Height);
            int optimalCols = Cv.GetOptimalDFTSize(dft.Width);

            // The result has the padded size, not the original image size.
            IplImage result = Cv.CreateImage(new CvSize(optimalCols, optimalRows), BitDepth.F32, 1);

            //傅里叶反变换，结果保存在原始矩阵中
            Cv.DFT(dft, dft, DFTFlag.Inverse, 0);
            //只取实部，虚部不要了。虚部应该全是0
            Cv.Split(dft, result, null, null, null);
            // The inverse transform is unscaled, so dividing by the element count restores the
            // original values; for a 480x640 matrix the factor is 1/307200.
            Cv.Scale(result, result, 1.0 / (optimalCols * optimalRows));

            return result;
        }
    }
}
