/*
 * Lets callers give filter, morphology and region sizes in microns rather than pixels, and
 * forwards each request to one shared ImageProcessor. Most wrappers convert a micron size to
 * pixels on the converter's X scale and force an odd width. They then clamp the width to the
 * minimum and maximum stored in ImageProcessorValueInfo for an operation and parameter name, and
 * call the processor. Feature filters run ImageProcessor.FilterByFeature on a CloneIImageData
 * result using per-label measurements. Intensity getters subtract
 * SourceImageInfo.BaseIntensityImageOffset when it is nonzero, and centroid getters move
 * pixel-based centroids into well coordinates. The three collaborators are fixed in the
 * constructor, and GetTotalIntensity briefly changes the shared processor's PixelRate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
	public class ImageAnalyzingMethods
	{
		private UnitConverter unitConverter;

		private SourceImageInfo sourceImageInfo;

		/// <summary>
		/// Every wrapper and measurement in the class uses this one processor, so its PixelRate and
		/// NumThread apply to all of them.
		/// </summary>
		private ImageProcessor imageProcessor;

		/// <summary>
		/// Used by the ConvertCorrected* methods, which pass this instance and sourceImageInfo to
		/// it.
		/// </summary>
		private AnalysisImageConvertor analysisImageConvertor = new AnalysisImageConvertor();

		public UnitConverter UnitConverter
		{
			get
			{
				return unitConverter;
			}
		}

		public SourceImageInfo SourceImageInfo
		{
			get
			{
				return sourceImageInfo;
			}
		}

		public ImageProcessor ImageProcessor
		{
			get
			{
				return imageProcessor;
			}
		}

		/// <summary>
		/// Uses a default UnitConverter, a SourceImageInfo with zero intensity offset, and one
		/// processing thread.
		/// </summary>
		public ImageAnalyzingMethods() : this(null, null, 1)
		{
		}

		public ImageAnalyzingMethods(UnitConverter uc) : this(uc, null, 1)
		{
		}

		/// <summary>
		/// A null converter or image info is replaced by a default; with the default zero offset
		/// the intensity getters return processor values unchanged.
		/// </summary>
		public ImageAnalyzingMethods(UnitConverter uc, SourceImageInfo imageInfo, int processorCount = 1)
		{
			unitConverter = ((uc == null) ? new UnitConverter() : uc);
			sourceImageInfo = ((imageInfo == null) ? new SourceImageInfo
			{
				BaseIntensityImageOffset = 0.0
			} : imageInfo);
			// The processor's scale is read from the converter once, here, and not read again.
			imageProcessor = new ImageProcessor(unitConverter.GetMicronPerPixel());
			imageProcessor.NumThread = processorCount;
		}

		/// <summary>
		/// Example with 0.5 pixel per micron: maskSize 7 gives 3.5 + 0.5 = 4, which is even and
		/// becomes 5, and is then clamped to the limits stored under "MeanImage"/"maskSize".
		/// </summary>
		public IImageData MeanImage(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("MeanImage", "maskSize"));
			return imageProcessor.MeanImage(src, roundMaskPixel);
		}

		/// <summary>
		/// Same micron to odd pixel conversion and clamp as MeanImage, but with limits looked up
		/// under the "Sobel" entry; the other mask filters below follow this pattern under their
		/// own names.
		/// </summary>
		public IImageData Sobel(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("Sobel", "maskSize"));
			return imageProcessor.Sobel(src, roundMaskPixel);
		}

		public IImageData Laplace(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("Laplace", "maskSize"));
			return imageProcessor.Laplace(src, roundMaskPixel);
		}

		public IImageData Gaussian(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("Gaussian", "maskSize"));
			return imageProcessor.Gaussian(src, roundMaskPixel);
		}

		public IImageData DilationImage(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("DilationImage", "maskSize"));
			return imageProcessor.DilationImage(src, roundMaskPixel);
		}

		public IImageData ErosionImage(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("ErosionImage", "maskSize"));
			return imageProcessor.ErosionImage(src, roundMaskPixel);
		}

		public IImageData MedianImage(IImageData src, double maskSize)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("MedianImage", "maskSize"));
			return imageProcessor.MedianImage(src, roundMaskPixel);
		}

		/// <summary>
		/// The mask limits come from the "MeanImage" entry, and the threshold is inverted before
		/// the call, so userThreshold 0.2 reaches the processor as 0.8.
		/// </summary>
		public IImageData AdaptiveThreshold(IImageData src, double maskSize, double userThreshold)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("MeanImage", "maskSize"));
			double threshold = 1.0 - userThreshold;
			return imageProcessor.AdaptiveThreshold(src, roundMaskPixel, threshold);
		}

		/// <summary>
		/// Mask and threshold are handled as in AdaptiveThreshold; ratio is passed through without
		/// conversion or clamping.
		/// </summary>
		public IImageData AdaptiveSigmaThreshold(IImageData src, double maskSize, double userThreshold, double ratio)
		{
			int maskPixel = ConvertOddPixel(maskSize);
			int roundMaskPixel = RoundPixel(maskPixel, new Tuple<string, string>("MeanImage", "maskSize"));
			double threshold = 1.0 - userThreshold;
			return imageProcessor.AdaptiveSigmaThreshold(src, roundMaskPixel, threshold, ratio);
		}

		/// <summary>
		/// The structuring element size goes through the same odd-pixel conversion and clamp as the
		/// mask filters, under this operation's own name.
		/// </summary>
		public IImageData DilationCircle(IImageData src, double size)
		{
			int dilationPixel = ConvertOddPixel(size);
			int roundDilationPixel = RoundPixel(dilationPixel, new Tuple<string, string>("DilationCircle", "size"));
			return imageProcessor.DilationCircle(src, roundDilationPixel);
		}

		public IImageData DilationRectangle(IImageData src, double size)
		{
			int dilationPixel = ConvertOddPixel(size);
			int roundDilationPixel = RoundPixel(dilationPixel, new Tuple<string, string>("DilationRectangle", "size"));
			return imageProcessor.DilationRectangle(src, roundDilationPixel);
		}

		public IImageData ErosionCircle(IImageData src, double size)
		{
			int erosionPixel = ConvertOddPixel(size);
			int roundErosionPixel = RoundPixel(erosionPixel, new Tuple<string, string>("ErosionCircle", "size"));
			return imageProcessor.ErosionCircle(src, roundErosionPixel);
		}

		public IImageData ErosionRectangle(IImageData src, double size)
		{
			int erosionPixel = ConvertOddPixel(size);
			int roundErosionPixel = RoundPixel(erosionPixel, new Tuple<string, string>("ErosionRectangle", "size"));
			return imageProcessor.ErosionRectangle(src, roundErosionPixel);
		}

		public IImageData ClosingCircle(IImageData src, double size)
		{
			int closingPixel = ConvertOddPixel(size);
			int roundClosingPixel = RoundPixel(closingPixel, new Tuple<string, string>("ClosingCircle", "size"));
			return imageProcessor.ClosingCircle(src, roundClosingPixel);
		}

		public IImageData ClosingRectangle(IImageData src, double size)
		{
			int closingPixel = ConvertOddPixel(size);
			int roundClosingPixel = RoundPixel(closingPixel, new Tuple<string, string>("ClosingRectangle", "size"));
			return imageProcessor.ClosingRectangle(src, roundClosingPixel);
		}

		public IImageData OpeningCircle(IImageData src, double size)
		{
			int openingPixel = ConvertOddPixel(size);
			int roundOpeningPixel = RoundPixel(openingPixel, new Tuple<string, string>("OpeningCircle", "size"));
			return imageProcessor.OpeningCircle(src, roundOpeningPixel);
		}

		public IImageData OpeningRectangle(IImageData src, double size)
		{
			int openingPixel = ConvertOddPixel(size);
			int roundOpeningPixel = RoundPixel(openingPixel, new Tuple<string, string>("OpeningRectangle", "size"));
			return imageProcessor.OpeningRectangle(src, roundOpeningPixel);
		}

		/// <summary>
		/// size2 is halved and then converted to a fractional pixel count, with no rounding or odd
		/// forcing, and only clamped; at 2 pixels per micron, size2 10 gives 5 microns and 10.0
		/// pixels. size1 gets the usual odd-pixel treatment.
		/// </summary>
		public IImageData FindMaximumDistance(IImageData src, double size1, double size2)
		{
			size2 /= 2.0;
			int size1Pixel = ConvertOddPixel(size1);
			int roundSize1Pixel = RoundPixel(size1Pixel, new Tuple<string, string>("FindMaximumDistance", "size1"));
			double size2Pixel = MicronToPixelX(size2);
			double roundSize2Pixel = RoundDouble(size2Pixel, new Tuple<string, string>("FindMaximumDistance", "size2"));
			return imageProcessor.FindMaximumDistance(src, roundSize1Pixel, roundSize2Pixel);
		}

		/// <summary>
		/// The size is halved before the odd conversion; at 1 pixel per micron, size 6 gives 3
		/// microns, then (int)3.5 = 3, which is already odd.
		/// </summary>
		public IImageData FindMaximumImage(IImageData src1, IImageData src2, double size)
		{
			size /= 2.0;
			int sizePixel = ConvertOddPixel(size);
			int roundSizePixel = RoundPixel(sizePixel, new Tuple<string, string>("FindMaximumImage", "size"));
			return imageProcessor.FindMaximumImage(src1, src2, roundSizePixel);
		}

		/// <summary>
		/// length reaches the processor as given, with no unit conversion or clamping.
		/// </summary>
		public IImageData Pruning3D(IImageData src, double length)
		{
			return imageProcessor.Pruning3D(src, length);
		}

		/// <summary>
		/// Rounds to the nearest pixel without forcing an odd value, so at 1 pixel per micron sizes
		/// 3 and 4 give 3 and 4.
		/// </summary>
		public IImageData DilateRegion(IImageData src, double size)
		{
			int dilatePixel = (int)(MicronToPixelX(size) + 0.5);
			int roundDilatePixel = RoundPixel(dilatePixel, new Tuple<string, string>("DilateRegion", "size"));
			return imageProcessor.DilateRegion(src, roundDilatePixel);
		}

		public IImageData ErodeRegion(IImageData src, double size)
		{
			int erodePixel = (int)(MicronToPixelX(size) + 0.5);
			int roundErodePixel = RoundPixel(erodePixel, new Tuple<string, string>("ErodeRegion", "size"));
			return imageProcessor.ErodeRegion(src, roundErodePixel);
		}

		/// <summary>
		/// Filtering acts on the CloneIImageData result, not on src. A single plane is measured by
		/// area and a stack by volume, and the decimal range bounds are converted to double.
		/// </summary>
		public IImageData SizeFilter(IImageData src, MinMax<decimal> range)
		{
			IImageData enabled = imageProcessor.CloneIImageData(src);
			double[] feature = (src.NumImages <= 1) ? imageProcessor.GetArea(src) : imageProcessor.GetVolume(src);
			imageProcessor.FilterByFeature(enabled, feature, (double)range.Min, (double)range.Max);
			return enabled;
		}

		public IImageData DiameterFilter(IImageData src, MinMax<decimal> range)
		{
			IImageData enabled = imageProcessor.CloneIImageData(src);
			double[] feature = imageProcessor.GetDiameter(src);
			imageProcessor.FilterByFeature(enabled, feature, (double)range.Min, (double)range.Max);
			return enabled;
		}

		/// <summary>
		/// Uses circularity for a single plane and sphericity for a stack, keeping labels whose
		/// value lies in range.
		/// </summary>
		public IImageData RoundnessFilter(IImageData src, MinMax<decimal> range)
		{
			IImageData enabled = imageProcessor.CloneIImageData(src);
			double[] feature = (src.NumImages <= 1) ? imageProcessor.GetCircularity(src) : imageProcessor.GetSphericity(src);
			imageProcessor.FilterByFeature(enabled, feature, (double)range.Min, (double)range.Max);
			return enabled;
		}

		/// <summary>
		/// src supplies the labels and ch the intensities; only the mean is used for filtering, and
		/// the total and standard deviation outputs are discarded.
		/// </summary>
		public IImageData MeanIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
		{
			IImageData enabled = imageProcessor.CloneIImageData(src);
			double[] mean;
			double[] sdv;
			double[] total;
			imageProcessor.GetTotalMeanSdvIntensity(src, ch, out total, out mean, out sdv);
			imageProcessor.FilterByFeature(enabled, mean, (double)range.Min, (double)range.Max);
			return enabled;
		}

		/// <summary>
		/// Keeps only objects whose bounding box lies inside a centred window that covers ratio of
		/// the image on each axis. Example: width 1000 and ratio 0.8 give roiW 800, roiMinX 100 and
		/// a right edge of 900 pixels; with PixelRate.X 0.5 that becomes 50 to 450 microns. Each of
		/// the four edge passes re-measures the image that the previous pass has already filtered.
		/// </summary>
		public IImageData ROIFilter(IImageData src, double ratio)
		{
			IImageData enabled = imageProcessor.CloneIImageData(src);
			double roiW = (double)src.Width * ratio;
			double roiH = (double)src.Height * ratio;
			double roiMinX = ((double)src.Width - roiW) / 2.0;
			double roiMinY = ((double)src.Height - roiH) / 2.0;
			double roiMinXUm = imageProcessor.PixelRate.X * roiMinX;
			double roiMaxXUm = imageProcessor.PixelRate.X * ((double)src.Width - roiMinX);
			double roiMinYUm = imageProcessor.PixelRate.Y * roiMinY;
			double roiMaxYUm = imageProcessor.PixelRate.Y * ((double)src.Height - roiMinY);
			double[] minX = imageProcessor.GetMinX(enabled);
			imageProcessor.FilterByFeature(enabled, minX, roiMinXUm, double.MaxValue);
			double[] maxX = imageProcessor.GetMaxX(enabled);
			imageProcessor.FilterByFeature(enabled, maxX, double.MinValue, roiMaxXUm);
			double[] minY = imageProcessor.GetMinY(enabled);
			imageProcessor.FilterByFeature(enabled, minY, roiMinYUm, double.MaxValue);
			double[] maxY = imageProcessor.GetMaxY(enabled);
			imageProcessor.FilterByFeature(enabled, maxY, double.MinValue, roiMaxYUm);
			return enabled;
		}

		public double[] GetTotalIntensity(IImageData imgLabel, IImageData img)
		{
			// Subtracts the offset once per voxel of each label, so a label with 100 voxels and
			// offset 10 loses 1000.
			double[] total = imageProcessor.GetTotalIntensity(imgLabel, img);
			if (sourceImageInfo.BaseIntensityImageOffset != 0.0)
			{
				// PixelRate is set to 1 on every axis so GetVolume returns pixel units, and it is
				// put back so later measurements use the micron scale again.
				Point3D pixelRate = imageProcessor.PixelRate;
				imageProcessor.PixelRate = new Point3D(1.0, 1.0, 1.0);
				double[] volume = imageProcessor.GetVolume(imgLabel);
				imageProcessor.PixelRate = pixelRate;
				for (int i = 0; i < total.Length; i++)
				{
					total[i] -= volume[i] * sourceImageInfo.BaseIntensityImageOffset;
				}
			}
			return total;
		}

		/// <summary>
		/// Each label's mean is shifted by the offset; GetMinIntensity and GetMaxIntensity below
		/// apply the same shift to their values.
		/// </summary>
		public double[] GetMeanIntensity(IImageData imgLabel, IImageData img)
		{
			double[] mean = imageProcessor.GetMeanIntensity(imgLabel, img);
			if (sourceImageInfo.BaseIntensityImageOffset != 0.0)
			{
				for (int i = 0; i < mean.Length; i++)
				{
					mean[i] -= sourceImageInfo.BaseIntensityImageOffset;
				}
			}
			return mean;
		}

		public double[] GetMinIntensity(IImageData imgLabel, IImageData img)
		{
			double[] min = imageProcessor.GetMinIntensity(imgLabel, img);
			if (sourceImageInfo.BaseIntensityImageOffset != 0.0)
			{
				for (int i = 0; i < min.Length; i++)
				{
					min[i] -= sourceImageInfo.BaseIntensityImageOffset;
				}
			}
			return min;
		}

		public double[] GetMaxIntensity(IImageData imgLabel, IImageData img)
		{
			double[] max = imageProcessor.GetMaxIntensity(imgLabel, img);
			if (sourceImageInfo.BaseIntensityImageOffset != 0.0)
			{
				for (int i = 0; i < max.Length; i++)
				{
					max[i] -= sourceImageInfo.BaseIntensityImageOffset;
				}
			}
			return max;
		}

		/// <summary>
		/// wellX is the image's left edge in well coordinates: the centre minus half the width in
		/// microns. Example: centre 5000, 0.5 micron per pixel and width 2048 give 5000 - 512 =
		/// 4488, which is then added to each centroid.
		/// </summary>
		public double[] GetCentroidWellX(IImageData imgLabel, ImageDescription description)
		{
			double[] centroid = imageProcessor.GetCentroidX(imgLabel);
			double wellX = (double)description.CenterPositionX - unitConverter.GetMicronPerPixel().X * (double)imgLabel.Width / 2.0;
			for (int i = 0; i < centroid.Count(); i++)
			{
				centroid[i] += wellX;
			}
			return centroid;
		}

		/// <summary>
		/// The Y axis is flipped: the top edge is the centre plus half the height, and each
		/// centroid is subtracted from it, so values grow upward while image rows grow downward.
		/// Example: centre 3000, 0.5 micron per pixel, height 2048 and centroid 100 give 3512 - 100
		/// = 3412.
		/// </summary>
		public double[] GetCentroidWellY(IImageData imgLabel, ImageDescription description)
		{
			double[] centroid = imageProcessor.GetCentroidY(imgLabel);
			double wellY = (double)description.CenterPositionY + unitConverter.GetMicronPerPixel().Y * (double)imgLabel.Height / 2.0;
			for (int i = 0; i < centroid.Count(); i++)
			{
				centroid[i] = 0.0 - centroid[i] + wellY;
			}
			return centroid;
		}

		/// <summary>
		/// These four conversions hand this instance and sourceImageInfo to the shared
		/// AnalysisImageConvertor and differ only in which of its methods they call.
		/// </summary>
		public IImageData ConvertCorrectedImage(object sourceImage)
		{
			return analysisImageConvertor.CorrectImage(this, sourceImage, sourceImageInfo);
		}

		public IImageData ConvertCorrectedImageMIP(object sourceImage)
		{
			return analysisImageConvertor.CorrectImageMIP(this, sourceImage, sourceImageInfo);
		}

		public IImageData ConvertCorrectedImageSum(object sourceImage)
		{
			return analysisImageConvertor.CorrectImageSum(this, sourceImage, sourceImageInfo);
		}

		public IImageData ConvertCorrectedImageCenter(object sourceImage)
		{
			return analysisImageConvertor.CorrectImageCenter(this, sourceImage, sourceImageInfo);
		}

		/// <summary>
		/// Only the X scale is used, so every micron size in this class is converted with the
		/// horizontal resolution.
		/// </summary>
		private double MicronToPixelX(double um)
		{
			return unitConverter.GetPixelPerMicron().X * um;
		}

		/// <summary>
		/// Adding 0.5 and casting to int rounds to the nearest pixel, and an even result is raised
		/// by one: 4.4 pixels gives 5, 5.6 gives 7, and 0 gives 1.
		/// </summary>
		private int ConvertOddPixel(double um)
		{
			int pixel = (int)(MicronToPixelX(um) + 0.5);
			if (pixel % 2 == 0)
			{
				pixel++;
			}
			return pixel;
		}

		/// <summary>
		/// Looks up the limits by operation name and parameter name; a missing key throws
		/// KeyNotFoundException from the dictionary indexer. An entry that is not a
		/// NumericValueInfo leaves the pixel unchanged. A clamped result is cast from the decimal
		/// bound and is not forced odd.
		/// </summary>
		private int RoundPixel(int pixel, Tuple<string, string> nameKey)
		{
			int roundPixel = pixel;
			NumericValueInfo nvi = ((Dictionary<string, Dictionary<string, object>>)ImageProcessorValueInfo.ValueInfo)[nameKey.Item1][nameKey.Item2] as NumericValueInfo;
			if (nvi != null)
			{
				if ((decimal)pixel > nvi.Maximum)
				{
					roundPixel = (int)nvi.Maximum;
				}
				else if ((decimal)pixel < nvi.Minimum)
				{
					roundPixel = (int)nvi.Minimum;
				}
			}
			return roundPixel;
		}

		/// <summary>
		/// Same lookup and clamp as RoundPixel, but the value stays fractional.
		/// </summary>
		private double RoundDouble(double value, Tuple<string, string> nameKey)
		{
			double roundValue = value;
			NumericValueInfo nvi = ((Dictionary<string, Dictionary<string, object>>)ImageProcessorValueInfo.ValueInfo)[nameKey.Item1][nameKey.Item2] as NumericValueInfo;
			if (nvi != null)
			{
				if (value > (double)nvi.Maximum)
				{
					roundValue = (double)nvi.Maximum;
				}
				else if (value < (double)nvi.Minimum)
				{
					roundValue = (double)nvi.Minimum;
				}
			}
			return roundValue;
		}
	}
}
