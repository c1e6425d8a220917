/*
 * Builds a lookup table that lets image analysis steps be chosen by string at run time. Keys are
 * the ToString names of DetectionMethodName, LinkMethodName and FeatureMethodName members. Values
 * are delegates bound either to inline lambdas or to instance methods of the given
 * ImageAnalyzingMethods and ImageProcessor objects. Every value is stored as the base Delegate
 * type, so a caller must know an entry's exact signature before it can cast or invoke it.
 * Detection entries mostly take and return IImageData, and link entries relate two images or build
 * LinkTrees. Feature entries return per-call arrays, and the Linked* features consume the
 * LinkTrees that CreateLinkTrees produces.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public static partial class ImageAnalyzingInformation
    {
        /// <summary>
        /// Creates a new dictionary on every call and caches nothing, so each call binds all
        /// entries to the two instances it is given. Both instances must be non-null, because
        /// forming a delegate from an instance method group on a null reference throws. Entries
        /// bound to the same instance share whatever state that instance holds. The map also keeps
        /// both objects reachable for as long as the map itself lives.
        /// </summary>
        private static Dictionary<string, Delegate> CreateDelMap(ImageAnalyzingMethods imageAnalyzingMethods, ImageProcessor imageProcessor)
        {
            // The default comparer makes keys case-sensitive ordinal strings, and Dictionary.Add
            // throws ArgumentException on a repeated key. Every member name used below must
            // therefore be distinct across all three enums. For example, a FeatureMethodName
            // member called Labeling would collide with the DetectionMethodName.Labeling key added
            // later, and the whole build would fail.
            var map = new Dictionary<string, Delegate>();

            // 検出メソッド
            map.Add(DetectionMethodName.Nuclear.ToString(), new Func<IImageData, IImageData, IImageData, KeyDataList, double, KeyDataList, int, double, MinMax<decimal>, bool, bool, bool, IImageData>
                (
                    (src, src2, src3, method, cellDiameter, divisionMode, iteration, minGrayOffset, range, leaveOutEdge, rangeMode, trainMode) =>
                        {
                            return null;
                        }
                ));

            // The Cell entry takes 15 arguments, against 12 for the Nuclear entry. Compared with
            // Nuclear, it inserts a referenceRegion string after cellDiameter, a minThreshold
            // double after minGrayOffset, and an exclusiveOfReferenceRegion flag after
            // leaveOutEdge. Positional arguments written for one entry will therefore not fit the
            // other.
            map.Add(DetectionMethodName.Cell.ToString(), new Func<IImageData, IImageData, IImageData, KeyDataList, double, string, KeyDataList, int, double, double, MinMax<decimal>, bool, bool, bool, bool, IImageData>
                (
                    (src, src2, src3, method, cellDiameter, referenceRegion, divisionMode, iteration, minGrayOffset, minThreshold, range, leaveOutEdge, exclusiveOfReferenceRegion, rangeMode, trainMode) =>
                        {
                            return null;
                        }
                ));

            // Granule takes one source image instead of three and has no iteration count. Its ten
            // arguments end with four flags, with emphasizeSmallObject placed between leaveOutEdge
            // and rangeMode.
            map.Add(DetectionMethodName.Granule.ToString(), new Func<IImageData, KeyDataList, double, KeyDataList, double, MinMax<decimal>, bool, bool, bool, bool, IImageData>
                (
                    (src, method, granuleDiameter, divisionMode, minGrayOffset, range, leaveOutEdge, emphasizeSmallObject, rangeMode, trainMode) =>
                        {
                            return null;
                        }
                ));

            // Neurite has no divisionMode list. After the method list come two doubles,
            // neuriteThickness and then minBranchLength, followed by the reference region name.
            // Both leading values are double, so swapping them still passes a cast or
            // DynamicInvoke unnoticed, and their order has to be kept by hand.
            map.Add(DetectionMethodName.Neurite.ToString(), new Func<IImageData, IImageData, IImageData, KeyDataList, double, double, string, double, MinMax<decimal>, bool, bool, bool, bool, IImageData>
                (
                    (src, src2, src3, method, neuriteThickness, minBranchLength, referenceRegion, minGrayOffset, range, skeleton, emphasizeSmallObject, rangeMode, trainMode) =>
                        {
                            return null;
                        }
                ));

            // Filament takes one image and two region names, subRegion1 then subRegion2. Both are
            // strings, so exchanging them is caught neither at compile time nor at invoke time.
            // The same applies to minBranchLength and minGrayOffset, which are adjacent doubles.
            map.Add(DetectionMethodName.Filament.ToString(), new Func<IImageData, KeyDataList, double, string, string, double, double, MinMax<decimal>, bool, bool, bool, bool, IImageData>
                (
                    (src, method, filamentThickness, subRegion1, subRegion2, minBranchLength, minGrayOffset, range, skeleton, emphasizeSmallObject, rangeMode, trainMode) =>
                        {
                            return null;
                        }
                ));

            // PseudoCell and PseudoMembrane share the delegate type Func<string, double,
            // IImageData>: a region name and a distance, with no image argument. A cast to that
            // type succeeds for either entry, and only the key tells them apart.
            map.Add(DetectionMethodName.PseudoCell.ToString(), new Func<string, double, IImageData>
                (
                    (referenceRegion, expandDistance) =>
                        {
                            return null;
                        }
                ));

            // The second argument is named boundaryDistance here and expandDistance in PseudoCell.
            // Both are plain doubles passed in the same position.
            map.Add(DetectionMethodName.PseudoMembrane.ToString(), new Func<string, double, IImageData>
                (
                    (referenceRegion, boundaryDistance) =>
                        {
                            return null;
                        }
                ));

            // Grid takes only a source image and a method list. It is a separate key from
            // GridWholeLabeling and GridTileLabeling further down, which bind directly to
            // processing methods.
            map.Add(DetectionMethodName.Grid.ToString(), new Func<IImageData, KeyDataList, IImageData>
                (
                    (src, method) =>
                        {
                            return null;
                        }
                ));

            // From here on, entries bind method groups rather than lambdas, so each call goes
            // straight to the named method on imageAnalyzingMethods or imageProcessor. The seven
            // entries in this run all use Func<IImageData, double, IImageData>, an image plus one
            // number, so a caller can cast any of them to that single type.
            map.Add(DetectionMethodName.MeanImage.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.MeanImage));
            map.Add(DetectionMethodName.Sobel.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.Sobel));
            map.Add(DetectionMethodName.Laplace.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.Laplace));
            map.Add(DetectionMethodName.Gaussian.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.Gaussian));
            map.Add(DetectionMethodName.DilationImage.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.DilationImage));
            map.Add(DetectionMethodName.ErosionImage.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ErosionImage));
            map.Add(DetectionMethodName.MedianImage.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.MedianImage));
            // ThresholdTruncation and ThresholdToZero come from imageProcessor rather than
            // imageAnalyzingMethods, although their signature matches the filters above. The
            // object behind each entry decides whose state the call uses.
            map.Add(DetectionMethodName.ThresholdTruncation.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.ThresholdTruncation));
            map.Add(DetectionMethodName.ThresholdToZero.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.ThresholdToZero));
            // CellCenterEmphasizing takes three doubles after the image. The delegate type does
            // not name them, so their meaning is fixed only by the parameter order of the target
            // method.
            map.Add(DetectionMethodName.CellCenterEmphasizing.ToString(), new Func<IImageData, double, double, double, IImageData>(imageAnalyzingMethods.CellCenterEmphasizing));
            // The six *Energy entries share Func<IImageData, double, bool, IImageData>. The same
            // double-then-bool pair reappears in the score filters and score features below.
            map.Add(DetectionMethodName.PeakEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.PeakEnergy));
            map.Add(DetectionMethodName.HoleEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.HoleEnergy));
            map.Add(DetectionMethodName.RidgeEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.RidgeEnergy));
            map.Add(DetectionMethodName.ValleyEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.ValleyEnergy));
            map.Add(DetectionMethodName.EdgeEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.EdgeEnergy));
            map.Add(DetectionMethodName.SaddleEnergy.ToString(), new Func<IImageData, double, bool, IImageData>(imageAnalyzingMethods.SaddleEnergy));
            // ExtractionImage takes an int rather than a double, so casting it to the
            // image-plus-double type used by neighbouring entries throws InvalidCastException.
            // DualExtractionImage takes two ints and is bound to imageAnalyzingMethods instead.
            map.Add(DetectionMethodName.ExtractionImage.ToString(), new Func<IImageData, int, IImageData>(imageProcessor.ExtractionImage));
            map.Add(DetectionMethodName.DualExtractionImage.ToString(), new Func<IImageData, int, int, IImageData>(imageAnalyzingMethods.DualExtractionImage));
            // Threshold and ThresholdOtsu both bind to imageProcessor and both take an image plus
            // a double. A caller must therefore supply a double to ThresholdOtsu as well.
            map.Add(DetectionMethodName.Threshold.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.Threshold));
            map.Add(DetectionMethodName.ThresholdOtsu.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.ThresholdOtsu));
            // These threshold variants differ only in how many doubles follow the image.
            // AdaptiveThreshold and ThresholdSigma take two, AdaptiveSigmaThreshold and
            // DynamicThreshold take three, and DynamicSigmaThreshold takes four. A cast with the
            // wrong count throws InvalidCastException.
            map.Add(DetectionMethodName.AdaptiveThreshold.ToString(), new Func<IImageData, double, double, IImageData>(imageAnalyzingMethods.AdaptiveThreshold));
            map.Add(DetectionMethodName.ThresholdSigma.ToString(), new Func<IImageData, double, double, IImageData>(imageProcessor.ThresholdSigma));
            map.Add(DetectionMethodName.AdaptiveSigmaThreshold.ToString(), new Func<IImageData, double, double, double, IImageData>(imageAnalyzingMethods.AdaptiveSigmaThreshold));
            map.Add(DetectionMethodName.DynamicThreshold.ToString(), new Func<IImageData, double, double, double, IImageData>(imageAnalyzingMethods.DynamicThreshold));
            map.Add(DetectionMethodName.DynamicSigmaThreshold.ToString(), new Func<IImageData, double, double, double, double, IImageData>(imageAnalyzingMethods.DynamicSigmaThreshold));
            // BinarizeRegion takes no parameter besides the image. The same is true of Skeleton3D,
            // Labeling, EndPointLabeling, JuncPointLabeling, GridWholeLabeling, FillUp,
            // ExcludeEdgeRegion and NotImage.
            map.Add(DetectionMethodName.BinarizeRegion.ToString(), new Func<IImageData, IImageData>(imageProcessor.BinarizeRegion));
            // The circle and rectangle morphology entries come in pairs with identical delegate
            // types, so only the key chooses between the Circle and Rectangle variants.
            map.Add(DetectionMethodName.DilationCircle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.DilationCircle));
            map.Add(DetectionMethodName.DilationRectangle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.DilationRectangle));
            map.Add(DetectionMethodName.ErosionCircle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ErosionCircle));
            map.Add(DetectionMethodName.ErosionRectangle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ErosionRectangle));
            map.Add(DetectionMethodName.ClosingCircle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ClosingCircle));
            map.Add(DetectionMethodName.ClosingRectangle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ClosingRectangle));
            map.Add(DetectionMethodName.OpeningCircle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.OpeningCircle));
            map.Add(DetectionMethodName.OpeningRectangle.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.OpeningRectangle));
            // FindMaximumDistance takes one image and two doubles, whereas FindMaximumImage takes
            // two images and one double. Their types differ, so one cast cannot serve both.
            map.Add(DetectionMethodName.FindMaximumDistance.ToString(), new Func<IImageData, double, double, IImageData>(imageAnalyzingMethods.FindMaximumDistance));
            map.Add(DetectionMethodName.FindMaximumImage.ToString(), new Func<IImageData, IImageData, double, IImageData>(imageAnalyzingMethods.FindMaximumImage));
            // Skeleton3D takes no parameter while Pruning3D takes one double. A caller running one
            // after the other needs two different casts.
            map.Add(DetectionMethodName.Skeleton3D.ToString(), new Func<IImageData, IImageData>(imageProcessor.Skeleton3D));
            map.Add(DetectionMethodName.Pruning3D.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.Pruning3D));
            // The Labeling key binds to DivideEachRegion, so the key does not match the method
            // name. The same holds for ExcludeEdgeRegion, which binds ExcludeEdge, for
            // SegmentRegion, which binds SegmentRegionUniformly, and, through a Get prefix, for
            // the feature keys below.
            map.Add(DetectionMethodName.Labeling.ToString(), new Func<IImageData, IImageData>(imageProcessor.DivideEachRegion));
            map.Add(DetectionMethodName.EndPointLabeling.ToString(), new Func<IImageData, IImageData>(imageProcessor.EndPointLabeling));
            map.Add(DetectionMethodName.JuncPointLabeling.ToString(), new Func<IImageData, IImageData>(imageProcessor.JuncPointLabeling));
            // LineLabeling takes two images, unlike the other labeling entries, which each take
            // one.
            map.Add(DetectionMethodName.LineLabeling.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.LineLabeling));
            map.Add(DetectionMethodName.GridWholeLabeling.ToString(), new Func<IImageData, IImageData>(imageProcessor.GridWholeLabeling));
            // GridTileLabeling adds a double and is bound to imageAnalyzingMethods.
            // GridWholeLabeling takes only the image and is bound to imageProcessor.
            map.Add(DetectionMethodName.GridTileLabeling.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.GridTileLabeling));
            map.Add(DetectionMethodName.DilateRegion.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.DilateRegion));
            map.Add(DetectionMethodName.ErodeRegion.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ErodeRegion));
            map.Add(DetectionMethodName.SubRegion.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.SubRegion));
            map.Add(DetectionMethodName.AndRegion.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.AndRegion));
            // ExpandRegion3D and OrExpandRegion3D share Func<IImageData, IImageData, bool,
            // IImageData>. The Image variants that follow insert a double and an int before the
            // bool, and ExpandDistanceImage3D keeps only the int.
            map.Add(DetectionMethodName.ExpandRegion3D.ToString(), new Func<IImageData, IImageData, bool, IImageData>(imageProcessor.ExpandRegion3D));
            map.Add(DetectionMethodName.OrExpandRegion3D.ToString(), new Func<IImageData, IImageData, bool, IImageData>(imageProcessor.OrExpandRegion3D));
            map.Add(DetectionMethodName.ExpandImage3D.ToString(), new Func<IImageData, IImageData, double, int, bool, IImageData>(imageProcessor.ExpandImage3D));
            map.Add(DetectionMethodName.OrExpandImage3D.ToString(), new Func<IImageData, IImageData, double, int, bool, IImageData>(imageProcessor.OrExpandImage3D));
            map.Add(DetectionMethodName.ExpandDistanceImage3D.ToString(), new Func<IImageData, IImageData, int, bool, IImageData>(imageProcessor.ExpandDistanceImage3D));
            map.Add(DetectionMethodName.FillUp.ToString(), new Func<IImageData, IImageData>(imageProcessor.FillUp));
            map.Add(DetectionMethodName.ExcludeEdgeRegion.ToString(), new Func<IImageData, IImageData>(imageProcessor.ExcludeEdge));
            // The SegmentRegion key reaches SegmentRegionUniformly with two doubles.
            // SegmentRegionMorphologically adds an int as a fourth argument.
            map.Add(DetectionMethodName.SegmentRegion.ToString(), new Func<IImageData, double, double, IImageData>(imageAnalyzingMethods.SegmentRegionUniformly));
            map.Add(DetectionMethodName.SegmentRegionMorphologically.ToString(), new Func<IImageData, double, double, int, IImageData>(imageAnalyzingMethods.SegmentRegionMorphologically));
            map.Add(DetectionMethodName.ROIFilter.ToString(), new Func<IImageData, double, IImageData>(imageAnalyzingMethods.ROIFilter));
            // The conversion entries move data between ImageStack and IImageData.
            // ConvertImageStackToIImageData goes one way, and the ConvertIImageDataTo* entries go
            // back, each needing a OneFieldAnalysisParameter to do so.
            map.Add(DetectionMethodName.ConvertImageStackToIImageData.ToString(), new Func<ImageStack, IImageData>(imageProcessor.ConvertImageStackToIImageData));
            // ReleaseIImageData is an Action rather than a Func, so it returns nothing and must be
            // cast to Action<IImageData>. Invoked through DynamicInvoke, it yields null. It is
            // bound to imageProcessor, the same instance that builds IImageData from an ImageStack
            // on the line above.
            map.Add(DetectionMethodName.ReleaseIImageData.ToString(), new Action<IImageData>(imageProcessor.ReleaseIImageData));
            // The F32 and U8 conversions share one delegate type, so only the key chooses between
            // them.
            map.Add(DetectionMethodName.ConvertIImageDataToImageStackF32.ToString(), new Func<IImageData, OneFieldAnalysisParameter, ImageStack>(imageAnalyzingMethods.ConvertIImageDataToImageStackF32));
            map.Add(DetectionMethodName.ConvertIImageDataToImageStackU8.ToString(), new Func<IImageData, OneFieldAnalysisParameter, ImageStack>(imageAnalyzingMethods.ConvertIImageDataToImageStackU8));
            // ConvertIImageDataToYRegions returns YRegions rather than ImageStack, so its result
            // cannot be treated like that of the two entries above.
            map.Add(DetectionMethodName.ConvertIImageDataToYRegions.ToString(), new Func<IImageData, OneFieldAnalysisParameter, YRegions>(imageAnalyzingMethods.ConvertIImageDataToYRegions));
            // Image arithmetic comes in pairs. The plain form combines two images, and the S form
            // combines an image with one double; for example, AddImage takes two IImageData while
            // AddSImage takes an IImageData and a double. All of these entries bind to
            // imageProcessor.
            map.Add(DetectionMethodName.AddImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.AddImage));
            map.Add(DetectionMethodName.AddSImage.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.AddSImage));
            map.Add(DetectionMethodName.SubImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.SubImage));
            map.Add(DetectionMethodName.SubSImage.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.SubSImage));
            map.Add(DetectionMethodName.MulImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.MulImage));
            map.Add(DetectionMethodName.MulSImage.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.MulSImage));
            map.Add(DetectionMethodName.DivImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.DivImage));
            map.Add(DetectionMethodName.DivSImage.ToString(), new Func<IImageData, double, IImageData>(imageProcessor.DivSImage));
            // OrImage, AndImage and XorImage take two images, while NotImage takes only one.
            map.Add(DetectionMethodName.OrImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.OrImage));
            map.Add(DetectionMethodName.AndImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.AndImage));
            map.Add(DetectionMethodName.XorImage.ToString(), new Func<IImageData, IImageData, IImageData>(imageProcessor.XorImage));
            map.Add(DetectionMethodName.NotImage.ToString(), new Func<IImageData, IImageData>(imageProcessor.NotImage));
            // Shape and position filters take the image and a MinMax<decimal> range. The range
            // uses decimal rather than the double used by the processing entries, so callers must
            // build it from decimal values.
            map.Add(DetectionMethodName.SizeFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.SizeFilter));
            map.Add(DetectionMethodName.DiameterFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.DiameterFilter));
            map.Add(DetectionMethodName.RoundnessFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.RoundnessFilter));
            // MeanIntensityFilter needs a second image ahead of the range, unlike the shape
            // filters around it. The Total, Sdv, Min and Max intensity filters below do the same.
            map.Add(DetectionMethodName.MeanIntensityFilter.ToString(), new Func<IImageData, IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MeanIntensityFilter));
            map.Add(DetectionMethodName.CentroidXFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CentroidXFilter));
            map.Add(DetectionMethodName.CentroidYFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CentroidYFilter));
            map.Add(DetectionMethodName.CentroidZFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CentroidZFilter));
            // The well-centroid filters insert a double between the image and the range, which the
            // plain CentroidX and CentroidY filters do not take. The matching CentroidWellX and
            // CentroidWellY features take the same extra double.
            map.Add(DetectionMethodName.CentroidWellXFilter.ToString(), new Func<IImageData, double, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CentroidWellXFilter));
            map.Add(DetectionMethodName.CentroidWellYFilter.ToString(), new Func<IImageData, double, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CentroidWellYFilter));
            map.Add(DetectionMethodName.MinXFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MinXFilter));
            map.Add(DetectionMethodName.MaxXFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MaxXFilter));
            map.Add(DetectionMethodName.MinYFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MinYFilter));
            map.Add(DetectionMethodName.MaxYFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MaxYFilter));
            map.Add(DetectionMethodName.MinZFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MinZFilter));
            map.Add(DetectionMethodName.MaxZFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MaxZFilter));
            map.Add(DetectionMethodName.SurfaceareaFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.SurfaceareaFilter));
            map.Add(DetectionMethodName.SkeletonLengthFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.SkeletonLengthFilter));
            map.Add(DetectionMethodName.JunctionCountFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.JunctionCountFilter));
            map.Add(DetectionMethodName.BranchCountFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.BranchCountFilter));
            map.Add(DetectionMethodName.CompactnessFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.CompactnessFilter));
            map.Add(DetectionMethodName.AnisometryFilter.ToString(), new Func<IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.AnisometryFilter));
            map.Add(DetectionMethodName.TotalIntensityFilter.ToString(), new Func<IImageData, IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.TotalIntensityFilter));
            map.Add(DetectionMethodName.SdvIntensityFilter.ToString(), new Func<IImageData, IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.SdvIntensityFilter));
            map.Add(DetectionMethodName.MinIntensityFilter.ToString(), new Func<IImageData, IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MinIntensityFilter));
            map.Add(DetectionMethodName.MaxIntensityFilter.ToString(), new Func<IImageData, IImageData, MinMax<decimal>, IImageData>(imageAnalyzingMethods.MaxIntensityFilter));
            // Each of the twelve score filters takes two images, a double, the decimal range and a
            // trailing bool. The double and bool match those taken by the Energy entries and the
            // score features, but here the range sits between them.
            map.Add(DetectionMethodName.TotalPeakScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalPeakScoreFilter));
            map.Add(DetectionMethodName.TotalHoleScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalHoleScoreFilter));
            map.Add(DetectionMethodName.TotalRidgeScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalRidgeScoreFilter));
            map.Add(DetectionMethodName.TotalValleyScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalValleyScoreFilter));
            map.Add(DetectionMethodName.TotalEdgeScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalEdgeScoreFilter));
            map.Add(DetectionMethodName.TotalSaddleScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.TotalSaddleScoreFilter));
            map.Add(DetectionMethodName.MeanPeakScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanPeakScoreFilter));
            map.Add(DetectionMethodName.MeanHoleScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanHoleScoreFilter));
            map.Add(DetectionMethodName.MeanRidgeScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanRidgeScoreFilter));
            map.Add(DetectionMethodName.MeanValleyScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanValleyScoreFilter));
            map.Add(DetectionMethodName.MeanEdgeScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanEdgeScoreFilter));
            map.Add(DetectionMethodName.MeanSaddleScoreFilter.ToString(), new Func<IImageData, IImageData, double, MinMax<decimal>, bool, IImageData>(imageAnalyzingMethods.MeanSaddleScoreFilter));
            // MachineLearning takes an IMachineLearningClassifier next to the image, so the
            // classifier is supplied on each call rather than held by the map.
            map.Add(DetectionMethodName.MachineLearning.ToString(), new Func<IImageData, IMachineLearningClassifier, IImageData>(imageProcessor.MachineLearning));
            // CreateRegionManually takes an engine and a OneFieldAnalysisParameter after the
            // image. The two deep-learning entries below each take three images, a
            // DeepLearningEngine and a string, followed by one double for DeepAreaFinder and four
            // for DeepCellDetector.
            map.Add(DetectionMethodName.CreateRegionManually.ToString(), new Func<IImageData, CreateRegionManuallyEngine, OneFieldAnalysisParameter, IImageData>(imageAnalyzingMethods.CreateRegionManually));
            map.Add(DetectionMethodName.DeepAreaFinder.ToString(), new Func<IImageData, IImageData, IImageData, DeepLearningEngine, string, double, IImageData>(imageAnalyzingMethods.DeepAreaFinder));
            map.Add(DetectionMethodName.DeepCellDetector.ToString(), new Func<IImageData, IImageData, IImageData, DeepLearningEngine, string, double, double, double, double, IImageData>(imageAnalyzingMethods.DeepCellDetector));

            // リンクメソッド
            map.Add(LinkMethodName.CreateLinkTrees.ToString(), new Func<IImageData, LinkTreesTemplate, LinkTrees>(imageProcessor.CreateLinkTrees));
            // Link entries use LinkMethodName keys. CreateLinkTrees, registered just above, is the
            // only link entry that returns LinkTrees. Include and IncludeToMany share one type,
            // two images plus a string, and Neighbor and NeighborToMany share another with an
            // added int, so the key alone chooses within each pair.
            map.Add(LinkMethodName.Include.ToString(), new Func<IImageData, IImageData, string, IImageData>(imageProcessor.Include));
            map.Add(LinkMethodName.IncludeToMany.ToString(), new Func<IImageData, IImageData, string, IImageData>(imageProcessor.IncludeToMany));
            map.Add(LinkMethodName.Neighbor.ToString(), new Func<IImageData, IImageData, string, int, IImageData>(imageProcessor.Neighbor));
            map.Add(LinkMethodName.NeighborToMany.ToString(), new Func<IImageData, IImageData, string, int, IImageData>(imageProcessor.NeighborToMany));
            // InitializeLinkParameter is an Action with no result. It and ReleaseIImageData are
            // the only two Action entries in the map; every other entry is a Func.
            map.Add(LinkMethodName.InitializeLinkParameter.ToString(), new Action<IImageData>(imageProcessor.InitializeLinkParameter));

            // 特徴量取得メソッド
            map.Add(FeatureMethodName.Area.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetArea));
            // Feature entries use FeatureMethodName keys. Most take an IImageData and return a
            // double[], and such arrays can be passed as the double[] argument that several
            // Linked* entries below expect.
            map.Add(FeatureMethodName.Volume.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetVolume));
            // Feature getters are split between the two instances. CentroidX, CentroidY, MinX,
            // MinY, MaxX, MaxY, Diameter, SkeletonLength, JunctionCount, BranchCount and Count
            // come from imageProcessor. The Z variants, Area, Volume and the other shape measures
            // come from imageAnalyzingMethods.
            map.Add(FeatureMethodName.CentroidX.ToString(), new Func<IImageData, double[]>(imageProcessor.GetCentroidX));
            map.Add(FeatureMethodName.CentroidY.ToString(), new Func<IImageData, double[]>(imageProcessor.GetCentroidY));
            map.Add(FeatureMethodName.CentroidZ.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetCentroidZ));
            // CentroidWellX and CentroidWellY need an extra double after the image. A caller that
            // reads features through a single Func<IImageData, double[]> cast must handle these
            // two separately.
            map.Add(FeatureMethodName.CentroidWellX.ToString(), new Func<IImageData, double, double[]>(imageAnalyzingMethods.GetCentroidWellX));
            map.Add(FeatureMethodName.CentroidWellY.ToString(), new Func<IImageData, double, double[]>(imageAnalyzingMethods.GetCentroidWellY));
            map.Add(FeatureMethodName.MinX.ToString(), new Func<IImageData, double[]>(imageProcessor.GetMinX));
            map.Add(FeatureMethodName.MinY.ToString(), new Func<IImageData, double[]>(imageProcessor.GetMinY));
            map.Add(FeatureMethodName.MinZ.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetMinZ));
            map.Add(FeatureMethodName.MaxX.ToString(), new Func<IImageData, double[]>(imageProcessor.GetMaxX));
            map.Add(FeatureMethodName.MaxY.ToString(), new Func<IImageData, double[]>(imageProcessor.GetMaxY));
            map.Add(FeatureMethodName.MaxZ.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetMaxZ));
            map.Add(FeatureMethodName.Diameter.ToString(), new Func<IImageData, double[]>(imageProcessor.GetDiameter));
            map.Add(FeatureMethodName.Contlength.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetContlength));
            map.Add(FeatureMethodName.Lateralarea.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetLateralarea));
            map.Add(FeatureMethodName.Surfacearea.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetSurfacearea));
            map.Add(FeatureMethodName.Circularity.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetCircularity));
            map.Add(FeatureMethodName.Sphericity.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetSphericity));
            map.Add(FeatureMethodName.SkeletonLength.ToString(), new Func<IImageData, double[]>(imageProcessor.GetSkeletonLength));
            map.Add(FeatureMethodName.JunctionCount.ToString(), new Func<IImageData, double[]>(imageProcessor.GetJunctionCount));
            map.Add(FeatureMethodName.BranchCount.ToString(), new Func<IImageData, double[]>(imageProcessor.GetBranchCount));
            // TotalIntensity, MeanIntensity, MinIntensity and MaxIntensity come from
            // imageAnalyzingMethods. SdvIntensity instead binds imageProcessor.GetSdvIntensity,
            // the same method the SdvIntensityOriginal key binds further down.
            map.Add(FeatureMethodName.TotalIntensity.ToString(), new Func<IImageData, IImageData, double[]>(imageAnalyzingMethods.GetTotalIntensity));
            map.Add(FeatureMethodName.MeanIntensity.ToString(), new Func<IImageData, IImageData, double[]>(imageAnalyzingMethods.GetMeanIntensity));
            map.Add(FeatureMethodName.SdvIntensity.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetSdvIntensity));
            map.Add(FeatureMethodName.MinIntensity.ToString(), new Func<IImageData, IImageData, double[]>(imageAnalyzingMethods.GetMinIntensity));
            map.Add(FeatureMethodName.MaxIntensity.ToString(), new Func<IImageData, IImageData, double[]>(imageAnalyzingMethods.GetMaxIntensity));
            // Count returns a single int rather than a double[], so a cast to Func<IImageData,
            // double[]> throws InvalidCastException for this entry.
            map.Add(FeatureMethodName.Count.ToString(), new Func<IImageData, int>(imageProcessor.GetCount));
            // The twelve score features each take two images, a double and a bool, and return a
            // double[]. They mirror the twelve score filters above, without the range argument.
            map.Add(FeatureMethodName.TotalPeakEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalPeakScore));
            map.Add(FeatureMethodName.TotalHoleEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalHoleScore));
            map.Add(FeatureMethodName.TotalRidgeEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalRidgeScore));
            map.Add(FeatureMethodName.TotalValleyEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalValleyScore));
            map.Add(FeatureMethodName.TotalEdgeEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalEdgeScore));
            map.Add(FeatureMethodName.TotalSaddleEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetTotalSaddleScore));
            map.Add(FeatureMethodName.MeanPeakEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanPeakScore));
            map.Add(FeatureMethodName.MeanHoleEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanHoleScore));
            map.Add(FeatureMethodName.MeanRidgeEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanRidgeScore));
            map.Add(FeatureMethodName.MeanValleyEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanValleyScore));
            map.Add(FeatureMethodName.MeanEdgeEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanEdgeScore));
            map.Add(FeatureMethodName.MeanSaddleEnergyScore.ToString(), new Func<IImageData, IImageData, double, bool, double[]>(imageAnalyzingMethods.GetMeanSaddleScore));
            map.Add(FeatureMethodName.Compactness.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetCompactness));
            map.Add(FeatureMethodName.Anisometry.ToString(), new Func<IImageData, double[]>(imageAnalyzingMethods.GetAnisometry));
            // The Linked* entries take LinkTrees, as returned by CreateLinkTrees, plus a string.
            // LinkedSort, LinkedAverage, LinkedSum, LinkedMin, LinkedMax, LinkedSD and
            // LinkedMedian also take a double[] of values and return a double[].
            map.Add(FeatureMethodName.LinkedSort.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedSort));
            // LinkedSplit is the only entry typed on System.Array. It takes an Array before the
            // LinkTrees and another after the string, and it returns an Array, so the caller must
            // cast the result to a concrete array type.
            map.Add(FeatureMethodName.LinkedSplit.ToString(), new Func<Array, LinkTrees, string, Array, Array>(imageProcessor.LinkedSplit));
            // LinkedCount takes no values array and returns int[]. That is a third result shape,
            // beside double[] and the single int returned by Count.
            map.Add(FeatureMethodName.LinkedCount.ToString(), new Func<LinkTrees, string, int[]>(imageProcessor.LinkedCount));
            map.Add(FeatureMethodName.LinkedAverage.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedAverage));
            map.Add(FeatureMethodName.LinkedSum.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedSum));
            map.Add(FeatureMethodName.LinkedMin.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedMin));
            map.Add(FeatureMethodName.LinkedMax.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedMax));
            map.Add(FeatureMethodName.LinkedSD.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedSD));
            map.Add(FeatureMethodName.LinkedMedian.ToString(), new Func<LinkTrees, string, double[], double[]>(imageProcessor.LinkedMedian));
            // The *Original intensity features bind to imageProcessor, while the same measures
            // without the suffix bind to imageAnalyzingMethods, except SdvIntensity. Both keys for
            // a measure share Func<IImageData, IImageData, double[]>, so the cast alone does not
            // reveal which target runs.
            map.Add(FeatureMethodName.TotalIntensityOriginal.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetTotalIntensity));
            map.Add(FeatureMethodName.MeanIntensityOriginal.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetMeanIntensity));
            // SdvIntensityOriginal binds the same method as the SdvIntensity key above, so both
            // keys call imageProcessor.GetSdvIntensity.
            map.Add(FeatureMethodName.SdvIntensityOriginal.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetSdvIntensity));
            map.Add(FeatureMethodName.MinIntensityOriginal.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetMinIntensity));
            map.Add(FeatureMethodName.MaxIntensityOriginal.ToString(), new Func<IImageData, IImageData, double[]>(imageProcessor.GetMaxIntensity));

            // The caller receives the dictionary itself as a mutable Dictionary. Any entry it
            // later adds or removes changes the lookup for every holder of this reference.
            return map;
        }
    }
}
