/*
 * Builds two static lookup tables, keyed by the same method-name strings, that describe the
 * image-analysis operations this class knows about. ValueInfo maps each method name to its named
 * parameters. Each parameter's value is a descriptor: an AnalysisObjectValueInfo for an image,
 * binary or label input; a NumericValueInfo with range, decimal places, default and an optional
 * check; a BoolValueInfo; a StringValueInfo; or null, as for the Include and Neighbor entries.
 * ImagingMethodInfoDic maps the same names to a category (MethodType), a description, an optional
 * caption and the kind of object the method outputs. Both tables are filled once, in the static
 * constructor, before any static member of the class is first used.
 */
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public static partial class ImageProcessorValueInfo
    {
        /// <summary>
        /// Assigns ValueInfo first and then ImagingMethodInfoDic, so both are complete before any
        /// caller can read either. Collection initializers call Add, so a key repeated in either
        /// table throws ArgumentException here. The runtime then wraps it in
        /// TypeInitializationException, and every later use of this class fails. Numeric defaults
        /// are decimals: for AddSImage, 1000 * 0.001m evaluates to 1.000m, inside its range of
        /// -1000 to 1000. DivSImage's constraint v != 0.0m rejects only zero, and its default 1.000
        /// passes it. Parameters paired with IsOdd carry a ConstraintText describing the odd-number
        /// requirement, such as MeanImage's maskSize with range 3 to 10001 and default 3.
        /// </summary>
        static ImageProcessorValueInfo()
        {
            // Shared default for the "iteration" parameter of ExpandImage3D, OrExpandImage3D and
            // ExpandDistanceImage3D, so changing it changes all three defaults together. Each of
            // those parameters has Minimum 1, Maximum 65535 and zero decimal places, so the value
            // should stay a whole number within 1 to 65535. For example, the current value 1
            // starts each of these methods with one iteration.
            int loopDefault = 1;

            // 平均化
            ValueInfo = new Dictionary<string, Dictionary<string, Object>>()
            {
                { "MeanImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "Sobel", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 7,  DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be 3, 5, or 7",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "Laplace", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){Minimum = 1, Maximum = 7, DecimalPlaces = 0, Default = 1,
                            Constraint = IsOdd, ConstraintText = "The value must be 1, 3, 5, or 7",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "Gaussian", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "DilationImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "ErosionImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "MedianImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } }
                    }
                },
                { "ThresholdTruncation", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "threshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 150.0m,
                            Attribute = new ItemAttr(){ Name = "threshold", Caption="Threshold", Description="Threshold of truncation", Unit="gray level"} } }
                    }
                },
                { "ThresholdToZero", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "threshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 150.0m,
                            Attribute = new ItemAttr(){ Name = "threshold", Caption="Threshold", Description="Threshold of zero", Unit="gray level"} } }
                    }
                },
                { "CellCenterEmphasizing", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maxCellDiameter", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "minCellDistance", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "cellRoundnessFactor", new NumericValueInfo(){ Minimum = 0.000m, Maximum = 1.000m, DecimalPlaces = 3, Default = 0.500m,
                            Attribute = new ItemAttr() { Name = "cellRoundnessFactor", Caption="Cell Roundness Factor", Description="Cell Roundness Factor", Unit=""} } }
                    }
                },
                { "PeakEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "HoleEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "RidgeEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "ValleyEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "EdgeEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "SaddleEnergy", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 1001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                                    Attribute = new ItemAttr() { Name = "maskSize", Caption="MaskSize", Description="Mask Size", Unit="pixel"} } },
                        { "isRoundZero", new BoolValueInfo(){ Default = true, Attribute = null } }
                    }
                },
                { "ExtractionImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "pixelValue", new NumericValueInfo(){ Minimum = 1, Maximum = 65535, DecimalPlaces = 0, Default = 1,
                            Attribute = new ItemAttr() { Name = "pixelValue", Caption="Value", Description="Pixel value to extract", Unit="gray level"} } } }
                },
                /// 二値化////////////////////////////////////////////////////////////////////////
                { "Threshold", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "threshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 50.0m,
                            Attribute = new ItemAttr(){ Name = "threshold", Caption="Threshold", Description="Threshold of signal and background", Unit="gray level"} } }
                    }
                },
                { "ThresholdOtsu", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 10.0m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Min. Threshold", Description="Minimum Threshold \n0.0 = Original Otsu Method", Unit="gray level"} } }
                    }
                },
                { "AdaptiveThreshold", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 21.0m,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr() { Name = "maskSize", Caption="Mask Size", Description="Mask Size", Unit="pixel"} } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 1.000m, DecimalPlaces = 3, Default = 0.900m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Object Detectivity", Description="Object Detectivity", Unit=""} } }
                    }
                },
                { "ThresholdSigma", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 10.0m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Min. Threshold", Description="Minimum Threshold", Unit="gray level"} } },
                        { "ratio", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 20.0m, DecimalPlaces = 1, Default = 3.0m,
                            Attribute = new ItemAttr() { Name = "ratio", Caption="Ratio", Description="Threshold = ratio * sigma + average", Unit=""} } }
                    }
                },
                { "AdaptiveSigmaThreshold", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr() { Name = "maskSize", Caption="Mask Size", Description="Mask Size", Unit="pixel"} } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 1.000m, DecimalPlaces = 3, Default = 0.100m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Object Detectivity", Description="Object Detectivity", Unit=""} } },
                        { "ratio", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 20.0m, DecimalPlaces = 1, Default = 3.0m,
                            Attribute = new ItemAttr() { Name = "ratio", Caption="Ratio", Description="Threshold = ratio * sigma", Unit=""} } }
                    }
                },
                { "DynamicThreshold", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 11,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr() { Name = "maskSize", Caption="Mask Size", Description="Mask Size", Unit="pixel"} } },
                        { "thresholdFactor", new NumericValueInfo(){ Minimum = 0.1m, Maximum = 10.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr() { Name = "thresholdFactor", Caption="Detect Factor", Description="Detect Factor", Unit=""} } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 50.0m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Min. Threshold", Description="Minimum Threshold \n0.0 = Original Otsu Method", Unit="gray level"} } }
                    }
                },
                { "DynamicSigmaThreshold", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "maskSize", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 11,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr() { Name = "maskSize", Caption="Mask Size", Description="Mask Size", Unit="pixel"} } },
                        { "thresholdFactor", new NumericValueInfo(){ Minimum = 0.1m, Maximum = 100.0m, DecimalPlaces = 1, Default = 1.0m,
                            Attribute = new ItemAttr() { Name = "thresholdFactor", Caption="Detect Factor", Description="Detect Factor", Unit=""} } },
                        { "truncateThresholdFactor", new NumericValueInfo(){ Minimum = 0.1m, Maximum = 1.0m, DecimalPlaces = 1, Default = 0.5m,
                            Attribute = new ItemAttr() { Name = "truncateThresholdFactor", Caption="Detect Truncate Factor", Description="Detect Truncate Location And Truncate Value", Unit=""} } },
                        { "userThreshold", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 65535.0m, DecimalPlaces = 1, Default = 50.0m,
                            Attribute = new ItemAttr(){ Name = "userThreshold", Caption="Min. Threshold", Description="Minimum Threshold \n0.0 = Original Otsu Method", Unit="gray level"} } }
                    }
                },
                { "BinarizeRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                    }
                },
                /// Filter////////////////////////////////////////////////////////////////////////
                { "DilationCircle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 3001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~3001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "DilationRectangle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "ErosionCircle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 3001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~3001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "ErosionRectangle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "ClosingCircle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 3001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~3001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "ClosingRectangle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "OpeningCircle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 3001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~3001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "OpeningRectangle", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                /// morphology for gray scale images///////////////////////////////////////////////////////
                { "FindMaximumDistance", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "size1", new NumericValueInfo(){ Minimum = 3, Maximum = 10001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (3~10001)",
                            Attribute = new ItemAttr(){ Name = "size1", Caption="size1", Description ="size1", Unit="pixel"} } },
                        { "size2", new NumericValueInfo(){ Minimum = 0.0m, Maximum = 10001.0m, DecimalPlaces = 1, Default = 3.0m,
                            Attribute = new ItemAttr(){ Name = "size2", Caption="size2", Description ="Remove object size", Unit="pixel"} } },
                    }
                },
                { "FindMaximumImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "size", new NumericValueInfo(){ Minimum = 1, Maximum = 3001, DecimalPlaces = 0, Default = 3,
                            Constraint = IsOdd, ConstraintText = "The value must be an odd number (0~3001)",
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="Remove object size", Unit="pixel"} } },
                    }
                },
                /// morphology for binary images (3D)///////////////////////////////////////////////////////
                { "Skeleton3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "EndPoints3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "Junctions3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "OneConnectivityPoint3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "ThreeOrMoreConnectivityPoint3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "Pruning3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "length", new NumericValueInfo(){ Minimum = 1, Maximum = 511, DecimalPlaces = 0, Default = 1,
                            Attribute = new ItemAttr() { Name = "length", Caption="length", Description="branch length", Unit="pixel"} } }
                    }
                },
                /// Labeling////////////////////////////////////////////////////////////////////////
                { "Labeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "PointLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "EndPointLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "JuncPointLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "LineLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "root", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "GridWholeLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image, DefaultInputType = InputSelectionType.RequireInput } },
                    }
                },
                { "GridTileLabeling", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image, DefaultInputType = InputSelectionType.RequireInput } },
                        { "gridLength", new NumericValueInfo(){ Minimum = 20, Maximum = 50000, DecimalPlaces = 0, Default = 50.00m,
                            Attribute = new ItemAttr() { Name = "gridLength", Caption="Grid Length", Description="Spread squares in tiles", Unit="pixel"} } }
                    }
                },
                /// region manipulation /////////////////////////////////////////////////
                { "DilateRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "size", new NumericValueInfo(){ Minimum = 1, Maximum = 10001, DecimalPlaces = 0, Default = 1,
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "ErodeRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "size", new NumericValueInfo(){ Minimum = 1, Maximum = 10001, DecimalPlaces = 0, Default =1,
                            Attribute = new ItemAttr(){ Name = "size", Caption="size", Description ="size", Unit="pixel"} } },
                    }
                },
                { "SubRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "subImage", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                    }
                },
                { "AndRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "andImage", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                    }
                },
                { "ExpandRegion3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "expandArea", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "mode", new BoolValueInfo() { Default = true } }
                    }
                },
                { "OrExpandRegion3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "expandArea", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "mode", new BoolValueInfo() { Default = true } }
                    }
                },
                { "ExpandImage3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "expandArea", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "threshold", new NumericValueInfo(){ Minimum =0.0m , Maximum = 65535.0m, DecimalPlaces = 1,
                             Default = 150.0m,
                            Attribute = new ItemAttr(){ Name = "threshold", Caption="Threshold", Description="Threshold of signal and background", Unit="gray level"} } },
                        { "iteration", new NumericValueInfo(){ Minimum =1 , Maximum = 65535, DecimalPlaces = 0,
                             Default = loopDefault,
                            Attribute = new ItemAttr(){ Name = "iteration", Caption="Iteration", Description="Number of iterations"} } },
                        { "mode", new BoolValueInfo() { Default = true } }
                    }
                },
                { "OrExpandImage3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "expandArea", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "threshold", new NumericValueInfo(){ Minimum =0.0m , Maximum = 65535.0m, DecimalPlaces = 1,
                             Default = 150.0m,
                            Attribute = new ItemAttr(){ Name = "threshold", Caption="Threshold", Description="Threshold of signal and background", Unit="gray level"} } },
                        { "iteration", new NumericValueInfo(){ Minimum =1 , Maximum = 65535, DecimalPlaces = 0,
                             Default = loopDefault,
                            Attribute = new ItemAttr(){ Name = "iteration", Caption="Iteration", Description="Number of iterations"} } },
                        { "mode", new BoolValueInfo() { Default = true } }
                    }
                },
                { "ExpandDistanceImage3D", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "expandArea", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "iteration", new NumericValueInfo(){ Minimum =1 , Maximum = 65535, DecimalPlaces = 0,
                             Default = loopDefault,

                            Attribute = new ItemAttr(){ Name = "iteration", Caption="Iteration", Description="Number of iterations"} } },
                        { "mode", new BoolValueInfo() { Default = true } }
                    }
                },
                { "FillUp", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                    }
                },
                { "ExcludeEdgeRegion", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                    }
                },

                /// image operation from original bin of PFA////////////////////////////////////////////////////////
                { "ReleaseIImageData", new Dictionary<string, Object>()
                    {
                        { "img", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.AnalysisObject } },
                    }
                },
                { "CloneIImageData", new Dictionary<string, Object>()
                    {
                        { "img", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.AnalysisObject } },
                    }
                },
                { "ConvertIImageDataToImageStackF32", new Dictionary<string, Object>()
                    {
                        { "imageData", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "param", new StringValueInfo(){ Default = "param", Attribute = null } },
                    }
                },
                { "ConvertIImageDataToImageStackU8", new Dictionary<string, Object>()
                    {
                        { "imageData", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "param", new StringValueInfo(){ Default = "param", Attribute = null } },
                    }
                },
                { "ConvertIImageDataToYRegions", new Dictionary<string, Object>()
                    {
                        { "imageData", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } },
                        { "param", new StringValueInfo(){ Default = "param", Attribute = null } },
                    }
                },
                /// basic operation for two inputs ///////////////////////////////////////////
                { "AddImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                    }
                },
                /// basic operation for scalar ///////////////////////////////////////////
                { "AddSImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "value", new NumericValueInfo(){ Minimum = -1000, Maximum = 1000, DecimalPlaces = 3, Default = 1000 * 0.001m,
                            Attribute = new ItemAttr(){ Name = "Value", Caption="Value", Description="Additional Value", Unit=""} } },
                    }
                },
                { "SubImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                    }
                },
                { "SubSImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "value", new NumericValueInfo(){ Minimum = -1000, Maximum = 1000, DecimalPlaces = 3, Default = 1000 * 0.001m,
                            Attribute = new ItemAttr(){ Name = "Value", Caption="Value", Description="Subtracted Value", Unit=""} } },
                    }
                },
                { "MulImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                    }
                },
                { "MulSImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "value", new NumericValueInfo(){ Minimum = -1000, Maximum = 1000, DecimalPlaces = 3, Default = 1000 * 0.001m,
                            Attribute = new ItemAttr(){ Name = "Value", Caption="Value", Description="Multiplier Value", Unit=""} } },
                    }
                },
                { "DivImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                    }
                },
                { "DivSImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "value", new NumericValueInfo(){ Minimum = -1000, Maximum = 1000, DecimalPlaces = 3, Default = 1000 * 0.001m,
                            Constraint = v => v != 0.0m,
                            ConstraintText = "The value must be non-zero",
                            Attribute = new ItemAttr(){ Name = "Value", Caption="Value", Description="Divisor Value", Unit=""} } },
                    }
                },

                /// binary operation for binary object/////////////////////////////
                { "OrImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "AndImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "XorImage", new Dictionary<string, Object>()
                    {
                        { "src1", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                        { "src2", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                { "NotImage", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Binary } },
                    }
                },
                ///  call image analysis method by key ///////////////////////////////////////
                { "MachineLearning", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo()
                            {
                                ObjectType = AnalysisObjectType.Image ,
                                DefaultInputType = InputSelectionType.OnlySameObjectID
                            }
                        },
                        { "ml", new StringValueInfo(){ Default = "ml", Attribute = null } },
                    }
                },
                { "CreateRegionManually", new Dictionary<string, Object>()
                    {
                        { "src", new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Image } },
                        { "anyRegionParam", new StringValueInfo(){ Default = "anyRegionParam", Attribute = null } },
                        { "param", new StringValueInfo(){ Default = "param", Attribute = null } },
                    }
                },
                { "DeepAreaFinder", new Dictionary<string, Object>()
                    {
                        { "imageProcessor", new StringValueInfo(){ Default = "imageProcessor", Attribute = null } },
                        { "src", new AnalysisObjectValueInfo() {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "src2", new AnalysisObjectValueInfo() {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "src3", new AnalysisObjectValueInfo() {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "deepEngine", new StringValueInfo(){ Default = "deepEngine", Attribute = null } },
                        { "paramKey", new StringValueInfo(){ Default = "paramKey", Attribute = null } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 1023, DecimalPlaces = 0, Default = 3,
                            Attribute = new ItemAttr() { Name = "size", Caption="ObjectSize", Description="Object Size", Unit="pixel"} } },
                    }
                },
                { "DeepCellDetector", new Dictionary<string, Object>()
                    {
                        { "imageProcessor", new StringValueInfo(){ Default = "imageProcessor", Attribute = null } },
                        { "src", new AnalysisObjectValueInfo()
                            {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "src2", new AnalysisObjectValueInfo()
                            {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "src3", new AnalysisObjectValueInfo()
                            {
                                ObjectType = AnalysisObjectType.Image,
                                DefaultInputType = InputSelectionType.RequireInput
                            }
                        },
                        { "deepEngine", new StringValueInfo(){ Default = "deepEngine", Attribute = null } },
                        { "paramKey", new StringValueInfo(){ Default = "paramKey", Attribute = null } },
                        { "size", new NumericValueInfo(){ Minimum = 3, Maximum = 1023, DecimalPlaces = 0, Default = 3,
                            Attribute = new ItemAttr() { Name = "size", Caption="ObjectSize", Description="Object Size", Unit="pixel"} } },
                        { "detectFactor", new NumericValueInfo(){ Minimum = 0.01m, Maximum = 1.00m, DecimalPlaces=2, Default = 0.500m,
                            Attribute = new ItemAttr() { Name = "detectFactor", Caption="Detect Factor", Description="When you set a large value, Cell Count increases", Unit=""} } },
                        { "splitFactor", new NumericValueInfo(){ Minimum = 0.01m, Maximum = 1.00m, DecimalPlaces=2, Default = 0.250m,
                            Attribute = new ItemAttr() { Name = "splitFactor", Caption="Split Factor", Description="When you set a large value, more cells are divied", Unit=""} } },
                        { "splitFactorZ", new NumericValueInfo(){ Minimum = 0.00m, Maximum = 1.00m, DecimalPlaces=2, Default = 0.400m,
                            Attribute = new ItemAttr() { Name = "splitFactorZ", Caption="Split FactorZ", Description="When you set a large value, more cells are divied along Z-axis", Unit=""} } },


                    }
                },


                /// simple structure element operation /////////////////////////////////////
                { "Include", new Dictionary<string, Object>()
                    {
                        { "parentNode", null },
                        { "linkNode", null },
                        { "targetName", null },
                    }
                },
                { "IncludeToMany", new Dictionary<string, Object>()
                    {
                        { "parentNode", null },
                        { "linkNode", null },
                        { "targetName", null },
                    }
                },
                { "Neighbor", new Dictionary<string, Object>()
                    {
                        { "parentNode", null },
                        { "linkNode", null },
                        { "targetName", null },
                        { "size", new NumericValueInfo(){ Minimum =0, Maximum = 30, DecimalPlaces = 0, Default = 1,
                            Attribute = new ItemAttr() { Name = "size", Caption="Dilation size", Description="Dilation size", Unit="pixel"} } }
                    }
                },
                { "NeighborToMany", new Dictionary<string, Object>()
                    {
                        { "parentNode", null },
                        { "linkNode", null },
                        { "targetName", null },
                        { "size", new NumericValueInfo(){ Minimum =0, Maximum = 30, DecimalPlaces = 0, Default = 1,
                            Attribute = new ItemAttr() { Name = "size", Caption="Dilation size", Description="Dilation size", Unit="pixel"} } }
                    }
                },
            };

            // 解析方法一覧辞書
            ImagingMethodInfoDic = new Dictionary<string, ImagingMethodInfo>()
            {
                ///////// Image(filter) ////////////////////////////////////////////////////
                { "MeanImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Smooths the image by averaging.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "Sobel", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Calculates the first derivative of the image using the Sobel operator.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "Laplace", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Calculates the Laplacian of the image using Laplace operator.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "Gaussian", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Smooths the image using the discrete Gaussian.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "DilationImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Dilates the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "ErosionImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Erodes the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "MedianImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Smooths the image by the median.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "ThresholdTruncation", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Truncates the image using a fixed-level threshold.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "ThresholdToZero", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Zeroes the image using a fixed-level threshold.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image }  } },
                { "CellCenterEmphasizing", new ImagingMethodInfo(){ Caption="CellCenterEmphasizing", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the Cell Center image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "PeakEnergy", new ImagingMethodInfo(){ Caption="PeakEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the peak image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "HoleEnergy", new ImagingMethodInfo(){ Caption="HoleEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the hole image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "RidgeEnergy", new ImagingMethodInfo() { Caption="RidgeEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the ridge image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } }
                    },
                { "ValleyEnergy", new ImagingMethodInfo(){ Caption="ValleyEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the valley image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "EdgeEnergy", new ImagingMethodInfo(){ Caption="EdgeEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the edge image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "SaddleEnergy", new ImagingMethodInfo(){ Caption="SaddleEmphasizing(Texture)", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Convert the image to the saddle image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image }
                } },
                { "ExtractionImage", new ImagingMethodInfo(){ Caption="PickupRegion", MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Extracts only fixed pixel values from the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                ///////// Binarize ////////////////////////////////////////////////////
                { "Threshold", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using a fixed-level threshold.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ThresholdOtsu", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the fixed-level threshold which is determined by Otsu's algorithm.", OutputInfo = new AnalysisObjectValueInfo() {  ObjectType = AnalysisObjectType.Binary } } },
                { "AdaptiveThreshold", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the local threshold which is determined by Otsu's algorithm.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary }   } },
                { "ThresholdSigma", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the fixed-level threshold determined from its standard deviation.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary }   } },
                { "AdaptiveSigmaThreshold", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the local threshold determined from its standard deviation.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary }   } },
                { "DynamicThreshold", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the local threshold which is determined by Otsu's algorithm and detect factor value.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "DynamicSigmaThreshold", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the image using the local threshold determined from its standard deviation and detect factor value.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "BinarizeRegion", new ImagingMethodInfo(){  Caption="BinarizingRegion", MethodType = AnalysisMethodType.Func_IM_BINARIZE, Description="Segments the labeled image into connected components and the background.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                ///////// morphology //////////////////////////////////////////////////////
                { "DilationCircle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Dilates the image by using a circular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "DilationRectangle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Dilates the image by using a rectangular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ErosionCircle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Erodes the image by using a circular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ErosionRectangle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Erodes the image by using a rectangular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ClosingCircle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Performs the Closing of the image by a circular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ClosingRectangle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Performs the Opening of the image by a rectangular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "OpeningCircle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Performs the Opening of the image by a circular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "OpeningRectangle", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Performs the Opening of the image by a rectangular structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                /// morphology for gray scale image
                { "FindMaximumDistance", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Erodes the image by using distance transformed image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "FindMaximumImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Erodes the image by using distance transformed image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                /// morphorogy for 3D binary image
                { "Skeleton3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Computes the medial axis of the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "EndPoints3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Computes the endpoints of the medial axis.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "Junctions3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Computes the junction points of the medial axis.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "OneConnectivityPoint3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Computes the points of one connectivity.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ThreeOrMoreConnectivityPoint3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Computes the points of three or more connectivity.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "Pruning3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_BINARYMORPHOLOGY, Description="Removes branches of the medial axis.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                ///////// Labeling ////////////////////////////////////////////////////
                { "Labeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels connected components in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "PointLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels each component of one pixel in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "EndPointLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels the endpoints of the medial axis in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "JuncPointLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels the junction points of the medial axis in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "LineLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels line components of 6-connectivity in the image.", OutputInfo = new AnalysisObjectValueInfo(){ ObjectType = AnalysisObjectType.Label } } },
                { "GridWholeLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels grid in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "GridTileLabeling", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Labels grid in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                /// Region manipulation ///
                { "DilateRegion", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Dilates the labeled image by using a structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "ErodeRegion", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Erodes the labeled image by using a structuring element.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "SubRegion", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Computes the difference between the two labeled images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "AndRegion", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Calculates conjunction of the two labeled images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "ExpandRegion3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Fills 3D gaps between connected components in the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "OrExpandRegion3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Calculates conjunction of the two labeled images and fills 3D gaps between the connected components.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "ExpandImage3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Fills 3D gaps depending on gray level.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "OrExpandImage3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Calculates conjunction of the two labeled images and fills 3D gaps depending on gray level.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "ExpandDistanceImage3D", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Fills 3D gaps depending on the distance in distance transform image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "FillUp", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Fills up holes in connected components.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "ExcludeEdgeRegion", new ImagingMethodInfo(){  Caption="ExcludeEdge", MethodType = AnalysisMethodType.Func_IM_REGIONMANIPULATION, Description="Excludes connected components touching the edge of the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                ///////// image operation from original bin of PFA   /////////////////////
                { "ReleaseIImageData", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT, Description="Deallocates the image data.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Void } } },
                { "CloneIImageData", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT, Description="Makes a clone of the image", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Clear } } },
                { "ConvertIImageDataToImageStackF32", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT, Description="Converts the image data to a 32-bit float image stack.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "ConvertIImageDataToImageStackU8", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT, Description="Converts the image data to an 8-bit image stack.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "ConvertIImageDataToYRegions", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT, Description="Converts the labeled image data to regions.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                /// basic operation for two inputs ///
                { "AddImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the per-element sum of the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                /// basic operation for scalar ///
                { "AddSImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the sum of the image and a scalar.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "SubImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the per-element difference between the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "SubSImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the difference between the image and a scalar.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "MulImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the per-element product of the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "MulSImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the product of the image and a scalar.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "DivImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the per-element division of the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "DivSImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, Description="Computes the quotient of the image and a scalar.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },

                /// binary operation for binary object/////////////////////////////
                { "OrImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_BINARY, Description="Calculates per-element disjunction of the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "AndImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_BINARY, Description="Calculates per-element conjunction of the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "XorImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_BINARY, Description="Performs per-element Exclusive-OR operation on the two images.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                { "NotImage", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_BINARY, Description="Performs per-element inversion of the image.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Binary } } },
                /// call image analysis method by key ///////////////////////////////////////
                { "MachineLearning", new ImagingMethodInfo(){ Caption="Classification by Machine-Learning", MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_PROGRAM, Description="Classify the pixel value of the image by machine learning technology.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "CreateRegionManually", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_MANUALREGION, Description="Labeling is performed based on the polygon set by the user.", Caption="CreateRegionManually", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                { "DeepAreaFinder", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_FILTER, Description="Classify the pixel value of the image by deep learning technology.", Caption="DeepAreaFinder", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Image } } },
                { "DeepCellDetector", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_IM_LABELCONVERSION, Description="Classify the object of the image by deep learning technology.", Caption="DeepCellDetector", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Label } } },
                /// simple structure element operation /////////////////////////////////////
                { "Include", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE, Description="Links objects with their included objects on one-to-one correspondence.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Object } } },
                { "IncludeToMany", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE, Description="Links objects with their included objects on one-to-many correspondence.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Object } } },
                { "Neighbor", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE, Description="Links objects with their neighbor objects on one-to-one correspondence.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Object } } },
                { "NeighborToMany", new ImagingMethodInfo(){ MethodType = AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE, Description="Links objects with their neighbor objects on one-to-many correspondence.", OutputInfo = new AnalysisObjectValueInfo() { ObjectType = AnalysisObjectType.Object } } },
            };
        }
    }
}
