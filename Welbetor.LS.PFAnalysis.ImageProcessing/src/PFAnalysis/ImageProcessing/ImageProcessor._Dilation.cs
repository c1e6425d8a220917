/*
 * Performs binary circular morphology by scanning runs of foreground pixels, builds normalized
 * circular kernels and DFT helpers for a frequency-domain variant, and compares variants for speed
 * and equality. On the run-based path, ChangeCanvasSize pads a single-channel 8-bit plane.
 * Morphology_Base then finds horizontal runs of the target value row by row in parallel and hands
 * each run to WriteMorphologyPixel, which stamps mask offsets into a clone. ClipImage then cuts
 * the border off. Mask offsets are byte distances derived from the padded image's WidthStep, so
 * the mask has to be built after padding and used only on buffers of that stride. The comparison
 * methods time two implementations and require their final outputs to match byte for byte.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
	public partial class ImageProcessor
	{
		private void DilationAndErosionCircle(IplImage src, IplImage dst, int size, int offsetSize, byte setVal)
		{
			// The border takes the opposite of setVal, so pixels outside the image never spread
			// setVal inward: setVal 255 pads with 0, and setVal 0 pads with 255.
			var image = ChangeCanvasSize(src, offsetSize, setVal == 255 ? (byte)0 : (byte)255);

			// Offsets are computed from the padded row stride, so this mask cannot be applied to
			// an image of a different width.
			var mask = MorphologyMask.CreateCircleMaskOffset(size, offsetSize, image.WidthStep);
			var result = Morphology_Base(image, offsetSize, mask, setVal);
			// Morphology_Base only reads the padded input and writes into its own clone, so the
			// input can be released here.
			Cv.ReleaseImage(image);

			ClipImage(result, dst, offsetSize);
			Cv.ReleaseImage(result);
		}
		/// <summary>
		/// Splits a circular kernel of diameter size into chunks no larger than 501. Item1 is the
		/// normalized kernel, Item2 is 255 / (set cells × 1.5), and Item3 is the repeat count of
		/// that chunk. Example: size 1201 gives forLength = 1200 / 500 = 2 and last = 1200 % 500 +
		/// 1 = 201, so the list is (501, ×2) and (201, ×1), whose radii 250 + 250 + 100 add up to
		/// 600, the radius of size 1201. Size 501 yields only (501, ×1), and size 1 yields an empty
		/// list.
		/// </summary>
		private static List<Tuple<CvMat, double, int>> CreateCircleKernel(int size)
		{
			var tempCount = 1;
			var kernelMax = 501;

			var forLength = (size - 1) / (kernelMax - 1);

			List<Tuple<CvMat, double, int>> out_kernel = new List<Tuple<CvMat, double, int>>();

			if (forLength > 0)
			{
				var mat = CreateCircleKernel(kernelMax, out tempCount);
				var temp = 255 / (tempCount * 1.5);

				out_kernel.Add(new Tuple<CvMat, double, int>(mat, temp, forLength));
			}

			// last lies in 1..500; a value of 1 means the full chunks already cover the size, so
			// no second kernel is added.
			var last = ((size - 1) % (kernelMax - 1)) + 1;

			if (last > 1)
			{
				var mat = CreateCircleKernel(last, out tempCount);
				var temp = 255 / (tempCount * 1.5);

				out_kernel.Add(new Tuple<CvMat, double, int>(mat, temp, 1));
			}

			return out_kernel;
		}
		/// <summary>
		/// カーネルの作成
		/// </summary>
		/// <param name="count">0でなければ切り出し可能な値</param>
		/// <returns>カーネル</returns>
		public static unsafe CvMat CreateCircleKernel(int size, out int count)
		{
			// OpenCV's ellipse element is anchored at its centre and holds 0 or 1 per cell.
			var kernelIPI = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Ellipse);

			// Values is read as size × size ints in row-major order, so the loops below rely on
			// NRows and NCols both equalling size.
			var ptrValue = (int*)kernelIPI.Values.ToPointer();

			var matKernel = new CvMat(kernelIPI.NRows, kernelIPI.NCols, MatrixType.F64C1);
			matKernel.SetZero();

			int kernelSum = 0;

			for (int i = 0; i < size; i++)
			{
				for (int j = 0; j < size; j++)
				{
					matKernel[i, j] = (double)(*ptrValue);
					kernelSum += *ptrValue;
					ptrValue++;
				}
			}

			for (int i = 0; i < size; i++)
			{
				for (int j = 0; j < size; j++)
				{
					// Dividing by the number of set cells makes all entries sum to 1, so
					// convolving with this kernel averages over the circle.
					matKernel[i, j] /= kernelSum;
				}
			}
			// count is the number of cells inside the circle, the same divisor used above.
			count = (kernelSum);

			Cv.ReleaseStructuringElement(kernelIPI);
			return matKernel;
		}
		/// <summary>
		/// Stamps the mask around every run of setValue pixels in the interior of a padded image
		/// and returns a new image that the caller must release. Runs are detected in src but
		/// written into a clone, so stamped pixels never start new runs during the same pass, and
		/// pixels that receive no stamp keep their src value.
		/// </summary>
		private unsafe IplImage Morphology_Base(IplImage src, int offsetLength, MorphologyMask maskOffset, byte setValue)
		{
			// Only the interior is scanned; the offsetLength border on each side is excluded.
			var srcWidth = src.Width - offsetLength * 2;
			var srcHeight = src.Height - offsetLength * 2;

			var src_widthStep = src.WidthStep;
			// The pointer arithmetic assumes one byte per pixel.
			var src_pointer = src.ImageDataPtr + src_widthStep * offsetLength + offsetLength;

			var dst = src.Clone();
			var dst_widthStep = dst.WidthStep;
			var dst_pointer = dst.ImageDataPtr + dst_widthStep * offsetLength + offsetLength;

			// Row ranges run in parallel and stamps reach into neighbouring rows of dst; because
			// every write stores setValue, the result does not depend on their order.
			Parallel.ForEach(Partitioner.Create(0, srcHeight), (range, loopState) =>
			{
				for (int i = range.Item1; i < range.Item2; i++)
				{

					//1行ずつ調べる
					var ptr = src_pointer + src_widthStep * i;
					var ptr_out = dst_pointer + dst_widthStep * i;

					//XBarではないかを判定するために使用。
					//XBarならTrue
					bool state = false;
					byte* start = null;
					byte* start_out = null;

					for (int j = 0; j < srcWidth; j++)
					{
						// A run opens at the first setValue pixel and closes at the next other
						// pixel. For example, a run at j = 4..6 closes at j = 7 with length 3.
						if (*ptr == setValue)
						{
							if (!state)
							{
								state = true;
								start = ptr;
								start_out = ptr_out;
							}
						}
						else
						{
							if (state)
							{
								var length = ptr - start;

								WriteMorphologyPixel(start, src_widthStep, start_out, length, maskOffset, setValue);

								state = false;
							}
						}
						ptr++;
						ptr_out++;
					}
					//上で抜けていたら描画する
					if (state)
					{
						var length = ptr - start;

						WriteMorphologyPixel(start, src_widthStep, start_out, length, maskOffset, setValue);

					}

				}
			});
			return dst;
		}
		/// <summary>
		/// NOTE:openなので0は上って1の行から周囲を書き換える
		/// </summary>
		private unsafe void WriteMorphologyPixel(byte* src_RunLengthStartPointer, int src_WidthStep, byte* dst_RunLengthStartPointer, long length, MorphologyMask maskOffset, byte setValue)
		{
			//そのラインの長さが1だったら特殊ケースなので先にやってしまう。
			if (length == 1)
			{
				// A lone pixel is both the start and the end of its run, so it receives the whole
				// circle.
				foreach (var item in maskOffset.AllOffset)
				{
					dst_RunLengthStartPointer[item] = setValue;
				}
			}
			else
			{

				// 一番最初の点の場合
				byte calcValue = 1;
				// The lookup key is a set of bit flags: 1 for run start, 2 for run end, 4 when the
				// pixel above is not setValue, and 8 when the pixel below is not. A start pixel
				// with background above and foreground below uses 1 + 4 = 5. Reading one row up
				// and down relies on the padding rows around the interior.
				if (*(src_RunLengthStartPointer - src_WidthStep) != setValue)
				{
					calcValue += 4;
				}
				if (*(src_RunLengthStartPointer + src_WidthStep) != setValue)
				{
					calcValue += 8;
				}

				foreach (var item in maskOffset.PointMaskDic[calcValue])
				{
					dst_RunLengthStartPointer[item] = setValue;
				}

				//元画像
				byte* ptr = src_RunLengthStartPointer + 1;
				//出力画像用
				byte* ptr_out = dst_RunLengthStartPointer + 1;

				//最終の一つ前までの点(終端を除く)
				var loopEnd = src_RunLengthStartPointer + length - 1;
				// A run of length 2 skips this loop, because ptr starts at start + 1, which
				// already equals loopEnd.
				while (ptr != loopEnd)
				{
					byte val = 0;

					if (*(ptr - src_WidthStep) != setValue)
					{
						val += 4;
					}
					if (*(ptr + src_WidthStep) != setValue)
					{
						val += 8;
					}

					// Middle pixels with setValue both above and below add no offsets; only keys
					// 4, 8 and 12 are looked up here.
					if (val > 0)
					{
						foreach (var item in maskOffset.PointMaskDic[val])
						{
							ptr_out[item] = setValue;
						}
					}

					ptr++;
					ptr_out++;
				}
				// ptr now points at the run's last pixel. An end pixel with background both above
				// and below uses key 2 + 4 + 8 = 14.
				byte final = 2;
				if (*(ptr - src_WidthStep) != setValue)
				{
					final += 4;
				}
				if (*(ptr + src_WidthStep) != setValue)
				{
					final += 8;
				}
				foreach (var item in maskOffset.PointMaskDic[final])
				{
					ptr_out[item] = setValue;
				}
			}
			return;
		}

		/// <summary>
		/// Returns a new single-channel 8-bit image enlarged by offsetLength on every side, with
		/// the source in the centre; the caller owns it. For example, 100×80 with offsetLength 5
		/// becomes 110×90.
		/// </summary>
		private IplImage ChangeCanvasSize(IplImage image, int offsetLength, byte borderVal)
		{
			var dstWid = image.Width;
			var dstHei = image.Height;

			var offset = offsetLength * 2;

			var out_img = new IplImage(dstWid + offset, dstHei + offset, BitDepth.U8, 1);
			//まんなかに書き込み。周りはborderVal
			image.CopyMakeBorder(out_img, new CvPoint(offsetLength, offsetLength), OpenCvSharp.BorderType.Constant, CvScalar.ScalarAll(borderVal));
			return out_img;
		}
		private void ClipImage(IplImage image, IplImage dstImage, int offsetLength)
		{
			// Copies only the centre area, reversing ChangeCanvasSize, so dstImage must have the
			// unpadded size. The ROI is reset afterwards so image is left as it was.
			image.SetROI(offsetLength, offsetLength, image.Width - offsetLength * 2, image.Height - offsetLength * 2);
			image.Copy(dstImage);
			image.ResetROI();
		}

		/// <summary>
		/// For each diameter in the list, compares the run-based and OpenCV versions of dilation,
		/// erosion, closing and opening, finishing one operation over all sizes before starting the
		/// next.
		/// </summary>
		private void MorphplogyTest(IImageData src, int size)
		{
			var sizeArr = new int[] { 3, 5, 7, 11, 21, 31, 41, 51, 101 };
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckDilationCircle(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckErosionCircle(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckClosingCircle(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckOpeningCircle(src, item);
			}
		}
		private void SpeedAndValueCheckDilationCircle(IImageData src, int size)
		{
			// Each function allocates a fresh U8 destination sized like src, so every timed run
			// includes one allocation.
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				DilationCircle_Original(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				DilationCircle_OpenCV(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "Original", "OpenCV", true, 2);
		}
		private void SpeedAndValueCheckErosionCircle(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ErosionCircle_Original(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ErosionCircle_OpenCV(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "Original", "OpenCV", true, 2);
		}
		private void SpeedAndValueCheckClosingCircle(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ClosingCircle_Original(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ClosingCircle_OpenCV(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "Original", "OpenCV", true, 2);
		}
		private void SpeedAndValueCheckOpeningCircle(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				OpeningCircle_Original(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				OpeningCircle_OpenCV(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "Original", "OpenCV", true, 2);
		}

		/// <summary>
		/// Compares the FFT versions against the run-based ones, using diameter 7 only.
		/// </summary>
		private void MorphplogyFFTTest(IImageData src, int size)
		{
			var sizeArr = new int[] { 7 };
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckDilationCircleFFT(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckErosionCircleFFT(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckClosingCircleFFT(src, item);
			}
			foreach (var item in sizeArr)
			{
				SpeedAndValueCheckOpeningCircleFFT(src, item);
			}
		}
		private void SpeedAndValueCheckDilationCircleFFT(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				DilationCircle_FFT(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				DilationCircle_Original(image, size, dst);
				return dst;
			};
			// FFT dilation is repeated three times per implementation; the other FFT comparisons
			// run once.
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "FFT", "Original", true, 3);
		}
		private void SpeedAndValueCheckErosionCircleFFT(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ErosionCircle_FFT(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ErosionCircle_Original(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "FFT", "Original", true, 1);
		}
		private void SpeedAndValueCheckClosingCircleFFT(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ClosingCircle_FFT(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				ClosingCircle_Original(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "FFT", "Original", true, 1);
		}
		private void SpeedAndValueCheckOpeningCircleFFT(IImageData src, int size)
		{
			Func<IImageData, OcvImageData> targetFunc_1 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				OpeningCircle_FFT(image, size, dst);
				return dst;
			};
			Func<IImageData, OcvImageData> targetFunc_2 = (image) =>
			{
				OcvImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages) as OcvImageData;
				OpeningCircle_Original(image, size, dst);
				return dst;
			};
			SpeedAndValueCheck(src, targetFunc_1, targetFunc_2, "FFT", "Original", true, 1);
		}
		/// <summary>
		/// Times loopCount runs of each function, keeping only the latest result, then compares the
		/// two final results byte for byte.
		/// </summary>
		private void SpeedAndValueCheck(IImageData src, Func<IImageData, OcvImageData> target1Func, Func<IImageData, OcvImageData> target2Func, string target1Str = "Original", string target2Str = "OpenCV", bool doValueCheck = true, int loopCount = 2)
		{
			//フィルタをかける
			var stopWatch = new Stopwatch();
			stopWatch.Start();

			OcvImageData beforeImage = null;

			for (int i = 0; i < loopCount; i++)
			{
				// The previous output is released only after the new one exists, so the last
				// output remains for the value check.
				var tempRelease = beforeImage;
				beforeImage = target1Func(src);
				if (tempRelease != null)
				{
					ReleaseIImageData(tempRelease);
				}
			}
			stopWatch.Stop();

			var stopWatch2 = new Stopwatch();
			stopWatch2.Start();

			OcvImageData afterImage = null;
			for (int i = 0; i < loopCount; i++)
			{
				var tempRelease = afterImage;
				afterImage = target2Func(src);
				if (tempRelease != null)
				{
					ReleaseIImageData(tempRelease);
				}
			}
			stopWatch2.Stop();


			// Average milliseconds per run; for example, 300 ms over loopCount 2 gives 150.
			var tempResult = (double)stopWatch2.ElapsedMilliseconds / (double)loopCount;
			var tempResult2 = (double)stopWatch.ElapsedMilliseconds / (double)loopCount;

			// With loopCount 0 both results stay null, so the value check needs a loopCount of at
			// least 1.
			if (doValueCheck)
			{
				var sum = Cv.Sum(beforeImage.OImage[0]).Val0 / 255;
				var sum2 = Cv.Sum(afterImage.OImage[0]).Val0 / 255;

				// Bytes per pixel: 1 for U8, otherwise 4, as for F32.
				var length = beforeImage.Type == ImageType.U8 ? 1 : 4;
				CheckValue(beforeImage, afterImage, length);
			}
		}
		/// <summary>
		/// Compares every plane row by row in parallel and throws on the first differing byte. Only
		/// width × dataByteSize bytes per row are compared, so row padding within WidthStep is
		/// ignored. Both images need the same plane count and size.
		/// </summary>
		unsafe private void CheckValue(OcvImageData originalResult, OcvImageData cvResult, int dataByteSize)
		{
			ParallelFor(0, cvResult.OImage.Count, numThread, () => isStoping,
				(i) =>
				{
					var width = cvResult.Width;
					var height = cvResult.Height;


					var dstPtr = cvResult.OImage[i].ImageDataPtr;
					var dstWidthStep = cvResult.OImage[i].WidthStep;
					var sourcePtr = originalResult.OImage[i].ImageDataPtr;
					var sourceWidthStep = originalResult.OImage[i].WidthStep;

					for (int y = 0; y < height; y++)
					{
						var dstTempPtr = dstPtr + dstWidthStep * y;
						var sourceTempPtr = sourcePtr + sourceWidthStep * y;
						for (int x = 0; x < width * dataByteSize; x++)
						{
							if (*dstTempPtr != *sourceTempPtr)
							{
								throw new Exception("値が異なる");
							}
							dstTempPtr++;
							sourceTempPtr++;
						}
					}
				});
		}

		/// <summary>
		/// Returns the forward DFT of a single-channel image as a two-channel float matrix, sized
		/// up for fast transforms; the caller owns it.
		/// </summary>
		public static CvMat dft(IplImage img)
		{
			IplImage realInput = Cv.CreateImage(img.Size, BitDepth.F32, 1);
			IplImage imaginaryInput = Cv.CreateImage(img.Size, BitDepth.F32, 1);
			IplImage complexInput = Cv.CreateImage(img.Size, BitDepth.F32, 2);

			// The image becomes the real channel and zeros fill the imaginary channel of a complex
			// input.
			img.Scale(realInput, 1.0);
			imaginaryInput.Zero();
			Cv.Merge(realInput, imaginaryInput, null, null, complexInput);

			// GetOptimalDFTSize returns the smallest size at least as large whose only factors are
			// 2, 3 and 5; for example, 100 stays 100 and 101 becomes 108.
			int dft_M = Cv.GetOptimalDFTSize(img.Height);
			int dft_N = Cv.GetOptimalDFTSize(img.Width);
			CvMat dft_A = Cv.CreateMat(dft_M, dft_N, MatrixType.F32C2);

			CvMat tmp;
			Cv.GetSubRect(dft_A, out tmp, new CvRect(0, 0, img.Width, img.Height));
			Cv.Copy(complexInput, tmp, null);
			// Only the columns to the right of the image are zeroed here.
			if (dft_A.Cols > img.Width)
			{
				Cv.GetSubRect(dft_A, out tmp, new CvRect(img.Width, 0, dft_A.Cols - img.Width, img.Height));
				tmp.Zero();
			}
			// The last argument is the count of nonzero input rows, so OpenCV treats the rows
			// below the image as zero.
			Cv.DFT(dft_A, dft_A, DFTFlag.None, complexInput.Height);
			return dft_A;
		}
		/// <summary>
		/// Runs the inverse DFT in place, overwriting dft, and returns only the real part as a new
		/// image. Without DFTFlag.Scale, OpenCV does not divide by the element count, so the values
		/// come out multiplied by rows × cols.
		/// </summary>
		public static IplImage idft(CvMat dft)
		{
			// For a matrix produced by dft() the sizes are already optimal, so these equal its own
			// dimensions.
			int dft_M = Cv.GetOptimalDFTSize(dft.Height);
			int dft_N = Cv.GetOptimalDFTSize(dft.Width);
			IplImage real = Cv.CreateImage(new CvSize(dft_N, dft_M), BitDepth.F32, 1);
			IplImage imaginary = Cv.CreateImage(new CvSize(dft_N, dft_M), BitDepth.F32, 1);

			Cv.DFT(dft, dft, DFTFlag.Inverse, dft_M);
			Cv.Split(dft, real, imaginary, null, null);
			return real;
		}
		/// <summary>
		/// Negates the imaginary channel in place, giving the complex conjugate, and returns the
		/// same matrix.
		/// </summary>
		public static CvMat Conj(CvMat dft)
		{
			int dft_M = Cv.GetOptimalDFTSize(dft.Height);
			int dft_N = Cv.GetOptimalDFTSize(dft.Width);
			using (CvMat real = Cv.CreateMat(dft_M, dft_N, MatrixType.F32C1))
			using (CvMat imaginary = Cv.CreateMat(dft_M, dft_N, MatrixType.F32C1))
			{
				Cv.Split(dft, real, imaginary, null, null);
				for (int i = 0; i < dft_M; i++)
				{
					for (int j = 0; j < dft_N; j++)
					{
						imaginary[i, j] = -1.0 * imaginary[i, j];
					}
				}
				Cv.Merge(real, imaginary, null, null, dft);
			}
			return dft;
		}
	}
}
