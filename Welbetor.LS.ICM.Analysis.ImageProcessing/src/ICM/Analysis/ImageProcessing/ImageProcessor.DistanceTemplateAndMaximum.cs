/*
 * Builds distance maps, local-maximum masks and correlation maps for stacks of image slices,
 * working slice by slice on the OpenCV images inside OcvImageData. Where a method comes in two
 * forms, the returning overload allocates the output with CreateIImageData and calls the overload
 * that takes dst. If an AbortedException comes back, it releases that output before rethrowing, so
 * the caller only ever owns a completed image. The dst overloads check image types first, and
 * FindMaximum and FindMaximumWithoutBackground release their scratch images in finally. Template
 * matching uses OpenCV's MatchTemplate. Phase-only correlation uses either packed spectrum calls
 * or the static dft, Conj and idft helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OpenCvSharp;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Writes into each F32 dst slice the Euclidean distance from each pixel of the matching U8
        /// src slice to the nearest zero pixel, using OpenCV's L2 distance transform with a 5 by 5
        /// mask; background pixels get 0. Slices are independent, so ParallelFor runs them on
        /// numThread workers with a stop check reading isStoping. dst must already have the size
        /// and slice count of src.
        /// </summary>
        public void DistanceImage(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;
            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping, i =>
                {
                    Cv.DistTransform(o_src.OImage[i], o_dst.OImage[i], DistanceType.L2, 5);
                });
            }
            catch (AbortedException ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Marks the local maxima of the F32 image src1 that lie inside the nonzero area of the U8
        /// mask src2, writing them to a new U8 image that the caller owns and must release.
        /// </summary>
        public IImageData FindMaximumWithoutBackground(IImageData src1, IImageData src2)
        {
            var dst = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);

            try
            {
                this.FindMaximumWithoutBackground(src1, src2, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw (ex);
            }

            return dst;
        }

        /// <summary>
        /// FindMaximum marks every pixel that equals its neighbourhood maximum. That includes each
        /// pixel of a flat area, such as a zero background, so the AND with src2 keeps only maxima
        /// where the mask is set. The scratch mask im2 takes src1's size and slice count, so src2
        /// and dst must match them.
        /// </summary>
        public void FindMaximumWithoutBackground(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null || src1.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null || src2.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            var im2 = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);

            var o_src1 = src1 as OcvImageData;
            var o_src2 = src2 as OcvImageData;
            var o_im1 = im2 as OcvImageData;
            try
            {
                FindMaximum(o_src1, o_im1);
                AndImage(o_im1, o_src2, dst);
                ReleaseIImageData(o_im1);
            }
            catch (AbortedException ex)
            {
                throw (ex);
            }
            finally
            {
                ReleaseIImageData(o_im1);
            }

        }

        /// <summary>
        /// 極大点を出力する。
        /// </summary>
        public IImageData FindMaximum(IImageData src)
        {
            // The output takes src's size and slice count and is owned by the caller; it is
            // released here only when the dst overload ends in AbortedException.
            var dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

            try
            {
                this.FindMaximum(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw (ex);
            }

            return dst;
        }


        /// <summary>
        /// 極大点を出力する。
        /// </summary>
        public void FindMaximum(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            // Three scratch images hold the dilation, the difference and the thresholded mask. The
            // first two are F32 so that a small difference such as 0.2 stays above 0 instead of
            // rounding to 0 and being taken for a maximum.
            var im1 = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            var im2 = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            var im3 = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

            var o_src = src as OcvImageData;
            var o_im1 = im1 as OcvImageData;
            var o_im2 = im2 as OcvImageData;
            var o_im3 = im3 as OcvImageData;
            try
            {
                // Dilation with size 3 gives each pixel its neighbourhood maximum, so dilated
                // minus src is 0 exactly where a pixel is not below any neighbour and positive
                // elsewhere. Threshold at 0 marks the positive pixels and NotImage inverts that,
                // leaving the maxima set. For a row 1, 3, 3, 2 the dilation is 3, 3, 3, 3 and the
                // difference is 2, 0, 0, 1. Both 3s are marked, so a plateau comes out as a block
                // rather than a single point.
                DilationImage(o_src, 3, o_im1);
                SubImage(o_im1, o_src, o_im2);
                Threshold(o_im2, 0, o_im3);
                NotImage(o_im3, dst);
                ReleaseIImageData(o_im1);
                ReleaseIImageData(o_im2);
                ReleaseIImageData(o_im3);
            }
            catch (AbortedException ex)
            {
                throw (ex);
            }
            finally
            {
                ReleaseIImageData(o_im1);
                ReleaseIImageData(o_im2);
                ReleaseIImageData(o_im3);
            }
        }

        /// <summary>
        /// Returns a new U8 map holding the best template score for each pixel of src1, scaled to 0
        /// to 255. The caller owns it; it is released here only when an AbortedException comes
        /// back.
        /// </summary>
        public IImageData FindTemplateMaching(IImageData src1, int size, string templateFolder)
        {
            var dst = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);

            try
            {
                this.FindTemplateMaching(src1, size, templateFolder, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw (ex);
            }

            return dst;
        }

        /// <summary>
        /// Loads each file of templateFolder as a template and smooths it with MeanImage, then
        /// scores src1 against all templates through the list overload of TemplateMath. size is the
        /// smoothing width and must be odd and at least 3, so 3, 5 and 7 pass while 1 and 4 throw.
        /// </summary>
        public void FindTemplateMaching(IImageData src1, int size, string templateFolder, IImageData dst)
        {
            if (src1 == null || src1.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (size % 2 == 0 || size < 3)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            var src2List = new List<IImageData>();
            // Every file in the caller's template folder is read as a TIFF template, so the folder
            // must hold only loadable images.
            var di = new DirectoryInfo(templateFolder);

            foreach (var fi in di.GetFiles())
            {
                var timgstack1 = new ImageStack<YCVImage>();
                var timgstack2 = new ImageStack<YCVImage>();
                var timg1 = YCVImageLoader.LoadFromStandardTiffFile(fi);
                var timg2 = new YCVImage(src1.Width, src1.Height);
                timg2.Description = timg1.Description;
                for (int y = 0; y < timg1.Height; y++)
                {
                    for (int x = 0; x < timg1.Width; x++)
                    {

                        timg2.data[x + y * timg2.Width] = timg1.data[x + y * timg1.Width];
                    }
                }
                timgstack1.Add(1, timg1);
                timgstack2.Add(1, timg2);

                IImageData tsrc2;
                IImageData tdst;

                ConvertYCVImageToIImageData(timgstack1, out tdst, false);
                ConvertYCVImageToIImageData(timgstack2, out tsrc2, false);

                // tdst, converted from the template at the template's own size, is smoothed in
                // place and becomes one entry of the template list.
                MeanImage(tdst, size, tdst);

                src2List.Add(tdst);
            }

            try
            {
                // The best scores, 0 to 1, are written into the caller's dst as 0 to 255.
                var o_score = this.TemplateMath(src1, src2List) as OcvImageData;
                var o_dst = dst as OcvImageData;
                for (int i = 0; i < o_score.OImage.Count; i++)
                {
                    // ConvertScale multiplies by 255 and saturates into the U8 slice, so a score
                    // of 0.5 becomes about 128 and 1 becomes 255. TemplateMath starts from 0,
                    // which leaves no negative scores to clip.
                    Cv.ConvertScale(o_score.OImage[i], o_dst.OImage[i], 255);
                }
                ReleaseIImageData(o_score);
            }
            catch (AbortedException ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Scores every position of template src2 over src1 with the normalised correlation
        /// coefficient, which runs from -1 to 1. It returns a full-size F32 image, owned by the
        /// caller, with each score at the pixel under the template's centre and 0 elsewhere. For a
        /// 100 by 80 slice and an 11 by 9 template, the score map is 90 by 72 and lands at offset
        /// (5, 4). That leaves a zero border of 5 columns on each side and 4 rows at top and
        /// bottom. src2 needs as many slices as src1 and must not be larger than it.
        /// </summary>
        public IImageData TemplateMath(IImageData src1, IImageData src2)
        {
            int width1 = src1.Width;
            int height1 = src1.Height;
            int width2 = src2.Width;
            int height2 = src2.Height;

            IImageData buf = CreateIImageData(ImageType.F32, width1 - width2 + 1, height1 - height2 + 1, src1.NumImages);
            IImageData buf2 = CreateIImageData(ImageType.F32, width1, height1, src1.NumImages);

            OcvImageData oc_src1 = src1 as OcvImageData;
            OcvImageData oc_src2 = src2 as OcvImageData;
            OcvImageData oc_buf = buf as OcvImageData;                 
            OcvImageData oc_buf2 = buf2 as OcvImageData;
            
            // buf2 is cleared because only the placed score rectangle is written, and the border
            // must read as 0.
            for (int i = 0; i < oc_buf2.OImage.Count; i++)
            {
                oc_buf2.OImage[i].Zero();
            }           
            for (int i = 0; i < oc_src1.OImage.Count; i++)
            {                
                Cv.MatchTemplate(oc_src1.OImage[i], oc_src2.OImage[i], oc_buf.OImage[i], MatchTemplateMethod.CCoeffNormed);
                CvMat im_subr;
                // GetSubRect gives a header onto buf2's own memory, so copying the scores into
                // im_subr writes them straight into buf2 at the centred offset.
                Cv.GetSubRect(oc_buf2.OImage[i], out im_subr, new CvRect(width2 / 2, height2 / 2, width1 - width2 + 1, height1 - height2 + 1));
                Cv.Copy(oc_buf.OImage[i], im_subr);

                OcvImageDataIO.SaveOffloatImage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "fff.tif"), oc_buf2.OImage[i]);
            }

            ReleaseIImageData(buf);
            return buf2;
        }


        /// <summary>
        /// Applies the single-template scoring to each template, and templates may differ in size.
        /// For each pixel, buf2 keeps the highest score seen so far. Because buf2 starts at 0 and
        /// each template's border is 0, negative scores never appear, and a pixel no template
        /// matched positively stays 0. An empty list gives all zeros. The caller owns the returned
        /// image.
        /// </summary>
        public IImageData TemplateMath(IImageData src1, List<IImageData> templateList)
        {
            int width1 = src1.Width;
            int height1 = src1.Height;

            IImageData buf2 = CreateIImageData(ImageType.F32, width1, height1, src1.NumImages);

            OcvImageData oc_src1 = src1 as OcvImageData;
            OcvImageData oc_buf2 = buf2 as OcvImageData;

            for (int i = 0; i < oc_buf2.OImage.Count; i++)
            {
                oc_buf2.OImage[i].Zero();
            }
            foreach (var item in templateList)
            {
                int width2 = item.Width;
                int height2 = item.Height;

                // buf and buf3 are sized for the current template and released at the end of its
                // iteration, while buf2 carries the running maximum across all templates.
                IImageData buf = CreateIImageData(ImageType.F32, width1 - width2 + 1, height1 - height2 + 1, src1.NumImages);
                IImageData buf3 = CreateIImageData(ImageType.F32, width1, height1, src1.NumImages);
                OcvImageData oc_src2 = item as OcvImageData;
                OcvImageData oc_buf = buf as OcvImageData;
                OcvImageData oc_buf3 = buf3 as OcvImageData;

                for (int i = 0; i < oc_buf3.OImage.Count; i++)
                {
                    oc_buf3.OImage[i].Zero();
                }
                for (int i = 0; i < oc_src1.OImage.Count; i++)
                {
                    Cv.MatchTemplate(oc_src1.OImage[i], oc_src2.OImage[i], oc_buf.OImage[i], MatchTemplateMethod.CCoeffNormed);
                    CvMat im_subr;
                    Cv.GetSubRect(oc_buf3.OImage[i], out im_subr, new CvRect(width2 / 2, height2 / 2, width1 - width2 + 1, height1 - height2 + 1));
                    Cv.Copy(oc_buf.OImage[i], im_subr);

                    // Cv.Max writes back into buf2 in place, folding this template's centred
                    // scores into the running best.
                    Cv.Max(oc_buf2.OImage[i], oc_buf3.OImage[i], oc_buf2.OImage[i]);
                    OcvImageDataIO.SaveOffloatImage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "fff.tif"), oc_buf2.OImage[i]);
                }

                ReleaseIImageData(buf);
                ReleaseIImageData(buf3);
            }
            return buf2;
        }



        /// <summary>
        /// Computes phase-only correlation through packed real DFTs, padded to the full linear
        /// correlation size: 100 by 80 and 20 by 10 inputs give a 119 by 89 output, with planes
        /// padded to GetOptimalDFTSize of that. Each spectrum is divided by its own magnitude so
        /// only its phase remains. The first is then multiplied by the conjugate of the second, and
        /// the inverse transform peaks at the shift that aligns the inputs. The caller owns the
        /// returned F32 image.
        /// </summary>
        public IImageData PhaseOnlyCorriration2(IImageData src1, IImageData src2)
        {
            int width1 = src1.Width;
            int height1 = src1.Height;
            int width2 = src2.Width;
            int height2 = src2.Height;
            int opt_img_h1 = Cv.GetOptimalDFTSize(height1 + height2 - 1);
            int opt_img_w1 = Cv.GetOptimalDFTSize(width1 + width2 - 1);

            IImageData buf = CreateIImageData(ImageType.F32, width1 + width2 - 1, height1 + height2 - 1, src1.NumImages);

            OcvImageData oc_src1 = src1 as OcvImageData;
            OcvImageData oc_src2 = src2 as OcvImageData;
            OcvImageData oc_buf = buf as OcvImageData;
            for (int i = 0; i < oc_src1.OImage.Count; i++)
            {
                CvMat im_f_real = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1);
                CvMat im_f_imag = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1);
                CvMat mul = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1);
                CvMat spe = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1);

                CvMat im_subr;
                // src1 goes to the top-left, and the columns to its right are cleared for its
                // rows. The row count passed to DFT tells OpenCV that only those rows hold data,
                // so the rows beneath need no clearing.
                Cv.GetSubRect(im_f_real, out im_subr, new CvRect(0, 0, width1, height1));
                Cv.Copy(oc_src1.OImage[i], im_subr);
                //Zero
                Cv.GetSubRect(im_f_real, out im_subr, new CvRect(width1, 0, im_f_real.Cols- width1, height1));
                Cv.Zero(im_subr);
                // A single-channel input gives OpenCV's packed real spectrum, and Scale divides by
                // the element count. MulSpectrums with ConjB multiplies the spectrum by its own
                // conjugate to give the squared magnitude, which Pow 0.5 turns into the magnitude.
                Cv.DFT(im_f_real, im_f_real, DFTFlag.Scale, height1);
                Cv.MulSpectrums(im_f_real, im_f_real, mul, MulSpectrumsFlag.ConjB);
                Cv.Pow(mul, mul, 0.5);
                // Multiplying by the reciprocal magnitude (0 where it is 0) keeps only the phase.
                Cv.Div(null, mul, mul);
                Cv.MulSpectrums(im_f_real, mul, im_f_real, MulSpectrumsFlag.None);

                // src2 gets the same padding and phase normalisation in im_f_imag, at the same
                // padded size, so the two spectra can be multiplied element by element.
                Cv.GetSubRect(im_f_imag, out im_subr, new CvRect(0, 0, width2, height2));
                Cv.Copy(oc_src2.OImage[i], im_subr);
                Cv.GetSubRect(im_f_imag, out im_subr, new CvRect(width2, 0, im_f_imag.Cols - width2, height2));
                Cv.Zero(im_subr);
                Cv.DFT(im_f_imag, im_f_imag, DFTFlag.Scale, height2);
                Cv.MulSpectrums(im_f_imag, im_f_imag, spe, MulSpectrumsFlag.ConjB);
                Cv.Pow(spe, spe, 0.5);
                Cv.Div(null, spe, spe);
                Cv.MulSpectrums(im_f_imag, spe, im_f_imag, MulSpectrumsFlag.None);

                // Multiplying by the conjugate of src2's spectrum forms the cross-power spectrum.
                // InverseScale divides by the element count, and passing buf.Height lets OpenCV
                // compute only the rows that are copied out.
                Cv.MulSpectrums(im_f_real, im_f_imag, im_f_real, MulSpectrumsFlag.ConjB);
                Cv.DFT(im_f_real, im_f_real, DFTFlag.InverseScale, buf.Height);
                Cv.GetSubRect(im_f_real, out im_subr, new CvRect(0, 0, buf.Width, buf.Height));
                Cv.Copy(im_subr, oc_buf.OImage[i]);
                OcvImageDataIO.SaveOffloatImage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ddd.tif"), buf, 0);
            }

            return buf;
        }


        /// <summary>
        /// Computes phase-only correlation through complex DFTs at src1's size. src2 is placed at
        /// the top-left of a zeroed src1-sized image so both spectra share one padded size. Each
        /// spectrum element is reduced to unit magnitude, the product is inverse transformed, and
        /// the top-left src1-sized block of the real part fills the returned F32 image, which the
        /// caller owns. src2 must fit inside src1.
        /// </summary>
        public IImageData PhaseOnlyCorriration(IImageData src1, IImageData src2)
        {
            int width1 = src1.Width;
            int height1 = src1.Height;
            int width2 = src2.Width;
            int height2 = src2.Height;


            IImageData buf = CreateIImageData(ImageType.F32, width1, height1, src1.NumImages);

            OcvImageData oc_src1 = src1 as OcvImageData;
            OcvImageData oc_src2 = src2 as OcvImageData;
            OcvImageData oc_buf = buf as OcvImageData;
            for (int i = 0; i < oc_src1.OImage.Count; i++)
            {
                int opt_img_h1 = Cv.GetOptimalDFTSize(height1);
                int opt_img_w1 = Cv.GetOptimalDFTSize(width1);

                IplImage img1 = Cv.CreateImage(new CvSize(width1, height1), BitDepth.F32, 1);
                IplImage img2 = Cv.CreateImage(new CvSize(width2, height2), BitDepth.F32, 1);
                IplImage subimg = Cv.CreateImage(new CvSize(width1, height1), BitDepth.F32, 1);
                IplImage im_Inverse = Cv.CreateImage(new CvSize(width1, height1), BitDepth.F32, 1);


                CvMat dft1 = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C2);
                CvMat dft2 = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C2);
                CvMat dft_mul = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C2);

                CvScalar av1;
                CvScalar sd1;
                CvScalar av2;
                CvScalar sd2;

                oc_src1.OImage[i].AvgSdv(out av1, out sd1);
                oc_src2.OImage[i].AvgSdv(out av2, out sd2);




                av1.Val0 = 0;
                av2.Val0 = 0;

                // SubS writes into the separate F32 images img1 and img2, so the later steps work
                // on F32 copies and the source slices are left unchanged.
                oc_src1.OImage[i].SubS(av1, img1);
                oc_src2.OImage[i].SubS(av2, img2);

                CvMat im_subr;
                Cv.GetSubRect(subimg, out im_subr, new CvRect(0, 0, width2, height2));
                subimg.Zero();
                Cv.Copy(img2, im_subr);

                // dft pads to the optimal size and transforms. Conj negates the imaginary parts of
                // the second spectrum in place, so the product below is src1's spectrum times the
                // conjugate of the template's.
                dft1 = dft(img1);
                dft2 = Conj(dft(subimg));

                using (IplImage picdft1real = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                using (IplImage picdft1imag = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                using (IplImage picdft2real = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                using (IplImage picdft2imag = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                using (IplImage picresultreal = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                using (IplImage picresultimag = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1))
                {
                    Cv.Split(dft1, picdft1real, picdft1imag, null, null);
                    Cv.Split(dft2, picdft2real, picdft2imag, null, null);

                    //phaseOnly
                    for (int y = 0; y < opt_img_h1; y++)
                    {
                        for (int x = 0; x < opt_img_w1; x++)
                        {
                            double absvalue1 = Math.Sqrt((double)picdft1real[y, x] * (double)picdft1real[y, x] + (double)picdft1imag[y, x] * (double)picdft1imag[y, x]);
                            picdft1real[y, x] = (CvScalar)((double)picdft1real[y, x] / absvalue1);
                            picdft1imag[y, x] = (CvScalar)((double)picdft1imag[y, x] / absvalue1);
                            double absvalue2 = Math.Sqrt((double)picdft2real[y, x] * (double)picdft2real[y, x] + (double)picdft2imag[y, x] * (double)picdft2imag[y, x]);
                            picdft2real[y, x] = (CvScalar)((double)picdft2real[y, x] / absvalue2);
                            picdft2imag[y, x] = (CvScalar)((double)picdft2imag[y, x] / absvalue2);

                            picresultreal[y, x] = (CvScalar)((double)picdft1real[y, x] * (double)picdft2real[y, x] - (double)picdft1imag[y, x] * (double)picdft2imag[y, x]);
                            picresultimag[y, x] = (CvScalar)((double)picdft1real[y, x] * (double)picdft2imag[y, x] + (double)picdft2real[y, x] * (double)picdft1imag[y, x]);
                        }
                    }

                    Cv.Merge(picresultreal, picresultimag, null, null, dft_mul);
                }
                // The inverse has the padded size; its top-left part, the size of src1, fills the slice.
                im_Inverse = idft(dft_mul);
                Cv.GetSubRect(im_Inverse, out im_subr, new CvRect(0, 0, width1, height1));
                Cv.Copy(im_subr, oc_buf.OImage[i]);

                dft1.Dispose();
                dft2.Dispose();
                dft_mul.Dispose();
                im_Inverse.Dispose();
            }

            return buf;
        }

        /// <summary>
        /// Returns a new two-channel F32 matrix of GetOptimalDFTSize rows and columns holding the
        /// forward DFT of img, which is used as the real part with a zero imaginary part. Only the
        /// padding columns to the right are cleared, because passing img.Height as the row count
        /// tells Cv.DFT that the rows below are zero. A 100 by 80 image is already optimal, so
        /// nothing is padded. No Scale flag is passed, so values are unscaled.
        /// </summary>
        public static CvMat dft(IplImage img)
        {
            IplImage realInput = Cv.CreateImage(img.Size, BitDepth.F32, 1);
            IplImage imaginaryInput = Cv.CreateImage(img.Size, BitDepth.F32, 1);
            IplImage complexInput = Cv.CreateImage(img.Size, BitDepth.F32, 2);

            // Scale with factor 1 and offset 0 copies img into the F32 real plane, converting its
            // depth if it is not already F32.
            Cv.Scale(img, realInput, 1.0, 0.0);
            Cv.Zero(imaginaryInput);
            Cv.Merge(realInput, imaginaryInput, null, null, complexInput);

            int opt_img_h1 = Cv.GetOptimalDFTSize(img.Height);
            int opt_img_w1 = Cv.GetOptimalDFTSize(img.Width);

            CvMat dft = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C2);
            CvMat im_subr;
            Cv.GetSubRect(dft, out im_subr, new CvRect(0, 0, img.Width, img.Height));
            Cv.Copy(complexInput, im_subr, null);
            if (dft.Cols > img.Width)
            {
                Cv.GetSubRect(dft, out im_subr, new CvRect(img.Width, 0, dft.Cols - img.Width, img.Height));
                Cv.Zero(im_subr);
            }
            Cv.DFT(dft, dft, DFTFlag.Forward, complexInput.Height);


            return dft;
        }

        /// <summary>
        /// Inverse-transforms the complex matrix in place, overwriting the caller's matrix, and
        /// returns only the real plane as a new F32 image. Without the Scale flag the values are
        /// not divided by the element count. The plane sizes come from GetOptimalDFTSize of the
        /// matrix, which equals the matrix size for matrices made by dft.
        /// </summary>
        public static IplImage idft(CvMat dft)
        {
            int opt_img_h1 = Cv.GetOptimalDFTSize(dft.Height);
            int opt_img_w1 = Cv.GetOptimalDFTSize(dft.Width);
            IplImage realInput = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1);
            IplImage imaginaryInput = Cv.CreateImage(new CvSize(opt_img_w1, opt_img_h1), BitDepth.F32, 1);

            Cv.DFT(dft, dft, DFTFlag.Inverse, opt_img_h1);
            Cv.Split(dft, realInput, imaginaryInput, null, null);

            return realInput;
        }

        /// <summary>
        /// Negates the imaginary channel of a two-channel matrix in place and returns the same
        /// matrix, so a+bi becomes a-bi. The planes are sized by GetOptimalDFTSize of the matrix,
        /// which matches it only when its sizes are already optimal, as for matrices from dft.
        /// </summary>
        public static CvMat Conj(CvMat dft)
        {
            int opt_img_h1 = Cv.GetOptimalDFTSize(dft.Height);
            int opt_img_w1 = Cv.GetOptimalDFTSize(dft.Width);
            using (CvMat real = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1))
            using (CvMat imaginary = Cv.CreateMat(opt_img_h1, opt_img_w1, MatrixType.F32C1))
            {
                Cv.Split(dft , real, imaginary, null, null);
                for(int y = 0; y < opt_img_h1; y++)
                {
                    for(int x = 0; x < opt_img_w1; x++)
                    {
                        imaginary[y, x] = -1 * imaginary[y, x];
                    }
                }
                Cv.Merge(real, imaginary, null, null, dft);
            }

            return dft;
        }

        public IImageData DistanceImage3D(IImageData src)
        {
            // The 3D distance map takes src's size and slice count; the caller owns it, and it is
            // released here only if an AbortedException comes back.
            var dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                this.DistanceImage3D(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw (ex);
            }

            return dst;
        }

        public void DistanceImage3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            DistanceImage3D(src, dst, null);
        }

        /// <summary>
        /// Runs a separable transform in three passes over dst. The Y pass fills dst from the U8
        /// source, and the XY and XYZ passes then work on dst in place, so the Y pass must come
        /// first. closestPoint, indexed [x, y, z], is handed to all three passes and is null when
        /// coming from the public overload.
        /// </summary>
        private void DistanceImage3D(IImageData src, IImageData dst, ClosestBackgroundPoint[,,] closestPoint)
        {
            var o_src = src as OcvImageData;
            var o_dst = dst as OcvImageData;

            DistTransformY(o_src.OImage, o_dst.OImage, closestPoint);
            DistTransformXY(o_dst.OImage, closestPoint);
            DistTransformXYZ(o_dst.OImage, closestPoint);
        }

        // distance transform in Y-direction
        private unsafe void DistTransformY(
            List<IplImage> src, List<IplImage> dst,
            ClosestBackgroundPoint[,,] closestPoint)
        {
            // yCoef is pixelRate.Y squared, so each result is stored as the squared column
            // distance times that factor.
            var yCoef = (float)(pixelRate.Y * pixelRate.Y);

            for (int z = 0; z < src.Count; ++z)
            {
                var width = src[z].Width;
                var srcHeight = src[z].Height;
                var srcWidthStep = src[z].WidthStep;
                var srcImagePointer = (byte*)src[z].ImageDataPtr;
                var dstWidthStep = dst[z].WidthStep;
                var dstImagePointer = (byte*)dst[z].ImageDataPtr;

                // Columns of a slice are independent, and each writes only its own dst pixels and
                // closestPoint entries, so they run in parallel. d steps 4 bytes per column
                // because dst holds floats, while s steps 1 byte in the U8 source.
                ParallelFor(0, width, numThread, () => isStoping, x =>
                {
                    var s = srcImagePointer + x;
                    var d = dstImagePointer + 4 * x;
                    var dist = 0;

                    int y;
                    var nonzeroCount = 0;
                    // The run of foreground at the top of the column has no background above it,
                    // so it gets float.MaxValue until the upward pass finds a nearer background. A
                    // column with no background keeps MaxValue throughout.
                    for (y = 0; y < srcHeight; ++y)
                    {
                        if (*s == 0) break;
                        ++nonzeroCount;
                        *(float*)d = float.MaxValue;
                        s += srcWidthStep;
                        d += dstWidthStep;
                    }
                    // From the first background pixel down, dist counts the rows since the last
                    // background pixel above and is 0 on background. It is stored unsquared for
                    // now, and closestPoint takes the pixel dist rows up.
                    for (; y < srcHeight; ++y)
                    {
                        if (*s == 0)
                        {
                            dist = 0;
                        }
                        else
                        {
                            ++dist;
                            ++nonzeroCount;
                        }
                        // Record the closest background point from a target point.
                        if (closestPoint != null)
                        {
                            closestPoint[x, y, z].x = x;
                            closestPoint[x, y, z].y = y - dist;
                            closestPoint[x, y, z].z = z;
                        }

                        *(float*)d = dist;

                        s += srcWidthStep;
                        d += dstWidthStep;
                    }
                    // A column holding both background and foreground is walked back up to account
                    // for background below. Take a column, top to bottom, of 1, 1, 0, 1, 1, 1, 0,
                    // 1. The downward pass gives Max, Max, 0, 1, 2, 3, 0, 1, and the final 1, with
                    // no background below, is only squared. Going up, each pixel keeps the smaller
                    // of its stored distance and the distance to background below, giving 4, 1, 0,
                    // 1, 4, 1, 0, 1 times yCoef.
                    if (0 < nonzeroCount && nonzeroCount < srcHeight)
                    {
                        do
                        {
                            s -= srcWidthStep;
                            d -= dstWidthStep;
                            --y;
                            *(float*)d = yCoef * *(float*)d * *(float*)d;
                        } while (*s != 0);
                        // dist restarts at 0 on the last background pixel, so from here it counts
                        // rows down to the nearest background below.
                        dist = 0;
                        while (y > 0)
                        {
                            s -= srcWidthStep;
                            d -= dstWidthStep;
                            --y;
                            if (*s == 0)
                            {
                                dist = 0;
                            }
                            else
                            {
                                ++dist;
                                float d2;
                                // On a tie the strict comparison keeps the distance from above
                                // together with its closestPoint entry; a nearer background below
                                // replaces both.
                                if (*(float*)d > dist)
                                {
                                    d2 = dist;
                                    if (closestPoint != null)
                                    {
                                        closestPoint[x, y, z].x = x;
                                        closestPoint[x, y, z].y = y + dist;
                                        closestPoint[x, y, z].z = z;
                                    }
                                }
                                else
                                {
                                    d2 = *(float*)d;
                                }
                                *(float*)d = yCoef * d2 * d2;
                            }
                        }
                    }
                });
            }
        }

     }

}
