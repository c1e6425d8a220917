/*
 * Turns a stack of focus planes into a filtered, normalised map saved through SaveDebugImage. An
 * axial intensity derivative is estimated from the planes, filtered in the frequency domain,
 * divided by an in-focus plane and scaled by -π/300. QPM_4THOrder uses a fixed five-plane stencil
 * with a zero border and the DCT path. QPM_HighOrder uses a per-pixel fit over planes around
 * centerZ before filtering. The other helpers build padded or mirrored inputs and run DFT or DCT
 * filtering. Every helper returns a newly created single-channel F32 image that the caller must
 * release.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using OpenCvSharp;
using OpenCvSharp.Blob;


namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Expects src1 to be an OcvImageData holding at least five planes, OImage[0] to OImage[4],
        /// with plane 2 as the centre. Planes 0, 1, 3 and 4 feed the derivative and plane 2 is the
        /// divisor. deltaZ is the plane spacing, so it must be nonzero.
        /// </summary>
        public void QPM_4THOrder(IImageData src1, double deltaZ, int highPassParameter, string fileName)
        {
            int imageWidth;
            int imageHeight;

            imageWidth = src1.Width;
            imageHeight = src1.Height;

            // The zero border is 20% of the width on every side, including top and bottom; for a
            // 500x400 stack it is 100 pixels, so the padded frame is 700x600.
            int apertureWidth = (int)(imageWidth * 0.2);
            int applyWidthImage = src1.Width + 2 * apertureWidth;
            int applyHeightImage = src1.Height + 2 * apertureWidth;

            // The `as` cast yields null for any other IImageData, and OImage is then dereferenced
            // without a check.
            OcvImageData o_src1 = src1 as OcvImageData;

            IplImage dIdz = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage src1_1 = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage src1_2 = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            // The two inner planes are weighted by 8 before combining, giving dIdz = I0 - 8·I1 +
            // 8·I3 - I4.
            Cv.Scale(o_src1.OImage[1], src1_1, 8);
            Cv.Scale(o_src1.OImage[3], src1_2, 8);
            Cv.Sub(o_src1.OImage[0], src1_1, dIdz);
            Cv.Add(dIdz, src1_2, dIdz);
            Cv.Sub(dIdz, o_src1.OImage[4], dIdz);
            Cv.ReleaseImage(src1_1);
            Cv.ReleaseImage(src1_2);

            // Dividing by 12·deltaZ completes the five-point central-difference slope at plane 2,
            // with plane 0 on the negative side.
            Cv.Scale(dIdz, dIdz, 1 / (deltaZ * 12));
            //Add aperture(for boundary condition)
            IplImage applyCvImage = MakeImageWithAperture(dIdz, imageWidth, imageHeight, apertureWidth);

            // The filter works on the padded frame, so the zero border absorbs edge effects
            // instead of the image content.
            IplImage calcImage = TIEAdridgedDCTBase(applyCvImage, highPassParameter, applyWidthImage, applyHeightImage);
            IplImage applyResultImage = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            CvMat imageAfterCalculate;
            // Only the centre window at offset (apertureWidth, apertureWidth) is kept, which is
            // exactly where MakeImageWithAperture placed the data.
            Cv.GetSubRect(calcImage, out imageAfterCalculate, new CvRect(apertureWidth, apertureWidth, imageWidth, imageHeight));
            Cv.Copy(imageAfterCalculate, applyResultImage);
            // Normalises by the centre plane pixel by pixel; zero intensities in plane 2 make the
            // quotient non-finite.
            Cv.Div(applyResultImage, o_src1.OImage[2], applyResultImage);

            // Applies the same -π/300 output scale as QPM_HighOrder, so both paths give results in
            // the same units.
            Cv.Scale(applyResultImage, applyResultImage, -Math.PI / 300);
            SaveDebugImage(applyResultImage, fileName);
            Cv.ReleaseImage(applyResultImage);
        }


        /// <summary>
        /// Fits a polynomial of the given order through planes spaced symmetrically around centerZ
        /// to estimate dI/dz, then filters it and divides by the centre plane. The result is
        /// written out through SaveDebugImage.
        /// </summary>
        public void QPM_HighOrder(IImageData src1, int order, int centerZ, double deltaZ, int highPassParameter, string fileName)
        {
            OcvImageData o_src1 = src1 as OcvImageData;
            int imageWidth = src1.Width;
            int imageHeight = src1.Height;

            // The returned derivative is per plane step, because the fit uses integer plane
            // offsets; dividing by deltaZ turns it into per unit of z.
            IplImage dIdz = CalcFirstIntensityDerivative(src1, order, centerZ);
            Cv.Scale(dIdz, dIdz, 1.0 / deltaZ);

            IplImage centerImage = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            // The centre plane is copied before ReleaseIImageData so that nothing after that call
            // reads from src1.
            Cv.Copy(o_src1.OImage[centerZ], centerImage);
            ReleaseIImageData(src1);

            // The derivative and the copied centre plane are both full image size, so the division
            // that follows is element by element.
            IplImage intensity = TIEFilter(dIdz, highPassParameter, imageWidth, imageHeight, true);
            Cv.ReleaseImage(dIdz);
            Cv.Div(intensity, centerImage, intensity);
            Cv.ReleaseImage(centerImage);

            Cv.Scale(intensity, intensity, -Math.PI / 300);
            SaveDebugImage(intensity, fileName);
            Cv.ReleaseImage(intensity);
        }

        ///-----------------------------------
        // use dft
        //-----------------------------------
        private IplImage TIEFullFFTBase(IplImage dIdz, IplImage centerImage, int highPassParameter, int imageWidth, int imageHeight)
        {
            IplImage intensity = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);

            //get the optimal DFT size
            int src2OptimalWidth = Cv.GetOptimalDFTSize(imageHeight);
            // Despite the names, src2OptimalWidth is derived from the height and is used as the
            // row count, while src2OptimalHeight comes from the width and is the column count.
            // That is why the CvMat calls take (width, height) and the CvSize calls take (height,
            // width).
            int src2OptimalHeight = Cv.GetOptimalDFTSize(imageWidth);

            CvMat dftImage = Cv.CreateMat(src2OptimalWidth, src2OptimalHeight, MatrixType.F32C2);
            CvMat h2_dftImage = Cv.CreateMat(src2OptimalWidth, src2OptimalHeight, MatrixType.F32C2);

            IplImage re_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage im_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);

            IplImage re_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage im_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);

            IplImage highPassX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage highPassY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);

            IplImage idftImage = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage h2_idftImage = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);

            CvMat realImage;

            // do dft
            CvMat srcMat = dft(dIdz);
            // The same spectrum is split into two sets of real and imaginary planes, so the X and
            // Y filters can each be applied to an independent copy.
            Cv.Split(srcMat /* Complex Image */, re_dftX /* Real Image */,
                  im_dftX /* Imaginary Image */, null, null);

            Cv.Split(srcMat /* Complex Image */, re_dftY /* Real Image */,
                  im_dftY /* Imaginary Image */, null, null);

            Cv.ReleaseMat(srcMat);

            //make high pass filter
            highPassX = MakeHighPassFilterX(highPassX, highPassParameter);
            // Both filters are real, so each one scales the real and imaginary parts of a
            // frequency bin by the same factor.
            highPassY = MakeHighPassFilterY(highPassY, highPassParameter);

            // Each line is an element-wise product, so the filter only reweights frequencies and
            // leaves each bin's phase unchanged.
            Cv.Mul(re_dftX, highPassX, re_dftX);
            Cv.Mul(im_dftX, highPassX, im_dftX);

            Cv.Mul(re_dftY, highPassY, re_dftY);
            Cv.Mul(im_dftY, highPassY, im_dftY);

            //re_dftを綺麗に復元
            Cv.Merge(re_dftX, im_dftX, null, null, dftImage);
            Cv.Merge(re_dftY, im_dftY, null, null, h2_dftImage);

            //idft
            idftImage = idft(dftImage);
            // Each idft result is a new image; the top-left imageWidth x imageHeight region is the
            // one that matches the unpadded input.
            h2_idftImage = idft(h2_dftImage);

            //Cropping
            IplImage dstRegion = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage dstRegionY = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            CvMat calImage;
            Cv.GetSubRect(idftImage, out calImage, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(calImage, dstRegion);
            Cv.GetSubRect(h2_idftImage, out calImage, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(calImage, dstRegionY);


            //calc intensity(x, y)
            Cv.Div(dstRegion, centerImage, dstRegion);
            // Each directional result is divided by the centre-plane intensity before the second
            // filtering pass, and the order of the two passes matters.
            Cv.Div(dstRegionY, centerImage, dstRegionY);

            // make complex image for BCCB
            dftImage = dft(dstRegion);
            h2_dftImage = dft(dstRegionY);

            Cv.Split(dftImage /* Complex Image */, re_dftX /* Real Image */,
              im_dftX /* Imaginary Image */, null, null);
            Cv.Split(h2_dftImage /* Complex Image */, re_dftY /* Real Image */,
              im_dftY /* Imaginary Image */, null, null);

            // The second pass reuses the same highPassX and highPassY, so each direction is
            // filtered twice in total, once before and once after the division.
            Cv.Mul(re_dftX, highPassX, re_dftX);
            Cv.Mul(im_dftX, highPassX, im_dftX);
            Cv.Mul(re_dftY, highPassY, re_dftY);
            Cv.Mul(im_dftY, highPassY, im_dftY);

            // make complex image by BCCB
            Cv.Merge(re_dftX, im_dftX, null, null, dftImage);
            Cv.Merge(re_dftY, im_dftY, null, null, h2_dftImage);

            //idft
            idftImage = idft(dftImage);
            h2_idftImage = idft(h2_dftImage);

            // sum 
            Cv.Add(idftImage, h2_idftImage, idftImage);

            Cv.GetSubRect(idftImage, out realImage, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(realImage, intensity); // intensity is extreacting

            //---------------------------
            // release images
            //---------------------------
            Cv.ReleaseMat(dftImage);
            Cv.ReleaseMat(h2_dftImage);
            Cv.ReleaseImage(re_dftX);
            Cv.ReleaseImage(re_dftY);
            Cv.ReleaseImage(im_dftX);
            Cv.ReleaseImage(im_dftY);
            Cv.ReleaseImage(highPassX);
            Cv.ReleaseImage(highPassY);
            Cv.ReleaseImage(idftImage);
            Cv.ReleaseImage(h2_idftImage);
            Cv.ReleaseImage(dstRegion);
            Cv.ReleaseImage(dstRegionY);


            // Ownership of intensity passes to the caller; all intermediates listed above are
            // released here.
            return intensity;
        }

        private IplImage TIEAdridgedDCTBase(IplImage dIdz, int highPassParameter, int imageWidth, int imageHeight)
        {
            //---------------------------------
            // init images.
            //---------------------------------
            IplImage intensity = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);//出力用IplImage.
            // The DCT is taken of the full input, whose size the caller passes in as imageWidth x
            // imageHeight.
            IplImage dst = dct(dIdz);

            //---------------------------------
            // make highPass image.
            //---------------------------------
            IplImage highPass = Cv.CreateImage(new CvSize(dst.Width, dst.Height), BitDepth.F32, 1);
            // The filter is allocated with the DCT's dimensions so that the element-wise
            // multiplication below lines up.
            highPass = MakeHighPassFilterForDCT(highPass, highPassParameter);

            //---------------------------------
            // apply High Pass Filter to image.
            //---------------------------------
            Cv.Mul(dst, highPass, dst);

            //7 do Inverse DCT
            IplImage idct_image = idct(dst);

            intensity.Zero();

            CvMat imageAfterCalculate;
            // Crops the top-left region of the inverse transform to imageWidth x imageHeight. In
            // QPM_4THOrder these are the padded sizes, so the whole frame is kept.
            Cv.GetSubRect(idct_image, out imageAfterCalculate, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(imageAfterCalculate, intensity);

            //---------------------------------
            // release images
            //---------------------------------
            Cv.ReleaseImage(dst);
            Cv.ReleaseImage(highPass);
            Cv.ReleaseImage(idct_image);

            return intensity;
        }

        #region "I12_Analysis"
        /// <summary>
        /// Filters dIdz with the kernel from MakMellorBadyFilter by complex multiplication of
        /// spectra. It then derives two further outputs by multiplying that filtered spectrum by i
        /// times a real odd filter, once along X and once along Y. Each output is cropped to the
        /// top-left quarter, for example 256x256 for a 512x512 input. When the input is the doubled
        /// mirror image from MakeImageWithOddBoundaryCondition, that quarter is where the unflipped
        /// data sits. The three out images belong to the caller.
        /// </summary>
        private void TIE_Calc_LocalPhase_Orientation_Energy(IplImage dIdz, int imageWidth, int imageHeight, double alpha,
            out IplImage dstIb, out IplImage dstH1Ib, out IplImage dstH2Ib)
        {
            CvMat regionPart;

            //get the optimal DFT size
            int src2OptimalWidth = Cv.GetOptimalDFTSize(imageHeight);
            int src2OptimalHeight = Cv.GetOptimalDFTSize(imageWidth);

            CvMat dftImage = Cv.CreateMat(src2OptimalWidth, src2OptimalHeight, MatrixType.F32C2);
            IplImage re_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage re_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage im_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage im_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage hilbertFilter = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            CvMat hilbertFilter_dft = Cv.CreateMat(src2OptimalWidth, src2OptimalHeight, MatrixType.F32C2);

            // calc phase
            //do dft
            dftImage = dft(dIdz);

            //make hilbertfilter
            hilbertFilter = MakMellorBadyFilter(hilbertFilter, alpha);

            //dft hilbert filter
            hilbertFilter_dft = dft(hilbertFilter);

            //frequency
            using (IplImage dftImgSplit1 = Cv.CreateImage(
                    new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            using (IplImage dftImgSplit2 = Cv.CreateImage(
                    new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            using (IplImage filterImgSplit1 = Cv.CreateImage(
                    new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            using (IplImage filterImgSplit2 = Cv.CreateImage(
                    new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))

            {
                Cv.Split(dftImage /* Complex Image */, dftImgSplit1 /* Real Image */,
                        dftImgSplit2 /* Imaginary Image */, null, null);
                Cv.Split(hilbertFilter_dft /* Complex Image */, filterImgSplit1 /* Real Image */,
                    filterImgSplit2 /* Imaginary Image */, null, null);

                // Complex product per bin: (a + ib)(c + id) = (ac - bd) + i(bc + ad), with a, b
                // from the image spectrum and c, d from the filter spectrum. The loop runs over
                // rows i and columns j of the padded size.
                for (int i = 0; i < src2OptimalWidth; i++)
                {
                    for (int j = 0; j < src2OptimalHeight; j++)
                    {

                        // Operation real part
                        re_dftX[i, j] = (CvScalar)((double)dftImgSplit1[i, j] * (double)filterImgSplit1[i, j] -
                            (double)dftImgSplit2[i, j] * (double)filterImgSplit2[i, j]);

                        // Operation Im part
                        im_dftX[i, j] = (CvScalar)((double)dftImgSplit2[i, j] * (double)filterImgSplit1[i, j] +
                            (double)dftImgSplit1[i, j] * (double)filterImgSplit2[i, j]);
                    }
                }
            }

            Cv.Merge(re_dftX /* Real Image */, im_dftX /* Imaginary Image */,
                null, null, dftImage);

            //idft
            IplImage idftImage = idft(dftImage);
            // The filtered spectrum is copied into the Y buffers before the X buffers are
            // overwritten, so both directions start from the same product.
            Cv.Copy(re_dftX, re_dftY);
            Cv.Copy(im_dftX, im_dftY);

            //make odd frequency
            hilbertFilter = MakeOddFrequencyFilterX(hilbertFilter, 3000);
            using (IplImage conjOriRe_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            using (IplImage conjOriIm_dftX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            {
                // The originals are copied first because both output planes depend on both inputs;
                // overwriting re_dftX in place would corrupt the imaginary result.
                Cv.Copy(re_dftX, conjOriRe_dftX);
                Cv.Copy(im_dftX, conjOriIm_dftX);

                // Multiplying by i·H maps (re + i·im) to (-im·H) + i(re·H): the real part is
                // -im·H, through the -1 scale, and the imaginary part is re·H.
                Cv.Mul(conjOriIm_dftX, hilbertFilter, re_dftX, -1);
                Cv.Mul(conjOriRe_dftX, hilbertFilter, im_dftX);
            }

            // The same hilbertFilter image is refilled with the Y filter, so the X multiplication
            // above must finish first.
            hilbertFilter = MakeOddFrequencyFilterY(hilbertFilter, 3000);
            using (IplImage conjOriRe_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            using (IplImage conjOriIm_dftY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1))
            {
                Cv.Copy(re_dftY, conjOriRe_dftY);
                Cv.Copy(im_dftY, conjOriIm_dftY);

                Cv.Mul(conjOriIm_dftY, hilbertFilter, re_dftY, -1);
                Cv.Mul(conjOriRe_dftY, hilbertFilter, im_dftY);
            }

            // re_dftを綺麗に復元
            IplImage idftImageX = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            IplImage idftImageY = Cv.CreateImage(new CvSize(src2OptimalHeight, src2OptimalWidth), BitDepth.F32, 1);
            Cv.Merge(re_dftX, im_dftX, null, null, dftImage);

            // idft
            idftImageX = idft(dftImage);

            // re_dftを綺麗に復元
            dftImage.Zero();
            Cv.Merge(re_dftY, im_dftY, null, null, dftImage);
            
            // idft
            idftImageY = idft(dftImage);

            // calc I0
            dstIb = Cv.CreateImage(new CvSize(imageWidth / 2, imageHeight / 2), BitDepth.F32, 1);
            Cv.GetSubRect(idftImage /* 1 channel(R) */, out regionPart, new CvRect(0, 0, imageWidth / 2, imageHeight / 2));
            Cv.Copy(regionPart, dstIb);

            // calc H1
            dstH1Ib = Cv.CreateImage(new CvSize(imageWidth / 2, imageHeight / 2), BitDepth.F32, 1);
            Cv.GetSubRect(idftImageX /* 1 channel(R) */, out regionPart, new CvRect(0, 0, imageWidth / 2, imageHeight / 2));
            Cv.Copy(regionPart, dstH1Ib);

            // calc H2
            dstH2Ib = Cv.CreateImage(new CvSize(imageWidth / 2, imageHeight / 2), BitDepth.F32, 1);
            Cv.GetSubRect(idftImageY /* 1 channel(R) */, out regionPart, new CvRect(0, 0, imageWidth / 2, imageHeight / 2));
            Cv.Copy(regionPart, dstH2Ib);

            // release images
            Cv.ReleaseMat(dftImage);
            Cv.ReleaseImage(hilbertFilter);
            Cv.ReleaseImage(re_dftX);
            Cv.ReleaseImage(re_dftY);
            Cv.ReleaseImage(im_dftX);
            Cv.ReleaseImage(im_dftY);
            Cv.ReleaseImage(idftImage);
            Cv.ReleaseImage(idftImageX);
            Cv.ReleaseImage(idftImageY);
        }

        /// <summary>
        /// Builds a 2w x 2h image from four w x h tiles, for example 200x160 from a 100x80 input.
        /// The tiles are the original at top-left, a left-right mirror at top-right, an up-down
        /// mirror at bottom-left and both flips at bottom-right. Repeating this tile periodically
        /// leaves no jump at the edges, which suits a DFT. dIdz must be exactly imageWidth x
        /// imageHeight for the copies to fit, and the caller releases the result.
        /// </summary>
        private IplImage MakeImageWithOddBoundaryCondition(IplImage dIdz, int imageWidth, int imageHeight)
        {
            IplImage flippedImage = Cv.CreateImage(new CvSize(imageWidth * 2, imageHeight * 2), BitDepth.F32, 1);
            IplImage r_flipped_dIdz = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage v_flipped_dIdz = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            IplImage vr_flipped_dIdz = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);

            Cv.Flip(dIdz, r_flipped_dIdz, FlipMode.Y);
            Cv.Scale(r_flipped_dIdz, r_flipped_dIdz, 1);
            Cv.Flip(dIdz, v_flipped_dIdz, FlipMode.X);
            Cv.Scale(v_flipped_dIdz, v_flipped_dIdz, 1);
            Cv.Flip(dIdz, vr_flipped_dIdz, FlipMode.XY);

            CvMat region;

            Cv.GetSubRect(flippedImage, out region, new CvRect(0, 0, imageWidth, imageHeight));
            Cv.Copy(dIdz, region);
            Cv.GetSubRect(flippedImage, out region, new CvRect(imageWidth, 0, imageWidth, imageHeight));
            Cv.Copy(r_flipped_dIdz, region);
            Cv.GetSubRect(flippedImage, out region, new CvRect(0, imageHeight, imageWidth, imageHeight));
            Cv.Copy(v_flipped_dIdz, region);
            Cv.GetSubRect(flippedImage, out region, new CvRect(imageWidth, imageHeight, imageWidth, imageHeight));
            Cv.Copy(vr_flipped_dIdz, region);
            Cv.ReleaseImage(r_flipped_dIdz);
            Cv.ReleaseImage(v_flipped_dIdz);
            Cv.ReleaseImage(vr_flipped_dIdz);

            return flippedImage;
        }

        private IplImage MakeImageWithAperture(IplImage dIdz, int imageWidth, int imageHeight, int apertureWidth)
        {
            // The new image is larger by twice apertureWidth in each direction; with 100x80 and a
            // border of 10 it is 120x100.
            IplImage aperturedImage = Cv.CreateImage(new CvSize(imageWidth + 2 * apertureWidth, imageHeight + 2 * apertureWidth), BitDepth.F32, 1);
            // Zeroing first leaves a zero border of apertureWidth around the copied data.
            aperturedImage.Zero();
            CvMat region;
            Cv.GetSubRect(aperturedImage, out region, new CvRect(apertureWidth, apertureWidth, imageWidth, imageHeight));
            Cv.Copy(dIdz, region);

            return aperturedImage;
        }

        #endregion

        /// <summary>
        /// Calculates the first intensity derivative along z at the center plane.
        /// </summary>
        /// <param name="src1">original image</param>
        /// <param name="order">order of the fitted polynomial</param>
        /// <param name="centerZ">Z origin</param>
        private unsafe IplImage CalcFirstIntensityDerivative(IImageData src1, int order, int centerZ)
        {
            int imageWidth = src1.Width;
            int imageHeight = src1.Height;
            int subImages = src1.NumImages;
            // zRangeMax is the smaller of the room above centerZ (NumImages - centerZ) and below
            // it (centerZ - 1). For NumImages 21 and centerZ 10, it is min(11, 9) = 9.
            int zRangeMax = subImages - centerZ < centerZ - 1 ? subImages - centerZ : centerZ - 1;

            OcvImageData o_src1 = src1 as OcvImageData;

            // ****************************************
            // Get Image list.
            // ****************************************
            List<int> zIndexListA = new List<int>() { centerZ };
            List<float> actualZIndexListA = new List<float>() { 0.0f };

            // Offsets 2^i - 1 (1, 3, 7, 15 and so on) are added symmetrically while 2^i ≤
            // zRangeMax, with at most ten pairs. With zRangeMax 9 the offsets are 1, 3 and 7,
            // giving indices 3, 7, 9, 10, 11, 13 and 17. Since each offset is at most zRangeMax -
            // 1, every index stays between 2 and NumImages - 1. If zRangeMax is below 2, only the
            // centre plane is used.
            for (int i = 1; i <= 10; i++)
            {
                if (zRangeMax < Math.Pow(2, i))
                    break;

                int actualZ = (int)Math.Pow(2, i) - 1;

                zIndexListA.Add(centerZ + actualZ);
                zIndexListA.Add(centerZ - actualZ);
                actualZIndexListA.Add(actualZ);
                actualZIndexListA.Add(-actualZ);
            }

            // Both lists sort into the same order because each index equals centerZ plus its
            // offset, so the k-th plane still pairs with the k-th offset, for example -7 with
            // index 3.
            zIndexListA.Sort();
            actualZIndexListA.Sort();

            // ****************************************
            // Create destination image.
            // ****************************************

            IplImage srcImage = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            // Rows are addressed through WidthStep rather than width × 4, because IplImage rows
            // may be padded.
            int pixelWidthStep = srcImage.WidthStep;

            byte* srcImagePointer = (byte*)srcImage.ImageDataPtr;

            int row = zIndexListA.Count;
            int col = order + 1;

            // AAA depends only on the offsets and the polynomial order, so it is built once and
            // shared by every pixel. row is the number of planes and col is order + 1.
            CvMat AAA = CalcFirstIntensityDerivativeByPixelBase1(actualZIndexListA, row, col);

            // ****************************************
            // Calculating images
            // ****************************************            
            Parallel.ForEach(
                Partitioner.Create(0, imageHeight),
                (range, loopState) =>
                {
                    // Each partition covers its own range of rows, so concurrent threads write to
                    // disjoint rows of srcImage through the raw pointer.
                    for (int heightIndex = range.Item1; heightIndex < range.Item2; heightIndex++)
                    {
                        int pixelHeightStep = pixelWidthStep * heightIndex;

                        for (int widthIndex = 0; widthIndex < imageWidth; widthIndex++)
                        {
                            List<float> differnces = new List<float>();
                            foreach (int zIndex in zIndexListA)
                            {
                                // The intensities are gathered in the same sorted z order as
                                // actualZIndexListA, so the fit sees each sample at its matching
                                // offset.
                                differnces.Add((float)o_src1[widthIndex, heightIndex, zIndex]);
                            }

                            CvMat B = CalcFirstIntensityDerivativeByPixelBase2(AAA, differnces, row, col);
                            // Element 1 of the per-pixel result is stored as the derivative at
                            // offset 0, in units of one plane step.
                            float intensity = (float)B.ElementAt<CvScalar>(1).Val0;

                            *((float*)(srcImagePointer + pixelHeightStep) + widthIndex) = intensity;

                            // B is created for each pixel and released immediately, so native
                            // memory does not grow with the image size.
                            Cv.ReleaseMat(B);
                        }
                    }
                }
            );
            return srcImage;
        }
    }
}
