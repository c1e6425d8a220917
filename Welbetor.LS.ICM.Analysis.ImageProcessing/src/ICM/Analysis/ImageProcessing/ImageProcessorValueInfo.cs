/*
 * Holds static lookup tables that describe image-processing methods by their string names.
 * ValueInfo maps each method name to that method's named parameters. A parameter's descriptor is
 * one of four things: an AnalysisObjectValueInfo giving the allowed input object type, a
 * NumericValueInfo giving range, precision, default and an optional constraint, a BoolValueInfo
 * giving a default, or null. ImagingMethodInfoDic maps the same method names to each method's
 * category, a description and the object type of its output. Code that needs both the inputs and
 * the output of a method must look up the same key in both tables, so a method added or renamed in
 * one table must be changed in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Static holder for the two method tables. Both fields are static readonly, so each variable
    /// always refers to the same dictionary instance. The dictionaries and their descriptor objects
    /// are still mutable, though, and every caller shares them, so a change made through either
    /// field is seen everywhere. The tables are built by collection initializers, which call Add
    /// once per entry. A duplicate key in either table would therefore throw while the class is
    /// initialized, and no member of the class could then be used.
    /// </summary>
    public static class ImageProcessorValueInfo
    {
        /// <summary>
        /// Maps each method name to a dictionary of parameter name and descriptor. Numeric mask and
        /// structuring-element sizes use a constraint of v % 2 == 1 together with Minimum and
        /// Maximum. For example, a maskSize of 3 to 1001 accepts 3, 5 and so on up to 1001, but
        /// rejects 4, since 4 % 2 is 0. DivSImage instead uses the constraint v != 0, so that zero
        /// is rejected within -1000 to 1000. Parameters with a null descriptor (name, ch, zTarget,
        /// parentNode, linkNode, targetName) carry no value description, so any reader must check
        /// for null before casting.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, object>> ValueInfo = new Dictionary<string, Dictionary<string, object>>()
        {
            { "MeanImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "Sobel", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 7,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be 3, 5, or 7",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "Laplace", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 7,
                            DecimalPlaces = 0,
                            Default = 1,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be 1, 3, 5, or 7",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "Gaussian", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "DilationImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ErosionImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "MedianImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "MaskSize",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ThresholdTruncation", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "threshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "threshold",
                                Caption = "Threshold",
                                Description = "Threshold of truncation",
                                Unit = "gray level",
                            },
                        }
                },
            } },
            { "ThresholdToZero", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "threshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "threshold",
                                Caption = "Threshold",
                                Description = "Threshold of zero",
                                Unit = "gray level",
                            },
                        }
                },
            } },
            { "Threshold", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "threshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "threshold",
                                Caption = "Threshold",
                                Description = "Threshold of signal and background",
                                Unit = "gray level",
                            },
                        }
                },
            } },
            { "ThresholdOtsu", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "userThreshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "userThreshold",
                                Caption = "Min. Threshold",
                                Description = "Minimum Threshold \n0.0 = Original Otsu Method",
                                Unit = "gray level",
                            },
                        }
                },
            } },
            { "AdaptiveThreshold", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "Mask Size",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
                { "userThreshold",  new NumericValueInfo()
                        {
                            Minimum = 0.000m,
                            Maximum = 1.000m,
                            DecimalPlaces = 3,
                            Default = 0.100m,
                            Attribute = new ItemAttr()
                            {
                                Name = "userThreshold",
                                Caption = "Object Detectivity",
                                Description = "Object Detectivity",
                                Unit = "",
                            },
                        }
                },
            } },
            { "ThresholdSigma", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "userThreshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "userThreshold",
                                Caption = "Min. Threshold",
                                Description = "Minimum Threshold",
                                Unit = "gray level",
                            },
                        }
                },
                { "ratio",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 20.0m,
                            DecimalPlaces = 1,
                            Default = 3.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "ratio",
                                Caption = "Ratio",
                                Description = "Threshold = ratio * sigma + average",
                                Unit = "",
                            },
                        }
                },
            } },
            { "AdaptiveSigmaThreshold", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "maskSize",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "maskSize",
                                Caption = "Mask Size",
                                Description = "Mask Size",
                                Unit = "pixel",
                            },
                        }
                },
                { "userThreshold",  new NumericValueInfo()
                        {
                            Minimum = 0.000m,
                            Maximum = 1.000m,
                            DecimalPlaces = 3,
                            Default = 0.100m,
                            Attribute = new ItemAttr()
                            {
                                Name = "userThreshold",
                                Caption = "Object Detectivity",
                                Description = "Object Detectivity",
                                Unit = "",
                            },
                        }
                },
                { "ratio",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 20.0m,
                            DecimalPlaces = 1,
                            Default = 3.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "ratio",
                                Caption = "Ratio",
                                Description = "Threshold = ratio * sigma",
                                Unit = "",
                            },
                        }
                },
            } },
            { "BinarizeRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "DilationCircle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "DilationRectangle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ErosionCircle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ErosionRectangle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ClosingCircle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ClosingRectangle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "OpeningCircle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "OpeningRectangle", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "FindMaximumDistance", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "size1",  new NumericValueInfo()
                        {
                            Minimum = 3,
                            Maximum = 1001,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (3~1001)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size1",
                                Caption = "size1",
                                Description = "size1",
                                Unit = "pixel",
                            },
                        }
                },
                { "size2",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 1023.0m,
                            DecimalPlaces = 1,
                            Default = 3.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "size2",
                                Caption = "size2",
                                Description = "Remove object size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "FindMaximumImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 1023,
                            DecimalPlaces = 0,
                            Default = 3,
                            Constraint = v => v % 2 == 1,
                            ConstraintText = "The value must be an odd number (0~1023)",
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "Remove object size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "Skeleton3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "EndPoints3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "Junctions3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "OneConnectivityPoint3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "ThreeOrMoreConnectivityPoint3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "Pruning3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "length",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 511,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "length",
                                Caption = "length",
                                Description = "branch length",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "DivideEachRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "PointLabeling", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "EndPointLabeling", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "JuncPointLabeling", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "LineLabeling", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "root", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "DilateRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 511,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "ErodeRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 511,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "size",
                                Description = "size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "SubRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "subImage", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "AndRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "andImage", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "ExpandRegion", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "expandArea", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "ExpandRegion3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "expandArea", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "mode", new BoolValueInfo()
                        {
                            Default = true,
                            Attribute = new ItemAttr()
                            {
                                Name = "mode",
                                Caption = "μm mode",
                                Description = "Checked: μm mode, Not Checked: pixel mode"
                            },
                        }
                },
            } },
            { "OrExpandRegion3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "expandArea", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "mode", new BoolValueInfo()
                        {
                            Default = true,
                            Attribute = new ItemAttr()
                            {
                                Name = "mode",
                                Caption = "μm mode",
                                Description = "Checked: μm mode, Not Checked: pixel mode"
                            },
                        }
                },
            } },
            { "ExpandImage3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "expandArea", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "threshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "threshold",
                                Caption = "Threshold",
                                Description = "Threshold of signal and background",
                                Unit = "gray level",
                            },
                        }
                },
                { "iteration",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 65535,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "iteration",
                                Caption = "Iteration",
                                Description = "Number of iterations",
                            },
                        }
                },
                { "mode", new BoolValueInfo()
                        {
                            Default = true,
                            Attribute = new ItemAttr()
                            {
                                Name = "mode",
                                Caption = "μm mode",
                                Description = "Checked: μm mode, Not Checked: pixel mode"
                            },
                        }
                },
            } },
            { "OrExpandImage3D", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "expandArea", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "threshold",  new NumericValueInfo()
                        {
                            Minimum = 0.0m,
                            Maximum = 65535.0m,
                            DecimalPlaces = 1,
                            Default = 150.0m,
                            Attribute = new ItemAttr()
                            {
                                Name = "threshold",
                                Caption = "Threshold",
                                Description = "Threshold of signal and background",
                                Unit = "gray level",
                            },
                        }
                },
                { "iteration",  new NumericValueInfo()
                        {
                            Minimum = 1,
                            Maximum = 65535,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "iteration",
                                Caption = "Iteration",
                                Description = "Number of iterations",
                            },
                        }
                },
                { "mode", new BoolValueInfo()
                        {
                            Default = true,
                            Attribute = new ItemAttr()
                            {
                                Name = "mode",
                                Caption = "μm mode",
                                Description = "Checked: μm mode, Not Checked: pixel mode"
                            },
                        }
                },
            } },
            { "FillUp", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "ExcludeEdge", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
            } },
            { "ReleaseIImageData", new Dictionary<string, object>() { 
                { "img", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image | EAnalysisObjectType.Binary | EAnalysisObjectType.Region | EAnalysisObjectType.DependencyResult} },
            } },
            { "CloneIImageData", new Dictionary<string, object>() { 
                { "img", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image | EAnalysisObjectType.Binary | EAnalysisObjectType.Region | EAnalysisObjectType.DependencyResult} },
            } },
            { "ConvertIImageDataToFilteredImageFloat", new Dictionary<string, object>() { 
                { "img", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
            } },
            { "ConvertIImageDataToFilteredImageByte", new Dictionary<string, object>() { 
                { "img", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "ConvertIImageDataToFilteredImageYRegions", new Dictionary<string, object>() { 
                { "img", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region} },
                { "name", null },
                { "ch", null },
                { "zTarget", null },
            } },
            { "AddImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
            } },
            { "AddSImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "value",  new NumericValueInfo()
                        {
                            Minimum = -1000,
                            Maximum = 1000,
                            DecimalPlaces = 3,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "Value",
                                Caption = "Value",
                                Description = "Additional Value",
                                Unit = "",
                            },
                        }
                },
            } },
            { "SubImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
            } },
            { "SubSImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "value",  new NumericValueInfo()
                        {
                            Minimum = -1000,
                            Maximum = 1000,
                            DecimalPlaces = 3,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "Value",
                                Caption = "Value",
                                Description = "Subtracted Value",
                                Unit = "",
                            },
                        }
                },
            } },
            { "MulImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
            } },
            { "MulSImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "value",  new NumericValueInfo()
                        {
                            Minimum = -1000,
                            Maximum = 1000,
                            DecimalPlaces = 3,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "Value",
                                Caption = "Value",
                                Description = "Multiplier Value",
                                Unit = "",
                            },
                        }
                },
            } },
            { "DivImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
            } },
            { "DivSImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image} },
                { "value",  new NumericValueInfo()
                        {
                            Minimum = -1000,
                            Maximum = 1000,
                            DecimalPlaces = 3,
                            Default = 1,
                            Constraint = v => v != 0,
                            ConstraintText = "The value must be non-zero",
                            Attribute = new ItemAttr()
                            {
                                Name = "Value",
                                Caption = "Value",
                                Description = "Divisor Value",
                                Unit = "",
                            },
                        }
                },
            } },
            { "OrImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "AndImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "XorImage", new Dictionary<string, object>() { 
                { "src1", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
                { "src2", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "NotImage", new Dictionary<string, object>() { 
                { "src", new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary} },
            } },
            { "Include", new Dictionary<string, object>() { 
                { "parentNode", null },
                { "linkNode", null },
                { "targetName", null },
            } },
            { "IncludeToMany", new Dictionary<string, object>() { 
                { "parentNode", null },
                { "linkNode", null },
                { "targetName", null },
            } },
            { "Neighbor", new Dictionary<string, object>() { 
                { "parentNode", null },
                { "linkNode", null },
                { "targetName", null },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 0,
                            Maximum = 30,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "Dilation size",
                                Description = "Dilation size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
            { "NeighborToMany", new Dictionary<string, object>() { 
                { "parentNode", null },
                { "linkNode", null },
                { "targetName", null },
                { "size",  new NumericValueInfo()
                        {
                            Minimum = 0,
                            Maximum = 30,
                            DecimalPlaces = 0,
                            Default = 1,
                            Attribute = new ItemAttr()
                            {
                                Name = "size",
                                Caption = "Dilation size",
                                Description = "Dilation size",
                                Unit = "pixel",
                            },
                        }
                },
            } },
        };

        /// <summary>
        /// Maps each method name to its category (MethodType), a description and OutputInfo, the
        /// object type the method produces. The output type is what lets one method's result be
        /// checked against the next method's input descriptor in ValueInfo. For example, Threshold
        /// takes an Image and outputs Binary, DivideEachRegion takes Binary and outputs Region, and
        /// DilateRegion takes Region. ReleaseIImageData and the three
        /// ConvertIImageDataToFilteredImage entries declare EAnalysisObjectType.None as their
        /// output. The four dependency methods output DependencyResult, and that is one of the
        /// types ReleaseIImageData and CloneIImageData combine in their input descriptor.
        /// </summary>
        public static readonly Dictionary<string, ImagingMethodInfo> ImagingMethodInfoDic = new Dictionary<string, ImagingMethodInfo>()
        {
            { "MeanImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Smooths the image by averaging.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "Sobel", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Calculates the first derivative of the image using the Sobel operator.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "Laplace", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Calculates the Laplacian of the image using Laplace operator.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "Gaussian", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Smooths the image using the discrete Gaussian.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "DilationImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Dilates the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "ErosionImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Erodes the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "MedianImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Smooths the image by the median.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "ThresholdTruncation", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Truncates the image using a fixed-level threshold.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "ThresholdToZero", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.FilteringImage,
                    Description = "Zeroes the image using a fixed-level threshold.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "Threshold", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the image using a fixed-level threshold.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ThresholdOtsu", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the image using the fixed-level threshold which is determined by Otsu's algorithm.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "AdaptiveThreshold", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the image using the local threshold which is determined by Otsu's algorithm.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ThresholdSigma", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the image using the fixed-level threshold determined from its standard deviation.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "AdaptiveSigmaThreshold", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the image using the local threshold determined from its standard deviation.", 
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "BinarizeRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.SegmentingImage,
                    Description = "Segments the labeled image into connected components and the background.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "DilationCircle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description = "Dilates the image by using a circular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "DilationRectangle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description = "Dilates the image by using a rectangular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ErosionCircle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description = "Erodes the image by using a circular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ErosionRectangle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description = "Erodes the image by using a rectangular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ClosingCircle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description = "Performs the Closing of the image by a circular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ClosingRectangle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Performs the Closing of the image by a rectangular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "OpeningCircle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Performs the Opening of the image by a circular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "OpeningRectangle", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Performs the Opening of the image by a rectangular structuring element.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "FindMaximumDistance", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Erodes the image by using distance transformed image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "FindMaximumImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Erodes the image by using distance transformed image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "Skeleton3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Computes the medial axis of the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "EndPoints3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Computes the endpoints of the medial axis.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "Junctions3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Computes the junction points of the medial axis.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "OneConnectivityPoint3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Computes the points of one connectivity.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "ThreeOrMoreConnectivityPoint3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Computes the points of three or more connectivity.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "Pruning3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphology,
                    Description="Removes branches of the medial axis.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "DivideEachRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.LabelingImage,
                    Description="Labels connected components in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "PointLabeling", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.LabelingImage,
                    Description="Labels each component of one pixel in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "EndPointLabeling", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.LabelingImage,
                    Description="Labels the endpoints of the medial axis in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "JuncPointLabeling", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.LabelingImage,
                    Description="Labels the junction points of the medial axis in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "LineLabeling", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.LabelingImage,
                    Description="Labels line components of 6-connectivity in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "DilateRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Dilates the labeled image by using a structuring element.", 
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ErodeRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Erodes the labeled image by using a structuring element.", 
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "SubRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Computes the difference between the two labeled images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "AndRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Calculates conjunction of the two labeled images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ExpandRegion", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Fills gaps between connected components in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ExpandRegion3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Fills 3D gaps between connected components in the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "OrExpandRegion3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Calculates conjunction of the two labeled images and fills 3D gaps between the connected components.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ExpandImage3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Fills 3D gaps depending on gray level.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "OrExpandImage3D", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Calculates conjunction of the two labeled images and fills 3D gaps depending on gray level.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "FillUp", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Fills up holes in connected components.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ExcludeEdge", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.MathematicalMorphologyLabels,
                    Description="Excludes connected components touching the edge of the image.", 
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Region},
                }
            },
            { "ReleaseIImageData", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.ConversionImageData,
                    Description="Deallocates the image data.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.None},
                }
            },
            { "CloneIImageData", 
                new ImagingMethodInfo(){
                    MethodType= AnalysisMethodType.ConversionImageData,
                    Description="Makes a clone of the image",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.IImageData},
                }
            },
            { "ConvertIImageDataToFilteredImageFloat", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.ConversionImageData,
                    Description="Make displayed data of the float type.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.None},
                }
            },
            { "ConvertIImageDataToFilteredImageByte", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.ConversionImageData,
                    Description="Make displayed data of the byte type.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.None},
                }
            },
            { "ConvertIImageDataToFilteredImageYRegions", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.ConversionImageData,
                    Description="Make displayed data of the Y-region type.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.None},
                }
            },
            { "AddImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the per-element sum of the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "AddSImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the sum of the image and a scalar.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "SubImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the per-element difference between the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "SubSImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the difference between the image and a scalar.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "MulImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the per-element product of the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "MulSImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the product of the image and a scalar.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "DivImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the per-element division of the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "DivSImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.Algebraic,
                    Description = "Computes the quotient of the image and a scalar.", 
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Image},
                }
            },
            { "OrImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.BinaryImages,
                    Description = "Calculates per-element disjunction of the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "AndImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.BinaryImages,
                    Description = "Calculates per-element conjunction of the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "XorImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.BinaryImages,
                    Description = "Performs per-element Exclusive-OR operation on the two images.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "NotImage", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.BinaryImages,
                    Description = "Performs per-element inversion of the image.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.Binary},
                }
            },
            { "Include", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.DependencyAnalysis,
                    Description = "Links objects with their included objects on one-to-one correspondence.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.DependencyResult},
                }
            },
            { "IncludeToMany", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.DependencyAnalysis,
                    Description = "Links objects with their included objects on one-to-many correspondence.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.DependencyResult},
                }
            },
            { "Neighbor", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.DependencyAnalysis,
                    Description = "Links objects with their neighbor objects on one-to-one correspondence.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.DependencyResult},
                }
            },
            { "NeighborToMany", 
                new ImagingMethodInfo(){
                    MethodType = AnalysisMethodType.DependencyAnalysis,
                    Description = "Links objects with their neighbor objects on one-to-many correspondence.",
                    OutputInfo = new AnalysisObjectValueInfo(){ObjectType = EAnalysisObjectType.DependencyResult},
                }
            },
        };
    }
}
