/*
 * Wraps an ImageProcessor so that callers can give lengths in microns and ranges as decimals, and
 * converts each operand to the pixel or double form the processor expects before delegating to it.
 * Most operations turn a length into an odd pixel count with ConvertOddPixel and then clamp it
 * with RoundPixel, using limits looked up in ImageProcessorValueInfo by method name and parameter
 * name. Filters clone the label image, compute one value per region, and prune the clone in place
 * by range, so the source image is left as it was. Multi-step operations release each intermediate
 * image as soon as the next one exists, and release all of them if a step throws. Feature getters
 * choose 2D or 3D measures from NumImages and subtract the base intensity offset from intensity
 * results.
 */
using System;
using System.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using System.Windows.Media.Media3D;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Model;
using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    // This class converts a user-friendly operand and calls the method of the actual image processing class/algorithm
    public class ImageAnalyzingMethods
    {
        /// <summary>
        /// Source of the pixel-per-micron and micron-per-pixel scales; the helpers and the
        /// well-centroid getters read it again on every call.
        /// </summary>
        UnitConverter unitConverter;

        /// <summary>
        /// Supplies BaseIntensityImageOffset to the intensity getters; an offset of 0 turns their
        /// correction off.
        /// </summary>
        SourceImageInfo sourceImageInfo;

        /// <summary>
        /// Produces every image and feature array this class returns; intermediate images are
        /// handed back to it through ReleaseIImageData.
        /// </summary>
        ImageProcessor imageProcessor;

        /// <summary>
        /// Chains down with nulls, so this ends with a default UnitConverter and a SourceImageInfo
        /// whose offset is 0.
        /// </summary>
        public ImageAnalyzingMethods() : this(null)
        { }

        public ImageAnalyzingMethods(UnitConverter uc) : this(uc, null)
        { }

        /// <summary>
        /// Null arguments are replaced by defaults, so the fields are set after construction. The
        /// ImageProcessor receives the micron-per-pixel scale once, here, whereas MicronToPixelX
        /// reads unitConverter again on each call; processorCount becomes the processor's
        /// NumThread.
        /// </summary>
        public ImageAnalyzingMethods(UnitConverter uc, SourceImageInfo imageInfo, int processorCount = 1)
        {
            unitConverter = uc is null ? new UnitConverter() : uc;
            sourceImageInfo = imageInfo ?? new SourceImageInfo() { BaseIntensityImageOffset = 0 };
            imageProcessor = new ImageProcessor(unitConverter.GetMicronPerPixel()) { NumThread = processorCount };
        }

        public UnitConverter UnitConverter => unitConverter;

        public SourceImageInfo SourceImageInfo => sourceImageInfo;

        public ImageProcessor ImageProcessor => imageProcessor;


        // System Correction

        public IImageData MeanImage(IImageData src, double maskSize)
        {
            // Shared pattern for mask sizes: microns become an odd pixel count, which is then
            // clamped to the limits stored under this method and parameter name. For example, at 2
            // pixels per micron a 3 µm mask gives 6.5, truncated to 6, raised to 7 pixels.
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("MeanImage", "maskSize"));
            return imageProcessor.MeanImage(src, poriscr_pixel);
        }

        public IImageData Sobel(IImageData src, double maskSize)
        {
            // Same micron-to-odd-pixel conversion as MeanImage, clamped to the limits stored under
            // the Sobel key.
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("Sobel", "maskSize"));
            return imageProcessor.Sobel(src, poriscr_pixel);
        }

        public IImageData Laplace(IImageData src, double maskSize)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("Laplace", "maskSize"));
            return imageProcessor.Laplace(src, poriscr_pixel);
        }

        public IImageData Gaussian(IImageData src, double maskSize)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("Gaussian", "maskSize"));
            return imageProcessor.Gaussian(src, poriscr_pixel);
        }

        public IImageData DilationImage(IImageData src, double maskSize)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("DilationImage", "maskSize"));
            return imageProcessor.DilationImage(src, poriscr_pixel);
        }

        public IImageData ErosionImage(IImageData src, double maskSize)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ErosionImage", "maskSize"));
            return imageProcessor.ErosionImage(src, poriscr_pixel);
        }

        public IImageData MedianImage(IImageData src, double maskSize)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("MedianImage", "maskSize"));
            return imageProcessor.MedianImage(src, poriscr_pixel);
        }

        public IImageData CellCenterEmphasizing(IImageData src, double maxCellDiameter, double minCellDistance, double cellRoundnessFactor)
        {
            // maxCellDiameter is converted as given, while minCellDistance is doubled first, so a
            // 4 µm distance is converted as an 8 µm window; each result is clamped under its own
            // parameter key.
            int maxCell_pixel = ConvertOddPixel(maxCellDiameter);
            int minCell_pixel = ConvertOddPixel(minCellDistance * 2);
            int poriscr_pixel1 = RoundPixel(maxCell_pixel, Tuple.Create("CellCenterEmphasizing", "maxCellDiameter"));
            int poriscr_pixel2 = RoundPixel(minCell_pixel, Tuple.Create("CellCenterEmphasizing", "minCellDistance"));
            return imageProcessor.CellCenterEmphasizing(src, poriscr_pixel1, poriscr_pixel2, cellRoundnessFactor);
        }

        public IImageData PeakEnergy(IImageData src, double maskSize, bool isRoundZero)
        { 
            // isRoundZero passes through unchanged; only the mask size is converted and clamped.
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("PeakEnergy", "maskSize"));
            return imageProcessor.PeakEnergy(src, poriscr_pixel, isRoundZero);
        }

        public IImageData HoleEnergy(IImageData src, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("HoleEnergy", "maskSize"));
            return imageProcessor.HoleEnergy(src, poriscr_pixel, isRoundZero);
        }

        public IImageData RidgeEnergy(IImageData src, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("RidgeEnergy", "maskSize"));
            return imageProcessor.RidgeEnergy(src, poriscr_pixel, isRoundZero);
        }

        public IImageData ValleyEnergy(IImageData src, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ValleyEnergy", "maskSize"));
            return imageProcessor.ValleyEnergy(src, poriscr_pixel, isRoundZero);
        }

        public IImageData EdgeEnergy(IImageData src, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("EdgeEnergy", "maskSize"));
            return imageProcessor.EdgeEnergy(src, poriscr_pixel, isRoundZero);
        }

        public IImageData SaddleEnergy(IImageData src, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("SaddleEnergy", "maskSize"));
            return imageProcessor.SaddleEnergy(src, poriscr_pixel, isRoundZero);
        }

        // Extraction

        public IImageData DualExtractionImage(IImageData src, int pixelValue1, int pixelValue2)
        {
            // The handles start null so that the catch block can release whichever images were
            // already created.
            IImageData img1 = null;
            IImageData img2 = null;
            IImageData img3 = null;
            try
            {
                // With equal values a single extraction is enough, so no addition step is needed.
                if (pixelValue1 == pixelValue2)
                {
                    img3 = imageProcessor.ExtractionImage(src, pixelValue1);
                }
                else
                {
                    img1 = imageProcessor.ExtractionImage(src, pixelValue1);
                    img2 = imageProcessor.ExtractionImage(src, pixelValue2);
                    // AddImage yields a separate image, after which the two single-value
                    // extractions are no longer needed and go back to the processor; only img3
                    // leaves the method, and the caller owns it.
                    img3 = imageProcessor.AddImage(img1, img2);
                    imageProcessor.ReleaseIImageData(img1);
                    imageProcessor.ReleaseIImageData(img2);
                }
                return img3;
            }
            catch
            {
                // Releases whatever was built before the failure, then rethrows with the original
                // exception; src is never released here.
                imageProcessor.ReleaseIImageData(img1);
                imageProcessor.ReleaseIImageData(img2);
                imageProcessor.ReleaseIImageData(img3);
                throw;
            }
        }
        #region DeepLearning
        public IImageData DeepAreaFinder(IImageData src, IImageData src2, IImageData src3, DeepLearningEngine deepEngine, string paramKey, double size)
        {
            // Unlike the mask sizes, this length is truncated rather than rounded and is not
            // forced odd: at 2 pixels per micron, 7.8 µm gives 15.6, which becomes 15 before it is
            // clamped.
            int dst_pixel = (int)MicronToPixelX(size);
            int size_pixel = RoundPixel(dst_pixel, Tuple.Create("DeepAreaFinder", "size"));
            // The deep-learning routine gets this class's processor, so it works with the same
            // scale and thread count.
            return DeepLearningMethod.DeepAreaFinder(imageProcessor, src, src2, src3, deepEngine, paramKey, size_pixel);
        }
        #endregion

        // User Operation

        public IImageData AdaptiveThreshold(IImageData src, double maskSize, double userThreshold)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("AdaptiveThreshold", "maskSize"));
            // The user value is inverted before it is passed on: 0.3 becomes 0.7, so a larger user
            // threshold hands the processor a smaller one.
            double user_threshold = 1 - userThreshold;
            return imageProcessor.AdaptiveThreshold(src, poriscr_pixel, user_threshold);
        }

        public IImageData AdaptiveSigmaThreshold(IImageData src, double maskSize, double userThreshold, double ratio)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("AdaptiveSigmaThreshold", "maskSize"));
            // The same inversion as AdaptiveThreshold; ratio passes through untouched.
            double user_threshold = 1 - userThreshold;
            return imageProcessor.AdaptiveSigmaThreshold(src, poriscr_pixel, user_threshold, ratio);
        }

        public IImageData DynamicThreshold(IImageData src, double maskSize, double thresholdFactor, double userThreshold)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("DynamicThreshold", "maskSize"));
            // Unlike the adaptive variants, thresholdFactor and userThreshold pass through
            // unchanged; only the mask size is converted.
            return imageProcessor.DynamicThreshold(src, poriscr_pixel, thresholdFactor, userThreshold);
        }

        public IImageData DynamicSigmaThreshold(IImageData src, double maskSize, double thresholdFactor, double truncateThresholdFactor, double userThreshold)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("DynamicSigmaThreshold", "maskSize"));
            return imageProcessor.DynamicSigmaThreshold(src, poriscr_pixel, thresholdFactor, truncateThresholdFactor, userThreshold);
        }

        public IImageData DilationCircle(IImageData src, double size)
        {
            // The structuring-element size goes through the same odd-pixel conversion and clamp as
            // the filter masks, here under the DilationCircle key.
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("DilationCircle", "size"));
            return imageProcessor.DilationCircle(src, poriscr_pixel);
        }

        public IImageData DilationRectangle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("DilationRectangle", "size"));
            return imageProcessor.DilationRectangle(src, poriscr_pixel);
        }

        public IImageData ErosionCircle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ErosionCircle", "size"));
            return imageProcessor.ErosionCircle(src, poriscr_pixel);
        }

        public IImageData ErosionRectangle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ErosionRectangle", "size"));
            return imageProcessor.ErosionRectangle(src, poriscr_pixel);
        }

        public IImageData ClosingCircle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ClosingCircle", "size"));
            return imageProcessor.ClosingCircle(src, poriscr_pixel);
        }

        public IImageData ClosingRectangle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ClosingRectangle", "size"));
            return imageProcessor.ClosingRectangle(src, poriscr_pixel);
        }

        public IImageData OpeningCircle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("OpeningCircle", "size"));
            return imageProcessor.OpeningCircle(src, poriscr_pixel);
        }

        public IImageData OpeningRectangle(IImageData src, double size)
        {
            int dst_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("OpeningRectangle", "size"));
            return imageProcessor.OpeningRectangle(src, poriscr_pixel);
        }

        // Separater/Skeltonizer

        public IImageData FindMaximumDistance(IImageData src, double size1, double size2)
        {
            // size2 is halved before any conversion, while size1 is converted whole to an odd
            // window. The halved size2 stays fractional and is clamped as a double: at 2 pixels
            // per micron, size2 = 10 µm becomes 5 µm and then 10.0 pixels.
            size2 = size2 / 2;
            int edt_pixel = ConvertOddPixel(size1);
            int dst_pixel = RoundPixel(edt_pixel, Tuple.Create("FindMaximumDistance", "size1"));

            double edt_pixel2 = MicronToPixelX(size2);
            double dst_pixel2 = RoundDouble(edt_pixel2, Tuple.Create("FindMaximumDistance", "size2"));

            return imageProcessor.FindMaximumDistance(src, dst_pixel, dst_pixel2);
        }

        public IImageData FindMaximumImage(IImageData src1, IImageData src2, double size)
        {
            // The size is halved before the odd conversion: at 2 pixels per micron, 10 µm becomes
            // 5 µm, 10.5 pixels, truncated to 10, raised to 11.
            size = size / 2;
            int edt_pixel = ConvertOddPixel(size);
            int poriscr_pixel = RoundPixel(edt_pixel, Tuple.Create("FindMaximumImage", "size"));
            return imageProcessor.FindMaximumImage(src1, src2, poriscr_pixel);
        }

        public IImageData Pruning3D(IImageData src, double length)
        {
            // length is passed straight through, with no micron-to-pixel conversion and no
            // clamping.
            return imageProcessor.Pruning3D(src, length);
        }

        // Region Setting

        public IImageData CreateRegionManually(IImageData src, CreateRegionManuallyEngine anyRegionParam, OneFieldAnalysisParameter param)
        {
            // anyRegionParam serves both as the object that does the work and as its own parameter
            // argument; column, row, field, time point and z values all come from param.
            return anyRegionParam.CreateRegionManually(imageProcessor, src, anyRegionParam, param.ColumnIndex, param.RowIndex, param.FieldIndex, param.TimePoint, param.ZIndex, param.zRange);
        }

        #region DeepLearning
        public IImageData DeepCellDetector(IImageData src, IImageData src2, IImageData src3, DeepLearningEngine deepEngine, string paramKey, double size, double detectFactor, double splitFactor, double splitFactorZ)
        {
            // The size conversion truncates, as in DeepAreaFinder, and the factors pass through
            // unchanged.
            int dst_pixel = (int)MicronToPixelX(size);
            int size_pixel = RoundPixel(dst_pixel, Tuple.Create("DeepCellDetector", "size"));
            return DeepLearningMethod.DeepCellDetector(imageProcessor, src, src2, src3, deepEngine, paramKey, size_pixel, detectFactor, splitFactor, splitFactorZ);
        }
        #endregion
        public IImageData GridTileLabeling(IImageData src, double gridLength)
        {
            // The grid length is truncated to whole pixels, is not forced odd, and is then clamped
            // to the GridTileLabeling limits.
            int dst_pixel = (int)MicronToPixelX(gridLength);
            int grid_pixel = RoundPixel(dst_pixel, Tuple.Create("GridTileLabeling", "gridLength"));
            return imageProcessor.GridTileLabeling(src, grid_pixel);
        }

        public IImageData DilateRegion(IImageData src, double size)
        {
            // Half the size is rounded to the nearest pixel and is not forced odd: at 2 pixels per
            // micron, 5 µm becomes 2.5 µm, 5.0 pixels, plus .5, giving 5.
            int i = (int)(MicronToPixelX(size / 2) +.5);
            int dst_pixel = RoundPixel(i, Tuple.Create("DilateRegion", "size"));
            return imageProcessor.DilateRegion(src, dst_pixel);
        }

        public IImageData ErodeRegion(IImageData src, double size)
        {
            // Same half-size rounding as DilateRegion, clamped under the ErodeRegion key.
            int i = (int)(MicronToPixelX(size / 2) + .5);
            int dst_pixel = RoundPixel(i, Tuple.Create("ErodeRegion", "size"));
            return imageProcessor.ErodeRegion(src, dst_pixel);
        }

        public IImageData SegmentRegion(IImageData src, double size1, double size2)
        {
            // Runs the same pipeline as SegmentRegionCore, with ExpandRegion3D as the fixed last
            // step; the five handles start null so the catch block can release any that exist.
            IImageData src_bin = null;
            IImageData src_stp1 = null;
            IImageData src_stp2 = null;
            IImageData src_stp3 = null;
            IImageData src_stp4 = null;
            try
            {
                src_bin = imageProcessor.BinarizeRegion(src);                                        //二値化
                // FindMaximumDistance and DilationCircle below are this class's wrappers, so
                // size1, size2 and size1 / 3 are microns and are converted inside those calls.
                src_stp1 = FindMaximumDistance(src_bin, size1, size2);       　                         // ユーグリッド距離変換
                imageProcessor.ReleaseIImageData(src_bin);
                src_stp2 = DilationCircle(src_stp1, size1 / 3);                                         // ドロップ径の3分の1で膨張
                imageProcessor.ReleaseIImageData(src_stp1);
                src_stp3 = imageProcessor.DivideEachRegion(src_stp2);                                           //ラベル分け
                imageProcessor.ReleaseIImageData(src_stp2);
                // The expansion takes the original src as its second input, so src must stay alive
                // until this returns; only images created in this method are released.
                src_stp4 = imageProcessor.ExpandRegion3D(src_stp3, src, true);                                  // 領域拡張
                imageProcessor.ReleaseIImageData(src_stp3);
                return src_stp4;
            }
            catch
            {
                // Releases every handle created so far and rethrows; src belongs to the caller and
                // is left alone.
                imageProcessor.ReleaseIImageData(src_bin);
                imageProcessor.ReleaseIImageData(src_stp1);
                imageProcessor.ReleaseIImageData(src_stp2);
                imageProcessor.ReleaseIImageData(src_stp3);
                imageProcessor.ReleaseIImageData(src_stp4);
                throw;
            }
        }

        public IImageData SegmentRegionUniformly(IImageData src, double size1, double size2)
        {
            // The lambda captures src so that the expansion step still sees the original image,
            // even though SegmentRegionCore only hands it the labeled one.
            Func<IImageData, IImageData> expandAction = (img) => imageProcessor.ExpandRegion3D(img, src, true);
            return SegmentRegionCore(src, size1, size2, expandAction);
        }

        public IImageData SegmentRegionMorphologically(IImageData src, double size1, double size2, int iteration)
        {
            // iteration is captured and forwarded to ExpandDistanceImage3D; everything before the
            // expansion is shared with SegmentRegionUniformly.
            Func<IImageData, IImageData> expandAction = (img) => imageProcessor.ExpandDistanceImage3D(img, src, iteration, true);
            return SegmentRegionCore(src, size1, size2, expandAction);
        }

        /// <summary>
        /// Steps run in a fixed order, binarize, distance maximum, dilation, labeling, expansion,
        /// and each input is released right after its successor exists, so at most two pipeline
        /// images are held at once.
        /// </summary>
        public IImageData SegmentRegionCore(IImageData src, double size1, double size2, Func<IImageData, IImageData> expandAction)
        {
            IImageData src_bin = null;
            IImageData src_stp1 = null;
            IImageData src_stp2 = null;
            IImageData src_stp3 = null;
            IImageData src_stp4 = null;
            try
            {
                src_bin = imageProcessor.BinarizeRegion(src);                                        //二値化
                src_stp1 = FindMaximumDistance(src_bin , size1 , size2);       　                         // ユーグリッド距離変換
                imageProcessor.ReleaseIImageData(src_bin);
                src_stp2 = DilationCircle(src_stp1 , size1 / 3);                                         // ドロップ径の3分の1で膨張
                imageProcessor.ReleaseIImageData(src_stp1);
                src_stp3 = imageProcessor.DivideEachRegion(src_stp2);                                           //ラベル分け
                imageProcessor.ReleaseIImageData(src_stp2);
                // src_stp3 is released right after this call, so expandAction must return a new
                // image rather than its own argument.
                src_stp4 = expandAction(src_stp3);
                imageProcessor.ReleaseIImageData(src_stp3);
                return src_stp4;
            }
            catch
            {
                imageProcessor.ReleaseIImageData(src_bin);
                imageProcessor.ReleaseIImageData(src_stp1);
                imageProcessor.ReleaseIImageData(src_stp2);
                imageProcessor.ReleaseIImageData(src_stp3);
                imageProcessor.ReleaseIImageData(src_stp4);
                throw;
            }
        }



        // Filter
        public IImageData SizeFilter(IImageData src, MinMax<decimal> range)
        {
            // The clone is what gets filtered, so src keeps all its regions. A single image is
            // filtered by area and a stack by volume; the decimal bounds are cast to double.
            var result = imageProcessor.CloneIImageData(src);
            var feature = (src.NumImages <= 1) ? imageProcessor.GetArea(src) : imageProcessor.GetVolume(src);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData DiameterFilter(IImageData src, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            // The same diameter measure is used for single images and stacks alike.
            var feature = imageProcessor.GetDiameter(src);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData RoundnessFilter(IImageData src, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            // Circularity is used for a single image and sphericity for a stack.
            var feature = (src.NumImages <= 1) ? imageProcessor.GetCircularity(src) : imageProcessor.GetSphericity(src);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData MeanIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            // Only the middle output, the per-region mean, is used. It comes straight from the
            // processor, so the BaseIntensityImageOffset subtraction done in GetMeanIntensity is
            // not applied here.
            imageProcessor.GetTotalMeanSdvIntensity(src, ch, out double[] _, out double[] feature, out double[] __);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData ROIFilter(IImageData src, double ratio)
        {
            // Keeps regions that lie inside a centered window whose sides are ratio times the
            // image size. For example, width 1000 and ratio 0.5 give roi_width 500 and offset 250,
            // so x bounds of 250 and 750 pixels multiplied by PixelRate.X.
            var result = imageProcessor.CloneIImageData(src);
            double roi_width = src.Width * ratio;
            double roi_height = src.Height * ratio;
            double roi_x_offset = (src.Width - roi_width) / 2;
            double roi_y_offset = (src.Height - roi_height) / 2;
            double roi_x0 = imageProcessor.PixelRate.X * roi_x_offset;
            double roi_x1 = imageProcessor.PixelRate.X * (src.Width - roi_x_offset);
            double roi_y0 = imageProcessor.PixelRate.Y * roi_y_offset;
            double roi_y1 = imageProcessor.PixelRate.Y * (src.Height - roi_y_offset);

            // Each extent is read from result after the previous pass, so every feature array
            // matches the regions that are still present. An open side of a range uses
            // double.MaxValue or double.MinValue.
            var minxs = imageProcessor.GetMinX(result);
            imageProcessor.FilterByFeature(result, minxs, roi_x0, double.MaxValue);
            var maxxs = imageProcessor.GetMaxX(result);
            imageProcessor.FilterByFeature(result, maxxs, double.MinValue, roi_x1);
            var minys = imageProcessor.GetMinY(result);
            imageProcessor.FilterByFeature(result, minys, roi_y0, double.MaxValue);
            var maxys = imageProcessor.GetMaxY(result);
            imageProcessor.FilterByFeature(result, maxys, double.MinValue, roi_y1);
            return result;
        }

        public IImageData CentroidXFilter(IImageData src, MinMax<decimal> range)
        {
            // FeatureFilter2D3D applies the getter to single images and stacks alike.
            return FeatureFilter2D3D(src, range, imageProcessor.GetCentroidX);
        }

        public IImageData CentroidYFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetCentroidY);
        }

        public IImageData CentroidWellXFilter(IImageData src, double centerPositionX, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            // The feature is computed on the clone and converted to well coordinates, so range
            // must be given in those same coordinates.
            var feature = GetCentroidWellX(result, centerPositionX);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData CentroidWellYFilter(IImageData src, double centerPositionY, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            var feature = GetCentroidWellY(result, centerPositionY);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }


        public IImageData MinXFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetMinX);
        }

        public IImageData MaxXFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetMaxX);
        }

        public IImageData MinYFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetMinY);
        }

        public IImageData MaxYFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetMaxY);
        }

        public IImageData SurfaceareaFilter(IImageData src, MinMax<decimal> range)
        {
            var result = imageProcessor.CloneIImageData(src);
            // Contour length is used for a single image and surface area for a stack.
            var feature = (src.NumImages <= 1) ? imageProcessor.GetContlength(src) : imageProcessor.GetSurfacearea(src);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        public IImageData SkeletonLengthFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetSkeletonLength);
        }

        public IImageData JunctionCountFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetJunctionCount);
        }

        public IImageData BranchCountFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter2D3D(src, range, imageProcessor.GetBranchCount);
        }

        #region FeatureRange

        public IImageData TotalIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
        {
            // The processor's own getter is passed here, so unlike this class's GetTotalIntensity,
            // no BaseIntensityImageOffset correction is applied to the values that are compared.
            return FeatureIntensityFilter(src, ch, range, imageProcessor.GetTotalIntensity);
        }

        public IImageData SdvIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
        {
            return FeatureIntensityFilter(src, ch, range, imageProcessor.GetSdvIntensity);
        }

        public IImageData MinIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
        {
            return FeatureIntensityFilter(src, ch, range, imageProcessor.GetMinIntensity);
        }

        public IImageData MaxIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range)
        {
            return FeatureIntensityFilter(src, ch, range, imageProcessor.GetMaxIntensity);
        }

        // Texture

        public IImageData TotalPeakScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            // This class's GetTotalPeakScore is passed, so maskSize is still in microns here and
            // gets converted and clamped inside that getter.
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalPeakScore);
        }

        public IImageData TotalHoleScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalHoleScore);
        }

        public IImageData TotalRidgeScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalRidgeScore);
        }

        public IImageData TotalValleyScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalValleyScore);
        }

        public IImageData TotalEdgeScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalEdgeScore);
        }

        public IImageData TotalSaddleScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetTotalSaddleScore);
        }

        public IImageData MeanPeakScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanPeakScore);
        }

        public IImageData MeanHoleScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanHoleScore);
        }

        public IImageData MeanRidgeScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanRidgeScore);
        }

        public IImageData MeanValleyScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanValleyScore);
        }

        public IImageData MeanEdgeScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanEdgeScore);
        }

        public IImageData MeanSaddleScoreFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero)
        {
            return FeatureTextureFilter(src, ch, maskSize, range, isRoundZero, GetMeanSaddleScore);
        }

        #endregion

        #region 2DFeatureRange

        public IImageData CompactnessFilter(IImageData src, MinMax<decimal> range)
        {
            // Compactness filtering applies only to single images; a stack comes back as an
            // unfiltered copy.
            return FeatureFilter2D(src, range, GetCompactness);
        }

        public IImageData AnisometryFilter(IImageData src, MinMax<decimal> range)
        {
            // Anisometry follows the same rule: a stack is returned as an unfiltered copy.
            return FeatureFilter2D(src, range, GetAnisometry);
        }

        #endregion

        #region 3DFeatureRange

        public IImageData CentroidZFilter(IImageData src, MinMax<decimal> range)
        {
            // Z filters apply only to stacks; a single image comes back as an unfiltered copy.
            return FeatureFilter3D(src, range, GetCentroidZ);
        }

        public IImageData MinZFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter3D(src, range, GetMinZ);
        }

        public IImageData MaxZFilter(IImageData src, MinMax<decimal> range)
        {
            return FeatureFilter3D(src, range, GetMaxZ);
        }
        #endregion

        // Feature

        #region 3DFeature

        // FeatureIntensity

        public double[] GetTotalIntensity(IImageData imgLabel, IImageData img)
        {
            // The offset is removed once for each voxel of each region. For example, a sum of
            // 20000 over 50 voxels with an offset of 100 becomes 20000 − 50 × 100 = 15000.
            double[] sums = imageProcessor.GetTotalIntensity(imgLabel, img);
            if (sourceImageInfo.BaseIntensityImageOffset != 0)
            {
                // A temporary processor with a scale of 1 on each axis measures the volumes,
                // rather than the micron-scaled main processor, and it runs with the same thread
                // count.
                double[] volumes = new ImageProcessor(new Point3D(1, 1, 1), imageProcessor.NumThread).GetVolume(imgLabel);
                for (int i = 0; i < sums.Length; i++)
                {
                    sums[i] -= volumes[i] * sourceImageInfo.BaseIntensityImageOffset;
                }
            }
            return sums;
        }

        public double[] GetMeanIntensity(IImageData imgLabel, IImageData img)
        {
            // A mean shifts by the offset itself: 350 with an offset of 100 becomes 250. The min
            // and max getters below follow the same rule.
            double[] means = imageProcessor.GetMeanIntensity(imgLabel, img);
            if (sourceImageInfo.BaseIntensityImageOffset != 0)
            {
                for (int i = 0; i < means.Length; i++)
                {
                    means[i] -= sourceImageInfo.BaseIntensityImageOffset;
                }
            }
            return means;
        }

        public double[] GetMinIntensity(IImageData imgLabel, IImageData img)
        {
            double[] mins = imageProcessor.GetMinIntensity(imgLabel, img);
            if (sourceImageInfo.BaseIntensityImageOffset != 0)
            {
                for (int i = 0; i < mins.Length; i++)
                {
                    mins[i] -= sourceImageInfo.BaseIntensityImageOffset;
                }
            }
            return mins;
        }

        public double[] GetMaxIntensity(IImageData imgLabel, IImageData img)
        {
            double[] maxes = imageProcessor.GetMaxIntensity(imgLabel, img);
            if (sourceImageInfo.BaseIntensityImageOffset != 0)
            {
                for (int i = 0; i < maxes.Length; i++)
                {
                    maxes[i] -= sourceImageInfo.BaseIntensityImageOffset;
                }
            }
            return maxes;
        }

        public double[] GetCentroidWellX(IImageData imgLabel, double centerPositionX)
        {
            // Converts image-relative X centroids to well coordinates by adding the well center
            // minus half the image width. For example, center 5000, 0.5 µm per pixel and width
            // 2000 give an offset of 4500, so a centroid at 100 becomes 4600.
            var results = imageProcessor.GetCentroidX(imgLabel);
            double offset = centerPositionX - unitConverter.GetMicronPerPixel().X * imgLabel.Width / 2;
            for (int i = 0; i < results.Count(); i++)
                results[i] += offset;
            return results;
        }

        public double[] GetCentroidWellY(IImageData imgLabel, double centerPositionY)
        {
            var results = imageProcessor.GetCentroidY(imgLabel);
            // The Y axis is flipped: the result is the offset minus the centroid. For example,
            // center 3000, 0.5 µm per pixel and height 2000 give an offset of 3500, so a centroid
            // at 100 becomes 3400.
            double offset = centerPositionY + unitConverter.GetMicronPerPixel().Y * imgLabel.Height / 2;
            for (int i = 0; i < results.Count(); i++)
                results[i] = -results[i] + offset;
            return results;
        }

        #endregion

        #region TextureFeature

        // TotalPeak Score

        public double[] GetTotalPeakScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            // The mask is clamped with the limits stored under the PeakEnergy key, so this score
            // and the PeakEnergy image use the same mask range.
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("PeakEnergy", "maskSize"));
            return imageProcessor.GetTotalPeakScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanPeakScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("PeakEnergy", "maskSize"));
            return imageProcessor.GetMeanPeakScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        // TotalHole Score

        public double[] GetTotalHoleScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("HoleEnergy", "maskSize"));
            // Uses the HoleEnergy limits, shared with the HoleEnergy image method and
            // GetMeanHoleScore.
            return imageProcessor.GetTotalHoleScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanHoleScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("HoleEnergy", "maskSize"));
            return imageProcessor.GetMeanHoleScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        // TotalRidge Score

        public double[] GetTotalRidgeScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("RidgeEnergy", "maskSize"));
            // Uses the RidgeEnergy limits; the valley, edge and saddle getters below follow the
            // same pattern with their own energy keys.
            return imageProcessor.GetTotalRidgeScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanRidgeScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("RidgeEnergy", "maskSize"));
            return imageProcessor.GetMeanRidgeScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        // TotalValley Score

        public double[] GetTotalValleyScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ValleyEnergy", "maskSize"));
            return imageProcessor.GetTotalValleyScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanValleyScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("ValleyEnergy", "maskSize"));
            return imageProcessor.GetMeanValleyScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        // TotalEdge Score

        public double[] GetTotalEdgeScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("EdgeEnergy", "maskSize"));
            return imageProcessor.GetTotalEdgeScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanEdgeScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("EdgeEnergy", "maskSize"));
            return imageProcessor.GetMeanEdgeScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        // TotalSaddle Score

        public double[] GetTotalSaddleScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("SaddleEnergy", "maskSize"));
            return imageProcessor.GetTotalSaddleScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        public double[] GetMeanSaddleScore(IImageData imgLabel, IImageData img, double maskSize, bool isRoundZero)
        {
            int dst_pixel = ConvertOddPixel(maskSize);
            int poriscr_pixel = RoundPixel(dst_pixel, Tuple.Create("SaddleEnergy", "maskSize"));
            return imageProcessor.GetMeanSaddleScore(imgLabel, img, poriscr_pixel, isRoundZero);
        }

        #endregion

        #region 2DFeature
        public double[] GetArea(IImageData imgLabel)
        {
            // FeatureCalculation2D returns zeros for a stack, one per region, so callers always
            // get an array sized to the region count.
            return FeatureCalculation2D(imgLabel, imageProcessor.GetArea);
        }
        public double[] GetContlength(IImageData imgLabel)
        {
            return FeatureCalculation2D(imgLabel, imageProcessor.GetContlength);
        }

        public double[] GetCircularity(IImageData imgLabel)
        {
            return FeatureCalculation2D(imgLabel, imageProcessor.GetCircularity);
        }

        public double[] GetCompactness(IImageData imgLabel)
        {
            return FeatureCalculation2D(imgLabel, imageProcessor.GetCompactness);
        }

        public double[] GetAnisometry(IImageData imgLabel)
        {
            return FeatureCalculation2D(imgLabel, imageProcessor.GetAnisometry);
        }
        #endregion

        #region 3DFeature
        public double[] GetVolume(IImageData imgLabel)
        {
            // FeatureCalculation3D returns zeros for a single image, one per region, and the real
            // measure for a stack.
            return FeatureCalculation3D(imgLabel, imageProcessor.GetVolume);
        }

        public double[] GetCentroidZ(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetCentroidZ);
        }

        public double[] GetMinZ(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetMinZ);
        }

        public double[] GetMaxZ(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetMaxZ);
        }

        public double[] GetLateralarea(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetLateralarea);
        }

        public double[] GetSurfacearea(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetSurfacearea);
        }

        public double[] GetSphericity(IImageData imgLabel)
        {
            return FeatureCalculation3D(imgLabel, imageProcessor.GetSphericity);
        }

        #endregion

        // Analysis/Mask

        #region ConvertResultsToImage
        public ImageStack ConvertIImageDataToImageStackF32(IImageData imageData, OneFieldAnalysisParameter param)
        {
            // Builds the stack with ImageType.F32, restricted to param's z range and index, and
            // returns it through the out value.
            imageProcessor.ConvertIImageDataToImageStack(imageData, ImageType.F32, param.zRange, param.ZIndex, out ImageStack imageStack);
            return imageStack;
        }

        public ImageStack ConvertIImageDataToImageStackU8(IImageData imageData, OneFieldAnalysisParameter param)
        {
            // Same conversion as the F32 version, but with ImageType.U8.
            imageProcessor.ConvertIImageDataToImageStack(imageData, ImageType.U8, param.zRange, param.ZIndex, out ImageStack imageStack);
            return imageStack;
        }

        public YRegions ConvertIImageDataToYRegions(IImageData imageData, OneFieldAnalysisParameter param)
        {
            // Converts labels to regions over param's z range and index; the three string
            // arguments are passed as empty.
            return imageProcessor.ConvertIImageDataToYRegions(imageData, "", "", "", param.zRange, param.ZIndex);
        }
        #endregion

        #region Helpers

        private double MicronToPixelX(double um)
        {
            // Only the X scale is used, so every length conversion in this class relies on the
            // horizontal pixel size, including lengths applied in both directions.
            return unitConverter.GetPixelPerMicron().X * um;
        }

        private int ConvertOddPixel(double um)
        {
            // Rounds to the nearest pixel, then makes the count odd. At 2 pixels per micron, 5 µm
            // gives 10.5, truncated to 10, raised to 11, while 5.3 µm gives 11.1, which stays 11.
            int pixel = (int)(MicronToPixelX(um) + 0.5);
            if (pixel % 2 == 0) // 偶数の場合は奇数にする
                pixel++;
            return pixel;
        }

        private int RoundPixel(int pixel, Tuple<string, string> nameKey)
        {
            int ret = pixel;

            // Limits are looked up by method and parameter name; if the entry is not a
            // NumericValueInfo, the pixel value comes back unchanged. The maximum is checked
            // first, so a value above the maximum is never compared against the minimum.
            var numInfo = ImageProcessorValueInfo.ValueInfo[nameKey.Item1][nameKey.Item2] as NumericValueInfo;
            if (numInfo != null)
            {
                if (pixel > numInfo.Maximum)
                {
                    ret = (int)numInfo.Maximum;
                }
                else if (pixel < numInfo.Minimum)
                {
                    ret = (int)numInfo.Minimum;
                }
            }

            return ret;
        }


        private double RoundDouble(double value, Tuple<string, string> nameKey)
        {
            double ret = value;

            // Same lookup and clamp as RoundPixel, but the value stays fractional and the limits
            // are cast to double.
            var numInfo = ImageProcessorValueInfo.ValueInfo[nameKey.Item1][nameKey.Item2] as NumericValueInfo;
            if (numInfo != null)
            {
                if (value > (double)numInfo.Maximum)
                {
                    ret = (double)numInfo.Maximum;
                }
                else if (value < (double)numInfo.Minimum)
                {
                    ret = (double)numInfo.Minimum;
                }
            }

            return ret;
        }

        private IImageData FeatureFilter2D3D(IImageData src, MinMax<decimal> range, Func<IImageData, double[]> func)
        {
            var result = imageProcessor.CloneIImageData(src);
            // The feature is computed on the clone, which still holds the same regions as src at
            // this point.
            var feature = func.Invoke(result);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        private IImageData FeatureIntensityFilter(IImageData src, IImageData ch, MinMax<decimal> range, Func<IImageData, IImageData, double[]> func)
        {
            var result = imageProcessor.CloneIImageData(src);
            // ch is the intensity image read for each region of the cloned label image.
            var feature = func.Invoke(result, ch);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        private IImageData FeatureTextureFilter(IImageData src, IImageData ch, double maskSize, MinMax<decimal> range, bool isRoundZero, Func<IImageData, IImageData, double, bool, double[]> func)
        {
            var result = imageProcessor.CloneIImageData(src);
            // maskSize and isRoundZero are handed to the getter unchanged, so any unit conversion
            // is the getter's job.
            var feature = func.Invoke(result, ch, maskSize, isRoundZero);
            imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            return result;
        }

        private IImageData FeatureFilter2D(IImageData src, MinMax<decimal> range, Func<IImageData, double[]> func)
        {
            var result = imageProcessor.CloneIImageData(src);
            // Only single images are filtered; for a stack the untouched clone is returned, so the
            // caller still gets a separate image it owns.
            if (src.NumImages <= 1)
            {
                var feature = func.Invoke(result);
                imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            }
            return result;
        }

        private IImageData FeatureFilter3D(IImageData src, MinMax<decimal> range, Func<IImageData, double[]> func)
        {
            var result = imageProcessor.CloneIImageData(src);
            // Only stacks are filtered; for a single image the untouched clone is returned.
            if (src.NumImages > 1)
            {
                var feature = func.Invoke(result);
                imageProcessor.FilterByFeature(result, feature, (double)range.Min, (double)range.Max);
            }
            return result;
        }

        private double[] FeatureCalculation2D(IImageData imgLabel, Func<IImageData, double[]> func)
        {
            if (imgLabel.NumImages > 1)
            {
                // For a stack, the result is a zero array with one entry per region, so array
                // lengths match what the 3D getters would produce.
                return new double[imageProcessor.GetCount(imgLabel)];
            }

            return func.Invoke(imgLabel);
        }

        private double[] FeatureCalculation3D(IImageData imgLabel, Func<IImageData, double[]> func)
        {
            if (imgLabel.NumImages > 1)
            {
                return func.Invoke(imgLabel);
            }

            // For a single image, the result is a zero array with one entry per region instead of
            // a 3D measure.
            return new double[imageProcessor.GetCount(imgLabel)];
        }
        #endregion
    }
}
