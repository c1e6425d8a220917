/*
 * Performs morphological opening, an erosion followed by a dilation, on every plane of an image in
 * three ways: run-based stamping, an FFT path using split circular kernels, and OpenCV's rectangle
 * opening. The circular variants pad each plane with 255, work on the padded copy and clip the
 * result back into dst, while the rectangle variant hands each plane straight to OpenCV.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
	public partial class ImageProcessor
	{
		internal void OpeningCircle_Original(IImageData src, int size, IImageData dst)
		{
			OcvImageData o_src = src as OcvImageData;
			OcvImageData o_dst = dst as OcvImageData;

			// size / 2 serves as both the circle radius and the border width; size 7 gives 3.
			var offsetSize = size / 2;
			try
			{
				ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
					(i) =>
					{
						OpeningCircle(o_src.OImage[i], o_dst.OImage[i], size, offsetSize);
					});
			}
			catch (AbortedException ex)
			{
				throw ex;
			}

		}
		internal void OpeningCircle_FFT(IImageData src, int size, IImageData dst)
		{
			OcvImageData o_src = src as OcvImageData;
			OcvImageData o_dst = dst as OcvImageData;

			var kernelInfo = CreateCircleKernel(size);

			var offsetSize = size / 2;

			// The FFT path pads by twice the radius, so size 7 pads 6 pixels on each side.
			var offsetTemp = offsetSize * 2;
			try
			{
				ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
					(i) =>
					{
						// The margin is filled with 255, so erosion near the image edge treats
						// outside pixels as foreground.
						var image = ChangeCanvasSize(o_src.OImage[i], offsetTemp, 255);
						var tempOutImage = new IplImage(image.Width, image.Height, image.Depth, image.NChannels);
						{
							ErosionCircle_FFT_Main(image, kernelInfo, tempOutImage);
							// image is reused as the dilation output, overwriting its padded input
							// before clipping.
							DilationCircle_FFT_Main(tempOutImage, kernelInfo, image);

							ClipImage(image, o_dst.OImage[i], offsetTemp);
							Cv.ReleaseImage(image);
							Cv.ReleaseImage(tempOutImage);
						}
					});
			}
			catch (AbortedException ex)
			{
				throw ex;
			}
			finally
			{
				// The kernel matrices are shared by all planes and are disposed only after every
				// plane is done.
				foreach (var item in kernelInfo)
				{
					item.Item1.Dispose();
				}
			}
		}
		private void OpeningCircle(IplImage src, IplImage dst, int size, int offsetSize)
		{
			// Erosion stamps 0 and dilation stamps 255 on the same padded geometry, so one mask
			// serves both passes.
			var image = ChangeCanvasSize(src, offsetSize, 255);

			var mask = MorphologyMask.CreateCircleMaskOffset(size, offsetSize, image.WidthStep);
			var erosionResult = Morphology_Base(image, offsetSize, mask, 0);
			Cv.ReleaseImage(image);

			// erosionResult is a clone of the padded image with the same size, so the mask's
			// stride-based offsets remain valid.
			var dilationResult = Morphology_Base(erosionResult, offsetSize, mask, 255);
			Cv.ReleaseImage(erosionResult);

			ClipImage(dilationResult, dst, offsetSize);
			Cv.ReleaseImage(dilationResult);
		}

		public IImageData OpeningRectangle(IImageData src, int size)
		{
			var dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

			try
			{
				OpeningRectangle(src, size, dst);
			}
			catch (AbortedException ex1)
			{
				ReleaseIImageData(dst);
				throw ex1;
			}

			return dst;
		}
		public void OpeningRectangle(IImageData src, int size, IImageData dst)
		{
			if (src == null || src.Type != ImageType.U8) { throw new ArgumentException("Invalid Parameter", "src"); }
			// size must be odd and at least 3, such as 3, 5 or 7.
			if (size % 2 == 0 || size < 3) { throw new ArgumentException("Invalid Parameter", "size"); }
			if (dst == null || dst.Type != ImageType.U8) { throw new ArgumentException("Invalid Parameter", "dst"); }

			OcvImageData o_src = src as OcvImageData;
			OcvImageData o_dst = dst as OcvImageData;

			var kernel = Cv.CreateStructuringElementEx(size, size, size / 2, size / 2, ElementShape.Rect);

			try
			{
				ParallelFor(0, o_src.OImage.Count, numThread, () => isStoping,
					(i) =>
					{
						// The clone only serves as MorphologyEx's temporary buffer and is released
						// after each plane.
						IplImage image = Cv.CloneImage(o_src.OImage[i]);
						Cv.MorphologyEx(o_src.OImage[i], o_dst.OImage[i], image, kernel, MorphologyOperation.Open);
						Cv.ReleaseImage(image);
					});
			}
			catch (AbortedException ex)
			{
				throw ex;
			}
			finally
			{
				Cv.ReleaseStructuringElement(kernel);
			}
		}
	}
}
