/*
 * Filters stacks of F32 images. Each public filter has a wrapper and an overload: the wrapper
 * allocates a destination stack of the same size and releases it if an AbortedException escapes,
 * and the overload writes into a stack the caller supplies. Most overloads run one OpenCV call per
 * image through ParallelFor, which is given numThread and a delegate that reads isStoping. The
 * median filter instead works in parallel inside each image: it pads the image, sorts every padded
 * pixel so that each one gets a rank, stores the ranks in an integer image, and slides a
 * three-level rank histogram along each worker's rows in snake order. The edge-kernel calculation
 * and the CSV writers work on small CvMat kernels.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region カーネル計算
        /// <summary>
        /// Fills two of the kernels returned by InitializeKernel with raised-cosine ramps. It
        /// passes the first kernel and its decimal sum to SubKernel, then returns the largest
        /// positive entry of that kernel as SubKernel leaves it.
        /// </summary>
        public double CreateEdgeKernelCalc(int maskSize)
        {
            int numCase = 8;
            // This is 2*maskSize-1, the number of distinct values that fi_mI+fi_mJ can take. For
            // example, maskSize 3 gives 5, so the diagonal ramp below spans i+j from 0 to 4.
            int maskSizeSquare = (maskSize << 1) - 1;

            // Only indexes 0 and 1 of the returned array are filled here. Every element is
            // disposed before the method returns.
            CvMat[] cMask = InitializeKernel(numCase, maskSize, maskSize);

            // Math.Sin runs in double, but the ramp values and their running sums are kept as
            // decimal.
            decimal sinTotal = 0, sinTotal2 = 0, sinValue = 0, sinValue2 = 0;

            for (int fi_mI = 0; fi_mI < maskSize; fi_mI++)
            {
                for (int fi_mJ = 0; fi_mJ < maskSize; fi_mJ++)
                {
                    //--- 正弦計算 ---
                    sinValue = (decimal)Math.Sin((double)(3.14159265358979m * ((Decimal)fi_mJ + (Decimal)0.5) / (Decimal)maskSize - 4.712388980384685m));
                    // Because sin(x - 3π/2) equals cos(x), this maps cos(π(j+0.5)/n) from [-1,1]
                    // to [0,1]. The result is a column ramp that starts near 1, ends near 0 and is
                    // the same in every row. For maskSize 2 the columns get 0.8536 and 0.1464, so
                    // each row adds 1.0 and sinTotal ends at 2.0.
                    sinValue = (sinValue + Decimal.One) / (Decimal)2.0;
                    // Passing the value through float stores it at single precision, while
                    // sinTotal keeps the unrounded decimal.
                    cMask[0][fi_mI, fi_mJ] = (Double)(Single)sinValue;
                    sinTotal += sinValue;
                    //--- 正弦計算 ---
                    sinValue2 = (Decimal)Math.Sin((double)(3.14159265358979m * ((Decimal)fi_mJ + (Decimal)fi_mI + (Decimal)0.5) / (Decimal)maskSizeSquare + 1.570796326794895m));
                    // This is the same raised cosine, but of π(i+j+0.5)/(2n-1), so the ramp runs
                    // along anti-diagonals. Entries with equal i+j share a value, which falls from
                    // near 1 at the top-left to near 0 at the bottom-right.
                    sinValue2 = (sinValue2 + Decimal.One) / (Decimal)2.0;
                    cMask[1][fi_mI, fi_mJ] = (Double)(Single)sinValue2;
                    sinTotal2 += sinValue2;
                }
            }
            // Only cMask[0] and its sum go to SubKernel, and the maximum scan below reads that
            // matrix after SubKernel has run.
            SubKernel(cMask[0], maskSize, sinTotal);

            //--- 結果出力 ---
            double positiveValue = 0, MaxValue = 0;
            for (int fi_mI = 0; fi_mI < maskSize; fi_mI++)
            {
                for (int fi_mJ = 0; fi_mJ < maskSize; fi_mJ++)
                {
                    // Negative entries count as 0, so a kernel with no positive entry makes the
                    // method return 0.
                    positiveValue = cMask[0][fi_mI, fi_mJ] > 0 ? (Double)cMask[0][fi_mI, fi_mJ] : 0;
                    if (MaxValue < positiveValue)
                    {
                        MaxValue = positiveValue;
                    }
                }
            }

            foreach (CvMat cm in cMask) { cm.Dispose(); }

            return MaxValue;
        }

        /// <summary>
        /// Writes one kernel to a text file in a fixed folder named after method, replacing any
        /// earlier file with the same name. The file holds a header line with maskSize twice, a
        /// line containing 1, maskSizeY rows of maskSizeX space-separated values, and a final blank
        /// line. The file name is method__N_N.csv, where N is maskSize.
        /// </summary>
        private void ConfirmKernel(CvMat kernel, int maskNumber, int maskSize, int maskSizeY, int maskSizeX, string method)
        {
            
            string savePath = @"C:\TextureFilter\Kernel\";
            savePath = Path.Combine(savePath, (string)method + @"\");
            string savesize = maskSize.ToString();
            string savePath2 = savePath + (string)method + @"__" + savesize + @"_" + savesize + @".csv";
            bool append = false;

            // The folder is created when it is missing, because StreamWriter cannot create a file
            // in a directory that does not exist.
            if (Directory.Exists(savePath) == false)
                Directory.CreateDirectory(savePath);

            
            using (StreamWriter sw = new StreamWriter(savePath2, append))
            {
                sw.WriteLine("{0} {1}", maskSize, maskSize);
                sw.WriteLine("{0}", 1);
                for (int fi_mI = 0; fi_mI < maskSizeY; fi_mI++)
                {
                    for (int fi_mJ = 0; fi_mJ < maskSizeX; fi_mJ++)
                    {
                        sw.Write("{0} ", kernel[fi_mI, fi_mJ]);
                    }
                    sw.WriteLine();
                }
                sw.WriteLine();
            }
        }

        /// <summary>
        /// Writes kernel[0] through kernel[maskNumber-1] to separate files that end with the kernel
        /// index. For maskNumber 2 and maskSize 5 the files are method__5_5_0.csv and
        /// method__5_5_1.csv. Each file has the same layout as in the single-kernel overload, and
        /// maskNumber must not exceed kernel.Length.
        /// </summary>
        private void ConfirmKernel(CvMat[] kernel, int maskNumber, int maskSize, int maskSizeY, int maskSizeX, string method)
        {
            for (int fi_mCnt = 0; fi_mCnt < maskNumber; fi_mCnt++)
            {
                string savePath = @"C:\TextureFilter\Kernel\";
                savePath = Path.Combine(savePath, (string)method + @"\");
                string savesize = maskSize.ToString();
                string SaveNum = fi_mCnt.ToString();
                string savePath2 = savePath + (string)method + @"__" + savesize + @"_" + savesize + @"_" + SaveNum + @".csv";
                bool append = false;

                if (Directory.Exists(savePath) == false)
                    Directory.CreateDirectory(savePath);
                
                
                using (StreamWriter sw = new StreamWriter(savePath2, append))
                {
                    sw.WriteLine("{0} {1}", maskSize, maskSize);
                    sw.WriteLine("{0}", 1);
                    for (int fi_mI = 0; fi_mI < maskSizeY; fi_mI++)
                    {
                        for (int fi_mJ = 0; fi_mJ < maskSizeX; fi_mJ++)
                        {
                            sw.Write("{0} ", kernel[fi_mCnt][fi_mI, fi_mJ]);
                        }
                        sw.WriteLine();
                    }
                    sw.WriteLine();
                }
            }
        }
        #endregion


        /// <summary>Gaussian平滑化(MEAN)</summary>
        public IImageData MeanImage(IImageData src, int maskSize)
        {
            // Allocates an F32 stack with the source's width, height and image count. If an
            // AbortedException comes out of the worker overload, the stack is released before the
            // exception is rethrown; on success the caller owns the returned stack.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                MeanImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        public void MeanImage(IImageData src, int maskSize, IImageData dst)
        {
            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);

            // Each image is blurred independently. SmoothType.Blur is a normalised box average
            // over a maskSize by maskSize window: a 3 by 3 window holding eight zeros and one 9
            // yields 1.
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
            i =>
            {
                Cv.Smooth(o_src.OImage[i], o_dst.OImage[i], SmoothType.Blur, maskSize, maskSize, 0.0, 0.0);
            });
        }
        /// <summary>Sobelフィルタ</summary>
        public IImageData Sobel(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Sobel(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        public void Sobel(IImageData src, int maskSize, IImageData dst)
        {
            // Unlike the Mean and Gaussian overloads, this one requires both stacks to be F32 and
            // accepts only apertures 3, 5 and 7. Any other input throws ArgumentException.
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            switch (maskSize)
            {
                case 3:
                case 5:
                case 7:
                    // OK
                    break;
                default:
                    throw new ArgumentException("Invalid Parameter", "maskSize");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);
            // ApertureSize values equal the aperture width, so the validated integer selects the
            // matching Sobel aperture directly.
            ApertureSize castSize = (ApertureSize)maskSize;

            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i =>
                {
                    // Each iteration allocates its own four temporaries, so images processed in
                    // parallel never share buffers. Each temporary is released as soon as its
                    // result has been used.
                    IplImage imgX = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.Sobel(o_src.OImage[i], imgX, 1, 0, castSize);

                    IplImage imgXAbs = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.Abs(imgX, imgXAbs);
                    Cv.ReleaseImage(imgX);

                    IplImage imgY = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.Sobel(o_src.OImage[i], imgY, 0, 1, castSize);

                    IplImage imgYAbs = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                    Cv.Abs(imgY, imgYAbs);
                    Cv.ReleaseImage(imgY);

                    // The output is a quarter of |dx| plus a quarter of |dy|: for dx 8 and dy -4
                    // the pixel becomes 2 + 1 = 3. Taking absolute values first stops
                    // opposite-signed derivatives from cancelling.
                    Cv.AddWeighted(imgXAbs, 0.25, imgYAbs, 0.25, 0, o_dst.OImage[i]);
                    Cv.ReleaseImage(imgXAbs);
                    Cv.ReleaseImage(imgYAbs);
                }
            );
        }
        /// <summary>Laplaceフィルタ</summary>
        public IImageData Laplace(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Laplace(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void Laplace(IImageData src, int maskSize, IImageData dst )
        {
            // Uses the same F32 checks as Sobel, but aperture 1 is also accepted here.
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            switch (maskSize)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                    // OK
                    break;
                default:
                    throw new ArgumentException("Invalid Parameter", "maskSize");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);
            ApertureSize castSize = (ApertureSize)maskSize;

            // Each image is filtered with OpenCV's Laplacian at the chosen aperture, straight into
            // its destination image.
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Laplace(o_src.OImage[i], o_dst.OImage[i], castSize); }
            );
        }

        /// <summary>Gaussian平滑化</summary>
        public IImageData Gaussian(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Gaussian(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void Gaussian(IImageData src, int maskSize, IImageData dst)
        {
            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);
            // With a sigma of 0, OpenCV derives the Gaussian spread from maskSize, so the window
            // size alone sets how strongly the image is smoothed.
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Smooth(o_src.OImage[i], o_dst.OImage[i], SmoothType.Gaussian, maskSize, maskSize, 0.0, 0.0); }
            );
        }

        /// <summary>Dilation処理</summary>
        public IImageData DilationImage(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DilationImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void DilationImage(IImageData src, int maskSize, IImageData dst)
        {
            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);
            // One rectangular maskSize by maskSize element, anchored at maskSize/2, is shared
            // read-only by all iterations. For odd sizes the anchor is the centre: 5 gives anchor
            // (2,2), so each output pixel is the maximum over the 5 by 5 neighbourhood around it.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(maskSize, maskSize, maskSize / 2, maskSize / 2, ElementShape.Rect);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                    i => { Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel); }
                );
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                // The finally block releases the shared element after ParallelFor returns, whether
                // the loop finished normally or threw.
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>Erosion処理</summary>
        public IImageData ErosionImage(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ErosionImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void ErosionImage(IImageData src, int maskSize, IImageData dst)
        {
            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);
            // Uses the same shared element as dilation, but each output pixel takes the minimum
            // over the window.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(maskSize, maskSize, maskSize / 2, maskSize / 2, ElementShape.Rect);

            try
            {
                ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                    i => { Cv.Erode(o_src.OImage[i], o_dst.OImage[i], kernel); }
                );
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>中央値フィルタ</summary>
        public IImageData MedianImage(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                MedianImage(src, maskSize, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void MedianImage(IImageData src, int maskSize, IImageData dst)
        {
            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);

            // Images are processed one after another because MedianFilter splits each image's rows
            // across numThread workers itself.
            for (int i = 0; i < o_src.OImage.Count; i++)
            {
                MedianFilter(o_src.OImage[i], o_dst.OImage[i], maskSize);
            }
        }

        /// <summary> Median処理を行う .</summary>
        /// <param name="src">[in] 入力ディスプレイ画像配列.</param>
        /// <param name="dst">[in,out] 出力ディスプレイ画像配列.</param>
        /// <param name="maskSize"> </param>
        private unsafe void MedianFilter(IplImage src, IplImage dst, int maskSize)
        {
            // Finds the median through ranks. Every pixel of the padded image is sorted by value,
            // so its array position becomes a unique rank, and the window median is the med-th
            // smallest rank present, looked up again in srcVal. Each rank splits into a high,
            // middle and low byte. The histogram keeps counts for the first two bytes and a
            // presence flag for each rank, so one median lookup scans at most three blocks of 256
            // entries.
            if (src == null || src.Depth != BitDepth.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Depth != BitDepth.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            int r = (maskSize - 1) / 2;     // mask窓の半径（中心から外周までのピクセル数）
            int mr = 2 * r + 1;             // mask窓の1辺の長さ
            // med equals (mr*mr-1)/2, the zero-based position of the median inside the window. For
            // maskSize 5: r is 2, mr is 5 and med is 12, which is the 13th of 25 values. An even
            // maskSize behaves like the next smaller odd size: 4 gives r 1 and a 3 by 3 window.
            int med = 2 * r * r + 2 * r;    // median位置情報

            // srcVal holds one entry per padded pixel, together with its padded coordinates.
            ImageValue[] srcVal = GetImageValue(src, r);

            // After the sort, each entry's array index is its rank. Equal values still get
            // distinct ranks, but any of them gives back the same value, so ties do not change the
            // output.
            Array.Sort(srcVal, delegate (ImageValue x, ImageValue y) { return x.value.CompareTo(y.value); });

            // The ordinal image has the padded size and stores 32-bit integers, because ranks can
            // reach 2^24-1.
            IplImage ordImg = Cv.CreateImage(new CvSize(src.Width + 2 * r, src.Height + 2 * r), BitDepth.S32, 1);

            // Writes each entry's rank at its padded coordinates, which fills every pixel of
            // ordImg.
            GenerateOrdinalImage(srcVal, ordImg);

            int ordWidthStep = ordImg.WidthStep;
            int ordWidth = ordImg.Width;
            int ordHeight = ordImg.Height;
            byte* ordImgPtr = ordImg.ImageDataPtr;

            // ----
            int dstWidthStep = dst.WidthStep;
            int dstWidth = dst.Width;
            int dstHeight = dst.Height;

            // This loop runs over worker ids, not images. All workers read ordImg and srcVal and
            // write disjoint rows of dst.
            ParallelFor(0, numThread, numThread, () => isStoping,
			    threadID => {
				    // Rows are divided evenly by integer division: a height of 10 with 4 workers
				    // gives rows 0-1, 2-4, 5-6 and 7-9.
				    int beginY = dstHeight * threadID / numThread;
				    int endY = dstHeight * (threadID + 1) / numThread;

				    // Initialize histogram
				    var currentHG = new HierarichicalHG(ordWidth * ordHeight);

				    // Each worker owns its histogram, sized by the padded pixel count. Because of
				    // the r-pixel padding, ordImg row y is the top row of the window for output
				    // row y.
				    byte* ordStartPointer = ordImgPtr + beginY * ordWidthStep;

				    // Before the first row, the histogram is preloaded with an mr-1 by mr-1 strip
				    // on the side where that row's pass starts. Even rows move left to right and
				    // start from the left strip; odd rows start from the right strip, padded
				    // columns dstWidth to ordWidth-1. Each row then adds the strip's bottom row,
				    // and adds one full column per pixel.
				    if (beginY % 2 == 0) {
					    for (int i = 0; i < mr - 1; i++) {
						    currentHG.AddX(ordStartPointer, 0, mr - 1);
						    ordStartPointer += ordWidthStep;
					    }
				    } else {
					    for (int i = 0; i < mr - 1; i++) {
						    currentHG.AddX(ordStartPointer, dstWidth, ordWidth);
						    ordStartPointer += ordWidthStep;
                        }
				    }

					
				    // Move window through all lines. Emulate snake scanning.
				    byte* dstPointer = dst.ImageDataPtr + beginY * dstWidthStep;
				    // Snake scanning keeps the histogram valid from one row to the next. A row
				    // ends with its trailing strip on the side where the next row, of opposite
				    // parity, begins. Only the strip's top row has to be removed and the next
				    // row's bottom row added.
				    for (int j = beginY; j < endY; j++) {
					    float* dstFloatPtr = (float*)dstPointer;

					    // Move left / right
					    if (j % 2 == 0) {
						    // Update X counters

						    ordStartPointer = ordImgPtr + (mr - 1 + j) * ordWidthStep;
						    // Completes the left strip with the window's bottom row, padded row
						    // j+mr-1, giving mr rows of mr-1 columns.
						    currentHG.AddX(ordStartPointer, 0, mr - 1);

						    // left-to-rigth
						    for (int i = 0; i < dstWidth; i++) {
							    // Remember histogram value if last pixel was met (first in snake manner)
							    ordStartPointer = ordImgPtr + (j) * ordWidthStep + 4 * (mr - 1 + i);
							    // Adds padded column i+mr-1, the right edge, for rows j to j+mr-1.
							    // The histogram then holds exactly the mr by mr window centred on
							    // output pixel (j, i). The factor 4 is the byte width of one S32
							    // rank.
							    currentHG.AddY(ordStartPointer, ordWidthStep, 0, mr);

							    // Find median
							    int cumulative = 0;
							    int ss = 0;
							    int xx = 0;

							    // Finds the high-byte bucket ss that contains the median rank,
							    // leaving cumulative as the count of ranks in lower buckets. With
							    // med 4 and bucket counts 3 and 6: bucket 0 is passed because 3 ≤
							    // 4, and bucket 1 stops the scan with cumulative 3.
							    for (int coarse = 0; coarse < 256; ++coarse) {
								    cumulative += currentHG.HGcoarse0[coarse];

								    if (cumulative > med) {
									    cumulative -= currentHG.HGcoarse0[coarse];
									    break;
								    }

								    ss++;
							    }

							    // Repeats the search inside bucket ss over the middle byte. xx
							    // becomes the median rank's middle byte, and cumulative counts
							    // every smaller rank outside that block of 256 ranks.
							    for (int coarse = 0; coarse < 256; coarse++) {
								    cumulative += currentHG.HGcoarse1[ss, coarse];

								    if (cumulative > med) {
									    cumulative -= currentHG.HGcoarse1[ss, coarse];
									    break;
								    }

								    xx++;
							    }

							    // k is the first rank of block (ss, xx). Each set fine flag is a
							    // rank present in the window. The flag that lifts cumulative past
							    // med is the median rank, and its value is srcVal[k] because
							    // srcVal is sorted.
							    int k = (ss << 16) + (xx << 8);
							    for (int coarse = 0; coarse < 256; ++coarse) {
								    if (currentHG.HGfine[k]) {
									    cumulative = cumulative + 1;

									    if (cumulative > med) {
										    float value = srcVal[k].value;
										    dstFloatPtr[i] = value;
										    break; ;
									    }
								    }
								    k++;
							    }

							    // Update Y counters
							    ordStartPointer = ordImgPtr + (j) * ordWidthStep + 4 * (i);
							    // Removes padded column i, the old left edge, leaving mr-1 columns
							    // ready for the next pixel.
							    currentHG.SubY(ordStartPointer, ordWidthStep, 0, mr);
						    }

						    // Update X counters
						    ordStartPointer = ordImgPtr + (j) * ordWidthStep;
						    // After the pass, the strip covers padded columns dstWidth to
						    // ordWidth-1. Removing its top row j leaves the mr-1 rows that the odd
						    // row below starts from.
						    currentHG.SubX(ordStartPointer, dstWidth, ordWidth);

					    } else {
						    // Update X counters
						    ordStartPointer = ordImgPtr + (mr - 1 + j) * ordWidthStep;
						    // Mirrors the even branch: the right strip is completed with the
						    // bottom row, then columns enter on the left and leave on the right.
						    currentHG.AddX(ordStartPointer, dstWidth, ordWidth);

						    // right-to-left
						    for (int i = dstWidth - 1; i >= 0; i--) {
							    // Remember histogram value if last pixel was met (first in snake manner)
							    ordStartPointer = ordImgPtr + (j) * ordWidthStep + 4 * (i);
							    // Adds padded column i, the new left edge of the window that
							    // covers columns i to i+mr-1.
							    currentHG.AddY(ordStartPointer, ordWidthStep, 0, mr);

							    // Find median
							    int cumulative = 0;
							    int ss = 0;
							    int xx = 0;

							    for (int coarse = 0; coarse < 256; ++coarse) {
								    cumulative += currentHG.HGcoarse0[coarse];

								    if (cumulative > med) {
									    cumulative -= currentHG.HGcoarse0[coarse];
									    break;
								    }

								    ss++;
							    }

							    for (int coarse = 0; coarse < 256; coarse++) {
								    cumulative += currentHG.HGcoarse1[ss, coarse];

								    if (cumulative > med) {
									    cumulative -= currentHG.HGcoarse1[ss, coarse];
									    break;
								    }

								    xx++;
							    }

							    int k = (ss << 16) + (xx << 8);
							    for (int coarse = 0; coarse < 256; ++coarse) {
								    if (currentHG.HGfine[k]) {
									    cumulative = cumulative + 1;

									    if (cumulative > med) {
										    float value = srcVal[k].value;
										    dstFloatPtr[i] = value;
										    break; ;
									    }
								    }
								    k++;
							    }

							    // Update Y counters
							    ordStartPointer = ordImgPtr + (j) * ordWidthStep + 4 * (mr - 1 + i);
							    // Removes padded column i+mr-1, the old right edge.
							    currentHG.SubY(ordStartPointer, ordWidthStep, 0, mr);
						    }

						    // Update X counters
						    ordStartPointer = ordImgPtr + (j) * ordWidthStep;
						    // The strip now covers columns 0 to mr-2. Removing row j leaves the
						    // preload that the next even row expects.
						    currentHG.SubX(ordStartPointer, 0, mr - 1);
					    }

					    // dst rows advance by WidthStep, which can be larger than Width floats.
					    dstPointer += dstWidthStep;
				    }
			    });
			
            ordImg.Dispose();
        }

        /// <summary> Gets image value .</summary>
        /// <param name="img">[out] Source for the.</param>
        /// <param name="r">        The Size r to process.</param>
        /// <returns> Return ImageValue 構造體.</returns>
        private unsafe ImageValue[] GetImageValue(IplImage img, int r)
        {
            // Counts padded pixels in long arithmetic so the product cannot overflow int before
            // the check. The limit 16777216 is 2^24, which keeps every rank below 2^24 so the
            // median search can split it into ss << 16, xx << 8 and a fine offset below 256.
            long numPixel = (long)(img.Width + 2 * r) * (long)(img.Height + 2 * r);

            if (numPixel > 16777216)
            {
                throw new ArgumentException("Invalid Parameter (Size Over)", "img, r");
            }

            int imgWidth = img.Width;
            int imgStep = img.WidthStep;
            int imgHeight = img.Height;
            byte* ptr = img.ImageDataPtr;

            int ordWidth = imgWidth + 2 * r;
            var data = new ImageValue[numPixel];

            //	Store image to data
            int index2 = ordWidth * r;

            int index3;
            float imgGetValue;

            // Copies the source into the padded frame starting at padded (r, r), recording padded
            // x and y so each position survives the sort. Source rows are stepped by WidthStep, so
            // stride padding is skipped.
            for (int i = r; i < imgHeight + r; i++)
            {
                float* imgData = (float*)ptr;

                index3 = index2 + r;
                for (int j = r; j < imgWidth + r; j++)
                {
                    data[index3].x = j;
                    data[index3].y = i;
                    data[index3].value = imgData[j - r];
                    ++index3;
                }
                ptr += imgStep;
                index2 += ordWidth;
            }

            // Fills r columns on each side by reflection, with the edge pixel repeated. For r = 2,
            // a row a b c ... y z becomes b a | a b c ... y z | z y. Min and Max clamp the source
            // column when the image is narrower than r.
            index2 = ordWidth * r;
            for (int i = r; i < imgHeight + r; i++)
            {
                int values2 = index2;                           // 左端位置保存用 
                int values3 = index2 + (imgWidth + r);          // 右端位置保存用 

                //左端外周処理
                for (int posX = 0; posX < r; posX++)
                {
                    index3 = System.Math.Min(r - 1 - posX, imgWidth - 1);
                    imgGetValue = data[index2 + (index3 + r)].value;

                    data[values2].x = posX;
                    data[values2].y = i;
                    data[values2].value = imgGetValue;

                    ++values2;

                    //右端外周処理
                    index3 = System.Math.Max(imgWidth - 1 - posX, 0);
                    imgGetValue = data[index2 + (index3 + r)].value;

                    data[values3].x = posX + imgWidth + r;
                    data[values3].y = i;
                    data[values3].value = imgGetValue;

                    ++values3;
                }
                index2 += ordWidth;
            }

            //	Up & down edge duplicate	
            int index4 = 0;
            int index5 = ordWidth * (imgHeight + r);
            // Top and bottom padding copies whole padded rows, including the side padding just
            // written, so the corners are reflected too; this is why the horizontal pass must run
            // first. Top row i takes source row min(r-1-i, H-1), so for r = 2 it holds source rows
            // 1 then 0. Bottom row i takes source row max(H-1-i, 0).
            for (int i = 0; i < r; i++)
            {
                float regValue;
                index3 = System.Math.Min(r - 1 - i, imgHeight - 1);
                int getNumber = ordWidth * (index3 + r);
                int addNumber2 = System.Math.Max(imgHeight - 1 - i, 0);
                int series2 = ordWidth * (addNumber2 + r);

                //上端外周処理
                for (int j = 0; j < ordWidth; j++)
                {
                    regValue = data[getNumber].value;

                    data[index4].x = j;
                    data[index4].y = i;
                    data[index4].value = regValue;

                    ++getNumber;
                    ++index4;

                    //下端外周処理
                    regValue = data[series2].value;

                    data[index5].x = j;
                    data[index5].y = i + imgHeight + r;
                    data[index5].value = regValue;

                    ++series2;
                    ++index5;
                }
            }
            return data;
        }
        /// <summary> Initializes the ordinal image .</summary>
        /// <param name="val">[out] The value of Source.</param>
        /// <param name="img"> Includes:Initial data.</param>
        private unsafe void GenerateOrdinalImage(ImageValue[] val, IplImage img)
        {
            // Stores each entry's array index, which is its rank after the sort, as a 32-bit int
            // at the entry's (x, y). img must be S32 and at least the padded size.
            int widthStep = img.WidthStep;
            byte* data = img.ImageDataPtr;

            for (int index = 0; index < val.Length; index++)
            {
                int valX = val[index].x;
                int valY = val[index].y;

                ((int*)(data + valY * widthStep))[valX] = index;
            }
        }

        /// <summary>しきい値真炭化</summary>
        public IImageData ThresholdTruncation(IImageData src, double threshold)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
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

        public void ThresholdTruncation(IImageData src, double threshold, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);

            // Truncate clamps values above threshold to threshold and leaves the rest unchanged:
            // with threshold 10, 12 becomes 10 and 8 stays 8. This mode does not use the 255
            // maximum.
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255.0, ThresholdType.Truncate); }
            );
        }

        /// <summary>しきい値0化</summary>
        public IImageData ThresholdToZero(IImageData src, double threshold)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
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
        public void ThresholdToZero(IImageData src, double threshold, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);

            // ToZero keeps values above threshold and sets the rest to 0: with threshold 10, 12
            // stays 12, while 10 and 8 become 0.
            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i => { Cv.Threshold(o_src.OImage[i], o_dst.OImage[i], threshold, 255.0, ThresholdType.ToZero); }
            );
        }

        /// <summary>中心強調フィルタ</summary>
        public IImageData CellCenterEmphasizing(IImageData src, int maxObjectDiameter, int minObjectTwiceDistance, double objectRoundnessFactor)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                CellCenterEmphasizing(src, maxObjectDiameter, minObjectTwiceDistance, objectRoundnessFactor, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        public void CellCenterEmphasizing(IImageData src, int maxObjectDiameter, int minObjectTwiceDistance, double objectRoundnessFactor, IImageData dst)
        {
            // Builds both kernel sets once from maxObjectDiameter and shares them read-only across
            // images. This code indexes four gradient kernels and eight sector kernels.
            CvMat[] maskGradient = CreateGradinetKernelForCellCenter(maxObjectDiameter);
            CvMat[] maskSector = CreateSectorKernelForCellCenter(maxObjectDiameter);

            OcvImageData o_src = (src as OcvImageData);
            OcvImageData o_dst = (dst as OcvImageData);

            ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
                i =>
                {
                    // Per-image scratch buffers: four gradient responses and eight sector
                    // responses, all F32 at the source size, disposed at the end of the iteration.
                    IplImage[] mean4 = new IplImage[4];
                    IplImage[] mean8 = new IplImage[8];

                    for (int j = 0; j < 4; j++)
                    {
                        IplImage buf = new IplImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                        mean4[j] = buf;
                    }

                    for (int j = 0; j < 8; j++)
                    {
                        IplImage buf = new IplImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                        mean8[j] = buf;
                    }

                    // Anchor (-1, -1) places each kernel's anchor at its centre.
                    Cv.Filter2D(o_src.OImage[i], mean4[0], maskGradient[0], new CvPoint(-1, -1));
                    Cv.Filter2D(o_src.OImage[i], mean4[1], maskGradient[1], new CvPoint(-1, -1));
                    Cv.Filter2D(o_src.OImage[i], mean4[2], maskGradient[2], new CvPoint(-1, -1));
                    Cv.Filter2D(o_src.OImage[i], mean4[3], maskGradient[3], new CvPoint(-1, -1));

                    // Taking absolute values in place makes the sector filtering below work on
                    // gradient magnitude, whatever the gradient's sign.
                    Cv.Abs(mean4[0], mean4[0]);
                    Cv.Abs(mean4[1], mean4[1]);
                    Cv.Abs(mean4[2], mean4[2]);
                    Cv.Abs(mean4[3], mean4[3]);

                    // Each gradient response k feeds two sector kernels, k and k+4, producing
                    // mean8[2k] and mean8[2k+1]. That is the order in which ApplyCellSymetry
                    // receives them.
                    Cv.Filter2D(mean4[0], mean8[0], maskSector[0], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[0], mean8[1], maskSector[4], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[1], mean8[2], maskSector[1], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[1], mean8[3], maskSector[5], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[2], mean8[4], maskSector[2], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[2], mean8[5], maskSector[6], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[3], mean8[6], maskSector[3], new CvPoint(-1, -1));
                    Cv.Filter2D(mean4[3], mean8[7], maskSector[7], new CvPoint(-1, -1));

                    ApplyCellSymetry(mean8, o_dst.OImage[i], objectRoundnessFactor);

                    // Box-averages dst in place. A second size of 0 makes OpenCV use
                    // minObjectTwiceDistance for both sides, so 6 gives a 6 by 6 window.
                    Cv.Smooth(o_dst.OImage[i], o_dst.OImage[i], SmoothType.Blur, minObjectTwiceDistance, 0, 0.0, 0.0);

                    foreach (IplImage ipl in mean4) { ipl.Dispose(); }
                    foreach (IplImage ipl in mean8) { ipl.Dispose(); }
                }
            );

            // The shared kernels are disposed once, after the loop over all images.
            foreach (CvMat cm in maskGradient) { cm.Dispose(); }
            foreach (CvMat cm in maskSector) { cm.Dispose(); }
        }

    }
}
