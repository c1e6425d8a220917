/*
 * Estimates the X/Y shift between 16-bit images by frequency-domain cross-correlation. It works
 * either on the overlapping edge strips of a tile and its right or bottom neighbour, or across two
 * whole images. Each public method crops regions into float matrices, correlates them, and reads
 * the correlation peak as a shift with Z left at 0. The right and bottom overloads and the
 * whole-image method then reset implausibly large shifts to zero. Native matrices are created and
 * released within each call, and the class has no fields.
 */
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    using System;
    using System.Threading.Tasks;

    using Image;
    using OpenCvSharp;

    /// <summary>
    /// TileCorrector
    /// </summary>
    public class TileCorrector
    {
        /// <summary>
        /// CalculateTileCorrection
        /// </summary>
        /// <param name="img"></param>
        /// <param name="imgRB"></param>
        /// <param name="cropXY"></param>
        /// <param name="offsetRB"></param>
        /// <returns></returns>
        public System.Windows.Media.Media3D.Point3D CalculateTileCorrection(
            Welbetor.LS.PFAnalysis.Image.IImage img,
            Welbetor.LS.PFAnalysis.Image.IImage[] imgRB,
            int[] cropXY,
            System.Windows.Media.Media3D.Point3D?[] offsetRB)
        {
            // Right neighbour: the last 2*cropXY[0] columns of img are correlated against the
            // first 2*cropXY[0] columns of imgRB[0], at full height. Without img, the neighbour or
            // a crop, the shift starts at zero. Indices 0 and 1 of all three arrays are read
            // unconditionally, so each array needs two entries.
            System.Windows.Media.Media3D.Point3D rPoint = (img != null && imgRB[0] != null && cropXY[0] != 0) ? this.CalculateCrossCorrelation(
                                                                                                        img, img.Width - (2 * cropXY[0]), 0, (2 * cropXY[0]), img.Height,
                                                                                                        imgRB[0], 0, 0, 2 * cropXY[0], img.Height) : new System.Windows.Media.Media3D.Point3D(0, 0, 0);

            // The offset is added even when the correlation was skipped.
            if (offsetRB[0].HasValue)
            {
                rPoint.X += offsetRB[0].Value.X;
                rPoint.Y += offsetRB[0].Value.Y;
                rPoint.Z += offsetRB[0].Value.Z;
            }

            // Bottom neighbour: the last 2*cropXY[1] rows of img are correlated against the first
            // 2*cropXY[1] rows of imgRB[1], at full width.
            System.Windows.Media.Media3D.Point3D bPoint = (img != null && imgRB[1] != null && cropXY[1] != 0) ? this.CalculateCrossCorrelation(
                                                                                                      img, 0, img.Height - (2 * cropXY[1]), img.Width, (2 * cropXY[1]),
                                                                                                      imgRB[1], 0, 0, img.Width, 2 * cropXY[1]) : new System.Windows.Media.Media3D.Point3D(0, 0, 0);
            if (offsetRB[1].HasValue)
            {
                bPoint.X += offsetRB[1].Value.X;
                bPoint.Y += offsetRB[1].Value.Y;
                bPoint.Z += offsetRB[1].Value.Z;
            }

            // A single neighbour's shift is returned as is, Z included.
            if (imgRB[0] == null && imgRB[1] != null)
            {
                return bPoint;
            }
            else if (imgRB[0] != null && imgRB[1] == null)
            {
                return rPoint;
            }
            else
            {
                // Both neighbours, or neither, give the mean of the two X and Y values with Z
                // dropped. For example, right (4, -2) and bottom (1, 0) give (2.5, -1, 0). With
                // neither neighbour, this is the mean of any offsets alone.
                return new System.Windows.Media.Media3D.Point3D((rPoint.X + bPoint.X) / 2, (rPoint.Y + bPoint.Y) / 2, 0);
            }
        }

        /// <summary>
        /// CalculateTileCorrectionR
        /// </summary>
        /// <param name="img"></param>
        /// <param name="rImg"></param>
        /// <param name="cropX"></param>
        /// <returns></returns>
        public System.Windows.Media.Media3D.Point3D? CalculateTileCorrectionR(
            Welbetor.LS.PFAnalysis.Image.IImage img,
            Welbetor.LS.PFAnalysis.Image.IImage rImg,
            int cropX)
        {
            // Compares the same strips as the array overload but adds no offset, and the shared
            // overload supplies the null, zero-crop and range handling. For example, cropX 10
            // compares 20-column strips, and a measured (12, 3) becomes zero because 12 exceeds
            // 10.
            return this.CalculateTileCorrection(img, rImg, cropX, () =>
                    this.CalculateCrossCorrelation(
                        img, img.Width - 2 * cropX, 0, (2 * cropX), img.Height,
                        rImg, 0, 0, (2 * cropX), img.Height));
        }

        /// <summary>
        /// CalculateTileCorrectionB
        /// </summary>
        /// <param name="img"></param>
        /// <param name="bImg"></param>
        /// <param name="cropY"></param>
        /// <returns></returns>
        public System.Windows.Media.Media3D.Point3D? CalculateTileCorrectionB(
            Welbetor.LS.PFAnalysis.Image.IImage img,
            Welbetor.LS.PFAnalysis.Image.IImage bImg,
            int cropY)
        {
            return this.CalculateTileCorrection(img, bImg, cropY, () =>
                        this.CalculateCrossCorrelation(
                            img, 0, img.Height - 2 * cropY, img.Width, (2 * cropY),
                            bImg, 0, 0, img.Width, 2 * cropY));
        }

        /// <summary>
        /// CalculateTileCorrection
        /// </summary>
        /// <param name="img1"></param>
        /// <param name="img2"></param>
        /// <param name="crop"></param>
        /// <param name="calc"></param>
        /// <returns></returns>
        public System.Windows.Media.Media3D.Point3D? CalculateTileCorrection(
            Welbetor.LS.PFAnalysis.Image.IImage img1,
            Welbetor.LS.PFAnalysis.Image.IImage img2,
            int crop,
            Func<System.Windows.Media.Media3D.Point3D?> calc)
        {
            System.Windows.Media.Media3D.Point3D? point = null;
            // A missing image yields null and a zero crop yields a zero shift, so calc runs only
            // when both images exist and crop is non-zero.
            if (img1 == null || img2 == null)
            {
                point = null;
            }
            else
            {
                point = crop == 0 ? new System.Windows.Media.Media3D.Point3D(0, 0, 0) : calc();
            }

            return this.RoundTileCorrectedValue(point, crop);
        }

        /// <summary>
        /// RoundTileCorrectedValue
        /// </summary>
        /// <param name="value"></param>
        /// <param name="crop"></param>
        /// <returns></returns>
        private System.Windows.Media.Media3D.Point3D? RoundTileCorrectedValue(
            System.Windows.Media.Media3D.Point3D? value,
            int crop)
        {
            // Null, and any value with crop 0, pass through. Otherwise a shift whose X or Y
            // magnitude exceeds crop, which is half the strip size, is replaced by zero; Z is not
            // checked.
            return (value.HasValue && crop != 0
                    && (Math.Abs(value.Value.X) > crop || Math.Abs(value.Value.Y) > crop))
                    ? new System.Windows.Media.Media3D.Point3D(0, 0, 0) : value;
        }

        /// <summary>
        /// CalculateTimeImageCorrection補正値を計算
        /// </summary>
        /// <param name="img1">比較する画像１</param>
        /// <param name="img2">比較する画像２</param>
        /// <returns>補正値</returns>
        public System.Windows.Media.Media3D.Point3D CalculateTimeImageCorrection(IImage img1, IImage img2)
        {
            // A missing image gives a zero shift here, not null as in the tile overloads.
            if (img1 == null || img2 == null)
            {
                return new System.Windows.Media.Media3D.Point3D(0, 0, 0);
            }

            var value = this.CalculateCrossCorrelation(
                            img1,
                            0,
                            0,
                            img1.Width,
                            img1.Height,
                            img2,
                            0,
                            0,
                            img2.Width,
                            img2.Height);

            return this.RoundTRegCorrectedValue(value, img1);
        }

        /// <summary>
        /// The limit is 10% of img's larger side. For a 640x480 image it is 64, so (70, 5) becomes
        /// zero and (60, -30) is kept.
        /// </summary>
        private System.Windows.Media.Media3D.Point3D RoundTRegCorrectedValue(
            System.Windows.Media.Media3D.Point3D value,
            IImage img)
        {
            // 補正値のしきい値の計算
            double heightWidthThreshold = (img.Width > img.Height ? img.Width : img.Height) * 0.1;

            // 補正値がしきい値を超えているか
            if (Math.Abs(value.X) > heightWidthThreshold || Math.Abs(value.Y) > heightWidthThreshold)
            {
                // 補正値が適切でないの場合は、補正値をクリア
                value = new System.Windows.Media.Media3D.Point3D(0, 0, 0);
            }

            return value;
        }

        /// <summary>
        /// Crops both regions to float matrices and correlates them. The finally block releases
        /// both native matrices whether this returns or throws.
        /// </summary>
        private System.Windows.Media.Media3D.Point3D CalculateCrossCorrelation(
            Welbetor.LS.PFAnalysis.Image.IImage src1,
            int x1,
            int y1,
            int width1,
            int height1,
            Welbetor.LS.PFAnalysis.Image.IImage src2,
            int x2,
            int y2,
            int width2,
            int height2)
        {
            CvMat cvmat1 = null;
            CvMat cvmat2 = null;

            try
            {
                // IImageをCvMatへ変換
                cvmat1 = this.ConvertIImageToCvMat(src1, x1, y1, width1, height1);
                cvmat2 = this.ConvertIImageToCvMat(src2, x2, y2, width2, height2);

                return this.CalculateCrossCorrelation(cvmat1, cvmat2);
            }
            catch
            {
                throw;
            }
            finally
            {
                Cv.ReleaseMat(cvmat1);
                Cv.ReleaseMat(cvmat2);
            }

        }

        /// <summary>
        /// Copies the width×height region at (xp, yp) into a new float matrix, reading each source
        /// pixel as a 16-bit unsigned value. Rows advance by the source stride and by the matrix
        /// step, both in bytes, since either may be padded. The region is not bounds-checked, so it
        /// must lie inside src, and the caller releases the result.
        /// </summary>
        private unsafe CvMat ConvertIImageToCvMat(IImage src, int xp, int yp, int width, int height)
        {
            CvMat dst = Cv.CreateMat(height, width, MatrixType.F32C1);

            int srcStep = src.Stride;
            int dstStep = dst.Step;

            byte* srcImagePtr = (byte*)src.ImageData.ToPointer();
            byte* dstImagePtr = (byte*)dst.Data.ToPointer();

            srcImagePtr += yp * srcStep;

            for (int y = 0; y < dst.Rows; y++)
            {
                ushort* srcPixelPtr = (ushort*)(srcImagePtr) + xp;
                float* dstPixelPtr = (float*)dstImagePtr;

                for (int x = 0; x < dst.Cols; x++)
                {
                    *dstPixelPtr = *srcPixelPtr;

                    srcPixelPtr++;
                    dstPixelPtr++;
                }

                srcImagePtr += srcStep;
                dstImagePtr += dstStep;
            }

            return dst;
        }

        /// <summary>
        /// 画像のクロス相関を求める
        /// </summary>
        /// <param name="src1">入力画像1</param>
        /// <param name="src2">入力画像2</param>
        /// <returns>2枚の画像のクロス相関</returns>
        private System.Windows.Media.Media3D.Point3D CalculateCrossCorrelation(CvMat src1, CvMat src2)
        {
            CvMat dftImage = null;
            CvMat dft1 = null;
            CvMat dft2 = null;

            int x;
            int y;

            try
            {
                // An r1×c1 input and an r2×c2 input have (r1+r2-1)×(c1+c2-1) correlation lags, and
                // dftImage holds exactly these once they are reordered.
                int height = src1.Rows + src2.Rows - 1;
                int width = src1.Cols + src2.Cols - 1;

                dftImage = Cv.CreateMat(height, width, MatrixType.F32C1);

                // The transform buffers are enlarged to fast transform sizes no smaller than the
                // lag range, so the circular result does not fold positive and negative lags
                // together.
                int dftHeight = Cv.GetOptimalDFTSize(height);
                int dftWidth = Cv.GetOptimalDFTSize(width);

                dft1 = Cv.CreateMat(dftHeight, dftWidth, MatrixType.F32C1);
                dft2 = Cv.CreateMat(dftHeight, dftWidth, MatrixType.F32C1);

                Parallel.Invoke(
                    () => this.DFT(src1, dft1),
                    () => this.DFT(src2, dft2));

                // Multiplying by the conjugate of the second spectrum yields correlation rather
                // than convolution, and the result is written over dft1. A peak at lag t means
                // src1 at x+t resembles src2 at x.
                Cv.MulSpectrums(dft1, dft2, dft1, MulSpectrumsFlag.Conj);
                this.IDFT(dft1, dftImage, src1, src2);

                CvPoint minloc, maxloc;
                Cv.MinMaxLoc(dftImage, out minloc, out maxloc);

                // Indices below src1's size are non-negative lags, and the rest are negative lags
                // shifted back by the map size. With two 100-column inputs the map has 199
                // columns, so a peak at column 195 gives X = -4.
                x = maxloc.X < src1.Cols ? maxloc.X : maxloc.X - dftImage.Cols;
                y = maxloc.Y < src1.Rows ? maxloc.Y : maxloc.Y - dftImage.Rows;
            }
            catch
            {
                throw;
            }
            finally
            {
                Cv.ReleaseMat(dftImage);
                Cv.ReleaseMat(dft1);
                Cv.ReleaseMat(dft2);
            }

            return new System.Windows.Media.Media3D.Point3D(x, y, 0);
        }

        /// <summary>
        /// Copies src into the top-left of the padded buffer, zeroes the padding to the right of
        /// its rows, then transforms in place. The nonzero-row count of src.Rows tells the
        /// transform that only those rows carry data.
        /// </summary>
        private void DFT(CvMat src, CvMat dst)
        {
            CvMat dstInRoi;
            Cv.GetSubRect(dst, out dstInRoi, new CvRect(0, 0, src.Cols, src.Rows));
            Cv.Copy(src, dstInRoi);

            if (dst.Cols > src.Cols)
            {
                Cv.GetSubRect(dst, out dstInRoi, new CvRect(src.Cols, 0, dst.Cols - src.Cols, src.Rows));
                Cv.Zero(dstInRoi);
            }

            Cv.DFT(dst, dst, DFTFlag.Forward, src.Rows);
        }

        /// <summary>
        /// Inverts the product in place with 1/N scaling, then copies its corner blocks into dst so
        /// the circular lags form one contiguous map. Non-negative lags over src1's size go to the
        /// top-left, and the negative lags taken from the end of each axis go to the right and
        /// below.
        /// </summary>
        private void IDFT(CvMat src, CvMat dst, CvMat src1, CvMat src2)
        {
            Cv.DFT(src, src, DFTFlag.InvScale);

            int[] sizeImg1 = new int[] { src1.Width, src1.Height };
            // src2 adds one fewer than its size per axis, covering lags -1 down to -(size-1),
            // because lag 0 already lies in the first block.
            int[] sizeImg2 = new int[] { src2.Width - 1, src2.Height - 1 };
            // The negative lags start this far along each axis. For example, a padded width of 200
            // and a 100-column src2 give column 101.
            int[] offsetImg2 = new int[] { src.Width - sizeImg2[0], src.Height - sizeImg2[1] };

            CvMat srcInRoi;
            CvMat dstInRoi;

            // 象限(左上)のコピー
            Cv.GetSubRect(src, out srcInRoi, new CvRect(0, 0, sizeImg1[0], sizeImg1[1]));
            Cv.GetSubRect(dst, out dstInRoi, new CvRect(0, 0, sizeImg1[0], sizeImg1[1]));
            Cv.Copy(srcInRoi, dstInRoi);

            // 象限(右上)のコピー
            if (sizeImg2[0] > 0)
            {
                Cv.GetSubRect(src, out srcInRoi, new CvRect(offsetImg2[0], 0, sizeImg2[0], sizeImg1[1]));
                Cv.GetSubRect(dst, out dstInRoi, new CvRect(sizeImg1[0], 0, sizeImg2[0], sizeImg1[1]));
                Cv.Copy(srcInRoi, dstInRoi);
            }

            // A one-row src2 has no negative Y lags, so both lower blocks are skipped; the column
            // checks do the same for a one-column src2.
            if (sizeImg2[1] > 0)
            {
                // 象限(左下)のコピー
                Cv.GetSubRect(src, out srcInRoi, new CvRect(0, offsetImg2[1], sizeImg1[0], sizeImg2[1]));
                Cv.GetSubRect(dst, out dstInRoi, new CvRect(0, sizeImg1[1], sizeImg1[0], sizeImg2[1]));
                Cv.Copy(srcInRoi, dstInRoi);

                // 象限(右下)のコピー
                if (sizeImg2[0] > 0)
                {
                    Cv.GetSubRect(src, out srcInRoi, new CvRect(offsetImg2[0], offsetImg2[1], sizeImg2[0], sizeImg2[1]));
                    Cv.GetSubRect(dst, out dstInRoi, new CvRect(sizeImg1[0], sizeImg1[1], sizeImg2[0], sizeImg2[1]));
                    Cv.Copy(srcInRoi, dstInRoi);
                }
            }
        }
    }
}
