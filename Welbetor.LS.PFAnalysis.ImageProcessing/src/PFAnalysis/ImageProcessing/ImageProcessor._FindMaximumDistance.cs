/*
 * Marks pixels of a binary image whose smoothed distance value is both large enough and not below
 * its dilated value, and combines an optionally eroded image with a dilated second image plane by
 * plane. Each public pair has two forms: one allocates and returns an 8-bit destination and
 * releases it if the work is aborted, and the other fills a caller-supplied destination.
 * Intermediate float images are created per call and released in finally blocks.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
	public partial class ImageProcessor
	{
		/// <summary>
		/// The caller owns the returned image; on AbortedException it is released before being
		/// rethrown.
		/// </summary>
		public IImageData FindMaximumDistance(IImageData src, int size1, double size2)
		{
			IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

			try
			{
				FindMaximumDistance(src, size1, size2, dst);
			}
			catch (AbortedException ex1)
			{
				ReleaseIImageData(dst);
				throw ex1;
			}

			return dst;
		}
		public void FindMaximumDistance(IImageData src, int size1, double size2, IImageData dst)
		{
			var hoge = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
			OcvImageData distanceImage = hoge as OcvImageData;

			var moge = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
			OcvImageData distanceMean = moge as OcvImageData;

			var foge = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
			OcvImageData dilation = foge as OcvImageData;

			OcvImageData o_src = src as OcvImageData;
			OcvImageData o_dst = dst as OcvImageData;
			try
			{
				// The distance image is smoothed with a Gaussian of size size1, and the smoothed
				// result is dilated with size 3, so the per-pixel comparison below sets each
				// smoothed value against its dilated value.
				DistanceImage(src, distanceImage);
				Gaussian(distanceImage, size1, distanceMean);
				ReleaseIImageData(distanceImage);
				DilationImage(distanceMean, 3, dilation);

				ParallelFor(0, distanceMean.OImage.Count, numThread, () => isStoping,
				(i) =>
				{
					var srcImage = o_src.OImage[i];
					var distanceMeanImage = distanceMean.OImage[i];
					var maxImage = dilation.OImage[i];
					var dstImage = o_dst.OImage[i];
					FindMaximumDistance_Base(srcImage, distanceMeanImage, maxImage, size2, dstImage);
				});
				ReleaseIImageData(distanceMean);
				ReleaseIImageData(dilation);
			}
			catch (AbortedException ex)
			{
				throw ex;
			}
			finally
			{
				ReleaseIImageData(distanceImage);
				ReleaseIImageData(distanceMean);
				ReleaseIImageData(dilation);
			}
		}
		/// <summary>
		/// Writes 255 where src is 255, the smoothed distance is at least minDistance, and that
		/// distance is not below the dilated value at the same pixel; all other pixels stay 0. With
		/// minDistance 4, a foreground pixel with smoothed 5.2 and dilated 5.2 is marked, but one
		/// with 5.0 and dilated 5.2 is not.
		/// </summary>
		private unsafe void FindMaximumDistance_Base(IplImage srcImage, IplImage distanceImage, IplImage maxImage, double minDistance, IplImage dstImage)
		{

			var width = srcImage.Width;
			var height = srcImage.Height;

			var srcPtr = srcImage.ImageDataPtr;
			var srcWidthStep = srcImage.WidthStep;

			var distancePtr = distanceImage.ImageDataPtr;
			var distanceWidthStep = distanceImage.WidthStep;

			var maxPtr = maxImage.ImageDataPtr;
			var maxWidthStep = maxImage.WidthStep;

			var dstPtr = dstImage.ImageDataPtr;
			var dstWidthStep = dstImage.WidthStep;

			dstImage.SetZero();

			// Each pointer advances by its own WidthStep because the U8 and F32 images have
			// different strides; distance values are read as floats.
			var lastPtr = dstPtr + height * dstWidthStep;
			while (dstPtr < lastPtr)
			{
				for (int x = 0; x < width; x++)
				{
					if (srcPtr[x] == 255)
					{
						if (((float*)distancePtr + x)[0] >= minDistance)
						{
							if (((float*)distancePtr + x)[0] - ((float*)maxPtr + x)[0] >= 0)
							{
								dstPtr[x] = 255;
							}
						}
					}
				}

				srcPtr = srcPtr + srcWidthStep;
				distancePtr = distancePtr + distanceWidthStep;
				maxPtr = maxPtr + maxWidthStep;
				dstPtr = dstPtr + dstWidthStep;
			}


			return;
		}
		public IImageData FindMaximumImage(IImageData src1, IImageData src2, int size)
		{
			IImageData dst = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);

			try
			{
				FindMaximumImage(src1, src2, size, dst);
			}
			catch (AbortedException ex1)
			{
				ReleaseIImageData(dst);
				throw ex1;
			}

			return dst;
		}
		public void FindMaximumImage(IImageData src1, IImageData src2, int size, IImageData dst)
		{
			OcvImageData o_src_FilterImage = null;
			var hoge = CreateIImageData(ImageType.F32, src1.Width, src1.Height, src1.NumImages);
			OcvImageData dilation = hoge as OcvImageData;
			OcvImageData o_src_Image = src1 as OcvImageData;
			OcvImageData o_src_Image2 = src2 as OcvImageData;
			OcvImageData o_dst = dst as OcvImageData;
			try
			{
				OcvImageData o_FilterBinary;
				// For size 1 or less, src1 is used directly and is not released below, since the
				// caller owns it.
				if (size > 1)
				{
					var aaa = CreateIImageData(ImageType.U8, src1.Width, src1.Height, src1.NumImages);
					o_src_FilterImage = aaa as OcvImageData;
					ErosionCircle(o_src_Image, size, o_src_FilterImage);
					o_FilterBinary = o_src_FilterImage;
				}
				else
				{
					o_FilterBinary = o_src_Image;
				}
				DilationImage(o_src_Image2, 3, dilation);

				ParallelFor(0, o_FilterBinary.OImage.Count, numThread, () => isStoping,
				(i) =>
				{
					var image = o_FilterBinary.OImage[i];
					var image2 = o_src_Image2.OImage[i];
					var binaryImage = dilation.OImage[i];
					var dstImage = o_dst.OImage[i];
					FindMaximumImage_Base(image, image2, binaryImage, dstImage);
				});
			}
			catch (AbortedException ex)
			{
				throw ex;
			}
			finally
			{
				// Only the eroded copy created here is released.
				if (o_src_FilterImage != null)
				{
					ReleaseIImageData(o_src_FilterImage);
				}
				ReleaseIImageData(dilation);
			}
		}
	}
}
